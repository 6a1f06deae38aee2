using System.Collections.ObjectModel;

namespace Quarovel.Plugins.Generic;

/// <summary>
/// Typed view of the manager, restricting loaded plugins to descriptors of T.
/// </summary>
public interface IPluginManager<T> : IPluginManager where T : IQuarovelPluginDescriptor {
    ReadOnlyObservableCollection<T> Plugins { get; }
}
