/*
 * Offers an editor refactoring for a method that returns a local variable: each assignment to that
 * variable becomes a return of the assigned value, and the variable's declaration and the original
 * return are then inlined or removed. The availability handler finds the return for the caret,
 * checks the selection and runs a chain of checks that fills the shared fields _ActiveReturn,
 * _AssignmentsList and _DeclarationOperation. The preview handlers read those fields to draw an
 * arrow, code preview windows and strike-through marks through a foreground paint handler, and the
 * hide handler takes them down again. The apply handler looks up the return and declaration again
 * and binds deletion ranges to the document. It then rewrites the assignments, inlines or removes
 * the declaration and return as _DeclarationOperation says, and formats the member, so it relies
 * on an earlier availability check having set that field for the same code.
 */
using System;
using System.Collections;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
using DevExpress.SolriNex.UserControls;
using DevExpress.Refactor.Core;

namespace Refactor_InlineResult
{
	public partial class InlineResultPlugIn : StandardPlugIn
	{
		#region Designer generated code
		/// <summary>
		/// Provider whose availability, setup, preview, teardown and apply events are all wired to
		/// handlers in InitializeComponent; its designer strings are later overwritten by
		/// LoadUserInterfaceText.
		/// </summary>
		private RefactoringProvider rpInlineResult;
		/// <summary>
		/// Hint component configured in InitializeComponent; only its text and feature are set
		/// afterwards, and nothing here shows it.
		/// </summary>
		private ActionHint actInlineResult;
		/// <summary>
		/// Container created first in InitializeComponent and passed to both components, so they
		/// are registered with it.
		/// </summary>
		private System.ComponentModel.IContainer components;

		//--------------------------------------------------------------------
		public InlineResultPlugIn()
		{
			// This call is required by the DevExpress.SolriNex.PlugInCore Component Designer.
			InitializeComponent();
			// Must run after InitializeComponent, because both fields it writes are still null
			// until that call creates them, and the text it sets replaces the designer text.
			LoadUserInterfaceText();
		}

		//--------------------------------------------------------------------
		public void LoadUserInterfaceText()
		{
			// The name and description come from shared UI text resources, so the provider and the
			// hint show the same display name.
			rpInlineResult.Description = DevExpress.Refactor.Core.UI.InlineResult.Description;
			rpInlineResult.DisplayName = DevExpress.Refactor.Core.UI.InlineResult.Name;
			actInlineResult.Feature = DevExpress.Refactor.Core.SharedText.Refactoring;
			actInlineResult.Text = DevExpress.Refactor.Core.UI.InlineResult.Name;
		}

		//--------------------------------------------------------------------
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}

