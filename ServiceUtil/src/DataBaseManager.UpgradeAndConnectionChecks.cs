/*
 * Upgrades an SQLite database schema and checks whether a database's recorded schema version
 * matches TargetVersion. Each private step takes an already open SQLiteConnection and runs fixed
 * SQL through one reused command. The first three steps return false when an unguarded statement
 * fails, and the other three log any failure and still return true. The public methods open a
 * connection from the given connection string and read one version string from tblSchemaVersion.
 * They parse it as four integers, then either compare it with TargetVersion or pass it to
 * UpgradeToDBVersion. Every outcome becomes a DatabaseConnectionStatus, and Error is kept whenever
 * an exception reaches the outer catch.
 */
namespace ServiceUtil
{
    #region [USING]
    using System;
    using System.Data;
    using System.Data.SQLite;
    using System.Data.SqlClient;
    using System.Runtime.CompilerServices;
    using Module.Utility.Util;
    using NCheck.Core.Model;
    #endregion

    /// <summary>
    /// Class DataBaseManager.
    /// </summary>
    public static partial class DataBaseManager
    {
        /// <summary>
        /// Upgrade 210
        /// </summary>
        /// <param name="currentConnection">The current connection.</param>
        /// <returns>System.Boolean.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool UpgradeTo210(SQLiteConnection currentConnection)
        {
            // Any exception from an unguarded statement below reaches the catch at the end, which
            // logs it and returns false. This method opens no transaction, so statements that
            // already ran are not undone by it.
            try
            {
                // One command object serves every statement; each step only replaces CommandText
                // before executing it.
                using (SQLiteCommand command = currentConnection.CreateCommand())
                {
                    #region alter table

                    #region AlarmsOfEvents
                    // This ALTER has its own try so that its failure, for example SQLite rejecting
                    // a column that already exists, is only logged and the method goes on instead
                    // of returning false.
                    try
                    {
                        command.CommandText = @"ALTER TABLE AlarmsOfEvents ADD twoFree TEXT";
                        command.ExecuteNonQuery();
                    }
                    catch
                    {
                        // Logged at information level only; the method then continues with the
                        // character columns as if this column were in place.
                        NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogInfoMessage(@"Alter Field towFree contain AlarmsOfEvents was create");
                    }
                    #endregion

                    #region char
                    // The nine ALTER statements share one semicolon-separated command text. If one
                    // fails, the exception skips everything after it in this method and the result
                    // is false. SQLite adds each new column as nullable with no default, so
                    // existing rows read NULL in it.
                    command.CommandText = @"ALTER TABLE characters ADD field_locate_char integer;
ALTER TABLE characters ADD field_locate_char_string text;
ALTER TABLE characters ADD firstKanji text;
ALTER TABLE characters ADD secondKanji text;
ALTER TABLE characters ADD flag_unknow integer;
ALTER TABLE characters ADD string_script text;
ALTER TABLE characters ADD flag_intended integer;
ALTER TABLE characters ADD string_script_normalized text;
ALTER TABLE characters ADD char_signin_firstkanji text";
                    command.ExecuteNonQuery();
                    #endregion

                    #region ConfigurationsOfUsers
                    // This ALTER and the following ones are unguarded, so on a database that
                    // already has the column the method stops here and returns false.
                    command.CommandText = @"ALTER TABLE configurationsofusers ADD isBackLogAccess integer";
                    command.ExecuteNonQuery();
                    #endregion

                    #region ReportDefines
                    // This is the column that ApplyTriggerScript later fills. SQLite matches
                    // column names regardless of case, so GroupKanjiName there refers to
                    // groupkanjiname here.
                    command.CommandText = @"ALTER TABLE ReportDefines ADD groupkanjiname varchar(10)";
                    command.ExecuteNonQuery();
                    #endregion
                    #endregion

                    #region create table

                    #region CanZenMstChars

                    // CREATE TABLE without IF NOT EXISTS fails when the table is already present,
                    // so each create below also ends the method with false on a database that has
                    // it. SQLite treats declared lengths such as nvarchar(1) as type names only
                    // and does not enforce them.
                    command.CommandText = @"CREATE TABLE CanZenMstChars (
CanZenMstCharsId int NOT NULL,
FirstClsCd nvarchar(1) NULL,
SecondClsCd nvarchar(1) NULL,
ThirdClsCd nvarchar(1) NULL,
CreatedDate datetime NULL,
CreatedPersonName nvarchar(30) NULL,
CreatedPersonClsCd nvarchar(1) NULL,
UpdatedDate datetime NULL,
UpdatedPersonName nvarchar(30) NULL,
UpdatedPersonClsCd nvarchar(1) NULL,
CanZenMeasureCd nvarchar(2) NULL,
CanZenGroupCd nvarchar(4) NULL,
FieldLocateChar int NULL,
FieldLocateCharString nvarchar(255) NULL,
FirstKanji nvarchar(1) NULL,
SecondKanji nvarchar(1) NULL,
FlagUnknown smallint NULL,
StringScript nvarchar(100) NULL,
FlagIntended smallint NULL,
StringScriptNormalized nvarchar(100) NULL,
CharOfSignInFirstKanji nvarchar(30) NULL,
FullKanji nvarchar(30) NULL)";

                    command.ExecuteNonQuery();
                    #endregion

                    #region ItemLocates
                    command.CommandText = @"CREATE TABLE ItemLocates (
ItemLocateId int NOT NULL,
HostId bigint NULL,
CreatedDate datetime NULL,
CreatedPersonName nvarchar(20) NULL,
CreatedPersonClsCd nvarchar(1) NULL,
UpdatedDate datetime NULL,
UpdatedPersonName nvarchar(20) NULL,
UpdatedPersonClsCd nvarchar(1) NULL,
ItemLocateNo int NULL,
ItemLocateName nvarchar(40) NULL,
ItemShortName nvarchar(20) NULL,
ItemFileName nvarchar(255) NULL,
NormalAbbr nvarchar(20) NULL,
DigitalData int NULL,
AnalyticalData float(10) NULL,
CharacterData nvarchar(60) NULL,
FormulaFlg varchar(1) NULL,
SumFlg varchar(1) NULL,
SignFlg varchar(1) NULL,
AvgFlg varchar(1) NULL,
AdditionFlg varchar(1) NULL,
TopKanjiSet text NULL,
SecondKanjiSet text NULL,
CharClsCd nvarchar(20) NULL,
DataType varchar(1) NULL,
FreeSectionCd varchar(1) NULL,
RangeCd varchar(1) NULL,
SumLengthCd varchar(1) NULL,
GroupId varchar(20) NOT NULL,
AnalyticalDataDispNo int NULL,
ConstructionCd varchar(1) NULL)";
                    command.ExecuteNonQuery();
                    #endregion

                    #region ExecutableProgram
                    // ExecutableProgram is created here, and CreateReportSchema and
                    // CreateIndexSchema later add columns to it. The views built in
                    // ApplyViewScript also read from it.
                    command.CommandText = @"CREATE TABLE ExecutableProgram (
ExecutableProgramId int NOT NULL ,
ClsProgramId varchar(15) NOT NULL,
FileName nvarchar(128) NOT NULL,
CreatedDate datetime NOT NULL,
CreatedPersonCd varchar(4) NULL,
ToSalesSoftwareVersionId int NULL,
CreatedFileDate datetime NULL,
ProgramUpdGuid uniqueidentifier NOT NULL)";
                    command.ExecuteNonQuery();
                    #endregion

