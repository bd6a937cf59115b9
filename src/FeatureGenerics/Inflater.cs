/*
 * Decompresses a bit-packed stream of Huffman-coded and stored blocks into an output stream.
 * Decompress pumps InflaterState.Read, which takes block headers from a BitReader and then lets
 * InflateBlock emit stored bytes or decode literal and length/distance symbols. Every emitted byte
 * is also recorded in a circular OutputWindow, so back-references can be copied from recent
 * output. All decoding state lives in InflaterState, so a copy larger than the caller's buffer is
 * resumed on the next Read. IntList is a standalone growable int array helper.
 */
using System;
using System.IO;

/// <summary>
/// Growable int array that starts with capacity 16 and doubles its backing array when full.
/// </summary>
internal class IntList
{
	private int[] items;
	private int count;

	public int Count
	{
		get { return count; }
	}

	/// <summary>
	/// Reads the backing array directly, so only indices below Count hold added values.
	/// </summary>
	public int this[int index]
	{
		get { return items[index]; }
	}

	public IntList()
	{
		items = new int[16];
	}

	/// <summary>
	/// Returns the index the value was stored at; the 17th Add, for example, grows the array from
	/// 16 to 32 slots and returns 16.
	/// </summary>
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

internal struct HuffmanCode
{
	public int Length;
	public int Code;
}

/// <summary>
/// Binary decoding tree node: a 0 bit follows ZeroChild, a 1 bit follows OneChild, and a leaf holds
/// the decoded Symbol.
/// </summary>
internal sealed class HuffmanNode
{
	internal bool IsLeaf;
	internal ushort Symbol;
	internal HuffmanNode ZeroChild;
	internal HuffmanNode OneChild;
}

internal sealed class HuffmanTrees
{
	internal HuffmanNode LiteralTree;
	internal HuffmanNode DistanceTree;
}

internal sealed class Inflater
{
	/// <summary>
	/// Copies the decompressed data to output in chunks of up to 4096 bytes until Read reports no
	/// more data.
	/// </summary>
	public static void Decompress(Stream input, Stream output)
	{
		byte[] buffer = new byte[4096];
		InflaterState state = new InflaterState(input);
		int read;
		while ((read = state.Read(buffer, 0, buffer.Length)) > 0)
		{
			output.Write(buffer, 0, read);
		}
	}

	/// <summary>
	/// Holds all decoding progress between Read calls: the current block, a pending back-reference
	/// copy and the output history.
	/// </summary>
	public sealed class InflaterState
	{
		private BitReader bits;
		private HuffmanTrees trees;
		private bool isFinalBlock;
		/// <summary>
		/// Bytes still to copy from the current stored block.
		/// </summary>
		private int storedRemaining;
		private long blockStart;
		private long blockEnd;
		private bool finished;
		/// <summary>
		/// Bytes of the current back-reference not yet copied because the caller's buffer filled
		/// up.
		/// </summary>
		private int pendingLength;
		/// <summary>
		/// Set once a coded block's end symbol (256) is read, and preset for stored blocks so the
		/// coded branch is skipped.
		/// </summary>
		private bool endOfBlock;
		private OutputWindow window = new OutputWindow(32769);
		/// <summary>
		/// A value of -1 means no block is active and the next header must be read first.
		/// </summary>
		private int blockType = -1;
		private int pendingDistance = -1;

		public InflaterState(Stream input)
		{
			bits = new BitReader(input);
		}

		/// <summary>
		/// Fills up to count bytes and returns how many were produced; 0 means the final block has
		/// been fully consumed.
		/// </summary>
		public int Read(byte[] buffer, int offset, int count)
		{
			if (count == 0)
				return 0;
			if (finished)
				return 0;

			int total = 0;
			while (total < count)
			{
				// ReadBlockHeader returns false only after the final block was already started,
				// which ends decoding for good.
				while (blockType < 0 && !finished)
				{
					finished = !ReadBlockHeader();
				}
				if (finished)
					break;

				int read = InflateBlock(buffer, offset + total, count - total);
				// A block that yields nothing is exhausted, so blockType is cleared to force
				// reading the next header.
				if (read > 0)
					total += read;
				else
					blockType = -1;
			}
			return total;
		}

