/*
 * Turns streams into byte arrays and zero-terminated byte runs into strings for the parser.
 */
using System;
using System.IO;
using DevExpress.ZenmeRix.Common;
namespace DevExpress.ZenmeRix.AssemblyParser {
	internal static class Bytes {
		internal static byte[] FromStream(Stream stream) {
			if(stream == null)
				throw new ArgumentNullException("stream");
			// Copies the stream in 2048-byte chunks until Read returns 0, consuming it from its
			// current position to its end.
			using(MemoryStream msr = new MemoryStream()) {
				int bytesToRead = 2048;
				byte[] buffer = new byte[bytesToRead];
				while(true) {
					bytesToRead = stream.Read(buffer, 0, buffer.Length);
					if(bytesToRead <= 0)
						break;
					msr.Write(buffer, 0, bytesToRead);
				}
			   return msr.ToArray();
			}
		}
		/// <summary>
		/// Fills a buffer that doubles when it becomes full. A one-byte probe at a full buffer
		/// tells a stream that ends exactly at the buffer size, returned as is, from one that
		/// continues.
		/// </summary>
		internal static byte[] FromStreamOld(Stream stream) {
			if(stream == null)
				throw new ArgumentNullException("stream");
			byte[] buffer = new byte[32768];
			int totalRead = 0;
			int bytesRead;
			while((bytesRead = stream.Read(buffer, totalRead, buffer.Length - totalRead)) > 0) {
				totalRead += bytesRead;
				if(totalRead == buffer.Length) {
					int lastByteRead = stream.ReadByte();
					if(lastByteRead == -1) 
						return buffer;
					Array.Resize(ref buffer, buffer.Length * 2);
					buffer[totalRead] = (byte)lastByteRead;
					totalRead++;
				}
			}
			return ArrayEx.Copy(buffer, 0, totalRead);
		}
		internal static string ToString(byte[] bytes) {
			if(bytes == null) 
				throw new ArgumentNullException("bytes");
			if(bytes.Length == 0) 
				return string.Empty;
			// Trailing zero bytes are dropped, then each byte becomes the char with the same code
			// (0-255), so bytes 0x41, 0x42, 0x00 give "AB".
			byte[] values = ArrayEx.TrimEnd(bytes, nullValue => nullValue == 0);
			char[] chars = Array.ConvertAll(values, b => (char) b);
			return new string(chars);

		}
	}
}
