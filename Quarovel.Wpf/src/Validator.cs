using System;

namespace Quarovel.Wpf;

/// <summary>
/// Argument checks.
/// </summary>
public static class Validator
{
    /// <summary>
    /// Throws an <see cref="ArgumentNullException"/> when <paramref name="argument"/> is null.
    /// </summary>
    public static void ThrowIfNull(object argument, string paramName)
    {
        if (argument is null)
        {
            throw new ArgumentNullException(paramName);
        }
    }
}
