/*
 * Represents a `this` reference as a leaf expression with no children and no fields of its own.
 * Visiting does nothing, child enumeration is empty and replacement requests are ignored. Cloning
 * and serialization carry only the base data, and Resolve passes the node to the resolver when one
 * is given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    class LiteThisReferenceExpression : LiteExpression, IThisReferenceExpression
    {
        public LiteThisReferenceExpression()
            : base()
        {
        }
        /// <summary>
        /// There are no children, so the visitor is never called.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
        }
        /// <summary>
        /// Ends at once, so a `this` reference contributes no children to tree walks.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<IElement> GetAllChildren()
        {
            yield break;
        }
        /// <summary>
        /// Nothing of its own to copy; only base data is carried into a
        /// clone.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            LiteThisReferenceExpression other = source as LiteThisReferenceExpression;
        }
        /// <summary>
        /// A leaf has no children to replace, so every request is ignored.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteThisReferenceExpression result = new LiteThisReferenceExpression();
            result.CloneDataFrom(this, options);
            return result;
        }
        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            // A null resolver gives null, and otherwise the resolver decides the result.
            if (resolver == null)
                return null;
            return resolver.Resolve(this);
        }
        /// <summary>
        /// Only base data goes to the stream, and ReadData reads back exactly that.
        /// </summary>
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
        }
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
        }

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.ThisReferenceExpression; }
        }
        public override int ImageIndex
        {
            get { return 99; }
        }
    }
}
