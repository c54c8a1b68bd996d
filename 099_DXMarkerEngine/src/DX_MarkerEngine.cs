/*
 * Recreates a marker at a stored position in a text document and pushes it onto a marker stack
 * when the undo system runs this unit. The reverse unit wraps that same marker, and the small
 * interface declares cleanup and document open/close hooks.
 */
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Interop;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using EnvDTE;
using OLE = DevExpress.SolriNex.Interop.OLE;
using TextDocument = DevExpress.SolriNex.Core.TextDocument;

namespace DX_MarkerEngine
{
	internal class MarkerRedoUnit : OLE.Helpers.UndoUnit
	{
		private string _DocumentFullName;
		private MarkerStack _Stack;
		private int _Line, _Column, _AnchorLine, _AnchorColumn;
		private MarkerStyle _Style;
		private IMarker _Marker;
	
		public MarkerRedoUnit(MarkerStack stack, string documentFullName, int line, int column, int anchorLine, int anchorColumn, MarkerStyle style)
		{
			_DocumentFullName = documentFullName;
			_Stack = stack;
			_Line = line;
			_Column = column;
			_AnchorLine = anchorLine;
			_AnchorColumn = anchorColumn;
			_Style = style;
		}

		protected override void Execute()
		{
			// A line and column of zero both mean there is no position, so no marker is created.
			if(_Line == 0 && _Column == 0)
				return;

			// The document is looked up by full name at execution time.
			TextDocument document = SolriNex.Documents.Get(_DocumentFullName) as TextDocument;
			if(document == null)
				return;

			_Marker = new Marker(document, _Line, _Column, _AnchorLine, _AnchorColumn, _Style, 0, false);
			_Stack.Push(_Marker);
		}
		
		protected override OLE.Helpers.UndoUnit ReverseUnit()
		{
			// _Marker is assigned only in Execute, so it is still null here if Execute returned
			// early.
			return new MarkerUndoUnit(_Stack, _Marker);
		}

		protected override string Description { get { return "Marker removed"; } }
	}

	internal interface IMarkerHelper
	{
		void CleanUp();
		void TextDocumentClosing();
		void TextDocumentOpening(TextDocument document);
	}
}
