/*
 * Data-contract models for peripheral devices and lateness reports, plus plain row classes for log
 * reports. Peripheral starts with -1 in its id, media format, baud rate and data-bit fields and
 * None or NotDefined in its enums until callers assign real values. ReportLateView holds the
 * fields shared by the check-in and check-out lateness views that derive from it.
 */
using System;
using System.IO.Ports;
using System.Runtime.Serialization;

namespace NCheck.Core.Model
{
    /// <summary>
    /// The explicit Namespace and Name fix the serialized contract identity, so renaming the class
    /// or moving its namespace does not change what serialized data must match.
    /// </summary>
    [DataContract(Namespace = "NCheck.Core.Model", Name = "Peripheral")]
    public class Peripheral : NCheckCustomerwiseEntity
    {
        /// <summary>
        /// Both Parity and StopBits are System.IO.Ports enums, so a Peripheral can carry a serial
        /// port's framing settings alongside its other fields.
        /// </summary>
        public Peripheral()
        {
            PeripheralId = -1;
            CurrentMediaFormatId = -1;
            CommInterface = CommunicationType.NotDefined;
            BaudRate = -1;
            Parity = Parity.None;
            DataBits = -1;
            StopBits = StopBits.None;
        }

        /// <summary>
        /// Returns Name unchanged, so an instance whose Name was never set gives null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        [DataMember]
        public long PeripheralId { get; set; }

        [DataMember]
        public string HardwareId { get; set; }

        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public IdentificationType Capability { get; set; }

        [DataMember]
        public bool Disabled { get; set; }

        [DataMember]
        public PeripheralStatus Status { get; set; }

        [DataMember]
        public long CurrentMediaFormatId { get; set; }

        [DataMember]
        public bool IsMirrored { get; set; }

        [DataMember]
        public DateTime ConnectedDate { get; set; }

        [DataMember]
        public DateTime RegisteredDate { get; set; }

        [DataMember]
        public DateTime ModifiedDate { get; set; }

        [DataMember]
        public CommunicationType CommInterface { get; set; }

        [DataMember]
        public long BaudRate { get; set; }

        [DataMember]
        public Parity Parity { get; set; }

        [DataMember]
        public long DataBits { get; set; }

        [DataMember]
        public StopBits StopBits { get; set; }

        /// <summary>
        /// This property has no DataMember, so it is recomputed on each side rather than
        /// serialized. For PeripheralId 5 and Name "Gate" it gives "5 - Gate [...]", with
        /// ModifiedDate formatted for the current culture.
        /// </summary>
        public string NameWithLastUpdatedTime
        {
            get
            {
                return string.Format("{0} - {1} [{2}]", PeripheralId, Name, ModifiedDate.ToString());
            }
        }
    }

    [DataContract(Namespace = "NCheck.Core.Model", Name = "ReportLateView")]
    public class ReportLateView
    {
        [DataMember]
        public string FullName { get; set; }

        [DataMember]
        public string LoginName { get; set; }
      
        [DataMember]
        public string EmployeeCode { get; set; }

        [DataMember]
        public long UserId { get; set; }

        [DataMember]
        public long ShiftId { get; set; }

        [DataMember]
        public string ShiftName { get; set; }

        [DataMember]
        public DateTime InstanceDate { get; set; }

        /// <summary>
        /// Nullable, so a row can carry no late duration at all, separate from a zero TimeSpan.
        /// </summary>
        [DataMember]
        public TimeSpan? LateHours { get; set; }
    }

    /// <summary>
    /// The base class is also a data contract, so its members serialize together with ShiftEndTime
    /// and CheckOutTime.
    /// </summary>
    [DataContract(Namespace = "NCheck.Core.Model", Name = "ReportLateCheckoutView")]
    public class ReportLateCheckoutView : ReportLateView
    {
        [DataMember]
        public DateTime ShiftEndTime { get; set; }

        [DataMember]
        public DateTime? CheckOutTime { get; set; }
    }

    [DataContract(Namespace = "NCheck.Core.Model", Name = "ReportLateCheckinView")]
    public class ReportLateCheckinView : ReportLateView
    {
        [DataMember]
        public DateTime ShiftStartTime { get; set; }

        /// <summary>
        /// Nullable, so a row can exist for a shift that has no check-in time.
        /// </summary>
        [DataMember]
        public DateTime? CheckInTime { get; set; }
    }

    /// <summary>
    /// Has no DataContract attribute and stores every field, check-in and check-out included, as
    /// text.
    /// </summary>
    public class ReportLogDetail  
    {
        public string Name { get; set; }
        public string UserId { get; set; }
        public string EmployeeId { get; set; }
        public string CheckIn { get; set; }
        public string CheckOut { get; set; }
    }

    public class ReportLogDetailWithLocation
    {
        /// <summary>
        /// Declaring this constructor removes the implicit parameterless one, so every instance
        /// must be created with a DateTime argument.
        /// </summary>
        public ReportLogDetailWithLocation(DateTime taskStart)
        {
        }

        public string Name { get; set; }
        public string UserId { get; set; }
        public string EmployeeCode { get; set; }
        public string InOutDirection { get; set; }
        public DateTime TimeStamp { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
        public string Address { get; set; }
        public int ShowLatLon { get; set; }
        public string Description { get; set; }
        public string DeviceDescription { get; set; }
        public TimeSpan TaskStartTime { get; set; }
    }
}
