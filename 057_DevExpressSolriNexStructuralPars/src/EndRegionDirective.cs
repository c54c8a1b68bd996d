/*
 * Closes the region currently open on the parser. It sets the region's end token length from the
 * current token, extends the region to the last token's range, and moves the parser back to the
 * parent region. After that it always runs the base preprocessor parse on the queued tokens.
 */
using System;
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.StructuralParser {
	public class EndRegionDirective : PreprocessorDirective {
		protected string _Comment;
		public EndRegionDirective() {
			// Comment starts as an empty string rather than null.
			_Comment = string.Empty; 
		}
		#region Public Members
		public override void Parse(ParseData data) {
			// With no parser or no open region these steps are skipped, but base.Parse below still
			// runs.
			if (data != null && data.Parser != null) {
				RegionDirective region = data.Parser.RegionContext;
				if (region != null) {
					Token currentToken = data.CurrentToken;
					region.SetEndTokenLength(currentToken);
					Token lastToken = data.LastToken;
					region.SetEnd(lastToken.Range);
					// This must come after both end updates, because it changes which region
					// RegionContext returns.
					data.Parser.GotoParentRegion();

				}
			}
			base.Parse(data);
		}
		#endregion
		#region Internal Members
		public override BaseElement Clone(ElementCloneOptions options) {
			EndRegionDirective clone = new EndRegionDirective();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override bool CompletesPrevious { get { return true; } }
		#endregion
		#region Public Properties
		public override LanguageElementType ElementType { get { return LanguageElementType.EndRegionDirective; } }
		public string Comment { get { return _Comment; } set { _Comment = value; } }
		#endregion Public Properties
	}
	
}
