/*
 * Represents an array type reference, such as a rank-2 array of some element type, as a node that
 * stores its rank and owns one base-type child. The base type is attached through SetBaseType,
 * which points the child's parent back at this node. Construction, ReplaceChild, cloning and
 * ReadData all route through SetBaseType, so the child's parent link is kept up to date. The
 * binary form is the base class's data, then the rank as a UInt16, then the base-type element;
 * ReadData and WriteData must keep that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
namespace DevExpress.SolriNex.StructuralParser {

    #region ITypeReferenceExpression
    [Serializable]
    internal class LiteMetaDataArrayTypeReferenceExpression : LiteMetaDataTypeReferenceExpression {
        /// <summary>
        /// Element type of the array; it is the only child this node exposes to visitors and
        /// GetAllChildren.
        /// </summary>
        private ITypeReferenceExpression _BaseType;
        /// <summary>
        /// Stored as ushort, so the rank both costs and serializes as exactly two bytes.
        /// </summary>
        private ushort _Rank;
        public LiteMetaDataArrayTypeReferenceExpression() { }
        /// <summary>
        /// Rank is set before the base type, but neither step depends on the other.
        /// </summary>
        public LiteMetaDataArrayTypeReferenceExpression(LiteMetaDataTypeReferenceExpression baseType, ushort rank) {
            _Rank = rank;
            SetBaseType(baseType);
        }

        /// <summary>
        /// The object casts force a reference comparison, so an equal but separate node does not
        /// match. A replacement that is not an ITypeReferenceExpression leaves the base type null.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
            if ((object)_BaseType == (object)oldElement)
                SetBaseType(newElement as ITypeReferenceExpression);
        }

        protected override void Accept(IElementVisitor visitor) {
            if(_BaseType != null) {
                visitor.Visit(_BaseType);
            }
        }

        protected override IEnumerable<IElement> GetAllChildren() {
            if(_BaseType != null)
                yield return _BaseType;
        }

        /// <summary>
        /// The field is assigned even for null, which clears the child. Only a non-null node that
        /// implements IElementModifier gets its parent reset.
        /// </summary>
        protected void SetBaseType(ITypeReferenceExpression baseType) {
            _BaseType = baseType;
            if (baseType == null) return;
            IElementModifier elementModifier = baseType as IElementModifier;
            if(elementModifier != null)
                elementModifier.SetParent(this);
        }

        #region Overridden LiteElement methods/properties
        /// <summary>
        /// Base data is copied first. If the source is another subclass, only the base-level data
        /// is taken and the rank and base type stay unchanged.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
            if(source == null) return;
    
            base.CloneDataFrom(source, options);
            if (!(source is LiteMetaDataArrayTypeReferenceExpression))
                return;
            LiteMetaDataArrayTypeReferenceExpression src = (LiteMetaDataArrayTypeReferenceExpression)source;
            
            _Rank = src._Rank;
            // The base type is cloned rather than shared, and the clone is reparented to this
            // node.
            if(src._BaseType != null)
                SetBaseType(src._BaseType.Clone(options) as ITypeReferenceExpression);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            // Uses the parameterless constructor and then fills every field through CloneDataFrom.
            LiteMetaDataArrayTypeReferenceExpression result = new LiteMetaDataArrayTypeReferenceExpression();
            result.CloneDataFrom(this, options);
            return result;
        }

        public override void ReadData(BinaryReader reader) {
            base.ReadData(reader);
            // The read order here has to mirror WriteData: rank, then base-type element.
            _Rank = reader.ReadUInt16();
            SetBaseType(LiteMetaDataElement.Read(reader) as ITypeReferenceExpression);
        }

        public override void WriteData(BinaryWriter writer) {
            base.WriteData(writer);
            writer.Write(_Rank);
            // A base type that is not a LiteMetaDataElement is passed as null.
            LiteMetaDataElement.Write(writer, _BaseType as LiteMetaDataElement);
        }
        #endregion

        #region IReferenceExpression Interface properties and methods.
        /// <summary>
        /// A null resolver yields null rather than an exception.
        /// </summary>
        public override IElement Resolve(ISourceTreeResolver resolver) {
            if(resolver == null) return null;
            return resolver.Resolve(this);
        }

        /// <summary>
        /// Arrays take no type arguments, so any argument passed here is dropped.
        /// </summary>
        public override void AddTypeArgument(ITypeReferenceExpression argument) { }
        #endregion
        #region ITypeReferenceExpression properties and methods.
        public override ITypeReferenceExpression BaseType {
            get {return _BaseType;}
        }
        public override int Rank {
            get { return _Rank; }
        }
        public override bool IsArrayType {
            get { return true; }
        }
        public override TypeReferenceType TypeReferenceType {
            get { return TypeReferenceType.Array; }
        }
        #endregion
    }
    #endregion

}
