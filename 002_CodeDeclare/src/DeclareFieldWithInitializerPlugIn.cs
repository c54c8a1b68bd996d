/*
 * Offers four code providers that declare a field or an auto-implemented property for a parameter,
 * plus an assignment from that parameter, either for the one parameter under the caret or for
 * every parameter of a constructor. Each provider's CheckAvailability runs IsAvailable with its
 * DeclareInitializerMode, while Apply and PreparePreview both call GetParametersForDeclaration and
 * then build one declaration and one assignment per parameter. Apply inserts both texts in one
 * expansion at two points and drops a marker first; PreparePreview strips editing tags and shows
 * them as previews. The property providers are limited to C# and to Visual Studio 2008 or later.
 */
#region

using System;
using System.Collections.Generic;
using System.Text;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.ZenmeRix.Constants;
using DevExpress.ZenmeRix.Localization;
using DevExpress.Refactor.Core;

#endregion

namespace Code_Declare
{
	public partial class DeclareFieldWithInitializerPlugIn : StandardPlugIn
	{
		private List<CodePreviewWindow> _PreviewWindows;

		#region Fields
		/// <summary>
		/// These four providers are created, configured and subscribed to the handlers below in
		/// InitializeComponent; the constructor must run that before LoadUserInterfaceText touches
		/// them.
		/// </summary>
		private CodeProvider cpDeclareFieldInitializer;
		private CodeProvider cpDeclareFieldsInitializers;
		private CodeProvider cpDeclarePropertyInitializer;
		private CodeProvider cpDeclarePropertiesInitializers;
		#endregion
		#region InitializePlugIn/FinalizePlugIn
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#endregion
		/// <summary>
		/// Keeps only the parameters that HasFieldAssignment does not report as already assigned,
		/// so a parameter is never declared twice; a null input yields an empty collection rather
		/// than null.
		/// </summary>
		private LanguageElementCollection GetParametersWithoutAssignmentsToField(
			LanguageElementCollection parameters, DeclareInitializerMode mode)
		{
			LanguageElementCollection results = new LanguageElementCollection();
			if (parameters == null)
				return results;
			foreach (LanguageElement param in parameters)
			{
				LanguageElement parentMethod = param.GetParentMethodOrAccessor();
				// References are searched only inside the method or accessor that owns the
				// parameter.
				IElementCollection references = param.FindAllReferences(parentMethod);
				if (HasFieldAssignment(references, mode) == false)
					results.Add(param);
			}
			return results;
		}

