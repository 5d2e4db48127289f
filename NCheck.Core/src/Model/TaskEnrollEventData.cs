/*
 * Holds the data of one clock or enrollment event for a user: the time, the user id and names,
 * lists of tasks and events, a status and an inserted id, work totals, location, address, photo
 * and shift groups. Some members are public fields and others are properties over private fields.
 * Both kinds carry DataMember, so all of them are serialized alike. The constructor fills many
 * members with failure or placeholder values, so a newly built object reads as an error until a
 * caller sets real data.
 */
namespace NCheck.Core.Model
{
    [System.Runtime.Serialization.DataContractAttribute(Namespace="NCheck.Core.Model")]
    public class TaskEnrollEventData
    {
        /// <summary>
        /// Starts as DateTime.MinValue because the constructor does not set it. Its DateTimeKind is
        /// kept as given.
        /// </summary>
        private System.DateTime timeStamp;
        /// <summary>
        /// The constructor leaves UserId at 0 and LoginName at null, unlike UserName, which starts
        /// as "-1".
        /// </summary>
        private long userId;
        private string userName;
        private string loginName;
        /// <summary>
        /// Tasks and Events start null, so a reader must check for null before iterating.
        /// </summary>
        private System.Collections.Generic.IList<Task> tasks;
        private System.Collections.Generic.IList<Event> events;
        private TaskEnrollmentStatusCode status;
        private long insertedId;
        /// <summary>
        /// Each work total is nullable, so null tells "no value" apart from a real zero duration
        /// such as TimeSpan.Zero.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()] public System.Nullable<System.TimeSpan> DailyWork;
        [System.Runtime.Serialization.DataMemberAttribute()] public System.Nullable<System.TimeSpan> WeeklyWork;
        [System.Runtime.Serialization.DataMemberAttribute()] public System.Nullable<System.TimeSpan> MonthlyWork;
        /// <summary>
        /// This public field starts as the text "-1" rather than null, like LatLon, Address and
        /// UserName.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()] public string EmployeeId;

        /// <summary>
        /// The Geo location of the clock event, format = LAT LON
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()] public string LatLon;
        
        /// <summary>
        /// The street address corresponding to the LatLon
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()] public string Address;
        
        /// <summary>
        /// A photo taken at time faceprint was collected
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()] public byte[] Photo;
        /// <summary>
        /// This field backs the ShiftGrops property and starts null, so a reader must handle a
        /// missing list.
        /// </summary>
        private System.Collections.Generic.IList<string> shiftGroups;
        
        /// <summary>
        /// The System.Runtime.Serialization data contract serializers do not run this constructor
        /// when they create an instance. A deserialized object that lacks a member therefore holds
        /// the type default (null, 0 or the enum's 0 value) instead of the markers set here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TaskEnrollEventData()
        {
            // Error and -1 mean no successful result has been stored in this object yet.
            this.Status = TaskEnrollmentStatusCode.Error;
            this.InsertedId = -1;
            // These four strings start as the text "-1", so a check for null or empty does not
            // detect an unset value; compare with "-1" instead.
            this.EmployeeId = "-1";
            this.LatLon = "-1";
            this.Address = "-1";
            this.UserName = "-1";
            this.Photo = null;
            this.ShiftGrops = null;
        }
        
        /// <summary>
        /// Every accessor in this class carries NoInlining, so each get and set runs as a real call
        /// rather than being inlined.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime TimeStamp
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.timeStamp;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.timeStamp = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long UserId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.userId;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.userId = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string UserName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.userName;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.userName = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LoginName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.loginName;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.loginName = value;
            }
        }
        
        /// <summary>
        /// The following value is filled in only when the login fails, and it is a list of tasks that
        /// user can log in. Upon successful login, this list should be NULL.
        /// MAY 2016: Changed from the above to transfer the list of available task/event/etc without 
        /// probing for the server to get this data. (because we are streamliing the authenticate call 
        /// to do much more than just check if the user is in good standing)
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.IList<Task> Tasks
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.tasks;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.tasks = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.IList<Event> Events
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.events;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.events = value;
            }
        }
        
        /// <summary>
        /// Starts as TaskEnrollmentStatusCode.Error from the constructor and changes only through
        /// this setter.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public TaskEnrollmentStatusCode Status
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.status;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.status = value;
            }
        }
        
        /// <summary>
        /// Starts at -1, and the class does not check whether a later value is positive.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long InsertedId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.insertedId;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.insertedId = value;
            }
        }
        
        /// <summary>
        /// The serialized member name is ShiftGrops, spelled exactly as here, so renaming the
        /// property changes the contract. The backing field is shiftGroups.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.IList<string> ShiftGrops
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.shiftGroups;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.shiftGroups = value;
            }
        }
    }
}
