using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The common view of an element of the code model: a node of a parsed file (LanguageElement)
	/// or a compact cached one (LiteElement).
	/// </summary>
	public interface IElement
	{
		#region Navigation
		IElement GetParent(LanguageElementType type, params LanguageElementType[] types);
		bool IsParentedBy(IElement element);
		IElement FindChildByName(string name);
		IElement Parent { get; }
		IElement NextSibling { get; }
		IElement PreviousSibling { get; }
		ITypeElement ParentType { get; }
		IMemberElement ParentMember { get; }
		IMethodElement ParentMethod { get; }
		IPropertyElement ParentProperty { get; }
		IEventElement ParentEvent { get; }
		INamespaceElement ParentNamespace { get; }
		IElement ParentMethodOrAccessor { get; }
		IElement ParentMethodOrPropertyOrEvent { get; }
		IProjectElement Project { get; }
		ISolutionElement Solution { get; }
		IAssemblyModel AssemblyModel { get; }
		/// <summary>
		/// All child elements.
		/// </summary>
		IElementCollection Children { get; }
		IEnumerable<IElement> AllChildren { get; }
		/// <summary>
		/// The body: the statements or members an element holds.
		/// </summary>
		IElementCollection CodeChildren { get; }
		#endregion

		#region Identity
		string Name { get; }
		string FullName { get; }
		string RootNamespaceFullName { get; }
		LanguageElementType ElementType { get; }
		int ImageIndex { get; }
		bool InReferencedAssembly { get; }
		bool IsMember { get; }
		bool IsNestedType { get; }
		bool IsFakeNode { get; }
		bool IsTypeDeclaration { get; }
		#endregion

		#region Location
		ISourceFile FirstFile { get; }
		ISourceFileCollection Files { get; }
		TextRange FirstRange { get; }
		TextRange FirstNameRange { get; }
		ITextRangeCollection Ranges { get; }
		ITextRangeCollection NameRanges { get; }
		#endregion

		#region Operations
		IElement Clone();
		IElement Clone(ElementCloneOptions options);
		void Accept(IElementVisitor visitor);
		IElement GetDeclaration();
		IElement GetDeclaration(bool restore);
		LanguageElement ToLanguageElement();
		IElementCollection FindAllReferences();
		IElementCollection FindAllReferences(IElement scope);
		#endregion
	}
}
