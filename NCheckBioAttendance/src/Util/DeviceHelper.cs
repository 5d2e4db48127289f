/*
 * Converts device ids to and from Base64 over their UTF-8 bytes. Decoding returns an empty string
 * for null or empty input.
 */
using System;
using System.Text;

namespace NCheckBioAttendance.Util
{
    public static class DeviceHelper
    {
        public static string GetBase64EncodedDeviceId(this string deviceId)
        {
            var ret = Convert.ToBase64String(Encoding.UTF8.GetBytes(deviceId));
            return ret;
        }
        public static string GetBase64DecodedDeviceId(string base64String)
        {
            try
            {
                if (string.IsNullOrEmpty(base64String))
                {
                    return string.Empty;
                }
                byte[] base64EncodedBytes = Convert.FromBase64String(base64String);
                return Encoding.UTF8.GetString(base64EncodedBytes);
            }
            catch (Exception)
            {
                // When the whole string is not valid Base64, only the text before the first '?' is
                // decoded, for example the id part of "abc=?x". Any exception from this second
                // attempt is not caught and reaches the caller.
                var parts = base64String.Split('?')[0];
                byte[] base64EncodedBytes = Convert.FromBase64String(parts);
                return Encoding.UTF8.GetString(base64EncodedBytes);
            }
            
        }
    }
}
