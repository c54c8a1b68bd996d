/*
 * Holds one intelligent-paste entry: its match pattern, paste text, comment, test strings, option
 * flags and binding context. Each field is stored under its own key in a DecoupledStorage section,
 * so LoadFromStorage and SaveToStorage must agree on key names; FromStorage builds an entry
 * straight from a section. The context is kept twice: _Context holds the picker data, and
 * _ContextRoot is a ContextNode tree built from its Selected value. That tree is rebuilt whenever
 * the context is loaded or set, and ContextMatches tests it together with the Excluded list.
 */
using System;
using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;

namespace CR_SmartPaste
{
	/// <summary>
	/// An element of the SmartPasteRegexCollection().
	/// </summary>
	public class SmartPasteRegex: IComparable, ICloneable
	{
		private string _Name;
		private bool _Enabled;
		private string _MatchWith;
		private string _ReplaceWith;
		private string _Comment;
		private ContextPickerData _Context;
		/// <summary>
		/// Null until the entry is loaded or Tests is set; the Tests setter never stores null.
		/// </summary>
		private string[] _Tests;
		private bool _IsRegEx;
		private bool _FormatAfterPaste;
		private bool _PreserveWhiteSpace;
		private bool _OptionalWhiteSpace;
		private bool _MultiLine;
		private bool _AllowPartialLine;
		private bool _StripWhiteSpace;
		private bool _StripComment;
		/// <summary>
		/// Derived from _Context.Selected; null means there is no tree, which ContextMatches treats
		/// as satisfied and GetReadableContext as an empty string.
		/// </summary>
		private ContextNode _ContextRoot;


		/// <summary>
		/// Enabled, FormatAfterPaste, PreserveWhiteSpace, OptionalWhiteSpace and AllowPartialLine
		/// start true, and the other flags start false.
		/// </summary>
		public SmartPasteRegex()
		{
			_Name = @"";
			_Enabled = true;
			_MatchWith = "";
			_ReplaceWith = "";
			_Comment = "";
			_Context = new ContextPickerData();
			_Tests = null;
			_IsRegEx = false;
			_FormatAfterPaste = true;
			_PreserveWhiteSpace = true;
			_OptionalWhiteSpace = true;
			_MultiLine = false;
			_AllowPartialLine = true;
			_StripWhiteSpace = false;
			_StripComment = false;
			_ContextRoot = null;
		}

		/// <summary>
		/// Reads tests stored as a TestCount key plus one key per test; for example, TestCount 2
		/// reads Test0 and Test1 into a two-element array.
		/// </summary>
		private void OldLoadTests(DecoupledStorage storage, string section)
		{
			int count = storage.ReadInt32(section, @"TestCount");
			_Tests = new string[count];
			for (int i = 0; i < count; i++)
				_Tests[i] = storage.ReadString(section, @"Test" + i.ToString(), true);
		}

