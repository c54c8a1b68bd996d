namespace DevExpress.SolriNex.PlugInCore {
	using DevExpress.SolriNex.Core;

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
		/// <summary>Whether the document may be edited under source control: the host holds it checked out.</summary>
		public static bool GetDocumentCheckOutAbility(TextDocument document) {
			if (!DocumentIsUnderSourceControl(document))
				return true;
			EnvDTE.SourceControl sourceControl = SourceControl;
			return sourceControl.IsItemCheckedOut(document.FullName);
		}
	}
}
