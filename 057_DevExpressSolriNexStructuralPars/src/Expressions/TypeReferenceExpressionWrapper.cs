namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A type reference of the parse tree that stands for another reference: it keeps the element
	/// its type is taken from (its resolve point), as the compact wrapper does.
	/// </summary>
	public class TypeReferenceExpressionWrapper : TypeReferenceExpression, IHasResolvePoint
	{
		IElement _ResolvePoint;

		public TypeReferenceExpressionWrapper()
		{
		}
		public TypeReferenceExpressionWrapper(IElement resolvePoint)
		{
			_ResolvePoint = resolvePoint;
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			TypeReferenceExpressionWrapper wrapper = source as TypeReferenceExpressionWrapper;
			if (wrapper != null)
				_ResolvePoint = wrapper._ResolvePoint;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			TypeReferenceExpressionWrapper result = new TypeReferenceExpressionWrapper();
			result.CloneDataFrom(this, options);
			return result;
		}

		public IElement ResolvePoint
		{
			get { return _ResolvePoint; }
			set { _ResolvePoint = value; }
		}
	}
}
