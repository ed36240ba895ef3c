// Stand-in for Rhino's SDK: the Mac platform service that loads a tool palette collection.
// It reads the palette file (an XML property list), prints each palette and its buttons, and
// answers false when the file is missing or is not a property list.
using System;
using System.Linq;
using System.Xml.Linq;

namespace RhinoMac.Runtime
{
    public static class MacPlatformService
    {
        public static bool LoadToolPaletteCollection(string path)
        {
            XElement plist;
            try
            {
                plist = XDocument.Load(path).Root;
            }
            catch (Exception)
            {
                return false;
            }
            if (plist == null || plist.Name != "plist") return false;

            foreach (var palette in plist.Descendants("dict").Where(d => Value(d, "buttons") != null))
            {
                Console.WriteLine("Tool palette \"{0}\" loaded from {1}", (string)Value(palette, "name"), System.IO.Path.GetFileName(path));
                foreach (var button in Value(palette, "buttons").Elements("dict"))
                    Console.WriteLine("  button \"{0}\" runs {1}", (string)Value(button, "name"), (string)Value(button, "command"));
            }
            return true;
        }

        /// <summary>The element that follows a property list key in a dict.</summary>
        static XElement Value(XElement dict, string key) =>
            dict.Elements("key").FirstOrDefault(k => k.Value == key)?.ElementsAfterSelf().FirstOrDefault();
    }
}