		/// <summary>
		/// A reference counts when it sits inside an assignment statement, on either side. In the
		/// property modes any such assignment is enough, while the field modes also require the
		/// left side to resolve to a field declaration.
		/// </summary>
		private bool HasFieldAssignment(IElementCollection references, DeclareInitializerMode mode)
		{
			if (references == null || references.Count == 0)
				return false;

			foreach (IElement reference in references)
			{
				IAssignmentStatement assignmentStatement = reference.GetParent
					(LanguageElementType.Assignment) as IAssignmentStatement;
				if (assignmentStatement != null)
				{
					if (mode == DeclareInitializerMode.PropertySingleParam ||
						mode == DeclareInitializerMode.PropertyAllParams)
						return true;
					IExpression lhs = assignmentStatement.LeftSide;
					if (lhs != null)
					{
						IFieldElement field = lhs.GetDeclaration(false) as IFieldElement;
						if (field != null)
							return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Checks the method that owns the first parameter. It must have a delimited body that can
		/// receive statements, so abstract, extern, prototype and DllImport methods are rejected,
		/// and the all-parameter modes also demand a constructor.
		/// </summary>
		private bool IsValidParametersParent(LanguageElementCollection parameters, DeclareInitializerMode mode)
		{
			if (parameters == null)
				return false;
			LanguageElement param = parameters[0];
			if (param == null)
				return false;
			Method method = param.Parent as Method;
			if (method == null)
				return false;
			if (method.IsAbstract)
				return false;
			if (method.IsExtern)
				return false;
			if (method is MethodPrototype)
				return false;
			if (!method.HasDelimitedBlock)
				return false;
			if (mode == DeclareInitializerMode.FieldAllParams || mode == DeclareInitializerMode.PropertyAllParams)
				if (!method.IsConstructor) return false;
			if (method.HasDllImportAttribute)
				return false;
			return true;
		}

		/// <summary>
		/// In the single-parameter modes the selection must equal the parameter's range exactly, or
		/// the caret must lie inside it. In the all-parameter modes the same test is made against
		/// the enclosing method's name range instead.
		/// </summary>
		private bool IsValidSelection(LanguageElementCollection parameters, bool selectionExists, SourceRange selectionRange,
			SourcePoint caret, DeclareInitializerMode mode)
		{
			if (parameters == null)
				return false;
			LanguageElement param = parameters[0];
			if (mode == DeclareInitializerMode.FieldSingleParam || mode == DeclareInitializerMode.PropertySingleParam)
			{
				SourceRange range = param.Range;
				if (selectionExists)
					return (selectionRange == range);
				else
					return range.Contains(caret);
			}
			else
			{
				Method enclosingMethod = param.GetParentMethod();
				if (enclosingMethod == null)
					return false;
				if (selectionExists)
					return selectionRange == enclosingMethod.NameRange;
				else
					return enclosingMethod.NameRange.Contains(caret);
			}
		}

		/// <summary>
		/// Only the property providers call this; when the version is older than VS2008 they return
		/// without setting Available.
		/// </summary>
		private bool IsValidVSVersion()
		{
			return SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2008);
		}

		/// <summary>
		/// The checks run in order: parameters exist, the caret or selection is on the right
		/// element, the owning method is usable, and at least one parameter lacks an assignment.
		/// For example, a constructor (int a, int b) whose a is already stored in a field leaves
		/// one parameter, so the all-parameter providers are hidden and only the single-parameter
		/// ones remain.
		/// </summary>
		private bool IsAvailable(CheckContentAvailabilityEventArgs ea, DeclareInitializerMode mode)
		{
			LanguageElementCollection parameters = GetAvailableParameters(ea.Element, mode);
			if (parameters == null || parameters.Count == 0)
				return false;

			if (IsValidSelection(parameters, ea.SelectionExists, ea.SelectionRange, ea.Caret, mode) == false)
				return false;

			if (IsValidParametersParent(parameters, mode) == false)
				return false;

			LanguageElementCollection parametersWithoutAssignments = GetParametersWithoutAssignmentsToField(parameters, mode);
			if (parametersWithoutAssignments == null || parametersWithoutAssignments.Count == 0)
				return false;
			if ((mode == DeclareInitializerMode.FieldAllParams || mode == DeclareInitializerMode.PropertyAllParams) &&
				parametersWithoutAssignments.Count <= 1)
				return false;

			return true;
		}

		/// <summary>
		/// Accepts either the parameter itself or any element nested inside a parameter.
		/// </summary>
		private Param GetActiveParameter(LanguageElement element)
		{
			if (element == null)
				return null;
			Param result = element as Param;
			if (result == null)
				result = element.GetParent(LanguageElementType.Parameter) as Param;
			return result;
		}

		/// <summary>
		/// In the all-parameter modes the active element must be the method itself, which matches
		/// IsValidSelection requiring the caret on the method name; any other element gives an
		/// empty collection.
		/// </summary>
		private LanguageElementCollection GetAvailableParameters(LanguageElement active, DeclareInitializerMode mode)
		{
			LanguageElementCollection results = new LanguageElementCollection();
			if (active == null)
				return results;

			if (mode == DeclareInitializerMode.FieldSingleParam || mode == DeclareInitializerMode.PropertySingleParam)
			{
				Param param = GetActiveParameter(active);
				if (param != null)
					results.Add(param);
				return results;
			}
			else
			{
				Method method = active as Method;
				if (method == null)
					return results;
				results.AddRange(method.Parameters);
				return results;
			}
		}

		/// <summary>
		/// Builds the assignment text "name = param" for one parameter, or an empty string when an
		/// identical assignment already exists among the method's top-level nodes.
		/// </summary>
		private string GetInitializerCode(Param param, string objectName, bool assignmentIsLast)
		{
			if (param == null || String.IsNullOrEmpty(objectName))
				return String.Empty;

			string oName = objectName;
			// oName is the plain name without editing tags, and it is used for every comparison
			// below.
			SolriNex.StrUtil.RemoveTagsForPreview(ref oName);
			string pName = param.Name;
			object lhs = null;
			// Caret and BlockAnchor wrap the name so the expanded text selects it for editing.
			objectName = TextCommands.Caret + objectName + TextCommands.BlockAnchor;
			// When the generated name equals the parameter name, for example both are value, the
			// left side becomes this.value so the statement does not assign the parameter to
			// itself.
			if (oName == pName)
				lhs = new QualifiedElementReference(new ThisReferenceExpression(), objectName, SourceRange.Empty);
			else
				lhs = objectName;

			ElementBuilder eb = SolriNex.Language.GetActiveElementBuilder();
			Assignment node = eb.BuildAssignment(lhs, pName);
			string code = CodeHelper.GenerateCode(node, false);

			LanguageElement parentMethod = param.GetParentMethodOrAccessor();
			if (parentMethod != null)
			{
				for (int i = 0; i < parentMethod.NodeCount; i++)
				{
					Assignment nodeAssignment = parentMethod.Nodes[i] as Assignment;
					if (nodeAssignment != null
						&& nodeAssignment.Expression != null
						&& nodeAssignment.Expression.Name == param.Name
						&& nodeAssignment.LeftSide != null
						&& nodeAssignment.LeftSide.Name == oName)
						return String.Empty;
				}
			}
			if (assignmentIsLast)
				code = "\r\n" + code;
			return code;
		}

		/// <summary>
		/// Returns where the assignment text goes and sets assignmentIsLast to false. For an empty
		/// body this is the start of the code block, right after the opening brace in C# when the
		/// brace is known; otherwise it is the start of the first statement, so the assignments run
		/// before existing code.
		/// </summary>
		private SourcePoint GetInitializerInsertionPoint(LanguageElement param, out bool assignmentIsLast)
		{
			assignmentIsLast = false;
			SourcePoint result = SourcePoint.Empty;
			if (param == null)
				return result;
			Method method = param.GetParentMethodOrAccessor() as Method;
			if (method == null)
				return result;
			int nodeCount = method.NodeCount;
			if (nodeCount == 0)
			{
				if (SolriNex.Language.IsCSharp && !method.BlockStart.IsEmpty)
					result = method.BlockStart.End;
				else
					SolriNex.Language.GetCodeBlockStart(method, ref result);
				return result;
			}
			LanguageElement first = (LanguageElement)method.Nodes[0];
			// A constructor initializer such as : base(x) is a node that lies outside the braces,
			// so the point becomes the first node whose range falls inside the block's code range,
			// or the block start if no node does.
			if (first is ConstructorInitializer)
			{
				if (nodeCount == 1)
				{
					SolriNex.Language.GetCodeBlockStart(method, ref result);
					return result;
				}
				SourceRange blockRange = method.BlockCodeRange;
				foreach (LanguageElement node in method.Nodes)
				{
					if (blockRange.Contains(node.Range))
						return node.Range.Start;
				}
				SolriNex.Language.GetCodeBlockStart(method, ref result);
				return result;
			}
			else
				return ((LanguageElement)method.Nodes[0]).Range.Start;
		}

		/// <summary>
		/// Returns null unless the method has an out parameter; otherwise it delegates the scan of
		/// the method's nodes.
		/// </summary>
		private LanguageElement GetLastOutParamInitialization(Method method, Param param)
		{
			if (method == null || param == null)
				return null;
			bool outParamFound = false;
			foreach (Param p in method.Parameters)
				if (p.IsOutParam)
				{
					outParamFound = true;
					break;
				}
			if (!outParamFound)
				return null;
			return GetLastOutParameterInitializationFromNodes(method.Nodes);
		}

		/// <summary>
		/// Scans the leading run of assignments, skipping constructor initializers, and stops at
		/// the first node that is not an assignment to a parameter. Among nodes "a = 1; b = 2;
		/// Foo();" with out parameters a and b it returns "b = 2".
		/// </summary>
		private LanguageElement GetLastOutParameterInitializationFromNodes(NodeList nodes)
		{
			if (nodes == null || nodes.Count == 0)
				return null;
			LanguageElement result = null;
			foreach (LanguageElement node in nodes)
			{
				if (node is ConstructorInitializer)
					continue;
				Assignment assignment = node as Assignment;
				if (assignment == null)
					return result;
				Expression assignmentLhs = assignment.LeftSide;
				if (assignmentLhs == null)
					return result;
				Param leftSideAsParam = assignmentLhs.GetDeclaration(true) as Param;
				if (leftSideAsParam == null)
					return result;
				if (leftSideAsParam.IsOutParam)
					result = assignment;
			}
			return result;
		}

		/// <summary>
		/// Produces the generated declaration text and returns the chosen name through
		/// outObjectName. The base name comes from the FormatFieldName or PropertyNameFromParam
		/// format string applied to the parameter name, is made unique within the type, and is
		/// wrapped with TextCommands.Link; that wrapped name is then used by the declaration and by
		/// GetInitializerCode.
		/// </summary>
		private string GetObjectDeclarationCode(Param param, DeclareInitializerMode mode, out string outObjectName)
		{
			outObjectName = String.Empty;
			if (param == null)
				return String.Empty;
			string paramName = param.Name;
			string baseObjectName;
			if (mode == DeclareInitializerMode.FieldAllParams || mode == DeclareInitializerMode.FieldSingleParam)
				baseObjectName = SolriNex.Strings.Get("FormatFieldName", paramName);
			else
				baseObjectName = SolriNex.Strings.Get("PropertyNameFromParam", paramName);

			LanguageElement typeDeclaration = param.GetParentTypeDeclaration();
			outObjectName = NameCollision.GetUniqueNameInsideScope(typeDeclaration, baseObjectName);
			outObjectName = TextCommands.Link(outObjectName);

			LanguageElement result = null;
			Method enclosingMethod = param.GetParentMethod();
			if (mode == DeclareInitializerMode.FieldAllParams || mode == DeclareInitializerMode.FieldSingleParam)
			{
				Variable field = new Variable();
				field.Visibility = SolriNex.CodeStyle.ScopeField;
				// The type reference is cloned so the new element does not share the parameter's
				// node.
				field.MemberTypeReference = (TypeReferenceExpression)param.MemberTypeReference.Clone();
				field.Name = outObjectName;
				// The new member is static exactly when the method that owns the parameter is
				// static.
				field.IsStatic = (enclosingMethod != null && enclosingMethod.IsStatic);
				result = field;
			}
			else
			{
				ElementBuilder builder = SolriNex.Language.GetActiveElementBuilder();
				// Properties are always public auto-implemented get/set members, whereas field
				// visibility comes from the code style setting.
				Property prop = builder.BuildProperty(param.MemberType, outObjectName, new Get(), new Set());
				prop.IsAutoImplemented = true;
				prop.IsStatic = (enclosingMethod != null && enclosingMethod.IsStatic);
				prop.Visibility = MemberVisibility.Public;
				prop.MemberTypeReference = (TypeReferenceExpression)param.MemberTypeReference.Clone();
				result = prop;
			}
			return CodeHelper.GenerateCode(result, false);
		}

		/// <summary>
		/// For fields, CodeHelper.GetInsertionPoint receives objectCode by reference and may change
		/// it; for properties the text is not altered here.
		/// </summary>
		private SourcePoint GetObjectInsertionPoint(LanguageElement param, DeclareInitializerMode mode, ref string objectCode)
		{
			if (mode == DeclareInitializerMode.FieldAllParams || mode == DeclareInitializerMode.FieldSingleParam)
				return CodeHelper.GetInsertionPoint(param, DeclareObject.Field, ref objectCode);
			else
				if (mode == DeclareInitializerMode.PropertyAllParams || mode == DeclareInitializerMode.PropertySingleParam)
					return GetPropertyInsertionPoint(param);
			return SourcePoint.Empty;
		}

		private LanguageElementCollection GetParametersForDeclaration(LanguageElement active, DeclareInitializerMode mode)
		{
			LanguageElementCollection parameters = GetAvailableParameters(active, mode);
			return GetParametersWithoutAssignmentsToField(parameters, mode);
		}

		/// <summary>
		/// Places a new property after the last entry enumerated from the type's AllProperties, or
		/// after the type's last node when the type has no properties.
		/// </summary>
		private SourcePoint GetPropertyInsertionPoint(LanguageElement param)
		{
			if (param == null)
				return SourcePoint.Empty;
			TypeDeclaration td = param.GetParentTypeDeclaration() as TypeDeclaration;
			if (td == null)
				return SourcePoint.Empty;
			LanguageElement target = null;
			foreach (Property prop in td.AllProperties)
				target = prop;
			if (target != null)
				return target.Range.End;
			else
			{
				int nodeCount = td.NodeCount;
				target = (LanguageElement)td.Nodes[nodeCount - 1];
				return target.Range.End;
			}
		}

		/// <summary>
		/// Inserts the declaration and the assignment in one expansion call, in that order of
		/// points. Nothing is inserted when the declaration is empty, but an empty initializer is
		/// still passed along.
		/// </summary>
		private void DeclareObjectWithInitializer(TextDocument document, SourcePoint objectPoint, SourcePoint initializerPoint, string objectCode, string initializerCode)
		{
			if (document == null || String.IsNullOrEmpty(objectCode))
				return;
			SourcePoint[] points = new SourcePoint[] { objectPoint, initializerPoint };
			string[] texts = new string[] { objectCode, initializerCode };
			SolriNex.TextExpansions.Insert(document, points, texts, false, true);
		}

		private void ApplyCodeProvider(TextDocument document, LanguageElementCollection parameters, DeclareInitializerMode mode)
		{
			if (document == null || parameters == null || parameters.Count == 0)
				return;
			LanguageElement firstParam = parameters[0];
			bool assignmentIsLast;
			// A body with no nodes marks the case where a trailing line terminator on the
			// initializer is trimmed below for C#.
			bool isAutoGenerated = firstParam.GetParentMethod().NodeCount == 0;
			// The insertion point is computed once from the first parameter and shared by every
			// parameter, so all assignments are concatenated at one spot.
			SourcePoint initializerPoint = GetInitializerInsertionPoint(firstParam, out assignmentIsLast);
			string declareCode= String.Empty;
			string initializerCode = String.Empty;
			string objectName;
			foreach (Param param in parameters)
			{
				declareCode += GetObjectDeclarationCode(param, mode, out objectName);
				initializerCode += GetInitializerCode(param, objectName, assignmentIsLast);
			}
			// The point is taken after the loop so that GetObjectInsertionPoint can adjust the
			// already combined declaration text.
			SourcePoint objectPoint = GetObjectInsertionPoint(firstParam, mode, ref declareCode);
			if (mode == DeclareInitializerMode.PropertyAllParams || mode == DeclareInitializerMode.PropertySingleParam)
				declareCode = "\r\n" + SolriNex.StrUtil.RemoveLastLineTerminator(declareCode);

			if (isAutoGenerated
					&& SolriNex.Language.IsCSharp
					&& SolriNex.StrUtil.EndsWithLineTerminator(initializerCode))
				initializerCode = SolriNex.StrUtil.RemoveLastLineTerminator(initializerCode);

			SourcePoint markerPoint;
			// With several parameters the marker goes on the method name, and with one it goes on
			// the parameter name; it is dropped before the text changes.
			if (parameters.Count > 1)
				markerPoint = firstParam.GetParentMethod().NameRange.Start;
			else
				markerPoint = firstParam.NameRange.Start;
			SolriNex.Markers.Drop(document, markerPoint, MarkerStyle.UserMarker, 0, false, true);
			DeclareObjectWithInitializer(document, objectPoint, initializerPoint, declareCode, initializerCode);
		}
		#region Field (single param)
		private void cpDeclareFieldInitializer_CheckAvailability
			(object sender, CheckContentAvailabilityEventArgs ea)
		{
			// The four providers differ only in the mode they pass to the shared helpers, and each
			// has a CheckAvailability, Apply and PreparePreview handler.
			ea.Available = IsAvailable(ea, DeclareInitializerMode.FieldSingleParam);
		}

		private void cpDeclareFieldInitializer_Apply(object sender, ApplyContentEventArgs ea)
		{
			LanguageElementCollection parameters = GetParametersForDeclaration(ea.Element, DeclareInitializerMode.FieldSingleParam);
			ApplyCodeProvider(ea.TextDocument, parameters, DeclareInitializerMode.FieldSingleParam);
		}

		private void cpDeclareFieldInitializer_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			PreparePreview(ea, DeclareInitializerMode.FieldSingleParam);
		}
		#endregion
		#region Field (all params)
		private void cpDeclareFieldsInitializers_CheckAvailability
			(object sender, CheckContentAvailabilityEventArgs ea)
		{
			ea.Available = IsAvailable(ea, DeclareInitializerMode.FieldAllParams);
		}

		private void cpDeclareFieldsInitializers_Apply(object sender, ApplyContentEventArgs ea)
		{
			LanguageElementCollection parameters = GetParametersForDeclaration(ea.Element, DeclareInitializerMode.FieldAllParams);
			ApplyCodeProvider(ea.TextDocument, parameters, DeclareInitializerMode.FieldAllParams);
		}

		private void cpDeclareFieldsInitializers_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			PreparePreview(ea, DeclareInitializerMode.FieldAllParams);
		}
		#endregion
		#region Property (single param)
		private void cpDeclarePropertyInitializer_CheckAvailability
			(object sender, CheckContentAvailabilityEventArgs ea)
		{
			// Unlike the field providers, both property providers test the Visual Studio version
			// first.
			if (!IsValidVSVersion())
				return;
			ea.Available = IsAvailable(ea, DeclareInitializerMode.PropertySingleParam);
		}

		private void cpDeclarePropertyInitializer_Apply(object sender, ApplyContentEventArgs ea)
		{
			LanguageElementCollection parameters = GetParametersForDeclaration(ea.Element, DeclareInitializerMode.PropertySingleParam);
			ApplyCodeProvider(ea.TextDocument, parameters, DeclareInitializerMode.PropertySingleParam);
		}

		private void cpDeclarePropertyInitializer_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			PreparePreview(ea, DeclareInitializerMode.PropertySingleParam);
		}
		#endregion
		#region Property (all params)
		private void cpDeclarePropertiesInitializers_CheckAvailability
			(object sender, CheckContentAvailabilityEventArgs ea)
		{
			if (!IsValidVSVersion())
				return;
			ea.Available = IsAvailable(ea, DeclareInitializerMode.PropertyAllParams);
		}

