/*
 * Declares a container that links source ranges across files: single ranges or whole
 * FileSourceRangeCollections are added as links or as nav fields, optionally with a LinkType and a
 * Propagation. Lists can be walked with GetPreviousList and GetNextList, links broken one at a
 * time or all together, and subscribers hear of a commit through ContainterCommit.
 */
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	public interface IMultiDocumentLinkedIdentifierContainter
	{
		void					Add					(FileSourceRange					range);
		void					Add					(FileSourceRange					range, 
														LinkType					type, 
														Propagation					propagation);
		void					AddNavField			(FileSourceRange					range, 
														LinkType					type);
		void					AddRange			(FileSourceRangeCollection			collection);
		void					AddRange			(FileSourceRangeCollection			collection, 
														LinkType					type, 
														Propagation					propagation);
		void					AddNavFields		(FileSourceRangeCollection			collection);
		void					AddNavFields		(FileSourceRangeCollection			collection, 
														LinkType					type);
		ILinkedIdentifierList		GetPreviousList		(ILinkedIdentifierList				list);
		ILinkedIdentifierList		GetNextList			(ILinkedIdentifierList				list);
		void					BreakAllLinks		();
		void					BreakLink			(ILinkedIdentifier					link, 
														int							linkIndex);
		event					MultiDocumentLidContainerCommittedEventHandler		
															ContainterCommit;}
}
