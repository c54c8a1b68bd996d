/*
 * Keeps one shared empty instance per collection interface, created once when the class is first
 * touched and then returned by reference, so every element sees the same objects. Each is the Lite
 * collection type for that interface, except the IElementCollection, which reuses
 * IElementCollection.Empty, and the text ranges, which use a plain TextRangeCollection. Because
 * the instances are shared, anything added to one would appear wherever an empty list is handed
 * out.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Shared empty collections that the compact elements return in place of lists they have not
	/// created, so reading a property allocates nothing. Callers must not add to them.
	/// </summary>
	internal static class EmptyLiteElements
	{
		public static readonly IElementCollection EmptyIElementCollection = IElementCollection.Empty;
		public static readonly IAttributeElementCollection EmptyIAttributeElementCollection = new LiteAttributeElementCollection();
		public static readonly ICaseClauseCollection EmptyICaseClauseCollection = new LiteCaseClauseCollection();
		public static readonly ICaseStatementCollection EmptyICaseStatementCollection = new LiteCaseStatementCollection();
		public static readonly IExpressionCollection EmptyIExpressionCollection = new LiteExpressionCollection();
		public static readonly IMemberElementCollection EmptyIMemberElementCollection = new LiteMemberElementCollection();
		public static readonly INamespaceElementCollection EmptyINamespaceElementCollection = new LiteNamespaceElementCollection();
		public static readonly IParameterElementCollection EmptyIParameterElementCollection = new LiteParameterElementCollection();
		public static readonly IProjectElementCollection EmptyIProjectElementCollection = new LiteProjectElementCollection();
		public static readonly ISourceFileCollection EmptyISourceFileCollection = new LiteSourceFileCollection();
		public static readonly ITypeElementCollection EmptyITypeElementCollection = new LiteTypeElementCollection();
		public static readonly ITypeParameterCollection EmptyITypeParameterCollection = new LiteTypeParameterCollection();
		public static readonly ITypeParameterConstraintCollection EmptyITypeParameterConstraintCollection = new LiteTypeParameterConstraintCollection();
		public static readonly ITypeReferenceExpressionCollection EmptyITypeReferenceExpressionCollection = new LiteTypeReferenceExpressionCollection();
		public static readonly ITextRangeCollection EmptyTextRangeCollection = new TextRangeCollection();
	}
}
