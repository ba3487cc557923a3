/*
 * Turns a string into Base64 text of its gzip-compressed UTF-8 bytes, and back.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

public static class ZipHelper
{
	public static string CompressString(string text)
	{
		using (MemoryStream output = new MemoryStream())
		{
			using (GZipStream zip = new GZipStream(output, CompressionMode.Compress))
			{
				byte[] bytes = Encoding.UTF8.GetBytes(text);
				zip.Write(bytes, 0, bytes.Length);
			}
			// The inner using has already closed the gzip stream, which writes its final block;
			// calling ToArray earlier would leave the data cut short.
			return Convert.ToBase64String(output.ToArray());
		}
	}

	public static string UncompressString(string compressed)
	{
		using (GZipStream zip = new GZipStream(new MemoryStream(Convert.FromBase64String(compressed)), CompressionMode.Decompress))
		using (StreamReader reader = new StreamReader(zip, Encoding.UTF8))
		{
			return reader.ReadToEnd();
		}
	}
}
