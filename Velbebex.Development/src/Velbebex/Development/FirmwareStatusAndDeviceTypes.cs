/*
 * Firmware status codes and the two chip families, where FX2 = 0 and FX3 = 1.
 */
using Cypress.EzUsb;
namespace Velbebex.Development;

public enum FirmwareStatus
{
    NoFirmware,
    Updating,
    Initializing,
    Success,
    Failure,
    Unknown
}


public enum DeviceTypes : int
{
    FX2,
    FX3
}
