/*
 * Defines data-contract results for biometric operations. ManageBiometrcResult pairs an overall
 * status with two lists: one of identification records, each carrying an image, a template and an
 * id type, and one of per-record statuses. BiometricUpdateResult reports a status, a reason, and
 * duplicate ids with their scores. The types only hold data and enforce no rule between their
 * members.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;

namespace NCheck.Core.Model
{
    [DataContract(Namespace = "NCheck.Core.Model")]
    public class ManageBiometrcResult
    {
        [DataMember]
        public ManageBiometricStatus Status { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [DataMember]
        public List<UserIdentificationRecord> Records { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Nothing in this class keeps RecordResults the same length or in the same order as
        /// Records.
        /// </summary>
        [DataMember]
        public List<UserIdentificationRecordResult> RecordResults { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ManageBiometrcResult()
        {
            // The lists are created here so callers can add to them at once, but
            // DataContractSerializer does not run constructors when it deserializes, so a payload
            // lacking either list leaves that property null.
            Records = new List<UserIdentificationRecord>();
            RecordResults = new List<UserIdentificationRecordResult>();
        }
    }

    [DataContract(Namespace = "NCheck.Core.Model")]
    public class UserIdentificationRecord
    {          
        /// <summary>
        /// Image and Template are kept as plain strings, and nothing here checks their content or
        /// requires either to be set.
        /// </summary>
        [DataMember]
        public string Image { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        [DataMember]
        public string Template { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        [DataMember]
        public IdentificationType IdType { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UserIdentificationRecord()
        {
        }
    }

    [DataContract(Namespace = "NCheck.Core.Model")]
    public class UserIdentificationRecordResult
    {
        [DataMember]
        public UserIdentificationRecordStatus Status { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UserIdentificationRecordResult()
        {
        }    
    }

    [DataContract(Namespace = "NCheck.Core.Model")]
    public class BiometricUpdateResult
    {
        [DataMember]
        public BiometricUpdateResultStatus Status { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [DataMember]
        public BiometricUpdateResultReason Reason { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Neither array is initialized, so both stay null until assigned, and nothing here ties
        /// their lengths together.
        /// </summary>
        [DataMember]
        public long[] Duplicates { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [DataMember]
        public int[] DuplicateScores { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BiometricUpdateResult()
        {
        }
    }
}
