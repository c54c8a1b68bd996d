/*
 * Implements a refactoring that turns a parameterless function into a property getter, or a sub
 * with one input parameter into a property setter. The CheckAvailability handler wraps its
 * arguments in a RefactoringContext and runs TestAvailability, which passes only when every one of
 * its checks succeeds. The Apply handler opens one multi-file compound action and calls
 * ExecuteRefactoring. ExecuteRefactoring either adds the missing accessor to an existing property
 * whose name is the method name without its get/set prefix, or generates a new property. It then
 * rewrites every reference to the method, normalizes the generated texts through the
 * ExpansionHandling flag stored in each FileChange.Data, applies all changes at once, links the
 * new identifiers and selects and formats the property. In languages with separate prototypes and
 * implementations, both the declaration and the definition are edited.
 */
using System;
using System.Collections.Specialized;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using System.Drawing;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.UI;
using DevExpress.ZenmeRix;

namespace Refactor_MethodToProperty {
	public partial class MethodToPropertyPlugIn : StandardPlugIn {
		#region Init
		/// <summary>
		/// InitializeComponent must run first, because LoadUserInterfaceText writes onto the
		/// provider and hint objects that it creates.
		/// </summary>
		public MethodToPropertyPlugIn() {
			InitializeComponent();
			LoadUserInterfaceText();
		}
		/// <summary>
		/// Replaces the "$"-prefixed placeholder texts set in InitializeComponent with the texts
		/// held by MethodToProperty and SharedText.
		/// </summary>
		public void LoadUserInterfaceText() {
			rpMethodToProperty.Description = MethodToProperty.Description;
			rpMethodToProperty.DisplayName = MethodToProperty.Name;
			ahntMethodToProperty.Feature	= SharedText.Refactoring;
			ahntMethodToProperty.Text		= MethodToProperty.Name;
		}
		#region InitializePlugIn/FinalizePlugIn
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		/// <summary>
		/// Creates the provider and the hint inside the components container and wires the three
		/// provider events to the handlers at the end of the class. AutoUndo is off, and
		/// rpMethodToProperty_Execute opens its own compound action instead.
		/// </summary>
		private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            this.rpMethodToProperty = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.ahntMethodToProperty = new DevExpress.SolriNex.PlugInCore.ActionHint(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpMethodToProperty)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ahntMethodToProperty)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.rpMethodToProperty.ActionHintText = "";
            this.rpMethodToProperty.AutoActivate = true;
            this.rpMethodToProperty.AutoUndo = false;
            this.rpMethodToProperty.Description = "$Transforms current method to property";
            this.rpMethodToProperty.ProviderName = "Method to Property";
            this.rpMethodToProperty.Register = true;
            this.rpMethodToProperty.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpMethodToProperty_LanguageSupported);
            this.rpMethodToProperty.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpMethodToProperty_Execute);
            this.rpMethodToProperty.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpMethodToProperty_CheckAvailability);
            this.ahntMethodToProperty.Color = System.Drawing.Color.Red;
            this.ahntMethodToProperty.Feature = null;
            this.ahntMethodToProperty.OptionsPath = null;
            this.ahntMethodToProperty.ResetDisplayCountOnStartup = false;
            this.ahntMethodToProperty.Text = "$Method to Property";
            ((System.ComponentModel.ISupportInitialize)(this.rpMethodToProperty)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ahntMethodToProperty)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion
		#endregion
		#region Method
		/// <summary>
		/// Returns without formatting when the range is empty or no text document is active.
		/// </summary>
		private void FormatCustomRange(SourceRange range) {
			TextDocument doc = SolriNex.Documents.ActiveTextDocument;
			if (range.IsEmpty || doc == null)
				return;
			doc.Format(range, true);
		}
		/// <summary>
		/// Reparses if needed and, for a file exposing an IAspSourceFile, searches its Code node
		/// rather than the file node. It scans the nodes the range touches and returns at the first
		/// Property whose name range lies inside the range.
		/// </summary>
		private void SelectPropertyName(SourceRange range) {
			SolriNex.Source.ParseIfTextChanged();
			LanguageElement fileNode = SolriNex.Source.ActiveFileNode;
			IAspSourceFile aspFile = fileNode as IAspSourceFile;
			if (aspFile != null && aspFile.Code != null)
				fileNode = aspFile.Code;
			LanguageElement[] elements = SourceModelUtils.GetNodesAffectedByRange(fileNode, range);
			if (elements == null)
				return;
			// i holds the element count and j is the running index.
			for (int i = elements.Length, j = 0; j < i; j++) {
				LanguageElement element = elements[j];
				if (element is Property && range.Contains(((Property)element).NameRange)) {
					Property prop = (Property)element;
					return;
				}
			}
		}
		/// <summary>
		/// A null element gives null; a Method is returned as is; any other element resolves to its
		/// nearest enclosing Method, so a caret anywhere inside a method body still finds that
		/// method.
		/// </summary>
		private Method GetMethod(LanguageElement element) {
			if (element == null)
				return null;
			if (element is Method)
				return element as Method;
			else
				return element.GetParent(LanguageElementType.Method) as Method;
		}
		/// <summary>
		/// The method's type is its return type for a function, or its first parameter's type for
		/// any other method kind. Null or empty on either side gives false, otherwise the type
		/// names are compared as exact strings. Example: a sub with no parameters leaves methodType
		/// empty and returns false.
		/// </summary>
		private bool TypesAreEqual(Property prop, Method method) {
			if (prop == null || method == null)
				return false;
			string propType = prop.MemberType;
			string methodType = string.Empty;
			if (method.MethodType == MethodTypeEnum.Function)
				methodType = method.MemberType;
			else if (method.ParameterCount > 0) {
				Param param = method.Parameters[0] as Param;
				methodType = param.MemberType;
			}
			if (propType == null || propType == string.Empty || methodType == null || methodType == string.Empty)
				return false;
			return propType == methodType;
		}
		/// <summary>
		/// A missing type reference or an empty type name counts as void. When the type has a base
		/// type, that base type's name is the one checked for emptiness.
		/// </summary>
		private bool HasVoidType(IParameterElement param) {
			ITypeReferenceExpression type = param.Type;
			if (type == null)
				return true;
			string typeName = type.Name;
			if (type.BaseType != null)
				typeName = type.BaseType.Name;
			if (SolriNex.StrUtil.IsNullOrEmpty(typeName))
				return true;
			// The comparison ignores case when the active language is not case sensitive.
			return string.Compare("void", type.Name, !SolriNex.Language.IsCaseSensitive) == 0;
		}
		/// <summary>
		/// Example: a sub taking one plain input int parameter qualifies; one taking the parameter
		/// by reference, one whose parameter is optional, or a function all return false.
		/// </summary>
		private bool MethodCanBeSetter(IMethodElement method) {
			if (
				method == null || method.MethodType != MethodTypeEnum.Sub ||
				method.Parameters == null || method.Parameters.Count != 1
				)
				return false;
			IParameterElement param = method.Parameters[0];
			if (param.Direction != ArgumentDirection.In || param.IsOptional || HasVoidType(param))
				return false;
			return true;
		}
		/// <summary>
		/// A method qualifies only as a function with no parameters; a null parameter list counts
		/// as none.
		/// </summary>
		private bool MethodCanBeGetter(IMethodElement method) {
			if (method == null)
				return false;
			if ((method.Parameters != null && method.Parameters.Count > 0) || method.MethodType != MethodTypeEnum.Function)
				return false;
			return true;
		}
		/// <summary>
		/// Searches the method's own body for calls to the method itself. The resolver then filters
		/// out hits that are implicit variable references, and any hit that remains counts as a
		/// recursive call.
		/// </summary>
		private bool MethodHasRecursiveCalls(Method method) {
			SourceTreeResolver resolver = new SourceTreeResolver();
			SearcherBase methodCallSearcher = new MethodCallSearcher(resolver);
			IElementCollection acceptor = methodCallSearcher.Search(method, method);
			if (acceptor == null || acceptor.Count == 0)
				return false;
			acceptor = resolver.GetNotImplicitVariableReferences(acceptor, method);
			return acceptor != null && acceptor.Count > 0;
		}
		/// <summary>
		/// Collects whichever of the member's name, visibility and type ranges are non-empty. A
		/// null member gives an empty collection.
		/// </summary>
		private SourceRangeCollection GetAvailabilityRanges(Member member) {
			SourceRangeCollection ranges = new SourceRangeCollection(null);
			if (member == null)
				return ranges;
			SourceRange nameRange = member.NameRange;
			if (!nameRange.IsEmpty)
				ranges.Add(member.NameRange);
			SourceRange visibilityRange = member.VisibilityRange;
			if (!visibilityRange.IsEmpty)
				ranges.Add(member.VisibilityRange);
			if (!member.TypeRange.IsEmpty)
				ranges.Add(member.TypeRange);
			return ranges;
		}
		/// <summary>
		/// A non-point selection is valid only when it equals the method's name range exactly. A
		/// point caret is valid at the very start of the method, or inside its name, visibility or
		/// type range. A method with an empty name range never qualifies.
		/// </summary>
		private bool CaretIsValid(Method method, TextViewCaret caret, SourceRange selection) {
			if (method == null || caret == null)
				return false;
			SourceRange nameRange = method.NameRange;
			if (nameRange.IsEmpty)
				return false;
			if (!selection.IsPoint)
				return selection == method.NameRange;
			SourcePoint place = caret.SourcePoint;
			if (place == method.Range.Start) {
				return true;
			}
			SourceRangeCollection availabilityRanges = GetAvailabilityRanges(method);
			if (availabilityRanges == null || availabilityRanges.Count == 0)
				return false;
			for (int i = 0; i < availabilityRanges.Count; i++)
				if (availabilityRanges[i].Contains(place)) {
					return true;
				}
			return false;
		}
		/// <summary>
		/// Only C++ is restricted: the VSSettings.VersionAtLeast check must pass, the project must
		/// not use native compile options, and the owner resolved by FindType must be a struct.
		/// Every other language passes.
		/// </summary>
		private bool ParentTypeIsValid(Method method) {
			if (SolriNex.Language.IsCPlusPlus) {
				if (!SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2008))
					return false;
				if (method.Project != null && method.Project.HasNativeCompileOptions)
					return false;
				ITypeElement owner = FindType(method);
				if (owner == null)
					return false;
				return owner.ElementType == LanguageElementType.Struct;
			}
			return true;
		}
		/// <summary>
		/// For each attribute on the method whose declaration resolves to a type, the
		/// AttributeUsage attributes on that type are examined. The method is blocked as soon as
		/// one usage's arguments name neither Property nor All. Attributes whose declaration does
		/// not resolve, or types without AttributeUsage, do not block.
		/// </summary>
		private bool HasMethodSpecificAttribute(Method method) {
			if (method == null)
				return false;
			for (int i = 0; i < method.AttributeCount; i++) {
				DevExpress.SolriNex.StructuralParser.Attribute attribute = method.Attributes[i] as DevExpress.SolriNex.StructuralParser.Attribute;
				if (attribute != null) {
					ITypeElement attributeType = attribute.GetDeclaration(false) as ITypeElement;
					if (attributeType != null) {
						IAttributeElementCollection attributeUsageAttributes = attributeType.Attributes;
						foreach (IAttributeElement usageAttribute in attributeUsageAttributes) {
							if (usageAttribute.Name == "AttributeUsage") {
								if (!HasPropertyAttributeTarget(usageAttribute.Arguments)) {
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Walks the expression tree recursively by element name. Example: in
		/// AttributeTargets.Method | AttributeTargets.Property, the match is found on a child
		/// element named Property.
		/// </summary>
		private bool HasPropertyAttributeTarget(IElement arg) {
			if (arg == null)
				return false;
			string name = arg.Name;
			if (name == "Property" || name == "All")
				return true;
			IElementCollection children = arg.Children;
			foreach (IElement childArg in children) {
				if (HasPropertyAttributeTarget(childArg))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Checks each argument of an AttributeUsage in turn; a null or empty argument list gives
		/// false.
		/// </summary>
		private bool HasPropertyAttributeTarget(IExpressionCollection args) {
			if (args == null)
				return false;
			foreach (IExpression argument in args) {
				if (HasPropertyAttributeTarget(argument))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Returns Unavailable at the first failing check: context, method and caret position,
		/// partial, abstract/virtual/override/extern, DllImport, recursion, getter or setter shape,
		/// parent type, and finally attribute targets.
		/// </summary>
		private RefactoringAvailability TestAvailability(RefactoringContext context) {
			RefactoringAvailability ret = RefactoringAvailability.Unavailable;
			if (context == null || context.Selection == null) {
				return ret;
			}
			Method method = GetMethod(context.Element);
			if (method == null || !CaretIsValid(method, context.Caret, context.SelectionRange)) {
				return ret;
			}
			if (method.IsPartial) {
				return ret;
			}
			if (method.HasCharacteristics(MethodCharacteristics.AbstractVirtualOverrideExtern)) {
				return ret;
			}
			if (method.HasDllImportAttribute) {
				return ret;
			}
			// The recursive-call search runs before the shape checks, and a method must fit at
			// least one of the getter or setter shapes.
			if (MethodHasRecursiveCalls(method) || (!MethodCanBeGetter(method) && !MethodCanBeSetter(method))) {
				return ret;
			}
			if (!ParentTypeIsValid(method)) {
				return ret;
			}
			if (HasMethodSpecificAttribute(method)) {
				return ret;
			}
			return RefactoringAvailability.Available;
		}
		/// <summary>
		/// A new getter is placed at the start of an existing setter, and a new setter at the end
		/// of an existing getter. With no opposite accessor, the start of the property block's
		/// logical range is used. Empty is returned when no block exists either.
		/// </summary>
		private SourcePoint GetAccessorInsertionPoint(Property prop, bool isGetter) {
			if (prop == null)
				return SourcePoint.Empty;
			if (isGetter) {
				if (prop.Setter != null)
					return prop.Setter.Range.Start;
			} else {
				if (prop.Getter != null)
					return prop.Getter.Range.End;
			}
			SourceRange blockRange = prop.BlockCodeRange;
			if (!blockRange.IsEmpty)
				return prop.BlockCodeRange.LogicalRange.Start;
			return SourcePoint.Empty;
		}
		/// <summary>
		/// An empty expansion means delete the member.
		/// </summary>
		private void AddMemberReplacement(FileChangeCollection changes, Member member) {
			AddMemberReplacement(changes, member, string.Empty);
		}
		/// <summary>
		/// With no text, the member's full block is cut, including embedded statements and
		/// documentation, and ProcessChanges leaves the change alone. With text, only the member's
		/// Range is replaced, and ProcessChanges is asked to add line terminators around it.
		/// </summary>
		private void AddMemberReplacement(FileChangeCollection changes, Member member, string newExpansion) {
			if (changes == null || member == null)
				return;
			FileChange change = null;
			if (SolriNex.StrUtil.IsNullOrEmpty(newExpansion)) {
				SourceRange cutRange = member.GetFullBlockCutRange(BlockElements.All | BlockElements.EmbeddedStatements | BlockElements.Documentation);
				change = new FileChange(member.FileNode.FilePath, cutRange, newExpansion);
				change.Data = ExpansionHandling.None;
			} else {
				SourceRange start = member.Range;
				change = new FileChange(member.FileNode.FilePath, start, newExpansion);
				change.Data = ExpansionHandling.AddTerminator;
			}
			changes.Add(change);
		}
		/// <summary>
		/// In prototype languages, inserts a setter prototype into the property prototype after its
		/// getter, then deletes the method prototype. A null property prototype leaves only the
		/// deletion, which is skipped for a null method.
		/// </summary>
		private void AddSetterProtoypeChange(FileChangeCollection changes, Property propPrototype, Method methodPrototype) {
			if (propPrototype != null) {
				SourcePoint insertPoint = GetAccessorInsertionPoint(propPrototype, false);
				// The accessor is indented one tab deeper than the property. Example: a property
				// starting after 4 whitespace characters with a tab size of 4 gives an indent of
				// 8.
				int indent = CodeCreator.GetWhiteSpaceCount(propPrototype.FileNode.FilePath, propPrototype.Range.Start) + SolriNex.TextViews.Active.TabSize;
				string generatedText = CodeCreator.GenerateSetterPrototype(propPrototype.MemberTypeReference, "value", indent);
				FileChange change = new FileChange(propPrototype.FileNode.FilePath, new SourceRange(insertPoint), generatedText);
				change.Data = ExpansionHandling.AddTerminator;
				changes.Add(change);
			}
			AddMemberReplacement(changes, methodPrototype);
		}
		/// <summary>
		/// Mirrors AddSetterProtoypeChange, but the getter prototype is inserted before an existing
		/// setter.
		/// </summary>
		private void AddGetterPrototypeChange(FileChangeCollection changes, Property propPrototype, Method methodPrototype) {
			if (propPrototype != null) {
				SourcePoint insertPoint = GetAccessorInsertionPoint(propPrototype, true);
				int indent = CodeCreator.GetWhiteSpaceCount(propPrototype.FileNode.FilePath, propPrototype.Range.Start) + SolriNex.TextViews.Active.TabSize;
				string generatedText = CodeCreator.GenerateGetterPrototype(propPrototype.MemberTypeReference, indent);
				FileChange change = new FileChange(propPrototype.FileNode.FilePath, new SourceRange(insertPoint), generatedText);
				change.Data = ExpansionHandling.AddTerminator;
				changes.Add(change);
			}
			AddMemberReplacement(changes, methodPrototype);
		}
		/// <summary>
		/// Replaces the whole method range with a setter built from the method body. TrimStart
		/// strips the generated leading spaces, because the original indentation before the
		/// method's start stays in the file.
		/// </summary>
		private void AddMethodToSetterChange(FileChangeCollection changes, Method methodImplementation, string propName, bool generateVisibility, int indent) {
			string generatedText = CodeCreator.GenerateSetter(methodImplementation, propName, "value", generateVisibility, indent, true);
			FileChange change = new FileChange(methodImplementation.FileNode.FilePath, methodImplementation.Range, generatedText);
			change.Data = ExpansionHandling.TrimStart;
			changes.Add(change);
		}
		/// <summary>
		/// Same as AddMethodToSetterChange, but for a getter built from the function body.
		/// </summary>
		private void AddMethodToGetterChange(FileChangeCollection changes, Method methodImplementation, string propName, bool generateVisibility, int indent) {
			string generatedText = CodeCreator.GenerateGetter(methodImplementation, propName, generateVisibility, indent, true);
			FileChange change = new FileChange(methodImplementation.FileNode.FilePath, methodImplementation.Range, generatedText);
			change.Data = ExpansionHandling.TrimStart;
			changes.Add(change);
		}
		/// <summary>
		/// Builds a setter from the method body. With an implementation property, the method is
		/// deleted and the setter is inserted into that property one tab deeper. Without one, the
		/// method is replaced in place by a standalone setter named after the prototype property.
		/// Callers must pass a non-null property in at least one of the two property arguments.
		/// </summary>
		private void AddSetterImplementationChange(FileChangeCollection changes, Property propPrototype, Property propImplementation, Method methodImplementation, bool generateQualifier) {
			if (methodImplementation == null)
				return;
			//GenerateVisibility
			MemberVisibility visibility = propImplementation != null ? propImplementation.Visibility : propPrototype.Visibility;
			// Visibility is emitted only when the property is strictly more visible than the
			// method and the version check passes. Example: a Public property (weight 3) and a
			// Private method (weight 0) compare as 1, so the accessor gets its own visibility.
			bool generateVisibility = CompareVisibilities(visibility, methodImplementation.Visibility) > 0 && SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2008);
			//Default name
			string defaultPropName = propImplementation != null ? propImplementation.Name : propPrototype.Name;
			// Uses the method's leading whitespace count minus one. Example: 8 leading spaces give
			// an indent of 7.
			int indent = CodeCreator.GetWhiteSpaceCount(methodImplementation.FileNode.FilePath, methodImplementation.Range.Start) - 1;
			if (propImplementation != null) {
				//set accessors
				AddMemberReplacement(changes, methodImplementation);
				SourcePoint insertPoint = GetAccessorInsertionPoint(propImplementation, false);
				string generatedText = CodeCreator.GenerateSetter(methodImplementation, defaultPropName, "value", generateVisibility, indent + SolriNex.TextViews.Active.TabSize, generateQualifier);
				FileChange change = new FileChange(propImplementation.FileNode.FilePath, new SourceRange(insertPoint), generatedText);
				change.Data = ExpansionHandling.AddTerminator;
				changes.Add(change);
			}
			else {
				AddMethodToSetterChange(changes, methodImplementation, defaultPropName, generateVisibility, indent);
			}
		}
		/// <summary>
		/// Mirrors AddSetterImplementationChange, but builds a getter and inserts it before an
		/// existing setter.
		/// </summary>
		private void AddGetterImplementationChange(FileChangeCollection changes, Property propPrototype, Property propImplementation, Method methodImplementation, bool generateQualifier) {
			if (methodImplementation == null)
				return;
			//GenerateVisibility
			MemberVisibility visibility = propImplementation != null ? propImplementation.Visibility : propPrototype.Visibility;
			bool generateVisibility = CompareVisibilities(visibility, methodImplementation.Visibility) > 0 && SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2008);
			//Default name
			string defaultPropName = propImplementation != null ? propImplementation.Name : propPrototype.Name;
			int indent = CodeCreator.GetWhiteSpaceCount(methodImplementation.FileNode.FilePath, methodImplementation.Range.Start) - 1;
			if (propImplementation != null) {
				//set accessors
				AddMemberReplacement(changes, methodImplementation);
				SourcePoint insertPoint = GetAccessorInsertionPoint(propImplementation, true);
				string generatedText = CodeCreator.GenerateGetter(methodImplementation, defaultPropName, generateVisibility, indent + SolriNex.TextViews.Active.TabSize, generateQualifier);
				FileChange change = new FileChange(propImplementation.FileNode.FilePath, new SourceRange(insertPoint), generatedText);
				change.Data = ExpansionHandling.AddTerminator;
				changes.Add(change);
			}
			else {
				AddMethodToGetterChange(changes, methodImplementation, defaultPropName, generateVisibility, indent);
			}
		}
		/// <summary>
		/// The copy is reattached to the original parent, so lookups that depend on the parent,
		/// such as GetParentClassInterfaceStructOrModule in AddExistingPropertyChanges, still see
		/// the enclosing type.
		/// </summary>
		private Property CloneProperty(Property prop) {
			Property ret = prop.Clone() as Property;
			ret.SetParent(prop.Parent);
			return ret;
		}
		/// <summary>
		/// Together with GetPropertyImplementaton, exactly one of the two returns the property for
		/// a non-null input. This one does so when the language supports prototypes and
		/// implementations, the other when it does not.
		/// </summary>
		private Property GetPropertyPrototype(Property prop, bool clone) {
			if (prop == null)
				return null;
			bool supportElementPrototypes = SolriNex.Language.SupportsPrototypesAndImplementations();
			if (!supportElementPrototypes)
				return null;
			if (clone)
				return CloneProperty(prop);
			return prop;
		}
		/// <summary>
		/// Returns null in languages without prototypes. Otherwise the resolver's FindPrototype
		/// result is restored as a Method, or null is returned when no prototype is found.
		/// </summary>
		private Method GetMethodPrototype(Method method) {
			if (!SolriNex.Language.SupportsPrototypesAndImplementations())
				return null;
			if (method == null || method.ElementType == LanguageElementType.Struct) {
				return method;
			}
			SourceTreeResolverOptions options = new SourceTreeResolverOptions();
			SourceTreeResolver resolver = new SourceTreeResolver();
			IElement prototype = resolver.FindPrototype(method);
			if (prototype == null)
				return null;
			return LanguageElementRestorer.ConvertToLanguageElement(prototype) as Method;
		}
		private Property GetPropertyImplementaton(Property prop, bool clone) {
			if (prop == null)
				return null;
			bool supportElementPrototypes = SolriNex.Language.SupportsPrototypesAndImplementations();
			if (!supportElementPrototypes) {
				if (clone)
					return CloneProperty(prop);
				return prop;
			}
			return null;
		}
		/// <summary>
		/// Without prototype support, the method is its own implementation. A Method element is
		/// also returned as is. Otherwise the active project is searched for implementations, and
		/// the first hit is restored as a Method, or null is returned when there are none.
		/// </summary>
		private Method GetMethodImplementation(Method method) {
			if (!SolriNex.Language.SupportsPrototypesAndImplementations()) {
				return method;
			}
			if (method == null || method.ElementType == LanguageElementType.Method) {
				return method;
			}
			LanguageElement solution = SolriNex.Source.ActiveProject;
			if (solution == null)
				return null;
			SourceTreeResolver resolver = new SourceTreeResolver();
			SearcherBase search = new MethodImplementationSearcher(resolver);
			IElementCollection collection = search.Search(solution, method);
			if (collection == null || collection.Count == 0)
				return null;
			IElement implementation = collection[0];
			return LanguageElementRestorer.ConvertToLanguageElement(implementation) as Method;
		}
		/// <summary>
		/// Chooses where a ReadOnly/WriteOnly modifier goes: one column past the end of the
		/// visibility keyword, else before the virtual/override/abstract modifier, else before
		/// Overloads, else before the name.
		/// </summary>
		private SourcePoint GetPropertyAccessPoint(Property prop) {
			if (prop == null)
				return SourcePoint.Empty;
			SourceRange range = prop.VisibilityRange;
			if (!range.IsEmpty)
				return new SourcePoint(prop.VisibilityRange.End.Line, prop.VisibilityRange.End.Offset + 1);
			range = prop.VirtualOverrideAbstractRange;
			if (!range.IsEmpty)
				return prop.VirtualOverrideAbstractRange.Start;
			if (!prop.OverloadsRange.IsEmpty)
				return prop.OverloadsRange.Start;
			return prop.NameRange.Start;
		}
		/// <summary>
		/// Applies only to Basic. Adding a getter removes WriteOnly if present and otherwise
		/// inserts "ReadOnly " at the access point. Adding a setter removes ReadOnly if present and
		/// otherwise inserts "WriteOnly ".
		/// </summary>
		private void AddPropertyAccessChange(FileChangeCollection changes, Property prop, bool addGetter) {
			if (changes == null || prop == null)
				return;
			if (!SolriNex.Language.IsBasic)
				return;
			if (addGetter) {
				//remove write-only
				SourceRange writeOnlyRange = prop.WriteOnlyRange;
				if (!writeOnlyRange.IsEmpty) {
					FileChange change = new FileChange(prop.FileNode.FilePath, prop.WriteOnlyRange, string.Empty);
					change.Data = ExpansionHandling.None;
					changes.Add(change);
				}
				else {
					SourcePoint start = GetPropertyAccessPoint(prop);
					if (start.IsEmpty)
						return;
					FileChange change = new FileChange(prop.FileNode.FilePath, new SourceRange(start, start), "ReadOnly ");
					change.Data = ExpansionHandling.None;
					changes.Add(change);
				}
			}
			else {
				//remove read-only
				if (!prop.ReadOnlyRange.IsEmpty) {
					FileChange change = new FileChange(prop.FileNode.FilePath, prop.ReadOnlyRange, string.Empty);
					change.Data = ExpansionHandling.None;
					changes.Add(change);
				}
				else {
					SourcePoint start = GetPropertyAccessPoint(prop);
					if (start.IsEmpty)
						return;
					FileChange change = new FileChange(prop.FileNode.FilePath, new SourceRange(start, start), "WriteOnly ");
					change.Data = ExpansionHandling.None;
					changes.Add(change);
				}
			}
		}
		/// <summary>
		/// Acts only when the method is more visible than the property, and only in languages
		/// without prototypes. The property's visibility keyword is replaced with the method's. The
		/// first accessor found, the setter before the getter, is then prefixed with the property's
		/// own visibility when it has none of its own (Illegal).
		/// </summary>
		private void AddPropertyVisibilityChange(FileChangeCollection changes, Method method, Property prop) {
			if (changes == null || method == null || prop == null)
				return;
			if (CompareVisibilities(method.Visibility, prop.Visibility) <= 0)
				return;
			if (SolriNex.Language.SupportsPrototypesAndImplementations())
				return;
			//for VB and CSharp
			if (!prop.VisibilityRange.IsEmpty) {
				string visibility = string.Empty;
				SolriNex.Language.GetVisibility(method.Visibility, out visibility);
				FileChange visibilityChage = new FileChange(prop.FileNode.FilePath, prop.VisibilityRange, visibility);
				changes.Add(visibilityChage);
			}
			//set
			PropertyAccessor accessor = prop.Setter;
			if (accessor == null)
				accessor = prop.Getter;
			if (accessor != null && accessor.Visibility == MemberVisibility.Illegal) {
				string visibility = string.Empty;
				SolriNex.Language.GetVisibility(prop.Visibility, out visibility);
				SourceRange start = new SourceRange(accessor.Range.Start, accessor.Range.Start);
				FileChange change = new FileChange(accessor.FileNode.FilePath, start, visibility + " ");
				changes.Add(change);
			}
		}
		/// <summary>
		/// Replaces the method prototype with a generated property prototype at the same
		/// indentation. The setter flag comes from the method's shape.
		/// </summary>
		private void AddNewPropertyPrototypeChange(FileChangeCollection changes, Method methodPrototype, string newName) {
			if (changes == null || methodPrototype == null)
				return;
			int indent = CodeCreator.GetWhiteSpaceCount(methodPrototype.FileNode.FilePath, methodPrototype.Range.Start);
			bool setter = MethodCanBeSetter(methodPrototype);
			string text = CodeCreator.GeneratePropertyPrototype(methodPrototype.MemberTypeReference, newName, "value", setter, indent);
			AddMemberReplacement(changes, methodPrototype, text);
		}
		/// <summary>
		/// With a prototype, the implementation becomes a standalone accessor definition without
		/// visibility. Without one, the method is replaced by a whole property, which gets
		/// visibility only if the method had an explicit visibility keyword.
		/// </summary>
		private void AddNewPropertyImplementationChange(FileChangeCollection changes, Method methodPrototype, Method methodImplementation, string newName) {
			if (methodImplementation == null)
				return;
			if (methodPrototype != null) {
				int indent = CodeCreator.GetWhiteSpaceCount(methodImplementation.FileNode.FilePath, methodImplementation.Range.Start) - 1;
				if (MethodCanBeGetter(methodImplementation))
					AddMethodToGetterChange(changes, methodImplementation, newName, false, indent);
				else
					AddMethodToSetterChange(changes, methodImplementation, newName, false, indent);
			}
			else {
				int indent = CodeCreator.GetWhiteSpaceCount(methodImplementation.FileNode.FilePath, methodImplementation.Range.Start) - 1;
				bool setter = MethodCanBeSetter(methodImplementation);
				bool generateVisibility = !methodImplementation.VisibilityRange.IsEmpty;
				string text = CodeCreator.GenerateProperty(methodImplementation, newName, "value", setter, generateVisibility, indent);
				AddMemberReplacement(changes, methodImplementation, text);
			}
		}
		/// <summary>
		/// The method supplies whichever accessor the property lacks, and the setter case is tested
		/// first. When a property prototype and a method implementation exist and their enclosing
		/// types match, the accessor is inserted straight into that property without a qualifier.
		/// This returns early, skipping the prototype, access and visibility changes.
		/// </summary>
		private void AddExistingPropertyChanges(FileChangeCollection changes, Property prop, Method method) {
			Property propPrototype = GetPropertyPrototype(prop, true);
			Property propImplementation = GetPropertyImplementaton(prop, true);
			Method methodPrototype = GetMethodPrototype(method);
			Method methodImplementation = GetMethodImplementation(method);
			if (!prop.HasSetter && MethodCanBeSetter(method)) {
				if ((propPrototype != null) && (methodImplementation != null)) {
					// proptype holds the enclosing type of the method implementation, and
					// protoType holds that of the property prototype.
					TypeDeclaration proptype = methodImplementation.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
					TypeDeclaration protoType = propPrototype.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
					if (proptype != null && LiteModelUtils.DeclarationsMatch(ParserServices.SourceTreeResolver, proptype, protoType)) {
						AddSetterImplementationChange(changes, null, propPrototype, methodImplementation, false);
						return;
					}
				}
				// Otherwise the prototype, implementation (with qualifier) and Basic access
				// changes are queued in that order. Each of them skips its work when its property
				// is null.
				AddSetterProtoypeChange(changes, propPrototype, methodPrototype);
				AddSetterImplementationChange(changes, propPrototype, propImplementation, methodImplementation, true);
				AddPropertyAccessChange(changes, propImplementation, false);
			}
			else if (!prop.HasGetter && MethodCanBeGetter(method)) {
				if ((propPrototype != null) && (methodImplementation != null)) {
					TypeDeclaration proptype = methodImplementation.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
					TypeDeclaration protoType = propPrototype.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
					if (proptype != null && LiteModelUtils.DeclarationsMatch(ParserServices.SourceTreeResolver, proptype, protoType)) {
						AddGetterImplementationChange(changes, null, propPrototype, methodImplementation, false);
						return;
					}
				}
				AddGetterPrototypeChange(changes, propPrototype, methodPrototype);
				AddGetterImplementationChange(changes, propPrototype, propImplementation, methodImplementation, true);
				AddPropertyAccessChange(changes, propImplementation, true);
			}
			// propImplementation is null in prototype languages, so the visibility change applies
			// only to languages without them.
			AddPropertyVisibilityChange(changes, methodImplementation, propImplementation);
		}
		/// <summary>
		/// The prototype change is queued before the implementation change. In languages without
		/// prototypes methodPrototype is null, so only the implementation is replaced, by a whole
		/// property.
		/// </summary>
		private void AddNewPropertyChanges(FileChangeCollection changes, Method method, string newName) {
			Method methodPrototype = GetMethodPrototype(method);
			Method methodImplementation = GetMethodImplementation(method);
			AddNewPropertyPrototypeChange(changes, methodPrototype, newName);
			AddNewPropertyImplementationChange(changes, methodPrototype, methodImplementation, newName);
		}
		/// <summary>
		/// Orders visibilities by weight: Private and Internal share 0; Illegal and any unlisted
		/// value get -1.
		/// </summary>
		private int GetVisibilityWeight(MemberVisibility visibility) {
			switch (visibility) {
				case MemberVisibility.Illegal:
					return -1;
				case MemberVisibility.Private:
					return 0;
				case MemberVisibility.Internal:
					return 0;
				case MemberVisibility.Protected:
					return 1;
				case MemberVisibility.ProtectedInternal:
					return 2;
				case MemberVisibility.Public:
					return 3;
				case MemberVisibility.VisibilityMod:
					return 4;
				case MemberVisibility.VisibilityModPublic:
					return 5;
				case MemberVisibility.VisibilityModProtected:
					return 6;
				default:
					return -1;
			}
		}
		/// <summary>
		/// Equal visibilities are compatible; otherwise Illegal on either side fails. Example: a
		/// Protected property (1) with a Public method (3) gives false.
		/// </summary>
		private bool HasCompatibleVisibility(MemberVisibility propVisibility, MemberVisibility methodVisibility) {
			if (propVisibility == methodVisibility)
				return true;
			if (propVisibility == MemberVisibility.Illegal || methodVisibility == MemberVisibility.Illegal) {
				return false;
			}
			int propWeight = GetVisibilityWeight(propVisibility);
			int methodWeight = GetVisibilityWeight(methodVisibility);
			return (propWeight >= methodWeight);
		}
		/// <summary>
		/// Returns the sign of the weight difference, so Private and Internal compare as 0 even
		/// though they differ.
		/// </summary>
		private int CompareVisibilities(MemberVisibility first, MemberVisibility second) {
			if (first == second)
				return 0;
			int weightFirst = GetVisibilityWeight(first);
			int weightSecond = GetVisibilityWeight(second);
			if (weightFirst < weightSecond)
				return -1;
			if (weightFirst == weightSecond)
				return 0;
			return 1;
		}
		/// <summary>
		/// The method's shape must match an accessor the property is missing; a null property gives
		/// false.
		/// </summary>
		private bool PropertyCanBeSupplemented(IPropertyElement prop, IMethodElement method) {
			if (prop == null)
				return false;
			bool isGetter = MethodCanBeGetter(method);
			bool isSetter = MethodCanBeSetter(method);
			return ((isGetter && prop.GetMethod == null) || (isSetter && prop.SetMethod == null));
		}
		/// <summary>
		/// When the version check fails, the property must also be at least as visible as the
		/// method.
		/// </summary>
		private bool CanAddAccessorFromMethod(IPropertyElement targetProp, IMethodElement method) {
			if (targetProp == null || method == null)
				return false;
			if (!PropertyCanBeSupplemented(targetProp, method))
				return false;
			if (!SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2008))
				if (!HasCompatibleVisibility(targetProp.Visibility, method.Visibility))
					return false;
			return true;
		}
		/// <summary>
		/// A method declared with a name qualifier gets its type from that qualifier's declaration;
		/// otherwise its ParentType is used.
		/// </summary>
		private ITypeElement FindType(IMethodElement method) {
			if (method == null)
				return null;
			IExpression owner = method.NameQualifier;
			if (owner == null)
				return method.ParentType;
			return SolriNex.Source.GetDeclaration(owner) as ITypeElement;
		}
		/// <summary>
		/// Strips a three-letter prefix only when it matches the shape, ignoring case. Example:
		/// setter "SetValue" gives "Value"; getter "GetValue" gives "Value"; a setter named
		/// "GetValue" gives null. A method named just "Get" yields an empty string, which callers
		/// treat as no name.
		/// </summary>
		private string GetPropertyNameToCheck(Method method) {
			if ((MethodCanBeSetter(method) && method.Name.ToLower().StartsWith("set")) || (MethodCanBeGetter(method) && method.Name.ToLower().StartsWith("get")))
				return method.Name.Remove(0, 3);
			return null;
		}
		private bool TypesAreEqual(ITypeReferenceExpression first, ITypeReferenceExpression second) {
			if (first == null || second == null)
				return false;
			return DevExpress.SolriNex.StructuralParser.CodeAnalysis.TypeComparer.TypesAreEqual(ParserServices.SourceTreeResolver, first, second);
		}
		/// <summary>
		/// Looks up the owning type by full name in the method's project and returns the first
		/// property there whose name matches the stripped name (case per language) and that can
		/// take the accessor. Its type must also equal the method's return type, or the first
		/// parameter's type for a setter.
		/// </summary>
		private Property GetPropertyToAdd(Method method) {
			ProjectElement project = method.Project;
			ITypeElement owner = FindType(method);
			string expectedName = GetPropertyNameToCheck(method);
			if (project == null || owner == null || SolriNex.StrUtil.IsNullOrEmpty(expectedName))
				return null;
			ITypeElement immediateOwner = project.FindElementByFullName(owner.FullName) as ITypeElement;
			if (immediateOwner == null)
				return null;
			IMemberElementCollection members = immediateOwner.Members;
			if (members == null)
				return null;
			TypeReferenceExpression type = method.MemberTypeReference;
			// For a sub with a parameter, the compared type is the parameter's type rather than
			// the return type.
			if (method.MethodType != MethodTypeEnum.Function && method.Parameters.Count > 0)
				type = ((Param)method.Parameters[0]).MemberTypeReference;
			for (int i = 0; i < members.Count; i++) {
				IPropertyElement prop = members[i] as IPropertyElement;
				if (prop != null && string.Compare(prop.Name, expectedName, !SolriNex.Language.IsCaseSensitive) == 0) {
					if (CanAddAccessorFromMethod(prop, method)) {
						if (TypesAreEqual(prop.Type, type)) {
							return LanguageElementRestorer.ConvertToLanguageElement(prop) as Property;
						}
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Queues a deletion of the method's full block cut range.
		/// </summary>
		private void AddMethodReplacement(FileChangeCollection changes, Method method) {
			if (changes == null || method == null)
				return;
			string path = method.FileNode.FilePath;
			SourceRange cutRange = method.GetFullBlockCutRange();

			FileChange change = new FileChange(path, cutRange, string.Empty);
			changes.Add(change);
		}
		/// <summary>
		/// Appends TabSize spaces to the line's leading whitespace; " ".PadRight(4) gives four
		/// spaces.
		/// </summary>
		private string GetIndent(string text, int line) {
			return SolriNex.StrUtil.GetLeadingWhiteSpace(text, line) + " ".PadRight(SolriNex.TextViews.Active.TabSize);
		}
		/// <summary>
		/// Normalizes generated texts before they are applied; deletions with empty text are left
		/// unchanged. One trailing line terminator is always dropped, then the ExpansionHandling
		/// flag decides the rest: TrimStart removes leading spaces, and AddTerminator adjusts line
		/// breaks at both ends of the range.
		/// </summary>
		private void ProcessChanges(FileChangeCollection changes) {
			if (changes == null || changes.Count == 0)
				return;
			for (int i = 0; i < changes.Count; i++) {
				FileChange change = changes[i];
				if (change != null && !SolriNex.StrUtil.IsNullOrEmpty(change.Text)) {
					string newText = change.Text;
					if (SolriNex.StrUtil.EndsWithLineTerminator(newText)) {
						newText = SolriNex.StrUtil.RemoveLastLineTerminator(newText);
					}

					if (change.Data is ExpansionHandling) {
						ExpansionHandling handling = (ExpansionHandling)change.Data;
						// The flag is cleared once consumed, so the change reaches ApplyChanges
						// with no Data.
						change.Data = null;
						if (handling == ExpansionHandling.TrimStart) {
							newText = newText.TrimStart(' ');
						}
						else if (handling == ExpansionHandling.AddTerminator) {
							string sourceFileText = CodeCreator.GetText(change.Path);
							// Prepends CRLF when the insertion point needs a line break before it.
							// Otherwise, a start offset above 1 trims the text so it joins the
							// existing line.
							if (SolriNex.StrUtil.IsStartLineTerminatorNeeded(sourceFileText, change.Range.Start)) {
								newText = "\r\n" + newText;
							}
							else if (change.Range.Start.Offset > 1) {
								newText = newText.Trim();
							}
							// When a break is needed after the text, CRLF is appended. For an end
							// offset above 1, the end line's leading whitespace is repeated, so
							// the code after the range keeps its indentation.
							if (SolriNex.StrUtil.IsEndLineTerminatorNeeded(sourceFileText, change.Range.End)) {
								if (change.Range.Start.Offset > 1) {
									newText = newText.Trim();
								}
								newText = newText + "\r\n";
								if (change.Range.End.Offset > 1) {
									newText = newText + SolriNex.StrUtil.GetLeadingWhiteSpace(sourceFileText, change.Range.End.Line);
								}
							}
						}
					}
					change.Text = newText;
				}
			}
		}
		/// <summary>
		/// An empty path, or one equal to the active document's name ignoring case, returns the
		/// active document; any other path is activated.
		/// </summary>
		private TextDocument ActivateDocumentIfNeeded(string filePath) {
			TextDocument activeDoc = SolriNex.Documents.ActiveTextDocument;
			if (SolriNex.StrUtil.IsNullOrEmpty(filePath))
				return activeDoc;
			if (string.Compare(filePath, activeDoc.FullName, true) == 0)
				return activeDoc;
			return SolriNex.File.Activate(filePath) as TextDocument;
		}
		/// <summary>
		/// Runs after the changes are applied. It reparses and finds the property at the recorded
		/// location: the node itself, its parent property, or, when the point lands on a type
		/// declaration, that type's child named propName. It then scrolls to the name, moves the
		/// caret there, selects it and formats the property. Empty is returned when no property is
		/// found.
		/// </summary>
		private SourceRange FormatPropertyRange(string filePath, SourcePoint propLocation, string propName) {
			if (propLocation.IsEmpty)
				return SourceRange.Empty;
			//Open file
			TextDocument activeDoc = ActivateDocumentIfNeeded(filePath);
			if (activeDoc == null || activeDoc.FileNode == null)
				return SourceRange.Empty;
			//Parse
			SolriNex.Source.ParseIfTextChanged();
			LanguageElement node = SolriNex.Source.GetNodeAt(propLocation);
			if (node == null)
				return SourceRange.Empty;
			Property property = null;
			if (node is Property) {
				property = (Property)node;
			}
			else {
				property = node.GetParentProperty();
			}
			if (property == null) {
				if (node is TypeDeclaration) {
					property = node.FindChildByName(propName) as Property;
				}
				if (property == null) {
					return SourceRange.Empty;
				}
			}

			//go
			TextView view = activeDoc.LastActiveView;
			view.MakeVisible(property.NameRange);
			view.Caret.MoveTo(property.NameRange.Start);
			view.Selection.Set(property.NameRange);
			return activeDoc.Format(property.Range, true);
		}
		/// <summary>
		/// Collects every member name except those whose signature matches the method's, compared
		/// ignoring case, so the method being converted never collides with itself. Names are
		/// lowercased in case-insensitive languages.
		/// </summary>
		private StringCollection GetAllNames(ITypeElement type, Method method) {
			StringCollection collection = new StringCollection();
			if (type.Members == null || ParserServices.SourceTreeResolver == null)
				return collection;
			string signature = SignatureBuilder.GetSignature(method);
			bool caseSensitive = SolriNex.Language.IsCaseSensitive;
			for (int i = 0; i < type.Members.Count; i++) {
				IMemberElement member = type.Members[i];
				if (member != null) {
					string memberSignature = SignatureBuilder.GetSignature(member);
					if (string.Compare(signature, memberSignature, true) != 0) {
						string name = member.Name;
						if (!caseSensitive)
							name = name.ToLower();
						collection.Add(name);
					}
				}
			}
			return collection;
		}
		/// <summary>
		/// Appends 1, 2, … until the name is free. Example: "Value" and "Value1" taken gives
		/// "Value2". The loop stops after 100 tries and then returns "Value100" whether free or
		/// not.
		/// </summary>
		private string GetUniqueName(ITypeElement type, Method method, string name) {
			if (type == null)
				return name;
			StringCollection collection = GetAllNames(type, method);
			if (collection == null || collection.Count == 0)
				return name;
			int index = 0;
			string checkingName = name;
			string retName = name;

			if (!SolriNex.Language.IsCaseSensitive)
				checkingName = checkingName.ToLower();
			while (index < 100) {
				if (!collection.Contains(checkingName)) {
					break;
				}
				else {
					index++;
					checkingName = string.Format("{0}{1}", name, index);
					retName = checkingName;
					if (!SolriNex.Language.IsCaseSensitive)
						checkingName = checkingName.ToLower();
				}
			}
			return retName;
		}
		/// <summary>
		/// Prefers the prefix-stripped name and falls back to the method name, then makes it unique
		/// within the owning type found by full name. Without a project or owner, the name is
		/// returned unchecked.
		/// </summary>
		private string GetPropertyName(Method method) {
			string expectedName = GetPropertyNameToCheck(method);
			string ret = !string.IsNullOrEmpty(expectedName) ? expectedName : method.Name;
			ProjectElement project = method.Project;
			ITypeElement owner = FindType(method);
			if (project == null || owner == null)
				return ret;
			ITypeElement immediateOwner = project.FindElementByFullName(owner.FullName) as ITypeElement;
			if (immediateOwner == null)
				return ret;
			return GetUniqueName(immediateOwner, method, ret);
		}
		/// <summary>
		/// The prototype's file wins when one exists, so the later lookup opens the file holding
		/// the declaration.
		/// </summary>
		private string GetDeclarationFilePath(Method method) {
			string path = method.FileNode.FilePath;
			Method prototype = GetMethodPrototype(method);
			if (prototype != null) {
				path = prototype.FileNode.FilePath;
			}
			return path;
		}
		/// <summary>
		/// Uses the prototype's start when one exists, otherwise the method's name start. Both are
		/// read before any change is applied.
		/// </summary>
		private SourcePoint GetDeclarationLocation(Method method) {
			SourcePoint point = method.NameRange.Start;
			Method prototype = GetMethodPrototype(method);
			if (prototype != null) {
				point = prototype.Range.Start;
			}
			return point;
		}
		/// <summary>
		/// Opens the file's text buffer if it is not already open, then adds a multi-link for each
		/// SourceRange in the range's Data, using the text currently in that range.
		/// </summary>
		private void SetupLink(FileSourceRange linkRange) {
			string path = linkRange.File.Name;
			DevExpress.ZenmeRix.TextBuffers.ITextBuffer fileBuffer = SolriNex.TextBuffers[path];
			if (fileBuffer == null)
				fileBuffer = SolriNex.TextBuffers.Open(path);
			if (fileBuffer == null)
				return;
			SourceRange[] ranges = linkRange.Data as SourceRange[];
			if (ranges == null)
				return;
			foreach (SourceRange range in ranges) {
				string text = fileBuffer.GetText(range);
				SolriNex.LinkedIdentifiers.AddMultiLink(fileBuffer, range, text);
			}
		}
		/// <summary>
		/// All links go into one container group, which is closed in finally even if setting up a
		/// link throws.
		/// </summary>
		private void SetupLinks(FileSourceRangeCollection linkRanges) {
			if (linkRanges == null)
				return;
			DevExpress.SolriNex.Core.IMultiLidContainerGroup group = SolriNex.LinkedIdentifiers.OpenMultiLidContainerGroup();
			try {
				for (int i = 0; i < linkRanges.Count; i++) {
					SetupLink(linkRanges[i]);
				}
			}
			finally {
				group.Close();
			}
		}
		/// <summary>
		/// Every change is collected before any is applied, so the property name, file and location
		/// are read from the unmodified tree. Only a new property's name is wrapped in the
		/// MultiLink text command. The same wrapped name is passed to AddCallChanges, so call sites
		/// carry it too. The changes are then normalized, applied in one call, linked, and the
		/// property is finally formatted.
		/// </summary>
		private void ExecuteRefactoring(Method method) {
			if (method == null)
				return;
			FileChangeCollection changes = new FileChangeCollection();
			//Detect parameters
			Property prop = GetPropertyToAdd(method);
			string newName = prop != null ? prop.Name : GetPropertyName(method);
			string locationFilePath = prop != null ? prop.FileNode.FilePath : GetDeclarationFilePath(method);
			SourcePoint locationPoint = prop != null ? prop.Range.Start : GetDeclarationLocation(method);
			//Add changes
			if (prop != null) {
				//existing
				AddExistingPropertyChanges(changes, prop, method);
			}
			else {
				//new
				newName = DevExpress.ZenmeRix.Constants.TextCommands.MultiLink(newName);
				AddNewPropertyChanges(changes, method, newName);
			}
			AddCallChanges(changes, method, newName);
			ProcessChanges(changes);
			FileSourceRangeCollection linkRanges = SolriNex.File.ApplyChanges(changes, false);
			SetupLinks(linkRanges);
			FormatPropertyRange(locationFilePath, locationPoint, newName);
		}
		/// <summary>
		/// A private method in a language without prototypes is searched for only inside its
		/// containing type. Otherwise the solution is searched, or the project when there is no
		/// solution.
		/// </summary>
		private LanguageElement GetScopeToSearch(Method method) {
			if (method.Visibility == MemberVisibility.Private && !SolriNex.Language.SupportsPrototypesAndImplementations())
				return method.GetParentClassInterfaceStructOrModule();
			if (method.Solution != null)
				return method.Solution;
			return method.Project;
		}
		private LanguageElementCollection GetReferences(Method method) {
			if (method == null)
				return null;
			LanguageElement scope = GetScopeToSearch(method);
			if (scope == null)
				return null;
			ReferenceSearcher search = new ReferenceSearcher();
			return search.FindReferences(scope, method);
		}
		/// <summary>
		/// Starts with a bare reference to newName. For a method call, it first steps to the call's
		/// qualifier expression. If that expression has a qualifier of its own, a member access on
		/// it is built, using the pointer operator when the reference is pointer-style.
		/// </summary>
		private Expression CallToElementReference(LanguageElement call, string newName) {
			Expression ret = new ElementReferenceExpression(newName);
			if (call is MethodCall)
				call = ((MethodCall)call).Qualifier;
			else if (call is MethodCallExpression)
				call = ((MethodCallExpression)call).Qualifier;
			if (call is IHasQualifier) {
				Expression qualifier = ((IHasQualifier)call).Qualifier;
				if (qualifier != null) {
					ElementBuilder builder = SolriNex.Language.GetActiveElementBuilder();
					MemberAccesOperatorType op = MemberAccesOperatorType.Object;
					if (call is PointerElementReference || call is PointerMethodReference)
						op = MemberAccesOperatorType.Pointer;
					ret = builder.BuildMemberAccessReference(qualifier, newName, op);
				}
			}
			return ret;
		}
		/// <summary>
		/// The value a call of the setter method assigns: a copy of its argument.
		/// </summary>
		private Expression CallToInitializer(LanguageElement call) {
			IHasArguments hasArguments = call as IHasArguments;
			if (hasArguments == null || hasArguments.Arguments.Count == 0)
				return null;
			return (Expression)hasArguments.Arguments[0].Clone();
		}
		/// <summary>
		/// Replaces the whole call with an assignment of the call's first argument to the property
		/// reference, generated in the active language. With no arguments, the right side is null.
		/// </summary>
		private FileChange GetMethodCallToAssignmentChange(LanguageElement call, string newName) {
			if (call == null || call.FileNode == null)
				return null;
			string path = call.FileNode.FilePath;
			SourceRange range = call.Range;
			Assignment assignment = new Assignment();
			assignment.LeftSide = CallToElementReference(call, newName);
			assignment.Expression = CallToInitializer(call);
			string replacement = SolriNex.Language.GenerateElement(assignment);
			return new FileChange(path, range, replacement);
		}
		/// <summary>
		/// Wraps the trimmed replacement in the language's block start and end tags, separated by
		/// spaces, when the parent statement requires a block, for example when a declaration
		/// replaces the only statement of a braceless branch.
		/// </summary>
		private string AddBlockIfNecessery(string replacement, ParentingStatement parentStatement) {
			if (parentStatement == null || SolriNex.StrUtil.IsNullOrEmpty(replacement))
				return replacement;
			BlockInformationArgs blockInfo = SolriNex.Language.GetBlockNecessityInformation(parentStatement);
			if (blockInfo == null)
				return replacement;
			replacement = replacement.Trim();
			if (!SolriNex.StrUtil.IsNullOrEmpty(blockInfo.BlockStartTag))
				replacement = blockInfo.BlockStartTag + " " + replacement;
			if (!SolriNex.StrUtil.IsNullOrEmpty(blockInfo.BlockEndTag))
				replacement = replacement + " " + blockInfo.BlockEndTag;
			return replacement;
		}
		/// <summary>
		/// A call used as an expression becomes a property reference. A call standing alone as a
		/// statement becomes a declaration of "unusedVar" of the method's type, initialized from
		/// the property. The next statement-level call in the same member assigns to that variable
		/// instead of redeclaring it.
		/// </summary>
		private FileChange GetMethodCallToReferenceChange(LanguageElement call, TypeReferenceExpression type, string newName, ref LanguageElement parentMember) {
			if (call == null || call.FileNode == null)
				return null;
			string path = call.FileNode.FilePath;
			SourceRange range = call.Range;
			string replacement = string.Empty;
			Expression expression = CallToElementReference(call, newName);
			replacement = SolriNex.Language.GenerateElement(expression);

			if (call is Statement) {
				//check parents
				LanguageElement member = call.GetParentMethodOrAccessor();
				// parentMember holds the member seen by the previous statement-level call. A new
				// declaration is emitted whenever the current member differs from it, including
				// when it was null.
				bool canUseInitializer = parentMember == null || member != parentMember;
				if (canUseInitializer) {
					parentMember = member;
					InitializedVariable variable = new InitializedVariable(string.Empty, "unusedVar", expression);
					variable.MemberTypeReference = type;
					string languageId = SolriNex.Language.GetLanguageID(call);
					replacement = SolriNex.Language.GenerateElement(variable, languageId);
					LanguageElement statement = call.GetParentStatementOrVariable();
					// When the call is itself its enclosing statement, its parent is the statement
					// checked for block necessity.
					if (statement == call)
						statement = call.Parent;
					replacement = AddBlockIfNecessery(replacement, statement as ParentingStatement);
				}
				else {
					Assignment assign = new Assignment();
					assign.LeftSide = new ElementReferenceExpression("unusedVar");
					assign.Expression = expression;
					replacement = SolriNex.Language.GenerateElement(assign);
				}
			}
			return new FileChange(path, range, replacement);
		}
		/// <summary>
		/// For chained calls whose qualifier is a MethodCallExpression with the same name, walks
		/// inward to that qualifier. It stops at the first qualifier that is of another kind or has
		/// another name.
		/// </summary>
		private void ProcessMethodCallIfNeeded(ref LanguageElement element) {
			while (element is IHasQualifier && (element is MethodCall || element is MethodCallExpression)) {
				IHasQualifier outerCall = (IHasQualifier)element;
				if (!(outerCall.Qualifier is MethodCallExpression) || outerCall.Qualifier.Name != element.Name)
					break;
				element = outerCall.Qualifier;
			}
		}
		/// <summary>
		/// Setter-shaped methods turn calls into assignments; others turn them into references.
		/// parentMember is threaded through so that the unusedVar declarations are tracked across
		/// calls.
		/// </summary>
		private void AddChangesForMethodCall(FileChangeCollection changes, LanguageElement call, TypeReferenceExpression type, string newName, bool hasSetter, ref LanguageElement parentMember) {
			if (changes == null || call == null)
				return;
			ProcessMethodCallIfNeeded(ref call);
			FileChange change = hasSetter ? GetMethodCallToAssignmentChange(call, newName) : GetMethodCallToReferenceChange(call, type, newName, ref parentMember);
			if (change != null)
				changes.Add(change);
		}
		/// <summary>
		/// References are searched against the prototype when one exists. The unusedVar type comes
		/// from the prototype's member type reference, cloned, or from its type name, falling back
		/// to "object" when the name is empty. The setter decision uses the original method's
		/// shape.
		/// </summary>
		private void AddCallChanges(FileChangeCollection changes, Method method, string newName) {
			Method referenceOwner = method;
			Method methodPrototype = GetMethodPrototype(method);
			if (methodPrototype != null) {
				referenceOwner = methodPrototype;
			}
			LanguageElementCollection references = GetReferences(referenceOwner);
			if (references == null || references.Count == 0)
				return;
			string type = referenceOwner.MemberType;
			if (type == null || type.Length == 0) {
				type = "object";
			}
			TypeReferenceExpression typeRef = new TypeReferenceExpression(type);
			if (referenceOwner.MemberTypeReference != null) {
				typeRef = ((TypeReferenceExpression)referenceOwner.MemberTypeReference.Clone());
			}
			bool hasSetter = MethodCanBeSetter(method);
			// Starts null, so the first statement-level call always gets a declaration.
			LanguageElement parent = null;
			for (int i = 0; i < references.Count; i++) {
				AddChangesForMethodCall(changes, references[i], typeRef, newName, hasSetter, ref parent);
			}
		}
		#endregion
		#region Fields
		/// <summary>
		/// The provider whose events drive availability checks and execution.
		/// </summary>
		private RefactoringProvider rpMethodToProperty;
		/// <summary>
		/// Hint whose Feature and Text are set in LoadUserInterfaceText.
		/// </summary>
		private ActionHint ahntMethodToProperty;
		/// <summary>
		/// Container that owns the provider and hint created in InitializeComponent.
		/// </summary>
		private System.ComponentModel.IContainer components;
		#endregion
		#region Events
		private void rpMethodToProperty_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
			RefactoringContext context = new RefactoringContext(ea);
			ea.Availability = TestAvailability(context);
		}
		private void rpMethodToProperty_Execute(object sender, ApplyRefactoringEventArgs ea) {
			// Groups every buffer edit of the run in one multi-file compound action, which is
			// closed in finally even if the refactoring throws.
			DevExpress.ZenmeRix.TextBuffers.ICompoundAction compoundAction = SolriNex.TextBuffers.NewMultiFileCompoundAction("Method to Property", true);
			try {
				// ea.Element may be any element inside the method; GetMethod resolves it to the
				// enclosing method, and ExecuteRefactoring returns at once on null.
				Method method = GetMethod(ea.Element);
				ExecuteRefactoring(method);
			}
			finally {
				compoundAction.Close();
			}
		}

		private void rpMethodToProperty_LanguageSupported(LanguageSupportedEventArgs ea) {
			// Reports the refactoring as handled for every language ID except "JavaScript".
			ea.Handled = ea.LanguageID != "JavaScript";
		}
		#endregion
	}
}
