using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Writes compact elements with their strings and source files kept in tables: each string
	/// or file is stored once, and the element data holds its index. The data goes to the
	/// stream given; WriteTable writes the tables, which LiteDataReader.ReadTable reads back
	/// before the data.
	/// </summary>
	public class LiteDataWriter : BinaryWriter
	{
		readonly BinaryWriter _TableWriter;
		readonly Dictionary<string, int> _StringIndexes = new Dictionary<string, int>();
		readonly List<string> _Strings = new List<string>();
		readonly Dictionary<string, int> _FileIndexes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		readonly List<string> _Files = new List<string>();

		public LiteDataWriter(Stream output, BinaryWriter tableWriter)
			: base(output)
		{
			_TableWriter = tableWriter;
		}
		static int GetIndex(string value, Dictionary<string, int> indexes, List<string> values)
		{
			int index;
			if (indexes.TryGetValue(value, out index))
				return index;
			index = values.Count;
			values.Add(value);
			indexes.Add(value, index);
			return index;
		}
		/// <summary>
		/// Writes the index of the string in the string table; null is written as -1.
		/// </summary>
		public override void Write(string value)
		{
			base.Write(value == null ? -1 : GetIndex(value, _StringIndexes, _Strings));
		}
		/// <summary>
		/// Writes the index of the file's name in the file table; no file is written as -1.
		/// </summary>
		public void WriteFile(ISourceFile file)
		{
			string name = file == null ? null : file.Name;
			base.Write(String.IsNullOrEmpty(name) ? -1 : GetIndex(name, _FileIndexes, _Files));
		}
		/// <summary>
		/// The string table, then the file table, each as a count followed by the values.
		/// </summary>
		public void WriteTable()
		{
			_TableWriter.Write(_Strings.Count);
			foreach (string value in _Strings)
				_TableWriter.Write(value);
			_TableWriter.Write(_Files.Count);
			foreach (string file in _Files)
				_TableWriter.Write(file);
			_TableWriter.Flush();
		}
	}

	/// <summary>
	/// Reads what LiteDataWriter wrote: ReadTable first, then the elements, whose strings and
	/// files are looked up by index.
	/// </summary>
	public class LiteDataReader : BinaryReader
	{
		readonly BinaryReader _TableReader;
		string[] _Strings = new string[0];
		string[] _FileNames = new string[0];
		ISourceFile[] _Files = new ISourceFile[0];

		public LiteDataReader(Stream input, BinaryReader tableReader)
			: base(input)
		{
			_TableReader = tableReader;
		}
		static string[] ReadValues(BinaryReader reader)
		{
			string[] values = new string[reader.ReadInt32()];
			for (int i = 0; i < values.Length; i++)
				values[i] = reader.ReadString();
			return values;
		}
		public void ReadTable()
		{
			_Strings = ReadValues(_TableReader);
			_FileNames = ReadValues(_TableReader);
			_Files = new ISourceFile[_FileNames.Length];
		}
		public override string ReadString()
		{
			int index = ReadInt32();
			if (index < 0)
				return null;
			return _Strings[index];
		}
		/// <summary>
		/// Elements of one file share one file object.
		/// </summary>
		public ISourceFile ReadFile()
		{
			int index = ReadInt32();
			if (index < 0)
				return null;
			if (_Files[index] == null)
				_Files[index] = new SourceFile(_FileNames[index]);
			return _Files[index];
		}
	}
}
