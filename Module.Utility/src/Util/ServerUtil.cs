/*
 * Finds, and creates on first use, a shared folder under the common application data directory for
 * server files and the default database. Both methods build the same two-level path from
 * ConfigurationMetaData, create each missing level and grant the Everyone group Modify rights on
 * it. If anything in that sequence throws, they fall back to the common application data root.
 * GetDefaultDatabasePath then adds a database file name inside that folder, choosing one that does
 * not exist yet.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Module.Utility.Util
{
    public static class ServerUtil
    {
        /// <summary>
        /// Returns the server subfolder when both levels exist or were just created. Any exception
        /// before the final assignment leaves the common application data root as the result, and
        /// no error reaches the caller.
        /// </summary>
        public static string GetServerConfigLocation()
        {
            var tempConfigFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            try
            {
                // The parent level must exist before the server level, because CreateDirectory for
                // the child is reached only after the parent check.
                var tempIdCheckFilesFolder = Path.Combine(tempConfigFolderPath,
                    ConfigurationMetaData.TempFolderLocation);

                var tempIdCheckServerFilesFolder = Path.Combine(tempIdCheckFilesFolder,
                    ConfigurationMetaData.ServerTempFolderLocation);

                try
                {
                    if (!Directory.Exists(tempIdCheckFilesFolder))
                    {
                        // Create the directory it does not exist.
                        var dirInfo = Directory.CreateDirectory(tempIdCheckFilesFolder);

                        // Get a DirectorySecurity object that represents the 
                        // current security settings.
                        try
                        {
                            // With no inheritance flags, this rule covers the parent folder
                            // itself; entries created inside it later do not inherit it.
                            var identity = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                            bool hasAdd;
                            var dirSec = dirInfo.GetAccessControl();
                            var accessRule = new FileSystemAccessRule(identity,
                                FileSystemRights.Modify,
                                AccessControlType.Allow);
                            // ModifyAccessRule only edits the descriptor in memory; nothing
                            // changes on disk until SetAccessControl writes it back.
                            dirSec.ModifyAccessRule(AccessControlModification.Add, accessRule, out hasAdd);
                            dirInfo.SetAccessControl(dirSec);
                        }
                        catch (PlatformNotSupportedException)
                        {
                            // No access control lists on this platform (Mono): the folder keeps its default rights.
                        }
                    }

                    if (!Directory.Exists(tempIdCheckServerFilesFolder))
                    {
                        // Create the directory it does not exist.
                        var tempDirInfo = Directory.CreateDirectory(tempIdCheckServerFilesFolder);

                        // Get a DirectorySecurity object that represents the 
                        // current security settings.
                        try
                        {
                            var inheritEveryoneSid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                            bool tempHasAdd;
                            var tempDirSec = tempDirInfo.GetAccessControl();
                            // InheritOnly with object and container inheritance applies Modify to
                            // files and subfolders created inside later, not to the server folder
                            // itself.
                            var tempAccessRule = new FileSystemAccessRule(inheritEveryoneSid, FileSystemRights.Modify,
                                InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit,
                                PropagationFlags.InheritOnly, AccessControlType.Allow);

                            tempDirSec.ModifyAccessRule(AccessControlModification.Add, tempAccessRule, out tempHasAdd);
                            tempDirInfo.SetAccessControl(tempDirSec);
                        }
                        catch (PlatformNotSupportedException)
                        {
                            // No access control lists on this platform (Mono): the folder keeps its default rights.
                        }

                        // Both branches set the result to the server folder; reaching here means
                        // neither level's check or creation threw anything other than
                        // PlatformNotSupportedException.
                        tempConfigFolderPath = tempIdCheckServerFilesFolder;
                    }
                    else
                    {
                        tempConfigFolderPath = tempIdCheckServerFilesFolder;
                    }
                }
                catch (Exception)
                {
                }
            }

            catch (Exception)
            {
            }
            // This is the common application data root if the setup above threw before either
            // assignment.
            return tempConfigFolderPath;
        }
        
        /// <summary>
        /// Repeats the folder setup of GetServerConfigLocation inline, then picks a database file
        /// path in that folder that no existing file uses.
        /// </summary>
        public static string GetDefaultDatabasePath()
        {
            try
            {
                var tempConfigFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                    var tempIdCheckFilesFolder = Path.Combine(tempConfigFolderPath,
                        ConfigurationMetaData.TempFolderLocation);

                    var tempIdCheckServerFilesFolder = Path.Combine(tempIdCheckFilesFolder,
                        ConfigurationMetaData.ServerTempFolderLocation);

                    try
                    {
                        if (!Directory.Exists(tempIdCheckFilesFolder))
                        {
                            // Create the directory it does not exist.
                            var dirInfo = Directory.CreateDirectory(tempIdCheckFilesFolder);

                            // Get a DirectorySecurity object that represents the 
                            // current security settings.
                            try
                            {
                                var identity = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                                bool hasAdd;
                                var dirSec = dirInfo.GetAccessControl();
                                var accessRule = new FileSystemAccessRule(identity,
                                    FileSystemRights.Modify,
                                    AccessControlType.Allow);
                                dirSec.ModifyAccessRule(AccessControlModification.Add, accessRule, out hasAdd);
                                dirInfo.SetAccessControl(dirSec);
                            }
                            catch (PlatformNotSupportedException)
                            {
                                // No access control lists on this platform (Mono): the folder keeps its default rights.
                            }
                        }

                        if (!Directory.Exists(tempIdCheckServerFilesFolder))
                        {
                            // Create the directory it does not exist.
                            var tempDirInfo = Directory.CreateDirectory(tempIdCheckServerFilesFolder);

                            // Get a DirectorySecurity object that represents the 
                            // current security settings.
                            try
                            {
                                var inheritEveryoneSid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                                bool tempHasAdd;
                                var tempDirSec = tempDirInfo.GetAccessControl();
                                var tempAccessRule = new FileSystemAccessRule(inheritEveryoneSid,
                                    FileSystemRights.Modify,
                                    InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit,
                                    PropagationFlags.InheritOnly, AccessControlType.Allow);

                                tempDirSec.ModifyAccessRule(AccessControlModification.Add, tempAccessRule,
                                    out tempHasAdd);
                                tempDirInfo.SetAccessControl(tempDirSec);
                            }
                            catch (PlatformNotSupportedException)
                            {
                                // No access control lists on this platform (Mono): the folder keeps its default rights.
                            }

                            tempConfigFolderPath = tempIdCheckServerFilesFolder;
                        }
                        else
                        {
                            tempConfigFolderPath = tempIdCheckServerFilesFolder;
                        }
                    }
                    catch (Exception)
                    {
                    }

                // If the folder setup threw, tempConfigFolderPath is still the common application
                // data root, so the file name is placed there instead.
                string databaseSingleFilePath = Path.Combine(tempConfigFolderPath,ConfigurationMetaData.DatabaseName);
                int counter = 0;
                // Each pass replaces ".sdf" with "_n.sdf" in the path already changed, so for a
                // name such as db.sdf the candidates run db.sdf, db_1.sdf, db_1_2.sdf,
                // db_1_2_3.sdf until one is free.
                while (File.Exists(databaseSingleFilePath))
                {
                    databaseSingleFilePath = databaseSingleFilePath.Replace(".sdf",
                        String.Format("_{0}.sdf", (counter += 1)));
                }
                return databaseSingleFilePath;
            }
            catch (Exception)
            {
            }

            // Reached only when the path work above throws; callers get an empty string rather
            // than an exception.
            return string.Empty;
        }
    }
}
