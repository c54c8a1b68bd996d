/*
 * A type reference that also carries an ancestor visibility and a virtual flag. Clone builds an
 * empty instance through the protected constructor, and CloneDataFrom then copies the base data
 * and these two values onto it.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public class AncestorTypeReference : TypeReferenceExpression {
		AncestorVisibilityType _AncestorVisibility;
		private bool _IsVirtual;
		/// <summary>
		/// Clone uses this parameterless constructor to get an empty instance before CloneDataFrom
		/// fills it in.
		/// </summary>
		protected AncestorTypeReference() {}
		public AncestorTypeReference(string type)
			: base(type) {
		}

		#region Overrides
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options) {
			if (source == null) return;
			base.CloneDataFrom(source, options);
			// A source of another type still has its base data copied. Only the visibility and the
			// virtual flag are skipped, so they keep their defaults.
			if (!(source is AncestorTypeReference)) return;
			AncestorTypeReference src = (AncestorTypeReference)source;
			this._AncestorVisibility = src.AncestorVisibility;
			this._IsVirtual = src.IsVirtual;
		}
		public override BaseElement Clone(ElementCloneOptions options) {
			AncestorTypeReference clone = new AncestorTypeReference();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#endregion
		#region Public Properties 
		public override LanguageElementType ElementType { get { return LanguageElementType.AncestorTypeReference; } }
		public AncestorVisibilityType AncestorVisibility { get { return _AncestorVisibility; } set { _AncestorVisibility = value; } }
		public bool IsVirtual { 
			get { return _IsVirtual; } 
			set { _IsVirtual = value; } 
		}
		#endregion Public Properties
	}
}
