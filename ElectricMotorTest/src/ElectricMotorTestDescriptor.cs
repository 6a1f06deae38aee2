/*
 * Fills in the plug-in identity: a fixed Id, localized name and fixed version, plus a display
 * version read from the executing assembly.
 */
using Quarovel.Plugins;
using System;

namespace ElectricMotorTest
{
    public abstract class ElectricMotorTestDescriptor : QuarovelPluginDescriptor
    {
        #region Constructors

        protected ElectricMotorTestDescriptor()
        {
            Id = new Guid("8064E86B-E513-4C69-A475-8029016C7756");

            Name = Properties.Resources.PluginName;

            Version = new Version(1, 0, 0, 2);

            string displayVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString();

            // Without an assembly version this falls back to Version as major.minor.build, giving
            // 1.0.0.
            DisplayVersionNumber = displayVersion != null ? displayVersion : string.Format("{0}.{1}.{2}", Version.Major, Version.Minor, Version.Build);
        }

        #endregion
    }
}
