using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using NCheck.Core.Model;
using Neurotec.Images;

namespace Module.Utility
{
    /// <summary>
    /// Fixed settings of the installation: the folders under the common application data, the
    /// default database file and configuration file names, the languages offered, the
    /// identification types this installation enables, and the customer logo kept beside them.
    /// </summary>
    public static class ConfigurationMetaData
    {
        /// <summary>
        /// Folder under the common application data that holds logs, settings and the server folder.
        /// </summary>
        public static string TempFolderLocation = "NCheck";

        /// <summary>
        /// Folder under <see cref="TempFolderLocation"/> used by the server (database, reports, backups).
        /// </summary>
        public static string ServerTempFolderLocation = "Server";

        /// <summary>
        /// File name of the default database; ServerUtil.GetDefaultDatabasePath numbers it by its ".sdf" ending.
        /// </summary>
        public static string DatabaseName = "NCheckDatabase.sdf";

        /// <summary>
        /// Configuration file kept in the temp folder by the tray application.
        /// </summary>
        public static string ConfigurationFile = "NCheck.config";

        public static string ApplicationName = "NCheck Bio Attendance";

        public static string DeafaultCulture = "en-US";

        /// <summary>
        /// Languages offered: display name to culture name.
        /// </summary>
        public static Dictionary<string, string> SupportedLanguages = new Dictionary<string, string>
        {
            { "English", "en-US" }
        };

        /// <summary>
        /// Identification types enabled in this installation: every type the model declares.
        /// </summary>
        public static List<IdentificationType> EnabledTypes = Enum.GetValues(typeof(IdentificationType)).Cast<IdentificationType>().ToList();

        private static string CustomerLogoFile
        {
            get
            {
                return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), TempFolderLocation), "CustomerLogo.png");
            }
        }

        /// <summary>
        /// Gets the saved customer logo, or null when none is saved.
        /// </summary>
        public static NImage GetCustomerLogo()
        {
            if (!File.Exists(CustomerLogoFile))
            {
                return null;
            }

            using (var bitmap = new Bitmap(CustomerLogoFile))
            {
                return NImage.FromBitmap(bitmap);
            }
        }

        public static void SaveCustomerLogo(NImage image)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(CustomerLogoFile));
            using (var bitmap = image.ToBitmap())
            {
                bitmap.Save(CustomerLogoFile, System.Drawing.Imaging.ImageFormat.Png);
            }
        }

        public static void RemoveCustomerLogo()
        {
            if (File.Exists(CustomerLogoFile))
            {
                File.Delete(CustomerLogoFile);
            }
        }
    }
}
