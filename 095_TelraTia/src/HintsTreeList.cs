/*
 * Shows a hint manager's feature groups and their hints as a two-level tree in which each node's
 * state image doubles as its check box. LoadHints adds only the group nodes, and a group's hint
 * nodes are added on its first expand. A left click on a state image flips the node's check state
 * and pushes it down to its loaded descendants and up through its ancestors. The Enabled flag on
 * each tagged FeatureGroup or HintStats is kept in line with its image. UpdateHintDetails is
 * raised when the tree is loaded, when focus moves and after a toggle.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.SolriNex.Core;

namespace TelraTia
{
	public class HintsTreeList : System.Windows.Forms.UserControl
	{
		#region Properties
		/// <summary>
		/// Image indexes used when nodes are first created from each item's Enabled flag;
		/// INT_Indeterminate is not used in this class.
		/// </summary>
		private const int INT_Disabled = 0;
		private const int INT_Indeterminate = 1;
		private const int INT_Enabled = 2;
		private DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList lstActionHints;
		private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn treeListColumn1;
		private System.Windows.Forms.ImageList StateImages;
		private System.ComponentModel.IContainer components;
		private UpdateHintDetailsEventHandler m_updateHintDetails;
		#endregion End Properties

		#region Constructor
		public HintsTreeList()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		#endregion End Constructor

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion End Dispose

		#region Methods	
		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(HintsTreeList));
			this.lstActionHints = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
			this.treeListColumn1 = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.StateImages = new System.Windows.Forms.ImageList(this.components);
			((System.ComponentModel.ISupportInitialize)(this.lstActionHints)).BeginInit();
			this.SuspendLayout();
			// 
			// lstActionHints
			// 
			this.lstActionHints.Appearance.FocusedCell.BackColor = System.Drawing.SystemColors.Highlight;
			this.lstActionHints.Appearance.FocusedCell.ForeColor = System.Drawing.SystemColors.HighlightText;
			this.lstActionHints.Appearance.FocusedCell.Options.UseBackColor = true;
			this.lstActionHints.Appearance.FocusedCell.Options.UseForeColor = true;
			this.lstActionHints.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
																															 this.treeListColumn1});
			this.lstActionHints.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstActionHints.Location = new System.Drawing.Point(0, 0);
			this.lstActionHints.Name = "lstActionHints";
			this.lstActionHints.OptionsBehavior.AutoChangeParent = false;
			this.lstActionHints.OptionsBehavior.AutoSelectAllInEditor = false;
			this.lstActionHints.OptionsBehavior.CloseEditorOnLostFocus = false;
			this.lstActionHints.OptionsBehavior.Editable = false;
			this.lstActionHints.OptionsBehavior.ExpandNodeOnDrag = false;
			this.lstActionHints.OptionsBehavior.KeepSelectedOnClick = false;
			this.lstActionHints.OptionsBehavior.MoveOnEdit = false;
			this.lstActionHints.OptionsBehavior.ShowToolTips = false;
			this.lstActionHints.OptionsMenu.EnableColumnMenu = false;
			this.lstActionHints.OptionsMenu.EnableFooterMenu = false;
			this.lstActionHints.OptionsView.ShowColumns = false;
			this.lstActionHints.OptionsView.ShowFocusedFrame = false;
			this.lstActionHints.OptionsView.ShowIndicator = false;
			this.lstActionHints.Size = new System.Drawing.Size(180, 196);
			this.lstActionHints.StateImageList = this.StateImages;
			this.lstActionHints.TabIndex = 4;
			this.lstActionHints.BeforeExpand += new DevExpress.ZenmeRix.Controls.XtraTreeList.BeforeExpandEventHandler(this.lstActionHints_BeforeExpand);
			this.lstActionHints.FocusedNodeChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventHandler(this.lstActionHints_FocusedNodeChanged);
			this.lstActionHints.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lstActionHints_MouseDown);
			// 
			// treeListColumn1
			// 
			this.treeListColumn1.Caption = "treeListColumn1";
			this.treeListColumn1.FieldName = "treeListColumn1";
			this.treeListColumn1.MinWidth = 27;
			this.treeListColumn1.Name = "treeListColumn1";
			this.treeListColumn1.OptionsColumn.ReadOnly = true;
			this.treeListColumn1.SortOrder = System.Windows.Forms.SortOrder.Ascending;
			this.treeListColumn1.VisibleIndex = 0;
			// 
			// StateImages
			// 
			this.StateImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.StateImages.ImageSize = new System.Drawing.Size(16, 16);
			this.StateImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("StateImages.ImageStream")));
			this.StateImages.TransparentColor = System.Drawing.Color.Magenta;
			// 
			// HintsTreeList
			// 
			this.Controls.Add(this.lstActionHints);
			this.Name = "HintsTreeList";
			this.Size = new System.Drawing.Size(180, 196);
			((System.ComponentModel.ISupportInitialize)(this.lstActionHints)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion End Component Designer generated code

		/// <summary>
		/// A null manager leaves the tree untouched. The tree is not cleared and no event is
		/// raised.
		/// </summary>
		public void LoadHints(FeatureHintManager manager)
		{
			if(manager == null)
				return;
			lstActionHints.BeginUpdate();
			try
			{
				lstActionHints.ClearNodes();
				foreach(FeatureGroup featureGroup in manager)
				{
					TreeListNode treeListNode = lstActionHints.AppendNode(new object[] {featureGroup.Name}, null);
					// Child nodes are not created here. Setting HasChildren gives the group an
					// expand button, so lstActionHints_BeforeExpand can fill it in later.
					treeListNode.HasChildren = featureGroup.Count > 0;
					treeListNode.Tag = featureGroup;
					if(featureGroup.Enabled)
						treeListNode.StateImageIndex = INT_Enabled;
					else
						treeListNode.StateImageIndex = INT_Disabled;
				}
			}
			finally
			{
				// Runs in finally, so the tree leaves update mode and listeners get the focused
				// node even if loading throws.
				lstActionHints.EndUpdate();
				OnUpdateHintDetails(lstActionHints.FocusedNode);
			}
		}

		/// <summary>
		/// Recurses only through nodes already in the tree. Hints of a group that was never
		/// expanded are not visited.
		/// </summary>
		private void SetChildNodeCheck(TreeListNode treeListNode, CheckOption checkOption)
		{
			for(int i = 0; i < treeListNode.Nodes.Count; i++)
			{
				SetNodeCheck(treeListNode.Nodes[i], checkOption);
				SetChildNodeCheck(treeListNode.Nodes[i], checkOption);
			}
		}

		/// <summary>
		/// The check state is stored as the node's StateImageIndex. A Mixed option changes only the
		/// image and leaves Enabled as it was, because neither switch has a case for it.
		/// </summary>
		private void SetNodeCheck(TreeListNode treeListNode, CheckOption checkOption)
		{
			if(treeListNode.Tag is FeatureGroup)
			{
				FeatureGroup featureGroup = (FeatureGroup) treeListNode.Tag;
				switch(checkOption)
				{
					case CheckOption.Cleared:
						featureGroup.Enabled = false;
						break;
					case CheckOption.Selected:
						featureGroup.Enabled = true;
						break;
				}
			}
			else if(treeListNode.Tag is HintStats)
			{
				HintStats hintStats = (HintStats) treeListNode.Tag;
				switch(checkOption)
				{
					case CheckOption.Cleared:
						hintStats.Enabled = false;
						break;
					case CheckOption.Selected:
						hintStats.Enabled = true;
						break;
				}
			}
			treeListNode.StateImageIndex = (int) checkOption;
		}

		/// <summary>
		/// If every sibling now matches checkOption, the parent takes that option; otherwise it
		/// becomes Mixed. The recursion passes the original option upward. A parent that was set to
		/// Mixed therefore fails to match at the next level, which makes the grandparent Mixed too.
		/// </summary>
		private void SetParentNodeCheck(TreeListNode treeListNode, CheckOption checkOption)
		{
			TreeListNode parentNode = treeListNode.ParentNode;
			if(parentNode == null)
				return;
			bool parentAllSameCheckStatus = true;
			for(int i = 0; i < parentNode.Nodes.Count; i++)
			{
				if(!checkOption.Equals(GetNodeCheck(parentNode.Nodes[i])))
				{
					parentAllSameCheckStatus = false;
					break;
				}
			}        
			if(parentAllSameCheckStatus)
				SetNodeCheck(parentNode, checkOption);
			else
				SetNodeCheck(parentNode, CheckOption.Mixed);
			SetParentNodeCheck(parentNode, checkOption);
		}

		/// <summary>
		/// Order matters: the node and its children are set first, so the sibling scan in
		/// SetParentNodeCheck sees the new state.
		/// </summary>
		public void SetFamilyCheck(TreeListNode treeListNode, CheckOption checkOption)
		{
			SetNodeCheck(treeListNode, checkOption);
			SetChildNodeCheck(treeListNode, checkOption);
			SetParentNodeCheck(treeListNode, checkOption);
		}

		/// <summary>
		/// Reads back the value that SetNodeCheck stored, so it depends on the image index and
		/// CheckOption values matching.
		/// </summary>
		public CheckOption GetNodeCheck(TreeListNode treeListNode)
		{
			return (CheckOption) treeListNode.StateImageIndex;
		}

		private void ToggleNodeCheckOption(TreeList treeList, TreeListNode treeListNode)
		{
			CheckOption checkOption;
			CheckOption currentCheck;
			currentCheck = GetNodeCheck(treeListNode);
			// Mixed and Cleared both become Selected, and anything else becomes Cleared. For
			// example, a partly checked group turns fully on when clicked.
			checkOption = currentCheck == CheckOption.Mixed || currentCheck == CheckOption.Cleared ? CheckOption.Selected : CheckOption.Cleared;
			treeList.BeginUpdate();
			try
			{
				SetFamilyCheck(treeListNode, checkOption);
			}
			finally
			{
				treeList.EndUpdate();
			}
			OnUpdateHintDetails(treeListNode);
		}
		#endregion End Methods
		#region Accessors	
		public TreeList TreeList
		{
			get{return lstActionHints;}
		}
		#endregion End Accessors

		#region Events and Event Handlers

		#region UpdateHintDetails event handler
		protected virtual void OnUpdateHintDetails(TreeListNode node)
		{
			if(m_updateHintDetails != null)
				m_updateHintDetails(this, node);
		}

		public event UpdateHintDetailsEventHandler UpdateHintDetails
		{
			// Synchronized accessors lock around changes to the delegate field.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add{m_updateHintDetails += value;}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove{m_updateHintDetails -= value;}
		}
		#endregion

		/// <summary>
		/// Only a left click on the state image of a node with a Tag toggles it. A click elsewhere
		/// on the node just moves focus.
		/// </summary>
		private void lstActionHints_MouseDown(object sender, System.Windows.Forms.MouseEventArgs ea)
		{
			if(ea.Button != MouseButtons.Left)
				return;
			TreeListHitInfo hitInfo = lstActionHints.CalcHitInfo(new Point(ea.X, ea.Y));
			if(hitInfo.Node == null || hitInfo.Node.Tag == null)
				return;
			if(hitInfo.HitInfoType == HitInfoType.StateImage)
			{
				ToggleNodeCheckOption(lstActionHints, hitInfo.Node);
				return;
			}
		}

		private void lstActionHints_BeforeExpand(object sender, DevExpress.ZenmeRix.Controls.XtraTreeList.BeforeExpandEventArgs e)
		{
			TreeListNode treeListNode = e.Node;
			// A node that already has children was expanded before, so it is not filled a second
			// time.
			if(treeListNode.Nodes != null && treeListNode.Nodes.Count > 0)
				return;
			if(treeListNode.Tag is FeatureGroup)
			{
				FeatureGroup featureGroup = (FeatureGroup) treeListNode.Tag;
				Cursor cursor = Cursor.Current;
				try
				{
					Cursor.Current = Cursors.WaitCursor;
					foreach(HintStats hintStats in featureGroup)
					{
						TreeListNode node = lstActionHints.AppendNode(new object[] {hintStats.Name}, treeListNode);
						node.Tag = hintStats;
						if(hintStats.Enabled)
							node.StateImageIndex = INT_Enabled;
						else
							node.StateImageIndex = INT_Disabled;
					}
				}
				finally
				{
					Cursor.Current = cursor;
				}
			}
		}

		private void lstActionHints_FocusedNodeChanged(object sender, DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventArgs e)
		{
			OnUpdateHintDetails(e.Node);
		}
		#endregion End Events and Event Handlers
	}
}
