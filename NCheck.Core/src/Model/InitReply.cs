/*
 * Holds the reply to an initial probe: a status, a session identifier and a heartbeat interval.
 * All three are data members of a data contract, and the class stores them without any checks.
 */
namespace NCheck.Core.Model
{
    
    /// <summary>
    /// Initial probe reply has some information about session health
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace="NCheck.Core.Model")]
    public class InitReply
    {
        /// <summary>
        /// The empty constructor assigns nothing, so without a setter call this holds the enum's
        /// value 0.
        /// </summary>
        private InitReplyStatus status;
        /// <summary>
        /// Null until set.
        /// </summary>
        private string sessionId;
        /// <summary>
        /// Defaults to TimeSpan.Zero. A reader that schedules work from this value receives a zero
        /// interval whenever the sender never set it.
        /// </summary>
        private System.TimeSpan heartBeatInterval;
        
        /// <summary>
        /// Generated constructor for serializing INITREPLY
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public InitReply()
        {
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public InitReplyStatus Status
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
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SessionId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.sessionId;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.sessionId = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.TimeSpan HeartBeatInterval
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.heartBeatInterval;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.heartBeatInterval = value;
            }
        }
    }
}
