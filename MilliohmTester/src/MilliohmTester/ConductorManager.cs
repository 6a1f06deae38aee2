/*
 * Keeps one process-wide set of conductors, loaded once from an embedded XML list and a per-user
 * custom XML file, with a Guid dictionary for lookups and an observable read-only view for
 * binding. Adding or removing a custom conductor updates both the list and the dictionary, then
 * rewrites the custom file on a thread-pool task. Initialize and the save share one lock, so a
 * load and a file write never run at the same time.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using NLog;

namespace MilliohmTester;

public sealed class ConductorManager
{
    /// <summary>
    /// Lazy&lt;T&gt; builds the instance on the first access of Current, and only once even with
    /// concurrent callers, so the files are read at that point.
    /// </summary>
    private static readonly Lazy<ConductorManager> lazy = new(() => new ConductorManager());
    private static readonly Logger logger = LogManager.GetCurrentClassLogger();

    private readonly Conductor defaultConductor;
    /// <summary>
    /// Holds the display order; the dictionary holds the same objects keyed by Id, and both must be
    /// kept in step.
    /// </summary>
    private readonly ObservableCollection<Conductor> conductors = new();
    private readonly ReadOnlyObservableCollection<Conductor> readOnlyConductors;
    private readonly IDictionary<Guid, Conductor> conductorDictionary;
    private readonly object lockObject = new();

    private ConductorManager()
    {
        conductorDictionary = new ConcurrentDictionary<Guid, Conductor>();
        // Must run before the default lookup below; if the embedded list lacks that Guid, the
        // indexer throws KeyNotFoundException and construction fails.
        Initialize();
        readOnlyConductors = new ReadOnlyObservableCollection<Conductor>(conductors); // read-only wrapper of conductors

        Guid defaultConductorGuid = Guid.Parse("9657C670-F627-4EA7-ADD9-6BB35E93A600");
        defaultConductor = conductorDictionary[defaultConductorGuid];
    }

    public static ConductorManager Current => lazy.Value;

    public Conductor Default
    {
        get { return defaultConductor; }
    }

    public ReadOnlyObservableCollection<Conductor> Conductors
    {
        get { return readOnlyConductors; }
    }

    public Conductor? Get(Guid id)
    {
        try
        {
            return conductorDictionary[id];
        }
        catch (KeyNotFoundException) { }

        return null;
    }

    public Conductor? Get(string name)
    {
        try
        {
            // Compares ordinally against Name, which for built-ins is the localized text when a
            // resource exists, and returns the first match in dictionary order; with no match
            // First throws, giving null.
            return conductorDictionary.Values.First(c => c.Name.Equals(name));
        }
        catch (InvalidOperationException) { }

        return null;
    }

    public Conductor? GetOrDefault(Guid id)
    {
        Conductor? conductor = Get(id);
        return conductor ?? Default;
    }

    public Conductor AddCustomConductor(string name, double coefficient, double referenceTemperature)
    {
        ArgumentNullException.ThrowIfNull(name, nameof(name));

        var conductor = new Conductor
        {
            Id = Guid.NewGuid(),
            Name = name,
            Coefficient = coefficient,
            ReferenceTemperature = referenceTemperature,
            IsCustom = true // bypass Conductor immutability
        };

        conductors.Add(conductor);

        conductorDictionary.Add(conductor.Id, conductor);

        // The save task is not awaited, so the caller returns before the file is written and
        // exceptions from the write are not observed here.
        _ = SaveCustomConductorsAsync();

        return conductor;
    }

    public bool RemoveCustomConductor(Conductor toRemove)
    {
        ArgumentNullException.ThrowIfNull(toRemove, nameof(toRemove));

        // Built-in conductors are never removed. List removal uses record equality across all
        // fields, while the dictionary entry is removed by Id even if the list held no equal item.
        if (toRemove is not null && toRemove.IsCustom)
        {
            bool removed = conductors.Remove(toRemove);
            conductorDictionary.Remove(toRemove.Id);

            if (removed)
            {
                _ = SaveCustomConductorsAsync();
            }

            return removed;
        }

        return false;
    }

    private Task SaveCustomConductorsAsync()
    {
        return Task.Run(SaveCustomConductors);
    }

    private void Initialize()
    {
        lock (lockObject)
        {
            // initialize from configured conductors
            XmlSerializer serializer = new(typeof(Conductor[]));

            using Stream? stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("MilliohmTester.Resources.Conductors.xml");

            using XmlReader? xmlReader = (stream is not null) ? XmlReader.Create(stream) : null;

            if ((xmlReader is not null) && serializer.Deserialize(xmlReader) is Conductor[] builtInConductors)
            {
                foreach (Conductor conductor in builtInConductors)
                {
                    conductors.Add(conductor);
                    conductorDictionary.Add(conductor.Id, conductor);
                }
            }

            // deserialize the conductors from disk
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                              "Example Instruments",
                              "CustomConductors.xml");

            try
            {
                // FileMode.Open throws when the file or folder is absent, which the catches below
                // turn into a log entry with only built-ins loaded.
                using var fs = new FileStream(path, FileMode.Open);
                using var reader = XmlReader.Create(fs);

                if (serializer.Deserialize(reader) is Conductor[] customConductors)
                {
                    foreach (Conductor conductor in customConductors)
                    {
                        conductors.Add(conductor);
                        conductorDictionary.Add(conductor.Id, conductor);
                        // Set after loading because IsCustom is not serialized; a Guid repeated in
                        // the file makes the Add above throw.
                        conductor.IsCustom = true; // bypass Conductor immutability
                    }
                }
            }
            catch (DirectoryNotFoundException)
            {
                logger.Error("Local application data folder not found, no custom conductors defined.");
            }
            catch (FileNotFoundException)
            {
                logger.Error("CustomConductors.xml file not found.");
            }
        }
    }

    private void SaveCustomConductors()
    {
        lock (lockObject)
        {
            // Only custom conductors are written; built-ins come from the embedded list on each
            // start.
            var saveArray = conductors.Where(c => c.IsCustom).ToArray();

            // serialize custom conductors to disk
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                              "Example Instruments");

            _ = Directory.CreateDirectory(path); // return ignored because named path is idempotent

            path = Path.Combine(path, "CustomConductors.xml");

            // FileMode.Create truncates any existing file, so the custom list is rewritten in full
            // each time.
            using var fs = new FileStream(path, FileMode.Create);
            using var writer = XmlWriter.Create(fs);

            XmlSerializer serializer = new(typeof(Conductor[]));

            serializer.Serialize(writer, saveArray);
        }
    }
}
