#region Namespace Imports

using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

#endregion Namespace Imports

namespace Quarovel.Wpf.Plugins;

/// <summary>
/// Links a plug-in's input bindings to the host's: the host's bindings are appended to the plug-in's collection,
/// so a plug-in binding for the same gesture comes first and wins.
/// </summary>
public static class InputBindingCollectionAssistant
{
    #region Private Fields

    private static readonly ConditionalWeakTable<InputBindingCollection, InputBinding[]> linkedBindings = new();

    #endregion Private Fields

    #region Public Methods

    /// <summary>
    /// Appends the bindings of <paramref name="parent"/> to <paramref name="bindings"/>, replacing an earlier link.
    /// </summary>
    public static void LinkParentBindings(this InputBindingCollection bindings, InputBindingCollection parent)
    {
        UnLinkBindings(bindings);
        var added = parent.Cast<InputBinding>().Where(binding => !bindings.Contains(binding)).ToArray();

        foreach (var binding in added)
        {
            bindings.Add(binding);
        }

        linkedBindings.AddOrUpdate(bindings, added);
    }

    /// <summary>
    /// Removes the bindings that <see cref="LinkParentBindings"/> appended.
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
