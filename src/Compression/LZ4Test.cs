/*
 * Runs randomized round-trip checks of the compressor. Each PerformTest fills a buffer of random
 * length with random bytes, compresses it with LZ4Encoder, decodes it with LZ4Decoder and compares
 * the result with the input. Results build up in static counters and an exception log that are
 * shared across calls. PerformTests repeats single tests until a wall-clock budget is used up.
 */
using System;
using System.IO;
using System.Linq;

namespace Compression
{
    public class LZ4Test
    {
        public static int testsPerformed;
        public static int testsExceptioned;
        public static int testsFailed;

        public static int BLOCK_SIZE_MIN = 1000;
        public static int BLOCK_SIZE_MAX = 50000;

        public static string exceptionsLog = string.Empty;

        private static void PerformTests(int maxTimeMs)
        {
            DateTime startTime = DateTime.Now;
            int elapsedMs = 0;
            while (elapsedMs < maxTimeMs)
            {
                PerformTest();
                // Time is checked only after each test, so the last test can run past maxTimeMs.
                elapsedMs = (int)(DateTime.Now - startTime).TotalMilliseconds;
            }
        }

        public static void PerformTest()
        {
            // Random.Range with int arguments excludes the maximum, so sizes run from 1000 to
            // 49999.
            int size = UnityEngine.Random.Range(BLOCK_SIZE_MIN, BLOCK_SIZE_MAX);
            byte[] source = new byte[size];
            for (int i = 0; i < size; i++)
            {
                // Int Random.Range gives byte values from 0 to 254.
                source[i] = (byte)UnityEngine.Random.Range(0, 255);
            }

            try
            {
                MemoryStream compressed = new MemoryStream();
                LZ4Encoder.Compress(source, compressed);
                compressed.Flush();

                // GetBuffer returns the stream's backing array, which can be longer than the bytes
                // written; the decoder receives the whole array.
                byte[] buffer = compressed.GetBuffer();
                byte[] decoded = LZ4Decoder.Decode(new MemoryStream(buffer));

                if (!decoded.SequenceEqual(source))
                {
                    testsFailed++;
                }
            }
            catch (Exception e)
            {
                exceptionsLog = exceptionsLog + e.Message + " | ";
                testsExceptioned++;
            }

            // Counted for every test, including failed and thrown ones.
            testsPerformed++;
        }
    }
}
