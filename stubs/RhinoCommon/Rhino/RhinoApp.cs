// Stand-in for Rhino's SDK: the application object, as the plug-ins here call it.
// The command line is the console; the licence fields are this machine's user name.
using System;

namespace Rhino
{
    public static class RhinoApp
    {
        public static void WriteLine(string message) => Console.WriteLine(message);

        public static void WriteLine(string format, params object[] args) => Console.WriteLine(format, args);

        public static string LicenseUserName => Environment.UserName;

        public static string SerialNumber => Environment.UserName;

        public static string InstallationTypeString => "Commercial";

        public static Version Version { get; } = new Version(8, 0);
    }
}
