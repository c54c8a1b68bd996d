/*
 * Plans and performs the insertion of a CSS style rule, or of missing properties into an existing
 * rule, inside a given parsed scope. The constructor does all the work: it can look for a rule for
 * one of the selectors and for a rule matching the requested properties, then decides whether to
 * insert, and only then builds the text, the point and the range. If a rule with the same
 * properties is found, nothing is inserted. If a rule for a selector exists, only absent property
 * keys are added to it; otherwise a complete new rule goes after the last rule in the scope.
 * Insert edits the TextDocument directly, and GetFileChange describes the same zero-length
 * insertion.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.Refactor.Core.ASP.ASPHelpers
{
	public class CssStyleRuleInsertion
	{
		#region Private Fields

		private LanguageElement _Scope;
		private string[] _Selectors;
		private Dictionary<string, string> _Properties;
		private bool _SearchForSame;
		private bool _SearchForExisting;
		/// <summary>
		/// Rule found by the property search; when set, it blocks insertion on its own.
		/// </summary>
		private CssStyleRule _SameStyle;
		/// <summary>
		/// Rule found for the first selector that has one; when set, the plan changes from writing
		/// a new rule to adding missing properties.
		/// </summary>
		private CssStyleRule _ExistingStyle;
		private bool _CanInsert;
		private string _InsertionText;
		private SourcePoint _InsertionPoint;
		private SourceRange _InsertionRange;

		#endregion

		#region Constructors

		public CssStyleRuleInsertion(LanguageElement scope, string[] selectors, Dictionary<string, string> properties, bool searchForSame, bool searchForExisting) 
		{
			this._Scope = scope;
			this._Selectors = selectors;
			this._Properties = properties;
			this._SearchForExisting = searchForExisting;
			this._SearchForSame = searchForSame;
			this._CanInsert = false;
			this._InsertionPoint = SourcePoint.Empty;
			this._InsertionRange = SourceRange.Empty;
			this._InsertionText = string.Empty;
			this._ExistingStyle = null;
			this._SameStyle = null;

			FillFields();
		}


		#endregion

		#region Private Methods

		private void FillFields()
		{
			// Search for existing style
			if (this._SearchForExisting)
			{
				// The loop stops at the first selector that resolves to a rule, so selectors
				// earlier in the array take priority.
				foreach (string sel in _Selectors)
				{
					CssSelectorsSearchParameter searchParam = new CssSelectorsSearchParameter(sel, string.Empty, string.Empty, null);

					CssSelector selector = StyleHelper.SearchFirstSelectorSpecified(this._Scope.Nodes, searchParam);
					this._ExistingStyle = StyleHelper.GetStyleRuleForSelector(selector);

					if (_ExistingStyle != null)
						break;
				}
			}

			// Search for same
			if (_SearchForSame)
			{
				// This parameter carries only the properties dictionary and empty selector text,
				// so the search is driven by properties alone.
				CssSelectorsSearchParameter searchParam = new CssSelectorsSearchParameter(string.Empty, string.Empty, string.Empty, _Properties);
				CssSelector selector = StyleHelper.SearchFirstSelectorSpecified(_Scope.Nodes, searchParam);
				this._SameStyle = StyleHelper.GetStyleRuleForSelector(selector);
			}

			FillInsertionAvailability();

			if (_CanInsert)
			{
				FillInsertionText();
				FillInsertionPoint();
				FillInsertionRange();
			}
		}

		private string GetPropertiesString(Dictionary<string, string> existingProps)
		{
			string properties = string.Empty;
			// Every result begins with a line break, and each entry has the form key:value;
			// followed by \r\n, so {color: red, width: 1px} gives
			// \r\ncolor:red;\r\nwidth:1px;\r\n.
			properties += "\r\n";

			foreach (KeyValuePair<string, string> kvp in _Properties)
			{
				// When existingProps is given, keys it already contains are skipped, so only
				// missing properties are written.
				if (existingProps == null)
				{
					properties += kvp.Key + ":" + kvp.Value + ";";
					properties += "\r\n";
				}
				else if (!existingProps.ContainsKey(kvp.Key))
				{
					properties += kvp.Key + ":" + kvp.Value + ";";
					properties += "\r\n";
				}
			}

			return properties;
		}

		private bool TtyToGetMissingProperties(out string missingProperties)
		{
			missingProperties = string.Empty;

			// This dereferences _ExistingStyle, so it is called only after that field has been
			// checked for null.
			Dictionary<string, string> existing = StyleHelper.GetCssPropertiesAsStringDictionary(this._ExistingStyle.Properties);

			// An existing rule with no readable properties gives false, which makes
			// FillInsertionAvailability refuse insertion.
			if ((existing == null) || (existing.Count <= 0))
				return false;

			missingProperties = GetPropertiesString(existing);

			if (string.IsNullOrEmpty(missingProperties))
				return false;

			return true;
		}

		private string GetStyleCode()
		{
			string styleCode = string.Empty;

			styleCode += "\r\n";
			// Each selector is followed by one space: ['.a', '.b'] with {color: red} builds \r\n.a
			// .b \r\n{\r\ncolor:red;\r\n}\r\n.
			foreach (string sel in _Selectors)
			{
				styleCode += sel + " ";
			}

			styleCode += "\r\n{";

			styleCode += GetPropertiesString(null);

			styleCode += "}\r\n";

			return styleCode;
		}

		private void FillInsertionAvailability()
		{
			if (this._SameStyle != null)
			{
				this._CanInsert = false;
				return;
			}

			if (this._ExistingStyle != null)
			{
				// We are trying to extract props which is missing
				string missingProps;
				// The text is thrown away here; FillInsertionText calls the same method again to
				// obtain it.
				bool result = TtyToGetMissingProperties(out missingProps);

				if (!result)
				{
					this._CanInsert = false;
					return;
				}
			}

			_CanInsert = true;
		}

		private void FillInsertionText()
		{
			if (this._ExistingStyle != null)
			{
				string missingProps;
				TtyToGetMissingProperties(out missingProps);

				_InsertionText = DevExpress.SolriNex.Core.SolriNex.StrUtil.RemoveLastLineTerminator(missingProps);
				return;
			}

			_InsertionText = DevExpress.SolriNex.Core.SolriNex.StrUtil.RemoveLastLineTerminator(GetStyleCode());
		}

		private SourcePoint GetInsertionPointForIdleScope()
		{
			// Used when no rules were found. The start of the scope's first child is taken only if
			// that child is a CssStyleRule; otherwise the point stays empty and Insert does
			// nothing.
			if (this._Scope.FirstChild is CssStyleRule)
				return this._Scope.FirstChild.Range.Start;

			return SourcePoint.Empty;
		}

		private void FillInsertionPoint()
		{
			if (this._ExistingStyle != null)
			{
				// Reached only after TtyToGetMissingProperties has succeeded, which required a
				// non-empty property dictionary; the last property is indexed by PropertiesCount -
				// 1.
				SourceRange range = this._ExistingStyle.Properties[this._ExistingStyle.PropertiesCount - 1].Range;

				// An empty property range leaves _InsertionPoint empty, so Insert returns
				// SourceRange.Empty and GetFileChange returns null.
				if (range.IsEmpty)
					return;

				// Combines the line where the last property ends with the column where it starts,
				// e.g. a property spanning 5:4 to 5:14 gives 5:4.
				_InsertionPoint = new SourcePoint(range.End.Line, range.Start.Offset);
				return;
			}
			else
			{
				List<CssStyleRule> lstStyles = new List<CssStyleRule>();

				// Collects the rules of the whole scope into lstStyles; the new rule is placed at
				// the end of the last rule found.
				StyleHelper.SearchStyleRules(lstStyles, _Scope.Nodes);

				if ((lstStyles == null) || (lstStyles.Count <= 0))
				{
					_InsertionPoint = GetInsertionPointForIdleScope();
					return;
				}

				SourceRange range = lstStyles[lstStyles.Count - 1].Range;

				if (range.IsEmpty)
					return;

				_InsertionPoint = range.End;
				return;
			}
		}

		private void FillInsertionRange()
		{
			if ((this._InsertionPoint.IsEmpty) || (string.IsNullOrEmpty(_InsertionText)))
				return;

			// The end stays on the insertion line at offset plus text length; GetFileChange uses
			// this range only to check that it is not empty.
			this._InsertionRange = new SourceRange(this._InsertionPoint, new SourcePoint(_InsertionPoint.Line, _InsertionPoint.Offset + _InsertionText.Length));
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Inserts the style rule text.
		/// </summary>
		/// <returns>SourceRange - produced by inserted of the style rule text.</returns>
		public SourceRange Insert()
		{
			// Any document other than a TextDocument yields SourceRange.Empty without any edit.
			DevExpress.SolriNex.Core.TextDocument txtDoc = _Scope.Document as DevExpress.SolriNex.Core.TextDocument;

			if (txtDoc == null)
				return SourceRange.Empty;

			if (this._InsertionPoint.IsEmpty)
				return SourceRange.Empty;

			if (String.IsNullOrEmpty(_InsertionText))
				return SourceRange.Empty;

			return txtDoc.InsertText(this._InsertionPoint, this._InsertionText);
		}


		public DevExpress.SolriNex.Core.Replacement.FileChange GetFileChange()
		{
			if (_Scope.FileNode == null)
				return null;

			if (this._InsertionRange.IsEmpty)
				return null;

			return new DevExpress.SolriNex.Core.Replacement.FileChange(_Scope.FileNode.Name, new SourceRange(this._InsertionPoint, this._InsertionPoint), this._InsertionText);
		}

		#endregion

		#region Properties

		public bool CanInsert
		{
			get { return _CanInsert; }
		}

		public CssStyleRule ExistingStyle
		{
			get { return _ExistingStyle; }
		}

		public string InsertionText
		{
			get
			{
				return _InsertionText;
			}
		}

		public SourceRange InsertionRange
		{
			get
			{
				return _InsertionRange;
			}
		}

		public SourcePoint InsertionPoint
		{
			get
			{
				return _InsertionPoint;
			}
		}

		public CssStyleRule SameStyle
		{
			get
			{
				return _SameStyle;
			}
		}

		#endregion
   }
}
