/*
 * Orders code issues by where their ranges start, earliest first; issues that start at the same
 * place compare equal.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.Core
{
	using System.ComponentModel;
	using StructuralParser;

	[EditorBrowsable(EditorBrowsableState.Never)]
	public class CodeIssueRangeSorter : IComparer<CodeIssue>
	{
		/// <summary>
		/// Both issues must be non-null, because their ranges are read directly.
		/// </summary>
		public int Compare(CodeIssue x, CodeIssue y)
		{
			SourceRange xRange = x.Range;
			SourceRange yRange = y.Range;

			if (xRange.Start == yRange.Start)
			{
				return 0;
			}

			if (xRange.Start > yRange.Start)
			{
				return 1;
			}
			
			return -1;
		}
	}
}
