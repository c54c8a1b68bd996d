/*
 * Represents a reference to a method by name, optionally qualified by a source expression that
 * this node owns as a child. SetSource is the single path for assigning the source and links the
 * child back to this node. Constructors, cloning, replacement and deserialization all go through
 * it. Visiting and child enumeration put the source ahead of whatever the base class contributes.
 * Serialization appends the source after the base data, and ReadData must read it back at the same
 * position.
 */
namespace DevExpress.SolriNex.StructuralParser {
    using System.IO;

    using System.Collections.Generic;

    using DevExpress.SolriNex.PlugInCore;

    using System.ComponentModel;

    using System;





[Serializable()]
    internal class LiteMethodReferenceExpression : LiteReferenceExpression, IMethodReferenceExpression {
        #region Private Fields
        /// <summary>
        /// Exposed through the overridden Name property and copied as a plain string by
        /// CloneDataFrom.
        /// </summary>
        private string _Name;
        private LiteExpression _Source;
        #endregion

        #region Constructors
        public LiteMethodReferenceExpression() : base() {
        }
        public LiteMethodReferenceExpression(LiteExpression source, string name) : base() {
            _Name = name;
            SetSource(source);
        }
        #endregion
        /// <summary>
        /// Null is accepted and leaves the node without a source. Otherwise the child's parent is
        /// set to this node, so navigating upward from the source reaches it.
        /// </summary>
        protected void SetSource(LiteExpression source)
        {
            _Source = source;
            if (_Source == null)
                return;
            _Source.SetParent(this);
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null) return;
            base.CloneDataFrom(source, options);
            if (source is LiteMethodReferenceExpression)
            {
                LiteMethodReferenceExpression element = (LiteMethodReferenceExpression)source;
                _Name = element._Name;
                // The source is cloned through its own Clone, so the copy never shares a child
                // with the original. A null source leaves the clone's source null, because the
                // clone starts out empty.
                if (element._Source != null) SetSource(element._Source.Clone(options) as LiteExpression);
            }
        }

        protected override void Accept(IElementVisitor visitor) {
            if (_Source != null) {
                // The source is visited before the base children, the same order GetAllChildren
                // yields them in.
                visitor.Visit(_Source);
            }
            base.Accept(visitor);
        }

        /// <summary>
        /// Wraps the base enumeration so the iterator below can call it.
        /// </summary>
        IEnumerable<IElement> GetBaseAllChildren() {
            return base.GetAllChildren();
        }
        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_Source != null)
                yield return _Source;
            foreach (IElement child in GetBaseAllChildren())
                yield return child;
            yield break;
        }
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            // Matches by reference only. A replacement that is not a LiteExpression becomes null
            // through the as cast, which removes the source.
            if (oldElement == _Source)
                SetSource(newElement as LiteExpression);
        }

        #region Clone
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteMethodReferenceExpression clone = new LiteMethodReferenceExpression();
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
            // Written after the base data, and ReadData reads it at the same point, so the two
            // orders must change together.
            LiteElement.Write(writer, _Source);
        }
        public override void ReadData(BinaryReader reader) {
            base.ReadData(reader);
            SetSource((LiteExpression)LiteElement.Read(reader));
        }
        #endregion

        public override LanguageElementType ElementType { get { return LanguageElementType.MethodReferenceExpression; } }
        public override int ImageIndex { get { return 95; } }

        #region Private Members
        #endregion

        #region Public Members
        public override string Name { get { return _Name; } set { _Name = value; } }

        public override IExpression Source { get { return _Source; } }


        #endregion
    }
}
