using System;
using System.IO;

/// <summary>
/// DEFLATE-style decoder; block types 2, 13 and 11 select stored, fixed and dynamic blocks.
/// </summary>
internal sealed class Inflater
{
    /// <summary>
    /// Drains the decoder until Read returns 0, which happens once the final block is exhausted.
    /// </summary>
    public static void CopyStream(Stream input, Stream output)
    {
        byte[] buffer = new byte[4096];
        ValueLookup reader = new ValueLookup(input);
        while (true)
        {
            int read = reader.Read(buffer, 0, buffer.Length);
            if (read <= 0)
            {
                break;
            }
            output.Write(buffer, 0, read);
        }
    }

    /// <summary>
    /// Streaming decoder state: blockType -1 means a header is due next, and matchLength carries a
    /// match that did not fit the caller's buffer.
    /// </summary>
    public sealed class ValueLookup
    {
        private BitReader bitReader;
        private HuffmanTable table;
        private bool finalBlock;
        private int storedRemaining;
        private bool finished;
        private int matchLength;
        private bool blockEnded;
        /// <summary>
        /// History of 32769 bytes; match distances beyond it or beyond the output so far are
        /// rejected.
        /// </summary>
        private OutputWindow window = new OutputWindow(32769);
        private int blockType = -1;
        private int matchDistance = -1;

        public ValueLookup(Stream input)
        {
            bitReader = new BitReader(input);
        }

        /// <summary>
        /// Fills up to count bytes across block boundaries, returning fewer only after the stream
        /// has finished.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            if (count == 0 || finished)
            {
                return 0;
            }
            int total = 0;
            while (total < count)
            {
                // Headers are read until one is accepted or the final block has already been
                // consumed.
                while (blockType < 0 && !finished)
                {
                    finished = !ReadBlockHeader();
                }
                if (finished)
                {
                    break;
                }
                int read = ReadBlock(buffer, offset + total, count - total);
                if (read > 0)
                {
                    total += read;
                }
                else
                {
                    // Zero bytes means the current block is exhausted, so the next pass reads a
                    // new header.
                    blockType = -1;
                }
            }
            return total;
        }

        /// <summary>
        /// Returns false once the block flagged final is done, which ends the stream.
        /// </summary>
        private bool ReadBlockHeader()
        {
            if (finalBlock)
            {
                return false;
            }
            // A header is one final-flag bit followed by a four-bit block type.
            finalBlock = bitReader.ReadBits(1) > 0;
            blockType = bitReader.ReadBits(4);
            if (blockType == 2)
            {
                // Stored data begins on a byte boundary, so leftover bits are dropped before the
                // length.
                bitReader.AlignToByte();
                // The 16-bit stored length is kept XORed with 6347.
                storedRemaining = bitReader.ReadBits(16) ^ 6347;
                table = null;
                // blockEnded keeps the Huffman path idle for stored blocks.
                blockEnded = true;
            }
            else if (blockType == 13)
            {
                storedRemaining = 0;
                table = DeflateTables.FixedTable;
                blockEnded = false;
            }
            else if (blockType == 11)
            {
                HuffmanCode[] literalCodes;
                HuffmanCode[] distanceCodes;
                ReadDynamicCodes(bitReader, out literalCodes, out distanceCodes);
                storedRemaining = 0;
                table = DeflateTables.CreateTable(literalCodes, distanceCodes);
                blockEnded = false;
            }
            else
            {
                throw new InvalidDataException();
            }
            return true;
        }

