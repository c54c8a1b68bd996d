/*
 * Represents a node that reports its element type as TypeOfExpression and owns at most one
 * type-reference child, held in _TypeReference. Construction, cloning, child replacement and
 * deserialization all assign that child through SetTypeReference, so a non-null child is always
 * passed this node via SetParent. Visiting and child enumeration expose only that child. WriteData
 * and ReadData must keep the same order: base data first, then the child.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using System;
	using System.ComponentModel;
	using System.Collections.Generic;

	[Serializable]
	internal class LiteTypeOfExpression : LiteExpression, ITypeOfExpression {
		LiteTypeReferenceExpression _TypeReference;
		public LiteTypeOfExpression()
			: base() {
		}
		public LiteTypeOfExpression(LiteTypeReferenceExpression typeReference) {
			SetTypeReference(typeReference);
		}

		#region Public Properties
		#region TypeReference
		public ITypeReferenceExpression TypeReference
		{
			get
			{
				return _TypeReference;
			}
		}
		#endregion
		#endregion

		#region Protected Methods

		#region SetTypeReference(typeReference) protected void SetTypeReference {
		/// <summary>
		/// Null is accepted and clears the child; SetParent is then skipped.
		/// </summary>
		protected void SetTypeReference(LiteTypeReferenceExpression typeReference) {
			_TypeReference = typeReference;
			if(_TypeReference == null)
				return;
			_TypeReference.SetParent(this);
		}
		#endregion
		#endregion

		#region Protected Virtual Methods

		#region CloneDataFrom(source) protected virtual void CloneDataFrom {
		/// <summary>
		/// A null source leaves this node unchanged, and a source of another type copies only base
		/// data. The child is cloned with the same options rather than shared. If the source has no
		/// child, this node's child is left untouched.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteTypeOfExpression))
				return;
			LiteTypeOfExpression typeOfExpression = (LiteTypeOfExpression)source;
			if(typeOfExpression._TypeReference != null)
				SetTypeReference(typeOfExpression._TypeReference.Clone(options) as LiteTypeReferenceExpression);
		}
		#endregion
		#endregion

		#region Visitor
		protected override void Accept(IElementVisitor visitor) {
			if(_TypeReference != null)
				visitor.Visit(_TypeReference);
		}

		#endregion

		#region GetAllChildren
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_TypeReference != null)
				yield return _TypeReference;
		}
		#endregion

		#region ReplaceChild
		/// <summary>
		/// Matches by ==; if newElement is not a LiteTypeReferenceExpression, the as-cast yields
		/// null and the child is cleared.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (_TypeReference == oldElement)
				SetTypeReference(newElement as LiteTypeReferenceExpression);
		}
		#endregion

		#region Public Methods

		#region Clone
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteTypeOfExpression clone = new LiteTypeOfExpression();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#endregion

		#region Resolve(resolver) public override IElement Resolve {
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if(resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		#endregion
		#region WriteData(writer) public override void WriteData {
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
			Write(writer, _TypeReference);
		}
		#endregion

		#region ReadData(reader) public override void ReadData {
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
			// The direct cast throws InvalidCastException if the stream holds a different element
			// type at this position.
			SetTypeReference((LiteTypeReferenceExpression)Read(reader));
		}
		#endregion

		#endregion

		#region Public Overrides
		public override LanguageElementType ElementType {
			get {
				return LanguageElementType.TypeOfExpression;
			}
		}
		public override int ImageIndex {
			get {
				return 90;
			}
		}

		#endregion

	}
}
