/*
 * Adds a refactoring that deletes an empty event handler together with the code that hooks it up.
 * It handles three cases: a handler with a non-empty Handles list, a handler subscribed by one
 * matching "+=" assignment, and an ASP.NET page where the hookup is an attribute in the ".aspx"
 * markup and the handler lives in the paired code-behind file. CheckAvailability runs
 * GetAvailability, which filters the active method by visibility, modifiers, body and selection
 * before it looks for a hookup. Apply wraps every edit in one multi-file compound action.
 * PreparePreview and HidePreview store the ranges to strike through and subscribe to the editor
 * paint event while a preview is shown. Refactoring stays off from the end of a solution parse
 * until after the solution is closed.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.Refactor.Core;
using EnvDTE;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using TextDocument = DevExpress.SolriNex.Core.TextDocument;
using Expression = DevExpress.SolriNex.StructuralParser.Expression;

namespace Refactor_Formatting
{
    /// <summary>
    /// Plug-in class that owns the refactoring provider and keeps state shared between the
    /// availability check, apply and preview handlers.
    /// </summary>
    public class RemoveEmptyEventHandler : StandardPlugIn
    {
        // string constants
        private const string STR_Aspx = ".aspx";

        // ZenmeRix-generated code...
        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            // The base initialization runs before the subscription, and FinalizePlugIn detaches in
            // the reverse order.
            base.InitializePlugIn();

            // Refactoring is only offered after the first SolutionParsed event sets
            // _CanStartRefactoring.
            EventNexus.SolutionParsed += EventNexus_SolutionParsed;
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            // Detaches the handler attached in InitializePlugIn so the plug-in no longer reacts to
            // parses once it is unloaded.
            EventNexus.SolutionParsed -= EventNexus_SolutionParsed;

            base.FinalizePlugIn();
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required by the Visual Studio Component Designer.
        /// NOTE: To add or remove the designer-generated objects in this
        /// ZenmeRix plug-in, you will want to hand-edit this code, as you cannot
        /// successfully add or remove the string/factory pairs from the plug-in's
        /// RequiredFactories array in the Visual Studio Component Designer.
        /// </summary>
        private RefactoringProvider rpRemoveHandler;
        /// <summary>
        /// Container that owns rpRemoveHandler, which InitializeComponent creates with this
        /// container as its owner.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Sets up the provider and wires its four events plus AfterClosingSolution; the texts set
        /// here are replaced by LoadUserInterfaceText right after.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpRemoveHandler = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpRemoveHandler)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpRemoveHandler
            // 
            this.rpRemoveHandler.ActionHintText = "$Remove Handler";
            this.rpRemoveHandler.AutoActivate = true;
            this.rpRemoveHandler.AutoUndo = false;
            this.rpRemoveHandler.Description = "$Removes active event handler.";
            this.rpRemoveHandler.ProviderName = "Remove Event Handler";
            this.rpRemoveHandler.Register = true;
            this.rpRemoveHandler.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRemoveHandler_CheckAvailability);
            this.rpRemoveHandler.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpRemoveHandler_PreparePreview);
            this.rpRemoveHandler.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpRemoveHandler_HidePreview);
            this.rpRemoveHandler.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRemoveHandler_Apply);
            // 
            // RemoveEmptyEventHandler
            // 
            this.AfterClosingSolution += new DevExpress.SolriNex.Core.DefaultHandler(this.RemoveEmptyEventHandler_AfterClosingSolution);
            ((System.ComponentModel.ISupportInitialize)(this.rpRemoveHandler)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion

        /// <summary>
        /// Builds the designer components first, because LoadUserInterfaceText writes into
        /// rpRemoveHandler and would fail on a null field.
        /// </summary>
        public RemoveEmptyEventHandler()
            : base()
        {
            // This call is required by the ZenmeRix-generated designer support
            InitializeComponent();

            LoadUserInterfaceText();
        }

        /// <summary>
        /// Replaces the designer placeholder texts with the values from the UI resource class; the
        /// code issue message is a fixed literal.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpRemoveHandler.ActionHintText = DevExpress.Refactor.Core.UI.RemoveEmptyEventHandler.ActionHintText;
            rpRemoveHandler.Description = DevExpress.Refactor.Core.UI.RemoveEmptyEventHandler.Description;
            rpRemoveHandler.DisplayName = DevExpress.Refactor.Core.UI.RemoveEmptyEventHandler.Name;
            rpRemoveHandler.CodeIssueMessage = "Empty event handler"; //$NON-NLS-1$
        }

        #region Helper Methods

        /// <summary>
        /// True for a code-behind file of a page when running on VS2005 or later. The extension is
        /// stripped once and the rest is compared without regard to case: "Page.aspx.cs" gives
        /// "page.aspx" and passes, while the markup file "Page.aspx" gives "Page" and fails.
        /// </summary>
        private bool AspxVS2005TextDocument(TextDocument document)
        {
            if (document == null)
                return false;

            // Older Visual Studio versions never take this route, so they never look at markup
            // hookups.
            if (!SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005))
                return false;

            string strName = document.Name;

            string strNameOnly = System.IO.Path.GetFileNameWithoutExtension(strName);
            return strNameOnly.ToLower().EndsWith(STR_Aspx);
        }

        /// <summary>
        /// Succeeds only when the markup file paired with this code-behind document holds a server
        /// control with an attribute whose value equals the method name.
        /// </summary>
        private bool CanRemoveEmptyAspxVS2005Handler(TextDocument document, Method method)
        {
            if (document == null || method == null)
                return false;

            // Search the markup file (*.aspx) and make sure the method name appears in the attributes.
            ServerControlElement controlElement = FindServerControlElement(document, method.Name);
            return controlElement != null;
        }

        /// <summary>
        /// Decides emptiness from parsed nodes: an empty list or a list of comments only counts as
        /// empty, and so does a body made of one throw of a newly created object whose single
        /// argument is the exact "not implemented" string. Anything else, including a throw with no
        /// argument or with two, is not empty.
        /// </summary>
        private bool MethodBodyIsEmpty(NodeList nodes)
        {
            if (nodes == null)
                return false;

            // Stays true when the list has no nodes at all, so an empty node list is treated as an
            // empty body.
            bool allComments = true;
            foreach (LanguageElement element in nodes)
            {
                if (!(element is Comment))
                {
                    allComments = false;
                    break;
                }
            }
            if (allComments)
                return true;

            if (nodes.Count != 1)
                return false;

            Throw throwStatement = nodes[0] as Throw;
            if (throwStatement == null)
                return false;

            ObjectCreationExpression instantiation = throwStatement.Expression as ObjectCreationExpression;
            if (instantiation == null)
                return false;

            ExpressionCollection parameters = instantiation.Arguments;
            if (parameters == null || parameters.Count != 1)
                return false;

            Expression parameter = parameters[0];
            if (parameter == null)
                return false;

            // The argument's Name is compared with the literal text of the string, quotes
            // included, so only that exact message in that case matches.
            if (parameter.Name == @"""The method or operation is not implemented.""")     //$NON-NLS-1$
                return true;

            return false;
        }

        /// <summary>
        /// Reads the raw text of the method's block first: a body that is blank after trimming is
        /// empty at once; otherwise the parsed nodes decide. A method with an empty block range is
        /// never treated as empty.
        /// </summary>
        private bool MethodBodyIsEmpty(Method method)
        {
            if (method == null)
                return false;

            SourceRange range = method.BlockCodeRange;
            if (range.IsEmpty)
                return false;

            TextDocument methodDocument = method.Document as TextDocument;
            if (methodDocument != null)
            {
                string body = methodDocument.GetText(range);
                // Whitespace-only text between the braces counts as empty even if the node check
                // would not be reached.
                if (SolriNex.StrUtil.IsNullOrEmpty(body.Trim()))
                    return true;
            }

            return MethodBodyIsEmpty(method.Nodes);
        }

        /// <summary>
        /// Accepts an attribute as a hookup when running on VS2005 or later, its name starts with
        /// "On" (case-sensitive), it sits in a file whose name ends with ".aspx" without regard to
        /// case, and the code-behind holds an empty event handler named by the attribute's value.
        /// </summary>
        private bool ValidASPEventAttribute(HtmlAttribute attribute)
        {
            if (attribute == null)
                return false;

            if (!SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005))
                return false;

            string strName = attribute.Name;
            if (strName == null || !strName.StartsWith(@"On")) //$NON-NLS-1$
                return false;

            // The direct cast throws if the attribute's document is not a TextDocument; the null
            // check below only covers a missing document.
            TextDocument document = (TextDocument)attribute.Document;
            if (document == null)
                return false;

            string strFileName = document.Name;
            string strFileNameWithoutDirectory = System.IO.Path.GetFileName(strFileName);

            if (!strFileNameWithoutDirectory.ToLower().EndsWith(STR_Aspx))
                return false;

            string strValue = attribute.Value;

            Method method = FindASPAttributeEventHandler((TextDocument)attribute.Document, strValue);
            return method != null;
        }

        // Make sure the selection lies within the active method,
        // unless there is no selection at all.
        private bool IsValidSelection(Method method, SourceRange selectionRange, SourcePoint caret)
        {
            if (method == null)
                return false;

            SourcePoint start = method.Range.Start;
            SourcePoint end = method.Range.End;
            SourcePoint selectionStart = selectionRange.Start;
            SourcePoint selectionEnd = selectionRange.End;

            // An empty selection or a bare caret point is always accepted.
            if ((selectionRange.IsEmpty || selectionRange.IsPoint))
                return true;

            // A selection that starts before or ends after the method's range rejects the
            // refactoring, even if it overlaps it.
            if ((selectionStart < start || selectionEnd > end))
                return false;

            return true;
        }

        /// <summary>
        /// Rejects the method if any one of the listed modifiers is set, so only plain,
        /// non-generic, non-static, non-virtual instance methods qualify.
        /// </summary>
        private bool ValidMethodAttributes(Method method)
        {
            if (method == null)
                return false;

            bool result = !method.IsAbstract
            && !method.IsActivatedGeneric
            && !method.IsAuto
            && !method.IsClassOperator
            && !method.IsConst
            && !method.IsConstructor
            && !method.IsDefault
            && !method.IsDestructor
            && !method.IsExplicit
            && !method.IsExplicitCast
            && !method.IsExplicitInterfaceMember
            && !method.IsExtern
            && !method.IsFinalizer
            && !method.IsFriend
            && !method.IsGeneric
            && !method.IsImplicitCast
            && !method.IsInline
            && !method.IsMutable
            && !method.IsNew
            && !method.IsOverloads
            && !method.IsOverride
            && !method.IsReadOnly
            && !method.IsRegister
            && !method.IsSealed
            && !method.IsStatic
            && !method.IsTypeDef
            && !method.IsUnsafe
            && !method.IsVirtual
            && !method.IsVolatile
            && !method.IsWithEvents
            && !method.IsWriteOnly;

            return result;
        }

        private bool ValidMethodVisibility(Method method)
        {
            if (method == null)
                return false;

            // Public and internal handlers are excluded, as code outside the class could still
            // refer to them.
            return (method.Visibility == MemberVisibility.Private || method.Visibility == MemberVisibility.Protected);
        }

        /// <summary>
        /// Chooses availability in a fixed order: outside a method only an ASP event attribute
        /// qualifies; inside a method, visibility, modifiers, empty body and selection are all
        /// required. Then the first hookup found wins: a non-empty Handles list, an ASPX markup
        /// attribute, or exactly one reference whose enclosing assignment is a "+=" naming this
        /// method.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            Method method = GetActiveMethod(ea.Element);
            if (method == null)
            {
                // When the caret is on a markup attribute rather than in code, availability rests
                // on the code-behind holding a matching empty handler.
                if (ea.Element is HtmlAttribute && ValidASPEventAttribute(ea.Element as HtmlAttribute))
                    return RefactoringAvailability.Available;
                else
                    return RefactoringAvailability.NotAvailable;
            }

            if (!ValidMethodVisibility(method))
                return RefactoringAvailability.NotAvailable;

            if (!ValidMethodAttributes(method))
                return RefactoringAvailability.NotAvailable;

            if (!MethodBodyIsEmpty(method))
                return RefactoringAvailability.NotAvailable;

            if (!IsValidSelection(method, ea.SelectionRange, ea.Caret))
                return RefactoringAvailability.NotAvailable;

            // Method handles list > 0?
            if (method.Handles != null && method.Handles.Count > 0)
                return RefactoringAvailability.Available;

            // Check for VS2005 ASPX code behind handlers.
            if (AspxVS2005TextDocument(ea.TextDocument) && CanRemoveEmptyAspxVS2005Handler(ea.TextDocument, method))
                return RefactoringAvailability.Available;

            // Do we have a single reference?
            LanguageElement reference = GetEventReference(method);
            // Zero references or more than one both end here, so a handler hooked up twice, or
            // also called directly, is not offered.
            if (reference == null)
                return RefactoringAvailability.NotAvailable;

            // Do we have an assignment expression?
            Assignment assignment = GetEventAssignment(reference, method.Name);
            // This call validates the assignment, unlike the unvalidated lookup used later when
            // applying.
            if (assignment == null)
                return RefactoringAvailability.NotAvailable;

            return RefactoringAvailability.Available;
        }

        // Determine if passed in element's Attributes contains passed in methodName
        private bool AttributesContainEventHookup(ServerControlElement element, string methodName)
        {
            // Matches on the attribute value alone, exact and case-sensitive; the attribute's name
            // is not consulted.
            if (element == null || SolriNex.StrUtil.IsNullOrEmpty(methodName))
                return false;

            foreach (HtmlAttribute attribute in element.Attributes)
            {
                if (attribute.Value == methodName)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Looks the file up by its name in the active solution; returns null only for a null file
        /// node.
        /// </summary>
        private ProjectItem FindProjectItem(SourceFile fileNode)
        {
            if (fileNode == null)
                return null;

            Solution solution = SolriNex.Solution.Active;
            return solution.FindProjectItem(fileNode.Name);
        }

        // Find a method handler in the code behind file for an asp attribute handler
        // This does not include the standard "Page.On..." or "SomeControl.On..." handlers because those
        // aren't method declarations.  Rather, they're method calls.
        private Method FindASPAttributeEventHandler(TextDocument document, string methodName)
        {
            // Follows markup document, then code-behind path, then parsed code-behind file, then
            // the matching method; any missing step yields null.
            if (document == null || SolriNex.StrUtil.IsNullOrEmpty(methodName))
                return null;

            // Starting here we should look for the C# file that has the method in question
            string strCodeBehindDocument = GetCodeBehindDocumentPath(document);
            if (SolriNex.StrUtil.IsNullOrEmpty(strCodeBehindDocument))
                return null;

            SourceFile codeBehindFile = GetCodeBehindSourceFile(document, strCodeBehindDocument);
            if (codeBehindFile == null)
                return null;

            return FindASPAttributeEventHandlerInFile(codeBehindFile, methodName);
        }

        // Search the whole file...
        private Method FindASPAttributeEventHandlerInFile(SourceFile codeBehindFile, string methodName)
        {
            if (codeBehindFile == null || SolriNex.StrUtil.IsNullOrEmpty(methodName))
                return null;

            return FindASPAttributeEventHandlerInFileInNodes(codeBehindFile.Nodes, methodName);
        }

        /// <summary>
        /// Depth-first search in document order; the first method matching name, event-handler
        /// shape and empty body is returned, so a non-empty handler with the same name is skipped.
        /// </summary>
        private Method FindASPAttributeEventHandlerInFileInNodes(NodeList nodes, string methodName)
        {
            if (nodes == null || nodes.Count == 0 || SolriNex.StrUtil.IsNullOrEmpty(methodName))
                return null;

            for (int i = 0; i < nodes.Count; i++)
            {
                LanguageElement element = nodes[i] as LanguageElement;

                Method method = element as Method;
                // MethodBodyIsEmpty is checked last, after the cheaper name and handler tests.
                if (method != null && method.Name == methodName && method.IsEventHandler() && MethodBodyIsEmpty(method))
                    return method;

                // Recursive call
                method = FindASPAttributeEventHandlerInFileInNodes(element.Nodes, methodName);
                if (method != null)
                    return method;
            }

            return null;
        }

        // Search the markup file for the element holding the attribute OnClick="methodName".
        private ServerControlElement FindServerControlElement(TextDocument document, string methodName)
        {
            // Mirror of FindASPAttributeEventHandler in the other direction: from the code-behind
            // document to its markup file, then to the first control holding the hookup.
            if (document == null || SolriNex.StrUtil.IsNullOrEmpty(methodName))
                return null;

            // Starting here we should look for the markup file that has the method in question
            string strMarkupDocument = GetMarkupDocumentPath(document);
            if (SolriNex.StrUtil.IsNullOrEmpty(strMarkupDocument))
                return null;

            // GetMarkupSourceFile only searches the active project, so with no active project this
            // lookup yields null.
            SourceFile markupFile = GetMarkupSourceFile(document, strMarkupDocument);
            if (markupFile == null)
                return null;

            return FindServerControlElementInFile(markupFile, methodName);
        }

        // Search the whole file...
        private ServerControlElement FindServerControlElementInFile(SourceFile markupFile, string methodName)
        {
            if (markupFile == null || SolriNex.StrUtil.IsNullOrEmpty(methodName))
                return null;

            return FindServerControlElementInNodes(markupFile.Nodes, methodName);
        }

        // Attributes or bodies can contain nested servercontrols
        private ServerControlElement FindServerControlElementInNodes(NodeList nodes, string methodName)
        {
            // Searches each element, then its child nodes, then its detail nodes, returning the
            // first match found depth-first.
            if (nodes == null || nodes.Count == 0 || SolriNex.StrUtil.IsNullOrEmpty(methodName))
                return null;

            for (int i = 0; i < nodes.Count; i++)
            {
                LanguageElement element = nodes[i] as LanguageElement;

                if (element is ServerControlElement && AttributesContainEventHookup((ServerControlElement)element, methodName))
                    return (ServerControlElement)element;

                ServerControlElement found = FindServerControlElementInNodes(element.Nodes, methodName);
                if (found != null)
                    return found;

                found = FindServerControlElementInNodes(element.DetailNodes, methodName);
                if (found != null)
                    return found;
            }

            return null;
        }

        /// <summary>
        /// Returns the element itself when it is a method, otherwise the nearest enclosing method,
        /// or null when there is none.
        /// </summary>
        private Method GetActiveMethod(LanguageElement element)
        {
            if (element == null)
                return null;

            Method method = element as Method;

            if (method == null)
                method = element.GetParent(LanguageElementType.Method) as Method;

            return method;
        }

        /// <summary>
        /// Scans every file of the active project, or of the document's own project if none is
        /// active, for the code-behind paired with this markup document; returns an empty string
        /// when nothing matches.
        /// </summary>
        private string GetCodeBehindDocumentPath(TextDocument document)
        {
            if (document == null)
                return string.Empty;

            // Figure out file name of code behind class
            string fullName = document.FullName;

            // The active project is preferred over the document's own project.
            ProjectElement project = SolriNex.Source.ActiveProject;
            if (project == null)
                project = document.ProjectElement;

            if (project == null)
                return string.Empty;

            // For each file in the project
            foreach (SourceFile file in project.AllFiles)
            {
                string filePath = file.Name;
                string fileNameWithoutDirectory = System.IO.Path.GetFileName(filePath);
                string fileNameOnly = System.IO.Path.GetFileNameWithoutExtension(filePath);

                // This matches names such as "X.aspx.cs": the name without its extension ends with
                // ".aspx", and the full name does not. Only the file paired with this markup
                // document is returned. The extension check is case-sensitive.
                if (!fileNameWithoutDirectory.EndsWith(STR_Aspx) && fileNameOnly.EndsWith(STR_Aspx) && fileNameOnly.Length < fileNameWithoutDirectory.Length
                    && string.Equals(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(filePath), fileNameOnly), fullName, StringComparison.OrdinalIgnoreCase))
                {
                    // return "C:\Projects\ShowData\DXSpellChecker.aspx.cs"
                    return filePath;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Resolves the path with the same project choice as GetCodeBehindDocumentPath, so both
        /// look in the same project.
        /// </summary>
        private SourceFile GetCodeBehindSourceFile(TextDocument document, string codeBehindDocPath)
        {
            if (document == null || SolriNex.StrUtil.IsNullOrEmpty(codeBehindDocPath))
                return null;

            ProjectElement project = SolriNex.Source.ActiveProject;
            if (project == null)
                project = document.ProjectElement;

            if (project == null)
                return null;

            return project.FindDiskFile(codeBehindDocPath);
        }

        /// <summary>
        /// Unvalidated lookup used when applying and previewing: it accepts whatever assignment
        /// encloses the reference, whatever its operator.
        /// </summary>
        private Assignment GetEventAssignment(LanguageElement reference)
        {
            return GetEventAssignment(reference, string.Empty, false);
        }

        // Find the assignment expression for event in question.  Validate that the Method name is the target of the assignment.
        // They must match!
        private Assignment GetEventAssignment(LanguageElement reference, string methodName)
        {
            return GetEventAssignment(reference, methodName, true);
        }

        /// <summary>
        /// Walks up from the reference to the nearest enclosing assignment; with validate set, the
        /// assignment must also pass ValidateAssignment for the given name.
        /// </summary>
        private Assignment GetEventAssignment(LanguageElement reference, string methodName, bool validate)
        {
            if (reference == null)
                return null;

            Assignment assignment = reference.GetParent(LanguageElementType.Assignment) as Assignment;
            if (assignment == null)
                return null;

            if (!validate)
                return assignment;

            return ValidateAssignment(assignment, methodName);
        }

        /// <summary>
        /// Picks the argument that names the handler in a delegate creation: in C# the only
        /// argument (index 0) of a one-argument call, in C++ the second (index 1) of a two-argument
        /// call. Other languages or argument counts yield null, e.g. C# with two arguments.
        /// </summary>
        private Expression GetEventNameExpression(ExpressionCollection arguments)
        {
            if (arguments == null || arguments.Count < 1)
                return null;

            int index = -1;
            if (SolriNex.Language.IsCSharp && arguments.Count == 1)
                index = 0;
            else
                if (SolriNex.Language.IsCPlusPlus && arguments.Count == 2)
                index = 1;

            if (index == -1)
                return null;

            return arguments[index];
        }

        private LanguageElement GetEventReference(Method method)
        {
            if (method == null)
                return null;

            // References are searched across the whole project that contains the method.
            ReferenceSearcher searcher = new ReferenceSearcher();
            LanguageElement project = method.Project;

            LanguageElementCollection references = searcher.FindReferences(project, method);
            // Only a single reference is usable; both zero and several give null.
            if (references == null || references.Count != 1)
                return null;

            return references[0];
        }

        /// <summary>
        /// Returns the range of the first attribute whose value equals the method name, or an empty
        /// range if none matches.
        /// </summary>
        private SourceRange GetHookupAttributeRange(ServerControlElement controlElement, string methodName)
        {
            if (controlElement == null || SolriNex.StrUtil.IsNullOrEmpty(methodName))
                return SourceRange.Empty;

            foreach (HtmlAttribute attribute in controlElement.Attributes)
            {
                if (attribute.Value == methodName)
                    return attribute.Range;
            }

            return SourceRange.Empty;
        }

        /// <summary>
        /// Strips one extension from the code-behind path: "Dir\Page.aspx.cs" becomes
        /// "Dir\Page.aspx". The file itself is not checked here.
        /// </summary>
        private string GetMarkupDocumentPath(TextDocument document)
        {
            if (document == null)
                return string.Empty;

            string strFileName = document.FullName;

            // Figure out file name of markup file
            string strPath = System.IO.Path.GetDirectoryName(strFileName);
            string strNameOnly = System.IO.Path.GetFileNameWithoutExtension(strFileName);

            return System.IO.Path.Combine(strPath, strNameOnly);
        }

        /// <summary>
        /// Unlike the code-behind lookup, this has no fallback to the document's own project.
        /// </summary>
        private SourceFile GetMarkupSourceFile(TextDocument document, string markupDocPath)
        {
            if (document == null || SolriNex.StrUtil.IsNullOrEmpty(markupDocPath))
                return null;

            ProjectElement project = SolriNex.Source.ActiveProject;
            if (project == null)
                return null;

            return project.FindDiskFile(markupDocPath);
        }

        /// <summary>
        /// Uses the full cut range of the method block; a null method gives an empty range.
        /// </summary>
        private SourceRange GetEventHandlerRemoveRange(Method method)
        {
            if (method != null)
                return method.GetFullBlockCutRange();
            else
                return SourceRange.Empty;
        }

        // Make sure a file is writable
        private void MakeFileWritableIfNeeded(string path)
        {
            FileInfo fileInfo = new FileInfo(path);
            FileAttributes attributes = fileInfo.Attributes;

            if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                fileInfo.Attributes = fileInfo.Attributes & ~FileAttributes.ReadOnly;
                // Refresh reloads the cached file information after the attribute change.
                fileInfo.Refresh();
            }
        }

        // Validate that the Assignment is "XXXX += YYYY" where YYYY is the same as method.Name
        private Assignment ValidateAssignment(Assignment assignment, string methodName)
        {
            if (assignment == null || SolriNex.StrUtil.IsNullOrEmpty(methodName))
                return null;

            if (assignment.AssignmentOperator != AssignmentOperatorType.PlusEquals)
                return null;

            Expression eventName = null;
            Expression expression = assignment.Expression;

            // For "x.Click += new EventHandler(Button1_Click)" the argument Button1_Click is
            // taken; for "x.Click += Button1_Click" the reference itself is used.
            if (expression is ObjectCreationExpression)
            {
                ObjectCreationExpression instantiation = (ObjectCreationExpression)expression;
                eventName = GetEventNameExpression(instantiation.Arguments);
            }
            else
                if (expression is ElementReferenceExpression)
                eventName = expression;

            if (eventName == null)
                return null;

            if (eventName.Name != methodName)
                return null;

            return assignment;
        }

        /// <summary>
        /// Rebuilds the control's markup without the hookup: a clone drops the first attribute
        /// whose value matches, is regenerated as text, and replaces the original element's text.
        /// </summary>
        private void ReplaceServerControlElement(TextDocument document, ServerControlElement controlElement, string methodName)
        {
            if (document == null || controlElement == null || SolriNex.StrUtil.IsNullOrEmpty(methodName))
                return;

            ServerControlElement newControlElement = (ServerControlElement)controlElement.Clone();

            foreach (HtmlAttribute attribute in newControlElement.Attributes)
            {
                if (attribute.Value == methodName)
                {
                    // The loop breaks right after removing, so the collection is not iterated
                    // further after it changes.
                    newControlElement.Attributes.Remove(attribute);     // Remove the attribute
                    break;
                }
            }

            // The range is cloned from the original element before any edit, so deleting and
            // inserting use the untouched bounds.
            SourceRange range = controlElement.Range.Clone();       // original, unchanged range of this control!

            // The generated element ends with a line terminator that is removed, so the original
            // text's following line break is not doubled.
            string code = SolriNex.StrUtil.RemoveLastLineTerminator(SolriNex.Language.GenerateElement(newControlElement));

            document.DeleteText(range);
            document.InsertText(range.Start, code);
        }

        /// <summary>
        /// Finds the markup file paired with the code-behind document and deletes the first
        /// attribute of the matching control whose value is the method name; nothing happens if no
        /// such control is found.
        /// </summary>
        private void RemoveAspxVS2005HookupAttribute(TextDocument document, Method method)
        {
            if (document == null || method == null)
                return;

            // Search the markup file (*.aspx) and try to remove attribute OnClick="methodName"
            string markupDocPath = GetMarkupDocumentPath(document);
            SourceFile markupFile = GetMarkupSourceFile(document, markupDocPath);
            ServerControlElement controlElement = FindServerControlElementInFile(markupFile, method.Name);
            if (controlElement == null)
                return;

            // Get range of attribute's text
            SourceRange range = GetHookupAttributeRange(controlElement, method.Name);

            TextDocument textDoc = (TextDocument)controlElement.Document;
            // A control with no text document lives only on disk, so the markup is opened in HTML
            // view, made writable, edited, and then invalidated so it is reparsed.
            if (textDoc == null)
            {
                // File on disk.  Load into editor.
                SolriNex.File.ActivateHtmlView(markupFile.Name);
                textDoc = SolriNex.Documents.GetTextDocument(markupFile.Name);
                if (textDoc == null)
                    return;

                MakeFileWritableIfNeeded(markupFile.Name);
                textDoc.DeleteText(range);

                markupFile.Invalidate();
            }
            else
                textDoc.DeleteText(range);
        }

        private void RemoveAssignmentFromDocument(TextDocument document, Assignment assignment)
        {
            if (document == null || assignment == null)
                return;

            SourceRange range = assignment.GetFullBlockCutRange();
            if (range.IsEmpty)
                return;

            document.DeleteText(range);
        }

        /// <summary>
        /// With no reference on an ASPX code-behind document the hookup must be the markup
        /// attribute. Otherwise the assignment that encloses the reference is removed, either from
        /// the active document or from the file holding the other part of the class.
        /// </summary>
        private void RemoveEventAssignment(TextDocument document, Method method, LanguageElement reference)
        {
            if (reference == null && AspxVS2005TextDocument(document))
            {
                RemoveAspxVS2005HookupAttribute(document, method);
                return;
            }

            if (reference == null)
                return;

            Assignment assignment = GetEventAssignment(reference);
            if (assignment == null)
                return;

            // Compares with the cached active document; any other document is treated as another
            // part of the same class.
            if (assignment.Document == this.TextDocument)
                RemoveEventAssignmentFromCurrentType(assignment);
            else
                RemoveEventAssignmentFromPartialType(assignment);
        }

        private void RemoveEventAssignmentFromCurrentType(Assignment assignment)
        {
            if (assignment == null)
                return;

            RemoveAssignmentFromDocument(this.TextDocument, assignment);
        }

        /// <summary>
        /// Edits the file through its text buffer, reusing an open buffer or opening one, and
        /// replaces the range with an empty string.
        /// </summary>
        private void RemoveEventAssignmentFromFileOnDisk(SourceFile fileNode, SourceRange range)
        {
            string filename = fileNode.Name;
            ITextBuffer textBuffer = SolriNex.TextBuffers[filename];
            if (textBuffer == null)
                textBuffer = SolriNex.TextBuffers.Open(filename);
            if (textBuffer == null)
                return;

            textBuffer.SetText(range, string.Empty);
        }

        /// <summary>
        /// When the file holding the assignment is loaded its text document is edited directly;
        /// otherwise the edit goes through a text buffer.
        /// </summary>
        private void RemoveEventAssignmentFromPartialType(Assignment assignment)
        {
            if (assignment == null)
                return;

            TextDocument document = (TextDocument)assignment.Document;
            if (document == null)
            {
                // Partial file isn't loaded so we'll need to use a temporary buffer to modify it.
                RemoveEventAssignmentFromFileOnDisk(assignment.FileNode, assignment.GetFullBlockCutRange());
                return;
            }

            RemoveAssignmentFromDocument(document, assignment);
        }

        /// <summary>
        /// Deletes from the cached active document, then releases the binding set up in
        /// ApplyRefactoring, which kept the range in step with earlier edits.
        /// </summary>
        private void RemoveEventHandler(SourceRange range)
        {
            TextDocument.DeleteText(range);
            range.RemoveBinding();
        }

        /// <summary>
        /// Works from a markup attribute: deletes the empty handler in the code-behind first, then
        /// the attribute itself from the markup.
        /// </summary>
        private void RemoveEventHandlerFromASPAttribute(TextDocument document, HtmlAttribute attribute)
        {
            if (document == null || attribute == null)
                return;

            string codeBehindDocPath = GetCodeBehindDocumentPath(document);
            SourceFile codeBehindFile = GetCodeBehindSourceFile(document, codeBehindDocPath);
            Method attributeMethod = FindASPAttributeEventHandlerInFile(codeBehindFile, attribute.Value);

            if (attributeMethod == null)
                return;

            SourceRange range = GetEventHandlerRemoveRange(attributeMethod);

            TextDocument textDoc = (TextDocument)attributeMethod.Document;
            // A handler with no text document is on disk only, so the code-behind is opened, made
            // writable, edited and invalidated for reparsing.
            if (textDoc == null)
            {
                // File on disk.  Load into editor.
                SolriNex.File.Activate(codeBehindFile.Name);
                textDoc = SolriNex.Documents.GetTextDocument(codeBehindFile.Name);
                if (textDoc == null)
                    return;

                MakeFileWritableIfNeeded(codeBehindFile.Name);
                textDoc.DeleteText(range);

                codeBehindFile.Invalidate();
            }
            else
                textDoc.DeleteText(range);

            // Remove the attribute in the markup document (the attribute pointing to the method we just removed)
            TextDocument attributeDoc = (TextDocument)attribute.Document;
            // The attribute's range is still valid here because only the code-behind file was
            // edited so far.
            attributeDoc.DeleteText(attribute.Range);
        }

        #endregion

        /// <summary>
        /// Applies all edits inside one multi-file compound action named after the refactoring, so
        /// they form a single group. The action is closed in finally even when an edit throws.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, LanguageElement active)
        {
            if (document == null || active == null)
                return;

            // The reference is looked up before any text changes; for an attribute the cast gives
            // null and so does the reference.
            LanguageElement reference = GetEventReference(active as Method);

            // The second argument is passed as true to the library call; the action spans every
            // file touched below.
            ICompoundAction compoundAction = SolriNex.TextBuffers.NewMultiFileCompoundAction(DevExpress.Refactor.Core.UI.RemoveEmptyEventHandler.Name, true);
            try
            {
                if (active is Method)
                {
                    // The subscription is removed before the method, using the reference found
                    // above; the method's range, taken before, is bound to the code to follow that edit.
                    SourceRange range = GetEventHandlerRemoveRange(active as Method);
                    range.BindToCode(document);
                    RemoveEventAssignment(document, active as Method, reference);
                    RemoveEventHandler(range);
                }
                else if (active is HtmlAttribute)
                {
                    RemoveEventHandlerFromASPAttribute(document, active as HtmlAttribute);
                }
            }
            finally
            {
                compoundAction.Close();
            }
        }

        #region Handle State

        /// <summary>
        /// Cached lazily by the TextDocument property and cleared at each availability check.
        /// </summary>
        private TextDocument _TextDocument;         // Active text document

        /// <summary>
        /// Drops the cached document so the next access reads the document that is active now.
        /// </summary>
        private void InitializeFields()
        {
            _TextDocument = null;
        }

        /// <summary>
        /// Lazy getter: the first read after InitializeFields captures the active text document and
        /// later reads reuse it, so apply uses the document seen during the availability check.
        /// </summary>
        private TextDocument TextDocument
        {
            get
            {
                if (_TextDocument == null)
                    _TextDocument = SolriNex.Documents.ActiveTextDocument;
                return _TextDocument;
            }
        }

        #endregion

        #region Refactoring Events
        /// <summary>
        /// Resets cached state first; before a solution has been parsed, availability is left
        /// untouched and the refactoring is not offered.
        /// </summary>
        private void rpRemoveHandler_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            InitializeFields();

            if (!_CanStartRefactoring)
                return;

            ea.Availability = GetAvailability(ea);
        }

        /// <summary>
        /// All decisions were made in the availability check; this only hands over the document and
        /// element.
        /// </summary>
        private void rpRemoveHandler_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            ApplyRefactoring(ea.TextDocument, ea.Element);
        }
        #endregion

        #region Determine if we're in a solution and we have settled down from a parse (to avoid parser exceptions)

        /// <summary>
        /// Opens refactoring once parsing has finished, so checks do not run against a half-parsed
        /// solution.
        /// </summary>
        private void EventNexus_SolutionParsed(object sender, EventArgs e)
        {
            _CanStartRefactoring = true;
        }

        /// <summary>
        /// Starts false, is set by SolutionParsed and cleared after the solution closes.
        /// </summary>
        private bool _CanStartRefactoring = false;
        private void RemoveEmptyEventHandler_AfterClosingSolution()
        {
            _CanStartRefactoring = false;
        }
        #endregion

        #region Preview logic

        /// <summary>
        /// Guards against subscribing the paint handler twice when previews are prepared
        /// repeatedly.
        /// </summary>
        private bool _HandlingEditorForegroundPaint = false;
        private SourceRange _MethodRange;
        /// <summary>
        /// Empty unless the subscribing assignment is in the same file as the method.
        /// </summary>
        private SourceRange _AssignmentRange;

        /// <summary>
        /// Records the method range, or the element's range when outside a method, and the
        /// assignment range, subscribes to foreground painting once, and repaints the affected
        /// areas.
        /// </summary>
        private void rpRemoveHandler_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
        {
            _AssignmentRange = SourceRange.Empty;
            _MethodRange = SourceRange.Empty;
            Method method = GetActiveMethod(ea.Element);

            if (method != null)
            {
                LanguageElement reference = GetEventReference(method);
                Assignment assignment = GetEventAssignment(reference);
                if (assignment != null)
                {
                    // Only preview assignment expression if it's in the same file (as searching will become very expensive to exclude this!)
                    if (method.FileNode != null && assignment.FileNode != null && method.FileNode.Name == assignment.FileNode.Name)
                        _AssignmentRange = assignment.Range;
                }
                _MethodRange = method.Range;
            }
            else
            {
                // For a markup attribute the whole attribute is struck through.
                _MethodRange = ea.Element.Range;
            }

            if (!_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }

            InvalidatePreviews(ea);
        }

        /// <summary>
        /// Unsubscribes once and repaints the same areas so the strike-through disappears.
        /// </summary>
        private void rpRemoveHandler_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
        {
            if (_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = false;
                // A newly created delegate removes the earlier one because delegates with the same
                // target and method compare equal.
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }
            InvalidatePreviews(ea);
        }

        /// <summary>
        /// Invalidates both stored ranges, widened by two space widths left and right and one line
        /// height above and below, so the strike-through edges are fully redrawn.
        /// </summary>
        private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
        {
            int horizontalMargin = ea.TextView.SpaceWidth * 2;
            int verticalMargin = ea.TextView.LineHeight;

            Rectangle rectangle = ea.TextView.GetRectangleFromRange(_MethodRange);
            rectangle.Inflate(horizontalMargin, verticalMargin);
            ea.TextView.Invalidate(rectangle);

            rectangle = ea.TextView.GetRectangleFromRange(_AssignmentRange);
            rectangle.Inflate(horizontalMargin, verticalMargin);
            ea.TextView.Invalidate(rectangle);
        }

        /// <summary>
        /// Paints a strike-through over each stored range that is not empty, reusing one painter
        /// that is disposed afterwards.
        /// </summary>
        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
        {
            using (StrikeThrough painter = new StrikeThrough())
            {
                painter.TextView = ea.TextView;
                painter.FillColor = RefactorColors.StrikeThrough;

                if (!_MethodRange.IsEmpty)
                {
                    painter.Range = _MethodRange;
                    painter.Paint(ea.Graphics);
                }

                if (!_AssignmentRange.IsEmpty)
                {
                    painter.Range = _AssignmentRange;
                    painter.Paint(ea.Graphics);
                }
            }
        }
        #endregion
    }
}
