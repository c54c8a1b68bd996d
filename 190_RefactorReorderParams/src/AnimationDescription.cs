/*
 * Holds one text fragment, its source range and a target source point, each set once by the
 * constructor.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_ReorderParams
{
	public class AnimationDescription
	{
		public SourceRange Range;
		public SourcePoint Target;
		public string Text;
		public AnimationDescription(SourceRange range, string text, SourcePoint target)
		{
			Range = range;
			Target = target;
			Text = text;
		}
	}
}
