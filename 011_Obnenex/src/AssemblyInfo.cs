using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// Information about this assembly is defined by the following attributes. 
// Change them to the values specific to your project.

[assembly: AssemblyTitle("SystemLog")]
[assembly: AssemblyDescription("Obnenex .Net extentions")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Obnenex B.V.")]
[assembly: AssemblyProduct("SystemLog")]
[assembly: AssemblyCopyright("Copyright © 2016")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// Setting ComVisible to false makes the types in this assembly not visible 
// to COM components.  If you need to access a type in this assembly from 
// COM, set the ComVisible attribute to true on that type.

[assembly: ComVisible(false)]

// The following GUID is for the ID of the typelib if this project is exposed to COM

[assembly: Guid("d738ad03-e693-436a-a016-2d99c13d7f4b")]

// The assembly version has the format "{Major}.{Minor}.{Build}.{Revision}".
// If you don't want to change the Revision for every build use the "*" notation here to increment the Build number each compile
[assembly: AssemblyFileVersion("1.0.0.*")]
[assembly: AssemblyVersion("1.2.14.0")]
