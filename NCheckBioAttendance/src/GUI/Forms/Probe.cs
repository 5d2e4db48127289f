using System;

namespace NCheck.Infastructure.Beacon
{
    /// <summary>
    /// The LAN discovery probe of the settings dialog: BeaconLib's Probe, with the OnStopped event the dialog waits
    /// for to enable its connection panel again, raised when Stop ends the search.
    /// </summary>
    public class Probe : BeaconLib.Probe
    {
        public event Action OnStopped;

        public Probe(string beaconType)
            : base(beaconType)
        {
        }

        public new void Stop()
        {
            base.Stop();
            OnStopped?.Invoke();
        }
    }
}
