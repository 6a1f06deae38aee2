/*
 * Extends the base plugin descriptor with an optional WPF icon image.
 */
#region Namespace Imports

using System.Windows.Media;

using Quarovel.Plugins;

#endregion Namespace Imports

namespace Quarovel.Wpf.Plugins;

public interface IQuarovelWpfPluginDescriptor : IQuarovelPluginDescriptor
{
    #region Public Properties

    /// <summary>
    /// May be null, so consumers must handle a descriptor without an icon.
    /// </summary>
    ImageSource? Icon { get; }

    #endregion Public Properties
}
