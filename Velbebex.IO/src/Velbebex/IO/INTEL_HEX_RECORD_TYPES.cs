namespace Velbebex.IO
{
    /// <summary>The standard record types that are defined for the Intel Hex standard.</summary>
    internal enum INTEL_HEX_RECORD_TYPES : byte
    {
        /// <summary>
        /// Each value is the record-type byte carried in an Intel Hex record, so the numbers must
        /// not change.
        /// </summary>
        Data = 0x00,
        EndOfFile = 0x01,
        ExtendedSegmentAddress = 0x02,
        StartSegmentAddress = 0x03,
        ExtendedLinearAddress = 0x04,
        StartLinearAddress = 0x05
    }

}
