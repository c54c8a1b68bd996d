/*
 * Models a simple, unqualified type reference with generic type arguments, kept in a collection
 * that is created only when needed. Accept and GetAllChildren cover only the argument list and do
 * not call the base class. Cloning, serialization and child replacement do go through the base
 * class, and the argument list is handled after it. While no argument has been added, cloned or
 * read, the field is null and TypeArguments returns a shared empty collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    class LiteSimpleGenericTypeReferenceExpression : LiteSimpleTypeReferenceExpression
    {
        /// <summary>
        /// Null until an argument is added, cloned or read.
        /// </summary>
        private LiteTypeReferenceExpressionCollection _TypeArgumentsList;
        public LiteSimpleGenericTypeReferenceExpression()
            : base()
        {
        }
        public LiteSimpleGenericTypeReferenceExpression(string name)
            : base(name)
        {
        }
        /// <summary>
        /// Visits only the type arguments, and only when the list exists.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
            if (_TypeArgumentsList != null)
                LiteModelUtils.VisitNodeList(_TypeArgumentsList, visitor);
        }
        /// <summary>
        /// Yields the arguments in list order. A node with no list yields nothing.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<IElement> GetAllChildren()
        {
            if (_TypeArgumentsList != null)
                foreach (IElement element in _TypeArgumentsList)
                    yield return element;
        }

        /// <summary>
        /// A null source is ignored. A source of another type supplies only its base data.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            LiteSimpleGenericTypeReferenceExpression other = source as LiteSimpleGenericTypeReferenceExpression;
            if (other == null)
                return;
            if (other._TypeArgumentsList != null)
            {
                // Deep-cloning gives the copy its own argument elements, and reparenting makes
                // this node their owner.
                _TypeArgumentsList = other._TypeArgumentsList.DeepClone(options) as LiteTypeReferenceExpressionCollection;
                SetParent(_TypeArgumentsList);
            }
        }
        /// <summary>
        /// Checks the argument list first and passes any element not found there to the base class.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (LiteElementHelper.Contains(_TypeArgumentsList, oldElement))
                LiteElementHelper.Replace(_TypeArgumentsList, oldElement, newElement);
            else
                base.ReplaceChild(oldElement, newElement);
        }
        #region ITypeArgumentsExchange
        /// <summary>
        /// Creates the collection on first use, so only adding an argument allocates one.
        /// </summary>
        private LiteTypeReferenceExpressionCollection TypeArgumentsList
        {
            get
            {
                if (_TypeArgumentsList == null)
                    _TypeArgumentsList = new LiteTypeReferenceExpressionCollection();
                return _TypeArgumentsList;
            }
        }
        /// <summary>
        /// Never returns null. With no arguments it gives the shared empty collection without
        /// allocating.
        /// </summary>
        public override ITypeReferenceExpressionCollection TypeArguments
        {
            get
            {
                if (_TypeArgumentsList == null)
                    return EmptyLiteElements.EmptyITypeReferenceExpressionCollection;
                return _TypeArgumentsList;
            }
        }
        /// <summary>
        /// A non-Lite argument becomes null after the cast and is silently dropped by the overload
        /// below.
        /// </summary>
        public override void AddTypeArgument(ITypeReferenceExpression argument)
        {
            AddTypeArgument(argument as LiteTypeReferenceExpression);
        }
        public void AddTypeArgument(LiteTypeReferenceExpression argument)
        {
            // A null argument is ignored. Otherwise it is added with this node as owner, creating
            // the list if needed.
            if (argument == null)
                return;
            LiteElementHelper.AddElement(this, TypeArgumentsList, argument);
        }
        public void RemoveTypeArgument(LiteTypeReferenceExpression argument)
        {
            // Works on the field directly and never creates a list.
            LiteElementHelper.RemoveElement(_TypeArgumentsList, argument);
        }
        #endregion
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteSimpleGenericTypeReferenceExpression result = new LiteSimpleGenericTypeReferenceExpression();
            result.CloneDataFrom(this, options);
            return result;
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            // The base data is written first and then the argument list. ReadData reads them in
            // that order.
            Write(writer, _TypeArgumentsList);
        }
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            ReadElements<LiteTypeReferenceExpressionCollection>(ref _TypeArgumentsList, reader);
        }
    }
}
