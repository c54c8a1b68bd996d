/*
 * Parses an error directive by consuming one token, ending its range there, and appending itself
 * to the current context without opening one.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser {
	public class ErrorDirective : CompilerDirective {
		private string _Expression;
		public ErrorDirective() {

		}
		#region Public Members
		public override void Parse(ParseData data) {
			// With an empty queue nothing is consumed and the directive is not attached.
			if (data.TokenCount == 0) return;
			Token current = data.Dequeue();
			this.SetEnd(current.Range.End);
			AddDirective(data, this);
		}
		#endregion
		#region Public Properties
		public override LanguageElementType ElementType { get { return LanguageElementType.ErrorDirective; } }
		public string Expression { 
			get { return _Expression; } 
			set { _Expression = value; } 
		}
		#endregion Public Properties
		#region Internal Members

		public override BaseElement Clone(ElementCloneOptions options) {
			ErrorDirective clone = new ErrorDirective();
			clone.CloneDataFrom(this, options);
			return clone;
		}

		#endregion
	}
}
