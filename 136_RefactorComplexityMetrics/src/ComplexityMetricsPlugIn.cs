/*
 * Registers a Tools-menu action that opens the metrics tool window, along with three metric
 * providers for maintenance complexity, cyclomatic complexity and line count, whose warning values
 * are 200, 10 and 50. All wiring happens in InitializeComponent, which the constructor calls. The
 * three providers share one validity handler that accepts only members and type declarations. Each
 * provider has its own value handler, which reads the number from the element.
 */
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
		private DevExpress.SolriNex.Extensions.CodeMetricProvider cmpMaintenanceComplexity;
		private DevExpress.SolriNex.Extensions.CodeMetricProvider cmpCyclomaticComplexity;
		private DevExpress.SolriNex.Extensions.CodeMetricProvider cmpLineCount;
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
			this.cmpMaintenanceComplexity = new DevExpress.SolriNex.Extensions.CodeMetricProvider(this.components);
			this.cmpCyclomaticComplexity = new DevExpress.SolriNex.Extensions.CodeMetricProvider(this.components);
			this.cmpLineCount = new DevExpress.SolriNex.Extensions.CodeMetricProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.actShowMetrics)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmpMaintenanceComplexity)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmpCyclomaticComplexity)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmpLineCount)).BeginInit();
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
			// 
			// cmpMaintenanceComplexity
			// 
			this.cmpMaintenanceComplexity.ProviderName = "Maintenance Complexity";
			this.cmpMaintenanceComplexity.WarningValue = 200;
			this.cmpMaintenanceComplexity.IsValidMetric += new DevExpress.SolriNex.Extensions.IsValidMetircEventHandler(this.cmpMetric_IsValidMetric);
			this.cmpMaintenanceComplexity.GetMetricValue += new DevExpress.SolriNex.Extensions.GetMetricValueEventHandler(this.cmpMaintenanceComplexity_GetMetricValue);
			// 
			// cmpCyclomaticComplexity
			// 
			this.cmpCyclomaticComplexity.ProviderName = "Cyclomatic Complexity";
			this.cmpCyclomaticComplexity.WarningValue = 10;
			this.cmpCyclomaticComplexity.IsValidMetric += new DevExpress.SolriNex.Extensions.IsValidMetircEventHandler(this.cmpMetric_IsValidMetric);
			this.cmpCyclomaticComplexity.GetMetricValue += new DevExpress.SolriNex.Extensions.GetMetricValueEventHandler(this.cmpCyclomaticComplexity_GetMetricValue);
			// 
			// cmpLineCount
			// 
			this.cmpLineCount.ProviderName = "Line Count";
			this.cmpLineCount.WarningValue = 50;
			this.cmpLineCount.IsValidMetric += new DevExpress.SolriNex.Extensions.IsValidMetircEventHandler(this.cmpMetric_IsValidMetric);
			this.cmpLineCount.GetMetricValue += new DevExpress.SolriNex.Extensions.GetMetricValueEventHandler(this.cmpLineCount_GetMetricValue);

			((System.ComponentModel.ISupportInitialize)(this.actShowMetrics)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmpMaintenanceComplexity)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmpCyclomaticComplexity)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmpLineCount)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		private void actShowMetrics_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea)
		{
			ComplexityMetricsWindow.ShowWindow();
		}
		/// <summary>
		/// The metrics measure members and the types that hold them.
		/// </summary>
		private void cmpMetric_IsValidMetric(object sender, DevExpress.SolriNex.Extensions.ValidMetricEventArgs ea)
		{
			ea.IsValid = ea.LanguageElement is Member || ea.LanguageElement is TypeDeclaration;
		}
		private void cmpMaintenanceComplexity_GetMetricValue(object sender, DevExpress.SolriNex.Extensions.GetMetricValueEventArgs ea)
		{
			// Each value handler only fills ea.Value; the number itself comes from the element's
			// own calculation.
			ea.Value = ea.LanguageElement.GetMaintenanceComplexity();
		}
		private void cmpCyclomaticComplexity_GetMetricValue(object sender, DevExpress.SolriNex.Extensions.GetMetricValueEventArgs ea)
		{
			ea.Value = ea.LanguageElement.GetCyclomaticComplexity();
		}
		private void cmpLineCount_GetMetricValue(object sender, DevExpress.SolriNex.Extensions.GetMetricValueEventArgs ea)
		{
			// Line count is taken from the element's source range, not from counting statements.
			ea.Value = ea.LanguageElement.Range.LineCount;
		}
	}
}
