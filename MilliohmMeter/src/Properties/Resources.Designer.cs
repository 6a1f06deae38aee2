using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace MilliohmMeter.Properties;

/// <summary>
/// Strongly-typed resource class for looking up localized strings.
/// </summary>
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[DebuggerNonUserCode]
public class Resources
{
    private static ResourceManager resourceMan;
    private static CultureInfo resourceCulture;

    internal Resources()
    {
    }

    /// <summary>
    /// Returns the cached ResourceManager instance used by this class.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public static ResourceManager ResourceManager => resourceMan ??= new ResourceManager("MilliohmMeter.Properties.Resources", typeof(Resources).Assembly);

    /// <summary>
    /// Overrides the current thread's CurrentUICulture property for all resource lookups using this class.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public static CultureInfo Culture
    {
        get => resourceCulture;
        set => resourceCulture = value;
    }

    public static string FriendlyName => ResourceManager.GetString("FriendlyName", resourceCulture)!;

    public static string Resistance => ResourceManager.GetString("Resistance", resourceCulture)!;
}
