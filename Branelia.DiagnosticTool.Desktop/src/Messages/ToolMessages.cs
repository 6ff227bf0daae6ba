using System.Windows.Media.Media3D;

namespace Branelia.DiagnosticTool.Desktop.Messages
{
    /// <summary>
    /// Article, serial and revision registered for the connected tool, to be written to it.
    /// </summary>
    public class ToolCredentialsMessage
    {
        public string ArticleNumber { get; set; }
        public string SerialNumber { get; set; }
        public string Revision { get; set; }
    }

    /// <summary>
    /// Turns the tool model to show a gauge's part: Angle around Vector; Sender is the gauge.
    /// </summary>
    public class ToolAnimationMessage
    {
        public string Sender { get; set; }
        public double Angle { get; set; }
        public Vector3D Vector { get; set; }
    }

    /// <summary>
    /// The tool's characteristics changed (new article, serial or revision written).
    /// </summary>
    public class ToolNewCharacteristicMessage
    {
    }
}
