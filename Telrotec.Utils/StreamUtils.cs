/*
 * Reads a stream to its end in 4 KB chunks into memory and returns the whole content as one Base64
 * string.
 */
using System;
using System.IO;
using System.Threading.Tasks;


namespace Telrotec.Utils
{
	public static class StreamUtils
	{
		public static async Task<string> ToBase64Async(Stream stream)
		{
			using (var memStream = new MemoryStream())
			{
				var buffer = new Byte[4096];
				int actuallyRead;
				// A read of zero bytes marks the end of the stream.
				while ((actuallyRead = await stream.ReadAsync(buffer, 0, buffer.Length)) != 0)
				{
					memStream.Write(buffer, 0, actuallyRead);
				}

				// Defensive check
				if (memStream.Length != memStream.Position) throw new ArgumentException("Miscalculated length of stream");
				return Convert.ToBase64String(memStream.ToArray());
			}
		}
	}
}
