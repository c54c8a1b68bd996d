using System;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Temps.SplitTemporaryVariable
{
	/// <summary>
	/// One assignment of the variable (its initialized declaration, an assignment, an out
	/// argument), and whether the variable may be split there.
	/// </summary>
	public class AssignmentDescription
	{
		private LanguageElement _Assignment;
		private bool _UseAsSplitPoint;

		public AssignmentDescription(LanguageElement assignment, bool useAsSplitPoint)
		{
			_Assignment = assignment;
			_UseAsSplitPoint = useAsSplitPoint;
		}

		public LanguageElement Assignment
		{
			get
			{
				return _Assignment;
			}
		}
		public bool UseAsSplitPoint
		{
			get
			{
				return _UseAsSplitPoint;
			}
			set
			{
				_UseAsSplitPoint = value;
			}
		}
	}
}
