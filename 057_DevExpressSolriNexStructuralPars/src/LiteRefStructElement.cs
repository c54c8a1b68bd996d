/*
 * Gives the struct element a distinct runtime type that reports ManagedStruct as its element type
 * and adds no state. Clone builds this same type so the copy keeps that identity. Serialization
 * only defers to the base.
 */
using System;
using EnvDTE;
using DevExpress.SolriNex.PlugInCore;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteRefStructElement : LiteStructElement, IRefStructElement
	{
		public LiteRefStructElement()
			: base()
		{
		}
		public LiteRefStructElement(string name)
			: base(name)
		{
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteRefStructElement result = new LiteRefStructElement();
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
		public override LanguageElementType ElementType { get { return LanguageElementType.ManagedStruct; } }
		#endregion
	}
}
