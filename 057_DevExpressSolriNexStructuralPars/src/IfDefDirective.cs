/*
 * An if-style directive that reuses IfDirective's parsing and cloning of Expression. Its clone is
 * created as an IfDefDirective so the copy keeps this element type.
 */
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.StructuralParser {
	public class IfDefDirective : IfDirective {
		public IfDefDirective() {

		}
		#region Overrides
		public override BaseElement Clone(ElementCloneOptions options) {
			IfDefDirective clone = new IfDefDirective();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#endregion
		#region Public Properties
		public override LanguageElementType ElementType { get { return LanguageElementType.IfDefDirective; } }
		#endregion Public Properties
	}
}
