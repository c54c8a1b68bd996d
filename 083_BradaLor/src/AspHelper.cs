using System;
using System.IO;
using DevExpress.SolriNex.StructuralParser;

namespace BradaLor {
	/// <summary>
	/// What the HTML language extension asks about an ASP.NET file.
	/// </summary>
	public static class AspHelper {
		/// <summary>
		/// True for a web handler (.ashx): its body is code, only its directive is markup.
		/// </summary>
		public static bool IsWebHandlerFile(SourceFile fileNode) {
			if (fileNode == null || String.IsNullOrEmpty(fileNode.Name))
				return false;
			return String.Compare(Path.GetExtension(fileNode.Name), ".ashx", StringComparison.OrdinalIgnoreCase) == 0;
		}
	}
}
