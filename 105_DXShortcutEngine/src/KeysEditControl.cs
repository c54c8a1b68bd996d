/*
 * Provides a two-part keyboard shortcut editor. Two read-only text editors capture a first key and
 * an optional second key, and each editor is backed by its own Shortcut object. Keystrokes arrive
 * through the global EventNexus.KeyPressed event rather than from the editors, and whichever
 * editor has focus decides which Shortcut is written and which ShortcutKey is reported. A shared
 * context menu toggles modifiers or sets special keys on the focused Shortcut, and its Popup
 * handler first loads the menu checks from that Shortcut. Each change ends in OnKeyChanged, which
 * refreshes the editor text and raises KeyChanged with a clone of the Shortcut.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.Common;

namespace DX_ShortcutEngine
{
	public class KeysEditControl : System.Windows.Forms.UserControl
	{
		#region Controls
		private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit txtKey1;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit txtKey2;
		private System.Windows.Forms.Label lblKey2IsOptional;
		private System.Windows.Forms.Label lblKey1;
		private System.Windows.Forms.Label lblKey2;
		private System.Windows.Forms.Label lblKeyPlus;
		private System.Windows.Forms.ContextMenu popKey;
		private System.Windows.Forms.MenuItem itmSpecialKeys;
		private System.Windows.Forms.MenuItem itmSpecialKeyBackspace;
		private System.Windows.Forms.MenuItem itmSpecialKeyDelete;
		private System.Windows.Forms.MenuItem itmSpecialKeyTab;
		private System.Windows.Forms.MenuItem itmModifiers;
		private System.Windows.Forms.MenuItem itmModifierCtrl;
		private System.Windows.Forms.MenuItem itmModifierAlt;
		private System.Windows.Forms.MenuItem itmModifierRightAlt;
		private System.Windows.Forms.MenuItem itmModifierShift;
		private System.Windows.Forms.MenuItem itmModifierExtended;
		#endregion
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// _FirstShortcut backs txtKey1 and _SecondShortcut backs txtKey2. Handlers change them in
		/// place through GetCurrentShortcut.
		/// </summary>
		private Shortcut _FirstShortcut;
		private Shortcut _SecondShortcut;

		public KeysEditControl()
		{
			InitializeComponent();
			_FirstShortcut = new Shortcut();
			_SecondShortcut = new Shortcut();
			InitializeEvents();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				FinalizeEvents();
				if (_FirstShortcut != null)
				{
					_FirstShortcut = null;
				}
				if (_SecondShortcut != null)
				{
					_SecondShortcut = null;
				}
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			txtKey1 = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			popKey = new System.Windows.Forms.ContextMenu();
			itmSpecialKeys = new System.Windows.Forms.MenuItem();
			itmSpecialKeyBackspace = new System.Windows.Forms.MenuItem();
			itmSpecialKeyDelete = new System.Windows.Forms.MenuItem();
			itmSpecialKeyTab = new System.Windows.Forms.MenuItem();
			itmModifiers = new System.Windows.Forms.MenuItem();
			itmModifierCtrl = new System.Windows.Forms.MenuItem();
			itmModifierAlt = new System.Windows.Forms.MenuItem();
			itmModifierRightAlt = new System.Windows.Forms.MenuItem();
			itmModifierShift = new System.Windows.Forms.MenuItem();
			itmModifierExtended = new System.Windows.Forms.MenuItem();
			txtKey2 = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			lblKey2IsOptional = new System.Windows.Forms.Label();
			lblKey1 = new System.Windows.Forms.Label();
			lblKey2 = new System.Windows.Forms.Label();
			lblKeyPlus = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.txtKey1.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtKey2.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// txtKey1
			// 
			this.txtKey1.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.txtKey1.Location = new System.Drawing.Point(58, 5);
			this.txtKey1.Name = "txtKey1";
			this.txtKey1.Properties.ContextMenu = this.popKey;
			this.txtKey1.Properties.ReadOnly = true;
			this.txtKey1.Size = new System.Drawing.Size(200, 19);
			this.txtKey1.TabIndex = 7;
			// 
			// popKey
			// 
			this.popKey.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				   this.itmSpecialKeys,
																				   this.itmModifiers});
			this.popKey.Popup += new System.EventHandler(this.popKey_Popup);
			// 
			// itmSpecialKeys
			// 
			this.itmSpecialKeys.Index = 0;
			this.itmSpecialKeys.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						   this.itmSpecialKeyBackspace,
																						   this.itmSpecialKeyDelete,
																						   this.itmSpecialKeyTab});
			this.itmSpecialKeys.Text = "Special Keys";
			// 
			// itmSpecialKeyBackspace
			// 
			this.itmSpecialKeyBackspace.Index = 0;
			this.itmSpecialKeyBackspace.Text = "Backspace";
			this.itmSpecialKeyBackspace.Click += new System.EventHandler(this.itmSpecialKeyBackspace_Click);
			// 
			// itmSpecialKeyDelete
			// 
			this.itmSpecialKeyDelete.Index = 1;
			this.itmSpecialKeyDelete.Text = "Delete";
			this.itmSpecialKeyDelete.Click += new System.EventHandler(this.itmSpecialKeyDelete_Click);
			// 
			// itmSpecialKeyTab
			// 
			this.itmSpecialKeyTab.Index = 2;
			this.itmSpecialKeyTab.Text = "Tab";
			this.itmSpecialKeyTab.Click += new System.EventHandler(this.itmSpecialKeyTab_Click);
			// 
			// itmModifiers
			// 
			this.itmModifiers.Index = 1;
			this.itmModifiers.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.itmModifierCtrl,
																						 this.itmModifierAlt,
																						 this.itmModifierRightAlt,
																						 this.itmModifierShift,
																						 this.itmModifierExtended});
			this.itmModifiers.Text = "Modifiers";
			// 
			// itmModifierCtrl
			// 
			this.itmModifierCtrl.Index = 0;
			this.itmModifierCtrl.Text = "Ctrl";
			this.itmModifierCtrl.Click += new System.EventHandler(this.itmModifierCtrl_Click);
			// 
			// itmModifierAlt
			// 
			this.itmModifierAlt.Index = 1;
			this.itmModifierAlt.Text = "Alt";
			this.itmModifierAlt.Click += new System.EventHandler(this.itmModifierAlt_Click);
			// 
			// itmModifierRightAlt
			// 
			this.itmModifierRightAlt.Index = 2;
			this.itmModifierRightAlt.Text = "Right Alt";
			this.itmModifierRightAlt.Visible = false;
			this.itmModifierRightAlt.Click += new System.EventHandler(this.itmModifierRightAlt_Click);
			// 
			// itmModifierShift
			// 
			this.itmModifierShift.Index = 3;
			this.itmModifierShift.Text = "Shift";
			this.itmModifierShift.Click += new System.EventHandler(this.itmModifierShift_Click);
			// 
			// itmModifierExtended
			// 
			this.itmModifierExtended.Index = 4;
			this.itmModifierExtended.Text = "Extended";
			this.itmModifierExtended.Click += new System.EventHandler(this.itmModifierExtended_Click);
			// 
			// txtKey2
			// 
			this.txtKey2.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.txtKey2.Location = new System.Drawing.Point(58, 37);
			this.txtKey2.Name = "txtKey2";
			this.txtKey2.Properties.ContextMenu = this.popKey;
			this.txtKey2.Properties.ReadOnly = true;
			this.txtKey2.Size = new System.Drawing.Size(200, 19);
			this.txtKey2.TabIndex = 10;
			// 
			// lblKey2IsOptional
			// 
			this.lblKey2IsOptional.ForeColor = System.Drawing.SystemColors.GrayText;
			this.lblKey2IsOptional.Location = new System.Drawing.Point(22, 59);
			this.lblKey2IsOptional.Name = "lblKey2IsOptional";
			this.lblKey2IsOptional.Size = new System.Drawing.Size(172, 16);
			this.lblKey2IsOptional.TabIndex = 11;
			this.lblKey2IsOptional.Text = "(optional)";
			// 
			// lblKey1
			// 
			this.lblKey1.Location = new System.Drawing.Point(10, 9);
			this.lblKey1.Name = "lblKey1";
			this.lblKey1.Size = new System.Drawing.Size(156, 16);
			this.lblKey1.TabIndex = 6;
			this.lblKey1.Text = "Key 1:";
			// 
			// lblKey2
			// 
			this.lblKey2.Location = new System.Drawing.Point(10, 41);
			this.lblKey2.Name = "lblKey2";
			this.lblKey2.Size = new System.Drawing.Size(156, 16);
			this.lblKey2.TabIndex = 9;
			this.lblKey2.Text = "Key 2:";
			// 
			// lblKeyPlus
			// 
			this.lblKeyPlus.ForeColor = System.Drawing.SystemColors.GrayText;
			this.lblKeyPlus.Location = new System.Drawing.Point(22, 25);
			this.lblKeyPlus.Name = "lblKeyPlus";
			this.lblKeyPlus.Size = new System.Drawing.Size(148, 16);
			this.lblKeyPlus.TabIndex = 8;
			this.lblKeyPlus.Text = "+";
			// 
			// KeysEditControl
			// 
			this.Controls.Add(this.txtKey1);
			this.Controls.Add(this.txtKey2);
			this.Controls.Add(this.lblKey2IsOptional);
			this.Controls.Add(this.lblKey1);
			this.Controls.Add(this.lblKey2);
			this.Controls.Add(this.lblKeyPlus);
			this.Name = "KeysEditControl";
			this.Size = new System.Drawing.Size(268, 80);
			((System.ComponentModel.ISupportInitialize)(this.txtKey1.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtKey2.Properties)).EndInit();
			this.ResumeLayout(false);

		}
		private void InitializeEvents()
		{
			// Key capture comes from the global ZenmeRix key event rather than the text boxes, so
			// this subscription must be removed in Dispose or the handler outlives the control.
			EventNexus.KeyPressed += new KeyPressedEventHandler(events_KeyPressed);
		}
		private void FinalizeEvents()
		{
			EventNexus.KeyPressed -= new KeyPressedEventHandler(events_KeyPressed);
		}

		/// <summary>
		/// The key handler uses this focus test. It also counts the case where the active control
		/// sits directly inside aControl, so keys still reach the right editor.
		/// </summary>
		bool IsFocused(Control aControl)
		{
			return ((aControl != null && aControl.Focused) || ((ActiveControl != null) && (ActiveControl.Parent == aControl)));
		}

		/// <summary>
		/// Backspace or Delete clears the editor and its Shortcut instead of being recorded. Any
		/// other key shows ea.DisplayName and is assigned. The method returns false only when a key
		/// was assigned to a non-null Shortcut. The caller uses that result to enable the second
		/// editor, so clearing key 1 disables key 2.
		/// </summary>
		bool HandleKey(KeyPressedEventArgs ea, DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit aTextEdit, Shortcut aShortcut)
		{
			bool result = true;
			if (ea.IsBackspace || ea.IsDelete)
			{
				aTextEdit.Text = "";
				if (aShortcut != null)
				{
					aShortcut.Clear();
				}
			}
			else
			{
				aTextEdit.Text = ea.DisplayName;
				if (aShortcut != null)
				{
					aShortcut.Assign(ea);
					result = false;
				}
			}
			aTextEdit.SelectionStart = aTextEdit.Text.Length;
			aTextEdit.SelectionLength = 0;
			ea.EatKey();
			return result;
		}

		/// <summary>
		/// If both editors report focus, txtKey1 wins. Null means neither editor is focused, and
		/// callers then do nothing.
		/// </summary>
		Shortcut GetCurrentShortcut()
		{
			if (Key1HasFocus)
			{
				return _FirstShortcut;
			}
			else if (Key2HasFocus)
			{
				return _SecondShortcut;
			}
			return null;
		}

		/// <summary>
		/// This must test focus in the same order as GetCurrentShortcut, so the reported
		/// ShortcutKey matches the Shortcut that changed.
		/// </summary>
		ShortcutKey GetCurrentShortcutKey()
		{
			if (Key1HasFocus)
			{
				return ShortcutKey.FirstKey;
			}
			else if (Key2HasFocus)
			{
				return ShortcutKey.SecondKey;
			}
			return ShortcutKey.None;
		}
		/// <summary>
		/// Copies all five menu checks onto the focused Shortcut. Because popKey_Popup loaded those
		/// checks from the same Shortcut, a click changes only the one flag it toggled.
		/// </summary>
		private void UpdateModifiers()
		{
			Shortcut aShortcut = this.GetCurrentShortcut();
			if (aShortcut == null)
				return;
			aShortcut.Alt = itmModifierAlt.Checked;
			aShortcut.Ctrl = itmModifierCtrl.Checked; ;
			aShortcut.Shift = itmModifierShift.Checked;
			aShortcut.Extended = itmModifierExtended.Checked;
			aShortcut.RightSide = itmModifierRightAlt.Checked;
			OnKeyChanged(GetCurrentShortcutKey(), (Shortcut)aShortcut.Clone());
		}
		/// <summary>
		/// Clears every modifier before storing the fixed code and state, so the special key is
		/// saved without modifiers.
		/// </summary>
		private void SetKeyTo(int aKeyCode, int aKeyState)
		{
			Shortcut aShortcut = this.GetCurrentShortcut();
			if (aShortcut == null)
				return;
			aShortcut.Alt = false;
			aShortcut.Ctrl = false;
			aShortcut.Shift = false;
			aShortcut.Extended = false;
			aShortcut.RightSide = false;
			aShortcut.KeyCode = aKeyCode;
			aShortcut.KeyState = aKeyState;
			OnKeyChanged(this.GetCurrentShortcutKey(), (Shortcut)aShortcut.Clone());
		}

		/// <summary>
		/// Only FirstKey and SecondKey update an editor. None or a null shortcut leaves both texts
		/// as they are.
		/// </summary>
		void RefreshShortcutsText(ShortcutKey key, Shortcut shortcut)
		{
			if (shortcut == null)
			{
				return;
			}			
			if (key == ShortcutKey.FirstKey)
			{
				this.txtKey1.Text = shortcut.DisplayName;
			}
			else if (key == ShortcutKey.SecondKey)
			{
				this.txtKey2.Text = shortcut.DisplayName;
			}
		}

		/// <summary>
		/// The text is refreshed before listeners run, so a handler that reads Key2Text sees the
		/// new value.
		/// </summary>
		protected void OnKeyChanged(ShortcutKey key, Shortcut shortcut)
		{
			RefreshShortcutsText(key, shortcut);
			if (KeyChanged != null)
			{
				KeyChangedEventArgs ea = new KeyChangedEventArgs();
				ea.SetValues(key, shortcut);
				KeyChanged(this, ea);
			}
		}

		public event KeyChangedEventHandler KeyChanged;

		public void EnableControls(bool enable)
		{
			this.txtKey1.Enabled = enable;
			this.txtKey2.Enabled = enable;
			this.lblKey1.Enabled = enable;
			this.lblKey2.Enabled = enable;
			this.lblKeyPlus.Enabled = enable;
			this.lblKey2IsOptional.Enabled = enable;
		}

		public void EnableKey2Controls(bool enable)
		{
			this.txtKey2.Enabled = enable;
			this.lblKey2.Enabled = enable;
		}

		public void FocusKey1Edit()
		{
			this.txtKey1.Focus();
		}

		public void FocusKey2Edit()
		{
			this.txtKey2.Focus();
		}

		public void SetKey1Text(string text)
		{
			this.txtKey1.Text = text;
		}

		public void SetKey2Text(string text)
		{
			this.txtKey2.Text = text;
		}

		#region Public Properties

		public bool Key1HasFocus
		{
			get
			{
				return this.txtKey1.EditorContainsFocus;
			}
		}

		public bool Key2HasFocus
		{
			get
			{
				return this.txtKey2.EditorContainsFocus;
			}
		}

		public string Key2Text
		{
			get
			{
				string text = this.txtKey2.Text;
				if (text == null)
					text = string.Empty;
				return text;
			}
		}
		#endregion

		#region Event Handlers

		/// <summary>
		/// Each modifier item flips its own check, then pushes every check to the focused Shortcut.
		/// </summary>
		private void itmModifierCtrl_Click(object sender, System.EventArgs e)
		{
			itmModifierCtrl.Checked = !itmModifierCtrl.Checked;
			UpdateModifiers();
		}

		private void itmModifierAlt_Click(object sender, System.EventArgs e)
		{
			itmModifierAlt.Checked = !itmModifierAlt.Checked;
			UpdateModifiers();
		}

		private void itmModifierRightAlt_Click(object sender, System.EventArgs e)
		{
			itmModifierRightAlt.Checked = !itmModifierRightAlt.Checked;
			UpdateModifiers();		
		}

		private void itmModifierShift_Click(object sender, System.EventArgs e)
		{
			itmModifierShift.Checked = !itmModifierShift.Checked;
			UpdateModifiers();
		}

		private void itmModifierExtended_Click(object sender, System.EventArgs e)
		{
			itmModifierExtended.Checked = !itmModifierExtended.Checked;
			UpdateModifiers();
		}

		/// <summary>
		/// Each special-key item passes its own fixed key code and key state pair to SetKeyTo.
		/// </summary>
		private void itmSpecialKeyDelete_Click(object sender, System.EventArgs e)
		{
			SetKeyTo(0x2E, 0x1530001);
		}

		private void itmSpecialKeyTab_Click(object sender, System.EventArgs e)
		{
			SetKeyTo(0x9, 0xF0001);
		}

		private void itmSpecialKeyBackspace_Click(object sender, System.EventArgs e)
		{
			SetKeyTo(0x8, 0xE0001);
		}

		#endregion
		/// <summary>
		/// Ignores the key unless an editor, or a control directly inside one, has focus and a
		/// Shortcut is selected. A key is recorded only if it has substance and does not shift
		/// input focus. KeyChanged is still raised for every key that passes the focus checks,
		/// including keys that were not recorded.
		/// </summary>
		void events_KeyPressed(DevExpress.SolriNex.Core.KeyPressedEventArgs ea)
		{
			if (!IsFocused(txtKey1)) 
				if (!IsFocused(txtKey2)) return;

			Shortcut aShortcut = GetCurrentShortcut();
			if (aShortcut == null)
				return;

			if (ea.KeyHasSubstance)
				if (!ea.KeyShiftsInputFocus)
				{
					if (IsFocused(txtKey1)) 
					{	
						bool SetFocusToKey2Edit = HandleKey(ea, txtKey1, aShortcut);
						this.txtKey2.Enabled = !SetFocusToKey2Edit;
						lblKey2.Enabled = !SetFocusToKey2Edit;
					}
					else if (IsFocused(txtKey2)) 
					{
						HandleKey(ea, txtKey2, aShortcut);
					}
				}
			OnKeyChanged(GetCurrentShortcutKey(), (Shortcut)aShortcut.Clone());	
		}

		/// <summary>
		/// Loads the menu checks from the focused Shortcut before the menu opens. With no editor
		/// focused, the checks keep their previous values.
		/// </summary>
		private void popKey_Popup(object sender, System.EventArgs e)
		{
			Shortcut aShortcut = GetCurrentShortcut();
			if (aShortcut == null)
				return;
			itmModifierAlt.Checked = aShortcut.Alt;
			itmModifierCtrl.Checked = aShortcut.Ctrl;
			itmModifierShift.Checked = aShortcut.Shift;
			itmModifierExtended.Checked = aShortcut.Extended;
			itmModifierRightAlt.Checked = aShortcut.RightSide;
		}
	}

	/// <summary>
	/// Defaults are FirstKey and a null Shortcut until SetValues fills them. Only this assembly or
	/// a derived class can call SetValues.
	/// </summary>
	public class KeyChangedEventArgs : EventArgs
	{
		private ShortcutKey _Key;
		private Shortcut _Shortcut;

		public KeyChangedEventArgs()
		{
			_Key = ShortcutKey.FirstKey;
			_Shortcut = null;
		}
		
		protected internal void SetValues(ShortcutKey key, Shortcut shortcut)
		{
			_Key = key;
			_Shortcut = shortcut;
		}

		public ShortcutKey Key
		{
			get
			{
				return _Key;
			}
		}
		public Shortcut Shortcut
		{
			get
			{
				return _Shortcut;
			}
		}
	}
}
