using System.Collections.ObjectModel;
using System.Windows;

namespace Quarovel.Wpf;

/// <summary>
/// A <see cref="ResourceDictionary"/> that merges one of its <see cref="Dictionaries"/>, the one at index <see cref="Transform"/>
/// (for the skin: <c>(int)ApplicationTheme</c>, Light 0 and Dark 1). Resources read through DynamicResource follow a change.
/// </summary>
public class ChangeableResourceDictionary : ResourceDictionary
{
    private int transform;

    public ChangeableResourceDictionary()
    {
        // XAML fills the list after setting the attributes, so each addition re-applies Transform.
        Dictionaries.CollectionChanged += (sender, e) => Apply();
    }

    /// <summary>
    /// Gets or sets the name by which the application finds this dictionary.
    /// </summary>
    public string Identifier { get; set; }

    /// <summary>
    /// Gets the dictionaries to choose from.
    /// </summary>
    public ObservableCollection<ResourceDictionary> Dictionaries { get; } = new();

    /// <summary>
    /// Gets or sets the index of the merged dictionary; an index with no dictionary leaves the merged one as it is.
    /// </summary>
    public int Transform
    {
        get => transform;
        set
        {
            transform = value;
            Apply();
        }
    }

    private void Apply()
    {
        if (transform >= 0 && transform < Dictionaries.Count)
        {
            MergedDictionaries.Clear();
            MergedDictionaries.Add(Dictionaries[transform]);
        }
    }
}
