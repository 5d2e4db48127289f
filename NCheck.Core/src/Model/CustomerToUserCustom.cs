/*
 * Describes one customer-specific field for users as four serializable strings: customer id, field
 * name, value type and display text. Only members marked DataMember take part in serialization, so
 * DataContractSerializer skips any property added without that attribute.
 */
using System;




using System.Runtime.CompilerServices;

using System.Runtime.Serialization;



namespace NCheck.Core.Model

{
    [DataContract(Namespace = "NCheck.Core.Model", Name = "CustomerToUserCustom")]

    public class CustomerToUserCustom

    {

        [DataMember]

        public string CustomerId

        {

            [MethodImpl(MethodImplOptions.NoInlining)]

            get;

            [MethodImpl(MethodImplOptions.NoInlining)]

            set;

        }



        [DataMember]

        public string FieldName

        {

            [MethodImpl(MethodImplOptions.NoInlining)]

            get;

            [MethodImpl(MethodImplOptions.NoInlining)]

            set;

        }



        [DataMember]

        public string ValueType

        {

            [MethodImpl(MethodImplOptions.NoInlining)]

            get;

            [MethodImpl(MethodImplOptions.NoInlining)]

            set;

        }



        /// <summary>
        /// Stored separately from FieldName, so the shown label and the field key can differ.
        /// </summary>
        [DataMember]

        public string DisplayText

        {

            [MethodImpl(MethodImplOptions.NoInlining)]

            get;

            [MethodImpl(MethodImplOptions.NoInlining)]

            set;

        }

    }

}
