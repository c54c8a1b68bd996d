using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.Win32;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Refactor_VBPropertyCollapse
{
	/// <summary>
	/// The editor's hidden text session of a document's buffer, which holds its hidden (outlining) regions.
	/// </summary>
	static class HiddenText
	{
		/// <summary>The document's session, or null when it has none (or is not open in an editor).</summary>
		public static IVsHiddenTextSession GetSession(TextDocument document)
		{
			return GetSession(document, false);
		}
		/// <summary>The document's session, made first when it has none and create is set.</summary>
		public static IVsHiddenTextSession GetSession(TextDocument document, bool create)
		{
			IVsHiddenTextManager manager = VisualStudioServices.VsHiddenTextManager;
			IVsTextLines buffer = document == null ? null : document.VsTextLines;
			if (manager == null || buffer == null)
				return null;
			IVsHiddenTextSession session;
			if (HResult.Succeeded(manager.GetHiddenTextSession(buffer, out session)) && session != null)
				return session;
			if (!create || HResult.Failed(manager.CreateHiddenTextSession(0, buffer, null, out session)))
				return null;
			return session;
		}
	}
}
