/*
 * Service operations for peripherals, peripheral pairs, media formats, customer device listings,
 * device user-group links and error-modality logs. Each public method converts its string ids with
 * Convert.ToInt64, hands the work to _deviceRepository, _eventsRepository, _eventLoggingRepository
 * or _settingsRepository, and wraps the outcome in a return-value object that carries a
 * ReturnCode. Every public method catches exceptions, logs them through NLogger under
 * ModuleName.Service, and reports ReturnCode.Error instead of rethrowing. When a repository call
 * returns false without throwing, Code is not assigned, so it keeps whatever value the return
 * object starts with. PutPeripheral attaches a newly added peripheral to every event.
 * PutErrorModality trims a customer's error-modality log before it adds a new entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Infastructure.Interfaces.Repositories;
using System.ServiceModel;
using NCheck.Core.Util;
using Module.Utility.Util;
using NCheck.Core;
using System.Runtime.CompilerServices;

namespace NCheck.Infastructure.Service
{
    public partial class LocalAdministratorService : IAdministratorService
    {
        #region Device

        /// <summary>
        /// Updates the peripheral if it already exists for the device.
        /// Stores a new peripheral in the database if the Id is -1.
        /// </summary>
        /// <returns>The PeripheralId, returned value is -1 if something goes wrong.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueLong PutPeripheral(string peripheralId, string deviceId, Peripheral peripheral)
        {
            // Code is set to Ok only on the success paths below. A failed update or add leaves
            // Code untouched, and ReturnValue still carries the id.
            NCheckServiceReturnValueLong retval = new NCheckServiceReturnValueLong();
            try
            {
                // trace log 
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage(string.Format(NCheckTraceLogMessages.CALL_PUTPERIPHERAL, deviceId, peripheralId));
                // Convert.ToInt64 throws on non-numeric or out-of-range text. That exception is
                // caught below, so the call returns ReturnValue -1 and ReturnCode.Error.
                long id = Convert.ToInt64(peripheralId);
                long devId = Convert.ToInt64(deviceId);
                // The device must exist. If it does not, the method only logs the fact, and
                // neither ReturnValue nor Code is assigned.
                Device device = _deviceRepository.GetDevice(devId);
                if (device != null)
                {
                    // Stays true only if neither lookup below finds an existing record. Only then
                    // is a new peripheral considered for insertion.
                    bool add = true;

                    // First lookup is by the caller's peripheral id. If it matches, the caller's
                    // whole Peripheral object is passed to the update.
                    if (_deviceRepository.HasPeripheral(id))
                    {
                        // Updating
                        add = false;
                        // trace log 
                        NLogger.GetLogger( ModuleName.Service).LogInfoMessage(string.Format(NCheckTraceLogMessages.CALL_PUTPERIPHERAL_UPDATE, deviceId, peripheralId));
                        // A false result here leaves Code unassigned, but ReturnValue is still set
                        // to the given id further down.
                        if (_deviceRepository.UpdatePeripheral(device,peripheral))
                        {
                            retval.Code = ReturnCode.Ok; 
                        }
                    }
                    else
                    {
                        // Fallback lookup by device and hardware id. It catches a caller that
                        // sends -1 for a peripheral this device already has stored, and updates
                        // that record instead of inserting a duplicate.
                        Peripheral p = _deviceRepository.GetPeripheralByDeviceAndHardwareId(devId, peripheral.HardwareId);
                        if (p != null)
                        {
                            add = false;
                            // Only Status is taken from the incoming object, and ModifiedDate is
                            // stamped with local time. All other fields keep their stored values.
                            p.Status = peripheral.Status;
                            p.ModifiedDate = DateTime.Now;

                            if (_deviceRepository.UpdatePeripheral(device, p))
                            {
                                retval.Code = ReturnCode.Ok; 
                            }
                            // Replaces the caller's id (for example -1) with the stored
                            // PeripheralId, so the caller learns which record was updated.
                            id = p.PeripheralId;
                        } 
                    }

                    // Adding new Peripheral
                    if (add && id == -1)
                    {                   
                        // trace log 
                        NLogger.GetLogger( ModuleName.Service).LogInfoMessage(string.Format(NCheckTraceLogMessages.CALL_PUTPERIPHERAL_ADD, deviceId, peripheralId));
                        // Runs only when neither lookup matched and the caller passed -1. For
                        // example, peripheralId "42" with no match by id or hardware id skips this
                        // block, so nothing is stored and ReturnValue is 42.
                        if (_deviceRepository.AddPeripheral(peripheral, out id))
                        {
                            // trace log 
                            NLogger.GetLogger( ModuleName.Service).LogInfoMessage(string.Format(NCheckTraceLogMessages.CALL_PUTPERIPHERAL_ADD_SUCCESFULL, deviceId, peripheralId));
                            // attach the new peripheral to all events
                            foreach(Event e in _eventsRepository.GetAllEvents())
                            {
                                // Each event gets its own AttachPeripherals call with a
                                // one-element list holding the new id. The number of repository
                                // calls grows with the number of events.
                                _eventsRepository.AttachPeripherals(e.EventId, new List<long>() { id }); 
                            }
                            retval.Code = ReturnCode.Ok;
                        }
                    }
                    // Set on every path where the device was found: the stored id after an update,
                    // the new id after a successful add, or the caller's id otherwise.
                    retval.ReturnValue = id;
                }
                else
                {
                    // trace log 
                    NLogger.GetLogger( ModuleName.Service).LogInfoMessage(string.Format(NCheckTraceLogMessages.CALL_PUTPERIPHERAL_NODEVICE, deviceId));
                }
            }
            catch (Exception exc)
            {
                NLogger.GetLogger( ModuleName.Service).LogError(NCheckErrorMessage.ADMINSERVICE_PUT_PERIPHERAL);
                NLogger.GetLogger( ModuleName.Service).LogException(exc);
                // The -1 sentinel signals to the caller that an exception occurred. It is the same
                // value the caller passes to request an insert.
                retval.ReturnValue = -1;
                retval.Code = ReturnCode.Error;

            }
            return retval;
        }

        /// <summary>
        /// Removes the Peripheral from the database.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue RemovePeripheral(string peripheralId)
        {
            // Code is assigned only when removal succeeds or an exception occurs.
            NCheckServiceReturnValue retval = new NCheckServiceReturnValue();
            try
            {
                // A non-numeric id throws here and ends in ReturnCode.Error without touching the
                // repository.
                long id = Convert.ToInt64(peripheralId);
                // The repository's boolean decides success. A false result leaves Code unassigned.
                if (_deviceRepository.RemovePeripheral(id))
                {
                    retval.Code = ReturnCode.Ok;
                }
            }
            catch (Exception exc)
            {
                NLogger.GetLogger( ModuleName.Service).LogError(NCheckErrorMessage.ADMINSERVICE_REMOVE_PERIPH);
                NLogger.GetLogger( ModuleName.Service).LogException(exc);
                retval.Code = ReturnCode.Error;
            }
            return retval;
        }

        /// <summary>
        /// Pair two peripherals.
        /// </summary>
        /// <returns>Unique id for the peripheral pair.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueLong PutPairedPeripheral(string deviceId, PeripheralPair peripheral)
        {
            // Returns the new pair id on success, and -1 if the device is missing or an exception
            // occurs.
            NCheckServiceReturnValueLong retval = new NCheckServiceReturnValueLong();
            try
            {
                long devId = Convert.ToInt64(deviceId);

                // The device is only checked for existence. devId itself is not passed to
                // PutPeripheralPair.
                Device device = _deviceRepository.GetDevice(devId);
                // Pre-set to -1 so that a missing device, which short-circuits the && and skips
                // PutPeripheralPair, still returns -1.
                long id = -1;
                // PutPeripheralPair writes the new pair id to id through its out parameter. If it
                // returns false, Code stays unassigned while ReturnValue holds whatever it wrote.
                if (device != null && _deviceRepository.PutPeripheralPair(peripheral, out id))
                {
                    retval.Code = ReturnCode.Ok;
                }

                // Assigned outside the if, so the caller always receives either the new pair id or
                // -1.
                retval.ReturnValue = id;
            }
            catch (Exception exc)
            {
                NLogger.GetLogger( ModuleName.Service).LogError(NCheckErrorMessage.ADMINSERVICE_PUT_PAIR_PERIPH);
                NLogger.GetLogger(ModuleName.Service).LogException(exc);
                retval.ReturnValue = -1;
                retval.Code = ReturnCode.Error;
            }

            return retval;
        }

        /// <summary>
        /// Retrieves all relations between paired peripherals.
        /// </summary>
        /// <param name="deviceId">The Device's unique id</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<PeripheralPair>> GetPairedPeripherals(string deviceId)
        {
            NCheckServiceReturnValue<IList<PeripheralPair>> retval = new NCheckServiceReturnValue<IList<PeripheralPair>>();
            try
            {
                long devId = Convert.ToInt64(deviceId);
                // Whatever list the repository returns is passed through unchanged, and Code is Ok
                // as long as nothing throws.
                retval.ReturnValue = _deviceRepository.GetPairedPeripherals(devId);
                retval.Code = ReturnCode.Ok;
            }
            catch (Exception exc)
            {
                NLogger.GetLogger( ModuleName.Service).LogError(NCheckErrorMessage.ADMINSERVICE_GET_PAIR_PERIPH);
                NLogger.GetLogger( ModuleName.Service).LogException(exc);
                retval.Code = ReturnCode.Error;
            }

            return retval;
        }

        /// <summary>
        /// Removes the given peripheral pair thus removing the relation between two peripherals.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue RemovePairedPeripheral(string peripheralId)
        {
            NCheckServiceReturnValue retval = new NCheckServiceReturnValue();
            try
            {
                // Despite the variable's name, the value is the id of the pair relation to remove.
                long devId = Convert.ToInt64(peripheralId);
                // A false result from the repository leaves Code unassigned.
                if (_deviceRepository.RemovePairedPeripheral(devId))
                {
                    retval.Code = Core.Model.ReturnCode.Ok;
                }
            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(NCheckErrorMessage.ADMINSERVICE_REMOVE_PAIR_PERIPH);
                NLogger.GetLogger( ModuleName.Service).LogException(exc);
                retval.Code = ReturnCode.Error;
            }
            return retval;
        }

        /// <summary>
        /// Returns the <see cref="Peripheral"/> that is identified by its hardwareId
        /// given as a string parameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<Peripheral> GetPeripheralByHardwareId(string hardwareId)
        {
            NCheckServiceReturnValue<Peripheral> retval = new NCheckServiceReturnValue<Peripheral>();
            try
            {
                // Code is Ok whenever the repository call returns without throwing, so a lookup
                // that finds nothing is not reported as an error here.
                retval.ReturnValue = _deviceRepository.GetPeripheralByHardwareId(hardwareId);
                retval.Code = ReturnCode.Ok;
            }
            catch (Exception exc)
            {
                NLogger.GetLogger( ModuleName.Service).LogError(NCheckErrorMessage.ADMINSERVICE_GET_PERIPH);
                NLogger.GetLogger( ModuleName.Service).LogException(exc);
                retval.Code = ReturnCode.Error;
            }
            return retval;
        }

        /// <summary>
        /// Returns the <see cref="Peripheral"/> that is identified by its hardwareId
        /// and mac given as string parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<Peripheral> GetPeripheralByHardwareIdAndMac(string hardwareId, string mac)
        {
            NCheckServiceReturnValue<Peripheral> retval = new NCheckServiceReturnValue<Peripheral>();
            try
            {
                // Uses the two-argument overload of GetPeripheralByHardwareId, which also takes
                // the mac.
                retval.ReturnValue = _deviceRepository.GetPeripheralByHardwareId(hardwareId, mac);
                retval.Code = ReturnCode.Ok;
            }
            catch (Exception exc)
            {
                NLogger.GetLogger( ModuleName.Service).LogError(NCheckErrorMessage.ADMINSERVICE_GET_PERIPH);
                NLogger.GetLogger( ModuleName.Service).LogException(exc);
                retval.Code = ReturnCode.Error;
            }
            return retval;
        }

        /// <summary>
        /// Returns the <see cref="Peripheral"/> that is associated with the device,
        /// when it is identified by its hardwareId given as a string parameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<Peripheral> GetPeripheralByDeviceAndHardwareId(string deviceId, string hardwareId)
        {
            NCheckServiceReturnValue<Peripheral> retval = new NCheckServiceReturnValue<Peripheral>();
            try
            {
                // deviceId is converted inline, so non-numeric input throws inside the try and
                // yields ReturnCode.Error.
                retval.ReturnValue = _deviceRepository.GetPeripheralByDeviceAndHardwareId(Convert.ToInt64(deviceId),hardwareId);
                retval.Code = ReturnCode.Ok;
            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(NCheckErrorMessage.ADMINSERVICE_GET_PERIPH);
                NLogger.GetLogger(ModuleName.Service).LogException(exc);
                retval.Code = ReturnCode.Error;
            }
            return retval;
        }

        /// <summary>
        /// Returns the <see cref="Peripheral"/> that is identified by its serial port.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<Peripheral> GetDeviceBySerialPort(string deviceId, string comPort)
        {
            NCheckServiceReturnValue<Peripheral> retval = new NCheckServiceReturnValue<Peripheral>();
            try
            {
                // comPort is parsed as an Int32 port number. Text like "COM3" fails
                // Convert.ToInt32 and ends in ReturnCode.Error.
                retval.ReturnValue = _deviceRepository.GetDeviceBySerialPort(Convert.ToInt64(deviceId),Convert.ToInt32(comPort));
                retval.Code = ReturnCode.Ok;
            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(NCheckErrorMessage.ADMINSERVICE_GET_PERIPH_BY_ID);
                NLogger.GetLogger(ModuleName.Service).LogException(exc);
                retval.Code = ReturnCode.Error;
            }
            return retval;
        }

        #endregion

        #region MediaFormat

        /// <summary>
        /// Stores or updates a peripherals mediaformat.
        /// If mediaformatId is -1 it will be added otherwise it will
        /// be replaced.
        /// </summary>
        /// <returns>The MediaFormatId, returned value is -1 if something goes wrong.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueLong PutMediaFormat(string mediaFormatId, MediaFormat format)
        {
            // On success ReturnValue holds the stored format's id. On exception it is -1.
            NCheckServiceReturnValueLong retval = new NCheckServiceReturnValueLong();
            try
            {
                // -1 means insert only. Any other value that matches an existing format is treated
                // as a replacement.
                long id = Convert.ToInt64(mediaFormatId);
                // In the case we would want to update one format
                if (id != -1 && _deviceRepository.GetMediaFormat(id) != null)
                {
                    // Remove then re-add the format
                    _deviceRepository.RemoveMediaFormat(id);
                }

                // The add runs on both paths, after any removal. If it fails after a removal,
                // neither the old nor a new format remains stored.
                if (_deviceRepository.AddMediaFormat(format))
                {
                    // The id comes from GetLastMediaFormatId, not from the caller. A replaced
                    // format can therefore come back with an id different from mediaFormatId.
                    retval.ReturnValue = _deviceRepository.GetLastMediaFormatId();
                    retval.Code = ReturnCode.Ok;
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(NCheckErrorMessage.ADMINSERVICE_PUT_MEDIA_FORMAT);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                retval.ReturnValue = -1;
                retval.Code = ReturnCode.Error;
            }
            return retval;
        }

        /// <summary>
        /// Retrieves all MediaFormats for a Peripheral id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<MediaFormat>> GetMediaFormats(string peripheralId)
        {
            NCheckServiceReturnValue<IList<MediaFormat>> retval = new NCheckServiceReturnValue<IList<MediaFormat>>();
            try
            {
                long id = Convert.ToInt64(peripheralId);
                // Returns the repository's list for that peripheral id as is.
                retval.ReturnValue = _deviceRepository.GetMediaFormats(id);
                retval.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(NCheckErrorMessage.ADMINSERVICE_GET_MEDIA_FORMAT);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                retval.Code = ReturnCode.Error;
            }
            return retval;
        }

        #endregion

        /// <summary>
        /// startIndex and count go straight to the repository for paging, without any range checks
        /// here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<Device>> GetDeviceRangeByCustomerId(string customerId, int startIndex, int count)
        {
            // Code becomes Ok once the repository returns. Exceptions, including a non-numeric
            // customerId, give Error.
            NCheckServiceReturnValue<IList<Device>> retval = new NCheckServiceReturnValue<IList<Device>>();
            try
            {
                long id = Convert.ToInt64(customerId);
                retval.ReturnValue = _deviceRepository.GetRangeByCustomerId(id, startIndex, count);
                retval.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(NCheckErrorMessage.ADMINSERVICE_GET_DEVICE_RANGE);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                retval.Code = ReturnCode.Error;
            }
            return retval;
        }

        /// <summary>
        /// Returns the customer's device count as an int. This can serve as the total alongside
        /// GetDeviceRangeByCustomerId paging.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetDeviceCountByCustomerId(string customerId)
        {
            // ReturnValue is assigned only on success. After an exception it holds the return
            // object's starting value.
            NCheckServiceReturnValueInt retval = new NCheckServiceReturnValueInt();
            try
            {
                long id = Convert.ToInt64(customerId);
                retval.ReturnValue = _deviceRepository.GetDeviceCountByCustomerId(id);
                retval.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(NCheckErrorMessage.ADMINSERVICE_GET_DEVICE_COUNT);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                retval.Code = ReturnCode.Error;
            }
            return retval;
        }

        /// <summary>
        /// Links the listed user groups to one device. Success depends only on the repository's
        /// boolean result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue AttachUserGroupsToDevice(string deviceId, IList<long> userGroupIds)
        {
            NCheckServiceReturnValue retval = new NCheckServiceReturnValue();
            try
            {
                long devId = Convert.ToInt64(deviceId);
                // The id list is handed over unchanged. Its contents are not checked or
                // deduplicated here.
                if (_deviceRepository.AttachUserGroups(devId, userGroupIds))
                {
                    retval.Code = ReturnCode.Ok;
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(NCheckErrorMessage.ADMINSERVICE_ATTACH_USERGROUP);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                retval.Code = ReturnCode.Error;
            }
            return retval;
        }

        /// <summary>
        /// Removes the links between the listed user groups and the device, mirroring
        /// AttachUserGroupsToDevice.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DetachUserGroupsFromDevice(string deviceId, IList<long> userGroupIds)
        {
            NCheckServiceReturnValue retval = new NCheckServiceReturnValue();
            try
            {
                long devId = Convert.ToInt64(deviceId);
                // A false result leaves Code unassigned.
                if (_deviceRepository.DetachUserGroups(devId, userGroupIds))
                {
                    retval.Code = ReturnCode.Ok;
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(NCheckErrorMessage.ADMINSERVICE_DETach_USERGROUP);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                retval.Code = ReturnCode.Error;
            }
            return retval;
        }

        /// <summary>
        /// Lists the user groups currently attached to the device.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserGroup>> GetAttachedUserGroupsToDevice(string deviceId)
        {
            NCheckServiceReturnValue<IList<UserGroup>> retval = new NCheckServiceReturnValue<IList<UserGroup>>();
            try
            {
                long devId = Convert.ToInt64(deviceId);
                // Whatever the repository returns is passed through, and Code is Ok once the call
                // returns.
                retval.ReturnValue = _deviceRepository.GetAttachedUserGroups(devId);
                retval.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(NCheckErrorMessage.ADMINSERVICE_GET_ATT_USERGROUP);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                retval.Code = ReturnCode.Error;
            }
            return retval;
        }

        /// <summary>
        /// Fetches the custom fields of the customer-to-device relation for one customer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<CustomerToDeviceCustom>> GetCustomFieldsFromCustomerToDevice(string customerId)
        {
            NCheckServiceReturnValue<IList<CustomerToDeviceCustom>> retval = new NCheckServiceReturnValue<IList<CustomerToDeviceCustom>>();
            try
            {
                long custId = Convert.ToInt64(customerId);
                // The converted customer id is the only filter passed to the repository.
                retval.ReturnValue = _deviceRepository.GetCustomerToDeviceCustomFields(custId);
                retval.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(NCheckErrorMessage.ADMINSERVICE_GET_CUSTTODEV_CUSTFIELDS);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                retval.Code = ReturnCode.Error;
            }
            return retval;
        }

        /// <summary>
        /// The result is reported in ReturnValue: 0 when RemoveAll succeeds and -1 when it returns
        /// false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt DeleteAllDevices(string customerId)
        {
            NCheckServiceReturnValueInt retval = new NCheckServiceReturnValueInt();
            try
            {
                // Pre-set so that a false result from RemoveAll is still visible. Code is Ok in
                // both cases, so callers must read ReturnValue.
                retval.ReturnValue = -1;
                if(_deviceRepository.RemoveAll())
                {
                    retval.ReturnValue = 0;
                }
         
                // Reached whether or not RemoveAll succeeded. Only an exception produces
                // ReturnCode.Error.
                retval.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(NCheckErrorMessage.ADMINSERVICE_DEL_ALL_DEVICE);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                retval.Code = ReturnCode.Error;
            }
            return retval;
        }

        /// <summary>
        /// -1 requests a new log entry. Any other id updates an existing entry.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueLong PutErrorModality(string errorModalityId, ErrorModality entity)
        {
            NCheckServiceReturnValueLong retval = new NCheckServiceReturnValueLong();

            try
            {
                // On the update path ReturnValue stays the given id. On the insert path the out
                // parameter below replaces it with the new id.
                long id = Convert.ToInt64(errorModalityId);
                if (id != -1)
                {
                    // checking that the error modality log exists
                    if(_eventLoggingRepository.GetErrorModalitiesLog(id)!=null)
                    {
                        // Runs only after GetErrorModalitiesLog confirms the entry exists. For an
                        // unknown id, Code stays unassigned and ReturnValue is that id.
                        _eventLoggingRepository.UpdateErrorModalitiesLog(entity);
                        retval.Code = ReturnCode.Ok;
                    }
                }
                else
                {
                    // Goes through the private helper so the customer's log is trimmed before
                    // insertion. The new id arrives through the out parameter.
                    if(AddErrorModalitiesLog(entity, out id))
                    {
                        retval.Code = ReturnCode.Ok;
                    }
                }
                retval.ReturnValue = id;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(NCheckErrorMessage.ADMINSERVICE_PUT_ERRMODALITY);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                // On exception the caller always gets -1, even if an id was already assigned
                // above.
                retval.ReturnValue = -1;
                retval.Code = ReturnCode.Error;
            }
            return retval;
        }

        /// <summary>
        /// Keeps each customer's log at most at the configured maximum. It first trims the log to
        /// maxCount - 1 entries, then adds one. With maxCount 100 and count 100, one entry is
        /// removed and the add brings the count back to 100. With count 103, n = 4 removals leave
        /// 99 before the add. With count below maxCount, nothing is removed. This helper has no
        /// try/catch, so repository exceptions reach PutErrorModality's handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AddErrorModalitiesLog(ErrorModality errorModality, out long id)
        {
            #region keep at most the configured number of error modalities logs and delete the oldest
            // Both counts are per customer, taken from the entity's CustomerId.
            int count = _eventLoggingRepository.GetErrorModalityCountByCustomerId(errorModality.CustomerId);
            int maxCount = _settingsRepository.GetErrorModaltiesMaxCount(errorModality.CustomerId);
            if (count == maxCount)
            {
                // Removes the entry the repository reports as first for this customer, which the
                // region heading describes as the oldest.
                long f_id = _eventLoggingRepository.GetFirstErrorModalitiesLogIdByCustomer(errorModality.CustomerId);
                _eventLoggingRepository.RemoveErrorModalitiesLog(new List<long>() { f_id });
            }
            else
                if (count > maxCount) 
                {
                    // The extra 1 makes room for the entry about to be added. For example, count
                    // 105 with maxCount 100 removes 6.
                    int n = count - maxCount + 1; // remove all extra error modalities logs
                    for (int i = 0; i < n; i++)
                    {
                        // The first id is queried again on each pass, because the previous removal
                        // changes which entry is first.
                        long f_id = _eventLoggingRepository.GetFirstErrorModalitiesLogIdByCustomer(errorModality.CustomerId);
                        _eventLoggingRepository.RemoveErrorModalitiesLog(new List<long>() { f_id });
                    }
                }
            #endregion

            // The result mirrors the repository's add. Trimming has already happened even if this
            // add fails.
            if (_eventLoggingRepository.AddErrorModalitiesLog(errorModality, out id))
            {
                return true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DeleteErrorModality(IList<long> errorModalityIds)
        {
            NCheckServiceReturnValue retval = new NCheckServiceReturnValue();
            try
            {
                // The id list is passed through unchanged, so there is no string conversion here
                // that could throw a FormatException.
                if(_eventLoggingRepository.RemoveErrorModalitiesLog(errorModalityIds))
                {
                    retval.Code = ReturnCode.Ok;
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(NCheckErrorMessage.ADMINSERVICE_DEL_ERRMODALITY);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                retval.Code = ReturnCode.Error;
            }
            return retval;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<ErrorModality> GetErrorModality(string errorModalityId)
        {
            NCheckServiceReturnValue<ErrorModality> retval = new NCheckServiceReturnValue<ErrorModality>();
            try
            {
                long id = Convert.ToInt64(errorModalityId);
                // Whatever the repository returns for the id is passed through, and Code is Ok as
                // long as nothing throws.
                retval.ReturnValue = _eventLoggingRepository.GetErrorModalitiesLog(id);
                retval.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(NCheckErrorMessage.ADMINSERVICE_GET_ERRMODALITY);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                retval.Code = ReturnCode.Error;
            }
            return retval;
        }
    }
}
