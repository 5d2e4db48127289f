/*
 * Records that one entity of a customer was deleted: which entity by id and type, when, and a
 * free-text description, as a serializable record. There is no constructor, so unset ids are 0,
 * DeletedTime is DateTime.MinValue and Description is null.
 */
using System;




using System.Runtime.CompilerServices;

using System.Runtime.Serialization;



namespace NCheck.Core.Model

{
    [DataContract(Namespace = "NCheck.Core.Model", Name = "DeleteLog")]

    public class DeleteLog

    {

        [DataMember]

        public long Id

        {

            [MethodImpl(MethodImplOptions.NoInlining)]

            get;

            [MethodImpl(MethodImplOptions.NoInlining)]

            set;

        }



        [DataMember]

        public long CustomerId

        {

            [MethodImpl(MethodImplOptions.NoInlining)]

            get;

            [MethodImpl(MethodImplOptions.NoInlining)]

            set;

        }



        /// <summary>
        /// Read together with EntityType; this id alone does not say which kind of entity was
        /// deleted.
        /// </summary>
        [DataMember]

        public long EntityId

        {

            [MethodImpl(MethodImplOptions.NoInlining)]

            get;

            [MethodImpl(MethodImplOptions.NoInlining)]

            set;

        }



        [DataMember]

        public EntityTypeEnum EntityType

        {

            [MethodImpl(MethodImplOptions.NoInlining)]

            get;

            [MethodImpl(MethodImplOptions.NoInlining)]

            set;

        }



        /// <summary>
        /// The DateTime Kind is not fixed here, so the same instant may be stored as local or UTC
        /// depending on who sets it.
        /// </summary>
        [DataMember]

        public DateTime DeletedTime

        {

            [MethodImpl(MethodImplOptions.NoInlining)]

            get;

            [MethodImpl(MethodImplOptions.NoInlining)]

            set;

        }



        [DataMember]

        public string Description

        {

            [MethodImpl(MethodImplOptions.NoInlining)]

            get;

            [MethodImpl(MethodImplOptions.NoInlining)]

            set;

        }

    }

}
