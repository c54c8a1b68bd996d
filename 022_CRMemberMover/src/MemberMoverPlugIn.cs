/*
 * Adds a "Move To Region" submenu to the member popup menu and moves the chosen member into a
 * region. When the popup opens, the plug-in lists the regions inside the member's enclosing class,
 * interface, struct or module, with nested regions indented unless settings allow only top-level
 * ones. It then adds a "New:" item for each favorite region name not already present, followed by
 * a Configure item. Clicking an existing region moves the member's full block to a point chosen by
 * the MemberTargetPosition setting, while clicking a new-region item wraps the member in a region
 * header and footer. The MoveToRegion action shows the same items in its own context menu at the
 * member's start, and settings are reloaded whenever this plug-in's options page changes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Specialized;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using System.Drawing;
using System.Windows.Forms;
using MenuItemCollection = DevExpress.SolriNex.Menus.MenuItemCollection;

namespace CR_MemberMover
{
    public class MemberMoverPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Undo/redo caption, where {0} is the member name and {1} is the target region name.
        /// </summary>
        const string STR_MoveToRegionUndoRedo = "Move {0} to {1} region.";
        const string STR_MoveToRegion = "Move To Region";
        const string STR_Configure = "Configure...";
        /// <summary>
        /// Key of the insertion point that MoveTo stores before the move and jumps back to
        /// afterwards.
        /// </summary>
        const string STR_MoveToSavePos = "MoveToSavePos";
        const string STR_SolriNexGeneratedCode = "SolriNex generated code";
        const string STR_ComponentDesignerGeneratedCode = "Component Designer generated code";

        #region InitializePlugIn & FinalizePlugIn
        public MemberMoverPlugIn()
        {
            // The required InitializeComponent call is required when using Visual Studio's 
            // component designer to edit this plugin.
            InitializeComponent();
        }

        /// <summary>
        /// Settings must be loaded here so that _Settings holds the stored options before the first
        /// popup is built.
        /// </summary>
        public override void InitializePlugIn()
        {
            // You can safely ignore this call - it only passes the call to the PlugInCore base class.
            base.InitializePlugIn();

            // PlugIn initialization code goes here.
            LoadSettings();
        }

        public override void FinalizePlugIn()
        {
            // You can safely ignore this call - it only passes the call to the PlugInCore base class.
            base.FinalizePlugIn();
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// This field stores the container for our designer compatible components.
        /// </summary>
        private IContainer components = null;
        private DevExpress.SolriNex.Core.Action actMoveToRegion;

        /// <summary>
        /// Besides creating the action, this wires Execute to actMoveToRegion_Execute and
        /// subscribes to OptionsChanged and PopupMemberMenu; the PopupMemberMenu subscription is
        /// the only path that builds the submenu.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MemberMoverPlugIn));
            this.actMoveToRegion = new DevExpress.SolriNex.Core.Action(this.components);
            this.ctxMemberMenu = new System.Windows.Forms.ContextMenu();
            ((System.ComponentModel.ISupportInitialize)(this.actMoveToRegion)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // actMoveToRegion
            // 
            this.actMoveToRegion.ActionName = "MoveToRegion";
            this.actMoveToRegion.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            this.actMoveToRegion.Description = "Moves the active member to the specified region.";
            this.actMoveToRegion.Image = ((System.Drawing.Bitmap)(resources.GetObject("actMoveToRegion.Image")));
            this.actMoveToRegion.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.actMoveToRegion.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actMoveToRegion_Execute);
            // 
            // ctxMemberMenu
            // 
            this.ctxMemberMenu.Name = "ctxMemberMenu";
            // 
            // MemberMoverPlugIn
            // 
            this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.MemberMoverPlugIn_OptionsChanged);
            this.PopupMemberMenu += new DevExpress.SolriNex.Core.PopupMemberMenuEventHandler(this.MemberMoverPlugIn_PopupMemberMenu);
            ((System.ComponentModel.ISupportInitialize)(this.actMoveToRegion)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion

        #region Settings & Configure
        /// <summary>
        /// Read by popup building (ShowTopLevelRegionsOnly, FavoriteRegions) and by MoveTo
        /// (MemberTargetPosition); LoadSettings refills it.
        /// </summary>
        Settings _Settings = new Settings();
        void LoadSettings()
        {
            OptMemberMove.LoadSettings(_Settings);
        }
        private void MemberMoverPlugIn_OptionsChanged(DevExpress.SolriNex.Core.OptionsChangedEventArgs ea)
        {
            // Settings are reloaded only when the changed pages include this plug-in's own options
            // page.
            if (ea.OptionsPages.Contains(typeof(OptMemberMove)))
                LoadSettings();
        }
        void ConfigureItem_Click(object sender, EventArgs e)
        {
            OptMemberMove.Show();
        }
        #endregion

        /// <summary>
        /// The match is exact string equality, so a generated-code region with a differently cased
        /// name is still offered.
        /// </summary>
        bool OKToAddRegion(RegionDirective lRegionDirective)
        {
            // SolriNex generated code or Component Designer generated code
            // is not OK to put members in.
            if (lRegionDirective.Name == STR_ComponentDesignerGeneratedCode)
                return false;
            if (lRegionDirective.Name == STR_SolriNexGeneratedCode)
                return false;
            return true;
        }
        /// <summary>
        /// A null collection gives an empty list, so callers can loop without a null check.
        /// </summary>
        ArrayList CollectRegions(RegionDirectiveCollection regions)
        {
            ArrayList result = new ArrayList();

            if (regions == null)
                return result;

            foreach (RegionDirective lRegionDirective in regions)
            {
                result.Add(lRegionDirective);
            }

            return result;
        }
        /// <summary>
        /// Returns the regions lying wholly inside parent, excluding those lying inside the
        /// member's own range and the generated-code ones. As a side effect, it removes from
        /// newRegionsToAdd one occurrence of each region name found in parent, even excluded ones.
        /// For example, favorites ["Fields","Methods"] and a class holding #region Methods leave
        /// ["Fields"].
        /// </summary>
        RegionDirectiveCollection GetRegionsInRange(SourceFile sourceFile, LanguageElement parent, SourceRange memberRange, ref StringCollection newRegionsToAdd)
        {
            // These are the regions we will create menu items for.
            RegionDirectiveCollection result = new RegionDirectiveCollection();

            // Get all #region(endregion)'s from parent.
            SourceRange parentRange = parent.Range;
            RegionDirectiveCollection regions = sourceFile.Regions;
            ArrayList regionList = CollectRegions(regions);

            foreach (RegionDirective lRegionDirective in regionList)
            {
                // Only utilize the regions that are in our parent's class.
                SourceRange regionRange = lRegionDirective.Range;
                if (parentRange.Contains(regionRange))
                {
                    // We have this region already so we don't need to add it.
                    int existing = newRegionsToAdd.IndexOf(lRegionDirective.Name);
                    if (existing >= 0)
                        newRegionsToAdd.RemoveAt(existing);

                    // We are not a member of this region and it is OK to add this member to.
                    if ((!memberRange.Contains(regionRange)) && (OKToAddRegion(lRegionDirective)))
                        result.Add(lRegionDirective);
                }
            }

            return result;
        }
        void AddConfigureMenuItem(MenuItem parentItem)
        {
            AddBreakItemIfNeeded(parentItem);

            // Add the Configure.. menu item.
            MenuItem confItem = new MenuItem(STR_Configure);
            confItem.Click += new EventHandler(ConfigureItem_Click);
            parentItem.MenuItems.Add(confItem);
        }
        static RegionDirectiveCollection GetSubRegions(RegionDirective regionDirective)
        {
            // We don't care about children of children.
            return regionDirective.GetSubRegions();
        }
        void AddAvailableRegions(MenuItem moveToSubMenu, RegionDirectiveCollection availableRegions, LanguageElement element)
        {
            AddAvailableRegions(moveToSubMenu, availableRegions, element, String.Empty);
        }
        bool RegionsContain(RegionDirectiveCollection regions, SourceRange range)
        {
            foreach (RegionDirective lRegionDirective in regions)
            {
                if (RegionContains(lRegionDirective, range))
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Partial overlap counts: true when either the start or the end of range falls inside
        /// region.
        /// </summary>
        bool RegionContains(RegionDirective region, SourceRange range)
        {
            return region.Contains(range.Start) || region.Contains(range.End);
        }
        /// <summary>
        /// For each region, adds an item indented by prefix and then recurses into its sub-regions
        /// with two more spaces, all in one flat submenu. A region containing the member is enabled
        /// only if one of its sub-regions also contains it. For example, with #region A holding
        /// #region B and the member inside B, A is enabled and B is disabled. A region lying inside
        /// a child of the member's parent is always disabled.
        /// </summary>
        void AddAvailableRegions(MenuItem moveToSubMenu, RegionDirectiveCollection availableRegions, LanguageElement element, string prefix)
        {
            SourceRange memberRange = element.Range;

            foreach (RegionDirective lRegionDirective in availableRegions)
            {
                bool recursive = false;
                RegionDirectiveCollection subRegions = null;
                // When only top-level regions are shown, subRegions stays null and recursive stays
                // false, so the && below never calls RegionsContain with null.
                if ((!_Settings.ShowTopLevelRegionsOnly) && (lRegionDirective.NodeCount > 0))
                {
                    subRegions = GetSubRegions(lRegionDirective);
                    recursive = subRegions.Count > 0;
                }

                bool enabled = RegionContains(lRegionDirective, memberRange);
                if (enabled)
                    enabled = recursive && RegionsContain(subRegions, memberRange);
                else
                    enabled = true;
                if (enabled)
                    enabled = !IsMemberOfChild(lRegionDirective.Range, element.Parent);

                MemberMenuItem lRegionItem = new MemberMenuItem(element, prefix, lRegionDirective);
                if (enabled)
                    lRegionItem.Click += new EventHandler(MoveToRegion_Click);
                else
                    // Disable the ability to move this member to a region that already contains it.
                    lRegionItem.Enabled = false;
                moveToSubMenu.MenuItems.Add(lRegionItem);

                if (!recursive)
                    continue;

                AddAvailableRegions(moveToSubMenu, subRegions, element, prefix + "  ");
            }
        }

        /// <summary>
        /// Detects regions nested inside a child element, such as a region in another member's
        /// body; a null parent yields false.
        /// </summary>
        private bool IsMemberOfChild(SourceRange regionDirectiveRange, LanguageElement parent)
        {
            if (parent == null)
                return false;

            foreach (LanguageElement child in parent.Nodes)
            {
                if (child.Range.Contains(regionDirectiveRange))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// A caption of "-" makes a Windows Forms separator, which is added only when items already
        /// exist above it.
        /// </summary>
        void AddBreakItemIfNeeded(MenuItem parentItem)
        {
            if (parentItem.MenuItems.Count <= 0)
                return;

            MenuItem breakItem = new MenuItem("-");
            parentItem.MenuItems.Add(breakItem);
        }
        /// <summary>
        /// Each favorite name left after GetRegionsInRange becomes a "New: name" item.
        /// </summary>
        void AddNewRegionsToCreate(MenuItem moveToItem, StringCollection newRegionsToAdd, LanguageElement element)
        {
            if (newRegionsToAdd.Count <= 0)
                return;

            AddBreakItemIfNeeded(moveToItem);

            // Add the new regions that the user can use.
            foreach(string newRegionName in newRegionsToAdd)
            {
                MemberMenuItem newItem = new MemberMenuItem(element, newRegionName);
                newItem.Click += new EventHandler(MoveToNewRegion_Click);
                moveToItem.MenuItems.Add(newItem);
            }
        }
        /// <summary>
        /// Builds the submenu in a fixed order: existing regions, then new-region items, then
        /// Configure, with separators between non-empty groups.
        /// </summary>
        private void MemberMoverPlugIn_PopupMemberMenu(PopupMemberMenuEventArgs ea)
        {
            LanguageElement member = ea.Element;
            if (member == null)
            {
                DevExpress.SolriNex.Diagnostics.General.Log.SendErrorWithStackTrace("PopupMemberMenuEventArgs: ea.Element is null.");
                return;
            }

            SolriNex.Source.GetRegionAt(member.Range.Start);

            // Members outside a class, interface, struct or module get no submenu.
            LanguageElement parent = member.GetParentClassInterfaceStructOrModule();
            if (parent == null)
                return;

            SourceFile sourceFile = member.GetSourceFile();
            if (sourceFile == null)
                return;

            // Start off with the user's favorite regions.
            StringCollection newRegionsToAdd = new StringCollection();
            // The favorites are copied so that GetRegionsInRange can remove entries without
            // changing the settings' own list.
            foreach (string newRegionName in _Settings.FavoriteRegions)
                newRegionsToAdd.Add(newRegionName);

            // Now see if we already have a place for, the favorite regions.
            RegionDirectiveCollection availableRegions = GetRegionsInRange(sourceFile, parent, member.Range, ref newRegionsToAdd);

            // Attach our items off of the new "Move To Region" menu item.
            MenuItem moveToItem = new MenuItem(STR_MoveToRegion);
            AddAvailableRegions(moveToItem, availableRegions, member);
            AddNewRegionsToCreate(moveToItem, newRegionsToAdd, member);

            // Add the ability to configure our add-in.
            AddConfigureMenuItem(moveToItem);

            // Now show our anemic little menu system.
            ea.MemberItems.Add(moveToItem);
        }

        /// <summary>
        /// Unlike RegionsContain, this requires the whole range to lie within a single region.
        /// </summary>
        bool RegionsContainRange(RegionDirectiveCollection regions, SourceRange range)
        {
            foreach (RegionDirective lRegionDirective in regions)
            {
                if (lRegionDirective.Contains(range))
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Top returns the line after the region's opening directive. Alphabetical returns the
        /// start line of the first sibling, in node order, that lies in parentRegion but not in one
        /// of its sub-regions, is not a SupportElement, and whose name compares greater
        /// case-insensitively. For example, "Beta" among "Alpha" and "Gamma" goes before "Gamma".
        /// Every other case, including an alphabetical search with no match, uses the region's end
        /// line, which is the line before #endregion.
        /// </summary>
        SourcePoint GetInsertionPoint(LanguageElement member, RegionDirective parentRegion, MemberTargetPosition targetPosition)
        {
            if (targetPosition == MemberTargetPosition.Top)
                return new SourcePoint(parentRegion.StartLine + 1, 1);

            if (targetPosition == MemberTargetPosition.Alphabetical)
            {
                RegionDirectiveCollection otherRegions = GetSubRegions(parentRegion);
                LanguageElement parent = member.Parent;

                // Find the element that follows the member name alphabetically.
                foreach (LanguageElement sibling in parent.Nodes)
                {
                    if (parentRegion.Contains(sibling.Range) &&
                        (!RegionsContainRange(otherRegions, sibling.Range)) &&
                        (!(sibling is SupportElement)) &&
                        (string.Compare(sibling.Name, member.Name, true) > 0))
                    {
                        // The sibling's full block range is used with Region excluded from the
                        // block elements, so the member lands on the line where that block starts.
                        SourceRange fullSiblingRange = sibling.GetFullBlockRange(BlockElements.All & ~BlockElements.Region);
                        return new SourcePoint(fullSiblingRange.Start.Line, 1);
                    }
                }
            }

            // Fall through and use MemberTargetPosition.Bottom
            return new SourcePoint(parentRegion.EndLine, 1);
        }
        void MoveTo(LanguageElement member, RegionDirective parentRegion)
        {
            // Something failed above
            if ((member == null) || (parentRegion == null))
                return;

            // The target is computed before any text changes, while the region and sibling ranges
            // are still current.
            SourcePoint targetPoint = GetInsertionPoint(member, parentRegion, _Settings.MemberTargetPosition);

            TextDocument activeDoc = SolriNex.Documents.ActiveTextDocument;
            activeDoc.StoreInsertionPoint(STR_MoveToSavePos, targetPoint);

            // Because & binds tighter than |, the flags are ColoredRegionNote combined with
            // (AllPrefixes without MethodMarker).
            member.FullBlockMoveTo(targetPoint, String.Format(STR_MoveToRegionUndoRedo, member.Name, parentRegion.Name), BlockElements.ColoredRegionNote | BlockElements.AllPrefixes & ~BlockElements.MethodMarker);

            // Move caret to new insertion point.
            activeDoc.GotoInsertionPoint(STR_MoveToSavePos, true);
        }
        /// <summary>
        /// Errors are logged instead of propagated, and the finally block re-parses after any text
        /// change even when the move throws.
        /// </summary>
        void MoveToRegion_Click(object sender, EventArgs e)
        {
            try
            {
                MemberMenuItem item = (MemberMenuItem)sender;

                MoveTo(item.Member, item.TargetRegion);
            }
            catch (Exception ex)
            {
                DevExpress.SolriNex.Diagnostics.General.Log.SendException(ex);
            }
            finally
            {
                SolriNex.Source.ParseIfTextChanged();
            }

        }

        /// <summary>
        /// The language service supplies the region header and footer, and the undo group makes
        /// inserting both of them a single undo step.
        /// </summary>
        void MoveToNewRegion_Click(object sender, EventArgs e)
        {
            TextDocument activeDoc = SolriNex.Documents.ActiveTextDocument;

            MemberMenuItem item = (MemberMenuItem)sender;

            string newRegionName = item.NewRegionName;
            string newRegionHeader;
            string newRegionFooter;
            SolriNex.Language.GetRegionHeaderAndFooter(newRegionName, out newRegionHeader, out newRegionFooter);
            SolriNex.UndoStack.BeginUpdate(String.Format("Create new region - \"{0}\"", newRegionName));
            try
            {
                item.Member.AddHeaderFooter(newRegionHeader, newRegionFooter, false);
            }
            finally
            {
                SolriNex.UndoStack.EndUpdate();
            }
        }
        #region Context Menu
        private ContextMenu ctxMemberMenu;
        #endregion
        /// <summary>
        /// Fetches the member popup items, takes the children of the first item titled "Move To
        /// Region", and shows them directly in ctxMemberMenu at the member's start position.
        /// </summary>
        private void actMoveToRegion_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea)
        {
            // Execute needs to build "member menu" programmatically then call TextView.ShowMenu().
            LanguageElement member = SolriNex.Source.ActiveMember;
            if (member == null)
                return;

            TextView tv = SolriNex.TextViews.Active;
            if (tv == null)
                return;

            // Clear old items
            ctxMemberMenu.MenuItems.Clear();

            // Let members add their items
            try
            {
                // Populate some member menu items
                MenuItemCollection memberMenuItems = SolriNex.Menus.GetMemberPopupMenuItems(member);
                // May be null or zero-length if nothing is selected

                if (memberMenuItems == null || memberMenuItems.Count == 0)
                    return;

                foreach (MenuItem item in memberMenuItems)
                {
                    if (item.Text != STR_MoveToRegion)
                        continue;

                    // The children are copied to an array first because adding a Windows Forms
                    // MenuItem to another menu removes it from its old parent, which would change
                    // item.MenuItems during the loop.
                    MenuItem[] subMenus = new MenuItem[item.MenuItems.Count];
                    for (int i = 0; i < item.MenuItems.Count; i++)
                    {
                        subMenus[i] = item.MenuItems[i];
                    }

                    ctxMemberMenu.MenuItems.AddRange(subMenus);
                    break;
                }

                // With no "Move To Region" item found, no menu is shown.
                if (ctxMemberMenu.MenuItems.Count == 0)
                    return;
                // Get the location of the member's start
                Point mousePoint;
                // Converts the member's start position in the source into view coordinates for
                // placing the menu.
                tv.GetPoint(member.Range.Start, out mousePoint);

                if (tv != null)
                    tv.ShowMenu(ctxMemberMenu, mousePoint.X, mousePoint.Y);
            }
            catch (Exception ex)
            {
                DevExpress.SolriNex.Diagnostics.General.Log.SendException("Move to Region: ", ex);
            }
        }
    }
}