		public void LoadFromStorage(DecoupledStorage storage, string section)
		{
			_Name = storage.ReadString(section, @"Name");
			// Enabled, FormatAfterPaste, PreserveWhiteSpace and OptionalWhiteSpace fall back to
			// true, which matches the constructor's defaults.
			_Enabled = storage.ReadBoolean(section, @"Enabled", true);
			_MatchWith = storage.ReadString(section, @"MatchWith");
			_ReplaceWith = storage.ReadString(section, @"ReplaceWith", true);
			_Comment = storage.ReadString(section, @"Comment");
			_IsRegEx = storage.ReadBoolean(section, @"IsRegEx");
			_FormatAfterPaste = storage.ReadBoolean(section, @"FormatAfterPaste", true);
			_PreserveWhiteSpace = storage.ReadBoolean(section, @"PreserveWhiteSpace", true);
			_OptionalWhiteSpace = storage.ReadBoolean(section, @"OptionalWhiteSpace", true);
			_MultiLine = storage.ReadBoolean(section, @"MultiLine");
			_AllowPartialLine = storage.ReadBoolean(section, @"AllowPartialLine");
			_StripWhiteSpace = storage.ReadBoolean(section, @"StripWhiteSpace");
			_StripComment = storage.ReadBoolean(section, @"StripComment");
			// TestCount marks the per-index layout; otherwise tests come from the single Tests
			// list, which is the only layout SaveToStorage writes.
			if (storage.ValueExists(section, @"TestCount"))
				OldLoadTests(storage, section);
			else
				_Tests = storage.ReadStrings(section, @"Tests", true);
			_Context.Load(storage, section, @"Context");
			// The tree is rebuilt after the context loads so that it follows the stored selection.
			_ContextRoot = new ContextNode(_Context.Selected);
		}
		public void SaveToStorage(DecoupledStorage storage, string section)
		{
			storage.WriteString(section, @"Name", _Name);
			storage.WriteBoolean(section, @"Enabled", _Enabled);
			storage.WriteString(section, @"MatchWith", _MatchWith);
			storage.WriteString(section, @"ReplaceWith", _ReplaceWith, true);
			storage.WriteString(section, @"Comment", _Comment);
			storage.WriteBoolean(section, @"IsRegEx", _IsRegEx);
			storage.WriteBoolean(section, @"FormatAfterPaste", _FormatAfterPaste);
			storage.WriteBoolean(section, @"PreserveWhiteSpace", _PreserveWhiteSpace);
			storage.WriteBoolean(section, @"OptionalWhiteSpace", _OptionalWhiteSpace);
			storage.WriteBoolean(section, @"MultiLine", _MultiLine);
			storage.WriteBoolean(section, @"AllowPartialLine", _AllowPartialLine);
			storage.WriteBoolean(section, @"StripWhiteSpace", _StripWhiteSpace);
			storage.WriteBoolean(section, @"StripComment", _StripComment);
			storage.WriteStrings(section, @"Tests", _Tests, true);
			_Context.Save(storage, section, @"Context");
		}

		public override string ToString()
		{
			return _Name;
		}

		private string DefaultNameDecorator(string name, string path)
		{
			return name;
		}

		/// <summary>
		/// The decorator has the (name, path) shape of DefaultNameDecorator; SmartPasteDoc passes
		/// GetContextLink here so that names come out as links.
		/// </summary>
		public string GetReadableContext(ContextNameDecorator decorator)
		{
			string result = "";
			if (_ContextRoot != null)
				result = _ContextRoot.GetReadableContext(_Context, decorator);
			return result;
		}
		#region Public API

		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		public string MatchWith
		{
			get { return _MatchWith; }
			set { _MatchWith = value; }
		}
		public string ReplaceWith
		{
			get { return _ReplaceWith; }
			set { _ReplaceWith = value; }
		}
		public string Comment
		{
			get { return _Comment; }
			set { _Comment = value; }
		}
		public string[] Tests
		{
			get { return _Tests; }
			set
			{
				// Null becomes an empty array, so after any set the getter returns a non-null
				// array.
				if (value == null)
					value = new string[0];
				_Tests = SolriNex.StrUtil.DuplicateArray(value);
			}
		}
		public bool Enabled
		{
			get { return _Enabled; }
			set { _Enabled = value; }
		}
		public bool AllowPartialLine
		{
			get { return _AllowPartialLine; }
			set { _AllowPartialLine = value; }
		}
		public bool StripWhiteSpace
		{
			get { return _StripWhiteSpace; }
			set { _StripWhiteSpace = value; }
		}
		public bool StripComment
		{
			get { return _StripComment; }
			set { _StripComment = value; }
		}
		public ContextPickerData Context
		{
			get { return _Context; }
			set
			{
				// A null context clears the tree too; otherwise the clone is stored and the tree
				// is rebuilt from it, which keeps _ContextRoot in step with _Context.
				if (value == null)
				{
					_Context = value;
					_ContextRoot = null;
				}
				else
				{
					_Context = value.Clone();
					_ContextRoot = new ContextNode(_Context.Selected);
				}
			}
		}
		public bool IsRegEx
		{
			get { return _IsRegEx; }
			set { _IsRegEx = value; }
		}
		public bool FormatAfterPaste
		{
			get { return _FormatAfterPaste; }
			set { _FormatAfterPaste = value; }
		}
		public bool PreserveWhiteSpace
		{
			get { return _PreserveWhiteSpace; }
			set { _PreserveWhiteSpace = value; }
		}
		public bool MultiLine
		{
			get { return _MultiLine; }
			set { _MultiLine = value; }
		}
		public string ReadableContext
		{
			// DefaultNameDecorator returns names unchanged, which gives plain text; the
			// collection's Find compares entries by this text.
			get { return GetReadableContext(new ContextNameDecorator(DefaultNameDecorator)); }
		}
		public bool ContextMatches()
		{
			// Returns true only when the tree, or its absence, is satisfied and the Excluded check
			// returns true; the Excluded check runs even when the tree fails.
			bool treeSatisfied;
			if (_ContextRoot != null)
				treeSatisfied = _ContextRoot.IsSatisfied();
			else
				treeSatisfied = true;
			bool excludedMatches = SolriNex.Context.Satisfied(_Context.Excluded, false);
			if (treeSatisfied)
				return excludedMatches;
			return false;
		}

