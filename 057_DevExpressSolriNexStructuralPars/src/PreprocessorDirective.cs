/*
 * Base parse for preprocessor directives. It runs the code-element parse, drops the first token,
 * and hands any remaining tokens to data.HandleQueue. The directive reports that it completes the
 * previous element.
 */
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.StructuralParser {
	public class PreprocessorDirective : CodeElement {
		public PreprocessorDirective() {

		}
		#region Public Members
		public override void Parse(ParseData data) {
			base.Parse(data);
			// Dequeue runs with no count check, so at least one token must be queued.
			Token preprocessorToken = data.Dequeue();	// #
			if (data.TokenCount > 0) 
				data.HandleQueue();
		}
		#endregion
		#region Internal Members
		public override BaseElement Clone(ElementCloneOptions options) {
			PreprocessorDirective clone = new PreprocessorDirective();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override bool CompletesPrevious { get { return true; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.PreprocessorDirective; } }

		#endregion Internal Members
	}
}
