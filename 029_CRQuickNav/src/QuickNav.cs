/*
 * Registers editor actions that open a navigation form and steer it while it is open, plus a
 * context provider that reports whether that form is visible. The two opening actions dispose any
 * earlier form and build a filter array, either from the action's parameters or the fixed "Files"
 * filter. They then show the form modally on VS2003 and modelessly on other versions. The
 * remaining actions forward to the open form and do nothing when there is none; cancel and accept
 * also dispose it. A flag set when the solution is parsed and cleared when it closes gates the
 * in-file action. SourceInfo captures the active document, file, namespace, project and solution
 * and tests elements against them.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.ZenmeRix.Localization;

namespace CR_QuickNav {
	/// <summary>
	/// Implements QuickNav plug-in for SolriNex.
	/// </summary>
	public class QuickNav : StandardPlugIn {
		/// <summary>
		/// Set by ehSolutionParsed and cleared by ehAfterSolutionClosing; while false,
		/// _ActionQuickNav_Execute opens nothing unless HasSingleMiscProject holds.
		/// </summary>
		bool _SolutionParsed;
		/// <summary>
		/// The one navigation form these actions drive, or null; DisposeQuickNavForm resets it and
		/// every item action checks it first.
		/// </summary>
		frmNavigation _NavForm;
		DevExpress.SolriNex.Core.Action _ActionQuickNav;
		DevExpress.SolriNex.Core.Action actQuickFileNav;
		DevExpress.SolriNex.Core.Action actQuickNavItemPrevious;
		DevExpress.SolriNex.Core.Action actQuickNavItemNext;
		DevExpress.SolriNex.Core.Action actQuickNavCancel;
		DevExpress.SolriNex.Core.Action actQuickNavShowPreview;
		DevExpress.SolriNex.Core.Action actQuickNavAccept;
		DevExpress.SolriNex.Core.Action actQuickNavSetFilter;
		DevExpress.SolriNex.Extensions.ContextProvider ctxQuickNavActive;
		System.ComponentModel.IContainer components;

		/// <summary>
		/// Initializes a new instance of the QuickNav class.
		/// </summary>
		public QuickNav() {
			// This order matters: LoadUserInterfaceText writes to action objects that
			// InitializeComponent creates, so swapping the calls would dereference null fields.
			InitializeComponent();
			LoadUserInterfaceText();
		}

		void LoadUserInterfaceText() {
			// Replaces the descriptions set in InitializeComponent with the text Loc.GetString
			// returns for these keys.
			_ActionQuickNav.Description = Loc.GetString(555, "Navigation in current file");
			actQuickFileNav.Description = Loc.GetString(556, "Quick File Navigation");
		}

		/// <summary>
		/// Initializes this plug-in.
		/// </summary>
		public override void InitializePlugIn() {
			base.InitializePlugIn();
			// These handlers keep _SolutionParsed current; FinalizePlugIn detaches the same pair.
			EventNexus.SolutionParsed += new EventHandler(ehSolutionParsed);
			EventNexus.AfterSolutionClosing += new global::DevExpress.SolriNex.Core.DefaultHandler(ehAfterSolutionClosing);
		}

		/// <summary>
		/// Finalizes this plug-in.
		/// </summary>
		public override void FinalizePlugIn() {
			// Removing through new delegate instances works because delegates compare equal when
			// their target and method match.
			EventNexus.SolutionParsed			-= new EventHandler(ehSolutionParsed);
			EventNexus.AfterSolutionClosing		-= new global::DevExpress.SolriNex.Core.DefaultHandler(ehAfterSolutionClosing);
			base.FinalizePlugIn();
		}

		/// <summary>
		/// Initializes the contents of this plug-in.
		/// </summary>
		void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuickNav));
			DevExpress.SolriNex.Core.Parameter parameter1 = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
			DevExpress.SolriNex.Core.Parameter parameter2 = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
			DevExpress.SolriNex.Core.Parameter parameter3 = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
			DevExpress.SolriNex.Core.Parameter parameter4 = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
			DevExpress.SolriNex.Core.Parameter parameter5 = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
			DevExpress.SolriNex.Core.Parameter parameter6 = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
			DevExpress.SolriNex.Core.Parameter parameter7 = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
			DevExpress.SolriNex.Core.Parameter parameter8 = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
			DevExpress.SolriNex.Core.Parameter filterText = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
			this._ActionQuickNav = new DevExpress.SolriNex.Core.Action(this.components);
			this.actQuickFileNav = new DevExpress.SolriNex.Core.Action(this.components);
			this.actQuickNavItemPrevious = new DevExpress.SolriNex.Core.Action(this.components);
			this.actQuickNavItemNext = new DevExpress.SolriNex.Core.Action(this.components);
			this.actQuickNavCancel = new DevExpress.SolriNex.Core.Action(this.components);
			this.actQuickNavShowPreview = new DevExpress.SolriNex.Core.Action(this.components);
			this.actQuickNavAccept = new DevExpress.SolriNex.Core.Action(this.components);
			this.actQuickNavSetFilter = new DevExpress.SolriNex.Core.Action(this.components);
			this.ctxQuickNavActive = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this._ActionQuickNav)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actQuickFileNav)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actQuickNavItemPrevious)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actQuickNavItemNext)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actQuickNavCancel)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actQuickNavShowPreview)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actQuickNavAccept)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actQuickNavSetFilter)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxQuickNavActive)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// _ActionQuickNav
			// 
			this._ActionQuickNav.ActionName = "QuickNav";
			this._ActionQuickNav.CommonMenu = global::DevExpress.SolriNex.Menus.VsCommonBar.None;
			this._ActionQuickNav.Description = "Navigation in current file";
			this._ActionQuickNav.Image = ((System.Drawing.Bitmap)(resources.GetObject("_ActionQuickNav.Image")));
			this._ActionQuickNav.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			parameter1.DefaultValue = "";
			parameter1.Description = resources.GetString("parameter1.Description");
			parameter1.Name = "TypeFilter";
			parameter1.Optional = true;
			parameter2.DefaultValue = "";
			parameter2.Description = resources.GetString("parameter2.Description");
			parameter2.Name = "MemberFilter";
			parameter2.Optional = true;
			parameter3.DefaultValue = "";
			parameter3.Description = resources.GetString("parameter3.Description");
			parameter3.Name = "AccessFilter";
			parameter3.Optional = true;
			parameter4.DefaultValue = "";
			parameter4.Description = resources.GetString("parameter4.Description");
			parameter4.Name = "LocationFilter";
			parameter4.Optional = true;
			this._ActionQuickNav.Parameters.Add(parameter1);
			this._ActionQuickNav.Parameters.Add(parameter2);
			this._ActionQuickNav.Parameters.Add(parameter3);
			this._ActionQuickNav.Parameters.Add(parameter4);
			this._ActionQuickNav.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this._ActionQuickNav_Execute);
			// 
			// actQuickFileNav
			// 
			this.actQuickFileNav.ActionName = "QuickFileNav";
			this.actQuickFileNav.CommonMenu = global::DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actQuickFileNav.Description = "Quick File Navigation";
			this.actQuickFileNav.Image = ((System.Drawing.Bitmap)(resources.GetObject("actQuickFileNav.Image")));
			this.actQuickFileNav.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			parameter5.DefaultValue = "";
			parameter5.Description = resources.GetString("parameter5.Description");
			parameter5.Name = "TypeFilter";
			parameter5.Optional = true;
			parameter6.DefaultValue = "";
			parameter6.Description = resources.GetString("parameter6.Description");
			parameter6.Name = "MemberFilter";
			parameter6.Optional = true;
			parameter7.DefaultValue = "";
			parameter7.Description = resources.GetString("parameter7.Description");
			parameter7.Name = "AccessFilter";
			parameter7.Optional = true;
			parameter8.DefaultValue = "";
			parameter8.Description = resources.GetString("parameter8.Description");
			parameter8.Name = "LocationFilter";
			parameter8.Optional = true;
			this.actQuickFileNav.Parameters.Add(parameter5);
			this.actQuickFileNav.Parameters.Add(parameter6);
			this.actQuickFileNav.Parameters.Add(parameter7);
			this.actQuickFileNav.Parameters.Add(parameter8);
			this.actQuickFileNav.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actQuickFileNav_Execute);
			// 
			// actQuickNavItemPrevious
			// 
			this.actQuickNavItemPrevious.ActionName = "QuickNavItemPrevious";
			this.actQuickNavItemPrevious.CommonMenu = global::DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actQuickNavItemPrevious.Description = "Highlights the previous suggestion in the QuickNav or QuickFileNav dialogs. This" +
    " is similar to pressing the Up arrow key.";
			this.actQuickNavItemPrevious.Image = null;
			this.actQuickNavItemPrevious.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.actQuickNavItemPrevious.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actQuickNavItemPrevious_Execute);
			// 
			// actQuickNavItemNext
			// 
			this.actQuickNavItemNext.ActionName = "QuickNavItemNext";
			this.actQuickNavItemNext.CommonMenu = global::DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actQuickNavItemNext.Description = "Highlights the next suggestion in the QuickNav or QuickFileNav dialogs. This is" +
    " similar to pressing the Down arrow key.";
			this.actQuickNavItemNext.Image = null;
			this.actQuickNavItemNext.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.actQuickNavItemNext.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actQuickNavItemNext_Execute);
			// 
			// actQuickNavCancel
			// 
			this.actQuickNavCancel.ActionName = "QuickNavCancel";
			this.actQuickNavCancel.CommonMenu = global::DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actQuickNavCancel.Description = "Drops the QuickNav or QuickFileNav dialog. This is similar to pressing the Escap" +
    "e key when one of these dialogs is up.";
			this.actQuickNavCancel.Image = null;
			this.actQuickNavCancel.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.actQuickNavCancel.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actQuickNavCancel_Execute);
			// 
			// actQuickNavShowPreview
			// 
			this.actQuickNavShowPreview.ActionName = "QuickNavShowPreview";
			this.actQuickNavShowPreview.CommonMenu = global::DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actQuickNavShowPreview.Description = "Shows the target location for the highlighted suggestion in the QuickNav dialog." +
    "";
			this.actQuickNavShowPreview.Image = null;
			this.actQuickNavShowPreview.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.actQuickNavShowPreview.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actQuickNavShowPreview_Execute);
			// 
			// actQuickNavAccept
			// 
			this.actQuickNavAccept.ActionName = "QuickNavAccept";
			this.actQuickNavAccept.CommonMenu = global::DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actQuickNavAccept.Description = "Accepts the highlighted suggestion in the QuickNav or QuickFileNav dialog. This i" +
    "s similar to pressing the Enter key when one of these dialogs is up.";
			this.actQuickNavAccept.Image = null;
			this.actQuickNavAccept.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.actQuickNavAccept.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actQuickNavAccept_Execute);
			// 
			// actQuickNavSetFilter
			// 
			this.actQuickNavSetFilter.ActionName = "QuickNavSetFilter";
			this.actQuickNavSetFilter.CommonMenu = global::DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actQuickNavSetFilter.Description = "Sets the filter text for the QuickNav or QuickFileNav dialog.";
			this.actQuickNavSetFilter.Image = null;
			this.actQuickNavSetFilter.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			filterText.DefaultValue = "";
			filterText.Description = "Filter text for the QuickNav or QuickFileNav dialog.";
			filterText.Name = "filterText";
			filterText.Optional = true;
			this.actQuickNavSetFilter.Parameters.Add(filterText);
			this.actQuickNavSetFilter.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actQuickNavSetFilter_Execute);
			// 
			// ctxQuickNavActive
			// 
			this.ctxQuickNavActive.Description = "Satisfied if the QuickNav or QuickFileNav windows are active.";
			this.ctxQuickNavActive.ProviderName = "System\\QuickNav Active";
			this.ctxQuickNavActive.Register = true;
			this.ctxQuickNavActive.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxQuickNavActive_ContextSatisfied);
			((System.ComponentModel.ISupportInitialize)(this._ActionQuickNav)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actQuickFileNav)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actQuickNavItemPrevious)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actQuickNavItemNext)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actQuickNavCancel)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actQuickNavShowPreview)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actQuickNavAccept)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actQuickNavSetFilter)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxQuickNavActive)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		/// <summary>
		/// Returns one string per parameter in collection order, so for the opening actions that is
		/// TypeFilter, MemberFilter, AccessFilter, LocationFilter. A null collection, or one whose
		/// All text is null or empty, yields an empty array instead.
		/// </summary>
		string[] ReadFilters(ParameterCollection parameters) {
			if (parameters == null || SolriNex.StrUtil.IsNullOrEmpty(parameters.All))
				return new string[0];
			int count = parameters.Count;
			string[] result = new string[count];
			for (int i = 0; i < count; i++) {
				result[i] = parameters[i].ValueAsStr;
			}
			return result;
		}

		/// <summary>
		/// Creates a new form on every call and passes it the filters before showing it. On VS2003
		/// it runs modally, owned by the IDE, and the active window is reactivated afterwards even
		/// if ShowDialog throws. Other versions show it modelessly and return at once.
		/// </summary>
		void ShowQuickNav(string[] filters, string caption) {
			_NavForm = new frmNavigation();
			_NavForm.Text = caption;
			_NavForm.Start(filters);
			if (SolriNex.VSSettings.VisualStudioVersion == VisualStudioVersion.VS2003) {
				try {
					_NavForm.ShowDialog(SolriNex.IDE);
				}
				finally {
					SolriNex.Windows.Active.Activate();
				}
			}
			else {
				_NavForm.Show();
			}
		}

		/// <summary>
		/// Disposes the form unless it is already disposed, then clears the field, so repeated
		/// calls are harmless and the item actions then see null.
		/// </summary>
		void DisposeQuickNavForm() {
			if (_NavForm != null) {
				if (!_NavForm.IsDisposed) {
					_NavForm.Dispose();
				}
				_NavForm = null;
			}
		}

		private void _ActionQuickNav_Execute(ExecuteEventArgs ea) {
			// Disposing first means a second invocation replaces the form instead of adding one.
			// This runs even when the check below returns, so invoking before parsing still closes
			// an open form.
			DisposeQuickNavForm();
			// Declines while the solution is unparsed, except when the solution is a single
			// miscellaneous project.
			if (!HasSingleMiscProject && !_SolutionParsed) {
				return;
			}
			string[] filters = ReadFilters(ea.Action.Parameters);
			ShowQuickNav(filters, Loc.GetString(524, "Quick Navigation"));
			EventNexus.OnFeatureInvoked("Navigation", "Quick Nav");
		}

		private void actQuickFileNav_Execute(ExecuteEventArgs ea) {
			DisposeQuickNavForm();
			// Opens the form with the single filter "Files".
			string[] filters = { "Files" };
			ShowQuickNav(filters, Loc.GetString(556, "Quick File Navigation"));
			EventNexus.OnFeatureInvoked("Navigation", "Quick File Nav");
		}

		/// <summary>
		/// Previous, next and preview each forward to the open form and return quietly when none
		/// exists.
		/// </summary>
		private void actQuickNavItemPrevious_Execute(ExecuteEventArgs ea) {
			if (_NavForm == null)
				return;
			_NavForm.SelectPreviousItem();
		}

		private void actQuickNavItemNext_Execute(ExecuteEventArgs ea) {
			if (_NavForm == null)
				return;
			_NavForm.SelectNextItem();
		}

		private void actQuickNavShowPreview_Execute(ExecuteEventArgs ea) {
			if (_NavForm == null)
				return;
			_NavForm.ShowQuickPreview();
		}

		private void actQuickNavCancel_Execute(ExecuteEventArgs ea) {
			if (_NavForm == null)
				return;
			// The form is told to cancel while it still exists; only then is it disposed and the
			// field nulled.
			_NavForm.CancelQuickNav();
			DisposeQuickNavForm();
		}

		private void actQuickNavAccept_Execute(ExecuteEventArgs ea) {
			if (_NavForm == null)
				return;
			// Same order as cancel: the form acts on its highlighted item first, then is disposed.
			_NavForm.AcceptQuickNav();
			DisposeQuickNavForm();
		}

		private void actQuickNavSetFilter_Execute(ExecuteEventArgs ea) {
			if (_NavForm == null)
				return;
			// A missing filterText value reaches the form as an empty string, never null.
			string filterText = ea.Action.Parameters.GetString("filterText");
			if (filterText == null)
				filterText = string.Empty;
			_NavForm.SetFilterString(filterText);
		}

		void ehSolutionParsed(object sender, EventArgs e) {
			_SolutionParsed = true;
		}

		void ehAfterSolutionClosing() {
			_SolutionParsed = false;
		}

		/// <summary>
		/// True only when an active solution exists, has exactly one project element, and that
		/// element is a ProjectElement marked as miscellaneous. A null solution or project list
		/// gives false.
		/// </summary>
		bool HasSingleMiscProject {
			get {
				SolutionElement solution = SolriNex.Source.ActiveSolution;
				if (solution == null)
					return false;
				if (solution.ProjectElements == null || solution.ProjectElements.Count != 1)
					return false;
				ProjectElement projectElement = solution.ProjectElements[0] as ProjectElement;
				return projectElement != null && projectElement.IsMiscProject;
			}
		}
		void ctxQuickNavActive_ContextSatisfied(DevExpress.SolriNex.Core.ContextSatisfiedEventArgs ea) {
			// Satisfied only while a form exists and is visible, so a hidden but undisposed form
			// does not count.
			ea.Satisfied = _NavForm != null && _NavForm.Visible;
		}
	}

	/// <summary>
	/// Holds the active document, file, namespace, project and solution.
	/// </summary>
	public class SourceInfo {
		/// <summary>
		/// Filled once by the private constructor through CreateInstance and never refreshed
		/// afterwards; a new instance is needed to follow later changes. After Clear nulls them,
		/// every Located test returns false.
		/// </summary>
		TextDocument _Document;
		SourceFile _ActiveFile;
		DevExpress.SolriNex.StructuralParser.INamespaceElement _ActiveNamespace;
		ProjectElement _ActiveProject;
		SolutionElement _ActiveSolution;

		SourceInfo() {
			_Document = SolriNex.Documents.ActiveTextDocument;
			_ActiveFile = SolriNex.Source.ActiveFileNode as SourceFile;
			_ActiveNamespace = GetActiveNamespace();
			_ActiveProject = SolriNex.Source.ActiveProject;
			_ActiveSolution = SolriNex.Source.ActiveSolution;

		}

		/// <summary>
		/// Starts from the active namespace and swaps in the element of the same full name found in
		/// that namespace's project, when the lookup succeeds. It keeps the original when there is
		/// no project or no match, and returns null when nothing is active.
		/// </summary>
		DevExpress.SolriNex.StructuralParser.INamespaceElement GetActiveNamespace() {
			DevExpress.SolriNex.StructuralParser.INamespaceElement originalNamespace = SolriNex.Source.ActiveNamespace;
			if (originalNamespace == null)
				return null;
			ProjectElement activeProject = (ProjectElement)originalNamespace.Project;
			if(activeProject == null)
				return originalNamespace;
			DevExpress.SolriNex.StructuralParser.INamespaceElement result = activeProject.FindElementByFullName(originalNamespace.FullName) as DevExpress.SolriNex.StructuralParser.INamespaceElement;
			if(result != null)
				originalNamespace = result;
			return originalNamespace;
		}

		public static SourceInfo CreateInstance() {
			return new SourceInfo();
		}

		/// <summary>
		/// Clears resources used by current instance of this object.
		/// </summary>
		public void Clear() {
			_Document = null;
			_ActiveFile = null;
			_ActiveNamespace = null;
			_ActiveProject = null;
			_ActiveSolution = null;
		}

		/// <summary>
		/// Indicates that the specified element is located in the active source file.
		/// </summary>
		/// <param name="element">Element to check.</param>
		public bool LocatedInActiveFile(IElement element) {
			// A null element, no active file, or an element with no files gives false.
			if (element == null || _ActiveFile == null)
				return false;
			if (element.Files == null || element.Files.Count == 0)
				return false;
			for (int i = 0; i < element.Files.Count; i++) {
				string fileName = element.Files[i].Name;
				// Compares case-sensitively, since the ignoreCase argument is false, and returns
				// true on the first file that matches the active path.
				if (string.Compare(_ActiveFile.FilePath, fileName, false) == 0)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Indicates that the specified element is located in the active namespace.
		/// </summary>
		/// <param name="element">Element to check.</param>
		public bool LocatedInActiveNamespace(IElement element) {
			if (element == null || _ActiveNamespace == null)
				return false;
			// == on an interface type compares references, so this needs the very instance
			// GetActiveNamespace chose.
			return element.ParentNamespace == _ActiveNamespace;
		}

		/// <summary>
		/// Indicates that the specified element is located in the active project.
		/// </summary>
		/// <param name="element">Element to check.</param>
		public bool LocatedInActiveProject(IElement element) {
			if (element == null || _ActiveProject == null)
				return false;
			// Reference comparison of the project objects.
			return element.Project == _ActiveProject;
		}

		/// <summary>
		/// Indicates that the specified element is located in the active solution.
		/// </summary>
		/// <param name="element">Element to check.</param>
		public bool LocatedInActiveSolution(IElement element) {
			if (element == null || _ActiveSolution == null)
				return false;
			ProjectElement elementProject = element.Project as ProjectElement;
			// Elements of a miscellaneous project never count as being in the solution, whatever
			// their Solution is.
			if (elementProject == null || elementProject.IsMiscProject)
				return false;
			return elementProject.Solution == _ActiveSolution;
		}

		/// <summary>
		/// Gets the current working document.
		/// </summary>
		public TextDocument Document { get { return _Document; } }

		/// <summary>
		/// Gets the current active source file.
		/// </summary>
		public SourceFile ActiveFile { get { return _ActiveFile; } }

		/// <summary>
		/// Gets the current active namespace.
		/// </summary>
		public DevExpress.SolriNex.StructuralParser.INamespaceElement ActiveNamespace { get { return _ActiveNamespace; } }
		
		/// <summary>
		/// Gets the current active project.
		/// </summary>
		public ProjectElement ActiveProject { get { return _ActiveProject; } }

		/// <summary>
		/// Gets the current active solution.
		/// </summary>
		public SolutionElement ActiveSolution { get { return _ActiveSolution; } }
	}

}
