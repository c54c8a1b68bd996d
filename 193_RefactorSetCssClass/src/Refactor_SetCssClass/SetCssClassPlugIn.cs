/*
 * Offers an editor code provider that adds a CSS class name to selected server controls in HTML
 * markup. When the editor checks availability, the class collects the selected server controls,
 * leaving out asp:View and asp:MultiView. It also collects style rules from the active file and
 * from every project file ending in .css, then builds one submenu item per rule from the rule's
 * first selector. Both lists are kept in fields, so the apply step depends on the availability
 * check having run for the same selection. Applying either adds a new CssClass attribute or
 * appends the chosen name to an existing one, for each control that allows it, as a single undo
 * step.
 */
using System;
using System.Resources;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Core;
using System.Collections;
using DevExpress.Refactor.Core;

namespace Refactor_SetCssClass {
	public class SetCssClassPlugIn : StandardPlugIn
	{
		#region InitializePlugIn
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#endregion

	    /// <summary>
	    /// Filled by SelectionHasControls during the availability check and later read by DoApply
	    /// instead of being rebuilt from the nodes passed to apply.
	    /// </summary>
	    private ArrayList _SelectedControls = new ArrayList();
        /// <summary>
        /// Style rules gathered by IsCssStylesPresented; their order sets the order of the submenu
        /// items.
        /// </summary>
        private ArrayList _PresentedCssStyles = new ArrayList();

        #region Constructor, ILoadUserInterfaceText, Dispose(), InitializeComponent()
        /// <summary>
        /// InitializeComponent must run first, because LoadUserInterfaceText writes to the provider
        /// that it creates.
        /// </summary>
        public SetCssClassPlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        public void LoadUserInterfaceText()
        {
            // These texts replace the placeholder texts that InitializeComponent assigned.
            rpSetCssStyle.Description = DevExpress.Refactor.Core.UI.SetCssClass.Description;
            rpSetCssStyle.DisplayName = DevExpress.Refactor.Core.UI.SetCssClass.Name;
            rpSetCssStyle.ActionHintText = DevExpress.Refactor.Core.UI.SetCssClass.ActionHintText;
        }

        protected override void Dispose(bool disposing)
	    {
	      if (disposing && components != null)
	      {
            components.Dispose();
	      }
        base.Dispose(disposing);
	    }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpSetCssStyle = new DevExpress.SolriNex.Core.CodeProvider(this.components);

            ((System.ComponentModel.ISupportInitialize)(this.rpSetCssStyle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

            this.rpSetCssStyle.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpSetCssStyle_Apply);
            this.rpSetCssStyle.ActionHintText = "$SetCssStyle";
            this.rpSetCssStyle.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpSetCssStyle_CheckAvailability);
            this.rpSetCssStyle.ProviderName = "Set CssClass";
            this.rpSetCssStyle.Description = "$Adds CssClass attribute to selected controls.";
            this.rpSetCssStyle.Register = true;
            this.rpSetCssStyle.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpSetCssStyle_LanguageSupported);
            this.rpSetCssStyle.AutoActivate = true;
            this.rpSetCssStyle.AutoUndo = false;

