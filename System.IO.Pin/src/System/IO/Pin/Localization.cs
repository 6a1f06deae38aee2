using System.Globalization;
using System.Resources;

namespace System.IO.Pin
{
    /// <summary>
    /// Reads the strings of Localization.resx.
    /// </summary>
    internal static class Localization
    {
        private static readonly ResourceManager resourceManager = new ResourceManager(typeof(Localization));

        /// <summary>
        /// The default message of <see cref="OrphanedLinkException"/>.
        /// </summary>
        internal static string OrphanedLinkException_MessageDefault => resourceManager.GetString(nameof(OrphanedLinkException_MessageDefault), CultureInfo.CurrentUICulture)!;
    }
}
