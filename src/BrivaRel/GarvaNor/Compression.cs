/*
 * Packs a string into Base64 text holding a 4-byte length prefix followed by its GZip-compressed
 * UTF-8 bytes, and unpacks it again. DecompressString relies on the prefix written by
 * CompressString to size its output buffer.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace BrivaRel.GarvaNor
{
    public class Compression
	{
		public static string CompressString(string text)
		{
			byte[] buffer = Encoding.UTF8.GetBytes(text);

			var memoryStream = new MemoryStream();
			// The true argument keeps memoryStream open after the GZip stream is disposed;
			// disposing writes the GZip footer, and the bytes stay readable afterwards.
			using (var gZipStream = new GZipStream(memoryStream, CompressionMode.Compress, true))
			{
				gZipStream.Write(buffer, 0, buffer.Length);
			}

			memoryStream.Position = 0;

			var compressedData = new byte[memoryStream.Length];
			var numberOfBytesRead = memoryStream.Read(compressedData, 0, compressedData.Length);

			var gZipBuffer = new byte[compressedData.Length + 4];
			Buffer.BlockCopy(compressedData, 0, gZipBuffer, 4, compressedData.Length);
			// The prefix is the UTF-8 byte count, not the character count, in the platform's byte
			// order; "é" gives 2.
			Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, gZipBuffer, 0, 4);
			return Convert.ToBase64String(gZipBuffer);
		}

		public static string DecompressString(string compressedText)
		{
			byte[] gZipBuffer = Convert.FromBase64String(compressedText);
			using (var memoryStream = new MemoryStream())
			{
				int dataLength = BitConverter.ToInt32(gZipBuffer, 0);
				memoryStream.Write(gZipBuffer, 4, gZipBuffer.Length - 4);

				var buffer = new byte[dataLength];

				memoryStream.Position = 0;
				using (var gZipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
				{
					int totalRead = 0;
					// Read may return fewer bytes than asked, so this loops until the prefix
					// length is filled or the stream ends.
					while (totalRead < buffer.Length)
					{
						int read = gZipStream.Read(buffer, totalRead, buffer.Length - totalRead);
						if (read == 0)
							break;
						totalRead += read;
					}
				}

				return Encoding.UTF8.GetString(buffer);
			}
		}
	}
}
