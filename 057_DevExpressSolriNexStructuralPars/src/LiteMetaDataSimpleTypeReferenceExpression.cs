/*
 * A named type reference that supplies the shared child traversal for named references. Accept and
 * GetAllChildren read the virtual BaseType and TypeArguments properties, so subclasses that only
 * override those properties are walked correctly without changes. Here BaseType is null and
 * TypeArguments is empty, so a plain instance has no children. Cloning copies the name after the
 * base-level type properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {

    #region ITypeReferenceExpression
    [Serializable]
    internal class LiteMetaDataSimpleTypeReferenceExpression : LiteMetaDataTypeReferenceExpression {
        /// <summary>
        /// Holds the name; it is readable and writable through the Name property.
        /// </summary>
        private string _Name;
        public LiteMetaDataSimpleTypeReferenceExpression() { }
        public LiteMetaDataSimpleTypeReferenceExpression(string name) {
            _Name = name;
        }
        /// <summary>
        /// Visits the base type first and then each type argument in list order. This is the same
        /// order GetAllChildren yields.
        /// </summary>
        protected override void Accept(IElementVisitor visitor) {
            if(BaseType != null) {
                visitor.Visit(BaseType);
            }
            if (TypeArguments != null) {
                foreach (IElement child in TypeArguments) {
                    visitor.Visit(child);
                }
            }
        }
        /// <summary>
        /// A lazy iterator, so the virtual properties are read only when enumeration starts.
        /// </summary>
        protected override IEnumerable<IElement> GetAllChildren() {
            if(BaseType != null)
                yield return BaseType;
            if (TypeArguments != null)
                foreach (IElement child in TypeArguments)
                    yield return child;
        }

        #region Overridden LiteElement methods/properties
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
            if(source == null) return;
            
            base.CloneDataFrom(source, options);
            if (!(source is LiteMetaDataSimpleTypeReferenceExpression))
                return;
            LiteMetaDataSimpleTypeReferenceExpression src = (LiteMetaDataSimpleTypeReferenceExpression)source;
            
            // Strings are immutable, so sharing the reference is enough.
            _Name = src._Name;
        }
        /// <summary>
        /// A leaf at this level; the qualified subclass overrides this to replace its base type.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
        }
        #endregion
        #region ITypeReferenceExpression interface members.
        public override IElement Resolve(ISourceTreeResolver resolver) {
            // A null resolver yields null.
            if(resolver == null) return null;
            return resolver.Resolve(this);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            LiteMetaDataSimpleTypeReferenceExpression result = new LiteMetaDataSimpleTypeReferenceExpression();
            result.CloneDataFrom(this, options);
            return result;
        }

        /// <summary>
        /// Adds no fields of its own to the binary form; reads and writes pass straight to the
        /// base.
        /// </summary>
        public override void ReadData(BinaryReader reader) {
            base.ReadData(reader);
        }
        public override void WriteData(BinaryWriter writer) {
            base.WriteData(writer);
        }

        /// <summary>
        /// Arguments are ignored here; only the qualified generic subclass stores them.
        /// </summary>
        public override void AddTypeArgument(ITypeReferenceExpression argument) { }
        #endregion
        #region IReferenceExpression Interface properties and methods.
        public override string Name {
            get { return _Name; }
            set { _Name = value; }
        }
        #endregion
    }
    #endregion

}
