/*
 * Models a qualified type reference that also carries generic type arguments, adding to the
 * qualified base a single collection of argument expressions that is created only when needed.
 * Child enumeration, visiting, cloning and binary serialization each run the base behavior first
 * and then handle the arguments. As a result, base data always comes before the arguments, both in
 * child order and in the stream. The argument field stays null until an argument is added, cloned
 * or read. While it is null, TypeArguments hands out a shared empty collection rather than null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    class LiteQualifiedGenericTypeReferenceExpression : LiteQualifiedTypeReferenceExpression
    {
        private LiteTypeReferenceExpressionCollection _TypeArgumentsList;
        /// <summary>
        /// Yields every base child first, then each type argument in list order. With two
        /// arguments, the sequence ends with those two, in the order they were added.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<IElement> GetAllChildren()
        {
            IEnumerable<IElement> baseIterator = base.GetAllChildren();
            foreach (IElement element in baseIterator)
                yield return element;
            if (_TypeArgumentsList != null)
            {
                foreach (IElement element in _TypeArgumentsList)
                    yield return element;
            }
        }
        #region Construction
        public LiteQualifiedGenericTypeReferenceExpression()
            : base()
        {
        }
        public LiteQualifiedGenericTypeReferenceExpression(string name, LiteTypeReferenceExpression baseType)
            : base(name, baseType)
        {
        }
        #endregion

        #region Data
        /// <summary>
        /// A null source leaves this node untouched, and a source of another type contributes only
        /// its base data.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            LiteQualifiedGenericTypeReferenceExpression other = source as LiteQualifiedGenericTypeReferenceExpression;
            if (other == null)
                return;
            if (other._TypeArgumentsList != null)
            {
                // Deep-cloning gives the copy its own argument elements, so editing the clone's
                // arguments cannot change the source.
                _TypeArgumentsList = other._TypeArgumentsList.DeepClone(options) as LiteTypeReferenceExpressionCollection;
                // Reparents the cloned list so its elements belong to this node rather than to the
                // source they were copied from.
                SetParent(_TypeArgumentsList);
            }
        }
        /// <summary>
        /// Visits the base part before the arguments, matching the order used by GetAllChildren.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
            base.Accept(visitor);
            if (_TypeArgumentsList != null)
                LiteModelUtils.VisitNodeList(_TypeArgumentsList, visitor);
        }
        /// <summary>
        /// The argument list is searched first. Any element not found there is handed to the base
        /// class to replace.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (LiteElementHelper.Contains(_TypeArgumentsList, oldElement))
                LiteElementHelper.Replace(_TypeArgumentsList, oldElement, newElement);
            else
                base.ReplaceChild(oldElement, newElement);
        }
        #endregion
        #region ITypeArgumentsExchange
        /// <summary>
        /// Creates the collection on first use. Add goes through here, so the field gets a list
        /// only when an argument is actually added.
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
        /// Never returns null: with no arguments it returns the shared empty collection instead of
        /// creating one.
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
        /// Converts the interface argument. One that is not a LiteTypeReferenceExpression becomes
        /// null and is then ignored by the overload below.
        /// </summary>
        public override void AddTypeArgument(ITypeReferenceExpression argument)
        {
            AddTypeArgument(argument as LiteTypeReferenceExpression);
        }
        public void AddTypeArgument(LiteTypeReferenceExpression argument)
        {
            if (argument == null)
                return;
            // Passes this node as owner along with the lazily created list, so the first add also
            // creates the collection.
            LiteElementHelper.AddElement(this, TypeArgumentsList, argument);
        }
        public void RemoveTypeArgument(LiteTypeReferenceExpression argument)
        {
            // Uses the field directly, so removing never creates an argument list.
            LiteElementHelper.RemoveElement(_TypeArgumentsList, argument);
        }
        #endregion
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteQualifiedGenericTypeReferenceExpression result = new LiteQualifiedGenericTypeReferenceExpression();
            result.CloneDataFrom(this, options);
            return result;
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            // The arguments follow the base data in the stream. ReadData must read them in the
            // same order.
            Write(writer, _TypeArgumentsList);
        }
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // Fills the field by reference straight from the stream, after the base data has been
            // consumed.
            ReadElements<LiteTypeReferenceExpressionCollection>(ref _TypeArgumentsList, reader);
        }
    }
}