            ((System.ComponentModel.ISupportInitialize)(this.rpSetCssStyle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        #region Declarations
        private System.ComponentModel.IContainer components;
		private DevExpress.SolriNex.Core.CodeProvider rpSetCssStyle;
        #endregion

        #region Refactoring logic
        /// <summary>
        /// Clears and refills _SelectedControls on each call and reports whether at least one
        /// usable control remains. Nodes without a name, nodes that are not server controls, and
        /// View or MultiView tags (compared case-insensitively) are skipped.
        /// </summary>
        private bool SelectionHasControls(LanguageElement[] selectedNodes)
        {
            if (selectedNodes == null || selectedNodes.Length == 0)
            {
                return false;
            }

            _SelectedControls.Clear();

            string name; 
            bool invalid;
            foreach (LanguageElement ln in selectedNodes)
            {
                name = ln.Name;
                invalid = ln == null || string.IsNullOrEmpty(name)
                    || !(ln is ServerControlElement)
                    || (name.ToLower() == "asp:view" || name.ToLower() == "asp:multiview");
                if(!invalid)
                {
                    _SelectedControls.Add(ln as ServerControlElement);
                }
            }

            if (_SelectedControls.Count <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The active source file is always scanned first, then every project file whose name ends
        /// with .css in any letter case. Returns false when there is no active project or source
        /// file, or when no style rule is found.
        /// </summary>
        private bool IsCssStylesPresented()
        {
            _PresentedCssStyles.Clear();
            ProjectElement project = SolriNex.Source.ActiveProject;
            SourceFile sourceFile = SolriNex.Source.ActiveFileNode as SourceFile;
            if (project == null || sourceFile == null)
            {
                return false;
            }

            NodeList allFiles = project.AllFiles;
            ArrayList cssSourceFiles = new ArrayList();
            cssSourceFiles.Add(sourceFile);            

            int fileCount, i;
            SourceFile currentFile;
            string fileExtension;
            for (fileCount = allFiles.Count, i = 0; i < fileCount; i++)
            {
                currentFile = allFiles[i] as SourceFile;
                if (currentFile != null)
                {
                    fileExtension = currentFile.Name.ToLower();                    
                    if (fileExtension.EndsWith(".css"))
                    {
                        cssSourceFiles.Add(currentFile);
                        
                    }
                }
            }

            if (cssSourceFiles.Count <= 0)
            {
                return false;
            }

            foreach (SourceFile cssFile in cssSourceFiles)
            {
                foreach (LanguageElement cssLanguageElement in cssFile)
                {
                    if (cssLanguageElement is CssStyleRule)
                    {
                        _PresentedCssStyles.Add(cssLanguageElement as CssStyleRule);
                    }
                }
            }
            if (_PresentedCssStyles.Count <= 0)
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Builds the submenu tooltip with one line per property, shaped as the name, then " : ",
        /// then each value's ToString text joined without separators. A rule with two properties
        /// therefore yields two lines, each ending in Environment.NewLine.
        /// </summary>
        private string GetPropertiesTextst(CssStyleRule style)
        {
            if (style == null || style.Properties == null)
            {
                return string.Empty;
            }
            string properties = "";
            foreach (CssPropertyDeclaration prop in (NodeList)style.Properties)
            {
                properties += prop.Name + " : ";
                foreach (object val in (NodeList)prop.Values)
                {
                    properties += val.ToString();
                }
                properties += Environment.NewLine;
            }

            return properties;
        }

        /// <summary>
        /// Each rule's first selector name serves as both the name and the caption of its item, and
        /// DoApply later inserts that caption into the markup.
        /// </summary>
        private void AddSubMenuItems(CheckAvailabilityEventArgs ea)
        {
            foreach (CssStyleRule style in _PresentedCssStyles)
            {
                ea.AddSubMenuItem(style.Selectors[0].Name, style.Selectors[0].Name, GetPropertiesTextst(style));
            }
        }

        /// <summary>
        /// Counts the control and rule pairs where insertion is refused, and reports the action as
        /// unavailable only when every pair is refused. For example, 2 controls and 3 rules give 6
        /// pairs: if all 6 fail, nothing is offered, but one valid pair makes the action available
        /// with all 3 items. A null first selector on any rule makes the action unavailable
        /// outright.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            LanguageElement[] selectedNodes = ea.SelectedNodes;
            if (selectedNodes == null || selectedNodes.Length <= 0)
            {
                return RefactoringAvailability.NotAvailable;
            }

            if (!SelectionHasControls(selectedNodes) || !IsCssStylesPresented())
            {
                return RefactoringAvailability.NotAvailable;
            }

            int invalidateInsertion = 0;         
            foreach (ServerControlElement serverControl in _SelectedControls)
            {
                foreach (CssStyleRule style in _PresentedCssStyles)
                {
                    CssSelector selector =  style.Selectors[0];
                    if (selector == null)
                    {
                        return RefactoringAvailability.NotAvailable;
                    }
                    if (!IsValidInserton(serverControl, selector.Name))
                    {
                        invalidateInsertion++;
                    }
                }
            }

            if(invalidateInsertion == _SelectedControls.Count * _PresentedCssStyles.Count)
            {
                return RefactoringAvailability.NotAvailable;
            }

            AddSubMenuItems(ea);
            return RefactoringAvailability.Available;
        }

        /// <summary>
        /// Returns the first attribute named CssClass in any letter case. It stops with null at the
        /// first null or nameless attribute, even if a CssClass attribute follows it.
        /// </summary>
        private HtmlAttribute GetCssClassAttribute(ServerControlElement element)
        {
            if (element == null || element.Attributes == null
                || element.Attributes.Count == 0)
            {
                return null;
            }
            foreach (HtmlAttribute attribute in element.Attributes)
            {
                if (attribute == null || attribute.Name == null)
                {
                    return null;
                }
                if (attribute.Name.ToLower() == "cssclass")
                {
                    return attribute;
                }
            }
            return null;
        }

        /// <summary>
        /// True only when a CssClass attribute exists and its value does not contain the caption.
        /// The check is a substring match, so a caption of "btn" counts as present when the value
        /// is "btn-large".
        /// </summary>
        private bool HasValidCssClassAttribute(ServerControlElement element, string selectedSubMenuItemCaption)
        {
            if (element == null || string.IsNullOrEmpty(selectedSubMenuItemCaption))
            {
                return false;
            }

            HtmlAttribute cssClassAttribute = GetCssClassAttribute(element);
            if (cssClassAttribute == null)
            {
                return false;
            }

            if (cssClassAttribute.Value.Contains(selectedSubMenuItemCaption))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Produces one of two shapes. When appending to an existing value, it adds a leading
        /// space, so a value "a" with caption "b" becomes "a b". Otherwise it builds a whole
        /// attribute, CssClass = "b", with a trailing space that separates it from the attribute
        /// inserted in front of.
        /// </summary>
        private string GetInsertionCode(ServerControlElement element, SubMenuItem selectedSubMenuItem)
        {
            if(element == null || selectedSubMenuItem == null)
            {
                return string.Empty;
            }
            if(HasValidCssClassAttribute(element, selectedSubMenuItem.Caption))
            {
                return " " + selectedSubMenuItem.Caption;
            }

            return "CssClass = \"" + selectedSubMenuItem.Caption + "\" ";
        }

        /// <summary>
        /// Insertion is refused only when a CssClass attribute exists and already contains the
        /// caption; a control without that attribute always passes.
        /// </summary>
        private bool IsValidInserton(ServerControlElement element, string selectedSubMenuItemCaption)
        {
            if (element == null || string.IsNullOrEmpty(selectedSubMenuItemCaption))
            {
                return false;
            }

            HtmlAttribute cssClassAttribute = GetCssClassAttribute(element);
            if (cssClassAttribute != null && !HasValidCssClassAttribute(element, selectedSubMenuItemCaption))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Chooses its branch with the same GetCssClassAttribute test as GetInsertionCode, so the
        /// inserted text always matches its position. The fallback reads Attributes[0], so it
        /// relies on the control having at least one attribute.
        /// </summary>
        private SourcePoint GetInsertionCodePoint(ServerControlElement element, SubMenuItem selectedSubMenuItem)
        {
            if (element == null || selectedSubMenuItem == null)
            {
                return SourcePoint.Empty;
            }

            HtmlAttribute cssClassAttribute = GetCssClassAttribute(element);
            if (cssClassAttribute != null)
            {
                // In this case we're going to add CssClass string just after the attribute value
                return new SourcePoint(cssClassAttribute.ValueRange.End.Line, cssClassAttribute.ValueRange.End.Offset);
            }

            // In this case we're going to add CssClass attribute before first attribute of control
            return element.Attributes[0].Range.Start; 
        }

        /// <summary>
        /// Works on _SelectedControls from the last availability check; selectedNodes is only
        /// tested for being empty. For each control that passes IsValidInserton, it inserts the
        /// text and reformats that control's range.
        /// </summary>
        private void DoApply(LanguageElement[] selectedNodes, TextDocument document, SubMenuItem selectedSubMenuItem)
        {
            if (selectedNodes == null || selectedNodes.Length == 0 || document == null || selectedSubMenuItem == null)
            {
                return;
            }

            string insertionCode = string.Empty;
            SourcePoint insertionCodePoint;
	
            // Groups all insertions under the provider's display name so the user can undo them as
            // one step.
            DevExpress.SolriNex.Interop.OLE.Helpers.ParentUndoUnit parentUndoUnit = SolriNex.UndoStack.OpenParentUnit(rpSetCssStyle.DisplayName, true);

            try
            {
                foreach (ServerControlElement serverControl in _SelectedControls)
                {
                    if (IsValidInserton(serverControl, selectedSubMenuItem.Caption))
                    {
                        insertionCode = GetInsertionCode(serverControl, selectedSubMenuItem);
                        insertionCodePoint = GetInsertionCodePoint(serverControl, selectedSubMenuItem);
                        document.InsertText(insertionCodePoint, insertionCode);
                        document.Format(serverControl.Range);
                    }
                }
            }
            finally
            {
                // Committing in finally keeps any edits already made grouped as one undo step,
                // even if a later insertion throws.
                if (parentUndoUnit != null)
                {
                    SolriNex.UndoStack.CommitParentUnit(parentUndoUnit);
                }
            }
        }

		private void rpSetCssStyle_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
            // Runs the selection and style collection that DoApply later relies on.
            ea.Availability = GetAvailability(ea);
		}

        private void rpSetCssStyle_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            DoApply(ea.SelectedNodes, ea.TextDocument, ea.SelectedSubMenuItem);
        }
        #endregion

        #region Register CodeProvider 
		private void rpSetCssStyle_LanguageSupported(LanguageSupportedEventArgs ea)
		{
            // Declares support only for the HTML, HTML/XML and CSS language IDs, matched exactly.
            ea.Handled = ea.LanguageID == "HTML" || ea.LanguageID == "HTML/XML" || ea.LanguageID =="CSS";
		}
        #endregion
	}
}
