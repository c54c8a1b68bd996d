using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;

namespace CR_OpenFilePicker
{
	/// <summary>
	/// The open files tool window, in its plainest form: the documents
	/// open in the IDE, arranged by file name, project or path as the options page says; a click on
	/// one activates it. The list is read again when a document opens or closes.
	/// </summary>
	[Title("Open Files"), Guid("c22355d5-db65-4537-939b-2cd344364060")]
	public class OpenFilePickerWindow : ToolWindowPlugIn
	{
		ListBox lstFiles;

		public OpenFilePickerWindow()
		{
			Title = "Open Files";
			lstFiles = new ListBox();
			lstFiles.Dock = DockStyle.Fill;
			lstFiles.DisplayMember = "Name";
			lstFiles.Click += new EventHandler(lstFiles_Click);
			Controls.Add(lstFiles);
		}

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
			EventNexus.DocumentOpened += new DocumentEventHandler(OpenFilePickerWindow_DocumentOpened);
			EventNexus.DocumentClosing += new DocumentEventHandler(OpenFilePickerWindow_DocumentClosing);
			FillList(null);
		}

		public override void FinalizePlugIn()
		{
			EventNexus.DocumentOpened -= new DocumentEventHandler(OpenFilePickerWindow_DocumentOpened);
			EventNexus.DocumentClosing -= new DocumentEventHandler(OpenFilePickerWindow_DocumentClosing);
			base.FinalizePlugIn();
		}

		/// <summary>
		/// The sort key of a document as the options arrange them: its project, its path, else its
		/// file name (each then by the full name).
		/// </summary>
		static string GetArrangeKey(Document document)
		{
			using (DecoupledStorage storage = OptOpenFiles.Storage)
			{
				if (storage.ReadBoolean("ArrangeBy", "Project", false))
					return document.ProjectName + "\n" + document.FullName;
				if (storage.ReadBoolean("ArrangeBy", "Path", false))
					return document.FullName;
			}
			return document.Name + "\n" + document.FullName;
		}

		/// <summary>
		/// Lists the open documents, but the one closing.
		/// </summary>
		void FillList(Document closing)
		{
			List<Document> documents = new List<Document>();
			foreach (Document document in SolriNex.Documents.AllDocuments)
				if (closing == null || document.FullName != closing.FullName)
					documents.Add(document);
			documents.Sort(delegate(Document a, Document b) { return String.Compare(GetArrangeKey(a), GetArrangeKey(b), StringComparison.OrdinalIgnoreCase); });
			lstFiles.Items.Clear();
			lstFiles.Items.AddRange(documents.ToArray());
		}

		void OpenFilePickerWindow_DocumentOpened(DocumentEventArgs ea)
		{
			FillList(null);
		}

		void OpenFilePickerWindow_DocumentClosing(DocumentEventArgs ea)
		{
			FillList(ea.Document);
		}

		void lstFiles_Click(object sender, EventArgs e)
		{
			Document document = lstFiles.SelectedItem as Document;
			if (document != null)
				document.Activate();
		}
	}
}
