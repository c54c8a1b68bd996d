using System.Collections;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.StructuralParser
{
	#region Source File
	/// <summary>
	/// This interface represents a global source entity (file node).
	/// </summary>
	public interface ISourceFile : IElement
	{
		/// <summary>
		/// Alias list of this .NET source file.
		/// </summary>
		NameValueCollection AliasList { get; }

		/// <summary>
		/// Alias lookup keyed for hashing, alongside the ordered AliasList.
		/// </summary>
		Hashtable AliasHash { get; }

		/// <summary>
		/// This is collection of pathes to all imported assemblies (for C# only).
		/// </summary>
		SortedList AssemblyList { get; }
		/// <summary>
		/// Base type name of an ASP page when this file is one.
		/// </summary>
		string AspPageBaseType { get; }

		/// <summary>
		/// This is collection of namespace names that were imported in this file.
		/// </summary>
		SortedList UsingList { get; }
	}
	#endregion
}
