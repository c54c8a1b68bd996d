/*
 * Declares per-document storage of linked identifier lists, enumerable and indexed by position or
 * string id. NewList has four overloads, taking an id, options, both or neither, and Find searches
 * by range, optionally with find options.
 */
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	public interface ILinkedIdentifierStorage : IEnumerable
	{
		ILinkedIdentifier[] Find			(SourceRange range, LinkedIdentifierFindOptions options);
		ILinkedIdentifier[] Find			(SourceRange range);
		void				Invalidate		();
		ILinkedIdentifierList	NewList			(string id, LinkedIdentifierListOptions options);
		ILinkedIdentifierList	NewList			(string id);
		ILinkedIdentifierList	NewList			(LinkedIdentifierListOptions options);
		ILinkedIdentifierList	NewList			();

		TextDocument		TextDocument	{get;}
		ILinkedIdentifierList	this			[int index]{get;}
		ILinkedIdentifierList	this			[string id]{get;}
	}
}