        /// <summary>
        /// Returns the bytes produced; 0 means the current block has nothing left.
        /// </summary>
        private int ReadBlock(byte[] buffer, int offset, int count)
        {
            int start = offset;
            if (blockType == 2)
            {
                if (storedRemaining > 0)
                {
                    int chunk = Math.Min(count, storedRemaining);
                    bitReader.ReadBytes(buffer, offset, chunk);
                    // Stored bytes also enter the window so later matches can refer back to them.
                    window.Write(buffer, offset, chunk);
                    storedRemaining -= chunk;
                    count -= chunk;
                    offset += chunk;
                }
            }
            else if (!blockEnded)
            {
                // A match cut short by the previous call is finished before new symbols are
                // decoded.
                if (matchLength > 0)
                {
                    CopyMatch(buffer, ref offset, ref count);
                }
                if (count > 0)
                {
                    do
                    {
                        int symbol = DecodeSymbol(bitReader, table.LiteralTree);
                        // Symbol 256 ends the block, possibly leaving part of count unfilled.
                        blockEnded = symbol == 256;
                        if (blockEnded)
                        {
                            break;
                        }
                        if (symbol < 256)
                        {
                            buffer[offset++] = (byte)symbol;
                            window.WriteByte((byte)symbol);
                            count--;
                            continue;
                        }
                        if (symbol <= 285)
                        {
                            int length = ReadLength(bitReader, symbol);
                            int distance = ReadDistance(bitReader, table.DistanceTree);
                            // Distance must point inside both the window and the bytes already
                            // produced.
                            if (distance <= 0 || distance > window.WindowSize || distance > window.TotalWritten)
                            {
                                throw new InvalidDataException();
                            }
                            matchDistance = distance;
                            matchLength = length;
                            CopyMatch(buffer, ref offset, ref count);
                        }
                    } while (count > 0);
                }
            }
            return offset - start;
        }

        /// <summary>
        /// Copies min(matchLength, count) bytes and leaves the rest in matchLength for the next
        /// call. A distance shorter than the match repeats the last distance bytes: distance 3 and
        /// length 7 over "abc" give "abcabca".
        /// </summary>
        private void CopyMatch(byte[] buffer, ref int offset, ref int count)
        {
            int remaining = Math.Min(matchLength, count);
            byte[] history = window.GetLastBytes(matchDistance, Math.Min(remaining, matchDistance));
            count -= remaining;
            matchLength -= remaining;
            while (remaining > history.Length)
            {
                Array.Copy(history, 0, buffer, offset, history.Length);
                offset += history.Length;
                remaining -= history.Length;
                // Each repeat also goes into the window so the history stays consistent.
                window.Write(history, 0, history.Length);
            }
            Array.Copy(history, 0, buffer, offset, remaining);
            offset += remaining;
            window.Write(history, 0, remaining);
        }

        /// <summary>
        /// Returns false when the stream ends before count bytes are skipped; count &lt;= 0 returns
        /// true at once.
        /// </summary>
        public bool SkipBytes(int count)
        {
            byte[] buffer = new byte[1024];
            int read;
            while (count > 0 && (read = Read(buffer, 0, Math.Min(1024, count))) > 0)
            {
                count -= read;
            }
            return count <= 0;
        }

        /// <summary>
        /// Decodes and discards all output up to the end of the final block.
        /// </summary>
        public void DiscardRemaining()
        {
            byte[] buffer = new byte[1024];
            do
            {
            } while (Read(buffer, 0, 1024) > 0);
        }

        /// <summary>
        /// Walks one bit per level, 1 to Right and 0 to Left; a null branch means an invalid code.
        /// </summary>
        private static int DecodeSymbol(BitReader reader, TreeNode node)
        {
            while (node != null && !node.IsLeaf)
            {
                node = reader.ReadBits(1) > 0 ? node.Right : node.Left;
            }
            if (node == null)
            {
                throw new InvalidDataException();
            }
            return node.Value;
        }

        /// <summary>
        /// The length is the base from GetLengthBase plus extraBits raw bits.
        /// </summary>
        private static int ReadLength(BitReader reader, int symbol)
        {
            int baseLength;
            int extraBits;
            DeflateTables.GetLengthBase(symbol, out baseLength, out extraBits);
            if (extraBits > 0)
            {
                return baseLength + reader.ReadBits(extraBits);
            }
            return baseLength;
        }

