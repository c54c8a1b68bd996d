using System;
using DevExpress.SolriNex.StructuralParser;

namespace TelraTro.CppParser
{
	/// <summary>
	/// The productions that CppParserErrors names and the other files call but do not hold.
	/// </summary>
	public partial class ParserCpp
	{
		/// <summary>
		/// "public" or "private" before a C++/CLI type declared at namespace scope.
		/// </summary>
		void TopLevelVisibility(out MemberVisibility visibilityType, out Token visibilityToken)
		{
			visibilityType = MemberVisibility.Private;
			visibilityToken = null;
			if (la.Type == 109) {
				Get();
				visibilityType = MemberVisibility.Public;
				visibilityToken = t;
			} else if (la.Type == 93) {
				Get();
				visibilityType = MemberVisibility.Private;
				visibilityToken = t;
			} else SynErr(323);
		}

		/// <summary>
		/// One of the assignment operators: =, +=, -=, *=, /=, %=, ^=, &amp;=, |=, &lt;&lt;=, &gt;&gt;=.
		/// </summary>
		void AssignmentOperator(out AssignmentOperatorType operatorType)
		{
			operatorType = AssignmentOperatorType.None;
			switch (la.Type) {
				case 27: Get(); operatorType = AssignmentOperatorType.Assignment; break;
				case 31: Get(); operatorType = AssignmentOperatorType.PlusEquals; break;
				case 32: Get(); operatorType = AssignmentOperatorType.MinusEquals; break;
				case 33: Get(); operatorType = AssignmentOperatorType.StarEquals; break;
				case 34: Get(); operatorType = AssignmentOperatorType.SlashEquals; break;
				case 35: Get(); operatorType = AssignmentOperatorType.PercentEquals; break;
				case 36: Get(); operatorType = AssignmentOperatorType.XorEquals; break;
				case 37: Get(); operatorType = AssignmentOperatorType.BitAndEquals; break;
				case 38: Get(); operatorType = AssignmentOperatorType.BitOrEquals; break;
				case 42: Get(); operatorType = AssignmentOperatorType.ShiftLeftEquals; break;
				case 41: Get(); operatorType = AssignmentOperatorType.ShiftRightEquals; break;
				default: SynErr(279); break;
			}
		}
	}
}
