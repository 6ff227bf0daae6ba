/*
 * Extends IToolCommand with a read-only Value of type T.
 */
namespace Branelia.DiagnosticTool.HDQ.ToolCommands 
{
    public interface IToolCommand<T> : IToolCommand
    {
        T Value { get; }
    }
}
