namespace Branelia.DiagnosticTool.HDQ
{
    /// <summary>
    /// Outcome of a response frame check.
    /// </summary>
    public enum HDQResponseStatus 
    {
        OK, 
        InvalidCRC,
        InvalidSync
    }
}
