/*
 * Handles label patterns in which {A}, {V} and {S}, in either case, are placeholders. ParsePattern
 * uses ExtractElement to split a pattern into literal text runs and brace elements.
 * CorrectTextForPattern doubles the left brace of each placeholder so that the parser reads it as
 * literal text.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.Controls.Charts.Native {
	public static class PatternUtils {
		#region Patterns
		const string defaultSeparator = ": ";
		public const string ArgumentPattern = "{A}";
		public const string ArgumentPatternLowercase = "{a}";
		public const string ValuesPattern = "{V}";
		public const string ValuesPatternLowercase = "{v}";
		public const string SeriesNamePattern = "{S}";
		public const string SeriesNamePatternLowercase = "{s}";
		public const string ArgumentAndValuesPattern = ArgumentPattern + defaultSeparator + ValuesPattern;
		#endregion //Patterns
		public static string CorrectTextForPattern(string pattern) {
			string result = pattern;
			// For example "{A}" becomes "{{A}", which ParsePattern returns as "{" followed by
			// "A}"; pattern must not be null.
			result = result.Replace(ArgumentPattern, "{{A}");
			result = result.Replace(ArgumentPatternLowercase, "{{a}");
			result = result.Replace(ValuesPattern, "{{V}");
			result = result.Replace(ValuesPatternLowercase, "{{v}");
			result = result.Replace(SeriesNamePattern, "{{S}");
			result = result.Replace(SeriesNamePatternLowercase, "{{s}");
			return result;
		}
		public static List<string> ParsePattern(string pattern) {
			List<string> result = new List<string>();
			if (pattern == null)
				return result;
			// Each pass drops at least one character, taking the text before the element and then
			// the element itself, so "{A}: {V}" gives "{A}", ": ", "{V}".
			while (pattern.Length > 0) {
				string element;
				int nextBacket = ExtractElement(pattern, out element);
				if (nextBacket == -1) {
					result.Add(pattern);
					return result;
				}
				else if (nextBacket > 0)
					result.Add(pattern.Substring(0, nextBacket));
				if (element.Length > 0)
					result.Add(element == "{{" ? "{" : element);
				pattern = pattern.Substring(nextBacket + element.Length);
			}
			return result;
		}
		static int ExtractElement(string pattern, out string element) {
			element = String.Empty;
			int leftBrace = pattern.IndexOf('{');
			// A missing or trailing brace, like an unclosed one below, turns the rest into plain
			// text.
			if (leftBrace == -1 || leftBrace == pattern.Length - 1)
				return -1;
			if (pattern[leftBrace + 1] == '{') {	// if the next symbol after brace is brace too
				element = "{{";
				return leftBrace;
			}
			int rightBrace = pattern.IndexOf('}', leftBrace + 1);
			if (rightBrace == -1)
				return -1;
			int nestedBrace = pattern.IndexOf("{", leftBrace + 1);	//check if there are nested patterns
			// In "{a{V}" the inner brace starts the element, so "{a" is returned as text.
			if (nestedBrace >= 0 && nestedBrace < rightBrace)
				return nestedBrace;
			element = pattern.Substring(leftBrace, rightBrace - leftBrace + 1);
			return leftBrace;
		}
	}
}
