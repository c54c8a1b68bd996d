/*
 * Extends a type parameter with an optional default-value expression. The default is always stored
 * through SetDefauleValue, which also makes this element its parent; construction, cloning, child
 * replacement and ReadData all use that path. Visiting and child enumeration first process the
 * inherited type-parameter children and then the default value. Persistence appends the default
 * after the base data, so reading mirrors writing.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    abstract class LiteTemplateParameterElement : LiteTypeParameterElement, ITemplateParameter
    {
        LiteExpression _DefaultValue;

        protected LiteTemplateParameterElement()
        {
        }

        public LiteTemplateParameterElement(string name, LiteExpression defaultValue)
            : base(name)
        {
            SetDefauleValue(defaultValue);
        }

        protected void SetDefauleValue(LiteExpression value)
        {
            _DefaultValue = value;
            // Null clears the default; only a non-null expression is given this element as its
            // parent.
            if (_DefaultValue == null)
                return;
            _DefaultValue.SetParent(this);
        }

        protected override void Accept(IElementVisitor visitor)
        {
            base.Accept(visitor);
            if (_DefaultValue != null)
                visitor.Visit(_DefaultValue);
        }

        /// <summary>
        /// Exposes the inherited enumeration so that the iterator below can chain the base children
        /// before its own.
        /// </summary>
        IEnumerable<IElement> GetBaseAllChildren()
        {
            return base.GetAllChildren();
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            foreach (IElement element in GetBaseAllChildren())
                yield return element;
            // The default value comes last, after constraints and attributes from the base, which
            // matches the order in Accept.
            if (_DefaultValue != null)
                yield return _DefaultValue;
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteTemplateParameterElement))
                return;
            LiteTemplateParameterElement typedSource = (LiteTemplateParameterElement)source;
            // When the source has no default, this element keeps its current one. Otherwise the
            // clone is cast with as, so a clone that is not a LiteExpression leaves the default
            // null.
            if (typedSource._DefaultValue != null)
                SetDefauleValue(typedSource._DefaultValue.Clone(options) as LiteExpression);
        }

        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            // The match is by reference, so only the exact default-value object is swapped. A
            // replacement that is not a LiteExpression clears the default, and any other element
            // is handed to the base type parameter.
            if (_DefaultValue == oldElement)
            {
                SetDefauleValue(newElement as LiteExpression);
                return;
            }
            base.ReplaceChild(oldElement, newElement);
        }

        #region IPersistence Members

        public override void WriteData(System.IO.BinaryWriter writer)
        {
            base.WriteData(writer);
            // The default is written in a slot after all base data, even when it is null, and
            // ReadData reads one element back at that same position.
            LiteElement.Write(writer, _DefaultValue);
        }

        public override void ReadData(System.IO.BinaryReader reader)
        {
            base.ReadData(reader);
            // The direct cast passes null through but throws if the stored element is not a
            // LiteExpression.
            SetDefauleValue((LiteExpression)LiteElement.Read(reader));
        }

        #endregion

        #region ITemplateParameter Members

        public IExpression DefaultValue
        {
            get { return _DefaultValue; }
        }

        #endregion

        /// <summary>
        /// Reports Unknown and image 0 in place of the inherited type-parameter values.
        /// </summary>
        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.Unknown; }
        }

        public override int ImageIndex
        {
            get { return 0; }
        }
    }
}
