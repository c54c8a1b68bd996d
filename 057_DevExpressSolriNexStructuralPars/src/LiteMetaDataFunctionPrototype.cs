/*
 * Marks a function read from metadata as a prototype. The type, children, cloning and
 * serialization all come from the function element, and only the reported element kind changes,
 * while MethodType still returns Function.
 */
using System;
using System.ComponentModel;


namespace DevExpress.SolriNex.StructuralParser {

    [Serializable]
    internal class LiteMetaDataFunctionPrototype : LiteMetaDataFunctionElement, IMethodPrototypeElement{
        public LiteMetaDataFunctionPrototype() { }
        public LiteMetaDataFunctionPrototype(string name, ITypeReferenceExpression type)
            : base(name, type) {
        }

        /// <summary>
        /// Creates a prototype rather than a function element, so the copy keeps the prototype
        /// element kind.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            LiteMetaDataFunctionPrototype clone = new LiteMetaDataFunctionPrototype();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        #region LiteMetaDataFunctionPrototype Members
        public override LanguageElementType ElementType {
            get { return LanguageElementType.MethodPrototype; }
        }

        #endregion
    }
}
