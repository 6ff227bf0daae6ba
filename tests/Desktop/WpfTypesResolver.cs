// Hands the WPF types stand-in (stubs/WpfTypes) to the loader when the desktop's types ask for
// PresentationFramework or PresentationCore, which Mono lacks.
using System;
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace Branelia.DiagnosticTool.Tests.Desktop
{
    internal static class WpfTypesResolver
    {
        [ModuleInitializer]
        internal static void Register()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
                args.Name.StartsWith("PresentationFramework,") || args.Name.StartsWith("PresentationCore,")
                    ? typeof(System.Windows.Window).Assembly
                    : null;
        }
    }
}
