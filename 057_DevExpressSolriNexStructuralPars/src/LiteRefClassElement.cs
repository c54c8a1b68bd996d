/*
 * Gives the class element a distinct runtime type that reports ManagedClass as its element type
 * and adds no state. Clone builds this same type so the copy keeps that identity. WriteData and
 * ReadData only defer to the base.
 */
using System;
using EnvDTE;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteRefClassElement : LiteClassElement, IRefClassElement
	{
		public LiteRefClassElement()
			: base()
		{
		}
		public LiteRefClassElement(string name)
			: base(name)
		{
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteRefClassElement result = new LiteRefClassElement();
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
		public override LanguageElementType ElementType { get { return LanguageElementType.ManagedClass; } }
		#endregion
	}
}
