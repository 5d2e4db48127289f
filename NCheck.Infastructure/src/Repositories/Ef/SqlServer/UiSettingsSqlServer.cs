 
/*
 * Holds one configuration string per user role and customer, with a navigation property to the
 * customer row.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer  
{
    public class UiSettingsSqlServer
    {
        public long UiSettingsId { get; set; }
        public long UserRole { get; set; }
        public string ConfigString { get; set; }
        public long CustomerId { get; set; }

        public virtual CustomerSqlServer CustomerSqlServer { get; set; }
    }
}
