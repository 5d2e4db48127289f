/*
 * Describes one routine job: its own id, the customer and task ids it is tied to, a RoutineWork
 * value, a RoutineOccurrence value and a custom time. All six values are data members of a data
 * contract. They are stored as given, and the class has no constructor, checks or scheduling
 * logic.
 */
namespace NCheck.Core.Model
{
    [System.Runtime.Serialization.DataContractAttribute(Namespace="NCheck.Core.Model")]
    public class RoutineJob
    {
        /// <summary>
        /// The three ids are longs that start at 0, and nothing here rejects 0 or negative values.
        /// A 0 read back can therefore mean the id was never assigned.
        /// </summary>
        private long routineJobId;
        private long customerId;
        private long taskId;
        /// <summary>
        /// Work and Occurrence keep whatever default their types have until set, and this class
        /// does not check that the two fit together.
        /// </summary>
        private RoutineWork work;
        private RoutineOccurrence occurrence;
        /// <summary>
        /// Starts as DateTime.MinValue. Its DateTimeKind is not normalized here, so the value keeps
        /// whatever kind (Utc, Local or Unspecified) the setter received. Code that compares it
        /// with other times must account for that.
        /// </summary>
        private System.DateTime customTime;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long RoutineJobId
        {
            // Every accessor in this class carries NoInlining, so the JIT compiles each get and
            // set as a real call instead of inlining it into the caller.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.routineJobId;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.routineJobId = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long CustomerId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.customerId;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.customerId = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long TaskId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.taskId;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.taskId = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public RoutineWork Work
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.work;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.work = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public RoutineOccurrence Occurrence
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.occurrence;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.occurrence = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime CustomTime
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.customTime;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.customTime = value;
            }
        }
    }
}
