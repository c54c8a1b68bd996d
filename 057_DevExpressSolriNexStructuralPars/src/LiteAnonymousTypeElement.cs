/*
 * Represents an anonymous type as a lite type element with one fixed placeholder name and reports
 * it to callers as a Class. Cloning builds a new instance with that same name and copies the
 * source's state through CloneDataFrom. Serialization adds nothing to what the base type reads and
 * writes.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteAnonymousTypeElement : LiteTypeElement, IAnonymousTypeElement
	{
		/// <summary>
		/// Every anonymous element starts with the same placeholder name, so the name alone cannot
		/// tell two of them apart.
		/// </summary>
		public LiteAnonymousTypeElement()
			: base("<$AnonymousTypeElement$>")
		{ }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			// The parameterless constructor is used here, so the clone starts with the placeholder
			// name before CloneDataFrom copies the source's data.
			LiteAnonymousTypeElement result = new LiteAnonymousTypeElement();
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
