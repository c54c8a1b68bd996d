/*
 * Hosts issue suppression through one shared engine, which loads when the plug-in starts or a
 * solution opens and saves when a solution closes or the plug-in shuts down. The
 * ShowIssueSuppressionOptions action collects the issues at the caret and shows a popup whose
 * items are built on demand. Each issue gets one entry, and that entry holds one sub-entry per
 * scope of the caret's node. Those sub-entries toggle suppression through the static Suppression
 * property, which is also how other classes reach the engine.
 */
namespace CR_CodeIssueUI
{
    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.PlugInCore;
    using DevExpress.SolriNex.StructuralParser;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;

    public class IssueSuppressionPlugIn : StandardPlugIn
    {
        #region Constants

        private const string StrCodeAnalysis = "Code Analysis";
        private const string StrCodeIssueSuppression = "CodeIssue Suppression";

        #endregion Constants

        #region Private fields

        /// <summary>
        /// Shared by all instances and created lazily by SuppressionEngine; FinalizePlugIn sets it
        /// to null, so the next access builds a new engine.
        /// </summary>
        private static ProviderSuppressionEngine _Engine;

        private IContainer components;
        private SmartTagProvider stpSuppression;
        private DevExpress.SolriNex.Core.Action actShowIssueSuppressionOptions;

        #endregion Private fields

        #region Constructors

        public IssueSuppressionPlugIn()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Plug-in lifetime

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();

            EventNexus.SolutionOpened += new DefaultHandler(ehSolutionOpened);
            EventNexus.BeforeSolutionClosing += new DefaultHandler(ehBeforeSolutionClosing);
            // Loads for whatever solution is active now; later solutions are handled by
            // ehSolutionOpened.
            LoadSuppressions();
        }

        public override void FinalizePlugIn()
        {
            // Saves before the engine is dropped. Unsubscribing with new delegate instances works
            // because C# delegate removal compares target and method, not instance identity.
            SaveSuppressions();
            _Engine = null;

            EventNexus.SolutionOpened -= new DefaultHandler(ehSolutionOpened);
            EventNexus.BeforeSolutionClosing -= new DefaultHandler(ehBeforeSolutionClosing);

            base.FinalizePlugIn();
        }

        #endregion Plug-in lifetime

        #region Private methods

        /// <summary>
        /// Turns each issue into a menu entry and skips the ones for which GetIssueSuppressionItem
        /// returns null, which happens only for null issues.
        /// </summary>
        private static ISmartTagItem[] GetSuppressionItems(IElement node, IEnumerable<CodeIssue> issues)
        {
            List<ISmartTagItem> items = new List<ISmartTagItem>();
            foreach (CodeIssue issue in issues)
            {
                SuppressionItem item = GetIssueSuppressionItem(node, issue);
                if (item != null)
                    items.Add(item);
            }
            return items.ToArray();
        }

        private static SuppressionItem GetIssueSuppressionItem(IElement node, CodeIssue issue)
        {
            if (issue == null)
                return null;
            IssueSuppressionItem item = new IssueSuppressionItem();
            item.Issue = issue;
            AddSubItems(item, node, issue);
            return item;
        }

        private static void AddSubItems(IssueSuppressionItem item, IElement node, CodeIssue issue)
        {
            ScopeLocation location = ScopeLocation.GetElementLocation(node);
            AddLocationNodesAsSubItems(item, location, issue);
        }

        private static void AddLocationNodesAsSubItems(IssueSuppressionItem item, ScopeLocation location, CodeIssue issue)
        {
            if (item == null || location == null || issue == null)
                return;
            // Adds one sub-entry per node of the element's scope location. For example, a location
            // with three nodes yields three entries, each bound to the partial location that
            // GetLocationPart returns for its node.
            ScopeNode[] nodes = location.GetNodes();
            foreach (ScopeNode scopeNode in nodes)
            {
                ScopeLocation locationPart = location.GetLocationPart(scopeNode);
                ScopeSuppressionItem subItem = new ScopeSuppressionItem();
                // ScopeLocation must be set before Issue, because assigning Issue runs
                // ScopeSuppressionItem.OnIssueChange, which builds the caption from ScopeLocation.
                subItem.ScopeLocation = locationPart;
                subItem.Issue = issue;

                ScopeImageIndex imageIndex = scopeNode.GetScopeImageIndex();
                Image image = ScopeImagesContainer.GetImage(imageIndex);
                subItem.Image = image as Bitmap;
                subItem.ImageBackColor = Color.Lime;
                // Set after Issue, so it replaces the fixed hint text from the constructor.
                subItem.HintText = GetHintText(scopeNode);

                item.AddItem(subItem);
            }
        }

        private static string GetHintText(ScopeNode scopeNode)
        {
            if (scopeNode == null)
                return string.Empty;
            return scopeNode.GetScopeHintText();
        }

        /// <summary>
        /// Returns null only for a null view; otherwise it returns whatever the issue service
        /// reports at the caret.
        /// </summary>
        private IEnumerable<CodeIssue> GetActiveIssue(TextView textView)
        {
            if (textView == null)
                return null;
            SourcePoint caretPoint = textView.Caret.SourcePoint;
            return SolriNex.Issues.GetIssuesAtPoint(caretPoint);
        }

