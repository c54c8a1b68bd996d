/*
 * Adds three features to the host IDE: a Collapse to Projects button on Solution Explorer context
 * menus, a command that toggles between code and designer views, and an option that makes a newly
 * added project the startup project. The constructor's InitializeComponent creates the actions and
 * hooks the events. InitializePlugIn then reads the setting and builds the buttons, which copy
 * their caption and tooltip from the collapse action. Buttons live in a dictionary keyed by menu
 * bar name until FinalizePlugIn unhooks and deletes them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics;
using Messages = DevExpress.SolriNex.Diagnostics.Messages;
using DevExpress.SolriNex.Menus;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using EnvDTE;

namespace CR_VSHelpers
{
	public class VSHelpersPlugIn : StandardPlugIn
	{
		private const string STR_General = "General";
		private const string STR_SetNewProjectsAsStartup = "SetNewProjectsAsStartup";
		/// <summary>
		/// Compared with a project's Kind in CollapseSolutionExplorerItem, so such nodes are left
		/// as they are, alongside the EnvDTEUtils check.
		/// </summary>
		private const string STR_ProjectKindSolutionItems80 = "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}";
		private DevExpress.SolriNex.Core.Action cmdToggleFormCodeViews;
		private DevExpress.SolriNex.Core.Action actSolutionExplorerCollapseToProjects;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Cached by LoadSettings and read on every ProjectAdded event.
		/// </summary>
		bool _SetNewProjectsAsStartup;
		/// <summary>
		/// Holds at most one button per bar name. A second Add for the same name would throw, which
		/// is why InitializePlugIn builds a fresh dictionary first.
		/// </summary>
		Dictionary<string, IMenuButton> _SolutionExplorerButtons;

		public VSHelpersPlugIn()
		{
			InitializeComponent();	// Required for ZenmeRix Designer support
		}

		public override void InitializePlugIn()
		{
			LoadSettings();
			// Must exist before InitSolutionExplorerActions, because AddActionContextMenuButton
			// adds to it.
			_SolutionExplorerButtons = new Dictionary<string, IMenuButton>();
			InitSolutionExplorerActions();
		}
		
		#region FinalizePlugIn
		public override void FinalizePlugIn()
		{
			if (_SolutionExplorerButtons != null)
			{
				foreach (KeyValuePair<string, IMenuButton> kvp in _SolutionExplorerButtons)
				{
					// Detaches the handler before deleting each button, so a deleted button no
					// longer runs the collapse action.
					kvp.Value.Click -= new MenuButtonClickEventHandler(button_Click);
					kvp.Value.Delete();
				}
			}
			_SolutionExplorerButtons = null;
			base.FinalizePlugIn();
		}
		#endregion

		private void InitSolutionExplorerActions()
		{
			// A bar the host does not have gets no button, so the dictionary can hold fewer than
			// four entries.
			if (SolriNex.Menus.Bars.Exists("Item"))
				AddActionContextMenuButton("Item");

			if (SolriNex.Menus.Bars.Exists("Folder"))
				AddActionContextMenuButton("Folder");

			if (SolriNex.Menus.Bars.Exists("Solution"))
				AddActionContextMenuButton("Solution");

			if (SolriNex.Menus.Bars.Exists("Project"))
				AddActionContextMenuButton("Project");
		}
		
		#region AddActionContextMenuButton
		private void AddActionContextMenuButton(string menuBarName)
		{
			MenuBar solutionExplorerMenuBar = SolriNex.Menus.Bars[menuBarName];
			if (solutionExplorerMenuBar != null)
			{
				IMenuButton button = solutionExplorerMenuBar.AddButton();
				// Place just above refresh
				int refreshButtonIndex = solutionExplorerMenuBar.Count - 2;
				button.MoveTo(refreshButtonIndex);
				
				button.Caption = actSolutionExplorerCollapseToProjects.ButtonText;
				button.TooltipText = actSolutionExplorerCollapseToProjects.Description;
				button.Click += new MenuButtonClickEventHandler(button_Click);
				button.Visible = true;

				_SolutionExplorerButtons.Add(menuBarName, button);
			}
		}
		#endregion

		#region Event Handlers
		private void button_Click(object sender, MenuButtonClickEventArgs e)
		{
			try
			{
				// Exceptions are logged instead of escaping into the menu's click dispatch.
				actSolutionExplorerCollapseToProjects.DoExecute();
			}
			catch (Exception ex)
			{
				Messages.Log.SendException(ex); ;
			}
		}

		#region InitializeComponent
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VSHelpersPlugIn));
			this.cmdToggleFormCodeViews = new DevExpress.SolriNex.Core.Action(this.components);
			this.actSolutionExplorerCollapseToProjects = new DevExpress.SolriNex.Core.Action(this.components);
			((System.ComponentModel.ISupportInitialize)(this.cmdToggleFormCodeViews)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actSolutionExplorerCollapseToProjects)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// cmdToggleFormCodeViews
			// 
			this.cmdToggleFormCodeViews.ActionName = "ToggleFormCodeViews";
			this.cmdToggleFormCodeViews.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.cmdToggleFormCodeViews.Description = "Toggles the between the code view and the designer view for the active file.";
			this.cmdToggleFormCodeViews.Image = ((System.Drawing.Bitmap)(resources.GetObject("cmdToggleFormCodeViews.Image")));
			this.cmdToggleFormCodeViews.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.cmdToggleFormCodeViews.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.cmdToggleFormCodeViews_Execute);
			// 
			// actSolutionExplorerCollapseToProjects
			// 
			this.actSolutionExplorerCollapseToProjects.ActionName = "CollapseToProjects";
			this.actSolutionExplorerCollapseToProjects.ButtonText = "Collapse to Projects";
			this.actSolutionExplorerCollapseToProjects.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actSolutionExplorerCollapseToProjects.Description = "Collapses all project items in the Solution Explorer.";
			this.actSolutionExplorerCollapseToProjects.Image = ((System.Drawing.Bitmap)(resources.GetObject("actSolutionExplorerCollapseToProjects.Image")));
			this.actSolutionExplorerCollapseToProjects.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actSolutionExplorerCollapseToProjects.Position = 0;
			this.actSolutionExplorerCollapseToProjects.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actSolutionExplorerCollapseToProjects_Execute);
			// 
			// this
			// 
			this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.VSHelpersPlugIn_OptionsChanged);
			this.ProjectAdded += new DevExpress.SolriNex.Core.ProjectHandler(this.VSHelpersPlugIn_ProjectAdded);
			((System.ComponentModel.ISupportInitialize)(this.cmdToggleFormCodeViews)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actSolutionExplorerCollapseToProjects)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion
		private void cmdToggleFormCodeViews_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea)
		{
			SolriNex.Designer.ToggleCodeAndDesignerViews();
		}

		private void VSHelpersPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
		{
			if (ea.OptionsPages.Contains(typeof(OptVSHelpers)))
				LoadSettings();
		}

		private void VSHelpersPlugIn_ProjectAdded(EnvDTE.Project project)
		{
			if (_SetNewProjectsAsStartup)
			{
				// The Miscellaneous Files pseudo-project never becomes the startup project.
				if (project.Name == "Miscellaneous Files")
					return;
				// This matches on Kind and FileName. A project SolriNex does not list yet leaves
				// the startup project unchanged.
				EnvDTE.Project crProject = FindProject(project);
				if (crProject == null)
					return;
				SolriNex.Project.StartupProject = crProject;
			}
		}

		private void actSolutionExplorerCollapseToProjects_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea)
		{
			DTE dte = SolriNex.ApplicationObject;
			// The as-cast yields null when the window's Object is not a UIHierarchy, and the
			// action then does nothing.
			EnvDTE.UIHierarchy solutionExplorer = dte.Windows.Item("{3AE79031-E1BC-11D0-8F78-00A0C9110057}").Object as EnvDTE.UIHierarchy;
			if (solutionExplorer == null)
				return;
			UIHierarchyItem activeItem = null;
			if (solutionExplorer.UIHierarchyItems.Count > 0)
			{
				// UIHierarchyItems is one-based, so this is the top node. Only its descendants are
				// collapsed, so it stays open.
				activeItem = solutionExplorer.UIHierarchyItems.Item(1);
				CollapseSolutionExplorerItem(solutionExplorer, activeItem);
			}
			if (activeItem != null)
			{
				activeItem.Select(vsUISelectionType.vsUISelectionTypeSelect);
				activeItem.DTE.SuppressUI = false;
			}
		}
		#endregion

		#region FindProject
		private EnvDTE.Project FindProject(EnvDTE.Project project)
		{
			// Linear scan; the first project matching both Kind and FileName wins.
			for (int i = 0; i < SolriNex.Project.Count; i++)
			{
				EnvDTE.Project crProject = SolriNex.Project[i];
				if (crProject.Kind == project.Kind)
					if (crProject.FileName == project.FileName)
						return crProject;
			}
			return null;
		}
		#endregion

		#region LoadSettings
		private void LoadSettings()
		{
			using (DecoupledStorage storage = OptVSHelpers.Storage)
			{
				// The using block disposes the storage once the single value is read.
				_SetNewProjectsAsStartup = storage.ReadBoolean(STR_General, STR_SetNewProjectsAsStartup);
			}
		}
		#endregion

		#region CollapseSolutionExplorerItem
		private void CollapseSolutionExplorerItem(UIHierarchy solutionExplorer, UIHierarchyItem itemToCollapse)
		{
			if (itemToCollapse == null)
				return;
			// Collapses depth-first: children are closed before their parent, so the nodes end up
			// closed when the parent is reopened. Leaf nodes and solution-item projects are
			// skipped, and the code does not descend into them.
			if (itemToCollapse.UIHierarchyItems.Count > 0)
			{
				foreach (UIHierarchyItem item in itemToCollapse.UIHierarchyItems)
				{
					if (item.UIHierarchyItems.Count > 0)
					{
						// Collapse solution folders and expand projects 
						EnvDTE.Project itemProject = item.Object as EnvDTE.Project;
						if (itemProject == null || (!(EnvDTEUtils.IsSolutionItemProject(itemProject) || itemProject.Kind == STR_ProjectKindSolutionItems80)))
						{
							CollapseSolutionExplorerItem(solutionExplorer, item);
							if (item.UIHierarchyItems.Expanded)
							{
								item.UIHierarchyItems.Expanded = false;
								// If clearing Expanded did not close the node, the item is
								// selected and the default action is run on it instead.
								if (item.UIHierarchyItems.Expanded)
								{
									item.Select(vsUISelectionType.vsUISelectionTypeSelect);
									solutionExplorer.DoDefaultAction();
								}
							}
						}
					}
				}
			}
		}
		#endregion

		#region Dispose
		protected override void Dispose(bool aDisposing)
		{
			// components owns both actions created in InitializeComponent.
			if (aDisposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(aDisposing);
		}
		#endregion
		}

}
