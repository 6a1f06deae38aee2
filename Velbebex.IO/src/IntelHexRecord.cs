/*
 * Parses Intel HEX text lines into fixed-size value records. The constructor reads length, 16-bit
 * address, record type and data bytes from fixed character positions, and stores the data bytes in
 * a 16-byte inline buffer reached through MemoryMarshal. ParseStream reads the stream line by
 * line, makes a record for each line and stops after the end-of-file record. ParseHexDigit accepts
 * either case and throws ArgumentException for any other character.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Velbebex.IO;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal partial struct IntelHexRecord
{
    internal byte DataLength;

    internal ushort Address;

    private readonly INTEL_HEX_RECORD_TYPES RecordType;

    private RecordPayload Payload;

    /// <summary>
    /// Reads one record line ":LLAAAATT" followed by LL data bytes; the checksum is not read.
    /// </summary>
    internal IntelHexRecord(string record)
    {
        // Character 0 is the colon start code and is skipped; each pair of characters is one byte,
        // so "10" gives DataLength 0x10 = 16.
        DataLength = ParseHexByte(record[1], record[2]);
        // The address is big-endian: "0100" gives 0x01 << 8 | 0x00 = 256.
        Address = ParseHexWord(record[3], record[4], record[5], record[6]);
        RecordType = (INTEL_HEX_RECORD_TYPES)ParseHexByte(record[7], record[8]);
        Payload = default(RecordPayload);
        // The span views the struct's 16 payload bytes starting at Value, so the data lives inside
        // the record with no separate array. Data byte i sits at characters 9+2i and 10+2i, so
        // byte 2 is at characters 13 and 14.
        Span<byte> payload = MemoryMarshal.CreateSpan(ref Payload.Value, 16);
        for (int i = 0; i < DataLength; i++)
            payload[i] = ParseHexByte(record[9 + 2 * i], record[10 + 2 * i]);
    }

    /// <summary>The record's data bytes, DataLength of them.</summary>
    internal byte[] Data => MemoryMarshal.CreateSpan(ref Payload.Value, DataLength).ToArray();

    private static IntelHexRecord[] ParseFile(string path)
    {
        using (Stream stream = File.OpenRead(path))
            return ParseStream(stream);
    }

    internal static IntelHexRecord[] ParseStream(Stream stream)
    {
        List<IntelHexRecord> list = new List<IntelHexRecord>();
        // The stream is left open: whoever opened it closes it.
        using (TextReader textReader = new StreamReader(stream, leaveOpen: true))
        {
            for (string line = textReader.ReadLine(); line != null; line = textReader.ReadLine())
            {
                IntelHexRecord record = new IntelHexRecord(line);
                list.Add(record);
                // The end-of-file record is added before the loop stops, and any lines after it
                // are never parsed.
                if (record.RecordType == INTEL_HEX_RECORD_TYPES.EndOfFile)
                    break;
            }
        }
        return list.ToArray();
    }

    /// <summary>
    /// For example, ('1','2','A','b') gives 0x12 &lt;&lt; 8 | 0xAB = 0x12AB.
    /// </summary>
    private static ushort ParseHexWord(char c1, char c2, char c3, char c4) => (ushort)(ParseHexByte(c1, c2) << 8 | ParseHexByte(c3, c4));

    private static byte ParseHexByte(char high, char low) => (byte)(ParseHexDigit(high) << 4 | ParseHexDigit(low));

    /// <summary>
    /// 48, 65 and 97 are the character codes of '0', 'A' and 'a'; for example, 'c' gives 99 - 97 +
    /// 10 = 12.
    /// </summary>
    private static byte ParseHexDigit(char hexChar)
    {
        if (hexChar >= '0' && hexChar <= '9')
            return (byte)(hexChar - 48);
        if (hexChar >= 'A' && hexChar <= 'F')
            return (byte)(hexChar - 65 + 10);
        if (hexChar >= 'a' && hexChar <= 'f')
            return (byte)(hexChar - 97 + 10);

        throw new ArgumentException("The specified character '" + hexChar.ToString() + "' is not a valid hexadecimal character.", nameof(hexChar));
    }

    public override string ToString() => GetType().Name + " { " +
          "Type = " + RecordType.ToString() + " ; " +
          "Address = " + Address.ToString("X4", CultureInfo.InvariantCulture) + " ; " +
          "Length = " + DataLength.ToString() + " " +
          "}";

    /// <summary>
    /// Size = 16 reserves 16 bytes even though only Value is declared, and the constructor's span
    /// covers all of them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16), UnsafeValueType]
    public struct RecordPayload
    {
        public byte Value;
    }
}
