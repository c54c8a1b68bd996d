namespace Refactor_ComplexityMetrics
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	using DevExpress.SolriNex.Core;
	using DevExpress.SolriNex.PlugInCore;
	using DevExpress.SolriNex.StructuralParser;

	public class ComplexityMetricsPlugIn : StandardPlugIn
	{
		private DevExpress.SolriNex.Core.Action actShowMetrics;
		private System.ComponentModel.IContainer components;

		public ComplexityMetricsPlugIn()
		{
			// Required for Designer support
			InitializeComponent();
		}

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new
				System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new
				System.Resources.ResourceManager(typeof(ComplexityMetricsPlugIn));
			this.actShowMetrics = new DevExpress.SolriNex.Core.Action(this.components);
			((System.ComponentModel.ISupportInitialize)(this.actShowMetrics)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// actShowMetrics
			// 
			this.actShowMetrics.ActionName = "ShowMetrics";
			this.actShowMetrics.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.Tools;
			this.actShowMetrics.Description = "Displays the Refactor! Metrics tool window.";
			this.actShowMetrics.Image = ((System.Drawing.Bitmap)(resources.GetObject("actShowMetrics.Image")));
			this.actShowMetrics.ImageBackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(254)), ((System.Byte)(0)));
			this.actShowMetrics.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actShowMetrics_Execute);

			((System.ComponentModel.ISupportInitialize)(this.actShowMetrics)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

		/// <summary>
		/// Nothing extra is released here; the action is owned by the components container.
		/// </summary>
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		/// <summary>
		/// Runs when the ShowMetrics action is invoked from the Tools menu.
		/// </summary>
		private void actShowMetrics_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea)
		{
			ComplexityMetricsWindow.ShowWindow();
		}
	}
}
