/*
 * Lists the two application themes, light and dark, with fixed integer values.
 */
namespace Quarovel;

public enum ApplicationTheme {
    Light   = 0,
    Dark    = 1,
}
