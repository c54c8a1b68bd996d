/*
 * Turns an XML literal in the editor into a string resource and replaces the literal with an
 * XElement.Parse call that reads that resource. The provider's CheckAvailability event runs
 * GetAvailability, which finds the outermost XML literal at the caret, checks the selection and
 * rejects literals with code embeddings. Apply goes through ApplyRefactoring, which wraps
 * ExtractXMLLiterals in one compound action and a linked identifier group. ExtractXMLLiterals
 * writes the resx entry, runs the custom tool and rewrites the source, and SetUpLinkedIdentifiers
 * then links the new name across the resx, the designer property and the call site. The preview
 * handlers hook editor painting to mark the literal while the preview is shown, and the lazily
 * built ResourceInfo is cleared after every apply.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Xml;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.ZenmeRix.Constants;
using DevExpress.ZenmeRix.TextBuffers;
using UI = DevExpress.Refactor.Core.UI;
using ProjectItem = EnvDTE.ProjectItem;
using Property = EnvDTE.Property;

namespace Refactor_Resources
{
    public partial class ExtactXMLLiteralsToResourcePlugIn : StandardPlugIn
    {
        /// <summary>
        /// InitializeComponent must run first, because LoadUserInterfaceText writes to rpExractXML,
        /// which only exists once InitializeComponent has created it.
        /// </summary>
        public ExtactXMLLiteralsToResourcePlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        /// <summary>
        /// The refactoring provider; its CheckAvailability, PreparePreview, HidePreview and Apply
        /// events are the only entry points into this class.
        /// </summary>
        private RefactoringProvider rpExractXML;
        /// <summary>
        /// Creates and wires the provider. The hint and description texts set here are overwritten
        /// by LoadUserInterfaceText. AutoUndo is off, and ApplyRefactoring opens its own multi-file
        /// compound action instead.
        /// </summary>
        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpExractXML = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpExractXML)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

            // 
            // rpExractXML
            // 
            this.rpExractXML.ActionHintText = "$Extract XML Literals";
            this.rpExractXML.AutoActivate = true;
            this.rpExractXML.AutoUndo = false;
            this.rpExractXML.Description = "$Extracts this XML literal to a resource file.";
            this.rpExractXML.ProviderName = "Extract XML Literal to Resource";
            this.rpExractXML.Register = true;
            this.rpExractXML.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExractXML_CheckAvailability);
            this.rpExractXML.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExractXML_PreparePreview);
            this.rpExractXML.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpExractXML_HidePreview);
            this.rpExractXML.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExractXML_Apply);

            ((System.ComponentModel.ISupportInitialize)(this.rpExractXML)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        /// <summary>
        /// Also sets DisplayName, which ApplyRefactoring later uses as the name of the compound
        /// undo action.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            // Set Refactoring name and description
            this.rpExractXML.DisplayName = UI.ExtactXMLLiteralsToResource.Name;
            this.rpExractXML.Description = UI.ExtactXMLLiteralsToResource.Description;

            // Set Refactoring UI text
            this.rpExractXML.ActionHintText = UI.ExtactXMLLiteralsToResource.ActionHintText;
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();

        }

        private System.ComponentModel.IContainer components; // required for Component Designer support

        /// <summary>
        /// Returns true if the element itself or any descendant, through both Nodes and
        /// DetailNodes, is an AspCodeEmbedding; null yields false. GetAvailability uses this to
        /// refuse literals whose text is more than plain markup.
        /// </summary>
        private bool CodeEmbeddingsExist(LanguageElement element)
        {
            if (element == null)
                return false;
            if (element is AspCodeEmbedding)
                return true;
            if (CodeEmbeddingsExistInNodes(element.Nodes))
                return true;
            if (CodeEmbeddingsExistInNodes(element.DetailNodes))
                return true;
            return false;
        }

        /// <summary>
        /// Depth-first walk that stops at the first embedding found; a null list counts as none.
        /// </summary>
        private bool CodeEmbeddingsExistInNodes(NodeList nodes)
        {
            if (nodes == null)
                return false;
            for (int i = 0; i < nodes.Count; i++)
            {
                LanguageElement node = (LanguageElement)nodes[i];
                if (node is AspCodeEmbedding)
                    return true;
                if (CodeEmbeddingsExistInNodes(node.Nodes))
                    return true;
                if (CodeEmbeddingsExistInNodes(node.DetailNodes))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The XML literal at the element: the outermost XML expression or element that holds it,
        /// or the XML literal that initializes the variable at the caret.
        /// </summary>
        private LanguageElement GetActiveXMLExpresion(LanguageElement element)
        {
            // When the element is a variable declaration with an initializer, the search starts
            // from the initializer expression instead.
            InitializedVariable variable = element as InitializedVariable;
            if (variable != null)
                element = variable.Expression;
            LanguageElement result = null;
            // Climbs parents while they are XML nodes and keeps the last one, so the result is the
            // outermost literal. For example, with the caret in <b/> inside <a><b/></a>, the walk
            // stops at the parent of <a> and returns <a>. If the starting element is not XML at
            // all, the result is null.
            for (LanguageElement current = element; current is HtmlElement || current is XmlExpression; current = current.Parent)
                result = current;
            return result;
        }

        /// <summary>
        /// With a selection, it must match the literal's range exactly. Without one, the caret must
        /// lie inside the literal or on the name of the variable that the literal initializes.
        /// </summary>
        private bool IsValidSelection(LanguageElement xmlExpresion, TextViewSelection selection, SourcePoint caret)
        {
            if (xmlExpresion == null || selection == null)
                return false;
            if (selection.Exists)
                return xmlExpresion.Range == selection.LogicalRange;
            SourceRange range = xmlExpresion.Range;
            if (range.Contains(caret))
                return true;
            BaseVariable variable = xmlExpresion.Parent as BaseVariable;
            if (variable != null)
                return variable.NameRange.Contains(caret);
            return false;
        }

        /// <summary>
        /// Checks run from cheapest to most expensive, and any failure returns None: VS2005 or
        /// later, a literal at the caret, a valid selection, context, then embedded code.
        /// </summary>
        RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            if (ea == null)
                return RefactoringAvailability.None;
            if (!SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005))
                return RefactoringAvailability.None;

            // Get Active Xml Expression
            LanguageElement xmlExpresion = GetActiveXMLExpresion(ea.Element);
            if (xmlExpresion == null)
                return RefactoringAvailability.None;

            if (!IsValidSelection(xmlExpresion, ea.TextView.Selection, ea.Caret))
                return RefactoringAvailability.None;

            // A bare HtmlElement qualifies only when it sits somewhere under a property access
            // expression; an XmlExpression skips this test.
            if (xmlExpresion is HtmlElement && xmlExpresion.GetParent(LanguageElementType.PropertyAccessExpression) == null)
                return RefactoringAvailability.None;

            if (CodeEmbeddingsExist(xmlExpresion))
                return RefactoringAvailability.None;

            // The display name is set up only once every check has passed.
            MenuHelper.SetupDisplayName(ea);

            return RefactoringAvailability.Available;
        }

        /// <summary>
        /// Renders the element as source in the given language and, on request, strips one trailing
        /// line terminator so the result can sit inline.
        /// </summary>
        private string GetElementCode(LanguageElement element, string language, bool removeLineTerminator)
        {
            string result = SolriNex.Language.GenerateElement(element, language);
            if (removeLineTerminator)
                result = SolriNex.StrUtil.RemoveLastLineTerminator(result);
            return result;
        }

        /// <summary>
        /// ExtractXMLLiterals passes the multi-link wrapped name here, so the description carries
        /// the same link markup as the name.
        /// </summary>
        private string GetResourceDescription(string resName)
        {
            return resName + " description";
        }

        /// <summary>
        /// Builds the replacement text, with caret and block anchor commands around the resource
        /// name. With namespace N, class Strings and name Data1, Basic gives
        /// XElement.Parse(N.Data1) and other languages give XElement.Parse(N.Strings.Data1). Any
        /// missing input gives an empty string.
        /// </summary>
        private string GetResourceGetStringCall(ProjectItem resItem, LanguageElement xmlExpression, string resName)
        {
            if (ResourceInfo == null || resItem == null || xmlExpression == null || SolriNex.StrUtil.IsNullOrEmpty(resName))
                return string.Empty;

            resName = TextCommands.Caret + resName + TextCommands.BlockAnchor;
            string resNamespace = GetResourceNamespace(resItem);
            string resClass = Path.GetFileNameWithoutExtension(ResourceInfo.ResourceFilePath);
            string typeAccessOperator = SolriNex.Language.TypeAccessOperator;

            string xelementParse;
            if (SolriNex.Language.IsBasic)
            {
                xelementParse = string.Format("{0}{1}{2}", resNamespace, typeAccessOperator, resName);
            }
            else
            {
                xelementParse = string.Format("{0}{1}{2}{1}{3}", resNamespace, typeAccessOperator, resClass, resName);
            }

            xelementParse = string.Format("XElement{0}Parse({1})", typeAccessOperator, xelementParse);

            // A nested literal element cannot hold a plain expression, so the call is wrapped in a
            // code embedding, written out as HTML/XML without its line terminator.
            if (xmlExpression is HtmlElement && xmlExpression.Parent is HtmlElement)
            {
                AspCodeEmbedding codeEmbedding = new AspCodeEmbedding();
                codeEmbedding.Code = "= " + xelementParse;
                xelementParse = TextCommands.Caret + GetElementCode(codeEmbedding, "HTML/XML", true);
            }

            return xelementParse;
        }

        /// <summary>
        /// Starts from the resx file name and is replaced by the CustomToolNamespace property when
        /// present. For example, Strings.resx with My.Resources becomes My.Resources.Strings, while
        /// Resources.resx stays My.Resources. An empty value falls back to the file name.
        /// </summary>
        private string GetResourceNamespace(ProjectItem resItem)
        {
            string resClass = Path.GetFileNameWithoutExtension(ResourceInfo.ResourceFilePath);
            string result = resClass;

            if (resItem == null)
                return result;
            Property nsProp = resItem.Properties.Item("CustomToolNamespace");
            if (nsProp != null)
                result = nsProp.Value.ToString();
            if (result == "My.Resources" && resClass != "Resources")
                result = "My.Resources." + resClass;
            if (SolriNex.StrUtil.IsNullOrEmpty(result))
                result = resClass;
            return result;
        }

        private string GetXmlLiteralsCode(TextDocument document, LanguageElement xmlExpresion)
        {
            if (document == null || xmlExpresion == null)
                return string.Empty;
            return document.GetText(xmlExpresion.Range);
        }

        /// <summary>
        /// Detaches the node from its parent through the detail or normal node list, according to
        /// IsDetailNode. A null node or one without a parent is left alone.
        /// </summary>
        private void RemoveCodeEmbeddingFromNode(LanguageElement node)
        {
            if (node == null)
                return;
            LanguageElement parent = node.Parent;
            if (parent == null)
                return;
            if (node.IsDetailNode)
                parent.RemoveDetailNode(node);
            else
                parent.RemoveNode(node);
        }

        private void RemoveCodeEmbeddings(LanguageElement element)
        {
            RemoveCodeEmbeddingsFromNodes(element.Nodes);
            RemoveCodeEmbeddingsFromNodes(element.DetailNodes);
        }

        private void RemoveCodeEmbeddingsFromNodes(NodeList nodes)
        {
            if (nodes == null)
                return;
            for (int i = 0; i < nodes.Count; i++)
            {
                LanguageElement node = (LanguageElement)nodes[i];
                if (node is AspCodeEmbedding)
                    RemoveCodeEmbeddingFromNode(node);
                RemoveCodeEmbeddings(node);
            }
        }
        /// <summary>
        /// Created on first use and shared by GetResourceNamespace, GetResourceGetStringCall and
        /// ExtractXMLLiterals during one apply. ApplyRefactoring sets it back to null afterwards.
        /// </summary>
        private ResourceInfo _ResourceInfo = null;
        private ResourceInfo ResourceInfo
        {
            get
            {
                if (_ResourceInfo == null)
                    _ResourceInfo = new ResourceInfo();
                return _ResourceInfo;
            }
        }
        /// <summary>
        /// The range is copied before any text changes. The literal is then deleted and the call is
        /// inserted at the copy's start through a text expansion, which receives the caret and
        /// anchor commands built into the text.
        /// </summary>
        private void ModifyCallingCode(ProjectItem resItem, TextDocument document, LanguageElement xmlExpression, string resName)
        {
            if (resItem == null || document == null || xmlExpression == null || SolriNex.StrUtil.IsNullOrEmpty(resName))
                return;
            SourceRange range = xmlExpression.Range.Clone();

            string newXExpression = GetResourceGetStringCall(resItem, xmlExpression, resName);
            document.DeleteText(range);
            SolriNex.TextExpansions.Insert(document, range.Start, newXExpression, false, true);
        }

        /// <summary>
        /// Order matters here. The resx is saved and loaded, the entry is added, the custom tool
        /// runs, and only then is the source rewritten. It returns null with resName empty if the
        /// resource file or its XML cannot be obtained.
        /// </summary>
        private ProjectItem ExtractXMLLiterals(TextDocument document, LanguageElement xmlExpresion
            ,string fileName, ref FileSourceRangeCollection ranges, out string resName)
        {
            // get project
            ProjectElement project = SolriNex.Source.Active.Project;

            // get / create resource file
            ProjectItem resItem = EnvDTEHelper.GetResourceProjectItem(ResourceInfo, fileName);

            // save if in memory
            string resourcePath = EnvDTEHelper.GetResourceProjectItemFilePath(resItem);
            // An open editor for the resx is saved and closed first, so that the XmlDocument
            // loaded from disk below includes any unsaved edits.
            Document doc = SolriNex.Documents[resourcePath];
            if (doc != null)
            {
                doc.Save();
                doc.Close(EnvDTE.vsSaveChanges.vsSaveChangesYes);
            }

            // resName is an out parameter and must be assigned before the early returns below.
            resName = string.Empty;
            // get resource SourceFile
            SourceFile resFile = EnvDTEHelper.GetResourceSourceFile(ResourceInfo);
            if (resFile == null)
            {
                Log.SendErrorWithStackTrace("Can't find resource file.");
                return null;
            }

            XmlDocument resXml = ResXHelper.LoadResourceXmlDocument(ResourceInfo.ResourceFilePath);
            if (resXml == null)
            {
                Log.SendErrorWithStackTrace("Can't obtain XmlDocument for resource file.");
                return null;
            }
            resName = ResXHelper.GetResourceName(resXml, xmlExpresion);
            // The name is wrapped for multi-linking, so the resx entry can later join the linked
            // identifier set; ranges receives the spots where it was written.
            string caretResName = TextCommands.MultiLink(resName);
            string xmlLiterals = GetXmlLiteralsCode(document, xmlExpresion);
            string description = GetResourceDescription(caretResName);
            ranges = ResXHelper.AddStringResource(resItem, resFile, resXml, caretResName, xmlLiterals, description);
            EnvDTEHelper.RunCustomTool(resItem);
            ModifyCallingCode(resItem, document, xmlExpresion, resName);

            _ProjectItemRef = new WeakReference(resItem);
            // The custom tool runs again after the calling code has been rewritten.
            EnvDTEHelper.RunCustomTool(resItem);

            // The generated designer file is invalidated so that SetLIDsInDesigner sees the new
            // property when it re-parses.
            SourceFile designerFile = project.FindDiskFile(EnvDTEHelper.GetDesignerFilePath(ResourceInfo.ResourceFilePath));
            if (designerFile != null)
                designerFile.Invalidate();
            return resItem;
        }

        private void ExtractXMLLiteralsToResource(TextDocument document, LanguageElement active, string fileName)
        {
            string resName = string.Empty;
            FileSourceRangeCollection ranges = null;
            ProjectItem resItem = ExtractXMLLiterals(document, active, fileName, ref ranges, out resName);
            SetUpLinkedIdentifiers(resItem, ranges, resName);
        }

        /// <summary>
        /// Does nothing when extraction failed. Designer ranges are added only if all three were
        /// found, and otherwise only the resx ranges are linked.
        /// </summary>
        private void SetUpLinkedIdentifiers(ProjectItem resProjectItem, FileSourceRangeCollection ranges, string resName)
        {
            if (resProjectItem == null || ranges == null || string.IsNullOrEmpty(resName))
                return;

            FileSourceRangeCollection designerRanges = SetLIDsInDesigner(resName);
            if (designerRanges != null)
                ranges.AddRange(designerRanges);
            
            ResXHelper.SetupLinkedIdentifiers(ranges);

            ResXHelper.SelectActiveLinkedIdentifier();
        }

        /// <summary>
        /// Re-parses so that the active element reflects the inserted call. It then gathers the
        /// generated resource property, the name expression inside it and the active element. If
        /// any of these is missing, it returns null.
        /// </summary>
        private FileSourceRangeCollection SetLIDsInDesigner(string resName)
        {
            SolriNex.Source.ParseIfTextChanged();
            LanguageElement activePropLike = SolriNex.Source.Active;
            IPropertyElement resProp = ResXHelper.GetResProperty(activePropLike);
            if (resProp == null)
                return null;
            IElement resKeyExpresion = ResXHelper.GetResNameExpression(resProp, resName);
            if (resKeyExpresion == null)
                return null;
            FileSourceRange resPropRange = ResXHelper.GetFileSourceRange(resProp);
            FileSourceRange modelPropRange = ResXHelper.GetFileSourceRange(resKeyExpresion, true);
            FileSourceRange propLikeRange = ResXHelper.GetFileSourceRange(activePropLike);
            if (modelPropRange == null || propLikeRange == null || resPropRange == null)
                return null;

            FileSourceRangeCollection result = new FileSourceRangeCollection();
            result.Add(resPropRange);
            result.Add(modelPropRange);
            result.Add(propLikeRange);
            return result;
        }

        /// <summary>
        /// All edits to source, resx and designer go into one undo step. The finally block closes
        /// the linked identifier group, then the compound action, and drops ResourceInfo even if
        /// extraction throws.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, LanguageElement xmlExpresion, string fileName)
        {
            if (document == null)
            {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }

            if (xmlExpresion == null)
            {
                Log.SendErrorWithStackTrace("Active XmlExpression is null.");
                return;
            }

            ICompoundAction ca = SolriNex.TextBuffers.NewMultiFileCompoundAction(rpExractXML.DisplayName, true);
            IMultiLidContainerGroup mlidGroup = SolriNex.LinkedIdentifiers.OpenMultiLidContainerGroup();
            try
            {
                ExtractXMLLiteralsToResource(document, xmlExpresion, fileName);
            }
            finally
            {
                mlidGroup.Close();
                ca.Close();
                _ResourceInfo = null;
            }
        }

        #region Event Handlers
        private void rpExractXML_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Availability = GetAvailability(ea);
        }

        private void rpExractXML_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            // The target resx is chosen by the submenu item the user picked. The literal is then
            // found again from the element, as in availability checking.
            string fileName = MenuHelper.GetTargetResourceFileName(ea.SelectedSubMenuItem);
            LanguageElement xmlExpresion = GetActiveXMLExpresion(ea.Element);
            ApplyRefactoring(ea.TextDocument, xmlExpresion, fileName);
        }

        /// <summary>
        /// Preview state: whether the paint handler is attached, and the literal range to mark. An
        /// empty range means nothing is painted.
        /// </summary>
        private bool _HandlingEditorForegroundPaint = false;
        private CodePreviewWindow _CodePreviewWindow;
        private SourceRange _PreviewRange;
        /// <summary>
        /// The flag ensures the paint handler is attached only once, however many times a preview
        /// is prepared.
        /// </summary>
        private void rpExractXML_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
        {
            LanguageElement xmlExpresion = GetActiveXMLExpresion(ea.Element);
            if (xmlExpresion == null)
                return;

            _PreviewRange = xmlExpresion.Range.Clone();

            if (!_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }

            InvalidatePreviews(ea);
        }

        /// <summary>
        /// Removing with a new delegate instance works because delegates with the same target and
        /// method compare equal.
        /// </summary>
        private void rpExractXML_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
        {
            if (_CodePreviewWindow != null)
            {
                _CodePreviewWindow.HidePreview();
                _CodePreviewWindow = null;
            }

            if (_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }

            InvalidatePreviews(ea);
            // The range is cleared only after invalidation, so that the repaint covers the old
            // area and the paint handler then draws nothing.
            _PreviewRange = SourceRange.Empty;
        }

        /// <summary>
        /// Grows the rectangle by two space widths on the left and right and by one line height
        /// above and below. With a space width of 7 and a line height of 16, a 100x20 area becomes
        /// 128x52.
        /// </summary>
        private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
        {
            if (ea.TextView == null || _PreviewRange == SourceRange.Empty)
                return;

            Rectangle r = ea.TextView.GetRectangleFromRange(_PreviewRange);
            int spaceWidth = ea.TextView.SpaceWidth * 2; // Arbitrary (have to invalidate more than just the range)
            int lineHeight = ea.TextView.LineHeight; // Arbitrary (have to invalidate more than just the range)
            r.Inflate(spaceWidth, lineHeight);
            ea.TextView.Invalidate(r);
        }

        /// <summary>
        /// Draws an insert marker at the top of the literal and strikes through its whole range,
        /// showing that the literal will be replaced.
        /// </summary>
        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
        {
            if (_PreviewRange == SourceRange.Empty)
                return;

            using (InsertSymbol helper = new InsertSymbol())
            {
                helper.TextView = ea.TextView;
                helper.FillColor = RefactorColors.InsertSymbol;
                helper.Point = _PreviewRange.Top;
                helper.Paint(ea.Graphics);
            }
            using (StrikeThrough helper = new StrikeThrough())
            {
                helper.TextView = ea.TextView;
                helper.FillColor = RefactorColors.StrikeThrough;
                helper.Range = _PreviewRange;
                helper.Paint(ea.Graphics);
            }

        }

        #endregion

        WeakReference _ProjectItemRef;
    }
}
