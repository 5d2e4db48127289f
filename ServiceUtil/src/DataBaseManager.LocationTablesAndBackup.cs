/*
 * Schema upgrades and file housekeeping for the service's SQLite database, written as static
 * methods on the shared DataBaseManager class. Most upgrade methods follow one pattern. Each takes
 * an open connection and turns foreign key enforcement off. It then runs its DDL and data moves in
 * one transaction, commits, and turns enforcement back on. It returns true on success, or logs any
 * uncaught exception and returns false. Steps that can fail on a database already in the target
 * shape sit in their own try blocks, so the rest of the transaction still commits.
 * ImproveTaskTable departs from this pattern, while BackupDataBase and CopyDataBase work on
 * database files rather than on a connection.
 */
using Module.Utility;
using Module.Utility.Util;
using System;
using System.Data.SQLite;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace ServiceUtil
{
    public static partial class DataBaseManager
    {
        /// <summary>
        /// Rebuilds UserAssociation with an extra ParentUserId column by copying into a new table,
        /// dropping the old one and renaming the new one, then fills ParentUserId row by row.
        /// Returns true after the commit. If any statement outside the inner try blocks throws, the
        /// transaction is disposed without a commit and rolled back, enforcement is not turned back
        /// on, and the method returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ImproveUserToUserGroup(SQLiteConnection con)
        {
            try
            {
                // Start transaction 
                using (SQLiteCommand pragmaCommand = con.CreateCommand())
                {
                    pragmaCommand.CommandText = @"PRAGMA foreign_keys = OFF;";
                    pragmaCommand.ExecuteNonQuery();
                }

                // The copy, drop and rename share one transaction, so other connections see either
                // the old table or the finished new one.
                using (var transaction = con.BeginTransaction())
                {
                    using (var command = con.CreateCommand())
                    {
                        command.Transaction = transaction;

                        // The new table has the old columns plus ParentUserId between UserId and
                        // UserGroupId. Each reference cascades on delete once enforcement is on
                        // again. If a table with this name already exists, the statement throws
                        // and the method returns false.
                        command.CommandText = @"CREATE TABLE UserAssociationToUserGroup (Identifier        TEXT    NOT NULL,
                                                       UserId            INTEGER REFERENCES USER (Id) ON DELETE CASCADE,
                                                       ParentUserId            INTEGER REFERENCES USER (Id) ON DELETE CASCADE,
                                                       UserGroupId       INTEGER REFERENCES UserGroup (Id) ON DELETE CASCADE); ";
                        command.ExecuteNonQuery();

                        // Values are matched to the column list by position, not by name. The
                        // SELECT lists the old columns in the new table's column order, and
                        // the SELECT must yield exactly four values.
                        command.CommandText = @"INSERT INTO UserAssociationToUserGroup ( Identifier, UserId, ParentUserId,UserGroupId) SELECT Identifier, UserId, 0 AS ParentUserId, UserGroupId FROM UserAssociation;";
                        command.ExecuteNonQuery();
                        // Any indexes on the old table are removed with it; IDX_UASSOCIATION is
                        // created again at the end.
                        command.CommandText = @"DROP TABLE UserAssociation;";
                        command.ExecuteNonQuery();
                        // After the rename, queries against UserAssociation see the new shape
                        // under the old name.
                        command.CommandText = @"ALTER TABLE UserAssociationToUserGroup RENAME TO UserAssociation;";
                        command.ExecuteNonQuery();
                        // First pass at ParentUserId, using TempUserMappingInUserGroup. GROUP BY
                        // USER.Domain keeps a single row per domain, and SQLite picks that row's
                        // other columns from one of the grouped rows. Any exception here is
                        // swallowed without logging, and the transaction carries on.
                        try
                        {
                            command.CommandText = @"INSERT INTO TempUserMappingInUserGroup(UserId,ParentUserId,ParentUsername,ParentDomain,RecordId) SELECT UserId,UserId AS ParentUserId, Username AS ParentUsername, Domain AS ParentDomain, Id FROM USER WHERE Username IN (SELECT DISTINCT Username FROM SupervisorUserGroupMapping) AND Domain IN (SELECT DISTINCT Domain FROM USER) GROUP BY USER.Domain;";
                            command.ExecuteNonQuery();
                            // The UPDATE has no WHERE clause, so every row is rewritten, and rows
                            // with no matching temp row get NULL from the subquery.
                            command.CommandText = @"UPDATE UserAssociation SET ParentUserId =(select ParentUserId FROM TempUserMappingInUserGroup	WHERE TempUserMappingInUserGroup.UserId=UserAssociation.UserId ); ";
                            command.ExecuteNonQuery();
                        }catch(Exception)
                        {

                        }
                        // Second pass at ParentUserId. A failure here is logged but does not stop
                        // the upgrade.
                        try
                        {
                            // This UPDATE also has no WHERE clause, so it rewrites every row with
                            // USER.ParentId for that row's user, or with NULL when the user has
                            // none. Example: user 7 with ParentId 3 gets 3, and user 9 with a NULL
                            // ParentId gets NULL here.
                            command.CommandText = @"UPDATE UserAssociation SET ParentUserId =(SELECT USER.ParentId FROM USER WHERE USER.Id=UserAssociation.UserId AND USER.ParentId IS NOT NULL); ";
                            command.ExecuteNonQuery();
                            // Rows still NULL point at themselves, so user 9 above ends with
                            // ParentUserId 9. Afterwards only rows whose UserId is NULL can still
                            // hold a NULL ParentUserId.
                            command.CommandText = @"UPDATE UserAssociation SET ParentUserId =UserId where ParentUserId IS NULL; ";
                            command.ExecuteNonQuery();
                        }
                        catch (Exception  except)
                        {
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Error in removing duplicate entries from new UserAssociation");
                            NLogger.GetLogger(ModuleName.Service).LogException(except);
                        }


                        // IF NOT EXISTS lets this index statement succeed even when an index of
                        // that name is already present.
                        command.CommandText = @"CREATE INDEX IF NOT EXISTS IDX_UASSOCIATION ON UserAssociation
                                                (UserId,
                                                 UserGroupId);";
                        command.ExecuteNonQuery();

                    }
                    // Commit
                    transaction.Commit();
                }

                // Reached only after a successful commit. On an exception this is skipped and
                // control goes straight to the catch below.
                using (SQLiteCommand pragmaCommand = con.CreateCommand())
                {
                    pragmaCommand.CommandText = @"PRAGMA foreign_keys = ON;";
                    pragmaCommand.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Error in ImproveUserToUserGroup");
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }
            return false;
        }


        /// <summary>
        /// Creates MediaFormatFile and MediaFormat when absent, adds two columns that older
        /// MediaFormat tables lack, and indexes both tables. Every statement either uses IF NOT
        /// EXISTS or sits in its own try block. So on a database that is already upgraded, the
        /// method still commits and returns true, after logging the duplicate column errors.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ImproveMediaFormat(SQLiteConnection con)
        {
            try
            {
                // Start transaction 
                using (SQLiteCommand pragmaCommand = con.CreateCommand())
                {
                    pragmaCommand.CommandText = @"PRAGMA foreign_keys = OFF;";
                    pragmaCommand.ExecuteNonQuery();
                }

                using (var transaction = con.BeginTransaction())
                {
                    using (var command = con.CreateCommand())
                    {
                        command.Transaction = transaction;
                        // Id is an INTEGER PRIMARY KEY, so it is the table's rowid. UniqueId gets
                        // its own index below.
                        command.CommandText = @"CREATE TABLE IF NOT EXISTS MediaFormatFile ( Id INTEGER PRIMARY KEY,UniqueId NVARCHAR,FileName NVARCHAR);";
                        command.ExecuteNonQuery();
                        // MediaFormat.Id references MediaFormatFile.Id with ON DELETE NO ACTION.
                        // With enforcement on, a MediaFormatFile row can't be deleted while a
                        // MediaFormat row points at it. RequiredBackgroundCompositionSupport is
                        // already part of this definition.
                        command.CommandText = @"CREATE TABLE IF NOT EXISTS MediaFormat (ActualFileName NVARCHAR,
                                                                    CategoryEnum INTEGER,
                                                                    DisplayName  NVARCHAR,
                                                                    Extension    NVARCHAR,
                                                                    Height       INTEGER,
                                                                    Id           INTEGER NOT NULL
                                                                                         REFERENCES MediaFormatFile (Id) ON DELETE NO ACTION,
                                                                    Quality      INTEGER,
                                                                    RequiredBackgroundCompositionSupport BOOLEAN,
                                                                    TypeEnum     INTEGER,
                                                                    Width        INTEGER
                                    ); ";
                        command.ExecuteNonQuery();
                        command.CommandText = @"CREATE INDEX IF NOT EXISTS IDX_MEDIAFORMATFILE ON MediaFormatFile(UniqueId);";
                        command.ExecuteNonQuery();
                        // On a table just created above, this column already exists and the ALTER
                        // throws. The error is logged and the transaction stays open, because a
                        // failed ALTER does not roll it back. Only an older table lacking the
                        // column gains it here.
                        try
                        {
                            command.CommandText = @"ALTER TABLE MediaFormat ADD COLUMN RequiredBackgroundCompositionSupport BOOLEAN;";
                            command.ExecuteNonQuery();
                        }catch(Exception  except)
                        {
                            NLogger.GetLogger(ModuleName.Service).LogError("Upgrade Media Format");
                            NLogger.GetLogger(ModuleName.Service).LogException(except);
                        }
                        // MediaFormatDependencies is not in the CREATE statement, so it is added
                        // to new and old tables alike. It fails, and is logged, only when the
                        // column is already there.
                        try
                        {
                            command.CommandText = @"ALTER TABLE MediaFormat ADD COLUMN MediaFormatDependencies BLOB;";
                            command.ExecuteNonQuery();
                        }catch (Exception  except)
                        {
                            NLogger.GetLogger(ModuleName.Service).LogError("Upgrade Media Format");
                            NLogger.GetLogger(ModuleName.Service).LogException(except);
                        }
                        // Indexes on TypeEnum and on CategoryEnum support lookups by either
                        // enumeration value.
                        command.CommandText = @"CREATE INDEX IF NOT EXISTS IDX_MEDIAFORMAT ON MediaFormat(TypeEnum);";


                        command.ExecuteNonQuery();

                        command.CommandText = @"CREATE INDEX IF NOT EXISTS IDX_MEDIAFORMAT_CATEGORY ON MediaFormat(CategoryEnum);";
                        command.ExecuteNonQuery();
                    }
                    // Commit
                    transaction.Commit();
                }
                
                using (SQLiteCommand pragmaCommand = con.CreateCommand())
                {
                    pragmaCommand.CommandText = @"PRAGMA foreign_keys = ON;";
                    pragmaCommand.ExecuteNonQuery();
                }
                return true;
            }
            catch(Exception  e)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Error in Upgrading Media Format");
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }
            return false;
        }


        /// <summary>
        /// Creates IdentificationRecord with a plain CREATE TABLE. If the table already exists,
        /// this throws, the uncommitted transaction rolls back, and the method returns false.
        /// Otherwise it indexes the new table and adds two columns, each change guarded against
        /// failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ImproveIdentificationRecord(SQLiteConnection con)
        {
            try
            {
                // Start transaction 
                using (SQLiteCommand pragmaCommand = con.CreateCommand())
                {
                    pragmaCommand.CommandText = @"PRAGMA foreign_keys = OFF;";
                    pragmaCommand.ExecuteNonQuery();
                }

                using (var transaction = con.BeginTransaction())
                {
                    using (var command = con.CreateCommand())
                    {
                        command.Transaction = transaction;
                        // OrganizationId and Thumbnail both cascade on delete, so removing an
                        // Organization or a DetectionThumbnail row also removes the records that
                        // refer to it once enforcement is on.
                        command.CommandText = @"CREATE TABLE IdentificationRecord ( CategoryId INTEGER NOT NULL,
                                                         JsonObject     NVARCHAR,
                                                         Id             INTEGER PRIMARY KEY
                                                                          UNIQUE
                                                                          NOT NULL,
                                                         OrganizationId  INTEGER REFERENCES Organization (Id) ON DELETE CASCADE,
                                                         Thumbnail      BLOB    REFERENCES DetectionThumbnail (Id) ON DELETE CASCADE); ";
                        command.ExecuteNonQuery();
                        command.CommandText = @"CREATE INDEX IF NOT EXISTS IDX_IDENTIFICATIONRECORD_CATEGORY ON IdentificationRecord(CategoryId);";
                        command.ExecuteNonQuery();
                        command.CommandText = @"CREATE INDEX IF NOT EXISTS IDX_IDENTIFICATIONRECORD_ORGANIZATION ON IdentificationRecord(OrganizationId);";
                        command.ExecuteNonQuery();
                        command.CommandText = @"CREATE INDEX IF NOT EXISTS IDX_IDENTIFICATIONRECORD_THUMBNAIL ON IdentificationRecord(Thumbnail);";
                        command.ExecuteNonQuery();
                        // The table created above has CategoryId and no DetectionTypeId column. A
                        // failure of this rename is logged and the upgrade goes on.
                        try
                        {
                            command.CommandText = @"ALTER TABLE IdentificationRecord RENAME COLUMN DetectionTypeId TO CategoryId;";
                            command.ExecuteNonQuery();
                        }catch(Exception  except)
                        {
                            NLogger.GetLogger(ModuleName.Service).LogError("Error: Upgrade");
                            NLogger.GetLogger(ModuleName.Service).LogException(except);
                        }
                        // SQLite accepts ADD COLUMN with NOT NULL only when a non-null default is
                        // given, so DEFAULT 0 is required and also fills every existing row. Both
                        // ALTERs share one try block, so if the first throws, the second is
                        // skipped.
                        try
                        {
                            command.CommandText = @"ALTER TABLE IdentificationRecord ADD COLUMN Category INTEGER  NOT NULL DEFAULT 0;";
                            command.ExecuteNonQuery();
                            command.CommandText = @"ALTER TABLE IdentificationRecord ADD COLUMN IdentificationType INTEGER  NOT NULL DEFAULT 0;";
                            command.ExecuteNonQuery();
                        }
                        catch (Exception  except)
                        {
                            NLogger.GetLogger(ModuleName.Service).LogError("Error: Upgrade");
                            NLogger.GetLogger(ModuleName.Service).LogException(except);
                        }

                        // IF NOT EXISTS checks the index name only, so this creates a second index
                        // over CategoryId under a different name.
                        command.CommandText = @"CREATE INDEX IF NOT EXISTS IDX_IDENTIFICATIONRECORD ON IdentificationRecord (CategoryId);";
                        command.ExecuteNonQuery();
                    }
                    // Commit
                    transaction.Commit();
                }

                using (SQLiteCommand pragmaCommand = con.CreateCommand())
                {
                    pragmaCommand.CommandText = @"PRAGMA foreign_keys = ON;";
                    pragmaCommand.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Error in upgrading Identification Record");
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }
            return false;
        }


        /// <summary>
        /// Copies every row of Task into a new table named temptable with CREATE TABLE AS SELECT.
        /// That form copies column names and data but no keys, constraints or indexes. No
        /// transaction is used. The method returns true in every case, including after the catch
        /// logs an error, so the result does not show whether the copy happened.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ImproveTaskTable(SQLiteConnection con)
        {
            try
            {
                using (var command = con.CreateCommand())
                {
                    command.CommandText = @"PRAGMA foreign_keys = OFF;";
                    command.ExecuteNonQuery();
                    command.CommandText = @"CREATE TABLE temptable AS SELECT * FROM Task;";
                    command.ExecuteNonQuery();
                    command.CommandText = @"PRAGMA foreign_keys = ON;";
                    command.ExecuteNonQuery();
                }

            }
            catch (Exception  exception)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Error in ImproveTaskTable");
                NLogger.GetLogger(ModuleName.Service).LogException(exception);
            }
            return true;
        }

        /// <summary>
        /// Creates GeoLocation and four indexes, all with IF NOT EXISTS, so running it on a
        /// database that already has them commits with no change and returns true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CreateGeoLocationTable(SQLiteConnection con)
        {
            try
            {
                // Start transaction 
                using (SQLiteCommand pragmaCommand = con.CreateCommand())
                {
                    pragmaCommand.CommandText = @"PRAGMA foreign_keys = OFF;";
                    pragmaCommand.ExecuteNonQuery();
                }

                using (var transaction = con.BeginTransaction())
                {
                    using (var command = con.CreateCommand())
                    {
                        command.Transaction = transaction;
                        // The UNIQUE constraint on Id uses ON CONFLICT ROLLBACK, so a write that
                        // duplicates an Id rolls back the whole enclosing transaction, not just
                        // that statement. Thumbnail references MissionThumbnail(Id) with no ON
                        // DELETE action, so a referenced thumbnail can't be deleted while
                        // enforcement is on.
                        command.CommandText = @"CREATE TABLE IF NOT EXISTS GeoLocation( 
                                                    Id         INTEGER NOT NULL PRIMARY KEY
                                                    UNIQUE
                                                    ON CONFLICT ROLLBACK,
                                                    GeoSpot    NVARCHAR,
                                                    GeoColor   NVARCHAR,
                                                    TargetFPS  INTEGER,
                                                    CodexZoom  INTEGER,
                                                    Location   BLOB,
                                                    Thumbnail  BLOB REFERENCES MissionThumbnail (Id),
                                                    Markup     BLOB,
                                                    Additional BLOB); ";
                        command.ExecuteNonQuery();
                        command.CommandText = @"CREATE INDEX IF NOT EXISTS IDX_GEOLOCATION_MARKUP ON GeoLocation(Markup);";
                        command.ExecuteNonQuery();
                        command.CommandText = @"CREATE INDEX IF NOT EXISTS IDX_GEOLOCATION_ADDITIONAL ON GeoLocation(Additional);";
                        command.ExecuteNonQuery();
                        command.CommandText = @"CREATE INDEX IF NOT EXISTS IDX_GEOLOCATION ON GeoLocation(GeoSpot);";
                        command.ExecuteNonQuery();
                        command.CommandText = @"CREATE INDEX IF NOT EXISTS IDX_GEOLOCATION_THUMBNAIL ON GeoLocation(Thumbnail);";
                        command.ExecuteNonQuery();

                    }
                    // Commit
                    transaction.Commit();
                }

                using (SQLiteCommand pragmaCommand = con.CreateCommand())
                {
                    pragmaCommand.CommandText = @"PRAGMA foreign_keys = ON;";
                    pragmaCommand.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Error in upgrading geolocation table");
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }
            return false;
        }

        /// <summary>
        /// Creates GeoLocationHistory and its indexes if absent. GeoLocationId references
        /// GeoLocation with no ON DELETE action, so with enforcement on, a GeoLocation that still
        /// has history rows cannot be deleted until they are removed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CreateGeoLocationHistoryTable(SQLiteConnection con)
        {
            try
            {
                // Start transaction 
                using (SQLiteCommand pragmaCommand = con.CreateCommand())
                {
                    pragmaCommand.CommandText = @"PRAGMA foreign_keys = OFF;";
                    pragmaCommand.ExecuteNonQuery();
                }

                using (var transaction = con.BeginTransaction())
                {
                    using (var command = con.CreateCommand())
                    {
                        command.Transaction = transaction;
                        command.CommandText = @"CREATE TABLE IF NOT EXISTS GeoLocationHistory(Id INTEGER PRIMARY KEY,
                                                                 QueryStr TEXT,
                                                                 GeoLocationId INTEGER REFERENCES GeoLocation(Id)); ";
                        command.ExecuteNonQuery();
                        // The composite index serves lookups by Id alone or by Id together with
                        // QueryStr. A lookup by QueryStr alone cannot use it.
                        command.CommandText = @"CREATE INDEX IF NOT EXISTS IDX_GEOLOCATIONHISTORY ON GeoLocationHistory(Id,QueryStr);";
                        command.ExecuteNonQuery();
                        command.CommandText = @"CREATE INDEX IF NOT EXISTS IDX_GEOLOCATIONHISTORY_GEOLOCATION ON GeoLocationHistory(GeoLocationId);";
                        command.ExecuteNonQuery();

                    }
                    // Commit
                    transaction.Commit();
                }

                using (SQLiteCommand pragmaCommand = con.CreateCommand())
                {
                    pragmaCommand.CommandText = @"PRAGMA foreign_keys = ON;";
                    pragmaCommand.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Error in upgrading geolocation table");
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }
            return false;
        }

        /// <summary>
        /// Creates LocationUserAssociation, which links GeoLocation rows to USER rows, and its
        /// indexes if absent. Identifier and Accessor are NOT NULL text. Rows are removed when
        /// either the location or the user is deleted while enforcement is on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CreateLocationToUserTable(SQLiteConnection con)
        {
            try
            {
                // Start transaction 
                using (SQLiteCommand pragmaCommand = con.CreateCommand())
                {
                    pragmaCommand.CommandText = @"PRAGMA foreign_keys = OFF;";
                    pragmaCommand.ExecuteNonQuery();
                }

                using (var transaction = con.BeginTransaction())
                {
                    using (var command = con.CreateCommand())
                    {
                        command.Transaction = transaction;
                        command.CommandText = @"CREATE TABLE IF NOT EXISTS LocationUserAssociation ( Identifier       TEXT    NOT NULL,
                                                               GeoLocationId   INTEGER REFERENCES GeoLocation(Id) ON DELETE CASCADE,
                                                               UserId   INTEGER REFERENCES USER(Id) ON DELETE CASCADE,
                                                               Accessor TEXT    NOT NULL); ";
                        command.ExecuteNonQuery();
                        // A lookup can use this index only through its leading columns: Identifier
                        // alone, Identifier with GeoLocationId, or all three.
                        command.CommandText = @"CREATE INDEX IF NOT EXISTS IDX_LOCATION_USER_ASSOC ON LocationUserAssociation (Identifier,GeoLocationId,UserId); ";
                        command.ExecuteNonQuery();
                        command.CommandText = @"CREATE INDEX IF NOT EXISTS IDX_LOCATION_USER_ASSOC_USER ON LocationUserAssociation (Accessor,UserId); ";
                        command.ExecuteNonQuery();
                        command.CommandText = @"CREATE INDEX IF NOT EXISTS IDX_LOCATION_USER_ASSOC_GEOLOCATION ON LocationUserAssociation (GeoLocationId); ";
                        command.ExecuteNonQuery();

                    }
                    // Commit
                    transaction.Commit();
                }

                using (SQLiteCommand pragmaCommand = con.CreateCommand())
                {
                    pragmaCommand.CommandText = @"PRAGMA foreign_keys = ON;";
                    pragmaCommand.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Error in updating LocationUserAssociation table");
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }
            return false;
        }

        /// <summary>
        /// Same shape as the location-to-user table, but it references UserGroup instead of USER,
        /// with the same cascade on delete.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CreateLocationToUserGroupTable(SQLiteConnection con)
        {
            try
            {
                // Start transaction 
                using (SQLiteCommand pragmaCommand = con.CreateCommand())
                {
                    pragmaCommand.CommandText = @"PRAGMA foreign_keys = OFF;";
                    pragmaCommand.ExecuteNonQuery();
                }

                using (var transaction = con.BeginTransaction())
                {
                    using (var command = con.CreateCommand())
                    {
                        command.Transaction = transaction;
                        command.CommandText = @"CREATE TABLE IF NOT EXISTS LocationUserGroupAssociation ( Identifier       TEXT    NOT NULL,
                                                               GeoLocationId   INTEGER REFERENCES GeoLocation(Id) ON DELETE CASCADE,
                                                               UserGroupId   INTEGER REFERENCES UserGroup(Id) ON DELETE CASCADE,
                                                               Accessor TEXT    NOT NULL); ";
                        command.ExecuteNonQuery();
                        // The column order here differs from the user table: UserGroupId comes
                        // before GeoLocationId. So this index serves lookups by Identifier with
                        // UserGroupId, and GeoLocationId gets its own index below.
                        command.CommandText = @"CREATE INDEX IF NOT EXISTS IDX_LOCATION_UGROUP_ASSOC ON LocationUserGroupAssociation(Identifier,UserGroupId,GeoLocationId); ";
                        command.ExecuteNonQuery();
                        command.CommandText = @"CREATE INDEX IF NOT EXISTS IDX_LOCATION_UGROUP_ASSOC_GEO ON LocationUserGroupAssociation(GeoLocationId); ";
                        command.ExecuteNonQuery();
                        command.CommandText = @"CREATE INDEX IF NOT EXISTS IDX_LOCATION_UGROUP_ASSOC_ACCESSOR ON LocationUserGroupAssociation(Accessor); ";
                        command.ExecuteNonQuery();

                    }
                    // Commit
                    transaction.Commit();
                }

                using (SQLiteCommand pragmaCommand = con.CreateCommand())
                {
                    pragmaCommand.CommandText = @"PRAGMA foreign_keys = ON;";
                    pragmaCommand.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Error in updating LocationUserAssociation table");
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }
            return false;
        }

        /// <summary>
        /// Creates LocationDeviceAssociation, which links DEVICE rows to GeoLocation rows, and
        /// three indexes if absent. Both references cascade, so deleting either the device or the
        /// location removes the link while enforcement is on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CreateLocationToDeviceTable(SQLiteConnection con)
        {
            try
            {
                // Start transaction 
                using (SQLiteCommand pragmaCommand = con.CreateCommand())
                {
                    pragmaCommand.CommandText = @"PRAGMA foreign_keys = OFF;";
                    pragmaCommand.ExecuteNonQuery();
                }

                using (var transaction = con.BeginTransaction())
                {
                    using (var command = con.CreateCommand())
                    {
                        command.Transaction = transaction;
                        // The three overlay values are NOT NULL DEFAULT 0, so an insert that omits
                        // them stores 0.0 rather than failing.
                        command.CommandText = @"CREATE TABLE IF NOT EXISTS LocationDeviceAssociation ( DeviceId                 INTEGER REFERENCES DEVICE ( Id) ON DELETE CASCADE,
                                                               GeoLocationId  INTEGER REFERENCES GeoLocation ( Id) ON DELETE CASCADE, 
                                                              OverlayArea1 REAL NOT NULL DEFAULT 0,
                                                              OverlayArea2 REAL NOT NULL DEFAULT 0, 
                                                              OverlayArea3 REAL NOT NULL DEFAULT 0 );";
                        command.ExecuteNonQuery();
                        command.CommandText = @"CREATE INDEX IF NOT EXISTS IDX_LOCATION_DEVICE_ASSOC_GEO ON LocationDeviceAssociation (GeoLocationId,OverlayArea1,OverlayArea2,OverlayArea3); ";
                        command.ExecuteNonQuery();
                        command.CommandText = @"CREATE INDEX IF NOT EXISTS IDX_LOCATION_DEVICE_ASSOC_DEVICE ON LocationDeviceAssociation (DeviceId); ";
                        command.ExecuteNonQuery();
                        command.CommandText = @"CREATE INDEX IF NOT EXISTS IDX_LOCATION_DEVICE_ASSOC ON LocationDeviceAssociation (DeviceId,GeoLocationId); ";
                        command.ExecuteNonQuery();
                    }
                    // Commit
                    transaction.Commit();
                }

                using (SQLiteCommand pragmaCommand = con.CreateCommand())
                {
                    pragmaCommand.CommandText = @"PRAGMA foreign_keys = ON;";
                    pragmaCommand.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Error in updating LocationUserAssociation table");
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }
            return false;
        }

        /// <summary>
        /// Copies the database file at sourceDb into a Backup folder under the server configuration
        /// location, creating the folder if needed. Nothing happens when sourceDb does not exist.
        /// There is no return value, and failures during the copy are swallowed, so callers cannot
        /// learn whether a backup was written.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BackupDataBase(string sourceDb)
        {
            try
            {
                if (File.Exists(sourceDb))
                {
                    // Errors such as a locked source file or missing permissions end the backup
                    // silently. The outer catch only logs exceptions raised outside this block.
                    try
                    {
                        // The name is the configured database name plus the local time to the
                        // second, in yyyyMMdd_HHmmss form. Two calls within the same second
                        // therefore map to the same file name.
                        string name = string.Format("{0}_{1:yyyyMMdd_HHmmss}.backup", ConfigurationMetaData.DatabaseName, DateTime.Now);
                        string dbPath = Path.Combine(ServerUtil.GetServerConfigLocation(), "Backup");
                        if (!Directory.Exists(dbPath))
                        {
                            Directory.CreateDirectory(dbPath);
                        }
                        string destFile = Path.Combine(dbPath, name);
                        // An existing backup with the same name is deleted first. File.Copy below
                        // is also called with overwrite set to true.
                        if (File.Exists(destFile))
                        {
                            File.Delete(destFile);
                        }
                        File.Copy(sourceDb, destFile, true);
                    }
                    catch (Exception)
                    {
                        // may fail when file already open or not enough permission
                    }

                }
            }
            catch(Exception  e)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }
        }
        
        /// <summary>
        /// Replaces the file at dbPath with a fresh database written from an embedded resource. On
        /// success it records dbPath in DatabaseLocation and returns true; any failure is logged
        /// and returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CopyDataBase(string dbPath)
        {
            try
            {
                if (File.Exists(dbPath))
                {
                    // FileMode.CreateNew below throws if the file exists, so any file already at
                    // dbPath is deleted first. This discards whatever database was there before
                    // the new one is written.
                    File.Delete(dbPath);
                }
                // The parent directory is created when missing, so FileStream can create the file
                // in it.
                if (!Directory.Exists(new FileInfo(dbPath).Directory.FullName))
                {
                    Directory.CreateDirectory(new FileInfo(dbPath).Directory.FullName);
                }

                // GetManifestResourceStream returns null when the assembly has no resource with
                // this name. In that case the first Read throws, and the method returns false
                // after the old file has already been deleted.
                Stream myStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ServiceTechnology.EngineProp.Task.db");

                using (FileStream outStream = new FileStream(dbPath, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    // Copies in 1024-byte chunks until Read returns 0, which marks the end of the
                    // stream. Only bread bytes are written each time, because a chunk can be
                    // shorter than the buffer. Example: a 2500-byte resource gives reads of 1024,
                    // 1024, 452 and then 0.
                    byte[] buffer = new byte[1024];
                    int bread;
                    do
                    {
                        bread = myStream.Read(buffer, 0, 1024);
                        if (bread > 0)
                        {
                            outStream.Write(buffer, 0, bread);
                        }

                    } while (bread > 0);
                    outStream.Close();
                }

                myStream.Close();
                // DatabaseLocation changes only after the whole resource has been written and both
                // streams are closed.
                DatabaseLocation = dbPath;

                return true;
            }
            catch (Exception e)
            {
                // Logs the failure and falls through to return false. DatabaseLocation keeps its
                // previous value.
                NLogger.GetLogger(ModuleName.Service).LogError("Failed to create Database. Reason: ", e);
            }

            return false;
        }



    }
}
