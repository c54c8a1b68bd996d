/*
 * Describes an array type by its element type and its rank, the number of dimensions. The rank is
 * appended to the binary stream after the base data.
 */
using System;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteArrayTypeElement : LiteTypeElement, IArrayTypeElement
	{
		private ITypeElement _BaseType;
		private int _Rank;
		public LiteArrayTypeElement()
		{}
		/// <summary>
		/// rank is stored as given; no range check is made, so zero or negative values are kept.
		/// </summary>
		public LiteArrayTypeElement(ITypeElement baseType, int rank)
		{
			_BaseType = baseType;
			_Rank = rank;
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			// The rank is written as a 4-byte Int32 after the base data, and ReadData reads it
			// back from the same position, so the two methods must stay in step.
			writer.Write(_Rank);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			_Rank = reader.ReadInt32();
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.TypeDeclaration; }
		}

		public override int ImageIndex
		{
			get
			{
				return 5;
			}
		}
		public ITypeElement BaseType
		{
			get
			{
				return _BaseType;
			}
		}
		public int Rank
		{
			get
			{
				return _Rank;
			}
		}
	}
}
