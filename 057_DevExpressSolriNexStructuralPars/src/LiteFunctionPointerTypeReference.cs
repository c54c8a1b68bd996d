/*
 * Models a function pointer type reference: an optional return type plus a parameter collection
 * that is created only when first needed. Both are made children of this node. Visiting, child
 * listing, cloning and child replacement each deal with the base node's data first, then the
 * return type, then the parameters. Binary writing stores the parameters before the return type,
 * and ReadData reads them back in that same order.
 */
using System;
using System.Collections.Generic;


namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteFunctionPointerTypeReference : LiteTypeReferenceExpression, IFunctionPointerTypeReference {
		IElementCollection _Parameters;
		LiteTypeReferenceExpression _ReturnType;
		public LiteFunctionPointerTypeReference() {
		}
		/// <summary>
		/// The visitor sees the base data first, then the return type, then each parameter through
		/// VisitNodeList.
		/// </summary>
		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			if (_ReturnType != null)
				visitor.Visit(_ReturnType);
			if (_Parameters != null)
				LiteModelUtils.VisitNodeList(_Parameters, visitor);
		}
		/// <summary>
		/// Lets the iterator below reach the base class's children through a plain method call
		/// instead of using base inside the iterator body.
		/// </summary>
		IEnumerable<IElement> GetBaseAllChildren() {
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			foreach (IElement element in GetBaseAllChildren())
				yield return element;
			if (_ReturnType != null)
				yield return _ReturnType;
			if (_Parameters != null)
				foreach (IElement element in _Parameters)
					yield return element;
		}
		/// <summary>
		/// A null source copies nothing. A source of another type copies only the base data. The
		/// return type is cloned and re-parented through SetReturnType, and the parameter list is
		/// deep-cloned with the list itself made a child of this node.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteFunctionPointerTypeReference))
				return;
			LiteFunctionPointerTypeReference sourceElement = (LiteFunctionPointerTypeReference)source;
			if (sourceElement._ReturnType != null)
				SetReturnType(sourceElement._ReturnType.Clone(options) as LiteTypeReferenceExpression);
			if (sourceElement._Parameters != null) {
				_Parameters = sourceElement._Parameters.DeepClone(options);
				SetParent((NodeList)_Parameters);
			}
		}
		/// <summary>
		/// The empty body means type arguments given to this node are not stored.
		/// </summary>
		public override void AddTypeArgument(ITypeReferenceExpression argument) {}
		/// <summary>
		/// A null return type is ignored, so the current one stays in place.
		/// </summary>
		public void SetReturnType(LiteTypeReferenceExpression returnType) {
			if (returnType == null)
				return;
			_ReturnType = returnType;
			_ReturnType.SetParent(this);
		}
		public void AddParameter(IElement parameter) {
			if (parameter == null)
				return;
			LiteElementHelper.AddElement(this, Parameters, parameter as LiteElement);
		}
		/// <summary>
		/// Old elements are matched by reference, checking the return type before the parameters.
		/// If neither matches, nothing changes. A replacement for the return type that is not a
		/// LiteTypeReferenceExpression becomes null and is ignored by SetReturnType.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (_ReturnType == oldElement) {
				SetReturnType(newElement as LiteTypeReferenceExpression);
				return;
			}
			if (LiteElementHelper.Contains(_Parameters, oldElement)) {
				LiteElementHelper.Replace(_Parameters, oldElement, newElement);
				return;
			}
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteFunctionPointerTypeReference result = new LiteFunctionPointerTypeReference();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Returns null for any resolver.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver) {
			return null;
		}
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
			Write(writer, _Parameters);
			Write(writer, _ReturnType);
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
			// Must read in the same order WriteData wrote: parameters, then return type.
			ReadElements(ref _Parameters, reader);
			SetReturnType((LiteTypeReferenceExpression)Read(reader));
		}
		/// <summary>
		/// Reading this property creates an empty collection when none exists, whereas
		/// ParametersCount returns 0 without creating one.
		/// </summary>
		public IElementCollection Parameters {
			get {
				if (_Parameters == null)
					_Parameters = new IElementCollection();
				return _Parameters;
			}
		}
		public int ParametersCount {
			get {
				if (_Parameters != null)
					return _Parameters.Count;
				return 0;
			}
		}
		public LiteTypeReferenceExpression ReturnType {
			get { return _ReturnType; }
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.FunctionPointerTypeReference; }
		}
		#region IFunctionPointerTypeReference Members
		ITypeReferenceExpression IFunctionPointerTypeReference.ReturnType {
			get { return _ReturnType; }
		}
		#endregion
	}
}
