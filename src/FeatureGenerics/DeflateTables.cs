/*
 * Builds deflate's Huffman decoding trees: code lengths become canonical codes, and each code is
 * inserted bit by bit into a binary tree whose leaves hold the symbols. The fixed trees are built
 * once, in a static field initializer, through the same CreateCodes and BuildTrees path that
 * dynamic lengths can use. The tables give the base value and extra-bit count of each length and
 * distance symbol.
 */
using System;

/// <summary>
/// Deflate's standard tables and the canonical Huffman codes the Inflater decodes with.
/// Each tree is walked most-significant bit first, as the Inflater reads a code.
/// </summary>
internal static class DeflateTables
{
	/// <summary>
	/// The order in which a dynamic block header lists the code-length alphabet's lengths, with 16,
	/// 17, 18 and 0 first.
	/// </summary>
	public static readonly int[] CodeLengthOrder = { 16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15 };

	/// <summary>
	/// Indexed by distance symbol 0 to 29; symbol 4 has base 5 and 1 extra bit, so it covers
	/// distances 5 and 6.
	/// </summary>
	public static readonly int[] DistanceBase =
	{
		1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193,
		257, 385, 513, 769, 1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577
	};

	public static readonly int[] DistanceExtraBits =
	{
		0, 0, 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 12, 12, 13, 13
	};

	/// <summary>
	/// Indexed by length symbol minus 257; symbol 285 is the fixed length 258, with no extra bits.
	/// </summary>
	private static readonly int[] LengthBase =
	{
		3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17, 19, 23, 27, 31,
		35, 43, 51, 59, 67, 83, 99, 115, 131, 163, 195, 227, 258
	};

	private static readonly int[] LengthExtraBits =
	{
		0, 0, 0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 2, 2, 2, 2, 3, 3, 3, 3, 4, 4, 4, 4, 5, 5, 5, 5, 0
	};

	public static readonly HuffmanTrees FixedTrees = CreateFixedTrees();

	/// <summary>
	/// Base length and number of extra bits of the length symbols 257 to 285.
	/// </summary>
	public static void GetLengthBase(int symbol, out int baseLength, out int extraBits)
	{
		// Symbol 265 gives index 8, base 11 and 1 extra bit, which covers lengths 11 and 12;
		// symbols outside 257 to 285 fall outside the arrays.
		baseLength = LengthBase[symbol - 257];
		extraBits = LengthExtraBits[symbol - 257];
	}

	public static HuffmanCode[] CreateCodes(int[] lengths)
	{
		HuffmanCode[] codes = new HuffmanCode[lengths.Length];
		for (int i = 0; i < lengths.Length; i++)
		{
			// Code carries the bit length only until AssignCodes moves it into Length.
			codes[i].Code = lengths[i];
		}
		AssignCodes(codes);
		return codes;
	}

	/// <summary>
	/// On entry each Code holds its bit length; on return Length holds it and Code the canonical code.
	/// </summary>
	public static void AssignCodes(HuffmanCode[] codes)
	{
		int[] lengthCount = new int[16];
		for (int i = 0; i < codes.Length; i++)
		{
			codes[i].Length = codes[i].Code;
			lengthCount[codes[i].Length]++;
		}
		// Unused symbols were counted at length 0; clearing that count keeps them from shifting
		// the codes. Lengths must stay within 0 to 15 to index these arrays.
		lengthCount[0] = 0;

		int[] nextCode = new int[16];
		int code = 0;
		for (int bits = 1; bits < 16; bits++)
		{
			// Each length's first code follows on from the shorter length's codes, doubled.
			// Lengths 2, 1, 3, 3 give nextCode 0, 2 and 6 for lengths 1 to 3, so the symbols get
			// 10, 0, 110 and 111.
			code = (code + lengthCount[bits - 1]) << 1;
			nextCode[bits] = code;
		}

		for (int i = 0; i < codes.Length; i++)
		{
			// Codes of the same length increase in symbol order, which makes the code canonical.
			codes[i].Code = codes[i].Length > 0 ? nextCode[codes[i].Length]++ : 0;
		}
	}

	public static HuffmanNode BuildTree(HuffmanCode[] codes)
	{
		HuffmanNode root = new HuffmanNode();
		for (int symbol = 0; symbol < codes.Length; symbol++)
		{
			// A symbol with length 0 gets no leaf.
			if (codes[symbol].Length == 0)
				continue;

			HuffmanNode node = root;
			// Goes from the code's highest bit down, creating any missing node along the way.
			for (int bit = codes[symbol].Length - 1; bit >= 0; bit--)
			{
				if (((codes[symbol].Code >> bit) & 1) > 0)
					node = node.OneChild ?? (node.OneChild = new HuffmanNode());
				else
					node = node.ZeroChild ?? (node.ZeroChild = new HuffmanNode());
			}
			node.IsLeaf = true;
			node.Symbol = (ushort)symbol;
		}
		return root;
	}

	public static HuffmanTrees BuildTrees(HuffmanCode[] literalCodes, HuffmanCode[] distanceCodes)
	{
		HuffmanTrees trees = new HuffmanTrees();
		trees.LiteralTree = BuildTree(literalCodes);
		trees.DistanceTree = BuildTree(distanceCodes);
		return trees;
	}

	private static HuffmanTrees CreateFixedTrees()
	{
		int[] literalLengths = new int[288];
		for (int i = 0; i < literalLengths.Length; i++)
		{
			// Fixed literal/length bit lengths: 8 for 0 to 143, 9 for 144 to 255, 7 for 256 to
			// 279, and 8 for 280 to 287.
			literalLengths[i] = i < 144 ? 8 : i < 256 ? 9 : i < 280 ? 7 : 8;
		}

		int[] distanceLengths = new int[30];
		// All 30 fixed distance codes are 5 bits long.
		Array.Fill(distanceLengths, 5);

		return BuildTrees(CreateCodes(literalLengths), CreateCodes(distanceLengths));
	}
}
