/*
 * Model for rescue tool identity values plus its error log, which is read through an iterator that
 * is reset and then stepped.
 */
namespace Branelia.DiagnosticTool.HDQ.ToolModels
{
    [HDQTool("rescuetool")]
    public class RescueToolErrorLogsData : IToolModel
    {
        [HDQParameter]
        public string ArticleNumber { get; set; }

        [HDQParameter]
        public string SerialNumber { get; set; }

        [HDQParameter]
        public string HipTimestamp { get; set; }

        [HDQErrorLogParameter("ResetIterator", "IterateEventLog")]
        public ErrorLogDataStruct[] Errors { get; set; }
    }
}
