using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// One use of a macro: the range of its name and of the whole use (arguments included), where
	/// the macro is defined (file and name range) and what the use expands to.
	/// </summary>
	[Serializable]
	public class MacroInfo
	{
		SourceRange _MacroFullRange;
		SourceRange _MacroNameRange;
		string _MacroDefinitionFilePath;
		SourceRange _MacroDefinitionNameRange;
		string _MacroExpansion;

		public MacroInfo(SourceRange macroFullRange, string macroDefinitionFilePath)
		{
			_MacroFullRange = macroFullRange;
			_MacroDefinitionFilePath = macroDefinitionFilePath;
		}
		public SourceRange MacroFullRange
		{
			get { return _MacroFullRange; }
		}
		public SourceRange MacroNameRange
		{
			get { return _MacroNameRange; }
			set { _MacroNameRange = value; }
		}
		public string MacroDefinitionFilePath
		{
			get { return _MacroDefinitionFilePath; }
		}
		public SourceRange MacroDefinitionNameRange
		{
			get { return _MacroDefinitionNameRange; }
			set { _MacroDefinitionNameRange = value; }
		}
		public string MacroExpansion
		{
			get { return _MacroExpansion; }
			set { _MacroExpansion = value; }
		}
	}

	/// <summary>
	/// The macro uses of a file, each under the range of its name.
	/// </summary>
	[Serializable]
	public class MacroInfoCollection : DictionaryBase
	{
		public void Add(SourceRange range, MacroInfo info)
		{
			Dictionary.Add(range, info);
		}
		public void AddRange(MacroInfoCollection collection)
		{
			if (collection == null)
				return;
			foreach (DictionaryEntry entry in collection)
				Dictionary[entry.Key] = entry.Value;
		}
		public bool ContainsKey(SourceRange range)
		{
			return Dictionary.Contains(range);
		}
		public MacroInfo this[SourceRange range]
		{
			get { return (MacroInfo)Dictionary[range]; }
			set { Dictionary[range] = value; }
		}
		public ICollection Values
		{
			get { return Dictionary.Values; }
		}
	}
}
