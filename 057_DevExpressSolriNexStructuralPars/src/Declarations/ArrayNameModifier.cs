/*
 * Keeps a variable's array bounds: the rank is a stored field and the size expressions live only
 * as detail nodes, so cloning copies the rank by hand and reading the sizes rebuilds a collection.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The bounds written after a variable's name ("a(10)", "b(2, 3)" in VB): its rank and its
	/// size expressions, which are its detail nodes.
	/// </summary>
	[Serializable]
	public class ArrayNameModifier : LanguageElement, IArrayNameModifier
	{
		int _Rank;

		public ArrayNameModifier()
		{
		}
		public ArrayNameModifier(int rank, ExpressionCollection sizeInitializers)
		{
			_Rank = rank;
			// A null collection or null entry is skipped, so the rank can exceed the number of
			// sizes kept.
			if (sizeInitializers != null)
				foreach (Expression size in sizeInitializers)
					if (size != null)
						AddDetailNode(size);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ArrayNameModifier modifier = source as ArrayNameModifier;
			if (modifier != null)
				_Rank = modifier._Rank;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ArrayNameModifier result = new ArrayNameModifier();
			result.CloneDataFrom(this, options);
			return result;
		}
		public int Rank
		{
			get { return _Rank; }
		}
		/// <summary>
		/// The sizes written for the dimensions.
		/// </summary>
		public ExpressionCollection SizeInitializers
		{
			get
			{
				// Rebuilt on each read from the detail nodes that are expressions, in their order.
				ExpressionCollection result = new ExpressionCollection();
				for (int i = 0; i < DetailNodeCount; i++)
					if (DetailNodes[i] is Expression)
						result.Add((Expression)DetailNodes[i]);
				return result;
			}
		}
		public override string ToString()
		{
			// Rank 3 gives "(,,)", and rank 0 or 1 gives "()", since Max keeps the comma count
			// from going negative.
			return "(" + new string(',', Math.Max(0, _Rank - 1)) + ")";
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ArrayNameModifier; }
		}
		IExpressionCollection IArrayNameModifier.SizeInitializers
		{
			get { return SizeInitializers; }
		}
	}
}
