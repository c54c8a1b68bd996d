/*
 * A typed list of AssemblyReference objects over CollectionBase, with add, remove and contains by
 * value.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A list of assembly references.
	/// </summary>
	public class AssemblyReferenceCollection : CollectionBase
	{
		public int Add(AssemblyReference reference)
		{
			return List.Add(reference);
		}
		public void Remove(AssemblyReference reference)
		{
			List.Remove(reference);
		}
		public bool Contains(AssemblyReference reference)
		{
			return List.Contains(reference);
		}
		/// <summary>
		/// Read-only indexer: items change only through Add, Remove and the inherited Clear and
		/// RemoveAt.
		/// </summary>
		public AssemblyReference this[int index]
		{
			get { return (AssemblyReference)List[index]; }
		}
	}
}
