/*
 * Fills in the plugin descriptor's fixed identity, friendly name and display priority, and takes
 * its version from the file version of the executing assembly.
 */
using System.Diagnostics;
using System.Reflection;
using Quarovel.Plugins;

namespace MilliohmMeter
{
    /// <summary>
    /// A descriptor for the Ohmmeter plugin
    /// </summary>
    public abstract class MilliohmMeterDescriptor : QuarovelPluginDescriptor
    {
        protected MilliohmMeterDescriptor()
        {
            Id = new Guid("DADA43F6-4C12-4FFF-A416-F435B04E1F86");

            Name = Properties.Resources.FriendlyName;

            DisplayPriority = 2;

            var fileVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
            // When the assembly has no file version, the version falls back to 0.0.
            Version = fileVersion != null ? new Version(fileVersion) : new Version(0, 0);
        }
    }
}
