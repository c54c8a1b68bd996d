using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;

namespace DevExpress.ZenmeRix.TextBuffers
{
	/// <summary>
	/// The text buffers of the open documents (SolriNex.TextBuffers): each open text document is
	/// one, in the order SolriNex.Documents holds them.
	/// </summary>
	public class TextBufferService : Service, ITextBufferService
	{
		protected internal override void InitializeService(InitializeCause cause)
		{
			// The buffers are the documents' own: there is nothing to set up.
		}
		protected internal override void FinalizeService(FinalizeCause cause)
		{
		}
		protected internal override string Name
		{
			get { return "TextBuffers"; }
		}

		private List<TextDocument> GetBuffers()
		{
			List<TextDocument> buffers = new List<TextDocument>();
			foreach (Document document in SolriNex.Core.SolriNex.Documents)
			{
				TextDocument textDocument = document as TextDocument;
				if (textDocument != null)
					buffers.Add(textDocument);
			}
			return buffers;
		}
		internal int IndexOf(TextDocument document)
		{
			return GetBuffers().IndexOf(document);
		}
		public ITextBuffer FromTextDocument(TextDocument document)
		{
			return document;
		}
		/// <summary>
		/// The buffer of the file, opening the file in the IDE when it is not open yet.
		/// </summary>
		public ITextBuffer Open(string fileName)
		{
			ITextBuffer buffer = this[fileName];
			if (buffer != null)
				return buffer;
			((EnvDTE._DTE)SolriNex.Core.SolriNex.ApplicationObject).ItemOperations.OpenFile(fileName, EnvDTE.Constants.vsViewKindTextView);
			return this[fileName];
		}
		public ICompoundAction NewMultiFileCompoundAction(string description)
		{
			return NewMultiFileCompoundAction(description, false);
		}
		public ICompoundAction NewMultiFileCompoundAction(string description, bool saveSelection)
		{
			return new MultiFileCompoundAction(description, saveSelection);
		}
		public IEnumerator GetEnumerator()
		{
			return GetBuffers().GetEnumerator();
		}

		public ITextBuffer Active
		{
			get { return SolriNex.Core.SolriNex.Documents.ActiveTextDocument; }
		}
		public int Count
		{
			get { return GetBuffers().Count; }
		}
		public ITextBuffer this[int index]
		{
			get { return GetBuffers()[index]; }
		}
		public ITextBuffer this[string fullName]
		{
			get { return SolriNex.Core.SolriNex.Documents.GetTextDocument(fullName); }
		}
	}
}