        private static int ReadDistance(BitReader reader, TreeNode tree)
        {
            int symbol = DecodeSymbol(reader, tree);
            // Both tables are checked, so a bad symbol raises InvalidDataException instead of an
            // index error.
            if (symbol < 0 || symbol >= DeflateTables.DistanceBase.Length || symbol >= DeflateTables.DistanceExtraBits.Length)
            {
                throw new InvalidDataException();
            }
            int baseDistance = DeflateTables.DistanceBase[symbol];
            int extraBits = DeflateTables.DistanceExtraBits[symbol];
            if (extraBits <= 0)
            {
                return baseDistance;
            }
            int extra = reader.ReadBits(extraBits);
            return baseDistance + extra;
        }

        /// <summary>
        /// Header counts are 257-288 literal/length codes, 1-32 distance codes and 4-19 code-length
        /// codes.
        /// </summary>
        private void ReadDynamicCodes(BitReader reader, out HuffmanCode[] literalCodes, out HuffmanCode[] distanceCodes)
        {
            int literalCount = reader.ReadBits(5) + 257;
            int distanceCount = reader.ReadBits(5) + 1;
            int codeLengthCount = reader.ReadBits(4) + 4;
            int[] order = DeflateTables.CodeLengthOrder;
            int[] codeLengths = new int[19];
            for (int i = 0; i < codeLengthCount; i++)
            {
                // Code lengths arrive in CodeLengthOrder; entries that are not sent stay 0.
                codeLengths[order[i]] = reader.ReadBits(3);
            }
            TreeNode codeLengthTree = DeflateTables.BuildTree(DeflateTables.CreateCodes(codeLengths));
            // Literal and distance lengths are decoded as one run, so a repeat may cross the
            // boundary.
            int[] lengths = ReadCodeLengths(reader, codeLengthTree, literalCount + distanceCount);
            literalCodes = new HuffmanCode[literalCount];
            for (int i = 0; i < literalCount; i++)
            {
                literalCodes[i].Length = lengths[i];
            }
            DeflateTables.AssignCodes(literalCodes);
            distanceCodes = new HuffmanCode[distanceCount];
            for (int i = 0; i < distanceCount; i++)
            {
                distanceCodes[i].Length = lengths[i + literalCount];
            }
            DeflateTables.AssignCodes(distanceCodes);
        }

