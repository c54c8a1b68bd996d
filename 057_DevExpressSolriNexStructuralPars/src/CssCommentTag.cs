/*
 * A CSS element that records which kind of comment tag it is. Cloning creates a fresh tag, copies
 * the base data, and then copies the kind.
 */
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.StructuralParser {
	public class CssCommentTag : BaseCssElement {
		private CommentTagKind _Kind;
		#region Public Properties
		public override CssLanguageElementType CssElementType { 
			get { return CssLanguageElementType.CommentTag; } 
		}
		public CommentTagKind Kind { 
			get { return _Kind; } 
			set { _Kind = value; } 
		}
		#endregion Public Properties
		#region Public Methods
		public override BaseElement Clone(ElementCloneOptions options) {
			CssCommentTag clone = new CssCommentTag();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#endregion Public Methods
		#region Internal Members
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options) {
			if (source == null) return;
			base.CloneDataFrom(source, options);
			// For a source of another type only the base data is copied, and Kind keeps its
			// default value.
			if (!(source is CssCommentTag)) return;
			CssCommentTag src = (CssCommentTag)source;
			this._Kind = src._Kind;
		}
		#endregion Internal Members
	}
}
