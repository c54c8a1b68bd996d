/*
 * Loads and saves the window's preferences. Auto scroll, word wrap, whether the data view is shown
 * and its dock side go to option storage under "Tool Windows\\Messages Log", and the tree's column
 * layout goes to a separate XML file. LoadSettings finishes by setting Down on the data-view menu
 * item that matches the saved state.
 */
using System;
using System.IO;

using DevExpress.SolriNex.Core;

namespace WeldaNor
{
  partial class MessageWindow
  {
    /// <summary>
    /// Member names must match the strings SaveSettings writes, because LoadSettings parses them
    /// back by name, ignoring case.
    /// </summary>
    private enum DockSide : int
    {
      OnRight = 0,
      OnBottom = 1,
    }
    private bool _DisplayDataView = false;

    private void LoadSettings()
    {
      using (DecoupledStorage storage = SolriNex.Options.GetStorage("Tool Windows\\Messages Log"))
      {
        cmdAutoScroll.Down = storage.ReadBoolean("General", "AutoScroll", true);
        cmdWordWrap.Down = storage.ReadBoolean("General", "WordWrap", false);
        _DisplayDataView = storage.ReadBoolean("General", "DataView", false);
        // Enum.Parse throws if the stored string names no DockSide member.
        _LastDataViewDock = (DockSide)Enum.Parse(typeof(DockSide), storage.ReadString("General", "DockSide", "OnRight"), true);
      }

      string sPath = SolriNex.Options.Paths.GetSettingsReadPath(STR_MessagesLogLayoutFileName);
      // A missing layout file keeps the designer layout, and a read failure is logged instead of
      // thrown.
      if (File.Exists(sPath))
      {
        try
        {
          tlLogItems.RestoreLayoutFromXml(sPath);
        }
        catch (Exception ex)
        {
          DevExpress.SolriNex.Diagnostics.UserInterface.Log.SendException(String.Format("Exception raised while reading from: \"{0}\"", sPath), ex);
        }
      }

      if (_DisplayDataView)
      {
        switch (_LastDataViewDock)
        {
          case DockSide.OnBottom:
            cmdDataViewOnBottom.Down = true;
            break;
          case DockSide.OnRight:
            cmdDataViewOnRight.Down = true;
            break;
          default:
            break;
        }
      }
      else
        cmdDataViewDontDisplay.Down = true;
    }

    private void SaveSettings()
    {
      using (DecoupledStorage storage = SolriNex.Options.GetStorage("Tool Windows\\Messages Log"))
      {
        storage.WriteBoolean("General", "AutoScroll", cmdAutoScroll.Down);
        storage.WriteBoolean("General", "WordWrap", cmdWordWrap.Down);
        storage.WriteBoolean("General", "DataView", _DisplayDataView);
        storage.WriteString("General", "DockSide", _LastDataViewDock.ToString());
      }

      string sPath = SolriNex.Options.Paths.GetSettingsWritePath(STR_MessagesLogLayoutFileName);
      string sFolder = Path.GetDirectoryName(sPath);
      // The write path's folder may not exist yet, so it is created before saving.
      if (!Directory.Exists(sFolder))
        Directory.CreateDirectory(sFolder);

      try
      {
        tlLogItems.SaveLayoutToXml(sPath);
      }
      catch
      { }
    }
  }
}
