/*
 * Exposes administrator operations for customers, their attached tasks, events and devices,
 * per-customer password settings, external executables, delete logs and device registration. Most
 * methods follow one pattern: create a return object, turn a string id into a long with
 * Convert.ToInt64, make one repository call, and set Code to Ok. If anything in that try block
 * throws, they log a message plus the exception and set Code to Error rather than rethrowing.
 * Device registration works differently. PutDevice, PutDeviceByMac and PutAuthenticatedDevice all
 * funnel into InternalPutDevice, which chooses between updating, inserting or rediscovering a
 * device, sets its status, links a new device to the first task's policies and events, and finally
 * rereads the stored device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Services;
using NCheck.Infastructure.Interfaces.Repositories;
using System.ServiceModel;
using ServiceUtil;
using System.Web.Security;
using System.Runtime.CompilerServices;
using Module.Utility.Util;

namespace NCheck.Infastructure.Service
{
    public partial class LocalAdministratorService : IAdministratorService
    {
        #region IAdministratorService Members

        /// <summary>
        /// Get Customer Range
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<Customer>> GetCustomerRange(int startIndex, int count)
        {
            // Passes startIndex and count to the customer repository's range query without
            // checking them. On an exception, ReturnValue is never assigned and only Code reports
            // the failure.
            NCheckServiceReturnValue<IList<Customer>> _retVal = new NCheckServiceReturnValue<IList<Customer>>();
            try
            {
                _retVal.ReturnValue = _customerRepository.GetRangeById(startIndex, count);
                _retVal.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                // Each catch block in this class part writes the same two entries: a fixed context
                // message, then the exception itself.
                NLogger.GetLogger(ModuleName.Service).LogError("Could not get customer info");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                _retVal.Code = ReturnCode.Error;
            }
            return _retVal;
        }

        /// <summary>
        /// Get customer count
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt CustomerCount()
        {
            // Reports the repository's customer count as ReturnValue. On an exception, ReturnValue
            // is not assigned and Code is Error.
            NCheckServiceReturnValueInt _retVal = new NCheckServiceReturnValueInt();
            try
            {
                _retVal.ReturnValue = _customerRepository.GetCustomerCount();
                _retVal.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Could not get customer count info");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                _retVal.Code = ReturnCode.Error;
            }
            return _retVal;
        }

        /// <summary>
        /// Attach Tasks to Customer
        /// </summary>
        /// <param name="customerId">Customer Id</param>
        /// <param name="taskIds"> Taks Id list to Attach</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue AttachTasksToCustomer(string customerId, IList<long> taskIds)
        {
            // Code becomes Ok only when AttachTasks returns true. When it returns false, nothing
            // here assigns Code and nothing is logged, so the caller sees whatever Code the new
            // return object was constructed with.
            NCheckServiceReturnValue _retVal = new NCheckServiceReturnValue();
            try
            {
                // Convert.ToInt64 throws FormatException or OverflowException for a non-numeric or
                // out-of-range string, which the catch turns into Error. A null string converts to
                // 0, so it reaches the repository as customer 0.
                var customerIdInt = Convert.ToInt64(customerId);
                if (_customerRepository.AttachTasks(customerIdInt, taskIds))
                {
                    _retVal.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Could not attach tasks to customer to persist");
                NLogger.GetLogger(ModuleName.Service).LogException(ex); ;
                _retVal.Code = ReturnCode.Error;
            }
            return _retVal;
        }

        /// <summary>
        /// Detach Taks from Customers
        /// </summary>
        /// <param name="customerId">Customer Id</param>
        /// <param name="taskIds">Taks Id list to be detached</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DetachTasksFromCustomer(string customerId, IList<long> taskIds)
        {
            // Mirrors AttachTasksToCustomer: Ok only when DetachTasks returns true. The catch logs
            // the same message text as the attach method, so the log line alone does not tell the
            // two operations apart.
            NCheckServiceReturnValue _retVal = new NCheckServiceReturnValue();
            try
            {
                var customerIdInt = Convert.ToInt64(customerId);
                if (_customerRepository.DetachTasks(customerIdInt, taskIds))
                {
                    _retVal.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Could not attach tasks to customer to persist");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                _retVal.Code = ReturnCode.Error;
            }
            return _retVal;
        }

        /// <summary>
        /// Get Attached Tasks From Customer
        /// </summary>
        /// <param name="customerId"> Customer Id </param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<TaskWithGroups>> GetAttachedTasksFromCustomer(string customerId)
        {
            // Returns the task-with-groups list from the customer repository exactly as the
            // repository hands it back. Code is Ok whenever the call does not throw, including
            // when the list is empty.
            NCheckServiceReturnValue<IList<TaskWithGroups>> _retVal = new NCheckServiceReturnValue<IList<TaskWithGroups>>();
            try
            {
                var customerIdInt = Convert.ToInt64(customerId);
                _retVal.ReturnValue = _customerRepository.GetAttachedTasks(customerIdInt);
                _retVal.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Could not get attached tasks from the customer");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                _retVal.Code = ReturnCode.Error;
            }
            return _retVal;
        }

        /// <summary>
        /// Get Attached Events From Customer
        /// </summary>
        /// <param name="customerId">Customer Id</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<Event>> GetAttachedEventsFromCustomer(string customerId)
        {
            // Same shape as the task lookup, but asks the customer repository for the events
            // attached to the converted customer id.
            NCheckServiceReturnValue<IList<Event>> _retVal = new NCheckServiceReturnValue<IList<Event>>();
            try
            {
                var customerIdInt = Convert.ToInt64(customerId);
                _retVal.ReturnValue = _customerRepository.GetAttachedEvents(customerIdInt);
                _retVal.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Could not get attached event from the customer");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                _retVal.Code = ReturnCode.Error;
            }
            return _retVal;
        }

        /// <summary>
        /// Get Attached Devices To Customer
        /// </summary>
        /// <param name="customerId">Customer Id</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<Device>> GetAttachedDevicesToCustomer(string customerId)
        {
            // Asks the device repository, not the customer repository, for the customer's devices,
            // but keeps the same convert, call and Ok pattern.
            NCheckServiceReturnValue<IList<Device>> _retVal = new NCheckServiceReturnValue<IList<Device>>();
            try
            {
                var customerIdInt = Convert.ToInt64(customerId);
                _retVal.ReturnValue = _deviceRepository.GetCustomerDeviceList(customerIdInt);
                _retVal.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Could not get attached devices from the customer");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                _retVal.Code = ReturnCode.Error;
            }
            return _retVal;
        }

        /// <summary>
        /// Get Password Configured For First Time
        /// </summary>
        /// <param name="customerId">Customer Id</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool GetPasswordConfiguredForFirstTime(string customerId)
        {
            // Reads the per-customer flag from the settings repository. ReturnValue is meaningful
            // only when Code is Ok, because the catch never assigns it.
            NCheckServiceReturnValueBool _retVal = new NCheckServiceReturnValueBool();
            try
            {
                var customerIdInt = Convert.ToInt64(customerId);
                _retVal.ReturnValue = _settingsRepository.GetPasswordConfigred(customerIdInt);
                _retVal.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Could not get is password configured for customer");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                _retVal.Code = ReturnCode.Error;
            }
            return _retVal;
        }

        /// <summary>
        /// Set Password Configured For First Time
        /// </summary>
        /// <param name="customerId">Customer Id</param>
        /// <param name="isConfigured">IsConfigured or Not</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue SetPasswordConfiguredForFirstTime(string customerId, bool isConfigured)
        {
            // Ok is set only when SetPasswordConfigured returns true. A false result leaves Code
            // as constructed and writes no log entry.
            NCheckServiceReturnValue _retVal = new NCheckServiceReturnValue();
            try
            {
                var customerIdInt = Convert.ToInt64(customerId);
                if (_settingsRepository.SetPasswordConfigured(customerIdInt, isConfigured))
                {
                    _retVal.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Could not persist is password configured for customer");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                _retVal.Code = ReturnCode.Error;
            }
            return _retVal;
        }

        /// <summary>
        /// Get Use Seperate Password For WebUi
        /// </summary>
        /// <param name="customerId">Customer Id</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool GetUseSeperatePasswordForWebUi(string customerId)
        {
            // Reads the per-customer separate-WebUi-password option from the settings repository.
            // A conversion or repository failure is reported through Code alone.
            NCheckServiceReturnValueBool _retVal = new NCheckServiceReturnValueBool();
            try
            {
                var customerIdInt= Convert.ToInt64(customerId);
                _retVal.ReturnValue = _settingsRepository.GetUseSeperatePasswordForWebUi(customerIdInt);
                _retVal.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Could not get is seperate password option for customer");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                _retVal.Code = ReturnCode.Error;
            }
            return _retVal;
        }

        /// <summary>
        /// Set Use Seperate Password For WebUi
        /// </summary>
        /// <param name="customerId">Customer Id</param>
        /// <param name="value">Value is use Seperate Password</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue SetUseSeperatePasswordForWebUi(string customerId, bool value)
        {
            // Like the other setters, Ok depends on the repository's boolean result, and a false
            // result is not logged.
            NCheckServiceReturnValue _retVal = new NCheckServiceReturnValue();
            try
            {

                var customerIdInt = Convert.ToInt64(customerId);
                if (_settingsRepository.SetUseSeperatePasswordForWebUi(customerIdInt, value))
                {
                    _retVal.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Could not persist is seperate password option for customer");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                _retVal.Code = ReturnCode.Error;
            }
            return _retVal;
        }

        /// <summary>
        /// Get Has Seperate Password For WebUi
        /// </summary>
        /// <param name="customerId">Customer Id</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool GetHasSeperatePasswordForWebUi(string customerId)
        {
            // The id is converted inside the argument list but still within the try block, so a
            // bad id is logged and reported as Error like in the other methods.
            NCheckServiceReturnValueBool _retVal = new NCheckServiceReturnValueBool();
            try
            {
                _retVal.ReturnValue = _userRepository.HasWebUiPasswrodForAdmin(Convert.ToInt64(customerId));
                _retVal.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Could not detect is webui password is configured for admin");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                _retVal.Code = ReturnCode.Error;
            }
            return _retVal;
        }

        /// <summary>
        /// Detach Web Iterface Password
        /// </summary>
        /// <param name="customerId">Customer Id</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DetachWebUiPassword(string customerId)
        {
            // Unlike the other customer methods, this one passes the raw string id to the user
            // repository without converting it, so no parse error can arise here. Code becomes Ok
            // only if RemoveWebIdentificationRecords returns true.
            NCheckServiceReturnValue _retVal = new NCheckServiceReturnValue();
            try
            {
                if (_userRepository.RemoveWebIdentificationRecords(customerId))
                {
                    _retVal.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Could not detach webui password");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                _retVal.Code = ReturnCode.Error;
            }
            return _retVal;
        }

        #region External Executables

        /// <summary>
        /// Put External Executable
        /// </summary>
        /// <param name="entity">External Executable</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueLong PutExternalExecutable(ExternalExecutable entity)
        {
            // Both outcomes of AddExternalExecutable set Code explicitly. Whenever no exception
            // occurs, ReturnValue receives the out id even if the add reported false.
            NCheckServiceReturnValueLong _retVal = new NCheckServiceReturnValueLong();
            try
            {
                // C# requires the repository to assign this out variable before it returns
                // normally, so it holds a value when it is copied into ReturnValue below.
                long externalExecutableId;
                if (_settingsRepository.AddExternalExecutable(entity, out externalExecutableId))
                {
                     _retVal.Code = ReturnCode.Ok;
                }
                else
                    _retVal.Code = ReturnCode.Error;
                _retVal.ReturnValue = externalExecutableId;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Could not persist Executable");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                // On an exception the id returned is -1, alongside Code set to Error.
                _retVal.ReturnValue = -1;
                _retVal.Code = ReturnCode.Error;
            }
            return _retVal;
        }

        /// <summary>
        /// Delete External Executable
        /// </summary>
        /// <param name="id">Entity ID</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DeleteExternalExecutable(string id)
        {
            // Converts the id and reports Ok only when the settings repository confirms the
            // delete. A false result leaves Code as constructed.
            NCheckServiceReturnValue _retVal = new NCheckServiceReturnValue();
            try
            {
                var executableId = Convert.ToInt64(id);
                if (_settingsRepository.DeleteExternalExecutable(executableId))
                {
                    _retVal.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Coud not delete the executable");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                _retVal.Code = ReturnCode.Error;
            }
            return _retVal;
        }

        /// <summary>
        /// Update External Executables
        /// </summary>
        /// <param name="clientCode">Client Code</param>
        /// <param name="lastUpdatedTime">Last Updated Time</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool UpdateExternalExecutable(string clientCode, DateTime lastUpdatedTime)
        {
            // ReturnValue becomes true only together with Code Ok. If the repository returns
            // false, neither field is assigned here; on an exception only Code is set to Error.
            NCheckServiceReturnValueBool _retVal = new NCheckServiceReturnValueBool();
            try
            {
                if (_settingsRepository.UpdateExternalExecutables(clientCode, lastUpdatedTime))
                {
                    _retVal.ReturnValue = true;
                    _retVal.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Could not get external executable ChangeInfo");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                _retVal.Code = ReturnCode.Error;
            }
            return _retVal;
        }


        /// <summary>
        /// Get External Executables
        /// </summary>
        /// <param name="clientCode">Client Code</param>
        /// <param name="startIndex">start index</param>
        /// <param name="count">Count</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<ExternalExecutable>> GetExternalExecutables(string clientCode, int startIndex, int count)
        {
            // Passes clientCode and the paging window straight to the settings repository. No id
            // is converted, so any error comes from the repository call.
            NCheckServiceReturnValue<IList<ExternalExecutable>> _retVal = new NCheckServiceReturnValue<IList<ExternalExecutable>>();
            try
            {
                _retVal.ReturnValue = _settingsRepository.GetExecutableRangeById(clientCode, startIndex, count);
                _retVal.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Could not get external executables");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                _retVal.Code = ReturnCode.Error;
            }
            return _retVal;
        }

        #endregion

        #region Proxy Services

        /// <summary>
        /// Get DeleteLog
        /// </summary>
        /// <param name="customerId">customer Id</param>
        /// <param name="lastupdatedTime">last updateed time</param>
        /// <param name="startIndex">Start Index</param>
        /// <param name="count">Add Count</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<DeleteLog>> GetDeleteLog(string customerId, DateTime lastupdatedTime, int startIndex, int count)
        {
            var context = OperationContext.Current.ServiceSecurityContext;
            NCheckServiceReturnValue<IList<DeleteLog>> _retVal = new NCheckServiceReturnValue<IList<DeleteLog>>();
            try
            {
                // Asks the customer repository for delete-log entries for the customer. The
                // entries are selected by lastupdatedTime, startIndex and count in whatever way
                // the repository applies them. Any exception, including a bad customer id, becomes
                // Error.
                _retVal.ReturnValue = _customerRepository.GetDeleteLog(Convert.ToInt64(customerId), lastupdatedTime, startIndex, count);
                _retVal.Code = ReturnCode.Ok;

            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Could not get delete log");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                _retVal.Code = ReturnCode.Error;
            }
            return _retVal;
        }

        #endregion

        #region Put Device

        /// <summary>
        /// Put Device
        /// </summary>
        /// <param name="deviceId">Device Id</param>
        /// <param name="entity">Device entity</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<Device> PutDevice(string deviceId, Device entity)
        {
            // ServiceSecurityContext.Current is null when the call carries no security context.
            // Only a caller whose primary identity name equals the server-role constant is
            // registered as authenticated. Every other caller, including one with no context, goes
            // down the ordinary path with an empty MAC address.
            ServiceSecurityContext context = ServiceSecurityContext.Current;
            if (context != null && context.PrimaryIdentity.Name.Equals(AdminServiceConstants.ROLE_SERVER))
            {
                // Server agent initiated the register command
                return InternalPutDevice(deviceId, string.Empty, entity, true);
            }
            else
                return
                    InternalPutDevice(deviceId, string.Empty, entity);

        }

        /// <summary>
        /// Put Device By Mac
        /// </summary>
        /// <param name="deviceId">Device Id</param>
        /// <param name="macAddress">Mac addresss</param>
        /// <param name="entity">Device</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<Device> PutDeviceByMac(string deviceId, string macAddress, Device entity)
        {
            // This is the only entry point that supplies a MAC address. InternalPutDevice uses it,
            // together with customer id and device code, to find an existing device, and calls
            // through here are never treated as authenticated.
            return
                InternalPutDevice(deviceId, macAddress, entity);
        }

        /// <summary>
        /// Puth Authenticated Device
        /// </summary>
        /// <param name="deviceId">Device</param>
        /// <param name="entity">Device</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<Device> PutAuthenticatedDevice(string deviceId,
            Device entity)
        {
            // Always passes isAuthenticatedDevice as true, whoever the caller is, with an empty
            // MAC address. PutDevice grants that flag only to the server identity.
            return
                  InternalPutDevice(deviceId, string.Empty, entity, true);
        }

        /// <summary>
        /// Internal Put Device
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="macAddress"></param>
        /// <param name="entity"></param>
        /// <param name="isAuthenticatedDevice"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private NCheckServiceReturnValue<Device> InternalPutDevice(string deviceId, string macAddress, Device entity, bool isAuthenticatedDevice = false)
        {
            // A deviceId of -1 means a device is registering and may already exist under the same
            // code; any other value means an update to a known device. Every path that finishes
            // normally rereads the device by id, so the caller receives the stored fields rather
            // than the submitted entity.
            NCheckServiceReturnValue<Device> retVal = new NCheckServiceReturnValue<Device>();

            // This parse runs before the try block, so a non-numeric or out-of-range deviceId
            // throws to the caller instead of producing an Error code. A null deviceId converts to
            // 0 and therefore takes the update branch.
            var devIdInt = Convert.ToInt64(deviceId);

            try
            {
                if (devIdInt != -1)
                {
                    //It is attemping to update the existing device
                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage(string.Format("Device id is {0}. sender device code is {1}", devIdInt, entity.DeviceCode));
                    // IsSameDevice is checked against the submitted device code. On a match, the
                    // status is forced to Active before saving, overriding whatever status the
                    // client sent.
                    if (Module.Utility.Util.DeviceUtil.IsSameDevice(entity.DeviceCode))
                        entity.Status = DeviceStatus.Active;

                    // A false result from UpdateDevice is only logged. Processing continues, and
                    // the method can still return Ok.
                    if (!_deviceRepository.UpdateDevice(entity))
                    {
                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Previous information was not updated");
                    }
                    // After the save, a device whose status is still NotDefined is sent an
                    // activation message. The log text calls this state PendingAcceptance.
                    if (entity.Status == DeviceStatus.NotDefined)
                    {
                        this.SendDeviceActivationMessage(devIdInt);

                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Device Status changed to PendingAcceptance");



                    }
                }
                else
                {
                    //It is attemping to insert new value
                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage(string.Format("Device id is {0}.  New device is attempeting tregister", devIdInt));
                    //First check weather the device is already available

                    var existingDevice = _deviceRepository.GetDeviceByCode(entity.CustomerId, entity.DeviceCode, macAddress);

                    // No stored device matches the customer id, code and MAC, so the status is
                    // chosen by device type before the insert. A Client becomes Active if the
                    // customer's auto-accept setting is on, its code passes IsSameDevice, or the
                    // call is authenticated; otherwise it becomes NotDefined. A ControlPanel is
                    // always Active. Any other type keeps the status it arrived with.
                    if (existingDevice == null)
                    {
                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage(string.Format("There is no such a device registered in customerId {0} and the activation code is {1}", entity.CustomerId, entity.DeviceCode));
                        if (entity.DeviceType == DeviceType.Client)
                        {

                            // The settings lookup comes first in this OR, so the auto-accept
                            // setting is read for every new Client, even an authenticated one.
                            // Example: with auto-accept off and a code that fails IsSameDevice, a
                            // Client sent through PutDeviceByMac is stored as NotDefined, while
                            // the same request through PutAuthenticatedDevice is stored as Active.
                            if (_settingsRepository.GetAutomaticallyAcceptClients(entity.CustomerId) || Module.Utility.Util.DeviceUtil.IsSameDevice(entity.DeviceCode) || isAuthenticatedDevice)
                            {
                                entity.Status = DeviceStatus.Active;
                                NLogger.GetLogger(ModuleName.Service).LogInfoMessage(string.Format("The setting decide the client automatically accepted"));
                            }
                            else
                            {
                                // This insert path sends no activation message for a NotDefined
                                // device; only the update and rediscovery paths do.
                                entity.Status = DeviceStatus.NotDefined;
                                NLogger.GetLogger(ModuleName.Service).LogInfoMessage(string.Format("The setting decide the client pending for accept"));
                            }
                        }
                        else if (entity.DeviceType == DeviceType.ControlPanel)
                        {
                            entity.Status = DeviceStatus.Active;
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage(string.Format("A gatway tryes to persist. client is not considered  for tasks and events so directly accepted"));
                        }

                        // AddDevice writes the new id into devIdInt through its out parameter,
                        // replacing -1. That id is then used for policy and event linking and for
                        // the final reread.
                        if (_deviceRepository.AddDevice(entity, out devIdInt))
                        {

                            var policyNames = new List<string>();
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage(string.Format("New device is persisted. Now going for assining previous tasks and events"));

                            //First you mnuts have one default taks in each customer
                            IList<Task> tasksc = _taskRepository.GetRangeById(0, 1);
                            // The task at start index 0, count 1, is treated as the default task.
                            // If the repository returns no tasks, First throws
                            // InvalidOperationException after the device has already been added,
                            // and the outer catch reports Error.
                            var defaulttask = tasksc.First();
                            // Collects the names of the default task's id policies, because
                            // AttachIdPolicies takes names rather than ids.
                            _taskRepository.GetIdPolicies(defaulttask.TaskId).ToList().ForEach(idPolicy => policyNames.Add(idPolicy.Name));

                            //For meaning it is considering that there is atleast one default task
                            if (policyNames.Count > 0)
                            {
                                //Attach the policied which are available in the task list
                                _deviceRepository.AttachIdPolicies(devIdInt, policyNames);

                                // This runs only when the default task has at least one policy.
                                // The new device is then attached to each event of the default
                                // task, with one repository call per event.
                                var accessEvents = _taskRepository.GetAttachedEvents(defaulttask.TaskId);   //Get the events which are visibale to all tasks
                                foreach (var accessEvent in accessEvents)
                                {
                                    _eventsRepository.AttachDevices(accessEvent.EventId, new List<long>() { devIdInt });   //attach thd device to events which are visible to a grpoup
                                }
                            }
                            // Code is set to Ok here and again after the reread below. An
                            // exception in the reread still turns it into Error through the catch.
                            retVal.Code = ReturnCode.Ok;
                            //Persist is success
                        }
                        else
                        {
                            // A failed insert returns at once with Error and no ReturnValue,
                            // skipping the reread. This error path logs no exception, only the
                            // message.
                            NLogger.GetLogger(ModuleName.Service).LogError("Could not persist the new device");
                            retVal.Code = ReturnCode.Error;
                            return retVal;
                        }
                    }
                    else
                    {
                        // Rediscovered device: the submitted entity takes the stored id and is
                        // saved over the stored record, with some stored fields taking precedence.
                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage(string.Format("Device is already registered. Existing device information is updated"));
                        entity.DeviceId = existingDevice.DeviceId;
                        // For a Client, IsConnected is set to true and the stored status replaces
                        // the submitted one. Other device types keep the status they sent.
                        if (entity.DeviceType == DeviceType.Client)
                        {
                            entity.IsConnected = true;
                            entity.Status = existingDevice.Status;
                        }
                        // Here IsSameDevice is checked against the stored code, whereas the update
                        // branch checks the submitted code. A match or an authenticated call sets
                        // Active after the Client status copy above, so it overrides a stored
                        // NotDefined.
                        if (Module.Utility.Util.DeviceUtil.IsSameDevice(existingDevice.DeviceCode) || isAuthenticatedDevice)
                            entity.Status = DeviceStatus.Active;
                        // A non-empty stored description is kept, so re-registering cannot blank
                        // or replace it. If the stored description is empty, the submitted one is
                        // saved.
                        if (!string.IsNullOrEmpty(existingDevice.Description))
                        {
                            entity.Description = existingDevice.Description;
                        }
                        // The boolean result of UpdateDevice is not checked on this path.
                        _deviceRepository.UpdateDevice(entity);
                        // devIdInt still holds -1 until this assignment. Without it, the final
                        // GetDevice would look up id -1.
                        devIdInt = existingDevice.DeviceId;
                        // Example: a Client stored as NotDefined that re-registers
                        // unauthenticated, with a stored code that fails IsSameDevice, stays
                        // NotDefined and gets another activation message on every attempt.
                        if (entity.Status == DeviceStatus.NotDefined)
                        {
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage(string.Format("Sending message to client for accepting of the connection"));


                            this.SendDeviceActivationMessage(devIdInt);

                        }
                    }
                }
                //Get the newly brought fileds from the repository
                var returnValue = _deviceRepository.GetDevice(devIdInt);

                // The returned device is read back by the final id on the update, insert and
                // rediscovery paths, so repository-filled fields are included.
                retVal.ReturnValue = returnValue;
                retVal.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Could not register the device");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                // ReturnValue is left unset on an exception. Repository changes made before the
                // throw, such as an added device, are not reverted here.
                retVal.Code = ReturnCode.Error;
            }
            return retVal;
        }

        #endregion
        #endregion
    }


}
