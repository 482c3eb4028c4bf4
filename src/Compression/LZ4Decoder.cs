/*
 * Reads the block framing that LZ4Encoder writes. It repeatedly reads a header, then that many
 * payload bytes, decompresses the block and appends it to the output. The byte-array overload
 * collects the same output in memory.
 */
using System.IO;
using System.Linq;
using LZ4Sharp;

namespace Compression
{
    public class LZ4Decoder
    {
        public static void Decode(Stream input, Stream output)
        {
            ILZ4Decompressor decompressor = LZ4DecompressorFactory.CreateNew();
            var br = new BinaryReader(input);
            var bw = new BinaryWriter(output);
            while (true)
            {
                var header = LZ4Header.ReadFromStream(br);
                // A null header is the only way out of the loop, so it marks the end of the block
                // sequence.
                if (header == null)
                    break;
                var buf = new byte[header.BlockLen];
                br.Read(buf, 0, header.BlockLen);
                var decompressed = decompressor.Decompress(buf);
                bw.Write(decompressed);
            }
        }

        public static byte[] Decode(Stream input)
        {
            using (var mem = new MemoryStream())
            {
                Decode(input, mem);
                return mem.ToArray();
            }
        }
    }
}
