/*
 * Keeps compiler directives in insertion order, with a typed Add and a read-only typed indexer
 * over the CollectionBase list.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A list of compiler directives.
	/// </summary>
	[Serializable]
	public class CompilerDirectiveCollection : CollectionBase
	{
		public void Add(CompilerDirective directive)
		{
			List.Add(directive);
		}
		public CompilerDirective this[int index]
		{
			get { return (CompilerDirective)List[index]; }
		}
	}
}
