/*
 * Implements an Introduce Parameter Object refactoring, which packs two or more selected
 * parameters of a method into a generated type. It rewrites the signature, the parameter uses
 * inside the body and each call the reference searcher finds. CheckAvailability clears the shared
 * fields and runs checks on the method, the selection and the parameters. PreparePreview strikes
 * through the affected ranges and shows the new parameter in a preview window. Apply builds the
 * type, collects call-site changes from the parse tree, then edits text inside one compound
 * action. _ParamIndexes from GetSelectedParameters steers argument rewriting, and _ExpansionData
 * with _ExpansionPoints queue text that InsertTextExpansions inserts last.
 */
using System;
using DevExpress.ZenmeRix.Constants;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
using DevExpress.SolriNex.UserControls;
using System.Collections;
using System.Drawing;

namespace Refactor_IntroduceParameterObject {

	public partial class IntroduceParameterObjectPlugIn : StandardPlugIn {
		/// <summary>
		/// Fewest parameters accepted, both for the method as a whole and for the selection; a
		/// method or selection with a single parameter is rejected.
		/// </summary>
		const int INT_MinimalParametersCount = 2;
		/// <summary>
		/// Suffix joined to the method name to form the type name, so a method Draw starts from
		/// DrawArgs before name collisions are resolved.
		/// </summary>
		const string STR_Args = "Args";
		/// <summary>
		/// Provider created in InitializeComponent; its CheckAvailability, PreparePreview,
		/// HidePreview and Apply events drive the whole refactoring.
		/// </summary>
		private RefactoringProvider rpIntroduceObject;
		/// <summary>
		/// Its PrepareForStart handler hands back no changes and its Stopped handler is empty, so
		/// it contributes no edits itself.
		/// </summary>
		private InteractiveChangeRepresentor crIntroduceObject;

		private System.ComponentModel.IContainer components;
		#region Fields
		private ElementBuilder _ElementBuilder;
		/// <summary>
		/// Cached by the TextDocument property on first use and cleared by InitializeFields, so one
		/// run keeps working on the document that was active when it started.
		/// </summary>
		private TextDocument _TextDocument;
		/// <summary>
		/// Name of the generated type, stored by SetupMethodReferencesCodeReplacer before call
		/// sites are rewritten and read back by GetParameterObjectVariableType.
		/// </summary>
		private string _ParameterObjectName;
		/// <summary>
		/// Per-parameter body references paired with their replacement text; filled by
		/// CreateReferencesCollection, read by preview painting and by the text edits, and dropped
		/// after Apply or HidePreview.
		/// </summary>
		private ParamReferencesCollection _ReferencesCollection;
		/// <summary>
		/// Call-site edits across files, gathered per reference and applied in one batch by
		/// ReplaceMethodReferences.
		/// </summary>
		private FileChangeCollection _ChangeCollection;
		/// <summary>
		/// True while the foreground paint handler is attached, so repeated previews attach it only
		/// once and HidePreview detaches it only once.
		/// </summary>
		private bool _HandlingEditorForegroundPaint;
		private ArrayList _CodePreviews;
		private LanguageElementCollection _SelectedParameters;
		/// <summary>
		/// Span from the start of the first selected parameter to the end of the last one; the
		/// preview strikes it through and the signature edit replaces it.
		/// </summary>
		private SourceRange _ParametersRange;
		/// <summary>
		/// Positions of the selected parameters in the method's full parameter list, set by
		/// GetSelectedParameters and used to decide which call arguments move into the new object.
		/// </summary>
		private ArrayList _ParamIndexes;
		/// <summary>
		/// Set once the first selected argument of a call has been replaced, so later selected
		/// arguments of the same call return null and are dropped; reset before each reference.
		/// </summary>
		private bool _ParameterArgumentAdded;
		/// <summary>
		/// When true, call argument indexes are shifted up by one, because the extension parameter
		/// is counted in _ParamIndexes but is not passed in an instance-style call's argument list.
		/// </summary>
		private bool _IsExtensionMethod;
		private string _ParentNamespacePath;
		private IntroduceParameterObjectOptions _Options;
		/// <summary>
		/// Set when the new type is placed before the method inside its scope; call sites then
		/// qualify the type name with _ParentScopeName.
		/// </summary>
		private bool _IsNestedParamObject;
		private string _ParentScopeName;
		/// <summary>
		/// Whether the selected parameters are out parameters, taken from the first one by
		/// AreValidParametersDirection and used to rewrite calls through a local variable.
		/// </summary>
		private bool _ShouldBeOutParameter;
		/// <summary>
		/// Text pieces waiting for insertion, matched by index with the bound points in
		/// _ExpansionPoints.
		/// </summary>
		private ArrayList _ExpansionData;
		private ArrayList _ExpansionPoints;
		#endregion

		/// <summary>
		/// InitializeComponent must run first, because LoadUserInterfaceText writes to the provider
		/// it creates.
		/// </summary>
		public IntroduceParameterObjectPlugIn() {
			InitializeComponent();
			LoadUserInterfaceText();
		}
		/// <summary>
		/// Overwrites the display texts set in InitializeComponent with those of the UI
		/// IntroduceParameterObject class.
		/// </summary>
		public void LoadUserInterfaceText() {
			rpIntroduceObject.DisplayName = DevExpress.Refactor.Core.UI.IntroduceParameterObject.Name;
			rpIntroduceObject.Description = DevExpress.Refactor.Core.UI.IntroduceParameterObject.Description;
			rpIntroduceObject.ActionHintText = DevExpress.Refactor.Core.UI.IntroduceParameterObject.ActionHintText;
		}

		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}

		#region PlugIn components
		/// <summary>
		/// Creates the provider and change representor and wires their events and the
		/// options-changed event between BeginInit and EndInit; AutoUndo is off and
		/// IntroduceParameterObject opens its own compound action instead.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.rpIntroduceObject = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.crIntroduceObject = new DevExpress.Refactor.Core.InteractiveChangeRepresentor();

