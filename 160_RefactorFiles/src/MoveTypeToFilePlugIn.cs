/*
 * Offers a refactoring that moves a type declaration out of its source file into a new file named
 * after the type, adds that file to the type's project and deletes the declaration from the
 * original document. Each availability check clears the shared range list and then tests whether
 * the caret or selection is on a type. Applying the refactoring builds a base file name, writes
 * the new file and registers it with the project. It then removes every range that
 * GenerateTypeCode recorded in that list, so the text is copied before it is deleted. All edits
 * are grouped under one parent undo unit.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.UI;
using DevExpress.Refactor.Diagnostics;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Interop.OLE.Helpers;

namespace Refactor_Files
{
    /// <summary>
    /// Plug-in that owns one refactoring provider; the designer code creates the provider and wires
    /// its availability and apply handlers.
    /// </summary>
    public class MoveTypeToFilePlugIn : StandardPlugIn
    {
        public MoveTypeToFilePlugIn()
        {
            // InitializeComponent must run first because it creates rpMoveType;
            // LoadUserInterfaceText writes to that field and would fail on a null provider
            // otherwise.
            InitializeComponent();
            LoadUserInterfaceText();
        }

        #region Fields
        /// <summary>
        /// The refactoring provider created in InitializeComponent, whose CheckAvailability and
        /// Apply events drive this class.
        /// </summary>
        RefactoringProvider rpMoveType;
        private System.ComponentModel.IContainer components;
        #endregion

        /// <summary>
        /// Replaces the display name, description and action hint that the designer code set with
        /// values from the UI text class, and sets the code issue message.
        /// </summary>
        public void LoadUserInterfaceText() {
            rpMoveType.DisplayName = DevExpress.Refactor.Core.UI.MoveTypeToFile.Name;
            rpMoveType.Description = DevExpress.Refactor.Core.UI.MoveTypeToFile.Description;
            rpMoveType.ActionHintText = DevExpress.Refactor.Core.UI.MoveTypeToFile.ActionHintText;
            rpMoveType.CodeIssueMessage = "Type can be moved to separate file";
        }
        /// <summary>
        /// Source ranges cut from the original document. GenerateTypeCode fills this list,
        /// RemoveTypeFromDocument deletes each range in it, and InitializeFields clears it on every
        /// availability check.
        /// </summary>
        private SourceRangeCollection _TypeRanges;

        #region InitializePlugIn/FinalizePlugIn
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #endregion

        #region Component Designer Generated Code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.rpMoveType = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpMoveType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpMoveType
            // 
            this.rpMoveType.ActionHintText = "$Move Type to File";
            this.rpMoveType.AutoActivate = true;
            this.rpMoveType.AutoUndo = false;
            this.rpMoveType.Description = "$Moves this type declaration to a separate file with the same \r\nname as the class.";
            this.rpMoveType.ProviderName = "Move Type to File";
            this.rpMoveType.Register = true;
            this.rpMoveType.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpMoveType_CheckAvailability);
            this.rpMoveType.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpMoveType_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpMoveType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

        #region Private Methods
        /// <summary>
        /// Returns Available only if four checks pass in order: the event args are present, the
        /// element is a type, the selection or caret is valid for that type's language element, and
        /// the content check accepts this provider for the type. Any other case returns None.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            if (ea == null)
                return RefactoringAvailability.None;
            ITypeElement type = ea.Element as ITypeElement;
            if (type == null)
                return RefactoringAvailability.None;
            AccessSpecifiedElement typeElement = type.ToLanguageElement() as AccessSpecifiedElement;
            if (!TypeUtils.IsValidSelection(typeElement, ea.SelectionRange, ea.Caret))
                return RefactoringAvailability.None;

            if (SolriNex.Content.IsAvailable(rpMoveType, type))
                return RefactoringAvailability.Available;

            return RefactoringAvailability.None;
        }
        /// <summary>
        /// Registers the file with the solution under the project's name; a null project is logged
        /// and ignored.
        /// </summary>
        private void AddFileToProject(ProjectElement project, string filePath)
        {
            if (project == null) {
                Log.SendErrorWithStackTrace("Cannot add file because \"project\" is null.");
                return;
            }
            SolriNex.Solution.AddFileToProject(project.Name, filePath);
        }
        /// <summary>
        /// Returns the full path that the project builds for the base name, or an empty string
        /// after logging if the project, its file path or the base name is missing.
        /// </summary>
        private string BuildFilePath(ProjectElement project, string baseFileName)
        {
            if (project == null) {
                Log.SendErrorWithStackTrace("Could not get file path because \"project\" is null.");
                return string.Empty;
            }
            if (SolriNex.StrUtil.IsNullOrEmpty(project.FilePath)) {
                Log.SendErrorWithStackTrace("Could not get file path because \"project.FilePath\" is null or empty.");
                return string.Empty;
            }
            if (SolriNex.StrUtil.IsNullOrEmpty(baseFileName)) {
                Log.SendErrorWithStackTrace("Could not get file path because \"baseFileName\" is null or empty.");
                return string.Empty;
            }
            return project.BuildFilePath(baseFileName);
        }
        /// <summary>
        /// Gives the type's folder relative to the project folder, joined with the type name. For
        /// example, with the type's file in P\Models\Sub and the project file in P, the prefix P\
        /// is removed, giving Models\Sub\Customer for a type named Customer. Returns an empty
        /// string if the type, its file or its project is null.
        /// </summary>
        private string GetFilePathInProject(AccessSpecifiedElement type)
        {
            if (type == null || type.FileNode == null || type.Project == null)
                return string.Empty;
            string typeDir = Path.GetDirectoryName(type.FileNode.FilePath);
            string projectDir = Path.GetDirectoryName(type.Project.FilePath);
            string filePath = typeDir.Replace(projectDir + "\\", string.Empty);
            return Path.Combine(filePath, type.Name);
        }
        /// <summary>
        /// Picks a base file name for the new file, or an empty string after logging if the type,
        /// its project or its file node is missing. A type whose file sits in the project folder
        /// gets just its name; otherwise it keeps its relative folder. Web sites are then routed
        /// into App_Code, and the project makes the result unique.
        /// </summary>
        private string CreateNewBaseNameForType(AccessSpecifiedElement type)
        {
            if (type == null) {
                Log.SendErrorWithStackTrace("Could not get a new base file name because \"type\" is null.");
                return string.Empty;
            }
            ProjectElement project = type.Project;
            if (project == null) {
                Log.SendErrorWithStackTrace("Could not get a new base file name because \"type.Project\" is null.");
                return string.Empty;
            }
            if (type.FileNode == null) {
                Log.SendErrorWithStackTrace("Could not get a new base file name because \"type.FileNode\" is null.");
                return string.Empty;
            }

            string typeDir = Path.GetDirectoryName(type.FileNode.FilePath);
            string projectDir = Path.GetDirectoryName(project.FilePath);

            string baseFileName;
            if (typeDir == projectDir)
                baseFileName = type.Name;
            else
                baseFileName = this.GetFilePathInProject(type);
            baseFileName = ValidateAppCodeFolderForWebSites(type, project, projectDir, baseFileName);
            return this.GenerateUniqueBaseFileName(project, baseFileName);
        }
        /// <summary>
        /// Delegates to the project to avoid clashing with existing names; returns an empty string
        /// if the project or base name is missing.
        /// </summary>
        private string GenerateUniqueBaseFileName(ProjectElement project, string baseFileName)
        {
            if (project == null) {
                Log.SendErrorWithStackTrace("Could not get unique base file name because \"project\" is null.");
                return string.Empty;
            }
            if (SolriNex.StrUtil.IsNullOrEmpty(baseFileName)) {
                Log.SendErrorWithStackTrace("Could not get a unique base file name because \"baseFileName\" is null or empty.");
                return string.Empty;
            }
            return  project.GenerateUniqueBaseFileName(baseFileName);
        }
        /// <summary>
        /// Reports whether the project already holds the base file name. Missing inputs are logged
        /// and give NotFound.
        /// </summary>
        private SearchResult SearchProjectForBaseFileName(ProjectElement project, string baseFileName)
        {
            if (project == null) {
                Log.SendErrorWithStackTrace("Could not search project disk files because \"project\" is null.");
                return SearchResult.NotFound;
            }
            if (project.AllFiles == null) {
                Log.SendErrorWithStackTrace("Could not search project disk files because \"project.DiskFiles\" is null.");
                return SearchResult.NotFound;
            }
            if (SolriNex.StrUtil.IsNullOrEmpty(baseFileName)) {
                Log.SendErrorWithStackTrace("Could not search project disk files because \"baseFileName\" is null or empty.");
                return SearchResult.NotFound;
            }
            if (project.SearchProjectForBaseFileName(baseFileName))
                return SearchResult.Found;
            return SearchResult.NotFound;
        }
        /// <summary>
        /// Two-valued result of SearchProjectForBaseFileName.
        /// </summary>
        private enum SearchResult { Found, NotFound };

        /// <summary>
        /// For web site projects, makes sure the base name lies under an App_Code folder; other
        /// projects get the name back unchanged. The third argument is the project's folder, not
        /// its file path.
        /// </summary>
        private static string ValidateAppCodeFolderForWebSites(AccessSpecifiedElement type, ProjectElement typeProject, string projectFilePath, string baseFileName) {
            if (!typeProject.IsWebSite) return baseFileName;
            // A name counts as inside App_Code if any segment between directory separators is
            // exactly App_Code.
            string[] fileNameSegments = baseFileName.Split(Path.DirectorySeparatorChar);
            bool appCodeContains = false;
            foreach (string fileNameSegment in fileNameSegments) {
                if (fileNameSegment == "App_Code") {
                    appCodeContains = true;
                    break;
                }
            }
            if (!appCodeContains) {
                string typeName = type.Name;
                // Example: base name Models\Customer for type Customer becomes Models\, then
                // Models\App_Code, and finally Models\App_Code\Customer. A name that does not end
                // with the type name is left unchanged.
                if (baseFileName.EndsWith(typeName)) {
                    baseFileName = baseFileName.Substring(0, baseFileName.Length - typeName.Length);
                    baseFileName = Path.Combine(baseFileName, "App_Code");
                    string physicalAppCodeFolderPath = Path.Combine(projectFilePath, baseFileName);
                    // The folder is created on disk at once, so a CreatedDirectoryUndoUnit is
                    // pushed to let undo remove it.
                    if (!Directory.Exists(physicalAppCodeFolderPath)) {
                        Directory.CreateDirectory(physicalAppCodeFolderPath);
                        var createUndoUnit = new CreatedDirectoryUndoUnit(physicalAppCodeFolderPath);
                        SolriNex.UndoStack.Add(createUndoUnit);
                    }
                    baseFileName = Path.Combine(baseFileName, typeName);                    
                }
            }
            return baseFileName;
        }
        /// <summary>
        /// Assembles the new file text in a fixed order: option statements, include directives,
        /// file-level namespace references, then the type wrapped in its namespaces. A trailing
        /// CRLF leaves a blank line after each non-empty header block.
        /// </summary>
        private string GenerateNewFileCode(AccessSpecifiedElement type, TextDocument document)
        {
            string optionstatements = this.GenerateVBOptionStatements(type);
            string includeCode = this.GenerateIncludeDirectivesCode(document);
            if (!SolriNex.StrUtil.IsNullOrEmpty(includeCode))
                includeCode += "\r\n";
            Namespace typeNamespace = type.GetNamespace();
            string namespaceReferencesCode = this.GenerateNamespaceReferencesCode(document, typeNamespace);
            if (!SolriNex.StrUtil.IsNullOrEmpty(namespaceReferencesCode))
                namespaceReferencesCode += "\r\n";
            string typeCode = this.GenerateTypeCode(document, type);
            return optionstatements + includeCode + namespaceReferencesCode + typeCode;
        }
        /// <summary>
        /// Concatenates the generated text of each include directive found under the source file's
        /// compiler directive root. Any other directive is skipped, and a missing document, file or
        /// root gives an empty string.
        /// </summary>
        private string GenerateIncludeDirectivesCode(TextDocument document)
        {
            string code = string.Empty;
            if (document == null)
                return code;
            SourceFile source = document.FileNode;
            if (source == null)
                return code;
            CompilerDirective includes = source.CompilerDirectiveRootNode;
            if (includes != null) {
                foreach (LanguageElement element in includes.Nodes) {
                    IncludeDirective includeDirective = element as IncludeDirective;
                    if (includeDirective != null) {
                        code += SolriNex.Language.GenerateElement(includeDirective);
                    }
                }
            }
            return code;
        }
        /// <summary>
        /// Copies the text of each namespace reference that sits directly under the source file,
        /// one per line. A reference whose name equals the type's own namespace is skipped, so the
        /// new file does not import the namespace it declares.
        /// </summary>
        private string GenerateNamespaceReferencesCode(TextDocument document, Namespace typeNamespace)
        {
            if (document == null) {
                Log.SendErrorWithStackTrace("Could not generate namespace references code because \"document\" is null.");
                return string.Empty;
            }
            SourceFile source = document.FileNode;
            if (source == null) {
                Log.SendErrorWithStackTrace("Could not generate namespace references code because \"document.FileNode\" is null.");
                return string.Empty;
            }
            StringBuilder generatedCode = new StringBuilder();
            for (int i = 0; i < source.NodeCount; i++) {
                NamespaceReference namespaceReference = source.Nodes[i] as NamespaceReference;
                if (namespaceReference != null) {
                    if (typeNamespace != null && typeNamespace.Name == namespaceReference.Name)
                        continue;
                    generatedCode.Append(document.GetText(namespaceReference.Range) + "\r\n");
                }
            }
            return generatedCode.ToString();
        }
        /// <summary>
        /// Generates text for each option statement at the top level of the type's file, working
        /// from a clone of each statement rather than the original node.
        /// </summary>
        private string GenerateVBOptionStatements(AccessSpecifiedElement type)
        {
            string code = string.Empty;
            if (type == null)
                return code;
            SourceFile file = type.FileNode;
            if (file == null)
                return code;
            foreach (LanguageElement element in file.Nodes) {
                if (!(element is OptionStatement))
                    continue;
                OptionStatement statement = element.Clone() as OptionStatement;
                code += SolriNex.Language.GenerateElement(statement);
            }
            return code;
        }
        /// <summary>
        /// Adds each namespace reference declared directly inside parentNamespace to newNamespace;
        /// nested elements of other kinds are not copied.
        /// </summary>
        private void AddNamespaceReferences(Namespace newNamespace, Namespace parentNamespace)
        {
            if (newNamespace == null || parentNamespace == null)
                return;
            for (int i = 0; i < parentNamespace.NodeCount; i++) {
                NamespaceReference namespaceReference = parentNamespace.Nodes[i] as NamespaceReference;
                if (namespaceReference != null) {
                    newNamespace.AddNode(namespaceReference);
                }
            }
        }
        /// <summary>
        /// Rebuilds the full namespace nesting around the type code, from the inside out. For a
        /// type in B nested in A, it first builds namespace B holding B's references and the type
        /// snippet. Then it wraps a clone of that in namespace A with A's references and stops when
        /// no parent namespace remains. parentNamespace must not be null; the only caller checks
        /// it.
        /// </summary>
        private string AddParentNamespacesToTypeCode(string typeCode, Namespace parentNamespace)
        {
            if (SolriNex.StrUtil.IsNullOrEmpty(typeCode)) {
                Log.SendErrorWithStackTrace("Cannot add namespaces to type code because \"typeCode\" is null or empty.");
                return string.Empty;
            }
            Namespace clone;
            Namespace parent = parentNamespace.Parent as Namespace;
            Namespace newNamespace = new Namespace(parentNamespace.Name);
            this.AddNamespaceReferences(newNamespace, parentNamespace);
            // An empty trim array makes TrimStart remove leading whitespace, so the snippet starts
            // at its first code character.
            newNamespace.AddNode(new SnippetCodeElement(typeCode.TrimStart(new char[0])));
            while (parent != null) {
                clone = (Namespace)newNamespace.Clone();
                newNamespace = new Namespace(parent.Name);
                this.AddNamespaceReferences(newNamespace, parent);
                newNamespace.AddNode(clone);
                parent = parent.Parent as Namespace;
            }
            return SolriNex.Language.GenerateElement(newNamespace);
        }
        /// <summary>
        /// Returns the source text to move and records each range it copies in _TypeRanges for
        /// later deletion. The list is recreated here on each call.
        /// </summary>
        private string GenerateTypeCode(TextDocument document, AccessSpecifiedElement type)
        {
            if (document == null)
            {
                Log.SendErrorWithStackTrace("Cannot generate type code because \"document\" is null.");
                return string.Empty;
            }
            if (type == null)
            {
                Log.SendErrorWithStackTrace("Cannot generate type code because \"type\" is null.");
                return string.Empty;
            }

            this._TypeRanges = new SourceRangeCollection();
            TemplateModifier templateModifier = type.Parent as TemplateModifier;
            string actualTypeCode = string.Empty;
            // A templated type is cut together with its template modifier.
            if (templateModifier != null)
            {
                SourceRange templateRange = templateModifier.GetFullBlockCutRange();
                this._TypeRanges.Add(templateRange);
                actualTypeCode = document.GetText(templateRange);

                // Method definitions outside the type body are moved too, found through references
                // to the type. A reference counts if it is in or under a method whose own template
                // modifier has exactly one parameter, named like the type's single template
                // parameter.
                ReferenceSearcher searcher = new ReferenceSearcher();
                LanguageElementCollection references = searcher.FindReferences(type.Solution, type);
                if (references != null && references.Count > 0)
                {
                    foreach (LanguageElement element in references)
                    {
                        Method method = element as Method;
                        if (method == null)
                        {
                            method = element.GetParent(LanguageElementType.Method) as Method;
                        }
                        if (method != null)
                        {
                            TemplateModifier mt = method.Parent as TemplateModifier;
                            if (mt != null)
                            {
                                int paramsCount = templateModifier.Parameters.Count;
                                if (paramsCount == mt.Parameters.Count
                                    && paramsCount == 1
                                    && mt.Parameters[0].Name == templateModifier.Parameters[0].Name)
                                {
                                    SourceRange range = mt.GetFullBlockCutRange();
                                    this._TypeRanges.Add(range);
                                    actualTypeCode += document.GetText(range);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Non-templated type: a single range covering the type's full block.
                SourceRange typeRange = type.GetFullBlockCutRange();
                this._TypeRanges.Add(typeRange);
                actualTypeCode = document.GetText(typeRange);
            }
            Namespace parentNamespace = type.GetNamespace();
            if (parentNamespace != null)
            {
                actualTypeCode = this.AddParentNamespacesToTypeCode(actualTypeCode, parentNamespace);
            }
            return actualTypeCode;
        }
        /// <summary>
        /// Writes the generated code to the path built from the base name and returns that path, or
        /// an empty string on any failure. The out parameter is set first so that every early
        /// return assigns it.
        /// </summary>
        private string CreateNewFile(TextDocument document, AccessSpecifiedElement type, string baseFileName, out string code)
        {
            code = string.Empty;
            if (document == null) {
                Log.SendErrorWithStackTrace("Cannot create new file because \"document\" is null.");
                return string.Empty;
            }
            if (type == null) {
                Log.SendErrorWithStackTrace("Cannot create new file because \"type\" is null.");
                return string.Empty;
            }
            if (SolriNex.StrUtil.IsNullOrEmpty(baseFileName)) {
                Log.SendErrorWithStackTrace("Cannot create new file because \"baseFileName\" is null or empty.");
                return string.Empty;
            }
            code = this.GenerateNewFileCode(type, document);
            string filePath = this.BuildFilePath(type.Project, baseFileName);
            // Write failures are logged but not rethrown; an empty path is returned so that the
            // later steps do not run.
            try {
                // If BuildFilePath returned an empty string, the StreamWriter constructor throws,
                // and the catch below turns that into an empty result.
                using (StreamWriter writer = new StreamWriter(filePath)) {
                    writer.Write(code);
                    writer.Flush();
                }
            } catch (Exception excp) {
                Log.SendException("Exception raised while creating new file.", excp);
                return string.Empty;
            }
            return filePath;
        }
        /// <summary>
        /// Deletes the moved text from the original document, drops an info marker where the type
        /// was, and removes the blank lines left behind. It depends on _TypeRanges having been
        /// filled by GenerateTypeCode during CreateNewFile.
        /// </summary>
        private void RemoveTypeFromDocument(AccessSpecifiedElement type, TextDocument document)
        {
            if (type == null) {
                Log.SendErrorWithStackTrace("Cannot remove old type because \"type\" is null.");
                return;
            }
            if (document == null) {
                Log.SendErrorWithStackTrace("Cannot remove old type because \"document\" is null.");
                return;
            }
            // The line where the type itself starts is saved before any deletion; blank-line
            // cleanup begins there.
            SourcePoint typeFullBlockCutStart = type.Range.Start;
            int startLine = typeFullBlockCutStart.Line;

            LanguageElement typeParent = type.Parent;
            SourceRange range;
            if (typeParent is TemplateModifier) {
                range = typeParent.GetFullBlockCutRange();
            } else {
                range = type.GetFullBlockCutRange();
            }
            // Binding the range lets it track the edits below, so the marker lands at the adjusted
            // start. The finally block removes the binding even if a deletion fails.
            range.BindToCode(document);
            try {
                // Ranges are deleted from last to first so that removing one does not shift the
                // positions of those not yet deleted.
                this._TypeRanges.SortReverse();
                foreach (SourceRange currentRange in this._TypeRanges) {
                    document.DeleteText(currentRange);
                }
                SolriNex.Markers.Drop(document, range.Start, MarkerStyle.Info, 0, false, true);
                // Deletes consecutive empty or whitespace-only lines from the saved start line
                // onward, stopping at the first line with text or at the end of the document.
                while (startLine <= document.LineCount && SolriNex.StrUtil.IsNullOrEmpty(document.GetLine(startLine).Trim())) {
                    document.DeleteLine(startLine);
                }
            } finally {
                range.RemoveBinding();
            }
        }
        /// <summary>
        /// Opens the file in the editor, formats it and saves it. Returns null if the path is empty
        /// or the opened document is not a text document.
        /// </summary>
        private TextDocument ActivateFile(string filePath)
        {
            if (SolriNex.StrUtil.IsNullOrEmpty(filePath)) {
                Log.SendErrorWithStackTrace("Cannot activate file because \"filePath\" is null or empty.");
                return null;
            }
            TextDocument document = SolriNex.File.Activate(filePath) as TextDocument;
            if (document == null)
                return null;
            document.Format();
            document.Save();
            return document;
        }
        /// <summary>
        /// Invalidates the cached code issues for the edited document when the issues service
        /// exists and can check that document.
        /// </summary>
        private void UpdateCodeIssuesIfNeeded(TextDocument document)
        {
            if (document == null)
                return;
            if (SolriNex.Issues != null && SolriNex.Issues.CanCheckCodeIssues(document)) {
                SolriNex.Issues.InvalidateCache(document);
            }
        }
        /// <summary>
        /// Looks up the refactoring provider registered under the OptimizeReferences name and runs
        /// it only if it reports itself available.
        /// </summary>
        private void OptimizeReferences()
        {
            RefactoringProviderBase provider = SolriNex.Refactoring.Get(DevExpress.Refactor.Core.UI.OptimizeReferences.Name);
            if (provider == null)
                return;
            if (provider.GetAvailability() == RefactoringAvailability.Available) {
                provider.Execute();
            }
        }
        /// <summary>
        /// Performs the move inside one parent undo unit. The steps run in order: write the file,
        /// record its creation, add it to the project, record that, and delete the type from the
        /// document. A failed file write returns early, but the finally block still commits the
        /// parent unit.
        /// </summary>
        private void MoveTypeToFile(AccessSpecifiedElement type, TextDocument document, string baseFileName)
        {
            if (document == null) {
                Log.SendErrorWithStackTrace("Cannot move type to file because \"document\" is null.");
                return;
            }
            if (type == null) {
                Log.SendErrorWithStackTrace("Cannot move type to file because \"type\" is null.");
                return;
            }
            if (type.Project == null) {
                Log.SendErrorWithStackTrace("Cannot move type to file because \"type.Project\" is null.");
                return;
            }
            if (SolriNex.StrUtil.IsNullOrEmpty(baseFileName)) {
                Log.SendErrorWithStackTrace("Cannot move type to file because \"baseFileName\" is null or empty.");
                return;
            }
            string newFilePath = null;
            CreatedFileUndoUnit createdNewFileUndoUnit = null;
            // The parent unit's caption includes the type name, for example Move Type To File:
            // Customer.
            ParentUndoUnit parentUnit = SolriNex.UndoStack.OpenParentUnit(string.Format("Move Type To File: {0}", type.Name));
            try {

                string newFileCode;
                newFilePath = this.CreateNewFile(document, type, baseFileName, out newFileCode);//undoable
                if (SolriNex.StrUtil.IsNullOrEmpty(newFilePath))
                    return;
                // added CreatedFileUndoUnit
                createdNewFileUndoUnit = new CreatedFileUndoUnit(newFilePath, newFileCode);
                SolriNex.UndoStack.Add(createdNewFileUndoUnit);

                this.AddFileToProject(type.Project, newFilePath);//undoable
                // added AddedProjectFileUndoUnit
                SolriNex.UndoStack.Add(new AddedProjectFileUndoUnit(type.Project.Name, newFilePath));

                this.RemoveTypeFromDocument(type, document);//undoable
                this.UpdateCodeIssuesIfNeeded(document);
            } finally {
                if (parentUnit != null) {
                    SolriNex.UndoStack.CommitParentUnit(parentUnit);
                }
            }
            // Activation happens after the undo group is committed. It formats and saves the new
            // file, so the creation undo unit is refreshed with the formatted text rather than the
            // raw generated code.
            if (!SolriNex.StrUtil.IsNullOrEmpty(newFilePath)) {
                TextDocument activatedDoc = this.ActivateFile(newFilePath);
                if ((activatedDoc != null) && (createdNewFileUndoUnit != null)) {
                    createdNewFileUndoUnit.SetFileText(activatedDoc.Text);
                }
            }
        }
        /// <summary>
        /// Entry point from Apply: computes the base file name and stops if it came back empty,
        /// since CreateNewBaseNameForType returns an empty string on every failure.
        /// </summary>
        private void MoveTypeToFile(AccessSpecifiedElement type, TextDocument document)
        {
            if (document == null) {
                Log.SendErrorWithStackTrace("Cannot move type to file because \"document\" is null.");
                return;
            }
            if (type == null) {
                Log.SendErrorWithStackTrace("Cannot move type to file because \"type\" is null.");
                return;
            }
            string baseFileName = this.CreateNewBaseNameForType(type);
            if (baseFileName == string.Empty)
                return;
            MoveTypeToFile(type, document, baseFileName);
        }
        #endregion

        #region RefactoringProvider Events
        /// <summary>
        /// Clears the range list left from any earlier run before reporting availability.
        /// </summary>
        private void rpMoveType_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            this.InitializeFields();
            ea.Availability = this.GetAvailability(ea);
        }
        /// <summary>
        /// The element is cast to AccessSpecifiedElement; if the cast fails, the null type is
        /// logged and nothing changes.
        /// </summary>
        private void rpMoveType_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            this.MoveTypeToFile(ea.Element as AccessSpecifiedElement, ea.TextDocument);
        }
        #endregion

        /// <summary>
        /// Resets per-run state; GenerateTypeCode recreates the range list before it is used.
        /// </summary>
        private void InitializeFields() {
            this._TypeRanges = null;
        }
    }
}
