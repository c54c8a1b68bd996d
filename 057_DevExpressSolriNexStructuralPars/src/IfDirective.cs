/*
 * Parses an opening conditional. It consumes one token, ends its range there, and pushes itself as
 * the new context, so following directives nest under it until an elif, else or endif pops it.
 */
using System;
using DevExpress.SolriNex.Diagnostics;
namespace DevExpress.SolriNex.StructuralParser {
	public class IfDirective : CompilerDirective {
		private string _Expression;
		public IfDirective() {

		}
		#region Public Members
		public override void Parse(ParseData data) {
			// With an empty queue the directive is not pushed, and later pops would act on the
			// enclosing context instead.
			if (data.TokenCount == 0) return;
			Token current = data.Dequeue(); // If
			this.SetEnd(current.Range.End);
			this.AddToContext(data, this);
		}
		#endregion
		#region Internal Members
		/// <summary>
		/// IfDefDirective and IfnDefDirective inherit this, so their clones also receive
		/// Expression.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options) {
			if (source == null) return;
			base.CloneDataFrom(source, options);
			if (!(source is IfDirective)) return;
			this._Expression = ((IfDirective)source)._Expression;
		}
		public override BaseElement Clone(ElementCloneOptions options) {
			IfDirective clone = new IfDirective();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#endregion
		#region Public Properties
		public override LanguageElementType ElementType { get { return LanguageElementType.IfDirective; } }
		public string Expression { 
			get { return _Expression; } 
			set { _Expression = value; } 
		}
		#endregion Public Properties

	}
}
