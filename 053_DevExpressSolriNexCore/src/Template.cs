using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A named template: its expansions (Items, each for its own context), the category it stands
	/// in, the trigger that expands it and the action hint shown when it does. A name with ? or *
	/// is a pattern; MatchingName is the text it last matched. A ?Name? in the name is a dynamic
	/// part: it stands for a mnemonic of the core's dynamic lists of that name (a mnemonic "s" of
	/// the Type list for System.String).
	/// </summary>
	[Serializable]
	public class Template
	{
		private string _Name;
		private string _Comment = string.Empty;
		private bool _CaseSensitiveName;
		private bool _IsMultiFile;
		private string _ActionHint = string.Empty;
		private Color _ActionHintColor = Color.Empty;
		private ExpansionTriggerOption _ExpansionTrigger = ExpansionTriggerOption.Either;
		private int _OptSubIndex = -1;
		private TemplateCategory _Category;
		private TemplateDataCollection _Items = new TemplateDataCollection();
		[NonSerialized]
		private string _MatchingName;
		[NonSerialized]
		private StringCollection _DynamicNamespaces;
		private const string STR_CoreLists = "Core Lists";
		private static readonly Regex DynamicPart = new Regex(@"\?(\w+)\?");

		public Template(string name)
		{
			_Name = name == null ? string.Empty : name;
		}

		/// <summary>
		/// Whether the name matches the text: a pattern as a whole, case as CaseSensitiveName says.
		/// </summary>
		public bool NameMatches(string text)
		{
			if (text == null)
				return false;
			if (MatchType == TemplateMatchType.Exact)
				return string.Compare(_Name, text, !_CaseSensitiveName) == 0;
			Match match = MatchName(text);
			if (!match.Success)
				return false;
			foreach (Match part in DynamicPart.Matches(_Name))
				if (GetDynamicEntry(part.Groups[1].Value, match.Groups[part.Groups[1].Value].Value) == null)
					return false;
			return true;
		}

		Match MatchName(string text)
		{
			StringBuilder pattern = new StringBuilder("^");
			int index = 0;
			foreach (Match part in DynamicPart.Matches(_Name))
			{
				AppendPattern(pattern, _Name.Substring(index, part.Index - index));
				pattern.Append("(?<").Append(part.Groups[1].Value).Append(@">\w+?)");
				index = part.Index + part.Length;
			}
			AppendPattern(pattern, _Name.Substring(index));
			pattern.Append('$');
			RegexOptions options = _CaseSensitiveName ? RegexOptions.None : RegexOptions.IgnoreCase;
			return Regex.Match(text, pattern.ToString(), options);
		}

		static void AppendPattern(StringBuilder pattern, string name)
		{
			foreach (char c in name)
			{
				if (c == '?')
					pattern.Append('.');
				else if (c == '*')
					pattern.Append(".*");
				else
					pattern.Append(Regex.Escape(c.ToString()));
			}
		}

		/// <summary>
		/// The entry of the mnemonic in the active language's dynamic lists of the name; null when
		/// there is none.
		/// </summary>
		static DynamicEntry GetDynamicEntry(string listName, string mnemonic)
		{
			DynamicListCollection lists = SolriNex.DynamicLists.Get(STR_CoreLists, listName, SolriNex.Language.Active);
			if (lists != null)
				foreach (DynamicList list in lists)
				{
					DynamicEntry entry = list.GetEntry(mnemonic);
					if (entry != null)
						return entry;
				}
			return null;
		}

		/// <summary>
		/// Before the template expands: each dynamic part of the name gets, as the text expansion
		/// variable of its name, the text that the mnemonic it was matched by stands for, and the
		/// namespace of that text (a type's full name) is kept for DeclareDynamicNamespaces.
		/// </summary>
		public void PrepareForExpansion()
		{
			_DynamicNamespaces = new StringCollection();
			if (MatchType == TemplateMatchType.Exact)
				return;
			Match match = MatchName(MatchingName);
			if (!match.Success)
				return;
			foreach (Match part in DynamicPart.Matches(_Name))
			{
				string listName = part.Groups[1].Value;
				DynamicEntry entry = GetDynamicEntry(listName, match.Groups[listName].Value);
				if (entry == null)
					continue;
				SolriNex.TextExpansions.Variables.Variables[listName] = entry.ExpansionText;
				int lastDot = entry.ExpansionText.LastIndexOf('.');
				if (lastDot > 0 && !_DynamicNamespaces.Contains(entry.ExpansionText.Substring(0, lastDot)))
					_DynamicNamespaces.Add(entry.ExpansionText.Substring(0, lastDot));
			}
		}

		/// <summary>
		/// Declares in the active file the namespaces of the types that PrepareForExpansion put in
		/// for the dynamic parts of the name.
		/// </summary>
		public void DeclareDynamicNamespaces()
		{
			if (_DynamicNamespaces == null)
				return;
			foreach (string namespaceName in _DynamicNamespaces)
				SolriNex.Source.DeclareNamespaceReference(namespaceName);
		}

		internal void SetMatchingName(string text)
		{
			_MatchingName = text;
		}

		/// <summary>
		/// A copy with copies of all its expansions.
		/// </summary>
		public Template Clone()
		{
			Template clone = CloneWithoutItems();
			clone.CopyExpansionsFrom(this);
			return clone;
		}

		/// <summary>
		/// A copy with a copy of the one expansion at the index.
		/// </summary>
		public Template Clone(int itemIndex)
		{
			Template clone = CloneWithoutItems();
			clone.Items.Add(_Items[itemIndex].Clone());
			return clone;
		}

		private Template CloneWithoutItems()
		{
			Template clone = (Template)MemberwiseClone();
			clone._Items = new TemplateDataCollection();
			return clone;
		}

		/// <summary>
		/// Adds copies of the other template's expansions after this one's.
		/// </summary>
		public void CopyExpansionsFrom(Template template)
		{
			foreach (TemplateData data in template.Items)
				_Items.Add(data.Clone());
		}

		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		public TemplateMatchType MatchType
		{
			get { return _Name.IndexOf('?') >= 0 || _Name.IndexOf('*') >= 0 ? TemplateMatchType.Wildcard : TemplateMatchType.Exact; }
		}
		/// <summary>
		/// The text the template was last found by, its name until then.
		/// </summary>
		public string MatchingName
		{
			get { return _MatchingName == null ? _Name : _MatchingName; }
		}
		/// <summary>
		/// The template with the path of its category, as the options show it.
		/// </summary>
		public string DescriptiveName
		{
			get { return _Category == null ? _Name : _Category.Name + "\\" + _Name; }
		}
		public TemplateDataCollection Items
		{
			get { return _Items; }
		}
		public string Comment
		{
			get { return _Comment; }
			set { _Comment = value; }
		}
		public TemplateCategory Category
		{
			get { return _Category; }
			set { _Category = value; }
		}
		public bool Enabled
		{
			get { return _Category == null || _Category.Enabled; }
		}
		public bool CaseSensitiveName
		{
			get { return _CaseSensitiveName; }
			set { _CaseSensitiveName = value; }
		}
		public ExpansionTriggerOption ExpansionTrigger
		{
			get { return _ExpansionTrigger; }
			set { _ExpansionTrigger = value; }
		}
		public bool IsPrimaryTriggered
		{
			get { return _ExpansionTrigger != ExpansionTriggerOption.Secondary; }
		}
		public bool IsSecondaryTriggered
		{
			get { return _ExpansionTrigger != ExpansionTriggerOption.Primary; }
		}
		public bool IsMultiFile
		{
			get { return _IsMultiFile; }
			set { _IsMultiFile = value; }
		}
		public string ActionHint
		{
			get { return _ActionHint; }
			set { _ActionHint = value; }
		}
		public Color ActionHintColor
		{
			get { return _ActionHintColor; }
			set { _ActionHintColor = value; }
		}
		/// <summary>
		/// The expansion the options page shows selected; -1 for the template itself.
		/// </summary>
		public int OptSubIndex
		{
			get { return _OptSubIndex; }
			set { _OptSubIndex = value; }
		}
	}
}
