using System;
using System.Collections;
using System.Text;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Text;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The string helpers are the parser's string service (ParserServices.StringService): the
	/// members it asks for over places given as points and ranges of a text.
	/// </summary>
	public sealed partial class StringServices : IStringService
	{
		protected internal override void InitializeService(InitializeCause cause)
		{
			ParserServices.RegisterStringService(this);
		}
		protected internal override void FinalizeService(FinalizeCause cause)
		{
			ParserServices.UnregisterStringService();
		}

		/// <summary>
		/// The last line terminator of the text with its place; null if it has none.
		/// </summary>
		public TagText GetLastLineTerminator(string text)
		{
			int index = GetLastLineTerminatorIndex(text);
			if (index < 0)
				return null;
			int length = TerminatorLengthAt(text, index);
			return new TagText(index, index + length, text.Substring(index, length));
		}

		/// <summary>
		/// The line split at the offset (from 1): the text before it and the text from it on.
		/// </summary>
		public void SplitCodeLine(string textLine, int offset, out string leftText, out string rightText)
		{
			if (textLine == null)
				textLine = String.Empty;
			int index = Math.Max(0, Math.Min(offset - 1, textLine.Length));
			leftText = textLine.Substring(0, index);
			rightText = textLine.Substring(index);
		}

		public string[] FillArray(string text, int length)
		{
			string[] result = new string[Math.Max(length, 0)];
			for (int i = 0; i < result.Length; i++)
				result[i] = text;
			return result;
		}

		public string SetText(string fileText, SourceRange[] ranges, string text)
		{
			SourceRange[] newRanges;
			return SetText(fileText, ranges, text, out newRanges);
		}

		/// <summary>
		/// Puts the text in place of each range; newRanges gives, in the ranges' order, where each
		/// put text stands in the result.
		/// </summary>
		public string SetText(string fileText, SourceRange[] ranges, string text, out SourceRange[] newRanges)
		{
			if (text == null)
				text = String.Empty;
			int count = ranges == null ? 0 : ranges.Length;
			int[] starts = new int[count];
			int[] ends = new int[count];
			int[] order = new int[count];
			for (int i = 0; i < count; i++)
			{
				starts[i] = ToIndex(fileText, ranges[i].Start);
				ends[i] = ToIndex(fileText, ranges[i].End);
				order[i] = i;
			}
			Array.Sort((int[])starts.Clone(), order);
			StringBuilder result = new StringBuilder();
			int[] newStarts = new int[count];
			int position = 0;
			foreach (int i in order)
			{
				result.Append(fileText, position, starts[i] - position);
				newStarts[i] = result.Length;
				result.Append(text);
				position = ends[i];
			}
			result.Append(fileText, position, fileText.Length - position);
			string resultText = result.ToString();
			newRanges = new SourceRange[count];
			for (int i = 0; i < count; i++)
				newRanges[i] = ToSourceRange(resultText, newStarts[i], newStarts[i] + text.Length);
			return resultText;
		}

		/// <summary>
		/// The text without what lies from the start point up to the end point.
		/// </summary>
		public string RemoveText(string text, SourcePoint startPoint, SourcePoint endPoint)
		{
			int start = ToIndex(text, startPoint);
			int end = ToIndex(text, endPoint);
			if (start < 0 || end <= start)
				return text;
			return RemoveText(text, start, end - 1);
		}

		public string PasteText(string text, int line, int offset, string value)
		{
			return PasteText(text, new SourcePoint(line, offset), value);
		}

		public string PasteText(string text, SourcePoint pastePoint, string value)
		{
			return PasteText(text, ToIndex(text, pastePoint), value);
		}
	}
}
