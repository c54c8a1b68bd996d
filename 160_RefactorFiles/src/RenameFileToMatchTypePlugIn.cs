/*
 * Offers, and then carries out, a refactoring that renames a type's source file so that its base
 * name matches the type name. The constructor builds the refactoring provider and wires its
 * CheckAvailability event to GetAvailability and its Apply event to ApplyRefactoring.
 * ApplyRefactoring works out the paths with GetFilePaths and hands them to RenameFile. RenameFile
 * runs the main rename, the C++ include rewrites, the renames of other partial-type files and the
 * renames of paired C++ files inside one multi-file compound action. Each single file rename goes
 * through DoRename, which records its own undo unit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using DevExpress.Refactor.Core.UI;
using DevExpress.ZenmeRix.TextBuffers;

namespace Refactor_Files
{
    public class RenameFileToMatchTypePlugIn : StandardPlugIn
    {
        #region Components
        private RefactoringProvider rpRenameFile;
        private System.ComponentModel.IContainer components;
        #endregion Components

        /// <summary>
        /// InitializeComponent must run first, because LoadUserInterfaceText writes to
        /// rpRenameFile, which is null until InitializeComponent creates it.
        /// </summary>
        public RenameFileToMatchTypePlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        #region User Interface Initialization

        /// <summary>
        /// Replaces the description, display name and hint text set in InitializeComponent with the
        /// RenameFileToMatchType values; CodeIssueMessage is set only here.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpRenameFile.Description = DevExpress.Refactor.Core.UI.RenameFileToMatchType.Description;
            rpRenameFile.DisplayName = DevExpress.Refactor.Core.UI.RenameFileToMatchType.Name;
            rpRenameFile.ActionHintText = DevExpress.Refactor.Core.UI.RenameFileToMatchType.ActionHintText;
            rpRenameFile.CodeIssueMessage = "Type name does not correspond to file name";
        }
        #endregion User Interface Initialization

        #region InitializePlugIn & FinalizePlugIn

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {

            base.FinalizePlugIn();
        }
        #endregion InitializePlugIn & FinalizePlugIn

        /// <summary>
        /// The provider is created inside the components container and set to auto-activate and
        /// register. AutoUndo is off, so undo depends on the units that DoRename pushes.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

            this.rpRenameFile = new DevExpress.Refactor.Core.RefactoringProvider(this.components);

            ((System.ComponentModel.ISupportInitialize)(this.rpRenameFile)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

            this.rpRenameFile.ActionHintText = "$Rename File";
            this.rpRenameFile.AutoActivate = true;
            this.rpRenameFile.AutoUndo = false;
            this.rpRenameFile.Description = "$Renames the file and updates the project appropriately.";
            this.rpRenameFile.ProviderName = "Rename File to Match Type";
            this.rpRenameFile.Register = true;
            this.rpRenameFile.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRenameFile_CheckAvailability);
            this.rpRenameFile.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRenameFile_Apply);

            ((System.ComponentModel.ISupportInitialize)(this.rpRenameFile)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        /// <summary>
        /// Returns Available only when every check below passes. For example, type Customer
        /// declared in Orders.cs, with no Customer.cs beside it, passes the name and path checks.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            if (ea == null)
                return RefactoringAvailability.None;

            ITypeElement type = ea.Element as ITypeElement;
            if (type == null)
                return RefactoringAvailability.None;

            if (type.Project == null)
                return RefactoringAvailability.None;

            if (type.FirstFile == null)
                return RefactoringAvailability.None;

            // C++ code is refused on Visual Studio versions older than 2005.
            if (SolriNex.Language.IsCPlusPlus)
            {
                if (SolriNex.VSSettings.VersionLessThan(VisualStudioVersion.VS2005))
                    return RefactoringAvailability.None;
            }

            AccessSpecifiedElement typeDeclaration = type.ToLanguageElement() as AccessSpecifiedElement;
            if (typeDeclaration == null)
                return RefactoringAvailability.None;

            string baseFileNameOfType = TypeUtils.GetBaseFileNameOfType(typeDeclaration);
            string typeName = type.Name;
            // The comparison is case-sensitive, so a file named customer with type Customer still
            // counts as a mismatch.
            if (baseFileNameOfType == typeName)
                return RefactoringAvailability.None;

            // A dot past the first character, such as in "Form1.Designer", turns the offer off.
            if (baseFileNameOfType.IndexOf(".") > 0)
                return RefactoringAvailability.None;

            if (!TypeUtils.IsValidSelection(typeDeclaration, ea.SelectionRange, ea.Caret))
                return RefactoringAvailability.None;

            string sourceFullPath, newFileName, newFilePath;
            GetFilePaths(typeDeclaration, out sourceFullPath, out newFileName, out newFilePath);
            // An existing file at the target path would collide with the rename, so the offer is
            // withheld.
            if (File.Exists(newFilePath))
                return RefactoringAvailability.None;

            if (TypeUtils.FileCanBeRenamed(typeDeclaration))
                return RefactoringAvailability.Available;
            else
                return RefactoringAvailability.None;
        } // End GetAvailability

        /// <summary>
        /// The project rename happens first, and only then is an undo unit with the project name,
        /// old path and new name pushed, so the rename can be undone.
        /// </summary>
        private void DoRename(string projectName, string sourceFullPath, string newFileName)
        {
            SolriNex.Solution.RenameFileInProject(projectName, sourceFullPath, newFileName);
            RenamedFileInProjectUndoUnit undoUnit = new RenamedFileInProjectUndoUnit(projectName, sourceFullPath, newFileName);
            SolriNex.UndoStack.Add(undoUnit);
        }

        /// <summary>
        /// Finds the #include in sourceFile that names the renamed file's header and builds a
        /// replacement for it. For example, sourceFullPath C:\src\Orders.cpp yields "Orders.h", and
        /// newFileName Customer.cpp yields "Customer.h". Returns null when the file, its directive
        /// tree or a matching include is absent.
        /// </summary>
        private DevExpress.SolriNex.Core.Replacement.FileChange GetCompilerDirectiveChange(SourceFile sourceFile, string sourceFullPath, string newFileName)
        {
            if (sourceFile == null)
                return null;

            string fileName = System.IO.Path.GetFileNameWithoutExtension(sourceFullPath);
            fileName = System.IO.Path.ChangeExtension(fileName, ".h");

            CompilerDirective compilerDirectiveRootNode = sourceFile.CompilerDirectiveRootNode;
            if (compilerDirectiveRootNode == null)
                return null;

            foreach (LanguageElement nextLanguageElement in compilerDirectiveRootNode.Nodes)
            {
                IncludeDirective includeDirective = nextLanguageElement as IncludeDirective;
                if (includeDirective == null)
                    continue;

                // The match is case-insensitive against the whole include name, so an include
                // written with a directory, such as "sub/Orders.h", does not match.
                if (string.Compare(includeDirective.Name, fileName, true) != 0)
                    continue;

                IncludeDirective newIncludeDirective = new IncludeDirective();
                newIncludeDirective.IsSystemFile = false;
                newIncludeDirective.Name = System.IO.Path.GetFileName(System.IO.Path.ChangeExtension(newFileName, ".h"));

                string includeText = SolriNex.Language.GenerateElement(newIncludeDirective);
                // The trailing line terminator is dropped so that the generated text replaces the
                // old directive's range without adding a line.
                includeText = SolriNex.StrUtil.RemoveLastLineTerminator(includeText);

                SourceRange hold = includeDirective.Range.Clone();
                DevExpress.SolriNex.Core.Replacement.FileChange fileChange = new DevExpress.SolriNex.Core.Replacement.FileChange(
                        sourceFile.Name,
                        hold,
                        includeText);

                // Only the first matching include in each file is replaced.
                return fileChange;
            }

            return null;
        }

        /// <summary>
        /// Sets all three outputs to empty strings when there is no declaration or file node. For
        /// example, C:\src\Orders.cs with type Customer gives newFileName "Customer.cs" and
        /// newFilePath "C:\src\Customer.cs".
        /// </summary>
        private void GetFilePaths(AccessSpecifiedElement typeDeclaration, out string sourceFullPath, out string newFileName, out string newFilePath)
        {
            sourceFullPath = string.Empty;
            newFileName = string.Empty;
            newFilePath = string.Empty;

            if (typeDeclaration == null || typeDeclaration.FileNode == null)
                return;

            sourceFullPath = typeDeclaration.FileNode.FilePath;

            string directoryName = Path.GetDirectoryName(sourceFullPath);
            string fileName = Path.GetFileName(sourceFullPath);
            string extension = Path.GetExtension(fileName);
            newFileName = Path.ChangeExtension(typeDeclaration.Name, extension);
            newFilePath = Path.Combine(directoryName, newFileName);
        }

        /// <summary>
        /// Applies to C++ only. A .cpp or .c file takes its sibling .h along with it, and a .h or
        /// .hpp file takes its sibling .cpp. For example, Orders.h renamed to Customer.h also
        /// renames Orders.cpp to Customer.cpp, if that file exists. The extension checks are
        /// case-sensitive.
        /// </summary>
        private void RenameAssociativeFile(string projectName, string sourceFullPath, string newFileName)
        {
            if (!SolriNex.Language.IsCPlusPlus)
                return;

            string extension = Path.GetExtension(sourceFullPath);
            if (extension == ".cpp" || extension == ".c")
            {
                sourceFullPath = Path.ChangeExtension(sourceFullPath, ".h");
                newFileName = Path.ChangeExtension(newFileName, ".h");
                if (File.Exists(sourceFullPath))
                    DoRename(projectName, sourceFullPath, newFileName);
            }
            else if (extension == ".h" || extension == ".hpp")
            {
                sourceFullPath = Path.ChangeExtension(sourceFullPath, ".cpp");
                newFileName = Path.ChangeExtension(newFileName, ".cpp");
                if (File.Exists(sourceFullPath))
                    DoRename(projectName, sourceFullPath, newFileName);
            }
        }

        /// <summary>
        /// The main file is renamed before the include rewrites and the dependent renames. This
        /// order lets RenameDependantFiles recognise the main file by its new name and skip it.
        /// Closing the compound action in finally ends it even when a step throws.
        /// </summary>
        private void RenameFile(string projectName, AccessSpecifiedElement type, string sourceFullPath, string newFileName)
        {
            ICompoundAction compoundAction = SolriNex.TextBuffers.NewMultiFileCompoundAction(rpRenameFile.DisplayName, true);
            try
            {
                DoRename(projectName, sourceFullPath, newFileName);
                RenameIncludeDirectives(sourceFullPath, newFileName);
                RenameDependantFiles(projectName, type, sourceFullPath, newFileName);
                RenameAssociativeFile(projectName, sourceFullPath, newFileName);
            }
            finally
            {
                compoundAction.Close();
            }
        }

        /// <summary>
        /// Acts only on partial types. It renames every other file of the type whose name starts
        /// with the old base name and keeps the rest of the name. For example, with Orders.cs
        /// renamed to Customer.cs, Orders.Designer.cs becomes "Customer" + ".Designer.cs", which is
        /// Customer.Designer.cs.
        /// </summary>
        private void RenameDependantFiles(string projectName, AccessSpecifiedElement type, string sourceFullPath, string newFileName)
        {
            if (string.IsNullOrEmpty(projectName) || type == null ||
                string.IsNullOrEmpty(sourceFullPath) || string.IsNullOrEmpty(newFileName))
                return;

            if (!type.IsPartial)
                return;

            string typeFullName = ((ITypeElement)type).FullName;
            // The type is looked up again by its full name to reach the files of all its parts.
            ITypeElement typeElement = SolriNex.Source.FindType(typeFullName);
            if (typeElement == null)
                return;

            string oldBaseName = Path.GetFileNameWithoutExtension(sourceFullPath);
            string newBaseName = Path.GetFileNameWithoutExtension(newFileName);

            foreach (ISourceFile sourceFile in typeElement.Files)
            {
                string fullPath = sourceFile.Name;
                string fileName = Path.GetFileName(fullPath);
                // The main file already carries the new name at this point, because RenameFile
                // renamed it first.
                if (fileName == newFileName)
                    continue;

                if (!fileName.StartsWith(oldBaseName))
                    continue;

                string newChildFileName = newBaseName + fileName.Remove(0, oldBaseName.Length);
                DoRename(projectName, fullPath, newChildFileName);
            } // foreach file in this type
        }

        /// <summary>
        /// Scans every file of the active project, which is not necessarily the type's own project.
        /// The changes are gathered first and then applied in one call.
        /// </summary>
        private void RenameIncludeDirectives(string sourceFullPath, string newFileName)
        {
            if (!SolriNex.Language.IsCPlusPlus)
                return;

            ProjectElement activeProject = SolriNex.Source.ActiveProject;
            if (activeProject == null)
                return;

            DevExpress.SolriNex.Core.Replacement.FileChangeCollection fileChanges = new DevExpress.SolriNex.Core.Replacement.FileChangeCollection();

            foreach (SourceFile sourceFile in activeProject.AllFiles)
            {
                DevExpress.SolriNex.Core.Replacement.FileChange fileChange = GetCompilerDirectiveChange(sourceFile, sourceFullPath, newFileName);

                if (fileChange != null)
                    fileChanges.Add(fileChange);
            }

            SolriNex.File.ApplyChanges(fileChanges);
        }

        /// <summary>
        /// A missing project is logged with a stack trace and ends the operation without renaming
        /// anything.
        /// </summary>
        private void ApplyRefactoring(AccessSpecifiedElement typeDeclaration)
        {
            if (typeDeclaration == null || typeDeclaration.FileNode == null)
                return;

            ProjectElement projectElement = typeDeclaration.Project;
            if (projectElement == null)
            {
                Log.SendErrorWithStackTrace("Cannot rename file because \"ProjectElement\" is null.");
                return;
            }

            string sourceFullPath;
            string newFileName;
            string newFilePath;
            GetFilePaths(typeDeclaration, out sourceFullPath, out newFileName, out newFilePath);
            RenameFile(projectElement.Name, typeDeclaration, sourceFullPath, newFileName);
        }

        /// <summary>
        /// The provider raises this event to decide whether to offer the refactoring; all of the
        /// checks live in GetAvailability.
        /// </summary>
        private void rpRenameFile_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
        {
            ea.Availability = GetAvailability(ea);
        }

        /// <summary>
        /// An element that is not an AccessSpecifiedElement becomes null here, and ApplyRefactoring
        /// then returns without doing anything.
        /// </summary>
        private void rpRenameFile_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea)
        {
            ApplyRefactoring(ea.Element as AccessSpecifiedElement);
        }
    }
}
