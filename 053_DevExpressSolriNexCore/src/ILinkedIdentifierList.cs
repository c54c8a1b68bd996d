/*
 * Declares a list of linked identifiers within one document: ranges are added, optionally with in
 * and out formats or an undoable flag, found by range or point, removed or cleared. The list
 * carries an ID, hint, options and owning storage, and may belong to a multi-document container.
 * Its enumeration is non-generic, so items come back typed as object.
 */
using System.Collections;
using System.ComponentModel;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	public interface ILinkedIdentifierList : IEnumerable
	{
		ILinkedIdentifier						Add				(SourceRange						range);
		ILinkedIdentifier						Add				(SourceRange						range, 
																		string						formatIn, 
																		string						formatOut);
		ILinkedIdentifier						Add				(SourceRange						range, 
																		bool						undoable);
		void							Clear			();
		ILinkedIdentifier[]					GetLinksAtPoint	(SourcePoint						point);
		ILinkedIdentifier[]					Find			(SourceRange						range, 
																		LinkedIdentifierFindOptions	options);
		ILinkedIdentifier[]					Find			(SourceRange						range);
		void							Invalidate		();
		void							Remove			(ILinkedIdentifier					value);
		bool							AllowsOne		{get;}
		int								Count			{get;}
		LidHint							Hint			{get;set;}
		string							ID				{get;set;}
		[EditorBrowsable(EditorBrowsableState.Never)]
		IMultiDocumentLinkedIdentifierContainter
										MultiDocumentContainer{get;}
		LinkedIdentifierListOptions		Options			{get;set;}
		ILinkedIdentifierStorage				Storage			{get;}
		TextDocument					TextDocument	{get;}
	}
}
