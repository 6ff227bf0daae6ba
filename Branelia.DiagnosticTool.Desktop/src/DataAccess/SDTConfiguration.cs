using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;

namespace Branelia.DiagnosticTool.Desktop.DataAccess
{
    /// <summary>
    /// EF's configuration for SDTContext, named in App.config (entityFramework codeConfigurationType).
    /// The System.Data.SQLite build for net48 (the NetStandard one) gives no factory for its
    /// connection, which EF asks for before anything else; the SQLite factory is handed on here.
    /// </summary>
    public class SDTConfiguration : DbConfiguration
    {
        public SDTConfiguration()
        {
            SetProviderFactoryResolver(new SQLiteProviderFactoryResolver());
        }

        private class SQLiteProviderFactoryResolver : IDbProviderFactoryResolver
        {
            public DbProviderFactory ResolveProviderFactory(DbConnection connection)
            {
                return connection is SQLiteConnection ? SQLiteFactory.Instance : DbProviderFactories.GetFactory(connection);
            }
        }
    }
}
