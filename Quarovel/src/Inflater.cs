/*
 * Provides DEFLATE (RFC 1951) coding tables and Huffman helpers. The static constructor fills the
 * length and distance tables and the fixed codes, then builds decoding trees from them.
 * Frequencies become length-limited code lengths through package-merge, and lengths become
 * canonical codes. Codes become bit trees whose leaves hold symbol indices. RunLengthEncode packs
 * a list of lengths into the code-length alphabet.
 */
using System;

internal sealed class Inflater
{
	internal static HuffmanCode[] FixedLiteralSymbols;

	internal static HuffmanCode[] FixedDistanceSymbols;

	internal static HuffmanTrees FixedTrees;

	internal static readonly int[] CodeLengthOrder;

	internal static readonly int[] LengthBases;

	internal static readonly int[] LengthExtraBits;

	internal static readonly int[] DistanceBases;

	internal static readonly int[] DistanceExtraBits;

	static Inflater()
	{
		FixedLiteralSymbols = new HuffmanCode[288];
		FixedDistanceSymbols = new HuffmanCode[32];
		CodeLengthOrder = new int[]
		{
			16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15
		};
		LengthBases = new int[]
		{
			3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17, 19, 23, 27, 31,
			35, 43, 51, 59, 67, 83, 99, 115, 131, 163, 195, 227, 258
		};
		// Indices 0–7 and 28 stay 0, and each later group of four gets one more bit, so 8–11 get 1
		// and 24–27 get 5.
		LengthExtraBits = new int[29];
		int lengthExtra = 0;
		for (int i = 8; i < 28; i++)
		{
			if (i % 4 == 0)
			{
				lengthExtra++;
			}
			LengthExtraBits[i] = lengthExtra;
		}
		DistanceBases = new int[]
		{
			1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193,
			257, 385, 513, 769, 1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577
		};
		DistanceExtraBits = new int[30];
		int distanceExtra = 0;
		for (int i = 4; i < 30; i++)
		{
			if (i % 2 == 0)
			{
				distanceExtra++;
			}
			DistanceExtraBits[i] = distanceExtra;
		}
		// Fixed literal/length codes: 0–143 take 8-bit codes starting at 48, 144–255 take 9-bit
		// codes from 400, 256–279 take 7-bit codes from 0, and 280–287 take 8-bit codes from 192.
		for (int i = 0; i <= 143; i++)
		{
			FixedLiteralSymbols[i].Code = 48 + i;
			FixedLiteralSymbols[i].Length = 8;
		}
		for (int i = 144; i <= 255; i++)
		{
			FixedLiteralSymbols[i].Code = 400 + i - 144;
			FixedLiteralSymbols[i].Length = 9;
		}
		for (int i = 256; i <= 279; i++)
		{
			FixedLiteralSymbols[i].Code = i - 256;
			FixedLiteralSymbols[i].Length = 7;
		}
		for (int i = 280; i <= 287; i++)
		{
			FixedLiteralSymbols[i].Code = 192 + i - 280;
			FixedLiteralSymbols[i].Length = 8;
		}
		for (int i = 0; i <= 31; i++)
		{
			FixedDistanceSymbols[i].Code = i;
			FixedDistanceSymbols[i].Length = 5;
		}
		FixedTrees = BuildTrees(FixedLiteralSymbols, FixedDistanceSymbols);
	}

	/// <summary>
	/// Counts the bits needed to code the counted symbols with the given lengths, not counting
	/// extra bits, so lengths must be at least as long as counts.
	/// </summary>
	internal static int SumCodeProducts(int[] counts, int[] lengths)
	{
		int sum = 0;
		for (int i = 0; i < counts.Length; i++)
		{
			sum += counts[i] * lengths[i];
		}
		return sum;
	}

	internal static int SumLengthCost(int[] literalCounts, int[] distanceCounts)
	{
		int sum = 0;
		for (int i = 0; i < literalCounts.Length; i++)
		{
			sum += literalCounts[i] * FixedLiteralSymbols[i].Length;
		}
		for (int i = 0; i < distanceCounts.Length; i++)
		{
			sum += distanceCounts[i] * FixedDistanceSymbols[i].Length;
		}
		return sum;
	}

