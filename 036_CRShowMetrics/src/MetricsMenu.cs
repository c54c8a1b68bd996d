/*
 * Shows one shared context menu for a metric tile, rebuilding it each time from the current metric
 * providers, then adding a separator and an Options item that calls OptShowMetrics.Show.
 */
using DevExpress.SolriNex.Core;
using System;
using System.Windows.Forms;

namespace CR_ShowMetrics
{
    public class MetricsMenu
    {
        private const string STR_Options = "Options...";
        private const string STR_MenuBreak = "-";

        private static ContextMenu _ContextMenu;

        private static void ShowMetricsOptions(object sender, EventArgs ea)
        {
            OptShowMetrics.Show();
        }

        public static void Show(TileMouseEventArgs ea)
        {
            BuildMenu();
            ea.MouseArgs.TextView.ShowMenu(ContextMenu, ea.Tile);
        }

        static void BuildMenu()
        {
            // Clearing first keeps items from earlier showings from piling up, and rebuilding
            // refreshes every checked state.
            ContextMenu.MenuItems.Clear();
            Metric.AddMetrics(ContextMenu);
            ContextMenu.MenuItems.Add(new MenuItem(STR_MenuBreak));
            ContextMenu.MenuItems.Add(new MenuItem(STR_Options, ShowMetricsOptions));
        }

        public static ContextMenu ContextMenu
        {
            get
            {
                // Created on first access, then reused for every later showing.
                if (_ContextMenu == null)
                {
                    _ContextMenu = new ContextMenu();
                }

                return _ContextMenu;
            }
        }
    }
}
