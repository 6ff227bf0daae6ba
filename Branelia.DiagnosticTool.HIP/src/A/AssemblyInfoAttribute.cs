using System;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: A.AssemblyInfo(nameof(Branelia.DiagnosticTool.HIP))]

[assembly: AssemblyTitle("Branelia.DiagnosticTool.HIP")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Branelia")]
[assembly: AssemblyProduct("Branelia.DiagnosticTool.HIP")]
[assembly: AssemblyCopyright("Copyright ©  2021")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

[assembly: NeutralResourcesLanguage("en")]

[assembly: InternalsVisibleTo("Branelia.DiagnosticTool.HIP.Tests")]
[assembly: InternalsVisibleTo("Branelia.DiagnosticTool.HIP.IntegrationTests.Tests")]
[assembly: InternalsVisibleTo("Branelia.DiagnosticTool.HIP.UITest")]
[assembly: InternalsVisibleTo("Branelia.DiagnosticTool.HIP.RuntimeCompileTests")]

// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//
// You can specify all the values or you can default the Build and Revision Numbers 
// by using the '*' as shown below:
[assembly: AssemblyVersion("2.2.13.0")]

namespace A {
    internal class AssemblyInfoAttribute : Attribute {
        public AssemblyInfoAttribute(string str) {
        }
    }
}
