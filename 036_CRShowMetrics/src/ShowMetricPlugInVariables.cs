/*
 * Holds state shared by the plug-in's other partial files: the Visualize toolbar button and the
 * base offsets used to place metric text.
 */
using DevExpress.SolriNex.Core;
using System.ComponentModel;
using DevExpress.SolriNex.PlugInCore;

namespace CR_ShowMetrics
{
  public partial class ShowMetricPlugIn : StandardPlugIn
  {
    private IContainer components = null;
    /// <summary>
    /// Stays null when no Visualize toolbar exists, so clicks and state updates then do nothing.
    /// </summary>
    private DevExpress.SolriNex.Menus.IMenuButton _VisualizeButton = null;
    private const int TEXTVIEW_START_INDEX = 1; // Beginning index of a textview
    private const int DEFAULT_OFFSETX = 0;

  } // class ShowMetricPlugIn
} // CR_ShowMetrics
