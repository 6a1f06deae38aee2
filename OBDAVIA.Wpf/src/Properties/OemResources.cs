/*
 * Resolves user-facing strings with an optional OEM override. A resource manager loaded from
 * OBDAVIAOem.dll beside the executable is preferred, and the application's own Resources serve as
 * the fallback. ApplicationName queries the OEM source first, then the default resources, then a
 * fixed text, all using the shared Culture.
 */
using System.Globalization;
using System.IO;
using System.Resources;
using System.Runtime.CompilerServices;
using OBDAVIA.Wpf.Properties;

namespace OBDAVIA.Wpf.Properties
{
    internal class OemResources
    {
        private static readonly string OemLibPath = Path.Combine(AppContext.BaseDirectory, "OBDAVIAOem.dll");

        private static System.Resources.ResourceManager? oemResourceMan;

        private OemResources()
        {
        }

        public static System.Resources.ResourceManager OemResourceManager
        {
            get
            {
                // While the DLL is absent the field stays null, so the file check repeats on each
                // access and a DLL added later is picked up.
                if (object.ReferenceEquals(oemResourceMan, null))
                {
                    if(File.Exists(OemLibPath))
                    {
                        oemResourceMan = new System.Resources.ResourceManager("OBDAVIAOem.Properties.Resources", System.Reflection.Assembly.LoadFrom(OemLibPath));
                    }
                }
                // Without the DLL this returns the same manager that ApplicationName falls back
                // to.
                return oemResourceMan ?? Resources.ResourceManager;
            }
        }

        public static ResourceManager DefaultResourceManager => defaultResourceMan;


        private static readonly System.Resources.ResourceManager defaultResourceMan = new System.Resources.ResourceManager("OBDAVIA.Wpf.Properties.Resources", typeof(OemResources).Assembly);

        /// <summary>
        /// Captured once when the type initializes, so later changes to the thread culture are not
        /// followed unless this property is set.
        /// </summary>
        private static CultureInfo resourceCulture = global::System.Globalization.CultureInfo.CurrentCulture;

        public static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        public static string ApplicationName
        {
            get
            {
                string key = "ApplicationName";


                string? value = (OemResources.OemResourceManager.GetString(key, Culture));

                if (value != null)
                    return value;

                var defaultValue = Properties.Resources.ResourceManager.GetString(key, Culture);

                return defaultValue is null ? "Application Name Not Found" : defaultValue;
            }
        }

    }
}