			((System.ComponentModel.ISupportInitialize)(this.rpIntroduceObject)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.crIntroduceObject)).BeginInit();

			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

			// rpIntroduceObject
			// 
			this.rpIntroduceObject.ActionHintText = "$Introduce Object";
			this.rpIntroduceObject.AutoActivate = true;
			this.rpIntroduceObject.AutoUndo = false;
			this.rpIntroduceObject.Description = "$Consolidates selected parameters into single object.";
			this.rpIntroduceObject.ProviderName = "Introduce Parameter Object";
			this.rpIntroduceObject.Register = true;
			this.rpIntroduceObject.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpIntroduceObject_CheckAvailability);
			this.rpIntroduceObject.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpIntroduceObject_PreparePreview);
			this.rpIntroduceObject.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpIntroduceObject_HidePreview);
			this.rpIntroduceObject.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpIntroduceObject_Apply);

			// crIntroduceObject
			//
			this.crIntroduceObject.IsPaused = false;
			this.crIntroduceObject.LeaveMarkers = false;
			this.crIntroduceObject.PrepareForStart += new DevExpress.SolriNex.PlugInCore.ChangeRepresentorPrepareEventHandler(this.crIntroduceObject_PrepareForStart);
			this.crIntroduceObject.Stopped += new System.EventHandler(this.crIntroduceObject_Stopped);

			this.OptionsChanged +=new OptionsChangedEventHandler(this.IntroduceParameterObjectPlugIn_OptionsChanged);

			((System.ComponentModel.ISupportInitialize)(this.rpIntroduceObject)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.crIntroduceObject)).EndInit();

			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

		#region Logic
		/// <summary>
		/// Fails for null, for a missing parameter list or for fewer than two parameters, so a
		/// one-parameter method is rejected before the selection is examined.
		/// </summary>
		private bool MethodHasValidParameters(Method method) {
			if(method == null) return false;
			if(method.Parameters == null) return false;
			if(method.Parameters.Count < INT_MinimalParametersCount) return false;
			return true;
		}
		/// <summary>
		/// Detects writes to a member of a selected value-type parameter. For each reference inside
		/// an assignment whose left side's first name ends at or after the reference starts, it
		/// checks whether the reference is the Source of its parent, as p is in p.X = 1. Any such
		/// write returns true, and AreValidSelectedParameters then rejects the selection.
		/// </summary>
		private bool AreStructParametersPropertiesChanged(Method method, LanguageElementCollection parameters) {
			if(method == null || parameters == null) return false;
			foreach(Param param in parameters) {
				if(IsValueTypeParameter(param)) {
					IElementCollection references = SolriNex.Refactoring.FindAllReferences(method, param);
					if(references != null && references.Count != 0) {
						foreach(IElement reference in references) {
							IAssignmentStatement parent = reference.GetParent(LanguageElementType.Assignment) as IAssignmentStatement;
							if(parent != null && parent.LeftSide != null) {
								TextRange parentNameRange = parent.LeftSide.FirstNameRange;
								if (parentNameRange.ToSourceRange().End >= reference.FirstNameRange.ToSourceRange().Start) {
									IWithSource withSourceParent = reference.Parent as IWithSource;
									if (withSourceParent != null && withSourceParent.Source == reference) {
										return true;
									}
								}
							}
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Virtual, override, abstract, operator, explicit interface and extern members are each
		/// rejected, and so is null.
		/// </summary>
		private bool AreValidMemberAttributes(Method method) {
			if(method == null) return false;
			if(method.IsVirtual) return false;
			if(method.IsOverride) return false;
			if(method.IsAbstract) return false;
			if(method.IsClassOperator) return false;
			if(method.IsExplicitInterfaceMember) return false;
			if(method.IsExtern) return false;
			return true;
		}
		/// <summary>
		/// Every selected parameter must match the first one's out-ness, and none may be ref. As a
		/// side effect this stores that out-ness in _ShouldBeOutParameter for the later call-site
		/// rewrite. For example, (out int a, out int b) passes with the flag true, while (out int
		/// a, int b) fails on b.
		/// </summary>
		private bool AreValidParametersDirection(LanguageElementCollection parameters) {
			if(parameters == null) return false;
			bool firstParameterIsOut = _ShouldBeOutParameter = FirstParametersIsOut(parameters);
			foreach(Param param in parameters) {
				if(firstParameterIsOut != param.IsOutParam) return false;
				if(param.IsReferenceParam) return false;
			}
			return true;
		}
		/// <summary>
		/// Fails when any selected parameter is passed on as out or ref inside the method, which is
		/// detected through a reference whose parent is a direction expression; for example,
		/// int.TryParse(s, out a) fails when a is selected.
		/// </summary>
		private bool AreValidParametersReferencesDirection(Method method, LanguageElementCollection parameters) {
			if(method == null || parameters == null) return false;
			foreach(Param param in parameters) {
				IElementCollection references = SolriNex.Refactoring.FindAllReferences(method, param);
				if(references != null && references.Count != 0) {
					foreach(IElement reference in references) {
						if(reference.Parent is IArgumentDirectionExpression) {
							ArgumentDirection direction = ((IArgumentDirectionExpression)reference.Parent).Direction;
							if(direction == ArgumentDirection.Out || direction == ArgumentDirection.Ref) return false;
						}
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Runs the parameter checks in order: count, direction, direction of uses, then value-type
		/// member writes. Because it calls GetSelectedParameters, it also refreshes _ParamIndexes.
		/// </summary>
		private bool AreValidSelectedParameters(TextViewSelection selection, Method method) {
			if(selection == null || method == null) return false;
			LanguageElementCollection parameters = GetSelectedParameters(selection, method);
			if(parameters == null || parameters.Count < INT_MinimalParametersCount) return false;
			if(!AreValidParametersDirection(parameters)) return false;
			if(!AreValidParametersReferencesDirection(method, parameters)) return false;
			if(AreStructParametersPropertiesChanged(method, parameters)) return false;
			return true;
		}
		/// <summary>
		/// Resolves the parameter's type through GetElementType and the source tree resolver; a
		/// missing reference or a step that does not resolve gives false.
		/// </summary>
		private bool IsValueTypeParameter(Param param) {
			if(param == null) return false;
			TypeReferenceExpression memberTypeReference = param.MemberTypeReference;
			if(memberTypeReference == null) return false;
			TypeReferenceExpression typeReferenceExpr = memberTypeReference.GetElementType();
			if(typeReferenceExpr == null) return false;
			ITypeElement typeElement = typeReferenceExpr.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
			return DefaultValueGenerator.IsValueType(typeElement);
		}
		/// <summary>
		/// Rejects interface members, methods carrying DllImport, and methods for which
		/// HasCharacteristics reports the VariableArguments or ExplicitImplementation flags.
		/// </summary>
		private bool IsValidMethod(Method method) {
			if(method == null) return false;
			if(method.Parent is Interface) return false;
			if(method.HasDllImportAttribute) return false;
			if(method.HasCharacteristics(MethodCharacteristics.VariableArguments | MethodCharacteristics.ExplicitImplementation)) return false;
			return true;
		}
		/// <summary>
		/// With no selection, the caret must sit on the method name or on the word at the start of
		/// the declaration. With a selection, an exact selection of the name passes; otherwise the
		/// selection must lie strictly inside the parentheses, so a selection that starts at the
		/// opening parenthesis fails.
		/// </summary>
		private bool IsValidSelection(Method method, TextViewSelection selection, SourcePoint caret) {
			if(method == null || selection == null) return false;
			if(!selection.Exists) {
				SourceRange nameRange = method.NameRange;
				if(!SolriNex.Source.GetStartWordRange(method).Contains(caret) && !nameRange.Contains(caret)) return false;
			} else {
				SourceRange selectionRange = selection.LogicalRange;
				if(selectionRange == method.NameRange) return true;
				SourceRange parensRange = method.ParensRange;
				if(selectionRange.Start <= parensRange.Start || selectionRange.End >= parensRange.End) return false;
			}
			return true;
		}
		/// <summary>
		/// Cheap checks on language, project and member flags run first; the parameter checks,
		/// which search for references, run last. Only a selection accepted there yields Enabled,
		/// and C++ projects with native compile options and JavaScript always get None.
		/// </summary>
		private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
			if(ea == null) return RefactoringAvailability.None;
			Method method = GetActiveMethod(ea.Element);
			if(method == null) return RefactoringAvailability.None;
			if(SolriNex.Language.IsCPlusPlus) {
				ProjectElement project = SolriNex.Source.ActiveProject;
				if(project != null && project.HasNativeCompileOptions) {
					return RefactoringAvailability.None;
				}
			}
			if (SolriNex.Language.IsJavaScript) {
				return RefactoringAvailability.None;
			}
			if(!AreValidMemberAttributes(method)) return RefactoringAvailability.None;
			TextViewSelection selection = ea.TextView.Selection;
			if(!IsValidSelection(method, selection, ea.Caret)) return RefactoringAvailability.None;
			if(!IsValidMethod(method)) return RefactoringAvailability.None;
			if(!MethodHasValidParameters(method)) return RefactoringAvailability.None;
			if(AreValidSelectedParameters(selection, method)) return RefactoringAvailability.Enabled;
			return RefactoringAvailability.None;
		}
		/// <summary>
		/// Builds one parameter's replacement text from the object's local name, the language's
		/// type access operator and the property name, and adds it to _ReferencesCollection
		/// together with that parameter's references.
		/// </summary>
		private void AddReferencesToCollection(LanguageElementCollection references, string paramName, string parameterObjectName) {
			if(references == null || SolriNex.StrUtil.IsNullOrEmpty(paramName) || SolriNex.StrUtil.IsNullOrEmpty(parameterObjectName)) return;
			string parameterObjectParamName = GetParameterObjectParamName(parameterObjectName);
			string newReferenceName = GetNewReferenceName(parameterObjectParamName, paramName);
			ParamReferences paramReferences = new ParamReferences(references, newReferenceName);
			_ReferencesCollection.Add(paramReferences);
		}
		/// <summary>
		/// Unless an argument is missing, replaces _ReferencesCollection with a fresh collection,
		/// so references from an earlier preview are not mixed with the current ones.
		/// </summary>
		private void CreateReferencesCollection(Method method, LanguageElementCollection parameters, string parameterObjectName) {
			if(method == null || parameters == null || SolriNex.StrUtil.IsNullOrEmpty(parameterObjectName)) return;
			_ReferencesCollection = new ParamReferencesCollection();
			ReferenceSearcher refFinder = new ReferenceSearcher();
			foreach(Param param in parameters) {
				LanguageElementCollection references = refFinder.FindReferences(method, param);
				AddReferencesToCollection(references, param.Name, parameterObjectName);
			}
		}
		/// <summary>
		/// A null or empty collection counts as not out.
		/// </summary>
		private bool FirstParametersIsOut(LanguageElementCollection parameters) {
			if(parameters == null || parameters.Count < 1) return false;
			return ((Param)parameters[0]).IsOutParam;
		}
		/// <summary>
		/// Accepts the method itself or any element inside it; returns null for an element outside
		/// any method.
		/// </summary>
		private Method GetActiveMethod(LanguageElement active) {
			if(active == null) return null;
			if(active is Method) return (Method)active;
			return active.GetParentMethod();
		}
		/// <summary>
		/// With the AccordingVisibility option and a public or internal method, or when a
		/// parameter's type is nested in the scope, the type goes before the enclosing type
		/// declaration, or before the method when the scope is not a type. In all other cases it
		/// goes before the method inside its scope, and the nested flag and scope name are recorded
		/// for call sites.
		/// </summary>
		private SourcePoint GetInsertionPoint(LanguageElement scope, Method method, LanguageElementCollection parameters) {
			SourcePoint insertionPoint = SourcePoint.Empty;
			if(scope == null || method == null || parameters == null) return insertionPoint;
			MemberVisibility methodVisibility = method.Visibility;
			if((Options.NestParameterObject == NestParameterObject.AccordingVisibility && (methodVisibility == MemberVisibility.Public || methodVisibility == MemberVisibility.Internal)) || ParametersHaveNestedTypes(scope, parameters)) {
				if(scope is TypeDeclaration) {
					insertionPoint = scope.GetFullBlockRange().Start;
				} else {
					insertionPoint = method.GetFullBlockRange().Start;
				}
			} else {
				_IsNestedParamObject = true;
				_ParentScopeName = scope.Name;
				insertionPoint = method.GetFullBlockRange().Start;
			}
			return insertionPoint;
		}
		/// <summary>
		/// Joins the object's local name, the access operator and the property name; for a local
		/// name L and property name P in a language using a dot, the result is L.P.
		/// </summary>
		private string GetNewReferenceName(string parameterObjectParamName, string paramName) {
			if(SolriNex.StrUtil.IsNullOrEmpty(parameterObjectParamName) || SolriNex.StrUtil.IsNullOrEmpty(paramName)) return string.Empty;
			string propertyMemberName = GetPropertyMemberName(paramName);
			return string.Format("{0}{1}{2}", parameterObjectParamName, SolriNex.Language.TypeAccessOperator, propertyMemberName);
		}
		/// <summary>
		/// Generates the single replacement parameter. It takes the object's local name, is out
		/// when the selected parameters were out, has the new type passed through
		/// TextCommands.MultiLink (wrapped as a managed qualified reference in C++), and carries
		/// the method's type parameters, so a generic Foo&lt;T&gt; gets a parameter of type
		/// FooArgs&lt;T&gt;.
		/// </summary>
		private string GetNewParameterArgument(Method method, LanguageElementCollection parameters, string parameterObjectName) {
			if(method == null || SolriNex.StrUtil.IsNullOrEmpty(parameterObjectName)) return string.Empty;
			bool firstArgumentIsOut = FirstParametersIsOut(parameters);
			string parameterObjectParamName = GetParameterObjectParamName(parameterObjectName);
			Param paramElement = new Param(parameterObjectParamName);
			paramElement.Direction = firstArgumentIsOut ? ArgumentDirection.Out : ArgumentDirection.In;
			TypeReferenceExpression memberTypeReference = new TypeReferenceExpression(TextCommands.MultiLink(parameterObjectName));
			if(SolriNex.Language.IsCPlusPlus) {
				TypeReferenceExpression outerReference = (TypeReferenceExpression)memberTypeReference.Clone();
				memberTypeReference = new TypeReferenceExpression();
				memberTypeReference.Qualifier = outerReference;
				memberTypeReference.IsManaged = true;
				memberTypeReference.TypeReferenceType = TypeReferenceType.Qualified;
			}
			if(method.GenericModifier != null) {
				foreach(TypeParameter typeParam in method.GenericModifier.TypeParameters) {
					memberTypeReference.TypeArguments.Add(new TypeReferenceExpression(typeParam.Name));
				}
			}
			paramElement.MemberTypeReference = memberTypeReference;
			string paramString = SolriNex.Language.GenerateElement(paramElement);
			// Drops the trailing line terminator so the text fits inline inside the parentheses.
			return SolriNex.StrUtil.RemoveLastLineTerminator(paramString);
		}
		/// <summary>
		/// Builds new T(v1, v2, ...) with one constructor argument per selected parameter, in
		/// selection order, each value coming from GetParamInitialization.
		/// </summary>
		private Expression GetOutArgumentInitializationExpression(LanguageElementCollection parameters, string parameterObjectName) {
			if(parameters == null || SolriNex.StrUtil.IsNullOrEmpty(parameterObjectName)) return null;
			ExpressionCollection parametersInitializationExpressions = new ExpressionCollection();
			foreach(Param parameter in parameters) {
				string paramInitialization = GetParamInitialization(parameter);
				parametersInitializationExpressions.Add(new SnippetExpression(paramInitialization));
			}
			return ElementBuilder.BuildObjectCreationExpression(TextCommands.MultiLink(parameterObjectName), parametersInitializationExpressions);
		}
		/// <summary>
		/// Place for the out object's assignment: the start of the first statement, else the start
		/// of the block code, else the end of the block opener for an empty body.
		/// </summary>
		private SourcePoint GetOutArgumentInitializationPoint(Method method) {
			if(method == null) return SourcePoint.Empty;
			if(method.NodeCount > 0) {
				return ((LanguageElement)method.Nodes[0]).Range.Start;
			}
			SourceRange methodBlockRange = method.BlockCodeRange;
			if(!methodBlockRange.IsEmpty) return methodBlockRange.Start;
			return method.BlockStart.End;
		}
		/// <summary>
		/// Produces the statement text obj = new T(...), where obj is the object's local name.
		/// </summary>
		private string GetOutArgumentInitialization(LanguageElementCollection parameters, string parameterObjectName, string paramName) {
			if(parameters == null || SolriNex.StrUtil.IsNullOrEmpty(parameterObjectName) || SolriNex.StrUtil.IsNullOrEmpty(paramName)) return string.Empty;
			Expression initializationExpression = GetOutArgumentInitializationExpression(parameters, parameterObjectName);
			Assignment argumentInitializer = ElementBuilder.BuildAssignment(paramName, initializationExpression);
			return SolriNex.Language.GenerateElement(argumentInitializer);
		}
		/// <summary>
		/// For an out parameter whose first reference sits in an assignment to that parameter, the
		/// assigned expression's text becomes its initial value, so after count = 0; the value is
		/// 0. Otherwise a default for the type is generated, looked up by full type name or, when
		/// that name is empty, by the type reference.
		/// </summary>
		private string GetParamInitialization(Param param) {
			if(param == null) return string.Empty;
			if(param.IsOutParam) {
				ArrayList references = param.References;
				if(references != null && references.Count > 0) {
					LanguageElement reference = (LanguageElement)references[0];
					Assignment assignment = reference.GetParent(LanguageElementType.Assignment) as Assignment;
					if(assignment != null && assignment.LeftSide != null && assignment.Expression != null && assignment.LeftSide.Name == param.Name) {
						return TextDocument.GetText(assignment.Expression.Range);
					}
				}
			}
			string typeName = SolriNex.Language.GetFullTypeName(param.MemberType);
			string paramInitialization;
			if(SolriNex.StrUtil.IsNullOrEmpty(typeName)) {
				paramInitialization = DefaultValueGenerator.GenerateDefaultValueForType(param.MemberTypeReference);
			} else {
				paramInitialization = DefaultValueGenerator.GenerateDefaultValueForType(typeName);
			}
			return paramInitialization;
		}
		/// <summary>
		/// Clones both endpoints so the returned range does not share point objects with the
		/// parameters themselves.
		/// </summary>
		private SourceRange GetParametersRange(LanguageElementCollection parameters) {
			if(parameters == null) return SourceRange.Empty;
			if(parameters.Count < 1) return SourceRange.Empty;
			LanguageElement first = parameters[0];
			LanguageElement last = parameters[parameters.Count - 1];
			if(first == null || last == null) return SourceRange.Empty;
			SourcePoint start = first.Range.Start;
			SourcePoint rangeStart = start.Clone();
			SourcePoint end = last.Range.End;
			return new SourceRange(rangeStart, end.Clone());
		}
		/// <summary>
		/// Method name plus Args, made unique first inside the scope and then inside the enclosing
		/// namespace; Draw gives DrawArgs unless NameCollision finds that name taken.
		/// </summary>
		private string GetParameterObjectName(LanguageElement scope, string methodName) {
			if(scope == null || SolriNex.StrUtil.IsNullOrEmpty(methodName)) return string.Empty;
			string parameterObjectName = string.Format("{0}{1}", methodName, STR_Args);
			parameterObjectName = NameCollision.GetUniqueNameInsideScope(scope, parameterObjectName);
			LanguageElement parentNamespaceClass = scope.GetParentNamespace();
			return NameCollision.GetUniqueNameInsideScope(parentNamespaceClass, parameterObjectName);
		}
		/// <summary>
		/// Derives the variable and parameter name of the object through the FormatLocalName string
		/// format.
		/// </summary>
		private string GetParameterObjectParamName(string parameterObjectName) {
			if(SolriNex.StrUtil.IsNullOrEmpty(parameterObjectName)) return string.Empty;
			return SolriNex.Strings.Get("FormatLocalName", parameterObjectName);
		}
		private string GetPropertyMemberName(string paramName) {
			if(SolriNex.StrUtil.IsNullOrEmpty(paramName)) return string.Empty;
			return SolriNex.Strings.Get("PropertyNameFromLocal", paramName);
		}
		/// <summary>
		/// Collects the parameters lying fully inside the selection, or all parameters when nothing
		/// is selected, skipping an extension method's parameter. Their positions in the full list
		/// go to _ParamIndexes, so selecting b and c in (a, b, c, d) stores 1 and 2. The skipped
		/// extension parameter still counts toward these positions.
		/// </summary>
		private LanguageElementCollection GetSelectedParameters(TextViewSelection selection, Method method) {
			LanguageElementCollection validParameters = new LanguageElementCollection();
			if(selection == null || method == null) return validParameters;
			_ParamIndexes = new ArrayList();
			SourcePoint selectionStart = selection.LogicalRange.Start;
			SourcePoint selectionEnd = selection.LogicalRange.End;
			for(int paramertersIndex = 0; paramertersIndex < method.Parameters.Count; paramertersIndex ++) {
				LanguageElement parameter = method.Parameters[paramertersIndex];
				if(parameter is ExtensionMethodParam) continue;
				SourcePoint nameStart = parameter.Range.Start;
				SourcePoint nameEnd = parameter.Range.End;
				if(!selection.Exists || (nameStart >= selectionStart && nameEnd <= selectionEnd)) {
					_ParamIndexes.Add(paramertersIndex);
					validParameters.Add(parameter);
				}
			}
			return validParameters;
		}
		/// <summary>
		/// Builds the type with ObjectBuilder using the current options and gives it the method's
		/// visibility. It returns the generated code and passes the chosen name back through the
		/// out parameter, which stays empty on bad input.
		/// </summary>
		private string GenerateParameterObject(LanguageElement scope, Method method, LanguageElementCollection parameters, out string parameterObjectName) {
			parameterObjectName = string.Empty;
			if(scope == null || method == null || parameters == null) return string.Empty;
			string methodName = method.Name;
			string newParameterObjectName = GetParameterObjectName(scope, methodName);
			ObjectBuilder builder = new ObjectBuilder(Options);
			TypeDeclaration objectDeclaration = builder.Build(method, newParameterObjectName, parameters);
			objectDeclaration.Visibility = method.Visibility;
			parameterObjectName = newParameterObjectName;
			return SolriNex.Language.GenerateElement(objectDeclaration);
		}
		/// <summary>
		/// True when a parameter's type is a nested type declared in source, outside any referenced
		/// assembly, in the same file as the scope and inside its range; GetInsertionPoint then
		/// places the new type before the enclosing declaration.
		/// </summary>
		private bool ParametersHaveNestedTypes(LanguageElement scope, LanguageElementCollection parameters) {
			if(scope == null || parameters == null) return false;
			foreach(Param param in parameters) {
				TypeReferenceExpression typeRef = param.MemberTypeReference;
				if(typeRef != null) {
					ITypeElement type = typeRef.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
					if(type != null && !type.InReferencedAssembly && type.IsNestedType) {
						TypeDeclaration decl = type.ToLanguageElement() as TypeDeclaration;
						if(decl != null && decl.FileNode != null && scope.FileNode != null && decl.FileNode.Name == scope.FileNode.Name) {
							if(scope.Range.Contains(decl.Range)) return true;
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Inserts obj = new T(...) at the top of the body so the new out parameter is assigned.
		/// This text is inserted directly, not queued with the other expansions.
		/// </summary>
		private void InsertOutArgumentInitialization(Method method, LanguageElementCollection parameters, string parameterObjectName) {
			if(method == null || parameters == null || SolriNex.StrUtil.IsNullOrEmpty(parameterObjectName)) return;
			string parameterObjectParamName = GetParameterObjectParamName(parameterObjectName);
			string declarationString = GetOutArgumentInitialization(parameters, parameterObjectName, parameterObjectParamName);
			SourcePoint insertionPoint = GetOutArgumentInitializationPoint(method);
			if(!insertionPoint.IsEmpty) {
				SolriNex.TextExpansions.Insert(TextDocument, insertionPoint, declarationString);
			}
		}
		/// <summary>
		/// Queues the type declaration last, after the reference and signature replacements.
		/// </summary>
		private void InsertParameterObject(SourcePoint insertionPoint, string parameterObject) {
			if(SolriNex.StrUtil.IsNullOrEmpty(parameterObject)) return;
			_ExpansionData.Add(parameterObject);
			_ExpansionPoints.Add(insertionPoint);
		}
		/// <summary>
		/// Matches statements of the form obj.X = ..., where obj is the given name, meaning
		/// assignments made through the object that replaced the out parameters.
		/// </summary>
		private bool IsOutParamInitialization(LanguageElement node, string paramName) {
			if(node == null || SolriNex.StrUtil.IsNullOrEmpty(paramName)) return false;
			Assignment assignment = node as Assignment;
			if(assignment == null) return false;
			ElementReferenceExpression reference = assignment.LeftSide as ElementReferenceExpression;
			if(reference == null) return false;
			Expression outerReference = reference.Qualifier;
			if(outerReference == null) return false;
			return outerReference.Name == paramName;
		}
		/// <summary>
		/// Scrolls to the last inserted range, which is the type declaration as long as the
		/// returned ranges follow the order of the queue.
		/// </summary>
		private void MakeParamObjectElementVisible(TextDocument document, SourceRange[] ranges) {
			if(document == null || ranges == null || ranges.Length == 0) return;
			if(document.ActiveView == null) return;
			if(ranges.Length > 0) {
				document.ActiveView.MakeVisible(ranges[ranges.Length - 1]);
			}
		}
		/// <summary>
		/// Detaches the points bound during the edit so they stop tracking later edits.
		/// </summary>
		private void RemoveBindings(SourcePoint methodNameStart, SourcePoint[] points) {
			foreach(SourcePoint point in points) {
				point.RemoveBinding();
			}
			methodNameStart.RemoveBinding();
		}
		/// <summary>
		/// Reparses and finds the method again at its bound name start. It then deletes the run of
		/// obj.X = ... statements that follows node 0, the inserted object assignment, working
		/// backwards. For nodes [obj = new T(..), obj.A = 1, obj.B = 2, Print()], runEnd becomes 3
		/// and nodes 2 and then 1 are deleted.
		/// </summary>
		private void RemoveOutParameterInitialization(string parameterObjectName, SourcePoint methodNameStart) {
			if(SolriNex.StrUtil.IsNullOrEmpty(parameterObjectName)) return;
			SolriNex.Source.ParseIfTextChanged();
			Method method = SolriNex.Source.GetNodeAt(methodNameStart) as Method;
			if(method == null) return;
			int runEnd = 1;
			while(runEnd < method.NodeCount && IsOutParamInitialization((LanguageElement)method.Nodes[runEnd], GetParameterObjectParamName(parameterObjectName))) runEnd++;
			for(int index = runEnd - 1; index >= 1; index--) {
				LanguageElement node = (LanguageElement)method.Nodes[index];
				TextDocument.DeleteText(node.GetFullBlockCutRange());
			}
		}
		/// <summary>
		/// Deletes the range at once and queues the new text at a bound copy of its start, so the
		/// point moves with later edits until the expansions are inserted.
		/// </summary>
		private void ReplaceDocumentText(SourceRange range, string text) {
			if(SolriNex.StrUtil.IsNullOrEmpty(text)) return;
			SourcePoint textInsertionPoint = range.Start.Clone();
			TextDocument.DeleteText(range);
			textInsertionPoint.BindToCode(TextDocument);
			_ExpansionData.Add(text);
			_ExpansionPoints.Add(textInsertionPoint);
		}
		private void ReplaceParamReferencesCollection() {
			if(_ReferencesCollection == null) return;
			foreach(ParamReferences paramReferences in _ReferencesCollection) {
				string replaceText = paramReferences.ReplaceText;
				foreach(SourceRange range in paramReferences.Ranges) {
					ReplaceDocumentText(range, replaceText);
				}
			}
		}
		/// <summary>
		/// For out parameters, inserts the object assignment first, then queues the replacement of
		/// every collected body reference.
		/// </summary>
		private void ReplaceParamReferences(Method method, LanguageElementCollection parameters, string parameterObjectName) {
			if(method == null || parameters == null) return;
			if(FirstParametersIsOut(parameters)) {
				InsertOutArgumentInitialization(method, parameters, parameterObjectName);
			}
			ReplaceParamReferencesCollection();
		}
		/// <summary>
		/// Replaces the span of the selected parameters with the new parameter text and drops a
		/// marker where that span began.
		/// </summary>
		private void ReplaceMethodSignature(Method method, LanguageElementCollection parameters, string parameterObjectName) {
			if(method == null || parameters == null || SolriNex.StrUtil.IsNullOrEmpty(parameterObjectName)) return;
			SourceRange paramsRange = GetParametersRange(parameters);
			if(paramsRange.IsEmpty) return;
			SourcePoint textInsertionPoint = paramsRange.Start.Clone();
			string newParameterCode = GetNewParameterArgument(method, parameters, parameterObjectName);
			ReplaceDocumentText(paramsRange, newParameterCode);
			SolriNex.Markers.Drop(TextDocument, textInsertionPoint, MarkerStyle.At, 0, false, true);
		}
		private void AddArgumentToNewMethodCall(LanguageElement newMethodCall, Expression newArgument) {
			if(newMethodCall == null || newArgument == null) return;
			if(newMethodCall is IHasArguments) {
				((IHasArguments)newMethodCall).Arguments.Add(newArgument);
			}
		}
		/// <summary>
		/// Clones the call and clears its arguments; GetNewInlinedMethodCallElement refills them
		/// one by one.
		/// </summary>
		private LanguageElement BuildNewMethodCall(LanguageElement methodCall) {
			LanguageElement newMethodCall = (LanguageElement)methodCall.Clone();
			if(newMethodCall is IHasArguments) {
				((IHasArguments)newMethodCall).Arguments.Clear();
			}
			return newMethodCall;
		}
		/// <summary>
		/// Resets _ParameterArgumentAdded before each reference so every call gets its own object
		/// creation; references that yield no change are skipped.
		/// </summary>
		private void FillCodeReplacerWithDocChangeElements(Method method, LanguageElementCollection references) {
			if(method == null || references == null) return;
			for(int i = 0; i < references.Count; i++) {
				LanguageElement reference = references[i];
				_ParameterArgumentAdded = false;
				FileChange fileChange = GetFileChangeElementForReference(method, reference);
				if(fileChange != null) {
					_ChangeCollection.Add(fileChange);
				}
			}
		}
		/// <summary>
		/// Widens the range by one line on each side before formatting, so a change spanning rows r
		/// to s is formatted from r-1 to s+1.
		/// </summary>
		private void FormatTextBufferChange(ITextBuffer buffer, SourceRange range) {
			if(buffer == null) return;
			SourceRange formatRange = range;
			formatRange.Start.Line--;
			formatRange.End.Line++;
			buffer.Format(formatRange);
		}
		/// <summary>
		/// A private method is searched for only inside its declaring type; any other visibility
		/// searches the whole solution.
		/// </summary>
		private LanguageElement GetMethodReferencesScope(Method method) {
			if(method == null) return null;
			if(method.Visibility == MemberVisibility.Private) {
				return method.GetParentClassInterfaceStructOrModule();
			}
			return method.Solution;
		}
		/// <summary>
		/// Returns the object's name for the first selected index, null for later selected indexes,
		/// and the argument unchanged for any other index.
		/// </summary>
		private Expression GetVariableNameCallArgument(Expression arg, int i, string paramObjectName) {
			if(arg == null || SolriNex.StrUtil.IsNullOrEmpty(paramObjectName)) return null;
			foreach(int index in _ParamIndexes) {
				if(index == i) {
					if(_ParameterArgumentAdded) return null;
					_ParameterArgumentAdded = true;
					return new SnippetExpression(paramObjectName);
				}
			}
			return arg;
		}
		/// <summary>
		/// A non-call element yields an empty collection, so the argument loops do nothing.
		/// </summary>
		private ExpressionCollection GetMethodCallArguments(LanguageElement methodCall) {
			if(!(methodCall is IHasArguments)) return new ExpressionCollection();
			return ((IHasArguments)methodCall).Arguments;
		}
		/// <summary>
		/// Strips any namespace from the stored type name.
		/// </summary>
		private string GetParameterObjectVariableType() {
			string fullTypeName = _ParameterObjectName;
			return SolriNex.Source.StripNamespace(fullTypeName);
		}
		/// <summary>
		/// Picks the call arguments whose parameter position was selected, shifted by one for
		/// extension methods, and unwraps out or ref so the bare expression becomes a constructor
		/// argument. With selected positions {1, 2}, the call f(x, out y, z) gives (y, z).
		/// </summary>
		private ExpressionCollection GetSelectedArguments(ExpressionCollection arguments) {
			ExpressionCollection selectedArguments = new ExpressionCollection();
			for(int index = 0; index < arguments.Count; index++) {
				if(_ParamIndexes.Contains(index + (_IsExtensionMethod ? 1 : 0))) {
					Expression arg = arguments[index];
					if(arg is ArgumentDirectionExpression) {
						arg = ((ArgumentDirectionExpression)arg).Expression;
					}
					selectedArguments.Add(arg);
				}
			}
			return selectedArguments;
		}
		/// <summary>
		/// Type used at a call site: the type name, qualified with the enclosing type's name when
		/// nested, plus the call's type arguments when the call is generic, as in
		/// Outer.FooArgs&lt;int&gt;.
		/// </summary>
		private TypeReferenceExpression GetParamObjectCreationType(LanguageElement methodCall) {
			string typeName = GetParameterObjectVariableType();
			typeName = TextCommands.MultiLink(typeName);
			if(_IsNestedParamObject) {
				typeName = _ParentScopeName + SolriNex.Language.TypeAccessOperator + typeName;
			}
			ITypeReferenceExpressionCollection typeArguments = null;
			if(methodCall is IGenericExpression) {
				typeArguments = ((IGenericExpression)methodCall).TypeArguments;
			}
			TypeReferenceExpression typeReference = new TypeReferenceExpression(typeName);
			if(typeArguments != null) {
				typeReference.TypeArguments.AddRange(typeArguments);
			}
			return typeReference;
		}
		/// <summary>
		/// Builds new T(selected args), or a managed creation in C++. In the out case, each
		/// selected argument that names a local declared without an initializer gets name = default
		/// appended to additionalCode, because the constructor call now reads that local before the
		/// method is called.
		/// </summary>
		private Expression GetParamObjectCreationExpression(Method method, LanguageElement methodCall, ref string additionalCode) {
			if(method == null || methodCall == null) return null;
			bool isCplusplus = SolriNex.Language.IsCPlusPlus;
			TypeReferenceExpression typeReference = GetParamObjectCreationType(methodCall);
			ObjectCreationExpression creationExpression = isCplusplus ? new ManagedObjectCreationExpression(typeReference) : new ObjectCreationExpression(typeReference);
			ExpressionCollection methodCallArguments = GetMethodCallArguments(methodCall);
			ExpressionCollection selectedArguments = GetSelectedArguments(methodCallArguments);
			if(_ShouldBeOutParameter) {
				foreach(Expression argument in selectedArguments) {
					ElementReferenceExpression argReference = argument as ElementReferenceExpression;
					if(argReference != null) {
						Variable varDeclaration = LanguageElementRestorer.ConvertToLanguageElement(argReference.GetDeclaration()) as Variable;
						if(varDeclaration != null && varDeclaration.MemberTypeReference != null && !(varDeclaration is InitializedVariable)) {
							ElementBuilder eb = SolriNex.Language.GetActiveElementBuilder();
							Assignment varAssignment = eb.BuildAssignment(argReference.Name, DevExpress.SolriNex.StructuralParser.CodeAnalysis.DefaultValueGenerator.GetDefaultInitializerForType(varDeclaration.MemberTypeReference.Resolve(ParserServices.SourceTreeResolver) as ITypeElement));
							additionalCode += SolriNex.Language.GenerateElement(varAssignment);
						}
					}
				}
			}
			creationExpression.Arguments = selectedArguments;
			return creationExpression;
		}
		/// <summary>
		/// The argument at the first selected position, after the extension offset, becomes the
		/// creation expression; later selected positions return null and are dropped, and the other
		/// arguments pass through unchanged.
		/// </summary>
		private Expression GetObjectCreationCallArgument(Method method, LanguageElement methodCall, Expression arg, int i, ref string additionalCode) {
			if(method == null || arg == null) return null;
			foreach(int index in _ParamIndexes) {
				if(index == i + (_IsExtensionMethod ? 1 : 0)) {
					if(_ParameterArgumentAdded) return null;
					_ParameterArgumentAdded = true;
					return GetParamObjectCreationExpression(method, methodCall, ref additionalCode);
				}
			}
			return arg;
		}
		/// <summary>
		/// Declares a local based on the name var, made unique within the enclosing member, typed
		/// as the new type and initialized with a copy of the creation expression.
		/// </summary>
		private string GetOutParameterVariableCode(LanguageElement methodCall, Expression newArgument, out string outVarName) {
			LanguageElement parentMethod = methodCall.GetParentMethodOrPropertyOrEvent();
			outVarName = NameCollision.GetUniqueNameInsideScope(parentMethod, "var");
			InitializedVariable variableDeclaration = new InitializedVariable();
			variableDeclaration.Name = outVarName;
			variableDeclaration.MemberTypeReference = GetParamObjectCreationType(methodCall);
			variableDeclaration.Expression = (Expression)newArgument.Clone();
			return SolriNex.Language.GenerateElement(variableDeclaration);
		}
		/// <summary>
		/// Rebuilds the call argument by argument. In the out case, the creation is hoisted into a
		/// local declaration appended to additionalCode, the call passes out with that local, and
		/// replaceRange widens to the enclosing statement so the declarations come before it. For
		/// example, Get(out a, out b) becomes T var = new T(a, b); followed by Get(out var).
		/// </summary>
		private LanguageElement GetNewInlinedMethodCallElement(Method method, LanguageElement methodCall, out string additionalCode, ref SourceRange replaceRange) {
			additionalCode = string.Empty;
			if(method == null || methodCall == null) return null;
			LanguageElement methodCallClone = BuildNewMethodCall(methodCall);
			ExpressionCollection methodCallArguments = GetMethodCallArguments(methodCall);
			for(int index = 0; index < methodCallArguments.Count; index++) {
				Expression arg = methodCallArguments[index];
				Expression creationArg = GetObjectCreationCallArgument(method, methodCall, arg, index, ref additionalCode);
				if(creationArg != null) {
					if(arg != creationArg && _ShouldBeOutParameter) {
						string outParameterName;
						additionalCode += GetOutParameterVariableCode(methodCall, creationArg, out outParameterName);
						LanguageElement parentExpression = methodCall.GetParentStatementOrVariable();
						if(parentExpression != null) {
							replaceRange = parentExpression.Range;
						}
						creationArg = new ArgumentDirectionExpression(ArgumentDirection.Out, new SnippetExpression(outParameterName));
					}
					AddArgumentToNewMethodCall(methodCallClone, creationArg);
				}
			}
			return methodCallClone;
		}
		/// <summary>
		/// The call that a reference to the method makes: the call that holds the reference, or the
		/// reference itself when it is the call.
		/// </summary>
		private LanguageElement GetMethodCallFromReference(LanguageElement reference) {
			if(reference is IHasArguments) return reference;
			LanguageElement parent = reference.Parent;
			if(parent is IHasArguments) return parent;
			return reference;
		}
		/// <summary>
		/// replaceRange starts as the reference's own range and may be widened by the out case; any
		/// extra declarations are put in front of the call text.
		/// </summary>
		private string GetNewMethodCallCode(Method method, LanguageElement reference, out SourceRange replaceRange) {
			replaceRange = SourceRange.Empty;
			if(method == null || reference == null) return string.Empty;
			replaceRange = reference.Range;
			string additionalCode;
			LanguageElement referenceMethodCall = GetMethodCallFromReference(reference);
			LanguageElement newMethodCall = GetNewInlinedMethodCallElement(method, referenceMethodCall, out additionalCode, ref replaceRange);
			string possibleDeclarations = additionalCode + SolriNex.Language.GenerateElement(newMethodCall);
			return SolriNex.StrUtil.RemoveLastLineTerminator(possibleDeclarations);
		}
		/// <summary>
		/// Returns null when the reference has no file or no code was produced; otherwise returns a
		/// change that replaces the computed range in that file.
		/// </summary>
		private FileChange GetFileChangeElementForReference(Method method, LanguageElement reference) {
			if(method == null || reference == null) return null;
			if(reference.FileNode == null) return null;
			SourceRange and;
			string newCode = GetNewMethodCallCode(method, reference, out and);
			if(SolriNex.StrUtil.IsNullOrEmpty(newCode)) return null;
			return new FileChange(reference.FileNode.Name, and, newCode);
		}
		/// <summary>
		/// Builds the dotted path from the innermost namespace outwards, so namespace A { namespace
		/// B { ... } } gives A.B using the language's access operator.
		/// </summary>
		private string GetParentNamespacePath(Method method) {
			string result = string.Empty;
			if(method == null) return result;
			if(method.GetParentNamespace() == null) return result;
			result = method.GetParentNamespace().Name;
			LanguageElement nextNamespace = null;
			LanguageElement parentNamespace = method.GetParentNamespace();
			while ((nextNamespace = parentNamespace.GetParentNamespace()) != null) {
				result = nextNamespace.Name + SolriNex.Language.TypeAccessOperator + result;
				parentNamespace = nextNamespace;
			}
			return result;
		}
		/// <summary>
		/// For each changed file, opens the buffer when it is not yet open, registers every changed
		/// range's text with AddMultiLink, then formats the changed region.
		/// </summary>
		private void SetupLinkedIdentifiers(FileSourceRangeCollection ranges) {
			if(ranges == null) return;
			foreach(FileSourceRange range in ranges) {
				string fileName = range.File.Name;
				ITextBuffer buffer = SolriNex.TextBuffers[fileName];
				if(buffer == null) {
					buffer = SolriNex.TextBuffers.Open(fileName);
				}
				if(buffer != null) {
					SourceRange[] fileRanges = range.Data as SourceRange[];
					if(fileRanges != null) {
						foreach(SourceRange fileRange in fileRanges) {
							string text = buffer.GetText(fileRange);
							SolriNex.LinkedIdentifiers.AddMultiLink(buffer, fileRange, text);
						}
						FormatTextBufferChange(buffer, range.Range);
					}
				}
			}
		}
		/// <summary>
		/// Finds the method's call references in the scope from GetMethodReferencesScope and turns
		/// each one into a FileChange. The extension flag, type name, selected parameters and
		/// namespace path are stored first, because argument rewriting reads these fields. With no
		/// references, _ChangeCollection stays empty.
		/// </summary>
		private void SetupMethodReferencesCodeReplacer(Method method, LanguageElementCollection parameters, string parameterObjectName) {
			if(method == null || parameters == null || SolriNex.StrUtil.IsNullOrEmpty(parameterObjectName)) return;
			_ChangeCollection = new FileChangeCollection();
			LanguageElement referenceScope = GetMethodReferencesScope(method);
			if(referenceScope == null) return;
			_IsExtensionMethod = method.IsExtensionMethod();
			ReferenceSearcher refFinder = new ReferenceSearcher();
			LanguageElementCollection references = refFinder.FindReferences(referenceScope, method);
			if(references == null || references.Count == 0) return;
			_ParameterObjectName = parameterObjectName;
			_SelectedParameters = new LanguageElementCollection();
			_SelectedParameters.AddRange(parameters);
			_ParentNamespacePath = GetParentNamespacePath(method);
			FillCodeReplacerWithDocChangeElements(method, references);
		}
		/// <summary>
		/// Applies all gathered call-site changes at once and returns the changed ranges per file
		/// for linking and formatting.
		/// </summary>
		private FileSourceRangeCollection ReplaceMethodReferences() {
			if(_ChangeCollection == null) return new FileSourceRangeCollection();
			return SolriNex.File.ApplyChanges(_ChangeCollection);
		}
		/// <summary>
		/// Binds the method's name start so the method can still be found after the insertions
		/// shift the text. It then inserts all queued texts in one call, removes redundant out
		/// assignments and unbinds the points.
		/// </summary>
		private void InsertTextExpansions(TextDocument document, Method method, LanguageElementCollection parameters, string parameterObjectName) {
			if(document == null) return;
			SourcePoint methodNameStart = method.NameRange.Start;
			methodNameStart.BindToCode(document);
			SourcePoint[] insertionPoitns = (SourcePoint[])_ExpansionPoints.ToArray(typeof(SourcePoint));
			string[] strings = (string[])_ExpansionData.ToArray(typeof(string));
			SourceRange[] paramObjectRanges = SolriNex.TextExpansions.Insert(document, insertionPoitns, strings, false, true);
			RemoveOutParameterInitialization(parameterObjectName, methodNameStart);
			RemoveBindings(methodNameStart, insertionPoitns);
			MakeParamObjectElementVisible(document, paramObjectRanges);
		}
		/// <summary>
		/// Call-site changes and body references are computed from the parse tree before any text
		/// is changed; the body, the signature and the queued expansions are edited afterwards. All
		/// of this runs inside one multi-file compound action and linked-identifier group, which
		/// the finally block closes even when a step throws.
		/// </summary>
		private void IntroduceParameterObject(Method method, LanguageElementCollection parameters, LanguageElement scope) {
			if(method == null || parameters == null || scope == null) return;
			string parameterObjectName;
			string declarationCode = GenerateParameterObject(scope, method, parameters, out parameterObjectName);
			SourcePoint insertionPoint = GetInsertionPoint(scope, method, parameters);
			insertionPoint.BindToCode(TextDocument);
			ICompoundAction crCompoundAction = SolriNex.TextBuffers.NewMultiFileCompoundAction(rpIntroduceObject.DisplayName, true);
			IMultiLidContainerGroup crLidContainerGroup = SolriNex.LinkedIdentifiers.OpenMultiLidContainerGroup();
			try {
				SetupMethodReferencesCodeReplacer(method, parameters, parameterObjectName);
				CreateReferencesCollection(method, parameters, parameterObjectName);
				SetupLinkedIdentifiers(ReplaceMethodReferences());
				ReplaceParamReferences(method, parameters, parameterObjectName);
				ReplaceMethodSignature(method, parameters, parameterObjectName);
				InsertParameterObject(insertionPoint, declarationCode);
				InsertTextExpansions(TextDocument, method, parameters, parameterObjectName);
			}
			finally {
				insertionPoint.RemoveBinding();
				crLidContainerGroup.Close();
				crCompoundAction.Close();
			}
		}
		/// <summary>
		/// Unbinds the reference ranges held since CreateReferencesCollection and forgets them;
		/// Apply runs this whether or not the edit succeeded.
		/// </summary>
		private void CleanUpReferencesCollection() {
			if(_ReferencesCollection == null) return;
			foreach(ParamReferences paramReferences in _ReferencesCollection) {
				foreach(SourceRange range in paramReferences.Ranges) {
					range.RemoveAllBindings();
				}
			}
			_ReferencesCollection = null;
		}
		/// <summary>
		/// Logs and stops when the selection, method, parameters or scope is missing; a method
		/// outside any type uses its file as scope.
		/// </summary>
		private void ApplyRefactoring(TextViewSelection selection, Method method) {
			if(selection == null) {
				DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active selection is null.");
				return;
			}
			if(method == null) {
				DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active method is null.");
				return;
			}
			LanguageElementCollection parameters = GetSelectedParameters(selection, method);
			if(parameters == null || parameters.Count < 2) {
				DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Can't obtain selected parameters of the active method.");
				return;
			}
			LanguageElement scope = method.GetParentClassInterfaceStructOrModule();
			if(scope == null) scope = method.FileNode;
			if(scope == null) {
				DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active scope is null.");
				return;
			}
			IntroduceParameterObject(method, parameters, scope);
		}
		/// <summary>
		/// Clears per-run state before each availability check; _ReferencesCollection, _Options and
		/// the preview state are left as they are.
		/// </summary>
		private void InitializeFields() {
			_TextDocument = null;
			_ParamIndexes = null;
			_ExpansionData = null;
			_ElementBuilder = null;
			_ExpansionPoints = null;
			_ChangeCollection = null;
			_SelectedParameters = null;
			_IsExtensionMethod = false;
			_IsNestedParamObject = false;
			_ShouldBeOutParameter = false;
			_ParameterArgumentAdded = false;
			_ParentScopeName = string.Empty;
			_ParentNamespacePath = string.Empty;
		}
		private void LoadOptions() {
			_Options = OptIntroduceParameterObject.LoadOptions();
		}
		/// <summary>
		/// Fetched lazily from the active language and kept until InitializeFields clears it.
		/// </summary>
		private ElementBuilder ElementBuilder {
			get {
				if(_ElementBuilder == null) {
					_ElementBuilder = SolriNex.Language.GetActiveElementBuilder();
				}
				return _ElementBuilder;
			}
		}
		private TextDocument TextDocument {
			get {
				if(_TextDocument == null) {
					_TextDocument = SolriNex.Documents.ActiveTextDocument;
				}
				return _TextDocument;
			}
		}
		/// <summary>
		/// Loaded on first use and reloaded when the plug-in's own options page changes.
		/// </summary>
		private IntroduceParameterObjectOptions Options {
			get {
				if(_Options == null) {
					LoadOptions();
				}
				return _Options;
			}
		}
		#endregion
		#region PlugIn callbacks
		/// <summary>
		/// Every availability check starts from cleared fields and then stores the computed
		/// availability.
		/// </summary>
		private void rpIntroduceObject_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
			InitializeFields();
			ea.Availability = GetAvailability(ea);
		}

		/// <summary>
		/// Creates the expansion queues first because the edit steps append to them; the finally
		/// block always releases the reference bindings.
		/// </summary>
		private void rpIntroduceObject_Apply(object sender, ApplyRefactoringEventArgs ea) {
			try {
				_ExpansionData = new ArrayList();
				_ExpansionPoints = new ArrayList();
				Method method = GetActiveMethod(ea.Element);
				ApplyRefactoring(ea.TextView.Selection, method);
			}
			finally {
				CleanUpReferencesCollection();
			}
		}

		/// <summary>
		/// Hands back no document changes; all edits are made directly during Apply.
		/// </summary>
		private void crIntroduceObject_PrepareForStart(object sender, out IDocChangeElementCollection docChanges) {
			docChanges = null;
		}
		private void crIntroduceObject_Stopped(object sender, System.EventArgs e) {
		}
		/// <summary>
		/// Reloads the options only when this refactoring's page is among the changed pages.
		/// </summary>
		private void IntroduceParameterObjectPlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
			if(ea.OptionsPages.Contains(typeof(OptIntroduceParameterObject))) {
				LoadOptions();
			}
		}
		#endregion
		#region Preview support
		/// <summary>
		/// Opens one preview window at the top of the parameter span that shows the new parameter's
		/// text with tags removed.
		/// </summary>
		private void CreateCodePreviewWindows(PrepareRefactoringPreviewEventArgs ea, Method method, LanguageElementCollection parameters, string parameterObjectName) {
			_CodePreviews = new ArrayList();
			CodePreviewWindow previewWindow = new CodePreviewWindow(ea.TextView, _ParametersRange.Top);
			string newParameterCode = GetNewParameterArgument(method, parameters, parameterObjectName);
			SolriNex.StrUtil.RemoveTagsForPreview(ref newParameterCode);
			previewWindow.AddCode(newParameterCode);
			previewWindow.ShowPreview();
			_CodePreviews.Add(previewWindow);
		}
		private void HideCodePreviewWindows() {
			if(_CodePreviews == null) return;
			for(int index = 0; index < _CodePreviews.Count; index++) {
				CodePreviewWindow previewWindow = _CodePreviews[index] as CodePreviewWindow;
				if(previewWindow != null) {
					previewWindow.HidePreview();
				}
			}
			_CodePreviews = null;
		}
		/// <summary>
		/// Computes the name and references the way Apply does but edits nothing. It attaches the
		/// paint handler once, repaints the affected areas and opens the preview window.
		/// </summary>
		private void rpIntroduceObject_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
			Method method = GetActiveMethod(ea.Element);
			LanguageElementCollection parameters = GetSelectedParameters(ea.TextView.Selection, method);
			if(parameters == null || parameters.Count < 2) return;
			string parameterObjectName = GetParameterObjectName(method.GetParentClassInterfaceStructOrModule(), method.Name);
			CreateReferencesCollection(method, parameters, parameterObjectName);
			if(_ReferencesCollection == null) return;
			_ParametersRange = GetParametersRange(parameters);
			if(!_HandlingEditorForegroundPaint) {
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			InvalidatePreviews(ea);
			CreateCodePreviewWindows(ea, method, parameters, parameterObjectName);
		}
		/// <summary>
		/// Reverses PreparePreview: it closes the windows, detaches the paint handler and repaints
		/// using _ReferencesCollection, and only then clears the references.
		/// </summary>
		private void rpIntroduceObject_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
			HideCodePreviewWindows();
			if(_HandlingEditorForegroundPaint) {
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			InvalidatePreviews(ea);
			_ReferencesCollection = null;
		}
		/// <summary>
		/// Invalidates the parameter span and each reference range, inflated so the painted marks
		/// redraw fully; with a space width of 7 and a line height of 16, each rectangle grows by
		/// 14 on the sides and 16 on the top and bottom.
		/// </summary>
		private void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
			if(_ReferencesCollection == null) return;
			int additionalPrintWidth = ea.TextView.SpaceWidth * 2;
			int additionalPrintHeight = ea.TextView.LineHeight;
			Rectangle invalidateRectangle = ea.TextView.GetRectangleFromRange(_ParametersRange);
			invalidateRectangle.Inflate(additionalPrintWidth, additionalPrintHeight);
			ea.TextView.Invalidate(invalidateRectangle);
			foreach(ParamReferences paramReferences in _ReferencesCollection) {
				string replaceText = paramReferences.ReplaceText;
				foreach(SourceRange range in paramReferences.Ranges) {
					Rectangle rectangle = ea.TextView.GetRectangleFromRange(range);
					rectangle.Inflate(additionalPrintWidth, additionalPrintHeight);
					ea.TextView.Invalidate(rectangle);
				}
			}
		}
		/// <summary>
		/// Marks the parameter span and every body reference with an insert symbol at its top and a
		/// strike-through across it.
		/// </summary>
		private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
			using(InsertSymbol insertSymbol = new InsertSymbol())
			using(StrikeThrough strikeThrough = new StrikeThrough()) {
				insertSymbol.TextView = ea.TextView;
				insertSymbol.FillColor = RefactorColors.InsertSymbol;
				strikeThrough.TextView = ea.TextView;
				strikeThrough.FillColor = RefactorColors.StrikeThrough;
				insertSymbol.Point = _ParametersRange.Top;
				insertSymbol.Paint(ea.Graphics);
				strikeThrough.Range = _ParametersRange;
				strikeThrough.Paint(ea.Graphics);
				foreach(ParamReferences paramReferences in _ReferencesCollection) {
					string replaceText = paramReferences.ReplaceText;
					foreach(SourceRange range in paramReferences.Ranges) {
						insertSymbol.Point = range.Top;
						insertSymbol.Paint(ea.Graphics);
						strikeThrough.Range = range;
						strikeThrough.Paint(ea.Graphics);
					}
				}
			}
		}
		#endregion
	}
}
