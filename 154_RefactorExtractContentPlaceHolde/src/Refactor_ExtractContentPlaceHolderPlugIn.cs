/*
 * Adds a refactoring for ASP.NET master pages that moves the selected markup into a new content
 * page with its own code-behind file and leaves a content placeholder tag where the markup was.
 * The refactoring provider is built in the designer method, and its events route to the handlers
 * below. CheckAvailability offers the action only for a selection of extractable nodes that lies
 * fully inside the selection range. Apply writes and registers the new files, replaces the
 * selection with the placeholder, reparses, and then links the placeholder id in both files.
 * PreparePreview stores a preview window in a field, and HidePreview releases it.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using Project = EnvDTE.Project;
using HtmlElement = DevExpress.SolriNex.StructuralParser.HtmlElement;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.ASP;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_ExtractContentPlaceHolder {
	public class Refactor_ExtractContentPlaceHolderPlugIn : StandardPlugIn {
        /// <summary>
        /// Refactoring provider created in InitializeComponent; every event handler in this class
        /// is attached to it there.
        /// </summary>
        RefactoringProvider rpECPH;
        private IContainer components;
        /// <summary>
        /// Preview window shared between PreparePreview, which creates it, and HidePreview, which
        /// hides it and clears the field.
        /// </summary>
        DevExpress.SolriNex.UserControls.CodePreviewWindow _PreviewWindow;
        public Refactor_ExtractContentPlaceHolderPlugIn() {
			// InitializeComponent must run first because it creates rpECPH; LoadUserInterfaceText
			// would otherwise dereference a null field.
			InitializeComponent();
			LoadUserInterfaceText();
		}
        public void LoadUserInterfaceText() {
            // Overwrites the description, display name and hint text set in the designer with
            // values from the UI resource class, so the resource values are what users see.
            rpECPH.Description = DevExpress.Refactor.Core.UI.ExtractContentPlaceHolder.Description;
            rpECPH.DisplayName = DevExpress.Refactor.Core.UI.ExtractContentPlaceHolder.Name;
            rpECPH.ActionHintText = DevExpress.Refactor.Core.UI.ExtractContentPlaceHolder.ActionHintText;
        }
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.rpECPH = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpECPH)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpECPH
            // 
            this.rpECPH.ActionHintText = "$";
            this.rpECPH.AutoActivate = true;
            this.rpECPH.AutoUndo = false;
            this.rpECPH.Description = "$Moves the selected content from a .master page to a new .aspx file, placing it " +
                "inside <asp:content> tags, and inserts a new <asp:contentplaceholder> tag at the" +
                " extraction point inside the master page";
            this.rpECPH.ProviderName = "Extract ContentPlaceHolder";
            this.rpECPH.Register = true;
            this.rpECPH.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(rpECPH_CheckAvailability);
            this.rpECPH.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpECPH_PreparePreview);
            this.rpECPH.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpECPH_HidePreview);
            this.rpECPH.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpECPH_LanguageSupported);
            this.rpECPH.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpECPH_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpECPH)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

        /// <summary>
        /// Returns the style tags inside the head element, or null when there is no file or no
        /// head.
        /// </summary>
        LanguageElementCollection GetStyleNodes(SourceFile fileNode) {
            if (fileNode == null)
                return null;
            HtmlElement head = AspHelper.GetHeadElement(fileNode);
            if (head == null)
                return null;
            return AspHelper.GetTagsByName(head, "style");
        }
        /// <summary>
        /// Same lookup as GetStyleNodes but for link tags, with the same null results.
        /// </summary>
        LanguageElementCollection GetLinkNodes(SourceFile fileNode) {
            if (fileNode == null)
                return null;
            HtmlElement head = AspHelper.GetHeadElement(fileNode);
            if (head == null)
                return null;
            return AspHelper.GetTagsByName(head, "link");
        }
        /// <summary>
        /// Copies the head's style and link tags into the content element; a null collection is
        /// skipped rather than added.
        /// </summary>
        void AddLinkAndStyleNodes(SourceFile fileNode, ServerControlElement content) {
            LanguageElementCollection styleNodes = GetStyleNodes(fileNode);
            LanguageElementCollection linkNodes = GetLinkNodes(fileNode);
            if (styleNodes != null)
                content.AddNodes(styleNodes);
            if (linkNodes != null)
                content.AddNodes(linkNodes);
        }
        /// <summary>
        /// Builds the content page text: the page directive comes first, then an asp content
        /// element whose body is the raw source of the extracted nodes. Returns null when the
        /// document or nodes are null.
        /// </summary>
        string BuildExtractionContent(TextDocument document, LanguageElementCollection nodesToExtract, string contentPlaceHolderId, string masterPageFileName, string codeFileName, string pageLngID) {
            if (document == null || nodesToExtract == null)
                return null;
            SourceFile fileNode = document.FileNode;
            AspElementBuilder builder = new AspElementBuilder();
            builder.AddNode(null, EcphHelper.CreatePageDirectiveForContentPage(masterPageFileName, codeFileName, pageLngID));
            ServerControlElement content = AspHelper.CreateContentElement(contentPlaceHolderId);
            string snippet = AspHelper.GetNodesCode(document, nodesToExtract);
            builder.AddSnippetCodeElement(content, snippet);
            builder.AddNode(null, content);
            return builder.GenerateCode();
        }
        /// <summary>
        /// Returns the full path of the new content file, or an empty string when there are no
        /// nodes, no document, no page language, no generated content or no active project.
        /// </summary>
        string ExtractContent(LanguageElementCollection nodesToExtract, TextDocument document, string contentPlaceHolderId, string masterPageFileName, string codeFileName) {
            if (nodesToExtract == null || nodesToExtract.Count == 0 || document == null)
                return String.Empty;
            SourceFile fileNode = document.FileNode;
            // The language id picks the code-behind template and the file names below; an empty id
            // stops extraction, and the error is logged.
            string lngID = AspHelper.GetAspPageLanguageID(fileNode.AspPageLanguage);
            if (lngID == null || lngID.Length == 0) {
                Log.SendErrorWithStackTrace("Cannot determine asp page language!");
                return String.Empty;
            }
            string extractionContent = BuildExtractionContent(document, nodesToExtract, contentPlaceHolderId, masterPageFileName, codeFileName, lngID);
            if (extractionContent == null || extractionContent.Length == 0)
                return String.Empty;
            string codeBehindContent = AspHelper.BuildCodeBehindCode(lngID, codeFileName);
            Project activeProject = SolriNex.Project.Active;
            if (activeProject == null)
                return String.Empty;
            string codeBehindFileName = AspHelper.GetCodeBehindFileName(codeFileName, lngID);
            string contentFileName = AspHelper.GetContentFileName(codeFileName, lngID);
            // Both new files go in the master page's own directory.
            string docDir = Path.GetDirectoryName(document.FullName);
            string newFileName = Path.Combine(docDir, contentFileName);
            string codeBehindFileFullName = Path.Combine(docDir, codeBehindFileName);
            // Files are written to disk before they are added to the project, so the project
            // references existing files.
            AspHelper.CreateFile(newFileName, extractionContent);
            AspHelper.CreateFile(codeBehindFileFullName, codeBehindContent);
            AspHelper.AddFileToProject(activeProject, newFileName);
            AspHelper.AddFileToProject(activeProject, codeBehindFileFullName);
            return newFileName;
        }
        /// <summary>
        /// Replaces the current selection in the master page with the placeholder tag; the trailing
        /// line terminator is removed so no extra line break is left after the tag.
        /// </summary>
        void InsertPlaceHolder(TextDocument document, string contentPlaceHolderId) {
            if (document == null)
                return;
            string content = EcphHelper.BuildContentPlaceHolder(contentPlaceHolderId);
            if (content == null || content.Length == 0)
                return;
            content = SolriNex.StrUtil.RemoveLastLineTerminator(content);
            TextSelection sel = document.Selection;
            sel.Replace(content);
        }
        /// <summary>
        /// Availability starts as None, and each early return keeps it that way; FullAvailable is
        /// set only after every check below passes.
        /// </summary>
        private void rpECPH_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            ea.Availability = RefactoringAvailability.None;
            if (ea.Element == null) return;
            // The refactoring is offered only in Visual Studio 2005 or later.
            if (!SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005))
                return;
            SourceFile fileNode = ea.Element.FileNode;
            if (fileNode == null)
                return;
            // The file must contain an ASP directive child.
            if (fileNode.FindChildByElementType(LanguageElementType.AspDirective) == null)
                return;
            TextViewSelection sel = ea.TextView.Selection;
            LanguageElementCollection nodesToExtract = AspHelper.GetExtractionNodes(fileNode, sel);
            if (nodesToExtract == null || nodesToExtract.Count == 0)
                return;
            if (!AspHelper.CanExtractAspNodes(nodesToExtract))
                return;
            SourceRange selRange = sel.LogicalRange;
            // Rejects selections that cut through a node: every node found for the selection must
            // lie inside its logical range.
            if (!AspHelper.RangeContainsAllNodes(nodesToExtract, selRange))
                return;
            ea.Availability = RefactoringAvailability.FullAvailable;
        }
 
        /// <summary>
        /// Links the placeholder id in the master page with the matching id in the new content
        /// file, so that editing one edits both.
        /// </summary>
        void LinkContentPlaceHolderName(TextDocument document, string path, string id) {
            if (document == null)
                return;
            ProjectElement project = document.ProjectElement;
            if (project == null)
                return;

            SourceFile fileNode = document.FileNode;
            SourceFile contentFileNode = project.FindDiskFile(path);
            SourceRange cphSourceRange = GetContentPlaceHolderIdRange(fileNode, id);
            SourceRange contentSourceRange = GetContentIdRange(contentFileNode, id);

            // An empty range on either side, for example when no content file is found for the
            // path, leaves the ids unlinked.
            if (cphSourceRange.IsEmpty || contentSourceRange.IsEmpty)
                return;
            IMultiDocumentLinkedIdentifierContainter lk = SolriNex.LinkedIdentifiers.NewMultiDocumentContainer();
            lk.Add(new FileSourceRange(fileNode, cphSourceRange));
            lk.Add(new FileSourceRange(contentFileNode, contentSourceRange));
            // Invalidates the document so the new linked identifiers are drawn, then selects the
            // master page's id for editing.
            SolriNex.LinkedIdentifiers.Invalidate(document);
            document.SelectText(cphSourceRange);
        }
        SourceRange GetContentPlaceHolderIdRange(SourceFile fileNode, string id) {
            return AspHelper.GetElementIdRange(fileNode, id);
        }
        SourceRange GetContentIdRange(SourceFile fileNode, string id) {
            return AspHelper.GetElementContentPlaceHolderIdRange(fileNode, id);
        }
        /// <summary>
        /// Recomputes the extraction nodes from the current selection, using the same call
        /// CheckAvailability uses.
        /// </summary>
        private void rpECPH_Apply(object sender, ApplyRefactoringEventArgs ea) {
            SourceFile fileNode = ea.Element.FileNode;
            ProjectElement project = fileNode.Project;
            TextDocument document = ea.TextDocument;
            TextViewSelection sel = ea.TextView.Selection;
            LanguageElementCollection nodesToExtract = AspHelper.GetExtractionNodes(fileNode, sel);
            // The unique id and code file name are chosen before any edit, so both new files and
            // the placeholder share them.
            string contentPlaceHolderId = EcphHelper.GetUniqueContentPlaceHolderId(fileNode);
            string masterPageName = Path.GetFileName(fileNode.Name);
            string codeFileName = EcphHelper.GetUniqueCodeFileName(project);
            // Groups the edits across all files into one undo step under the refactoring's display
            // name; the finally block closes it even when an exception is logged.
            ICompoundAction ca = SolriNex.TextBuffers.NewMultiFileCompoundAction(rpECPH.DisplayName, true);
            try {
                string newFile = ExtractContent(nodesToExtract, document, contentPlaceHolderId, masterPageName, codeFileName);
                InsertPlaceHolder(document, contentPlaceHolderId);
                // Reparses so the newly inserted placeholder tag is in the parsed tree before its
                // id range is looked up.
                SolriNex.Source.ParseIfTextChanged();
                LinkContentPlaceHolderName(document, newFile, contentPlaceHolderId);
            }
            catch (Exception ex) {
                Log.SendException(ex);
            }
            finally {
                ca.Close();
            }
        }
        /// <summary>
        /// Shows the placeholder tag at the top of the selection. The tag is built from the file
        /// node, not from an id generated beforehand.
        /// </summary>
        private void rpECPH_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
            SourceFile fileNode = ea.Element.FileNode;
            TextViewSelection sel = ea.TextView.Selection;
            try {
                _PreviewWindow = new DevExpress.SolriNex.UserControls.CodePreviewWindow();
                _PreviewWindow.InsertionPoint = sel.LogicalRange.Top;
                string content = EcphHelper.BuildContentPlaceHolder(fileNode);
                if (content != null && content.Length > 0) {
                    content = SolriNex.StrUtil.RemoveLastLineTerminator(content);
                    _PreviewWindow.AddCode(content);
                }
                _PreviewWindow.ShowPreview();
            }
            catch (Exception ex) {
                Log.SendException(ex);
            }
        }
        /// <summary>
        /// Clearing the field makes a second hide request do nothing.
        /// </summary>
        private void rpECPH_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
            if (_PreviewWindow != null) {
                _PreviewWindow.HidePreview();
                _PreviewWindow = null;
            }
        }
        private void rpECPH_LanguageSupported(LanguageSupportedEventArgs ea) {
            // Handled is true only for languages that AspHelper reports as ASP.
            ea.Handled = AspHelper.IsAspLanguage(ea.LanguageID);
        }
	}
}
