/*
 * Represents an enum declaration as a type element that also carries its underlying type as a
 * string. The underlying type is copied when the element is cloned and appended to the binary
 * stream after the base data.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteEnumerationElement : LiteTypeElement, IEnumerationElement
	{
		private string _UnderlyingType;
		public LiteEnumerationElement()
		{}
		public LiteEnumerationElement(string name)
			: base(name)
		{}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteEnumerationElement))
				return;
			LiteEnumerationElement src = (LiteEnumerationElement)source;
			// When the source has no underlying type, this element keeps whatever value it already
			// had instead of being reset to null.
			if (src._UnderlyingType != null)
			{
				_UnderlyingType = src._UnderlyingType;
			}
		}
		#region ITemplateEnumerationElement Members

		#region IEnumerationElement Members
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteEnumerationElement result = new LiteEnumerationElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// BinaryWriter.Write(string) throws on null, so an unset UnderlyingType is saved as an empty string.
		/// </summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			writer.Write(_UnderlyingType ?? String.Empty);
		}
		/// <summary>
		/// Because WriteData stores null as an empty string, an underlying type that was never set
		/// reads back as an empty string, not null.
		/// </summary>
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			_UnderlyingType = reader.ReadString();
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Enum; }
		}
		public override int ImageIndex
		{
			get
			{
				return 16;
			}
		}
		#endregion

		public string UnderlyingType
		{
			get
			{
				return _UnderlyingType;
			}
			set
			{
				_UnderlyingType = value;
			}
		}
		#endregion
	}
}
