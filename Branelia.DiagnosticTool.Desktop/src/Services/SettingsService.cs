/*
 * Reads and saves settings rows through DatabaseHelper. The global settings live in one row with a
 * fixed id, while other settings are fetched by caller-supplied id. Each save opens its own
 * SDTContext and disposes it when the call returns.
 */
using Branelia.DiagnosticTool.Desktop.DataAccess.Entities;

namespace Branelia.DiagnosticTool.Desktop.Services
{
    public class SettingsService
    {
        /// <summary>
        /// Global settings are always read from the row with this id.
        /// </summary>
        private const int GlobalSettingsId = 1;

        private readonly DatabaseHelper databaseHelper;

        public SettingsService(DatabaseHelper databaseHelper)
        {
            this.databaseHelper = databaseHelper;
        }

        public GlobalSettings GetGlobalSettings()
        {
            return databaseHelper.GetById<GlobalSettings>(GlobalSettingsId);
        }

        public GlobalSettings SaveGlobalSettings(GlobalSettings globalSettings)
        {
            // The context lives only for this save, so the returned entity is detached from it
            // afterwards.
            using (var context = new DataAccess.SDTContext())
                return databaseHelper.Save(globalSettings, context);
        }

        public Settings GetSettingsById(int id)
        {
            return databaseHelper.GetById<Settings>(id);
        }

        public Settings SaveSettings(Settings settings)
        {
            using (var context = new DataAccess.SDTContext())
                return databaseHelper.Save(settings, context);
        }
    }
}
