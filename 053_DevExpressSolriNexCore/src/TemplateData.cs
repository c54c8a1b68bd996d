using System;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// One expansion of a template: its text, the namespaces it needs (UsingClause), the context it
	/// applies in, its priority and how the text is finished when it is inserted.
	/// </summary>
	[Serializable]
	public class TemplateData
	{
		private string _Expansion = string.Empty;
		private int _Priority;
		private StringCollection _UsingClause = new StringCollection();
		private ContextPickerData _Context = new ContextPickerData();
		private bool _SuppressLastChar;
		private bool _AutoTerminator;
		private bool _UseDoubleEqualsInsideParens;
		[NonSerialized]
		private ContextNode _ContextRoot;

		public TemplateData Clone()
		{
			TemplateData clone = (TemplateData)MemberwiseClone();
			clone._UsingClause = new StringCollection();
			foreach (string name in _UsingClause)
				clone._UsingClause.Add(name);
			clone.SetContext(_Context);
			return clone;
		}

		/// <summary>
		/// Takes a copy of the context, so that the expansion does not share it with the picker.
		/// </summary>
		public void SetContext(ContextPickerData context)
		{
			_Context = context == null ? new ContextPickerData() : context.Clone();
			_ContextRoot = null;
		}

		private ContextNode ContextRoot
		{
			get
			{
				if (_ContextRoot == null)
					_ContextRoot = new ContextNode(_Context.Selected);
				return _ContextRoot;
			}
		}

		/// <summary>
		/// The selected contexts must be satisfied (none selected counts as satisfied), and then the
		/// excluded contexts decide.
		/// </summary>
		public bool ContextMatches()
		{
			if (_Context.Selected.Count > 0 && !ContextRoot.IsSatisfied())
				return false;
			return SolriNex.Context.Satisfied(_Context.Excluded, false);
		}

		private string DefaultNameDecorator(string name, string path)
		{
			return name;
		}

		public string GetReadableContext(ContextNameDecorator decorator)
		{
			if (_Context.Selected.Count == 0)
				return string.Empty;
			return ContextRoot.GetReadableContext(_Context, decorator);
		}

		public string ReadableContext
		{
			get { return GetReadableContext(new ContextNameDecorator(DefaultNameDecorator)); }
		}
		public ContextPickerData Context
		{
			get { return _Context; }
		}
		public string Expansion
		{
			get { return _Expansion; }
			set { _Expansion = value; }
		}
		public int Priority
		{
			get { return _Priority; }
			set { _Priority = value; }
		}
		public StringCollection UsingClause
		{
			get { return _UsingClause; }
			set { _UsingClause = value == null ? new StringCollection() : value; }
		}
		public bool SuppressLastChar
		{
			get { return _SuppressLastChar; }
			set { _SuppressLastChar = value; }
		}
		public bool AutoTerminator
		{
			get { return _AutoTerminator; }
			set { _AutoTerminator = value; }
		}
		public bool UseDoubleEqualsInsideParens
		{
			get { return _UseDoubleEqualsInsideParens; }
			set { _UseDoubleEqualsInsideParens = value; }
		}
	}
}
