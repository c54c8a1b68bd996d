using System;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A link in a hint window that carries out an action when clicked: Execute is raised with the
	/// link as the sender, and TargetObject names what the action works on (an options page, a
	/// feature).
	/// </summary>
	public class ActionLink : LinkLabel
	{
		object _TargetObject;
		ToolTip _ToolTip;

		public event EventHandler Execute;

		public ActionLink(string text)
		{
			Text = text;
		}

		protected override void OnLinkClicked(LinkLabelLinkClickedEventArgs e)
		{
			base.OnLinkClicked(e);
			EventHandler handler = Execute;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && _ToolTip != null)
				_ToolTip.Dispose();
			base.Dispose(disposing);
		}

		public object TargetObject
		{
			get { return _TargetObject; }
			set { _TargetObject = value; }
		}

		public string ToolTipText
		{
			get { return _ToolTip != null ? _ToolTip.GetToolTip(this) : string.Empty; }
			set
			{
				if (_ToolTip == null)
					_ToolTip = new ToolTip();
				_ToolTip.SetToolTip(this, value);
			}
		}
	}
}
