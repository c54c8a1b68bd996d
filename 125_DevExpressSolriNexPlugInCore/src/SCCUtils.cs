namespace DevExpress.SolriNex.PlugInCore {
	using DevExpress.SolriNex.Core;
	using DevExpress.SolriNex.StructuralParser;

	/// <summary>
	/// Source-control helpers over the host's source control (DTE.SourceControl).
	/// </summary>
	public static class SCCUtils {
		static EnvDTE.SourceControl SourceControl {
			get { return SolriNex.ApplicationObject == null ? null : SolriNex.ApplicationObject.SourceControl; }
		}
		/// <summary>Whether the document's file is under source control.</summary>
		public static bool DocumentIsUnderSourceControl(TextDocument document) {
			EnvDTE.SourceControl sourceControl = SourceControl;
			return document != null && sourceControl != null && sourceControl.IsItemUnderSCC(document.FullName);
		}
		/// <summary>Whether the file is under source control.</summary>
		public static bool FileIsUnderSourceControl(SourceFile file) {
			EnvDTE.SourceControl sourceControl = SourceControl;
			return file != null && sourceControl != null && sourceControl.IsItemUnderSCC(file.FilePath);
		}
		/// <summary>The file's source control status (the host's __SccStatus bits): controlled, and checked out while the host holds it so.</summary>
		public static int GetFileSccStatus(SourceFile file) {
			if (!FileIsUnderSourceControl(file))
				return (int)Microsoft.VisualStudio.Shell.Interop.__SccStatus.SCC_STATUS_NOTCONTROLLED;
			int status = (int)Microsoft.VisualStudio.Shell.Interop.__SccStatus.SCC_STATUS_CONTROLLED;
			if (SourceControl.IsItemCheckedOut(file.FilePath))
				status |= (int)Microsoft.VisualStudio.Shell.Interop.__SccStatus.SCC_STATUS_CHECKEDOUT;
			return status;
		}
		/// <summary>Checks out the files of the nodes (source files) that are under source control and not checked out.</summary>
		public static void CheckOutFiles(NodeList nodes, bool silent) {
			EnvDTE.SourceControl sourceControl = SourceControl;
			if (nodes == null || sourceControl == null)
				return;
			foreach (object node in nodes) {
				SourceFile file = node as SourceFile;
				if (FileIsUnderSourceControl(file) && !sourceControl.IsItemCheckedOut(file.FilePath))
					sourceControl.CheckOutItem(file.FilePath);
			}
		}
		/// <summary>Whether the document may be edited under source control: the host holds it checked out.</summary>
		public static bool GetDocumentCheckOutAbility(TextDocument document) {
			if (!DocumentIsUnderSourceControl(document))
				return true;
			EnvDTE.SourceControl sourceControl = SourceControl;
			return sourceControl.IsItemCheckedOut(document.FullName);
		}
	}
}
