/*
 * Moves a local variable's declaration out of its enclosing block to a wider scope in the same
 * method or accessor. The CheckAvailability handler runs GetAvailability to accept or reject the
 * variable under the caret. The Apply handler either calls ApplyRefactoring at once or starts a
 * block target picker, whose TargetSelected event applies it later. ApplyRefactoring first works
 * out, from the unedited code tree, whether the initializer stays in place, whether the variable
 * needs renaming, the new declaration text and the target statement. It then removes the old
 * declaration, leaves an assignment or terminator where needed, inserts the declaration above the
 * target and renames references. The fields carry state between these events, and the preview
 * handlers keep the arrow and highlighter so HidePreview can remove them.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix;
using Constants = DevExpress.ZenmeRix.Constants;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core.UI;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;

namespace Refactor_WidenScope {
	public partial class WidenScopePlugIn : StandardPlugIn {
		private System.ComponentModel.IContainer components;
		private DevExpress.Refactor.Core.RefactoringProvider rpWidenScope;
		private DevExpress.SolriNex.PlugInCore.BlockTargetPicker btpWidenScope;

		#region Fields
		/// <summary>
		/// Created by PreparePreview and released by HidePreview.
		/// </summary>
		CurvedCodeArrow _CurvedCodeArrow = null;
		BrushStrokeHighlighter _DeclarationHighlighter = null;
		/// <summary>
		/// Cached by the ElementBuilder property and cleared by InitializeFields on every
		/// availability check.
		/// </summary>
		ElementBuilder _ElementBuilder;
		/// <summary>
		/// Set in Apply and read again in TargetSelected, because in picker mode the target arrives
		/// in a later event.
		/// </summary>
		Variable _ActiveVariable;
		TargetPickerLocation _PickerLocation;
		/// <summary>
		/// Bound to the document by RemoveOldVariable so it follows later edits; DropMarker puts a
		/// bookmark here, where the old declaration was.
		/// </summary>
		SourcePoint _MarkerLocation = SourcePoint.Empty;
		/// <summary>
		/// Set by GetBlockInformationArgs when the target's parent needs block delimiters added;
		/// InsertNewVariable puts the closing tag here.
		/// </summary>
		SourcePoint _BlockEnd = SourcePoint.Empty;
		WidenScopeOptions _Options;
		#endregion

		public WidenScopePlugIn() {
			InitializeComponent();
			LoadUserInterfaceText();
		}
		/// <summary>
		/// Runs after InitializeComponent, so these values replace the "$"-prefixed texts set
		/// there.
		/// </summary>
		public void LoadUserInterfaceText() {
			rpWidenScope.Description = WidenScope.Description;
			rpWidenScope.DisplayName = WidenScope.Name;
			rpWidenScope.ActionHintText = WidenScope.Name;
		}
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.rpWidenScope = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.btpWidenScope = new DevExpress.SolriNex.PlugInCore.BlockTargetPicker(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpWidenScope)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.btpWidenScope)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpWidenScope
			// 
			this.rpWidenScope.ActionHintText = "$Widen Scope";
			this.rpWidenScope.AutoActivate = true;
			this.rpWidenScope.AutoUndo = true;
			this.rpWidenScope.Description = "$Moves the declaration for this variable outside the current scope block.";
			this.rpWidenScope.ProviderName = "Widen Scope";
			this.rpWidenScope.Register = true;
			this.rpWidenScope.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpWidenScope_CheckAvailability);
			this.rpWidenScope.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpWidenScope_PreparePreview);
			this.rpWidenScope.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpWidenScope_HidePreview);
			this.rpWidenScope.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpWidenScope_Apply);
			// 
			// btpWidenScope
			// 
			this.btpWidenScope.BigHint = null;
			this.btpWidenScope.IsModalMode = false;
			this.btpWidenScope.IterationMode = DevExpress.SolriNex.PlugInCore.IterationMode.Custom;
			this.btpWidenScope.ShortcutsHint = null;
			this.btpWidenScope.TargetSelected += new DevExpress.SolriNex.PlugInCore.TargetSelectedEventHandler(this.btpWidenScope_TargetSelected);
			this.btpWidenScope.IterateElement += new DevExpress.SolriNex.PlugInCore.IterateElementEventHandler(this.btpWidenScope_IterateElement);
			// 
			// WidenScopePlugIn
			// 
			this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.WidenScopePlugIn_OptionsChanged);
			((System.ComponentModel.ISupportInitialize)(this.rpWidenScope)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.btpWidenScope)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		/// <summary>
		/// True when the reference's local declaration starts strictly after the loop start and
		/// before the variable. That is, it is declared inside the loop ahead of the variable and
		/// would not be visible if the initializer moved above the loop.
		/// </summary>
		private bool LoopContainReferenceDeclaration(LanguageElement reference, SourcePoint loopStart, SourcePoint variableStart) {
			if(reference == null || loopStart == SourcePoint.Empty || variableStart == SourcePoint.Empty)
				return false;
			LanguageElement declaration = SolriNex.Refactoring.FindLocalDeclaration(reference);
			if(declaration == null)
				return false;
			SourcePoint declarationStart = declaration.Range.Start;
			if((declarationStart > loopStart) && (declarationStart < variableStart))
				return true;
			return false;
		}
		/// <summary>
		/// Reads the variable's ParentLoop range, so it expects a variable inside a loop. Entries
		/// that are not LanguageElements are skipped, and any reference declared inside the loop
		/// rejects the variable.
		/// </summary>
		private bool AreValidReferencesDeclarations(Variable variable, ArrayList references) {
			if(variable == null || references == null || references.Count == 0)
				return false;
			SourcePoint variableStart = variable.Range.Start;
			SourcePoint loopStart = variable.ParentLoop.Range.Start;
			for(int i = 0; i < references.Count; i++) {
				LanguageElement element = references[i] as LanguageElement;
				if(element != null && LoopContainReferenceDeclaration(element, loopStart, variableStart))
					return false;
			}
			return true;
			}
		private bool AreValidExpressionReferences(Variable variable, Expression expression) {
			if(variable == null || expression == null)
				return false;
			// No references means nothing can fall out of scope, so the expression passes.
			ArrayList references = NearestElementDetection.GetExpressionReferences(expression);
			if(references == null || references.Count == 0)
				return true;
			return AreValidReferencesDeclarations(variable, references);
		}
		private bool IsValidVariableExpression(Variable variable) {
			if(variable == null)
				return false;
			// Only initialized variables carry an expression to check; a plain declaration passes,
			// but an initialized one with no expression fails.
			if (!(variable is InitializedVariable))
				return true;
			Expression expression = (variable as InitializedVariable).Expression;
			if(expression == null)
				return false;
			return AreValidExpressionReferences(variable, expression);
		}
		private bool IsValidSelection(TextViewSelection selection, SourcePoint caretPos, Variable variable) {
			if(selection == null || caretPos == SourcePoint.Empty || variable == null)
				return false;
			// Any text selection rejects the refactoring; the caret must sit in the variable name
			// or exactly at the declaration start.
			if(selection.Exists)
				return false;
			if(variable.NameRange.Contains(caretPos) || caretPos == variable.Range.Start)
				return true;
			return false;
		}
		/// <summary>
		/// Checks run in order: a variable must be found, its parent statement must exist and be
		/// neither fixed nor an accessor, and an unsafe block needs an unsafe member or type. After
		/// that the caret must be valid, and header variables of foreach, catch and using are
		/// refused.
		/// </summary>
		private RefactoringAvailability GetAvailability(DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea) {
			if (ea == null)
				return RefactoringAvailability.NotAvailable;
			Variable activeVariable = GetActiveVariable(ea.Element);
			if(activeVariable == null)
				return RefactoringAvailability.NotAvailable;
			LanguageElement parent = activeVariable.GetParentParentingStatement();
			if(parent == null)
				return RefactoringAvailability.NotAvailable;
			if(parent is Fixed) 
				return RefactoringAvailability.NotAvailable;
			if(parent is Accessor)
				return RefactoringAvailability.NotAvailable;
			if(parent is UnsafeStatement) {
				Member parentMember = ea.Element.GetParentMethodOrPropertyOrEvent() as Member;
				// Rejects only when neither the member nor the containing type is unsafe. For
				// example, an unsafe block in a plain method of a plain class is refused, but the
				// same block in an unsafe class passes; with no type found it also passes.
				if(parentMember == null || !parentMember.IsUnsafe) {
					TypeDeclaration parentType = ea.Element.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
					if(parentType != null && !parentType.IsUnsafe)
						return RefactoringAvailability.NotAvailable;
				}
			}
			if(!IsValidSelection(ea.TextView.Selection, ea.Caret, activeVariable))
				return RefactoringAvailability.NotAvailable;
			LanguageElement loop = activeVariable.ParentLoop;
			// A detail node here is the variable declared in the statement's header; a foreach
			// header variable can move only where the language supports declaring it apart from
			// the loop.
			if(loop != null && loop is ForEach && activeVariable.IsDetailNode && !SolriNex.Language.SupportsDecoupledForeachDeclaration())
				return RefactoringAvailability.NotAvailable;
			else if((activeVariable.Parent is Catch) && activeVariable.IsDetailNode)
				return RefactoringAvailability.NotAvailable;
			else if ((activeVariable.Parent is UsingStatement) && activeVariable.IsDetailNode)  // (using statement variable cannot be widened)
				return RefactoringAvailability.NotAvailable;
			return RefactoringAvailability.Available;
		}
		private bool ParentIsLoop(Variable variable) {
			if(variable == null)
				return false;
			LanguageElement parent = variable.Parent;
			if(parent == null)
				return false;
			// Only a direct loop parent counts, so a variable in a block inside the loop body does
			// not.
			if((parent is For) || (parent is ForEach) || (parent is Do) || (parent is While))
				return true;
			return false;
		}
		private TypeReferenceExpression GetVariableTypeReference(Variable variable) {
			if(variable == null)
				return new TypeReferenceExpression("object");
			// Prefers the explicit type reference, then builds one from the type name. Null means
			// no type is known, which GetNewVariableCode treats as an implicitly typed variable.
			if(variable.MemberTypeReference != null)
				return variable.MemberTypeReference;
			else if(!SolriNex.StrUtil.IsNullOrEmpty(variable.MemberType))
				return new TypeReferenceExpression(variable.MemberType);
			return null;
		}
		private LanguageElement GetConstVariable(Variable variable, TypeReferenceExpression varType, string newVariableName, bool leaveInitialization) {
			if(variable == null || varType == null || newVariableName == null)
				return null;
			// The generated type text loses its trailing line terminator so it can sit inside the
			// declaration.
			string strType = SolriNex.StrUtil.RemoveLastLineTerminator(SolriNex.Language.GenerateElement(varType));
			// When the initialization stays in place the moved const is built without a value;
			// otherwise the original const expression is copied.
			if(leaveInitialization)
				return new Const(strType, newVariableName);
			else
				return new Const(strType, newVariableName, (variable as Const).Expression);
		}
		private string GetNewVariableName(Variable variable) {
			if(variable == null)
				return string.Empty;
			LanguageElement parentBlock = variable.GetParentMethodOrAccessor();
			if(parentBlock == null)
				return string.Empty;
			string varName = variable.Name;
			// Unique within the enclosing method or accessor, so the renamed variable cannot clash
			// with any other local there.
			return NameCollision.GetUniqueNameInsideScope(parentBlock, varName);
		}
		private TypeReferenceExpression GetImplicitVariableType(ImplicitVariable variable) {
			// The language's object type is the fallback when there is no initializer to infer
			// from.
			TypeReferenceExpression objType = SolriNex.Language.GetObjectTypeReferenceExpression();
			if(variable == null)
				return SourceModelUtils.SimplifyTypeReference(variable.FileNode, objType);
			Expression initExpression = variable.Expression;
			if(initExpression == null)
				return SourceModelUtils.SimplifyTypeReference(variable.FileNode, objType);
			else {
				string expressionTypeName = SolriNex.Refactoring.GetExpressionTypeName(initExpression);
				if(SolriNex.Language.IsBuiltInType(expressionTypeName))
					expressionTypeName = SolriNex.Language.GetSimpleName(expressionTypeName);
				return new TypeReferenceExpression(expressionTypeName);
			}
		}
		/// <summary>
		/// Returns the generated declaration text and reports, through newVarName, the name it
		/// used, which is the original name unless a rename is needed.
		/// </summary>
		private string GetNewVariableCode(Variable variable, bool leaveInitialization, bool needToRenameNewVariable, out string newVarName) {
			newVarName = string.Empty;
			LanguageElement newVariable = null;
			string newVariableName = variable.Name;
			if(needToRenameNewVariable)
				newVariableName = GetNewVariableName(variable);
			newVarName = newVariableName;
			TypeReferenceExpression variableType = GetVariableTypeReference(variable);
			// The initializer moves with the declaration unless it must stay in place, or the
			// variable is a Basic loop header variable, whose value is left as an assignment in
			// the header instead.
			if((variable is InitializedVariable) && (!ParentIsLoop(variable) || !variable.IsDetailNode || !SolriNex.Language.IsBasic) && !leaveInitialization) {
				// With no known type, VS2010 or later gets an implicitly typed declaration from
				// the initializer; otherwise an explicit type is used.
				if((variableType == null) && SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2010))
					newVariable = ElementBuilder.BuildImplicitVariable(newVariableName, (variable as InitializedVariable).Expression);
				else
					newVariable = ElementBuilder.BuildInitializedVariable(variableType, newVariableName, (variable as InitializedVariable).Expression);
			} else if(variable is Const)
				newVariable = GetConstVariable(variable, variableType, newVariableName, leaveInitialization);
			else if(variable is ImplicitVariable)
				if(IsOptionStrictOn(variable)) {
					TypeReferenceExpression implicitVariableType = GetImplicitVariableType(variable as ImplicitVariable);
					newVariable = ElementBuilder.BuildVariable(implicitVariableType, newVariableName);
				} else
					newVariable = new ImplicitVariable(newVariableName);
			else if(variable is InitializedVariable)
				newVariable = ElementBuilder.BuildInitializedVariable(variableType, newVariableName, DefaultValueGenerator.GetDefaultInitializerForType(variableType));
			else
				newVariable = ElementBuilder.BuildVariable(variableType, newVariableName);
			return SolriNex.Language.GenerateElement(newVariable);
		}
		private void RemoveOldVariable(TextDocument document, Variable variable, string leaveCode) {
			if (document == null || variable == null)
				return;
			// A variable sharing a declaration list is cut out of the list alone, so its
			// neighbours stay where they are.
			if (variable.IsInDeclarationList) {
				_MarkerLocation = ElementDeletion.RemoveVariableFromMultipleDeclaration(variable).Start;
			} else {
				SourceRange deletionRange = ElementDeletion.GetDeletionRange(variable);
				// With leave code, only the variable's own range is deleted, so the enclosing
				// statement stays and the leave code fills the gap.
				if(!SolriNex.StrUtil.IsNullOrEmpty(leaveCode))
					deletionRange = variable.Range;
				// Cloned before the deletion and bound afterwards, so the insertion above this
				// point moves the marker with the text.
				_MarkerLocation = deletionRange.Start.Clone();
				document.DeleteText(deletionRange);
				_MarkerLocation.BindToCode(document);
			}
		}
		private void InsertNewVariable(TextDocument document, DelimiterCapableBlock delimiterBlock, SourcePoint targetPoint, string newVariable, BlockInformationArgs blockInfo) {
			if(document == null || targetPoint == SourcePoint.Empty || newVariable == null)
				return;
			SourceRange newCodeRange = SourceRange.Empty;
			// Tags come from block-necessity info when the target's parent needs delimiters added;
			// without info both are empty and no extra lines are written.
			string startTag = blockInfo == null ? string.Empty : blockInfo.BlockStartTag;
			string endTag = blockInfo == null ? string.Empty : blockInfo.BlockEndTag;
			string newLine = startTag != string.Empty ? "\r\n" : string.Empty;
			// The opening tag and a line break go before the caret command and the declaration;
			// the closing tag is written separately at _BlockEnd.
			string newCode = startTag + newLine + Constants.TextCommands.Caret + newVariable;
			newLine = startTag != string.Empty ? "\r\n" : string.Empty;
			string newEndCode = newLine + endTag;
			newCodeRange = SolriNex.TextExpansions.Insert(document, targetPoint, newCode, false, true);
			SourcePoint endCode = newCodeRange.End;
			// The closing tag goes at the bound block end only when there is one and a tag to
			// insert; endCode then marks the end of the formatted region.
			if (!_BlockEnd.IsEmpty && newEndCode != "")
				endCode = document.InsertText(_BlockEnd, newEndCode).End;
			if (delimiterBlock != null)
				newCodeRange = delimiterBlock.Range;
			newCodeRange.End = endCode;
			document.Format(newCodeRange);
			_BlockEnd.RemoveBinding();
		}
		private bool IsOptionStrictOn(LanguageElement variable) {
			if(variable == null)
				return false;
			// Only Basic has Option Strict; every other language yields false.
			if(SolriNex.Language.IsBasic) {
				SourceFile sourceFile = variable.FileNode;
				// OptionStrict.On and Warning are treated as strict; the file setting is checked
				// before the project setting.
				if(sourceFile != null && sourceFile.OptionStrict != OptionStrict.Off)
					return true;
				ProjectElement project = variable.Project;
				if(project != null && project.OptionStrict != OptionStrict.Off)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Matches on names only. It is true when any assignment among the nodes has a left side
		/// named like any reference.
		/// </summary>
		private bool ReferenceAssignmentsExist(ArrayList nodes, ArrayList references) {
			if(nodes == null || nodes.Count == 0 || references == null)
				return false;
			for(int i = 0; i < references.Count; i++) {
				LanguageElement reference = (LanguageElement)references[i];
				for(int j = 0; j < nodes.Count; j++) {
					LanguageElement node = (LanguageElement)nodes[j];
					if(node is Assignment) {
						Assignment assignment = (Assignment)node;
						Expression leftSide = assignment.LeftSide;
						if(leftSide != null && leftSide.Name == reference.Name)
							return true;
					}
				}
			}
			return false;
		}
		private BlockInformationArgs GetBlockInformationArgs(TextDocument document, DelimiterCapableBlock delimiterBlock) {
			BlockInformationArgs blockInfo = null;
			if(document == null || delimiterBlock == null)
				return blockInfo;
			// Only parenting statements are asked whether they need delimiters; when the answer
			// exists, its end point is bound so it follows the edits that come next.
			if(delimiterBlock is ParentingStatement)
				blockInfo = SolriNex.Language.GetBlockNecessityInformation((ParentingStatement)delimiterBlock);
			if(blockInfo != null) {
				_BlockEnd = blockInfo.BlockEndPoint;
				_BlockEnd.BindToCode(document);
			}
			return blockInfo;
		}
		/// <summary>
		/// Mutually recursive with MethodCallsExist, so this searches the whole subtree, including
		/// header nodes, for any method call.
		/// </summary>
		private bool MethodCallsExistInNodes(NodeList nodes) {
			if(nodes == null)
				return false;
			for(int i = 0; i < nodes.Count; i++) {
				LanguageElement node = (LanguageElement)nodes[i];
				if(node is MethodCall || node is MethodCallExpression)
					return true;
				if(MethodCallsExist(node))
					return true;
			}
			return false;
		}
		private bool MethodCallsExist(LanguageElement element) {
			if(element == null)
				return false;
			if(MethodCallsExistInNodes(element.Nodes))
				return true;
			if(MethodCallsExistInNodes(element.DetailNodes))
				return true;
			return false;
		}
		/// <summary>
		/// True when the original initializer must stay where it is, with only the declaration
		/// moving up.
		/// </summary>
		private bool LeaveVariableInitialization(Variable variable) {
			if(variable == null)
				return false;
			LanguageElement parent = variable.Parent;
			// A foreach header variable and a lock variable get their values from the statement
			// itself.
			if(parent is ForEach && variable.IsDetailNode)
				return true;
			if(parent is Lock)
				return true;
			if(!(variable is InitializedVariable))
				return false;
			InitializedVariable initializedVariable = (InitializedVariable)variable;
			Expression expression = initializedVariable.Expression;
			if(expression == null)
				return false;
			// A call-containing initializer under a try stays inside it, so the call stays under
			// the try's handlers.
			if((parent is Try) && (expression is MethodCallExpression || MethodCallsExist(expression)))
				return true;
			// For example, given if (obj != null) { string s = obj.Name; }, the declaration of s
			// moves above the if while s = obj.Name stays inside it.
			If ifParent = parent as If;
			// If the if condition checks a referenced value for being not null, evaluating the
			// initializer earlier could run before that check.
			if(ifParent != null && HasNullCheckForReferences(ifParent.Expression, initializedVariable))
				return true;
			// A case body, directly or through its block, keeps the initializer under that case.
			if(parent is Case || (parent is Block && parent.Parent is Case))
				return true;
			if(AreReferencesUsesInLoop(variable, expression))
				return true;
			return false;
		}
		private string GetVariableInitialization(Variable variable, string newVariableName, bool removeLineFeed) {
			if(variable == null)
				return string.Empty;
			// A foreach header keeps just the variable name in place of its declaration.
			if(variable.Parent is ForEach && variable.IsDetailNode)
				return newVariableName;
			if(!(variable is InitializedVariable))
				return string.Empty;
			// Builds name = expression with the possibly renamed name; removeLineFeed strips the
			// trailing terminator so the text fits where the declaration was.
			Assignment newVariableAssignment = ElementBuilder.BuildAssignment(newVariableName, (variable as InitializedVariable).Expression);
			string assignmentStatement = SolriNex.Language.GenerateElement(newVariableAssignment);
			if(removeLineFeed)
				return SolriNex.StrUtil.RemoveLastLineTerminator(assignmentStatement);
			return assignmentStatement;
		}
		/// <summary>
		/// Returns the text that replaces the old declaration in place; empty means the declaration
		/// is simply deleted.
		/// </summary>
		private string GetLeaveCodeValue(Variable variable, bool shouldLeaveInitialization, string newVariableName) {
			if(variable == null)
				return string.Empty;
			// Loop header variables always leave something behind: Basic gets the assignment or
			// the name, and other languages get the statement terminator so the loop header stays
			// well formed.
			if(ParentIsLoop(variable) && variable.IsDetailNode) {
				if(SolriNex.Language.IsBasic)
					return GetVariableInitialization(variable, newVariableName, true);
				else
					return SolriNex.Language.StatementTerminator;
			}
			if(!shouldLeaveInitialization)
				return string.Empty;
			return GetVariableInitialization(variable, newVariableName, true);
		}
		private void InsertLeaveCode(TextDocument document, SourcePoint varStart, string leaveCode) {
			if(document == null || varStart == SourcePoint.Empty || leaveCode == null)
				return;
			// varStart is an unbound clone taken before the deletion, which begins at that same
			// point, so it is still correct when this runs.
			SourceRange newCodeRange = document.InsertText(varStart, leaveCode);
			document.Format(newCodeRange);
		}
		/// <summary>
		/// Looks only at a top-level != comparison, so a compound condition such as a != null
		/// &amp;&amp; b is not matched.
		/// </summary>
		private bool HasNullCheckForReferences(Expression expression, InitializedVariable variable) {
			if(expression == null || variable == null)
				return false;
			BinaryOperatorExpression relationalOperation = expression as BinaryOperatorExpression;
			if(relationalOperation == null)
				return false;
			if(relationalOperation.BinaryOperator != BinaryOperatorType.IdentityInequality)
				return false;
			ArrayList references = NearestElementDetection.GetExpressionReferences(variable.Expression);
			if(references == null || references.Count == 0)
				return false;
			Expression leftSide = relationalOperation.LeftSide;
			Expression rightSide = relationalOperation.RightSide;
			// Each simple name the initializer reads is compared with both operands, and the other
			// operand must be the null literal.
			for(int i = 0; i < references.Count; i++) {
				ElementReferenceExpression elementReference = references[i] as ElementReferenceExpression;
				if(elementReference != null) {
					string referenceName = elementReference.Name;
					// Matches reference != null (Basic: IsNot Nothing or <> Nothing) in either operand
					// order.
					if((leftSide.Name == referenceName) && IsNullPrimitive(rightSide))
						return true;
					else if((rightSide.Name == referenceName) && IsNullPrimitive(leftSide))
						return true;
				}
			}
			return false;
		}
		private bool IsNullPrimitive(Expression expression) {
			PrimitiveExpression primitiveExpression = expression as PrimitiveExpression;
			return primitiveExpression != null && primitiveExpression.IsNullLiteral;
		}
		private Variable GetActiveVariable(LanguageElement element) {
			if(element == null)
				return null;
			Variable variable = element as Variable;
			if(variable == null)
				variable = element.GetParent(LanguageElementType.Variable, LanguageElementType.InitializedVariable, LanguageElementType.ImplicitVariable, LanguageElementType.Const) as Variable;
			return variable;
		}
		private static bool IsCodeBlock(LanguageElement element) {
			return element is ParentingStatement || element is Method || element is Accessor || element is AnonymousMethodExpression;
		}
		/// <summary>
		/// The statement one level out that holds the variable's block (the loop, for a variable of a
		/// loop's header; the if of an else, the try of a catch or finally, the switch of a case),
		/// before which the declaration goes; null when the variable is in the member's own body.
		/// </summary>
		private LanguageElement GetNextParentStatement(Variable variable) {
			if(variable == null)
				return null;
			// Header variables start from their own statement and body variables from their
			// enclosing code block; a variable directly in the member body gets no target.
			LanguageElement statement = variable.IsDetailNode ? variable.Parent : variable.GetParentCodeBlock();
			if(statement == null || statement is Method || statement is Accessor || statement is AnonymousMethodExpression)
				return null;
			// Climbs until the statement sits directly in a code block, which is the level where a
			// declaration can be inserted.
			while(statement.Parent != null && !IsCodeBlock(statement.Parent))
				statement = statement.Parent;
			if(statement is Case)
				statement = statement.Parent;
			// Else, catch and finally complete a previous sibling, so the walk backs up to the if
			// or try they belong to.
			while(statement != null && statement.CompletesPrevious && statement.PreviousCodeSibling != null)
				statement = statement.PreviousCodeSibling;
			return statement;
		}
		/// <summary>
		/// A variable of a loop's body gets its value anew on every pass: its initialization stays in
		/// the loop when the loop writes the variable or what the initializer reads. A variable of
		/// the loop's header gets its value once.
		/// </summary>
		private bool AreReferencesUsesInLoop(Variable variable, Expression expression) {
			if(variable == null || expression == null)
				return false;
			LanguageElement loop = variable.ParentLoop;
			if(loop == null || variable.IsDetailNode)
				return false;
			ArrayList references = NearestElementDetection.GetExpressionReferences(expression);
			// The variable itself is added, so a reassignment of it inside the loop also keeps the
			// initializer in place.
			references.Add(variable);
			ArrayList nodes = new ArrayList();
			nodes.Add(loop);
			return NearestElementDetection.AnalyzeElementReferencesAssign(nodes, references);
		}
		private LanguageElement GetTopParentStatement(Variable variable) {
			if(variable == null)
				return null;
			LanguageElement parent = variable.GetParentMethodOrAccessor();
			if(parent == null)
				return null;
			if(parent.NodeCount < 1)
				return null;
			// The first statement of the method or accessor body is the widest target; an empty
			// body gives none.
			return (LanguageElement)parent.Nodes[0];
		}
		private LanguageElement GetPickerParentStatement(Variable variable) {
			if(variable == null)
				return null;
			if(_PickerLocation == null)
				return null;
			// The picker's active element is tried first, then its top element, then its bottom
			// element.
			if(_PickerLocation.ActiveElement != null)
				return _PickerLocation.ActiveElement;
			else if(_PickerLocation.TopElement != null)
				return _PickerLocation.TopElement;
			else if(_PickerLocation.BottomElement != null)
				return _PickerLocation.BottomElement;
			return null;
		}
		private LanguageElement GetParentStatement(Variable variable) {
			if(variable == null)
				return null;
			// Any option other than the first two is treated as picker mode.
			if(Options.VariableScope == VariableScope.IncreaseByOneLevel)
				return GetNextParentStatement(variable);
			else if(Options.VariableScope == VariableScope.MaximumVisibility)
				return GetTopParentStatement(variable);
			else 
				return GetPickerParentStatement(variable);
		}
		private void StartTargetPicker(TextView textView) {
			if(textView == null || _ActiveVariable == null)
				return;
			// The picker starts one level out, and StartTargetPicker does nothing when that level
			// does not exist.
			LanguageElement startLocation = GetNextParentStatement(_ActiveVariable);
			if (startLocation == null)
				return;
			LanguageElement parentMember = _ActiveVariable.GetParentMethodOrPropertyOrEvent();
			if (parentMember == null)
				return;
			// Targets are limited to the span from the start of the member body to the variable,
			// so the declaration can only move upward.
			btpWidenScope.ConstraintRange = new SourceRange(((DelimiterCapableBlock)parentMember).BlockCodeRange.Start, _ActiveVariable.Range.Start);
			btpWidenScope.Start(textView, startLocation);
		}
		private bool NeedToRenameNewVariable(Variable variable) {
			if(variable == null)
				return false;
			LanguageElement blockParent = variable.GetParentMethodOrAccessor();
			if(blockParent == null)
				return false;
			string varName = variable.Name;
			ArrayList localDeclarations = SolriNex.Refactoring.CollectLocalDeclarations(blockParent);
			if(localDeclarations == null)
				return false;
			int counter = 0;
			// More than one local with this name in the method or accessor means the moved
			// declaration could clash. For example, two for loops that each declare i give a count
			// of 2 and force a rename.
			foreach(LanguageElement element in localDeclarations) {
				if(element.Name == varName)
					counter++;
			}
			return counter > 1;
		}
		private SourceRangeCollection CollectReferencesRanges(TextDocument document, Variable variable) {
			SourceRangeCollection ranges = new SourceRangeCollection();
			if(document == null || variable == null)
				return ranges;
			ArrayList references = variable.References;
			if(references == null)
				return ranges;
			foreach(LanguageElement element in references) {
				SourceRange range = element.Range;
				// Each range is bound so it still points at the reference after the declaration
				// text above or below it changes.
				range.BindToCode(document);
				ranges.Add(range);
			}
			return ranges;
		}
		private void ReplaceReferences(TextDocument document, SourceRangeCollection references, string newVariableName, bool needToRenameNewVariable) {
			if(document == null || references == null || references.Count == 0 || SolriNex.StrUtil.IsNullOrEmpty(newVariableName))
				return;
			if(!needToRenameNewVariable)
				return;
			foreach(SourceRange reference in references) {
				// Each range is unbound before its own text is replaced, once the earlier edits
				// have already shifted it into place.
				reference.RemoveBinding();
				document.DeleteText(reference);
				document.InsertText(reference.Start, newVariableName);
			}
		}
		private void DropMarker(TextDocument document) {
			// The binding is removed first, then a bookmark is dropped where the old declaration
			// was.
			_MarkerLocation.RemoveBinding();
			if(document == null || _MarkerLocation == SourcePoint.Empty)
				return;
			SolriNex.Markers.Drop(document, _MarkerLocation, MarkerStyle.UserBookmark, 0, false, true);
		}
		void ApplyRefactoring(TextDocument document, Variable variable) {
			if (document == null || variable == null)
				return;
			// Every decision and all generated text are taken from the unedited tree before any
			// text changes.
			bool leaveInitialization = LeaveVariableInitialization(variable);
			SourceRangeCollection ranges = null;
			bool needToRenameNewVariable = NeedToRenameNewVariable(variable);
			if(needToRenameNewVariable)
				ranges = CollectReferencesRanges(document, variable);
			string newVariableName;
			string newVariableCode = GetNewVariableCode(variable, leaveInitialization, needToRenameNewVariable, out newVariableName);
			string leaveCode = GetLeaveCodeValue(variable, leaveInitialization, newVariableName);
			LanguageElement parentStatement = GetParentStatement(variable);
			SourcePoint targetPoint = parentStatement.Range.Start;
			// The variable's start is cloned unbound; the target point is bound because it must
			// survive the deletion below it.
			SourcePoint variablePoint = variable.Range.Start.Clone();
			targetPoint.BindToCode(document);
			DelimiterCapableBlock blockParent = parentStatement.Parent as DelimiterCapableBlock;
			BlockInformationArgs blockInfo = GetBlockInformationArgs(document, blockParent);
			// The block is cloned before editing, so InsertNewVariable can format from the block's
			// original start.
			if(blockParent != null)
				blockParent = (DelimiterCapableBlock)blockParent.Clone();
			// The lower edits happen first, the removal and the leave code, so the unbound
			// variable point is still correct. Only then is the new declaration inserted above, at
			// the bound target.
			RemoveOldVariable(document, variable, leaveCode);
			InsertLeaveCode(document, variablePoint, leaveCode);
			InsertNewVariable(document, blockParent, targetPoint, newVariableCode, blockInfo);
			ReplaceReferences(document, ranges, newVariableName, needToRenameNewVariable);
			DropMarker(document);
			targetPoint.RemoveAllBindings();
		}
		/// <summary>
		/// Clears per-invocation state so each availability check starts fresh, including a new
		/// element builder for the active language.
		/// </summary>
		private void InitializeFields() {
			_ElementBuilder = null;
			_ActiveVariable = null;
			_PickerLocation = null;
		}
		ElementBuilder ElementBuilder {
			get {
				if (_ElementBuilder == null)
					_ElementBuilder = SolriNex.Language.GetActiveElementBuilder();
				return _ElementBuilder;
			}
		}
		private void LoadOptions() {
			_Options = OptWidenScope.LoadOptions();
		}
		WidenScopeOptions Options {
			get {
				// Loaded on first use and reloaded when the options page changes.
				if (_Options == null)
					LoadOptions();
				return _Options;
			}
		}
		private void rpWidenScope_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea) {
			// While the picker is running, the check is skipped so _ActiveVariable is kept for
			// TargetSelected.
			if (btpWidenScope.IsActive)
				return;
			InitializeFields();
			ea.Availability = GetAvailability(ea);
		}
		private void rpWidenScope_Apply(object sender, ApplyRefactoringEventArgs ea) {
			_ActiveVariable = GetActiveVariable(ea.Element);
			// Picker mode defers the edit to btpWidenScope_TargetSelected; the other modes edit
			// right away.
			if(Options.VariableScope == VariableScope.UsePicker)
				StartTargetPicker(ea.TextView);
			else
				ApplyRefactoring(ea.TextDocument, _ActiveVariable);
		}
		private void WidenScopePlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
			if (ea.OptionsPages.Contains(typeof(OptWidenScope)))
				LoadOptions();
		}
		private void btpWidenScope_TargetSelected(object sender, TargetSelectedEventArgs ea) {
			_PickerLocation = ea.Location;
			// The document is the one active at the time of selection, because the picker event
			// carries no document.
			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			ApplyRefactoring(document, _ActiveVariable);
		}
		private void btpWidenScope_IterateElement(object sender, IterateElementEventArgs ea) {
			ea.CanIterate = true;
		}
		private void rpWidenScope_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
			_CurvedCodeArrow = null;
			_DeclarationHighlighter = null;
			TextView textView = ea.TextView;
			if(ea.Element == null || textView == null)
				return;
			Variable activeVariable = GetActiveVariable(ea.Element);
			if(activeVariable == null)
				return;
			LanguageElement parentStatement = GetParentStatement(activeVariable);
			if(parentStatement == null)
				return;
			SourceRange parentRange = parentStatement.Range;
			if(parentRange == SourceRange.Empty)
				return;
			// The highlighter covers the whole declaration, or only the type and name when the
			// initializer stays in place.
			_DeclarationHighlighter = new BrushStrokeHighlighter();
			_DeclarationHighlighter.FillColor = RefactorColors.MoveCode;
			_DeclarationHighlighter.TextView = textView;
			if((activeVariable is InitializedVariable) && LeaveVariableInitialization(activeVariable))
				_DeclarationHighlighter.Range = new SourceRange(activeVariable.Range.Start, activeVariable.NameRange.End);
			else
				_DeclarationHighlighter.Range = activeVariable.Range;
			SourcePoint startDeclaration = DeclarationsHelper.GetFirstVariableFromList(activeVariable).Range.Start;
			// When the target starts on the variable's line, the arrow's tail moves to the
			// target's start.
			if(parentStatement.StartLine == activeVariable.StartLine) {
				startDeclaration = parentStatement.Range.Start;
			}
			Point pointA = textView.GetPoint(startDeclaration);
			// The tail is pushed one line down so the arrow leaves from below the declaration.
			pointA.Y += textView.LineHeight;
			_CurvedCodeArrow = new CurvedCodeArrow();
			_CurvedCodeArrow.OutlineColor = RefactorColors.ArrowOutline;
			_CurvedCodeArrow.FillColor = RefactorColors.ArrowFill;
			_CurvedCodeArrow.Tail = pointA;
			_CurvedCodeArrow.Head = textView.GetPoint(parentRange.Start);
			_CurvedCodeArrow.TextView = textView;
			_CurvedCodeArrow.Show();
			_DeclarationHighlighter.Show();
		}
		private void rpWidenScope_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
			// Both visuals are hidden and released so the next preview builds new ones.
			if (_CurvedCodeArrow != null) {
				_CurvedCodeArrow.Hide();
				_CurvedCodeArrow = null;
			}
			if(_DeclarationHighlighter != null) {
				_DeclarationHighlighter.Hide();
				_DeclarationHighlighter = null;
			}
		}
	}
}
