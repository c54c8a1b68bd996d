/*
 * Represents a class declaration as a lite type element that reports itself as
 * LanguageElementType.Class. It adds no state of its own, so serialization only defers to the base
 * type. Cloning builds a new instance and copies the state through CloneDataFrom.
 */
using System;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteClassElement : LiteTypeElement, IClassElement
	{
		public LiteClassElement()
		{}
		public LiteClassElement(string name)
			: base(name)
		{}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			// The empty constructor is used, and CloneDataFrom then copies the name and the rest
			// of the base data from the source.
			LiteClassElement result = new LiteClassElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Class; }
		}
		public override int ImageIndex
		{
			get
			{
				return 5;
			}
		}
	}
}
