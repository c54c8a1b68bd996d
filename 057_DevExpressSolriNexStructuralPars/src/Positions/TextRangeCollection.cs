/*
 * A node list of ranges that reports its kind as TextRangeCollection and hands out each item as a
 * TextRange, whether it was stored as a SourceRange or as a TextRange.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class TextRangeCollection : NodeList, ITextRangeCollection, ISerializableCollection
	{
		protected override NodeList CreateInstance()
		{
			return new TextRangeCollection();
		} //CreateInstance
		#region ISerializableCollection Members

		public CollectionType CollectionType { get { return CollectionType.TextRangeCollection; } }

		#endregion
		#region ITextRangeCollection Members

		int ITextRangeCollection.IndexOf(TextRange r)
		{
			return base.IndexOf(r);
		} //IndexOf

		TextRange ITextRangeCollection.this[int index]
		{
			get {
				object item = this[index];
				// A SourceRange goes through its conversion to TextRange; any other item is cast
				// directly, so an item of neither type fails the cast.
				if(item is SourceRange)
					return (TextRange)(SourceRange)item;
				else
					return (TextRange)item;
			}
		}
		#endregion
	} //TextRangeCollection
}
