/*
 * Adds WPF input bindings to the base plugin contract.
 */
#region Namespace Imports

using System.Windows.Input;

using Quarovel.Plugins;

#endregion Namespace Imports

namespace Quarovel.Wpf.Plugins;

public interface IQuarovelWpfPlugin : IQuarovelPlugin
{
    #region Public Properties

    /// <summary>
    /// Get-only, but the returned collection is mutable, so bindings can be added to it.
    /// </summary>
    InputBindingCollection InputBindings { get; }

    #endregion Public Properties
}
