/*
 * Lays out a hint window as a top-down, auto-sized panel that holds a bold caption and the
 * controls the IActionControls supplies, with a close button pinned to the top-right corner
 * outside that panel. Every ActionLink found anywhere in those controls is wired to raise
 * ActionExecute with itself as the argument. Escape closes the window while HandleKeys is true,
 * and the NavigationEnabled setter switches the tab stops of every link in the panel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;

namespace ObmeLin
{
	public delegate void ActionLinkEventHandler(ActionLink action);

	/// <summary>
	/// The hint window that tells what a feature did and offers its links ("what happened"): a
	/// caption, the controls of the action controls below it, and a close button. Clicking one of
	/// the links raises ActionExecute; with HandleKeys, Escape closes it; with NavigationEnabled,
	/// Tab moves between the links.
	/// </summary>
	public class ActionWindowHint : HintWindowBase
	{
		readonly Label _Caption;
		readonly Button _CloseButton;
		readonly FlowLayoutPanel _Panel;
		bool _HandleKeys = true;
		bool _NavigationEnabled = true;

		public event ActionLinkEventHandler ActionExecute;

		public ActionWindowHint(string caption, IActionControls controls) : base(true)
		{
			_Panel = new FlowLayoutPanel();
			_Panel.FlowDirection = FlowDirection.TopDown;
			_Panel.AutoSize = true;
			_Panel.Location = new Point(4, 4);
			_Caption = new Label();
			_Caption.Text = caption;
			_Caption.AutoSize = true;
			_Caption.Font = new Font(Font, FontStyle.Bold);
			_Panel.Controls.Add(_Caption);
			// Links nested inside container controls are reached too, because HookLinks recurses
			// through each control's children.
			foreach (Control control in controls.GetControls())
			{
				_Panel.Controls.Add(control);
				HookLinks(control);
			}
			_CloseButton = new Button();
			_CloseButton.Text = "x";
			_CloseButton.Size = new Size(18, 18);
			_CloseButton.Click += new EventHandler(CloseButton_Click);
			Controls.Add(_CloseButton);
			Controls.Add(_Panel);
			// KeyPreview lets the form see Escape before the focused child control handles it.
			KeyPreview = true;
			KeyDown += new KeyEventHandler(ActionWindowHint_KeyDown);
			// The window is sized after the panel is filled. With a 200x60 panel the client area
			// is 230x68 (200 + 18 + 12 by 60 + 8), and the close button lands at x 210, y 2.
			Size preferred = _Panel.GetPreferredSize(Size.Empty);
			ClientSize = new Size(preferred.Width + _CloseButton.Width + 12, preferred.Height + 8);
			_CloseButton.Location = new Point(ClientSize.Width - _CloseButton.Width - 2, 2);
		}

		void HookLinks(Control control)
		{
			ActionLink link = control as ActionLink;
			if (link != null)
				link.Execute += new EventHandler(Link_Execute);
			foreach (Control child in control.Controls)
				HookLinks(child);
		}

		void SetTabStops(Control control, bool value)
		{
			if (control is ActionLink)
				control.TabStop = value;
			foreach (Control child in control.Controls)
				SetTabStops(child, value);
		}

		void Link_Execute(object sender, EventArgs e)
		{
			// Only ActionLink controls are hooked, so the cast of sender holds.
			if (ActionExecute != null)
				ActionExecute((ActionLink)sender);
		}

		void CloseButton_Click(object sender, EventArgs e)
		{
			Close();
		}

		void ActionWindowHint_KeyDown(object sender, KeyEventArgs e)
		{
			if (_HandleKeys && e.KeyCode == Keys.Escape)
				Close();
		}

		public bool CloseButtonVisible
		{
			get { return _CloseButton.Visible; }
			set { _CloseButton.Visible = value; }
		}

		public bool HandleKeys
		{
			get { return _HandleKeys; }
			set { _HandleKeys = value; }
		}

		public bool NavigationEnabled
		{
			get { return _NavigationEnabled; }
			set
			{
				_NavigationEnabled = value;
				// Walks the whole panel tree, so only links already in the panel are changed.
				SetTabStops(_Panel, value);
			}
		}
	}
}
