/*
 * Parses an undefine directive by consuming one token, ending its range there, and appending
 * itself to the current context without opening one. Cloning copies the symbol.
 */
using System;
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.StructuralParser {
	public class UndefDirective : CompilerDirective {
		protected string _Symbol;
		public UndefDirective() {

		}

		#region Overrides
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options) {
			if (source == null) return;
			base.CloneDataFrom(source, options);
			// For a source of another type only the base data is copied, and Symbol keeps its
			// default.
			if (!(source is UndefDirective)) return;
			UndefDirective src = (UndefDirective)source;
			this._Symbol = src._Symbol;
		}
		public override void Parse(ParseData data) {
			// With an empty queue nothing is consumed and the directive is not attached.
			if (data.TokenCount == 0) return;
			Token current = data.Dequeue();
			this.SetEnd(current.Range.End);
			AddDirective(data, this);
		}

		public override BaseElement Clone(ElementCloneOptions options) {
			UndefDirective clone = new UndefDirective();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#endregion
		#region Public Properties
		public string Symbol { 
			get { return _Symbol; } 
			set { _Symbol = value; } 
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.UndefineDirective; } }
		#endregion Public Properties

	}
}