		private void cpDeclarePropertiesInitializers_Apply(object sender, ApplyContentEventArgs ea)
		{
			LanguageElementCollection parameters = GetParametersForDeclaration(ea.Element, DeclareInitializerMode.PropertyAllParams);
			ApplyCodeProvider(ea.TextDocument, parameters, DeclareInitializerMode.PropertyAllParams);
		}

		private void cpDeclarePropertiesInitializers_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			PreparePreview(ea, DeclareInitializerMode.PropertyAllParams);
		}
		#endregion
		/// <summary>
		/// Removes the final line terminator and the editing tags from both texts, plus the caret
		/// and block-anchor commands from the assignment, so the preview shows plain code.
		/// </summary>
		private void CleanUpResultCode(ref string fieldCode, ref string assignmentCode)
		{
			fieldCode = SolriNex.StrUtil.RemoveLastLineTerminator(fieldCode);
			SolriNex.StrUtil.RemoveTagsForPreview(ref fieldCode);
			assignmentCode = SolriNex.StrUtil.RemoveLastLineTerminator(assignmentCode);
			SolriNex.StrUtil.RemoveTagsForPreview(ref assignmentCode);
			assignmentCode = assignmentCode.Replace(TextCommands.Caret, String.Empty);
			assignmentCode = assignmentCode.Replace(TextCommands.BlockAnchor, String.Empty);
		}

