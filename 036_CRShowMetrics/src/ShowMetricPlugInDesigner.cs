using DevExpress.SolriNex.Core;
using System.ComponentModel;
using DevExpress.SolriNex.PlugInCore;


namespace CR_ShowMetrics
{
  partial class ShowMetricPlugIn
  {
    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

      this.EditorPaintBackground += new DevExpress.SolriNex.Core.EditorPaintEventHandler(this.ShowMetricPlugIn_EditorPaintBackground);
      this.TileMouseEnter += new DevExpress.SolriNex.Core.TileEventHandler(this.ShowMetricPlugIn_TileMouseEnter);
      this.TileMouseDown += new DevExpress.SolriNex.Core.TileMouseEventHandler(this.ShowMetricPlugIn_TileMouseDown);
      this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.ShowMetricPlugIn_OptionsChanged);
      this.TileSetCursor += new DevExpress.SolriNex.Core.TileSetCursorEventHandler(this.ShowMetricPlugIn_TileSetCursor);
      this.EditorPaintLanguageElement += new DevExpress.SolriNex.Core.EditorPaintLanguageElementEventHandler(this.ShowMetricPlugIn_EditorPaintLanguageElement);
      this.TileMouseLeave += new DevExpress.SolriNex.Core.TileEventHandler(this.ShowMetricPlugIn_TileMouseLeave);
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

    }
    #endregion
  }
}