	internal static HuffmanCode[] CreateSymbols(int[] lengths)
	{
		HuffmanCode[] symbols = new HuffmanCode[lengths.Length];
		for (int i = 0; i < lengths.Length; i++)
		{
			symbols[i].Length = lengths[i];
		}
		AssignCanonicalCodes(symbols);
		return symbols;
	}

	/// <summary>
	/// For each length, the first code is (first code + count of the previous length) &lt;&lt; 1,
	/// and symbols of equal length take consecutive codes in index order. Zero lengths are not
	/// counted and keep their Code. Example with lengths {2,1,3,3}: the first codes are 0, 2 and 6,
	/// so symbol 1 gets 0, symbol 0 gets 10, and symbols 2 and 3 get 110 and 111.
	/// </summary>
	internal static void AssignCanonicalCodes(HuffmanCode[] symbols)
	{
		int maxLength = symbols[0].Length;
		for (int i = 1; i < symbols.Length; i++)
		{
			if (maxLength < symbols[i].Length)
			{
				maxLength = symbols[i].Length;
			}
		}
		int[] lengthCounts = new int[maxLength + 1];
		for (int i = 0; i < symbols.Length; i++)
		{
			lengthCounts[symbols[i].Length]++;
		}
		int[] nextCodes = new int[maxLength + 1];
		int code = 0;
		lengthCounts[0] = 0;
		for (int bits = 1; bits <= maxLength; bits++)
		{
			code = code + lengthCounts[bits - 1] << 1;
			nextCodes[bits] = code;
		}
		for (int i = 0; i < symbols.Length; i++)
		{
			int length = symbols[i].Length;
			if (length != 0)
			{
				symbols[i].Code = nextCodes[length];
				nextCodes[length]++;
			}
		}
	}

	internal static HuffmanTrees BuildTrees(HuffmanCode[] literals, HuffmanCode[] distances)
	{
		return new HuffmanTrees
		{
			Literals = BuildHuffmanTree(literals),
			Distances = BuildHuffmanTree(distances)
		};
	}

	internal static HuffmanNode BuildHuffmanTree(HuffmanCode[] symbols)
	{
		Inflater.SymbolCode[] used = new Inflater.SymbolCode[symbols.Length];
		int usedCount = 0;
		for (int i = 0; i < symbols.Length; i++)
		{
			if (symbols[i].Length > 0)
			{
				Inflater.SymbolCode entry = default(Inflater.SymbolCode);
				entry.Symbol = symbols[i];
				entry.Code = (ushort)i;
				used[usedCount++] = entry;
			}
		}
		return BuildNode(used, usedCount, 0, 0);
	}

	/// <summary>
	/// Splits the entries by their bit at this depth, read from the most significant end of each
	/// code: a 0 goes Left and a 1 goes Right. An entry whose whole code equals prefix makes this
	/// node a leaf and stops the splitting. With no entries, the node is an empty non-leaf.
	/// </summary>
	private static HuffmanNode BuildNode(Inflater.SymbolCode[] entries, int count, int prefix, int depth)
	{
		Inflater.SymbolCode[] zeros = new Inflater.SymbolCode[count];
		Inflater.SymbolCode[] ones = new Inflater.SymbolCode[count];
		HuffmanNode node = new HuffmanNode();
		node.IsLeaf = false;
		int oneCount = 0;
		int zeroCount = 0;
		for (int i = 0; i < count; i++)
		{
			Inflater.SymbolCode entry = entries[i];
			if (entry.Symbol.Length == depth && entry.Symbol.Code == prefix)
			{
				node.IsLeaf = true;
				node.Symbol = entry.Code;
				continue;
			}
			// Parses as (Code >> (Length - depth - 1)) & 1, so code 110 of length 3 at depth 1
			// gives 1.
			if ((entry.Symbol.Code >> entry.Symbol.Length - depth - 1 & 1) != 0)
			{
				ones[oneCount++] = entry;
			}
			else
			{
				zeros[zeroCount++] = entry;
			}
		}
		if (!node.IsLeaf)
		{
			if (zeroCount > 0)
			{
				node.Left = BuildNode(zeros, zeroCount, prefix << 1, depth + 1);
			}
			if (oneCount > 0)
			{
				node.Right = BuildNode(ones, oneCount, prefix << 1 | 1, depth + 1);
			}
		}
		return node;
	}

