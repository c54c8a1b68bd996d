namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The editor's syntax-highlighting colors, as the IDE's fonts and colors categories hold them.
	/// </summary>
	public class SyntaxHighlighting
	{
		private FontAndColorCategories _Categories;

		/// <summary>
		/// Reads the categories the first time; later, marks them stale so that the colors are
		/// read again when they are next asked for.
		/// </summary>
		public void ReloadColors()
		{
			if (_Categories == null)
				_Categories = new FontAndColorCategories();
			else
				_Categories.Invalidate();
		}
	}
}
