/*
 * Feeds Inflater.Decompress hand-built blocks and compares its output with the original bytes. The
 * blocks with codes come from DeflateStream and are then given a new header by VariantBlock,
 * because the Inflater reads a three-bit block type after the final bit where deflate has two
 * bits. The stored block is built by hand.
 */
namespace FeatureGenerics.Tests
{
    using System;
    using System.Collections;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Text;

    using Xunit;

    public class InflaterTests
    {
        private static byte[] Inflate(byte[] compressed) => Inflate(new MemoryStream(compressed));

        private static byte[] Inflate(Stream input)
        {
            var output = new MemoryStream();
            Inflater.Decompress(input, output);
            return output.ToArray();
        }

        /// <summary>
        /// Deflates <paramref name="data" /> into one standard block of <paramref name="standardType" />
        /// and rewrites its header to the Inflater's: the final bit, then a 3-bit <paramref name="variantType" />.
        /// </summary>
        private static byte[] VariantBlock(byte[] data, CompressionLevel level, int standardType, int variantType)
        {
            var deflated = new MemoryStream();
            using (var deflate = new DeflateStream(deflated, level))
            {
                deflate.Write(data, 0, data.Length);
            }

            // BitArray numbers bits from the least significant bit of each byte, which is the
            // order deflate packs its header bits. So bits[0] is the final flag and bits[1] and
            // bits[2] hold the standard type.
            var bits = new BitArray(deflated.ToArray()).Cast<bool>().ToList();
            Assert.True(bits[0]);
            Assert.Equal(standardType, (bits[1] ? 1 : 0) | (bits[2] ? 2 : 0));
            // Replacing two bits with three shifts everything after them by one bit.
            bits.RemoveRange(1, 2);
            bits.InsertRange(1, new[] { (variantType & 1) > 0, (variantType & 2) > 0, (variantType & 4) > 0 });

            // The byte count rounds up so the last partial byte is kept; for example, 17 bits give
            // 3 bytes.
            var bytes = new byte[(bits.Count + 7) / 8];
            new BitArray(bits.ToArray()).CopyTo(bytes, 0);
            return bytes;
        }

        [Fact]
        public void StoredBlock()
        {
            var data = Encoding.ASCII.GetBytes("stored bytes");
            // The length is stored XORed with 52856, low byte first; for the 12 bytes here that is
            // 52852.
            var length = data.Length ^ 52856;
            // First byte: the final bit is 1 and type 4 sits in the next three bits, so 1 | 8 = 9.
            var block = new byte[] { 1 | (4 << 1), (byte)length, (byte)(length >> 8) }.Concat(data).ToArray();

            Assert.Equal(data, Inflate(block));
            // Reading one byte per call checks that the Inflater collects the header and the data
            // across short reads.
            Assert.Equal(data, Inflate(new TrickleStream(block)));
        }

        /// <summary>
        /// A stream whose reads give one byte at a time, as a network stream may.
        /// </summary>
        private class TrickleStream : MemoryStream
        {
            public TrickleStream(byte[] bytes)
                : base(bytes)
            {
            }

            public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, Math.Min(count, 1));

            public override int Read(Span<byte> buffer) => base.Read(buffer.Slice(0, Math.Min(buffer.Length, 1)));
        }

        [Fact]
        public void FixedCodeBlock()
        {
            var data = Encoding.ASCII.GetBytes("hello hello hello hello");

            // VariantBlock asserts that DeflateStream wrote a type 1 block, then rewrites it as
            // type 5.
            Assert.Equal(data, Inflate(VariantBlock(data, CompressionLevel.Optimal, 1, 5)));
        }

        [Fact]
        public void DynamicCodeBlock()
        {
            var data = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Range(0, 200).Select(i => "the quick brown fox " + (i % 7))));

            // The long, repetitive text gives a type 2 block, asserted in VariantBlock, which is
            // then rewritten as type 3.
            Assert.Equal(data, Inflate(VariantBlock(data, CompressionLevel.SmallestSize, 2, 3)));
        }
    }
}
