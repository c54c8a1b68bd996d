/*
 * Options page for the feature engine, with a shortcut-conflict mode, a feature-execution mode, a
 * show-window flag and a tree of per-feature states grouped by scope. PreparePage reloads _Options
 * and the feature table from Storage and pushes them into the controls. CommitChanges reads the
 * controls back into _Options and saves both. RestoreDefaults resets only _Options. Each feature
 * node holds its FeatureSettings object in Tag, so clicks on state images change those objects in
 * place. The tree asks for state images through GetStateImage, per feature or summed up per group.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;

using EnvDTE;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

#endregion

namespace ObmeLin
{
    [UserLevel(UserLevel.NewUser)]
    public partial class OptFeatureEngine : OptionsPage
    {
        #region Fields

        /// <summary>
        /// Working copy of the options: loaded in the constructor, refreshed from storage in
        /// PreparePage and written back in CommitChanges.
        /// </summary>
        private FeatureEngineOptions _Options;
        /// <summary>
        /// Feature nodes in the tree reference the FeatureSettings objects of this table, so tree
        /// clicks edit this table directly.
        /// </summary>
        private FeatureSettingsTable _FeaturesSettings;

        #endregion Fields

        #region Constructors

        public OptFeatureEngine()
        {
            // Must run before LoadFeaturesSettings, which fills tlFeatures.
            InitializeComponent();

            _Options = FeatureEngineOptions.Load();

            LoadFeaturesSettings();
        }

        // The class must have a constructor with zero parameters, or no constructor at all
        // so the SolriNex can create it
        #endregion

        #region Initialization and Finalization of the Plug-in

        protected override void Initialize()
        {
            base.Initialize();
        }

        #endregion

        #region Components

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        public static void Show()
        {
            SolriNex.Command.Execute("Options", FullPath);
        }

        public static string GetCategory()
        {
            return "Core";
        }

        public static string GetPageName()
        {
            return "Features";
        }

        /// <summary>
        /// Looked up by category and page name on every access, so every instance of the page gets
        /// the storage for "Core" / "Features".
        /// </summary>
        public static DecoupledStorage Storage
        {
            get
            {
                return (SolriNex.Options.GetStorage(OptFeatureEngine.GetCategory(), OptFeatureEngine.GetPageName()));
            }
        }

        public override string Category
        {
            get
            {
                return OptFeatureEngine.GetCategory();
            }
        }

        public override string PageName
        {
            get
            {
                return GetPageName();
            }
        }

        public static string FullPath
        {
            get
            {
                // Gives "Core\Features", the path that Show passes to the Options command.
                return OptFeatureEngine.GetCategory() + "\\" + OptFeatureEngine.GetPageName();
            }
        }

        /// <summary>
        /// If neither radio button of a pair is checked, that setting keeps its previous value.
        /// </summary>
        private void SetOptions(FeatureEngineOptions options)
        {
            if (options == null)
                return;

            if (rbtnVSShortcut.Checked)
                options.ConflictShortcutMode = ConflictShortcutsMode.VSShortcuts;
            else if (rbtnDXShortcut.Checked)
                options.ConflictShortcutMode = ConflictShortcutsMode.DXShortcuts;

            if (rbtnTemplatesApply.Checked)
                options.FeaturesMode = FeaturesMode.AllowExecuting;
            else if (rbtnTemplatesNotApply.Checked)
                options.FeaturesMode = FeaturesMode.PreventExecuting;

            options.ShowWindow = cbShowWindow.Checked;
        }

        /// <summary>
        /// A mode value that matches neither radio button of its pair leaves both unchecked.
        /// </summary>
        private void SetControls(FeatureEngineOptions options)
        {
            if (options == null)
                return;

            rbtnVSShortcut.Checked = options.ConflictShortcutMode == ConflictShortcutsMode.VSShortcuts;
            rbtnDXShortcut.Checked = options.ConflictShortcutMode == ConflictShortcutsMode.DXShortcuts;

            rbtnTemplatesApply.Checked = options.FeaturesMode == FeaturesMode.AllowExecuting;
            rbtnTemplatesNotApply.Checked = options.FeaturesMode == FeaturesMode.PreventExecuting;

            cbShowWindow.Checked = options.ShowWindow;
        }

		private void OptFeatureEngine_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			// Runs on every preparation of the page, so the controls and the tree are rebuilt from
			// what storage holds, with new FeatureSettings objects.
			_Options.Load(Storage);
			SetControls(_Options);
			LoadFeaturesSettings();
		}

		private void OptFeatureEngine_CommitChanges(object sender, CommitChangesEventArgs ea)
		{
			SetOptions(_Options);
			_Options.Save(Storage);
			// Persists the state clicks made in the tree, because the nodes' Tags are this table's
			// objects.
			FeaturesSettings.Save(Storage);
		}

		private void OptFeatureEngine_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			// Feature states in the tree are not reset here.
			_Options.SetDefault();
			SetControls(_Options);
		}

		#region Features Tree

		/// <summary>
		/// Loads on first use; loading also rebuilds the tree.
		/// </summary>
		private FeatureSettingsTable FeaturesSettings
		{
			get
			{
				if (_FeaturesSettings == null)
					LoadFeaturesSettings();

				return _FeaturesSettings;
			}
		}

		private void LoadFeaturesSettings()
		{
			// Each call creates a new table, which is why the old nodes, still pointing at the
			// previous objects, are cleared below.
			_FeaturesSettings = new FeatureSettingsTable();
			_FeaturesSettings.Load(Storage);
						
			tlFeatures.ClearNodes();
			tlFeatures.BeginUnboundLoad();
			try
			{
				Dictionary<string, TreeListNode> groupNodes = new Dictionary<string, TreeListNode>();
				// A group node is created the first time its scope appears, so features with
				// scopes A, B, A give two root groups, A with two children. Entries that are not
				// FeatureSettings, or whose ShowInFeatureOptions is false, are skipped.
				foreach (object obj in _FeaturesSettings.Values)
				{
					FeatureSettings featureSettings = obj as FeatureSettings;

					if (featureSettings != null && featureSettings.ShowInFeatureOptions)
					{
						string featureGroupName = featureSettings.FeatureScope;

						TreeListNode groupNode = null;
						if (!groupNodes.ContainsKey(featureGroupName))
						{
							groupNode = tlFeatures.AppendNode(new object[] { featureGroupName }, null);
							groupNodes.Add(featureGroupName, groupNode);
						}
						else
							groupNode = groupNodes[featureGroupName];

						TreeListNode featuerNode = tlFeatures.AppendNode(new object[] { featureSettings.Name, featureSettings.Description }, groupNode);
						featuerNode.Tag = featureSettings;
					}
				}
			}
			finally
			{
				// Runs even if loading throws, so EndUnboundLoad always pairs with
				// BeginUnboundLoad before the expand, fit and name sort.
				tlFeatures.EndUnboundLoad();
				tlFeatures.ExpandAll();
				tlFeatures.BestFitColumns();
				//sort tree by feature name
				tlcName.SortOrder = SortOrder.Ascending;
			}			
		}
		
		//image index for FeatureSettings object
		//0 - show and run, 1 - enabled, 2 - disabled, 3 - mixed group
		private int GetStateImageIndex(FeatureSettings settings)
		{
			// Index 0 is used for a null settings and for any state other than Disabled or
			// Enabled.
			int index = 0;

			if (settings == null)
				return index;

			switch (settings.State)
			{
				case FeatureState.Disabled:
					index = 2;
					break;
				case FeatureState.Enabled:
					index = 1;
					break;
				default:
					index = 0;
					break;
			}

			return index;
		}

		//image index for tree group node
		private int GetStateImageIndex(TreeListNode node)
		{
			// -1 means no image, which is returned for a node with no children.
			int index = -1;

			if (node == null || node.Nodes == null || node.Nodes.Count == 0)
				return index;

			bool hasDisabledFeature = false;
			bool hasEnabledFeature = false;
			bool hasShowFeature = false;			

			foreach (TreeListNode featureNode in node.Nodes)
			{
				if (featureNode.Tag is FeatureSettings)
				{
					FeatureSettings settings = featureNode.Tag as FeatureSettings;

					if (settings.State == FeatureState.Disabled)
						hasDisabledFeature = true;

					if (settings.State == FeatureState.Enabled)
						hasEnabledFeature = true;					

					if (settings.State == FeatureState.Default)
						hasShowFeature = true;

					// Once all three states have been seen the result is already mixed, so the
					// scan stops.
					if (hasEnabledFeature && hasDisabledFeature && hasShowFeature)
						break;
				}
			}

			// Any two different states give 3. For example, children Enabled, Enabled, Default
			// give 3, all Enabled gives 1, and all Default, or no FeatureSettings children, gives
			// 0.
			if ((hasEnabledFeature && hasDisabledFeature) || hasEnabledFeature && hasShowFeature
				|| hasDisabledFeature && hasShowFeature)
			{
				return 3;
			}
			else if (hasEnabledFeature)
				return 1;
			else if (hasDisabledFeature)
				return 2;

			return 0;
		}

		//change state for all FeatureSettings object in group when another state is clicked
		private void ChangeStateForNodes(TreeListNode node)
		{
			if (node == null || node.Nodes == null || node.Nodes.Count == 0)
				return;

			// A click on a group cycles 0 to 1 to 2 and back to 0, and mixed (3) goes to 0. For
			// example, a group showing 1 becomes 2 and every child is set to Disabled.
			int index = node.StateImageIndex;
			if (index == 3
				|| index == 2)
			{
				index = 0;
			}
			else
				index++;

			node.StateImageIndex = index;
			FeatureState stateForAll = GetStateByImageIndex(index);
			
			foreach (TreeListNode featureNode in node.Nodes)
			{
				if (featureNode.Tag is FeatureSettings)
				{
					FeatureSettings settings = featureNode.Tag as FeatureSettings;
					settings.State = stateForAll;
					featureNode.StateImageIndex = index;
				}
			}
		}
		
		//get featureState by image index
		private FeatureState GetStateByImageIndex(int index)
		{
			switch (index)
			{
				case 1:
					return FeatureState.Enabled;
				case 2:
					return FeatureState.Disabled;
			}

			// Index 0, 3 and any other value map to Default.
			return FeatureState.Default;
		}

		#endregion Features Tree		

		#region Event Handlers

		private void cbShowWindow_CheckedChanged(object sender, EventArgs e)
		{

		}

		private void tlFeatures_GetStateImage(object sender, GetStateImageEventArgs e)
		{
			// Group nodes have no FeatureSettings in Tag, so their image is worked out from their
			// children.
			FeatureSettings settings = e.Node.Tag as FeatureSettings;
			if (settings != null)
				e.NodeImageIndex = GetStateImageIndex(settings);
			else
				e.NodeImageIndex = GetStateImageIndex(e.Node);
		}

		private void tlFeatures_StateImageClick(object sender, NodeClickEventArgs e)
		{
			// A click on a group node changes every child instead of cycling a single feature.
			FeatureSettings settings = e.Node.Tag as FeatureSettings;
			if (settings == null)
			{
				ChangeStateForNodes(e.Node);

				return;
			}	

			//change state
			if (settings.State == FeatureState.Default)
				settings.State = FeatureState.Enabled;
			else if (settings.State == FeatureState.Enabled)
				settings.State = FeatureState.Disabled;
			else
				settings.State = FeatureState.Default;

			// Updates the image at once so it matches the new state: Default 0, Enabled 1,
			// Disabled 2.
			e.Node.StateImageIndex = GetStateImageIndex(settings);
		}

		/// <summary>
		/// Only the Name cell of group nodes is painted with a light-cyan-to-white horizontal
		/// gradient. Other cells are left to the default drawing.
		/// </summary>
		private void tlFeatures_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
		{
			//groups colored
			if (e.Node.Tag is FeatureSettings || e.Column != tlcName)

				e.Handled = false;
			else
				e.Graphics.FillRectangle(new LinearGradientBrush(e.Bounds, Color.LightCyan, Color.White, 0f), e.Bounds);
		}
		#endregion				
    }
}
