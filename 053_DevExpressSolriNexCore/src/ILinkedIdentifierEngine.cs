/*
 * Declares the engine that finds linked identifiers in a document range, hands out per-document
 * storage, and edits links by breaking them or consolidating them over ranges. Deletion can be
 * locked and unlocked, and DeleteLocked reports the current state. Members marked EditorBrowsable
 * Never, such as the rollback bracket, original text and change flags, are hidden from
 * IntelliSense.
 */
using System.ComponentModel;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	public interface ILinkedIdentifierEngine
	{
		ILinkedIdentifier[]				Find				(TextDocument textDoc, SourceRange range, LinkedIdentifierFindOptions options);
		ILinkedIdentifier[]				Find				(TextDocument textDoc, SourceRange range);
		ILinkedIdentifierStorage			GetStorage			(TextDocument textDoc);
		void							Invalidate			(TextDocument textDoc);
		void							LockDelete			();
		void							UnlockDelete		();
		void							BreakAllLinksInRange(TextDocument document, SourceRange range);
		/// <summary>
		/// ranges is a params array, so any number of ranges, including none, may be passed.
		/// </summary>
		void							ConsolidateLinks(TextDocument document, params SourceRange[] ranges);
		[EditorBrowsable ( EditorBrowsableState.Never )]
		void							BeginLidChangeRollback();
		[EditorBrowsable ( EditorBrowsableState.Never )]
		void							EndLidChangeRollback();
		[EditorBrowsable ( EditorBrowsableState.Never )]
		void							SetOriginalText		(string text);

		bool							Active				{get;}
		ILinkedIdentifierStorage			ActiveStorage		{get;}
		bool							DeleteLocked		{get;}
		[EditorBrowsable ( EditorBrowsableState.Never )]
		bool							RollingBackLidChanges			{get;}
		[EditorBrowsable ( EditorBrowsableState.Never )]
		bool							Changing			{get;}
		/// <summary>
		/// Set to true to allow Intellisense editing without losing the LID container
		/// </summary>
		[EditorBrowsable ( EditorBrowsableState.Never )]
		bool							IntellisenseWasPropogated	{get;set;	}
	}
}
