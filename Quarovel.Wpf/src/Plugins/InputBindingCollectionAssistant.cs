#region Namespace Imports

using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

#endregion Namespace Imports

namespace Quarovel.Wpf.Plugins;

/// <summary>
/// Links a plug-in's input bindings to the host's: the host's bindings are put before the plug-in's in its collection;
/// WPF takes the last binding that matches a gesture, so a plug-in binding for the same gesture wins.
/// </summary>
public static class InputBindingCollectionAssistant
{
    #region Private Fields

    private static readonly ConditionalWeakTable<InputBindingCollection, InputBinding[]> linkedBindings = new();

    #endregion Private Fields

    #region Public Methods

    /// <summary>
    /// Puts the bindings of <paramref name="parent"/> before those of <paramref name="bindings"/>.
    /// </summary>
    public static void LinkParentBindings(this InputBindingCollection bindings, InputBindingCollection parent)
    {
        var added = parent.Cast<InputBinding>().Where(binding => !bindings.Contains(binding)).ToArray();

        for (var index = 0; index < added.Length; index++)
        {
            bindings.Insert(index, added[index]);
        }

        linkedBindings.AddOrUpdate(bindings, added);
    }

    /// <summary>
    /// Removes the bindings that <see cref="LinkParentBindings"/> put in.
    /// </summary>
    public static void UnLinkBindings(InputBindingCollection bindings)
    {
        if (linkedBindings.TryGetValue(bindings, out var added))
        {
            foreach (var binding in added)
            {
                bindings.Remove(binding);
            }

            linkedBindings.Remove(bindings);
        }
    }

    #endregion Public Methods
}
