/*
 * Defines the reply envelopes the service returns: a base class with a result code, and subclasses
 * that add a typed ReturnValue for reference types, int, bool, long, DateTime and string. Each
 * subclass constructor runs the base constructor first, so a reply built with new reports
 * OperationFailed until the handler sets Code. DataContractSerializer does not run constructors
 * when it deserializes, so these defaults hold only for instances created in code. The non-generic
 * variants pin their contract names, while the generic one supplies a known-type list so the
 * serializer accepts the listed model types in ReturnValue.
 */
namespace NCheck.Core.Model
{
    using System.Runtime.Serialization;

    [DataContract(Namespace = "NCheck.Core.Model", Name = "NCheckServiceReturnValue")]
    public class NCheckServiceReturnValue
    {
        #region Constructors and Destructors

        public NCheckServiceReturnValue()
        {
            // Failure is the default, so any path that returns a reply without assigning Code
            // reports the operation as failed.
            this.Code = ReturnCode.OperationFailed;
        }

        #endregion

        #region Public Properties

        [DataMember]
        public ReturnCode Code { get; set; }

        #endregion
    }

    /// <summary>
    /// T is only constrained to class, so the runtime object in ReturnValue can differ from the
    /// declared type; the KnownType attribute names the static method the serializer calls to get
    /// the extra types it may meet in the object graph.
    /// </summary>
    [DataContract(Namespace = "NCheck.Core.Model")]
    [KnownType("GetKnownType")]
    public class NCheckServiceReturnValue<T>: NCheckServiceReturnValue where T : class
    {
        #region Constructors and Destructors

        public NCheckServiceReturnValue()
        {
            // Under the class constraint this is null, so ReturnValue is absent until a handler
            // assigns it.
            this.ReturnValue = default(T);
        }

        #endregion

        #region Public Properties

        [DataMember]
        public T ReturnValue { get; set; }

        #endregion

        /// <summary>
        /// Found by name through the string in the KnownType attribute, so renaming it without
        /// changing that string breaks serializer setup; it must stay static and parameterless.
        /// </summary>
        static System.Type[] GetKnownType()
        {
            return new System.Type[]
                {
                    typeof (Customer), typeof (CustomerToDeviceGroupCustom), typeof (CustomerToDeviceGroupCustom),
                    typeof (CustomerToEventCustom), typeof (CustomerToLocationCustom), typeof (CustomerToTask),
                    typeof (CustomerToTaskCustom), typeof (CustomerToUserCustom), typeof (CustomerToUserGroupCustom),
                    typeof (Device), typeof (DeviceGroup), typeof (DeviceLog), typeof (ErrorModality),
                    typeof (ErrorTaskLog), typeof (Event), typeof (EventLog), typeof (EventLogDataModel),
                    typeof (IdentificationRecord), typeof (IdPolicy), typeof(MediaFormat), typeof(NCheckCustomerwiseEntity),
                    typeof (Peripheral), typeof (Session), typeof (Task), typeof (TaskInstance), typeof (User),
                    typeof (UserGroup), typeof (UserInfoWithImage), typeof (UserOnlineStatus), typeof(Task), typeof(DeviceWithUserStatus),
                    typeof(ExportableScheduleItem)
                };
        }
    }

    [DataContract(Namespace = "NCheck.Core.Model", Name = "NCheckServiceReturnValueInt")]
    public class NCheckServiceReturnValueInt : NCheckServiceReturnValue
    {
        #region Constructors and Destructors

        public NCheckServiceReturnValueInt()
        {
            this.ReturnValue = 0;
        }

        #endregion

        #region Public Properties

        [DataMember]
        public int ReturnValue { get; set; }

        #endregion
    }

    [DataContract(Namespace = "NCheck.Core.Model", Name = "NCheckServiceReturnValueBool")]
    public class NCheckServiceReturnValueBool : NCheckServiceReturnValue
    {
        #region Constructors and Destructors

        public NCheckServiceReturnValueBool()
        {
            this.ReturnValue = false;
        }

        #endregion

        #region Public Properties

        [DataMember]
        public bool ReturnValue { get; set; }

        #endregion
    }

    [DataContract(Namespace = "NCheck.Core.Model", Name = "NCheckServiceReturnValueLong")]
    public class NCheckServiceReturnValueLong : NCheckServiceReturnValue
    {
        #region Constructors and Destructors

        public NCheckServiceReturnValueLong()
        {
            this.ReturnValue = 0;
        }

        #endregion

        #region Public Properties

        [DataMember]
        public long ReturnValue { get; set; }

        #endregion
    }

    [DataContract(Namespace = "NCheck.Core.Model", Name = "NCheckServiceReturnValueDateTime")]
    public class NCheckServiceReturnValueDateTime : NCheckServiceReturnValue
    {
        #region Constructors and Destructors

        public NCheckServiceReturnValueDateTime()
        {
            this.ReturnValue = default(System.DateTime);
        }

        #endregion

        #region Public Properties

        [DataMember]
        public System.DateTime ReturnValue { get; set; }

        #endregion
    }

    [DataContract(Namespace = "NCheck.Core.Model", Name = "NCheckServiceReturnValueString")]
    public class NCheckServiceReturnValueString : NCheckServiceReturnValue
    {
        #region Constructors and Destructors

        public NCheckServiceReturnValueString()
        {
            this.ReturnValue = null;
        }

        #endregion

        #region Public Properties

        [DataMember]
        public string ReturnValue { get; set; }

        #endregion
    }
}