        /// <summary>
        /// Codes 0-15 are literal lengths; 16 repeats the previous length 3-6 times, 17 gives 3-10
        /// zeros and 18 gives 11-138 zeros.
        /// </summary>
        private static int[] ReadCodeLengths(BitReader reader, TreeNode tree, int count)
        {
            int[] lengths = new int[count];
            for (int i = 0; i < count; i++)
            {
                int symbol = DecodeSymbol(reader, tree);
                if (symbol < 16)
                {
                    lengths[i] = symbol;
                }
                else if (symbol == 16)
                {
                    int repeat = reader.ReadBits(2) + 3;
                    // A repeat needs an earlier length and must not run past count.
                    if (i == 0 || i + repeat > count)
                    {
                        throw new InvalidDataException();
                    }
                    for (int j = 0; j < repeat; j++)
                    {
                        lengths[i + j] = lengths[i - 1];
                    }
                    // Minus one because the loop's i++ covers one entry.
                    i += repeat - 1;
                }
                else if (symbol == 17)
                {
                    int zeros = reader.ReadBits(3) + 3;
                    if (i + zeros > count)
                    {
                        throw new InvalidDataException();
                    }
                    // Zeros need no writes because the array starts zeroed.
                    i += zeros - 1;
                }
                else if (symbol == 18)
                {
                    int zeros = reader.ReadBits(7) + 11;
                    if (i + zeros > count)
                    {
                        throw new InvalidDataException();
                    }
                    i += zeros - 1;
                }
            }
            return lengths;
        }
    }

    /// <summary>
    /// LSB-first reader: unread bits sit in bitBuffer from bitOffset up to bitCount.
    /// </summary>
    private sealed class BitReader
    {
        private uint bitBuffer;
        private int bitOffset;
        private int bitCount;
        private Stream stream;
        internal long BitsRead;

        internal BitReader(Stream input)
        {
            stream = input;
        }

        /// <summary>
        /// Bits come least significant first: after byte 0xB4, ReadBits(3) gives 4 and then
        /// ReadBits(2) gives 2.
        /// </summary>
        internal int ReadBits(int count)
        {
            BitsRead += count;
            for (int needed = count - (bitCount - bitOffset); needed > 0; needed -= 8)
            {
                // At end of input ReadByte returns -1, and the checked cast then throws
                // OverflowException.
                bitBuffer |= checked((uint)stream.ReadByte()) << bitCount;
                bitCount += 8;
            }
            int result = (int)(bitBuffer >> bitOffset) & ((1 << count) - 1);
            bitOffset += count;
            if (bitCount == bitOffset)
            {
                bitCount = bitOffset = 0;
                bitBuffer = 0u;
                return result;
            }
            // Shifting out consumed bits keeps the unread ones at bit 0 so later bytes still fit
            // in the uint.
            if (bitOffset >= 8)
            {
                bitBuffer >>= bitOffset;
                bitCount -= bitOffset;
                bitOffset = 0;
            }
            return result;
        }

        /// <summary>
        /// Drops the rest of the current byte and still counts those bits in BitsRead.
        /// </summary>
        internal void AlignToByte()
        {
            if (bitCount != bitOffset)
            {
                BitsRead += bitCount - bitOffset;
            }
            bitCount = bitOffset = 0;
            bitBuffer = 0u;
        }

        /// <summary>
        /// Reads straight from the stream, bypassing bitBuffer, so it must follow AlignToByte.
        /// </summary>
        internal void ReadBytes(byte[] buffer, int offset, int count)
        {
            // A short read is filled up; the end of input throws EndOfStreamException.
            stream.ReadExactly(buffer, offset, count);
            BitsRead += count << 3;
        }
    }

    /// <summary>
    /// Circular history of the last WindowSize output bytes; position is the next write slot.
    /// </summary>
    private sealed class OutputWindow
    {
        private byte[] buffer;
        private int position;
        internal int WindowSize;
        internal long TotalWritten;

        internal OutputWindow(int size)
        {
            WindowSize = size;
            buffer = new byte[size];
        }

        internal void WriteByte(byte value)
        {
            buffer[position++] = value;
            if (position >= WindowSize)
            {
                position = 0;
            }
            TotalWritten++;
        }

        internal void Write(byte[] data, int offset, int count)
        {
            TotalWritten += count;
            // Data longer than the window keeps only its last WindowSize bytes.
            if (count >= WindowSize)
            {
                Array.Copy(data, offset + count - WindowSize, buffer, 0, WindowSize);
                position = 0;
                return;
            }
            // Wraps at the end: position 32760 with 20 bytes writes 9 at the end and 11 at the
            // start, leaving position 11.
            if (position + count > WindowSize)
            {
                int firstPart = WindowSize - position;
                int secondPart = position + count - WindowSize;
                Array.Copy(data, offset, buffer, position, firstPart);
                Array.Copy(data, offset + firstPart, buffer, 0, secondPart);
                position = secondPart;
                return;
            }
            Array.Copy(data, offset, buffer, position, count);
            position += count;
            if (position == WindowSize)
            {
                position = 0;
            }
        }

        /// <summary>
        /// Returns count bytes starting distance bytes before position. With position 5, distance 8
        /// and count 8, three bytes come from the end and five from the start.
        /// </summary>
        internal byte[] GetLastBytes(int distance, int count)
        {
            byte[] result = new byte[count];
            if (position >= distance)
            {
                Array.Copy(buffer, position - distance, result, 0, count);
                return result;
            }
            int tail = distance - position;
            if (tail < count)
            {
                Array.Copy(buffer, WindowSize - tail, result, 0, tail);
                Array.Copy(buffer, 0, result, tail, count - tail);
                return result;
            }
            Array.Copy(buffer, WindowSize - tail, result, 0, count);
            return result;
        }
    }
}
