/*
 * Wraps another type reference held as its resolve point and forwards name, ranges, array,
 * pointer, generic and modifier queries to it. When the resolve point is absent or is not an
 * ITypeReferenceExpression, these queries fall back to empty, zero, false, None or null. Resolve
 * caches the first non-null resolver result in _ResolvedType, which is neither cloned nor
 * serialized, so copies and deserialized wrappers resolve again. The wrapped reference is reported
 * as a child for visiting and enumeration but is never reparented, and ReplaceChild and
 * AddTypeArgument leave it as it is.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using System;
	using System.ComponentModel;
	using System.Collections.Generic;

	[Serializable]
	internal class LiteTypeReferenceExpressionWrapper : LiteTypeReferenceExpression, IHasResolvePoint {
		/// <summary>
		/// May be any IElement; only an ITypeReferenceExpression is used by the forwarding members.
		/// </summary>
		IElement _ResolvePoint = null;
		/// <summary>
		/// Cache for Resolve; null means either not yet resolved or resolved to nothing.
		/// </summary>
		IElement _ResolvedType = null;
		public LiteTypeReferenceExpressionWrapper()
			: base() {
		}
		/// <summary>
		/// Stores the reference without calling SetParent, so it keeps its existing parent.
		/// </summary>
		public LiteTypeReferenceExpressionWrapper(ITypeReferenceExpression typeReference) {
			ResolvePoint = typeReference;
		}

		#region Public Properties
		/// <summary>
		/// The as-cast yields null for a resolve point that is not a type reference, and every
		/// caller treats that like having no resolve point.
		/// </summary>
		private ITypeReferenceExpression GetTypeReference() {
			return ResolvePoint as ITypeReferenceExpression;
		}

		ITypeReferenceExpression SourceType {
			get {
				return GetTypeReference();
			}
		}
		IElement IHasResolvePoint.ResolvePoint {
			get {
				return ResolvePoint;
			}
			set {
				ResolvePoint = value;
			}
		}
		#endregion

		#region Write, Read
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
			// A resolve point that is an IElement but not a LiteElement becomes null through the
			// as-cast, so null is what gets passed to Write.
			Write(writer, _ResolvePoint as LiteElement);
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
			// Must mirror WriteData: base data first, then the resolve point; the resolved-type
			// cache stays empty.
			_ResolvePoint = Read(reader);
		}
		#endregion
		#region Visitor
		/// <summary>
		/// Forwards the visitor to the wrapped reference's own Accept instead of calling
		/// visitor.Visit on it.
		/// </summary>
		protected override void Accept(IElementVisitor visitor) {
			var typeReferene = GetTypeReference();
			if(typeReferene != null)
				typeReferene.Accept(visitor);
		}

		#endregion

		#region GetAllChildren
		protected override IEnumerable<IElement> GetAllChildren() {
			var typeReferene = GetTypeReference();
			if(typeReferene != null)
				yield return typeReferene;
		}
		#endregion


		#region CloneDataFrom(source) protected virtual void CloneDataFrom {
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteTypeReferenceExpressionWrapper))
				return;
			LiteTypeReferenceExpressionWrapper typeReferenceWrapper = (LiteTypeReferenceExpressionWrapper)source;
			// The resolve point is shared by reference, not cloned, and _ResolvedType is not
			// copied.
			_ResolvePoint = typeReferenceWrapper._ResolvePoint;
		}
		#endregion

		#region ReplaceChild(oldElement, newElement) public override void ReplaceChild {
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
		}
		#endregion

		#region Public Methods

		#region Clone
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteTypeReferenceExpressionWrapper clone = new LiteTypeReferenceExpressionWrapper();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#endregion
		#region Resolve(resolver) public override IElement Resolve {
		/// <summary>
		/// Example: the first call resolves the wrapped reference and stores the result, and later
		/// calls return it without touching the resolver. A null result is not reused, so each call
		/// asks the resolver again. The resolver is not null-checked here, so it must be non-null
		/// whenever nothing is cached and a type reference is present.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if(ResolvedType != null)
				return ResolvedType;
			ITypeReferenceExpression referenceExpression = GetTypeReference();
			if(referenceExpression == null)
				return null;
			IElement resolvedType = resolver.ResolveType(referenceExpression);
			_ResolvedType = resolvedType;
			return resolvedType;
		}
		#endregion
		#region ToString() public override string ToString {
		public override string ToString() {
			ITypeReferenceExpression typeReference = GetTypeReference();
			if(typeReference != null)
				return typeReference.ToString();
			return string.Empty;
		}
		#endregion
		#region AddTypeArgument(argument) public override void AddTypeArgument {
		public override void AddTypeArgument(ITypeReferenceExpression argument) {
		}
		#endregion

		#endregion

		#region Public Overrides
		public override string Name {
			get {
				ITypeReferenceExpression typeReference = GetTypeReference();
				if(typeReference != null)
					return typeReference.Name;
				return string.Empty;
			}
		}
		public override ITextRangeCollection Ranges {
			get {
				ITypeReferenceExpression typeReference = GetTypeReference();
				if(typeReference != null)
					return typeReference.Ranges;
				return EmptyLiteElements.EmptyTextRangeCollection;
			}
		}
		public override ITypeReferenceExpression BaseType {
			get {
				ITypeReferenceExpression typeReference = GetTypeReference();
				if(typeReference != null)
					return typeReference.BaseType;
				return null;
			}
		}
		public override int Rank {
			get {
				ITypeReferenceExpression typeReference = GetTypeReference();
				if(typeReference != null)
					return typeReference.Rank;
				return 0;
			}
		}
		public override IExpressionCollection ArrayBounds {
			get {
				ITypeReferenceExpression typeReference = GetTypeReference();
				if(typeReference != null)
					return typeReference.ArrayBounds;
				return null;
			}
		}
		public override bool IsArrayType {
			get {
				ITypeReferenceExpression typeReference = GetTypeReference();
				return typeReference != null && typeReference.IsArrayType;
			}
		}
		public override bool IsPointerType {
			get {
				ITypeReferenceExpression typeReference = GetTypeReference();
				return typeReference != null && typeReference.IsPointerType;
			}
		}
		public override bool IsConst {
			get {
				ITypeReferenceExpression typeReference = GetTypeReference();
				return typeReference != null && typeReference.IsConst;
			}
		}
		public override bool IsVolatile {
			get {
				ITypeReferenceExpression typeReference = GetTypeReference();
				return typeReference != null && typeReference.IsVolatile;
			}
		}
		public override bool IsReferenceType {
			get {
				ITypeReferenceExpression typeReference = GetTypeReference();
				return typeReference != null && typeReference.IsReferenceType;
			}
		}
		public override bool IsManaged {
			get {
				ITypeReferenceExpression typeReference = GetTypeReference();
				return typeReference != null && typeReference.IsManaged;
			}
		}
		public override TypeReferenceType TypeReferenceType {
			get {
				ITypeReferenceExpression typeReference = GetTypeReference();
				if(typeReference != null)
					return typeReference.TypeReferenceType;
				return TypeReferenceType.None;
			}
		}
		public override bool IsNullable {
			get {
				ITypeReferenceExpression typeReference = GetTypeReference();
				return typeReference != null && typeReference.IsNullable;
			}
		}
		public override bool IsGeneric {
			get {
				ITypeReferenceExpression typeReference = GetTypeReference();
				return typeReference != null && typeReference.IsGeneric;
			}
		}
		public override ITypeReferenceExpressionCollection TypeArguments {
			get {
				ITypeReferenceExpression typeReference = GetTypeReference();
				if(typeReference != null)
					return typeReference.TypeArguments;
				return null;
			}
		}
		#endregion
		/// <summary>
		/// Without a resolve point it wraps itself. Otherwise it delegates to the resolve point,
		/// which must implement ITypeReferenceExpressionModifier or the cast throws
		/// InvalidCastException. Example: a wrapper around reference R returns whatever
		/// R.CreateResolvePoint gives.
		/// </summary>
		public override ITypeReferenceExpression CreateResolvePoint() {
			if(ResolvePoint == null)
				return new LiteTypeReferenceExpressionWrapper(this);
			return ((ITypeReferenceExpressionModifier)ResolvePoint).CreateResolvePoint();
		}
		/// <summary>
		/// The public setter lets callers seed the cache, or set it to null to force a fresh
		/// resolve.
		/// </summary>
		public IElement ResolvedType {
			get {
				return _ResolvedType;
			}
			set {
				_ResolvedType = value;
			}
		}
		public IElement ResolvePoint {
			get {
				if(_ResolvePoint == null)
					return null;
				return _ResolvePoint;
			}
			set {
				_ResolvePoint = value;
			}
		}
	}
}
