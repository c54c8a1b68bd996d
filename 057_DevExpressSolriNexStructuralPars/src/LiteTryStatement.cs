/*
 * Represents a try statement whose contained elements live in one lazily created collection.
 * Adding a child creates the collection on demand. CodeChildren, visiting and child enumeration
 * treat a missing collection as empty and do not allocate one. Cloning deep-copies the collection
 * and re-parents the copy to the new statement. Persistence writes the collection after the base
 * data.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    class LiteTryStatement : LiteStatement, ITryStatement
    {
        /// <summary>
        /// Only this class assigns this private field, which stays null until AddChild, cloning or
        /// ReadData fills it, so every reader checks for null.
        /// </summary>
        IElementCollection _ChildrenList;

        public LiteTryStatement()
        {
        }

        protected override void Accept(IElementVisitor visitor)
        {
            // Without a collection there is nothing to visit, so no visitor call is made.
            if (_ChildrenList != null)
                LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_ChildrenList != null)
                foreach (IElement element in _ChildrenList)
                    yield return element;
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteTryStatement))
                return;
            LiteTryStatement typedSource = (LiteTryStatement)source;
            // A source with no children leaves this statement's collection untouched; otherwise
            // the copy replaces it entirely instead of being merged.
            if (typedSource._ChildrenList != null)
            {
                _ChildrenList = typedSource._ChildrenList.DeepClone(options);
                // The deep copy is attached to this statement, so the cloned children belong to
                // the new tree rather than to the source's.
                SetParent(_ChildrenList);
            }
        }

        public override void AddChild(LiteElement element)
        {
            if (element == null)
                return;
            // This goes through the ChildrenList property rather than the field, so the first
            // added child allocates the collection.
            LiteElementHelper.AddElement(this, ChildrenList, element);
        }

        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            // Only elements held in the collection are replaced. Any other element is ignored, and
            // there is no fallback to a base ReplaceChild.
            if (LiteElementHelper.Contains(_ChildrenList, oldElement))
                LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteTryStatement result = new LiteTryStatement();
            result.CloneDataFrom(this, options);
            return result;
        }

        #region IPersistence Members

        public override void ReadData(System.IO.BinaryReader reader)
        {
            base.ReadData(reader);
            // The field is passed by ref so that ReadElements can assign the collection it reads
            // from the stream.
            ReadElements(ref _ChildrenList, reader);
        }

        public override void WriteData(System.IO.BinaryWriter writer)
        {
            base.WriteData(writer);
            // This mirrors ReadData: the collection is written right after the base data, even
            // when it is null.
            LiteElement.Write(writer, _ChildrenList);
        }

        #endregion

        /// <summary>
        /// This is the allocating accessor used on the write path; CodeChildren is the read-side
        /// counterpart that does not allocate.
        /// </summary>
        IElementCollection ChildrenList
        {
            get
            {
                if (_ChildrenList == null)
                    _ChildrenList = new IElementCollection();
                return _ChildrenList;
            }
        }

        public override IElementCollection CodeChildren
        {
            get
            {
                // Returns a shared empty collection, so callers always get a non-null value
                // without storage being created for them.
                if (_ChildrenList == null)
                    return EmptyLiteElements.EmptyIElementCollection;
                else
                    return _ChildrenList;
            }
        }

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.Try; }
        }

        public override int ImageIndex
        {
            get { return 52; }
        }
    }
}
