using System;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
	/// <summary>
	/// Checks the code issues of the documents in the background (CodeIssueWorker) as the parser
	/// and the editor report changes, with the Code Issues page's options, and repaints the views
	/// of a file when its check is done, so that its issues show.
	/// </summary>
	public class ErrorHighlightingPlugIn : StandardPlugIn
	{
		static ErrorHighlightingPlugIn _Active;
		CodeIssueWorker _Worker;

		public ErrorHighlightingPlugIn()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		public CodeIssueOptions Options
		{
			get { return CodeSmellEnginePlugIn.Options; }
		}

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
			_Active = this;
			_Worker = CodeIssueWorker.StartNew(ehCodeIssuesChecked, this);
		}

		public override void FinalizePlugIn()
		{
			if (_Worker != null)
				_Worker.Stop();
			_Worker = null;
			if (_Active == this)
				_Active = null;
			base.FinalizePlugIn();
		}

		/// <summary>
		/// True once the issues of the document's file have been checked (and are kept).
		/// </summary>
		public static bool HasIssuesChecked(TextDocument document)
		{
			SourceFile fileNode = document == null ? null : document.FileNodeWithoutParse as SourceFile;
			return SolriNex.Issues.HasCachedCodeIssues(fileNode);
		}

		/// <summary>
		/// Checks the active document's issues again.
		/// </summary>
		public static void RefreshActiveDocumentIssues()
		{
			if (_Active != null && _Active._Worker != null)
				_Active._Worker.RefreshActiveDocumentIssues();
		}

		void ehCodeIssuesChecked(SourceFile fileNode, IEnumerable<CodeIssue> oldCodeIssues, IEnumerable<CodeIssue> newCodeIssues, bool wasAborted)
		{
			if (wasAborted || fileNode == null)
				return;
			TextDocument document = SolriNex.Documents.GetTextDocument(fileNode.FilePath);
			TextView[] views = document == null ? null : document.GetTextViews();
			if (views == null)
				return;
			foreach (TextView view in views)
				view.Repaint();
		}
	}
}
