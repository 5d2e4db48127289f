/*
 * Stores one customer's key/value setting with its id and last update time, serialized as a data
 * contract and derived from NCheckCustomerwiseEntity. The constructor gives the id and both
 * strings defaults, while CustomerId and LastUpdatedDate keep 0 and DateTime.MinValue.
 */
using System;




using System.Runtime.CompilerServices;

using System.Runtime.Serialization;



namespace NCheck.Core.Model

{
    /// <summary>
    /// Serialized under the plural name DbSettings while the class is DbSetting; clients must use
    /// the contract name.
    /// </summary>
    [DataContract(Namespace = "NCheck.Core.Model", Name = "DbSettings")]

    public class DbSetting : NCheckCustomerwiseEntity

    {

        /// <summary>
        /// DataContractSerializer does not run this constructor when deserializing, so a payload
        /// missing SettingsKey or SettingsValue yields null, not an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        public DbSetting()

        {

            SettingId = -1;

            SettingsKey = string.Empty;

            SettingsValue = string.Empty;

        }



        [DataMember]

        public long SettingId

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



        [DataMember]

        public DateTime LastUpdatedDate

        {

            [MethodImpl(MethodImplOptions.NoInlining)]

            get;

            [MethodImpl(MethodImplOptions.NoInlining)]

            set;

        }



        [DataMember]

        public string SettingsKey

        {

            [MethodImpl(MethodImplOptions.NoInlining)]

            get;

            [MethodImpl(MethodImplOptions.NoInlining)]

            set;

        }



        [DataMember]

        public string SettingsValue

        {

            [MethodImpl(MethodImplOptions.NoInlining)]

            get;

            [MethodImpl(MethodImplOptions.NoInlining)]

            set;

        }

    }

}
