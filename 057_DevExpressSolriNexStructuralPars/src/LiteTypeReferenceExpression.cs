/*
 * Models a type reference in the lite syntax tree. It stores nullability, arity, an unbound flag
 * and an optional name qualifier, and its array, pointer and generic queries return "not
 * applicable" defaults. The qualifier is its only child, and cloning, visiting, child enumeration
 * and serialization all go through it. SetNameQualifier re-parents the qualifier each time it is
 * set. Type identity questions are handed to resolver-based helpers, so their answers depend on
 * what the resolver can find.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Collections.Generic;

using DevExpress.SolriNex.StructuralParser.CodeAnalysis;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    abstract class LiteTypeReferenceExpression : LiteExpression, ITypeReferenceExpression, ITypeReferenceExpressionModifier
    {
        private bool _IsNullable;
        private int _TypeArity;
		private bool _IsUnbound;
        /// <summary>
        /// Optional qualifying expression; once set, its parent is this node, and it is the only
        /// child reported by Accept and GetAllChildren.
        /// </summary>
        LiteExpression _NameQualifier;

        /// <summary>
        /// Copies base data first, then the type flags, then a clone of the qualifier rather than
        /// the shared instance, so the source keeps its own child and the copy's qualifier points
        /// back here. When the source is some other element type, only base data is copied.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null) return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteTypeReferenceExpression)) return;
            LiteTypeReferenceExpression src = (LiteTypeReferenceExpression)source;
            this.SetTypeProperties(src);
            if (src._NameQualifier != null)
                this.SetNameQualifier(src._NameQualifier.Clone(options) as LiteExpression);
        }

        protected override void Accept(IElementVisitor visitor)
        {
            if (_NameQualifier != null)
                visitor.Visit(_NameQualifier);
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_NameQualifier != null)
                yield return _NameQualifier;
        }

        /// <summary>
        /// Null clears the qualifier. A non-null expression is re-parented to this node, so each
        /// path that sets the field (property setter, clone, ReadData) keeps the parent links
        /// consistent.
        /// </summary>
        protected void SetNameQualifier(LiteExpression expression)
        {
            _NameQualifier = expression;
            if (_NameQualifier == null) return;
            _NameQualifier.SetParent(this);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetTypeProperties(ITypeReferenceExpression type)
        {
            if (type == null) return;
            this.TypeReferenceType = type.TypeReferenceType;
            this.IsConst = type.IsConst;
            this.IsVolatile = type.IsVolatile;
            this.IsManaged = type.IsManaged;
            this.IsUnbound = type.IsUnbound;
            this.IsNullable = type.IsNullable;
            this.TypeArity = type.TypeArity;
        }
        public bool IsIdenticalTo(ITypeReferenceExpression typeRef)
        {
            return TypeComparer.TypesAreEqual(ParserServices.SourceTreeResolver, this, typeRef);
        }

        public ITypeReferenceExpression GetElementType()
        {
            return SourceModelUtils.GetInnerType(this);
        }

        public bool UsesTypeParameters(IGenericElement generic)
        {
            return ArgumentsHelper.UsesTypeParameters(this, generic);
        }
        public bool IsTypeParameter(IGenericElement generic)
        {
            return ArgumentsHelper.IsTypeParameter(this, generic);
        }

        public ITypeReferenceExpression CreateArrayReference(int rank)
        {
            // The rank is cast to ushort, so only its low 16 bits are passed on.
            return new LiteArrayTypeReferenceExpression(this, (ushort)(rank));
        }

        public virtual void AddTypeArguments(ITypeReferenceExpressionCollection arguments)
        {
            if (arguments == null) return;
            // Count is read once before the loop, and each argument goes through the abstract
            // AddTypeArgument in collection order.
            for (int i = 0, count = arguments.Count; i < count; i++)
            {
                AddTypeArgument(arguments[i]);
            }
        }
        public abstract void AddTypeArgument(ITypeReferenceExpression argument);

        /// <summary>
        /// Field order must match ReadData exactly: base data, qualifier, arity, nullable, then
        /// unbound. Reordering either side breaks the round trip of stored trees.
        /// </summary>
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            Write(writer, _NameQualifier);
            writer.Write(_TypeArity);
            writer.Write(_IsNullable);
            writer.Write(_IsUnbound);
        }

        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // Goes through SetNameQualifier so the qualifier that was read is re-parented to this
            // node.
            SetNameQualifier((LiteExpression)Read(reader));
            _TypeArity = reader.ReadInt32();
            _IsNullable = reader.ReadBoolean();
            _IsUnbound = reader.ReadBoolean();
        }
		
		#region ITypeReferenceExpression Members


		public bool Is(string fullTypeName)
		{
			// Builds a new resolver on each call; the overload that takes a resolver lets callers
			// reuse one.
			SourceTreeResolver resolver = new SourceTreeResolver();
			return Is(resolver, fullTypeName);
		}
        public bool Is(ITypeElement type)
        {
            // Both overloads reduce to a full-name check through a fresh resolver; a null argument
            // returns false before any resolution.
            if(type==null)
                return false;
            return Is(type.FullName);
        }
        public bool Is(Type type)
        {
            if(type==null)
                return false;
            return Is(type.FullName);
        }

		public bool Is(ISourceTreeResolver resolver, string fullTypeName)
		{
			// Returns false when no resolver is given or this reference does not resolve to a type
			// element. Otherwise the resolved type decides, so an unresolvable reference never
			// matches any name.
			if(resolver == null) return false;
			ITypeElement type = resolver.ResolveType(this) as ITypeElement;
			if(type == null) return false;
			return type.Is(resolver, fullTypeName);
		}
		#endregion

		#region ITextElement Members

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.TypeReferenceExpression; }
		}
		public override int ImageIndex
		{
			get { return 94; }
		}

		#endregion

		#region ITypeReferenceExpression Members


		public virtual bool IsNullable
		{
			get
			{
				return _IsNullable;
			}
			set
			{
				_IsNullable = value;
			}
		}

		public virtual bool IsGeneric
		{
			get
			{
				// True only when TypeArguments has entries; with this class's empty TypeArguments
				// it is false.
				return TypeArguments != null && TypeArguments.Count > 0;
			}
		}

		public virtual IExpression Source
		{
			get
			{
				// Source is the base type. Because BaseType is null here, FullSignature returns
				// just this node's own part.
				return BaseType;
			}
		}

		public virtual ITypeReferenceExpression BaseType
		{
			get
			{
				return null;
			}
		}

		public virtual int Rank
		{
			get
			{
				return 0;
			}
		}

		public virtual IExpressionCollection ArrayBounds
		{
			get
			{
				return EmptyLiteElements.EmptyIExpressionCollection;
			}
		}

		public virtual bool IsArrayType
		{
			get
			{
				return false;
			}
		}

		public virtual bool IsPointerType
		{
			get
			{
				return false;
			}
		}

		public virtual bool IsConst
		{
			get
			{
				return false;
			}
			set
			{
		
			}
		}

		public virtual bool IsUnbound
		{
			get
			{
				return _IsUnbound;
			}
			set
			{
				_IsUnbound = value;
			}
		}

		public virtual bool IsReferenceType
		{
			get
			{
				return false;
			}
		}

		public virtual bool IsManaged
		{
			get
			{
				return false;
			}
			set
			{
				
			}
		}

		public virtual bool IsVolatile
		{
			get
			{
				return false;
			}
			set
			{
			
			}
		}

		public virtual TypeReferenceType TypeReferenceType
		{
			get
			{
				return TypeReferenceType.None;
			}
			set
			{
			
			}
		}

		public bool HasElementType
		{
			get
			{
				// Compares against TypeReferenceType, whose getter here returns None, so this is
				// false unless that getter is overridden.
				return TypeReferenceType != TypeReferenceType.None;
			}
		}

		public virtual ITypeReferenceExpressionCollection TypeArguments
		{
			get
			{
				return EmptyLiteElements.EmptyITypeReferenceExpressionCollection; 
			}
		}

		public int TypeArity
		{
			get { return _TypeArity; }
			set { _TypeArity = value; }
            }

        public IExpression NameQualifier
        {
            get { return _NameQualifier; }
            set
            {
                SetNameQualifier(value as LiteExpression);
            }
        }

        public virtual string FullSignature
        {
            get
            {
                // Joins the source's signature and this node's part with a dot, dropping the dot
                // when either side is empty. For example, source "A.B" and part "C" give "A.B.C",
                // while source "A.B" and an empty part give "A.B". A source that is not an
                // IReferenceExpression contributes nothing.
                string part = this.GetSignaturePart();
                if (this.Source == null) return part;
                string parentPath = string.Empty;
                if (this.Source != null && this.Source is IReferenceExpression)
                    parentPath = ((IReferenceExpression)Source).FullSignature;
                if (parentPath == null || (parentPath.Length == 0))
                    return part;
                if (part == null || (part.Length == 0))
                    return parentPath;
                return string.Format("{0}.{1}", parentPath, part);
            }
        }

        public virtual ITypeReferenceExpression CreateResolvePoint()
        {
            return new LiteTypeReferenceExpressionWrapper(this);
        }

        public bool IsMulOperator
        {
            get
            {
                return false;
            }
        }
        #endregion
    }
}
