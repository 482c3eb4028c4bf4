// Stand-in for the LZ4Sharp library (not on NuGet): LZ4 block compression handed to K4os.Compression.LZ4.
using System;
using K4os.Compression.LZ4;

namespace LZ4Sharp
{
	public interface ILZ4Compressor
	{
		int CalculateMaxCompressedLength(int uncompressedLength);
		int Compress(byte[] source, int sourceOffset, int count, byte[] dest, int destOffset);
	}

	public interface ILZ4Decompressor
	{
		byte[] Decompress(byte[] compressed);
	}

	public static class LZ4CompressorFactory
	{
		public static ILZ4Compressor CreateNew()
		{
			return new Compressor();
		}

		private class Compressor : ILZ4Compressor
		{
			public int CalculateMaxCompressedLength(int uncompressedLength)
			{
				return LZ4Codec.MaximumOutputSize(uncompressedLength);
			}

			public int Compress(byte[] source, int sourceOffset, int count, byte[] dest, int destOffset)
			{
				return LZ4Codec.Encode(source, sourceOffset, count, dest, destOffset, dest.Length - destOffset);
			}
		}
	}

	public static class LZ4DecompressorFactory
	{
		public static ILZ4Decompressor CreateNew()
		{
			return new Decompressor();
		}

		private class Decompressor : ILZ4Decompressor
		{
			public byte[] Decompress(byte[] compressed)
			{
				long limit = (long)compressed.Length * 255 + 16;
				int size = Math.Max(compressed.Length * 4, 64);
				while (true)
				{
					var target = new byte[size];
					int written = LZ4Codec.Decode(compressed, 0, compressed.Length, target, 0, target.Length);
					if (written >= 0)
					{
						Array.Resize(ref target, written);
						return target;
					}
					if (size >= limit)
					{
						throw new InvalidOperationException("LZ4 block is corrupt");
					}
					size = (int)Math.Min(limit, (long)size * 2);
				}
			}
		}
	}
}
