/*
 * Offers a refactoring that turns an ordinary method into an extension method on one of its
 * parameters, for C# and Visual Basic. During the availability check, GetAvailability validates
 * the method at the caret, fills _Method, _Targets and _SelectedTarget, and adds one submenu item
 * per candidate target. Apply then resolves the chosen target and starts the target picker in the
 * right text view. When a location is picked, Refactor runs Refactoring inside one multi-file
 * compound action: it deletes the old method, rewrites call sites to call through the parameter,
 * adds imports, and inserts the converted method into an existing extension-holding type or a new
 * static class or module. ClearFields resets the shared fields at the start of every check, after
 * the refactoring, and on cancel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.Refactor.Core;
using DevExpress.ZenmeRix.Constants;
using DevExpress.SolriNex.Diagnostics.Core;
using DevExpress.ZenmeRix.TextBuffers;
using Attribute = DevExpress.SolriNex.StructuralParser.Attribute;

namespace Refactor_MakeExtensionMethod {
	public partial class MakeExtensionMethodPlugIn : StandardPlugIn {
		/// <summary>
		/// Imported into the active Visual Basic file when a new module is created, because the
		/// Extension attribute added by AddVBExtensionAttribute is declared in this namespace.
		/// </summary>
		const string STR_SystemRuntimeCompilerServices = "System.Runtime.CompilerServices";

		/// <summary>
		/// Method being converted; set during the availability check and read later by Apply and by
		/// the target-selected handler.
		/// </summary>
		Method _Method;
		/// <summary>
		/// Created fresh on each successful availability check; used later to find existing imports
		/// and where to insert new ones.
		/// </summary>
		UsedNamespaceHelper _UsedNamespaceHelper;
		/// <summary>
		/// Preselected when exactly one candidate exists; otherwise filled in Apply from the chosen
		/// submenu item.
		/// </summary>
		MakeExtensionMethodItem _SelectedTarget;
		/// <summary>
		/// Candidates from the last availability check; Apply looks one up by submenu item name.
		/// </summary>
		MakeExtensionMethodItems _Targets;

		public MakeExtensionMethodPlugIn() {
			InitializeComponent();
		}
		#region StandardPlugIn

		/// <summary>
		/// Runs after base initialization so the designer's empty texts are replaced with the
		/// display name, hint and description.
		/// </summary>
		public override void InitializePlugIn() {
			base.InitializePlugIn();
			LoadUserInterface();
		}

		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		#endregion

		void LoadUserInterface() {
			rpMakeExtensionMethod.DisplayName = DevExpress.Refactor.Core.UI.MakeExtensionMethod.Name;
			rpMakeExtensionMethod.ActionHintText = DevExpress.Refactor.Core.UI.MakeExtensionMethod.Name;
			rpMakeExtensionMethod.Description = DevExpress.Refactor.Core.UI.MakeExtensionMethod.Description;
		}
		/// <summary>
		/// Activates the document holding the element before checking that it is a text document,
		/// then returns its first view; null when the element, its file, the open document or a
		/// text document is missing.
		/// </summary>
		TextView GetTextView(LanguageElement element) {
			if(element == null)
				return null;
			SourceFile file = element.FileNode;
			if(file == null)
				return null;
			Document doc = SolriNex.Documents.Get(file.Name);
			if(doc == null)
				return null;
			doc.Activate();
			if(!(doc is TextDocument))
				return null;
			TextDocument textDoc = doc as TextDocument;
			return textDoc.FirstView;
		}
		/// <summary>
		/// Accepts the method itself or a type reference whose direct parent is a method, such as a
		/// return type in the header; anything else yields null.
		/// </summary>
		Method GetActiveMethod(LanguageElement element) {
			Method method = element as Method;
			if(method == null && element is TypeReferenceExpression)
				method = element.Parent as Method;
			return method;
		}
		void ClearFields() {
			_Method = null;
			_SelectedTarget = null;
			_Targets = null;
			_UsedNamespaceHelper = null;
		}
		/// <summary>
		/// Chooses between Visual Basic forms (module, Extension attribute, ByRef allowed) and C#
		/// forms (static class, extension parameter) throughout.
		/// </summary>
		bool IsBasic {
			get { return SolriNex.Language.IsBasic; }
		}
		/// <summary>
		/// The selection must cover exactly the method name, in either direction: for a name
		/// spanning 10 to 15, both 10..15 and a reversed 15..10 are accepted.
		/// </summary>
		bool IsValidSelection(Method method, SourceRange selection) {
			if(method == null)
				return false;
			return method.NameRange == selection || (method.NameRange.Start == selection.End && method.NameRange.End == selection.Start);
		}
		/// <summary>
		/// The active project is the preferred search scope; the active source file is used only
		/// when no project is active.
		/// </summary>
		LanguageElement GetScope() {
			LanguageElement scope = SolriNex.Source.ActiveProject;
			if(scope == null)
				scope = SolriNex.Source.ActiveSourceFile;
			return scope;
		}
		bool AttributesSectionContainExtension(AttributeSection section) {
			if(section == null)
				return false;
			ElementEnumerable attributes = new ElementEnumerable(section, LanguageElementType.Attribute, true);
			foreach(Attribute attribute in attributes)
				if(attribute.Name == "Extension")
					return true;
			return false;
		}
		/// <summary>
		/// A type counts as an existing target only if it holds at least one extension method; a
		/// class must also be static, while other type declarations skip that test.
		/// </summary>
		bool ContainsExtensions(TypeDeclaration scope) {
			if(scope == null)
				return false;
			if(scope is Class && !((Class)scope).IsStatic)
				return false;
			ElementEnumerable methods = new ElementEnumerable(scope, LanguageElementType.Method, true);
			foreach(Method method in methods) {
				// In C# the attribute loop below is never reached, since each method either
				// continues or returns here.
				if(!IsBasic) {
					if(method.ParameterCount < 1 || !(method.Parameters[0] is ExtensionMethodParam))
						continue;
					return true;
				}
				foreach(AttributeSection section in method.AttributeSections)
					if(AttributesSectionContainExtension(section))
						return true;
			}
			return false;
		}
		/// <summary>
		/// Rejects optional parameters, any direction other than In or Ref (Ref only in Visual
		/// Basic), and pointer or generic type references; a parameter with no type detail passes.
		/// </summary>
		bool IsValidParam(Param param) {
			if(param == null)
				return false;
			if(param.IsOptional)
				return false;
			if(param.Direction != ArgumentDirection.In && param.Direction != ArgumentDirection.Ref)
				return false;
			if(!IsBasic && param.Direction == ArgumentDirection.Ref)
				return false;
			if(param.FirstDetail != null) {
				TypeReferenceExpression type = param.FirstDetail as TypeReferenceExpression;
				if(type != null) {
					if(type.IsPointerType || type.IsGeneric)
						return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Returns null for null parameters or no scope. Otherwise builds one item per valid
		/// parameter for each extension-holding type found; with none, one item per valid parameter
		/// with a null class candidate. Example: parameters (string s, int n) and one extension
		/// class E give items (s, E) and (n, E).
		/// </summary>
		MakeExtensionMethodItems GetAvailableTargets(LanguageElementCollection parameters) {
			if(parameters == null)
				return null;
			LanguageElement scope = GetScope();
			if(scope == null)
				return null;
			MakeExtensionMethodItems result = new MakeExtensionMethodItems();
			ProjectElement project = SolriNex.Source.ActiveProject;
			if(project != null)
				GetAvailableTargetsFromProject(parameters, result, project);
			else
				GetAvailableTargetsFromScope(parameters, scope, result);
			if(result.Count == 0) {
				AddItemsFromParameters(parameters, result, null);
			}
			result.Sort();
			return result;
		}
		void GetAvailableTargetsFromProject(LanguageElementCollection parameters, MakeExtensionMethodItems result, ProjectElement proj) {
			if(proj == null)
				return;
			// Each top-level node of the project is searched as its own scope; nodes that are not
			// language elements are skipped.
			for(int i = 0; i < proj.NodeCount; i++) {
				LanguageElement element = proj.Nodes[i] as LanguageElement;
				if(element == null)
					continue;
				GetAvailableTargetsFromScope(parameters, element, result);
			}
		}
		void GetAvailableTargetsFromScope(LanguageElementCollection parameters, LanguageElement scope, MakeExtensionMethodItems result) {
			if(scope == null)
				return;
			// Each class or module of the scope that holds extension methods already is a target.
			foreach(TypeDeclaration type in new ElementEnumerable(scope, typeof(TypeDeclaration), true))
				if(ContainsExtensions(type))
					AddItemsFromParameters(parameters, result, type);
		}
		/// <summary>
		/// The parameter position i is kept in the item so call sites can later remove the matching
		/// argument; items the collection already contains are not added again.
		/// </summary>
		void AddItemsFromParameters(LanguageElementCollection parameters, MakeExtensionMethodItems result, TypeDeclaration classCandidate) {
			for(int i = 0; i < parameters.Count; i++) {
				Param param = (Param)parameters[i];
				if(!IsValidParam(param))
					continue;
				MakeExtensionMethodItem item = new MakeExtensionMethodItem(param, i, classCandidate);
				if(!result.Contains(item))
					result.Add(item);
			}
		}
		/// <summary>
		/// Targets are recomputed on every check. A single target is preselected so Apply needn't
		/// read the submenu; every target still gets an item, labelled with the create-new format
		/// when IsNewTarget is set and the use-class format otherwise.
		/// </summary>
		bool CanAddSubMenuItems(Method method, CheckContentAvailabilityEventArgs ea) {
			if(method == null || ea == null)
				return false;
			_SelectedTarget = null;
			_Targets = GetAvailableTargets(method.Parameters);
			if(_Targets == null || _Targets.Count == 0)
				return false;
			if(_Targets.Count == 1)
				_SelectedTarget = _Targets[0];
			foreach(MakeExtensionMethodItem item in _Targets) {
				string subMenuItemName = string.Format(DevExpress.Refactor.Core.UI.MakeExtensionMethod.UseClass, item.TargetName, item.Name);
				if(item.IsNewTarget)
					subMenuItemName = string.Format(DevExpress.Refactor.Core.UI.MakeExtensionMethod.CreateNew, item.Name);
				ea.AddSubMenuItem(item.SubmenuIndex, subMenuItemName);
			}
			return true;
		}
		/// <summary>
		/// For each expression outside a parameter declaration, walks to the outermost qualifier. A
		/// base reference fails at once. Otherwise a declaration resolved in source, not in a
		/// referenced assembly, must lie inside the method, unless it is some other extension
		/// method. So locals and recursive calls pass, calls to other extension methods pass, and
		/// references to members declared elsewhere in the solution fail.
		/// </summary>
		bool HasValidExpressions(Method method) {
			if(method == null)
				return false;
			// BeginResolve and EndResolve bracket all lookups; the finally block ends resolving
			// even on an early false return.
			SourceTreeResolver resolver = new SourceTreeResolver();
			resolver.BeginResolve();
			try {
				ElementEnumerable expressions = new ElementEnumerable(method, true);
				foreach(LanguageElement element in expressions) {
					Expression expression = element as Expression;
					if(expression == null)
						continue;
					if(expression.Parent != null && expression.Parent is Param)
						continue;
					// Empty-bodied loop: for a.b.c it stops at a, so the tests below see the root
					// of the qualified chain.
					for(; expression != null && expression is IHasQualifier && ((IHasQualifier)expression).Qualifier != null; expression = ((IHasQualifier)expression).Qualifier)
						;
					if(expression is BaseReferenceExpression)
						return false;
					if(expression != null && (expression.Parent == null || !(expression.Parent is Param))) {
						IElement declaration = resolver.GetDeclaration(expression);
						if(declaration != null) {
							LanguageElement element1 = declaration.ToLanguageElement();
							if(element1 != null) {
								Method method1 = element1 as Method;
								if(method1 == null || LiteModelUtils.DeclarationsMatch(new SourceTreeResolver(), method1, method) ||
									!IsExtensionMethod(method1)) {
									if(!declaration.InReferencedAssembly) {
										if(!method.Range.Contains(element1.Range))
											return false;
									}
								}
							}
						}
					}
				}
			} finally {
				resolver.EndResolve();
			}
			return true;
		}
		/// <summary>
		/// Visual Basic first checks the Extension attribute; in both languages a leading
		/// ExtensionMethodParam also marks an extension method.
		/// </summary>
		bool IsExtensionMethod(Method method) {
			if(method == null) {
				return false;
			}
			if(IsBasic) {
				foreach(AttributeSection section in method.AttributeSections) {
					if(AttributesSectionContainExtension(section)) {
						return true;
					}
				}
			}
			if(method.ParameterCount != 0 && method.Parameters[0] is ExtensionMethodParam)
				return true;
			return false;
		}
		/// <summary>
		/// Rejects abstract methods, constructors, entry points, prototypes, overrides, virtuals,
		/// event handlers, externs, explicit or implicit interface implementations, DllImport
		/// methods and interface members; the costly expression scan runs last.
		/// </summary>
		bool IsValidMethod(Method method) {
			if(method == null || method.IsAbstract || method.IsConstructor || method.IsMainProcedure() || method is MethodPrototype)
				return false;
			if(method.IsOverride || method.IsVirtual || method.IsEventHandler() || method.IsExtern || method.IsExplicitInterfaceMember)
				return false;
			if(method.HasDllImportAttribute)
				return false;
			if(LiteModelUtils.IsInterfaceImplementedMember(method))
				return false;
			IElement parent = method.Parent;
			if(parent is IInterfaceElement)
				return false;
			if(!HasValidExpressions(method))
				return false;
			return true;
		}
		bool GetAvailability(CheckContentAvailabilityEventArgs ea) {
			// Clearing first means a failed check leaves no state from an earlier one.
			ClearFields();
			if(ea == null)
				return false;
			// Requires Visual Studio 2008 or later.
			if(!SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2008))
				return false;
			_Method = GetActiveMethod(ea.Element);
			// IsExtensionMethod(null) is false, so a null method reaches IsValidMethod, which
			// rejects it before _Method.Range is read.
			if(IsExtensionMethod(_Method))
				return false;
			if(!IsValidMethod(_Method))
				return false;
			if(ea.SelectionExists && !IsValidSelection(_Method, ea.SelectionRange))
				return false;
			// Without a selection the caret must lie between the method start and the end of its
			// name, such as on modifiers, return type or name, not in parameters or body.
			SourceRange mehodNameRange = new SourceRange(_Method.Range.Start, _Method.NameRange.End);
			if(!ea.SelectionExists && !mehodNameRange.Contains(ea.Caret))
				return false;
			_UsedNamespaceHelper = new UsedNamespaceHelper();
			_UsedNamespaceHelper.Clear();
			return CanAddSubMenuItems(_Method, ea);
		}
		/// <summary>
		/// Without a preselected target the submenu item name is the key into _Targets; no submenu
		/// choice ends quietly, but a key yielding no target throws.
		/// </summary>
		void Apply(ApplyContentEventArgs ea) {
			if(_SelectedTarget == null) {
				if(ea.SelectedSubMenuItem == null)
					return;
				_SelectedTarget = _Targets[ea.SelectedSubMenuItem.Name];
			}
			if(_SelectedTarget == null)
				throw new NullReferenceException(string.Format("{0}: Selected target null.", DevExpress.Refactor.Core.UI.MakeExtensionMethod.Name));
			if(_Method == null)
				return;
			LanguageElement element = null;
			TextView textView = null;
			// A new target is placed within the method's own containing type in the active view;
			// an existing target opens the target type's document and starts at its first child
			// node.
			if(_SelectedTarget.IsNewTarget) {
				element = _Method.GetParentClassInterfaceStructOrModule();
				textView = SolriNex.TextViews.Active;
			} else {
				element = _SelectedTarget.TargetType.FirstNode;
				textView = GetTextView(_SelectedTarget.TargetType);
			}
			if(textView == null || element == null)
				return;
			// The picker later raises TargetSelected or Canceled; the provider stays active until
			// Refactor or the cancel handler deactivates it.
			tpMakeExtensionMethod.Start(textView, element, InsertCode.NewMethodCreationPoint);
			rpMakeExtensionMethod.Activate();
		}
		void AddVBExtensionAttribute(Method method) {
			AttributeSection section = new AttributeSection();
			Attribute attribute = new Attribute();
			attribute.Name = "Extension";
			section.AttributeCollection.Add(attribute);
			section.SetTarget(method);
			method.AttributeSections.Add(section);
		}
		/// <summary>
		/// Moves the chosen parameter to the front. C# replaces it with an ExtensionMethodParam of
		/// the same type and direction, named from item.Name; Visual Basic reinserts the original,
		/// since the attribute marks the method. Example: Foo(int n, string s) on s becomes
		/// Foo(this string s, int n).
		/// </summary>
		void SetExtensionParam(MakeExtensionMethodItem item, Method method) {
			if(item == null || method == null)
				return;
			Param oldParam = null;
			foreach(Param param in method.Parameters) {
				if(param == item.Parameter) {
					oldParam = param;
					method.Parameters.Remove(param);
					break;
				}
			}
			if(!IsBasic) {
				ExtensionMethodParam newParam = new ExtensionMethodParam(item.Parameter.MemberType, item.Name);
				newParam.Direction = oldParam.Direction;
				method.Parameters.Insert(0, newParam);
			} else
				method.Parameters.Insert(0, oldParam);
		}
		/// <summary>
		/// Changes the original method node in place and returns it. Visual Basic methods stay
		/// non-static because module members are already shared. With references, the name is
		/// wrapped as a linked identifier so the declaration and rewritten calls can be edited
		/// together.
		/// </summary>
		Method GetNewMethod(MakeExtensionMethodItem item, Method method, int referencesCount, string methodName) {
			SetExtensionParam(item, method);
			if(IsBasic)
				AddVBExtensionAttribute(method);
			method.Visibility = MemberVisibility.Public;
			method.IsStatic = !IsBasic;
			method.Name = referencesCount > 0 ? TextCommands.MultiLink(methodName) : methodName;
			// The node still sits in its old parent here, so an unsafe source type makes the
			// method unsafe.
			TypeDeclaration parentType = method.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
			if(parentType != null && parentType.IsUnsafe)
				method.IsUnsafe = true;
			return method;
		}
		/// <summary>
		/// Wraps the method, preceded by its doc comment, in a new public class (static in C#) or
		/// module named item.TargetName, and inserts the generated text at the picked point in the
		/// parameter's file.
		/// </summary>
		FileChange GetChangeMethodWithNewClass(MakeExtensionMethodItem item, Method method, SourcePoint insertionPoint) {
			if(item == null || method == null || insertionPoint.IsEmpty)
				return null;
			string path = item.Parameter.FileNode.Name;
			if(string.IsNullOrEmpty(path))
				return null;
			string newClassName = item.TargetName;
			TypeDeclaration newClass = null;
			if(!IsBasic) {
				newClass = new Class(newClassName);
				((Class)newClass).IsStatic = true;
			} else
				newClass = new Module(newClassName);
			newClass.Visibility = MemberVisibility.Public;
			if(method.DocComment != null)
				newClass.AddNode(method.DocComment);
			newClass.AddNode(method);
			string newFileCode = SolriNex.Language.GenerateElement(newClass);
			return new FileChange(path, new SourceRange(insertionPoint), newFileCode);
		}
		FileChange GetChangeForNewMethod(MakeExtensionMethodItem item, Method method, TargetPickerLocation location, int referencesCount, string methodName) {
			if(item == null || method == null)
				return null;
			Method newMethod = GetNewMethod(item, method, referencesCount, methodName);
			// Existing targets take the generated method at the picked point in the target type's
			// file.
			if(item.IsNewTarget)
				return GetChangeMethodWithNewClass(item, newMethod, location.InsertionPoint);
			string newMethodCoode = string.Empty;
			// A leading newline is added when no element follows the insertion point.
			if(location.BottomElement == null)
				newMethodCoode = Environment.NewLine;
			// method and newMethod are the same node, so testing either doc comment is equivalent.
			if(method.DocComment != null)
				newMethodCoode += SolriNex.Language.GenerateElement(newMethod.DocComment);
			newMethodCoode += SolriNex.Language.GenerateElement(newMethod);
			// The trailing line break is stripped in C#, and in Visual Basic only when no element
			// follows.
			if(!IsBasic || location.BottomElement == null)
				newMethodCoode = SolriNex.StrUtil.RemoveLastLineTerminator(newMethodCoode);
			return new FileChange(item.TargetType.FileNode.Name, new SourceRange(location.InsertionPoint), newMethodCoode);
		}
		/// <summary>
		/// Only direct calls carry argument lists; other reference kinds give null and are
		/// rewritten as TargetName.Method.
		/// </summary>
		ExpressionCollection GetArgs(LanguageElement reference) {
			if(reference == null)
				return null;
			if(reference is MethodCall)
				return ((MethodCall)reference).Arguments;
			if(reference is MethodCallExpression)
				return ((MethodCallExpression)reference).Arguments;
			return null;
		}
		/// <summary>
		/// Path and range are captured before the node is changed so the new text replaces the
		/// original span. Foo(a, b) on index 1 becomes b.NewName(a); a conditional cast qualifier
		/// is parenthesized, as in (x as T).NewName(). In Visual Basic a literal qualifier gets a
		/// Call prefix.
		/// </summary>
		void FillChangeForReference(LanguageElement reference, FileChangeCollection changes, string methodName, MakeExtensionMethodItem item) {
			if(reference == null || changes == null || item == null || string.IsNullOrEmpty(methodName))
				return;
			string path = reference.FileNode.Name;
			SourceRange range = reference.Range;
			reference.Name = methodName;
			ExpressionCollection args = GetArgs(reference);
			Expression paramExpression = null;
			if(args != null) {
				paramExpression = args[item.Index];
				if(paramExpression is IConditionalTypeCast) {
					paramExpression = new ParenthesizedExpression(paramExpression);
				}
				args.RemoveAt(item.Index);
				((IHasQualifier)reference).Qualifier = new MethodReferenceExpression(paramExpression, TextCommands.MultiLink(methodName), SourceRange.Empty);
			} else
				reference = new QualifiedElementReference(new ElementReferenceExpression(item.TargetName), TextCommands.MultiLink(methodName), SourceRange.Empty);
			string newText = SolriNex.Language.GenerateElement(reference);
			if(IsBasic && paramExpression is PrimitiveExpression)
				newText = "Call " + newText;
			newText = SolriNex.StrUtil.RemoveLastLineTerminator(newText);
			changes.Add(new FileChange(path, range, newText));
		}
		/// <summary>
		/// Each reference may be swapped for a matching element from the method's own tree before
		/// rewriting; for existing targets the target's namespace is imported into the calling file
		/// when the namespaces differ.
		/// </summary>
		void FillChangesForReferenses(LanguageElementCollection references, FileChangeCollection changes, string methodName, MakeExtensionMethodItem item, Method method) {
			if(references == null || changes == null || item == null || string.IsNullOrEmpty(methodName))
				return;
			foreach(LanguageElement referense in references) {
				LanguageElement language = FindReference(method, referense);
				if(language != null) {
					FillChangeForReference(language, changes, methodName, item);
					if(!item.IsNewTarget)
						AddNamespaceIfDifferent(item.TargetType, referense, changes);
				}
			}
		}
		/// <summary>
		/// Builds a new resolver per comparison and returns the first matching element in the
		/// method's subtree, falling back to the reference itself.
		/// </summary>
		LanguageElement FindReference(Method method, LanguageElement reference) {
			if(method == null || reference == null)
				return null;
			ElementEnumerable expressions = new ElementEnumerable(method, true);
			foreach(LanguageElement item in expressions)
				if(LiteModelUtils.DeclarationsMatch(new SourceTreeResolver(), reference, item)) {
					return item;
				}
			return reference;
		}
		void AddNamespaceIfNeeded(string usingFullName, SourceFile file, FileChangeCollection changes) {
			if(changes == null || file == null || string.IsNullOrEmpty(usingFullName))
				return;
			if(_UsedNamespaceHelper.IsFileContainsNamespace(file, usingFullName))
				return;
			string namespaceSting = SolriNex.Language.GenerateElement(new NamespaceReference(usingFullName));
			SourcePoint namespaceInsertionPoint = _UsedNamespaceHelper.GetNamespaceInsertionPoint(file);
			if(namespaceInsertionPoint.Line != 1 || namespaceInsertionPoint.Offset != 1)
				namespaceSting = Environment.NewLine + namespaceSting;
			foreach(FileChange change in changes) {
				if(change.Text == namespaceSting && change.Path == file.Name)
					return;
				if(change.Path == file.Name)
					if(change.Range.IsPoint && change.Range.Start == namespaceInsertionPoint) {
						change.Text = SolriNex.StrUtil.RemoveLastLineTerminator(change.Text) + namespaceSting;
						return;
					}
			}
			FileChange newChange = new FileChange(file.Name, new SourceRange(namespaceInsertionPoint), namespaceSting);
			if(!changes.Contains(newChange))
				changes.Add(newChange);
		}
		/// <summary>
		/// Imports the source's namespace into the target's file only when both sit in namespaces
		/// with different full names.
		/// </summary>
		void AddNamespaceIfDifferent(LanguageElement source, LanguageElement target, FileChangeCollection changes) {
			if(source == null || target == null)
				return;
			Namespace sourceNamespace = source.GetParentNamespace();
			Namespace targetNamespace = target.GetParentNamespace();
			if(sourceNamespace == null || targetNamespace == null || sourceNamespace.FullName == targetNamespace.FullName)
				return;
			SourceFile file = target.FileNode;
			if(file == null)
				return;
			AddNamespaceIfNeeded(sourceNamespace.FullName, file, changes);
		}
		/// <summary>
		/// For an existing target, copies every import of the method's file into the target file,
		/// then the method's own namespace if different.
		/// </summary>
		void AddNamespacesFromMethodToTarget(Method method, MakeExtensionMethodItem item, FileChangeCollection changes) {
			if(method == null || item == null || item.IsNewTarget)
				return;
			string[] sourceNamespeces = _UsedNamespaceHelper.GetNamespaces(method.FileNode);
			if(sourceNamespeces == null)
				return;
			SourceFile targetFile = item.TargetType.FileNode;
			if(targetFile == null)
				return;
			foreach(string namespaceName in sourceNamespeces)
				AddNamespaceIfNeeded(namespaceName, targetFile, changes);
			AddNamespaceIfDifferent(method, item.TargetType, changes);
		}
		/// <summary>
		/// Deletes from the earliest of the method, its attribute sections and its doc comment, up
		/// to the next sibling's start (or the method end when last), so the gap before the next
		/// member goes too.
		/// </summary>
		void DeleteOldMethod(Method method, FileChangeCollection changes) {
			SourcePoint end = method.Range.End;
			SourcePoint start = method.Range.Start;
			if(method.NextSibling != null)
				end = method.NextSibling.Range.Start;
			foreach(AttributeSection section in method.AttributeSections) {
				SourceRange range = section.Range;
				if(range.StartsBefore(start.Line, start.Offset))
					start = section.Range.Start;
			}
			if(method.DocComment != null) {
				if(method.DocComment.Range.StartsBefore(start.Line, start.Offset))
					start = method.DocComment.Range.Start;
			}
			changes.Add(new FileChange(method.FileNode.Name, new SourceRange(start, end), string.Empty));
		}
		/// <summary>
		/// One compound action and one linked-identifier group wrap all edits; exceptions are
		/// logged, not rethrown, and the finally block closes both, deactivates the provider and
		/// clears fields regardless.
		/// </summary>
		void Refactor(MakeExtensionMethodItem item, TargetPickerLocation location, Method method) {
			if(method == null || item == null)
				return;
			ICompoundAction outerMostCompoundAction = SolriNex.TextBuffers.NewMultiFileCompoundAction(rpMakeExtensionMethod.ProviderName, true);
            IMultiLidContainerGroup multiLidContainerGroup=SolriNex.LinkedIdentifiers.OpenMultiLidContainerGroup();
			try {
				Refactoring(item, location, method);
			} catch(Exception exc) {
				Log.SendException(rpMakeExtensionMethod.ProviderName, exc);
			} finally {
				multiLidContainerGroup.Close();
				outerMostCompoundAction.Close();
				rpMakeExtensionMethod.Deactivate();
				ClearFields();
			}
		}
		/// <summary>
		/// References are found before any edit. The insertion point is bound to the document so it
		/// follows the changes. Deletion, imports, call sites and the new method go into one
		/// collection applied at once.
		/// </summary>
		void Refactoring(MakeExtensionMethodItem item, TargetPickerLocation location, Method method) {
			if(item == null || location == null || method == null)
				return;
			ReferenceSearcher referenceSearcher = new ReferenceSearcher();
			LanguageElementCollection references = referenceSearcher.FindReferences(SolriNex.Source.ActiveSolution, method);
			FileChangeCollection changes = new FileChangeCollection();
			SourcePoint changePoint = location.InsertionPoint;
			changePoint.BindToCode(SolriNex.Documents.ActiveTextDocument);
			DeleteOldMethod(method, changes);
			AddNamespacesFromMethodToTarget(method, item, changes);
			string newMethodName = method.Name;
			// An existing target gets a name unique within that type; a new class keeps the
			// original name.
			if(!item.IsNewTarget)
				newMethodName = NamingHeuristics.MakeUniqueName(item.TargetType, method.Name);
			FillChangesForReferenses(references, changes, newMethodName, item, method);
			FileChange newMethodChange = GetChangeForNewMethod(item, method, location, references.Count, newMethodName);
			if(newMethodChange == null)
				return;
			changes.Add(newMethodChange);
			// A new Visual Basic module needs the import for the Extension attribute in the active
			// file.
			if(IsBasic && item.IsNewTarget)
				AddNamespaceIfNeeded(STR_SystemRuntimeCompilerServices, SolriNex.Source.ActiveSourceFile, changes);
			SolriNex.File.ApplyChanges(changes, true, true);
			// After reparsing and syncing symbols, the first linked identifier from the insertion
			// point to the bottom of the view is selected.
			SolriNex.Source.ParseIfTextChanged();
			SolriNex.Source.ActiveProject.SyncProjectSymbolsAfterWait();
			TextView textView = SolriNex.TextViews.Active;
			ILinkedIdentifier link = FindFirstLink(new SourceRange(changePoint, new SourcePoint(textView.GetBottomLine(), 1)));
			if(link == null)
				return;
			// Sets a reversed selection over the identifier.
			textView.Selection.Set(link.Range.End, link.Range.Start);
		}
		/// <summary>
		/// Logs a warning and returns null when no linked identifier lies in the range.
		/// </summary>
		ILinkedIdentifier FindFirstLink(SourceRange variableRange) {
			ILinkedIdentifier[] identifiers = SolriNex.LinkedIdentifiers.ActiveStorage.Find(variableRange);
			ILinkedIdentifier result = null;
			if(identifiers == null || identifiers.Length == 0) {
				Log.SendWarning("Unable to find linked identifier.");
			} else {
				result = identifiers[0];
			}
			return result;
		}

		#region rpMakeExtensionMethod
		/// <summary>
		/// Only C# and Visual Basic are handled.
		/// </summary>
		private void rpMakeExtensionMethod_LanguageSupported(LanguageSupportedEventArgs ea) {
			ea.Handled = ea.LanguageID == "CSharp" || ea.LanguageID == "Basic";
		}

		private void rpMakeExtensionMethod_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			ea.Available = GetAvailability(ea);
		}

		private void rpMakeExtensionMethod_Apply(object sender, ApplyContentEventArgs ea) {
			Apply(ea);
		}
		#endregion

		#region tpMakeExtensionMethod
		/// <summary>
		/// Relies on the target and method stored by GetAvailability and Apply.
		/// </summary>
		private void tpMakeExtensionMethod_TargetSelected(object sender, TargetSelectedEventArgs ea) {
			Refactor(_SelectedTarget, ea.Location, _Method);
		}

		/// <summary>
		/// Deactivates and clears so the next check starts empty.
		/// </summary>
		private void tpMakeExtensionMethod_Canceled(object sender, EventArgs e) {
			rpMakeExtensionMethod.Deactivate();
			ClearFields();
		}
		#endregion
		
	}
}
