/*
 * Abstract base for all type-reference nodes. It supplies default answers, mostly false, null,
 * zero or empty, which the subclasses override selectively. It copies type properties and an
 * assembly cookie between nodes, serializes that cookie as an Int32 after the expression data, and
 * offers type-identity checks through a resolver. SetTypeProperties writes through virtual setters
 * that do nothing here, so a value is kept only where a subclass overrides the setter.
 * FullSignature joins the Source signature with this node's own part. CreateArrayReference wraps
 * the current node as the base type of a new array node.
 */
using System;
using System.IO;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {

    #region ITypeReferenceExpression
    [Serializable]
    internal abstract class LiteMetaDataTypeReferenceExpression : LiteMetaDataExpression, ITypeReferenceExpression,
                                             ITypeReferenceExpressionModifier, IHasTypeAssemblyCookie {
        /// <summary>
        /// Copied by SetTypeProperties and written as four bytes after the base data.
        /// </summary>
        private int _TypeAssemblyCookie;
        public LiteMetaDataTypeReferenceExpression() { }
        #region ITypeReferenceExpression interface members.
        #region ITypeReferenceExpressionModifier Members
        /// <summary>
        /// Each subclass decides whether arguments are stored or dropped.
        /// </summary>
        public abstract void AddTypeArgument(ITypeReferenceExpression argument);

        #endregion

        #region IHasTypeAssemblyCookie Members

        /// <summary>
        /// Explicit implementation, so outside code reads the cookie only through the interface.
        /// </summary>
        int IHasTypeAssemblyCookie.TypeAssemblyCookie {
            get { return TypeAssemblyCookie; }
        }

        #endregion

        #endregion


        #region Overridden LiteElement methods/properties
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
            if(source == null) return;
    
            base.CloneDataFrom(source, options);
            if (!(source is LiteMetaDataTypeReferenceExpression))
                return;
            
            LiteMetaDataTypeReferenceExpression src = (LiteMetaDataTypeReferenceExpression)source;
            
            // Type properties are copied after the base expression data.
            SetTypeProperties(src);
        }

        /// <summary>
        /// Leaf default: nothing to visit. Subclasses with children override this.
        /// </summary>
        protected override void Accept(IElementVisitor visitor) {
        }

        protected override System.Collections.Generic.IEnumerable<IElement> GetAllChildren() {
            // Returns null, not an empty sequence, so callers of a leaf's GetAllChildren must
            // handle null.
            return null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetTypeProperties(ITypeReferenceExpression type) {
            if (type == null)
                return;
            TypeReferenceType = type.TypeReferenceType;
            IsConst = type.IsConst;
            IsVolatile = type.IsVolatile;
            IsManaged = type.IsManaged;
            LiteMetaDataTypeReferenceExpression liteExpr = type as LiteMetaDataTypeReferenceExpression;
            if(liteExpr != null)
                TypeAssemblyCookie = liteExpr.TypeAssemblyCookie;
        }

        public bool IsIdenticalTo(ITypeReferenceExpression typeRef) {
            // Compares through the global ParserServices resolver, so the result depends on that
            // resolver's state.
            return DevExpress.SolriNex.StructuralParser.CodeAnalysis.TypeComparer.TypesAreEqual(ParserServices.SourceTreeResolver, this, typeRef);
        }

        public ITypeReferenceExpression GetElementType() {
            return SourceModelUtils.GetInnerType(this);
        }

        public bool UsesTypeParameters(IGenericElement generic) {
            return ArgumentsHelper.UsesTypeParameters(this, generic);
        }

        public bool IsTypeParameter(IGenericElement generic) {
            return ArgumentsHelper.IsTypeParameter(this, generic);
        }

        public ITypeReferenceExpression CreateArrayReference(int rank) {
            // The rank is narrowed to ushort. In the default unchecked context -1 becomes 65535,
            // and 70000 becomes 4464. The new array node becomes the parent of this node.
            return new LiteMetaDataArrayTypeReferenceExpression(this, (ushort)rank);
        }

        /// <summary>
        /// A null collection is ignored. Each item goes through the virtual AddTypeArgument, so
        /// classes that drop arguments also ignore the whole batch.
        /// </summary>
        public virtual void AddTypeArguments(ITypeReferenceExpressionCollection arguments) {
            if(arguments == null) return;
            int count = arguments.Count;
            for (int i = 0; i < count; i++) {
                AddTypeArgument(arguments[i]);
            }
        }

        public override void ReadData(BinaryReader reader) {
            base.ReadData(reader);
            // Must stay in step with WriteData: base data, then the Int32 cookie.
            _TypeAssemblyCookie = reader.ReadInt32();
        }

        public override void WriteData(BinaryWriter writer) {
            base.WriteData(writer);
            writer.Write(_TypeAssemblyCookie);
        }
        
        public bool Is(string fullTypeName) {
            // Builds a new resolver on every call instead of reusing
            // ParserServices.SourceTreeResolver.
            SourceTreeResolver resolver = new SourceTreeResolver();
            return Is(resolver, fullTypeName);
        }
			  
        public bool Is(ITypeElement type) {
            // A null type returns false. Otherwise the check is by full name, using the string
            // overload.
            if(type == null) return false;
            return Is(type.FullName);
        }
        
        public bool Is(Type type) {
            if(type == null) return false;
            return Is(type.FullName);
        }
        
        public bool Is(ISourceTreeResolver resolver, string fullTypeName) {
            if(resolver == null) return false;
            // Returns false when either the resolver or the resolved type element is missing.
            // Otherwise the check is left to the resolved type.
            ITypeElement type = resolver.ResolveType(this) as ITypeElement;
            if (type == null) return false;
            return type.Is(resolver, fullTypeName);
        }
      
        internal int TypeAssemblyCookie { get { return _TypeAssemblyCookie; } set { _TypeAssemblyCookie = value; } }
        #endregion

        #region Public interface members
        #region IReferenceExpression Interface properties.
        public override LanguageElementType ElementType {
            get { return LanguageElementType.TypeReferenceExpression; }
        }
        public override int ImageIndex {
            get {return 94;}
        }
        #endregion
        #region ITypeReferenceExpression properties and methods.
        public virtual bool IsNullable {
            get { return false; }
        }
        public virtual bool IsGeneric {
            get {
                // With the default empty collection this is false. After one argument is added to
                // a qualified generic node it becomes true.
                return TypeArguments != null && TypeArguments.Count > 0;
            }
        }
        public virtual IExpression Source {
            // Source is the base type, which is the qualifier or array element that FullSignature
            // prefixes.
            get {return BaseType;}
        }
        public virtual ITypeReferenceExpression BaseType {
            get {return null;}
        }
        public virtual int Rank {
            get { return 0; }
        }
        public virtual IExpressionCollection ArrayBounds {
            get { return EmptyLiteElements.EmptyIExpressionCollection; }
        }
        public virtual bool IsArrayType {
            get { return false; }
        }
        public virtual bool IsPointerType {
            get { return false; }
        }
        public virtual bool IsConst {
            get { return false; }
            // The setters here discard values, so SetTypeProperties has no effect unless a
            // subclass stores them.
            set {}
        }
        
        public virtual bool IsUnbound {
            get {return false;}
        }
        public virtual bool IsReferenceType {
            get { return false; }
        }
        public virtual bool IsManaged {
            get { return false; }
            set { }
        }
        public virtual bool IsVolatile {
            get { return false; }
            set { }
        }
        public virtual TypeReferenceType TypeReferenceType {
            get { return TypeReferenceType.None; }
            set { }
        }
        
        public bool HasElementType {
            // True for any kind except None; for example, the array subclass reports Array, which
            // makes this true.
            get { return this.TypeReferenceType != TypeReferenceType.None; }
        }
        
        public virtual ITypeReferenceExpressionCollection TypeArguments {
            get { return EmptyLiteElements.EmptyITypeReferenceExpressionCollection; }
        }
        
        public int TypeArity {
            // Not virtual, so every subclass reports zero.
            get { return 0; }
        }

        public virtual string FullSignature {
            get {
                // Example: a source signature of "A" and an own part of "B" give "A.B". If either
                // part is null or empty, the other is returned alone, with no dot.
                string myPart = GetSignaturePart();
                if (Source == null)
                    return myPart;

                string sourcePart = string.Empty;
                if (Source != null && Source is IReferenceExpression)
                    sourcePart = ((IReferenceExpression) Source).FullSignature;

                if (sourcePart == null || sourcePart.Length == 0)
                    return myPart;

                if (myPart == null || myPart.Length == 0)
                    return sourcePart;

                return string.Format("{0}.{1}", sourcePart, myPart);
            }
        }
        public virtual ITypeReferenceExpression CreateResolvePoint() {
            // Returns a wrapper around this node instead of the node itself.
            return new LiteTypeReferenceExpressionWrapper(this);
        }
        #endregion
        #region IExpression properties and methods.
        public bool IsMulOperator {
            get {return false;}
        }
        public IExpression NameQualifier {
            get { return null; }
        }
        #endregion
        #endregion
    }
    #endregion

}