		/// <summary>
		/// Reads the final-block flag (1 bit) and the block type (3 bits), then prepares the state
		/// for that type: type 4 is stored data, 5 uses the fixed trees and 3 reads its own trees
		/// from the stream.
		/// </summary>
		private bool ReadBlockHeader()
		{
			if (isFinalBlock)
				return false;

			blockStart = bits.Position;
			isFinalBlock = bits.ReadBits(1) > 0;
			blockType = bits.ReadBits(3);

			if (blockType == 4)
			{
				// Stored data starts on a byte boundary, and after the 16-bit length read the bit
				// buffer is empty, so ReadRaw can read the stream directly.
				bits.AlignToByte();
				// The 16-bit field is combined with a fixed mask to give the stored byte count.
				storedRemaining = bits.ReadBits(16) ^ 52856;
				trees = null;
				endOfBlock = true;
			}
			else if (blockType == 5)
			{
				storedRemaining = 0;
				trees = DeflateTables.FixedTrees;
				endOfBlock = false;
			}
			else if (blockType == 3)
			{
				HuffmanCode[] literalCodes;
				HuffmanCode[] distanceCodes;
				ReadDynamicCodes(bits, out literalCodes, out distanceCodes);
				storedRemaining = 0;
				trees = DeflateTables.BuildTrees(literalCodes, distanceCodes);
				endOfBlock = false;
			}

			blockEnd = bits.Position;
			return true;
		}

		/// <summary>
		/// Returns the number of bytes written into buffer from offset; a result of 0 tells Read
		/// that this block is finished.
		/// </summary>
		private int InflateBlock(byte[] buffer, int offset, int count)
		{
			int start = offset;

			if (blockType == 4)
			{
				if (storedRemaining > 0)
				{
					int chunk = Math.Min(count, storedRemaining);
					bits.ReadRaw(buffer, offset, chunk);
					window.Write(buffer, offset, chunk);
					storedRemaining -= chunk;
					count -= chunk;
					offset += chunk;
				}
			}
			else if (!endOfBlock)
			{
				// A copy interrupted by a full buffer in the previous call is finished before new
				// symbols are decoded.
				if (pendingLength > 0)
					CopyPending(buffer, ref offset, ref count);

				while (count > 0)
				{
					int symbol = DecodeSymbol(bits, trees.LiteralTree);
					endOfBlock = symbol == 256;
					if (endOfBlock)
						break;

					if (symbol < 256)
					{
						buffer[offset++] = (byte)symbol;
						window.WriteByte((byte)symbol);
						count--;
					}
					else if (symbol <= 285)
					{
						int length = ReadLength(bits, symbol);
						int distance = ReadDistance(bits, trees.DistanceTree);
						// A distance must point inside both the window and the output produced so
						// far; for example, distance 5 after only 3 bytes of output is rejected.
						if (distance <= 0 || distance >= window.Size || distance > window.TotalWritten)
							throw new InvalidDataException("Invalid back-reference distance.");
						pendingDistance = distance;
						pendingLength = length;
						CopyPending(buffer, ref offset, ref count);
					}
				}
			}

			blockEnd = bits.Position;
			return offset - start;
		}

		/// <summary>
		/// Copies up to count bytes of the pending back-reference and keeps the rest in
		/// pendingLength. When the length exceeds the distance, only distance bytes of history
		/// exist, and they are repeated. Example: distance 1 and length 4 with room 10 gives a
		/// 1-byte history written 4 times, each time also appended to the window.
		/// </summary>
		private void CopyPending(byte[] buffer, ref int offset, ref int count)
		{
			int length = Math.Min(pendingLength, count);
			byte[] history = window.CopyFromHistory(pendingDistance, Math.Min(length, pendingDistance));
			count -= length;
			pendingLength -= length;

			// Each pass appends to the window, so a later resumed copy with the same distance
			// continues from the right place.
			while (length > history.Length)
			{
				Array.Copy(history, 0, buffer, offset, history.Length);
				offset += history.Length;
				length -= history.Length;
				window.Write(history, 0, history.Length);
			}

			Array.Copy(history, 0, buffer, offset, length);
			offset += length;
			window.Write(history, 0, length);
		}

		/// <summary>
		/// Discards up to count bytes and returns true only if all of them were available.
		/// </summary>
		public bool Skip(int count)
		{
			byte[] buffer = new byte[1024];
			int read;
			while (count > 0 && (read = Read(buffer, 0, Math.Min(buffer.Length, count))) > 0)
			{
				count -= read;
			}
			return count <= 0;
		}

		public void Drain()
		{
			byte[] buffer = new byte[1024];
			while (Read(buffer, 0, buffer.Length) > 0)
			{
			}
		}

