/*
 * Offers two editor refactorings on a variable's initial value. One strips the initializer from a
 * field declaration. The other moves an initialization or assignment into the else branch of a
 * later single-statement if that assigns the same variable. Availability checks resolve the
 * element at the caret to a declaration or assignment, test the caret position, and look for a
 * matching if. Applying builds replacement text with an element builder and then edits the
 * document. Previews strike out the removed text through a paint handler and show the new if/else
 * in a window; the preview ranges, the window and the subscription flag are shared state that
 * hiding clears.
 */
using System.ComponentModel;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Diagnostics;
using DevExpress.SolriNex.UserControls;
using DevExpress.ZenmeRix.Constants;
using System.Collections.Generic;
using System.Drawing;
using UI = DevExpress.Refactor.Core.UI;
namespace Refactor_RemoveRedundantElement {
	public partial class RemoveRedundantAssignmentPlugIn : StandardPlugIn {

		/// <summary>
		/// Records which of the two refactorings last prepared a preview.
		/// </summary>
		private RedundantAssignmentType _AssignmentType;
		/// <summary>
		/// Provider for stripping a field initializer; it exists only after InitializeComponent has
		/// created it.
		/// </summary>
		private RefactoringProvider rpRemoveAssignment;

		public RemoveRedundantAssignmentPlugIn() {
			// InitializeComponent must come first, because it creates both providers that
			// LoadUserInterfaceText then writes to; reversing the calls would dereference null
			// providers.
			InitializeComponent();
			LoadUserInterfaceText();
		}
		/// <summary>
		/// Replaces the designer's placeholder texts with the UI resource strings and sets the
		/// code-issue message for both providers.
		/// </summary>
		public void LoadUserInterfaceText() {
			this.rpRemoveAssignment.DisplayName = UI.RemoveRedundantAssignment.Name;
			this.rpRemoveAssignment.Description = UI.RemoveRedundantAssignment.Description;
			this.rpRemoveAssignment.ActionHintText = UI.RemoveRedundantAssignment.ActionHintText;
			this.rpInitializeConditionally.DisplayName = UI.InitializeConditionally.Name;
			this.rpInitializeConditionally.Description = UI.InitializeConditionally.Description;
			this.rpInitializeConditionally.ActionHintText = UI.InitializeConditionally.ActionHintText;
			this.rpRemoveAssignment.CodeIssueMessage = "Redundant field initialization";
			this.rpInitializeConditionally.CodeIssueMessage = "Can initialize conditionally";
		}
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		/// <summary>
		/// For Field, the element must be a field declaration with an initializer that is declared
		/// alone, not in a list like `int a = 1, b = 2;`. For Conditional, only a matching later if
		/// is required, whatever kind of variable it is. Each case then defers to the host's
		/// IsAvailable for its own provider, and any other type returns false.
		/// </summary>
		private bool CanRemoveRedundantAssignment(LanguageElement active, RedundantAssignmentType assignmentType) {
			if (active == null)
				return false;
			if (assignmentType == RedundantAssignmentType.Field) {
				if (active.ElementType == LanguageElementType.InitializedVariable && ((InitializedVariable)active).IsField && !((Variable)active).IsInDeclarationList) {
					return SolriNex.Content.IsAvailable(rpRemoveAssignment, active);
				}
			} else if (assignmentType == RedundantAssignmentType.Conditional)
			return GetConditionStatement(active) != null && SolriNex.Content.IsAvailable(rpInitializeConditionally, active);
			return false;
		}
		/// <summary>
		/// Accepts an if only when it passes IsValidCondition and its single code statement is a
		/// plain `=` assignment whose left side has the active element's name. For example, `if (c)
		/// x = 1;` matches `int x = 0;`, but `if (c) x += 1;` does not.
		/// </summary>
		private bool IsAppropriateCondition(LanguageElement active, If condition) {
			if (active == null || condition == null)
				return false;
			if (!IsValidCondition(condition))
				return false;
			LanguageElementCollection codeNodes = GetElementCodeNodes(condition);
			// Indexing [0] cannot overrun, because IsValidCondition has just required exactly one
			// non-comment node.
			Assignment assignment = codeNodes[0] as Assignment;
			if (assignment == null)
				return false;
			if (assignment.AssignmentOperator != AssignmentOperatorType.Assignment)
				return false;
			string activeName = GetActiveElementName(active);
			Expression leftSide = assignment.LeftSide;
			return (leftSide != null && leftSide.Name == activeName);
		}
		/// <summary>
		/// True only for field declarations; an assignment to a field returns false, so
		/// ReplaceRedundantAssignment still rewrites the if for it.
		/// </summary>
		private bool IsFieldVariable(LanguageElement active) {
			if (active == null)
				return false;
			if (active.ElementType != LanguageElementType.InitializedVariable)
				return false;
			return ((InitializedVariable)active).IsField;
		}
		/// <summary>
		/// A usable if has a condition expression, no else and exactly one non-comment child, so
		/// the rewrite can add its own else branch.
		/// </summary>
		private bool IsValidCondition(If condition) {
			if (condition == null)
				return false;
			if (condition.Expression == null)
				return false;
			if (condition.HasElseStatement)
				return false;
			LanguageElementCollection codeNodes = GetElementCodeNodes(condition);
			if (codeNodes.Count != 1)
				return false;
			return true;
		}
		/// <summary>
		/// Availability is refused while text is selected. For a declaration with an initializer,
		/// the caret must lie between the start of the name and the end of the value, or exactly at
		/// the start of the declaration. For an assignment, it must lie on the left side.
		/// Declarations without an initializer and other element kinds are rejected.
		/// </summary>
		private bool IsValidSelection(LanguageElement active, TextViewSelection selection, SourcePoint caret) {
			if (active == null || selection == null)
				return false;
			if (selection.Exists)
				return false;
			if (active.ElementType == LanguageElementType.InitializedVariable) {
				InitializedVariable var = active as InitializedVariable;
				if (var == null)
					return false;
				if (var.Expression == null)
					return false;
				SourceRange sr = new SourceRange(active.NameRange.Start, var.Expression.Range.End);
				if (sr.Contains(caret))
					return true;
				if (active.Range.Start == caret)
					return true;
			} else if (active.ElementType == LanguageElementType.Assignment) {
				Assignment assignment = active as Assignment;
				if (assignment == null)
					return false;
				if (assignment.LeftSide == null)
					return false;
				return assignment.LeftSide.Range.Contains(caret);
			}
			return false;
		}
		/// <summary>
		/// Runs for both providers: resolve the element at the caret, check the caret placement,
		/// then apply the refactoring-specific test. Any failure yields Unavailable.
		/// </summary>
		private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea, RedundantAssignmentType assignmentType) {
			if (ea == null)
				return RefactoringAvailability.Unavailable;
			LanguageElement active = GetValidActiveElement(ea.Element);
			if (active == null)
				return RefactoringAvailability.Unavailable;
			if (!IsValidSelection(active, ea.TextView.Selection, ea.Caret))
				return RefactoringAvailability.Unavailable;
			if (CanRemoveRedundantAssignment(active, assignmentType))
				return RefactoringAvailability.Available;
			return RefactoringAvailability.Unavailable;
		}
		/// <summary>
		/// Builds the new if from a simplified clone of the old condition and clones of its body,
		/// in which reads of the variable are replaced by its initial value. For example, with `int
		/// x = 5;` followed by `if (c) x = x + 1;`, the body becomes `x = 5 + 1;`, because the
		/// assigned left side is skipped. An array initializer is first turned into an array
		/// creation so it stays valid outside a declaration.
		/// </summary>
		private void AddNewIfStatement(ElementBuilder builder, LanguageElement active, If condition) {
			if (builder == null || active == null || condition == null)
				return;
			Expression expression = (Expression)condition.Expression.Clone();
			If ifNode = builder.AddIf(null, expression.Simplify());
			LanguageElementCollection nodes = GetElementNodeClones(condition);
			string activeName = GetActiveElementName(active);
			Expression activeExpression = GetActiveElementExpression(active);
			// With no value expression, ReplaceActiveReferences returns at once on the null
			// expression, and the body is copied unchanged.
			if (activeExpression != null) {
				if (activeExpression is ArrayInitializerExpression) {
					activeExpression = GenerateNewArrayCreationExpression(active, (ArrayInitializerExpression)activeExpression, active.Name);
				} else
				activeExpression = (Expression)activeExpression.Clone();
			}
			ReplaceActiveReferences(nodes, activeName, activeExpression);
			builder.AddNodes(ifNode, nodes);
		}
		/// <summary>
		/// Adds the else branch that assigns the original value, so the variable still receives it
		/// when the condition is false. The target is the name for a declaration, or a clone of the
		/// left side for an assignment.
		/// </summary>
		private void AddNewElseStatement(ElementBuilder builder, LanguageElement active, If condition) {
			Else elseNode = builder.AddElse(null);
			Expression expression = GetActiveElementExpression(active);
			if (expression is ArrayInitializerExpression) {
				expression = GenerateNewArrayCreationExpression(active, (ArrayInitializerExpression)expression, active.Name);
			}
			object variable = GetActiveElementIdentifier(active);
			builder.AddAssignment(elseNode, variable, expression);
		}
		/// <summary>
		/// Generates source for a standalone element and drops its trailing line terminator so the
		/// text can be inserted inline.
		/// </summary>
		private string GenerateCode(LanguageElement element) {
			string code = DevExpress.SolriNex.Core.SolriNex.Language.GenerateElement(element);
			return DevExpress.SolriNex.Core.SolriNex.StrUtil.RemoveLastLineTerminator(code);
		}
		/// <summary>
		/// A declaration's whole range is removed, while an assignment uses its cut range; any
		/// other kind gives an empty range.
		/// </summary>
		private SourceRange GetActiveElementCutRange(LanguageElement active) {
			if (active == null)
				return SourceRange.Empty;
			if (active.ElementType == LanguageElementType.InitializedVariable) {
				return active.Range;
			} else if (active.ElementType == LanguageElementType.Assignment) {
				return active.GetCutRange();
			}
			return SourceRange.Empty;
		}
		private Expression GetActiveElementExpression(LanguageElement active) {
			if (active == null)
				return null;
			if (active.ElementType == LanguageElementType.InitializedVariable) {
				return ((InitializedVariable)active).Expression;
			} else if (active.ElementType == LanguageElementType.Assignment) {
				return ((Assignment)active).Expression;
			}
			return null;
		}
		/// <summary>
		/// Returns a plain name for declarations but a cloned left-side expression for assignments,
		/// so the new else reuses that expression without sharing nodes with the document tree.
		/// </summary>
		private object GetActiveElementIdentifier(LanguageElement active) {
			if (active == null)
				return string.Empty;
			if (active.ElementType == LanguageElementType.InitializedVariable) {
				return ((InitializedVariable)active).Name;
			} else if (active.ElementType == LanguageElementType.Assignment) {
				return (LanguageElement)((Assignment)active).LeftSide.Clone();
			}
			return string.Empty;
		}
		/// <summary>
		/// This is the name compared against references; for an assignment it is the name of the
		/// left-side expression.
		/// </summary>
		private string GetActiveElementName(LanguageElement active) {
			if (active == null)
				return string.Empty;
			if (active.ElementType == LanguageElementType.InitializedVariable) {
				return ((InitializedVariable)active).Name;
			} else if (active.ElementType == LanguageElementType.Assignment) {
				return ((Assignment)active).LeftSide.Name;
			}
			return string.Empty;
		}
		/// <summary>
		/// For a declaration, finds all its references. For an assignment, finds references to the
		/// assigned target's declaration, limited to the enclosing method or accessor. Returns null
		/// when neither applies.
		/// </summary>
		private IElementCollection GetActiveElementReferences(LanguageElement active) {
			if (active.ElementType == LanguageElementType.InitializedVariable) {
				return active.FindAllReferences();
			} else if (active.ElementType == LanguageElementType.Assignment) {
				IElement declaration = GetAssignmentDeclaration(active);
				if (declaration != null) {
					LanguageElement element = active.GetParentMethodOrAccessor();
					if (element != null)
						return declaration.FindAllReferences(element);
				}
			}
			return null;
		}
		/// <summary>
		/// Resolves the declaration of the assigned target through the left side; returns null for
		/// non-assignments or a missing left side.
		/// </summary>
		private IElement GetAssignmentDeclaration(LanguageElement active) {
			Assignment assignment = active as Assignment;
			if (assignment == null)
				return null;
			Expression expression = assignment.LeftSide;
			if (expression == null)
				return null;
			return expression.GetDeclaration();
		}
		/// <summary>
		/// An assignment, in a statement block, to a field: code between it and a later condition may
		/// read the field, so only the statement right after it may take its value conditionally.
		/// </summary>
		private bool IsFieldReferenceAssignment(LanguageElement statementParent, LanguageElement active) {
			// Only assignments qualify here, so a field declaration returns false and takes the
			// scanning path in GetConditionStatement.
			if (statementParent == null || active == null || active.ElementType != LanguageElementType.Assignment)
				return false;
			Member declaration = GetAssignmentDeclaration(active) as Member;
			return declaration != null && declaration.IsField;
		}
		/// <summary>
		/// For an assignment to a field, only the next code sibling is tried. Otherwise every later
		/// statement in the same block is scanned, and the first if that passes
		/// IsAppropriateCondition is returned. For example, in `int x = 0; Log(); if (c) x = 1;`
		/// the scan skips `Log();` and returns the if.
		/// </summary>
		private If GetConditionStatement(LanguageElement active) {
			if (active == null)
				return null;
			LanguageElement statementParent = active.GetParentingStatementParent();
			if (statementParent == null)
				return null;
			If ifStatement;
			if (IsFieldReferenceAssignment(statementParent, active)) {
				ifStatement = active.NextCodeSibling as If;
				if (IsAppropriateCondition(active, ifStatement))
					return ifStatement;
				return null;
			}
			// The scan starts just after the active element, so statements before it are never
			// considered.
			int currentIndex = statementParent.Nodes.IndexOf(active) + 1;
			for (int index = currentIndex; index < statementParent.NodeCount; index++) {
				ifStatement = statementParent.Nodes[index] as If;
				if (ifStatement != null && IsAppropriateCondition(active, ifStatement))
					return ifStatement;
			}
			return null;
		}
		/// <summary>
		/// Filters out comment nodes so they neither count towards the single-statement rule nor
		/// sit at index 0.
		/// </summary>
		private LanguageElementCollection GetElementCodeNodes(LanguageElement element) {
			LanguageElementCollection collection = new LanguageElementCollection();
			if (element == null)
				return collection;
			foreach (LanguageElement node in element.Nodes) {
				if (!(node is Comment))
					collection.Add(node);
			}
			return collection;
		}
		/// <summary>
		/// Turns `{1, 2}` from a declaration such as `int[] a = {1, 2};` into an array creation
		/// over the declared element type, with a new initializer holding the same items. When no
		/// type can be found, as for an assignment, the original initializer is returned unchanged.
		/// </summary>
		private Expression GenerateNewArrayCreationExpression(LanguageElement active, ArrayInitializerExpression expression, string name) {
			if (active == null || expression == null || name == string.Empty)
				return null;
			ExpressionCollection initializers = new ExpressionCollection();
			initializers.AddRange(expression.Initializers);
			TypeReferenceExpression typeReferenceExpression = null;
			InitializedVariable var = active as InitializedVariable;
			if (var != null) {
				typeReferenceExpression = var.MemberTypeReference;
				if (typeReferenceExpression == null)
					typeReferenceExpression = new TypeReferenceExpression(var.MemberType);
				else {
					ITypeReferenceExpression elementType = typeReferenceExpression.GetElementType();
					if (elementType != null)
						typeReferenceExpression = elementType.ToLanguageElement() as TypeReferenceExpression;
					if (typeReferenceExpression != null)
						typeReferenceExpression = typeReferenceExpression.Clone() as TypeReferenceExpression;
				}
			}
			if (typeReferenceExpression == null)
				return expression;
			ArrayCreateExpression arrayCreateExpression = new ArrayCreateExpression(typeReferenceExpression);
			arrayCreateExpression.Initializer = new ArrayInitializerExpression(initializers);
			return arrayCreateExpression;
		}
		/// <summary>
		/// Clones each child and carries the comments attached to code elements over to the clone.
		/// Every comment seen is recorded, so a comment that is both attached and present as a
		/// standalone node is emitted only once.
		/// </summary>
		private LanguageElementCollection GetElementNodeClones(LanguageElement element) {
			LanguageElementCollection collection = new LanguageElementCollection();
			if (element == null)
				return collection;
			CommentCollection nodeComments = new CommentCollection();
			foreach (LanguageElement node in element.Nodes) {
				if (node is CodeElement) {
					CodeElement codeElement = node as CodeElement;
					CodeElement clonedCodeElement = codeElement.Clone() as CodeElement;
					if (codeElement.CommentCount > 0) {
						foreach (Comment comment in codeElement.Comments) {
							if (!nodeComments.Contains(comment)) {
								nodeComments.Add(comment);
								clonedCodeElement.AddCommentNode(comment);
							}
						}
					}
					collection.Add(clonedCodeElement);
				} else if (node is Comment) {
					if (nodeComments.Contains(node as Comment))
						continue;
					nodeComments.Add(node as Comment);
					collection.Add((node as Comment).Clone() as Comment);
				} else
					collection.Add(node.Clone() as LanguageElement);
			}
			return collection;
		}
		/// <summary>
		/// Adds the if and then the else to the same builder before generating its code. The caret
		/// marker in front places the caret at the start of the new statement once the text is
		/// inserted.
		/// </summary>
		private string GetNewConditionCode(ElementBuilder builder, LanguageElement active, If condition) {
			if (builder == null || active == null || condition == null)
				return string.Empty;
			AddNewIfStatement(builder, active, condition);
			AddNewElseStatement(builder, active, condition);
			string code = TextCommands.Caret + builder.GenerateCode();
			return SolriNex.StrUtil.RemoveLastLineTerminator(code);
		}
		/// <summary>
		/// An assignment needs no replacement text, so its statement is simply deleted; a
		/// declaration is rebuilt without its initializer.
		/// </summary>
		private string GetNewVariableCode(ElementBuilder builder, LanguageElement active) {
			if (active == null)
				return string.Empty;
			if (active.ElementType == LanguageElementType.Assignment) {
				return string.Empty;
			}
			InitializedVariable variable = active as InitializedVariable;
			Variable newVariableElement = GetNewVariableElement(variable);
			return GenerateCode(newVariableElement);
		}
		/// <summary>
		/// Copies the name, type and type reference; the caret marker after the name leaves the
		/// caret there after insertion. Fields also keep their access specifiers and visibility.
		/// Visibility is not copied for C++ or when it is Illegal, and a default-visibility field
		/// stays default by setting Visibility to Illegal.
		/// </summary>
		private Variable GetNewVariableElement(InitializedVariable variable) {
			if (variable == null)
				return null;
			Variable newVariableElement = new Variable();
			newVariableElement.Name = variable.Name + TextCommands.Caret;
			newVariableElement.MemberType = variable.MemberType;
			newVariableElement.MemberTypeReference = variable.MemberTypeReference;
			if (variable.IsField) {
				newVariableElement.AccessSpecifiers = variable.AccessSpecifiers.Clone();
				if (variable.Visibility != MemberVisibility.Illegal && !SolriNex.Language.IsCPlusPlus) {
					newVariableElement.Visibility = variable.Visibility;
				}
				if (variable.IsDefaultVisibility) {
					newVariableElement.IsDefaultVisibility = variable.IsDefaultVisibility;
					newVariableElement.Visibility = MemberVisibility.Illegal;
				}
			}
			return newVariableElement;
		}
		/// <summary>
		/// Both outputs start empty, so callers receive strings even when the builder or element is
		/// null.
		/// </summary>
		private void GetResultCode(ElementBuilder builder, LanguageElement active, If condition, out string newVariableCode, out string newConditionCode) {
			newVariableCode = string.Empty;
			newConditionCode = string.Empty;
			if (builder == null || active == null)
				return;
			newVariableCode = GetNewVariableCode(builder, active);
			newConditionCode = GetNewConditionCode(builder, active, condition);
		}
		/// <summary>
		/// Prefers a declaration, either the element itself or an enclosing one, over an
		/// assignment. For example, the caret on `5` in `int x = 5;` resolves to the declaration.
		/// </summary>
		private LanguageElement GetValidActiveElement(LanguageElement element) {
			if (element == null)
				return null;
			InitializedVariable variable = element as InitializedVariable;
			if (variable == null)
				variable = element.GetParent(LanguageElementType.InitializedVariable) as InitializedVariable;
			if (variable != null)
				return variable;
			Assignment assignment = element as Assignment;
			if (assignment == null)
				assignment = element.GetParent(LanguageElementType.Assignment) as Assignment;
			if (assignment != null)
				return assignment;
			return null;
		}
		/// <summary>
		/// Wraps a single element so the collection overload can walk it.
		/// </summary>
		private void ReplaceActiveReferences(LanguageElement scope, string activeName, Expression exp) {
			if (scope == null || string.IsNullOrEmpty(activeName) || exp == null)
				return;
			LanguageElementCollection col = new LanguageElementCollection();
			col.Add(scope);
			ReplaceActiveReferences(col, activeName, exp);
		}
		/// <summary>
		/// Walks both the ordinary and the detail nodes of each element, so references inside
		/// either are reached.
		/// </summary>
		private void ReplaceActiveReferences(LanguageElementCollection scope, string activeName, Expression exp) {
			if (scope == null || string.IsNullOrEmpty(activeName) || exp == null)
				return;
			foreach (LanguageElement element in scope) {
				ReplaceActiveReferencesInNodes(element.Nodes, activeName, exp);
				ReplaceActiveReferencesInNodes(element.DetailNodes, activeName, exp);
			}
		}

