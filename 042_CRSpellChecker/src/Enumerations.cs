/*
 * Declares combinable spellcheck region flags and handler delegates for editor context-menu
 * events.
 */
using System;

namespace CR_SpellChecker
{
	/// <summary>
	/// Values are powers of two so regions combine by OR; None means no region.
	/// </summary>
	[Flags]
	public enum SpellcheckContexts
	{
		None = 0,
		Comments = 1,
		Strings = 2,
		XMLDocComments = 4,
	}
	// EventArgs' Etc
	public delegate void EditorContextMenuItemClickEventHandler(object sender, EditorContextMenuItemClickEventArgs ea);
	public delegate void GetEditorContextMenuItemsEventHandler(object sender, GetEditorContextMenuItemsEventArgs ea);
}
