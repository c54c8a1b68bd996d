/*
 * Declares one linked identifier: its source range, settable text and affix, owning list and
 * document, a nav-field flag and invalidation.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	public interface ILinkedIdentifier
	{
		void Invalidate();
		SourceRange			Range		{get;}
		string				Text		{get;set;}
		bool				IsNavField	{get;}
		LinkedIdentifierAffix					Affix		{get;set;}
		ILinkedIdentifierList			List		{get;}
		TextDocument	TextDocument{get;}
	}
}
