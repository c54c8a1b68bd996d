/*
 * Models a finally block as a statement that owns an ordered list of child elements, created only
 * when needed. Children arrive through AddChild, a deep clone or ReadData. CodeChildren, Accept
 * and GetAllChildren expose them in list order. ReadData and WriteData first delegate to the base
 * and then handle the child list, so the two must keep the same order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    class LiteFinallyStatement : LiteStatement, IFinallyStatement
    {
        /// <summary>
        /// Null until the first child is added, cloned or read; every reader checks for null
        /// instead of forcing the list to be created.
        /// </summary>
        private IElementCollection _ChildrenList;

        public LiteFinallyStatement()
        {
        }

        protected override void Accept(IElementVisitor visitor)
        {
            if (_ChildrenList != null)
                LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_ChildrenList != null)
                foreach (LiteElement item in _ChildrenList)
                    yield return item;
        }

        /// <summary>
        /// Base state is copied first, even when source is another type. Only a
        /// LiteFinallyStatement source also has its children deep-cloned and passed to SetParent
        /// with this instance.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteFinallyStatement))
                return;
            LiteFinallyStatement castedSource = (LiteFinallyStatement)source;
            if (castedSource._ChildrenList != null)
            {
                _ChildrenList = castedSource._ChildrenList.DeepClone(options);
                SetParent(_ChildrenList);
            }
        }

        /// <summary>
        /// Null is ignored; otherwise the lazy ChildrenList getter creates the list if needed
        /// before LiteElementHelper.AddElement attaches the element with this node as owner.
        /// </summary>
        public override void AddChild(LiteElement element)
        {
            if (element == null)
                return;
            LiteElementHelper.AddElement(this, ChildrenList, element);
        }

        /// <summary>
        /// Only replaces an element already found in the child list; any other oldElement leaves
        /// the list unchanged.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (LiteElementHelper.Contains(_ChildrenList, oldElement))
                LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteFinallyStatement result = new LiteFinallyStatement();
            result.CloneDataFrom(this, options);
            return result;
        }

        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            ReadElements(ref _ChildrenList, reader);
        }

        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            Write(writer, _ChildrenList);
        }

        private IElementCollection ChildrenList
        {
            get
            {
                if (_ChildrenList == null)
                    _ChildrenList = new IElementCollection();
                return _ChildrenList;
            }
        }
        /// <summary>
        /// Returns the empty collection from EmptyLiteElements while no list exists, so reading
        /// children never creates one.
        /// </summary>
        public override IElementCollection CodeChildren
        {
            get
            {
                if (_ChildrenList == null)
                    return EmptyLiteElements.EmptyIElementCollection;
                return _ChildrenList;
            }
        }

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.Finally; }
        }
        public override int ImageIndex
        {
            get { return (int)dxImageType.Finally; }
        }
    }
}
