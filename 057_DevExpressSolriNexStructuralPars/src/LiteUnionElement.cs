/*
 * Gives the class element a distinct runtime type that reports Union as its element type and adds
 * no state. Clone builds this same type so the copy keeps that identity. WriteData and ReadData
 * only defer to the base.
 */
using System;
using EnvDTE;
using DevExpress.SolriNex.PlugInCore;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteUnionElement : LiteClassElement, IUnionElement
	{
		public LiteUnionElement()
			: base()
		{
		}

		public LiteUnionElement(string name)
			: base(name)
		{
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteUnionElement result = new LiteUnionElement();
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
		public override LanguageElementType ElementType { get { return LanguageElementType.Union; } }
		#endregion
	}
}
