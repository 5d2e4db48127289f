/*
 * Exposes device and peripheral administration as service calls that each parse string ids with
 * Convert.ToInt64, call the device, settings or events repository, and wrap the result in an
 * NCheck return object whose Code reports success or failure. Every method catches any exception
 * and turns it into ReturnCode.Error, and all but SetDeviceConnected log it first, so callers must
 * read Code rather than expect exceptions. PutDeviceByUser links credential checking to device
 * storage and user association. PutOfflinePeripheral decides whether a peripheral reported by a
 * device is updated by id, matched by hardware id, or inserted and attached to the device and
 * every event.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Collections;
using System.Linq;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Infastructure.Interfaces.Repositories;

namespace NCheck.Infastructure.Service
{
    public partial class LocalAdministratorService : IAdministratorService
    {
        /// <summary>
        /// Marks a device connected or disconnected. Any exception, including a non-numeric id,
        /// becomes ReturnCode.Error without being logged. Convert.ToInt64 returns 0 for a null
        /// string, so a null id reaches the repository as device 0 rather than failing.
        /// </summary>
        public NCheckServiceReturnValueBool SetDeviceConnected(string deviceId, bool isConnected)
        {
            var r = new NCheckServiceReturnValueBool();
            r.Code = ReturnCode.Ok;
            try
            {
                _deviceRepository.SetDeviceConnected(Convert.ToInt64(deviceId), isConnected);
            }
            catch (Exception)
            {
                r.Code = ReturnCode.Error;
            }
            return r;
        }

        /// <summary>
        /// Verifies a login, then stores the posted device and associates it with the first
        /// verified user. Rejections are reported through ReturnValue.TaskState while Code stays
        /// Ok. Code is only non-Ok when the device store fails or an exception is thrown. If
        /// loginName is null or empty the whole block is skipped, so the call returns Ok with
        /// TaskState Success and an empty DeviceWithUserStatus, and nothing is stored.
        /// </summary>
        public NCheckServiceReturnValue<DeviceWithUserStatus> PutDeviceByUser(string deviceId, Device entity,
                                                            string loginName, string password)
        {
            var ret = new NCheckServiceReturnValue<DeviceWithUserStatus>();
            // ReturnValue is created up front so that every early return can set TaskState on it.
            ret.ReturnValue = new DeviceWithUserStatus();
            ret.ReturnValue.TaskState = TaskEnrollmentStatusCode.Success;
            ret.Code = ReturnCode.Ok;

            try
            {

                var userList = new Dictionary<User,int>();
                //verifico che se ho post un loginName/password, che questo sia valido
                if (!string.IsNullOrEmpty(loginName))
                {
                    // The password arrives base64-encoded. A string that is not valid base64
                    // throws FormatException, which the catch turns into ReturnCode.Error.
                    var ve = Convert.FromBase64String(password);
                    
                    bool licenseError;
                    // Verify fills userList through ref and licenseError through out. Both are
                    // read together with its bool result in the rejection test below.
                    var user = Verify(loginName, ve, IdentificationType.NotDefined, ref userList, out licenseError);

                    //verifico che loginName sia valido e fa parte della mia lista ritornata
                    if (!user || userList.Count == 0 || userList.First().Key.Status != UserStatus.Active || licenseError)
                    {
                        // Code is kept Ok on purpose: the client learns why enrollment was refused
                        // from TaskState, not from the service code.
                        ret.Code = ReturnCode.Ok;
                        if (!user || licenseError)
                        {
                            // Both branches give Error, so a failed login and a license problem
                            // look the same to the client.
                            if (licenseError)
                                ret.ReturnValue.TaskState = TaskEnrollmentStatusCode.Error;
                            else
                                ret.ReturnValue.TaskState = TaskEnrollmentStatusCode.Error;
                        }
                        else
                        {
                            // A verified login with no returned users is reported as
                            // UserBlockedFromDevice. A non-empty list reaches the else branch only
                            // when the first user is not Active.
                            if (userList.Count == 0)
                            {
                                ret.ReturnValue.TaskState = TaskEnrollmentStatusCode.UserBlockedFromDevice;
                            }
                            else
                            {
                                ret.ReturnValue.TaskState = TaskEnrollmentStatusCode.Error;
                            }
                        }

                        return ret;
                    }
                
                    //continuo con l'aggiornamento del device
                    entity.IsConnected = true;
                    // The posted entity is changed in place before it is stored, so the stored
                    // record is always connected and Active, whatever the client sent.
                    entity.Status = DeviceStatus.Active;
                    // Store happens only after the credential check has passed. On a rejected
                    // login no device record is written.
                    var preDevice = this.PutAuthenticatedDevice(deviceId, entity);


                    if (preDevice.Code != ReturnCode.Ok)
                    {
                        ret.Code = preDevice.Code;
                        return ret;
                    }

                    // A failed store returns its code straight away. SetDevice receives whatever
                    // ReturnValue came back.
                    ret.ReturnValue.SetDevice(preDevice.ReturnValue);
                    // Set again here because the stored device data is now part of the result.
                    // Success means the device was stored, whether or not a user is attached
                    // below.
                    ret.ReturnValue.TaskState = TaskEnrollmentStatusCode.Success;

                   //Associo al device la lista degli user
                    if (userList.Count > 0)
                    {
                        if (ret.Code == ReturnCode.Ok)
                        {

                            // Only the first entry enumerated from userList is attached. The
                            // device id comes from the stored device copied into ReturnValue, not
                            // from the deviceId string.
                            _deviceRepository.AttachDeviceToUser(userList.First().Key.UserId, ret.ReturnValue.DeviceId);
                        }
                    
                    }

                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(
                            ModuleName.Service).LogError("E' stata riscontrata un'eccezione durante l'enrollment del periferica postata dal client.");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                // An exception here also leaves the TaskState set so far in ReturnValue, so
                // callers should check Code first.
                ret.Code = ReturnCode.Error;
            }

            return ret;

        }

        /// <summary>
        /// Deletes a device by id. Code is set to Ok only when the repository reports a removal.
        /// Otherwise it keeps the value a new NCheckServiceReturnValue starts with.
        /// </summary>
        public NCheckServiceReturnValue DeleteDevice(string deviceId)
        {
            var ret = new NCheckServiceReturnValue();
            try
            {
                long DeviceId = Convert.ToInt64(deviceId);
                if (_deviceRepository.RemoveDevice(DeviceId))
                    ret.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(
                      ModuleName.Service).LogError("E' stata riscontrata un'eccezione durante la cancellazione di una device.");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.Error;
            }

            return ret;
        }


        /// <summary>
        /// Looks up one device. A missing device is not an error: ReturnValue stays unset and Code
        /// is still Ok, so callers must test ReturnValue for null.
        /// </summary>
        public NCheckServiceReturnValue<Device> GetDevice(string deviceId)
        {
            var ret = new NCheckServiceReturnValue<Device>();
            try
            {
                long DeviceId = Convert.ToInt64(deviceId);
                Device result =
                    _deviceRepository.GetDevice(DeviceId);

                if (result != null)
                {
                    ret.ReturnValue = result;
                }

                ret.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(
                      ModuleName.Service).LogError("E' stata riscontrata un'eccezione durante il recupero della device.");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.Error;
            }

            return ret;
        }

        /// <summary>
        /// Passes startIndex and count to the repository unchanged. Paging bounds and the ordering
        /// implied by GetRangeById are decided there.
        /// </summary>
        public NCheckServiceReturnValue<IList<Device>> GetDeviceRange(int startIndex, int count)
        {
            var ret = new NCheckServiceReturnValue<IList<Device>>();

            try
            {
                ret.ReturnValue =
                    _deviceRepository.GetRangeById(startIndex, count);

                ret.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(
                      ModuleName.Service).LogError("E' stata riscontrata un'eccezione durante il recupero delle device.");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.Error;
            }

            return ret;
        }


        /// <summary>
        /// Returns the total device count with no filter, as opposed to the filtered overload used
        /// by DeviceCountByFilter.
        /// </summary>
        public NCheckServiceReturnValueInt DeviceCount()
        {
            var ret = new NCheckServiceReturnValueInt();
            try
            {
                ret.ReturnValue =
                    _deviceRepository.GetDeviceCount();
                ret.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(
                      ModuleName.Service).LogError("E' stata riscontrata un'eccezione durante il recupero delle device.");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.Error;
            }
            return ret;
        }

        /// <summary>
        /// The int filter is cast straight to DeviceConnectionStatEnum. C# does no range check on
        /// this cast, so values outside the named members reach the repository as they are.
        /// </summary>
        public NCheckServiceReturnValueInt DeviceCountByFilter(string deviceId, int filter)
        {
            var ret = new NCheckServiceReturnValueInt();
            try
            {
                ret.ReturnValue =
                    _deviceRepository.GetDeviceCount((DeviceConnectionStatEnum)filter);
                ret.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(
                      ModuleName.Service).LogError("E' stata riscontrata un'eccezione durante il recupero delle device.");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.Error;
            }
            return ret;
        }

        /// <summary>
        /// Same pattern as DeviceCountByFilter, but it counts peripherals for the given connection
        /// state instead of devices.
        /// </summary>
        public NCheckServiceReturnValueInt PeripheralCount(string deviceId, int filter)
        {
            var ret = new NCheckServiceReturnValueInt();
            try
            {
                ret.ReturnValue =
                    _deviceRepository.GetPeripheralCount((DeviceConnectionStatEnum)filter);
                ret.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(
                      ModuleName.Service).LogError("E' stata riscontrata un'eccezione durante il recupero delle device.");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.Error;
            }
            return ret;

        }

        /// <summary>
        /// The device code is resolved within one customer. The third repository argument is passed
        /// as null.
        /// </summary>
        public NCheckServiceReturnValue<Device> GetDeviceByCode(string customerId, string deviceCode)
        {
            var ret = new NCheckServiceReturnValue<Device>();
            try
            {
                long CustomerId = Convert.ToInt64(customerId);
                // A code that matches no device leaves whatever the repository returns in
                // ReturnValue, with Code still Ok.
                ret.ReturnValue = _deviceRepository.GetDeviceByCode(CustomerId, deviceCode, null);
                ret.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(
                           ModuleName.Service).LogError("E' stata riscontrata un'eccezione durante il recupero della device.");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.Error;
            }
            return ret;
        }


        /// <summary>
        /// Stores, for one customer, whether newly seen client devices are accepted automatically.
        /// GetAutoStartNewDevices reads the same setting back.
        /// </summary>
        public NCheckServiceReturnValue SetAutoStartNewDevices(string customerId, bool autoStart)
        {
            var r = new NCheckServiceReturnValue();
            try
            {
                var custId = Convert.ToInt64(customerId);
                _settingsRepository.SetAutomaticallyAcceptClients(custId, autoStart);
                r.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(
                                  ModuleName.Service).LogError("E' stata riscontrata un'eccezione SetAutoStartNewDevices().");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                r.Code = ReturnCode.Error;
            }
            return r;
        }

        /// <summary>
        /// Reads the per-customer automatic-acceptance flag written by SetAutoStartNewDevices.
        /// </summary>
        public NCheckServiceReturnValueBool GetAutoStartNewDevices(string customerId)
        {
            var r = new NCheckServiceReturnValueBool();
            try
            {
                var custId = Convert.ToInt64(customerId);
                r.ReturnValue = _settingsRepository.GetAutomaticallyAcceptClients(custId);
                r.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(
                       ModuleName.Service).LogError("E' stata riscontrata un'eccezione durante il recupero dell autorizzazione di dispositivo automatica.");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                r.Code = ReturnCode.Error;
            }
            return r;
        }


        /// <summary>
        /// Attaches policies by name. Code becomes Ok only when the repository returns true. A
        /// false result leaves Code at its initial value without logging.
        /// </summary>
        public NCheckServiceReturnValue AttachIdPoliciesToDevice(string deviceId, IList<string> policyNames)
        {
            var r = new NCheckServiceReturnValue();
            try
            {
                var DeviceId = Convert.ToInt64(deviceId);
                if (_deviceRepository.AttachIdPolicies(DeviceId, policyNames))
                    r.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(
                      ModuleName.Service).LogError("E' stata riscontrata un'eccezione durante l'associazione dei policies al dispositivo.");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                r.Code = ReturnCode.Error;
            }
            return r;
        }

        /// <summary>
        /// Mirror of AttachIdPoliciesToDevice: Ok only when the repository confirms the detach.
        /// </summary>
        public NCheckServiceReturnValue DetachIdPoliciesFromDevice(string deviceId, IList<string> policyNames)
        {
            var r = new NCheckServiceReturnValue();
            try
            {
                var DeviceId = Convert.ToInt64(deviceId);

                if (_deviceRepository.DetachIdPolicies(DeviceId, policyNames))
                    r.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(
                      ModuleName.Service).LogError("E' stata riscontrata un'eccezione durante la rimozione dell associazione  del policies dal dispositivo.");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                r.Code = ReturnCode.Error;
            }
            return r;
        }

        /// <summary>
        /// Returns the policies currently attached to the device, as resolved by the repository
        /// from the parsed id.
        /// </summary>
        public NCheckServiceReturnValue<IList<IdPolicy>> GetAttachedIdPoliciesToDevice(string deviceId)
        {
            var r = new NCheckServiceReturnValue<IList<IdPolicy>>();
            try
            {
                var DeviceId = Convert.ToInt64(deviceId);
                r.ReturnValue = _deviceRepository.GetIdPolicies(DeviceId);
                r.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(
                      ModuleName.Service).LogError("E' stata riscontrata un'eccezione durante il recupero dei policies dal dispositivo.");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                r.Code = ReturnCode.Error;
            }
            return r;
        }

        /// <summary>
        /// Links a peripheral to a device and refreshes the peripheral's ModifiedDate. Code is Ok
        /// whenever no exception occurs, even if AttachPeripheral returns false and no update is
        /// made.
        /// </summary>
        public NCheckServiceReturnValue AttachPeripheralToDevice(string deviceId, string peripheralId)
        {
            var ret = new NCheckServiceReturnValue();
            try
            {
                long DeviceId = Convert.ToInt64(deviceId);
                long PeripheralId = Convert.ToInt64(peripheralId);

                // Both records are loaded before the attach because UpdatePeripheral later needs
                // the device and the peripheral objects.
                var peripheral = _deviceRepository.GetPeripheral(Convert.ToInt64(peripheralId));
                var localDevice = _deviceRepository.GetDevice(Convert.ToInt64(deviceId));

                // If GetPeripheral returns null, reading Disabled here throws, and the catch
                // reports ReturnCode.Error before any attach is tried.
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage(
                    String.Format("[LocalAdministratorService][AttachPeripheralToDevice] Disable peripheral={0}.", peripheral.Disabled.ToString()));

                if (_deviceRepository.AttachPeripheral(DeviceId, PeripheralId))
                {

                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage(
                        String.Format("[LocalAdministratorService][AttachPeripheralToDevice] Attach DeviceID={0} and peripheralID={1}.", deviceId, peripheralId));
                    //aggiorno lo stato della periferica
                    peripheral.ModifiedDate = DateTime.Now;
                    // Runs only after a successful attach. It stores the loaded peripheral with
                    // its new timestamp against the loaded device.
                    _deviceRepository.UpdatePeripheral(localDevice, peripheral);

                }
                ret.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(
                      ModuleName.Service).LogError("E' stata riscontrata un'eccezione durante l'associazione della periferica al dispositivo.");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.Error;
            }

            return ret;
        }

        /// <summary>
        /// Removes a peripheral only after checking that both the device and the peripheral exist.
        /// The &amp;&amp; chain stops at the first failure, so RemovePeripheral is never called for
        /// a missing record.
        /// </summary>
        public NCheckServiceReturnValue DetachPeripheralFromDevice(string deviceId, string peripheralId)
        {
            var ret = new NCheckServiceReturnValue();
            try
            {

                long DeviceId = Convert.ToInt64(deviceId);
                long PeripheralId = Convert.ToInt64(peripheralId);

                // RemovePeripheral receives only the peripheral id. The device id serves only the
                // existence check.
                if (_deviceRepository.GetDevice(DeviceId) != null &&
                    _deviceRepository.GetPeripheral(PeripheralId) != null
                    && _deviceRepository.RemovePeripheral(PeripheralId))
                {
                    ret.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(
                      ModuleName.Service).LogError("E' stata riscontrata un'eccezione durante la rimozione dell associazione della periferica dal dispositivo.");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.Error;
            }

            return ret;
        }

        /// <summary>
        /// Returns the peripherals linked to the device. No null check is made, so ReturnValue is
        /// whatever the repository yields.
        /// </summary>
        public NCheckServiceReturnValue<IList<Peripheral>> GetAttachedPeripheralToDevice(string deviceId)
        {
            var ret = new NCheckServiceReturnValue<IList<Peripheral>>();
            try
            {
                long DeviceId = Convert.ToInt64(deviceId);
                ret.ReturnValue =
                    _deviceRepository.GetAttachedPeripherals(DeviceId);
                ret.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(
                      ModuleName.Service).LogError("E' stata riscontrata un'eccezione durante il recupero delle periferiche associate al dispositivo.");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.Error;
            }

            return ret;
        }

        /// <summary>
        /// Salva su DB (insert se non esiste oppure update) una periferica rilevata offline da una BioCode.
        /// </summary>
        /// <param name="peripheralId">Id periferica -1 se non è stata ancora associata a BioCode</param>
        /// <param name="deviceId">Id BioCode</param>
        /// <param name="peripheral">Periferica</param>
        /// <returns>Id della periferica salvata</returns>
        public NCheckServiceReturnValueLong PutOfflinePeripheral(string peripheralId, string deviceId, Peripheral peripheral)
        {
            // Code and ReturnValue keep their initial values on the paths below that set neither,
            // for example when the device is unknown.
            var ret = new NCheckServiceReturnValueLong();
            try
            {
     
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage(
                    String.Format("[LocalAdministratorService][PutOfflinePeripheral] DeviceID={0} and peripheralID={1}.", deviceId, peripheralId));

                var PeripheralId = Convert.ToInt64(peripheralId);
                var DeviceId = Convert.ToInt64(deviceId);
                var device = _deviceRepository.GetDevice(DeviceId);
                // needToAdd stays true only when the peripheral was found neither by id nor by
                // hardware id, and so may be inserted.
                var needToAdd = true;
                if (device != null)
                {
                    // Known id path: the incoming peripheral object itself is saved. Code becomes
                    // Ok only if UpdatePeripheral returns true, and ReturnValue keeps the parsed
                    // id.
                    if (_deviceRepository.HasPeripheral(PeripheralId))
                    {
                        //periferica ha id diverso da -1 la salvo su DB
                        needToAdd = false;
                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage(
                            String.Format("[LocalAdministratorService][PutOfflinePeripheral] Updating DeviceID={0} and peripheralID={1}.", deviceId, peripheralId));
                        //aggiornare peripheral
                        if (_deviceRepository.UpdatePeripheral(device, peripheral))
                        {
                            ret.Code = ReturnCode.Ok;
                        }
                    }
                    else
                    {
                        //provo a recuperare periferica tramite hardware id
                        var p = _deviceRepository.GetPeripheralByDeviceAndHardwareId(DeviceId, peripheral.HardwareId);

                        if(p != null)
                        {
                            needToAdd = false;
                            // Only Status, ModifiedDate and Disabled are copied from the incoming
                            // data. All other stored fields of the matched peripheral are kept.
                            p.Status = peripheral.Status;
                            p.ModifiedDate = DateTime.Now;
                            p.Disabled = peripheral.Disabled;
                            _deviceRepository.UpdatePeripheral(device, p);
                            // The matched database id replaces the parsed one, so the caller
                            // learns the real id. For example, an incoming -1 becomes the id of
                            // the stored row.
                            PeripheralId = p.PeripheralId;
                            ret.Code = ReturnCode.Ok;
                        }
                    }

                    // Insertion needs both conditions. A peripheral sent with a non -1 id such as
                    // 42 that matches nothing is not added: ReturnValue is 42 and Code is left
                    // unset.
                    if (needToAdd && PeripheralId == -1)
                    {
                        //periferica non è in database, la salvo, id -> assegnato da db
                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage(
                            String.Format("[LocalAdministratorService][PutOfflinePeripheral] Adding new peripheral DeviceID={0}.", deviceId));
                        // AddPeripheral returns the new database id through out, overwriting the
                        // -1 held in PeripheralId.
                        if (_deviceRepository.AddPeripheral(peripheral, out PeripheralId))
                        {
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage(
                            String.Format("[LocalAdministratorService][PutOfflinePeripheral] Attaching added peripheral to device : DeviceID={0} PeripheralID={1}.", deviceId, PeripheralId));
                           // The attach result is not checked. Code becomes Ok once the insert
                           // itself has succeeded.
                           _deviceRepository.AttachPeripheral(DeviceId, PeripheralId);

                            //vado a recuperare la lista di eventi associati e
                            //aggiungo le nuove periferiche rilevate di default a tutti gli
                            //eventi possibili
                            var events = _eventsRepository.GetAllEvents();
                            // Each existing event gets the new peripheral attached, one repository
                            // call per event. With no events, the loop does nothing.
                            foreach (var ev in events)
                            {
                                _eventsRepository.AttachPeripherals(ev.EventId,
                                    new List<long> { PeripheralId });
                            }

                            ret.Code = ReturnCode.Ok;
                        }
                        
                    }

                    // Reached for every known device. It returns the updated, matched, inserted or
                    // unchanged parsed id.
                    ret.ReturnValue = PeripheralId;
                }//fine if (device != null)
                else
                {
                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage(
                    String.Format("[LocalAdministratorService][PutOfflinePeripheral] Device DeviceID={0} not found.", deviceId));
                }


            }
            catch (Exception ex)
            {
                NLogger.GetLogger(
                      ModuleName.Service).LogError("E' stata riscontrata un'eccezione durante l'inserimenro o aggiornamento della periferica rilevata offline.");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                // On an exception ReturnValue is forced to -1, the same value used for a
                // peripheral not yet in the database, so callers must rely on Code to tell an
                // error apart.
                ret.ReturnValue = -1;
                ret.Code = ReturnCode.Error;
            }
            return ret;
        }
    }
}
