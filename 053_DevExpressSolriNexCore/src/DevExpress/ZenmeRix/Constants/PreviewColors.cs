using System.Drawing;
using DevExpress.Refactor.Core;

namespace DevExpress.ZenmeRix.Constants
{
	/// <summary>
	/// The colors a provider's preview paints with: those of the refactorings' previews.
	/// </summary>
	public sealed class PreviewColors
	{
		private PreviewColors() {}

		public static Color StrikeThrough
		{
			get { return RefactorColors.StrikeThrough; }
		}
	}
}
