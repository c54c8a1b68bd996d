using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for files of the solution (SolriNex.File).
	/// </summary>
	public sealed partial class FileServices : Service
	{
		internal FileServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "File"; }
		}

		/// <summary>
		/// Brings the file's document to the front, opening it in the host's text editor when it is
		/// not open; the document, null when the host opens none.
		/// </summary>
		public Document Activate(string filePath)
		{
			if (string.IsNullOrEmpty(filePath))
				return null;
			Document document = SolriNex.Documents.Find(filePath);
			if (document != null)
			{
				SolriNex.Documents.Activate(document);
				return document;
			}
			EnvDTE.Window window = SolriNex.ApplicationObject.ItemOperations.OpenFile(filePath, EnvDTE.Constants.vsViewKindTextView);
			if (window != null)
				window.Activate();
			return SolriNex.Documents.Find(filePath);
		}
	}
}
