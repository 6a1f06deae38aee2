namespace Velbebex.IO
{

    /// <summary>Picoscope status codes.</summary>
    public enum VelbebexStatus : uint
    {
        Ok = 0x00,
        /// <summary>
        /// Success is an alias of Ok; both are 0, so a check against either matches the same
        /// result.
        /// </summary>
        Success = 0x00,
        MaxUnitsOpened = 0x01,
        MemoryFail = 0x02,
        NotFound = 0x03,
        FirmwareFail = 0x04,
        OpenOperationInProgress = 0x05,
        OperationFailed = 0x06,
        NotResponding = 0x07,
        ConfigFail = 0x08,
        KernelDriverTooOld = 0x09,
        EEPromCorrupt = 0x0A,
        OperatingSystemNotSupported = 0x0B,
        InvalidHandle = 0x0C,
        InvalidParameter = 0x0D,
        InvalidTimebase = 0x0E,
        InvalidVoltageRange = 0x0F,
        InvalidChannel = 0x10,
        InvalidTriggeChannel = 0x11,
        InvalidConditionChannel = 0x12,
        NoSignalGenerator = 0x13,
        StreamingFailed = 0x14,
        BlockModeFailed = 0x15,
        NullParameter = 0x16,
        EtsModeSet = 0x17,
        DataNotAvailable = 0x18,
        StringBufferToSmall = 0x19,
        EtsNotSupported = 0x1A,
        AutoTriggerTimeToShort = 0x1B,
        BufferStall = 0x1C,
        TooManySamples = 0x1D,
        TooManySegments = 0x1E,
        PulseWidthQualifier = 0x1F,
        Holdoff = 0x20,
        SourceDetails = 0x21,
        Conditions = 0x22,
        UserCallback = 0x23,
        DeviceSampling = 0x24,
        NoSamplesAvailable = 0x25,
        SegmentOutOfRange = 0x26,
        Busy = 0x27,
        StartIndexInvalid = 0x28,
        InvalidInfo = 0x29,
        InfoUnavailable = 0x2A,
        InvalidSampleInterval = 0x2B,
        TriggerError = 0x2C,
        Memory = 0x2D,
        SigGenParam = 0x2E,
        ShotsSweepsWarning = 0x2F,
        SiggenTriggerSource = 0x30,
        AuxOutputConflict = 0x31,
        AuxOutputEtsConflict = 0x32,
        WarningExtThresholdConflict = 0x33,
        WarningAuxOutputConflict = 0x34,
        SiggenOutputOverVoltage = 0x35,
        HoldoffNull = 0x36,
        InvalidBuffer = 0x37,
        SiggenOffsetVoltage = 0x38,
        SiggenPkToPk = 0x39,
        Cancelled = 0x3A,
        SegmentNotUsed = 0x3B,
        InvalidCall = 0x3C,
        GetValuesInterrupted = 0x3D,
        /// <summary>
        /// The values jump from 0x3D to 0x3F; 0x3E has no name here, so casting it gives an unnamed
        /// enum value.
        /// </summary>
        NotUsed = 0x3F,
        InvalidSampleratio = 0x40,
        InvalidState = 0x41
    }
}
