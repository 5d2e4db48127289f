/*
 * Static helpers for localization, input checks, image conversion, error text and password
 * hashing, sharing no state between calls. Culture lookup scans folders next to the running
 * executable. Image methods either encode a Neurotec image to JPEG bytes, resizing it first if
 * asked, or wrap GDI bitmaps and raw bytes as WPF BitmapImage objects. Error text comes from
 * localized resources, and the password helper returns an MD5 digest re-read as ASCII text.
 */
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Util;
using Neurotec.Images;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Media.Imaging;

namespace Module.Utility.Shared
{
    public static class Helper
    {
        /// <summary>
        /// Get Available Culture
        /// </summary>
        /// <returns>List<CultureInfo></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<CultureInfo> GetAvailableCultures()
        {
            // The executable's folder is the root searched for culture subfolders holding the
            // localized resource file.
            string filename = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            string resourceFileName = Assembly.GetExecutingAssembly().GetName().Name + Resources.Resources.LocalizationResourseFileNameExt;
            var cultures = CultureInfo.GetCultures(CultureTypes.AllCultures);
            DirectoryInfo rootResourceDirectory = new DirectoryInfo(Path.GetDirectoryName(filename));
            // Matches each culture's IETF tag to a subfolder name, so a folder "fr-FR" yields
            // French (France) only if it contains the resource file; the query is deferred, so
            // folders are read when the caller enumerates it, not here.
            var result = from CultureInfo culture in cultures
                         join DirectoryInfo directory in rootResourceDirectory.GetDirectories() on culture.IetfLanguageTag equals directory.Name
                         where directory.GetFiles(resourceFileName).Any()
                         select culture;
            return result;
        }

        /// <summary>
        /// validate email 
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsValidEmail(string email)
        {
            try
            {
                // Any exception from parsing, such as a format error or a null or empty string,
                // makes the method return false.
                var addr = new MailAddress(email);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// image to bytearray
        /// </summary>
        /// <param name="imageIn"></param>
        /// <param name="resize"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] ImageToByteArray(NImage imageIn, bool resize)
        {
            byte[] matImage = null;
            try
            {
                if (resize)
                {
                    // Only the resized copy is disposed here; the caller's image is never disposed
                    // in either branch.
                    using (Neurotec.Images.NImage resizedImage = CoreHelper.ResizeImage(imageIn, ImageSize.Medium, true))
                    {
                        matImage = GetImgBytes(resizedImage);
                    }
                }
                else
                {
                    matImage = GetImgBytes(imageIn);
                }
            }
            catch (Exception)
            {
                // Exceptions reach the caller unchanged, with their original stack trace.
                throw;
            }
            return matImage;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] GetImgBytes(Neurotec.Images.NImage resizedImage)
        {
            byte[] imgBytes = null;
            // Encodes as JPEG; if Save gives no buffer, the method returns null.
            using (Neurotec.IO.NBuffer buffer = resizedImage.Save(NImageFormat.Jpeg))
            {
                if (buffer != null)
                {
                    // The array is sized exactly to the buffer, and a MemoryStream over a fixed
                    // array cannot grow, so WriteTo fills it in place.
                    imgBytes = new byte[buffer.LongSize];
                    using (MemoryStream ms = new System.IO.MemoryStream(imgBytes))
                    {
                        buffer.WriteTo(ms);
                    }
                }
            }

            return imgBytes;
        }

        /// <summary>
        /// Convert Bitmap to BitmapImage
        /// </summary>
        /// <param name="bitmap"></param>
        /// <param name="imgFormat"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BitmapImage BitmapToImageSource(Bitmap bitmap, ImageFormat imgFormat)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                bitmap.Save(memory, imgFormat);
                // Rewinds after Save so the decoder reads the image from its first byte.
                memory.Position = 0;
                BitmapImage bitmapimage = new BitmapImage();
                bitmapimage.BeginInit();
                bitmapimage.StreamSource = memory;
                // OnLoad makes EndInit decode the whole stream at once, which is what lets the
                // stream be disposed when the using block ends while the returned image stays
                // usable.
                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapimage.EndInit();
                return bitmapimage;
            }
        }

        /// <summary>
        /// Convert byte array to image
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BitmapImage ToImage(byte[] array)
        {
            using (var ms = new System.IO.MemoryStream(array))
            {
                var image = new BitmapImage();
                image.BeginInit();
                // Set before EndInit for the same reason: the image is fully loaded before the
                // stream is disposed.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = ms;
                image.EndInit();
                return image;
            }
        }

        /// <summary>
        /// Get the error message from the code contained in response
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetErrorMessage(ReturnCode code)
        {
            var errorMessage = string.Empty;
            // Codes not listed below, such as a success code, give an empty string.
            switch (code)
            {
                case ReturnCode.DuplicateRecord:
                    errorMessage = Resources.Resources.DuplicateValueExists;
                    break;
                case ReturnCode.DuplicateLoginName:
                    errorMessage = Resources.Resources.DuplicateLoginName;
                    break;
                case ReturnCode.DuplicateEmployeCode:
                    errorMessage = Resources.Resources.DuplicateEmpCode;
                    break;
                case ReturnCode.Error:
                    errorMessage = Resources.Resources.ErrorOccurred;
                    break;
                case ReturnCode.OperationFailed:
                    errorMessage = Resources.Resources.OperationFailed;
                    break;
                case ReturnCode.EndpointNotFound:
                    errorMessage = Resources.Resources.EndPointNotFound;
                    break;
                case ReturnCode.BadRequest:
                    errorMessage = Resources.Resources.BadRequest;
                    break;
                case ReturnCode.TimeOut:
                    // Line breaks are removed so this message shows as one line.
                    errorMessage = Resources.Resources.TimeOutOccurredTryAgain.Replace("\r\n", "");
                    break;
                default:
                    break;
            }
            return errorMessage;
        }

        /// <summary>
        /// method to encode the password in ascii encoding
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetEncodedPassword(this string password)
        {
            // Hashes the ASCII bytes of the password, where any non-ASCII character becomes '?',
            // then decodes the 16 hash bytes back as ASCII, which turns every byte above 127 into
            // '?'; stored values compared with this output must be made the same way.
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] bytesPassword = System.Text.Encoding.ASCII.GetBytes(password);
            bytesPassword = md5.ComputeHash(bytesPassword);
            return System.Text.Encoding.ASCII.GetString(bytesPassword);
        }
    }
}
