// Stand-in for the Serilog SQLite sink (not served): each event becomes a row (Timestamp, Level,
// Exception, RenderedMessage, Properties) of the given table, which the program's schema holds.
using System;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting.Json;

namespace Serilog
{
    public static class SQLiteLoggerConfigurationExtensions
    {
        public static LoggerConfiguration SQLite(this LoggerSinkConfiguration loggerConfiguration, string sqliteDbPath,
            string tableName = "Logs", LogEventLevel restrictedToMinimumLevel = LogEventLevel.Verbose)
        {
            return loggerConfiguration.Sink(new SQLiteSink(sqliteDbPath, tableName), restrictedToMinimumLevel);
        }
    }

    public class SQLiteSink : ILogEventSink
    {
        private readonly string connectionString;
        private readonly string tableName;
        private readonly JsonValueFormatter valueFormatter = new JsonValueFormatter();

        public SQLiteSink(string sqliteDbPath, string tableName)
        {
            connectionString = $"Data Source={sqliteDbPath}";
            this.tableName = tableName;
        }

        /// <summary>
        /// Each event opens its own connection and inserts one row at once, and nothing here
        /// creates the table, so it must already exist; the public sink writes in batches and
        /// creates its table when missing.
        /// </summary>
        public void Emit(LogEvent logEvent)
        {
            using (var connection = new SQLiteConnection(connectionString))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = $"INSERT INTO {tableName} (Timestamp, Level, Exception, RenderedMessage, Properties) " +
                                      "VALUES (@timestamp, @level, @exception, @renderedMessage, @properties)";
                command.Parameters.AddWithValue("@timestamp", logEvent.Timestamp.ToString("yyyy-MM-ddTHH:mm:ss.fffzzz", CultureInfo.InvariantCulture));
                command.Parameters.AddWithValue("@level", logEvent.Level.ToString());
                command.Parameters.AddWithValue("@exception", logEvent.Exception?.ToString());
                command.Parameters.AddWithValue("@renderedMessage", logEvent.RenderMessage(CultureInfo.InvariantCulture));
                command.Parameters.AddWithValue("@properties", FormatProperties(logEvent));
                command.ExecuteNonQuery();
            }
        }

        private string FormatProperties(LogEvent logEvent)
        {
            using (var writer = new StringWriter())
            {
                valueFormatter.Format(new StructureValue(logEvent.Properties.Select(p => new LogEventProperty(p.Key, p.Value))), writer);
                return writer.ToString();
            }
        }
    }
}
