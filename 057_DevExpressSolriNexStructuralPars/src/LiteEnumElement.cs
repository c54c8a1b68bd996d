/*
 * Models one enum member as a named member element with an optional value expression that is
 * parented to this element. Visiting, child enumeration, cloning and serialization each handle the
 * base member data first and the value expression after it, so ReadData and WriteData must keep
 * that order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
    /// <summary>
    /// An enumerated value for an enum element.
    /// </summary>
    [Serializable]
    internal class LiteEnumElement : LiteMemberElement, IEnumElement
    {
        private LiteExpression _ValueExpression;

        public LiteEnumElement() : base()
        {
        }

        public LiteEnumElement(string name) : base(name)
        {
        }

        public LiteEnumElement(string name, LiteExpression valueExpression) : base(name)
        {
            SetValueExpression(valueExpression);
        }

        protected override void Accept(IElementVisitor visitor)
        {
            base.Accept(visitor);
            if (_ValueExpression != null)
                visitor.Visit(_ValueExpression);
        }

        /// <summary>
        /// Keeps the base call in an ordinary method, since a base access written inside the
        /// iterator below would be compiled into the iterator's generated class.
        /// </summary>
        private IEnumerable<IElement> GetBaseAllChildren()
        {
            return base.GetAllChildren();
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            foreach (IElement element in GetBaseAllChildren())
                yield return element;

            if (_ValueExpression != null)
                yield return _ValueExpression;
        }

        /// <summary>
        /// A member with no explicit value keeps a null expression here.
        /// </summary>
        protected void SetValueExpression(LiteExpression valueExpression)
        {
            _ValueExpression = valueExpression;
            if (_ValueExpression != null)
                _ValueExpression.SetParent(this);
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteEnumElement))
                return;
            LiteEnumElement clone = (LiteEnumElement)source;
            // The value expression is cloned with the same options as the rest, so the copy owns
            // its own expression; a source without a value leaves the new copy's value null.
            if (clone._ValueExpression != null)
                SetValueExpression(clone._ValueExpression.Clone(options) as LiteExpression);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteEnumElement element = new LiteEnumElement();
            element.CloneDataFrom(this, options);
            return element;
        }

        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // Read may yield null, matching a member written without a value.
            SetValueExpression((LiteExpression)Read(reader));
        }

        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            LiteElement.Write(writer, _ValueExpression);
        }

        public override LanguageElementType ElementType
        {
            get
            {
                return LanguageElementType.EnumElement;
            }
        }

        public override int ImageIndex
        {
            get
            {
                return 15;
            }
        }

        public IExpression ValueExpression
        {
            get
            {
                return _ValueExpression;
            }
        }
    }
}
