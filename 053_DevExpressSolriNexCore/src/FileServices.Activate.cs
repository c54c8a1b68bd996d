using System;

namespace DevExpress.SolriNex.Core
{
	public sealed partial class FileServices
	{
		/// <summary>
		/// Opens the file in the host's editor (or brings its window forward) and gives its
		/// document; null when the host cannot open it.
		/// </summary>
		public Document Activate(string path)
		{
			if (String.IsNullOrEmpty(path))
				return null;
			EnvDTE.Window window = SolriNex.ApplicationObject.ItemOperations.OpenFile(path, EnvDTE.Constants.vsViewKindTextView);
			if (window == null)
				return null;
			window.Activate();
			return SolriNex.Documents.Find(path);
		}
	}
}