		//--------------------------------------------------------------------
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}

		//--------------------------------------------------------------------
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.rpInlineResult = new RefactoringProvider(this.components);
			this.actInlineResult = new ActionHint(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpInlineResult)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actInlineResult)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpInlineResult
			// 
			this.rpInlineResult.ActionHintText = "";
			this.rpInlineResult.AutoActivate = true;
			this.rpInlineResult.AutoUndo = true;
			this.rpInlineResult.Description = "$Temp assignments immediately before the return statement are replaced with a ret" +
    "urn statement that returns the value on the right side of the assignment stateme" +
    "nt.";
			this.rpInlineResult.ProviderName = "Inline Result";
			this.rpInlineResult.Register = true;
			this.rpInlineResult.CheckAvailability += new CheckAvailabilityEventHandler(this.rpInlineResult_CheckAvailability);
			this.rpInlineResult.SetUp += new SetUpRefactoringEventHandler(this.rpInlineResult_SetUp);
			this.rpInlineResult.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpInlineResult_ShowPreview);
			this.rpInlineResult.HidePreview += new HideRefactoringPreviewEventHandler(this.rpInlineResult_HidePreview);
			this.rpInlineResult.TearDown += new TearDownRefactoringEventHandler(this.rpInlineResult_TearDown);
			this.rpInlineResult.Apply += new ApplyRefactoringEventHandler(this.rpInlineResult_Apply);
			// 
			// actInlineResult
			// 
			this.actInlineResult.Color = System.Drawing.Color.Red;
			this.actInlineResult.Feature = null;
			this.actInlineResult.OptionsPath = null;
			this.actInlineResult.ResetDisplayCountOnStartup = false;
			this.actInlineResult.Text = "$Inline Result";
			((System.ComponentModel.ISupportInitialize)(this.rpInlineResult)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actInlineResult)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

		//------------------------------------------------------------------------------------------------------------
		#region Inline Result Refactoring
		//------------------------------------------------------------------------------------------------------------
		private SourceRange _FirstAssignmentRange;

		/// <summary>
		/// Decides what happens to the declaration and the active return: None leaves both, Inline
		/// puts the initializer into the return, InlineDelete does that and removes the
		/// declaration, and Delete removes declaration and return outright; InitializeFields does
		/// not reset it, CheckAvailability sets it to None before analysis, and several helpers
		/// below change it as a side effect.
		/// </summary>
		private DeclarationOperation _DeclarationOperation;
		/// <summary>
		/// Set only when IsPossibleToInlineResult succeeds; every preview and paint handler returns
		/// early while it is null.
		/// </summary>
		private Return _ActiveReturn;
		/// <summary>
		/// Assignments of the returned variable found by the availability check; preview,
		/// invalidation and painting iterate it and cast its entries to Assignment.
		/// </summary>
		private ArrayList _AssignmentsList;
		/// <summary>
		/// Other returns of the same variable, filled while preview windows are built and cleared
		/// in the hide handler after the final invalidation.
		/// </summary>
		private ArrayList _ReturnResultStatements;
		/// <summary>
		/// Keeps the foreground paint handler subscribed at most once across repeated preview
		/// requests.
		/// </summary>
		private bool _HandlingEditorForegroundPaint;
		/// <summary>
		/// Arrow drawn during preview when the declaration is inlined; hidden and cleared by the
		/// hide handler.
		/// </summary>
		private Arrow90 _Arrow90;
		/// <summary>
		/// Range computed in the apply handler before any edit and bound to the document, so it
		/// still covers the declaration after earlier edits shift the text.
		/// </summary>
		private SourceRange _DeclarationDeletionRange;
		/// <summary>
		/// Range of the active return, widened to the whole line when it stands alone on that line;
		/// bound like the declaration range.
		/// </summary>
		private SourceRange _ReturnDeletionRange;
		/// <summary>
		/// Range of the returned expression only, so its text can be replaced with the inlined
		/// value.
		/// </summary>
		private SourceRange _ReturnExpressionRange;
		/// <summary>
		/// Preview windows opened for the current preview; hidden and set to null in
		/// HideCodePreviewWindows.
		/// </summary>
		private ArrayList _CodePreviews;
		/// <summary>
		/// Lazy cache behind the ElementBuilder property, cleared by InitializeFields.
		/// </summary>
		private ElementBuilder _ElementBuilder;
		/// <summary>
		/// Lazy cache behind the TextDocument property, cleared by InitializeFields.
		/// </summary>
		private TextDocument _TextDocument;
		/// <summary>
		/// Right-hand side text of a first assignment that was cut out of an uninitialized
		/// declaration, for example the 5 in int x; x = 5; it is later put into the return in place
		/// of the variable.
		/// </summary>
		private string _AssignmentExpression;


		/// <summary>
		/// Collects the scope nodes except the active return, the declaration and the first assignment of an uninitialized variable
		/// </summary>
		private ArrayList GetNodesBeforeReturn(LanguageElement scope, LanguageElement activeReturn, LanguageElement declaration, ArrayList assignments)
		{
			// Missing inputs yield an empty list rather than null, so callers can pass the result
			// straight to analysis.
			ArrayList nodesBeforeReturn = new ArrayList();

			if (scope == null || activeReturn == null || declaration == null || assignments == null)
				return nodesBeforeReturn;

			// Null when there are no assignments, which disables the first-assignment skip below.
			Assignment firstAssignment = assignments.Count > 0 ? assignments[0] as Assignment
				: null;

			// Only the direct children of the scope are examined; statements nested in blocks stay
			// inside their parent node, and nodes after the return are collected too.
			for (int i = 0; i < scope.NodeCount; i++)
			{
				LanguageElement nodeElement = scope.Nodes[i] as LanguageElement;

				if (nodeElement == null)
					continue;

				// Elements are matched by range equality, not by reference.
				if (nodeElement.Range == activeReturn.Range || nodeElement.Range == declaration.Range)
					continue;

				// For int x; x = 5; return x; the first assignment acts as the initialization and
				// is skipped; for an initialized variable every assignment stays in the list.
				if (firstAssignment != null && nodeElement.Range == firstAssignment.Range && !(declaration is InitializedVariable))
					continue;

				nodesBeforeReturn.Add(nodeElement);
			}
			return nodesBeforeReturn;
		}

		/// <summary>
		/// Keeps clones of the nodes that are neither an assignment of the variable nor a return
		/// statement of the variable, nor related to them through Parents, so a later scan can look
		/// for remaining uses of the name.
		/// </summary>
		private ArrayList GetFilteredNodes(ArrayList nodes, ArrayList assignments, ArrayList returnStatements)
		{
			// Empty result for empty or missing input; the caller then keeps the declaration
			// operation unchanged.
			ArrayList nodesBeforeReturn = new ArrayList();

			if (nodes == null || nodes.Count == 0 || assignments == null || returnStatements == null)
				return nodesBeforeReturn;

			for (int i = 0; i < nodes.Count; i++)
			{
				LanguageElement nodeElement = nodes[i] as LanguageElement;

				if (nodeElement == null)
					continue;

				bool nodeInReturnStatement = false;
				bool parentInAssignments = false;

				// A node is marked as belonging to an assignment when Parents holds for it or when
				// it occupies the same range.
				for (int j = 0; j < assignments.Count; j++)
				{
					LanguageElement assignment = assignments[j] as LanguageElement;
					if (assignment == null)
						continue;

					if (nodeElement.Parents(assignment) || nodeElement.Range == assignment.Range)
					{
						parentInAssignments = true;
						break;
					}
				}

				for (int j = 0; j < returnStatements.Count; j++)
				{
					// Direct cast, so this list must hold only Return elements.
					Return returnStatement = (Return)returnStatements[j];
					if (nodeElement.Parents(returnStatement) || nodeElement.Range == returnStatement.Range)
					{
						nodeInReturnStatement = true;
						break;
					}
				}

				// A match with a return drops the node whatever the assignment check found.
				if (nodeInReturnStatement)
					continue;

				// Clones are added, so the caller's node list is not handed on to the reference
				// analysis.
				if (!parentInAssignments)
					nodesBeforeReturn.Add(nodeElement.Clone());
			}
			return nodesBeforeReturn;
		}

		//--------------------------------------------------------------------
		private bool AreExpressionReferencesChangedInNodes(ArrayList nodes, Expression expression, string mainReferenceName)
		{
			// Returns true, and so blocks inlining, when some other name read by the initializer
			// shows up among the nodes with a result that can change what the initializer
			// evaluates to, for example int r = a; a = 3; return r; where moving a into the return
			// would read the new value.
			if (nodes == null || expression == null)
				return false;

			// Every reference inside the initializer is collected; only element references are
			// checked by name.
			ArrayList references = NearestElementDetection.GetExpressionReferences(expression);

			if (references == null)
				return false;

			for (int i = 0; i < references.Count; i++)
			{
				ElementReferenceExpression isExpression = references[i] as ElementReferenceExpression;

				if (isExpression == null)
					continue;

				string referenceName = isExpression.Name;

				// The returned variable's own name is skipped because IsValidAnalysisResult judges
				// its uses separately.
				if (referenceName == mainReferenceName)
					continue;

				// Each name is analyzed on its own over the same nodes; the first name with a
				// matching result ends the loop.
				AssignmentAnalysisResult analysisResult = AssignmentAnalysis.Detect(nodes, referenceName);

				// NoReferenceExist, NoAssignmentExist and any other result let the loop continue.
				if (analysisResult == AssignmentAnalysisResult.ReferenceExistBeforeAssignment
					|| analysisResult == AssignmentAnalysisResult.ReferenceExistAfterAssignment
					|| analysisResult == AssignmentAnalysisResult.OnlyReferenceExist
					|| analysisResult == AssignmentAnalysisResult.MultipleExpressions)
					return true;
			}
			return false;
		}

		private bool IsValidSelection(RefactoringContext context, ElementReferenceExpression reference)
		{
			// Overload used when the caret element is the returned variable reference itself.
			if (context == null || reference == null)
				return false;

			// Activates only if cursor mapped on this exact element 
			if (context.Selection.Exists)
				return context.Selection.LogicalRange == reference.Range;

			// Toggling option, if no selection exists
			return reference.Range.Contains(context.Caret.SourcePoint);
		}

		/// <summary>
		/// Accepts only a caret and selection on the return keyword part, which runs from the start
		/// of the return up to the start of its expression; in return result; that is the text
		/// before result.
		/// </summary>
		private bool IsValidSelection(RefactoringContext context, Return activeReturn)
		{
			if (context == null || activeReturn == null || activeReturn.Expression == null)
				return false;

			// Check if selection match Return keyword of Return statement
			SourceRange returnRange = new SourceRange(activeReturn.Range.Start, activeReturn.Expression.Range.Start);
			// The selection is compared in logical coordinates, and the caret position separately.
			SourceRange selectionRange = context.Selection.Range.LogicalRange;
			SourcePoint selectionPoint = context.Caret.SourcePoint;

			// A caret exactly at the start of the expression lies on the boundary and is rejected
			// here.
			if (returnRange.End == selectionPoint)
				return false;

			if (!returnRange.Contains(selectionPoint))
				return false;

			// A selection reaching before the return or past the keyword part fails even when the
			// caret is inside it.
			if (selectionRange.Start < returnRange.Start || selectionRange.End > returnRange.End)
				return false;

			return true;
		}

		/// <summary>
		/// Only the caret matters here: it must lie inside the variable's name, not in its type or
		/// initializer.
		/// </summary>
		private bool IsValidSelection(RefactoringContext context, Variable variable)
		{
			if (context == null || variable == null)
				return false;

			if (!variable.NameRange.Contains(context.Caret.SourcePoint))
				return false;

			return true;
		}

		/// <summary>
		/// Chooses the selection rule by the kind of element under the caret: return, variable
		/// reference, variable, or the variable found by GetActiveVariable; any other element makes
		/// the refactoring unavailable.
		/// </summary>
		private bool IsValidSelection(RefactoringContext context, Return activeReturn, LanguageElement activeElement)
		{
			if (context == null || activeReturn == null || activeElement == null)
				return false;

			if (activeElement is Return)
				return IsValidSelection(context, activeReturn);

			if (activeElement is ElementReferenceExpression)
				return IsValidSelection(context, (ElementReferenceExpression)activeElement);

			if (activeElement is Variable)
				return IsValidSelection(context, (Variable)activeElement);

			Variable variable = GetActiveVariable(activeElement);
			if (variable != null)
				return IsValidSelection(context, variable);

			return false;
		}

		/// <summary>
		/// Looks for a break among the siblings of the assignment in the same block; a loop
		/// assignment followed by a break can become a return, because the return exits the loop as
		/// the break did.
		/// </summary>
		private bool IsBreakAfterAssignment(LanguageElement assignment, LanguageElement activeReturn)
		{
			if (assignment == null || activeReturn == null)
				return false;

			// The assignment's start is compared, so any break that starts after the assignment
			// begins counts, not only the statement right after it.
			SourcePoint afterAssignmentPoint = assignment.Range.Start;
			LanguageElement scope = assignment.Parent;

			for (int i = 0; i < scope.NodeCount; i++)
			{
				LanguageElement nodeElement = (LanguageElement)scope.Nodes[i];

				if (nodeElement == null)
					continue;

				// Only direct siblings are checked; a break nested in a deeper block does not
				// count.
				if (nodeElement is Break)
					if (afterAssignmentPoint < nodeElement.Range.Start)
					{
						// Side effect: for an initialized declaration the operation becomes
						// InlineDelete as soon as a qualifying break is found.
						LanguageElement expressionDeclaration = GetExpressionDeclaration(activeReturn as Return);
						if (expressionDeclaration != null && expressionDeclaration is InitializedVariable)
							_DeclarationOperation = DeclarationOperation.InlineDelete;
						return true;
					}
			}
			return false;
		}

		/// <summary>
		/// A variable passed as an out argument is written by the call without an assignment
		/// statement that could become a return, so such variables are rejected.
		/// </summary>
		private bool IsPassesAsAnOutParameter(LanguageElement scope, LanguageElement declaration)
		{
			if (scope == null || declaration == null)
				return false;

			ReferenceSearcher referenceSearch = new ReferenceSearcher();
			// References are looked up by declaration across the whole method or accessor scope.
			LanguageElementCollection references = referenceSearch.FindReferences(scope, declaration);

			if (references == null || references.Count == 0)
				return false;

			foreach (LanguageElement element in references)
			{
				// Only a reference directly wrapped in an out direction expression counts; ref
				// arguments pass.
				ArgumentDirectionExpression argumentDirection = element.Parent as ArgumentDirectionExpression;

				if (argumentDirection != null && argumentDirection.Direction == ArgumentDirection.Out)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true when every assignment inside a loop can leave it through a return: either
		/// it sits directly in a case of a switch, or a break follows it in the same block;
		/// assignments outside loops always pass, and an empty list gives true.
		/// </summary>
		private bool IsPossibleToInlineInsideLoops(LanguageElement active, ArrayList assignments)
		{
			if (active == null || assignments == null)
				return false;

			for (int i = 0; i < assignments.Count; i++)
			{
				LanguageElement assignment = assignments[i] as Assignment;
				if (assignment == null)
					continue;

				// ParentLoop also reports a switch, which is why switch cases are handled on the
				// next check.
				LanguageElement isLoop = assignment.ParentLoop;
				if (isLoop == null)
					continue;

				// Inside a case the break leaves the switch, so replacing the assignment with a
				// return keeps the exit.
				if (isLoop is Switch && assignment.Parent is Case)
					continue;

				// For while (a) { x = 1; break; } this passes; without the break the loop would
				// run on and could assign again, so the whole check fails.
				if (IsBreakAfterAssignment(assignment, active))
					continue;
				else
					return false;
			}
			return true;
		}

		/// <summary>
		/// Maps the analysis of the returned name over the remaining nodes to a yes or no and sets
		/// _DeclarationOperation for each accepted case; every accepted path ends with the loop
		/// check.
		/// </summary>
		private bool IsValidAnalysisResult(AssignmentAnalysisResult analysisResult, LanguageElement activeReturn, LanguageElement declaration, ArrayList assignments, ArrayList nodes, string referenceName)
		{
			if (activeReturn == null || declaration == null || assignments == null || nodes == null)
				return false;

			// NoReferenceExist means the variable is not read elsewhere among the nodes.
			if (analysisResult == AssignmentAnalysisResult.NoReferenceExist && declaration is Variable)
			{
				if (declaration is InitializedVariable)
				{
					// For an initialized variable the initializer can be moved into the return and
					// the declaration removed.
					_DeclarationOperation = DeclarationOperation.InlineDelete;

					if (assignments.Count == 1)
					{
						LanguageElement previousSibling = activeReturn.PreviousCodeSibling;
						LanguageElement assignment = assignments[0] as Assignment;

						if (previousSibling.Range == assignment.Range)
							_DeclarationOperation = DeclarationOperation.InlineDelete;
					}
				}
				else
				{
					// For an uninitialized variable InlineDelete is the default, then the
					// statement just before the return among the method's direct nodes decides.
					_DeclarationOperation = DeclarationOperation.InlineDelete;

					LanguageElement methodOrAccessorDeclaration = activeReturn.GetParentMethodOrAccessor();
					if (methodOrAccessorDeclaration != null)
					{
						ArrayList flowBreakExpressionsCollection = new ArrayList();
						// When the return is not a direct child of the method, IndexOf gives -1
						// and the default stays; index 0 means nothing precedes the return.
						int indexInParent = methodOrAccessorDeclaration.Nodes.IndexOf(activeReturn);
						if (indexInParent > 0)
						{
							flowBreakExpressionsCollection.Add(methodOrAccessorDeclaration.Nodes[indexInParent - 1]);
							FlowBreakElementType isBreakType;
							// Only the single preceding statement is passed to the flow-break
							// analysis.
							FlowBreakAnalysisResult flowBreakResult = FlowBreakAnalysis.Detect(flowBreakExpressionsCollection, out isBreakType);

							// With no flow break before the return, the declaration and the return
							// are removed outright.
							if (flowBreakResult == FlowBreakAnalysisResult.NoFlowBreakExist)
								_DeclarationOperation = DeclarationOperation.Delete;
							else if (flowBreakResult == FlowBreakAnalysisResult.FlowBreakExist)
							{
								// For int x; x = 5; with the assignment in the declaration's block
								// the variable counts as initialized, so the default stays and
								// only the loop check decides; otherwise the operation becomes
								// Delete.
								if (!VariableHasInitialization(declaration, assignments))
									_DeclarationOperation = DeclarationOperation.Delete;
								else
									return IsPossibleToInlineInsideLoops(activeReturn, assignments);
							}
						}
					}
				}
				return IsPossibleToInlineInsideLoops(activeReturn, assignments);
			}
			else if (analysisResult == AssignmentAnalysisResult.MultipleExpressions)
			{
				// Multiple expressions mean the declaration and the return are removed.
				_DeclarationOperation = DeclarationOperation.Delete;
				return IsPossibleToInlineInsideLoops(activeReturn, assignments);
			}
			else if (analysisResult == AssignmentAnalysisResult.DependentOnScopeBreaked)
			{
				// Removes the first node and analyzes again; each recursion shortens the list by
				// one, so it ends at the empty-list check here or at the next one.
				if (nodes.Count < 1)
					return false;

				_DeclarationOperation = DeclarationOperation.None;
				// This mutates the list passed in, which is why the caller analyzes a copy for
				// later steps.
				nodes.RemoveAt(0);
				analysisResult = AssignmentAnalysis.Detect(nodes, referenceName);

				// Nothing left to analyze and no assignment found means inlining is refused.
				if (analysisResult == AssignmentAnalysisResult.NoAssignmentExist && nodes.Count == 0)
					return false;

				return IsValidAnalysisResult(analysisResult, activeReturn, declaration, assignments, nodes, referenceName);
			}
			else if (analysisResult == AssignmentAnalysisResult.NoAssignmentExist && declaration is InitializedVariable)
			{
				_DeclarationOperation = DeclarationOperation.InlineDelete;
				return IsPossibleToInlineInsideLoops(activeReturn, assignments);
			}
			// Any other analysis result, or a Variable check that fails, makes the refactoring
			// unavailable.
			return false;
		}

		/// <summary>
		/// Decides whether an initializer may be moved into the return: it rejects a missing
		/// initializer, a chained assignment such as int x = y = 3, array initializers in C++, and
		/// a plain reference whose variable is read or written later in the scope.
		/// </summary>
		private bool IsValidExpression(LanguageElement scope, InitializedVariable declaration)
		{
			if (scope == null || declaration == null)
				return false;

			Expression initilizationExpression = declaration.Expression;

			if (initilizationExpression == null)
				return false;

			if (initilizationExpression is AssignmentExpression)
				return false;

			if (SolriNex.Language.IsCPlusPlus && initilizationExpression is ArrayInitializerExpression)
				return false;

			if (initilizationExpression is ElementReferenceExpression)
			{
				// Scans the nodes from the declaration to the last node of the scope, which exists
				// because the declaration is one of them.
				ArrayList scopeNodesBeforeReturn = NearestElementDetection.GetNodesBetweenTarget(scope, declaration, scope.Nodes[scope.NodeCount - 1]);
				// For int r = count; count++; return r; a later use of count would let the inlined
				// return read a changed value.
				AssignmentAnalysisResult analysisResult = AssignmentAnalysis.Detect(scopeNodesBeforeReturn, initilizationExpression.Name);

				switch (analysisResult)
				{
					case AssignmentAnalysisResult.OnlyReferenceExist: return false;
					case AssignmentAnalysisResult.MultipleExpressions: return false;
					case AssignmentAnalysisResult.ReferenceExistBeforeAssignment: return false;
					case AssignmentAnalysisResult.ReferenceExistAfterAssignment: return false;
					default: break;
				}
			}

			return true;
		}

		/// <summary>
		/// Despite the name this returns nothing: if the variable is still used outside its
		/// assignments and returns, Delete falls back to None and InlineDelete falls back to
		/// Inline, so the declaration stays in the code.
		/// </summary>
		private void IsDeclarationCanBeDeleted(Return activeReturn, ArrayList nodes, ArrayList assignments, string referenceName)
		{
			if (activeReturn == null || nodes == null || assignments == null || referenceName == string.Empty)
				return;

			// Returns of the variable other than the active one are excluded from the scan along
			// with the assignments.
			ArrayList returnStatements = GetVariableReturnStatements(activeReturn, new ArrayList());
			ArrayList scopeNodesBeforeReturn = GetFilteredNodes(nodes, assignments, returnStatements);
			if (scopeNodesBeforeReturn == null || scopeNodesBeforeReturn.Count == 0)
				return;

			// Only a remaining use changes the operation; Inline and None are never changed here.
			if (NearestElementDetection.AnalyzeElementReferenceUse(scopeNodesBeforeReturn, referenceName))
				if (_DeclarationOperation == DeclarationOperation.Delete)
				{
					_DeclarationOperation = DeclarationOperation.None;
					return;
				}
				else if (_DeclarationOperation == DeclarationOperation.InlineDelete)
					_DeclarationOperation = DeclarationOperation.Inline;
		}

		/// <summary>
		/// Finds the last statement of the assignment's block that is not a comment, break or
		/// return; for if (a) { x = 1; break; } this is the assignment itself.
		/// </summary>
		private LanguageElement GetLastValidNode(Assignment assignment)
		{
			if (assignment == null)
				return null;

			// The block is the parent of the statement that contains the assignment.
			LanguageElement scope = assignment.GetParentingStatementParent();
			if (scope == null || scope.NodeCount == 0)
				return null;

			for (int i = scope.NodeCount - 1; i >= 0; i--)
			{
				LanguageElement element = scope.Nodes[i] as LanguageElement;
				if (element == null)
					continue;
				else if (element is Comment || element is Break || element is Return)
					continue;
				// The first qualifying node from the end is returned; null means the block holds
				// only skipped kinds of nodes.
				return element;
			}
			return null;
		}

		/// <summary>
		/// Requires each assignment to be the last meaningful statement of its block, so turning it
		/// into a return skips no code; if (a) { x = 1; Log(); } fails because Log follows.
		/// </summary>
		private bool AreValidAssignmentsLocations(LanguageElement declaration, ArrayList assignments)
		{
			if (declaration == null || assignments == null)
				return false;

			for (int i = 0; i < assignments.Count; i++)
			{
				Assignment assignment = assignments[i] as Assignment;

				if (assignment == null)
					continue;

				// The first assignment of an uninitialized variable is exempt, since it is cut out
				// rather than turned into a return.
				if (declaration is Variable)
					if (!(declaration is InitializedVariable) && i == 0)
						continue;

				LanguageElement lastValidNode = GetLastValidNode(assignment);
				// A block with no qualifying node does not reject the assignment.
				if (lastValidNode != null)
				{
					if (lastValidNode.Range != assignment.Range)
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Runs the checks from cheapest to most detailed and stops at the first failure; only on
		/// success does it store the active return and the assignments for preview and rendering.
		/// </summary>
		private bool IsPossibleToInlineResult(Return activeReturn, Expression expression)
		{
			if (activeReturn == null || expression == null)
				return false;

			// Returns outside a method or accessor are not handled.
			LanguageElement activeScope = activeReturn.GetParentMethodOrAccessor();
			if (activeScope == null)
				return false;

			// Only a variable with a local declaration qualifies.
			LanguageElement declaration = GetExpressionDeclaration(expression);
			if (declaration == null)
				return false;

			if (declaration is InitializedVariable)
				if (!IsValidExpression(activeScope, (InitializedVariable)declaration))
					return false;

			// Assignments are collected for the returned expression; a null result ends the check,
			// an empty one continues.
			ArrayList assignments = GetVariableAssignments(activeReturn);
			if (assignments == null)
				return false;

			if (!AreValidAssignmentsLocations(declaration, assignments))
				return false;

			if (IsPassesAsAnOutParameter(activeScope, declaration))
				return false;

			string expressionReferenceName = expression.Name;

			// The nodes exclude the active return, the declaration and, for uninitialized
			// variables, the first assignment.
			ArrayList nodes = GetNodesBeforeReturn(activeScope, activeReturn, declaration, assignments);
			InitializedVariable isInitializedVariable = declaration as InitializedVariable;

			if (isInitializedVariable != null)
				if (AreExpressionReferencesChangedInNodes(nodes, isInitializedVariable.Expression, expressionReferenceName))
					return false;

			AssignmentAnalysisResult analysisResult = AssignmentAnalysis.Detect(nodes, expressionReferenceName);
			// Copy taken before IsValidAnalysisResult, because that method may remove nodes from
			// the list it receives.
			ArrayList filteredNodes = new ArrayList(nodes);

			bool isValidAnalysisResult = IsValidAnalysisResult(analysisResult, activeReturn, declaration, assignments, nodes, expressionReferenceName);
			if (isValidAnalysisResult)
			{
				_ActiveReturn = activeReturn;
				_AssignmentsList = assignments;

				// Runs after success and may only weaken the declaration operation, never turn
				// success into failure.
				IsDeclarationCanBeDeleted(activeReturn, filteredNodes, assignments, expressionReferenceName);
				return true;
			}
			return false;
		}

		/// <summary>
		/// True when the variable has an initializer, or when its first assignment sits in the same
		/// block as the declaration, as in int x; x = 5; an assignment inside a nested block does
		/// not count.
		/// </summary>
		private bool VariableHasInitialization(LanguageElement declaration, ArrayList assignments)
		{
			if (declaration == null || assignments == null)
				return false;

			if (declaration is InitializedVariable)
				return true;

			if (assignments.Count == 0)
				return false;

			LanguageElement firstAssignment = assignments[0] as LanguageElement;
			return firstAssignment.Parent == declaration.Parent;
		}

		/// <summary>
		/// Availability needs a return of a single variable reference, a valid selection, and a
		/// successful inlining analysis.
		/// </summary>
		private RefactoringAvailability CheckAvailability(RefactoringContext context)
		{
			if (context == null)
				return RefactoringAvailability.None;

			LanguageElement activeElement = context.Element;
			if (activeElement == null)
				return RefactoringAvailability.None;

			Return activeReturn = GetActiveReturn(activeElement);
			if (activeReturn == null)
				return RefactoringAvailability.None;

			Expression activeExpression = activeReturn.Expression;
			// return x; qualifies, while return x + 1; or return; does not.
			if (activeExpression == null || (!(activeExpression is ElementReferenceExpression)))
				return RefactoringAvailability.None;

			if (!IsValidSelection(context, activeReturn, activeElement))
				return RefactoringAvailability.None;

			// Reset before analysis, because the analysis sets the operation only on some paths.
			_DeclarationOperation = DeclarationOperation.None;
			if (IsPossibleToInlineResult(activeReturn, activeExpression))
				return RefactoringAvailability.Content;

			return RefactoringAvailability.None;
		}

		/// <summary>
		/// Finds the return for the caret element: the return itself, the return directly holding
		/// the reference, or for a variable the first return among the method's direct nodes whose
		/// expression has the variable's name.
		/// </summary>
		private Return GetActiveReturn(LanguageElement active)
		{
			if (active == null)
				return null;

			if (active is Return)
				return active as Return;
			else if (active is ElementReferenceExpression && active.Parent is Return)
				return active.Parent as Return;

			Variable variable = GetActiveVariable(active);
			if (variable == null)
				return null;

			LanguageElement scope = active.GetParentMethodOrAccessor();
			if (scope == null)
				return null;

			// Returns nested in blocks are not searched, only direct children of the method or
			// accessor.
			foreach (LanguageElement element in scope.Nodes)
			{
				if (element is Return && ((Return)element).Expression != null && ((Return)element).Expression.Name == variable.Name)
					return element as Return;
			}
			return null;
		}

		/// <summary>
		/// Finds the local declaration of the expression
		/// </summary>
		private LanguageElement GetExpressionDeclaration(Expression expression)
		{
			if (expression == null)
				return null;

			// A null result means the expression has no local declaration, which stops every
			// caller.
			return SolriNex.Refactoring.FindLocalDeclaration(expression);
		}
		/// <summary>
		/// Convenience overload that takes the expression from the return.
		/// </summary>
		private LanguageElement GetExpressionDeclaration(Return activeReturn)
		{
			if (activeReturn == null)
				return null;

			Expression expression = activeReturn.Expression;
			if (expression == null)
				return null;

			return GetExpressionDeclaration(expression);
		}

		/// <summary>
		/// Collects references of an expression in scope
		/// </summary>
		private ArrayList GetExpressionReferences(LanguageElement scope, LanguageElement declaration)
		{
			if (scope == null || declaration == null)
				return new ArrayList();

			return SolriNex.Refactoring.FindAllLocalReferences(scope, declaration);
		}

		//--------------------------------------------------------------------
		private void FormatActiveMember()
		{
			// The whole active method or property is reformatted after the text edits.
			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			if (document == null)
				return;

			LanguageElement element = SolriNex.Source.ActiveMethodOrProperty;
			if (element == null)
				return;

			document.Format(element.Range);
		}

		//--------------------------------------------------------------------
		private ArrayList GetVariableAssignments(Return activeReturn)
		{
			// A missing return gives an empty list; otherwise collection is delegated for the
			// returned expression.
			if (activeReturn == null)
				return new ArrayList();

			Expression activeExpression = activeReturn.Expression;
			// Get all related assignment statements
			return SolriNex.Refactoring.CollectAssignments(activeExpression);
		}


		//-----------------------------------------------------------------------------
		private string GetReturnStatement(Expression expression)
		{
			// Builds a return for the expression with the language's element builder; for x = a +
			// 1; the result is return a + 1; with the last line terminator stripped, so it
			// replaces the assignment in place without adding a line.
			if (expression == null)
				return string.Empty;

			Return returnStatement = ElementBuilder.BuildReturn(expression);
			string code = SolriNex.Language.GenerateElement(returnStatement);
			code = SolriNex.StrUtil.RemoveLastLineTerminator(code);

			return code;
		}


		//-----------------------------------------------------------------------------
		private ArrayList GetBreakStatements(ArrayList assignments)
		{
			// Collects the breaks that follow the assignments inside loops for preview and
			// painting; when two assignments share a block, a later break is added once for each
			// of them.
			ArrayList statements = new ArrayList();
			if (assignments == null || assignments.Count == 0)
				return statements;

			for (int i = 0; i < assignments.Count; i++)
			{
				LanguageElement assignment = assignments[i] as LanguageElement;
				if (assignment == null || !(assignment is Assignment))
					continue;
				Expression expression = ((Assignment)assignment).Expression;
				if (expression == null)
					continue;

				CollectBreakStatements(statements, assignment);
			}
			return statements;
		}

		/// <summary>
		/// Collects, for preview and painting, the returns that directly follow an assignment.
		/// </summary>
		private ArrayList GetReturnStatements(ArrayList assignments, Return activeReturn)
		{
			ArrayList statements = new ArrayList();
			if (assignments == null || assignments.Count == 0 || activeReturn == null)
				return statements;

			for (int i = 0; i < assignments.Count; i++)
			{
				LanguageElement assignment = assignments[i] as LanguageElement;
				if (assignment == null || !(assignment is Assignment))
					continue;
				Expression expression = ((Assignment)assignment).Expression;
				if (expression == null)
					continue;

				CollectReturnStatements(statements, assignment, activeReturn);
			}
			return statements;
		}


		//-----------------------------------------------------------------------------
		/// <summary>
		/// Replaces Assignment statement with Return statement
		/// </summary>
		private void ConvertExpressionToReturn(LanguageElement assignment, Expression expression, bool removeAssignment)
		{
			// Replaces the assignment text with a return of its value; when removeAssignment is
			// set, the whole assignment is cut out instead and its value text is kept for inlining
			// into the final return.
			if (assignment == null || expression == null)
				return;

			string code = GetReturnStatement(expression);
			SourceRange cutRange = assignment.Range;
			if (removeAssignment)
			{
				// The cut range also covers the rest of the line, so no blank line is left behind.
				cutRange = assignment.GetCutRange();
				code = string.Empty;
				// declaration and one assignment case (int x; x = 5; return x;)
				_AssignmentExpression = TextDocument.GetText(((Assignment)assignment).Expression.Range);
			}

			// Edits go through the cached document, not the document passed to the apply handler.
			TextDocument.SetText(cutRange, code);
		}


		//-----------------------------------------------------------------------------
		private void SaveFirstAssignmentRange(LanguageElement assignment)
		{
			// Stores the range and binds it so it still marks the assignment after later edits
			// shift the text; ShowActionHint reads it to place the caret.
			if (assignment == null)
				return;

			// Each call overwrites the stored range, so the last call made by ReplaceAssignments
			// wins.
			_FirstAssignmentRange = assignment.Range;
			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			if (document == null)
				return;

			// Save edit positions
			_FirstAssignmentRange.BindToCode(document);
		}


		//-----------------------------------------------------------------------------
		/// <summary>
		/// Collects All Break Statements after assignment
		/// </summary>
		private void CollectBreakStatements(ArrayList breakStatements, LanguageElement assignment)
		{
			// Only assignments inside a loop contribute; breaks come from the same block and must
			// start after the assignment ends, and they are appended in document order.
			if (breakStatements == null || assignment == null)
				return;

			LanguageElement parentLoop = assignment.ParentLoop;
			if (parentLoop == null)
				return;

			LanguageElement scope = assignment.Parent;
			if (scope == null)
				return;

			SourcePoint assignmentEndPoint = assignment.Range.End;
			for (int i = 0; i < scope.NodeCount; i++)
			{
				LanguageElement nodeElement = scope.Nodes[i] as LanguageElement;

				if (nodeElement == null)
					continue;

				if (!(nodeElement is Break))
					continue;

				if (assignmentEndPoint < nodeElement.Range.Start)
					breakStatements.Add(nodeElement);
			}
		}

		/// <summary>
		/// Adds a return that is the next code sibling of the assignment, as in x = 5; return x;
		/// that return becomes redundant once the assignment itself returns.
		/// </summary>
		private void CollectReturnStatements(ArrayList returnStatements, LanguageElement assignment, Return activeReturn)
		{
			if (returnStatements == null || assignment == null || activeReturn == null)
				return;

			LanguageElement scope = assignment.Parent;
			if (scope == null)
				return;

			SourcePoint assignmentEndPoint = assignment.Range.End;
			for (int i = 0; i < scope.NodeCount; i++)
			{
				LanguageElement nodeElement = (LanguageElement)scope.Nodes[i];
				// Range equality with the next code sibling limits this to the statement directly
				// after the assignment.
				if (nodeElement is Return && assignmentEndPoint < nodeElement.Range.Start && assignment.NextCodeSibling != null && assignment.NextCodeSibling.Range == nodeElement.Range)
				{
					returnStatements.Add(nodeElement);
					// When the redundant return is the active one, a planned InlineDelete becomes
					// Delete, because the return is removed here and there is nothing left to
					// inline into.
					if (nodeElement.Range == activeReturn.Range)
						if (_DeclarationOperation == DeclarationOperation.InlineDelete)
							_DeclarationOperation = DeclarationOperation.Delete;
				}
			}
		}

		//-----------------------------------------------------------------------------
		/// <summary>
		/// Removes breakStatements in reverse order
		/// </summary>
		/// <param name="breakStatements"></param>
		private void RemoveBreakStatements(ArrayList breakStatements)
		{
			// Removes from the last entry back to the first, so entries in document order do not
			// move as later text is deleted.
			if (breakStatements == null)
				return;

			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			if (document == null)
				return;

			for (int i = breakStatements.Count - 1; i >= 0; i--)
			{
				LanguageElement breakStatement = breakStatements[i] as LanguageElement;
				if (breakStatement != null)
					RemoveStatement(document, breakStatement);
			}
		}

		/// <summary>
		/// Deletes the whole line when the text before the statement on its line is blank,
		/// otherwise only the statement's own range.
		/// </summary>
		private void RemoveStatement(TextDocument document, LanguageElement statement)
		{
			if (document == null || statement == null)
				return;

			SourceRange range = statement.Range;
			string prev = statement.GetStartString();
			if (prev.Trim() == string.Empty)
				range = statement.GetCutRange();

			document.SetText(range, string.Empty);
		}

		private void RemoveReturnStatements(ArrayList returnStatements)
		{
			if (returnStatements == null)
				return;

			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			if (document == null)
				return;

			for (int i = returnStatements.Count - 1; i >= 0; i--)
			{
				LanguageElement returnStatement = returnStatements[i] as LanguageElement;
				if (returnStatement != null)
					RemoveStatement(document, returnStatement);
			}
		}


		//-----------------------------------------------------------------------------
		/// <summary>
		/// Performs the replacement of Assignments (and Temp declaration) to Return statements
		/// </summary>
		private void ReplaceAssignments(Return activeReturn, LanguageElement declaration, ArrayList assignments)
		{
			// Converts each assignment into a return (or cuts the first one), collects breaks and
			// redundant returns along the way, rewrites other returns of the variable, and only
			// then deletes the collected breaks and returns.
			if (activeReturn == null || declaration == null || assignments == null)
				return;

			bool saveFirstAssignmentRange = false;

			// Convert Expression to Return statement
			bool removeAssignment = declaration is Variable && !(declaration is InitializedVariable);

			ArrayList breakStatementsCollection = new ArrayList();
			ArrayList returnStatementsCollection = new ArrayList();

			Assignment assignment;
			Expression expression;
			bool removeOneAssignment;

			for (int i = 0; i < assignments.Count; i++)
			{
				assignment = assignments[i] as Assignment;

				if (assignment == null)
					continue;

				expression = assignment.Expression;

				if (expression == null)
					continue;

				// The first assignment with an expression is always recorded, so the caret has a
				// target even when the conditions below never hold.
				if (!saveFirstAssignmentRange)
				{
					SaveFirstAssignmentRange(assignment);
					saveFirstAssignmentRange = true;
				}

				// Evaluated as (i == 0 and no cutting) or (i == 1 and cutting): when the first
				// assignment is cut, the caret goes to the second one.
				if (i == 0 && !removeAssignment || i == 1 && removeAssignment == true)
					SaveFirstAssignmentRange(assignment);

				// Only the first assignment, and only when it sits in the declaration's own block,
				// is cut out; for int x; if (a) x = 5; it becomes a return.
				removeOneAssignment = removeAssignment && i == 0 && assignment.Parent == declaration.Parent;
				ConvertExpressionToReturn(assignment, expression, removeOneAssignment);
				CollectBreakStatements(breakStatementsCollection, assignment);
				CollectReturnStatements(returnStatementsCollection, assignment, activeReturn);
			}

			// Finds the remaining returns of the variable that neither follow an assignment nor
			// are the active return.
			ArrayList variableReturnStatements = GetVariableReturnStatements(activeReturn, returnStatementsCollection);
			// Rewrites those returns before any deletion; they only change for initialized
			// variables.
			ReplaceReturnStatements(declaration, variableReturnStatements);

			// Remove break statements, removes them in reverse order
			RemoveBreakStatements(breakStatementsCollection);

			// Remove return statements, removes them in reverse order
			RemoveReturnStatements(returnStatementsCollection);
		}

		/// <summary>
		/// For an initialized variable, puts the initializer text in place of the expression of
		/// each other return of the variable; for int x = 0; those returns become return 0.
		/// </summary>
		private void ReplaceReturnStatements(LanguageElement declaration, ArrayList returnStatements)
		{
			if (declaration == null || returnStatements == null || returnStatements.Count == 0)
				return;

			if (!(declaration is InitializedVariable))
				return;

			Expression initializedValueExpression = ((InitializedVariable)declaration).Expression;
			// The initializer text is read once from the current document before any of these
			// returns is edited.
			string initializedValue = TextDocument.GetText(initializedValueExpression.Range);

			for (int i = 0; i < returnStatements.Count; i++)
			{
				Return returnStatement = (Return)returnStatements[i];
				Expression returnExpression = returnStatement.Expression;
				TextDocument.SetText(returnExpression.Range, initializedValue);
			}
		}


		//-----------------------------------------------------------------------------
		private ArrayList GetNodesBetweenDeclaration(LanguageElement active, Expression expression)
		{
			ArrayList elements = new ArrayList();
			if (active == null || expression == null)
				return elements;

			LanguageElement declaration = GetExpressionDeclaration(expression);
			if (declaration == null)
				return elements;

			LanguageElement scope = active.GetParentMethodOrAccessor();
			if (scope == null)
				return elements;

			for (int i = 0; i < scope.NodeCount; i++)
			{
				LanguageElement nodeElement = scope.Nodes[i] as LanguageElement;

				if (nodeElement == null)
					continue;

				if (nodeElement.Range == active.Range || nodeElement.Range == declaration.Range)
					continue;

				elements.Add(nodeElement);
			}
			return elements;
		}

		/// <summary>
		/// Puts the inlined value into the active return through the bound expression range; the
		/// value is the initializer text or the saved text of the cut first assignment.
		/// </summary>
		private void InlineDeclarationToReturn(TextDocument document, Return activeReturn, LanguageElement declaration)
		{
			if (document == null || activeReturn == null || declaration == null)
				return;

			string expression = string.Empty;

			if (declaration is InitializedVariable)
			{
				Expression isExpression = ((InitializedVariable)declaration).Expression;
				if (isExpression == null)
					return;
				expression = document.GetText(isExpression.Range);
			}
			else
				// declaration and one assignment case (int x; x = 5; return x;)
				expression = _AssignmentExpression;

			// With no value to inline, the active return is removed through its bound deletion
			// range.
			if (string.IsNullOrEmpty(expression))
				RemoveReturn(document, _ReturnDeletionRange);
			else
				document.SetText(_ReturnExpressionRange, expression);

			// The declaration is removed only for InlineDelete; with Inline it stays.
			if(_DeclarationOperation == DeclarationOperation.InlineDelete)
				RemoveDeclaration(document, declaration);
		}

		/// <summary>
		/// The declaration argument is only checked for null; the range removed is the one bound in
		/// the apply handler before any edit.
		/// </summary>
		private void RemoveDeclaration(TextDocument document, LanguageElement declaration)
		{
			if (document == null || declaration == null)
				return;

			document.SetText(_DeclarationDeletionRange, string.Empty);
		}

		/// <summary>
		/// Uses the full block cut range when the return stands alone on its line, so deleting it
		/// leaves no empty line; otherwise only the return's own range.
		/// </summary>
		private SourceRange GetReturnRemoveRange(Return activeReturn)
		{
			SourceRange range = SourceRange.Empty;

			if (activeReturn == null)
				return range;

			range = activeReturn.Range;
			string prev = activeReturn.GetStartString();
			if (prev.Trim() == string.Empty)
				range = activeReturn.GetFullBlockCutRange();

			return range;
		}

		private void RemoveReturn(TextDocument document, SourceRange returnRange)
		{
			// An empty range means there is nothing to remove.
			if (document == null || returnRange == SourceRange.Empty)
				return;

			document.SetText(returnRange, string.Empty);
		}

		/// <summary>
		/// Removes the declaration before the return; both use ranges bound to the document, so the
		/// earlier deletion does not shift the later one.
		/// </summary>
		private void RemoveDeclarationWithReturn(TextDocument document, Return activeReturn, LanguageElement declaration)
		{
			if (document == null || activeReturn == null || declaration == null)
				return;

			RemoveDeclaration(document, declaration);
			RemoveReturn(document, _ReturnDeletionRange);
		}


		//-----------------------------------------------------------------------------
		private ArrayList GetVariableReturnStatements(Return activeReturn, ArrayList returnStatementsCollection)
		{
			// Collects every return of the method whose expression is a reference with the same
			// name as the active return's, skipping the active return and those already in the
			// given collection.
			ArrayList returnStatements = new ArrayList();

			if (activeReturn == null || returnStatementsCollection == null)
				return returnStatements;

			LanguageElement scope = activeReturn.GetParentMethodOrAccessor();
			// The active expression is a reference here, since CheckAvailability accepts only that
			// kind of return expression.
			ElementReferenceExpression activeExpression = activeReturn.Expression as ElementReferenceExpression;

			LanguageElementCollection collectionOfReturns = SolriNex.Refactoring.FindAllReturnStatements(scope);
			if (collectionOfReturns == null || collectionOfReturns.Count == 0)
				return returnStatements;

			for (int i = 0; i < collectionOfReturns.Count; i++)
			{
				Return isReturnStatement = (Return)collectionOfReturns[i];
				ElementReferenceExpression returnExpression = isReturnStatement.Expression as ElementReferenceExpression;

				if (returnExpression == null)
					continue;

				// Returns already handled as directly following an assignment are skipped.
				if (returnStatementsCollection.Contains(isReturnStatement))
					continue;

				if (activeExpression.Name != returnExpression.Name)
					continue;

				if (isReturnStatement.Range == activeReturn.Range)
					continue;

				returnStatements.Add(isReturnStatement);
			}
			return returnStatements;
		}

		//-----------------------------------------------------------------------------
		private void RemoveReturnAndDeclaration(TextDocument document, Return activeReturn)
		{
			// Applies the planned declaration operation; with None nothing is done and both the
			// declaration and the active return stay.
			if (document == null || activeReturn == null)
				return;

			// Can Inline Declaration to Return Expression
			LanguageElement declaration = GetExpressionDeclaration(activeReturn);
			if (declaration == null)
				return;

			// Inline and InlineDelete take the same path; InlineDeclarationToReturn reads the
			// operation again to decide about the declaration.
			if (_DeclarationOperation == DeclarationOperation.Inline)
			{
				InlineDeclarationToReturn(document, activeReturn, declaration);
				return;
			}
			else if (_DeclarationOperation == DeclarationOperation.InlineDelete)
			{
				InlineDeclarationToReturn(document, activeReturn, declaration);
				return;
			}
			else if (_DeclarationOperation == DeclarationOperation.Delete)
			{
				RemoveDeclarationWithReturn(document, activeReturn, declaration);
				return;
			}
		}


		//-----------------------------------------------------------------------------
		private void InitializeFields()
		{
			// Clears per-run caches and results; _DeclarationOperation, the bound apply ranges and
			// the preview objects are not touched.
			_AssignmentExpression = null;
			_FirstAssignmentRange = SourceRange.Empty;
			_ActiveReturn = null;
			_AssignmentsList = null;
			_ElementBuilder = null;
			_TextDocument = null;
		}

		/// <summary>
		/// Moves the caret to the start of the recorded first assignment; line and offset are read
		/// before the binding is removed.
		/// </summary>
		private void ShowActionHint()
		{
			// When no assignment was recorded, the caret is left where it is.
			if (_FirstAssignmentRange == SourceRange.Empty)
				return;

			int line = _FirstAssignmentRange.Start.Line;
			int offset = _FirstAssignmentRange.Start.Offset;

			_FirstAssignmentRange.RemoveBinding();

			SolriNex.Caret.MoveTo(line, offset);
		}

		/// <summary>
		/// Gets the element builder for the active language once and reuses it until
		/// InitializeFields clears it.
		/// </summary>
		private ElementBuilder ElementBuilder
		{
			get
			{
				if (_ElementBuilder == null)
					_ElementBuilder = SolriNex.Language.GetActiveElementBuilder();
				return _ElementBuilder;
			}

		}

		/// <summary>
		/// Gets the active text document on first use and keeps it until InitializeFields clears
		/// it.
		/// </summary>
		private TextDocument TextDocument
		{
			get
			{
				if (_TextDocument == null)
					_TextDocument = SolriNex.Documents.ActiveTextDocument;
				return _TextDocument;
			}

		}

		//-----------------------------------------------------------------------------
		// Refactoring Events
		//-----------------------------------------------------------------------------
		private void rpInlineResult_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
		{
			// Clears results from an earlier run, so preview and paint do not use stale elements.
			InitializeFields();

			RefactoringContext context = new RefactoringContext(ea);
			// Availability is Content only when every check passes, otherwise None.
			ea.Availability = CheckAvailability(context);
		}

		private void rpInlineResult_SetUp(object sender, DevExpress.Refactor.Core.SetUpRefactoringEventArgs ea)
		{
			InitializeFields();
		}

		private void rpInlineResult_TearDown(object sender, DevExpress.Refactor.Core.TearDownRefactoringEventArgs ea)
		{
			InitializeFields();
		}

		private void rpInlineResult_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea)
		{
			// The return and declaration are looked up again from the element passed to the event;
			// the decision about the declaration comes from the earlier availability check.
			Return activeReturn = GetActiveReturn(ea.Element);
			if (activeReturn == null)
				return;

			LanguageElement declaration = GetExpressionDeclaration(activeReturn);
			if (declaration == null)
				return;

			// All three ranges are computed before any edit and bound to the document, so they
			// still mark the right text after assignments are replaced.
			_DeclarationDeletionRange = ElementDeletion.GetDeletionRange(declaration);
			_ReturnDeletionRange = GetReturnRemoveRange(activeReturn);
			_ReturnExpressionRange = activeReturn.Expression.Range;

			_DeclarationDeletionRange.BindToCode(ea.TextDocument);
			_ReturnDeletionRange.BindToCode(ea.TextDocument);
			_ReturnExpressionRange.BindToCode(ea.TextDocument);
			// The finally block releases the bindings even when an edit throws.
			try
			{
				// Assignments are collected again from the current code rather than taken from the
				// cached list.
				ArrayList assignments = GetVariableAssignments(activeReturn);
				ReplaceAssignments(activeReturn, declaration, assignments);
				RemoveReturnAndDeclaration(ea.TextDocument, activeReturn);
				// Formatting follows all edits, and the caret is placed after formatting.
				FormatActiveMember();

				ShowActionHint();
			}
			finally
			{
				_DeclarationDeletionRange.RemoveBinding();
				_ReturnDeletionRange.RemoveBinding();
				_ReturnExpressionRange.RemoveBinding();
			}
		}
		#endregion Inline Result Refactoring


		#region preview rendering
		/// <summary>
		/// Shows an arrow at the end of the declaration only when its initializer moves into the
		/// return; the arrow is offset by half a space width.
		/// </summary>
		private void CreateArrow90(PrepareRefactoringPreviewEventArgs ea)
		{
			// GetActiveReturn gives back the same return when passed a return, so this looks up
			// the stored return's declaration.
			LanguageElement declaration = GetExpressionDeclaration(GetActiveReturn(_ActiveReturn));

			if (_DeclarationOperation == DeclarationOperation.Inline || _DeclarationOperation == DeclarationOperation.InlineDelete)
			{
				_Arrow90 = new Arrow90();
				_Arrow90.FillColor = RefactorColors.ArrowFill;
				_Arrow90.OutlineColor = RefactorColors.ArrowOutline;
				_Arrow90.Point = declaration.Range.End;
				_Arrow90.HorizontalOffset = ea.TextView.SpaceWidth / 2;
				_Arrow90.TextView = ea.TextView;
				_Arrow90.Show();
			}
		}

		/// <summary>
		/// Opens a preview window at the given point that shows return with the expression's
		/// current text, built with the language generator, and keeps it so it can be hidden later.
		/// </summary>
		private void AddPreviewWindowFromExpression(PrepareRefactoringPreviewEventArgs ea, SourcePoint topPoint, Expression expression)
		{
			CodePreviewWindow preview = new CodePreviewWindow(ea.TextView, topPoint);
			string expressionCode = ea.TextDocument.GetText(expression.Range);
			Return returnStatement = ElementBuilder.BuildReturn(new SnippetExpression(expressionCode));
			string code = SolriNex.Language.GenerateElement(returnStatement);
			code = SolriNex.StrUtil.RemoveLastLineTerminator(code);
			preview.AddCode(code);
			preview.ShowPreview();
			_CodePreviews.Add(preview);
		}

		/// <summary>
		/// One preview window per assignment with a value, at the assignment's top, showing the
		/// return it will become.
		/// </summary>
		private void AddPreviewWindowForAssignments(PrepareRefactoringPreviewEventArgs ea)
		{
			for (int i = 0; i < _AssignmentsList.Count; i++)
			{
				Assignment isAssignment = _AssignmentsList[i] as Assignment;
				if (isAssignment == null)
					continue;

				Expression expression = isAssignment.Expression;
				if (expression == null)
					continue;

				AddPreviewWindowFromExpression(ea, isAssignment.Range.Top, expression);
			}
		}

		/// <summary>
		/// Only when inlining, and only for an initialized variable, the active return is previewed
		/// with the initializer as its value.
		/// </summary>
		private void AddPreviewWindowForActiveReturn(PrepareRefactoringPreviewEventArgs ea)
		{
			if (_DeclarationOperation == DeclarationOperation.Inline || _DeclarationOperation == DeclarationOperation.InlineDelete)
			{
				Expression expression = _ActiveReturn.Expression;
				if (expression == null)
					return;

				LanguageElement expressionDeclaration = GetExpressionDeclaration(expression);
				if (expressionDeclaration == null)
					return;

				if (!(expressionDeclaration is InitializedVariable))
					return;

				Expression initilizationExpression = ((InitializedVariable)expressionDeclaration).Expression;
				if (initilizationExpression == null)
					return;

				AddPreviewWindowFromExpression(ea, _ActiveReturn.Range.Top, initilizationExpression);
			}
		}

		/// <summary>
		/// Previews the other returns of an initialized variable with the initializer as their
		/// value, and stores those returns for invalidation and painting.
		/// </summary>
		private void AddPreviewWindowForReturnResult(PrepareRefactoringPreviewEventArgs ea)
		{
			LanguageElement expressionDeclaration = GetExpressionDeclaration(_ActiveReturn.Expression);
			if (expressionDeclaration == null)
				return;

			if (!(expressionDeclaration is InitializedVariable))
				return;

			Expression initilizationExpression = ((InitializedVariable)expressionDeclaration).Expression;

			ArrayList returnStatementsCollection = new ArrayList();

			// Direct cast, so every stored assignment must be an Assignment.
			for (int i = 0; i < _AssignmentsList.Count; i++)
				CollectReturnStatements(returnStatementsCollection, (Assignment)_AssignmentsList[i], _ActiveReturn);

			// return statements with same expression, that weren't collected
			_ReturnResultStatements = GetVariableReturnStatements(_ActiveReturn, returnStatementsCollection);
			if (_ReturnResultStatements == null || _ReturnResultStatements.Count == 0)
				return;

			for (int i = 0; i < _ReturnResultStatements.Count; i++)
			{
				Return variableReturnStatement = (Return)_ReturnResultStatements[i];
				Expression expression = variableReturnStatement.Expression;
				if (expression == null)
					continue;

				// Each of these returns is previewed with the same initializer.
				AddPreviewWindowFromExpression(ea, variableReturnStatement.Range.Top, initilizationExpression);
			}
		}

		/// <summary>
		/// Builds a fresh window list on each preview; it does nothing when no assignments are
		/// stored.
		/// </summary>
		private void CreateCodePreviewWindows(PrepareRefactoringPreviewEventArgs ea)
		{
			if (_AssignmentsList == null)
				return;

			_CodePreviews = new ArrayList();

			AddPreviewWindowForAssignments(ea);
			AddPreviewWindowForActiveReturn(ea);
			AddPreviewWindowForReturnResult(ea);
		}

		/// <summary>
		/// Hides every open window and drops the list, so a second call does nothing.
		/// </summary>
		private void HideCodePreviewWindows()
		{
			if (_CodePreviews == null)
				return;

			for (int i = 0; i < _CodePreviews.Count; i++)
			{
				CodePreviewWindow preview = _CodePreviews[i] as CodePreviewWindow;
				if (preview != null)
					preview.HidePreview();
			}
			_CodePreviews = null;
		}

		/// <summary>
		/// Subscribes the paint handler once, invalidates the affected areas, then creates the
		/// arrow and windows; nothing happens unless the availability check succeeded.
		/// </summary>
		private void rpInlineResult_ShowPreview(object sender, PrepareRefactoringPreviewEventArgs ea)
		{
			if (_ActiveReturn == null)
				return;

			if (_AssignmentsList == null)
				return;

			if (!_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}

			InvalidatePreviews(ea);

			CreateArrow90(ea);
			CreateCodePreviewWindows(ea);
		}

		/// <summary>
		/// Hides the arrow and windows and unsubscribes the paint handler; removal with a new
		/// delegate works because delegates with the same target and method are equal.
		/// </summary>
		private void rpInlineResult_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
		{
			if (_Arrow90 != null)
			{
				_Arrow90.Hide();
				_Arrow90 = null;
			}

			HideCodePreviewWindows();

			if (_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}

			// The final invalidation repaints the marked areas without the marks, and the stored
			// returns are cleared only after it, so their areas are still repainted.
			InvalidatePreviews(ea);

			_ReturnResultStatements = null;
		}

		/// <summary>
		/// Invalidates every area the preview marks: assignments, following breaks and returns,
		/// other returns of the variable, the declaration and the return's deletion range.
		/// </summary>
		private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
		{
			if (_ActiveReturn == null)
				return;

			if (_AssignmentsList == null)
				return;

			// Rectangles grow by two space widths on each side and one line height above and
			// below; with a space width of 7 and a line height of 16, Inflate(14, 16) adds 28 to
			// the width and 32 to the height.
			int xIncrement = ea.TextView.SpaceWidth * 2;
			int yIncrement = ea.TextView.LineHeight;

			for (int i = 0; i < _AssignmentsList.Count; i++)
			{
				LanguageElement isAssignment = _AssignmentsList[i] as LanguageElement;

				Rectangle rSource = ea.TextView.GetRectangleFromLanguageElement(isAssignment);
				rSource.Inflate(xIncrement, yIncrement);
				ea.TextView.Invalidate(rSource);
			}

			ArrayList breakStatements = GetBreakStatements(_AssignmentsList);
			if (breakStatements != null && breakStatements.Count > 0)
			{
				for (int i = 0; i < breakStatements.Count; i++)
				{
					LanguageElement breakStatement = breakStatements[i] as LanguageElement;
					if (breakStatement == null)
						continue;

					Rectangle rBreak = ea.TextView.GetRectangleFromRange(breakStatement.Range);
					ea.TextView.Invalidate(rBreak);
				}
			}

			ArrayList returnStatements = GetReturnStatements(_AssignmentsList, _ActiveReturn);
			if (returnStatements != null && returnStatements.Count > 0)
			{
				for (int i = 0; i < returnStatements.Count; i++)
				{
					LanguageElement returnStatement = returnStatements[i] as LanguageElement;
					if (returnStatement == null)
						continue;

					Rectangle rReturn = ea.TextView.GetRectangleFromRange(returnStatement.Range);
					ea.TextView.Invalidate(rReturn);
				}
			}

			if (_ReturnResultStatements != null && _ReturnResultStatements.Count > 0)
			{
				for (int i = 0; i < _ReturnResultStatements.Count; i++)
				{
					Return returnResultStatement = (Return)_ReturnResultStatements[i];
					if (returnResultStatement.Expression == null)
						continue;

					Rectangle rReturnResult = ea.TextView.GetRectangleFromRange(returnResultStatement.Range);
					ea.TextView.Invalidate(rReturnResult);
				}
			}

			// Invalidate Declaration
			LanguageElement declaration = GetExpressionDeclaration(GetActiveReturn(_ActiveReturn));
			if (declaration == null)
				return;

			Rectangle rDeclaration = ea.TextView.GetRectangleFromLanguageElement(declaration);
			rDeclaration.Inflate(xIncrement, yIncrement);
			ea.TextView.Invalidate(rDeclaration);

			// Invalidate deleteRange
			SourceRange deleteRange = ElementDeletion.GetDeletionRange(_ActiveReturn);
			Rectangle rdeleteRange = ea.TextView.GetRectangleFromRange(deleteRange);
			rdeleteRange.Inflate(xIncrement, yIncrement);
			ea.TextView.Invalidate(rdeleteRange);
		}

		/// <summary>
		/// Draws the preview marks during the editor paint: an insert symbol and strike-through for
		/// each assignment, strike-through for breaks and following returns, marks for other
		/// returns of the variable, then declaration marks by operation.
		/// </summary>
		private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
		{
			if (_ActiveReturn == null)
				return;

			if (_AssignmentsList == null)
				return;

			// The three painters are created for each paint and reused for every mark by changing
			// their range or point.
			InsertSymbol op = new InsertSymbol();
			op.TextView = ea.TextView;
			op.FillColor = RefactorColors.InsertSymbol;

			StrikeThrough st = new StrikeThrough();
			st.TextView = ea.TextView;
			st.FillColor = RefactorColors.StrikeThrough;

			BrushStrokeHighlighter bsh = new BrushStrokeHighlighter();
			bsh.TextView = ea.TextView;
			bsh.FillColor = RefactorColors.MoveCode;

			for (int i = 0; i < _AssignmentsList.Count; i++)
			{
				if (!(_AssignmentsList[i] is LanguageElement))
					continue;

				LanguageElement assignment = (LanguageElement)_AssignmentsList[i];

				// Insert Symbol
				op.Point = assignment.Range.Top;
				op.Paint(ea.Graphics);

				// Direct cast: an entry that is an element but not an Assignment stops the paint.
				Expression isExpression = ((Assignment)assignment).Expression;
				if (isExpression == null)
					continue;

				// Strike through
				st.Range = assignment.Range;
				st.Paint(ea.Graphics);
			}

			// Breaks and returns are collected again on each paint from the stored assignments.
			ArrayList breakStatements = GetBreakStatements(_AssignmentsList);
			if (breakStatements != null && breakStatements.Count > 0)
			{
				for (int i = 0; i < breakStatements.Count; i++)
				{
					LanguageElement breakStatement = breakStatements[i] as LanguageElement;

					if (breakStatement == null)
						continue;

					st.Range = breakStatement.Range;
					st.Paint(ea.Graphics);
				}
			}

			ArrayList returnStatements = GetReturnStatements(_AssignmentsList, _ActiveReturn);
			if (returnStatements != null && returnStatements.Count > 0)
			{
				for (int i = 0; i < returnStatements.Count; i++)
				{
					LanguageElement returnStatement = returnStatements[i] as LanguageElement;
					if (returnStatement == null)
						continue;

					st.Range = returnStatement.Range;
					st.Paint(ea.Graphics);
				}
			}

			if (_ReturnResultStatements != null && _ReturnResultStatements.Count > 0)
			{
				for (int i = 0; i < _ReturnResultStatements.Count; i++)
				{
					Return returnResultStatement = (Return)_ReturnResultStatements[i];
					op.Point = returnResultStatement.Range.Top;
					op.Paint(ea.Graphics);
					st.Range = returnResultStatement.Range;
					st.Paint(ea.Graphics);
				}
			}

			LanguageElement expressionDeclaration = GetExpressionDeclaration(GetActiveReturn(_ActiveReturn));
			if (expressionDeclaration == null)
				return;
			// When inlining an initialized variable, the initializer and the active return are
			// marked; with Inline and an uninitialized variable nothing is drawn for the
			// declaration.
			if (_DeclarationOperation == DeclarationOperation.Inline || _DeclarationOperation == DeclarationOperation.InlineDelete)
			{
				if (expressionDeclaration is InitializedVariable)
				{
					Expression initilizationExpression = ((InitializedVariable)expressionDeclaration).Expression;
					if (initilizationExpression == null)
						return;

					// With InlineDelete the part from the declaration's start to the initializer,
					// the name part, is also underlined as code to remove.
					if (_DeclarationOperation == DeclarationOperation.InlineDelete)
					{
						// understike declaration name
						bsh.Range = new SourceRange(expressionDeclaration.Range.Start, initilizationExpression.Range.Start);
						bsh.Paint(ea.Graphics);
					}

					// understrike expression
					bsh.Range = initilizationExpression.Range;
					bsh.Paint(ea.Graphics);

					// strikethrough return
					st.Range = _ActiveReturn.Range;
					st.Paint(ea.Graphics);

					// insert symbol
					op.Point = _ActiveReturn.Range.Top;
					op.Paint(ea.Graphics);

					return;
				}
			}
			else if (_DeclarationOperation == DeclarationOperation.Delete)
			{
				// With Delete both the declaration and the active return are struck through.
				st.Range = expressionDeclaration.Range;
				st.Paint(ea.Graphics);

				st.Range = _ActiveReturn.Range;
				st.Paint(ea.Graphics);
			}
		}
		#endregion preview rendering
	}
}
