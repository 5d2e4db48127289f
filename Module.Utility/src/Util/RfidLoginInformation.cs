using System.Runtime.CompilerServices;

namespace Module.Utility.Util
{
    /// <summary>
    /// Login data read from an RFID source. Every string member stays null until set.
    /// </summary>
    public class RfidLoginInformation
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
        /// DbId is a long kept apart from the text Id. It reads 0 until assigned, so 0 cannot be
        /// told apart from unset.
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

        /// <summary>
        /// Alarmnumber is kept as text, so no numeric check happens here.
        /// </summary>
        private string alarmnumber;
        /// <summary>
        /// Gets or sets the alarmnumber.
        /// </summary>
        /// <value>
        /// The alarmnumber.
        /// </value>
        public string Alarmnumber
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return alarmnumber; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { alarmnumber = value; }
        }
    }
}
