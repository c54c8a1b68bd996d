/*
 * Edits a mouse shortcut made of Ctrl, Alt and Shift toggle buttons plus one of seven mouse
 * actions chosen in a combo box. Each toggle or selection change runs BindingDataChanged, which
 * rebuilds the MouseShortcut from the controls through UpdateShortcut and raises
 * MouseActionChanged with it. Callers can also load values through SetSelectedIndex and the
 * modifier properties, and both keep the stored shortcut in step with the controls.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.UserControls;

namespace DX_ShortcutEngine
{
	public class MouseEditControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.CheckBox btnShift;
		private System.Windows.Forms.CheckBox btnAlt;
		private System.Windows.Forms.CheckBox btnCtrl;
		private System.Windows.Forms.Label lblMousePlus;
		private DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit cmbMouseItems;
		private System.Windows.Forms.Label lblShiftKey;
		private System.Windows.Forms.Label lblMouse;
		private System.Windows.Forms.Label label1;
		private System.ComponentModel.Container components = null;

		// fields
		MouseShortcut _Shortcut;

		public MouseEditControl()
		{
			InitializeComponent();
			_Shortcut = new MouseShortcut();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (_Shortcut != null)
				{
					_Shortcut = null;
				}
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnShift = new System.Windows.Forms.CheckBox();
			this.btnAlt = new System.Windows.Forms.CheckBox();
			this.btnCtrl = new System.Windows.Forms.CheckBox();
			this.lblMousePlus = new System.Windows.Forms.Label();
			this.cmbMouseItems = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
			this.lblShiftKey = new System.Windows.Forms.Label();
			this.lblMouse = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.cmbMouseItems.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// btnShift
			// 
			this.btnShift.Appearance = System.Windows.Forms.Appearance.Button;
			this.btnShift.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnShift.Location = new System.Drawing.Point(184, 5);
			this.btnShift.Name = "btnShift";
			this.btnShift.Size = new System.Drawing.Size(48, 24);
			this.btnShift.TabIndex = 11;
			this.btnShift.Text = "Shift";
			this.btnShift.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.btnShift.CheckedChanged += new System.EventHandler(this.BindingDataChanged);
			// 
			// btnAlt
			// 
			this.btnAlt.Appearance = System.Windows.Forms.Appearance.Button;
			this.btnAlt.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnAlt.Location = new System.Drawing.Point(136, 5);
			this.btnAlt.Name = "btnAlt";
			this.btnAlt.Size = new System.Drawing.Size(48, 24);
			this.btnAlt.TabIndex = 10;
			this.btnAlt.Text = "Alt";
			this.btnAlt.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.btnAlt.CheckedChanged += new System.EventHandler(this.BindingDataChanged);
			// 
			// btnCtrl
			// 
			this.btnCtrl.Appearance = System.Windows.Forms.Appearance.Button;
			this.btnCtrl.Location = new System.Drawing.Point(88, 5);
			this.btnCtrl.Name = "btnCtrl";
			this.btnCtrl.Size = new System.Drawing.Size(48, 24);
			this.btnCtrl.TabIndex = 9;
			this.btnCtrl.Text = "Ctrl";
			this.btnCtrl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.btnCtrl.CheckedChanged += new System.EventHandler(this.BindingDataChanged);
			// 
			// lblMousePlus
			// 
			this.lblMousePlus.ForeColor = System.Drawing.SystemColors.GrayText;
			this.lblMousePlus.Location = new System.Drawing.Point(20, 26);
			this.lblMousePlus.Name = "lblMousePlus";
			this.lblMousePlus.Size = new System.Drawing.Size(32, 16);
			this.lblMousePlus.TabIndex = 12;
			this.lblMousePlus.Text = "+";
			// 
			// cmbMouseItems
			// 
			this.cmbMouseItems.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.cmbMouseItems.EditValue = "(select one)";
			this.cmbMouseItems.Location = new System.Drawing.Point(64, 38);
			this.cmbMouseItems.Name = "cmbMouseItems";
			this.cmbMouseItems.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
																																   new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Down)});
			this.cmbMouseItems.Properties.Items.AddRange(new object[] {
																		  "Left Click",
																		  "Middle Click",
																		  "Right Click",
																		  "Wheel Up",
																		  "Wheel Down",
																		  "Browse Forward",
																		  "Browse Back"});
			this.cmbMouseItems.Properties.SelectedIndexChanged += new System.EventHandler(this.BindingDataChanged);
			this.cmbMouseItems.Size = new System.Drawing.Size(196, 19);
			this.cmbMouseItems.TabIndex = 14;
			// 
			// lblShiftKey
			// 
			this.lblShiftKey.Location = new System.Drawing.Point(8, 10);
			this.lblShiftKey.Name = "lblShiftKey";
			this.lblShiftKey.Size = new System.Drawing.Size(76, 16);
			this.lblShiftKey.TabIndex = 8;
			this.lblShiftKey.Text = "Shift Key:";
			// 
			// lblMouse
			// 
			this.lblMouse.Location = new System.Drawing.Point(8, 42);
			this.lblMouse.Name = "lblMouse";
			this.lblMouse.Size = new System.Drawing.Size(76, 16);
			this.lblMouse.TabIndex = 13;
			this.lblMouse.Text = "Mouse:";
			// 
			// label1
			// 
			this.label1.ForeColor = System.Drawing.SystemColors.GrayText;
			this.label1.Location = new System.Drawing.Point(20, 60);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(224, 16);
			this.label1.TabIndex = 15;
			this.label1.Text = "(valid when Code Editor has focus)";
			// 
			// MouseEditControl
			// 
			this.Controls.Add(this.btnShift);
			this.Controls.Add(this.btnAlt);
			this.Controls.Add(this.btnCtrl);
			this.Controls.Add(this.lblMousePlus);
			this.Controls.Add(this.cmbMouseItems);
			this.Controls.Add(this.lblShiftKey);
			this.Controls.Add(this.lblMouse);
			this.Controls.Add(this.label1);
			this.Name = "MouseEditControl";
			this.Size = new System.Drawing.Size(269, 80);
			((System.ComponentModel.ISupportInitialize)(this.cmbMouseItems.Properties)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		
		/// <summary>
		/// With no combo selection, the stored shortcut becomes null. A later selection then
		/// creates a new MouseShortcut before the flags and action are copied in.
		/// </summary>
		public void UpdateShortcut()
		{
			if (cmbMouseItems.SelectedIndex == -1)
			{
				_Shortcut = null;
				return;
			}
			if (_Shortcut == null)
				_Shortcut = new MouseShortcut();
			_Shortcut.CtrlKeyDown = btnCtrl.Checked;
			_Shortcut.AltKeyDown = btnAlt.Checked;
			_Shortcut.ShiftKeyDown = btnShift.Checked;
			_Shortcut.MouseAction = GetMouseAction();
		}

		private MouseShortcut ShortcutFromControls()
		{
			UpdateShortcut();
			return _Shortcut;
		}
		
		/// <summary>
		/// One handler serves all three toggle buttons and the combo. The event carries null when
		/// no mouse action is selected.
		/// </summary>
		private void BindingDataChanged(object sender, System.EventArgs e)
		{
			MouseShortcut aShortcut = ShortcutFromControls();
			OnMouseActionChanged(aShortcut);
		}

		protected void OnMouseActionChanged(MouseShortcut shortcut)
		{
			if (MouseActionChanged != null)
			{
				MouseActionChangedEventArgs ea = new MouseActionChangedEventArgs();
				ea.SetValues(shortcut);
				MouseActionChanged(this, ea);
			}
		}

		public event MouseActionChangedEventHandler MouseActionChanged;
		
		/// <summary>
		/// The index positions must match the item order added to the combo in InitializeComponent.
		/// An action not listed leaves the selection as it was. UpdateShortcut runs afterwards so
		/// the stored shortcut matches the controls even when the index did not change.
		/// </summary>
		public void SetSelectedIndex(MouseAction action)
		{
			switch(action)
			{
				case MouseAction.LeftClick:
					cmbMouseItems.SelectedIndex = 0;
					break;
				case MouseAction.MiddleClick:
					cmbMouseItems.SelectedIndex = 1;
					break;
				case MouseAction.RightClick:
					cmbMouseItems.SelectedIndex = 2;
					break;
				case MouseAction.WheelUp:
					cmbMouseItems.SelectedIndex = 3;
					break;
				case MouseAction.WheelDown:
					cmbMouseItems.SelectedIndex = 4;
					break;
				case MouseAction.BrowseForward:
					cmbMouseItems.SelectedIndex = 5;
					break;
				case MouseAction.BrowseBack:
					cmbMouseItems.SelectedIndex = 6;
					break;
			}
			UpdateShortcut();
		}
		/// <summary>
		/// This is the reverse of SetSelectedIndex. Any other index, including -1, maps to
		/// LeftClick, though UpdateShortcut never reaches this method with -1.
		/// </summary>
		public MouseAction GetMouseAction()
		{
			switch(cmbMouseItems.SelectedIndex)
			{
				case 0:
					return MouseAction.LeftClick;
				case 1:
					return MouseAction.MiddleClick;
				case 2:
					return MouseAction.RightClick;
				case 3:
					return MouseAction.WheelUp;
				case 4:
					return MouseAction.WheelDown;
				case 5:
					return MouseAction.BrowseForward;
				case 6:
					return MouseAction.BrowseBack;
				default:
					return MouseAction.LeftClick;
			}
		}
		
		public void FocusMouseItemsEdit()
		{
			this.cmbMouseItems.Focus();
		}

		/// <summary>
		/// Leaves the combo box and the text labels in their current enabled state.
		/// </summary>
		public void EnableControls(bool enable)
		{
			lblMousePlus.Enabled = enable;
			btnCtrl.Enabled = enable;
			btnAlt.Enabled = enable;
			btnShift.Enabled = enable;
		}
		#region properties
		public bool AltKeyDown
		{
			get
			{
				return this.btnAlt.Checked;
			}
			// Setting Checked to a different value raises CheckedChanged, which already rebuilds
			// the shortcut and raises MouseActionChanged. The UpdateShortcut call also covers the
			// case where the value is unchanged.
			set
			{
				this.btnAlt.Checked = value;
				UpdateShortcut();
			}
		}
		public bool CtrlKeyDown
		{
			get
			{
				return this.btnCtrl.Checked;
			}
			set
			{
				this.btnCtrl.Checked = value;
				UpdateShortcut();
			}
		}
		public bool ShiftKeyDown
		{
			get
			{
				return this.btnShift.Checked;
			}
			set
			{
				this.btnShift.Checked = value;
				UpdateShortcut();
			}
		}
		#endregion
	}

	/// <summary>
	/// Holds the shortcut reported by MouseActionChanged. It is null until SetValues runs, and also
	/// null when no mouse action is selected.
	/// </summary>
	public class MouseActionChangedEventArgs : EventArgs
	{
		private MouseShortcut _Shortcut;

		public MouseActionChangedEventArgs()
		{
			_Shortcut = null;
		}
		
		protected internal void SetValues(MouseShortcut shortcut)
		{
			_Shortcut = shortcut;
		}

		public MouseShortcut Shortcut
		{
			get
			{
				return _Shortcut;
			}
		}
	}
}
