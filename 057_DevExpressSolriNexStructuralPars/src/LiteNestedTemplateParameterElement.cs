/*
 * A template parameter that carries its own list of nested parameters on top of the base template
 * parameter data. The list stays null until a parameter is added, the list is cloned from a
 * source, or it is read from a stream. Every member that touches the list copes with null. The
 * list takes part in visiting, child enumeration, cloning and binary serialization, and in each
 * case it is handled after the base data.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable()]
    internal class LiteNestedTemplateParameterElement : LiteTemplateParameterElement, INestedTemplateParameter
    {
        /// <summary>
        /// Null means no nested parameters. Parameters turns that into an empty collection for
        /// callers.
        /// </summary>
        private IElementCollection _ParametersList;

        #region LiteNestedTemplateParameterElement()
        public LiteNestedTemplateParameterElement()
        {
        }
        #endregion
        #region LiteNestedTemplateParameterElement(string name, LiteExpression defaultValue)
        public LiteNestedTemplateParameterElement(string name, LiteExpression defaultValue)
            : base(name, defaultValue)
        {
        }
        #endregion
        #region Accept(IElementVisitor visitor)
        /// <summary>
        /// The base parts are visited first, then each nested parameter, if there are any.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
            base.Accept(visitor);
            // The null check keeps visiting from creating an empty list.
            if (_ParametersList != null)
                LiteModelUtils.VisitNodeList(_ParametersList, visitor);
        }
        #endregion
        #region GetAllChildren()
        /// <summary>
        /// Gives the iterator below a plain method to call, so it reaches base.GetAllChildren
        /// without using base inside the iterator body.
        /// </summary>
        private IEnumerable<IElement> GetBaseAllChildren()
        {
            return base.GetAllChildren();
        }

        /// <summary>
        /// Yields the base children first and the nested parameters after them. This order is what
        /// callers walking the children see.
        /// </summary>
        protected override IEnumerable<IElement> GetAllChildren()
        {
            foreach (IElement child in GetBaseAllChildren())
                yield return child;
            if (_ParametersList != null)
                foreach (IElement element in _ParametersList)
                    yield return element;
        }
        #endregion

        #region CloneDataFrom(LiteElement source, ElementCloneOptions options)
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            // A null source leaves this element unchanged.
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            // The base data is copied from any LiteElement, but the parameter list is copied only
            // from another nested template parameter.
            if (!(source is LiteNestedTemplateParameterElement))
                return;
            LiteNestedTemplateParameterElement node = (LiteNestedTemplateParameterElement)source;
            // When the source has no list, this element's list is left as it was, which is null
            // for a fresh clone.
            if (node._ParametersList != null)
            {
                // The list is cloned with DeepClone using the same options, and the copy is then
                // passed to SetParent on this element.
                _ParametersList = node._ParametersList.DeepClone(options);
                SetParent(_ParametersList);
            }
        }
        #endregion
        #region Clone(ElementCloneOptions options)
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            // Creates an instance of this exact type so CloneDataFrom also copies the parameter
            // list.
            LiteNestedTemplateParameterElement clone = new LiteNestedTemplateParameterElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        #endregion

        #region AddParameter(LiteElement parameter)
        public void AddParameter(LiteElement parameter)
        {
            // A null parameter is ignored.
            if (parameter == null)
                return;
            // Goes through ParametersList, so the first add creates the list.
            LiteElementHelper.AddElement(this, ParametersList, parameter);
        }
        #endregion
        #region RemoveParameter(LiteElement parameter)
        public void RemoveParameter(LiteElement parameter)
        {
            // Uses the field rather than ParametersList, so removing never creates an empty list.
            // The field is null when nothing has been added.
            LiteElementHelper.RemoveElement(_ParametersList, parameter);
        }
        #endregion

        #region WriteData(System.IO.BinaryWriter writer)
        public override void WriteData(System.IO.BinaryWriter writer)
        {
            base.WriteData(writer);
            // The list is written after the base data, and ReadData reads in the same order. The
            // two methods must be kept in step.
            LiteElement.Write(writer, _ParametersList);
        }
        #endregion
        #region ReadData(System.IO.BinaryReader reader)
        public override void ReadData(System.IO.BinaryReader reader)
        {
            base.ReadData(reader);
            // Fills _ParametersList by reference from the stream, after the base data has been
            // read.
            ReadElements<IElementCollection>(ref _ParametersList, reader);
        }
        #endregion

        #region Properties

        #region ParametersList
        /// <summary>
        /// Creates the list on first use. Only AddParameter goes through this.
        /// </summary>
        private IElementCollection ParametersList
        {
            get
            {
                if (_ParametersList == null)
                    _ParametersList = new IElementCollection();
                return _ParametersList;
            }
        }
        #endregion

        #region ElementType
        public override LanguageElementType ElementType
        {
            get
            {
                return LanguageElementType.NestedTemplateParameter;
            }
        }
        #endregion
        #region Parameters
        public IElementCollection Parameters
        {
            get
            {
                // When there is no list, returns EmptyLiteElements.EmptyIElementCollection instead
                // of creating one, so reading never allocates.
                if (_ParametersList == null)
                    return EmptyLiteElements.EmptyIElementCollection;
                return _ParametersList;
            }
        }
        #endregion
        
        #endregion
    }
}
