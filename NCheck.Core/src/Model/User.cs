/*
 * Defines a user entity that is serialized through data contract attributes and reports changes
 * through INotifyPropertyChanged. Each settable property writes its backing field and then calls
 * RaisePropertyChanged with its own name as a string literal. It raises the event on every
 * assignment, even when the value is unchanged. FullName and Name are computed from the name
 * fields and are not data members, so they are not serialized and raise no change notice of their
 * own.
 */
using System;
using System.Data.Common;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace NCheck.Core.Model
{
    [DataContract(Namespace = "NCheck.Core.Model", Name = "User")]
    public class User : NCheckCustomerwiseEntity, INotifyPropertyChanged
    {
        #region Private fields

        /// <summary>
        /// These are the backing fields for the notifying properties. FullName reads firstName and
        /// lastName directly instead of going through the properties.
        /// </summary>
        private long userId;
        private string loginName;
        private string firstName;
        private string lastName;
        private string email;
        private byte[] photo;
        private UserStatus status;
        private DateTime createdDate;
        private DateTime modifiedDate;
        private long customerId;
        private string stringField1;
        private string stringField2;
        private string stringField3;
        private string stringField4;
        private string stringField5;
        private long longField1;
        private long longField2;
        private long longField3;
        private long longField4;
        private long longField5;
        private bool disablePassword;

        #endregion

        #region Public events

        /// <summary>
        /// The event is null until a listener subscribes, which is why RaisePropertyChanged checks
        /// it first.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Protected methods

        /// <summary>
        /// The null check keeps a setter from throwing when nothing is subscribed. Because the
        /// method is virtual, a subclass can change how every setter notifies.
        /// </summary>
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            
        }

        #endregion

        #region Public properties

        [DataMember]
		public long UserId 
		{
			get { return userId; }
			// The name passed here must match the property name exactly. If a property is renamed
			// without updating its literal, listeners will receive a stale name.
			set { userId = value; RaisePropertyChanged("UserId"); }
		}

        [DataMember]
        public string LoginName
        {
            get { return loginName; }
            set { loginName = value; RaisePropertyChanged("LoginName"); }
        }

        [DataMember]
        public string FirstName
        {
            get { return firstName; }
            set { firstName = value; RaisePropertyChanged("FirstName"); }
        }

        [DataMember]
        public string LastName
        {
            get { return lastName; }
            set { lastName = value; RaisePropertyChanged("LastName"); }
        }

        /// <summary>
        /// This uses the format "{0} {1}", so a null part becomes empty. For example, firstName
        /// "Ana" with a null lastName gives "Ana " with a trailing space. Setting FirstName or
        /// LastName does not announce a change to FullName.
        /// </summary>
        public string FullName
        {
            get { return string.Format("{0} {1}", firstName, lastName); }
        }

        [DataMember]
        public string EmailAddress
        {
            get { return email; }
            set { email = value; RaisePropertyChanged("EmailAddress"); }
        }

        /// <summary>
        /// The setter replaces the array reference. Changing bytes inside the existing array raises
        /// no event.
        /// </summary>
        [DataMember]
        public byte[] Photo
        {
            get { return photo; }
            set { photo = value; RaisePropertyChanged("Photo"); }
        }

        [DataMember]
		public UserStatus Status
		{
			get { return status; }
			set { status = value; RaisePropertyChanged("Status"); }
		}

        /// <summary>
        /// If this is never set, it keeps DateTime's default value, DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime CreatedDate
        {
            get { return createdDate; }
            set { createdDate = value; RaisePropertyChanged("CreatedDate"); }
        }

        [DataMember]
        public DateTime ModifiedDate
        {
            get { return modifiedDate; }
            set { modifiedDate = value; RaisePropertyChanged("ModifiedDate"); }
        }

        [DataMember]
        public long CustomerId
        {
            get { return customerId; }
            set { customerId = value; RaisePropertyChanged("CustomerId"); }
        }

        /// <summary>
        /// StringField1 through StringField5 and LongField1 through LongField5 are untyped slots,
        /// and this class gives them no meaning. The long slots default to 0.
        /// </summary>
        [DataMember]
        public string StringField1
        {
            get { return stringField1; }
            set { stringField1 = value; RaisePropertyChanged("StringField1"); }
        }

        [DataMember]
        public string StringField2
        {
            get { return stringField2; }
            set { stringField2 = value; RaisePropertyChanged("StringField2"); }
        }

        [DataMember]
        public string StringField3
        {
            get { return stringField3; }
            set { stringField3 = value; RaisePropertyChanged("StringField3"); }
        }

        [DataMember]
        public string StringField4
        {
            get { return stringField4; }
            set { stringField4 = value; RaisePropertyChanged("StringField4"); }
        }

        [DataMember]
        public string StringField5
        {
            get { return stringField5; }
            set { stringField5 = value; RaisePropertyChanged("StringField5"); }
        }

        [DataMember]
        public long LongField1
        {
            get { return longField1; }
            set { longField1 = value; RaisePropertyChanged("LongField1"); }
        }

        [DataMember]
        public long LongField2
        {
            get { return longField2; }
            set { longField2 = value; RaisePropertyChanged("LongField2"); }
        }

        [DataMember]
        public long LongField3
        {
            get { return longField3; }
            set { longField3 = value; RaisePropertyChanged("LongField3"); }
        }

        [DataMember]
        public long LongField4
        {
            get { return longField4; }
            set { longField4 = value; RaisePropertyChanged("LongField4"); }
        }

        [DataMember]
        public long LongField5
        {
            get { return longField5; }
            set { longField5 = value; RaisePropertyChanged("LongField5"); }
        }

        [DataMember]
        public bool DisablePassword
        {
            get { return disablePassword; }
            set { disablePassword = value; RaisePropertyChanged("DisablePassword"); }
        }

        /// <summary>
        /// This produces the same text as FullName, but it reads through the properties rather than
        /// the fields.
        /// </summary>
        public string Name
        {
            get { return String.Format("{0} {1}",FirstName, LastName); }
        }

        #endregion
    }
}
