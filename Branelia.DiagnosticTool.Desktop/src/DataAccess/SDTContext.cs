/*
 * Entity Framework context over a SQLite database, with one DbSet per table. Each context gets its
 * own connection from GetConnection. When the database is first initialised, a nested initializer
 * runs the embedded Schema.sql. It then applies the base create-if-missing step. Finally it runs
 * each embedded DBV_ script whose number is above the version stored in GlobalSettings.
 */
using Branelia.DiagnosticTool.Desktop.DataAccess.Entities;
using System.Data.Common;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using System.IO;

namespace Branelia.DiagnosticTool.Desktop.DataAccess
{
    public class SDTContext : DbContext
    {
        /// <summary>
        /// Invariant name passed to DbProviderFactories to obtain the SQLite provider factory.
        /// </summary>
        private const string ProviderName = "System.Data.SQLite";

        /// <summary>
        /// The false argument means the context does not own the connection, so disposing the
        /// context does not dispose it.
        /// </summary>
        public SDTContext()
            : base(GetConnection(), false)
        {
        }

        /// <summary>
        /// Each call creates a new, unopened connection set to AppSettings.ConnectionString.
        /// </summary>
        public static DbConnection GetConnection()
        {
            var factory = DbProviderFactories.GetFactory(ProviderName);
            var connection = factory.CreateConnection();
            connection.ConnectionString = AppSettings.ConnectionString;
            return connection;
        }

        /// <summary>
        /// Registers the initializer; Entity Framework runs it the first time a context of this
        /// type touches the database.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            Database.SetInitializer(new CreateOrMigrateDatabaseInitializer<SDTContext>());
        }

        #region Tables

        public DbSet<User> Users { get; set; }
        public DbSet<LogEntry> Logs { get; set; }
        public DbSet<Settings> Settings { get; set; }
        public DbSet<GlobalSettings> GlobalSettings { get; set; }
        public DbSet<HIPEntry> HIPs { get; set; }
        public DbSet<LogDefinition> LogDefinitions { get; set; }
        public DbSet<DashboardDefinition> DashboardDefinitions { get; set; }
        public DbSet<DiagnosticToolData> DiagnosticToolDatas { get; set; }
        public DbSet<DiagnosticToolLog> DiagnosticToolLogs { get; set; }
        public DbSet<DiagnosticBatteryData> DiagnosticBatteryDatas { get; set; }
        public DbSet<Firmware> Firmware { get; set; }
        public DbSet<ToolCheckSnapShotData> ToolCheckSnapShotDatas { get; set; }
        public DbSet<ToolCheckEntry> ToolChecks { get; set; }
        public DbSet<OpenAndCloseTime> OpenAndCloseTimes { get; set; }

        #endregion

        /// <summary>
        /// Re-implements the initializer interface explicitly, so this InitializeDatabase runs
        /// instead of the base one and wraps it.
        /// </summary>
        private class CreateOrMigrateDatabaseInitializer<TContext> :
            CreateDatabaseIfNotExists<TContext>, IDatabaseInitializer<TContext> where TContext : DbContext
        {
            void IDatabaseInitializer<TContext>.InitializeDatabase(TContext context)
            {
                // The SQLite provider creates no tables, so the base schema and the rows a first
                // start reads come from ResourcesSDT/Schema.sql before Migrate reads GlobalSettings.
                CreateSchema(context);
                // Runs after the schema script, so the base class already finds the database
                // present.
                base.InitializeDatabase(context);

                // Migration runs only when the database exists after the two earlier steps.
                if (context.Database.Exists())
                {
                    Migrate(context);
                }
            }

            private void CreateSchema(DbContext context)
            {
                using Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Branelia.DiagnosticTool.Desktop.ResourcesSDT.Schema.sql");
                using StreamReader reader = new(stream);
                // The whole script is sent as one command. It runs on every initialisation, so it
                // must tolerate a database that already has its tables.
                context.Database.ExecuteSqlCommand(reader.ReadToEnd());
            }

            /// <summary>
            /// Does nothing when GlobalSettings has no row. Otherwise it uses only the first row's
            /// DatabaseVersion.
            /// </summary>
            private void Migrate(DbContext context)
            {
                // Get version setting from database
                var globalSettings = context.Set<GlobalSettings>().FirstOrDefault();
                if (globalSettings != null)
                {
                    // If DatabaseVersion does not parse, databaseVersion stays 0 and every script
                    // numbered above 0 runs.
                    int.TryParse(globalSettings.DatabaseVersion, out int databaseVersion);

                    // Get all manifest files and execute all sql files from higher version then given version
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    var scriptsNamespace = "Branelia.DiagnosticTool.Desktop.ResourcesSDT.Scripts.";
                    // Only resources under the Scripts prefix are considered, in name order.
                    foreach (string resourceName in assembly.GetManifestResourceNames().Where(name => name.StartsWith(scriptsNamespace)).OrderBy(x => x))
                    {
                        // For example, "…Scripts.DBV_5.sql" becomes "5.sql" and then "5". A name
                        // without "DBV_" keeps a non-numeric first part, fails to parse and is
                        // skipped.
                        string version = resourceName.Replace(scriptsNamespace + "DBV_", "").Split('.').First();
                        bool parsable = int.TryParse(version, out int versionInt);
                        // With a stored version of 3, scripts 4 and 5 run and scripts 1 to 3 are
                        // skipped.
                        if (parsable && versionInt > databaseVersion)
                        {
                            using Stream stream = assembly.GetManifestResourceStream(resourceName);
                            using StreamReader reader = new(stream);
                            string sqlStatement = reader.ReadToEnd();
                            // Each script's full text runs as a single command.
                            context.Database.ExecuteSqlCommand(sqlStatement);
                        }
                    }
                }
            }
        }
    }
}
