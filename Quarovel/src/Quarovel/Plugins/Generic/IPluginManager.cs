using System.Collections.ObjectModel;

namespace Quarovel.Plugins.Generic;

/// <summary>
/// Typed view of the manager, restricting loaded plugins to descriptors of T.
/// </summary>
public interface IPluginManager<T> : IPluginManager where T : IQuarovelPluginDescriptor {
    ReadOnlyObservableCollection<T> Plugins { get; }

    /// <summary>
    /// Loads the plugins found in the application's folder, keeping one plugin per <paramref name="comparer"/>.
    /// </summary>
    /// <param name="comparer">Decides which plugins are the same plugin.</param>
    void Locate(IEqualityComparer<IQuarovelPluginDescriptor> comparer);
}
