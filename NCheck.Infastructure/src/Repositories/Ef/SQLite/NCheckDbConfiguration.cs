using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    /// <summary>
    /// Registers the SQLite EF6 provider in code, so the contexts need no entityFramework/system.data
    /// sections in the application config. The connection strings name the provider
    /// "System.Data.SQLite.EF6"; the store connection it makes is a SQLiteConnection.
    /// </summary>
    public class NCheckDbConfiguration : DbConfiguration
    {
        public NCheckDbConfiguration()
        {
            var services = (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices));
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            SetProviderServices("System.Data.SQLite", services);
            SetProviderServices("System.Data.SQLite.EF6", services);
            SetProviderFactoryResolver(new FactoryResolver());
        }

        /// <summary>
        /// The netstandard System.Data.SQLite does not hand out its factory through
        /// DbConnection.ProviderFactory, so it is answered here.
        /// </summary>
        private class FactoryResolver : IDbProviderFactoryResolver
        {
            public DbProviderFactory ResolveProviderFactory(DbConnection connection)
            {
                if (connection is SQLiteConnection)
                    return SQLiteFactory.Instance;
                return DbProviderFactories.GetFactory(connection);
            }
        }
    }
}