		/// <summary>
		/// Same rule as the parameterless overload, with the regex match passed to both the tree
		/// and the Excluded check.
		/// </summary>
		public bool ContextMatches(Match aMatch)
		{
			bool treeSatisfied;
			if (_ContextRoot != null)
				treeSatisfied = _ContextRoot.IsSatisfied(aMatch);
			else
				treeSatisfied = true;
			bool excludedMatches = SolriNex.Context.Satisfied(_Context.Excluded, aMatch, false);
			if (treeSatisfied)
				return excludedMatches;
			return false;
		}

		public bool OptionalWhiteSpace
		{
			get { return _OptionalWhiteSpace; }
			set { _OptionalWhiteSpace = value; }
		}
		#endregion

		#region Friends
		public static SmartPasteRegex FromStorage(DecoupledStorage aStorage, string aSection)
		{
			SmartPasteRegex result = new SmartPasteRegex();
			result.LoadFromStorage(aStorage, aSection);
			return result;
		}

		#endregion

		#region IComparable Members

		/// <summary>
		/// Orders by Name using String.CompareTo; any other object compares as equal, so sorting a
		/// list of entries sorts them by name.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj is SmartPasteRegex)
				return _Name.CompareTo(((SmartPasteRegex)obj).Name);
			return 0;
		}
		#endregion
		/// <summary>
		/// Tests and Context are assigned through their setters, so the clone receives the results
		/// of DuplicateArray and ContextPickerData.Clone, and a null Tests becomes an empty array.
		/// </summary>
		public SmartPasteRegex Clone()
		{
			SmartPasteRegex result = new SmartPasteRegex();
			result.MatchWith = this.MatchWith;
			result.ReplaceWith = this.ReplaceWith;
			result.Comment = this.Comment;
			result.Tests = this.Tests;
			result.Enabled = this.Enabled;
			result.AllowPartialLine = this.AllowPartialLine;
			result.StripWhiteSpace = this.StripWhiteSpace;
			result.StripComment = this.StripComment;
			result.Context = this.Context;
			result.IsRegEx = this.IsRegEx;
			result.FormatAfterPaste = this.FormatAfterPaste;
			result.PreserveWhiteSpace = this.PreserveWhiteSpace;
			result.MultiLine = this.MultiLine;
			result.OptionalWhiteSpace = this.OptionalWhiteSpace;
			return result;
		}
		object ICloneable.Clone()
		{
			return Clone();
		}
	}
}