	internal static void GetLengthInfo(int symbol, out int baseLength, out int extraBits)
	{
		baseLength = LengthBases[symbol - 257];
		extraBits = LengthExtraBits[symbol - 257];
	}

	/// <summary>
	/// When BinarySearch misses, it returns the complement of the first larger base, so subtracting
	/// one picks the largest base not above length. Example: 12 gives index 8, which is symbol 265
	/// with extra value 1 in 1 bit. Exactly 258 gives symbol 285 with no extra bits. Expects a
	/// length from 3 to 258.
	/// </summary>
	internal static void SplitLength(int length, out int symbol, out int extraValue, out int extraBits)
	{
		int index = Array.BinarySearch<int>(LengthBases, length);
		if (index < 0)
		{
			index = ~index - 1;
		}
		symbol = index + 257;
		extraValue = length - LengthBases[index];
		extraBits = LengthExtraBits[index];
	}

	internal static void SplitDistance(int distance, out int symbol, out int extraValue, out int extraBits)
	{
		int index = Array.BinarySearch<int>(DistanceBases, distance);
		if (index < 0)
		{
			index = ~index - 1;
		}
		symbol = index;
		extraValue = distance - DistanceBases[index];
		extraBits = DistanceExtraBits[index];
	}

	internal static int[] CreateCodeLengths(int[] frequencies, int maxLength)
	{
		return Inflater.LengthLimiter.BuildHuffmanCodes(frequencies, maxLength);
	}

	internal static int[] CreateDefaultCodeLengths(int[] frequencies)
	{
		return Inflater.LengthLimiter.BuildHuffmanCodes(frequencies, 15);
	}

	internal static int GetRepeatExtraBits(int symbol)
	{
		switch (symbol)
		{
		case 16:
			return 2;
		case 17:
			return 3;
		case 18:
			return 7;
		default:
			return 0;
		}
	}

	/// <summary>
	/// Encodes lengths[offset..offset+count) in the code-length alphabet. Each 16, 17 or 18 is
	/// written followed by its extra value as a separate element, and GetRepeatExtraBits gives the
	/// bit width of those values.
	/// </summary>
	internal static int[] RunLengthEncode(int[] lengths, int offset, int count)
	{
		IntBuffer output = new IntBuffer();
		int position = 0;
		while (position < count)
		{
			if (lengths[offset + position] == 0)
			{
				int run = 0;
				do
				{
					run++;
				}
				while (position + run < count && run < 138 && lengths[offset + position + run] == 0);
				// Zero runs of 1–2 stay plain zeros, runs of 3–10 become 17 with run-3, and runs
				// of 11–138 become 18 with run-11. Longer runs are split at 138, and 20 zeros
				// become 18, 9.
				if (run < 3)
				{
					if (run >= 1)
					{
						output.Add(0);
					}
					if (run >= 2)
					{
						output.Add(0);
					}
				}
				else if (run < 11)
				{
					output.Add(17);
					output.Add(run - 3);
				}
				else
				{
					output.Add(18);
					output.Add(run - 11);
				}
				position += run;
			}
			else
			{
				// A nonzero length is written once, then 3–6 following copies become 16 with
				// repeat-3. Fewer copies are written on later passes, so 7,7,7 stays three plain
				// 7s while five 5s become 5, 16, 1.
				int value = lengths[offset + position++];
				output.Add(value);
				int repeat = 0;
				while (position + repeat < count && repeat < 6 && lengths[offset + position + repeat] == value)
				{
					repeat++;
				}
				if (repeat >= 3)
				{
					output.Add(16);
					output.Add(repeat - 3);
					position += repeat;
				}
			}
		}
		return output.ToArray();
	}

