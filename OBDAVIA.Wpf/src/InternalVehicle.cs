using Quarovel.Vehicle;

namespace OBDAVIA.Wpf;

/// <summary>
/// The vehicle the application holds for the plug-ins and edits through the vehicle dialog.
/// </summary>
internal sealed class InternalVehicle : VehicleInformation
{
}