		private void PreparePreview(PrepareContentPreviewEventArgs ea, DeclareInitializerMode mode)
		{
			LanguageElementCollection parameters = GetParametersForDeclaration(ea.Element, mode);
			if (parameters == null || parameters.Count == 0)
				return;
			LanguageElement firstParam = parameters[0];
			bool assignmentIsLast;
			SourcePoint initializerPoint = GetInitializerInsertionPoint(firstParam, out assignmentIsLast);
			string declareCode = String.Empty;
			string initializerCode = String.Empty;
			string objectName;
			foreach (Param param in parameters)
			{
				declareCode += GetObjectDeclarationCode(param, mode, out objectName);
				initializerCode += GetInitializerCode(param, objectName, assignmentIsLast);
			}

			if (String.IsNullOrEmpty(declareCode))
				return;

			SourcePoint objectPoint = GetObjectInsertionPoint(firstParam, mode, ref declareCode);
			CleanUpResultCode(ref declareCode, ref initializerCode);
			bool isFieldDeclaration = mode == DeclareInitializerMode.FieldAllParams ||
								mode == DeclareInitializerMode.FieldSingleParam;
			ea.AddCodePreview(objectPoint, declareCode, isFieldDeclaration);
			if (!String.IsNullOrEmpty(initializerCode))
				ea.AddCodePreview(initializerPoint, initializerCode, true);
		}

