// IDE stand-in (stubs/Ide): the editor's find and replace over a buffer (vsFindOptions: case, whole word, regular
// expression, backwards, from start).
namespace IdeStandIn {
	using System;
	using System.Text.RegularExpressions;
	using EnvDTE;

	static class TextSearch {
		static Regex CreateRegex(string pattern, int options) {
			string expression = (options & (int)vsFindOptions.vsFindOptionsRegularExpression) != 0 ? pattern : Regex.Escape(pattern);
			if ((options & (int)vsFindOptions.vsFindOptionsMatchWholeWord) != 0)
				expression = @"\b" + expression + @"\b";
			RegexOptions regexOptions = RegexOptions.Multiline;
			if ((options & (int)vsFindOptions.vsFindOptionsMatchCase) == 0)
				regexOptions |= RegexOptions.IgnoreCase;
			return new Regex(expression, regexOptions);
		}

		/// <summary>Finds the next match from offset (the last one before it when searching backwards).</summary>
		public static Match Find(TextBuffer buffer, string pattern, int options, int offset) {
			Regex regex = CreateRegex(pattern, options);
			if ((options & (int)vsFindOptions.vsFindOptionsFromStart) != 0)
				offset = (options & (int)vsFindOptions.vsFindOptionsBackwards) != 0 ? buffer.Length : 0;
			if ((options & (int)vsFindOptions.vsFindOptionsBackwards) != 0) {
				Match last = null;
				for (Match match = regex.Match(buffer.Text); match.Success && match.Index + match.Length <= offset; match = match.NextMatch())
					last = match;
				return last;
			}
			Match next = regex.Match(buffer.Text, buffer.ClampOffset(offset));
			return next.Success ? next : null;
		}

		/// <summary>Replaces every match between start and end; returns whether any was replaced.</summary>
		public static bool ReplaceAll(TextBuffer buffer, string pattern, string replacement, int options, int start, int end) {
			Regex regex = CreateRegex(pattern, options);
			bool isRegex = (options & (int)vsFindOptions.vsFindOptionsRegularExpression) != 0;
			MatchCollection matches = regex.Matches(buffer.GetText(start, end));
			for (int i = matches.Count - 1; i >= 0; i--)
				buffer.Replace(start + matches[i].Index, matches[i].Length, isRegex ? matches[i].Result(replacement) : replacement);
			return matches.Count > 0;
		}
	}
}
