using System;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.PlugInCore
{
	/// <summary>
	/// The hint beside the text change panel that tells a file is under version control: it will
	/// be checked out, or it is locked. A click on it dismisses it for the rest of the changes.
	/// </summary>
	public class LockFileHint : MessageHint
	{
		public event EventHandler Dismissed;

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			if (Dismissed != null)
				Dismissed(this, EventArgs.Empty);
			Close();
		}
	}
}
