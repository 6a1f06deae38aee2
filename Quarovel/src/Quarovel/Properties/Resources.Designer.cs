using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Quarovel.Properties;

/// <summary>
/// Strongly-typed resource class for looking up localized strings.
/// </summary>
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[DebuggerNonUserCode]
public class Resources
{
  private static ResourceManager? resourceMan;
  private static CultureInfo? resourceCulture;

  internal Resources()
  {
  }

  /// <summary>
  /// Returns the cached ResourceManager instance used by this class.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Advanced)]
  public static ResourceManager ResourceManager
  {
    get
    {
      if (resourceMan == null)
      {
        resourceMan = new ResourceManager("Quarovel.Properties.Resources", typeof(Resources).Assembly);
      }

      return resourceMan;
    }
  }

  /// <summary>
  /// Overrides the current thread's CurrentUICulture property for all resource lookups using this class.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Advanced)]
  public static CultureInfo? Culture
  {
    get => resourceCulture;
    set => resourceCulture = value;
  }

  public static string ConnectTo => ResourceManager.GetString("ConnectTo", resourceCulture)!;

  public static string ConnectToUsb => ResourceManager.GetString("ConnectToUsb", resourceCulture)!;

  public static string DefaultDeviceName => ResourceManager.GetString("DefaultDeviceName", resourceCulture)!;

  public static string Found => ResourceManager.GetString("Found", resourceCulture)!;

  public static string NotFound => ResourceManager.GetString("NotFound", resourceCulture)!;

  public static string SearchingFor => ResourceManager.GetString("SearchingFor", resourceCulture)!;

  public static string VehicleConfigurationFlat => ResourceManager.GetString("VehicleConfigurationFlat", resourceCulture)!;

  public static string VehicleConfigurationInline => ResourceManager.GetString("VehicleConfigurationInline", resourceCulture)!;

  public static string VehicleConfigurationOther => ResourceManager.GetString("VehicleConfigurationOther", resourceCulture)!;

  public static string VehicleConfigurationRotary => ResourceManager.GetString("VehicleConfigurationRotary", resourceCulture)!;

  public static string VehicleConfigurationV => ResourceManager.GetString("VehicleConfigurationV", resourceCulture)!;

  public static string VehicleConfigurationW => ResourceManager.GetString("VehicleConfigurationW", resourceCulture)!;

  public static string VehicleFuelDiesel => ResourceManager.GetString("VehicleFuelDiesel", resourceCulture)!;

  public static string VehicleFuelFlexFuel => ResourceManager.GetString("VehicleFuelFlexFuel", resourceCulture)!;

  public static string VehicleFuelHybrid => ResourceManager.GetString("VehicleFuelHybrid", resourceCulture)!;

  public static string VehicleFuelNaturalGas => ResourceManager.GetString("VehicleFuelNaturalGas", resourceCulture)!;

  public static string VehicleFuelElectric => ResourceManager.GetString("VehicleFuelElectric", resourceCulture)!;

  public static string VehicleFuelGasoline => ResourceManager.GetString("VehicleFuelGasoline", resourceCulture)!;

  public static string VehicleFuelHydrogen => ResourceManager.GetString("VehicleFuelHydrogen", resourceCulture)!;

  public static string VehicleFuelOther => ResourceManager.GetString("VehicleFuelOther", resourceCulture)!;

  public static string VehicleFuelPropane => ResourceManager.GetString("VehicleFuelPropane", resourceCulture)!;

  public static string VehicleTransmissionAutomatic => ResourceManager.GetString("VehicleTransmissionAutomatic", resourceCulture)!;

  public static string VehicleTransmissionCVT => ResourceManager.GetString("VehicleTransmissionCVT", resourceCulture)!;

  public static string VehicleTransmissionDCT => ResourceManager.GetString("VehicleTransmissionDCT", resourceCulture)!;

  public static string VehicleTransmissionManual => ResourceManager.GetString("VehicleTransmissionManual", resourceCulture)!;

  public static string VehicleTransmissionOther => ResourceManager.GetString("VehicleTransmissionOther", resourceCulture)!;
}
