#region #TypeReferenceType
namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Values are explicit in a ushort; None (0) means a plain type with no array, pointer or
	/// reference.
	/// </summary>
	public enum TypeReferenceType : ushort
	{
		/// <summary>A qualified name as one type (a managed C++ A::B).</summary>
		Qualified = 9,
		/// <summary>The names the refactorings give a plain type reference.</summary>
		Regular = None,
		TypeReference = None,
		None = 0,
		Array = 1,
		Pointer = 2,
		Reference = 3,
		/// <summary>
		/// A type reference that names no type the language can declare a variable of.
		/// </summary>
		Invalid = 4,
		// C++ kinds that wrap another type reference and are written as it: a native type, a
		// managed generic type built on its type arguments, and the base type of a C++ nested name.
		Native = 5,
		Generic = 6,
		BaseTypeReference = 7,
		/// <summary>
		/// A type named by its text alone, as a snippet of code names it.
		/// </summary>
		Snippet = 8,
		/// <summary>
		/// A C++/CLI handle to a managed object (T^).
		/// </summary>
		Managed = 10
	}
}
#endregion
