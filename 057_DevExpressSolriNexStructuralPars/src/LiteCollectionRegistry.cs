/*
 * Turns a collection-kind number read from a stream into a new, empty collection of the matching
 * class, so that a reader can fill it element by element. LiteMetaDataElement.ReadElements reads
 * the kind byte that comes before a non-empty list, calls CreateInstance, and casts the result to
 * the list type it expects.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Makes the empty collection of each kind that compact elements write, for reading it back.
	/// </summary>
	internal static class LiteCollectionRegistry
	{
		public static ISerializableCollection CreateInstance(CollectionType type)
		{
			// Each kind maps to exactly one class. Most are the Lite collections, but
			// TextRangeCollection and IElementCollection are created under their own names. A
			// CollectionType value that lists are written with needs a case here, or reading such
			// a list gets nothing.
			switch (type)
			{
				case CollectionType.LiteElementCollection: return new LiteElementCollection();
				case CollectionType.AttributeElementCollection: return new LiteAttributeElementCollection();
				case CollectionType.CaseClauseCollection: return new LiteCaseClauseCollection();
				case CollectionType.CaseStatementCollection: return new LiteCaseStatementCollection();
				case CollectionType.ExpressionCollection: return new LiteExpressionCollection();
				case CollectionType.HtmlAttributeCollection: return new LiteHtmlAttributeCollection();
				case CollectionType.JoinExpressionCollection: return new LiteJoinExpressionCollection();
				case CollectionType.MemberElementCollection: return new LiteMemberElementCollection();
				case CollectionType.NamespaceElementCollection: return new LiteNamespaceElementCollection();
				case CollectionType.ParameterElementCollection: return new LiteParameterElementCollection();
				case CollectionType.ProjectElementCollection: return new LiteProjectElementCollection();
				case CollectionType.QueryIdentCollection: return new LiteQueryIdentCollection();
				case CollectionType.SourceFileCollection: return new LiteSourceFileCollection();
				case CollectionType.TextRangeCollection: return new TextRangeCollection();
				case CollectionType.TypeElementCollection: return new LiteTypeElementCollection();
				case CollectionType.TypeParameterCollection: return new LiteTypeParameterCollection();
				case CollectionType.VariableDeclarationStatementCollection: return new LiteVariableDeclarationStatementCollection();
				case CollectionType.XmlAttributeDeclarationCollection: return new LiteXmlAttributeDeclarationCollection();
				case CollectionType.XmlContentParticleCollection: return new LiteXmlContentParticleCollection();
				case CollectionType.TypeReferenceExpressionCollection: return new LiteTypeReferenceExpressionCollection();
				case CollectionType.TypeParameterConstraintCollection: return new LiteTypeParameterConstraintCollection();
				case CollectionType.ElementCollection: return new IElementCollection();
			}
			// Any kind without a case gives null, including a byte that matches no enum member.
			return null;
		}
	}
}
