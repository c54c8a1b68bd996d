/*
 * Registers a "Surround With" editor action that offers a fixed list of Visual Basic block
 * templates and wraps the selected lines in the one the user picks. On execute, the plug-in gets
 * the active text document and Visual Studio text view, wraps its definitions in a CompletionSet
 * and opens the view's insertion UI with it. The insertion UI reads the count, captions, glyphs
 * and descriptions from the completion set by index. On commit, the completion set hides that UI
 * and runs the chosen definition, which embeds the whole-line selection between the template's top
 * and bottom lines inside one compound action. SetInsertionUI has to run before any commit,
 * because OnCommit hides the UI through the reference it stores.
 */
using System;
using System.Drawing;
using System.ComponentModel;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.SolriNex.Diagnostics.Menus;
using DevExpress.SolriNex.Interop;
using DevExpress.SolriNex.Menus;
using static DevExpress.SolriNex.Interop.Services;
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Win32;
using DevExpress.ZenmeRix.TextBuffers;

namespace Refactor_SurroundWith
{
	/// <summary>
	/// Exposes the definitions array to the insertion UI, where each index the UI passes is a
	/// position in that array, so valid indices run from 0 to GetCount() - 1.
	/// </summary>
	public class CompletionSet : IVsCompletionSet
	{
		private const int S_OK           = 0x0;
		/// <summary>
		/// E_UNEXPECTED and E_NOTIMPL are the standard COM HRESULT values returned to the editor.
		/// </summary>
		private const int E_UNEXPECTED   = unchecked((int)0x8000FFFF);
		private const int E_NOTIMPL      = unchecked((int)0x80004001);

		private TextDocument _Document;
		private SurroundWithDefinition[] _Definitions;
		private IVsInsertionUI _InsertionUI;

		/// <summary>
		/// Rejects a null document or definitions array, so the interface members can use both
		/// fields without checks.
		/// </summary>
		public CompletionSet(TextDocument document, SurroundWithDefinition[] definitions)
		{
			if (document == null)
				throw new ArgumentNullException("document");
			if (definitions == null)
				throw new ArgumentNullException("definitions");
			_Document = document;
			_Definitions = definitions;
		}
		/// <summary>
		/// Holds the UI object that InvokeInsertionUI hands back, which OnCommit later hides.
		/// </summary>
		internal void SetInsertionUI(IVsInsertionUI insertionUI)
		{
			_InsertionUI = insertionUI;
		}

		#region IVsCompletionSet Members

		/// <summary>
		/// The out values are zeroed because the method reports E_NOTIMPL.
		/// </summary>
		int IVsCompletionSet.GetInitialExtent(out int piLine, out int piStartCol, out int piEndCol)
		{
			piLine = 0;
			piStartCol = 0;
			piEndCol = 0;
			return E_NOTIMPL;
		}
		/// <summary>
		/// Description text comes straight from the indexed definition. With the short constructor
		/// this is "Surround With: " plus the caption.
		/// </summary>
		int IVsCompletionSet.GetDescriptionText(int iIndex, out string pbstrDescription)
		{
			pbstrDescription = _Definitions[iIndex].Description;
			return S_OK;
		}
		/// <summary>
		/// Outputs are cleared and E_NOTIMPL is returned.
		/// </summary>
		int IVsCompletionSet.GetBestMatch(string pszSoFar, int iLength, out int piIndex, out uint pdwFlags)
		{
			piIndex = 0;
			pdwFlags = 0;
			return E_NOTIMPL;
		}
		void IVsCompletionSet.Dismiss()
		{
		}
		uint IVsCompletionSet.GetFlags()
		{
			return 8;
		}
		/// <summary>
		/// Caption and image index come from the same definition. Definitions built with the short
		/// constructor carry image index -1.
		/// </summary>
		int IVsCompletionSet.GetDisplayText(int iIndex, out string ppszText, int[] piGlyph)
		{
			ppszText = _Definitions[iIndex].Caption;
			piGlyph = new int[] { _Definitions[iIndex].ImageIndex };
			return S_OK;
		}
		int IVsCompletionSet.GetImageList(out IntPtr phImages)
		{
			phImages = IntPtr.Zero;
			return E_NOTIMPL;
		}
		/// <summary>
		/// The commit proceeds only when an active text view exists. Otherwise it returns
		/// E_UNEXPECTED without hiding the UI or editing. It does not use the typed text or commit
		/// character. It runs the definition at iIndex against the document captured when this set
		/// was created.
		/// </summary>
		int IVsCompletionSet.OnCommit(string pszSoFar, int iIndex, int fSelected, ushort cCommit, out string pbstrCompleteWord)
		{
			pbstrCompleteWord = null;
			TextView view = SolriNex.TextViews.Active;
			if (view == null)
				return E_UNEXPECTED;
			_InsertionUI.Hide();
			_Definitions[iIndex].Execute(_Document);
			return S_OK;
		}
		/// <summary>
		/// With the plug-in's list this is 10.
		/// </summary>
		int IVsCompletionSet.GetCount()
		{
			return _Definitions.Length;
		}

