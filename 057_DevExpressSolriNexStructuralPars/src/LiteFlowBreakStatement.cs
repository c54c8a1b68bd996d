using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Base of the statements that leave the flow of a block: break, continue, return, abort
	/// and throw. It adds the element type to the statement base.
	/// </summary>
	[Serializable]
	abstract class LiteFlowBreakStatement : LiteStatement, IFlowBreakStatement
	{
		protected LiteFlowBreakStatement()
		{
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.FlowBreak; }
		}
	}
}
