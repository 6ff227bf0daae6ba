/*
 * Extends MVVM Light's INavigationService with a read-only Parameter object.
 */
using GalaSoft.MvvmLight.Views;

namespace Branelia.DiagnosticTool.Desktop.Services
{
    public interface IFrameNavigationService : INavigationService
    {
        object Parameter { get; }
    }
}
