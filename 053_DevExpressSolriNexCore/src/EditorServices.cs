using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the host's editor (SolriNex.Editor).
	/// </summary>
	public sealed partial class EditorServices : Service
	{
		internal EditorServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Editor"; }
		}

		/// <summary>
		/// True when the active text view owns the keyboard focus.
		/// </summary>
		public bool HasFocus
		{
			get
			{
				TextView view = SolriNex.TextViews.Active;
				return view != null && view.IsFocused;
			}
		}

		/// <summary>
		/// True while the host's incremental search runs in the active text window's pane.
		/// </summary>
		public bool IncrementalSearchActive
		{
			get
			{
				EnvDTE.Window window = SolriNex.ApplicationObject.ActiveWindow;
				EnvDTE.TextWindow textWindow = window == null ? null : window.Object as EnvDTE.TextWindow;
				return textWindow != null && ((EnvDTE80.TextPane2)textWindow.ActivePane).IncrementalSearch.IncrementalSearchModeOn;
			}
		}

		/// <summary>
		/// True when the active document takes edits while the debugger runs.
		/// </summary>
		public bool AllowEditsWhileDebugging
		{
			get
			{
				TextDocument document = SolriNex.Documents.ActiveTextDocument;
				return document != null && document.AllowEditsWhileDebugging;
			}
		}
	}
}
