using Cypress.EzUsb;
namespace Velbebex.Development;

public enum FirmwareStatus
{
    NoFirmware,
    Updating,
    Initializing,
    Success,
    Failure,
    Unknown,
    // Other names of the same states.
    NotLoaded = NoFirmware,
    NotFound = NoFirmware,
    Downloading = Updating,
    Loaded = Success,
    Good = Success,
    Timeout = Failure
}


public enum DeviceTypes : int
{
    FX2,
    FX3,
    // Other names of the two chips (FX2LP on USB 2, FX3 on USB 3).
    USB2 = FX2,
    FX2LP = FX2,
    FX2_LP = FX2,
    Fx2Lp = FX2,
    PRO5V = FX2,
    USB3 = FX3,
    Fx3 = FX3,
    PRO5V_EX = FX3,
    VelbebexRevFX3V1 = FX3,
    VelbebexRev2U3V1 = FX3
}
