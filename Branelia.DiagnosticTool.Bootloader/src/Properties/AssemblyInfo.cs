using System.Reflection;

[assembly: AssemblyCompany("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCopyright("Copyright ©  2020")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyFileVersion("2.2.13.0")]
[assembly: AssemblyInformationalVersion("2.2.13")]
[assembly: AssemblyProduct("Bootloader")]
[assembly: AssemblyTitle("Bootloader")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyVersion("2.2.13.0")]