        private void LoadSuppressions()
        {
            SolutionElement solution = SolriNex.Source.ActiveSolution;
            SuppressionEngine.LoadSuppressions(solution);
        }

        private void SaveSuppressions()
        {
            SolutionElement solution = SolriNex.Source.ActiveSolution;
            SuppressionEngine.SaveSuppressions(solution);
        }

        /// <summary>
        /// Created on first access, so LoadSuppressions and the Suppression property never see a
        /// null engine.
        /// </summary>
        private static ProviderSuppressionEngine SuppressionEngine
        {
            get
            {
                if (_Engine == null)
                    _Engine = new ProviderSuppressionEngine(StrCodeAnalysis, StrCodeIssueSuppression);
                return _Engine;
            }
        }

        #endregion Private methods

        #region Public members

        /// <summary>
        /// Builds a suppression entry outside the popup flow, anchored at the node holding the
        /// issue's start. It returns null when there is no active view or no node; issue must not
        /// be null, because its Range is read directly.
        /// </summary>
        public static SuppressionItem GetSuppresionItem(CodeIssue issue)
        {
            TextView textView = SolriNex.TextViews.Active;
            if (textView == null)
                return null;
            IElement node = SolriNex.Source.GetNodeAt(issue.Range.Start);
            if (node == null)
                return null;
            return GetIssueSuppressionItem(node, issue);
        }

        public static IProviderSuppressionEngine Suppression
        {
            get
            {
                return SuppressionEngine;
            }
        }

        #endregion Public members

        #region Event handlers

        private void ehSolutionOpened()
        {
            LoadSuppressions();
        }

        private void ehBeforeSolutionClosing()
        {
            SaveSuppressions();
            // Clears the in-memory entries after saving, so the next solution starts from only
            // what it loads.
            SuppressionEngine.ClearSuppressions();
        }

        private void actShowIssueSuppressionOptions_Execute(ExecuteEventArgs ea)
        {
            // Closes any popup this provider already shows before opening a new one.
            stpSuppression.HidePopupMenu();

            TextView textView = SolriNex.TextViews.Active;
            if (textView == null)
                return;
            IEnumerable<CodeIssue> activeIssues = GetActiveIssue(textView);
            if (activeIssues == null)
                return;

            SourcePoint caretPoint = SolriNex.Caret.SourcePoint;
            SourcePoint menuPoint = caretPoint.OffsetPoint(1, 0);
            Point screenPoint = textView.GetScreenPoint(menuPoint);
            IElement node = SolriNex.Source.GetNodeAt(caretPoint);

            // The handler captures the caret's node and issues, so items are built only when the
            // provider asks for them while the menu is shown.
            GetSmartTagItemsEventHandler handler = (sender, args) =>
            {
                ISmartTagItem[] items = GetSuppressionItems(node, activeIssues);
                args.AddRange(items);
            };

            // Subscribed for this one ShowPopupMenu call and removed in finally, so handlers from
            // earlier invocations never add stale items, even when showing the menu throws.
            stpSuppression.GetSmartTagItems += handler;
            try
            {
                stpSuppression.ShowPopupMenu(screenPoint);
            }
            finally
            {
                stpSuppression.GetSmartTagItems -= handler;
            }
        }

        private void stpSuppression_GetSmartTagItemColors(object sender, GetSmartTagItemColorsEventArgs ea)
        {
            ea.PopupMenuColors = new SuppressionMenuColors();
        }

        #endregion Event handlers

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IssueSuppressionPlugIn));
            this.stpSuppression = new DevExpress.SolriNex.Core.SmartTagProvider(this.components);
            this.actShowIssueSuppressionOptions = new DevExpress.SolriNex.Core.Action(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.stpSuppression)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actShowIssueSuppressionOptions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // stpSuppression
            // 
            this.stpSuppression.Description = "";
            this.stpSuppression.Image = ((System.Drawing.Bitmap)(resources.GetObject("stpSuppression.Image")));
            this.stpSuppression.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
            this.stpSuppression.MenuOrder = 0;
            this.stpSuppression.ProviderName = "Suppress Issue";
            this.stpSuppression.Register = true;
            this.stpSuppression.ShowInContextMenu = false;
            this.stpSuppression.ShowInPopupMenu = false;
            this.stpSuppression.GetSmartTagItemColors += new DevExpress.SolriNex.Core.GetSmartTagItemColorsEventHandler(this.stpSuppression_GetSmartTagItemColors);
            // 
            // actShowIssueSuppressionOptions
            // 
            this.actShowIssueSuppressionOptions.ActionName = "ShowIssueSuppressionOptions";
            this.actShowIssueSuppressionOptions.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            this.actShowIssueSuppressionOptions.Description = "Shows context menu with issue suppression options.";
            this.actShowIssueSuppressionOptions.Image = ((System.Drawing.Bitmap)(resources.GetObject("actShowIssueSuppressionOptions.Image")));
            this.actShowIssueSuppressionOptions.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
            this.actShowIssueSuppressionOptions.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actShowIssueSuppressionOptions_Execute);
            ((System.ComponentModel.ISupportInitialize)(this.stpSuppression)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actShowIssueSuppressionOptions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        #endregion Component Designer generated code
    }
}
