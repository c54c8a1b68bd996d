/*
 * Models a function-style method that carries a return type reference, plus a prototype variant
 * that differs only in reporting MethodPrototype as its element type. The return type is an owned
 * child: SetType makes this function its parent, clones deep-copy it, and ReplaceChild can swap
 * it. Visitors see it after the base members, and the child enumeration lists it before the base
 * children. Serialization writes the base data and then the type through the shared Write helper,
 * and ReadData reads them back in that same order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.IO;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    internal class LiteFunctionElement : LiteMethodElement, IMethodElement
    {
        /// <summary>
        /// Return type. Every assignment goes through SetType so that the type's parent stays
        /// pointed at this function.
        /// </summary>
        LiteTypeReferenceExpression _Type;

        public LiteFunctionElement()
        {
        }
        public LiteFunctionElement(string name, LiteTypeReferenceExpression type)
            : base(name)
        {
            SetType(type);
        }

        protected override void Accept(IElementVisitor visitor)
        {
            base.Accept(visitor);
            if (_Type != null)
                visitor.Visit(_Type);
        }

		private IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren();
		}

        /// <summary>
        /// Yields the return type first, then whatever the base enumeration produces. A null type
        /// is simply left out.
        /// </summary>
        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_Type != null)
                yield return _Type;

            foreach (IElement baseChild in GetBaseAllChildren())
                yield return baseChild;
            yield break;
        }

        protected void SetType(LiteTypeReferenceExpression type)
        {
            _Type = type;
            if (_Type != null)
                _Type.SetParent(this);
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;

            base.CloneDataFrom(source, options);

            if (!(source is LiteFunctionElement))
                return;

            LiteFunctionElement otherFunction = (LiteFunctionElement)source;

            // A source without a type leaves this element's type unchanged, which for a freshly
            // created clone means null.
            if (otherFunction._Type != null)
				SetType(otherFunction._Type.Clone(options) as LiteTypeReferenceExpression);
        }

        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            // Reference comparison: only the exact type object held here is replaced. A newElement
            // that is not a type reference becomes null through the as cast and clears the type.
            if (_Type == oldElement)
                SetType(newElement as LiteTypeReferenceExpression);
            else
                base.ReplaceChild(oldElement, newElement);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteFunctionElement result = new LiteFunctionElement();
            result.CloneDataFrom(this, options);
            return result;
        }

        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // Read returns the next serialized element, which is cast to a type reference, so this
            // must match the order of Write calls in WriteData.
            SetType((LiteTypeReferenceExpression) Read(reader));
        }

        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            Write(writer, _Type);
        }

        public override ITypeReferenceExpression Type
        {
            get { return _Type; }
        }
        public override MethodTypeEnum MethodType { get { return MethodTypeEnum.Function; } }
    }

    [Serializable]
    internal class LiteFunctionPrototype : LiteFunctionElement, IMethodPrototypeElement
    {
        public LiteFunctionPrototype()
        {
        }
        public LiteFunctionPrototype(string name, LiteTypeReferenceExpression type)
            : base(name, type)
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteFunctionPrototype result = new LiteFunctionPrototype();
            result.CloneDataFrom(this, options);
            return result;
        }

        /// <summary>
        /// Adds nothing beyond the data that LiteFunctionElement already serializes.
        /// </summary>
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
        }

        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
        }

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.MethodPrototype; }
        }
    }
}
