using System;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A named template: its expansions (Items, each for its own context), the category it stands
	/// in, the trigger that expands it and the action hint shown when it does. A name with ? or *
	/// is a pattern; MatchingName is the text it last matched.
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
			StringBuilder pattern = new StringBuilder("^");
			foreach (char c in _Name)
			{
				if (c == '?')
					pattern.Append('.');
				else if (c == '*')
					pattern.Append(".*");
				else
					pattern.Append(Regex.Escape(c.ToString()));
			}
			pattern.Append('$');
			RegexOptions options = _CaseSensitiveName ? RegexOptions.None : RegexOptions.IgnoreCase;
			return Regex.IsMatch(text, pattern.ToString(), options);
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
