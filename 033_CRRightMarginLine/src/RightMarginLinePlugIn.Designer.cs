namespace CR_RightMarginLine
{
	partial class RightMarginLinePlugIn
	{
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Hooks the options and paint events so the line is redrawn and reloaded with the
		/// settings.
		/// </summary>
		private void InitializeComponent()
		{
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.RightMarginLinePlugIn_OptionsChanged);
			this.EditorPaintForeground += new DevExpress.SolriNex.Core.EditorPaintEventHandler(this.RightMarginLinePlugIn_EditorPaintForeground);
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
	}
}
