/*
 * Reads and writes a seven-byte block header: the ASCII bytes 'Z' and 'V', a one-byte type, then a
 * 16-bit block length and a 16-bit uncompressed size, both big-endian. WriteToStream builds the
 * bytes through Create and copies them to a writer. ReadFromStream pulls up to MaxHeaderSize bytes
 * from a reader and hands them to Read, which checks the signature before filling the three
 * properties.
 */
using System;
using System.IO;
using System.Text;

namespace Compression
{
    public class LZ4Header
    {
        public static int MaxCompressSize = 65535;
        public static int MaxHeaderSize = 7;

        public int Type { get; private set; }
        public int BlockLen { get; private set; }
        public int UncompressedSize { get; private set; }

        public void Read(byte[] data, int offset)
        {
            // Only an empty array is rejected here; a wrong signature is caught by the next check.
            if (data.Length == 0)
            {
                throw new Exception("Block header has 0 size.");
            }

            if (!StartsWithZV(data, offset))
            {
                throw new Exception("Incorrect block header");
            }

            // Type is the single byte after the signature; Create always writes 1 there.
            Type = data[offset + 2];
            // On a little-endian machine, Create turns chunkSize 300 (0x012C) into the bytes 0x01,
            // 0x2C, and uint16 reads them back as (0x01 << 8) + 0x2C = 300.
            BlockLen = uint16(data, offset + 3);
            UncompressedSize = uint16(data, offset + 5);
        }

        public static bool StartsWithZV(byte[] data, int offset)
        {
            return data.Length >= 2 && data[offset] == (byte)'Z' && data[offset + 1] == (byte)'V';
        }

        private static byte[] Create(long uncompressedSize, long chunkSize)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryWriter writer = new BinaryWriter(stream, Encoding.ASCII);
                // With ASCII encoding, BinaryWriter writes each of these chars as a single byte.
                writer.Write('Z');
                writer.Write('V');
                writer.Write('\u0001');

                // sizes are stored big-endian
                byte[] bytes = BitConverter.GetBytes((ushort)chunkSize);
                Array.Reverse(bytes);
                writer.Write(bytes);

                bytes = BitConverter.GetBytes((ushort)uncompressedSize);
                Array.Reverse(bytes);
                writer.Write(bytes);

                writer.Flush();
                stream.Seek(0, SeekOrigin.Begin);
                return stream.ToArray();
            }
        }

        public static LZ4Header ReadFromStream(BinaryReader reader)
        {
            byte[] buffer = new byte[MaxHeaderSize];
            int bytesRead = reader.Read(buffer, 0, MaxHeaderSize);
            // Only a read of zero bytes, as at end of stream, returns null; a shorter read is
            // still parsed, and the unread buffer bytes stay zero.
            if (bytesRead <= 0)
            {
                return null;
            }

            LZ4Header header = new LZ4Header();
            header.Read(buffer, 0);
            return header;
        }

        public static void WriteToStream(long uncompressedSize, long chunkSize, BinaryWriter writer)
        {
            byte[] header = Create(uncompressedSize, chunkSize);
            writer.Write(header, 0, header.Length);
        }

        private int uint16(byte[] data, int offset)
        {
            return ((data[offset] & 0xff) << 8) + (data[offset + 1] & 0xff);
        }
    }
}
