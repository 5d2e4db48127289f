/*
 * A bindable data-contract model for an event-log image of one user. It carries the user id, login
 * name, employee code, image bytes and timestamp. Each setter stores the value and then raises
 * PropertyChanged with the property's name, either inline or through OnPropertyChanged, so that
 * bound views refresh.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace NCheck.Core.Model
{
	[DataContract(Namespace = "NCheck.Core.Model", Name = "EventLogImage")]
	public class EventLogImage : INotifyPropertyChanged
	{
		private long _userId;
		private string _loginName;
		private string _empCode;
		private byte[] _imageBytes;
		private DateTime _timeStamp;

		[DataMember]
		public long UserId
		{
			get { return _userId; }
			set
			{
				_userId = value;
				if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("UserId"));
			}
		}
		[DataMember]
		public string LoginName
		{
			get { return _loginName; }
			set
			{
				_loginName = value;
				if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("LoginName"));
			}
		}
		[DataMember]
		public string EmployeeCode
		{
			get { return _empCode; }
			set
			{
				_empCode = value;
				if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("EmployeeCode"));

			}
		}
		[DataMember]
		public byte[] ImageBytes
		{
			get { return _imageBytes; ; }
			set
			{
				_imageBytes = value;
				OnPropertyChanged("ImageBytes");
			}

		}
		[DataMember]
		public DateTime TimeStamp
		{
			get { return _timeStamp; }
			set
			{
				_timeStamp = value;
				OnPropertyChanged("TimeStamp");
			}
		}

		/// <summary>
		/// Not marked DataMember, so subscribers are not part of the serialized contract.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// The null check skips raising the event when no handler is subscribed.
		/// </summary>
		private void OnPropertyChanged(string property)
		{
			if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(property));
		}
	}
}
