/*
 * Declares the delegate types the event sinks use to re-raise IDE callbacks. Each parameter list
 * matches the sink method it forwards, so a sink can pass its arguments straight through
 * unchanged. Cookies, flags and attributes stay unsigned, and the preference and span arrays stay
 * arrays, matching the interop signatures from the Visual Studio shell and text manager
 * assemblies.
 */
namespace DevExpress.SolriNex.Interop.VSIP.Helpers {

	using Microsoft.VisualStudio.Shell.Interop;
	using Microsoft.VisualStudio.TextManager.Interop;

	/// <summary>
	/// The handlers of the sinks' events; each takes the arguments of the IDE's event method it
	/// forwards.
	/// </summary>
	public delegate void SimpleHandler();
	public delegate void TextViewEventHandler(IVsTextView view);
	public delegate void MarkerTypeEventHandler(int markerType);
	public delegate void UserPreferencesEventHandler(VIEWPREFERENCES[] viewPreferences, FRAMEPREFERENCES[] framePreferences, LANGPREFERENCES[] langPreferences, FONTCOLORPREFERENCES[] colorPreferences);
	/// <summary>
	/// The last parameter is an int, not a bool, because it mirrors the interop method's integer
	/// flag.
	/// </summary>
	public delegate void ChangeTextLineEventHandler(TextLineChange change, int last);
	public delegate void ChangeLineAttributesEventHandler(int firstLine, int lastLine);
	/// <summary>
	/// Flags and changed spans are passed on exactly as the text buffer reports them.
	/// </summary>
	public delegate void TextChangeCommittedEventhandler(uint flags, TextSpan[] changed);
	public delegate void FileChangedEventHandler(uint change, uint fileAttributes);
	public delegate void LoadCompletedEventHandler(int reload);
	public delegate void DocCookieEventHandler(uint docCookie);
	/// <summary>
	/// Lock type and remaining read and edit lock counts arrive with the document cookie, so
	/// handlers need not query them back.
	/// </summary>
	public delegate void DocCookieLockEventHandler(uint docCookie, uint lockType, uint readLocksRemaining, uint editLocksRemaining);
	public delegate void DocCookieAttribChangeEventHandler(uint docCookie, uint attributes);
	/// <summary>
	/// Gives both the old and new hierarchy, item id and document name, so a handler can follow a
	/// rename or a move in one call.
	/// </summary>
	public delegate void DocCookieAttribChangeExEventHandler(uint docCookie, uint attributes, IVsHierarchy oldHierarchy, uint oldItemId, string oldDocument, IVsHierarchy newHierarchy, uint newItemId, string newDocument);
	public delegate void DocCookieBeforeWindowShowHandler(uint docCookie, int firstShow, IVsWindowFrame frame);
	public delegate void DocCookieAfterWindowHideHandler(uint docCookie, IVsWindowFrame frame);
}
