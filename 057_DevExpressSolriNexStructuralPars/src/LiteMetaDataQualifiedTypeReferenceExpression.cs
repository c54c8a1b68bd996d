/*
 * Models a dotted type reference: a simple name plus a qualifying base type, which this node owns.
 * The qualifier becomes Source through BaseType, so the inherited FullSignature joins the base
 * type's signature and this node's name with a dot. The base type is attached through SetBaseType,
 * which sets the child's parent. The binary form adds the base-type element after the simple
 * class's data.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser {
    #region ITypeReferenceExpression
    [Serializable]
    internal class LiteMetaDataQualifiedTypeReferenceExpression : LiteMetaDataSimpleTypeReferenceExpression {
        /// <summary>
        /// The qualifier. Visitors and GetAllChildren reach it through the BaseType property.
        /// </summary>
        ITypeReferenceExpression _BaseType;
        public LiteMetaDataQualifiedTypeReferenceExpression() { }
        public LiteMetaDataQualifiedTypeReferenceExpression(string name, LiteMetaDataTypeReferenceExpression baseType)
            : base(name) {
            // The name is stored by the simple base class; only the qualifier is handled here.
            SetBaseType(baseType);
        }

        /// <summary>
        /// A null base type clears the field. The "as" cast then yields null, so no parent is set.
        /// </summary>
        protected void SetBaseType(ITypeReferenceExpression baseType) {
            _BaseType = baseType;
            IElementModifier elementModifier = baseType as IElementModifier;
            if(elementModifier != null)
                elementModifier.SetParent(this);
        }

        #region Overridden LiteElement methods/properties
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
            if(source == null) return;
    
            base.CloneDataFrom(source, options);
            if (!(source is LiteMetaDataQualifiedTypeReferenceExpression))
                return;
            
            LiteMetaDataQualifiedTypeReferenceExpression src = (LiteMetaDataQualifiedTypeReferenceExpression)source;
            
            // The qualifier is cloned, not shared, and the copy is reparented to this node.
            if(src._BaseType != null)
                SetBaseType(src._BaseType.Clone(options) as ITypeReferenceExpression);
        }

        public override void ReadData(BinaryReader reader) {
            base.ReadData(reader);
            // Must stay in step with WriteData: base data first, then the qualifier element.
            SetBaseType(LiteMetaDataElement.Read(reader) as ITypeReferenceExpression);
        }

        public override void WriteData(BinaryWriter writer) {
            base.WriteData(writer);
            LiteMetaDataElement.Write(writer, _BaseType as LiteMetaDataElement);
        }

        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
            // Reference comparison. A replacement that is not a
            // LiteMetaDataTypeReferenceExpression makes the qualifier null.
            if((object)oldElement == (object)_BaseType)
                SetBaseType(newElement as LiteMetaDataTypeReferenceExpression);
            else
                base.ReplaceChild (oldElement, newElement);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            LiteMetaDataQualifiedTypeReferenceExpression result = new LiteMetaDataQualifiedTypeReferenceExpression();
            result.CloneDataFrom(this, options);
            return result;
        }
        #endregion
        #region ITypeReferenceExpression interface members.
        /// <summary>
        /// Reports the qualified kind, overriding the plain type-reference kind from the abstract
        /// base.
        /// </summary>
        public override LanguageElementType ElementType {
            get { return LanguageElementType.QualifiedTypeReferenceExpression; }
        }
        public override ITypeReferenceExpression BaseType {
            get {return _BaseType;}
        }
        #endregion
    }
    #endregion
}
