/*
 * A directive that holds an import expression and a quotation-marks flag. Parsing is inherited
 * from CompilerDirective, and Clone creates an ImportDirective before CloneDataFrom runs.
 */
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.StructuralParser {
	public class ImportDirective : CompilerDirective {
		private string _Expression;
		private bool _IsQuotationMarks;
		public ImportDirective() {
			// A new instance reports quotation marks until the flag is set otherwise.
			_IsQuotationMarks = true;
		}

		#region Overrides
		public override BaseElement Clone(ElementCloneOptions options) {
			ImportDirective clone = new ImportDirective();
			clone.CloneDataFrom(this, options);
			return clone;
		}

		#endregion
		#region Public Properties
		public override LanguageElementType ElementType { get { return LanguageElementType.ImportDirective; } }
		public string Expression {
			get { return _Expression; }
			set { _Expression = value; }
		}
		public bool IsQuotationMarks { 
			get { return _IsQuotationMarks; } 
			set { _IsQuotationMarks = value; } 
		}
		#endregion Public Properties
	}
}
