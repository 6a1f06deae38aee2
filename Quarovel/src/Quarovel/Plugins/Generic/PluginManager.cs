/*
 * Discovers plug-ins of type T by loading every .dll in a directory, instantiating each concrete
 * class assignable to T, and keeping the ones whose assembly public key token matches the running
 * assembly's and that are not already held. Found plug-ins and the searched directories accumulate
 * in two observable collections, which callers see only through read-only wrappers. A plug-in
 * counts as already held if it has the same Id, or matches under the comparer set by Locate.
 * PluginsChanged is raised after each directory is scanned, and ReloadPlugins clears the list and
 * rescans every remembered directory.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Collections.ObjectModel;
using System.Linq;
using NLog;
using LogEventInfo = NLog.LogEventInfo;

namespace Quarovel.Plugins.Generic
{
    public class PluginManager<T> : IPluginManager<T>, Quarovel.Plugins.IPluginManager where T : IQuarovelPluginDescriptor
    {
        #region Constructor
        /// <summary>
        /// Simple constructor that initializes an empty PluginManager.
        /// </summary>
        public PluginManager()
        {
            // The wrappers read through to the live collections, so later additions and clears
            // show up in Plugins and PluginSearchPaths without rebuilding them.
            mReadonlyPlugins = new ReadOnlyObservableCollection<T>(mPlugins);
            mReadonlyPluginPaths = new ReadOnlyObservableCollection<DirectoryInfo>(mPluginPaths);
        }

        /// <summary>
        /// Creates a PluginManager and fills it by analyzing the defined plug-in path.
        /// </summary>
        /// <param name="path">The root path where the plug-ins are located.</param>
        public PluginManager(DirectoryInfo path)
            : this()
        {
            LoadPlugins(path);
        }

        /// <summary>
        /// Creates a PluginManager and fills it by analyzing the defined plug-in paths.
        /// </summary>
        /// <param name="paths">A collection of root paths where the plug-ins are located.</param>
        public PluginManager(IEnumerable<DirectoryInfo> paths)
            : this()
        {
            // A null sequence leaves the manager empty, but a null element still reaches
            // LoadPlugins and throws ArgumentNullException.
            if (paths is not null)
            {
                foreach (DirectoryInfo location in paths)
                {
                    LoadPlugins(location);
                }
            }
        }
        #endregion

        #region Fields
        private readonly ObservableCollection<T> mPlugins = new ObservableCollection<T>();
        private readonly ObservableCollection<DirectoryInfo> mPluginPaths = new ObservableCollection<DirectoryInfo>();
        private readonly ReadOnlyObservableCollection<T> mReadonlyPlugins;
        private readonly ReadOnlyObservableCollection<DirectoryInfo> mReadonlyPluginPaths;

        private Logger mLogger;
        private EventHandler mPluginsChanged;
        /// <summary>
        /// Stays null until Locate sets it, and once set it is also used by every later LoadPlugins
        /// and ReloadPlugins call.
        /// </summary>
        private IEqualityComparer<IQuarovelPluginDescriptor> mComparer;
        #endregion

        #region Events
        public event EventHandler PluginsChanged
        {
            add { mPluginsChanged += value; }
            remove { mPluginsChanged -= value; }
        }
        #endregion

        #region Properties
        public Logger Logger
        {
            get
            {
                return mLogger;
            }
            set
            {
                mLogger = value;
            }
        }

        public ReadOnlyObservableCollection<T> Plugins { get { return mReadonlyPlugins; } }
        public ReadOnlyObservableCollection<DirectoryInfo> PluginSearchPaths { get { return mReadonlyPluginPaths; } }

        public int Count => Plugins.Count;

        public IReadOnlyDictionary<string, string> PluginMetaData { get; set; }
        #endregion

        #region Methods
        #region Interface Specific
        public void LoadPlugins(DirectoryInfo path)
        {
            if (path is null)
            {
                throw new ArgumentNullException(nameof(path));
            }

            if (!path.Exists)
            {
                throw new ArgumentException("Plug-in path does not exist.", nameof(path));
            }

            // GetFiles with only a pattern searches the top directory alone, so plug-ins in
            // subfolders are not found.
            FileInfo[] files = path.GetFiles("*.dll");
            IEnumerable<string> fileNames = files.Select(f => f.FullName);
            foreach (string fileName in fileNames)
            {
                try
                {
                    Assembly assembly = Assembly.LoadFrom(fileName);
                    // GetTypes throws ReflectionTypeLoadException if any type fails to load; the
                    // catch below then skips the whole file.
                    IEnumerable<Type> types = assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && typeof(T).IsAssignableFrom(t));
            
                    foreach (Type type in types)
                    {
                        byte[] token = Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
                        byte[] assemblyToken = assembly.GetName().GetPublicKeyToken();
                        // Both tokens must exist and match byte for byte, so an assembly without a
                        // strong name, or a host without one, yields no plug-ins, only a warning
                        // per candidate type.
                        if (token == null || assemblyToken == null || !token.SequenceEqual(assemblyToken))
                        {
                            LogEventInfo warning = LogEventInfo.Create(LogLevel.Warn, null, $"Plug-in discovered with invalid public token.\n{assembly.GetName()}");
                            warning.Properties["category"] = "ApplicationInfo";
                            Logger?.Log(warning);
                            continue;
                        }

                        // Needs a public parameterless constructor; otherwise
                        // MissingMethodException is caught below and the remaining types in that
                        // file are skipped too.
                        object instance = Activator.CreateInstance(type);
                        if (instance is T plugin)
                        {
                            // Without a comparer, duplicates are decided by Id; with one, the
                            // comparer is checked against every held plug-in, so its notion of
                            // equality replaces the Id check.
                            if (mComparer is null ? !Has(plugin.Id) : !mPlugins.Any(p => mComparer.Equals(p, plugin)))
                            {
                                mPlugins.Add(plugin);
                                LogEventInfo info = LogEventInfo.Create(LogLevel.Info, null, $"Plug-in discovered: {assembly.GetName()}");
                                info.Properties["category"] = "ApplicationInfo";
                                Logger?.Log(info);
                            }
                        }
                    }
                }
                catch (BadImageFormatException)
                {
                    Logger?.Trace("Skipping file " + fileName + ".  Bad Image Format.");
                    // It's not a .net dll, don't bother.
                }
                catch (MissingMethodException)
                {
                    Logger?.Trace("Skipping file " + fileName + ".  Missing Method.");
                }
                catch (FileLoadException)
                {
                    // Version of .NET Runtime too old. Don't load.
                }
                catch (Exception ex) when (ex is ReflectionTypeLoadException or FileNotFoundException)
                {
                    Logger?.Trace("Skipping file " + fileName + ".  " + ex.Message);
                }
            }

            // Contains compares DirectoryInfo instances by reference, so a new DirectoryInfo for a
            // directory already listed is added again.
            if (!mPluginPaths.Contains(path))
            {
                mPluginPaths.Add(path);
            }

            // Raised once per scanned directory, even when nothing was added.
            mPluginsChanged?.Invoke(this, EventArgs.Empty);
        }

        public void LoadPlugins(IEnumerable<DirectoryInfo> paths)
        {
            if (paths is not null)
            {
                foreach (DirectoryInfo location in paths)
                {
                    LoadPlugins(location);
                }
            }
        }

        /// <summary>
        /// The comparer is kept for later loads; the scan covers the application's base directory.
        /// </summary>
        public void Locate(IEqualityComparer<IQuarovelPluginDescriptor> comparer)
        {
            mComparer = comparer;
            LoadPlugins(new DirectoryInfo(AppContext.BaseDirectory));
        }

        /// <summary>
        /// Returns an empty dictionary typed as read-only, suitable for assigning to
        /// PluginMetaData.
        /// </summary>
        public static IReadOnlyDictionary<string, string> CreatePluginMetaData()
        {
            return new Dictionary<string, string>();
        }

        public void ReloadPlugins()
        {
            // Clearing first makes every plug-in count as new again, so the same instances are not
            // kept; each path is already in the list, so iterating it while LoadPlugins runs does
            // not modify it, and PluginsChanged fires once per path.
            mPlugins.Clear();
            LoadPlugins(PluginSearchPaths);
        }

        public bool Has(Guid id)
        {
            return Plugins.Any(x => x.Id == id);
        } 

        public IQuarovelPluginDescriptor Get(Guid id)
        {
            // Returns null when no plug-in has the Id; when one does, Has and First each scan the
            // list, and the earliest match wins.
            return Has(id) ? Plugins.First(x => x.Id == id) as IQuarovelPluginDescriptor : default;
        }

        public IQuarovelPluginDescriptor First()
        {
            // Throws with its own message instead of relying on the exception Enumerable.First
            // would raise for an empty list.
            if (Count <= 0)
            {
                throw new InvalidOperationException("Source contains no objects.");
            }

            return Plugins.First();
        }
        #endregion
        #endregion
    }
}
