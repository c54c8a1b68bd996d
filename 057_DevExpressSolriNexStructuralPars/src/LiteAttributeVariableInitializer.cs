/*
 * Attribute variable initializer node that reuses the binary operator expression for its left and
 * right parts and adds no data, so its stream layout is exactly the base layout.
 */
using System;
using System.IO;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteAttributeVariableInitializer : LiteBinaryOperatorExpression, IAttributeVariableInitializer
	{
		public LiteAttributeVariableInitializer()
			: base() { }
		public LiteAttributeVariableInitializer(LiteExpression left, LiteExpression right)
			: base(left, right) { }
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			// Overriding Clone keeps the copy as this type; the base Clone would build a plain
			// LiteBinaryOperatorExpression.
			LiteAttributeVariableInitializer result = new LiteAttributeVariableInitializer();
			result.CloneDataFrom(this, options);
			return result;
		}
		#region Implementation of ISerializable
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
		}
		#endregion
		#region Implementation of ILanguageElement
		public override LanguageElementType ElementType { get { return LanguageElementType.AttributeVariableInitializer; } }
		#endregion
	}
}
