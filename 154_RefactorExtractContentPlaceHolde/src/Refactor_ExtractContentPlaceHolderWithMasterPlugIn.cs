/*
 * A refactoring provider that turns the active .aspx page into a master/content pair. The text
 * outside the selection becomes a new master page file with a code-behind file, and the selection
 * is wrapped in asp:Content in the rewritten page. CheckAvailability offers the refactoring only
 * in Visual Studio 2005 or later, for a page whose Page directive has an empty MasterPageFile, and
 * when the selection covers extractable nodes. PreparePreview and Apply each compute a unique
 * placeholder id and master file name, then call BuildContentPageCode. Apply also writes the
 * master files beside the page, adds them to the project, replaces the whole document, reparses it
 * and links the placeholder ids. The only state kept between events is the preview window, created
 * in PreparePreview and dropped in HidePreview.
 */
using System;
using System.IO;
using System.Text;
using System.ComponentModel;

using Refactor_ExtractContentPlaceHolder;

using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.UI;
using DevExpress.Refactor.Core.ASP;
using DevExpress.Refactor.Diagnostics;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using Project = EnvDTE.Project;

using DevExpress.ZenmeRix.TextBuffers;

namespace Refactor_ExtractContentPlaceHolder
{
    public class Refactor_ExtractContentPlaceHolderWithMasterPlugIn : StandardPlugIn
    {
        private const string STR_AspPageDirective = "Page";
        /// <summary>
        /// Extracted code longer than this many lines is replaced in the preview by a single HTML
        /// comment.
        /// </summary>
        private const int STR_PreviewLineCount = 7;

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
        /// Wires every provider event to this class. AutoUndo is off because Apply wraps its edits
        /// in its own multi-file compound action.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpECPHMaster = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpECPHMaster)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpECPHMaster
            // 
            this.rpECPHMaster.ActionHintText = "$";
            this.rpECPHMaster.AutoActivate = true;
            this.rpECPHMaster.AutoUndo = false;
            this.rpECPHMaster.Description = "$Moves the content that is *outside* of the selection (in the active .aspx page)" +
                " to a new master page, inserting a <asp:contentplaceholder> tag to reference the " +
                "extracted content, and then wraps the selection in the aspx page with <asp:cont" +
                "ent> tags and adds a MasterPageFile attribute to link to the new master page.";
            this.rpECPHMaster.ProviderName = "Extract ContentPlaceHolder (and create master page)";
            this.rpECPHMaster.Register = true;
            this.rpECPHMaster.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpECPH_CheckAvailability);
            this.rpECPHMaster.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpECPH_PreparePreview);
            this.rpECPHMaster.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpECPH_HidePreview);
            this.rpECPHMaster.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpECPHMaster_LanguageSupported);
            this.rpECPHMaster.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpECPH_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpECPHMaster)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        IContainer components = null;
        RefactoringProvider rpECPHMaster;
        #region User code
        CodePreviewWindow _Preview;

        /// <summary>
        /// These "$"-prefixed defaults are overwritten by LoadUserInterfaceText during
        /// construction.
        /// </summary>
        private string SelectionGoesHere = "$<!-- Selection goes here -->";
        private string ActiveElementGoesHere = "$<!-- Active element goes here -->";

        public Refactor_ExtractContentPlaceHolderWithMasterPlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        /// <summary>
        /// Runs after InitializeComponent and replaces the texts set there with the ones from the
        /// UI string resources.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpECPHMaster.Description = DevExpress.Refactor.Core.UI.ExtractContentPlaceHolderMaster.Description;
            rpECPHMaster.DisplayName = DevExpress.Refactor.Core.UI.ExtractContentPlaceHolderMaster.Name;
            rpECPHMaster.ActionHintText = DevExpress.Refactor.Core.UI.ExtractContentPlaceHolderMaster.ActionHintText;

            SelectionGoesHere = DevExpress.Refactor.Core.UI.AspStrings.SelectionGoesHere;
            ActiveElementGoesHere = DevExpress.Refactor.Core.UI.AspStrings.ActiveElementGoesHere;
        }

        /// <summary>
        /// Concatenates the text of each range in order, inserting the placeholder markup right
        /// after the range that ends where the selection starts. With ranges [start, selStart) and
        /// [selEnd, end), the result is the text before, then the placeholder, then the text after,
        /// so the placeholder takes the selection's place.
        /// </summary>
        private string GetTextForMasterPage(TextDocument document, SourceRangeCollection ranges, SourceRange selectionRange, string contentPlaceHolderText)
        {
            if (document == null || ranges == null || ranges.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder sbResult = new StringBuilder();
            for (int i = 0; i < ranges.Count; i++)
            {
                sbResult.Append(document.GetText(ranges[i]));
                if (ranges[i].End == selectionRange.Start)
                {
                    sbResult.AppendFormat(contentPlaceHolderText);
                }
            }

            return sbResult.ToString();
        }
        
        /// <summary>
        /// Replaces rangeToSplit in the list with its parts before and after pageRange, which drops
        /// the text of pageRange. Splitting A in [A, B]: inserting at i+1 gives [A, A2, B],
        /// inserting at i gives [A1, A, A2, B], and removing A leaves [A1, A2, B].
        /// </summary>
        private void SplitRanges(SourceRange pageRange, SourceRange rangeToSplit, SourceRangeCollection pageTextRanges)
        {
            if (pageTextRanges == null ||
                pageTextRanges.Count == 0 ||
                pageRange.IsEmpty || 
                rangeToSplit.IsEmpty)
            {
                return;
            }

            SourceRange beforePageRange = new SourceRange(rangeToSplit.Start, pageRange.Start);
            SourceRange afterPageRange = new SourceRange(pageRange.End, rangeToSplit.End);

            int i = pageTextRanges.IndexOf(rangeToSplit);
            pageTextRanges.Insert(i + 1, afterPageRange);
            pageTextRanges.Insert(i, beforePageRange);
            pageTextRanges.Remove(rangeToSplit);
        }

        private string BuildMasterPageCode(TextDocument document, TextViewSelection selection, string contentPlaceHolderText)
        {
            if (document == null || selection == null || !selection.Exists)
            {
                return string.Empty;
            }

            SourceFile fileNode = document.FileNode;
            if (fileNode == null)
            {
                return string.Empty;
            }

            PageDirective pageDirective = fileNode.FindChildByElementType(LanguageElementType.PageDirective) as PageDirective;
            SourceRangeCollection ranges = new SourceRangeCollection();
            // The master page text is the whole file minus the selection. The Page directive is
            // then cut from whichever side holds it, since BuildExtractionContent prepends a
            // Master directive instead.
            SourceRange beforePage = new SourceRange(fileNode.Range.Start, selection.Range.Start);
            SourceRange afterPage = new SourceRange(selection.Range.End, fileNode.Range.End);

            ranges.Add(beforePage);
            ranges.Add(afterPage);

            if (pageDirective != null)
            {
                SourceRange pdRange = pageDirective.Range;
                // A directive that straddles the selection fits in neither range and is left in
                // place.
                if (beforePage.Contains(pdRange))
                {
                    SplitRanges(pdRange, beforePage, ranges);
                }
                else if (afterPage.Contains(pdRange))
                {
                    SplitRanges(pdRange, afterPage, ranges);
                }
            }

            return GetTextForMasterPage(document, ranges, selection.Range, contentPlaceHolderText);
        }

        private string GetNodesCode(TextDocument document, LanguageElementCollection nodes)
        {
            return AspHelper.GetNodesCode(document, nodes);
        }

        private string BuildExtractionContent(TextDocument document, TextViewSelection selection, string masterPageFileName, string contentPlaceHolderId, string pageLngID)
        {
            string masterCode = BuildMasterPageCode(document, selection, EcphHelper.BuildContentPlaceHolder(contentPlaceHolderId));

            // The master file name serves as the code file name here. CodeFile becomes that name
            // plus the language extension, and Inherits is based on the name without ".master".
            string masterDirective = AspHelper.GenerateAspElement(EcphHelper.CreateMasterDirective(masterPageFileName, pageLngID));

            return String.Format(@"{0}{1}", masterDirective, masterCode);
        }

        /// <summary>
        /// Returns the full path of the new master page, or an empty string if any step fails. An
        /// empty result makes Apply stop before it changes the document.
        /// </summary>
        private string ExtractMasterPage(TextDocument document, SourceFile fileNode, TextViewSelection selection, string masterPageFileName, string contentPlaceHolderId)
        {
            if (document == null || fileNode == null || selection == null || !selection.Exists)
            {
                return string.Empty;
            }

            string pageLngID = AspHelper.GetAspPageLanguageID(fileNode.AspPageLanguage);
            if (pageLngID == null || pageLngID.Length == 0)
            {
                Log.SendErrorWithStackTrace("Cannot determine asp page language!");
                return string.Empty;
            }

            string masterPageCode = BuildExtractionContent(document, selection, masterPageFileName, contentPlaceHolderId, pageLngID);
            if (masterPageCode == null || masterPageCode.Length == 0)
            {
                return string.Empty;
            }

            // Generates code-behind for a class that derives from System.Web.UI.MasterPage, in the
            // page's language.
            string masterPageBehindCode = AspHelper.BuildCodeBehindCode(pageLngID, masterPageFileName, "System.Web.UI.MasterPage");

            // Adds the files to the active EnvDTE project, not to the ProjectElement used to
            // choose unique names.
            Project project = SolriNex.Project.Active;
            if (project == null)
            {
                return string.Empty;
            }

            string masterPageName = masterPageFileName;
            string masterPageBehindName = EcphHelper.GetMasterCodeBehindFileName(masterPageName, pageLngID);

            // Both new files are placed in the same directory as the active page.
            string directoryName = Path.GetDirectoryName(document.FullName);
            string masterPagePath = Path.Combine(directoryName, masterPageName);
            string masterPageBehindPath = Path.Combine(directoryName, masterPageBehindName);
            
            AspHelper.CreateFile(masterPagePath, masterPageCode);
            AspHelper.CreateFile(masterPageBehindPath, masterPageBehindCode);
            AspHelper.AddFileToProject(project, masterPagePath);
            AspHelper.AddFileToProject(project, masterPageBehindPath);

            return masterPagePath;
        }

        private void rpECPH_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea)
        {
            // Every edit happens inside one multi-file compound action. It is closed in finally,
            // even after the early return or a logged exception.
            ICompoundAction compound = SolriNex.TextBuffers.NewMultiFileCompoundAction(rpECPHMaster.DisplayName, true);
            try
            {
                try
                {
                    TextDocument document = ea.TextDocument;
                    SourceFile fileNode = ea.Element.FileNode;
                    ProjectElement project = fileNode.Project;
                    string pageLngID = AspHelper.GetAspPageLanguageID(fileNode.AspPageLanguage);
                    TextView textView = document.ActiveView;
                    TextViewSelection selection = textView.Selection;

                    string contentPlaceHolderId = EcphHelper.GetUniqueContentPlaceHolderId(fileNode);
                    string masterPageFileName = EcphHelper.GetUniqueMasterPageFileName(project);

                    // The master page is created first. If that fails, the method returns before
                    // the open page is touched.
                    string masterPage = ExtractMasterPage(document, fileNode, selection, masterPageFileName, contentPlaceHolderId);
                    if (masterPage == null || masterPage.Length == 0)
                    {
                        return;
                    }
                    // The content code must be built before the text is deleted, because it reads
                    // the current Page directive and the selected nodes.
                    string contentPage = BuildContentPageCode(document, fileNode, selection, masterPageFileName, contentPlaceHolderId);

                    document.DeleteText(fileNode.Range);

                    // Position 1,1 is the start of the now-empty document, so the content page
                    // replaces the entire file.
                    document.InsertText(1, 1, contentPage);
                    // Reparsing makes the new asp:Content element visible to
                    // LinkContentPlaceHolderName, which looks up the placeholder id in the parsed
                    // file.
                    SolriNex.Source.ParseIfTextChanged();

                    EcphHelper.LinkContentPlaceHolderName(project, masterPage, fileNode.Name, contentPlaceHolderId);
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and not rethrown. Edits made before the failure stay
                    // inside the compound action.
                    Log.SendException(ex);
                }
            }
            finally
            {
                compound.Close();
            }
        }

        /// <summary>
        /// Computes the same unique id and master file name that Apply would compute at this
        /// moment. It builds the content page in preview mode, so long selections show as a
        /// comment.
        /// </summary>
        private void rpECPH_PreparePreview(object sender, DevExpress.Refactor.Core.PrepareRefactoringPreviewEventArgs ea)
        {
            try
            {
                TextDocument document = ea.TextDocument;
                TextView textView = document.ActiveView;
                TextViewSelection selection = textView.Selection;
                SourceFile fileNode = ea.Element.FileNode;
                ProjectElement project = fileNode.Project;
                string pageLngID = AspHelper.GetAspPageLanguageID(fileNode.AspPageLanguage);
                string contentPlaceHolderId = EcphHelper.GetUniqueContentPlaceHolderId(fileNode);
                string masterPageFileName = EcphHelper.GetUniqueMasterPageFileName(project);

                string contentPageCode = BuildContentPageCode(document, fileNode, selection, 
                                                              masterPageFileName, contentPlaceHolderId, true);
                // The trailing line terminator is removed so the preview ends on its last line of
                // code.
                contentPageCode = SolriNex.StrUtil.RemoveLastLineTerminator(contentPageCode);

                _Preview = new CodePreviewWindow();
                // The preview is anchored at the start of the logical selection.
                _Preview.InsertionPoint = selection.LogicalRange.Start;
                _Preview.AddCode(contentPageCode); 
                _Preview.ShowPreview();
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        private void rpECPH_HidePreview(object sender, DevExpress.Refactor.Core.HideRefactoringPreviewEventArgs ea)
        {
            if (_Preview != null)
            {
                _Preview.HidePreview();
                _Preview = null;
            }
        }

        /// <summary>
        /// Availability starts at None, and each failed check returns early. Only a page that
        /// passes every check is marked Available.
        /// </summary>
        private void rpECPH_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
        {
            ea.Availability = RefactoringAvailability.None;

            TextViewSelection selection = ea.TextView.Selection;

            if (ea.Element == null)
            {
                return;
            }

            if (!SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005))
            {
                return;
            }
            
            SourceFile fileNode = ea.Element.FileNode;

            if (fileNode == null)
            {
                return;
            }

            PageDirective pageDirective = fileNode.FindChildByElementType(LanguageElementType.PageDirective) as PageDirective;
            // Only a directive whose MasterPageFile is exactly the empty string passes; a null
            // value also returns here. A page that already names a master is not offered the
            // refactoring.
            if (pageDirective == null || pageDirective.MasterPageFile != String.Empty)
            {
                return;
            }

            LanguageElementCollection nodes = AspHelper.GetExtractionNodes(fileNode, selection);
            if (nodes == null || nodes.Count == 0)
            {
                return;
            }

            if (!AspHelper.CanExtractAspNodes(nodes))
            {
                return;
            }

            SourceRange selectionRange = selection.LogicalRange;
            // Every extraction node must lie inside the logical selection, not merely overlap it.
            if (!AspHelper.RangeContainsAllNodes(nodes, selectionRange))
            {
                return;
            }

            ea.Availability = RefactoringAvailability.Available;
        }

        /// <summary>
        /// The provider answers only for languages that AspHelper recognizes as ASP.
        /// </summary>
        private void rpECPHMaster_LanguageSupported(DevExpress.SolriNex.Core.LanguageSupportedEventArgs ea)
        {
            ea.Handled = AspHelper.IsAspLanguage(ea.LanguageID);
        }

        private string BuildContentPageCode(TextDocument document, SourceFile fileNode, TextViewSelection selection, string masterPageFileName, string contentPlaceHolderId)
        {
            return BuildContentPageCode(document, fileNode, selection, masterPageFileName, contentPlaceHolderId, false);
        }

        /// <summary>
        /// Builds a new Page directive that copies each attribute of the current one, keeping the
        /// first occurrence of a repeated name. It then adds an asp:Content element holding the
        /// selected nodes and renders both in order.
        /// </summary>
        private string BuildContentPageCode(TextDocument document, SourceFile fileNode, TextViewSelection selection, string masterPageFileName, string contentPlaceHolderId, bool preview)
        {
            if (document == null || fileNode == null || selection == null || !selection.Exists)
            {
                return string.Empty;
            }

            bool selectionExists = selection != null && selection.Exists;
            AspElementBuilder builder = new AspElementBuilder();

            // Add page directive
            PageDirective pageDirective = new PageDirective();
            pageDirective.Name = STR_AspPageDirective;

            PageDirective currentPageDirective = fileNode.FindChildByElementType(LanguageElementType.PageDirective) as PageDirective;
            // Relies on the Page directive that CheckAvailability required; the null check above
            // does not cover it.
            for (int i = 0; i < currentPageDirective.Attributes.Count; i++)
            {
                HtmlAttribute attribute = currentPageDirective.Attributes[i];
                if (pageDirective.Attributes[attribute.Name] == null)
                {
                    pageDirective.AddAttribute(attribute.Name, attribute.Value);
                }
            }

            // Set after the copy loop, so the new master file name is what the generated directive
            // carries.
            pageDirective.MasterPageFile = masterPageFileName;
            builder.AddNode(null, pageDirective);

            // Add asp:Content element
            ServerControlElement contentElement = AspHelper.CreateContentElement(contentPlaceHolderId);

            LanguageElementCollection extractionNodes = AspHelper.GetExtractionNodes(fileNode, selection);
            string extractionNodesCode = GetNodesCode(document, extractionNodes);

            if (preview)
            {
                // For example, 10 extracted lines exceed the limit of 7 and become one comment,
                // while 5 lines are shown as code.
                if (SolriNex.StrUtil.CountLines(extractionNodesCode) > STR_PreviewLineCount)
                {
                    string txt = (selectionExists) ? SelectionGoesHere : ActiveElementGoesHere;
                    Comment comment = builder.BuildComment(txt, CommentType.HTML);
                    contentElement.AddNode(comment);
                }
                else
                {
                    builder.AddSnippetCodeElement(contentElement, extractionNodesCode);
                }
            }
            else
            {
                builder.AddSnippetCodeElement(contentElement, extractionNodesCode);
            }

            // The content element goes at the top level, after the Page directive, so the
            // generated page is the directive followed by asp:Content.
            builder.AddNode(null, contentElement);

            return builder.GenerateCode();
        }
        #endregion
    }

}
