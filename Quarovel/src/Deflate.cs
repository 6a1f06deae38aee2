/*
 * IntBuffer is a growable int list whose backing array starts at 16 slots and doubles when full,
 * and Add returns the index of the new item. HuffmanNode and HuffmanTrees form bit-by-bit decoding
 * trees, with Left for a 0 bit and Right for a 1 bit.
 */
using System;

internal class IntBuffer
{
	private int[] items;

	private int count;

	public int Count
	{
		get
		{
			return count;
		}
	}

	public int this[int index]
	{
		get
		{
			return items[index];
		}
	}

	public IntBuffer()
	{
		items = new int[16];
	}

	public int Add(int value)
	{
		if (count == items.Length)
		{
			int[] grown = new int[count * 2];
			Array.Copy(items, 0, grown, 0, count);
			items = grown;
		}
		items[count] = value;
		return count++;
	}

	public int[] ToArray()
	{
		int[] result = new int[count];
		Array.Copy(items, 0, result, 0, count);
		return result;
	}
}

internal sealed class HuffmanNode
{
	internal bool IsLeaf;

	internal ushort Symbol;

	internal HuffmanNode Left;

	internal HuffmanNode Right;
}

internal sealed class HuffmanTrees
{
	internal HuffmanNode Literals;

	internal HuffmanNode Distances;
}
