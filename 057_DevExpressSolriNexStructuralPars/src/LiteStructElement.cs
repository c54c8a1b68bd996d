/*
 * Models a type element that reports Struct as its element type and 49 as its image index, and
 * adds no state to its base. Clone keeps the runtime type by building this class before copying
 * data, and serialization only defers to the base. The ref and value struct elements derive from
 * it and inherit this image index.
 */
using System;
using EnvDTE;
using DevExpress.SolriNex.PlugInCore;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteStructElement : LiteTypeElement, IStructElement
	{
		public LiteStructElement()
			: base()
		{
		}
		public LiteStructElement(string name)
			: base(name)
		{
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteStructElement result = new LiteStructElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(System.IO.BinaryWriter writer)
		{
			base.WriteData(writer);
		}
		public override void ReadData(System.IO.BinaryReader reader)
		{
			base.ReadData(reader);
		}
		#region ILanguageElement
		public override LanguageElementType ElementType { get { return LanguageElementType.Struct; } }
		#endregion
		#region IHasImageIndex
		public override int ImageIndex { get { return 49; } }
		#endregion
	}
}
