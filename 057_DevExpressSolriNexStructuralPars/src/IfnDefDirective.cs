/*
 * An if-style directive that reuses IfDirective's parsing and cloning of Expression. Its clone is
 * created as an IfnDefDirective so the copy keeps this element type.
 */
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.StructuralParser {
	public class IfnDefDirective : IfDirective {
		public IfnDefDirective() {

		}

		#region Overrides
		public override BaseElement Clone(ElementCloneOptions options) {
			IfnDefDirective clone = new IfnDefDirective();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#endregion
		#region Public Properties
		public override LanguageElementType ElementType { get { return LanguageElementType.IfnDefDirective; } }
		#endregion Public Properties
	}
}
