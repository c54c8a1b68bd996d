/*
 * Parses an option directive. It drops the first token, takes the next token's escaped value as
 * the name and the one after as the option, sets the end position, and appends itself to the
 * current context without opening one.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public class OptionDirective : CompilerDirective {

		private string _Option;
		public OptionDirective() {
		}

		#region Overrides
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options) {
			if (source == null) return;
			base.CloneDataFrom(source, options);
			if (!(source is OptionDirective)) return;
			OptionDirective src = (OptionDirective)source;
			this._Option = src._Option;
		}
		public override void Parse(ParseData data) {
			data.Dequeue();		// Option
			// For example, the tokens "Option", "Strict", "On" give the name "Strict" and the
			// option "On". With only one token after the first, the option stays null.
			if (data.TokenCount > 0) {
				this._Name = data.CurrentToken.EscapedValue;
				data.Dequeue();
				if (data.TokenCount > 0) {
					this._Option = data.CurrentToken.EscapedValue;
					data.Dequeue();
				}
				// The end is set only when at least a name was read. Otherwise the range is left
				// as it was.
				this.SetEndPosition(data);
			}
			// The directive is appended even when no name or option followed.
			AddDirective(data, this);
		}

		public override BaseElement Clone(ElementCloneOptions options) {
			OptionDirective clone = new OptionDirective();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#endregion

		#region Public Properties
		public string Option { 
			get { return _Option; } 
			set { _Option = value; } 
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.OptionDirective; } }
		#endregion Public Properties
	}
}
