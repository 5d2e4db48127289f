/*
 * Holds one biometric record: an id, an unidentified id, a selection flag, image bytes, template
 * bytes and a timestamp, all exposed as settable properties. Each setter stores its value and then
 * raises PropertyChanged with that property's name, so any bound view can refresh. Values given to
 * the constructor go straight into the fields and raise no event.
 */
using System;
using System.ComponentModel;

namespace Module.Utility.Model
{
    public class BioTemplate : INotifyPropertyChanged
    {
        private long _id;
        /// <summary>
        /// Get the unique id
        /// </summary>
        public long Id
        {
            get { return _id; }
            set 
            { 
                // The event fires on every assignment, including when the new value equals the old
                // one.
                _id = value;
                // When nothing has subscribed, the event is null and the setter just stores the
                // value.
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Id"));
            }
        }

        private long _unidentifiedId;
        /// <summary>
        /// Get the unidentified id
        /// </summary>
        public long UnidentifiedId
        {
            get { return _unidentifiedId; }
            set 
            { 
                _unidentifiedId = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("UnidentifiedId"));
            }
        }

        private bool _isSelected;
        /// <summary>
        /// Get and Set the selected value
        /// </summary>
        public bool IsSelectedValue
        {
            get { return _isSelected; }
            set 
            {
                _isSelected = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("IsSelectedValue"));
            }
        }

        private byte[] _imageBytes;
        /// <summary>
        /// Get and Set the image
        /// </summary>
        public byte[] ImageBytes
        {
            get { return _imageBytes; }
            set 
            { 
                // Only the array reference is stored, so later edits to the array's contents raise
                // no event.
                _imageBytes = value;
                OnPropertyChanged("ImageBytes");
            }
        }

        private byte[] _template;
        /// <summary>
        /// Get and Set the biometric template
        /// </summary>
        public byte[] Template
        {
            get { return _template; }
            set 
            { 
                _template = value;
                OnPropertyChanged("Template");
            }
        }

        private DateTime _timeStamp;
        /// <summary>
        /// Get and Set the timestamp of the object created
        /// </summary>
        public DateTime TimeStamp
        {
            get { return _timeStamp; }
            set
            {
                _timeStamp = value;
                OnPropertyChanged("TimeStamp");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// When unidentifiedId is omitted it is -1. Writing to the fields rather than the
        /// properties means no PropertyChanged is raised while the object is being built.
        /// </summary>
        public BioTemplate(long id, bool isSelected, byte[] imageBytes, byte[] template, DateTime timeStamp, long unidentifiedId = -1)
        {
            _id = id;
            _isSelected = isSelected;
            _imageBytes = imageBytes;
            _template = template;
            _unidentifiedId = unidentifiedId;
            _timeStamp = timeStamp;
        }

        /// <summary>
        /// The ImageBytes, Template and TimeStamp setters use this helper; the other three setters
        /// do the same null check inline.
        /// </summary>
        private void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }
    }
}