		#endregion
	}
	/// <summary>
	/// Holds one template. Top lines go above the selection and Bottom lines go below it, with
	/// indentation, caret and selection behaviour passed through to the embedding call.
	/// </summary>
	public class SurroundWithDefinition
	{
		public readonly string[] Top;
		public readonly string[] Bottom;
		public readonly string Caption;
		public readonly string Description;
		public readonly int ImageIndex;
		public readonly bool Indent;
		public readonly PostEmbeddingCaretPosition Caret;
		public readonly PostEmbeddingSelectionAdjustment Selection;
		public SurroundWithDefinition(string[] top, string[] bottom, string caption, string description, int imageIndex, bool indent, PostEmbeddingCaretPosition caret, PostEmbeddingSelectionAdjustment selection)
		{
			this.Top = top;
			this.Bottom = bottom;
			this.Caption = caption;
			this.Description = description;
			this.ImageIndex = imageIndex;
			this.Indent = indent;
			this.Caret = caret;
			this.Selection = selection;
		}
		/// <summary>
		/// For example, caption "Try..Catch" gives description "Surround With: Try..Catch" and
		/// image index -1. The caret and selection values are fixed at 0 and 2.
		/// </summary>
		public SurroundWithDefinition(string[] top, string[] bottom, string caption, bool indent)
			: this(top, bottom, caption, "Surround With: " + caption, -1, indent, (PostEmbeddingCaretPosition)0, (PostEmbeddingSelectionAdjustment)2)
		{
		}
		public void Execute(TextDocument document)
		{
			// Grouping the selection changes and the embedding under one named compound action
			// keeps them together.
			ICompoundAction action = SolriNex.TextBuffers.NewMultiFileCompoundAction("Surround With: " + this.Caption, true);
			try
			{
				TextView view = document.ActiveView;
				// With nothing selected, the current word is selected first, so at least its line
				// gets wrapped.
				if (!view.Selection.Exists)
					view.Caret.SelectCurrentWord();
				// The selection is widened to whole lines, as EmbedWholeLineSelection needs.
				view.Selection.ExtendToWholeLines();
				document.EmbedWholeLineSelection(this.Top, this.Bottom, this.Description, true, this.Indent, this.Caret, this.Selection);
			}
			finally
			{
				// The action is closed in finally, so it is closed even when embedding throws.
				action.Close();
			}
		}
	}
	public class SurroundWithPlugIn : StandardPlugIn
	{
		private DevExpress.SolriNex.Core.Action actSurroundWith;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Built once per plug-in instance and shared with every CompletionSet it creates.
		/// </summary>
		private SurroundWithDefinition[] _Definitions;

