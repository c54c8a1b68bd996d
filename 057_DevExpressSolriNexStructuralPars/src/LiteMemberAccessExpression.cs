/*
 * Represents a member access node that owns no child elements of its own. Visiting, child
 * enumeration and child replacement all do nothing, and cloning and serialization carry only
 * base-class data. Its one extra query, ParentWith, looks upward for an enclosing With statement.
 * Resolve passes the node to the resolver with its own static type, so the matching overload is
 * chosen.
 */
namespace DevExpress.SolriNex.StructuralParser {
    using System.IO;

    using System.Collections.Generic;

    using DevExpress.SolriNex.PlugInCore;

    using System.ComponentModel;

    using System;





[Serializable()]
    internal class LiteMemberAccessExpression : LiteExpression, IMemberAccessExpression {
        #region Constructors
        public LiteMemberAccessExpression() : base() {
        }
        #endregion


        /// <summary>
        /// Visits nothing, so a traversal goes no deeper than this node.
        /// </summary>
        protected override void Accept(IElementVisitor visitor) {
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            // Yields no elements, matching Accept, so tree walks treat the node as a leaf.
            yield break;
        }

        #region CloneDataFrom, ReplaceChild
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null) return;
            base.CloneDataFrom(source, options);
        }
        /// <summary>
        /// Ignores the call, since this node holds no child references to swap.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
        }
        #endregion

        #region Clone
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteMemberAccessExpression clone = new LiteMemberAccessExpression();
            clone.CloneDataFrom(this,options);
            return clone;
        }
        #endregion

        #region Resolve
        public override IElement Resolve(ISourceTreeResolver resolver) {
            if (resolver == null) return null;
            return resolver.Resolve(this);
        }
        #endregion

        #region I/O Methods
        public override void WriteData(BinaryWriter writer) {
            base.WriteData(writer);
        }
        public override void ReadData(BinaryReader reader) {
            base.ReadData(reader);
        }
        #endregion

        #region Accessors and Mutators
        public IWithStatement ParentWith {
            // Asks GetParent for an ancestor of kind With. The as cast gives null when the element
            // found is not an IWithStatement.
            get { return GetParent(LanguageElementType.With) as IWithStatement; }
        }
        #endregion
        public override LanguageElementType ElementType { get { return LanguageElementType.MemberAccessExpression; } }
        public override int ImageIndex { get { return 58; } }

        #region Private Members
        #endregion
    }
}
