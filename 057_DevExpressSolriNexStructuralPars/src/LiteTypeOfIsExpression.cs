/*
 * Models an is-check whose right side is a type reference, keeping both operands in the
 * LiteTypeCheckExpression base and exposing them under the Expression and TypeReference names. It
 * adds no fields, so cloning and serialization rely on the base data.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using System;
	using System.ComponentModel;

	//DXCOMMENT: this is an is statement that resolves to a type
	[Serializable]
	internal class LiteTypeOfIsExpression : LiteTypeCheckExpression, ITypeOfIsExpression {
		public LiteTypeOfIsExpression()
			: base() {
		}
		public LiteTypeOfIsExpression(LiteExpression expression, LiteTypeReferenceExpression typeReference)
			: base(expression, typeReference) {
		}
		#region Public Properties
		#region Expression
		public IExpression Expression
		{
			get
			{
				return LeftSide;
			}
		}
		#endregion
		#region TypeReference
		public ITypeReferenceExpression TypeReference
		{
			get
			{
				// Direct cast: if RightSide holds something that is not an
				// ITypeReferenceExpression, reading this property throws InvalidCastException.
				return (ITypeReferenceExpression)RightSide;
			}
		}
		#endregion
		#endregion

		#region Public Methods

		#region Clone
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			// The inherited CloneDataFrom supplies all data, since this type adds no fields.
			LiteTypeOfIsExpression clone = new LiteTypeOfIsExpression();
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
		/// <summary>
		/// Adds nothing to the stream, so the layout equals the base type's.
		/// </summary>
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
		}
		#endregion

		#region ReadData(reader) public override void ReadData {
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
		}
		#endregion

		#endregion

		#region Public Overrides
		public override LanguageElementType ElementType {
			get {
				return LanguageElementType.TypeOfIsExpression;
			}
		}
		#endregion

	}
}