		public SurroundWithPlugIn()
		{
			// Template lines embed formatted text commands such as Caret, BlockAnchor, Marker,
			// Link and AddNamespace. The Wait Cursor entry uses Link "saveCursor" in both its top
			// and bottom lines.
			_Definitions = new SurroundWithDefinition[] {
				new SurroundWithDefinition(new string[] { "#If " + SolriNex.TextCommands.Format("Caret") + " Then" }, new string[] { "#End If" }, "#If..#End If", true),
				new SurroundWithDefinition(new string[] { "#Region \" " + SolriNex.TextCommands.Format("Caret") + "RegionName" + SolriNex.TextCommands.Format("BlockAnchor") + " \"" }, new string[] { "#End Region" }, "#Region..#End Region", false),
				new SurroundWithDefinition(new string[] { "Class " + SolriNex.TextCommands.Format("Caret") + "MyClass" + SolriNex.TextCommands.Format("BlockAnchor") }, new string[] { "End Class" }, "Class", true),
				new SurroundWithDefinition(new string[] { "Do While " + SolriNex.TextCommands.Format("Caret") }, new string[] { "Loop" }, "Do While..Loop", true),
				new SurroundWithDefinition(new string[] { "Do Until " + SolriNex.TextCommands.Format("Caret") }, new string[] { "Loop" }, "Do Until..Loop", true),
				new SurroundWithDefinition(new string[] { "SyncLock " + SolriNex.TextCommands.Format("Marker") + SolriNex.TextCommands.Format("Caret") }, new string[] { "End SyncLock" }, "SyncLock", true),
				new SurroundWithDefinition(new string[] { "Try" }, new string[] { "Catch ex As Exception", "\t" + SolriNex.TextCommands.Format("Marker"), "End Try" }, "Try..Catch", true),
				new SurroundWithDefinition(new string[] { "Try" }, new string[] { "Catch ex As Exception", "\t" + SolriNex.TextCommands.Format("Marker"), "Finally", "\t" + SolriNex.TextCommands.Format("Marker"), "End Try" }, "Try..Catch..Finally", true),
				new SurroundWithDefinition(new string[] { "Try" }, new string[] { "Finally", "\t" + SolriNex.TextCommands.Format("Marker"), "End Try" }, "Try..Finally", true),
				new SurroundWithDefinition(new string[] { "Dim " + SolriNex.TextCommands.Format("BlockAnchor") + SolriNex.TextCommands.Format("Link", "saveCursor") + SolriNex.TextCommands.Format("Cursor") + " As Cursor = Cursor.Current", "Try", "\tCursor.Current = Cursors.WaitCursor" },
					new string[] { "Finally", "Cursor.Current = " + SolriNex.TextCommands.Format("Link", "saveCursor"), "End Try" + SolriNex.TextCommands.Format("AddNamespace", "System.Windows.Forms") },
					"Wait Cursor",
					true)
			};

            // The definitions exist before the designer code wires the action.
            InitializeComponent();
		}

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#region Component Designer generated code
		/// <summary>
		/// Creates the SurroundWith action, sets its menu text and image, and hooks its Execute
		/// event to actSurroundWith_Execute.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SurroundWithPlugIn));
            this.actSurroundWith = new DevExpress.SolriNex.Core.Action(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.actSurroundWith)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // actSurroundWith
            // 
            this.actSurroundWith.ActionName = "SurroundWith";
            this.actSurroundWith.ButtonText = "&Surround With";
            this.actSurroundWith.CommonMenu = (DevExpress.SolriNex.Menus.VsCommonBar)0;
            this.actSurroundWith.Image = ((System.Drawing.Bitmap)(resources.GetObject("actSurroundWith.Image")));
            this.actSurroundWith.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.actSurroundWith.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actSurroundWith_Execute);
            ((System.ComponentModel.ISupportInitialize)(this.actSurroundWith)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}

		#endregion
		#region Action Handlers
		/// <summary>
		/// Each lookup that fails logs an error and returns before any UI is shown.
		/// </summary>
		private void actSurroundWith_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea)
		{
			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			if (document == null)
			{
				Log.SendError("Could not get the active TextDocument.");
				return;
			}
			IVsTextView vsTextView;
			// The HRESULT is checked rather than the out value.
			int hr = Services.VsTextManager.GetActiveView(0, null, out vsTextView);
			if (!HRESULT.Succeeded(hr))
			{
				Log.SendError("Could not get the active IVsTextView.");
				return;
			}
			// The extended interface is needed because InvokeInsertionUI lives on it.
			IVsTextViewEx vsTextViewEx = vsTextView as IVsTextViewEx;
			if (vsTextViewEx == null)
			{
				Log.SendError("Could not cast active IVsTextView to IVsTextViewEx.");
				return;
			}
			CompletionSet completionSet = new CompletionSet(document, _Definitions);
			IVsInsertionUI ui;
			// Shows the list with the "Surround With:" prompt and a carriage return passed as the
			// completion character.
			vsTextViewEx.InvokeInsertionUI(completionSet, "Surround With:", "\r", out ui);
			// Runs after the call returns, since the UI object exists only then.
			completionSet.SetInsertionUI(ui);
		}
		#endregion
	}
}
