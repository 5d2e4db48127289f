/*
 * Holds a TaskEnrollmentStatusCode and a long offlineId as a data contract. Both start at failure
 * values until a caller fills them in.
 */
namespace NCheck.Core.Model
{
    
    /// <summary>
    /// Generated class for serializing SYNCEVENTDATA
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace="NCheck.Core.Model")]
    public class SyncEventData
    {
        private TaskEnrollmentStatusCode status;
        private long offlineIdValue;
        
        /// <summary>
        /// Generated constructor for serializing SYNCEVENTDATA
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SyncEventData()
        {
            // Error and -1 act as not-yet-set markers, so an object that is never updated reports
            // failure. The data contract serializers of System.Runtime.Serialization do not run
            // this constructor when deserializing, so a received object that lacks these members
            // gets type defaults instead.
            this.Status = TaskEnrollmentStatusCode.Error;
            this.offlineId = -1;
        }
        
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
        /// The serialized member name is offlineId, spelled exactly as the property is, while the
        /// backing field is offlineIdValue.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long offlineId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.offlineIdValue;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.offlineIdValue = value;
            }
        }
    }
}
