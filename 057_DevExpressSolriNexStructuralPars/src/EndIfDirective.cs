/*
 * Parses an endif. It pops the current context, consumes one token, and appends itself to the
 * parent without opening a new context, so nothing nests under it.
 */
using System;
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.StructuralParser {
	public class EndIfDirective : CompilerDirective {
		public EndIfDirective() {

		}
		#region Public Members
		public override void Parse(ParseData data) {
			GotoParentContext(data);
			if (data.TokenCount == 0) return;
			Token endIfToken = data.Dequeue();	// EndIf
			this.SetEnd(endIfToken.Range.End);
			// This appends only, so the parent stays the current context for whatever follows the
			// endif.
			this.AddDirective(data, this);
		}
		#endregion
		#region Internal Members
		public override BaseElement Clone(ElementCloneOptions options) {
			EndIfDirective clone = new EndIfDirective();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#endregion
		#region Public Properties
		public override LanguageElementType ElementType { get { return LanguageElementType.EndifDirective; } }
		#endregion Public Properties
	}
}
