/*
 * Splits the input into chunks and compresses each one. For every chunk it writes a header with
 * the raw and compressed lengths, then the compressed bytes, which is the framing LZ4Decoder reads
 * back.
 */
using System.IO;
using LZ4Sharp;

namespace Compression
{
    public class LZ4Encoder
    {
        public static void Compress(Stream input, Stream output)
        {
            var buf = new byte[65535];
            var bw = new BinaryWriter(output);
            ILZ4Compressor compressor = LZ4CompressorFactory.CreateNew();
            var chunk = buf.Length;
            // Shrinks the chunk until its worst-case compressed size fits in 65535 bytes, so every
            // block written below stays within that bound.
            while (compressor.CalculateMaxCompressedLength(chunk) > buf.Length)
                chunk--;
            while (true)
            {
                var read = input.Read(buf, 0, chunk);
                if (read == 0)
                    break;
                var bufout = new byte[compressor.CalculateMaxCompressedLength(read)];
                var written = compressor.Compress(buf, 0, read, bufout, 0);
                LZ4Header.WriteToStream(read, written, bw);
                bw.Write(bufout, 0, written);
            }
        }

        public static void Compress(byte[] data, Stream output)
        {
            using (var mem = new MemoryStream(data))
            {
                Compress(mem, output);
            }
        }
    }
}
