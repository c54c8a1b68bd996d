using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.SolriNex.Core.BubbleHints.Design;

namespace DevExpress.SolriNex.Core.BubbleHints
{
	/// <summary>
	/// Gives the controls of a form their bubble hints: a control's hint points at it when the
	/// mouse rests on it, while the controller is Enabled.
	/// </summary>
	[ToolboxItem(true), Designer(typeof(BubbleHintDesigner))]
	public class BubbleHintController : Component, ISupportInitialize
	{
		private Hashtable _Hints = new Hashtable();
		private bool _Enabled = true;
		private int _DisplayTime;
		private BubbleHintForm _Form;

		public BubbleHintController()
		{
		}

		public BubbleHintController(IContainer container)
		{
			container.Add(this);
		}

		// The designer brackets the hints it sets between these; each takes effect as it is set.
		void ISupportInitialize.BeginInit()
		{
		}

		void ISupportInitialize.EndInit()
		{
		}

		public void SetBubbleHint(Control control, BubbleHintInfo info)
		{
			if (control == null)
				return;
			if (!_Hints.ContainsKey(control))
			{
				control.MouseHover += new EventHandler(Control_MouseHover);
				control.MouseLeave += new EventHandler(Control_MouseLeave);
			}
			if (info != null)
				info.Controller = this;
			_Hints[control] = info;
		}

		void Control_MouseHover(object sender, EventArgs e)
		{
			BubbleHintInfo info = _Hints[sender] as BubbleHintInfo;
			if (!_Enabled || info == null || info.Text.Length == 0)
				return;
			HideHint();
			_Form = BubbleHintManager.PointTo((Control)sender, info, true);
		}

		void Control_MouseLeave(object sender, EventArgs e)
		{
			HideHint();
		}

		void HideHint()
		{
			if (_Form == null)
				return;
			if (!_Form.IsDisposed)
				_Form.HideHint();
			_Form = null;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				HideHint();
				foreach (Control control in _Hints.Keys)
				{
					control.MouseHover -= new EventHandler(Control_MouseHover);
					control.MouseLeave -= new EventHandler(Control_MouseLeave);
				}
				_Hints.Clear();
			}
			base.Dispose(disposing);
		}

		[DefaultValue(true)]
		public bool Enabled
		{
			get { return _Enabled; }
			set { _Enabled = value; }
		}

		/// <summary>
		/// How long, in milliseconds, the hints stay that set no time of their own (0: the manager's).
		/// </summary>
		[DefaultValue(0)]
		public int DisplayTime
		{
			get { return _DisplayTime; }
			set { _DisplayTime = value; }
		}
	}
}
