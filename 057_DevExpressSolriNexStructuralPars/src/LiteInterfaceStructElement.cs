/*
 * Represents an interface struct: an interface element that reports itself as
 * LanguageElementType.InterfaceStruct. It inherits its image index and all serialization from
 * LiteInterfaceElement. Clone is overridden so that copies keep this derived type.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteInterfaceStructElement : LiteInterfaceElement, IInterfaceStructElement
	{
		public LiteInterfaceStructElement()
		{}
		public LiteInterfaceStructElement(string name)
			: base(name)
		{}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			// Overriding Clone ensures the copy is a LiteInterfaceStructElement; without it the
			// inherited Clone would produce a plain LiteInterfaceElement.
			LiteInterfaceStructElement result = new LiteInterfaceStructElement();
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
			get { return LanguageElementType.InterfaceStruct; }
		}
	}
}
