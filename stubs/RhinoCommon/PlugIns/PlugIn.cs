// Stand-in for Rhino's SDK: the plug-in base class. The host creates one per assembly it loads.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Rhino.PlugIns
{
    public enum PlugInLoadTime { Disabled, AtStartup, WhenNeeded }

    public enum LoadReturnCode { Success }

    public class PlugIn
    {
        static readonly List<PlugIn> loaded = new List<PlugIn>();

        protected PlugIn()
        {
            loaded.Add(this);
        }

        public Assembly Assembly => GetType().Assembly;

        public virtual PlugInLoadTime LoadTime => PlugInLoadTime.WhenNeeded;

        protected virtual LoadReturnCode OnLoad(ref string errorMessage) => LoadReturnCode.Success;

        internal LoadReturnCode Load(ref string errorMessage) => OnLoad(ref errorMessage);

        internal string Name => Assembly.GetName().Name;

        /// <summary>The id of a loaded plug-in: its assembly's Guid attribute, else its module's id.</summary>
        internal Guid Id
        {
            get
            {
                var attribute = Assembly.GetCustomAttribute<System.Runtime.InteropServices.GuidAttribute>();
                return attribute != null ? new Guid(attribute.Value) : Assembly.ManifestModule.ModuleVersionId;
            }
        }

        public static Guid IdFromName(string pluginName)
        {
            foreach (var plugIn in loaded)
                if (string.Equals(plugIn.Name, pluginName, StringComparison.OrdinalIgnoreCase))
                    return plugIn.Id;
            return Guid.Empty;
        }
    }
}
