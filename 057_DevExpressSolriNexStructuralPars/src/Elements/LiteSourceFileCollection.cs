/*
 * Adapts the generic NodeList to ISourceFileCollection. CreateInstance lets the base build new
 * lists of this same type, and the explicit interface members forward to the base list. The
 * indexer uses as, so an item that is not an ISourceFile reads as null instead of throwing.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
    /// <summary>
    /// Same shape, for ISourceFile items.
    /// </summary>
    [Serializable]
    class LiteSourceFileCollection : NodeList, ISourceFileCollection, ISerializableCollection
    {
        protected override NodeList CreateInstance() { return new LiteSourceFileCollection(); }
        public CollectionType CollectionType { get { return CollectionType.SourceFileCollection; } }

        #region ISourceFileCollection Members

        int ISourceFileCollection.IndexOf(ISourceFile f)
        {
            return this.IndexOf(f);
        }

        ISourceFile ISourceFileCollection.this[int index]
        {
            get
            {
                return this[index] as ISourceFile;
            }
        }
        #endregion
    }
}
