/*
 * Represents a module declaration as a lite type element that reports itself as
 * LanguageElementType.Module. It adds no state, so serialization only defers to the base type, and
 * its image index equals the one used for class elements.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteModuleElement : LiteTypeElement, IModuleElement
	{
		public LiteModuleElement()
		{}
		public LiteModuleElement(string name)
			: base(name)
		{}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			// A new instance is built and then filled through CloneDataFrom, so the copy keeps the
			// module element type.
			LiteModuleElement result = new LiteModuleElement();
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
			get { return LanguageElementType.Module; }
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
