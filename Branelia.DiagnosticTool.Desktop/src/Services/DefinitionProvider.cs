/*
 * Adds display data from stored log definitions and localized resources to tool logs, and reads
 * log and dashboard definitions from the database. FillToolLogDefinitions loads every log
 * definition once through GetToolLogDefinitions and then matches each log against them in memory.
 * Each read opens its own SDTContext and materializes its results before the context is disposed.
 */
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Branelia.DiagnosticTool.Desktop.DataAccess.Entities;
using Branelia.DiagnosticTool.Desktop.DataAccess.Enums;
using Branelia.DiagnosticTool.Desktop.DataAccess.Models;
using Branelia.DiagnosticTool.Desktop.Extensions;
using System.Collections.Generic;
using System.Linq;
using WPFSharp.Globalizer;

namespace Branelia.DiagnosticTool.Desktop.Services
{
    public class DefinitionProvider
    {
        public DefinitionProvider()
        {
        }

        /// <summary>
        /// Changes the given logs in place and returns the same list. A log whose Status matches no
        /// definition is left as it was.
        /// </summary>
        public List<ToolLog> FillToolLogDefinitions(List<ToolLog> toolLogList)
        {
            var logDefinitions = GetToolLogDefinitions();

            foreach (var toolLog in toolLogList)
            {
                // The first definition with an equal Status wins, so duplicate statuses resolve to
                // whichever row the query returned first.
                var logDefinition = logDefinitions.FirstOrDefault(x => x.Status == toolLog?.Status);
                if (logDefinition != null)
                {
                    // do not overwrite the toolLog data. If details are recieved - they are the "real" ones.
                    // override only the properties that are responsible for UI log presentation
                    toolLog.Description = GlobalizedApplication.Instance.GetResource($"ToolErrorType_{toolLog.Status}_Description")?.ToString();
                    toolLog.Solution = GlobalizedApplication.Instance.GetResource($"ToolErrorType_{toolLog.Status}_Solution")?.ToString();
                    toolLog.StatusType = logDefinition.StatusType;
                    toolLog.ToolHighlightBorderHeight = logDefinition.ToolHighlightBorderHeight;
                    toolLog.ToolHighlightBorderWidth = logDefinition.ToolHighlightBorderWidth;
                    toolLog.ToolHighlightBorderMargin = logDefinition.ToolHighlightBorderMargin.ToMargin();
                }
            }

            return toolLogList;
        }

        public List<LogDefinition> GetToolLogDefinitions()
        {
            using (var context = new SDTContext())
            {
                // ToList runs the query while the context is still open. Returning the bare query
                // would leave it to run after disposal.
                return context.LogDefinitions.ToList();
            }
        }

        public List<DashboardDefinition> GetDashboardDefinitions()
        {
            using (var context = new SDTContext())
            {
                return context.DashboardDefinitions.ToList();
            }
        }

        public DashboardDefinition GetDashboardDefinitionByGaugeType(GaugeType gaugeType)
        {
            using (var context = new SDTContext())
            {
                // Returns null when no definition has that gauge type.
                return context.DashboardDefinitions.FirstOrDefault(x => x.GaugeType == gaugeType);
            }
        }
    }
}
