using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for its shared resources (SolriNex.Resources).
	/// </summary>
	public sealed class Resources : Service
	{
		internal Resources() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Resources"; }
		}

		System.Drawing.Bitmap _VisualStudioIcon;

		/// <summary>
		/// The image of what the host itself does (its own refactorings): a blank 16x16 placeholder,
		/// as the host's icon is not shipped.
		/// </summary>
		public System.Drawing.Bitmap VisualStudioIcon
		{
			get
			{
				if (_VisualStudioIcon == null)
					_VisualStudioIcon = new System.Drawing.Bitmap(16, 16);
				return _VisualStudioIcon;
			}
		}
	}
}
