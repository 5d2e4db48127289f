/*
 * Holds the server configuration as a data contract that raises PropertyChanged: execution mode,
 * database location, server address and ports, and whether the web side uses HTTPS. The default
 * constructor sets ports 443 and 80 and leaves the strings null and UseHttpsWeb false. The copy
 * constructor takes all six settings from another instance. Every setter raises the event even
 * when the value is unchanged.
 */
using System.Linq;
using System.Runtime.Serialization;

namespace NCheck.Core.Model
{
    [DataContract(Namespace = "NCheck.Core.Model", Name = "ServerConfigInfo")]
    public class ServerConfigInfo : System.ComponentModel.INotifyPropertyChanged
    {
        #region Constructors

        /// <summary>
        /// Construct new instance of ServerConfigInfo
        /// </summary>
        public ServerConfigInfo()
        {
            // Assigned to the fields directly, so no PropertyChanged is raised during
            // construction.
            _serverPort = 443;
            _webPort = 80;
        }

        /// <summary>
        /// Construct new instance of ServerConfigInfo using data from other ServerConfigInfo
        /// </summary>
        /// <param name="other">config data used to construct this instance</param>
        public ServerConfigInfo(ServerConfigInfo other)
        {
            // other must not be null; the copies go through the setters, but a new instance has no
            // subscribers yet, so no event is observed.
            Mode = other.Mode;
            DbLocation = other.DbLocation;
            ServerAdress = other.ServerAdress;
            ServerPort = other.ServerPort;
            WebPort = other.WebPort;
            UseHttpsWeb = other.UseHttpsWeb;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Current execution mode (single or server)
        /// </summary>
        [DataMember]
        public ExecutionMode Mode
        {
            get { return _mode; }
            set
            {
                _mode = value;
                // The name is a literal string, so it has to be changed along with the property if
                // the property is renamed.
                RaisePropertyChanged("Mode");
            }
        }

        /// <summary>
        /// Database location
        /// </summary>
        [DataMember]
        public string DbLocation
        {
            get { return _dbLocation; }
            set
            {
                _dbLocation = value;
                RaisePropertyChanged("DbLocation");
            }
        }

        /// <summary>
        /// IP Adress of the server
        /// </summary>
        [DataMember]
        public string ServerAdress
        {
            get { return _serverAdress; }
            set
            {
                _serverAdress = value;
                RaisePropertyChanged("ServerAdress");
            }
        }

        /// <summary>
        /// Port to use for server
        /// </summary>
        [DataMember]
        public int ServerPort
        {
            get { return _serverPort; }
            set
            {
                _serverPort = value;
                RaisePropertyChanged("ServerPort");
            }
        }

        /// <summary>
        /// Port used for admin application
        /// </summary>
        [DataMember]
        public int WebPort
        {
            get { return _webPort; }
            set
            {
                _webPort = value;
                RaisePropertyChanged("WebPort");
            }
        }

        /// <summary>
        /// Defaults to false, since neither constructor sets it except by copying.
        /// </summary>
        [DataMember]
        public bool UseHttpsWeb
        {
            get { return _useHttpsWeb; }
            set
            {
                _useHttpsWeb = value;
                RaisePropertyChanged("UseHttpsWeb");
            }
        }

        #endregion

        #region Private Fields

        private ExecutionMode _mode;
        private string _dbLocation;
        private string _serverAdress;
        private int _serverPort;
        private int _webPort;
        private bool _useHttpsWeb;

        #endregion

        #region Events

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached; otherwise handlers get this instance and the
        /// name passed by the setter.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
