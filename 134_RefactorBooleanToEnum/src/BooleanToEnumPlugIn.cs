/*
 * Implements a refactoring that turns a bool parameter or a bool return type of a method into a
 * new two-member enumeration and rewrites the code that uses it. The availability check decides
 * which of the two cases applies and stores it in _BooleanToEnumType, and for parameters also in
 * _ParamIndex. The preview and apply handlers read both fields later, so they depend on that check
 * having run first. Applying the refactoring builds call-site changes for other files, queues
 * in-document edits as parallel lists of ranges, texts and points, and then performs them inside
 * one compound action. The enum declaration is added at the end of the active type. The preview
 * gathers the affected return statements or parameter references into _References, paints
 * strike-through and insert marks over them, and shows code preview windows until it is hidden.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.ZenmeRix.Constants;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.Refactor.Core;


namespace Refactor_BooleanToEnum
{
	public partial class BooleanToEnumPlugIn : StandardPlugIn
	{
		#region constants 

		/// <summary>
		/// Suffix appended to the method name to name the enum in the return-type case, for example
		/// "Save" gives "SaveResult".
		/// </summary>
		const string STR_Result			= "Result";
		/// <summary>
		/// Full type name that the resolved type reference, or the language's full name for the
		/// written type, must equal for the refactoring to be offered.
		/// </summary>
		const string STR_SystemBoolean	= "System.Boolean";
		/// <summary>
		/// Suffix appended to the method name to name the enum in the parameter case, for example
		/// "Save" gives "SaveParam".
		/// </summary>
		const string STR_Param			= "Param";

		#endregion

		// Member Variables
		private RefactoringProvider rpBooleanToEnum;
		/// <summary>
		/// Change representor whose PrepareForStart reports no document changes and whose Stopped
		/// event discards the pending call-site changes.
		/// </summary>
		private ChangeRepresentor crBooleanToEnum;
		private IContainer components = null;
		
		/// <summary>
		/// Call-site rewrites (file path, range, new text) built by SetupCodeReplacer and applied
		/// across files by ReplaceReferences. CollectParamReferences also reads it to skip
		/// references that lie inside these calls. It is set to null when crBooleanToEnum stops.
		/// </summary>
		FileChangeCollection _ChangeCollection;
		/// <summary>
		/// Which case the refactoring handles. It is written only by SetBooleanToEnumType during
		/// the availability check and read by naming, preview, painting and apply code.
		/// </summary>
		BooleanToEnumType _BooleanToEnumType;
		/// <summary>
		/// Zero-based position of the converted parameter in the method's parameter list, used to
		/// pick the argument to rewrite in each call. If no parameter matches during the
		/// availability check, it keeps its previous value.
		/// </summary>
		int _ParamIndex;
		/// <summary>
		/// Ranges to delete from the active document. Entry i of this list, of _ExpansionData and
		/// of _ExpansionPoints describes the same edit. The three lists exist only while
		/// BooleanToEnum runs.
		/// </summary>
		SourceRangeCollection _RemoveRanges;
		/// <summary>
		/// Replacement text for each queued edit, at the same index as its range and insertion
		/// point.
		/// </summary>
		ArrayList _ExpansionData;
		/// <summary>
		/// Document-bound insertion point of each queued edit, taken from the start of the range
		/// being replaced.
		/// </summary>
		ArrayList _ExpansionPoints;
		/// <summary>
		/// Code preview windows currently shown, kept so that HideCodePreviewWindows can hide every
		/// one of them.
		/// </summary>
		ArrayList _CodePreviews;
		/// <summary>
		/// Range of the bool type reference under the caret, which the preview strikes through and
		/// marks with an insert symbol.
		/// </summary>
		SourceRange _ActiveReferenceRange;
    /// <summary>
    /// Ensures the foreground paint handler is subscribed at most once across repeated preview
    /// requests.
    /// </summary>
    bool _HandlingEditorForegroundPaint;
    /// <summary>
    /// Return statements in the return-type case or parameter references in the parameter case. It
    /// is non-null only while a preview is shown, and both painting and invalidation do nothing
    /// when it is null.
    /// </summary>
    LanguageElementCollection _References;
		/// <summary>
		/// Enum member names written for true and false, wrapped with TextCommands.MultiLink.
		/// GetEnumReferenceName maps true to the first and false to the second.
		/// </summary>
		string STR_EnumTrue		= TextCommands.MultiLink("Success");
		string STR_EnumFalse	= TextCommands.MultiLink("Failure");

		
		public BooleanToEnumPlugIn()
		{
      // Must run first because it creates rpBooleanToEnum, which LoadUserInterfaceText writes to.
      InitializeComponent();
			LoadUserInterfaceText();
		}

		public void LoadUserInterfaceText()
		{
			// Replaces the placeholder texts set by the designer code with the refactoring's UI
			// text resources.
			rpBooleanToEnum.DisplayName = DevExpress.Refactor.Core.UI.BooleanToEnum.Name;
			rpBooleanToEnum.Description = DevExpress.Refactor.Core.UI.BooleanToEnum.Description;
			rpBooleanToEnum.ActionHintText = DevExpress.Refactor.Core.UI.BooleanToEnum.ActionHintText;
		}

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
	
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.rpBooleanToEnum = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.crBooleanToEnum = new DevExpress.SolriNex.PlugInCore.ChangeRepresentor(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpBooleanToEnum)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.crBooleanToEnum)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpBooleanToEnum
			// 
			this.rpBooleanToEnum.ActionHintText = "$Boolean to Enum";
			this.rpBooleanToEnum.AutoActivate = true;
			this.rpBooleanToEnum.AutoUndo = false;
			this.rpBooleanToEnum.Description = "$Converts a boolean type to an enumeration, updating client code if necessary.";
			this.rpBooleanToEnum.ProviderName = "Boolean to Enum";
			this.rpBooleanToEnum.Register = true;
			this.rpBooleanToEnum.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpBooleanToEnum_CheckAvailability);
			this.rpBooleanToEnum.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpBooleanToEnum_PreparePreview);
			this.rpBooleanToEnum.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpBooleanToEnum_HidePreview);
			this.rpBooleanToEnum.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpBooleanToEnum_Apply);
			// 
			// crBooleanToEnum
			// 
			this.crBooleanToEnum.IsPaused = false;
			this.crBooleanToEnum.LeaveMarkers = false;
			this.crBooleanToEnum.Stopped += new System.EventHandler(this.crBooleanToEnum_Stopped);
			this.crBooleanToEnum.PrepareForStart += new DevExpress.SolriNex.PlugInCore.ChangeRepresentorPrepareEventHandler(this.crBooleanToEnum_PrepareForStart);
			((System.ComponentModel.ISupportInitialize)(this.rpBooleanToEnum)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.crBooleanToEnum)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion


		/// <summary>
		/// When the reference cannot be resolved through the source tree, the language's full type
		/// name for the written name is compared instead, so an unresolved reference can still be
		/// recognised.
		/// </summary>
		private bool IsBooleanTypeReference(TypeReferenceExpression active)
		{
			if (active == null)
				return false;
			IElement resolvedReference = active.Resolve(ParserServices.SourceTreeResolver);
			if (resolvedReference == null)
			{
				string fullTypeName = SolriNex.Language.GetFullTypeName(active.Name);
				return fullTypeName == STR_SystemBoolean;
			}
			return resolvedReference.FullName == STR_SystemBoolean;
		}

		private bool IsValidFlowBreak(Method parentMethod)
		{
			if (parentMethod == null)
				return false;
			// Only a None result from flow-break analysis is accepted; any other result disables
			// the return-type case.
			FlowBreakAnalysisResult analysisResult = DevExpress.SolriNex.StructuralParser.CodeAnalysis.FlowBreakAnalysis.Detect(parentMethod);
			if (analysisResult == FlowBreakAnalysisResult.None)
				return true;
			return false;
		}

		private bool IsValidMethod(Method method)
		{
			if (method == null)
				return false;
			// Interface members are rejected, and so are methods with the event-handler or
			// property-method characteristics passed together in one flags value.
			if (method.Parent is Interface) return false;
			if (method.HasCharacteristics(MethodCharacteristics.EventHandler | MethodCharacteristics.PropertyMethod)) return false;
			return true;
		}

		private bool IsValidParameterAvailability(Method parentMethod, TypeReferenceExpression active, SourcePoint caretPos)
		{
			if (parentMethod == null || active == null)
				return false;
			// The caret has to be on the parameter's type or name. A caret elsewhere inside the
			// parameter does not make the refactoring available.
			Param param = active.GetParent(LanguageElementType.Parameter) as Param;
			if (param == null)
				return false;
			SourceRange typeRange = param.TypeRange;
			SourceRange nameRange = param.NameRange;
			if (!typeRange.Contains(caretPos) && !nameRange.Contains(caretPos))
				return false;
			// Side effect: records the index of the first parameter whose range contains the type
			// reference. The method returns true even when no parameter matches.
			for (int i = 0; i < parentMethod.Parameters.Count; i++)
			{
				if (((Param)(parentMethod.Parameters[i])).Range.Contains(active.Range))
				{
					_ParamIndex = i;
					break;
				}
			}
			return true;
		}

		private bool IsValidReturnTypeAvailability(Method parentMethod, SourcePoint caretPos)
		{
			if (parentMethod == null)
				return false;
			// The caret has to be on the return type or the method name, and the method needs at
			// least one return statement to convert.
			SourceRange typeRange = parentMethod.TypeRange;
			SourceRange nameRange = parentMethod.NameRange;
			if (!typeRange.Contains(caretPos) && !nameRange.Contains(caretPos))
				return false;
			LanguageElementCollection returnStatements = CollectReturnStatements(parentMethod);
			if (returnStatements == null || returnStatements.Count < 1)
				return false;
			// Every path of the method must leave it; otherwise the return-type conversion is ruled out.
			if (!IsValidFlowBreak(parentMethod))
				return false;
			return true;
		}

		private bool IsValidSelection(TypeReferenceExpression active, TextViewSelection selection, SourcePoint caret)
		{
			if (active == null || selection == null)
				return false;
			// The refactoring is offered only when no text is selected.
			if (selection.Exists)
				return false;
			return true;
		}

		private void SetBooleanToEnumType(TypeReferenceExpression active, Method parentMethod)
		{
			// Reset first so that a case from an earlier check cannot leak into this one.
			_BooleanToEnumType = BooleanToEnumType.None;
			if (active == null || parentMethod == null)
				return;
			// The return type takes precedence. Otherwise any type reference inside a parameter
			// selects the parameter case, and anything else, such as the type of a local variable,
			// leaves None.
			if (parentMethod.MemberTypeReference == active)
			{
				_BooleanToEnumType = BooleanToEnumType.ReturnType;
				return;
			}
			if (active.GetParent(LanguageElementType.Parameter) != null)
				_BooleanToEnumType = BooleanToEnumType.Parameter;
		}

		/// <summary>
		/// Rejects operators, explicit interface implementations, extern, virtual, abstract and
		/// override methods. Their signatures are tied to other declarations that this refactoring
		/// does not rewrite.
		/// </summary>
		private bool ValidMethodAttributes(Method method)
		{
			if (method == null)
				return false;
			if (method.IsClassOperator)
				return false;
			if (method.IsExplicitInterfaceMember)
				return false;
			if (method.IsExtern)
				return false;
			if (method.IsVirtual)
				return false;
			if (method.IsAbstract)
				return false;
			if (method.IsOverride)
				return false;
			return true;
		}

		/// <summary>
		/// Runs the checks in order and stops at the first failure. As side effects it sets
		/// _BooleanToEnumType and possibly _ParamIndex, which the preview and apply handlers rely
		/// on.
		/// </summary>
		private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
		{
			TypeReferenceExpression active = GetActiveTypeReference(ea.Element);
			if (active == null)
				return RefactoringAvailability.None;
			if (!IsValidSelection(active, ea.TextView.Selection, ea.Caret))
				return RefactoringAvailability.None;
			// C++ is refused only when the active project has native compile options.
			if (SolriNex.Language.IsCPlusPlus)
			{
				ProjectElement activeProject = SolriNex.Source.ActiveProject;
				if ((activeProject != null) && (activeProject.HasNativeCompileOptions))
					return RefactoringAvailability.None; 
			}			
			Method parentMethod = GetParentMethod(active);
			if (parentMethod == null)
				return RefactoringAvailability.None;
			if (!ValidMethodAttributes(parentMethod))
				return RefactoringAvailability.None;
			if (!IsBooleanTypeReference(active))
				return RefactoringAvailability.None;
			if (!IsValidMethod(parentMethod))
				return RefactoringAvailability.None;
			// Has to run before the switch below, which checks availability separately for each
			// case.
			SetBooleanToEnumType(active, parentMethod);
			if (_BooleanToEnumType == BooleanToEnumType.None)
				return RefactoringAvailability.None;			
			switch (_BooleanToEnumType)
			{
				case BooleanToEnumType.Parameter:
					if (!IsValidParameterAvailability(parentMethod, active, ea.Caret)) 
						return RefactoringAvailability.None;
					break;
				case BooleanToEnumType.ReturnType:
					if (!IsValidReturnTypeAvailability(parentMethod, ea.Caret)) 
						return RefactoringAvailability.None;
					break;
			}
			return RefactoringAvailability.Available;		
		}

		/// <summary>
		/// Returns every reference to the parameter found within the method. When call-site changes
		/// are pending, references inside those calls are dropped, and so are duplicates. Without
		/// pending changes the search result is returned unfiltered.
		/// </summary>
		private LanguageElementCollection CollectParamReferences(Method method, Param param)
		{
			if (method == null || param == null)
				return LanguageElementCollection.Empty;
			IElementCollection methodReferences = SolriNex.Refactoring.FindAllReferences(method, param);
			if (methodReferences == null)
				return LanguageElementCollection.Empty;
			if ((_ChangeCollection != null) && (_ChangeCollection.Count > 0))
			{
				IElementCollection newreferences = new IElementCollection();
				foreach (DevExpress.SolriNex.StructuralParser.IElement reference in methodReferences)
				{
					/* In the preview, references that lie inside a call that will be rewritten by the
						 pending changes must be ignored, because they disappear once the action is applied.
						 Without this, recursive uses of the parameter would be shown as references that
						 the action alters.
					 */
					bool willBeReplaced = false;
					foreach (FileChange change in _ChangeCollection)
					{
						// A reference is covered only when the file path matches and the change
						// range contains the reference's first name range.
						if (change.Path == reference.FirstFile.Name && change.Range.Contains(reference.FirstNameRange))
						{
							willBeReplaced = true;
							break;
						}
					}
					if (!willBeReplaced && !newreferences.Contains(reference))
						newreferences.Add(reference);
				}
				return newreferences.ToLanguageElementCollection();
			}
			return methodReferences.ToLanguageElementCollection();
		}

		private LanguageElementCollection CollectReturnStatements(Method method)
		{
			if (method == null)
				return LanguageElementCollection.Empty;
			return SolriNex.Refactoring.FindAllReturnStatements(method);
		}

		/// <summary>
		/// Drops a transient marker at the tracked start position of the method. An empty point
		/// drops nothing.
		/// </summary>
		private void DropSourceMethodMarker(SourcePoint methodStart)
		{
			if ( !methodStart.IsEmpty )
				SolriNex.Markers.Drop( SolriNex.Documents.ActiveTextDocument, methodStart, MarkerStyle.Transient, 0, false, true );
		}

		/// <summary>
		/// The caret element may be the Method or the Param itself, and those map to their declared
		/// type. A bare type reference is returned as is, and any other element gives null.
		/// </summary>
		private TypeReferenceExpression GetActiveTypeReference(LanguageElement element)
		{
			if (element == null)
				return null;
			if (element is Method)
				return ((Method)element).MemberTypeReference;
			if (element is Param)
				return ((Param)element).MemberTypeReference;
			return element as TypeReferenceExpression;
		}

		private string GetElementCode(LanguageElement element)
		{
			return GetElementCode(element, true);
		}

		/// <summary>
		/// The element's source is produced by the active language's generator. By default the
		/// trailing line terminator is removed so the text can be placed inline.
		/// </summary>
		private string GetElementCode(LanguageElement element, bool removeLineTerminator)
		{
			if (element == null)
				return string.Empty;
			string elementSource = SolriNex.Language.GenerateElement(element);
			if (removeLineTerminator)
				return SolriNex.StrUtil.RemoveLastLineTerminator(elementSource);
			return elementSource;			
		}

		private string GetEnumReferenceName(bool primitiveValue)
		{
			if (primitiveValue == false)
				return STR_EnumFalse;
			return STR_EnumTrue;
		}

		private Enumeration GetEnumerationElement(Method method)
		{
			if (method == null)
				return null;
			// The enum name is wrapped with MultiLink and framed by the Caret and BlockAnchor text
			// commands. The members are added in the order true, then false.
			string enumerationName = TextCommands.MultiLink(GetEnumerationName(method));
			Enumeration enumeration = new Enumeration(TextCommands.Caret + enumerationName + TextCommands.BlockAnchor);
			enumeration.AddNode(new EnumElement(STR_EnumTrue));
			enumeration.AddNode(new EnumElement(STR_EnumFalse));
			// The enum is internal, or public where the method is seen outside its assembly, so
			// that it is at least as accessible as the method that uses it.
			enumeration.Visibility = MemberVisibility.Internal;
			// Protected and protected internal also lead to public. For example, a private method
			// gets an internal enum and a protected method gets a public one.
			if (method.Visibility == MemberVisibility.Public || method.Visibility == MemberVisibility.Protected || method.Visibility == MemberVisibility.ProtectedInternal)
				enumeration.Visibility = MemberVisibility.Public;
			return enumeration;
		}

		/// <summary>
		/// Builds methodName plus a suffix. In the parameter case the name is made unique inside
		/// the method and then again inside the containing type. In the return-type case it is made
		/// unique only inside the type. With None, an empty name reaches the collision check.
		/// </summary>
		private string GetEnumerationName(Method method)
		{
			string name = string.Empty;
			if (method == null)
				return name;
			LanguageElement parentElement = method.GetParentClassInterfaceStructOrModule();
			string methodName = method.Name;
			switch (_BooleanToEnumType)
			{
				case BooleanToEnumType.Parameter:
					name = methodName + STR_Param;
					name = NameCollision.GetUniqueNameInsideScope(method, name);
					break;
				case BooleanToEnumType.ReturnType:
					name = methodName + STR_Result;
					break;
			}
			return NameCollision.GetUniqueNameInsideScope(parentElement, name);
		}

		/// <summary>
		/// Uses the end of the full block range of the active class, interface, struct or module,
		/// not necessarily the method's parent. It returns an empty point when there is no active
		/// type.
		/// </summary>
		private SourcePoint GetEnumerationPoint()
		{
			SourcePoint sp = SourcePoint.Empty;
			LanguageElement outerClass = SolriNex.Source.ActiveClassInterfaceStructOrModule;
			if (outerClass == null)
				return sp;
			return outerClass.GetFullBlockRange().End;
		}

		private string GetEnumConditionalExpression(Expression expression, string enumName)
		{
			return GetEnumConditionalExpression(expression, enumName, false);
		}

		/// <summary>
		/// Builds "expr ? Name.True : Name.False" in the active language. For example, the argument
		/// "flag" becomes "flag ? SaveParam.Success : SaveParam.Failure", ignoring markup. With
		/// addParens the result is wrapped in parentheses, which is used when it replaces one
		/// operand of a comparison.
		/// </summary>
		private string GetEnumConditionalExpression(Expression expression, string enumName, bool addParens)
		{
			if (expression == null || SolriNex.StrUtil.IsNullOrEmpty(enumName))
				return string.Empty;
			Expression expressionFromPrimitiveTrue = new SnippetExpression(GetEnumExpressionFromBoolean(enumName, true));
			Expression expressionFromPrimitiveFalse = new SnippetExpression(GetEnumExpressionFromBoolean(enumName, false));
			ConditionalExpression condExp = new ConditionalExpression(expression, expressionFromPrimitiveTrue, expressionFromPrimitiveFalse);
			if (addParens)
			{
			    ParenthesizedExpression parenExp = new ParenthesizedExpression(condExp);
				return GetElementCode(parenExp);
			}
			return GetElementCode(condExp);
		}

		/// <summary>
		/// Joins the enum name, the language's type access operator and the member chosen for the
		/// bool value, for example "SaveResult" and true give SaveResult followed by the access
		/// operator and the Success member.
		/// </summary>
		private string GetEnumExpressionFromBoolean(string enumName, bool primitiveValue)
		{
			if (SolriNex.StrUtil.IsNullOrEmpty(enumName))
				return string.Empty;
			string enumTag = GetEnumReferenceName(primitiveValue);
			return string.Format("{0}{1}{2}", enumName, SolriNex.Language.TypeAccessOperator, enumTag);
		}

		/// <summary>
		/// A true or false literal maps directly to a member, so "return true;" becomes "return
		/// SaveResult.Success;" with markup. Any other expression, such as "x &gt; 0", gets the
		/// conditional form.
		/// </summary>
		private string GetNewReturnExpression(Expression expression, string enumName)
		{
			if (expression == null || SolriNex.StrUtil.IsNullOrEmpty(enumName))
				return string.Empty;
			if (expression is PrimitiveExpression && ((PrimitiveExpression)expression).IsBooleanLiteral)
			{
				bool primitiveValue = (bool)(((PrimitiveExpression)expression).PrimitiveValue); 
				return GetEnumExpressionFromBoolean(enumName, primitiveValue);
			}
			else
				return GetEnumConditionalExpression(expression, enumName);
		}

		/// <summary>
		/// Unlike GetNewReturnExpression, a primitive that is not a bool literal gives an empty
		/// string. A non-primitive expression is cloned before it is wrapped, so the parsed node
		/// itself is not placed into the new conditional.
		/// </summary>
		private string ConvertExpressionFromBooleanToEnum(Expression expression, string enumName, bool addParens)
		{
			if (expression == null)
				return string.Empty;
			if (expression is PrimitiveExpression)
			{
				PrimitiveExpression primitive = expression as PrimitiveExpression;
				if (primitive.IsBooleanLiteral)
				{
					return GetEnumExpressionFromBoolean(enumName, (bool)(primitive.PrimitiveValue));
				}
				else
					return string.Empty;
			}
			Expression cloned = expression.Clone() as Expression;
			if (cloned == null)
				return string.Empty;
			return GetEnumConditionalExpression(cloned, enumName, addParens);
		}

		/// <summary>
		/// The parameter will hold an enum, so the other operand of the comparison is converted
		/// instead and replaceRange is narrowed to it. For example, "flag == other" gets "(other ?
		/// P.Success : P.Failure)" for the right side, and "flag == true" gets "P.Success".
		/// </summary>
		private string GetParamReferenceReplaceTextForRelationOperation(RelationalOperation relational, LanguageElement reference, string enumName, ref SourceRange replaceRange)
		{
			if (relational == null || reference == null || string.IsNullOrEmpty(enumName))
			    return string.Empty;
			Expression exp = (relational.LeftSide == reference) ? relational.RightSide : relational.LeftSide;
			if (exp == null)
				return string.Empty;
			replaceRange = exp.Range;
			return ConvertExpressionFromBooleanToEnum(exp, enumName, true);
		}

		/// <summary>
		/// Applies only when the parameter is the assignment target, and then only the assigned
		/// value changes: "flag = false" becomes "flag = P.Failure". In every other case it returns
		/// empty and the caller falls back to a comparison.
		/// </summary>
		private string GetParamReferenceReplaceTextForAssignment(Assignment assignment, LanguageElement reference, string enumName, ref SourceRange replaceRange)
		{
			if (assignment == null)
			    return string.Empty;
			Expression leftSide = assignment.LeftSide;
			Expression expression = assignment.Expression;
			if (leftSide == null || expression == null)
				return string.Empty;
			if (leftSide == reference)
			{
				replaceRange = expression.Range;
				return ConvertExpressionFromBooleanToEnum(expression, enumName, false);
			}
			return string.Empty;
		}

		/// <summary>
		/// The default replacement is "flag == P.Success" over the reference itself. For "!flag"
		/// the whole inversion is replaced by "flag == P.Failure". Comparisons and assignments are
		/// tried first, and when they give no text the same comparison fallback is used.
		/// </summary>
		private string GetParamReferenceReplaceText(LanguageElement reference, string enumName, out SourceRange replaceRange)
		{
			replaceRange = SourceRange.Empty;
			if (reference == null || SolriNex.StrUtil.IsNullOrEmpty(enumName))
				return string.Empty;

			string enumReference = GetEnumExpressionFromBoolean(enumName, true);
			replaceRange = reference.Range;
			LanguageElement parentReference = reference.Parent;
			if (parentReference is LogicalInversion)
			{
				replaceRange = parentReference.Range;
				enumReference = GetEnumExpressionFromBoolean(enumName, false);
			}
			else if (parentReference is RelationalOperation)
			{
				string text = GetParamReferenceReplaceTextForRelationOperation(parentReference as RelationalOperation, reference, enumName, ref replaceRange);
				if (!string.IsNullOrEmpty(text)) return text;
			}
			else if (parentReference is Assignment)
			{
				string text = GetParamReferenceReplaceTextForAssignment(parentReference as Assignment, reference, enumName, ref replaceRange);
				if (!string.IsNullOrEmpty(text)) return text;
			}
			// The reference's name is used as plain snippet text on the left side of the new
			// comparison.
			RelationalOperation relOp = new RelationalOperation(new SnippetExpression(reference.Name), RelationalOperator.StrictEquality, new SnippetExpression(enumReference));
			// Under any other binary operator the new comparison is parenthesised so that it keeps
			// its grouping. Under a relational or logical operation it is written without
			// parentheses.
			if (parentReference is BinaryOperatorExpression && !(parentReference is RelationalOperation) && !(parentReference is LogicalOperation))
				return GetElementCode(new ParenthesizedExpression(relOp));
			return GetElementCode(relOp);
		}

		private Method GetParentMethod(TypeReferenceExpression active)
		{
			if (active == null)			
				return null;
			return active.GetParentMethod(); 
		}

		private void InsertEnumerationElement(TextDocument document, Enumeration enumeration, SourcePoint insertionPoint)
		{
			if (document == null || enumeration == null)
				return;
			// A CRLF prefix puts the declaration on a new line after the insertion point. It is
			// inserted as a text expansion, like the other edits in this code.
			string enumData = "\r\n" + GetElementCode(enumeration);
			SolriNex.TextExpansions.Insert(document, insertionPoint, enumData, false, true);
			return;
		}

		/// <summary>
		/// A return expression counts as recursive when it contains the name of any reference to
		/// the method, for example "return Check(n - 1);". Such a return already yields the new
		/// enum type, so it is not wrapped in a conditional.
		/// </summary>
		private bool IsRecursiveCallReturnStatement(IElementCollection methodReferences, Expression exp)
		{
			if (methodReferences == null || exp == null)
				return false;
			SourceRange range = exp.Range;
			foreach (DevExpress.SolriNex.StructuralParser.IElement reference in methodReferences)
			{
				if (range.Contains(reference.FirstNameRange))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Queues one edit: the range to delete, the text and the start point. The range and point
		/// are bound to the document so they follow later shifts of the text until
		/// InsertTextExpansions uses them.
		/// </summary>
		private void ReplaceParamReference(TextDocument document, LanguageElement reference, string enumName)
		{
			if (document == null || reference == null || SolriNex.StrUtil.IsNullOrEmpty(enumName))
				return;
			SourceRange replaceRange;
			string text = GetParamReferenceReplaceText(reference, enumName, out replaceRange);
			SourcePoint temp = replaceRange.Start;
			replaceRange.BindToCode(document);
			temp.BindToCode(document);
			_RemoveRanges.Add(replaceRange);
			_ExpansionData.Add(text);
			_ExpansionPoints.Add(temp);
		}

		private void ReplaceParamReferences(TextDocument document, LanguageElementCollection paramReferences, string enumName)
		{
			if (document == null || paramReferences == null || SolriNex.StrUtil.IsNullOrEmpty(enumName))
				return;
			// References are queued from the last in the collection to the first.
			for (int i = paramReferences.Count - 1; i >= 0; i--)
			{
				ReplaceParamReference(document, paramReferences[i], enumName);
			}
		}

		/// <summary>
		/// Queues replacement of the parameter's declared type with the enum name. It runs after
		/// the references, so it is the last edit in the lists.
		/// </summary>
		private void ReplaceParamType(TextDocument document, Param activeParam, string enumName)
		{
			if (document == null || activeParam == null || SolriNex.StrUtil.IsNullOrEmpty(enumName))
				return;
			SourceRange temp = activeParam.TypeRange;
			temp.BindToCode(document);
			_RemoveRanges.Add(temp);
			SourcePoint temp2 = temp.Start;
			temp2.BindToCode(document);
			_ExpansionData.Add(enumName);
			_ExpansionPoints.Add(temp2);
		}

		private void ReplaceReturnExpression(TextDocument document, Expression expression, string enumName)
		{
		    // A return statement without an expression ("return;") queues nothing.
		    if (document == null || expression == null || SolriNex.StrUtil.IsNullOrEmpty(enumName))
				return;
			string returnExp = GetNewReturnExpression(expression, enumName);
			if (SolriNex.StrUtil.IsNullOrEmpty(returnExp))
				return;
			SourceRange replaceRange = expression.Range;
			SourcePoint temp = replaceRange.Start;
			replaceRange.BindToCode(document);
			temp.BindToCode(document);
			_RemoveRanges.Add(replaceRange);
			_ExpansionData.Add(returnExp);
			_ExpansionPoints.Add(temp);
		}

		private void ReplaceReturnStatements(TextDocument document, IElementCollection methodReferences, LanguageElementCollection returnStatements, string enumName)
		{
			if (document == null || returnStatements == null || SolriNex.StrUtil.IsNullOrEmpty(enumName))
				return;
			// Every return statement except the recursive ones gets its expression replaced.
			foreach (Return returnStatement in returnStatements)
			{
				Expression exp = returnStatement.Expression;
				if (IsRecursiveCallReturnStatement(methodReferences, exp))
					continue;
				ReplaceReturnExpression(document, exp, enumName);
			}
		}

		/// <summary>
		/// Queues replacement of a cloned copy of the return-type range with the enum name. It runs
		/// after the return statements, so it is the last edit queued.
		/// </summary>
		private void ReplaceReturnType(TextDocument document, Method method, string enumName)
		{
			if (document == null || method == null)
				return;
			SourceRange replaceRange = method.TypeRange.Clone();
			replaceRange.BindToCode(document);
			_RemoveRanges.Add(replaceRange);
			SourcePoint temp = replaceRange.Start;
			temp.BindToCode(document);
			_ExpansionData.Add(enumName);
			_ExpansionPoints.Add(temp);
		}

		/// <summary>
		/// Decides which references to the method get a call-site rewrite. In the return-type case,
		/// only MethodCallExpression references qualify, and a reference that is directly returned
		/// inside the method is skipped. In the parameter case, expression calls, statement calls
		/// and object creations qualify.
		/// </summary>
		private bool IsValidReference(Method method, LanguageElement reference)
		{
			if (method == null || reference == null)
				return false;
			if (_BooleanToEnumType == BooleanToEnumType.ReturnType && reference.Parent is Return)
			{
				if (method.Range.Contains(reference.Range))
					return false;
			}
			if (_BooleanToEnumType == BooleanToEnumType.ReturnType && reference is MethodCallExpression)
				return true;
			if (_BooleanToEnumType == BooleanToEnumType.Parameter)
			{
				if (reference is MethodCallExpression || reference is MethodCall || reference is ObjectCreationExpression)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Returns null when the reference has no file node or produces no new text, and the caller
		/// then skips that reference.
		/// </summary>
		private FileChange GetFileChange(LanguageElement reference, string enumName)
		{
			if (reference == null)
				return null;
			if (reference.FileNode == null)
				return null;
			SourceRange methodCallSource;
			string filename = reference.FileNode.Name;
			string newCallText = GetNewMethodCallCode(reference, enumName, out methodCallSource);
			if (SolriNex.StrUtil.IsNullOrEmpty(newCallText))
			    return null;
			return new FileChange(filename, methodCallSource, newCallText);
		}

		private string GetEnumExpressionFromArgument(Expression arg, string enumName)
		{
			if (arg == null || SolriNex.StrUtil.IsNullOrEmpty(enumName))
				return string.Empty;
			// A primitive argument is cast to bool and mapped straight to a member, so "true"
			// becomes P.Success. Any other argument gets the conditional form.
			if (arg is PrimitiveExpression)
				return GetEnumExpressionFromBoolean(enumName, (bool)(((PrimitiveExpression)arg).PrimitiveValue));
			return GetEnumConditionalExpression(arg, enumName);
		}

		private ExpressionCollection GetMethodCallArguments(LanguageElement methodCall)
		{
			// An element without arguments yields a new empty collection. With it, the index check
			// in ReplaceMethodCallArgument leaves the call unchanged.
			if (methodCall is IHasArguments)
				return ((IHasArguments)methodCall).Arguments; 
			return new ExpressionCollection();
		}

		/// <summary>
		/// Private methods are searched only within their containing type, and every other
		/// visibility across the whole solution.
		/// </summary>
		private LanguageElement GetMethodReferencesScope(Method method)
		{
			if (method == null)
				return null;
			if (method.Visibility == MemberVisibility.Private)
				return method.GetParentClassInterfaceStructOrModule();
			return method.Solution;
		}

		private string GetNewMethodCallCode(LanguageElement reference, string enumName, out SourceRange replaceRange)
		{
			replaceRange = SourceRange.Empty;
			if (reference == null)
				return string.Empty;
			
			// A method reference found by the search stands for the call that contains it.
			LanguageElement methodCall = GetMethodCallFromReference(reference);
			LanguageElement element = GetNewMethodCallElement(methodCall, enumName, out replaceRange);
			return GetElementCode(element);
		}
		
		/// <summary>
		/// The call that a reference found by the searcher stands for: the reference itself when it is
		/// the call, else the call that holds the method reference.
		/// </summary>
		private LanguageElement GetMethodCallFromReference(LanguageElement reference)
		{
			if (reference is MethodReferenceExpression)
				return reference.Parent;
			return reference;
		}

		/// <summary>
		/// As for a parameter reference, a call is compared with the true member, and a "!Call()"
		/// takes the parent's range and is compared with the false member.
		/// </summary>
		private Expression GetEnumReference(LanguageElement methodCall, string enumName, out SourceRange replaceRange)
		{
			// For example, "if (!Check())" has the whole "!Check()" replaced by "Check() ==
			// CheckResult.Failure", while a plain "Check()" becomes "Check() ==
			// CheckResult.Success".
			replaceRange = methodCall.Range;
			bool primitiveValue = true;
			if (methodCall.Parent is LogicalInversion)
			{
				replaceRange = methodCall.Parent.Range;
				primitiveValue = false;
			}
			return new SnippetExpression(GetEnumExpressionFromBoolean(enumName, primitiveValue));
		}

		/// <summary>
		/// In the parameter case the whole call is replaced by a clone with the argument converted.
		/// In the return-type case the call is wrapped in an equality test against a member. The
		/// cast holds because IsValidReference admits only MethodCallExpression in that case.
		/// </summary>
		private LanguageElement GetNewMethodCallElement(LanguageElement methodCall, string enumName, out SourceRange replaceRange)
		{
			replaceRange = SourceRange.Empty;
			if (methodCall == null)
				return null;
			switch (_BooleanToEnumType)
			{
				case BooleanToEnumType.Parameter:
					replaceRange = methodCall.Range;
					return ReplaceMethodCallArgument(methodCall, enumName);
				case BooleanToEnumType.ReturnType:
					Expression enumReference = GetEnumReference(methodCall, enumName, out replaceRange);
					return new RelationalOperation((MethodCallExpression)methodCall, RelationalOperator.StrictEquality, enumReference);
			}
			return methodCall;
		}

		private string GetNewParameterDefaultValue(string temp)
		{
			TypeReferenceExpression typeExp = new TypeReferenceExpression(string.Empty);
			string defaultValue = DefaultValueGenerator.GenerateDefaultValueForType(typeExp);
			if (temp == null || temp == string.Empty)
				return SolriNex.StrUtil.AddTypeTagsToText(defaultValue);
			return defaultValue;
		}

		private Expression GetNewParameterExpression()
		{
			string exp = GetNewParameterDefaultValue(string.Empty);
			return new SnippetExpression(exp);
		}

		/// <summary>
		/// The argument at the index is removed and the new snippet is inserted at the same
		/// position, for each of the three call kinds. Other element kinds and empty text leave the
		/// call untouched.
		/// </summary>
		private void ReplaceMethodCallArgumentByIndex(LanguageElement newMethodCall, int index, string enumExpression)
		{
			if (SolriNex.StrUtil.IsNullOrEmpty(enumExpression))
				return;
			if (newMethodCall is MethodCallExpression)
			{
				((MethodCallExpression)newMethodCall).Arguments.RemoveAt(index);
				((MethodCallExpression)newMethodCall).Arguments.Insert(index, new SnippetExpression(enumExpression));
			}
			else if (newMethodCall is MethodCall)
			{
				((MethodCall)newMethodCall).Arguments.RemoveAt(index);
				((MethodCall)newMethodCall).Arguments.Insert(index, new SnippetExpression(enumExpression));
			}
			else if (newMethodCall is ObjectCreationExpression)
			{
				((ObjectCreationExpression)newMethodCall).Arguments.RemoveAt(index);
				((ObjectCreationExpression)newMethodCall).Arguments.Insert(index, new SnippetExpression(enumExpression));
			}
		}

		private void ReplaceMethodCallArgumentExpression(LanguageElement newMethodCall, Expression arg, string enumName, int index)
		{
			if (newMethodCall == null || arg == null || SolriNex.StrUtil.IsNullOrEmpty(enumName))
				return;
			string enumExpression = GetEnumExpressionFromArgument(arg, enumName);
			ReplaceMethodCallArgumentByIndex(newMethodCall, index, enumExpression);
		}

		private LanguageElement ReplaceMethodCallArgument(LanguageElement methodCall, string enumName)
		{
			if (methodCall == null || SolriNex.StrUtil.IsNullOrEmpty(enumName))
				return null;
			// Works on a clone so that the parsed tree is not changed.
			LanguageElement clone = (LanguageElement)methodCall.Clone();
			ExpressionCollection arguments = GetMethodCallArguments(methodCall);
			// When a call supplies fewer arguments than the index needs, the cloned call is
			// returned without changes.
			if (_ParamIndex >= arguments.Count || _ParamIndex < 0)
				return clone;
			for (int i = 0; i < arguments.Count; i++)
			{
				if (i == _ParamIndex)
				{
					ReplaceMethodCallArgumentExpression(clone, arguments[i], enumName, i);
					break;
				}
			}
			return clone;
		}

    private FileSourceRangeCollection ReplaceReferences()
    {
      // Applies every pending call-site change across files at once. The file ranges it returns
      // are passed to SetupLinkedIdentifiers.
      return SolriNex.File.ApplyChanges(_ChangeCollection, false);
    }

    private void SetupCodeReplacer(Method method, string enumName)
    {
      // A new collection is always created, even when the scope is missing, so that no earlier
      // run's changes remain.
      _ChangeCollection = new FileChangeCollection();
      LanguageElement methodReferencesScope = GetMethodReferencesScope(method);
      if (methodReferencesScope == null) 
        return;
      ReferenceSearcher searcher = new ReferenceSearcher();
      // Each qualifying reference found in the scope becomes one FileChange. References that fail
      // IsValidReference or produce no text are skipped.
      LanguageElementCollection methodReferences = searcher.FindReferences(methodReferencesScope, method);
      if (methodReferences == null || methodReferences.Count == 0)
        return;
      for (int i = 0; i < methodReferences.Count; i++)
      {
        LanguageElement reference = methodReferences[i];
        if (IsValidReference(method, reference) == false)
          continue;
        FileChange change = GetFileChange(reference, enumName);
        if (change == null)
          continue;
        _ChangeCollection.Add(change);
      }
    }
		
		private void BooleanToEnumParameter(TextDocument document, TypeReferenceExpression active, Method method, string enumName)
		{
			if (document == null || active == null || method == null || SolriNex.StrUtil.IsNullOrEmpty(enumName))
				return;
			Param activeParam = active.GetParent(LanguageElementType.Parameter) as Param;
			// This runs after SetupCodeReplacer, so references inside calls that are about to be
			// rewritten are already filtered out here.
			LanguageElementCollection paramReferences = CollectParamReferences(method, activeParam);
			ReplaceParamReferences(document, paramReferences, enumName);
			ReplaceParamType(document, activeParam, enumName);
		}

		private void BooleanToEnumReturnType(TextDocument document, Method method, string enumName)
		{
			if (document == null || method == null || SolriNex.StrUtil.IsNullOrEmpty(enumName))
				return;
			// These references are used only to recognise recursive return statements.
			IElementCollection methodReferences = method.FindAllReferences();
			LanguageElementCollection returnStatements = CollectReturnStatements(method);
			ReplaceReturnStatements(document, methodReferences, returnStatements, enumName);
			ReplaceReturnType(document, method, enumName);
		}

		/// <summary>
		/// Dispatches on the case chosen during the availability check. With None, nothing is
		/// queued.
		/// </summary>
		private void ApplyBooleanToEnum(TextDocument document, TypeReferenceExpression active, Method method, string enumName)
		{
			if (document == null || active == null || method == null || SolriNex.StrUtil.IsNullOrEmpty(enumName))
				return;
			switch (_BooleanToEnumType)
			{
				case BooleanToEnumType.Parameter:
					BooleanToEnumParameter(document, active, method, enumName);
					break;
				case BooleanToEnumType.ReturnType:
					BooleanToEnumReturnType(document, method, enumName);
					break;
			}
		}

		private void InitializeFields()
		{
			// Created fresh for each run and nulled again in BooleanToEnum's finally block.
			_RemoveRanges = new SourceRangeCollection();
			_ExpansionData = new ArrayList();
			_ExpansionPoints = new ArrayList();
		}

		private void ClearFields()
		{
			_RemoveRanges = null;
			_ExpansionData = null;
			_ExpansionPoints = null;
		}

		private void InsertTextExpansions(TextDocument document)
		{
			if (document == null)
				return;
			// Deletes the queued ranges from the last queued to the first and unbinds each one.
			// All texts are then inserted at their tracked points in a single call.
			for (int i = _RemoveRanges.Count - 1; i >= 0; i--)
			{
				document.DeleteText(_RemoveRanges[i]);
				_RemoveRanges[i].RemoveBinding();
			}
			SourcePoint[] points = (SourcePoint[])_ExpansionPoints.ToArray(typeof(SourcePoint));
			string[] values = (string[])_ExpansionData.ToArray(typeof(string));
			SourceRange[] expansionRanges = SolriNex.TextExpansions.Insert(document, points, values, false, true);
			foreach (SourcePoint point in points)
			{
				point.RemoveBinding();
			}
			if (document.ActiveView == null)
				return;
			// Scrolls to the last expansion. That is the parameter type or return type
			// replacement, because those edits are queued last.
			document.ActiveView.MakeVisible(expansionRanges[expansionRanges.Length - 1]);
		}

		/// <summary>
		/// For each file touched by the call-site changes, opens its buffer when it is not already
		/// open. Every changed range's current text is then added to it as a linked identifier.
		/// Files with no buffer or without a SourceRange array as data are skipped.
		/// </summary>
		private void SetupLinkedIdentifiers(FileSourceRangeCollection ranges)
		{
			if (ranges == null)
				return;
			foreach (FileSourceRange range in ranges)
			{
				string filename = range.File.Name;
				ITextBuffer buffer = SolriNex.TextBuffers[filename];
				if (buffer == null)
					buffer = SolriNex.TextBuffers.Open(filename);
				if (buffer == null)
				    continue;
				SourceRange[] rangeArray = range.Data as SourceRange[];
				if (rangeArray == null)
				    continue;
				foreach (SourceRange r in rangeArray)
				{
					string text = buffer.GetText(r);
					SolriNex.LinkedIdentifiers.AddMultiLink(buffer, r, text);
				}
			}
		}

		/// <summary>
		/// Performs the whole change inside one multi-file compound action named after the
		/// refactoring and one linked-identifier group. The enum point and method start are bound
		/// before any edit so they track the text as it moves.
		/// </summary>
		private void BooleanToEnum(TextDocument document, TypeReferenceExpression active, Method method, Enumeration enumeration)
		{
			if (document == null || method == null || enumeration == null)
				return;
			InitializeFields();
			SourcePoint enumerationPoint = GetEnumerationPoint();
			enumerationPoint.BindToCode(document);
			SourcePoint methodPoint = method.Range.Start;
			SourcePoint methodStartTrack = methodPoint.Clone();
			methodStartTrack.BindToCode(document);
			ICompoundAction action = SolriNex.TextBuffers.NewMultiFileCompoundAction(rpBooleanToEnum.DisplayName, true);
			IMultiLidContainerGroup lidGroup = SolriNex.LinkedIdentifiers.OpenMultiLidContainerGroup();
			try
			{
				// The name is computed again with the same rules as in GetEnumerationElement, so
				// the name written at each use matches the declared enum.
				string enumerationName = TextCommands.MultiLink(GetEnumerationName(method));
				// Has to come before ApplyBooleanToEnum, because the parameter case filters
				// references against the change collection built here.
				SetupCodeReplacer(method, enumerationName);
				ApplyBooleanToEnum(document, active, method, enumerationName);
				SetupLinkedIdentifiers(ReplaceReferences());
				InsertTextExpansions(document);
				// The enum is inserted last, after every in-document edit, at the bound end of the
				// active type.
				InsertEnumerationElement(document, enumeration, enumerationPoint);
				DropSourceMethodMarker(methodStartTrack);
			}
			finally
			{
				// The action and group are closed and the bindings released even when a step
				// throws. Afterwards the edit lists are cleared.
				lidGroup.Close();
				action.Close();
				enumerationPoint.RemoveAllBindings();
				methodStartTrack.RemoveAllBindings();
				ClearFields();
			}
		}

		/// <summary>
		/// Logs an error with a stack trace and stops when the document, type reference or method
		/// is missing. Otherwise it builds the enum declaration and runs the refactoring.
		/// </summary>
		private void ApplyRefactoring(TextDocument document, TypeReferenceExpression active, Method method)
		{
			if (document == null)
			{
				DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active document is null.");
				return;
			}
			if (active == null)
			{
				DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active TypeReferenceExpression is null.");
				return;
			}
			if (method == null)
			{
				DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active method is null.");
				return;
			}
			Enumeration enumeration = GetEnumerationElement(method);
			BooleanToEnum(document, active, method, enumeration);
		}

		private void rpBooleanToEnum_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			// Every availability request also refreshes _BooleanToEnumType and possibly
			// _ParamIndex.
			ea.Availability = GetAvailability(ea);
		}

		private void rpBooleanToEnum_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			// The type reference and method are derived again from the event element, but the case
			// and parameter index come from the last availability check.
			TypeReferenceExpression active = GetActiveTypeReference(ea.Element);
			ApplyRefactoring(ea.TextDocument, active, GetParentMethod(active));
		}

		private void crBooleanToEnum_PrepareForStart(object sender, out IDocChangeElementCollection docChanges)
		{
			// Reports no document changes to the change representor.
			docChanges = null;
		}

		private void crBooleanToEnum_Stopped(object sender, EventArgs e)
		{
			// Discards pending call-site changes so that a later preview does not filter parameter
			// references against a previous run.
			_ChangeCollection = null;		
		}

		/// <summary>
		/// Shows one window at the active type with the plain enum name, then one window for each
		/// affected return expression or parameter reference with its new text. Every window is
		/// kept in _CodePreviews.
		/// </summary>
		private void CreateCodePreviewWindows(PrepareRefactoringPreviewEventArgs ea, TypeReferenceExpression active, Method parentMethod)
		{
			if (_References == null || active == null || parentMethod == null)
				return;
			_CodePreviews = new ArrayList();
			string enumName = GetEnumerationName(parentMethod);
			DevExpress.SolriNex.UserControls.CodePreviewWindow window = new DevExpress.SolriNex.UserControls.CodePreviewWindow(ea.TextView, _ActiveReferenceRange.Top);
			window.AddCode(enumName);
			window.ShowPreview();
			_CodePreviews.Add(window);
			if (_BooleanToEnumType == BooleanToEnumType.ReturnType)
			{
				IElementCollection methodReferences = parentMethod.FindAllReferences();
				foreach (Return returnStatement in _References)
				{
					Expression exp = returnStatement.Expression;
					// Recursive return statements and those with no expression are not previewed,
					// matching what ReplaceReturnStatements leaves alone.
					if (exp == null || IsRecursiveCallReturnStatement(methodReferences, exp))
						continue;
					string newReturnExpression = GetNewReturnExpression(exp, enumName);
                    // Text-command tags are removed before the text is shown in the preview
                    // window.
                    SolriNex.StrUtil.RemoveTagsForPreview(ref newReturnExpression);
					if (SolriNex.StrUtil.IsNullOrEmpty(newReturnExpression))
						continue;
					DevExpress.SolriNex.UserControls.CodePreviewWindow window2 = new DevExpress.SolriNex.UserControls.CodePreviewWindow(ea.TextView, exp.Range.Top);
					window2.AddCode(newReturnExpression);
					window2.ShowPreview();
					_CodePreviews.Add(window2);
				}
			}
			else
			{
				foreach (LanguageElement reference in _References)
				{
					SourceRange replaceRange;
					string text = GetParamReferenceReplaceText(reference, enumName, out replaceRange);
					SolriNex.StrUtil.RemoveTagsForPreview(ref text);
			        SolriNex.StrUtil.RemoveTagsForPreview(ref text);
                    if (SolriNex.StrUtil.IsNullOrEmpty(text))
						continue;
					DevExpress.SolriNex.UserControls.CodePreviewWindow window2 = new DevExpress.SolriNex.UserControls.CodePreviewWindow(ea.TextView, replaceRange.Top);
					window2.AddCode(text);
					window2.ShowPreview();
					_CodePreviews.Add(window2);
				}
			}
		}

		private void HideCodePreviewWindows()
		{
			if (_CodePreviews == null)
				return;
			for (int i = 0; i < _CodePreviews.Count; i++)
			{
				DevExpress.SolriNex.UserControls.CodePreviewWindow window = _CodePreviews[i] as DevExpress.SolriNex.UserControls.CodePreviewWindow;
				if (window != null)
					window.HidePreview();
			}
			_CodePreviews = null;
		}

		/// <summary>
		/// Relies on _BooleanToEnumType from the availability check. _References is filled before
		/// the paint handler is subscribed and before invalidation, so the first repaint already
		/// has the ranges to mark.
		/// </summary>
		private void rpBooleanToEnum_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
		{
			TypeReferenceExpression active = GetActiveTypeReference(ea.Element);
			if (active == null)
			    return;
			Method parentMethod = GetParentMethod(active);
			_ActiveReferenceRange = active.Range;
			switch (_BooleanToEnumType)
			{
				case BooleanToEnumType.ReturnType:
					_References = CollectReturnStatements(parentMethod);
					break;
				case BooleanToEnumType.Parameter:
					Param param = active.GetParent(LanguageElementType.Parameter) as Param;
					_References = CollectParamReferences(parentMethod, param);
					break;
			}
			if (!_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			InvalidatePreviews(ea);
			CreateCodePreviewWindows(ea, active, parentMethod);
		}

		private void rpBooleanToEnum_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
		{
			HideCodePreviewWindows();
			if (_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			// Invalidates while _References is still set, because InvalidatePreviews returns early
			// when it is null. The marked areas then repaint without marks once it is cleared.
			InvalidatePreviews(ea);
			_References = null;
		}

		private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
		{
		    if (_References == null)
				return;
			// Each rectangle is padded by two space widths sideways and one line height
			// vertically. For example, a space width of 7 pixels gives 14 pixels on each side.
			int horzPad = ea.TextView.SpaceWidth * 2;
			int vertPad = ea.TextView.LineHeight;
			Rectangle activeRect = ea.TextView.GetRectangleFromRange(_ActiveReferenceRange);
			activeRect.Inflate(horzPad, vertPad);
			ea.TextView.Invalidate(activeRect);
			if (_BooleanToEnumType == BooleanToEnumType.ReturnType)
			{
				foreach (Return returnStatement in _References)
				{
					Expression exp = returnStatement.Expression;
					if (exp != null)
					{
						Rectangle rect = ea.TextView.GetRectangleFromLanguageElement(exp);
						rect.Inflate(horzPad, vertPad);
						ea.TextView.Invalidate(rect);
					}
				}
			}
			else
			{
				foreach (LanguageElement reference in _References)
				{
					SourceRange rangeToInvalidate = reference.Range;
					LanguageElement parent = reference.Parent;
					// For a parameter reference inside an inversion, comparison or assignment, the
					// parent's range is used, as in GetParamReferenceReplaceText.
					if (parent is LogicalInversion || parent is RelationalOperation || parent is Assignment)
						rangeToInvalidate = parent.Range;
					Rectangle rect = ea.TextView.GetRectangleFromRange(rangeToInvalidate);
					rect.Inflate(horzPad, vertPad);
					ea.TextView.Invalidate(rect);
				}
			}
		}

		/// <summary>
		/// Strikes through the active type range and each affected range, and places an insert
		/// symbol at the top of each. These are the same ranges that InvalidatePreviews refreshes.
		/// Both painters are disposed after each paint.
		/// </summary>
		private void EventNexus_EditorPaintForeground(DevExpress.SolriNex.Core.EditorPaintEventArgs ea)
		{
		    if (_References == null)
				return;
			using (StrikeThrough sthru = new StrikeThrough())
			{
				using (InsertSymbol insert = new InsertSymbol())
				{
					sthru.TextView = ea.TextView;
					sthru.FillColor = RefactorColors.StrikeThrough;
					insert.TextView = ea.TextView;
					insert.FillColor = RefactorColors.InsertSymbol;
					sthru.Range = _ActiveReferenceRange;
					sthru.Paint(ea.Graphics);
					insert.Point = _ActiveReferenceRange.Top;
					insert.Paint(ea.Graphics);
					if (_BooleanToEnumType == BooleanToEnumType.ReturnType)
					{
						foreach (Return returnStatement in _References)
						{
							Expression exp = returnStatement.Expression;
							if (exp != null)
							{
								sthru.Range = exp.Range;
								sthru.Paint(ea.Graphics);							
								insert.Point = exp.Range.Top;
								insert.Paint(ea.Graphics);
							}
						}
					}
					else
					{
						foreach (LanguageElement reference in _References)
						{
							SourceRange rangeToInvalidate = reference.Range;
							LanguageElement parent = reference.Parent;
							if (parent is LogicalInversion || parent is RelationalOperation || parent is Assignment)
								rangeToInvalidate = parent.Range;
							sthru.Range = rangeToInvalidate;
							sthru.Paint(ea.Graphics);
							insert.Point = rangeToInvalidate.Top;
							insert.Paint(ea.Graphics);
						}
					}
				}
			}
		}
	}
};
