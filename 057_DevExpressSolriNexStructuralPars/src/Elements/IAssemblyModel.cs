namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The code model of a referenced assembly: the elements read from its metadata.
	/// </summary>
	public partial interface IAssemblyModel : IElement
	{
		/// <summary>
		/// Loads the members of a type that the model read without them.
		/// </summary>
		void CompleteElementIfNeeded(IElement element);
		void CompleteElement(IElement element, bool full);
		IElement FindElementByFullName(string fullName, bool caseSensitive);
		/// <summary>
		/// The assemblies that the assembly lets see its internal members, or null.
		/// </summary>
		string[] FriendAssemblyNames { get; }
	}
}
