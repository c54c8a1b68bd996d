/*
 * Represents an interface class: an interface element that reports itself as
 * LanguageElementType.InterfaceClass. It keeps the image index and all serialization of
 * LiteInterfaceElement and adds no state of its own. Clone is overridden so that copies keep this
 * derived type.
 */
using System;
using System.IO;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteInterfaceClassElement : LiteInterfaceElement, IInterfaceClassElement
	{
		public LiteInterfaceClassElement()
		{}
		public LiteInterfaceClassElement(string name)
			: base(name)
		{}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			// Overriding Clone ensures the copy is a LiteInterfaceClassElement; without it the
			// inherited Clone would produce a plain LiteInterfaceElement.
			LiteInterfaceClassElement result = new LiteInterfaceClassElement();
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
			get { return LanguageElementType.InterfaceClass; }
		}
	}
}