		private void cpDeclarePropertyInitializer_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			// Limits the property providers to C#.
			ea.Handled = ea.LanguageID == "CSharp";
		}

		private void cpDeclarePropertiesInitializers_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			ea.Handled = ea.LanguageID == "CSharp";
		}

		/// <summary>
		/// InitializeComponent must run first because LoadUserInterfaceText writes to the providers
		/// that it creates.
		/// </summary>
		public DeclareFieldWithInitializerPlugIn()
		{
			InitializeComponent();
			LoadUserInterfaceText();
		}

		private void LoadUserInterfaceText()
		{
			// Each call passes a numeric id together with the English text that the designer also
			// sets.
			cpDeclareFieldInitializer.ActionHintText = Loc.GetString(559, "Declare Field");
			cpDeclareFieldInitializer.Description = Loc.GetString(564, "Adds a field and initializes it to the parameter under the caret.");
			cpDeclareFieldInitializer.DisplayName = Loc.GetString(565, "Declare Field with Initializer");
		}

		/// <summary>
		/// Picks field or property output, and either the one parameter under the caret or all of a
		/// constructor's parameters.
		/// </summary>
		private enum DeclareInitializerMode
		{
			FieldSingleParam = 0,
			FieldAllParams = 1,
			PropertySingleParam = 2,
			PropertyAllParams = 3
		}
	}
}
