/*
 * Registers a C/C++ refactoring that moves a method body out of a class in a header file into the
 * header's paired source file and leaves only a prototype in the class. The availability check
 * resets per-run state and accepts only unqualified methods in a non-template class whose header
 * has a findable implementation file. Applying runs inside one multi-file compound action: it cuts
 * the method with its comments, inserts a prototype in its place, rewrites a clone into an
 * out-of-class definition, and inserts that clone into the implementation file. The
 * wrap-in-namespace flag and the cached document are shared between steps, and the insertion-point
 * lookup can clear that flag.
 */
using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using UI = DevExpress.Refactor.Core.UI;

namespace Refactor_MoveMethod {
	public class MoveMethodToSourceFilePlugIn : StandardPlugIn
	{
		/// <summary>
		/// Created in InitializeComponent, which wires its availability, language and apply events
		/// to the handlers at the end of this class.
		/// </summary>
		private RefactoringProvider rpMoveMethod;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Cached target document: set from the apply event, or read lazily from the active
		/// document by the TextDocument property.
		/// </summary>
		private TextDocument _TextDocument;
		/// <summary>
		/// True when the moved method must be emitted inside a copy of its namespace block; set per
		/// apply, and cleared when the implementation file already has a non-empty matching
		/// namespace.
		/// </summary>
		private bool _WrapMethodInsideNamespace;
		#region Constructor
		public MoveMethodToSourceFilePlugIn()
		{
			// The following call is required for Windows.Forms designer support.
			InitializeComponent();
			// Must run after InitializeComponent, because rpMoveMethod does not exist until then;
			// it replaces the designer's text with the UI resource strings.
			LoadUserInterfaceText();
		}
		#endregion
		#region UI
		public void LoadUserInterfaceText()
		{
			rpMoveMethod.DisplayName = UI.MoveMethodToSourceFile.Name;
			rpMoveMethod.Description = UI.MoveMethodToSourceFile.Description;
			rpMoveMethod.ActionHintText = UI.MoveMethodToSourceFile.ActionHintText;
		}
		#endregion
		#region Plugin
		/// <summary>
		/// Adds nothing beyond the base behaviour.
		/// </summary>
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#endregion
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			rpMoveMethod = new DevExpress.Refactor.Core.RefactoringProvider(components);
			((System.ComponentModel.ISupportInitialize)(this.rpMoveMethod)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpMoveMethod
			// 
			this.rpMoveMethod.ActionHintText = "$Move Method";
			this.rpMoveMethod.AutoActivate = true;
			this.rpMoveMethod.AutoUndo = false;
			this.rpMoveMethod.Description = "$Moves this method\'s implementation to the corresponding source file, leaving o" +
				"nly a method declaration in the header file.";
			this.rpMoveMethod.ProviderName = "Move Method to Source File";
			this.rpMoveMethod.Register = true;
			this.rpMoveMethod.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpMoveMethod_CheckAvailability);
			this.rpMoveMethod.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpMoveMethod_LanguageSupported);
			this.rpMoveMethod.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpMoveMethod_Apply);
			((System.ComponentModel.ISupportInitialize)(this.rpMoveMethod)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion
		#region Helper methods
		/// <summary>
		/// Name tests run on the lower-cased file name, source suffixes first: "Widget.cpp" gives
		/// false and "Widget.h" gives true; a null file or any other suffix gives false.
		/// </summary>
		private bool IsInsideHeaderFile(SourceFile file)
		{
			if (file == null)
				return false;
			string fileName = Path.GetFileName(file.Name).ToLower();
			if (fileName.EndsWith("cpp") || fileName.EndsWith("c"))
				return false;
			if (fileName.EndsWith("hpp") || fileName.EndsWith("h"))
				return true;
			return false;
		}
		/// <summary>
		/// Each check mirrors something the apply step depends on: a header location, an owning
		/// class, no template wrapper, and an implementation file to receive the body.
		/// </summary>
		private bool IsPossibleToMoveMethod(Method method)
		{
			if(method == null)
				return false;
			if(!IsInsideHeaderFile(method.FileNode))
				return false;
			TypeDeclaration methodType = GetTypeDeclaration(method);
			if(methodType == null)
				return false;
			if(methodType.Parent is TemplateModifier)
				return false;
			SourceFile implementationFile = FindImplementationSourceFile(methodType.FileNode);
			if(implementationFile == null)
				return false;
			return true;
		}
		/// <summary>
		/// Caret and selection rules are delegated to MoveMethodHelper; only then are the
		/// header-specific conditions checked.
		/// </summary>
		private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
		{
			if (ea == null)
				return RefactoringAvailability.Unavailable;
			Method method = ea.Element as Method;
			if(!MoveMethodHelper.MoveMethodAvailable(method, ea.TextView.Selection, ea.Caret))
				return RefactoringAvailability.Unavailable;
			if(!IsPossibleToMoveMethod(method))
				return RefactoringAvailability.Unavailable;
			return RefactoringAvailability.Available;
		}
		/// <summary>
		/// An empty list counts as all comments, so a file with no nodes and one holding only
		/// comments both take the end-of-file insertion path.
		/// </summary>
		private bool AllNodesAreComments(NodeList nodes)
		{
			if (nodes == null)
				return false;
			for (int i = 0; i < nodes.Count; i++)
			{
				if(!(nodes[i] is Comment))
					return false;
			}
			return true;
		}
		/// <summary>
		/// Default argument values are cleared on the clone, so the generated out-of-class
		/// definition has none; the prototype left in the class is built from the original method.
		/// </summary>
		private void ConvertMethodParameters(Method method)
		{
			if (method == null)
				return;
			for (int i = 0; i < method.ParameterCount; i++)
			{
				Param param = method.Parameters[i] as Param;
				if(param != null)
				{
					param.DefaultValue = String.Empty;
					param.DefaultValueExpression = null;
				}
			}
		}
		/// <summary>
		/// Fallback used only when no implementation file is found: it looks for an existing
		/// out-of-class method of the same type to insert after.
		/// </summary>
		private Method FindImplementationOfType(TypeDeclaration typeDeclaration)
		{
			if (typeDeclaration == null)
				return null;
			ProjectElement activeProject = SolriNex.Source.ActiveProject;
			if (activeProject == null)
				return null;
			return FindMethodImplementationOfType(activeProject, typeDeclaration.Name);
		}
		/// <summary>
		/// The same-base-name match is tried before scanning include directives; either returns the
		/// first hit in project file order.
		/// </summary>
		private SourceFile FindImplementationSourceFile(SourceFile activeSourceFile)
		{
			if (activeSourceFile == null)
				return null;
			ProjectElement activeProject = SolriNex.Source.ActiveProject;
			if (activeProject == null)
				return null;
			SourceFile implementationSourceFile = FindSourceFileWithNameLikeHeader(activeProject, activeSourceFile);
			if(implementationSourceFile != null)
				return implementationSourceFile;
			SourceFile implementationSourceFileWithDirective = FindSourceFileWithDirective(activeProject, activeSourceFile);
			if(implementationSourceFileWithDirective != null)
				return implementationSourceFileWithDirective;
			return null;
		}
		/// <summary>
		/// Depth-first search that does not descend into methods and returns the first method whose
		/// name qualifier equals typeName, e.g. Widget::Draw for "Widget".
		/// </summary>
		private Method FindMethodImplementationInNodes(NodeList nodes, string typeName)
		{
			if (nodes == null || SolriNex.StrUtil.IsNullOrEmpty(typeName))
				return null;
			foreach (LanguageElement node in nodes)
			{
				if (node is Method)
				{
					Method method = (Method)node;
					if (method.NameQualifier != null && method.NameQualifier.Name == typeName)
						return method;
					continue;
				}
				Method result = FindMethodImplementationInNodes(node.Nodes, typeName);
				if (result != null)
					return result;
			}
			return null;
		}
		private Method FindMethodImplementationOfType(ProjectElement project, string typeName)
		{
			if (project == null || SolriNex.StrUtil.IsNullOrEmpty(typeName))
				return null;
			// Only open files are searched, so a qualified method in a closed file is not found
			// here.
			foreach (SourceFile sourceFile in project.AllOpenFiles)
			{
				Method method = FindMethodImplementationInNodes(sourceFile.Nodes, typeName);
				if (method != null)
					return method;
			}
			return null;
		}
		private SourceFile FindSourceFileWithDirective(ProjectElement project, SourceFile activeSourceFile)
		{
			if (activeSourceFile == null || project == null)
				return null;
			// Compared by file name only; any include entry containing that text as a substring
			// counts as a match.
			string activeSourceFilePath = Path.GetFileName(activeSourceFile.Name);
			if (activeSourceFilePath.ToLower() == "stdafx.h") //If we include this file, search results will be irrelevant.
				return null;
			foreach (SourceFile file in project.AllFiles)
			{
				SortedList includeDirectiveList = file.IncludeDirectiveList;
				if (includeDirectiveList == null || includeDirectiveList.Count < 1)
					continue;
				foreach (DictionaryEntry entry in includeDirectiveList)
				{
					if (((string)entry.Value).IndexOf(activeSourceFilePath) != -1)
					{
						return file;
					}
				}
			}
			return null;
		}
		private SourceFile FindSourceFileWithNameLikeHeader(ProjectElement project, SourceFile activeSourceFile)
		{
			if (project == null || activeSourceFile == null)
				return null;
			string activeSourceFilePath = activeSourceFile.Name;
			// E.g. header "src/Widget.h" matches "Widget.cpp": equal base names, different full
			// names, so the header itself is skipped; the comparison is case-sensitive.
			string activeSourceFileNameWithoutExtension = Path.GetFileNameWithoutExtension(activeSourceFilePath);
			foreach (SourceFile file in project.AllFiles)
			{
				string sourceFileNameWithoutExtension = Path.GetFileNameWithoutExtension(file.Name);
				if (sourceFileNameWithoutExtension == activeSourceFileNameWithoutExtension && Path.GetFileName(activeSourceFilePath) != Path.GetFileName(file.Name))
					return file;
			}
			return null;
		}
		/// <summary>
		/// Returns where the body goes; as a side effect it clears _WrapMethodInsideNamespace when
		/// it places the code inside an existing namespace, so callers must read the flag after
		/// calling this.
		/// </summary>
		private SourcePoint GetMethodInsertionPoint(SourceFile implementationFile, Namespace nsp, string typeName)
		{
			if (implementationFile == null)
				return SourcePoint.Empty;
			int nodesCount = implementationFile.NodeCount;
			if (nodesCount == 0 || AllNodesAreComments(implementationFile.Nodes))
				return implementationFile.Range.End;
			foreach (Namespace implementationNamespace in implementationFile.AllNamespaces)
			{
				if (nsp != null && implementationNamespace.Name == nsp.Name && implementationNamespace.NodeCount > 0)
				{
					_WrapMethodInsideNamespace = false;
					LanguageElement lastElement = (LanguageElement)implementationNamespace.Nodes[implementationNamespace.NodeCount - 1];
					return lastElement.Range.End;
				}
			}
			// With no matching namespace, the code goes after the last top-level node, or at the
			// file end when that node is a namespace reference.
			LanguageElement lastNode = (LanguageElement)implementationFile.Nodes[nodesCount - 1];
			if (lastNode is NamespaceReference)
				return implementationFile.Range.End;
			return lastNode.Range.End;
		}
		private string GetPrototypeCode(MethodPrototype prototype)
		{
			if (prototype == null)
				return String.Empty;
			return MoveMethodHelper.GenerateElementCode(prototype, false);
		}
		/// <summary>
		/// Converts the in-class clone into an out-of-class definition by changing its name,
		/// modifiers and body in place.
		/// </summary>
		private Method GetResultMethodClone(TypeDeclaration typeDeclaration, Method clone)
		{
			string resultName = clone.Location;
			// Location is dot-separated, e.g. N.Widget.Draw; dots become the language's type
			// access operator, and the namespace prefix is stripped when the code will be wrapped
			// in that namespace.
			resultName = resultName.Replace(".", SolriNex.Language.TypeAccessOperator);
			Namespace parentNamespace = typeDeclaration.GetParentNamespace();
			if (_WrapMethodInsideNamespace && parentNamespace != null && resultName.StartsWith(parentNamespace.Name + SolriNex.Language.TypeAccessOperator))
				resultName = resultName.Substring(parentNamespace.Name.Length + SolriNex.Language.TypeAccessOperator.Length);
			clone.Name = resultName;
			// These modifiers are cleared for the definition, and a destructor's method type is
			// reset to Method.
			clone.IsVirtual = false;
			clone.IsExplicit = false;
			clone.IsStatic = false;
			if (clone.IsDestructor)
				clone.MethodType = MethodTypeEnum.Method;
			ConvertMethodParameters(clone);
			// Operators get an explicit qualifier from the type name and the "operator " prefix,
			// and the flag is cleared, so the name is emitted as written.
			if (clone.IsClassOperator)
			{
				clone.NameQualifier = new SnippetExpression(typeDeclaration.Name);
				clone.Name = "operator "+clone.Name;
				clone.IsClassOperator = false;
			}
			// A value-returning function with no statements gets a return of the type's default
			// initializer, so the moved body still returns a value.
			if (clone.MethodType == MethodTypeEnum.Function && clone.NodeCount == 0)
			{
				Return returnDefaultValue = new Return(DevExpress.SolriNex.StructuralParser.CodeAnalysis.DefaultValueGenerator.GetDefaultInitializerForType(clone.MemberTypeReference));
				clone.AddNode(returnDefaultValue);
			}
			return clone;
		}
		/// <summary>
		/// Returns the owning class only for unqualified methods, i.e. those defined inside the
		/// class body; a qualified definition yields null and the refactoring is unavailable.
		/// </summary>
		private TypeDeclaration GetTypeDeclaration(Method method)
		{
			if (method == null)
				return null;
			if (method.NameQualifier == null)
				return method.GetParentClass();
			return null;
		}
		private void InsertMethodImplementationAfter(Method implementation, Method method)
		{
			if (implementation == null || method == null)
				return;
			string insertionString = MoveMethodHelper.GetMethodCode(method);
			// Blank lines on both sides separate the new method from the existing one it follows.
			insertionString = "\r\n" + insertionString + "\r\n";
			SourcePoint insertionPoint = implementation.Range.End;
			TextDocument document = (TextDocument)implementation.Document;
			if (document == null)
				return;
			SourceRange insertionRange = document.InsertText(insertionPoint, insertionString);
			document.Format(insertionRange);
		}
		private void InsertMethodImplementationInFileDocument(TextDocument document, SourcePoint pointToInsert, string methodCode)
		{
			if (document == null || SolriNex.StrUtil.IsNullOrEmpty(methodCode))
				return;
			SourceRange insertedRange = document.InsertText(pointToInsert, methodCode);
			document.Format(insertedRange);
		}
		private void InsertMethodImplementationInFileOnDisk(SourceFile implementationFile, SourcePoint pointToInsert, string methodCode)
		{
			if (implementationFile == null || SolriNex.StrUtil.IsNullOrEmpty(methodCode))
				return;
			DevExpress.SolriNex.Core.Replacement.FileChangeCollection replacements = new DevExpress.SolriNex.Core.Replacement.FileChangeCollection();
			replacements.Add(new DevExpress.SolriNex.Core.Replacement.FileChange(implementationFile.Name, new SourceRange(pointToInsert, pointToInsert), methodCode));
			SolriNex.File.ApplyChanges(replacements, false);
		}
		/// <summary>
		/// The insertion point is computed before the wrap check because GetMethodInsertionPoint
		/// may clear the wrap flag.
		/// </summary>
		private void InsertMethodImplementationInFile(SourceFile implementationFile, Namespace nsp, Method method, string typeName)
		{
			if (implementationFile == null || method == null)
				return;
			string insertionString = "\r\n"+MoveMethodHelper.GetMethodCode(method, false);
			TextDocument document = (TextDocument)implementationFile.Document;
			SourcePoint pointToInsert = GetMethodInsertionPoint(implementationFile, nsp, typeName);
			if (_WrapMethodInsideNamespace)
				insertionString = WrapInsideNamespace(nsp, insertionString);
			// With no open text document, the change is applied to the file on disk through a file
			// change collection.
			if (document == null)
			{
				InsertMethodImplementationInFileOnDisk(implementationFile, pointToInsert, insertionString);
				return;
			}
			InsertMethodImplementationInFileDocument(document, pointToInsert, insertionString);
		}
		private void InsertMethodImplementation(SourceFile activeSourceFile, TypeDeclaration typeDeclaration, Method method)
		{
			if (typeDeclaration == null || method == null)
				return;
			// The given file is the header that holds the type; its implementation counterpart is
			// searched again here, with an open qualified method of the type as fallback.
			SourceFile implementationSourceFile = FindImplementationSourceFile(activeSourceFile);
			if (implementationSourceFile != null)
			{
				Namespace nsp = typeDeclaration.GetParentNamespace();
				InsertMethodImplementationInFile(implementationSourceFile, nsp, method, typeDeclaration.Name);
				return;
			}
			Method implementation = FindImplementationOfType(typeDeclaration);
			if (implementation != null)
			{
				InsertMethodImplementationAfter(implementation, method);
				return;
			}
			Log.SendErrorWithStackTrace("Could not find the file where implementation should go.");
		}
		private void InsertMethodPrototype(SourcePoint start, Method method)
		{
			if (method == null)
				return;
			// The prototype is built from the original method, so it keeps defaults and modifiers
			// that the clone loses.
			MethodPrototype prototype = method.CreateMethodPrototype();
			string prototypeName = prototype.Name;
			if (method.IsClassOperator)
				prototypeName = "operator "+prototypeName;
			// The caret and block-anchor text commands around the name are handed to the
			// text-expansion insert together with the prototype code.
			prototype.Name = DevExpress.ZenmeRix.Constants.TextCommands.Caret + prototypeName + DevExpress.ZenmeRix.Constants.TextCommands.BlockAnchor;
			string prototypeCode = GetPrototypeCode(prototype);
			SolriNex.TextExpansions.Insert(TextDocument, start, prototypeCode, false, true);
		}
		private void RemoveSourceMethod(SourceRange methodRange)
		{
			TextDocument.DeleteText(methodRange);
		}
		private string WrapInsideNamespace(Namespace nsp, string methodCode)
		{
			if (nsp == null)
				return methodCode;
			// A copy of the namespace with its members removed serves as a template: the language
			// generator wraps the method code in it, and the final line terminator is dropped.
			Namespace nspClone = (Namespace)nsp.Clone();
			nspClone.RemoveAllNodes();
			nspClone.AddNode(new SnippetCodeElement(methodCode.TrimStart('\r', '\n')));
			string nspCloneGeneratedCode = SolriNex.Language.GenerateElement(nspClone);
			return "\r\n" + SolriNex.StrUtil.RemoveLastLineTerminator(nspCloneGeneratedCode);
		}
		private void MoveMethodFromTypeDeclaration(TypeDeclaration typeDeclaration, Method method)
		{
			if (typeDeclaration == null || method == null)
				return;
			SourceFile implementationSourceFile = typeDeclaration.FileNode;
			BlockElements selectionElements = BlockElements.Methods | BlockElements.LeadingComments | BlockElements.InlineComments | BlockElements.TrailingComments;
			// The range is cloned and the method cloned and re-parented before the text is
			// deleted, because deletion changes the source the original nodes describe; the clone
			// keeps its parent so Location still resolves the type and namespace.
			SourceRange methodRange = method.GetFullBlockCutRange(selectionElements).Clone();
			Method methodClone = method.Clone() as Method;
			methodClone.SetParent(method.Parent);
			// Order matters: the text is removed first, then the prototype goes at the old start
			// point, then the implementation goes into the other file.
			RemoveSourceMethod(methodRange);
			InsertMethodPrototype(methodRange.Start, method);
			Method resultMethod = GetResultMethodClone(typeDeclaration, methodClone);
			InsertMethodImplementation(implementationSourceFile, typeDeclaration, resultMethod);
		}
		private void ApplyRefactoring(Method method)
		{
			if (method == null)
			{
				Log.SendErrorWithStackTrace("Active method is null.");
				return;
			}
			TypeDeclaration methodType = GetTypeDeclaration(method);
			if (methodType == null)
			{
				Log.SendErrorWithStackTrace("Can't find method's type declaration.");
				return;
			}
			// The initial value of the wrap flag; GetMethodInsertionPoint may clear it later.
			this._WrapMethodInsideNamespace = methodType.GetParentNamespace() != null;
			MoveMethodFromTypeDeclaration(methodType, method);
		}
		/// <summary>
		/// Called at each availability check, so no flag or document carries over from an earlier
		/// run.
		/// </summary>
		private void InitializeFields()
		{
			_WrapMethodInsideNamespace = false;
			this._TextDocument = null;
		}
		#endregion
		#region Properties
		/// <summary>
		/// Reads the active document only when nothing was cached, so during apply the event's
		/// document is used.
		/// </summary>
		private TextDocument TextDocument
		{
			get
			{
				if (this._TextDocument == null)
					this._TextDocument = SolriNex.Documents.ActiveTextDocument;
				return _TextDocument;
			}
		}
		#endregion
		#region Refactoring event handlers
		private void rpMoveMethod_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			// Only the "C/C++" language ID enables the provider.
			ea.Handled = ea.LanguageID == "C/C++";
		}
		private void rpMoveMethod_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			InitializeFields();
			ea.Availability = GetAvailability(ea);
		}
		private void rpMoveMethod_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			// AutoUndo is off, so this action groups the header and implementation edits across
			// files; Close runs in finally even if the refactoring throws.
			DevExpress.ZenmeRix.TextBuffers.ICompoundAction compoundAction = SolriNex.TextBuffers.NewMultiFileCompoundAction(rpMoveMethod.DisplayName, true);
			try
			{
				this._TextDocument = ea.TextDocument;
				ApplyRefactoring(ea.Element as Method);
			}
			finally
			{
				compoundAction.Close();
			}
		}
		#endregion
	}
}
