/*
 * A named element reference that also carries a single type character, stored alongside the name
 * and modifier flag kept by LiteElementReferenceExpression. The character is copied on clone and
 * written after the base data when serialized.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using System;
	using System.ComponentModel;

	//DXCOMMENT: A reference to a language element - made up of a name, a type indicator, and potential modifiers
	[Serializable]
	internal class LiteTypedElementReferenceExpression : LiteElementReferenceExpression, ITypedElementReferenceExpression {
		/// <summary>
		/// Holds the zero char after the parameterless constructor until it is set or read from a
		/// stream.
		/// </summary>
		char _TypeCharacter;

		public LiteTypedElementReferenceExpression()
			: base() {
		}
		public LiteTypedElementReferenceExpression(string name, bool isModified, char typeCharacter)
			: base(name, isModified) {
			_TypeCharacter = typeCharacter;
		}

		/// <summary>
		/// Shorthand that passes false for isModified.
		/// </summary>
		public LiteTypedElementReferenceExpression(string name, char typeCharacter)
			: this(name, false, typeCharacter) {
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteTypedElementReferenceExpression clone = new LiteTypedElementReferenceExpression();
			clone.CloneDataFrom(this, options);
			return clone;
		}

		#region Public Properties

		#region TypeCharacter
		public char TypeCharacter
		{
			get
			{
				return _TypeCharacter;
			}
			set
			{
				SetTypeChar(value);
			}
		}
		#endregion

		#region SetTypeChar(ch) public void SetTypeChar {
		public void SetTypeChar(char ch) {
			_TypeCharacter = ch;
		}
		#endregion
		#endregion

		#region Protected Virtual Methods

		#region CloneDataFrom(source) protected virtual void CloneDataFrom {
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			// A source of another type contributes only base data and leaves the character
			// unchanged.
			if(!(source is LiteTypedElementReferenceExpression))
				return;
			LiteTypedElementReferenceExpression typedReference = (LiteTypedElementReferenceExpression)source;
			_TypeCharacter = typedReference._TypeCharacter;

		}
		#endregion
		#endregion

		#region Public Methods

		#region WriteData(writer) public override void WriteData {
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
			// BinaryWriter encodes the char with the writer's text encoding, so the reader must
			// use a compatible encoding for ReadChar to return the same character.
			writer.Write(_TypeCharacter);
		}
		#endregion

		#region ReadData(reader) public override void ReadData {
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
			// Read after the base data, the same order WriteData uses; reading out of order
			// misplaces every later field.
			_TypeCharacter = reader.ReadChar();
		}
		#endregion

		#endregion

		#region Public Overrides
		public override LanguageElementType ElementType {
			get {
				return LanguageElementType.TypedElementReferenceExpression;
			}
		}
		#endregion
	}
}