                    #region DocumentClasses
                    // DispOrder and MstDisplayClsCd are NOT NULL with no default, so every insert
                    // into DocumentClasses must supply both.
                    command.CommandText = @"CREATE TABLE DocumentClasses (
CreatedDate datetime NULL,
CreatedPersonName nvarchar(20) NULL,
CreatedPersonClsCd nvarchar(1) NULL,
UpdatedDate datetime NULL,
UpdatedPersonName nvarchar(20) NULL,
UpdatedPersonClsCd nvarchar(1) NULL,
DocumentClassId int NOT NULL,
LargeClassCd nvarchar(20) NULL,
LargeClassName nvarchar(30) NULL,
MiddleClassCd nvarchar(20) NULL,
MiddleClassName nvarchar(30) NULL,
SmallClassCd nvarchar(20) NULL,
SmallClassName nvarchar(30) NULL,
DispOrder varchar(2) NOT NULL,
MstDisplayClsCd nvarchar(1) NOT NULL,
MstDisplayPartitionClsCd nvarchar(1) NULL)";
                    command.ExecuteNonQuery();
                    #endregion

                    #region FractionProcessingMst
                    command.CommandText = @"CREATE TABLE FractionProcessingMst (
FractionProcessingMstId varchar(20) NOT NULL,
CreatedDate datetime NULL,
CreatedPersonName nvarchar(20) NULL,
CreatedPersonClsCd nvarchar(1) NULL,
UpdatedDate datetime NULL,
UpdatedPersonName nvarchar(20) NULL,
UpdatedPersonClsCd nvarchar(1) NULL,
FractionProcessingClsCd int NOT NULL,
FractionProcessingClsName nvarchar(40) NULL,
Description text NULL)";
                    command.ExecuteNonQuery();
                    #endregion

                    #region KanjiMst
                    command.CommandText = @"CREATE TABLE KanjiMst (
