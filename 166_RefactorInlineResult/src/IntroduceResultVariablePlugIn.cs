/*
 * Converts a method, property accessor or anonymous method that has several return statements into
 * one that declares a result variable at the top, assigns to it where the earlier returns were,
 * and returns it once. CheckAvailability runs a chain of syntax checks on the caret's return
 * statement and its scope. PreparePreview stores the scope's returns in shared fields, hooks the
 * editor paint event to strike them through, and opens code preview windows. HidePreview undoes
 * all of that. Apply rewrites a clone of the scope and swaps the scope's text for code generated
 * from the clone.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.ZenmeRix.Constants;

namespace Refactor_InlineResult {
	public partial class IntroduceResultVariablePlugIn : StandardPlugIn {
		/// <summary>
		/// Base name for the new variable; GetResultVariableName turns it into a name that does not
		/// collide inside the scope.
		/// </summary>
		const string STR_Result = "result";
		private DevExpress.Refactor.Core.RefactoringProvider rpIntroduceResult;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// The provider and its events must exist before LoadUserInterfaceText overwrites the
		/// "$"-prefixed placeholder text set in InitializeComponent.
		/// </summary>
		public IntroduceResultVariablePlugIn() {
			InitializeComponent();
			LoadUserInterfaceText();
		}

		public void LoadUserInterfaceText() {
			rpIntroduceResult.ActionHintText = DevExpress.Refactor.Core.UI.IntroduceResultVariable.ActionHintText;
			rpIntroduceResult.Description = DevExpress.Refactor.Core.UI.IntroduceResultVariable.Description;
			rpIntroduceResult.DisplayName = DevExpress.Refactor.Core.UI.IntroduceResultVariable.Name;
		}

		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}

		/// <summary>
		/// Creates the provider inside the components container, sets it to auto-activate and
		/// auto-undo, and hooks its four events. BeginInit and EndInit bracket the property writes
		/// so they are applied as one batch.
		/// </summary>
		void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.rpIntroduceResult = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpIntroduceResult)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// rpIntroduceResult
			this.rpIntroduceResult.ActionHintText = "$Introduce Variable";
			this.rpIntroduceResult.AutoActivate = true;
			this.rpIntroduceResult.AutoUndo = true;
			this.rpIntroduceResult.Description = "$Introduces a result variable.";
			this.rpIntroduceResult.ProviderName = "Introduce Result Variable";
			this.rpIntroduceResult.Register = true;
			this.rpIntroduceResult.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpIntroduceResult_CheckAvailability);
			this.rpIntroduceResult.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpIntroduceResult_PreparePreview);
			this.rpIntroduceResult.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpIntroduceResult_HidePreview);
			this.rpIntroduceResult.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpIntroduceResult_Apply);
			((System.ComponentModel.ISupportInitialize)(this.rpIntroduceResult)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		#region Analysis
		/// <summary>
		/// Scans every method reference expression below the expression and reports true on the
		/// first one that is a delegate. A null expression or a null search result gives false.
		/// </summary>
		bool ExpressionContainsDelegateCalls(Expression expression) {
			if (expression == null)
				return false;
			LanguageElementCollection methodReferences = SolriNex.Refactoring.FindAllLanguageElements(expression, LanguageElementType.MethodReferenceExpression);
			if (methodReferences == null)
				return false;
			for (int i = 0; i < methodReferences.Count; i++)
				if (MethodReferenceIsDelegate(methodReferences[i] as MethodReferenceExpression))
					return true;
			return false;
		}
		/// <summary>
		/// Gathers the references used by the last return's expression and asks
		/// ReferencesAreIncorrect whether they stop that expression from moving to the top of the
		/// scope as an initializer. No references means false.
		/// </summary>
		bool ExpressionContainsInvalidReferences(LanguageElement scope, Return lastReturn) {
			if (scope == null || lastReturn == null)
				return false;
			Expression expression = lastReturn.Expression;
			ArrayList references = NearestElementDetection.GetExpressionReferences(expression);
			if (references == null || references.Count == 0)
				return false;
			return ReferencesAreIncorrect(scope, lastReturn, references);
		}
		/// <summary>
		/// A scope without a last return is accepted, because InsertResultVariable then appends a
		/// closing return. Otherwise the last expression must contain no delegate calls and no
		/// references that block hoisting.
		/// </summary>
		bool IsValidExpression(LanguageElement scope, Return lastReturn) {
			if (scope == null)
				return false;
			if(lastReturn == null)
				return true;
			Expression lastExpression = lastReturn.Expression;
			if (lastReturn == null)
				return false;
			if (ExpressionContainsDelegateCalls(lastExpression))
				return false;
			if (ExpressionContainsInvalidReferences(scope, lastReturn))
				return false;
			return true;
		}
		/// <summary>
		/// Flow-break analysis of the scope's top-level nodes must report an existing break, and
		/// that break must be a return statement. Any other result disables the refactoring.
		/// </summary>
		bool IsValidFlowBreakAnalysis(LanguageElement scope) {
			if (scope == null)
				return false;
			FlowBreakElementType elementType;
			FlowBreakAnalysisResult result = FlowBreakAnalysis.Detect(scope.Nodes, out elementType);
			if (result != FlowBreakAnalysisResult.Exists)
				return false;
			if (elementType != FlowBreakElementType.ReturnStatement)
				return false;
			return true;
		}
		/// <summary>
		/// Available only with no selection and the caret in the return keyword area, from the
		/// statement start up to the expression. The caret sitting exactly on the expression's
		/// first character is excluded, so in "return x;" the caret must be before "x".
		/// </summary>
		bool IsValidSelection(Return active, TextViewSelection selection, SourcePoint caretPos) {
			if (active == null || selection == null)
				return false;
			if (selection.Exists)
				return false;
			Expression expression = active.Expression;
			if (expression == null)
				return false;
			SourcePoint exprStart = expression.Range.Start;
			SourceRange range = new SourceRange(active.Range.Start, exprStart);
			return range.Contains(caretPos) && !caretPos.Equals(exprStart);
		}
		/// <summary>
		/// True when the last return yields a plain reference whose local declaration is not a
		/// parameter. For example "return total;" with a local total gives true, while "return
		/// arg;" with a parameter arg gives false.
		/// </summary>
		bool IsAlreadyHasResultVariable(Return lastReturn) {
			if (lastReturn == null)
				return false;
			Expression expression = lastReturn.Expression;
			if (expression == null)
				return false;
			ElementReferenceExpression reference = expression as ElementReferenceExpression;
			if (reference == null)
				return false;
			LanguageElement declaration = SolriNex.Refactoring.FindLocalDeclaration(reference);
			if (declaration == null)
				return false;
			return !(declaration is Param);
		}
		/// <summary>
		/// For a logical or relational parent, picks the operand that is not node, matched by
		/// range, if that operand is an element reference. Any other parent gives null.
		/// </summary>
		ElementReferenceExpression GetVariableReference(LanguageElement parent, LanguageElement node) {
			if (parent == null || node == null)
				return null;
			if (parent is LogicalOperation) {
				LogicalOperation logicalOp = (LogicalOperation)parent;
				// When the left side is null or is node itself, the right side is taken instead.
				if (logicalOp.LeftSide != null && logicalOp.LeftSide.Range != node.Range)
					return logicalOp.LeftSide as ElementReferenceExpression;
				else
					return logicalOp.RightSide as ElementReferenceExpression;
			}
			else if (parent is RelationalOperation) {
				RelationalOperation relationalOp = (RelationalOperation)parent;
				if (relationalOp.LeftSide != null && relationalOp.LeftSide.Range != node.Range)
					return relationalOp.LeftSide as ElementReferenceExpression;
				else
					return relationalOp.RightSide as ElementReferenceExpression;
			}
			return null;
		}
		/// <summary>
		/// Walks the qualifier chain recursively and compares each link's text to the name. For
		/// "a.b.c" with name "a", the walk goes c, then b, then a, and matches at a.
		/// </summary>
		bool HasReferenceQualifier(IHasQualifier element, string referenceName) {
			if (element == null || referenceName == null)
				return false;
			if (element.ToString() == referenceName)
				return true;
			if (HasReferenceQualifier(element.Qualifier as IHasQualifier, referenceName))
				return true;
			return false;
		}
		/// <summary>
		/// Finds the variable compared against node, then checks whether any top-level element of
		/// the introduce scope is qualified by that name. For an assignment the left side's
		/// qualifier chain is checked.
		/// </summary>
		bool AssignmentsToVariableExist(Return active, LanguageElement node) {
			if (active == null || node == null)
				return false;
			LanguageElement parent = node.Parent;
			if (parent == null)
				return false;
			ElementReferenceExpression reference = GetVariableReference(parent, node);
			if (reference == null)
				return false;
			LanguageElement scope = GetInroduceResultScope(active);
			if (scope == null)
				return false;
			string name = reference.Name;
			for (int i = 0; i < scope.NodeCount; i++) {
				LanguageElement element = (LanguageElement)scope.Nodes[i];
				IHasQualifier hasQualifier = element as IHasQualifier;
				// An assignment is not itself IHasQualifier here, so its target is checked
				// instead.
				if (hasQualifier == null && element is Assignment)
					hasQualifier = ((Assignment)element).LeftSide as IHasQualifier;
				if (hasQualifier != null && HasReferenceQualifier(hasQualifier, name))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Recursive search of a node list. A Void-typed primitive counts only when the variable
		/// compared with it is assigned somewhere in the scope. Every other element is searched
		/// further down.
		/// </summary>
		bool NullCheckExistsInNodes(Return active, NodeList nodes) {
			if (active == null || nodes == null)
				return false;
			for (int i = 0; i < nodes.Count; i++) {
				LanguageElement element = (LanguageElement)nodes[i];
				if (element is PrimitiveExpression && ((PrimitiveExpression)element).PrimitiveType == PrimitiveType.Void && AssignmentsToVariableExist(active, element))
					return true;
				if (NullCheckExists(active, element))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Mutual recursion with NullCheckExistsInNodes visits both Nodes and DetailNodes, so
		/// nested sub-expressions of a condition are all reached.
		/// </summary>
		bool NullCheckExists(Return active, LanguageElement element) {
			if (active == null || element == null)
				return false;
			if (NullCheckExistsInNodes(active, element.Nodes))
				return true;
			if (NullCheckExistsInNodes(active, element.DetailNodes))
				return true;
			return false;
		}
		/// <summary>
		/// Only returns whose direct parent is an If are examined, and only that If's condition is
		/// searched.
		/// </summary>
		bool ParentIfHasNullChecks(Return active, Return ret) {
			if (ret == null)
				return false;
			If parentIf = ret.Parent as If;
			if (parentIf == null)
				return false;
			Expression expression = parentIf.Expression;
			return NullCheckExists(active, expression);
		}
		/// <summary>
		/// A single return guarded by such a check makes the whole set invalid.
		/// </summary>
		bool ValidReturnStatements(Return active, LanguageElementCollection returnStatements) {
			if (active == null || returnStatements == null)
				return false;
			foreach (Return ret in returnStatements)
				if (ParentIfHasNullChecks(active, ret))
					return false;
			return true;
		}
		/// <summary>
		/// Each check returns None at its first failure. The caret test runs first, and the scope
		/// must exist before flow analysis. Fewer than two returns leaves nothing to merge.
		/// </summary>
		RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
			if (ea == null)
				return RefactoringAvailability.None;
			Return active = ea.Element as Return;
			if (active == null)
				return RefactoringAvailability.None;
			if (!IsValidSelection(active, ea.TextView.Selection, ea.Caret))
				return RefactoringAvailability.None;
			LanguageElement scope = GetInroduceResultScope(active);
			if (scope == null)
				return RefactoringAvailability.None;
			if (!IsValidFlowBreakAnalysis(scope))
				return RefactoringAvailability.None;
			Return lastReturn = GetLastReturnStatement(scope);
			if (IsAlreadyHasResultVariable(lastReturn))
				return RefactoringAvailability.None;
			LanguageElementCollection returnStatements = SolriNex.Refactoring.FindAllReturnStatements(scope, true);
			if (returnStatements == null || returnStatements.Count < 2)
				return RefactoringAvailability.None;
			if (!ValidReturnStatements(active, returnStatements))
				return RefactoringAvailability.None;
			if (!IsValidExpression(scope, lastReturn))
				return RefactoringAvailability.None;
			return RefactoringAvailability.Available;
		}
		/// <summary>
		/// References are rejected for two reasons. The first is that one of them is assigned among
		/// the nodes between the scope's first node and the last return, so a value hoisted to the
		/// top would differ. The second is that one refers to a local that is not a parameter,
		/// which would not yet be declared at the top.
		/// </summary>
		bool ReferencesAreIncorrect(LanguageElement scope, Return lastReturn, ArrayList references) {
			if (scope == null || lastReturn == null || references == null)
				return false;
			// Relies on the scope having at least one top-level node.
			LanguageElement firstElt = (LanguageElement)scope.Nodes[0];
			ArrayList nodes = NearestElementDetection.GetNodesBetweenTarget(scope, firstElt, lastReturn);
			if (nodes != null && nodes.Count > 0)
				if (NearestElementDetection.AnalyzeElementReferencesAssign(nodes, references))
					return true;
			foreach (LanguageElement elt in references) {
				ILocalDeclaration localDecl = elt.GetDeclaration() as ILocalDeclaration;
				if (localDecl != null && !(localDecl is IParameterElement))
					return true;
			}
			return false;
		}
		#endregion
		#region Provider Realization
		#region Common
		/// <summary>
		/// The nearest enclosing anonymous method takes precedence over the method or property
		/// accessor, so only that lambda's body is rewritten.
		/// </summary>
		LanguageElement GetInroduceResultScope(Return active) {
			if (active == null)
				return null;
			LanguageElement scope = active.GetParent(LanguageElementType.AnonymousMethodExpression);
			if (scope != null)
				return scope;
			return active.GetParentMethodOrPropertyAccessor();
		}
		/// <summary>
		/// Scans backward for the last statement that is neither a return nor one that completes a
		/// previous statement. Empty is returned when none exists.
		/// </summary>
		SourcePoint GetLastStatementStartPoint(LanguageElement scope) {
			if (scope == null)
				return SourcePoint.Empty;
			for (int i = scope.NodeCount - 1; i >= 0; i--) {
				Statement statement = scope.Nodes[i] as Statement;
				if (statement != null && !statement.CompletesPrevious && !(statement is Return))
					return statement.Range.Start;
			}
			return SourcePoint.Empty;
		}
		/// <summary>
		/// The unique name is wrapped in Link markup; the preview strips those tags again with
		/// RemoveTextTags.
		/// </summary>
		string GetResultVariableName(LanguageElement scope) {
			string resultVariable = STR_Result;
			resultVariable = NameCollision.GetUniqueNameInsideScope(scope, resultVariable);
			return TextCommands.Link(resultVariable);
		}
		/// <summary>
		/// Uses the declared type of the method, or of the active property for an accessor. An
		/// anonymous method falls back to the inferred type of the last return expression, mapping
		/// built-in type names to their simple form. With no scope or no last return, the type is
		/// object.
		/// </summary>
		TypeReferenceExpression GetResultVariableType(LanguageElement scope, Return lastReturn) {
			if (scope == null)
				return SolriNex.Language.GetObjectTypeReferenceExpression();
			Member member = null;
			if (scope is Method)
				member = (Member)scope;
			if (scope is PropertyAccessor)
				member = SolriNex.Source.ActiveProperty;
			if (member != null)
				return member.MemberTypeReference;
			if (lastReturn != null) {
				Expression expression = lastReturn.Expression;
				string typeName = SolriNex.Refactoring.GetExpressionTypeName(expression);
				if (SolriNex.Language.IsBuiltInType(typeName))
					return new TypeReferenceExpression(SolriNex.Language.GetSimpleTypeName(typeName));
				else
					return new TypeReferenceExpression(typeName);
			}
			return SolriNex.Language.GetObjectTypeReferenceExpression();
		}
		/// <summary>
		/// The out name is the link-wrapped name; the declaration's own name also carries Caret and
		/// BlockAnchor commands. An initializer is used only when the last expression can be
		/// hoisted; otherwise a plain declaration is built.
		/// </summary>
		Variable GetResultVariable(LanguageElement scope, Return lastReturn, out string variableName) {
			variableName = string.Empty;
			if (scope == null)
				return null;
			string varName = GetResultVariableName(scope);
			TypeReferenceExpression varType = GetResultVariableType(scope, lastReturn);
			variableName = varName;
			varName = TextCommands.Caret + varName + TextCommands.BlockAnchor;
			Variable resultVariable;
			if (lastReturn != null && !ExpressionContainsInvalidReferences(scope, lastReturn)) {
				resultVariable = new InitializedVariable();
				((InitializedVariable)resultVariable).Expression = lastReturn.Expression;
			}
			else
				resultVariable = new Variable();
			resultVariable.Name = varName;
			resultVariable.MemberTypeReference = varType;
			return resultVariable;
		}
		/// <summary>
		/// Builds "name = expression" from a return. It is used only to render the assignment
		/// previews.
		/// </summary>
		Assignment GetVariableAssignment(Return node, string varName) {
			if (node == null || SolriNex.StrUtil.IsNullOrEmpty(varName))
				return null;
			return ElementBuilder.BuildAssignment(varName, node.Expression);
		}
		/// <summary>
		/// Anonymous methods are skipped so their own returns stay intact. Returns other than the
		/// last one, and not in _NewReturnStatements, become assignments; every other element is
		/// descended into.
		/// </summary>
		void ReplaceReturnStatementsInNodes(NodeList nodes, string varName, Return lastReturn) {
			if (nodes == null || nodes.Count == 0 || SolriNex.StrUtil.IsNullOrEmpty(varName))
				return;
			foreach (LanguageElement element in nodes) {
				if (element is AnonymousMethodExpression) continue;
				Return ret = element as Return;
				if((ret != null) && (ret != lastReturn) && !_NewReturnStatements.Contains(element))
					ReplaceReturnWithAssignment(ret, varName);
				else
					ReplaceReturnStatements(element, varName, lastReturn);
			}
		}
		void ReplaceReturnStatements(LanguageElement scope, string varName, Return lastReturn) {
			if (scope == null || SolriNex.StrUtil.IsNullOrEmpty(varName))
				return;
			ReplaceReturnStatementsInNodes(scope.Nodes, varName, lastReturn);
			ReplaceReturnStatementsInNodes(scope.DetailNodes, varName, lastReturn);
		}
		/// <summary>
		/// The variable always goes at index 0. When it was initialized from the last return, that
		/// return is replaced by "return name". If the original last return sat inside a Catch, a
		/// second return is also appended at the scope's end. In every other case the return is
		/// simply appended.
		/// </summary>
		void InsertResultVariable(LanguageElement scope, Return lastReturnClone, Return lastReturn, Variable resultVar, string varName) {
			if (scope == null || resultVar == null || SolriNex.StrUtil.IsNullOrEmpty(varName))
				return;
			scope.InsertNode(0, resultVar);
			Return ret = ElementBuilder.BuildReturn(varName);
			_NewReturnStatements.Add(ret);
			if (lastReturnClone != null && resultVar is InitializedVariable) {
				LanguageElement parent = lastReturnClone.Parent;
				parent.ReplaceNode(lastReturnClone, ret );
				if (lastReturn.Parent is Catch)
					scope.InsertNode(scope.NodeCount, ret);
			}
			else
				scope.InsertNode(scope.NodeCount, ret);
		}
		/// <summary>
		/// The start point is captured before deletion because the range becomes invalid afterward.
		/// The text is inserted as an expansion so that the caret, anchor and link commands
		/// embedded in it take effect.
		/// </summary>
		void ReplaceScopeMember(LanguageElement scope, string newScope) {
			if (scope == null || SolriNex.StrUtil.IsNullOrEmpty(newScope))
				return;
			SourcePoint pt = scope.Range.Start;
			TextDocument.DeleteText(scope.Range);
			SolriNex.TextExpansions.Insert(TextDocument, pt, newScope, false, true);
		}
		/// <summary>
		/// The variable is built before any rewriting because its initializer takes the last
		/// return's expression. The finally block empties the shared list even if generating code
		/// or editing text throws.
		/// </summary>
		void IntroduceResultVariable(LanguageElement scope, Return lastReturnClone, Return lastReturn) {
			if (scope == null) return;
			string varName;
			Variable resultVar = GetResultVariable(scope, lastReturnClone, out varName);
			_NewReturnStatements = new LanguageElementCollection();
			_LastStatementStart = GetLastStatementStartPoint(scope);
			try {
				ReplaceReturnStatements(scope, varName, lastReturnClone);
				InsertResultVariable(scope, lastReturnClone, lastReturn, resultVar, varName);
				string newScope = GenerateCode(scope);
				ReplaceScopeMember(scope, newScope);
			}
			finally {
				_NewReturnStatements.Clear();
			}
		}
		/// <summary>
		/// Walks top-level nodes backward, skipping comments and any statement that is not a
		/// return, and descends into try, catch and finally blocks. For a method ending in a try
		/// whose catch ends with "return b;", the catch is searched first and "return b;" is found.
		/// </summary>
		Return GetLastReturnStatement(LanguageElement scope) {
			if (scope == null) return null;
			for (int i = scope.NodeCount - 1; i >= 0; i--) {
				LanguageElement tempElement = (LanguageElement)scope.Nodes[i];
				Return ret = tempElement as Return;
				if (tempElement is Comment)
					continue;
				if (ret != null)
					return ret;
				if (tempElement is Try || tempElement is Catch || tempElement is Finally) {
					ret = GetLastReturnStatement(tempElement);
					if (ret != null)
						return ret;
				}
			}
			return null;
		}
		/// <summary>
		/// The clone keeps regions so the generated text retains them.
		/// </summary>
		LanguageElement CloneElement(LanguageElement element, bool injectRegions) {
			if (element == null)
				return null;
			ElementCloneOptions cloneOptions = new ElementCloneOptions();
			cloneOptions.CloneRegions = true;
			return element.Clone(cloneOptions ) as LanguageElement;
		}
		#endregion
		#region Active Provider
		/// <summary>
		/// The last return is found in the original scope, so InsertResultVariable can check its
		/// parent, and then found again in the clone. The clone is edited to produce new text,
		/// leaving the parsed original unchanged.
		/// </summary>
		void ApplyRefactoring(Return active) {
			if (active == null)
				return;
			LanguageElement scope = GetInroduceResultScope(active);
			if (scope == null)
				return;
			Return lastReturn = GetLastReturnStatement(scope);
			scope = CloneElement(scope, true);
			Return lastReturnClone = GetLastReturnStatement(scope);
			IntroduceResultVariable(scope, lastReturnClone, lastReturn);
		}
		#endregion
		#region Active Provider Support
		/// <summary>
		/// The trailing line terminator is dropped so that replacing the scope's range does not add
		/// a blank line.
		/// </summary>
		string GenerateCode(LanguageElement element) {
			string scope = SolriNex.Language.GenerateElement(element);
			return SolriNex.StrUtil.RemoveLastLineTerminator(scope);
		}
		#endregion
		#endregion
		#region Preview
		/// <summary>
		/// Guards against subscribing the paint handler twice across repeated PreparePreview calls.
		/// </summary>
		bool _HandlingEditorForegroundPaint;
		/// <summary>
		/// Returns other than the last one. They are struck through while painting and get
		/// assignment previews. A null value also stops the paint handler from drawing anything.
		/// </summary>
		LanguageElementCollection _ReturnStatements;
		/// <summary>
		/// Returns built by InsertResultVariable; ReplaceReturnStatementsInNodes leaves any element
		/// in this list unchanged.
		/// </summary>
		LanguageElementCollection _NewReturnStatements;
		Return _LastReturn;
		ArrayList _CodePreviews;
		SourcePoint _LastStatementStart;
		#endregion
		#region Properties
		/// <summary>
		/// Cached per availability check; InitializeFields clears both caches so the next access
		/// reads the active document and builder again.
		/// </summary>
		TextDocument _TextDocument;
		ElementBuilder _ElementBuilder;
		void InitializeFields() {
			_TextDocument = null;
			_ElementBuilder = null;
		}
		TextDocument TextDocument {
			get {
				if (_TextDocument == null)
					_TextDocument = SolriNex.Documents.ActiveTextDocument;
				return _TextDocument;
			}
		}
		ElementBuilder ElementBuilder {
			get {
				if (_ElementBuilder == null)
					_ElementBuilder = SolriNex.Language.GetActiveElementBuilder();
				return _ElementBuilder;
			}
		}
		#endregion
		#region Event Handlers
		/// <summary>
		/// Clearing the caches here stops a document or builder left over from an earlier check
		/// from being reused.
		/// </summary>
		void rpIntroduceResult_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
			InitializeFields();
			ea.Availability = GetAvailability(ea);
		}
		void rpIntroduceResult_Apply(object sender, ApplyRefactoringEventArgs ea) {
			ApplyRefactoring(ea.Element as Return);
		}
		/// <summary>
		/// Shows the declaration at the top of the scope's first node, with the caret, anchor and
		/// link markup stripped so that only plain code appears. The link tags are also removed
		/// from varName, so the later previews use the bare name.
		/// </summary>
		void CreateCodePreviewWindowForVariable(PrepareRefactoringPreviewEventArgs ea, LanguageElement scope, out string varName) {
			Variable variable = GetResultVariable(scope, _LastReturn, out varName);
			SolriNex.StrUtil.RemoveTextTags(ref varName, "«Link(", ")»");
			CodePreviewWindow preview = new CodePreviewWindow(ea.TextView, ((LanguageElement)scope.Nodes[0]).Range.Top, true);
			string newVariable = GenerateCode(variable);
			newVariable = newVariable.Replace(TextCommands.Caret, string.Empty);
			newVariable = newVariable.Replace(TextCommands.BlockAnchor, string.Empty);
			SolriNex.StrUtil.RemoveTextTags(ref newVariable, "«Link(", ")»");
			preview.AddCode(newVariable);
			preview.ShowPreview();
			_CodePreviews.Add(preview);
		}
		/// <summary>
		/// One preview window per earlier return, each showing the assignment that will replace it.
		/// </summary>
		void CreateCodePreviewWindowForAssignments(PrepareRefactoringPreviewEventArgs ea, string varName) {
			CodePreviewWindow preview;
			foreach (Return previewReturn in _ReturnStatements) {
				preview = new CodePreviewWindow(ea.TextView, previewReturn.Range.Top);
				Assignment newAssignment = GetVariableAssignment(previewReturn, varName);
				string newAssignStr = GenerateCode(newAssignment);
				preview.AddCode(newAssignStr);
				preview.ShowPreview();
				_CodePreviews.Add(preview);
			}
		}
		/// <summary>
		/// With a last return, the preview sits at that return. Without one, it sits at the body's
		/// closing block, or, when there is no block end, on the declaration's last line at its
		/// starting column.
		/// </summary>
		void CreateCodePreviewWindowForLastReturn(PrepareRefactoringPreviewEventArgs ea, string varName) {
			SourcePoint previewPoint = SourcePoint.Empty;
			if (_LastReturn == null) {
				DelimiterCapableBlock dcb = ea.MethodOrPropertyAccessor as DelimiterCapableBlock;
				if (dcb == null)
					return;
				SourceRange bodyEnd = dcb.BlockEnd;
				if (bodyEnd.IsEmpty) {
					SourceRange declRange = dcb.Range;
					previewPoint = new SourcePoint(declRange.End.Line, declRange.Start.Offset);
				}
				else
					previewPoint = bodyEnd.Start;
			}
			else {
				previewPoint = _LastReturn.Range.Top;
			}
			CodePreviewWindow preview = new CodePreviewWindow(ea.TextView, previewPoint, _LastReturn != null ? false : true);
			Return visibleReturn = ElementBuilder.BuildReturn(varName);
			string visibleReturnStr = GenerateCode(visibleReturn);
			preview.AddCode(visibleReturnStr);
			preview.ShowPreview();
			_CodePreviews.Add(preview);
		}
		/// <summary>
		/// The variable preview must come first because it produces the name the other previews
		/// use.
		/// </summary>
		void CreateCodePreviewWindows(PrepareRefactoringPreviewEventArgs ea, LanguageElement scope) {
			_CodePreviews = new ArrayList();
			string varName;
			CreateCodePreviewWindowForVariable(ea, scope, out varName);
			CreateCodePreviewWindowForAssignments(ea, varName);
			CreateCodePreviewWindowForLastReturn(ea, varName);
		}
		void HideCodePreviewWindows() {
			if (_CodePreviews == null) return;
			for (int i = 0; i < _CodePreviews.Count; i++) {
				CodePreviewWindow preview = _CodePreviews[i] as CodePreviewWindow;
				if (preview != null)
					preview.HidePreview();
			}
			_CodePreviews = null;
		}
		/// <summary>
		/// The final entry of the return collection is dropped and handled as the last return,
		/// which gets its own preview. The old preview areas are repainted before new windows are
		/// opened.
		/// </summary>
		void rpIntroduceResult_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
			LanguageElement scope = GetInroduceResultScope(ea.Element as Return);
			_ReturnStatements = SolriNex.Refactoring.FindAllReturnStatements(scope, true);
			if (_ReturnStatements == null || _ReturnStatements.Count < 1)
				return;
			_LastReturn = GetLastReturnStatement(scope);
			if (_LastReturn != null)
				_ReturnStatements.RemoveAt(_ReturnStatements.Count - 1);
			if (!_HandlingEditorForegroundPaint) {
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += EventNexus_EditorPaintForeground;
			}
			InvalidatePreviews(ea);
			CreateCodePreviewWindows(ea, scope);
		}
		/// <summary>
		/// The finally block clears the shared fields even if hiding fails, so the paint handler
		/// stops drawing stale markers.
		/// </summary>
		void rpIntroduceResult_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
			try {
				HideCodePreviewWindows();
				if (_HandlingEditorForegroundPaint) {
					_HandlingEditorForegroundPaint = false;
					EventNexus.EditorPaintForeground -= EventNexus_EditorPaintForeground;
				}
				InvalidatePreviews(ea);
			}
			finally {
				_ReturnStatements = null;
				_LastReturn = null;
			}
		}
		/// <summary>
		/// Each return's rectangle is widened by two space widths and one line height so that the
		/// insert and strike-through marks drawn around it are repainted too.
		/// </summary>
		void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
			if (_ReturnStatements == null)
				return;
			int width = ea.TextView.SpaceWidth * 2;
			int height = ea.TextView.LineHeight;
			foreach (Return ret in _ReturnStatements) {
				Rectangle retBounds = ea.TextView.GetRectangleFromLanguageElement(ret);
				retBounds.Inflate(width, height);
				ea.TextView.Invalidate(retBounds);
			}
			if (_LastReturn != null) {
				Rectangle retBounds = ea.TextView.GetRectangleFromLanguageElement(_LastReturn);
				retBounds.Inflate(width, height);
				ea.TextView.Invalidate(retBounds);
			}
		}
		/// <summary>
		/// For every affected return, draws an insert marker at its top and strikes through its
		/// full range. Both painters are disposed after each paint.
		/// </summary>
		void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
			if (_ReturnStatements == null)
				return;
			using (InsertSymbol highlighter = new InsertSymbol()) {
				using (StrikeThrough strikeThrough = new StrikeThrough()) {
					highlighter.TextView = ea.TextView;
					highlighter.FillColor = RefactorColors.InsertSymbol;
					strikeThrough.TextView = ea.TextView;
					strikeThrough.FillColor = RefactorColors.StrikeThrough;
					foreach (Return ret in _ReturnStatements) {
						highlighter.Point = ret.Range.Top;
						highlighter.Paint(ea.Graphics);
						strikeThrough.Range = ret.Range;
						strikeThrough.Paint(ea.Graphics);
					}
					if (_LastReturn != null) {
						highlighter.Point = _LastReturn.Range.Top;
						highlighter.Paint(ea.Graphics);
						strikeThrough.Range = _LastReturn.Range;
						strikeThrough.Paint(ea.Graphics);
					}
				}
			}
		}
		#endregion
	}
}
