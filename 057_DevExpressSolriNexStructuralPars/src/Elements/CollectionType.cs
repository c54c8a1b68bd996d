using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The kind of a serializable collection of the code model, written as one byte ahead of its
	/// items. Values are stored: add new kinds at the end.
	/// </summary>
	[Serializable]
	public enum CollectionType : byte
	{
		LiteElementCollection = 1,
		AttributeElementCollection,
		CaseClauseCollection,
		CaseStatementCollection,
		ExpressionCollection,
		HtmlAttributeCollection,
		JoinExpressionCollection,
		MemberElementCollection,
		NamespaceElementCollection,
		ParameterElementCollection,
		ProjectElementCollection,
		QueryIdentCollection,
		SourceFileCollection,
		TextRangeCollection,
		TypeElementCollection,
		TypeParameterCollection,
		VariableDeclarationStatementCollection,
		XmlAttributeDeclarationCollection,
		XmlContentParticleCollection,
		TypeReferenceExpressionCollection,
		TypeParameterConstraintCollection,
		ElementCollection
	}
}
