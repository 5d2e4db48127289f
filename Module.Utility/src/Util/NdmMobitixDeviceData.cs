/*
 * Describes a networked device by identifier, name, IP address, port and model, all stored as
 * strings. IsValid reports whether enough of them are filled in for the device to be used. Callers
 * set the properties first and then check IsValid, because the setters accept any value, including
 * null.
 */
using System.Runtime.CompilerServices;

namespace Module.Utility.Util
{
    public class NdmMobitixDeviceData
    {
        /// <summary>
        /// Returns true only when Id, Name, Ip and Port are all non-null and non-empty. Whitespace
        /// counts as filled, so an Ip of a single space passes. Port is a string with no numeric or
        /// range check, so a Port of "abc" also passes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsValid()
        {
            return !string.IsNullOrEmpty(Id)
                && !string.IsNullOrEmpty(Name)
                && !string.IsNullOrEmpty(Ip)
                && !string.IsNullOrEmpty(Port);
        }
        private string id;
        /// <summary>
        /// Ndm Mobitix deviceId
        /// </summary>
        public string Id
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return id; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { id = value; }
        }

        private string name;
        /// <summary>
        /// device name
        /// </summary>
        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return name; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { name = value; }
        }

        private string ip;
        /// <summary>
        /// Device Ip
        /// </summary>
        public string Ip
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ip; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { ip = value; }
        }

        private string port;
        /// <summary>
        /// Device Port
        /// </summary>
        public string Port
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return port; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { port = value; }
        }

        /// <summary>
        /// IsValid does not check Model, so a device with a null or empty model can still be valid.
        /// </summary>
        private string model;
        /// <summary>
        /// Device model
        /// </summary>
        public string Model
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return model; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { model = value; }
        }
    }
}
