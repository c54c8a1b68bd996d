/*
 * Declares an Add, a Get and a Contains member for each kind of resolver result, keyed by element,
 * or by full name for metadata elements. This lets a caller test for a stored result before
 * reading it.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The results the resolver keeps for a solution, so that an element is resolved once.
	/// </summary>
	public interface IResolvingCache
	{
		void AddElementType(IElement element, IElement type);
		IElement GetElementType(IElement element);
		bool ContainsElementType(IElement element);
		void AddResolvedElement(IElement element, IElement type);
		IElement GetResolvedElement(IElement element);
		bool ContainsResolvedElement(IElement element);
		void AddElementModules(IElement element, IElementCollection modules);
		IElementCollection GetElementModules(IElement element);
		bool ContainsElementModules(IElement element);
		void AddModuleMembers(IElement element, string name, IElementCollection elements);
		/// <summary>
		/// Case sensitivity is chosen only when looking up or testing; AddModuleMembers stores the
		/// name without it.
		/// </summary>
		IElementCollection GetModuleMembers(IElement element, string name, bool caseSensitive);
		bool ContainsModuleMembers(IElement element, string name, bool caseSensitive);
		void AddResolvedMethodGroup(IElement element, IElement type);
		IElement GetResolvedMethodGroup(IElement element);
		bool ContainsResolvedMethodGroup(IElement element);
		void AddMetaDataElement(string fullName, IElement element);
		IElement GetMetaDataElement(string fullName);
		bool ContainsMetaDataElement(string fullName);
		void AddTypeRef(IElement type, ITypeReferenceExpression reference);
		ITypeReferenceExpression GetTypeRef(IElement type);
		bool ContainsTypeRef(IElement type);
		/// <summary>
		/// This member alone has no Add or Contains partner.
		/// </summary>
		SiblingHelper GetSiblingHelper(IElement element);
	}
}
