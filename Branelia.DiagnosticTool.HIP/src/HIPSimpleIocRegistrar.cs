/*
 * Registers the compiler, definition provider and builder with the default MVVM Light SimpleIoc
 * container, which can then supply the compiler to the builder's constructor.
 */
using GalaSoft.MvvmLight.Ioc;
using Branelia.DiagnosticTool.HIP.RuntimeCompile;

namespace Branelia.DiagnosticTool.HIP
{
    public static class HIPSimpleIocRegistrar
    {
        public static void Register()
        {
            SimpleIoc.Default.Register<HIPDiagnosticCompiler>();
            SimpleIoc.Default.Register<HIPDefinitionProvider>();
            SimpleIoc.Default.Register<HIPDiagnosticBuilder>();
        }
    }
}
