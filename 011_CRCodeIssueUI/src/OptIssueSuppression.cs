/*
 * Shows code issue suppressions on an options page as a tree, edits them there and writes them
 * back to a suppression engine. The page fills the tree when it is prepared. Each suppression
 * scope becomes a chain of scope nodes, and a provider suppression becomes a provider child under
 * the deepest scope node. Every node carries a tag object that holds its suppressed flag, supplies
 * its state image, sort order and painter, and is flipped by clicking the state image. On commit
 * the engine's lists are emptied and rebuilt from the tags, the scope path of each node is rebuilt
 * from its ancestors, and the result is saved for the active solution.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;

using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.VSCore;
using DevExpress.SolriNex.Common;

using CD = DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core;

namespace CR_CodeIssueUI
{
    /// <summary>
    /// The page is marked with the Advanced user level.
    /// </summary>
    [UserLevel(UserLevel.Advanced)]
    public class OptIssueSuppression : OptionsPage
    {
        /// <summary>
        /// Passed as the Interval of every provider tooltip built by GetSuperToolTipInfo.
        /// </summary>
        const int IntTipInfoInterval = 300;

        /// <summary>
        /// Title text of the provider description tooltip.
        /// </summary>
        const string StrDescription = "Description";

        #region Instance Fields        
        /// <summary>
        /// The constructor replaces this with the shared scope image list, so the state image and
        /// icon indexes in the tags refer to that list.
        /// </summary>
        System.Windows.Forms.ImageList ilTreeState;
        /// <summary>
        /// Designer container that owns the tooltip controller and is disposed together with the
        /// page.
        /// </summary>
        IContainer components;
        #endregion                

        TreeList tlIssues;
        TreeListColumn tlcScope;
        ToolTipController ttcTips;
        LabelControl lblText;

        #region Constructor
        public OptIssueSuppression()
        {
            InitializeComponent();
            // This runs after InitializeComponent because tlIssues only exists once the designer
            // code has created it.
            ilTreeState = ScopeImagesContainer.Images;
            tlIssues.StateImageList = ilTreeState;
        }
        #endregion

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here. Child controls are left to the base
            // class.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Builds the tree, its single Scope column, the tooltip controller and the header label,
        /// and wires the tree and page events that drive loading, saving, drawing, sorting and
        /// toggling.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tlIssues = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
            this.tlcScope = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.ttcTips = new DevExpress.ZenmeRix.Controls.Utils.ToolTipController(this.components);
            this.lblText = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.tlIssues)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // tlIssues
            // 
            this.tlIssues.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            this.tlcScope});
            this.tlIssues.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlIssues.Location = new System.Drawing.Point(0, 13);
            this.tlIssues.Name = "tlIssues";
            this.tlIssues.OptionsBehavior.Editable = false;
            this.tlIssues.OptionsView.ShowColumns = false;
            this.tlIssues.OptionsView.ShowHorzLines = false;
            this.tlIssues.OptionsView.ShowIndicator = false;
            this.tlIssues.OptionsView.ShowVertLines = false;
            this.tlIssues.Size = new System.Drawing.Size(530, 467);
            this.tlIssues.TabIndex = 0;
            this.tlIssues.ToolTipController = this.ttcTips;
            this.tlIssues.CompareNodeValues += new DevExpress.ZenmeRix.Controls.XtraTreeList.CompareNodeValuesEventHandler(this.tlIssues_CompareNodeValues);
            this.tlIssues.CustomDrawNodeCell += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventHandler(this.tlIssues_CustomDrawNodeCell);
            this.tlIssues.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tlIssues_KeyDown);
            this.tlIssues.StateImageClick += new DevExpress.ZenmeRix.Controls.XtraTreeList.NodeClickEventHandler(this.tlIssues_StateImageClick);
            this.tlIssues.GetStateImage += new DevExpress.ZenmeRix.Controls.XtraTreeList.GetStateImageEventHandler(this.tlIssues_GetStateImage);
            // 
            // tlcScope
            // 
            this.tlcScope.Caption = "Scope";
            this.tlcScope.FieldName = "Scope";
            this.tlcScope.MinWidth = 27;
            this.tlcScope.Name = "tlcScope";
            this.tlcScope.Visible = true;
            this.tlcScope.VisibleIndex = 0;
            // 
            // ttcTips
            // 
            this.ttcTips.GetActiveObjectInfo += new DevExpress.ZenmeRix.Controls.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.ttcTips_GetActiveObjectInfo);
            // 
            // lblText
            // 
            this.lblText.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblText.Location = new System.Drawing.Point(0, 0);
            this.lblText.Name = "lblText";
            this.lblText.Size = new System.Drawing.Size(553, 13);
            this.lblText.TabIndex = 3;
            this.lblText.Text = "The following issue providers are suppressed. To restore issue provider availability, clear the associated check box.";
            // 
            // OptIssueSuppression
            // 
            this.Controls.Add(this.tlIssues);
            this.Controls.Add(this.lblText);
            this.Name = "OptIssueSuppression";
            this.ttcTips.SetSuperTip(this, null);
            this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptIssueSuppression_PreparePage);
            this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptIssueSuppression_RestoreDefaults);
            this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptIssueSuppression_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this.tlIssues)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Handling Open/Save.
        protected override void Initialize()
        {
            base.Initialize();
        }
        #endregion

        #region StaticMembers
        /// <summary>
        /// Category and page name are joined into FullPath and used as the key for Storage, so any
        /// change here moves the page and its stored options.
        /// </summary>
        public static string GetCategory()
        {
            return @"Editor\Code Analysis";
        }
        public static string GetPageName()
        {
            return "Issue Suppression";
        }
        #endregion

        #region GetSuppressionEngine
        /// <summary>
        /// Loading and saving both go through this shared plug-in engine, so a commit changes the
        /// suppressions it holds for everything that uses it.
        /// </summary>
        IProviderSuppressionEngine GetSuppressionEngine()
        {
            return IssueSuppressionPlugIn.Suppression;
        }
        #endregion

        #region GetScopes
        IEnumerable<ProviderSuppressionScope> GetScopes(ProviderSuppression suppression)
        {
            return suppression.Scopes;
        }
        #endregion

        #region Creating super tips
        /// <summary>
        /// The tooltip has a Description title with image 9 from the scope image list and the
        /// provider's description as its body. The description is empty when no provider is
        /// registered under the tag's name.
        /// </summary>
        ToolTipControlInfo GetSuperToolTipInfo(TreeListNode node, OptIssueSuppression.ProviderTreeNodeTag tag)
        {
            var res = new SuperToolTip();
            ToolTipTitleItem titleItem = res.Items.AddTitle(StrDescription);
            titleItem.Images = ilTreeState;
            titleItem.ImageIndex = 9;
            titleItem.ImageToTextDistance = 2;

            string description = tag.GetProviderDescription();
            res.Items.Add(description);

            // The node is the tooltip's object, so the tooltip is tied to the node under the
            // mouse.
            return new ToolTipControlInfo(node, description) { Interval = IntTipInfoInterval, SuperTip = res };
        }
        #endregion

        #region Appending new nodes
        /// <summary>
        /// The tree has one column, so the name is the node's only cell value. A null parent
        /// appends the node at root level.
        /// </summary>
        TreeListNode AppendNode(TreeList treeList, string name, TreeListNode parentNode)
        {
            return treeList.AppendNode(new object[] { name }, parentNode);
        }
        /// <summary>
        /// Provider nodes keep their provider name and suppressed flag in the tag. Saving reads
        /// these later, not the cell text.
        /// </summary>
        TreeListNode AppendProviderNode(TreeList treeList, string name, TreeListNode parentNode, bool isSuppressed)
        {
            TreeListNode res = AppendNode(treeList, name, parentNode);

            var tag = new ProviderTreeNodeTag(res);
            tag.ProviderName = name;
            tag.Icons = ilTreeState;
            tag.IsSuppressed = isSuppressed;
            res.Tag = tag;

            return res;
        }
        /// <summary>
        /// The tag holds the same ScopeNode instance it is given. Saving clones it through
        /// GetScopeLocation before handing it to the engine.
        /// </summary>
        TreeListNode AppendScopeNode(TreeList treeList, ScopeNode node, TreeListNode parentNode)
        {
            TreeListNode res = AppendNode(treeList, node.Name, parentNode);

            var tag = new ScopeNodeTreeNodeTag(res);
            tag.Icons = ilTreeState;
            tag.ScopeNode = node;
            res.Tag = tag;

            return res;
        }
        #endregion

        #region Searching for nodes
        /// <summary>
        /// Collects provider nodes at any depth in pre-order, so a parent comes before its
        /// children.
        /// </summary>
        List<TreeListNode> GetAllProviderNodes(TreeListNodes nodes)
        {
            var res = new List<TreeListNode>();
            GetAllProviderNodes(res, nodes);
            return res;
        }
        /// <summary>
        /// Recurses into every child, including children of provider nodes. Null arguments just end
        /// the walk.
        /// </summary>
        void GetAllProviderNodes(List<TreeListNode> providers, TreeListNodes nodes)
        {
            if (providers == null || nodes == null)
                return;

            foreach (TreeListNode node in nodes)
            {
                var tag = node.Tag as ProviderTreeNodeTag;
                if (tag != null)
                    providers.Add(node);
                GetAllProviderNodes(providers, node.Nodes);
            }
        }
        /// <summary>
        /// Same walk as GetAllProviderNodes, but it keeps nodes whose tag is a scope tag.
        /// </summary>
        List<TreeListNode> GetAllScopeNodes(TreeListNodes nodes)
        {
            var res = new List<TreeListNode>();
            GetAllScopeNodes(res, nodes);
            return res;
        }
        void GetAllScopeNodes(List<TreeListNode> scopeNodes, TreeListNodes nodes)
        {
            if (scopeNodes == null || nodes == null)
                return;

            foreach (TreeListNode node in nodes)
            {
                var tag = node.Tag as ScopeNodeTreeNodeTag;
                if (tag != null)
                    scopeNodes.Add(node);
                GetAllScopeNodes(scopeNodes, node.Nodes);
            }
        }
        #endregion

        #region FindScopeNode
        /// <summary>
        /// Looks only at the given level and does not recurse. It returns the first scope node
        /// whose ScopeNode name equals the name, with case and culture mattering, and skips
        /// provider nodes.
        /// </summary>
        TreeListNode FindScopeNode(TreeListNodes nodes, string name)
        {
            if (nodes == null)
                return null;

            foreach (TreeListNode node in nodes)
            {
                var tag = node.Tag as ScopeNodeTreeNodeTag;
                if (tag == null)
                    continue;

                var scopeNode = tag.ScopeNode;
                if (scopeNode != null && scopeNode.Name == name)
                    return node;
            }

            return null;
        }
        #endregion

        #region GetScopeNodes
        /// <summary>
        /// Returns the scope chain from the root down to the node. For a file node under directory,
        /// project and solution nodes, the walk collects [file, directory, project, solution], and
        /// the reverse turns it into [solution, project, directory, file]. A provider node adds
        /// nothing for itself, so only its ancestors' scopes appear.
        /// </summary>
        static List<ScopeNode> GetScopeNodes(TreeListNode node)
        {
            if (node == null)
                return null;

            List<ScopeNode> res = new List<ScopeNode>();
            var tag = node.Tag as ScopeNodeTreeNodeTag;

            if (tag != null)
                res.Add(tag.ScopeNode);

            for (TreeListNode current = node.ParentNode; current != null; current = current.ParentNode)
            {
                tag = current.Tag as ScopeNodeTreeNodeTag;
                if (tag != null)
                    res.Add(tag.ScopeNode);
            }

            // nodes are collected from child to parent
            // so we should reverse them
            res.Reverse();

            return res;
        }
        #endregion

        #region GetScopeLocation
        /// <summary>
        /// Returns null only for a null node. A node with no scope ancestors gives an empty
        /// location.
        /// </summary>
        ScopeLocation GetScopeLocation(TreeListNode node)
        {
            if (node == null)
                return null;

            List<ScopeNode> nodes = GetScopeNodes(node);
            return GetScopeLocation(nodes);
        }
        /// <summary>
        /// Each ScopeNode is cloned, so the location handed to the engine does not share instances
        /// with the tags in the tree.
        /// </summary>
        ScopeLocation GetScopeLocation(List<ScopeNode> nodes)
        {
            if (nodes == null)
                return null;

            var res = new ScopeLocation();
            foreach (ScopeNode node in nodes)
            {
                ScopeNode clone = node.Clone();
                res.Add(clone);
            }

            return res;
        }
        #endregion

        #region SetIsSuppressed
        /// <summary>
        /// Used for scope-only suppressions, where the flag belongs to the scope node itself rather
        /// than to a provider child.
        /// </summary>
        void SetIsSuppressedScope(TreeListNode node, ProviderSuppressionScope scope)
        {
            var tag = node.Tag as ScopeNodeTreeNodeTag;
            tag.IsSuppressed = scope.IsSuppressed;
        }
        #endregion

        #region CreateLocationNode
        /// <summary>
        /// Turns a stored scope into its chain of nodes and builds the matching path in the tree.
        /// </summary>
        TreeListNode CreateScopeNode(TreeList treeList, ProviderSuppressionScope scope)
        {
            ScopeLocation scopeLocation = scope.GetScopeLocation();
            return CreateScopeNode(treeList, scopeLocation);
        }
        /// <summary>
        /// Walks the location from the root down, reusing a child with the same name at each level
        /// and appending one when none exists. For example, loading Sln\Proj\A.cs and then
        /// Sln\Proj\B.cs reuses the Sln and Proj nodes and adds only B.cs. The result is the
        /// deepest node, or null when the location has no nodes.
        /// </summary>
        TreeListNode CreateScopeNode(TreeList treeList, ScopeLocation scopeLocation)
        {
            TreeListNode res = null;
            TreeListNodes nodes = treeList.Nodes;

            ScopeNode[] scopeNodes = scopeLocation.GetNodes();

            foreach (ScopeNode scopeNode in scopeNodes)
            {
                TreeListNode node = FindScopeNode(nodes, scopeNode.Name);

                if (node == null)
                    node = AppendScopeNode(treeList, scopeNode, res);

                // The next level is searched under the node just found or created. The first
                // appended node goes to root because res starts as null.
                res = node;
                nodes = node.Nodes;
            }

            return res;
        }
        #endregion

        #region CompareTreeNodeTags
        /// <summary>
        /// A null tag sorts before anything else. Two real tags are ordered by TreeNodeTagComparer.
        /// </summary>
        int CompareTreeNodeTags(TreeNodeTag firstTag, TreeNodeTag secondTag)
        {
            if (firstTag == null)
                return -1;
            if (secondTag == null)
                return 1;
            if (firstTag == null && secondTag == null)
                return 0;
            var comparer = new TreeNodeTagComparer();
            return comparer.Compare(firstTag, secondTag);
        }
        #endregion

        #region Sorting nodes.
        /// <summary>
        /// Setting the column's sort order between BeginSort and EndSort starts a single sort pass.
        /// Comparisons come from tlIssues_CompareNodeValues, so the tags decide the order, not the
        /// cell text.
        /// </summary>
        private void SortNodes()
        {
            tlIssues.BeginSort();
            try
            {
                tlcScope.SortOrder = System.Windows.Forms.SortOrder.Ascending;
            }
            finally
            {
                tlIssues.EndSort();
            }
        }
        #endregion        

        #region GetStateImageIndex
        /// <summary>
        /// Returns -1 when there is no node or no tag. Callers treat a negative value as a sign to
        /// leave the tree's image alone.
        /// </summary>
        int GetStateImageIndex(TreeListNode node)
        {
            if (node == null)
                return -1;
            var tag = node.Tag as TreeNodeTag;
            if (tag == null)
                return -1;
            return tag.StateImageIndex;
        }
        #endregion

        #region UpdateStateImageIndex
        /// <summary>
        /// Pushes the tag's current index into the node after a toggle so the new state image
        /// shows.
        /// </summary>
        void UpdateStateImageIndex(TreeListNode node)
        {
            int index = GetStateImageIndex(node);
            if (index < 0)
                return;
            node.StateImageIndex = index;
        }
        #endregion

        #region LoadSuppressions
        private void LoadSuppressions()
        {
            IProviderSuppressionEngine engine = GetSuppressionEngine();
            LoadSuppressions(tlIssues, engine);
        }
        /// <summary>
        /// Nodes are appended to whatever the tree already holds. The unbound load bracket batches
        /// the changes, and EndUnboundLoad runs even if reading the engine throws.
        /// </summary>
        private void LoadSuppressions(TreeList treeList, IProviderSuppressionEngine engine)
        {
            if (treeList == null || engine == null)
                return;


            treeList.BeginUnboundLoad();
            try
            {
                // Scope-wide suppressions are loaded first, then each provider's own suppression
                // list. Both feed LoadSuppression.
                ProviderSuppression scopeSuppressions = engine.ScopeSuppressions;
                LoadSuppression(treeList, scopeSuppressions);

                ProviderSuppressionList suppressions = engine.Suppressions;
                foreach (ProviderSuppression suppression in suppressions)
                    LoadSuppression(treeList, suppression);

                // Expanding before sorting means the tree opens fully ordered.
                treeList.ExpandAll();
                SortNodes();
            }
            finally
            {
                treeList.EndUnboundLoad();
            }
        }
        void LoadSuppression(TreeList treeList, ProviderSuppression suppression)
        {
            if (treeList == null || suppression == null)
                return;

            string providerName = suppression.ProviderName;

            // A suppression with no scope list adds nothing.
            IEnumerable<ProviderSuppressionScope> scopes = GetScopes(suppression);
            if (scopes == null)
                return;

            foreach (ProviderSuppressionScope scope in scopes)
                LoadSuppression(treeList, providerName, scope);
        }
        /// <summary>
        /// An empty or null provider name marks a scope-level entry, and its flag goes on the scope
        /// node itself. Otherwise a provider node carrying the scope's flag is added under the
        /// scope path.
        /// </summary>
        void LoadSuppression(TreeList treeList, string providerName, ProviderSuppressionScope scope)
        {
            TreeListNode scopeNode = CreateScopeNode(treeList, scope);

            if (String.IsNullOrEmpty(providerName))
                SetIsSuppressedScope(scopeNode, scope);
            else
                AppendProviderNode(treeList, providerName, scopeNode, scope.IsSuppressed);
        }        
        #endregion

        #region SaveSuppressions
        /// <summary>
        /// The tree is first copied into the engine's lists, and only then are the lists persisted
        /// for the active solution.
        /// </summary>
        void SaveSuppressions()
        {
            IProviderSuppressionEngine engine = GetSuppressionEngine();

            SaveSuppressions(engine);
            var solution = SolriNex.Source.ActiveSolution;            
            engine.SaveSuppressions(solution);
        }
        /// <summary>
        /// Reset and Clear come before the rebuild, so afterwards the engine holds exactly what the
        /// tree shows. Nodes that were deleted or cleared disappear from storage.
        /// </summary>
        void SaveSuppressions(IProviderSuppressionEngine engine)
        {
            ProviderSuppression scopeSuppressions = engine.ScopeSuppressions;
            scopeSuppressions.Reset();
            SaveScopeSuppressionsTo(scopeSuppressions);

            ProviderSuppressionList suppressions = engine.Suppressions;
            suppressions.Clear();
            SaveSuppressionsTo(suppressions);
        }
        #endregion

        #region SaveScopeSuppressionsTo
        /// <summary>
        /// Only scope nodes whose flag is set are written, so an unchecked scope node leaves no
        /// entry. The location string comes from the node's own scope and all of its scope
        /// ancestors.
        /// </summary>
        void SaveScopeSuppressionsTo(ProviderSuppression scopeSuppressions)
        {
            if (scopeSuppressions == null)
                return;
            List<TreeListNode> scopeNodes = GetAllScopeNodes(tlIssues.Nodes);
            foreach (TreeListNode node in scopeNodes)
            {
                var tag = node.Tag as ScopeNodeTreeNodeTag;
                if (tag == null || !tag.IsSuppressed)
                    continue;

                ScopeLocation scopeLocation = GetScopeLocation(node);
                if (scopeLocation == null)
                    continue;

                string scope = scopeLocation.GetLocationString();
                // Looking up before adding keeps one entry per location string, even when two tree
                // nodes produce the same string.
                ProviderSuppressionScope scopeSuppression = scopeSuppressions.GetScope(scope);
                if (scopeSuppression == null)
                    scopeSuppression = scopeSuppressions.AddScope(scope);

                scopeSuppression.IsSuppressed = tag.IsSuppressed;
            }
        }        
        #endregion

        #region SaveSuppressionsTo
        /// <summary>
        /// Unlike scopes, every provider node is written with its flag, checked or not. Entries are
        /// grouped by provider name, with one scope entry per location string.
        /// </summary>
        void SaveSuppressionsTo(ProviderSuppressionList suppressions)
        {
            if (suppressions == null)
                return;

            List<TreeListNode> providerNodes = GetAllProviderNodes(tlIssues.Nodes);
            foreach (TreeListNode node in providerNodes)
            {
                var tag = node.Tag as ProviderTreeNodeTag;
                if (tag == null)
                    continue;

                // A provider tag is not a scope tag, so this location holds only the provider
                // node's scope ancestors, which is the path it was loaded under.
                ScopeLocation scopeLocation = GetScopeLocation(node);
                if (scopeLocation == null)
                    continue;

                string scope = scopeLocation.GetLocationString();
                ProviderSuppression suppression = suppressions.GetSuppression(tag.ProviderName);
                if (suppression == null)
                    suppression = suppressions.Add(tag.ProviderName);

                ProviderSuppressionScope scopeSuppression = suppression.GetScope(scope);
                if (scopeSuppression == null)
                    scopeSuppression = suppression.AddScope(scope);

                scopeSuppression.IsSuppressed = tag.IsSuppressed;
            }
        }        
        #endregion

        #region ToggleSuppression
        /// <summary>
        /// Flips the tag's flag and refreshes the node's state image. Nothing reaches the engine
        /// until commit.
        /// </summary>
        void ToggleSuppression(TreeListNode node)
        {
            if (node == null)
                return;
            var tag = node.Tag as TreeNodeTag;
            if (tag == null)
                return;

            tag.ToggleSuppression();
            UpdateStateImageIndex(node);
        }
        #endregion

        #region RemoveSupression
        /// <summary>
        /// Deleting removes the node and its subtree from the tree. The change reaches storage on
        /// commit, because saving rebuilds everything from the tree.
        /// </summary>
        void RemoveSupression(TreeListNode node)
        {
            TreeNodeTag tag = node.Tag as TreeNodeTag;
            if (tag == null)
                return;

            DialogResult res = MessageBox.Show(String.Format("Remove the selected suppression ({0})?", tag.DisplayText), "Confirm",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

            if (res == DialogResult.Yes)
                tlIssues.DeleteNode(node);
        }
        #endregion

        #region Event Handlers.
        #region TreeList events
        /// <summary>
        /// The tree asks for the state image on every paint. A node without a tag keeps the
        /// default.
        /// </summary>
        private void tlIssues_GetStateImage(object sender, GetStateImageEventArgs e)
        {
            int index = GetStateImageIndex(e.Node);
            if (index < 0)
                return;
            e.NodeImageIndex = index;
        }
        /// <summary>
        /// Delegates ordering to the tags so that scope nodes come before provider nodes and
        /// directories before files.
        /// </summary>
        private void tlIssues_CompareNodeValues(object sender, CompareNodeValuesEventArgs e)
        {
            var tag1 = e.Node1.Tag as TreeNodeTag;
            var tag2 = e.Node2.Tag as TreeNodeTag;
            e.Result = CompareTreeNodeTags(tag1, tag2);
        }
        /// <summary>
        /// Clicking the state image is the only shown way to change a node's suppressed flag.
        /// </summary>
        private void tlIssues_StateImageClick(object sender, NodeClickEventArgs e)
        {
            ToggleSuppression(e.Node);
        }
        private void tlIssues_KeyDown(object sender, KeyEventArgs e)
        {
        }
        #endregion

        #region OptionsPage events
        /// <summary>
        /// The tree is filled from the engine each time the page is prepared.
        /// </summary>
        private void OptIssueSuppression_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            LoadSuppressions();
        }
        /// <summary>
        /// Saving comes before the refresh, so the active document's issues are recalculated with
        /// the new suppressions.
        /// </summary>
        private void OptIssueSuppression_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            SaveSuppressions();
            SolriNex.Issues.RefreshActiveDocumentIssues();
        }
        /// <summary>
        /// Only the tree is cleared. The engine keeps its data until commit, where an empty tree
        /// leaves both suppression lists empty.
        /// </summary>
        private void OptIssueSuppression_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            tlIssues.ClearNodes();
        }
        #endregion        

        #region GetActiveObjectInfo
        /// <summary>
        /// Tooltips are offered only for provider nodes under the mouse. Scope nodes, empty space
        /// and other controls get none.
        /// </summary>
        private void ttcTips_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            TreeList treeList = e.SelectedControl as TreeList;
            if (treeList == null)
                return;
            TreeListHitInfo hitInfo = treeList.CalcHitInfo(e.ControlMousePosition);

            if (hitInfo == null)
                return;

            TreeListNode node = hitInfo.Node;
            if (node == null)
                return;

            var tag = node.Tag as ProviderTreeNodeTag;
            if (tag == null)
                return;

            e.Info = GetSuperToolTipInfo(node, tag);
        }
        #endregion

        private void bbiRemove_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
        {
            MessageBox.Show("Remove");
        }
        #endregion

        #region Information about a page itself
        #region Storage
        /// <summary>
        /// Options storage keyed by the same category and page name this page registers under.
        /// </summary>
        public static DecoupledStorage Storage
        {
            get
            {
                return SolriNex.Options.GetStorage(GetCategory(), GetPageName());
            }
        }
        #endregion

        #region Category
        public override string Category
        {
            get
            {
                return GetCategory();
            }
        }
        #endregion

        #region PageName
        public override string PageName
        {
            get
            {
                return GetPageName();
            }
        }
        #endregion

        #region FullPath
        /// <summary>
        /// For example, "Editor\Code Analysis" and "Issue Suppression" give "Editor\Code
        /// Analysis\Issue Suppression".
        /// </summary>
        public static string FullPath
        {
            get
            {
                return GetCategory() + @"\" + GetPageName();
            }
        }
        #endregion

        #region Show
        /// <summary>
        /// Opens the options dialog at this page by passing FullPath to the Options command.
        /// </summary>
        static public void Show()
        {
            SolriNex.Command.Execute("Options", FullPath);
        }
        #endregion
        #endregion

        #region TreeNodeTag stuff

        /// <summary>
        /// Node state shared by scope and provider nodes: the owning tree node, the image list, the
        /// suppressed flag and a cached painter. Subclasses supply the state image index, icon and
        /// text.
        /// </summary>
        abstract class TreeNodeTag
        {
            #region Fields
            TreeListNode _TreeNode;
            bool _IsSuppressed;
			System.Windows.Forms.ImageList _Icons;
            /// <summary>
            /// Created on the first GetPainter call and reused afterwards.
            /// </summary>
            TreeListNodePainter _Painter;
            #endregion
            #region Properties
            #region TreeNode
            public TreeListNode TreeNode
            {
                get { return _TreeNode; }
                set { _TreeNode = value; }
            }
            #endregion

            #region Icons
			public System.Windows.Forms.ImageList Icons
            {
                get { return _Icons; }
                set { _Icons = value; }
            }
            #endregion

            #region IsSuppressed
            public bool IsSuppressed
            {
                get { return _IsSuppressed; }
                set { _IsSuppressed = value; }
            }
            #endregion

            #region IconIndex
            /// <summary>
            /// -1 means no icon. Provider nodes keep this default.
            /// </summary>
            public virtual int IconIndex
            {
                get
                {
                    return -1;
                }
            }
            #endregion

            #region StateImageIndex
            public abstract int StateImageIndex
            {
                get;
            }
            #endregion

            #region DisplayText
            public abstract string DisplayText
            {
                get;
            }
            #endregion
            #endregion
            #region Methods
            #region Constructor
            public TreeNodeTag(TreeListNode treeNode)
            {
                _TreeNode = treeNode;
            }
            #endregion
            #region CreatePainter
            /// <summary>
            /// DisplayText, Icons and IconIndex are read once here. Because GetPainter reuses the
            /// painter, later changes to these values, such as a directory node's expanded state,
            /// are not read again.
            /// </summary>
            void CreatePainter()
            {
                _Painter = new TreeListNodePainter(DisplayText);
                _Painter.Icons = Icons;
                _Painter.IconIndex = IconIndex;
            }
            #endregion

            #region ToggleSuppression
            public void ToggleSuppression()
            {
                IsSuppressed = !IsSuppressed;
            }
            #endregion

            #region GetPainter
            public TreeListNodePainter GetPainter()
            {
                if (_Painter == null)
                    CreatePainter();
                return _Painter;
            }
            #endregion
            #endregion
        }
        #region TreeNodeTagComparer

        /// <summary>
        /// Orders scope tags before provider tags. Within scopes, directories come before files,
        /// and everything else is ordered by name.
        /// </summary>
        class TreeNodeTagComparer : IComparer<TreeNodeTag>
        {
            #region CompareProviderTags
            /// <summary>
            /// Uses culture-sensitive String.Compare on provider names, where a null name sorts
            /// first.
            /// </summary>
            int CompareProviderTags(ProviderTreeNodeTag x, ProviderTreeNodeTag y)
            {
                return String.Compare(x.ProviderName, y.ProviderName);
            }
            #endregion

            #region CompareScopeTags
            int CompareScopeTags(ScopeNodeTreeNodeTag x, ScopeNodeTreeNodeTag y)
            {
                ScopeNode scopeX = x.ScopeNode;
                ScopeNode scopeY = y.ScopeNode;

                // Type decides only the directory and file pair. Any other pair of scope types,
                // such as project and directory, falls through to the name comparison.
                if (scopeX is DirectoryScopeNode && scopeY is FileScopeNode)
                    return -1;
                
                if (scopeX is FileScopeNode && scopeY is DirectoryScopeNode)
                    return 1;

                return String.Compare(scopeX.Name, scopeY.Name);
            }
            #endregion            

            #region IComparer<TreeNodeTag> Members
            /// <summary>
            /// Two nulls are equal, and a single null sorts first. For example, a directory tag
            /// against a provider tag matches neither same-kind branch, so the scope-first rule
            /// returns -1.
            /// </summary>
            public int Compare(TreeNodeTag x, TreeNodeTag y)
            {
                if (x == null && y == null)
                    return 0;
                if (x == null)
                    return -1;
                if (y == null)
                    return 1;

                var scopeX = x as ScopeNodeTreeNodeTag;
                var scopeY = y as ScopeNodeTreeNodeTag;

                if (scopeX != null && scopeY != null)
                    return CompareScopeTags(scopeX, scopeY);

                var providerX = x as ProviderTreeNodeTag;
                var providerY = y as ProviderTreeNodeTag;

                if (providerX != null && providerY != null)
                    return CompareProviderTags(providerX, providerY);

                // Mixed kinds: a scope tag goes before a provider tag, and any other combination
                // returns 1.
                if (scopeX != null)
                    return -1;
                
                return 1;
            }           
            #endregion
        }
        #endregion

        #region ProviderTreeNodeTag
        class ProviderTreeNodeTag : TreeNodeTag
        {
            #region Constructor
            public ProviderTreeNodeTag(TreeListNode treeNode)
                :
                base(treeNode)
            {
            }
            #endregion
            #region GetProvider
            /// <summary>
            /// Looks up the registered provider by the stored name and may return null.
            /// </summary>
            public CodeIssueProvider GetProvider()
            {
                return SolriNex.Issues.Get(ProviderName);
            }
            #endregion
            #region GetProviderDescription
            public string GetProviderDescription()
            {
                CodeIssueProvider provider = GetProvider();
                if (provider == null)
                    return String.Empty;
                return provider.Description;
            }
            #endregion
            #region StateImageIndex
            /// <summary>
            /// 10 when not suppressed and 11 when suppressed, the same values scope nodes use.
            /// </summary>
            public override int StateImageIndex
            {
                get
                {
                    if (!IsSuppressed)
                        return 10;
                    return 11;
                }
            }
            #endregion
            #region DisplayText
            public override string DisplayText
            {
                get
                {
                    return ProviderName;
                }
            }
            #endregion
            #region ProviderName
            string _ProviderName;
            public string ProviderName
            {
                get { return _ProviderName; }
                set { _ProviderName = value; }
            }
            #endregion
        }
        #endregion

        #region ScopeNodeTreeNodeTag
        class ScopeNodeTreeNodeTag : TreeNodeTag
        {
            #region Constructor
            public ScopeNodeTreeNodeTag(TreeListNode treeNode)
                :
                base(treeNode)
            {
            }
            #endregion

            #region StateImageIndex
            public override int StateImageIndex
            {
                get
                {
                    if (!IsSuppressed)
                        return 10;
                    return 11;
                }
            }
            #endregion

            #region IconIndex
            /// <summary>
            /// Solution 0, project 1, directory 4 or 5 depending on whether the tree node is
            /// expanded, file 6, anything else -1.
            /// </summary>
            public override int IconIndex
            {
                get
                {
                    if (ScopeNode is SolutionScopeNode)
                        return 0;

                    if (ScopeNode is ProjectScopeNode)
                        return 1;
                    
                    if (ScopeNode is DirectoryScopeNode)
                    {
                        if (TreeNode.Expanded)
                            return 5;
                        else
                            return 4;
                    }

                    if (ScopeNode is FileScopeNode)
                        return 6;

                    return -1;
                }
            }
            #endregion

            #region DisplayText
            /// <summary>
            /// An empty string when no ScopeNode is set, so the confirmation and painter never
            /// receive null text.
            /// </summary>
            public override string DisplayText
            {
                get
                {
                    if (ScopeNode != null)
                        return ScopeNode.Name;
                    return "";
                }
            }
            #endregion
            #region ScopeNode
            ScopeNode _ScopeNode;
            public ScopeNode ScopeNode
            {
                get { return _ScopeNode; }
                set { _ScopeNode = value; }
            }
            #endregion
        }        
        #endregion
        #endregion

        /// <summary>
        /// Every tagged node is drawn by its tag's painter, and Handled stops the tree's default
        /// cell drawing. Untagged nodes, or tags without a painter, fall back to normal drawing.
        /// </summary>
        private void tlIssues_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            if (e.Node == null)
                return;
            var tag = e.Node.Tag as TreeNodeTag;
            if (tag == null)
                return;

            var painter = tag.GetPainter();
            if (painter == null)
                return;

            painter.Draw(e.Graphics, e.Bounds, e.Focused);
            e.Handled = true;
        }

    }
}
