using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("AllaRia4Rhino")]
[assembly: AssemblyProduct("AllaRia for Rhino")]
[assembly: AssemblyDescription("AllaRia 4 Rhino is a 4-in-1 jewelry design plugin for McNeel Rhino 3D V7")]
[assembly: AssemblyCompany("AllaRia")]

[assembly: Guid("b1a4fcc9-099d-4438-8ff6-2af6cf971f63")]
