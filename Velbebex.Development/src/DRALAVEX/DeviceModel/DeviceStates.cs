/*
 * Connection states of a device, where Undefined is -1 and sits apart from the 0 to 2 codes.
 */
namespace DRALAVEX.DeviceModel;

public enum DeviceStates
{
    Undefined = -1,

    Closed = 0,

    Open = 1,

    Disconnected = 2
}
