/*
 * Groups the string names used for storage values and settings sections, an enum of three check
 * states, and a delegate type for hint-detail updates.
 */
namespace TelraTia {
   using System.Drawing.Drawing2D;
   using DevExpress.SolriNex.Core;
   using DevExpress.SolriNex.Common;
   using DevExpress.SolriNex.UserControls;
   using System.Windows.Forms;
   using DevExpress.ZenmeRix.Controls.XtraTreeList;
   using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
   using DevExpress.ZenmeRix.Controls.Data;
   using DevExpress.ZenmeRix.Controls.XtraEditors;
   using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
   using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

  /// <summary>
  /// The fields are static but not readonly, so other code in the assembly can reassign them. Each
  /// one holds the text of its own name.
  /// </summary>
  public class REG
  {
    internal static string Enabled = "Enabled";
    internal static string Italic = "Italic";
    internal static string Bold = "Bold";
    internal static string FontName = "FontName";
    internal static string Angle = "Angle";
    internal static string Opacity = "Opacity";
    internal static string MaxHeight = "MaxHeight";
    internal static string MaxWidth = "MaxWidth";
    internal static string Duration = "Duration";
    internal static string Border = "Border";
    internal static string Fill = "Fill";
    internal static string Settings = "Settings";
  }

   public enum CheckOption {
      Cleared,
      Mixed,
      Selected
   }

   /// <summary>
   /// Handlers get the sender and a tree list node directly, with no EventArgs object.
   /// </summary>
   public delegate void UpdateHintDetailsEventHandler(object sender, TreeListNode node);
}
