/*
 * Groups USB descriptors and per-device values into small value structs. Each constructor only
 * copies its arguments into fields, so nothing here checks or derives a value.
 */
using System.IO.Usb;

internal struct HubState
{
    public USB_HUB_DESCRIPTOR HubDescriptor;
    public bool IsEnabled;

    public HubState(USB_HUB_DESCRIPTOR hubDescriptor, bool isEnabled)
    {
        HubDescriptor = hubDescriptor;
        IsEnabled = isEnabled;
    }
}

internal struct Cookie
{
    public uint Value;

    public Cookie(uint value)
    {
        Value = value;
    }
}

internal struct EndpointHolder
{
    private USB_ENDPOINT_DESCRIPTOR EndpointDescriptor;

    public EndpointHolder(USB_ENDPOINT_DESCRIPTOR endpointDescriptor)
    {
        EndpointDescriptor = endpointDescriptor;
    }
}

internal struct DeviceInfo
{
    public uint Token;

    public USB_DEVICE_DESCRIPTOR DeviceDescriptor;

    public byte Index;

    public bool IsLowSpeed;
    public bool IsHighSpeed;

    public ushort Port;

    public uint Size;

    public HubNode Hub;

    /// <summary>
    /// PipeList is private and is set only by the constructor, so code outside DeviceInfo can
    /// neither read nor replace it.
    /// </summary>
    private EndpointHolder PipeList;

    public DeviceInfo(uint token, USB_DEVICE_DESCRIPTOR deviceDescriptor, byte index, bool isLowSpeed,
        bool isHighSpeed, ushort port, uint size, HubNode hub, EndpointHolder pipeList)
    {
        Token = token;
        DeviceDescriptor = deviceDescriptor;
        Index = index;
        IsLowSpeed = isLowSpeed;
        IsHighSpeed = isHighSpeed;
        Port = port;
        Size = size;
        Hub = hub;
        PipeList = pipeList;
    }
}

/// <summary>
/// Start and End are unsigned, so a span cannot have a negative bound. The constructor accepts them
/// in either order without comparing them.
/// </summary>
internal struct Cursor
{
    public uint Start;
    public uint End;
    public char Delimiter;

    public Cursor(uint start, uint end, char delimiter)
    {
        Start = start;
        End = end;
        Delimiter = delimiter;
    }
}
