using System;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the clipboard (SolriNex.Clipboard): its text, and the ring of what
	/// was copied or cut in the IDE's documents, the last entry first (ClipboardMonitor adds those
	/// copied or cut by the host's commands while monitoring is enabled).
	/// </summary>
	public sealed class ClipboardServices : Service
	{
		const int INT_RingSize = 15;
		readonly List<ClipboardEntry> _Ring = new List<ClipboardEntry>();
		bool _MonitoringEnabled = true;

		internal ClipboardServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Clipboard"; }
		}

		/// <summary>
		/// Whether the clipboard holds text to paste.
		/// </summary>
		public bool HasText
		{
			get { return System.Windows.Forms.Clipboard.ContainsText(); }
		}

		/// <summary>
		/// The clipboard's text; empty when it holds none.
		/// </summary>
		public string GetText()
		{
			return HasText ? System.Windows.Forms.Clipboard.GetText() : String.Empty;
		}

		public string AsString
		{
			get { return GetText(); }
		}

		/// <summary>
		/// What was copied or cut last in the IDE; null before anything was.
		/// </summary>
		public ClipboardEntry LastEntry
		{
			get { return _Ring.Count > 0 ? _Ring[0] : null; }
		}

		/// <summary>
		/// True when the last entry's guessed type (ClipboardEntry.BestGuessType) is the type.
		/// </summary>
		public bool HasType(string typeName)
		{
			ClipboardEntry entry = LastEntry;
			return entry != null && entry.BestGuessType == typeName;
		}

		/// <summary>
		/// The type declaration that what was copied or cut last was in; null without one.
		/// </summary>
		public ITypeElement LastType
		{
			get
			{
				ClipboardEntry entry = LastEntry;
				if (entry == null || !entry.HasDocument || !entry.HasAnchor)
					return null;
				LanguageElement element = entry.Document.GetNodeAt(entry.Anchor);
				if (element == null)
					return null;
				return (element as TypeDeclaration ?? element.GetParentTypeDeclaration()) as ITypeElement;
			}
		}

		public bool MonitoringEnabled
		{
			get { return _MonitoringEnabled; }
			set { _MonitoringEnabled = value; }
		}

		/// <summary>
		/// The entry for the active selection, taken before the selection is copied or cut; null
		/// without a selection.
		/// </summary>
		internal ClipboardEntry NewEntry(ClipboardOperation operation)
		{
			TextSelection selection = SolriNex.Selection.Active;
			if (selection == null || selection.IsEmpty)
				return null;
			return new ClipboardEntry(operation, selection.Text, selection.TextDocument, selection.Range.Top, true);
		}

		/// <summary>
		/// Puts an entry first in the ring and tells the plug-ins.
		/// </summary>
		internal void Add(ClipboardEntry entry)
		{
			if (entry == null)
				return;
			_Ring.Insert(0, entry);
			if (_Ring.Count > INT_RingSize)
				_Ring.RemoveAt(INT_RingSize);
			EventNexus.OnClipboardChanged(new ClipboardChangedEventArgs(entry));
		}

		void CopyOrCut(ClipboardOperation operation)
		{
			ClipboardEntry entry = NewEntry(operation);
			if (entry == null)
				return;
			if (operation == ClipboardOperation.Cut)
				SolriNex.Selection.Active.Cut();
			else
				SolriNex.Selection.Active.Copy();
			Add(entry);
		}

		/// <summary>
		/// Copies the active selection to the clipboard.
		/// </summary>
		public void Copy()
		{
			CopyOrCut(ClipboardOperation.Copy);
		}

		/// <summary>
		/// Moves the active selection to the clipboard.
		/// </summary>
		public void Cut()
		{
			CopyOrCut(ClipboardOperation.Cut);
		}

		/// <summary>
		/// Turns the ring: the entry copied before the last one comes first and its text goes to
		/// the clipboard (the last one goes to the end of the ring).
		/// </summary>
		public void Cycle()
		{
			if (_Ring.Count < 2)
				return;
			ClipboardEntry last = _Ring[0];
			_Ring.RemoveAt(0);
			_Ring.Add(last);
			System.Windows.Forms.Clipboard.SetText(_Ring[0].Text);
		}
	}
}
