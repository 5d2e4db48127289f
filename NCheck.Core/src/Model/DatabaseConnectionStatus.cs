/*
 * Outcomes of checking a database connection, from CanConnect (0) through
 * PasswordConfigurationFailed (9). Unlike the other model enums shown, this one has no
 * DataContract attribute, only EnumMember marks on each value.
 */
namespace NCheck.Core.Model
{
    using System.Runtime.Serialization;
    
    public enum DatabaseConnectionStatus
    {
        
        [ EnumMember()]
        CanConnect = 0,
        
        [EnumMember()]
        UpgradeRequired = 1,
        
        [ EnumMember()]
        ReenrollmentRequired = 2,
        
        [EnumMember()]
        IncompatibleDb = 3,
        
        [ EnumMember()]
        InvalidDatabasePassword = 4,
        
        [EnumMember()]
        InvalidAdminPassword = 5,
        
        [EnumMember()]
        UserNotFound = 6,
        
        [EnumMember()]
        IOError = 7,
        
        [EnumMember()]
        Error = 8,
        
        [EnumMember()]
        PasswordConfigurationFailed = 9,
    }
}
