using NCheck.Core.Model;
using System.Collections.Generic;
using System.ComponentModel;

namespace Module.Utility.Model
{
    /// <summary>
    /// Only Name, DisableStatus and PeripheralStatus raise PropertyChanged; Url, ConfigList and
    /// IsVisisble change silently, so bindings to them read only their initial value.
    /// </summary>
    public class PheripheralData : Peripheral, INotifyPropertyChanged
    {
        private string _url;
        /// <summary>
        /// Get or set the uri of the configuration page
        /// </summary>
        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }

        /// <summary>
        /// Get and Set the name of the pheripheral
        /// </summary>
        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; notifyChange("Name"); }
        }

        /// <summary>
        /// get or set the list of strings with the module sections to show
        /// </summary>
        private List<string> _configurations;
        /// <summary>
        /// Hands out the stored list itself, so callers that add or remove items change the
        /// peripheral's list, and no notification is raised.
        /// </summary>
        public List<string> ConfigList
        {
            get { return _configurations; }
            set { _configurations = value; }
        }

        /// <summary>
        /// Get or Set a value if the pheripheral must be showed
        /// </summary>
        private bool _isVisisble;
        public bool IsVisisble
        {
            get { return _isVisisble; }
            set { _isVisisble = value; }
        }

        private string _msg;
        public string DisableStatus
        {
            get { return _msg; }
            set { _msg = value; notifyChange("DisableStatus"); }
        }

        /// <summary>
        /// Stores straight into the inherited Status, so setting base Status directly skips the
        /// "PeripheralStatus" notification.
        /// </summary>
        public PeripheralStatus PeripheralStatus
        {
            get { return base.Status; }
            set { base.Status = value; notifyChange("PeripheralStatus"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void notifyChange(string notificationName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(notificationName));
        }
    }
}
