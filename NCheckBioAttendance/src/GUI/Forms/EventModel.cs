using System.Linq;
using NCheck.Core.Model;

namespace NCheckBioAttendance.GUI.Forms
{
    public class EventModel : Event, System.ComponentModel.INotifyPropertyChanged
    {
        bool _active = false;

        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                // Raised on every set, even when the value is unchanged.
                OnPropertyChanged("Active");
            }
        }

        /// <summary>
        /// Initializes inherited properties from the base Event class.
        /// Uses reflection to copy the non-null property values from the base instance.
        /// </summary>
        /// <param name="baseClassInstance">The Event instance to copy properties from.</param>
        public void InitInhertedProperties(Event baseClassInstance)
        {
            // Reflects over the runtime type of the argument, so a derived instance passed in
            // exposes properties this class may not have, and SetValue on this would then throw.
            // Read-only properties also throw.
            foreach (var item in baseClassInstance.GetType().GetProperties())
            {
                var value = item.GetValue(baseClassInstance);
                // Null values are skipped, so existing values on this instance survive rather than
                // being overwritten with null.
                if (value != null)
                {
                    item.SetValue(this, value);
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(property));
        }
    }
}
