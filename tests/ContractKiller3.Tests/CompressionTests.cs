/*
 * Round-trips a file larger than two compression blocks through LZ4File and LZ4Decoder, and checks
 * that a broken header or broken block data makes decoding throw.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Compression;
using Xunit;

public class CompressionTests
{
	[Fact]
	public void LZ4FileRoundTripsSeveralBlocks()
	{
		UnityEngine.Engine.Reset();
		string dir = Path.Combine(Path.GetTempPath(), "ck3-lz4-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		try
		{
			// 20000 entries "weapon_n;", with n cycling from 0 to 96, make repetitive ASCII data
			// that compresses well.
			byte[] data = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Range(0, 20000).Select(i => "weapon_" + (i % 97) + ";")));
			File.WriteAllBytes(Path.Combine(dir, "save"), data);

			LZ4File.Compress(Path.Combine(dir, "save"), Path.Combine(dir, "save.lz4"));

			byte[] packed = File.ReadAllBytes(Path.Combine(dir, "save.lz4"));
			// More than two maximum blocks, so the file must be split into at least three blocks.
			Assert.True(data.Length > 2 * LZ4Header.MaxCompressSize);
			Assert.True(packed.Length < data.Length / 4);
			Assert.Equal(data, LZ4Decoder.Decode(new MemoryStream(packed)));
		}
		finally
		{
			Directory.Delete(dir, true);
		}
	}

	[Fact]
	public void CorruptPackedDataIsRefused()
	{
		UnityEngine.Engine.Reset();
		var packed = new MemoryStream();
		LZ4Encoder.Compress(Encoding.ASCII.GetBytes(new string('a', 5000)), packed);
		byte[] bytes = packed.ToArray();

		byte[] badHeader = (byte[])bytes.Clone();
		badHeader[0] = (byte)'X';
		// Assert.Throws needs exactly System.Exception, not a subclass.
		Assert.Throws<Exception>(() => LZ4Decoder.Decode(new MemoryStream(badHeader)));

		byte[] badBlock = (byte[])bytes.Clone();
		// Every byte after the largest possible header is set to 0xFF; ThrowsAny accepts any
		// exception type.
		for (int i = LZ4Header.MaxHeaderSize; i < badBlock.Length; i++)
			badBlock[i] = 0xFF;
		Assert.ThrowsAny<Exception>(() => LZ4Decoder.Decode(new MemoryStream(badBlock)));
	}
}
