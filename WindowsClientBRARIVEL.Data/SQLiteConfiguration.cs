using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace WindowsClientBRARIVEL.Data
{
    /// <summary>
    /// Entity Framework finds this beside BRARIVELContext: the store is SQLite, and its schema is
    /// applied by SchemaInitializer.
    /// </summary>
    public class SQLiteConfiguration : DbConfiguration
    {
        public SQLiteConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            SetProviderServices("System.Data.SQLite", (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
            SetProviderFactoryResolver(new SQLiteProviderFactoryResolver());
            SetDatabaseInitializer(new SchemaInitializer());
        }

        /// <summary>
        /// A SQLite connection does not name its factory on Mono, so it is named here; any other
        /// connection is Entity Framework's own.
        /// </summary>
        private class SQLiteProviderFactoryResolver : IDbProviderFactoryResolver
        {
            public DbProviderFactory ResolveProviderFactory(DbConnection connection)
            {
                return connection is SQLiteConnection ? (DbProviderFactory)SQLiteFactory.Instance : EntityProviderFactory.Instance;
            }
        }
    }
}
