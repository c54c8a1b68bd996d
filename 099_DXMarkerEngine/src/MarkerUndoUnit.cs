/*
 * Undoes a marker drop. Running it records where the marker stood, cleans the marker up and takes
 * it off the shared marker stack. Its reverse is a redo unit rebuilt from that record. The marker
 * is held only through a weak reference, so this unit never keeps it alive.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Interop.OLE.Helpers;

namespace DX_MarkerEngine
{	
	internal class MarkerUndoUnit : UndoUnit
	{	
		public MarkerUndoUnit(MarkerStack stack, IMarker marker)
		{
			_Stack = stack;
			if (marker != null)
				_Marker = new WeakReference(marker);
		}

		protected override void Execute()
		{	
			// If the marker was collected, every recorded field stays at its default, and the redo
			// unit is built from those defaults.
			if(_Marker == null || !_Marker.IsAlive)
				return;
			
			IMarker marker = (IMarker)_Marker.Target;

			TextDocument textDocument = marker.TextDocument;
			if(textDocument != null)
				_DocumentFullName = textDocument.FullName;
			_Line = marker.Line;
			_Column = marker.Column;
			_Style = marker.Style;
			// Throws InvalidCastException unless the marker also implements ISelectionMarker.
			ISelectionMarker selection = (ISelectionMarker)marker;
			_AnchorLine = selection.AnchorLine;
			_AnchorColumn = selection.AnchorColumn;

			((IMarkerHelper)marker).CleanUp();
			
			if(_Stack.Contains(marker))
				_Stack.Remove(marker);
		}

		protected override UndoUnit ReverseUnit()
		{
			return new MarkerRedoUnit(_Stack, _DocumentFullName, _Line, _Column, _AnchorLine, _AnchorColumn, _Style);
		}

		protected override string Description
		{
			get { return "Marker dropped"; }
        }

		public IMarker Marker
		{
			get
			{
				if (_Marker != null && _Marker.IsAlive)
					return (IMarker)_Marker.Target;
				else
					return null;
			}
		}
		
		#region Private variables
		private MarkerStack _Stack;
		private WeakReference _Marker;
		private string _DocumentFullName;
		private int _Line;
		private int _Column;
		private int _AnchorLine;
		private int _AnchorColumn;
		private MarkerStyle _Style;
		#endregion
	}
}
