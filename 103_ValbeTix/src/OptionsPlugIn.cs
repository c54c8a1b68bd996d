/*
 * Adds an Options action to the Help menu that opens a modal IntegratedOptionsForm and passes it
 * the action's optional Page and InitStr parameters. The shorter overloads fill in missing
 * arguments with empty strings. A flag tracks whether the dialog is open, so only one is shown at
 * a time.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics.General;
using DevExpress.SolriNex.Menus;
using DevExpress.SolriNex.PlugInCore;

namespace ValbeTix {
	public class OptionsPlugIn : StandardPlugIn{
		public OptionsPlugIn() : base() {
			InitializeComponent();
		}

		#region InitializeComponent
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsPlugIn));
			DevExpress.SolriNex.Core.Parameter parameter1 = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
			DevExpress.SolriNex.Core.Parameter parameter2 = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
			this.cmdShowOptions = new DevExpress.SolriNex.Core.Action(this.components);
			((System.ComponentModel.ISupportInitialize)(this.cmdShowOptions)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// cmdShowOptions
			// 
			this.cmdShowOptions.ActionName = "Options";
			this.cmdShowOptions.ButtonText = "&Options...";
			this.cmdShowOptions.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.Help;
			this.cmdShowOptions.Description = "Displays the Options dialog";
			this.cmdShowOptions.Image = ((System.Drawing.Bitmap)(resources.GetObject("cmdShowOptions.Image")));
			this.cmdShowOptions.ImageBackColor = Color.FromArgb(0, 254, 0);
			parameter1.DefaultValue = "";
			parameter1.Description = "The path to the options page to display (e.g., \"IDE\\Shortcuts\")";
			parameter1.Name = "Page";
			parameter1.Optional = true;
			parameter2.DefaultValue = "";
			parameter2.Description = "A custom initialization string that is passed to the specified options page.";
			parameter2.Name = "InitStr";
			parameter2.Optional = true;
			this.cmdShowOptions.Parameters.Add(parameter1);
			this.cmdShowOptions.Parameters.Add(parameter2);
			this.cmdShowOptions.Position = 2;
			this.cmdShowOptions.UseFeatureUI = false;
			this.cmdShowOptions.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.cmdShowOptions_Execute);
			((System.ComponentModel.ISupportInitialize)(this.cmdShowOptions)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		#region Fields
#pragma warning disable 1591
		private IContainer components;
		private DevExpress.SolriNex.Core.Action cmdShowOptions;
		#endregion

		private void cmdShowOptions_Execute(ExecuteEventArgs e) {
			DisplayIntegratedOptions(cmdShowOptions.Parameters["Page"].ValueAsStr, cmdShowOptions.Parameters["InitStr"].ValueAsStr);
		}
		public void DisplayIntegratedOptions() {
			DisplayIntegratedOptions(string.Empty);
		}
		public void DisplayIntegratedOptions(string fullName) {
			DisplayIntegratedOptions(fullName, string.Empty);
		}
		bool _OptionsFormIsShown = false;
		public void DisplayIntegratedOptions(string fullName, string initStr) {
			// A call made while the dialog is already open returns without showing a second one.
			if (OptionsFormIsShown)
				return;
			using (IntegratedOptionsForm integratedOptions = new IntegratedOptionsForm(fullName, initStr)) {
				try {
					_OptionsFormIsShown = true;
					integratedOptions.ShowDialog(SolriNex.IDE);
					_OptionsFormIsShown = false;
				}
				catch (Exception ex) {
					Log.SendException(ex);
				}
				finally {
					// Resetting the flag here also covers the exception path; without it, a logged
					// failure would leave every later call returning early.
					_OptionsFormIsShown = false;
				}
			}
		}
		public bool OptionsFormIsShown {
			get { return _OptionsFormIsShown; }
		}
	}
	public delegate void ItemSelectedEventHandler(object sender, ItemSelectedEventArgs e);
}
