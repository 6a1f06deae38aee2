namespace Quarovel.Plugins;

/// <summary>
/// A Quarovel plugin that can supply a document that can be printed to a printer.
/// </summary>
public interface IQuarovelPluginPrintable {
    /// <summary>
    /// The method that determines if the printable plugin is printable in its current state.
    /// </summary>
    Func<bool> CanExecutePrint { get; }

    /// <summary>
    /// Asks the plugin to supply a document that can be printed to a printer.
    /// </summary>
    /// <returns>An object that represents a printable document.</returns>
    object GetPrintDocument();

    /// <summary>
    /// The callback to run to signal a plugin's ability to print has changed.
    /// </summary>
    /// <param name="callback">The callback to run to signal a plugin's ability to print has changed.</param>
    void RegisterNotifyCanExecutePrintChanged(Action callback);
}
