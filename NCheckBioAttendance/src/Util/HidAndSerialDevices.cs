/*
 * Keeps an in-memory map, keyed by HardwareId, of fingerprint and face peripherals attached to the
 * current device. InitializeFromServer fills it from the administrator service and then raises
 * OnInitialized. Callers then read it through GetAll or the lookup methods, and add or replace
 * entries through PutPeripheral. The map is a ConcurrentDictionary, so single add, replace and
 * read operations can come from several threads. Exceptions from loading and storing are logged,
 * not rethrown.
 */
using Neurotec.Plugins;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows;
using Module.Utility.Model;
using System.Globalization;
using Module.Utility.Util;
using Neurotec.Devices;
using Neurotec.Licensing;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Infastructure.Util;


namespace NCheckBioAttendance.Util
{
    class HidAndSerialDevices
    {
        ConcurrentDictionary<String, Peripheral> hidAndSerialPeripherals;
        public event Action OnInitialized;

        public void InitializeFromServer()
        {
            try
            {
                var result = ServiceManager.AdministratorService.GetAttachedPeripheralToDevice(StaticData.Device.DeviceId.ToString(CultureInfo.InvariantCulture));
                if (result != null && result.Code == ReturnCode.Ok)
                {
                    // Only entries with Fp or Face capability are kept. TryAdd does not overwrite,
                    // so an entry whose HardwareId is already in the map keeps its earlier value.
                    foreach (var peripheral in result.ReturnValue.Where(x => (x.Capability == IdentificationType.Fp || x.Capability == IdentificationType.Face) && (x.CommInterface != CommunicationType.Usb && x.CommInterface != CommunicationType.Usb)))
                    {
                        hidAndSerialPeripherals.TryAdd(peripheral.HardwareId, peripheral);
                    }
                }
                // OnInitialized fires whenever the service call does not throw, even when the
                // result is null or not Ok and nothing was added.
                if (OnInitialized != null)
                    OnInitialized();
            }
            catch (Exception e) { NLogger.GetLogger(ModuleName.ControlPanel).LogException(e); }
        }

        public HidAndSerialDevices()
        {
            hidAndSerialPeripherals = new ConcurrentDictionary<String, Peripheral>();
        }

        public List<Peripheral> GetAll()
        {
            return hidAndSerialPeripherals.Values.ToList();
        }
        
        /// <summary>
        /// Finds the entry by scanning every value and comparing HardwareId rather than looking up
        /// the key. It returns the stored instance, or null when none matches.
        /// </summary>
        public Peripheral GetPeripheral(Peripheral value)
        {
            foreach (var item in hidAndSerialPeripherals)
            {
                if (item.Value.HardwareId.Equals(value.HardwareId))
                {
                    return item.Value;
                }
            }
            return null;
        }

        public Peripheral GetPeripheralByHardwareId(string value)
        {
            foreach (var item in hidAndSerialPeripherals)
            {
                if (item.Value.HardwareId.Equals(value))
                {
                    return item.Value;
                }
            }
            return null;
        }


        public bool HasKey(string value)
        {
            return hidAndSerialPeripherals.ContainsKey(value);
        }

        
        /// <summary>
        /// A null value is ignored. A new HardwareId is added and an existing one is replaced, so
        /// afterwards the map holds this instance under its HardwareId.
        /// </summary>
        public void PutPeripheral(Peripheral value)
        {
            try
            {
                if (value != null)
                {
                    var item = GetPeripheral(value);
                    if (item == null)
                    {
                        hidAndSerialPeripherals.TryAdd(value.HardwareId, value);
                    }
                    else
                    {
                        hidAndSerialPeripherals[value.HardwareId] = value;
                    }
                }
            }
            catch (Exception e) { NLogger.GetLogger(ModuleName.ControlPanel).LogException(e); }
        }
    }
}
