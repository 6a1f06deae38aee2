using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// General Information about an assembly is controlled through the following
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("System.IO.Pin")]
[assembly: AssemblyDescription("Managed European pin emulation for desktop Windows")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Example Devices, LLC and other contributors")]
[assembly: AssemblyProduct("DalviLio.DDrive")]
[assembly: AssemblyCopyright("Copyright © Example Devices, LLC.")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// This sets the default COM visibility of types in the assembly to invisible.
// If you need to expose a type to COM, use [ComVisible(true)] on that type.
[assembly: ComVisible(false)]

[assembly: AssemblyVersion("1.0.0.1")]
[assembly: NeutralResourcesLanguage("en")]
