/*
 * Typed list of ResolvedReference entries built on CollectionBase. Entries are found either by the
 * entry object itself or by the reference element it holds. IsTypeReference and Filter both work
 * from the Reference side of each pair.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
    public class ResolvedReferenceCollection : CollectionBase {
        #region Generated code
        public int Add(ResolvedReference reference) {
            return List.Add(reference);
        }
        public int IndexOf(ResolvedReference reference) {
            return List.IndexOf(reference);
        }
        public void Insert(int index, ResolvedReference reference) {
            List.Insert(index, reference);
        }
        public void Remove(ResolvedReference reference) {
            List.Remove(reference);
        }
        /// <summary>
        /// Compares with ==, which ResolvedReference does not overload, so only the same instance
        /// is found and not an equal pair.
        /// </summary>
        public ResolvedReference Find(ResolvedReference reference) {
            foreach (ResolvedReference r in this) {
                if (r == reference) {
                    return r;
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Linear scan for the first entry whose Reference is this exact element. Returns -1 when
        /// there is none, so a duplicated reference only ever reports its first position.
        /// </summary>
        public int IndexOf(IElement reference) {
            int count = this.Count;
            for (int i = 0; i < count; ++i) {
                ResolvedReference r = this[i];
                if (r.Reference == reference) {
                    return i;
                }
            }
            return -1;
        }

        #region Contains
        public bool Contains(ResolvedReference reference) {
            return Find(reference) != null;
        }
        #endregion
        #region IsTypeReference
        /// <summary>
        /// True only when the reference is in the collection and its first entry's declaration
        /// appears in types. An unknown reference gives false without looking at types.
        /// </summary>
        public bool IsTypeReference(ITypeElement[] types, IElement reference) {
            int index = this.IndexOf(reference);
            if (index < 0 || index >= this.Count) {
                return false;
            }
            IElement declaration = this[index].Declaration;

            return IElementCollection.IndexOf(types, declaration) >= 0;
        }
        #endregion
        #region Filter
        /// <summary>
        /// Tests only the Reference of each entry, never the Declaration. The result keeps the
        /// source order and holds the same entry instances.
        /// </summary>
        public ResolvedReferenceCollection Filter(IElementFilter filter) {
            if (filter == null) {
                throw new ArgumentNullException("filter");
            }
            ResolvedReferenceCollection result = new ResolvedReferenceCollection();
            for (int i = 0; i < Count; ++i) {
                ResolvedReference rr = this[i];
                if (filter.Apply(rr.Reference)) {
                    result.Add(rr);
                }
            }
            return result;
        }
        #endregion
        #region Indexer
        public ResolvedReference this[int index] {
            get {
                // Casts on read. Because Add and Insert are typed, the cast holds for entries
                // added through this class.
                return (ResolvedReference)List[index];
            }
            set {
                List[index] = value;
            }
        }
        #endregion
    }
}
