/*
 * Parses a const directive by dropping its first token and joining the escaped values of all
 * remaining tokens into Expression. It then appends itself to the current directive context
 * without opening a new one. Cloning copies the expression.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public class ConstDirective : CompilerDirective {
		private string _Expression;
		public ConstDirective() {

		}
		#region Public Members
		public override void Parse(ParseData data) {
			// Dequeue is called before any count check, so Parse expects at least one token.
			data.Dequeue();		// #Const
			while (data.TokenCount > 0) {
				Token current = data.Dequeue();
				// Escaped values are joined with no separator. For example, after the first token,
				// "X", "=" and "1" give "X=1". The field starts null, and concatenating onto null
				// yields just the token text.
				_Expression += current.EscapedValue;
				// The end moves after each token, so the range finishes at the last token
				// consumed.
				MarkEndPosition(data, current);
			}
			this.AddDirective(data, this);
		}
		#endregion
		#region Internal Members

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options) {
			if (source == null) return;
			base.CloneDataFrom(source, options);
			if (!(source is ConstDirective)) return;
			ConstDirective src = (ConstDirective)source;
			this._Expression = src._Expression;
		}
		public override BaseElement Clone(ElementCloneOptions options) {
			ConstDirective clone = new ConstDirective();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#endregion
		#region Public Properties
		public string Expression { 
			get { return _Expression; } 
			set { _Expression = value; } 
		}
		#endregion Public Properties

		#region Overrides
		public override LanguageElementType ElementType { get { return LanguageElementType.ConstDirective; } }
		#endregion
	}
}
