/*
 * Represents a remove-handler statement that reuses the handler statement base for its event and
 * address-of expressions, changing only the reported element type and image index.
 */
using System;
using System.IO;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	internal class LiteRemoveHandlerStatement : LiteHandlerStatement, IRemoveHandlerStatement
	{
		public LiteRemoveHandlerStatement()
		{
		}
		public LiteRemoveHandlerStatement(LiteExpression expression, LiteExpression addressOfExpression) : base(expression, addressOfExpression)
		{
		}
		#region ISerializableElement Members
		public override LiteElement Clone(ElementCloneOptions options)
		{
			// A fresh instance of this type is needed so that a clone keeps the remove-handler
			// element type.
			LiteRemoveHandlerStatement result = new LiteRemoveHandlerStatement();
			result.CloneDataFrom(this, options);
			return result;
		}

		public override void ReadData(BinaryReader reader)
		{
			// Adds no fields, so the stored layout is exactly the base's.
			base.ReadData(reader);
		}

		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
		}
		#endregion
		#region ILiteElement Members
		public override LanguageElementType ElementType
		{
			get
			{
				return LanguageElementType.RemoveHandler;
			}
		}

		public override int ImageIndex
		{
			get
			{
				return 58;
			}
		}
		#endregion
	}
}
