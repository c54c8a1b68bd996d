/*
 * Moves a string literal at the caret into a .resx resource file and replaces it in code with a
 * resource lookup, either for that one literal or for every identical literal in the enclosing
 * method or accessor. Two refactoring providers share the availability, preview and apply logic,
 * differing only in the ExtractToResourceType they pass or store. Each apply handler sets
 * _ExtractToResourceType, then ApplyRefactoring wraps ExtractString in one multi-file compound
 * action and a linked-identifier group. ExtractString writes the entry into the resx XML, runs the
 * custom tool, and calls ModifyCallingCode, which swaps the literal for either a generated
 * designer property access or a ResourceManager GetString call, declaring a manager variable when
 * no matching one exists. The lazily created ResourceInfo is shared by these helpers for one apply
 * and discarded afterwards, and the ranges they collect become linked identifiers so the new
 * resource name can be edited everywhere at once.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;

using EnvDTE;
using EnvDTE80;
using System.Xml.Serialization;
using VSLangProj;
using DevExpress.ZenmeRix;
using Constants = DevExpress.ZenmeRix.Constants;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Menus;
using TextDocument = DevExpress.SolriNex.Core.TextDocument;

namespace Refactor_Resources {
	/// <summary>
	/// Per-apply state lives in fields rather than parameters, so the apply handlers must set
	/// _ExtractToResourceType before any helper reads it.
	/// </summary>
	internal class ExtractStringToResourcePlugIn : StandardPlugIn {

		/// <summary>
		/// Used as the declared type and as the created type of a generated manager variable, and
		/// compared by exact string equality with MemberType when searching for an existing one.
		/// </summary>
		const string STR_ResourceManager = "ResourceManager";
		/// <summary>
		/// Base name handed to the "FormatLocalName" string format when a new manager local is
		/// needed; the result is then made unique within the scope.
		/// </summary>
		const string STR_ResourceManagerName = "resources";

		// DX-generated
		RefactoringProvider rpExtractString;
		/// <summary>
		/// Replace-all provider; it shares the LanguageSupported handler with the single-instance
		/// provider but has its own availability, preview and apply handlers.
		/// </summary>
		RefactoringProvider rpExtractStringRA;

		private IContainer components; // NOTE: Required by DevExpress - don't remove!

		/// <summary>
		/// Written by each Apply handler just before ApplyRefactoring; InsertGetResourceStringCall
		/// reads it to replace either the one literal or all matches in the scope.
		/// </summary>
		private ExtractToResourceType _ExtractToResourceType;
		/// <summary>
		/// Set after the calling code is changed; a WeakReference does not keep the project item
		/// from being collected.
		/// </summary>
		private WeakReference _ProjectItemRef;

		/// <summary>
		/// Backing field for ResourceInfo; ApplyRefactoring resets it to null in its finally block
		/// so every apply starts with a fresh instance.
		/// </summary>
		private ResourceInfo _ResourceInfo;

		public ExtractStringToResourcePlugIn() {
			// Must run first: LoadUserInterfaceText writes to the provider objects that
			// InitializeComponent creates.
			InitializeComponent();

			LoadUserInterfaceText();
		}

		/// <summary>
		/// Overwrites the placeholder display name, description and hint text set in
		/// InitializeComponent with the texts from the UI string classes, for both providers.
		/// </summary>
		public void LoadUserInterfaceText() {
			// Provider #1
			rpExtractString.DisplayName = DevExpress.Refactor.Core.UI.ExtractStringToResource.Name;
			rpExtractString.Description = DevExpress.Refactor.Core.UI.ExtractStringToResource.Description;

			rpExtractString.ActionHintText = DevExpress.Refactor.Core.UI.ExtractStringToResource.ActionHintText;

			// Provider #2
			rpExtractStringRA.DisplayName = DevExpress.Refactor.Core.UI.ExtractStringToResourceReplaceAll.Name;
			rpExtractStringRA.Description = DevExpress.Refactor.Core.UI.ExtractStringToResourceReplaceAll.Description;

			rpExtractStringRA.ActionHintText = DevExpress.Refactor.Core.UI.ExtractStringToResourceReplaceAll.ActionHintText;
		}

		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}

		#region Designer generated code
		/// <summary>
		/// Required method for DevExpress support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.rpExtractString = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.rpExtractStringRA = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpExtractString)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpExtractStringRA)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpExtractString
			// 
			this.rpExtractString.ActionHintText = "$Extract String";
			this.rpExtractString.AutoActivate = true;
			this.rpExtractString.AutoUndo = false;
			this.rpExtractString.Description = "$Extracts the string at the caret into a resource file.";
			this.rpExtractString.ProviderName = "Extract String to Resource";
			this.rpExtractString.Register = true;
			this.rpExtractString.LanguageSupported += new LanguageSupportedEventHandler(this.rpExtractString_LanguageSupported);
			this.rpExtractString.Apply += new ApplyRefactoringEventHandler(this.rpExtractString_Apply);
			this.rpExtractString.CheckAvailability += new CheckAvailabilityEventHandler(this.rpExtractString_CheckAvailability);
			this.rpExtractString.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpExtractString_PreparePreview);
			// 
			// rpExtractStringRA
			// 
			this.rpExtractStringRA.ActionHintText = "$Extract String";
			this.rpExtractStringRA.AutoActivate = true;
			this.rpExtractStringRA.AutoUndo = false;
			this.rpExtractStringRA.Description = "$Extracts the string at the caret into a resource file.";
			this.rpExtractStringRA.ProviderName = "Extract String to Resource (replace all)";
			this.rpExtractStringRA.Register = true;
			this.rpExtractStringRA.LanguageSupported += new LanguageSupportedEventHandler(this.rpExtractString_LanguageSupported);
			this.rpExtractStringRA.Apply += new ApplyRefactoringEventHandler(this.rpExtractStringRA_Apply);
			this.rpExtractStringRA.CheckAvailability += new CheckAvailabilityEventHandler(this.rpExtractStringRA_CheckAvailability);
			this.rpExtractStringRA.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpExtractStringRA_PreparePreview);
			((System.ComponentModel.ISupportInitialize)(this.rpExtractString)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpExtractStringRA)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		#region Core refactoting methods
		/// <summary>
		/// Rejects literals that cannot become a runtime lookup: the initializer of a const (only
		/// the direct parent is checked) and anything nested in an attribute or attribute section,
		/// whose arguments must be compile-time constants.
		/// </summary>
		private bool IsValidParent(LanguageElement active) {
			if (active == null)
				return false;

			// not allow to extract consts
			if (active.Parent is Const)
				return false;

			// not allow inside the attributes
			if (active.GetParent(LanguageElementType.Attribute) != null)
				return false;

			if (active.GetParent(LanguageElementType.AttributeSection) != null)
				return false;

			return true;

		}

		/// <summary>
		/// Both providers report through this. The active element itself must be a non-empty string
		/// literal, a selection object must exist and, if something is selected, cover exactly the
		/// literal; C++ and invalid parents are excluded. For AllInstances the literal must occur
		/// at least twice in its method or accessor: "Save" once gives NotAvailable, twice gives
		/// Refactor.
		/// </summary>
		private RefactoringAvailability GetAvailability(DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea, ExtractToResourceType extractType) {
			PrimitiveExpression activeString = GetActiveStringExpression(ea.Element);
			if ((activeString == null) || (activeString.PrimitiveType != PrimitiveType.String))
				return RefactoringAvailability.NotAvailable;

			// Name holds the literal's source text with its quotes, so two quote characters mean
			// an empty literal.
			if (activeString.Name == "\"\"") // empty string
				return RefactoringAvailability.NotAvailable;

			TextViewSelection selection = ea.TextView.Selection;
			if (selection == null)
				return RefactoringAvailability.NotAvailable;
			// With only a caret there is no selection and the check passes; a selection covering
			// part of the literal or more than it blocks the refactoring.
			if (selection.Exists && selection.LogicalRange != activeString.Range)
				return RefactoringAvailability.NotAvailable;
			if (SolriNex.Language.IsCPlusPlus)
				return RefactoringAvailability.NotAvailable;
			if (!IsValidParent(activeString))
				return RefactoringAvailability.NotAvailable;
			if (extractType == ExtractToResourceType.AllInstances) {
				LanguageElement scope = activeString.GetParentMethodOrAccessor();
				// Matches are found by the literal's source text, so the count includes the active
				// literal itself; one match means nothing else to replace.
				ArrayList children = SolriNex.Refactoring.FindAllPrimitiveExpressions(scope, activeString.Name);
				if ((children == null) || children.Count <= 1)
					return RefactoringAvailability.NotAvailable;
			}

			MenuHelper.SetupDisplayName(ea);
			return RefactoringAvailability.Refactor;
		}

		/// <summary>
		/// Compares filePath with each file's Name by exact string equality; with no active project
		/// the answer is false.
		/// </summary>
		private bool FileExistInProject(string filePath) {
			ProjectElement project = SolriNex.Source.ActiveProject;
			if (project == null)
				return false;
			foreach (SourceFile sourceFile in project.AllFiles) {
				if (sourceFile.Name == filePath)
					return true;
			}
			return false;
		}

		/// <summary>
		/// No search of parents happens: the result is non-null only when the element itself is a
		/// PrimitiveExpression, so the caret must be on the literal.
		/// </summary>
		private PrimitiveExpression GetActiveStringExpression(LanguageElement element) {
			if (element == null)
				return null;

			LanguageElement activeString = element;

			return activeString as PrimitiveExpression;
		}

		/// <summary>
		/// Looks in the scope for an already declared manager built from the same resource root
		/// name and assembly expression that a new one would use.
		/// </summary>
		private string GetExistingResourceManagerName(LanguageElement scope, PrimitiveExpression active) {
			if ((scope == null) || (active == null))
				return string.Empty;
			string resRootName = GetResourceRootName();
			string resManAssembly = GetResourceExecutingAssembly();
			return GetExistingResourceManagerNameFromNodes(scope.Nodes, resRootName, resManAssembly);
		}

		/// <summary>
		/// Depth-first, pre-order: each node is tested before its descendants, so the first match
		/// in source order wins. Empty string when nothing matches or either comparison string is
		/// empty.
		/// </summary>
		private string GetExistingResourceManagerNameFromNodes(NodeList nodes, string resRootName, string resManAssembly) {
			if ((nodes == null) || (nodes.Count == 0) || SolriNex.StrUtil.IsNullOrEmpty(resRootName) || SolriNex.StrUtil.IsNullOrEmpty(resManAssembly))
				return string.Empty;
			for (int i = 0; i < nodes.Count; i++) {
				LanguageElement child = (LanguageElement)nodes[i];
				if (child is InitializedVariable && IsValidResourceManagerVariable(child as InitializedVariable, resRootName, resManAssembly))
					return child.Name;

				// Check descendants
				string varName = GetExistingResourceManagerNameFromNodes(child.Nodes, resRootName, resManAssembly);
				if (!SolriNex.StrUtil.IsNullOrEmpty(varName))
					return varName;
			}
			return string.Empty;
		}

		/// <summary>
		/// The result is stored as the resx entry's comment; ExtractString passes the name after
		/// MultiLink.
		/// </summary>
		private string GetResourceDescription(string resName) {
			// NOTE: Additionl description text can be added to help developer have a better understanding 
			// of added resource. We just format Resource Name for future work.
			return string.Format("{0} description", resName);
		}

		/// <summary>
		/// The same text is used to build a new manager and to recognise an existing one, so both
		/// sides stay in step. With "." as the access operator, C# gets
		/// Assembly.GetExecutingAssembly() and Visual Basic gets [Assembly].GetExecutingAssembly(),
		/// since Assembly is a keyword there.
		/// </summary>
		private string GetResourceExecutingAssembly() {
			string assemblyKW = "Assembly";
			if (SolriNex.Language.IsBasic)
				assemblyKW = "[Assembly]";
			return string.Format("{0}{1}GetExecutingAssembly()", assemblyKW, SolriNex.Language.TypeAccessOperator);
		}

		/// <summary>
		/// Builds one of two shapes: manager form resources.GetString("Name"), or simple form
		/// Namespace.Class.Name, where Class is the resx file name without extension, e.g.
		/// Properties.Resources.Greeting for Resources.resx. The name goes through MultiLink, the
		/// same transform ExtractString applies to the resx entry.
		/// </summary>
		private string GetResourceGetStringCall(ProjectItem resItem, TextDocument document, string resManager, string resName, bool useSimpleResourceCall) {
			// Without activating the VS document, the text will not be inserted correctly
			document.Activate();

			resName = Constants.TextCommands.MultiLink(resName);
			if (!useSimpleResourceCall)
				return string.Format("{0}{2}GetString(\"{1}\")", resManager, resName, document.LanguageExtension.TypeAccessOperator);

			string resNamespace = GetResourceNamespace(resItem);
			string resManagerClsName = Path.GetFileNameWithoutExtension(this.ResourceInfo.ResourceFilePath);

			return String.Format("{0}{1}{2}{1}{3}", resNamespace, document.LanguageExtension.TypeAccessOperator, resManagerClsName, resName);
		}

		/// <summary>
		/// Produces the declaration text in the active language from a built InitializedVariable;
		/// empty when the literal or name is missing.
		/// </summary>
		private string GetResourceManagerVarCode(PrimitiveExpression active, string resManagerName) {
			if ((active == null) || SolriNex.StrUtil.IsNullOrEmpty(resManagerName))
				return string.Empty;
			ElementBuilder elementBuilder = SolriNex.Language.GetActiveElementBuilder();
			ObjectCreationExpression newResourceManager = GetResourceManagerVarExpression(elementBuilder);
			InitializedVariable resManagerVar = elementBuilder.BuildInitializedVariable(STR_ResourceManager, resManagerName, newResourceManager);
			return SolriNex.Language.GenerateElement(resManagerVar);
		}

		private ObjectCreationExpression GetResourceManagerVarExpression(ElementBuilder elementBuilder) {
			ExpressionCollection newResArgs = GetResourceManagerVarExpressionArguments();
			return elementBuilder.BuildObjectCreationExpression(STR_ResourceManager, newResArgs);
		}

		/// <summary>
		/// First argument is the quoted root name, second the assembly expression;
		/// IsValidResourceManagerVariable tests these same two arguments, so a change here must be
		/// mirrored there.
		/// </summary>
		private ExpressionCollection GetResourceManagerVarExpressionArguments() {
			ExpressionCollection newResArgs = new ExpressionCollection();
			string resRootName = GetResourceRootName();
			string resManAssembly = GetResourceExecutingAssembly();
			// For some reason, the {0}.Resources.ResNames is not enough. {0}.Resources.Form1.resource
			newResArgs.Add(new SnippetExpression(String.Format("\"{0}\"", resRootName)));
			newResArgs.Add(new SnippetExpression(resManAssembly));
			return newResArgs;
		}

		/// <summary>
		/// Simple calls need no variable and get an empty name. Otherwise an existing matching
		/// manager in the scope is reused and useExistringManager set; failing that, a new name is
		/// built and made unique against initialized variables in the scope.
		/// </summary>
		private string GetResourceManagerVarName(PrimitiveExpression active, bool useSimpleResourceCall, out bool useExistringManager) {
			useExistringManager = false;
			if (useSimpleResourceCall)
				return string.Empty;

			if (active == null)
				return string.Empty;
			LanguageElement scope = active.GetParentMethodOrAccessor();
			string currentResManagerName = GetExistingResourceManagerName(scope, active);
			if (currentResManagerName != string.Empty) {
				useExistringManager = true;
				return currentResManagerName;
			}

			string localVarName = SolriNex.Strings.Get("FormatLocalName", STR_ResourceManagerName);
			return NameCollision.GetUniqueName(scope, LanguageElementType.InitializedVariable, localVarName, false);
		}

		/// <summary>
		/// Chooses where a new manager declaration goes. Inside a method or accessor with content
		/// it goes before the first node; otherwise it goes before the statement or variable
		/// holding the literal.
		/// </summary>
		private SourcePoint GetResourceManagerVarPoint(PrimitiveExpression active) {
			if (active == null)
				return SourcePoint.Empty;
			// Global level: try scope level
			LanguageElement scope = active.GetParentMethodOrAccessor();
			if ((scope != null) && (scope.NodeCount > 0))
				return (scope.Nodes[0] as LanguageElement).Range.Start;

			// Code level: use statement point
			LanguageElement parent = active.GetParentStatementOrVariable();
			if (parent == null)
				return SourcePoint.Empty;
			LanguageElement savedParent = parent;

			// Each step moves to PreviousCodeSibling, ending on the first element that does not
			// complete a previous one, so the declaration goes before the whole chain.
			while (parent.CompletesPrevious) {
				savedParent = parent.PreviousCodeSibling;
				parent = parent.PreviousCodeSibling;
			}
			// A declaration inserted here would become the braceless body of the parent statement,
			// so the parent's start is used instead.
			if ((parent.Parent is ParentingStatement) && !(parent.Parent as ParentingStatement).HasBlock) // IfStatement(i > 0, i++) 
				return parent.Parent.Range.Start;
			return savedParent.Range.Start;
		}
		/// <summary>
		/// Finds the generated file whose name starts with "&lt;resx name&gt;.Designer" in the
		/// active project, then returns the namespace of the type named after the resx file. Empty
		/// when either is missing; if several types match, the last one with a namespace wins.
		/// </summary>
		private string GetResourceNamespaceFromDesigner() {
			string result = String.Empty;
			string designerName = Path.GetFileNameWithoutExtension(this.ResourceInfo.ResourceFilePath);
			if (String.IsNullOrEmpty(designerName))
				return result;
			string designerFileName = designerName + ".Designer";
			SourceFile designerFile = null;
			ProjectElement project = SolriNex.Source.ActiveProject;
			if (project != null) {
				foreach (SourceFile file in project.AllFiles) {
					if (Path.GetFileName(file.Name).StartsWith(designerFileName)) {
						designerFile = file;
						break;
					}
				}
			}
			if (designerFile != null) {
				foreach (TypeDeclaration type in designerFile.AllTypes) {
					if (type.Name == designerName) {
						DevExpress.SolriNex.StructuralParser.Namespace ns = type.GetParentNamespace();
						if (ns != null)
							result = ns.Name;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Namespace for the simple form, tried in order: a null item gives "Properties"; a resx
		/// whose document lies in a folder ending in "Properties" gives "Properties"; a web project
		/// or App_GlobalResources folder gives "Resources"; otherwise CustomToolNamespace, then the
		/// designer type's namespace, then "Properties". DTE exceptions are logged and the next
		/// fallback is tried.
		/// </summary>
		private string GetResourceNamespace(ProjectItem resItem) {
			string resNamespace = "Properties";
			if (resItem == null)
				return resNamespace;
			try {
				if (resItem.Document != null) {
					if (Path.GetDirectoryName(resItem.Document.FullName).EndsWith("Properties"))
						return resNamespace;
				}
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
			EnvDTE.Project envDTEProject = EnvDTEHelper.GetActiveEnvDTEProject();
			if (envDTEProject != null && (EnvDTEUtils.IsWebProject(envDTEProject) || EnvDTEUtils.IsWebAppProject(envDTEProject) || HasWebResourcesFolder())) {
				resNamespace = "Resources";
			}
			else {
				try {
					// Reading the property can throw; the catch logs it and falls through to the
					// designer lookup.
					EnvDTE.Property propertyCustomToolNamespace = resItem.Properties.Item("CustomToolNamespace");
					if (propertyCustomToolNamespace != null)
						resNamespace = propertyCustomToolNamespace.Value.ToString();
				}
				catch (Exception ex) {
					Log.SendException(ex);
				}
				if (SolriNex.StrUtil.IsNullOrEmpty(resNamespace))
					resNamespace = GetResourceNamespaceFromDesigner();
				if (SolriNex.StrUtil.IsNullOrEmpty(resNamespace))
					resNamespace = "Properties";
			}
			return resNamespace;
		}

		// Returns {ProjectName}.{ResourceFolders}.{ResourceFileName}
		private string GetResourceRootName() {
			// Example: project App at C:\src\App\App.csproj with C:\src\App\Res\Strings.resx gives
			// Res\Strings.resx, then Res\Strings, then Res.Strings, and finally App.Res.Strings.
			// With no resource path it is App.Resources.
			string root = Path.GetFileNameWithoutExtension("Resources.resx");
			ProjectElement project = SolriNex.Source.ActiveProject;
			if (project == null)
				return root;
			string projName = project.Name;
			string projPath = Path.GetDirectoryName(project.FilePath);
			if (this.ResourceInfo.ResourceFilePath != null) {
				root = this.ResourceInfo.ResourceFilePath.Replace(projPath + Path.DirectorySeparatorChar, string.Empty);
				string ext = Path.GetExtension(this.ResourceInfo.ResourceFilePath);
				root = root.Substring(0, root.Length - ext.Length);
				root = root.Replace(Path.DirectorySeparatorChar, '.');
			}
			return string.Format("{0}.{1}", projName, root);
		}

		/// <summary>
		/// Turns the two-character sequences \r and \n into real carriage return and line feed;
		/// other backslash sequences stay as written. For Visual Basic, doubled quotes, its quote
		/// escape, become one quote.
		/// </summary>
		private string GetResourceValue(PrimitiveExpression activeString) {
			string text = string.Empty;
			if (activeString == null)
				return text;
			object stringValue = activeString.PrimitiveValue;
			if (stringValue == null)
				return text;
			text = stringValue.ToString();
			text = text.Replace(@"\r", "\r");
			text = text.Replace(@"\n", "\n");

			if (SolriNex.Language.IsBasic)
				text = text.Replace("\"\"", "\"");

			return text;
		}

		/// <summary>
		/// An App_GlobalResources folder beside the project file counts as a web resources folder.
		/// </summary>
		private bool HasWebResourcesFolder() {
			ProjectElement project = SolriNex.Source.ActiveProject;
			if (project == null)
				return false;
			string projPath = Path.GetDirectoryName(project.FilePath);
			string resPath = Path.Combine(projPath, "App_GlobalResources");
			return System.IO.Directory.Exists(resPath);
		}

		/// <summary>
		/// Nothing happens when the document, literal or resource name is missing.
		/// </summary>
		private void InsertGetResourceStringCall(ProjectItem resItem, TextDocument document, PrimitiveExpression active, string resName,
			string resManagerName, bool useSimpleResourceCall, FileSourceRangeCollection linkRanges) {
			if ((document == null) || (active == null) || SolriNex.StrUtil.IsNullOrEmpty(resName))
				return;

			string getResourceStringCall = GetResourceGetStringCall(resItem, document, resManagerName, resName, useSimpleResourceCall);

			// The literal is deleted first, then the call is inserted through ChangeFile at the
			// deleted range's start; the returned ranges join linkRanges for the linked
			// identifiers.
			if (_ExtractToResourceType == ExtractToResourceType.SingleInstance) {
				SourceRange eleRange = active.Range;
				document.Activate();

				document.DeleteText(eleRange);
				FileChange change = new FileChange(document.FileNodeWithoutParse.Name, eleRange.Start, getResourceStringCall);
				FileChangeCollection fileChanges = new FileChangeCollection();
				fileChanges.Add(change);

				FileSourceRangeCollection currentLinkRanges = SolriNex.File.ChangeFile(document.FileNodeWithoutParse.Name, fileChanges);
				linkRanges.AddRange(currentLinkRanges);
			}
			else {
				ReplaceAllInstancesToGetResourceCall(document, active, getResourceStringCall, linkRanges);
			}
		}

		/// <summary>
		/// Skipped for the simple form, for a reused manager, or on missing input. varPoint was
		/// computed before the literal was replaced, and the inserted text is then reformatted.
		/// </summary>
		private void InsertResourceManagerVar(TextDocument document, PrimitiveExpression active, SourcePoint varPoint, string resManagerName,
			bool useSimpleResourceCall, bool useExistingManager) {
			if (useSimpleResourceCall)
				return;
			if (useExistingManager)
				return;
			if ((document == null) || (active == null) || SolriNex.StrUtil.IsNullOrEmpty(resManagerName))
				return;
			document.Activate();
			string newResManagerCode = GetResourceManagerVarCode(active, resManagerName);
			SourceRange resRange = document.InsertText(varPoint, newResManagerCode);
			document.Format(new SourceRange(resRange.Start, resRange.End.OffsetPoint(1, 1)));
		}

		/// <summary>
		/// A match needs declared type exactly "ResourceManager", a new-expression initializer with
		/// exactly two arguments, the first containing the root name anywhere in its text and the
		/// second equal to the assembly expression.
		/// </summary>
		private bool IsValidResourceManagerVariable(InitializedVariable var, string resRootName, string resManAssembly) {
			if ((var == null) || SolriNex.StrUtil.IsNullOrEmpty(resRootName) || SolriNex.StrUtil.IsNullOrEmpty(resManAssembly))
				return false;
			if (var.MemberType != STR_ResourceManager)
				return false;
			ObjectCreationExpression rm = var.Expression as ObjectCreationExpression;
			if (rm == null)
				return false;
			ExpressionCollection rmArgs = rm.Arguments;

			// example: = new System.Resources.ResourceManager("RootName.ResName", System.Reflection.Assembly.GetExecutingAssembly());
			if ((rmArgs == null) || (rmArgs.Count != 2))
				return false;
			if ((rmArgs[0].ToString().IndexOf(resRootName) >= 0) && (rmArgs[1].ToString() == resManAssembly))
				return true;

			return false;
		}

		/// <summary>
		/// Simple property access is used only when the resx's designer file belongs to the active
		/// project and the IDE is newer than Visual Studio 2005; the file check runs first.
		/// </summary>
		private bool ShouldUseSimpleResourceCall() {
			string designerFilePath = EnvDTEHelper.GetDesignerFilePath(this.ResourceInfo.ResourceFilePath);
			if (!FileExistInProject(designerFilePath))
				return false;

			return SolriNex.VSSettings.VersionGreaterThan(VisualStudioVersion.VS2005);
		}

		/// <summary>
		/// Walks the matches from last to first, so when they are in source order each edit lies
		/// after the literals still to be replaced and does not shift their start positions.
		/// </summary>
		private void ReplaceAllInstancesToGetResourceCall(TextDocument document, PrimitiveExpression active, string getStringCall, FileSourceRangeCollection linkRanges) {
			if ((document == null) || (active == null) || SolriNex.StrUtil.IsNullOrEmpty(getStringCall))
				return;
			LanguageElement scope = active.GetParentMethodOrAccessor();
			ArrayList children = SolriNex.Refactoring.FindAllPrimitiveExpressions(scope, active.Name);
			if (children == null)
				return;
			document.Activate();
			for (int i = children.Count - 1; i >= 0; i--) {
				LanguageElement element = (LanguageElement)children[i];
				SourceRange eleRange = element.Range;

				// Do not need to call document.Activate(), because this is done for us!
				document.DeleteText(eleRange);
				FileChange change = new FileChange(document.FileNodeWithoutParse.Name, eleRange.Start, getStringCall);
				FileChangeCollection fileChanges = new FileChangeCollection();
				fileChanges.Add(change);

				FileSourceRangeCollection currentLinkRanges = SolriNex.File.ChangeFile(document.FileNodeWithoutParse.Name, fileChanges);
				linkRanges.AddRange(currentLinkRanges);
			}
		}
		#endregion
		#region Properties
		/// <summary>
		/// Created on first use; since ApplyRefactoring nulls the field, each apply gets a new
		/// instance.
		/// </summary>
		private ResourceInfo ResourceInfo {
			get {
				if (_ResourceInfo == null)
					_ResourceInfo = new ResourceInfo();
				return _ResourceInfo;
			}
		}
		#endregion
		#region Refactoring-type specific internal methods
		/// <summary>
		/// Only the manager form needs these imports, since the generated code names
		/// ResourceManager and Assembly without qualification.
		/// </summary>
		private void DeclareNamespaceReferences(bool useSimpleResourceCall) {
			if (useSimpleResourceCall)
				return;
			string op = SolriNex.Language.TypeAccessOperator;
			SolriNex.Source.DeclareNamespaceReference("System" + op + "Resources");
			SolriNex.Source.DeclareNamespaceReference("System" + op + "Reflection");
		}

		/// <summary>
		/// Works out the form, insertion point and manager name, then replaces the literal, then
		/// inserts the manager declaration, then adds imports.
		/// </summary>
		private void ModifyCallingCode(ProjectItem resItem, TextDocument document, PrimitiveExpression active, string resName, FileSourceRangeCollection linkRanges) {
			if ((resItem == null) || (document == null) || (active == null) || SolriNex.StrUtil.IsNullOrEmpty(resName))
				return;

			bool useSimpleResourceCall = ShouldUseSimpleResourceCall();

			bool useExistingManager;
			// The insertion point and name are taken from the syntax tree before
			// InsertGetResourceStringCall edits the text.
			SourcePoint varPoint = GetResourceManagerVarPoint(active);
			string resManagerName = GetResourceManagerVarName(active, useSimpleResourceCall, out useExistingManager);

			InsertGetResourceStringCall(resItem, document, active, resName, resManagerName, useSimpleResourceCall, linkRanges);
			InsertResourceManagerVar(document, active, varPoint, resManagerName, useSimpleResourceCall, useExistingManager);
			DeclareNamespaceReferences(useSimpleResourceCall);
		}

		// fileName is the targer resourceFile name.
		private ProjectItem ExtractString(TextDocument document, PrimitiveExpression active, string fileName, FileSourceRangeCollection linkRanges, out string resName) {
			ProjectElement project = SolriNex.Source.Active.Project;

			ProjectItem resProjItem = EnvDTEHelper.GetResourceProjectItem(this.ResourceInfo, fileName);
			string resItemPath = EnvDTEHelper.GetResourceProjectItemFilePath(resProjItem);
			DevExpress.SolriNex.Core.Document resDoc = SolriNex.Documents[resItemPath];
			if (resDoc != null) {
				// The open resx editor is saved before its XML is loaded from ResourceFilePath.
				resDoc.Save();
			}

			resName = string.Empty;
			SourceFile resFile = EnvDTEHelper.GetResourceSourceFile(this.ResourceInfo);
			if (resFile == null) {
				Log.SendErrorWithStackTrace("Can't find resource file.");
				return null;
			}

			XmlDocument resDocument = ResXHelper.LoadResourceXmlDocument(this.ResourceInfo.ResourceFilePath);
			if (resDocument == null) {
				Log.SendErrorWithStackTrace("Can't obtain XmlDocument for resource file.");
				return null;
			}

			// The resource name is chosen against the loaded XML, so the existing entries there
			// are considered.
			resName = ResXHelper.GetResourceName(resDocument, active);

			string resLID = Constants.TextCommands.MultiLink(resName);
			string resValue = GetResourceValue(active);
			string resDesc = GetResourceDescription(resLID);

			FileSourceRangeCollection currentLinkRanges = ResXHelper.AddStringResource(resProjItem, resFile, resDocument, resLID, resValue, resDesc);
			linkRanges.AddRange(currentLinkRanges);

			EnvDTEHelper.RunCustomTool(resProjItem);

			// Add code to create ResourceManager and get result.
			ModifyCallingCode(resProjItem, document, active, resName, linkRanges);
			_ProjectItemRef = new WeakReference(resProjItem);

			EnvDTEHelper.RunCustomTool(resProjItem);

			SourceFile designer = project.FindDiskFile(EnvDTEHelper.GetDesignerFilePath(this.ResourceInfo.ResourceFilePath));
			if (designer != null) {
				// Invalidate marks the designer file so its contents are reparsed after the custom
				// tool changed it.
				designer.Invalidate();
			}
			return resProjItem;
		}

		/// <summary>
		/// linkRanges collects ranges from both the resx edit and the code edits before they are
		/// linked.
		/// </summary>
		private void ExtractStringToResource(TextDocument document, PrimitiveExpression active, string fileName) {
			string resName = string.Empty;
			FileSourceRangeCollection linkRanges = new FileSourceRangeCollection();
			ProjectItem resItem = ExtractString(document, active, fileName, linkRanges, out resName);
			SetUpLinkedIdentifiers(resItem, linkRanges, resName);
		}

		/// <summary>
		/// Returns early when extraction failed (null item or empty name); otherwise designer
		/// ranges are added and all ranges become linked identifiers.
		/// </summary>
		private void SetUpLinkedIdentifiers(ProjectItem resProjectItem, FileSourceRangeCollection linkRanges, string resName) {
			if ((resProjectItem == null) || (linkRanges == null) || string.IsNullOrEmpty(resName))
				return;

			FileSourceRangeCollection designerLinks = SetLIDsInDesigner(resName);
			linkRanges.AddRange(designerLinks);
			ResXHelper.SetupLinkedIdentifiers(linkRanges);
			ResXHelper.SelectActiveLinkedIdentifier();
		}

		private FileSourceRangeCollection SetLIDsInDesigner(string resName) {
			// Reparses so the active tree contains the just-inserted code before the name is
			// searched.
			SolriNex.Source.ParseIfTextChanged();
			LanguageElement codeTree = SolriNex.Source.Active;

			FileSourceRangeCollection resColl = new FileSourceRangeCollection();

			// Manager form: the name expression is searched in the active code tree. Simple form:
			// the resource property and its name expression are both linked.
			if (!ShouldUseSimpleResourceCall()) {
				IElement resNameElement = ResXHelper.GetResNameExpression(codeTree, resName);
				if (resNameElement == null)
					return resColl;

				FileSourceRange resNameRg = ResXHelper.GetFileSourceRange(resNameElement, true);
				resColl.Add(resNameRg);
			}
			else {
				IPropertyElement resProperty = ResXHelper.GetResProperty(codeTree);
				if (resProperty == null)
					return null;

				IElement resNameElement = ResXHelper.GetResNameExpression(resProperty, resName);
				if (resNameElement == null)
					return null;

				FileSourceRange rangePropName = ResXHelper.GetFileSourceRange(resProperty);

				FileSourceRange resNameRg = ResXHelper.GetFileSourceRange(resNameElement, true);

				if (resNameRg == null || rangePropName == null)
					return null;

				resColl.Add(rangePropName);
				resColl.Add(resNameRg);
			}
			return resColl;
		}

		/// <summary>
		/// The finally block closes the linked-identifier group, then the compound action, and
		/// clears ResourceInfo even when extraction throws. Both providers record undo under
		/// rpExtractString's display name.
		/// </summary>
		private void ApplyRefactoring(TextDocument document, LanguageElement active, string fileName) {
			if (document == null) {
				Log.SendErrorWithStackTrace("Active TextDocument is null.");
				return;
			}
			PrimitiveExpression activeString = GetActiveStringExpression(active);
			if (activeString == null) {
				Log.SendErrorWithStackTrace("Active string expression is null.");
				return;
			}

			ICompoundAction compoundAction = SolriNex.TextBuffers.NewMultiFileCompoundAction(this.rpExtractString.DisplayName, true);
			IMultiLidContainerGroup linkedIdentifierGroup = SolriNex.LinkedIdentifiers.OpenMultiLidContainerGroup();
			try {
				ExtractStringToResource(document, activeString, fileName);
			}
			finally {
				linkedIdentifierGroup.Close();
				compoundAction.Close();
				_ResourceInfo = null;
			}
		}
		#endregion
		#region Event Handlers
		private void rpExtractString_LanguageSupported(LanguageSupportedEventArgs ea) {
			string languageID = ea.LanguageID;
			// Handled is true for every language except JavaScript and JScript, the two ids these
			// providers exclude.
			ea.Handled = !(languageID == "JavaScript" || languageID == "JScript");
			return;
		}

		private void rpExtractString_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			ea.Availability = GetAvailability(ea, ExtractToResourceType.SingleInstance);
		}

		private void rpExtractStringRA_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			ea.Availability = GetAvailability(ea, ExtractToResourceType.AllInstances);
		}

		private void rpExtractString_Apply(object sender, ApplyContentEventArgs ea) {
			// Must be set before ApplyRefactoring, which reaches InsertGetResourceStringCall.
			_ExtractToResourceType = ExtractToResourceType.SingleInstance;

			string targetResFileName = MenuHelper.GetTargetResourceFileName(ea.SelectedSubMenuItem);
			ApplyRefactoring(ea.TextDocument, ea.Element, targetResFileName);
		}

		private void rpExtractStringRA_Apply(object sender, ApplyContentEventArgs ea) {
			_ExtractToResourceType = ExtractToResourceType.AllInstances;

			string targetResFileName = MenuHelper.GetTargetResourceFileName(ea.SelectedSubMenuItem);
			ApplyRefactoring(ea.TextDocument, ea.Element, targetResFileName);
		}

		/// <summary>
		/// Marks every range to be replaced with an insert symbol at its top and a strikethrough.
		/// Replace-all uses ea.MethodOrPropertyAccessor as the scope; ranges are cloned before
		/// being added.
		/// </summary>
		private void PreparePreview(DevExpress.SolriNex.Core.PrepareContentPreviewEventArgs ea, ExtractToResourceType extractType) {
			PrimitiveExpression active = GetActiveStringExpression(ea.Element);
			if (active == null)
				return;

			SourceRangeCollection eleRanges = new SourceRangeCollection();
			if (extractType == ExtractToResourceType.AllInstances) {
				LanguageElement scope = ea.MethodOrPropertyAccessor;
				ArrayList children = SolriNex.Refactoring.FindAllPrimitiveExpressions(scope, active.Name);
				if (children == null)
					return;
				for (int i = children.Count - 1; i >= 0; i--) {
					LanguageElement element = (LanguageElement)children[i];
					eleRanges.Add(element.Range.Clone());
				}
			}
			else {
				eleRanges.Add(active.Range.Clone());
			}

			foreach (SourceRange eleRange in eleRanges) {
				ea.AddInsertSymbol(eleRange.Top);
				ea.AddStrikethrough(eleRange);
			}
		}

		private void rpExtractString_PreparePreview(object sender, DevExpress.SolriNex.Core.PrepareContentPreviewEventArgs ea) {
			PreparePreview(ea, ExtractToResourceType.SingleInstance);
		}

		private void rpExtractStringRA_PreparePreview(object sender, DevExpress.SolriNex.Core.PrepareContentPreviewEventArgs ea) {
			PreparePreview(ea, ExtractToResourceType.AllInstances);
		}
		#endregion
	}
}
