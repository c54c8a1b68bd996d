/*
 * Models an event read from metadata as a member element that owns three optional children: a type
 * reference and add and remove accessor methods. Every assignment goes through a Set method that
 * also makes this event the child's parent, so cloning, ReplaceChild and ReadData leave children
 * linked back here. Binary output writes the base member data, then the type, add and remove
 * accessors in that fixed order, and ReadData must consume them in the same order. Parameters, the
 * raise method and the initializer are not stored, so they always come back empty or null.
 */
using System;
using System.Collections.Generic;
using System.IO;


namespace DevExpress.SolriNex.StructuralParser {
    [Serializable]
    internal class LiteMetaDataEventElement : LiteMetaDataMemberElement, IEventElement {
        private ITypeReferenceExpression _Type;
        private LiteMetaDataMethodElement _AddMethod;
        private LiteMetaDataMethodElement _RemoveMethod;

        public LiteMetaDataEventElement() { }
        public LiteMetaDataEventElement(string name, ITypeReferenceExpression type)
            : base(name) {
            SetType(type);
        }

        /// <summary>
        /// Visits base content first, then each non-null child in the order type, add, remove, the
        /// same order GetAllChildren uses.
        /// </summary>
        protected override void Accept(IElementVisitor visitor) {
            base.Accept(visitor);
            if (_Type != null)
                visitor.Visit(_Type);
            if (_AddMethod != null)
                visitor.Visit(_AddMethod);
            if (_RemoveMethod != null)
                visitor.Visit(_RemoveMethod);
        }

        /// <summary>
        /// A base call inside a C# iterator body is not verifiable, so the iterator below reaches
        /// the base enumeration through this plain method.
        /// </summary>
        private IEnumerable<IElement> GetBaseAllChildren() {
            return base.GetAllChildren();
        }
        /// <summary>
        /// Enumeration is lazy, so nothing runs until the caller iterates, and null slots are
        /// skipped rather than yielded.
        /// </summary>
        protected override IEnumerable<IElement> GetAllChildren() {
            foreach (IElement aChild in GetBaseAllChildren())
                yield return aChild;
            if (_Type != null)
                yield return _Type;
            if (_AddMethod != null)
                yield return _AddMethod;
            if (_RemoveMethod != null)
                yield return _RemoveMethod;
        }

        /// <summary>
        /// A null method clears the slot and leaves the old accessor's parent link as it was.
        /// </summary>
        protected void SetAddMethod(LiteMetaDataMethodElement method) {
            _AddMethod = method;
            if (_AddMethod != null)
                _AddMethod.SetParent(this);
        }
        protected void SetRemoveMethod(LiteMetaDataMethodElement method) {
            _RemoveMethod = method;
            if (_RemoveMethod != null)
                _RemoveMethod.SetParent(this);
        }
        /// <summary>
        /// The parent link is set only when the type reference also implements IElementModifier;
        /// otherwise it is stored without one.
        /// </summary>
        protected void SetType(ITypeReferenceExpression type) {
            _Type = type;
            IElementModifier modifier = _Type as IElementModifier;
            if (modifier != null)
                modifier.SetParent(this);
        }
        /// <summary>
        /// With a null source this clone keeps its defaults; a source of another element kind still
        /// has its base member data copied before the type check returns.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteMetaDataEventElement))
                return;
            LiteMetaDataEventElement sourceElement = (LiteMetaDataEventElement)source;
            if (sourceElement._Type != null)
                SetType(sourceElement._Type.Clone(options) as ITypeReferenceExpression);
            LiteMetaDataMethodElement sourceMethod = null;
            // The accessors are copied through the parameterless Clone overload, so the options
            // given here are not passed to them.
            if (sourceElement._AddMethod != null) {
                sourceMethod = sourceElement._AddMethod.Clone() as LiteMetaDataMethodElement;
                SetAddMethod(sourceMethod);
            }
            if (sourceElement._RemoveMethod != null) {
                sourceMethod = sourceElement._RemoveMethod.Clone() as LiteMetaDataMethodElement;
                SetRemoveMethod(sourceMethod);
            }
        }
        /// <summary>
        /// Matches oldElement by reference against each owned slot in turn. The as casts turn a
        /// replacement of the wrong kind into null, which clears that slot. An element that none of
        /// the slots own falls through to the base.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
            if (_Type == oldElement) {
                SetType(newElement as ITypeReferenceExpression);
                return;
            }
            if (_AddMethod == oldElement) {
                SetAddMethod(newElement as LiteMetaDataMethodElement);
                return;
            }
            if (_RemoveMethod == oldElement) {
                SetRemoveMethod(newElement as LiteMetaDataMethodElement);
                return;
            }
            base.ReplaceChild(oldElement, newElement);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            LiteMetaDataEventElement clone = new LiteMetaDataEventElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        /// <summary>
        /// For the cast to succeed, _Type must be null or a LiteMetaDataElement; these three writes
        /// fix the order that ReadData relies on.
        /// </summary>
        public override void WriteData(BinaryWriter writer) {
            base.WriteData(writer);
            LiteMetaDataElement.Write(writer, (LiteMetaDataElement)_Type);
            LiteMetaDataElement.Write(writer, _AddMethod);
            LiteMetaDataElement.Write(writer, _RemoveMethod);
        }
        /// <summary>
        /// Assigning through the properties rather than the fields runs the Set methods, so each
        /// child read here is reparented to this event.
        /// </summary>
        public override void ReadData(BinaryReader reader) {
            base.ReadData(reader);
            Type = (ITypeReferenceExpression)LiteMetaDataElement.Read(reader);
            AddMethod = (LiteMetaDataMethodElement)LiteMetaDataElement.Read(reader);
            RemoveMethod = (LiteMetaDataMethodElement)LiteMetaDataElement.Read(reader);
        }

        #region IEventElement Members

        public ITypeReferenceExpression Type {
            get { return _Type; }
            set { SetType(value); }
        }
        public IParameterElementCollection Parameters {
            get { return EmptyLiteElements.EmptyIParameterElementCollection; }
        }
        public IMethodElement AddMethod {
            get { return _AddMethod; }
            set { SetAddMethod(value as LiteMetaDataMethodElement); }
        }
        public IMethodElement RemoveMethod {
            get { return _RemoveMethod; }
            set { SetRemoveMethod(value as LiteMetaDataMethodElement); }
        }
        public IMethodElement RaiseMethod {
            get { return null; }
        }
        public IExpression Initializer {
            get { return null; }
        }

        #endregion

        #region LiteMetaDataElement Members

        public override LanguageElementType ElementType {
            get { return LanguageElementType.Event; }
        }
        public override int ImageIndex {
            get { return 17; }
        }

        #endregion
    }
}
