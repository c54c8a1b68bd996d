/*
 * Represents a volatile variable declaration: it keeps the variable declaration's name, type and
 * stored data unchanged and only reports the Volatile element type and a true IsVolatile.
 */
using System;
using System.IO;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	internal class LiteVolatileStatement : LiteVariableDeclarationStatement
	{
		public LiteVolatileStatement()
		{
		}
		public LiteVolatileStatement(string name, LiteTypeReferenceExpression type) : base(name, type)
		{
		}
		#region ISerializableElement Members
		public override LiteElement Clone(ElementCloneOptions options)
		{
			// Cloning through a new instance of this type keeps IsVolatile true on the copy.
			LiteVolatileStatement result = new LiteVolatileStatement();
			result.CloneDataFrom(this, options);
			return result;
		}

		public override void ReadData(BinaryReader reader)
		{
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
				return LanguageElementType.Volatile;
			}
		}
		public override bool IsVolatile
		{
			get
			{
				return true;
			}
		}
		#endregion
	}
}