KanjiMstId varchar(20) NOT NULL,
Kanji nvarchar(1) NULL,
StrokeCount int NULL,
BushuCd varchar(8) NULL,
BushuStrokeCount int NULL,
RestStrokeCount int NULL,
StrokeOrderCnt int NULL,
LocateCharFormal int NULL,
KanaSpell varchar(6) NULL,
ConversionScript nvarchar(200) NULL,
KokujiFlg varchar(1) NULL,
CreatedDate datetime NULL,
CreatedPersonName nvarchar(20) NULL,
CreatedPersonClsCd nvarchar(1) NULL,
UpdatedDate datetime NULL,
UpdatedPersonName nvarchar(20) NULL,
UpdatedPersonClsCd nvarchar(1) NULL,
FirstSpell varchar(50) NULL)";
                    command.ExecuteNonQuery();
                    #endregion

                    #endregion
                }
                // Reached only when every statement above ran without an exception.
                return true;
            }
            catch (Exception ex)
            {
                // The same two log lines are written whichever statement failed, so only the
                // logged exception shows which step stopped the upgrade.
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogInfoMessage(@"UPGRADED ERROR");
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Creates the report schema.
        /// </summary>
        /// <param name="currentConnection">The current connection.</param>
        /// <returns>System.Boolean.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool CreateReportSchema(SQLiteConnection currentConnection)
        {
            // Follows the same pattern as UpgradeTo210: one guarded ALTER, then unguarded
            // statements where the first failure returns false.
            try
            {
                using (SQLiteCommand command = currentConnection.CreateCommand())
                {

                    #region alter table
                    #region ExecutableProgram

                    // Guarded, so a column that already exists, or a missing ExecutableProgram
                    // table, is logged and skipped; iResult is never read.
                    try
                    {
                        command.CommandText = @"ALTER TABLE ExecutableProgram ADD ItemLocateScriptBook text";
                        int iResult = command.ExecuteNonQuery();
                    }
                    catch (Exception)
                    {
                        // Logged at information level only, after which the method moves on to the
                        // ConfigurationsOfUsers column.
                        NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogInfoMessage(@"Alter Field ItemLocateScriptBook contain ExecutableProgram was create");
                    }
                    #endregion

                    #region ConfigurationsOfUsers
                    // Unguarded: if IsAdmin already exists, the error returns false before any
                    // table below is created. SQLite treats the COLUMN keyword as optional, so
                    // this form behaves like the plain ADD form above.
                    command.CommandText = "ALTER TABLE ConfigurationsOfUsers ADD COLUMN IsAdmin bit";
                    int iResult7 = command.ExecuteNonQuery();

                    #endregion
                    #endregion

                    #region Create Table
                    #region GenreMstPrints

                    // strCreateTable holds each CREATE statement in turn and is then copied into
                    // the command.
                    string strCreateTable = @"CREATE TABLE GenreMstPrints (
GenreMstPrintId int NOT NULL,
CreatedDate datetime NULL,
CreatedPersonName nvarchar(20) NULL,
CreatedPersonClsCd nvarchar(1) NULL,
UpdatedDate datetime NULL,
UpdatedPersonName nvarchar(20) NULL,
UpdatedPersonClsCd nvarchar(1) NULL,
ClsLargeGenreCode nvarchar(20) NULL,
ClsLargeGenreName nvarchar(30) NULL,
ClsMiddleGenreCode nvarchar(20) NULL,
ClsMiddleGenreName nvarchar(30) NULL,
ClsSmallGenreCode nvarchar(20) NULL,
ClsSmallGenreName nvarchar(30) NULL,
DispOrder varchar(2) NOT NULL,
MstDisplayClsCd nvarchar(1) NOT NULL,
MstDisplayPartitionClsCd nvarchar(1) NULL)";
                    command.CommandText = strCreateTable;
                    command.ExecuteNonQuery();

                    #endregion

                    #region PostDepLinks

                    // None of these tables declares a primary key, so rows are identified only by
                    // SQLite's implicit rowid, and duplicate RspCd values are not rejected.
                    strCreateTable = @"CREATE TABLE PostDepLinks (
RspCd nvarchar(18) NOT NULL,
CreateDatetime datetime NOT NULL,
CreateOpCd nvarchar(4) NULL,
UpdateDatetime datetime NULL,
UpdateOpCd nvarchar(4) NULL,
PostCd nvarchar(7) NULL,
DepCd1 nvarchar(32) NULL,
DepCd2 nvarchar(32) NULL,
DepCd3 nvarchar(32) NULL,
DepCd4 nvarchar(32) NULL,
DepCd5 nvarchar(32) NULL,
DepCd6 nvarchar(32) NULL,
IsSelectFlg nvarchar(1) NULL,
ApplyStartDate datetime NULL,
ApplyEndDate datetime NULL,
MstDisplayClsCd nvarchar(1) NOT NULL,
MstDisplayPartitionClsCd nvarchar(1) NULL)";

                    command.CommandText = strCreateTable;
                    command.ExecuteNonQuery();

                    #endregion

                    #region SingleSubject

                    strCreateTable = @"CREATE TABLE SingleSubject (
KeyName nvarchar(50) NOT NULL,
CreateDatetime datetime NOT NULL,
CreateOpCd nvarchar(4) NULL,
UpdateDatetime datetime NULL,
UpdateOpCd nvarchar(4) NULL,
TantoKtoCd nvarchar(18) NOT NULL,
Contents varchar(200) NULL,
ProcessData text NULL,
DatetimeData datetime NULL,
SortingData varchar(50) NULL,
EditFlag varchar(1) NULL)";

                    command.CommandText = strCreateTable;
                    command.ExecuteNonQuery();

                    #endregion

                    #region SlipPostCodes

                    // SlipPostCodes has the same column list as SubjectLocateReports and
                    // TawScripts, which CreateIndexSchema creates.
                    strCreateTable = @"CREATE TABLE SlipPostCodes (
HostId bigint NOT NULL,
MstTkTypeP2Id int,
CreatedDate datetime NULL,
CreatedPersonName nvarchar(20) NULL,
CreatedPersonClsCd nvarchar(1) NULL,
UpdatedDate datetime NULL,
UpdatedPersonName nvarchar(20) NULL,
UpdatedPersonClsCd nvarchar(1) NULL,
HostClsCode nvarchar(2) NULL,
CompanyCode int NOT NULL,
TableTypeCode int NOT NULL,
BfSpareText8Char nvarchar(8) NULL,
BfSpareText12Char nvarchar(12) NULL,
BfSpareInt int NULL,
BfKaniZensuText6 nvarchar(6) NULL,
UpKaniZensuText6 nvarchar(6) NULL,
BsrkKaniZensuText6 nvarchar(6) NULL,
BssxKaniZensuText6 nvarchar(6) NULL,
CreatedPersonCode nvarchar(4) NULL,
CreatedDate1 int NULL,
CreatedTime1 int NULL,
UpdatedPersonCode1 nvarchar(4) NULL,
UpdatedDate int NULL,
UpdatedTime int NULL,
P2Div int NULL,
SeikyuYmd int NULL,
KaniZensuText6 nvarchar(6) NULL)";

                    command.CommandText = strCreateTable;
                    command.ExecuteNonQuery();

                    #endregion
                    #endregion
                }
                // True means the IsAdmin column and all four tables were added in this call.
                return true;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogInfoMessage(@"UPGRADED ERROR");
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Creates the index schema.
        /// </summary>
        /// <param name="currentConnection">The current connection.</param>
        /// <returns>System.Boolean.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool CreateIndexSchema(SQLiteConnection currentConnection)
        {
            // Adds one column and creates four tables; no index statement is issued. The first
            // unguarded failure returns false, and tables after it are not created.
            try
            {
                using (SQLiteCommand command = currentConnection.CreateCommand())
                {

                    #region alter table
                    #region ExecutableProgram
                    // Guarded like the other ExecutableProgram ALTERs, so a database that already
                    // has AddinModuleName only gets an information log line.
                    try
                    {
                        command.CommandText = @"ALTER TABLE ExecutableProgram ADD AddinModuleName nvarchar(50)";
                        int iResult = command.ExecuteNonQuery();
                    }
                    catch
                    {
                        NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogInfoMessage(@"Alter Field AddinModuleName contain ExecutableProgram was create");
                    }
                    #endregion
                    #endregion

                    #region Create Table

                    #region SSInProTargets
                    // Each create below is unguarded; if SSInProTargets already exists, the other
                    // three tables are not created in this call.
                    string strCreateTable = @"CREATE TABLE SSInProTargets (
SSInProTargetsId int NOT NULL,
ItemDataClsKey int NOT NULL,
DaigaraName varchar(255) NULL,
SqlName varchar(255) NOT NULL,
ProgramId varchar(13) NOT NULL,
TableName varchar(255) NULL,
ConstraintName varchar(255) NULL,
SqlCode text NULL,
ProcCode varchar(2) NULL
)";
                    command.CommandText = strCreateTable;
                    command.ExecuteNonQuery();

                    #endregion

                    #region TermUnitHeaderInfo

                    strCreateTable = @"CREATE TABLE TermUnitHeaderInfo (
TermUnitHeaderInfoId varchar(20) NOT NULL,
HostId bigint NULL,
StampCreatedYmd int NULL,
StampCreatedTime int NULL,
StampCreatedPersonCd varchar(4) NULL,
StampUpdatedYmd int NULL,
StampUpdatedTime int NULL,
StampUpdatedPersonCd varchar(4) NULL,
DonT1 varchar(6) NOT NULL,
P2Div int NULL)";
                    command.CommandText = strCreateTable;
                    command.ExecuteNonQuery();

                    #endregion

                    #region SubjectLocateReports

                    // SubjectLocateReports and TawScripts repeat the SlipPostCodes column list
                    // exactly, including HostId, CompanyCode and TableTypeCode as NOT NULL.
                    strCreateTable = @"CREATE TABLE SubjectLocateReports (
HostId bigint NOT NULL,
MstTkTypeP2Id int,
CreatedDate datetime NULL,
CreatedPersonName nvarchar(20) NULL,
CreatedPersonClsCd nvarchar(1) NULL,
UpdatedDate datetime NULL,
UpdatedPersonName nvarchar(20) NULL,
UpdatedPersonClsCd nvarchar(1) NULL,
HostClsCode nvarchar(2) NULL,
CompanyCode int NOT NULL,
TableTypeCode int NOT NULL,
BfSpareText8Char nvarchar(8) NULL,
BfSpareText12Char nvarchar(12) NULL,
BfSpareInt int NULL,
BfKaniZensuText6 nvarchar(6) NULL,
UpKaniZensuText6 nvarchar(6) NULL,
BsrkKaniZensuText6 nvarchar(6) NULL,
BssxKaniZensuText6 nvarchar(6) NULL,
CreatedPersonCode nvarchar(4) NULL,
CreatedDate1 int NULL,
CreatedTime1 int NULL,
UpdatedPersonCode1 nvarchar(4) NULL,
UpdatedDate int NULL,
UpdatedTime int NULL,
P2Div int NULL,
SeikyuYmd int NULL,
KaniZensuText6 nvarchar(6) NULL)";

                    command.CommandText = strCreateTable;
                    command.ExecuteNonQuery();

                    #endregion

                    #region TawScripts

                    strCreateTable = @"CREATE TABLE TawScripts (
