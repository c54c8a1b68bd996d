#pragma warning disable 618
namespace CR_DuplicateLine {
    using DevExpress.SolriNex.Core;
    using System;
	using System.Text.RegularExpressions;
	public class DuplicateLineRegex : IComparable, ICloneable {
		private string[] _Tests;
		private bool _IsRegEx;
		private bool _StripWhiteSpace;
		private bool _StripComment;
		/// <summary>
		/// Null until Context is given a non-null value or LoadFromStorage runs; while it is null,
		/// ContextMatches treats the selected contexts as satisfied.
		/// </summary>
		private ContextNode _ContextRoot;
		private string _Name = string.Empty;
		private bool _Enabled = true;
		private string _MatchWith = string.Empty;
		private string _ReplaceWith = string.Empty;
		private string _Comment = string.Empty;
		private ContextPickerData _Context = new ContextPickerData();
		private bool _PreserveWhiteSpace = true;
		private bool _OptionalWhiteSpace = true;
		/// <summary>
		/// -1 is the default, and LoadFromStorage also uses it when the storage has no Order value.
		/// </summary>
		private int _Order = -1;
		public DuplicateLineRegex() {
		}
		public string Name {
			get { return _Name; }
			set { _Name = value; }
		}
		public string MatchWith {
			get { return _MatchWith; }
			set { _MatchWith = value; }
		}
		public string ReplaceWith {
			get { return _ReplaceWith; }
			set { _ReplaceWith = value; }
		}
		public string Comment {
			get { return _Comment; }
			set { _Comment = value; }
		}
		public string[] Tests {
			get { return _Tests; }
			// A null assignment becomes an empty array before StrUtil.DuplicateArray is applied.
			// The getter can still return null before Tests is ever set or loaded.
			set {
				if (value == null)
					value = new string[0];
				_Tests = SolriNex.StrUtil.DuplicateArray(value);
			}
		}
		public bool Enabled {
			get { return _Enabled; }
			set { _Enabled = value; }
		}
		public bool StripWhiteSpace {
			get { return _StripWhiteSpace; }
			set { _StripWhiteSpace = value; }
		}
		public bool StripComment {
			get { return _StripComment; }
			set { _StripComment = value; }
		}
		public ContextPickerData Context {
			get { return _Context; }
			// Null resets the context to an empty ContextPickerData and drops the tree. Otherwise
			// the value is cloned and the ContextNode tree is rebuilt from its Selected entries.
			set {
				if(value == null) {
					_Context = new ContextPickerData();
					_ContextRoot = null;
					return;
				}
				_Context = value.Clone();
				_ContextRoot = new ContextNode(_Context.Selected);
			}
		}
		public bool IsRegEx {
			get { return _IsRegEx; }
			set { _IsRegEx = value; }
		}
		public bool PreserveWhiteSpace {
			get { return _PreserveWhiteSpace; }
			set { _PreserveWhiteSpace = value; }
		}
		/// <summary>
		/// Uses the default decorator, which returns each context name unchanged. The result is
		/// empty when there is no context tree.
		/// </summary>
		public string ReadableContext {
			get { return GetReadableContext(new ContextNameDecorator(DefaultNameDecorator)); }
		}
		/// <summary>
		/// The rule applies only when the selected-context tree is satisfied (or absent) and the
		/// check on the excluded contexts returns true. The exclusion check runs before the early
		/// return, so it is evaluated either way.
		/// </summary>
		public bool ContextMatches() {
			bool match;
			if(_ContextRoot != null)
				match = _ContextRoot.IsSatisfied();
			else
				match = true;
			bool notExcluded = SolriNex.Context.Satisfied(_Context.Excluded, false);
			if(match == false)
				return false;
			return notExcluded;
		}
		/// <summary>
		/// Same rule as the parameterless overload, but both checks are given the regex match.
		/// </summary>
		public bool ContextMatches(Match aMatch) {
			bool match;
			if(_ContextRoot != null)
				match = _ContextRoot.IsSatisfied(aMatch);
			else
				match = true;
			bool notExcluded = SolriNex.Context.Satisfied(_Context.Excluded, aMatch, false);
			if(match == false)
				return false;
			return notExcluded;
		}
		private string DefaultNameDecorator(string name, string path) {
			return name;
		}
		public string GetReadableContext(ContextNameDecorator decorator) {
			string context = "";
			if (_ContextRoot != null)
				context = _ContextRoot.GetReadableContext(_Context, decorator);
			return context;
		}
		/// <summary>
		/// Reads the older layout: a TestCount value followed by entries Test0, Test1 and so on.
		/// For example, TestCount 2 reads Test0 and Test1.
		/// </summary>
		private void OldLoadTests(DecoupledStorage storage, string section) {
			int readCount = storage.ReadInt32(section, "TestCount");
			_Tests = new string[readCount];
			for(int i = 0; i < readCount; i++)
				_Tests[i] = storage.ReadString(section, "Test" + i.ToString(), true);
		}
		/// <summary>
		/// Missing values fall back to these defaults: Enabled, PreserveWhiteSpace and
		/// OptionalWhiteSpace true, and Order -1. Afterwards the context tree is always rebuilt
		/// from the loaded selection.
		/// </summary>
		public void LoadFromStorage(DecoupledStorage storage, string section) {
			_Name = storage.ReadString(section, "Name");
			_Enabled = storage.ReadBoolean(section, "Enabled", true);
			_MatchWith = storage.ReadString(section, "MatchWith");
			_ReplaceWith = storage.ReadString(section, "ReplaceWith", true);
			_Comment = storage.ReadString(section, "Comment");
			_IsRegEx = storage.ReadBoolean(section, "IsRegEx");
			_PreserveWhiteSpace = storage.ReadBoolean(section, "PreserveWhiteSpace", true);
			_OptionalWhiteSpace = storage.ReadBoolean(section, "OptionalWhiteSpace", true);
			_StripWhiteSpace = storage.ReadBoolean(section, "StripWhiteSpace");
			_StripComment = storage.ReadBoolean(section, "StripComment");
			_Order = storage.ReadInt32(section, "Order", -1);
			// The presence of TestCount picks the older test layout; otherwise the list is read
			// with ReadStrings.
			if(storage.ValueExists(section, "TestCount"))
				OldLoadTests(storage, section);
			else
				_Tests = storage.ReadStrings(section, "Test", true);
			_Context.Load(storage, section, "Context");
			_ContextRoot = new ContextNode(_Context.Selected);
		}
		/// <summary>
		/// Always writes tests with WriteStrings, never with a TestCount value, so a rule loaded
		/// from the older layout is saved in the newer one.
		/// </summary>
		public void SaveToStorage(DecoupledStorage storage, string section) {
			storage.WriteString(section, "Name", _Name);
			storage.WriteBoolean(section, "Enabled", _Enabled);
			storage.WriteString(section, "MatchWith", _MatchWith);
			storage.WriteString(section, "ReplaceWith", _ReplaceWith, true);
			storage.WriteString(section, "Comment", _Comment);
			storage.WriteBoolean(section, "IsRegEx", _IsRegEx);
			storage.WriteBoolean(section, "PreserveWhiteSpace", _PreserveWhiteSpace);
			storage.WriteBoolean(section, "OptionalWhiteSpace", _OptionalWhiteSpace);
			storage.WriteBoolean(section, "StripWhiteSpace", _StripWhiteSpace);
			storage.WriteBoolean(section, "StripComment", _StripComment);
			storage.WriteInt32(section, "Order", _Order);
			storage.WriteStrings(section, "Test", _Tests, true);
			_Context.Save(storage, section, "Context");
		}
		public static DuplicateLineRegex FromStorage(DecoupledStorage storage, string section) {
			DuplicateLineRegex regex = new DuplicateLineRegex();
			regex.LoadFromStorage(storage, section);
			return regex;
		}
		#region IComparable Members
		/// <summary>
		/// Orders rules by Order only. Orders 2 and 5 give -1, and equal orders give 0. A null
		/// argument gives -1, and any type other than exactly DuplicateLineRegex, subclasses
		/// included, throws ArgumentException.
		/// </summary>
		int System.IComparable.CompareTo(object obj) {
			if (obj == null)
				return -1;
			if(obj.GetType() != typeof(DuplicateLineRegex))
				throw new ArgumentException(string.Format("obj is not of type {0}", typeof(DuplicateLineRegex)));
			DuplicateLineRegex other = (DuplicateLineRegex)obj;
			int otherOrder = other._Order;
			if(_Order < otherOrder)
				return -1;
			if(_Order > otherOrder)
				return 1;
			return 0;
		}
		/// <summary>
		/// Copies through the property setters, so a null Tests becomes an empty array in the copy
		/// and the context is cloned into a new ContextNode tree.
		/// </summary>
		public DuplicateLineRegex Clone() {
			DuplicateLineRegex clone = new DuplicateLineRegex();
			clone.MatchWith = MatchWith;
			clone.ReplaceWith = ReplaceWith;
			clone.Comment = Comment;
			clone.Tests = Tests;
			clone.Enabled = Enabled;
			clone.StripWhiteSpace = StripWhiteSpace;
			clone.StripComment = StripComment;
			clone.Context = Context;
			clone.IsRegEx = IsRegEx;
			clone.PreserveWhiteSpace = PreserveWhiteSpace;
			clone.OptionalWhiteSpace = OptionalWhiteSpace;
			return clone;
		}
		object ICloneable.Clone() {
			return Clone();
		}
		#endregion
		public override string ToString() {
			return _Name;
		}
		public bool OptionalWhiteSpace {
			get { return _OptionalWhiteSpace; }
			set { _OptionalWhiteSpace = value; }
		}
		public int Order {
			get { return _Order; }
			set { _Order = value; }
		}
	}
}
#pragma warning restore 618
