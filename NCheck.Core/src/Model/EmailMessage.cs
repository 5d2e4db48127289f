/*
 * Carries the fields of one e-mail as a data-contract object: a customer id plus sender,
 * recipient, copy, subject and body text, each a plain settable property with no validation or
 * formatting.
 */
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;

namespace NCheck.Core.Model
{
    /// <summary>
    /// Every property has [DataMember], so all six are serialized under the NCheck.Core.Model
    /// namespace, and string fields left unset stay null because the empty constructor assigns
    /// nothing.
    /// </summary>
    [DataContract(Namespace = "NCheck.Core.Model")]
    public class EmailMessage
    {
        [DataMember]
        public long CustomerId { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [DataMember]
        public string From { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [DataMember]
        public string To { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [DataMember]
        public string Cc { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [DataMember]
        public string Subject { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [DataMember]
        public string Message { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EmailMessage()
        {
        }
    }
}
