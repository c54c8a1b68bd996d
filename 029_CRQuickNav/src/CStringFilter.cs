/*
 * Turns a user's search text into a case-insensitive regular expression and tests element names
 * against it, and also consults a CamelCaseFilter built from the same raw text. Init must run
 * first: it escapes regex metacharacters except '*', turns each '*' into a '(.*)' group and
 * creates the camel-case filter that IsFiltered relies on. IsFiltered then accepts a name when the
 * camel-case filter accepts its upper-case letters or the regex matches anywhere in the name, and
 * it hands back the regex matches.
 */
using System;
using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;

namespace CR_QuickNav
{
    /// <summary>
	/// Summary description for CStringFilter.
	/// </summary>
	public class CStringFilter
    {
        #region Fields - (6)

        private string _FilterStr;
        private string _FilterMask;
        private CamelCaseFilter _CamelCaseFilter;

        #endregion Fields

		#region Constructor - (1)

        public CStringFilter()
        {
            // Until Init runs, the filter string is the match-everything wildcard, and _FilterMask
            // and _CamelCaseFilter stay null.
            _FilterStr = "*";
        }

        #endregion Constructor

        #region Methods - (5)

        #region Private - (5)

        /// <summary>
        /// Backslash-escapes regex metacharacters one character at a time but leaves '*' alone so
        /// Init can turn it into a wildcard; for example "a.b*" becomes "a\.b*". Null or empty
        /// input gives an empty string.
        /// </summary>
        private string ReduceNoise(string text)
        {
            string filter = string.Empty;
            if(SolriNex.StrUtil.IsNullOrEmpty(text))
                return filter;
			for (int lIndex = 0 ; lIndex < text.Length; lIndex++)
            {
                char ch = text[lIndex];
                if(ch == '\\' || ch == '/' || ch == '+' || ch =='#' || ch == '?'
                    || ch == '|' || ch == '{' || ch == '}' || ch == '[' || ch == ']'
                    || ch =='(' || ch ==')' || ch =='^' || ch =='$' || ch =='.')
                    filter += "\\" + ch;
                else
                    filter += ch;
            }
            return filter;
        }

        /// <summary>
        /// Returns text unchanged only when every character is a digit or an upper-case letter;
        /// otherwise, or for null or empty input, it returns an empty string.
        /// </summary>
        private string GetNameUpperCaseMask(string text)
        {
            string upperCase = string.Empty;
            if (SolriNex.StrUtil.IsNullOrEmpty(text))
                return upperCase;
            for (int lIndex = 0; lIndex < text.Length; lIndex++)
            {
                char ch = text[lIndex];
                if (!CanUseInUpperCaseMask(ch))
                    return string.Empty;
            }
            return text;
        }

        private static bool CanUseInUpperCaseMask(char ch)
        {
            return char.IsDigit(ch) || (char.IsLetter(ch) && char.IsUpper(ch));
        }

        /// <summary>
        /// The pattern is unanchored, so it matches anywhere in name. A pattern that fails to
        /// compile, or any other exception, yields false with matchColl null; on success the regex
        /// runs a second time to collect all matches.
        /// </summary>
        private bool GetMutchResult(string name, string mask, RegexOptions options, out MatchCollection matchColl)
        {
            matchColl = null;
            if (SolriNex.StrUtil.IsNullOrEmpty(mask))
                return false;
            try
            {
                Regex regex = new Regex(mask, options);
                Match lMatch = regex.Match(name);
                if (lMatch.Success)
                    matchColl = regex.Matches(name);
                return lMatch.Success;
            }
            catch { matchColl = null; return false; }
        }

        private bool GetMatchResult(string name, out MatchCollection matchColl)
        {
            return GetMutchResult(name, _FilterMask, RegexOptions.IgnoreCase, out matchColl);
        }

        #endregion Private

        #region Public - (2)

        public bool Init(string mask)
        {
            try
            {
                _FilterStr = ReduceNoise(mask);
                if (_FilterStr == string.Empty)
                    _FilterStr = "*";
                // For example "Get*Name" becomes "Get(.*)Name"; an empty mask falls back to "*"
                // and so to "(.*)", which matches every name.
                _FilterMask = _FilterStr.Replace("*", @"(.*)");
                _FilterMask = _FilterMask.Trim();
                _CamelCaseFilter = new CamelCaseFilter(mask);
                return true;
            }
            catch { return false; }
        }

        public bool IsFiltered(string text, string upperCaseLetters, out MatchCollection matchColl, out bool hasUpperCaseMatch)
        {
            matchColl = null;
            hasUpperCaseMatch = false;
            if (SolriNex.StrUtil.IsNullOrEmpty(text))
                return false;
            // When the camel-case result is true the method accepts even if the regex fails. The
            // regex still runs, so matchColl is filled whenever it matches.
            hasUpperCaseMatch = _CamelCaseFilter.Accept(upperCaseLetters, true);
            bool lMatchResult = GetMatchResult(text, out matchColl);
            if (!hasUpperCaseMatch)
                return lMatchResult;
            return true;
        }

        #endregion Public
        #endregion Methods
	}
}