		/// <summary>
		/// Walks the tree one bit per level from the root; a missing child means the bits match no
		/// code.
		/// </summary>
		private static int DecodeSymbol(BitReader reader, HuffmanNode node)
		{
			while (node != null && !node.IsLeaf)
			{
				int bit = reader.ReadBits(1);
				node = bit > 0 ? node.OneChild : node.ZeroChild;
			}
			if (node == null)
				throw new InvalidDataException("Invalid Huffman code.");
			return node.Symbol;
		}

		/// <summary>
		/// A length is the table base for the symbol plus its extra bits, read as an unsigned
		/// number.
		/// </summary>
		private static int ReadLength(BitReader reader, int symbol)
		{
			int baseLength;
			int extraBits;
			DeflateTables.GetLengthBase(symbol, out baseLength, out extraBits);
			if (extraBits > 0)
				return baseLength + reader.ReadBits(extraBits);
			return baseLength;
		}

		private static int ReadDistance(BitReader reader, HuffmanNode tree)
		{
			int symbol = DecodeSymbol(reader, tree);
			// Symbols beyond either distance table cannot be looked up, so they are rejected.
			if (symbol >= DeflateTables.DistanceBase.Length || symbol >= DeflateTables.DistanceExtraBits.Length)
				throw new InvalidDataException("Invalid distance symbol.");
			int baseDistance = DeflateTables.DistanceBase[symbol];
			int extraBits = DeflateTables.DistanceExtraBits[symbol];
			if (extraBits <= 0)
				return baseDistance;
			return baseDistance + reader.ReadBits(extraBits);
		}

		/// <summary>
		/// Reads the literal count (5 bits + 257), distance count (5 bits + 1) and code-length
		/// count (4 bits + 4). It then reads the code-length code, which gives the lengths of both
		/// main codes, and builds codes from those lengths. Each entry's Code field receives its
		/// length before AssignCodes runs.
		/// </summary>
		private void ReadDynamicCodes(BitReader reader, out HuffmanCode[] literalCodes, out HuffmanCode[] distanceCodes)
		{
			int literalCount = reader.ReadBits(5) + 257;
			int distanceCount = reader.ReadBits(5) + 1;
			int codeLengthCount = reader.ReadBits(4) + 4;
			int[] order = DeflateTables.CodeLengthOrder;
			int[] codeLengths = new int[order.Length];

			// The code-length code's lengths arrive in CodeLengthOrder, 3 bits each; entries not
			// sent stay 0.
			for (int i = 0; i < codeLengthCount; i++)
			{
				codeLengths[order[i]] = reader.ReadBits(3);
			}

			HuffmanNode codeLengthTree = DeflateTables.BuildTree(DeflateTables.CreateCodes(codeLengths));
			// Literal and distance lengths are read as one sequence, so a repeat may run from the
			// literal part into the distance part.
			int[] lengths = ReadCodeLengths(reader, codeLengthTree, literalCount + distanceCount);

			literalCodes = new HuffmanCode[literalCount];
			for (int i = 0; i < literalCount; i++)
			{
				literalCodes[i].Code = lengths[i];
			}
			DeflateTables.AssignCodes(literalCodes);

			distanceCodes = new HuffmanCode[distanceCount];
			for (int i = 0; i < distanceCount; i++)
			{
				distanceCodes[i].Code = lengths[i + literalCount];
			}
			DeflateTables.AssignCodes(distanceCodes);
		}

		/// <summary>
		/// Symbols 0-15 are lengths, 16 repeats the previous length 3-6 times, and 17 or 18 skip
		/// 3-10 or 11-138 entries, which stay 0. Example: symbol 16 with extra bits 01 copies the
		/// previous length into 4 slots. A run that would pass count is rejected, as is a 16 with
		/// no previous length.
		/// </summary>
		private static int[] ReadCodeLengths(BitReader reader, HuffmanNode tree, int count)
		{
			int[] lengths = new int[count];
			int index = 0;

			while (index < count)
			{
				int symbol = DecodeSymbol(reader, tree);
				if (symbol < 16)
				{
					lengths[index] = symbol;
				}
				else if (symbol == 16)
				{
					int repeat = reader.ReadBits(2) + 3;
					if (index == 0 || index + repeat > count)
						throw new InvalidDataException("Invalid code length repeat.");
					for (int i = 0; i < repeat; i++)
					{
						lengths[index + i] = lengths[index - 1];
					}
					// One less than the run, because the index++ below accounts for the last slot.
					index += repeat - 1;
				}
				else if (symbol == 17)
				{
					int zeros = reader.ReadBits(3) + 3;
					if (index + zeros > count)
						throw new InvalidDataException("Invalid code length repeat.");
					index += zeros - 1;
				}
				else if (symbol == 18)
				{
					int zeros = reader.ReadBits(7) + 11;
					if (index + zeros > count)
						throw new InvalidDataException("Invalid code length repeat.");
					index += zeros - 1;
				}
				index++;
			}
			return lengths;
		}
	}

