/*
 * Compresses a whole file in memory and writes the result to the target path, then decodes the
 * written bytes and throws if they differ from the source. The target file is already written when
 * that check fails.
 */
using System;
using System.IO;
using System.Linq;

namespace Compression
{
    public static class LZ4File
    {
        public static void Compress(string sourceFile, string targetFile)
        {
            var bytes = File.ReadAllBytes(sourceFile);
            var stream = new MemoryStream();
            LZ4Encoder.Compress(bytes, stream);
            stream.Flush();
            var arr = stream.ToArray();
            File.WriteAllBytes(targetFile, arr);
            var decodeArr = LZ4Decoder.Decode(new MemoryStream(arr));
            if (!bytes.SequenceEqual(decodeArr))
            {
                throw new Exception("Packed and unpacked files doesn't match !!!");
            }
        }
    }
}
