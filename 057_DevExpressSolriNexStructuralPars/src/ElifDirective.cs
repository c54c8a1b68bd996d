/*
 * Parses an elif branch. It first closes the current context and returns to its parent, then
 * consumes one token, ends its range there, and opens itself as the new context, so that later
 * directives nest under this branch. Cloning copies Expression.
 */
using System;
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.StructuralParser {
	public class ElifDirective : CompilerDirective {
		private string _Expression;
		public ElifDirective() {

		}
		public override void Parse(ParseData data) {
			// The pop must come before Dequeue. GotoParentContext reads CurrentToken, so the
			// previous branch is closed at this directive's token.
			GotoParentContext(data);
			// With no tokens the parent context stays current and this directive is not attached.
			if (data.TokenCount == 0) return;
			Token current = data.Dequeue();
			this.SetEnd(current.Range.End);
			this.AddToContext(data, this);
		}

		#region Overrides
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options) {
			if (source == null) return;
			base.CloneDataFrom(source, options);
			if (!(source is ElifDirective)) return;
			this._Expression = ((ElifDirective)source)._Expression;
		}
		public override BaseElement Clone(ElementCloneOptions options) {
			ElifDirective clone = new ElifDirective();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#endregion

		#region Public Properties
		public override LanguageElementType ElementType { get { return LanguageElementType.ElifDirective; } }
		public string Expression { 
			get { return _Expression; } 
			set { _Expression = value; } 
		}
		#endregion Public Properties
	}
}