HostId bigint NOT NULL,
MstTkTypeP2Id int,
CreatedDate datetime NULL,
CreatedPersonName nvarchar(20) NULL,
CreatedPersonClsCd nvarchar(1) NULL,
UpdatedDate datetime NULL,
UpdatedPersonName nvarchar(20) NULL,
UpdatedPersonClsCd nvarchar(1) NULL,
HostClsCode nvarchar(2) NULL,
CompanyCode int NOT NULL,
TableTypeCode int NOT NULL,
BfSpareText8Char nvarchar(8) NULL,
BfSpareText12Char nvarchar(12) NULL,
BfSpareInt int NULL,
BfKaniZensuText6 nvarchar(6) NULL,
UpKaniZensuText6 nvarchar(6) NULL,
BsrkKaniZensuText6 nvarchar(6) NULL,
BssxKaniZensuText6 nvarchar(6) NULL,
CreatedPersonCode nvarchar(4) NULL,
CreatedDate1 int NULL,
CreatedTime1 int NULL,
UpdatedPersonCode1 nvarchar(4) NULL,
UpdatedDate int NULL,
UpdatedTime int NULL,
P2Div int NULL,
SeikyuYmd int NULL,
KaniZensuText6 nvarchar(6) NULL)";

                    command.CommandText = strCreateTable;
                    command.ExecuteNonQuery();

                    #endregion

                    #endregion
                }
                return true;
            }
            catch (Exception ex)
            {
                // Unlike the other steps, this first log line names Upgrade230, which is how the
                // log tells this method's failure apart from the others.
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogInfoMessage(@"UPGRADED ERROR Upgrade230");
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Applies the trigger script.
        /// </summary>
        /// <param name="currentConnection">The current connection.</param>
        /// <returns>System.Boolean.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool ApplyTriggerScript(SQLiteConnection currentConnection)
        {
            // Gives every ReportDefines row whose GroupKanjiName is NULL one fixed label,
            // including rows that existed before UpgradeTo210 added the column. Rows that already
            // hold a value are not touched.
            try
            {
                using (SQLiteCommand command = currentConnection.CreateCommand())
                {
                    command.CommandText = @"UPDATE ReportDefines SET GroupKanjiName = 'ﾒﾆｭｰ無し' WHERE  GroupKanjiName is null";
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogInfoMessage(@"UPGRADED ERROR");
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(ex);
            }
            // Returns true whether or not the UPDATE succeeded; a failure shows only in the log,
            // so callers cannot detect it from the result.
            return true;
        }

        /// <summary>
        /// Applies the view script.
        /// </summary>
        /// <param name="currentConnection">The current connection.</param>
        /// <returns>System.Boolean.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool ApplyViewScript(SQLiteConnection currentConnection)
        {
            // Errors from either view statement are caught by the one handler at the end. A
            // failure in an earlier statement skips the statements after it.
            try
            {
                using (SQLiteCommand command = currentConnection.CreateCommand())
                {
                    #region vLatestProgram

                    command.CommandText = @" DROP TABLE IF EXISTS vLatestProgram";
                    command.ExecuteNonQuery();

                    // Groups ExecutableProgram into one row per FileName, exposed as
                    // ReverseFileName. The two MAX values are computed separately, so they can
                    // come from different rows: rows (a.exe, guid B, day 1) and (a.exe, guid A,
                    // day 2) yield (a.exe, B, day 2).
                    command.CommandText = @"CREATE VIEW vLatestProgram AS
 SELECT T1.FileName AS 'ReverseFileName' ,
 MAX(T1.UpdGuid) AS 'UpdGuid', MAX(T1.CreatedDate) AS 'MaxCreatedDate' FROM ExecutableProgram T1
 GROUP BY T1.FileName";
                    command.ExecuteNonQuery();

                    #endregion

                    #region vProgramUpdatedInfo
                    // Joins each latest entry back to its ExecutableProgram row, then LEFT JOINs
                    // it to ProgramUpdateLog. The CASE turns ProcessClsCd 1 into NULL, and COUNT
                    // skips NULLs, so log codes 1, 2, 2 give CountLocalUpdated 2. An entry with no
                    // log rows still appears, with count 0 and LastUpdated NULL.
                    command.CommandText = @"CREATE VIEW vProgramUpdatedInfo AS
 SELECT T1.UpdGuid AS 'LatestUpdGuid' , COUNT(CASE WHEN T2.ProcessClsCd = 1 THEN NULL ELSE T2.ProcessClsCd END) AS 'CountLocalUpdated' , MAX(T2.ProcessDatetime) AS 'LastUpdated' FROM vLatestProgram T1
 INNER JOIN ExecutableProgram T3
ON T1.UpdGuid = T3.UpdGuid AND T1.ReverseFileName = T3.FileName
 LEFT JOIN ProgramUpdateLog T2
ON T3.UpdGuid = T2.UpdGuid
 GROUP BY T1.UpdGuid";
                    // This view is not dropped beforehand, so on a database that already has it
                    // the CREATE fails and the error is only logged.
                    command.ExecuteNonQuery();
                    #endregion
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogInfoMessage(@"UPGRADED ERROR");
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(ex);
            }
            // Always true; a failed view statement can be seen only in the log.
            return true;
        }

        /// <summary>
        /// Applies the seed script.
        /// </summary>
        /// <param name="currentConnection">The current connection.</param>
        /// <returns>System.Boolean.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool ApplySeedScript(SQLiteConnection currentConnection)
        {
            // Inserts one fixed row into MstSystems by column position, with no column list, so
            // the values must match the table's column order.
            try
            {
                using (SQLiteCommand command = currentConnection.CreateCommand())
                {
                    // If SQLite rejects this row, for example because it is already present, the
                    // error is logged and the method still returns true.
                    command.CommandText = @"INSERT INTO  MstSystems VALUES(1,70,0)";
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogInfoMessage(@"UPGRADED ERROR");
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(ex);
            }
            return true;
        }

        /// <summary>
        /// Determines whether this instance [can connect to database sql server] the specified path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="pass">The pass.</param>
        /// <returns>The connection status of the database.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DatabaseConnectionStatus CanConnectToDatabaseSqlServer(string path, string pass)
        {
            // Error is the default and is kept whenever an exception reaches the outer catch. That
            // includes a bad connection string, a failed open, a missing tblSchemaVersion, or a
            // version string that does not parse.
            var returnValue = DatabaseConnectionStatus.Error;
            try
            {
                
                // path is passed unchanged to SqlConnection as the complete SQL Server connection
                // string.
                using (SqlConnection connection = new SqlConnection(path))
                {
                    try
                    {
                        string version = string.Empty;
                        connection.Open();

                        // The version table CheckSqlServerStatus reads. If it has no row, version
                        // stays empty and the split below fails.
                        using (SqlCommand command = new SqlCommand("Select version from tblSchemaVersion", connection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                // Only the first row is read, and any further rows are ignored.
                                // GetString throws if the column does not hold a string, which
                                // ends at the outer catch with Error.
                                if (reader.Read())
                                    version = reader.GetString(0);

                                command.Dispose();
                                reader.Close();
                                reader.Dispose();
                            }
                        }

                        var numbers = version.Split('.');
                        var currentVersion = new Version(int.Parse(numbers[0]), int.Parse(numbers[1]), int.Parse(numbers[2]), int.Parse(numbers[3]));
                        NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogInfoMessage(@"LoginValue CanConnectToDatabase :" + currentVersion);
                        // Only exact equality counts. A version older or newer than TargetVersion
                        // in any of the four parts gives IncompatibleDb, and this method attempts
                        // no upgrade.
                        if (currentVersion.CompareTo(TargetVersion) == 0)
                            returnValue = DatabaseConnectionStatus.CanConnect;
                        else
                            returnValue = DatabaseConnectionStatus.IncompatibleDb;
                    }
                    catch (SQLiteException ex)
                    {

                        // Logged as an error together with the exception, then mapped to a status
                        // on the next line.
                        NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(@"With state GlobalFunc.CanConnectToDatabase: ", ex);

                        returnValue = ex.ResultCode == SQLiteErrorCode.NotADb ? DatabaseConnectionStatus.InvalidDatabasePassword : DatabaseConnectionStatus.Error;
                    }
                    finally
                    {
                        // Runs whether the check succeeded or threw: it closes the connection if
                        // it is open, disposes it, and forces a full garbage collection before the
                        // result is returned.
                        if (connection.State == ConnectionState.Open)
                            connection.Close();
                        connection.Dispose();
                        GC.Collect();
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception other than SQLiteException lands here, including SqlClient and
                // parse errors; it is logged and the default Error is returned.
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(@"With state GlobalFunc.CanConnectToDatabase: ", ex);
            }
            return returnValue;
        }

        /// <summary>
        /// Determines whether this instance [can connect to database sq lite] the specified path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="pass">The pass.</param>
        /// <returns>The connection status of the database.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DatabaseConnectionStatus CanConnectToDatabaseSqLite(string path, string pass)
        {
            // Follows the same flow as the SQL Server check, but path is an SQLite connection
            // string, so SQLiteException can come from opening or querying the file.
            var returnValue = DatabaseConnectionStatus.Error;
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(path))
                {
                    try
                    {
                        string version = string.Empty;
                        connection.Open();

                        using (SQLiteCommand command = new SQLiteCommand(connection))
                        {
                            command.CommandText = "Select version from tblSchemaVersion";

                            using (SQLiteDataReader reader = command.ExecuteReader())
                            {
                                if (reader.Read())
                                    version = reader.GetString(0);

                                command.Dispose();
                                reader.Close();
                                reader.Dispose();
                            }
                        }

                        // Parsed the same way as in the SQL Server check, and a malformed string
                        // ends at the outer catch with Error.
                        var numbers = version.Split('.');
                        var currentVersion = new Version(int.Parse(numbers[0]), int.Parse(numbers[1]), int.Parse(numbers[2]), int.Parse(numbers[3]));
                        NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogInfoMessage(@"LoginValue CanConnectToDatabase :" + currentVersion);
                        // Matching TargetVersion exactly gives CanConnect; any other version gives
                        // IncompatibleDb.
                        if (currentVersion.CompareTo(TargetVersion) == 0)
                            returnValue = DatabaseConnectionStatus.CanConnect;
                        else
                            returnValue = DatabaseConnectionStatus.IncompatibleDb;
                    }
                    catch (SQLiteException ex)
                    {

                        NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(@"With state GlobalFunc.CanConnectToDatabase: ", ex);

                        // SQLite reports NotADb when it cannot read the file as a database, which
                        // includes an encrypted file opened with the wrong key, so that code
                        // becomes InvalidDatabasePassword. Every other SQLite error code gives
                        // Error.
                        returnValue = ex.ResultCode == SQLiteErrorCode.NotADb ? DatabaseConnectionStatus.InvalidDatabasePassword : DatabaseConnectionStatus.Error;
                    }
                    finally
                    {
                        if (connection.State == ConnectionState.Open)
                            connection.Close();
                        connection.Dispose();
                        GC.Collect();
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(@"With state GlobalFunc.CanConnectToDatabase: ", ex);
            }
            return returnValue;
        }

        /// <summary>
        /// Upgrades the database.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="pass">The pass.</param>
        /// <returns>DatabaseConnectionStatus.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DatabaseConnectionStatus UpgradeDatabase(string path, string pass)
        {
            // Reads the current version as the check methods do, but does not compare it with
            // TargetVersion. It passes the version and the still-open connection to
            // UpgradeToDBVersion.
            var returnValue = DatabaseConnectionStatus.Error;
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(path))
                {
                    try
                    {
                        var version = string.Empty;
                        connection.Open();
                        // The command and reader are disposed by hand rather than by using blocks.
                        // Both are released before UpgradeToDBVersion runs on the same connection,
                        // so no reader stays open on it during the upgrade.
                        var command = new SQLiteCommand(connection) { CommandText = "Select version from tblSchemaVersion" };
                        var reader = command.ExecuteReader();
                        if (reader.Read())
                            version = reader.GetString(0);

                        command.Dispose();
                        reader.Close();
                        reader.Dispose();

                        // Requires four integer parts, as the checks do; a malformed string
                        // reaches the outer catch, the result stays Error, and no upgrade step
                        // runs.
                        var numbers = version.Split('.');
                        var currentVersion = new Version(int.Parse(numbers[0]), int.Parse(numbers[1]), int.Parse(numbers[2]), int.Parse(numbers[3]));
                        var isRollback = false;

                        // UpgradeSchema decides which steps to run from currentVersion. A true
                        // result with isRollback set means the upgrade was abandoned, which is
                        // reported as Error. A false result is reported as UpgradeRequired.
                        if (UpgradeToDBVersion(currentVersion, connection, out isRollback))
                        {
                            if (isRollback)
                                returnValue = DatabaseConnectionStatus.Error;
                            else
                                returnValue = DatabaseConnectionStatus.CanConnect;
                        }
                        else
                            returnValue = DatabaseConnectionStatus.UpgradeRequired;
                    }
                    catch (SQLiteException ex)
                    {

                        NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(@"With state GlobalFunc.CanConnectToDatabase: ", ex);

                        // An SQLiteException that escapes UpgradeToDBVersion also arrives here and
                        // is mapped the same way as a failure while reading the version.
                        returnValue = ex.ResultCode == SQLiteErrorCode.NotADb ? DatabaseConnectionStatus.InvalidDatabasePassword : DatabaseConnectionStatus.Error;
                    }
                    finally
                    {
                        // The connection is closed after the upgrade attempt whatever its outcome,
                        // so the caller never gets it back open.
                        if (connection.State == ConnectionState.Open)
                            connection.Close();
                        connection.Dispose();
                        GC.Collect();
                    }
                }
            }
            catch (Exception ex)
            {
                // Parse errors and any non-SQLite exception from the upgrade end here and leave
                // the default Error.
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(@"With state GlobalFunc.CanConnectToDatabase: ", ex);
            }
            return returnValue;
        }
    }
}
