/*
 * Activates a document's code window: the overloads taking the core's Document pass on its
 * DocumentObject, and those without forceOpen pass true, so every call ends in the last Activate.
 */
using System;

namespace DevExpress.SolriNex.Core
{
	public sealed partial class EditorServices
	{
		public bool Activate(Document doc)
		{
			return Activate(doc.DocumentObject);
		}
		public bool Activate(EnvDTE.Document doc)
		{
			return Activate(doc, true);
		}
		public bool Activate(Document doc, bool forceOpen)
		{
			return Activate(doc.DocumentObject, forceOpen);
		}
		/// <summary>
		/// Activates the document's first code window; with forceOpen, opens one when it has none.
		/// </summary>
		public bool Activate(EnvDTE.Document doc, bool forceOpen)
		{
			if (doc == null)
				return false;
			foreach (EnvDTE.Window window in doc.Windows)
				if (SolriNex.Windows.IsCodeWindow(window))
				{
					window.Activate();
					return true;
				}
			if (!forceOpen)
				return false;
			// Opens the file in a code view; false when the host returns no window.
			EnvDTE.Window opened = SolriNex.ApplicationObject.ItemOperations.OpenFile(doc.FullName, EnvDTE.Constants.vsViewKindCode);
			if (opened == null)
				return false;
			opened.Activate();
			return true;
		}
	}
}