	private sealed class LengthLimiter
	{
		/// <summary>
		/// Sorts the frequencies in ascending order while carrying their symbol indices and drops
		/// the zeros. Each computed length is written back at its symbol's index. Unused symbols
		/// get 0, and a single used symbol gets length 1.
		/// </summary>
		internal static int[] BuildHuffmanCodes(int[] frequencies, int maxLength)
		{
			int[] order = new int[frequencies.Length];
			int[] sorted = new int[frequencies.Length];
			for (int i = 0; i < order.Length; i++)
			{
				order[i] = i;
			}
			Array.Copy(frequencies, sorted, frequencies.Length);
			Array.Sort<int, int>(sorted, order);
			int firstUsed = 0;
			while (firstUsed < sorted.Length && sorted[firstUsed] == 0)
			{
				firstUsed++;
			}
			int[] used = new int[sorted.Length - firstUsed];
			Array.Copy(sorted, firstUsed, used, 0, used.Length);
			int[] usedLengths;
			if (used.Length == 0)
			{
				usedLengths = new int[0];
			}
			else if (used.Length == 1)
			{
				usedLengths = new int[] { 1 };
			}
			else
			{
				usedLengths = PackageMerge(used, maxLength);
			}
			int[] result = new int[frequencies.Length];
			for (int i = 0; i < usedLengths.Length; i++)
			{
				result[order[i + firstUsed]] = usedLengths[i];
			}
			return result;
		}

		/// <summary>
		/// weights arrive sorted ascending and positive. Each level pairs adjacent items of the
		/// level below into packages, dropping an odd leftover, and merges them with the weights.
		/// Needs n ≤ 2^maxLength.
		/// </summary>
		private static int[] PackageMerge(int[] weights, int maxLength)
		{
			int symbolCount = weights.Length;
			int[][] levels = new int[maxLength][];
			levels[0] = weights;
			int[] packages = new int[weights.Length / 2];
			for (int i = 0; i < packages.Length; i++)
			{
				packages[i] = weights[i * 2] + weights[i * 2 + 1];
			}
			for (int level = 1; level < maxLength; level++)
			{
				int[] merged = Merge(packages, weights);
				levels[level] = merged;
				packages = new int[merged.Length / 2];
				for (int i = 0; i < packages.Length; i++)
				{
					packages[i] = merged[i * 2] + merged[i * 2 + 1];
				}
			}
			// Walks down from the top level, taking the first 2(n-1) items there. Each symbol
			// taken adds 1 to that symbol's length, and each package taken brings two items from
			// the next level down. Example with weights {1,1,2} and maxLength 2: [1,1,2,2] gives
			// lengths 1,1,1 and one package, then [1,1] gives 2,2,1.
			int[] lengths = new int[symbolCount];
			int taken = symbolCount - 1;
			for (int level = maxLength - 1; level >= 0; level--)
			{
				int[] items = levels[level];
				int packageCount = 0;
				int symbol = 0;
				for (int i = 0; i < taken * 2; i++)
				{
					// Symbols are told apart from packages only by value and order. This relies on
					// Merge placing a weight before any package of equal value.
					if (symbol < weights.Length && weights[symbol] == items[i])
					{
						lengths[symbol]++;
						symbol++;
					}
					else
					{
						packageCount++;
					}
				}
				taken = packageCount;
			}
			return lengths;
		}

		private static int[] Merge(int[] first, int[] second)
		{
			int[] result = new int[first.Length + second.Length];
			int firstIndex = 0;
			int secondIndex = 0;
			int resultIndex = 0;
			while (firstIndex < first.Length && secondIndex < second.Length)
			{
				if (first[firstIndex] < second[secondIndex])
				{
					result[resultIndex++] = first[firstIndex++];
				}
				else
				{
					result[resultIndex++] = second[secondIndex++];
				}
			}
			while (firstIndex < first.Length)
			{
				result[resultIndex++] = first[firstIndex++];
			}
			while (secondIndex < second.Length)
			{
				result[resultIndex++] = second[secondIndex++];
			}
			return result;
		}
	}

	private struct SymbolCode
	{
		internal HuffmanCode Symbol;

		internal ushort Code;
	}
}
