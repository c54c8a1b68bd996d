/*
 * Represents a ReDim expression node made of one target expression and a collection of modifier
 * elements that is created lazily. The expression comes before the modifiers in child enumeration,
 * in visiting and in the binary stream, and ReadData reads them back in that order. SetExpression
 * stores the expression and reparents it, and replacement, cloning and reading all assign it
 * through that method. Modifiers are reached through ModifiersList or the public Modifiers
 * property; either one creates an empty collection the first time it is touched. Resolve returns
 * null whatever resolver it is given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    class LiteReDimExpression : LiteExpression, IReDimExpression
    {
        #region Members
        /// <summary>
        /// Stays null until a modifier is added, read or cloned, or until either getter creates the
        /// collection.
        /// </summary>
        private IElementCollection _Modifiers;
        private LiteExpression _Expression;
        #endregion
        public LiteReDimExpression()
            : base()
        {
        }
        /// <summary>
        /// The expression is matched by reference first. If it does not match, the modifier list is
        /// searched, which creates an empty list when none exists. An element found in neither
        /// place is left alone.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (_Expression == oldElement)
                SetExpression(newElement as LiteExpression);
            else if (LiteElementHelper.Contains(ModifiersList, oldElement))
                LiteElementHelper.Replace(ModifiersList, oldElement, newElement);
        }
        /// <summary>
        /// Visits the expression and then the modifiers, the same order GetAllChildren yields them.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
            if (_Expression != null)
                visitor.Visit(_Expression);
            if (_Modifiers != null)
            {
                LiteModelUtils.VisitNodeList(_Modifiers, visitor);
            }
        }
        protected override System.Collections.Generic.IEnumerable<IElement> GetAllChildren()
        {
            if (_Expression != null)
                yield return _Expression;
            if (_Modifiers != null)
            {
                foreach (IElement element in _Modifiers)
                    yield return element;
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteReDimExpression result = new LiteReDimExpression();
            result.CloneDataFrom(this, options);
            return result;
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            LiteReDimExpression other = source as LiteReDimExpression;
            if (other == null)
                return;
            // Modifiers
            if (other._Modifiers != null && other._Modifiers.Count > 0)
            {
                _Modifiers = other._Modifiers.DeepClone(options);
                if (_Modifiers != null)
                    SetParent(_Modifiers);
            }
            // Expression
            if (other._Expression != null)
            {
                // Clones the expression and attaches it through SetExpression, so its parent
                // becomes this node.
                LiteExpression value = other._Expression.Clone(options) as LiteExpression;
                SetExpression(value);
            }
        }
        /// <summary>
        /// A null element is ignored. Otherwise the helper adds it to the modifier list with this
        /// node as owner.
        /// </summary>
        public void AddModifier(LiteElement element)
        {
            if (element == null)
                return;
            LiteElementHelper.AddElement(this, ModifiersList, element);
        }
        public void RemoveModifier(LiteElement element)
        {
            // Goes through ModifiersList, so removing from a node with no modifiers first creates
            // an empty collection.
            LiteElementHelper.RemoveElement(ModifiersList, element);
        }
        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            // Always returns null, whether or not a resolver is passed.
            return null;
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            // Writes the expression before the modifiers. ReadData depends on this order.
            Write(writer, _Expression);
            Write(writer, _Modifiers);
        }
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // The element read is cast to LiteExpression. Null clears the expression; any other
            // element type throws an InvalidCastException.
            SetExpression((LiteExpression)Read(reader));
            ReadElements<IElementCollection>(ref _Modifiers, reader);
        }

        #region Properties
        #region IReDimExpression
        /// <summary>
        /// Reading this property is enough to create an empty modifier collection.
        /// </summary>
        public ICollection Modifiers
        {
            get
            {
                if (_Modifiers == null)
                    _Modifiers = new LiteElementCollection();
                return _Modifiers;
            }
        }
        /// <summary>
        /// The setter stores the value as it is. Replacement, cloning and reading assign through
        /// SetExpression instead.
        /// </summary>
        public LiteExpression Expression
        {
            get { return _Expression; }
            set { _Expression = value; }
        }
        #endregion
        #region IReDimExpression
        /// <summary>
        /// Stores the expression, and when it is non-null makes this node its parent. Passing null
        /// clears the field.
        /// </summary>
        public void SetExpression(LiteExpression exp)
        {
            _Expression = exp;
            if (_Expression == null)
                return;
            _Expression.SetParent(this);
        }
        #endregion
        #endregion
        #region LiteElement
        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.ReDimExpression; }
        }
        public override int ImageIndex
        {
            get { return 58; }
        }
        #endregion
        /// <summary>
        /// Behaves the same as Modifiers but is typed as IElementCollection for the helper calls.
        /// </summary>
        private IElementCollection ModifiersList
        {
            get
            {
                if (_Modifiers == null)
                    _Modifiers = new LiteElementCollection();
                return _Modifiers;
            }
        }
        #region IReDimExpression Members

        /// <summary>
        /// Explicit interface view of the same field.
        /// </summary>
        IExpression IReDimExpression.Expression
        {
            get { return _Expression; }
        }

        #endregion
    }
}
