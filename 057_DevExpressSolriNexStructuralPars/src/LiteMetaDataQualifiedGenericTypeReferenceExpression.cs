/*
 * Extends a qualified type reference with an ordered list of type arguments. The list is created
 * lazily: writers go through the private TypeArgumentsList property, which allocates it on first
 * use. Readers go through TypeArguments, which hands back a shared empty collection until an
 * argument exists. ReplaceChild checks the argument list first and passes other nodes on to the
 * qualified base, which owns the base type. The binary form appends the argument list after the
 * base class's data.
 */
using System.IO;
using System.ComponentModel;
using System;
namespace DevExpress.SolriNex.StructuralParser {
    #region ITypeReferenceExpression
    [Serializable]
    internal class LiteMetaDataQualifiedGenericTypeReferenceExpression : LiteMetaDataQualifiedTypeReferenceExpression {
        /// <summary>
        /// Null until the first argument is added, cloned or read.
        /// </summary>
        LiteTypeReferenceExpressionCollection _TypeArgumentsList;
        public LiteMetaDataQualifiedGenericTypeReferenceExpression() { }
        public LiteMetaDataQualifiedGenericTypeReferenceExpression(string name, LiteMetaDataTypeReferenceExpression baseType) : 
            base(name, baseType) { }

        #region Overridden LiteElement methods/properties
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
            if(source == null) return;
    
            base.CloneDataFrom(source, options);
            if (!(source is LiteMetaDataQualifiedGenericTypeReferenceExpression))
                return;
            
            LiteMetaDataQualifiedGenericTypeReferenceExpression src = (LiteMetaDataQualifiedGenericTypeReferenceExpression)source;
            // A null source list leaves this node's list untouched, so a clone of an argument-less
            // node allocates nothing.
            if (src._TypeArgumentsList != null) {
                // Each argument is deep-cloned under the given options instead of shared with the
                // source.
                _TypeArgumentsList = src._TypeArgumentsList.DeepClone(options) as LiteTypeReferenceExpressionCollection;
                SetParent(_TypeArgumentsList);
            }
        }
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
            // Argument nodes take priority. Anything else, such as the base type, goes to the
            // qualified base's ReplaceChild.
            if (LiteElementHelper.Contains(_TypeArgumentsList, oldElement)) {
                LiteElementHelper.Replace(_TypeArgumentsList, oldElement, newElement);
            }
            else
                base.ReplaceChild(oldElement, newElement);
        }
        public override void AddTypeArgument(ITypeReferenceExpression argument) {
            // An argument that is not a LiteMetaDataTypeReferenceExpression becomes null after the
            // cast and is ignored by the overload below.
            AddTypeArgument(argument as LiteMetaDataTypeReferenceExpression);
        }

        public void AddTypeArgument(LiteMetaDataTypeReferenceExpression argument) {
            if(argument == null)
                return;
            // Goes through the lazy property, so the first call allocates the list. IsGeneric
            // becomes true after one successful add.
            LiteElementHelper.AddElement(this, TypeArgumentsList, argument);
        }

        public void RemoveTypeArgument(LiteMetaDataTypeReferenceExpression argument) {
            // Works on the field directly, so removing an argument never allocates a list.
            LiteElementHelper.RemoveElement(_TypeArgumentsList, argument);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            LiteMetaDataQualifiedGenericTypeReferenceExpression result = new LiteMetaDataQualifiedGenericTypeReferenceExpression();
            result.CloneDataFrom(this, options);
            return result;
        }

        public override void ReadData(BinaryReader reader) {
            base.ReadData(reader);
            // Read after the base data, matching the order used in WriteData.
            ReadElements<LiteTypeReferenceExpressionCollection>(ref _TypeArgumentsList, reader);

        }
        public override void WriteData(BinaryWriter writer) {
            base.WriteData(writer);
            // The lazy property is used here, so a node with no arguments writes an empty
            // collection rather than nothing.
            LiteElement.Write(writer, TypeArgumentsList);
        }
        #endregion

        #region ITypeReferenceExpression
        /// <summary>
        /// Internal write access; it allocates on demand so that callers never see null.
        /// </summary>
        LiteTypeReferenceExpressionCollection TypeArgumentsList {
            get {
                if(_TypeArgumentsList == null)
                    _TypeArgumentsList = new LiteTypeReferenceExpressionCollection();
                return _TypeArgumentsList;
            }
        }
        /// <summary>
        /// Read-only view. Returning the shared empty collection avoids allocating a list per node
        /// just to report zero arguments.
        /// </summary>
        public override ITypeReferenceExpressionCollection TypeArguments {
            get {
                if (_TypeArgumentsList == null)
                    return EmptyLiteElements.EmptyITypeReferenceExpressionCollection;
                return _TypeArgumentsList;
            }
        }
        #endregion
    }

    #endregion
}