	/// <summary>
	/// Reads bits least-significant first from a byte stream, keeping unconsumed bits in a 32-bit
	/// buffer.
	/// </summary>
	private sealed class BitReader
	{
		private uint buffer;
		private int consumed;
		private int available;
		private Stream stream;
		/// <summary>
		/// Counts bits read so far, including bits skipped by AlignToByte and raw bytes (8 bits
		/// each).
		/// </summary>
		internal long Position;

		internal BitReader(Stream stream)
		{
			this.stream = stream;
		}

		/// <summary>
		/// Loads whole bytes above the buffered bits until count bits are ready, then returns them
		/// masked. Example: with 3 bits buffered, reading 5 loads one byte at bit 3, returns the
		/// low 5 bits and leaves 6 buffered. Fewer than 8 unread bits remain buffered afterwards.
		/// </summary>
		internal int ReadBits(int count)
		{
			Position += count;
			int needed = count - (available - consumed);
			while (needed > 0)
			{
				// At end of stream ReadByte returns -1, and the checked conversion to uint then
				// throws OverflowException.
				buffer |= checked((uint)stream.ReadByte()) << available;
				available += 8;
				needed -= 8;
			}

			int result = (int)(buffer >> consumed) & ((1 << count) - 1);
			consumed += count;

			if (available == consumed)
			{
				available = consumed = 0;
				buffer = 0u;
				return result;
			}
			// Shifting out consumed bits keeps room in the 32-bit buffer for the next bytes.
			if (consumed >= 8)
			{
				buffer >>= consumed;
				available -= consumed;
				consumed = 0;
			}
			return result;
		}

		/// <summary>
		/// Discards the buffered bits, which are fewer than 8 and finish the current byte, so the
		/// next read starts at the following stream byte.
		/// </summary>
		internal void AlignToByte()
		{
			if (available != consumed)
				Position += available - consumed;
			available = consumed = 0;
			buffer = 0u;
		}

		/// <summary>
		/// Bypasses the bit buffer, so it must follow AlignToByte with no bits buffered.
		/// ReadExactly throws if the stream ends first.
		/// </summary>
		internal void ReadRaw(byte[] target, int offset, int count)
		{
			stream.ReadExactly(target, offset, count);
			Position += count << 3;
		}
	}

	/// <summary>
	/// Circular history of the most recent output bytes; position is the next write slot and
	/// TotalWritten counts every byte ever written.
	/// </summary>
	private sealed class OutputWindow
	{
		private byte[] data;
		private int position;
		internal int Size;
		internal long TotalWritten;

		internal OutputWindow(int size)
		{
			Size = size;
			data = new byte[size];
		}

		internal void WriteByte(byte value)
		{
			data[position++] = value;
			if (position >= Size)
				position = 0;
			TotalWritten++;
		}

		internal void Write(byte[] source, int offset, int count)
		{
			TotalWritten += count;

			// Input at least as long as the window leaves only its last Size bytes, stored from
			// slot 0.
			if (count >= Size)
			{
				Array.Copy(source, offset + count - Size, data, 0, Size);
				position = 0;
				return;
			}

			if (position + count > Size)
			{
				int first = Size - position;
				int rest = position + count - Size;
				Array.Copy(source, offset, data, position, first);
				Array.Copy(source, offset + first, data, 0, rest);
				position = rest;
				return;
			}

			Array.Copy(source, offset, data, position, count);
			position += count;
			if (position == Size)
				position = 0;
		}

		/// <summary>
		/// Returns length bytes starting distance bytes before the write position, wrapping around
		/// the end. Example: with Size 32769, position 10, distance 30 and length 25, it copies 20
		/// bytes from slot 32749 and then 5 from slot 0.
		/// </summary>
		internal byte[] CopyFromHistory(int distance, int length)
		{
			byte[] result = new byte[length];

			if (position < distance)
			{
				int tail = distance - position;
				if (tail >= length)
				{
					Array.Copy(data, Size - tail, result, 0, length);
					return result;
				}
				Array.Copy(data, Size - tail, result, 0, tail);
				Array.Copy(data, 0, result, tail, length - tail);
				return result;
			}

			Array.Copy(data, position - distance, result, 0, length);
			return result;
		}
	}
}
