/*
 * Parses an else branch. It pops the current context, consumes one token, ends its range there,
 * and opens itself as the new context.
 */
using System;
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.StructuralParser {
	public class ElseDirective : CompilerDirective {
		public ElseDirective() {

		}
		#region Public Members
		public override void Parse(ParseData data) {
			// Popping before the dequeue closes the previous branch at this token. It also makes
			// the else a sibling of that branch, not its child.
			GotoParentContext(data);
			if (data.TokenCount == 0) return;
			Token directiveNameToken = data.Dequeue();		// Else
			this.SetEnd(directiveNameToken.Range.End);
			this.AddToContext(data, this);
		}
		public override BaseElement Clone(ElementCloneOptions options) {
			ElseDirective clone = new ElseDirective();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#endregion
		#region Public Properties
		public override LanguageElementType ElementType { get { return LanguageElementType.ElseDirective; } }
		#endregion Public Properties
	}
}