		/// <summary>
		/// Replaces each reference named activeName with exp, then recurses into every child. A
		/// reference that owns a qualifier, such as `x` in `obj.x`, is left alone. So is any
		/// reference inside the left side of its enclosing assignment, so the assigned target keeps
		/// its name.
		/// </summary>
		private void ReplaceActiveReferencesInNodes(NodeList nodes, string activeName, Expression exp) {
			if (nodes == null || string.IsNullOrEmpty(activeName) || exp == null)
				return;
			for (int i = 0; i < nodes.Count; i++) {
				LanguageElement childNode = (LanguageElement)nodes[i];
				if (childNode is ElementReferenceExpression && childNode.Name == activeName) {
					LanguageElement parent = childNode.Parent;
					if (parent != null) {
						IHasQualifier qualifier = childNode as IHasQualifier;
						if (qualifier != null) {
							Expression qualifierExpression = qualifier.Qualifier;
							if (qualifierExpression != null && qualifierExpression.Parent == childNode)
								continue;
						}
						Assignment assignment = childNode.GetParent(LanguageElementType.Assignment) as Assignment;
						if (assignment != null) {
							if (assignment.LeftSide.Range.Contains(childNode.Range))
								continue;
						}
						// A parent stores detail nodes and ordinary nodes separately, so each kind
						// needs its own replace call.
						if (childNode.IsDetailNode) {
							parent.ReplaceDetailNode(childNode, exp);
						} else
							parent.ReplaceNode(childNode, exp);
					}
				}
				ReplaceActiveReferences(childNode, activeName, exp);
			}
		}
		/// <summary>
		/// The if comes after the declaration in the document, so it is rewritten first; deleting
		/// the declaration first would shift the text that the condition's range points to. For
		/// field declarations, only the declaration is replaced. The declaration's start is copied
		/// before deletion, and the new text is inserted there; for an assignment, that text is
		/// empty.
		/// </summary>
		private void ReplaceRedundantAssignment(TextDocument document, LanguageElement active, If condition, string newVarCode, string newConditionCode) {
			if (document == null || active == null || newVarCode == null || newConditionCode == null)
				return;
			if (!IsFieldVariable(active) && condition != null) {
				SourceRange conditionRange = condition.Range;
				SourceRange conditionCut = conditionRange.Clone();
				document.DeleteText(conditionCut);
				SolriNex.TextExpansions.Insert(document, conditionCut.Start, newConditionCode, false, true);
			}
			SourceRange variableRange = active.Range.Clone();
			SourceRange activeCut = GetActiveElementCutRange(active);
			document.DeleteText(activeCut);
			SolriNex.TextExpansions.Insert(document, variableRange.Start, newVarCode, false, true);
		}
		/// <summary>
		/// Takes an element builder from the active language and generates all code before any
		/// document edit, so generation works from the tree as it was before the edits.
		/// </summary>
		private void RemoveRedundantAssignment(TextDocument document, LanguageElement active, If condition) {
			if (document == null || active == null)
				return;
			string newVariableCode, newConditionCode;
			ElementBuilder builder = SolriNex.Language.GetActiveElementBuilder();
			GetResultCode(builder, active, condition, out newVariableCode, out newConditionCode);
			ReplaceRedundantAssignment(document, active, condition, newVariableCode, newConditionCode);
		}
		/// <summary>
		/// A missing if stops only non-field elements; a field declaration can be rewritten without
		/// one.
		/// </summary>
		private void ApplyRefactoring(TextDocument document, LanguageElement active) {
			if (document == null) {
				Log.SendErrorWithStackTrace("Active TextDocument is null.");
				return;
			}
			if (active == null) {
				Log.SendErrorWithStackTrace("Active element is null.");
				return;
			}
			If ifStatement = GetConditionStatement(active);
			if (ifStatement == null && !IsFieldVariable(active)) {
				Log.SendErrorWithStackTrace("Could not obtain a conditional statement.");
				return;
			}
			RemoveRedundantAssignment(document, active, ifStatement);
		}
		/// <summary>
		/// The Apply events of both providers route here, so which edits happen depends on the
		/// element, not on the provider.
		/// </summary>
		private void rpRemoveAssignment_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
			ea.Availability = GetAvailability(ea, RedundantAssignmentType.Field);
		}
		private void rpRemoveAssignment_Apply(object sender, ApplyRefactoringEventArgs ea) {
			LanguageElement active = GetValidActiveElement(ea.Element);
			ApplyRefactoring(ea.TextDocument, active);
		}
		/// <summary>
		/// Shows the generated if/else, with caret markers removed, at the start of the old if, and
		/// adds the if's range as the second range to strike out. Without a matching if, as for a
		/// plain field, nothing is added and only the initializer is struck out. Any earlier window
		/// is hidden before it is replaced.
		/// </summary>
		private void CreatePreviewWindow(PrepareRefactoringPreviewEventArgs ea, LanguageElement active) {
			if (active == null)
				return;
			If condition = GetConditionStatement(active);
			if (condition == null)
				return;
			string newVariableCode, newConditionCode;
			GetResultCode(ea.NewElementBuilder(), active, condition, out newVariableCode, out newConditionCode);
			newConditionCode = newConditionCode.Replace(TextCommands.Caret, string.Empty);
			SourceRange conditionRange = condition.Range;
			_PreviewRanges.Add(conditionRange);
			if (_PreviewWindow != null)
				_PreviewWindow.HidePreview();
			_PreviewWindow = new CodePreviewWindow(ea.TextView, conditionRange.Start);
			_PreviewWindow.AddCode(newConditionCode);
			_PreviewWindow.ShowPreview();
		}
		/// <summary>
		/// Ranges struck out while a preview shows. Index 0 is the removed initializer or
		/// assignment; index 1, when present, is the if being replaced.
		/// </summary>
		private SourceRangeCollection _PreviewRanges;
		/// <summary>
		/// Window showing the replacement code; null when no preview is open.
		/// </summary>
		private CodePreviewWindow _PreviewWindow;
		/// <summary>
		/// For a declaration, range 0 runs from the end of the name, or of the type in Basic where
		/// the type follows the name, to the end of the value. In `int x = 5;` it covers ` = 5`.
		/// The paint handler is subscribed only when _HandlingEditorForegroundPaint is not yet set.
		/// </summary>
		private void PreparePreview(PrepareRefactoringPreviewEventArgs ea, RedundantAssignmentType assignmentType) {
			LanguageElement active = GetValidActiveElement(ea.Element);
			if (active == null)
				return;
			_AssignmentType = assignmentType;
			_PreviewRanges = new SourceRangeCollection();
			if (active.ElementType == LanguageElementType.InitializedVariable) {
				InitializedVariable var = (InitializedVariable)active;
				if (SolriNex.Language.IsBasic) {
					_PreviewRanges.Add(new SourceRange(var.TypeRange.End, var.Expression.Range.End));
				} else
					_PreviewRanges.Add(new SourceRange(var.NameRange.End, var.Expression.Range.End));
			} else if (active.ElementType == LanguageElementType.Assignment) {
				_PreviewRanges.Add(active.Range);
			}
			if (!_HandlingEditorForegroundPaint) {
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			CreatePreviewWindow(ea, active);
			InvalidatePreviews(ea);
		}
		private void rpRemoveAssignment_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
			PreparePreview(ea, RedundantAssignmentType.Field);
		}
		/// <summary>
		/// Shared by both providers. The old ranges are invalidated before they are cleared so the
		/// strike-through marks get repainted away; clearing first would make InvalidatePreviews
		/// return early and leave the marks on screen.
		/// </summary>
		private void rpRemoveAssignment_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
			if (_PreviewWindow != null) {
				_PreviewWindow.HidePreview();
				_PreviewWindow = null;
			}
			if (_HandlingEditorForegroundPaint) {
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			InvalidatePreviews(ea);
			_PreviewRanges = null;
		}
		/// <summary>
		/// Inflates each range's screen rectangle by two space widths sideways and one line height
		/// vertically before invalidating it. For example, with SpaceWidth 7 and LineHeight 16,
		/// each side grows by 14 and 16 pixels.
		/// </summary>
		private void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
			if (_PreviewRanges == null)
				return;
			int horzValue = ea.TextView.SpaceWidth * 2;
			int vertValue = ea.TextView.LineHeight;
			foreach (SourceRange range in _PreviewRanges) {
				Rectangle screenRect = ea.TextView.GetRectangleFromRange(range);
				screenRect.Inflate(horzValue, vertValue);
				ea.TextView.Invalidate(screenRect);
			}
		}
		/// <summary>
		/// Draws a strike-through over range 0 and, when exactly two ranges exist, over the if as
		/// well. The painter is disposed after each paint.
		/// </summary>
		private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
			if (_PreviewRanges == null || _PreviewRanges.Count == 0)
				return;
			SourceRange range = _PreviewRanges[0];
			using (StrikeThrough strikeThrough = new StrikeThrough()) {
				strikeThrough.TextView = ea.TextView;
				strikeThrough.FillColor = RefactorColors.StrikeThrough;
				strikeThrough.Range = range;
				strikeThrough.Paint(ea.Graphics);
				if (_PreviewRanges.Count == 2) {
					SourceRange rangePreview = _PreviewRanges[1];
					strikeThrough.Range = rangePreview;
					strikeThrough.Paint(ea.Graphics);
				}
			}
		}
		private void rpInitializeConditionally_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
			ea.Availability = GetAvailability(ea, RedundantAssignmentType.Conditional);
		}
		private void rpInitializeConditionally_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
			PreparePreview(ea, RedundantAssignmentType.Conditional);
		}
		/// <summary>
		/// True while the paint handler is subscribed, so repeated previews do not subscribe it
		/// twice and hiding unsubscribes it only once.
		/// </summary>
		private bool _HandlingEditorForegroundPaint;
		#region SolriNex Component

		/// <summary>
		/// Container that owns both providers created in InitializeComponent.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Creates both providers inside the container and wires their events. The two share the
		/// Apply and HidePreview handlers and differ only in their availability check and preview
		/// type. The texts set here are overwritten afterwards by LoadUserInterfaceText.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.rpRemoveAssignment = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.rpInitializeConditionally = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpRemoveAssignment)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpInitializeConditionally)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			//
			// rpRemoveAssignment
			//
			this.rpRemoveAssignment.ActionHintText = "$Remove Assignment";
			this.rpRemoveAssignment.AutoActivate = true;
			this.rpRemoveAssignment.AutoUndo = true;
			this.rpRemoveAssignment.Description = "$Removes redundant initialization of a variable.";
			this.rpRemoveAssignment.ProviderName = "Remove Redundant Assignment";
			this.rpRemoveAssignment.Register = true;
			this.rpRemoveAssignment.SupportsAsyncMode = false;
			this.rpRemoveAssignment.Apply += new ApplyRefactoringEventHandler(this.rpRemoveAssignment_Apply);
			this.rpRemoveAssignment.HidePreview += new HideRefactoringPreviewEventHandler(this.rpRemoveAssignment_HidePreview);
			this.rpRemoveAssignment.CheckAvailability += new CheckAvailabilityEventHandler(this.rpRemoveAssignment_CheckAvailability);
			this.rpRemoveAssignment.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpRemoveAssignment_PreparePreview);
			//
			// rpInitializeConditionally
			//
			this.rpInitializeConditionally.ActionHintText = "Initialize Conditionally";
			this.rpInitializeConditionally.AutoActivate = true;
			this.rpInitializeConditionally.AutoUndo = true;
			this.rpInitializeConditionally.Description = "Moves the initialization to an else block of the subsequent conditional expressio" +
				"n.";
			this.rpInitializeConditionally.ProviderName = "Initialize Conditionally";
			this.rpInitializeConditionally.Register = true;
			this.rpInitializeConditionally.SupportsAsyncMode = false;
			this.rpInitializeConditionally.Apply += new ApplyRefactoringEventHandler(this.rpRemoveAssignment_Apply);
			this.rpInitializeConditionally.HidePreview += new HideRefactoringPreviewEventHandler(this.rpRemoveAssignment_HidePreview);
			this.rpInitializeConditionally.CheckAvailability += new CheckAvailabilityEventHandler(this.rpInitializeConditionally_CheckAvailability);
			this.rpInitializeConditionally.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpInitializeConditionally_PreparePreview);
			((System.ComponentModel.ISupportInitialize)(this.rpRemoveAssignment)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpInitializeConditionally)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		/// <summary>
		/// Provider for moving an initialization into an else branch; like rpRemoveAssignment, it
		/// exists only after InitializeComponent has run.
		/// </summary>
		private RefactoringProvider rpInitializeConditionally;
		#endregion
	}
}
