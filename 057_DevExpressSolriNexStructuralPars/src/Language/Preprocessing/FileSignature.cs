using System;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser.Language.Preprocessing
{
	/// <summary>
	/// What a file on disk was when its cache entry was written: its path, size and last write
	/// time. A missing file has size -1.
	/// </summary>
	public class FileSignature
	{
		readonly string _FileName;
		readonly long _Size;
		readonly DateTime _LastWriteTime;

		public FileSignature(string fileName)
		{
			_FileName = fileName == null ? String.Empty : fileName;
			_Size = -1;
			try
			{
				FileInfo info = new FileInfo(_FileName);
				if (info.Exists)
				{
					_Size = info.Length;
					_LastWriteTime = info.LastWriteTimeUtc;
				}
			}
			catch (ArgumentException)
			{
			}
			catch (IOException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
			catch (NotSupportedException)
			{
			}
		}
		FileSignature(string fileName, long size, DateTime lastWriteTime)
		{
			_FileName = fileName;
			_Size = size;
			_LastWriteTime = lastWriteTime;
		}
		public static FileSignature Read(BinaryReader reader)
		{
			string fileName = reader.ReadString();
			long size = reader.ReadInt64();
			DateTime lastWriteTime = DateTime.FromBinary(reader.ReadInt64());
			return new FileSignature(fileName, size, lastWriteTime);
		}
		public void Write(BinaryWriter writer)
		{
			writer.Write(_FileName);
			writer.Write(_Size);
			writer.Write(_LastWriteTime.ToBinary());
		}
		/// <summary>
		/// True when signature is of the same file, unchanged since; a missing file matches
		/// nothing.
		/// </summary>
		public bool Match(FileSignature signature)
		{
			return signature != null && _Size >= 0 && _Size == signature._Size && _LastWriteTime == signature._LastWriteTime &&
				String.Compare(_FileName, signature._FileName, StringComparison.OrdinalIgnoreCase) == 0;
		}
		public string FileName
		{
			get { return _FileName; }
		}
	}
}
