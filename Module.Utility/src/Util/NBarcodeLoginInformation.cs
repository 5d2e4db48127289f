using System.Runtime.CompilerServices;

namespace Module.Utility.Util
{
    /// <summary>
    /// Login data read from a barcode. It has the same shape as RfidLoginInformation but no
    /// Alarmnumber. Strings stay null until set.
    /// </summary>
    public class NBarcodeLoginInformation
    {
        private string id;
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public string Id
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return id; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { id = value; }
        }

        /// <summary>
        /// DbId reads 0 until assigned, so 0 cannot be told apart from an unset value.
        /// </summary>
        private long dbId;
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public long DbId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return dbId; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { dbId = value; }
        }

        private string hardwareId;
        /// <summary>
        /// Gets or sets the hardware identifier.
        /// </summary>
        /// <value>
        /// The hardware identifier.
        /// </value>
        public string HardwareId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return hardwareId; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { hardwareId = value; }
        }
    }
}
