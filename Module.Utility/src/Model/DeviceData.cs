/*
 * Extends Device with Active and Connected flags. Each assignment to either flag raises
 * PropertyChanged with the flag's name through onDevicePropertyChanged, so bound listeners can
 * follow a device going active or connecting.
 */
using NCheck.Core.Model;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace Module.Utility.Model
{
    public class DeviceData : Device, INotifyPropertyChanged
    {
        private bool _isActive;
        public bool Active
        {
            get { return _isActive; }

            set
            {
                _isActive = value;
                onDevicePropertyChanged("Active");
            }
        }

        private bool _isConnected;
        public bool Connected
        {
            get { return _isConnected; }
            set
            {
                _isConnected = value;
                onDevicePropertyChanged("Connected");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private  void onDevicePropertyChanged(string info) 
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }
    }
    
}
