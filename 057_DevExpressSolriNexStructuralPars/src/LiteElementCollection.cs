/*
 * Holds LiteElement items and turns them into the parser's other element containers: implicit
 * conversions build a new NodeList or IElementCollection filled in the same order, and
 * GetEnumerable streams the items as IElement.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DevExpress.SolriNex.StructuralParser {
    internal class LiteElementCollection : Collection<LiteElement>, ISerializableCollection {
        /// <summary>
        /// The elements as a node list (a copy), as the element visitors and parent setters take them.
        /// </summary>
        public static implicit operator NodeList(LiteElementCollection elements) {
            // A null collection converts to a null list, not an empty one.
            if (elements == null)
                return null;
            NodeList result = new NodeList();
            foreach (LiteElement element in elements)
                result.Add(element);
            return result;
        }
        public IElementCollection ToIElementCollection() {
            IElementCollection converted = new IElementCollection(); 
            converted.AddRange(this);
            return converted;
        }
        public static implicit operator IElementCollection(LiteElementCollection collection) {
            return collection.ToIElementCollection();
        }
        public IEnumerable<IElement> GetEnumerable() {
            // Items are yielded lazily, so the collection is read only when the caller enumerates.
            foreach (var element in this)
                yield return element;
        }
        public CollectionType CollectionType {
            // The same constant for every instance, naming this collection kind to
            // ISerializableCollection users.
            get { return DevExpress.SolriNex.StructuralParser.CollectionType.LiteElementCollection; }
        }
    }
}
