using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the regular expression aliases (SolriNex.RegEx): the system and the
	/// user aliases of each language, kept by the options pages "Core\Aliases\Regular Expressions",
	/// and the expansion of %name% references in an expression into the aliases' values.
	/// </summary>
	public sealed class RegExServices : Service
	{
		const string STR_AliasesCategory = @"Core\Aliases\Regular Expressions";
		const string STR_UserPage = "User";
		const string STR_SystemPage = "System";

		AliasCollection _AliasesLang;
		AliasCollection _SystemAliasesLang;

		internal RegExServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "RegEx"; }
		}

		static AliasCollection LoadAliases(string pageName, string language)
		{
			AliasCollection aliases = new AliasCollection();
			using (DecoupledStorage storage = SolriNex.Options.GetStorage(STR_AliasesCategory, pageName))
			{
				storage.LanguageID = language;
				aliases.Load(storage);
			}
			return aliases;
		}

		public AliasCollection GetAliases(string language)
		{
			return LoadAliases(STR_UserPage, language);
		}

		public AliasCollection GetSystemAliases(string language)
		{
			return LoadAliases(STR_SystemPage, language);
		}

		/// <summary>
		/// The user aliases that expressions expand against; with none set, those of the active
		/// language.
		/// </summary>
		public AliasCollection AliasesLang
		{
			get { return _AliasesLang; }
			set { _AliasesLang = value; }
		}

		/// <summary>
		/// The system aliases that expressions expand against; with none set, those of the active
		/// language.
		/// </summary>
		public AliasCollection SystemAliasesLang
		{
			get { return _SystemAliasesLang; }
			set { _SystemAliasesLang = value; }
		}

		/// <summary>
		/// The expression with each %name% of a known alias replaced by the alias's value, in which
		/// references are expanded in turn; a user alias hides a system alias of the same name, and an
		/// unknown name, or one met again inside its own value, stays as it is.
		/// </summary>
		public string ReplaceRegexAliases(string expression)
		{
			AliasCollection aliases = _AliasesLang != null ? _AliasesLang : GetAliases(SolriNex.Language.Active);
			AliasCollection systemAliases = _SystemAliasesLang != null ? _SystemAliasesLang : GetSystemAliases(SolriNex.Language.Active);
			return ReplaceRegexAliases(expression, aliases, systemAliases, new List<string>());
		}

		/// <summary>
		/// The match of the expression (its aliases already expanded) in the input.
		/// </summary>
		public Match Match(string input, string expression)
		{
			return Regex.Match(input, expression);
		}

		/// <summary>
		/// The input with each match of the expression replaced (group references such as $1 or
		/// ${name} take the matched text).
		/// </summary>
		public string Replace(string input, string expression, string replacement)
		{
			return Regex.Replace(input, expression, replacement);
		}

		/// <summary>
		/// True when the pattern, its aliases replaced, matches in the text.
		/// </summary>
		public bool IsMatch(string text, string pattern)
		{
			if (text == null || String.IsNullOrEmpty(pattern))
				return false;
			return Regex.IsMatch(text, ReplaceRegexAliases(pattern));
		}

		static string GetGroupName(string indexedAlias)
		{
			return "CRInternal" + indexedAlias.Replace("‡", string.Empty);
		}

		/// <summary>
		/// The replacement with each %name‡n% of an indexed alias replaced by the text that alias
		/// captured in the match (${CRInternalnamen}).
		/// </summary>
		public string ReplaceRegexReplacement(string replacement)
		{
			if (String.IsNullOrEmpty(replacement))
				return replacement;
			return Regex.Replace(replacement, "%([^%\r\n‡]+‡[^%\r\n]*)%", delegate(Match match)
			{
				return "${" + GetGroupName(match.Groups[1].Value) + "}";
			});
		}

		static string ReplaceRegexAliases(string expression, AliasCollection aliases, AliasCollection systemAliases, List<string> expanding)
		{
			if (String.IsNullOrEmpty(expression))
				return expression;
			return Regex.Replace(expression, "%([^%\r\n]+)%", delegate(Match match)
			{
				// An indexed alias (%name‡n%) captures its text in a group that a replacement can name
				// (ReplaceRegexReplacement).
				int index = match.Groups[1].Value.IndexOf('‡');
				string name = index < 0 ? match.Groups[1].Value : match.Groups[1].Value.Substring(0, index);
				Alias alias = aliases != null ? aliases[name] : null;
				if (alias == null && systemAliases != null)
					alias = systemAliases[name];
				if (alias == null || expanding.Contains(name))
					return match.Value;
				expanding.Add(name);
				string value = ReplaceRegexAliases(alias.Value, aliases, systemAliases, expanding);
				expanding.Remove(name);
				if (index >= 0)
					return "(?<" + GetGroupName(match.Groups[1].Value) + ">" + value + ")";
				return value;
			});
		}
	}
}
