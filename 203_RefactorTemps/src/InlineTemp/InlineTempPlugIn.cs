/*
 * Implements an Inline Temp refactoring. A local whose value comes from one initializer, or from
 * one assignment, has each use replaced by that value's source text, and its declaration (with the
 * assignment) is deleted. The CheckAvailability handler clears the shared fields and runs a chain
 * of checks; on success these leave _Declaration, _Reference, _Assignment, _VariableValue and a
 * cached use list in fields. Apply reads those fields, so it depends on an earlier successful
 * availability pass, and it clears them again when it finishes. The edit first computes every
 * replacement string, then binds the ranges to delete, rewrites the uses from last to first, and
 * deletes the declaration and any redundant write-backs inside one undo unit. The preview handlers
 * subscribe to editor painting to draw insert marks, strike-throughs and an arrow, and unsubscribe
 * when the preview is hidden.
 */
using System;
using System.Drawing;
using System.Collections;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
using DevExpress.SolriNex.Interop.OLE.Helpers;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_Temps.InlineTemp
{
	public partial class InlineTempPlugIn : StandardPlugIn
	{
		#region InitializePlugIn
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#endregion

		#region Component Designer generated code

		public InlineTempPlugIn() : base()
		{
			// This call is required by the Component.  (CRDesigner support)
			InitializeComponent();
			// InitializeComponent must create the provider and hint before LoadUserInterfaceText
			// assigns their text, so these two calls keep this order.
			LoadUserInterfaceText();
		}

		/// <summary>
		/// Replaces the placeholder texts set by the designer with the shared UI strings for the
		/// provider and its action hint. The code-issue message stays a literal.
		/// </summary>
		public void LoadUserInterfaceText()
		{
			rpInlineTemp.Description = DevExpress.Refactor.Core.UI.InlineTemp.Description;
			rpInlineTemp.DisplayName = DevExpress.Refactor.Core.UI.InlineTemp.Name;
			hntInlineTemp.Feature = SharedText.Refactoring;
			hntInlineTemp.Text = DevExpress.Refactor.Core.UI.InlineTemp.Name;
			rpInlineTemp.CodeIssueMessage = "Can inline temporary variable";
		}

		private System.ComponentModel.IContainer components = null;
		private DevExpress.Refactor.Core.RefactoringProvider rpInlineTemp;
		private DevExpress.SolriNex.PlugInCore.ActionHint hntInlineTemp;

		/// <summary>
		/// Creates the provider and the hint, and connects five provider events to handlers below:
		/// CheckAvailability, PreparePreview, GetAvailabilityContextString, HidePreview and Apply.
		/// AutoUndo is off, and ApplyRefactoring opens its own parent undo unit around the edits.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.rpInlineTemp = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.hntInlineTemp = new DevExpress.SolriNex.PlugInCore.ActionHint(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpInlineTemp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.hntInlineTemp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpInlineTemp
			// 
			this.rpInlineTemp.ActionHintText = "";
			this.rpInlineTemp.AutoActivate = true;
			this.rpInlineTemp.AutoUndo = false;
			this.rpInlineTemp.Description = "$Replaces all references to this local with its initial value.";
			this.rpInlineTemp.ProviderName = "Inline Temp";
			this.rpInlineTemp.Register = true;
			this.rpInlineTemp.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpInlineVariable_CheckAvailability);
			this.rpInlineTemp.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpInlineTemp_ShowPreview);
			this.rpInlineTemp.GetAvailabilityContextString += new DevExpress.Refactor.Core.GetAvailabilityContextStringEventHandler(this.rpInlineTemp_GetAvailabilityContextString);
			this.rpInlineTemp.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpInlineTemp_HidePreview);
			this.rpInlineTemp.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpInlineVariable_Execute);
			this.hntInlineTemp.Color = System.Drawing.Color.Red;
			this.hntInlineTemp.Feature = null;
			this.hntInlineTemp.OptionsPath = null;
			this.hntInlineTemp.ResetDisplayCountOnStartup = false;
			this.hntInlineTemp.Text = "$Inline Temp";
			((System.ComponentModel.ISupportInitialize)(this.rpInlineTemp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.hntInlineTemp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

		/// <summary>
		/// The use chosen by the availability pass. Apply runs only when it is set (CheckFields),
		/// and CheckForReferencesBetweenAssignment tests only this one use.
		/// </summary>
		private LanguageElement _Reference;
		/// <summary>
		/// The local being inlined: either an InitializedVariable or a plain Variable.
		/// </summary>
		private LanguageElement _Declaration;
		/// <summary>
		/// For a plain declaration, the first assignment found by GetAssignmentsCount. Its right
		/// side then supplies the value.
		/// </summary>
		private LanguageElement _Assignment;
		/// <summary>
		/// Bound deletion ranges of write-back assignments collected by
		/// IsElementReferenceExpression. RemoveRedundantElements deletes them after the uses are
		/// replaced.
		/// </summary>
		private SourceRangeCollection _ElementsToRemove;
		/// <summary>
		/// Unbound ranges of the same write-backs. The preview uses them to tell whether a use lies
		/// inside one.
		/// </summary>
		private SourceRangeCollection _ElementsToRemovePreview;
		/// <summary>
		/// Deletion range of the declaration. BindRanges binds it to the document so that
		/// replacements made earlier in the edit shift it.
		/// </summary>
		private SourceRange _DeclarationRange;
		private SourceRange _AssignmentRange;
		/// <summary>
		/// Range of the first kept use, set in GetAllReferences. After the edit the caret moves to
		/// it.
		/// </summary>
		private SourceRange _ReferenceRange;
		/// <summary>
		/// Range of the statement after _Assignment, taken while the tree is still unedited.
		/// RemoveDeclaration uses its start when the assignment directly follows the declaration.
		/// </summary>
		private SourceRange _NextSiblingRange;
		/// <summary>
		/// Cache of the filtered use list. Once set, GetAllReferences returns it whatever
		/// declaration is passed, and only InitializeFields clears it.
		/// </summary>
		private ArrayList _DeclarationReferences;
		/// <summary>
		/// Source text of the value that is written over each use.
		/// </summary>
		private string _VariableValue;
		private bool _IsUsingStatementParent;
		private bool _AreReferencesInsideUsing;
		private bool _AreReferencesOutsideUsing;
		private bool _SecondDeclarationExists;
		/// <summary>
		/// Set when the value is a BinaryOperatorExpression. ModifyReferences then checks whether
		/// the operators around a use need parentheses.
		/// </summary>
		private bool _IsBinaryExpression;
		/// <summary>
		/// Set when exactly one use exists. The context string handler reports it as "1".
		/// </summary>
		private bool _IsSingleReference;
		/// <summary>
		/// Guards against subscribing to EditorPaintForeground a second time.
		/// </summary>
		private bool _HandlingEditorForegroundPaint;
		/// <summary>
		/// Uses drawn by the preview. The PreparePreview handler fills this lazily.
		/// </summary>
		private ArrayList _PreviewReferences;
		private Arrow90 _Arrow90;
		private TextDocument _Document;

		/// <summary>
		/// Keeps a use only when its own using-statement placement matches _IsUsingStatementParent.
		/// Through the two flags it records on which side of that split each use fell, kept or not,
		/// and DeleteDeclaration later reads those flags.
		/// </summary>
		private void AddReferenceToList(ArrayList list, LanguageElement reference)
		{
			if(list == null || reference == null)
				return;

			if(_IsUsingStatementParent)
			{
				if(IsUsingStatementParent(reference))
				{
					list.Add(reference);
					_AreReferencesInsideUsing = true;
				}	
				else
					_AreReferencesOutsideUsing = true;
			}
			else
			{
				if(!IsUsingStatementParent(reference))
				{
					list.Add(reference);
					_AreReferencesOutsideUsing = true;
				}	
				else	
					_AreReferencesInsideUsing = true;
			}
		}

		/// <summary>
		/// Refuses a use that is the target of an assignment expression, as t in (t = 5). A use on
		/// the right side is accepted.
		/// </summary>
		private bool IsPossibleForAssignmentExpression(AssignmentExpression assignment, LanguageElement reference)
		{
			if(assignment == null || reference == null)
				return false;

			if(assignment.LeftSide == reference)
				return false;

			return true;
		}

		/// <summary>
		/// Decides whether a use of the form t.Member may take the value. Binary, primitive and
		/// unary values are refused, as is the case with no value. For example, t = a + b with
		/// t.ToString() would become a + b.ToString(), which binds differently.
		/// </summary>
		private bool IsPossibleForMethodReferenceExpression()
		{
			if(_Declaration == null)
				return false;

			Expression expression = GetVariableExpression();
			if(expression == null)
				return false;

			if(expression is BinaryOperatorExpression || expression is PrimitiveExpression || 
				expression is UnaryOperatorExpression)
					return false;

			return true;
		}

		/// <summary>
		/// True when the value's source text equals the temp's name, as in int t = t. The
		/// comparison ignores case when the active language is not case-sensitive.
		/// </summary>
		private bool IsTempSelfInitialized()
		{
			if(_Declaration == null)
				return false;

			string declarationName = _Declaration.Name;
			Expression expression = GetVariableExpression();
			string expressionValue = Document.GetText(expression.Range);
			bool case_sensetive = SolriNex.Language.IsCaseSensitive;
				
			if(string.Compare(declarationName, expressionValue, !case_sensetive) == 0)
				return true;

			return false;
		}

		/// <summary>
		/// Called for a use passed by ref or out. It succeeds only when the value is itself a
		/// reference to an element, so that element can be passed directly. It also looks, within
		/// the member holding the use, for assignments that write the temp back into that element,
		/// such as x = t after int t = x; Foo(ref t). Once the argument becomes x, such an
		/// assignment reads x = x, so its range is stored for deletion and for the preview.
		/// </summary>
		private bool IsElementReferenceExpression(LanguageElement refParent)
		{
			bool res = false;

			Expression expression = GetVariableExpression();
			if(expression is ElementReferenceExpression)
			{
				res = true;
				IElement declaration = expression.GetDeclaration();
				LanguageElement statement = null;
				if(declaration != null)
				{
					statement = declaration.ToLanguageElement();
				}
				if(statement != null)
				{
					ReferenceSearcher searcher = new ReferenceSearcher();
					LanguageElementCollection references = searcher.FindReferences(refParent.GetParentMethodOrPropertyOrEvent(), statement);
					if(references != null && references.Count > 0)
					{
						// Each call replaces both collections, so only the write-backs found by
						// the most recent ref or out use are kept.
						_ElementsToRemove = new SourceRangeCollection();
						_ElementsToRemovePreview = new SourceRangeCollection();
						foreach(LanguageElement element in references)
						{
							LanguageElement tempParent = element.Parent;
							if(tempParent is Assignment)
							{
								Assignment tempAssig = (Assignment)tempParent;
								if(tempAssig.LeftSide.Range == element.Range && 
									tempAssig.Expression.Name == _Declaration.Name)
								{
									SourceRange deleteRange = ElementDeletion.GetDeletionRange(tempParent);
									SourceRange temp = deleteRange.Clone();
									// Bound so the range follows its text while uses earlier in
									// the document are rewritten.
									temp.BindToCode(SolriNex.Documents.ActiveTextDocument);
									_ElementsToRemove.Add(temp);
									_ElementsToRemovePreview.Add(tempParent.Range.Clone());
								}
							}
						}
					}
				}
			}
			return res;
		}

		private void CheckForSecondDeclaration(LanguageElement reference)
		{
			if(reference == null)
				return;
		}

		private bool CheckReferenceUsingParent()
		{
			if(_Reference == null)
				return false;

			return true;
		}

		/// <summary>
		/// Refuses when any kept use sits in a place where an expression cannot stand in for it.
		/// Each use is tested independently, and the first refusal returns false.
		/// </summary>
		private bool CheckReferencesParents()
		{
			if(_Declaration == null)
				return false;

			Expression variableExpression = GetVariableExpression();

			ArrayList references = GetAllReferences(_Declaration);
			for(int i = 0; i < references.Count; i++)
			{
				LanguageElement element = (LanguageElement)references[i];     
				LanguageElement parent = element.Parent;
				
				if(parent != null)
				{
					// A ref or out argument needs a variable, so only an element-reference value
					// qualifies (see IsElementReferenceExpression).
					if(parent is ArgumentDirectionExpression)
					{
						if(((ArgumentDirectionExpression)parent).Direction == ArgumentDirection.Ref || 
							((ArgumentDirectionExpression)parent).Direction == ArgumentDirection.Out)
						{
							if(!IsElementReferenceExpression(parent))
								return false;
						}
					}
					if(parent.ElementType == LanguageElementType.Comment)
						return false;
					// Covers increment, decrement and unary operators other than logical
					// inversion. The use is refused when its grandparent is missing, or is a
					// statement other than an assignment or method call. It is also refused when
					// the grandparent is another unary operator and the value is not a base
					// reference, or when the value is primitive or unary. For example, t++ with
					// int t = 5 would become 5++.
					if(parent is UnaryOperatorExpression || parent is UnaryIncrement || parent is UnaryDecrement)
					{
						if(!(parent is LogicalInversion))
						{
							LanguageElement _parent = parent.Parent;
							if(_parent == null || (_parent is Statement && !(_parent is Assignment) && 
									!(_parent is MethodCall) && !(_parent is MethodCallExpression)))
								return false;

							if(_parent is UnaryOperatorExpression && !(variableExpression is BaseReferenceExpression))
								return false;

							if(variableExpression is PrimitiveExpression)
								return false;

							if(variableExpression is UnaryOperatorExpression)
								return false;
						}
					}
					if(parent is MethodReferenceExpression && !IsPossibleForMethodReferenceExpression())
						return false;
					if(parent is AssignmentExpression && 
						!IsPossibleForAssignmentExpression((AssignmentExpression)parent, element))
							return false;
					// Uses inside fixed or using statements are refused outright.
					if(element.GetParent(LanguageElementType.Fixed) != null)
						return false;
					if(element.GetParent(LanguageElementType.UsingStatement) != null)
						return false;

					if(parent.ElementType == LanguageElementType.Comment)
						return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Succeeds only when at least one use survives the filtering in GetAllReferences.
		/// </summary>
		private bool CheckCountOfReferences()
		{
			if(_Declaration == null)
				return false;

			ArrayList tempReferences = GetAllReferences(_Declaration);
			if(tempReferences == null || tempReferences.Count == 0)
				return false;

			return true;
		}

		/// <summary>
		/// Refuses when the caret line, once its leading spaces are trimmed and it is lowercased,
		/// starts with "next ". This is the Basic loop closer that names the loop variable, as in
		/// Next i.
		/// </summary>
		private bool CheckForReferenceInNextStatement(LanguageElement active)
		{
			if(active == null)
				return false;

			string tempText =  Document.GetLine(active.Range.Start.Line).TrimStart().ToLower();
			if(tempText != null && tempText.StartsWith("next "))
				return true;

			return false;
		}

		/// <summary>
		/// Takes the first use that is an ElementReferenceExpression as _Reference. When there is
		/// none, _Reference keeps whatever value it had.
		/// </summary>
		private void GetReferenceForVariable(ArrayList references)
		{
			for(int i = 0; i < references.Count; i++)
			{
				ElementReferenceExpression reference = references[i] as ElementReferenceExpression;
				if(reference != null)
				{
					_Reference = reference;
					return;
				}
			}
		}

		private LanguageElement GetLocalDeclaration(LanguageElement element)
		{
			if(element == null)
				return null;

			return SolriNex.Refactoring.FindLocalDeclaration(element);
		}

		/// <summary>
		/// For each use of the local in its method or accessor, takes the nearest enclosing
		/// Assignment statement and keeps it, once only, when its left side has the local's name.
		/// So t = t + 1 counts once even though t appears twice, and x = t does not count.
		/// </summary>
		private ArrayList CollectAssignments(LanguageElement declaration)
		{
			ArrayList res = new ArrayList();

			if(declaration == null)
				return res;

			LanguageElement declarationParent = declaration.GetParentMethodOrAccessor();
			ArrayList references = SolriNex.Refactoring.FindAllLocalReferences(declarationParent, declaration);
			if(references == null)
				return res;

			for(int i = 0; i < references.Count; i++)
			{
				LanguageElement reference = (LanguageElement)references[i];
				Assignment node = reference.GetParent(LanguageElementType.Assignment) as Assignment;
				if(node != null && node.LeftSide != null && node.LeftSide.Name == reference.Name && 
					!res.Contains(node))
						res.Add(node);
			}

			return res;
		}

		/// <summary>
		/// Returns -1 for a null use and 0 when no assignment exists. Otherwise it returns the
		/// number of assignments whose using-statement placement matches _IsUsingStatementParent.
		/// As a side effect, the first such assignment becomes _Assignment and the range of the
		/// statement after it is saved, so callers depend on this call for the assignment as well
		/// as the count.
		/// </summary>
		private int GetAssignmentsCount(LanguageElement declaration, ElementReferenceExpression reference)
		{
			if(reference == null)
				return -1;

			ArrayList reses = CollectAssignments(declaration);
			if(reses == null || reses.Count == 0)
				return 0;

			ArrayList tempArrayList = new ArrayList();

			for(int i = 0; i < reses.Count; i++)
			{
				LanguageElement element = reses[i] as LanguageElement;
				if(element != null)
				{
					if(_IsUsingStatementParent)
					{
						if(IsUsingStatementParent(element))
							tempArrayList.Add(element);
					}
					else
					{
						if(!IsUsingStatementParent(element))
							tempArrayList.Add(element);
					}
				}
			}

			if(tempArrayList.Count > 0)
			{
				_Assignment = tempArrayList[0] as LanguageElement;
				_NextSiblingRange = (_Assignment != null && _Assignment.NextSibling != null) ? 
					_Assignment.NextSibling.Range : SourceRange.Empty;
			}

			return tempArrayList.Count;
		}

		/// <summary>
		/// Finds the uses of the local in its method or accessor. For a plain declaration it drops
		/// assignment targets (the t in t = ...), since that assignment supplies the value; for an
		/// InitializedVariable such targets stay. The range of the first kept use goes to
		/// _ReferenceRange.
		/// </summary>
		private ArrayList GetAllReferences(LanguageElement declaration)
		{
			ArrayList res = new ArrayList();

			if(declaration == null)
				return res;
			// avoid multiple calls
			if(_DeclarationReferences != null)
				return _DeclarationReferences;

			LanguageElement declarationParent = declaration.GetParentMethodOrAccessor();

			ArrayList declarationReferences = SolriNex.Refactoring.FindAllLocalReferences(declarationParent, declaration);
			// The raw result is cached before filtering. When it is null or empty, a new empty
			// list is returned while the cache keeps that raw result.
			_DeclarationReferences = declarationReferences;
			if(declarationReferences == null || declarationReferences.Count == 0)
				return res;

			bool setReferenceRange = false;
			for(int i = 0; i < declarationReferences.Count; i++)
			{
				LanguageElement memberRef = declarationReferences[i] as LanguageElement;
				if(memberRef != null)
				{
					if(memberRef.Parent is Assignment && !(declaration is InitializedVariable))
					{
						Assignment assignment = (Assignment)memberRef.Parent;
						if(assignment.LeftSide.Range == memberRef.Range)
							continue;
					}
					if(!setReferenceRange)
					{
						setReferenceRange = true;
						_ReferenceRange = memberRef.Range.Clone();
					}
					AddReferenceToList(res, memberRef);
				}
			}

			_DeclarationReferences = res;

			return res;
		}

		/// <summary>
		/// Handles the caret on a use. The checks run left to right, so IsRightReference fills
		/// _Declaration, _Assignment and _VariableValue before CheckReferencesParents and
		/// CheckCountOfReferences read them. The use must also sit in a method, property or event,
		/// lie outside loop headers, match any selection exactly, and not be on a Basic Next line.
		/// </summary>
		private bool GetAvailabilityForReference(TextViewSelection selection, SourcePoint caret, LanguageElement active)
		{
			if(active == null)
				return false;

			if(IsUsingStatementParent(active))
				_IsUsingStatementParent = true;

			if(!CheckReferenceLocation((ElementReferenceExpression)active))
				return false;

			if(IsRightReference(active) && active.GetParentMethodOrPropertyOrEvent() != null && 
				CheckParentLoop(active) && IsValidReferenceSelection(selection, caret, active) &&
				CheckReferencesParents() && CheckCountOfReferences() && !CheckForReferenceInNextStatement(active))
					return true;

			return false;
		}

		/// <summary>
		/// Handles the caret on a plain declaration such as int t. IsRightVariable demands exactly
		/// one assignment and fills the fields before CheckReferencesParents reads them.
		/// </summary>
		private bool GetAvailabilityForVariable(TextViewSelection selection, SourcePoint caret, LanguageElement active)
		{
			if(active == null)
				return false;

			if(IsUsingStatementParent(active))
				_IsUsingStatementParent = true;

			if(IsRightVariable((Variable)active) && active.GetParentMethodOrAccessor() != null &&
				CheckParentLoop(active) && IsValidVariableSelection(selection, caret, (Variable)active) &&
				CheckReferencesParents() && CheckCountOfReferences())
					return true;

			return false;
		}

		/// <summary>
		/// Handles the caret on a declaration with an initializer. There is no
		/// CheckCountOfReferences here because IsRightInitializedVariable already requires at least
		/// one use.
		/// </summary>
		private bool GetAvailabilityForInitializedVariable(TextViewSelection selection, SourcePoint caret, LanguageElement active)
		{
			if(active == null)
				return false;

			if(IsUsingStatementParent(active))
				_IsUsingStatementParent = true;

			if(IsRightInitializedVariable((InitializedVariable)active) &&
				active.GetParentMethodOrAccessor() != null && CheckParentLoop(active) && 
				IsValidVariableSelection(selection, caret, (Variable)active) &&
				CheckReferencesParents())
					return true;

			return false;
		}

		/// <summary>
		/// Gives the start point of the span checked in CheckForReferencesBetweenLastReference: the
		/// assignment statement when there is one, otherwise the declaration. With an assignment,
		/// its left side (the temp) is added to the list of elements the value reads, so a later
		/// write to the temp before its last use also counts.
		/// </summary>
		private LanguageElement GetFirstElement(ref ArrayList lReferences)
		{
			LanguageElement res = _Declaration;

			if(_Assignment != null && _Assignment is Assignment)
			{
				res = _Assignment;
				Expression expression = ((Assignment)_Assignment).LeftSide;
				if(expression == null)
					return res;

				
				if(expression is ElementReferenceExpression)
					lReferences.Add(expression);
			}

			return res;
		}

		/// <summary>
		/// Returns the last kept use in list order, or null when there is none.
		/// </summary>
		private LanguageElement GetLastReference()
		{
			ArrayList references = GetAllReferences(_Declaration);
			if(references == null || references.Count == 0)
				return null;

			return references[references.Count-1] as LanguageElement;	
		}

		/// <summary>
		/// Asks _Assignment.Parents about each use and returns true at the first true answer. A use
		/// inside the statement that assigns the temp therefore refuses the refactoring.
		/// </summary>
		private bool AreReferencesInAssigment(LanguageElement active, ArrayList references)
		{
			if(active == null || _Assignment == null || references == null || references.Count == 0)
				return false;
			
			for(int i = 0; i < references.Count; i++)
			{
				LanguageElement reference = references[i] as LanguageElement;
				if(reference != null)
				{
					if(_Assignment.Parents(reference) == true)
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Applies when the assignment's parent differs from the declaration's parent, compared by
		/// range. Every use must then lie inside the statement that GetParentParentingStatement
		/// gives for the assignment's parent, or inside that parent itself when none is found.
		/// Parents with equal ranges impose no limit.
		/// </summary>
		private bool CheckForEqualParents(ArrayList references)
		{
			if(_Declaration == null || _Assignment == null || references == null)
				return false;
			
			LanguageElement declarationParent = _Declaration.Parent;
			LanguageElement assignmentParent = _Assignment.Parent;
			if(declarationParent.Range != assignmentParent.Range)
			{
				LanguageElement parent = assignmentParent.GetParentParentingStatement();
				if(parent == null)
					parent = assignmentParent;
				for(int i = 0; i < references.Count; i ++)
				{
					LanguageElement element = (LanguageElement)references[i];      
					if(!parent.Range.Contains(element.Range))
						return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Applies when the value reads a variable declared directly in a using statement. Each use
		/// of the temp must then lie inside that using statement's range, because outside it the
		/// inlined variable is out of scope. Other elements the value reads impose nothing.
		/// </summary>
		private bool CheckExpressionReferences(ArrayList references, ArrayList declarationReferences)
		{
			if(references == null || declarationReferences == null)
				return false;

			for(int i = 0; i < references.Count; i++)
			{
				LanguageElement expressionReference = references[i] as LanguageElement;
				if(expressionReference != null)
				{
					LanguageElement expDeclaration = expressionReference.GetDeclaration(true) as LanguageElement;
					if(expDeclaration != null && expDeclaration.Parent is UsingStatement)
					{
						SourceRange usingRange = expDeclaration.Parent.Range;
						foreach(LanguageElement exprRef in declarationReferences)
						{
							if(usingRange.Contains(exprRef.Range) == false)
								return false;
						}
					}
				}
			}

			return true;
		}
		
		/// <summary>
		/// Examines the nodes between the declaration and the assignment (or, without an
		/// assignment, the chosen use) under the parent of the active element's statement. With an
		/// assignment, it refuses when AnalyzeElementReferencesUse reports _Reference among those
		/// nodes, as in int t; Use(t); t = 5. Without one, it refuses when
		/// AnalyzeElementReferencesAssign reports an assignment there, unless the value is an
		/// element reference. Having no value or no nodes raises no objection.
		/// </summary>
		private bool CheckForReferencesBetweenAssignment(LanguageElement active)
		{
			if(active == null || _Declaration == null)
				return false;

			Expression expression = GetVariableExpression();
			if(expression == null)
				return true;

			ArrayList references = new ArrayList();
			references.Add(_Reference);
			if(references.Count == 0)
				return true;

			LanguageElement activeParent = active.GetParentingStatementParent();

			ArrayList nodesBetweenTarget = new ArrayList();
			if(_Assignment != null)
				nodesBetweenTarget = NearestElementDetection.GetNodesBetweenTarget(activeParent, _Declaration, _Assignment);
			else
				nodesBetweenTarget = NearestElementDetection.GetNodesBetweenTarget(activeParent, _Declaration, _Reference);

			if(nodesBetweenTarget == null || nodesBetweenTarget.Count == 0)
				return true;

			if(_Assignment != null)
			{
				if(NearestElementDetection.AnalyzeElementReferencesUse(nodesBetweenTarget, references))
					return false;
			}
			else
			{
				if(expression is ElementReferenceExpression)
					return true;

				if(NearestElementDetection.AnalyzeElementReferencesAssign(nodesBetweenTarget, references))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Guards against a change to what the value reads between where the value is computed and
		/// the temp's last use. It gathers the elements the value reads and starts at the
		/// assignment or declaration. It refuses when AnalyzeElementReferencesAssign reports a
		/// write to one of them among the nodes up to the last use, or when a Basic call passes one
		/// ByRef. For int t = a; a = 5; Use(t), inlining would make Use read the new a, so it is
		/// refused.
		/// </summary>
		private bool CheckForReferencesBetweenLastReference(LanguageElement active, ArrayList declarationReferences)
		{
			if(active == null || _Declaration == null || declarationReferences == null)
				return false;

			Expression relatedExpression = GetVariableExpression();
			if(relatedExpression == null)
				return true;

			ArrayList references = NearestElementDetection.GetExpressionReferences(relatedExpression);
			if(references == null)
				return true;

			if(!CheckExpressionReferences(references, declarationReferences))
				return false;

			LanguageElement firstElement = GetFirstElement(ref references);

			if(firstElement == null || references == null || references.Count == 0)
				return true;

			LanguageElement lastReference = GetLastReference();
			if(lastReference == null)
				return true;

			LanguageElement parent = active.GetParentMethodOrAccessor();

			ArrayList nodesBetweenTarget = NearestElementDetection.GetNodesBetweenTarget(parent, firstElement, lastReference);
			if(nodesBetweenTarget == null || nodesBetweenTarget.Count == 0)
				return true;

			if(NearestElementDetection.AnalyzeElementReferencesAssign(nodesBetweenTarget, references))
				return false;

			if(ChangedInsideMethodCalls(references))
				return false;

			return true;
		}

		/// <summary>
		/// True for a declaration that is a detail node of a using statement, such as the resource
		/// declared in using(var t = ...).
		/// </summary>
		private bool IsDeclarationIsUsing(LanguageElement element)
		{
			if(element == null)
				return false;

			if(element.Parent is UsingStatement && element.IsDetailNode)
				return true;

			return false;
		}

		/// <summary>
		/// Gets the arguments of a statement-level or expression-level call. Any other element
		/// gives an empty collection.
		/// </summary>
		private ExpressionCollection GetMethodCallArguments(LanguageElement methodCall)
		{
			if(methodCall is MethodCall)
				return ((MethodCall)methodCall).Arguments;
			else if(methodCall is MethodCallExpression)
				return ((MethodCallExpression)methodCall).Arguments;
			else
				return new ExpressionCollection();
		}

		/// <summary>
		/// Basic declares ByRef only on the method, so the call is resolved to its declaration. The
		/// argument's position then picks the declared parameter, which is why both counts must
		/// match. For Foo(a, b) against Sub Foo(x, ByRef y), b sits at index 1, maps to y, and the
		/// result is true. A call with a different number of arguments than declared parameters
		/// gives false.
		/// </summary>
		private bool IsByRefArgument(LanguageElement reference, LanguageElement parentMethodCall)
		{
			if(reference == null || parentMethodCall == null)
				return false;

			if(!SolriNex.Language.IsBasic)
				return false;

			IElement tempMethod = SolriNex.Source.GetDeclaration(parentMethodCall);
			Method method = null;

			if(tempMethod != null)
			{
				method = tempMethod.ToLanguageElement() as Method;
			}
		
			if(method == null)
				return false;

			LanguageElementCollection methodDeclParams = method.Parameters;
			ExpressionCollection methodCallParams = GetMethodCallArguments(parentMethodCall);

			if(methodCallParams == null || methodCallParams.Count == 0 ||
				methodDeclParams == null || methodDeclParams.Count == 0 ||
				methodCallParams.Count != methodDeclParams.Count)
					return false;

			int index = methodCallParams.IndexOf(reference);
			if(index == -1)
				return false;

			Param param = methodDeclParams[index] as Param;
			if(param == null)
				return false;

			return param.IsReferenceParam;
		}

		/// <summary>
		/// True when a method call in the member may change what the value reads: one of the
		/// elements it reads is passed ByRef (see IsByRefArgument).
		/// </summary>
		private bool ChangedInsideMethodCalls(ArrayList references)
		{
			if(references == null || references.Count == 0 || _Declaration == null)
				return false;
			LanguageElement scope = _Declaration.GetParentMethodOrAccessor();
			if(scope == null)
				return false;

			foreach(LanguageElement reference in references)
			{
				IElement declaration = reference.GetDeclaration(false);
				if(declaration == null)
					continue;
				// Each use of a read element in the member is passed together with its direct
				// parent as the call, so only uses that are themselves arguments can match.
				IElementCollection uses = declaration.FindAllReferences(scope);
				if(uses == null)
					continue;
				foreach(IElement use in uses)
				{
					LanguageElement element = use.ToLanguageElement();
					if(element != null && IsByRefArgument(element, element.Parent))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The value can stand in for the temp: there is one, and it writes nothing (an assignment,
		/// increment or decrement in it would run again at every use).
		/// </summary>
		private bool IsValidExpression(Expression expression, ArrayList references)
		{
			if(expression == null || references == null)
				return false;
			return !HasWrites(expression);
		}

		/// <summary>
		/// Depth-first search through detail nodes and child nodes for an assignment expression,
		/// increment or decrement. For example, list[i++] or (x = 3) + 1 is found to write.
		/// </summary>
		private bool HasWrites(LanguageElement element)
		{
			if(element == null)
				return false;
			if(element is AssignmentExpression || element is UnaryIncrement || element is UnaryDecrement)
				return true;
			foreach(object detail in element.DetailNodes)
				if(HasWrites(detail as LanguageElement))
					return true;
			foreach(object node in element.Nodes)
				if(HasWrites(node as LanguageElement))
					return true;
			return false;
		}

		/// <summary>
		/// The temp keeps one value: none of its uses is the target of an assignment statement.
		/// </summary>
		private bool AreValidReferenceParents(ArrayList references)
		{
			if(references == null)
				return false;
			foreach(object item in references)
			{
				LanguageElement reference = item as LanguageElement;
				if(reference == null)
					continue;
				Assignment assignment = reference.Parent as Assignment;
				if(assignment != null && assignment.LeftSide != null && assignment.LeftSide.Range == reference.Range)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Catches a field write through a value-type temp, as p.X = 5 where p is a struct local.
		/// After inlining, that write would go to a temporary copy of the value. It first resolves
		/// the declared type and continues only for value types.
		/// </summary>
		private bool AreStructDeclarationPropertiesAreChanged(LanguageElement declaration, ArrayList references)
		{
			if(declaration == null || references == null)
				return false;

			IHasType hasType = declaration as IHasType;
			if(hasType == null || hasType.Type == null)
				return false;

			ITypeReferenceExpression element = hasType.Type.GetElementType();
			if(element == null)
				return false;

			ITypeElement type = element.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
			if(type == null)
				return false;

			if(!DefaultValueGenerator.IsValueType(type))
				return false;

			foreach(LanguageElement reference in references)
			{
				Assignment assignment = reference.GetParent(LanguageElementType.Assignment) as Assignment;
				// The use starts at or before the end of the assignment's left side and is the
				// qualifier of its parent, as p in p.X.
				if(assignment != null && assignment.LeftSide != null && 
					!(assignment.LeftSide.Range.End < reference.Range.Start))
				{
					IHasQualifier qR = reference.Parent as IHasQualifier;
					if(qR != null && qR.Qualifier == reference)
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Runs after the type-specific pass has filled _Declaration, _Assignment and
		/// _VariableValue. The checks run in order, and the first failure refuses the refactoring.
		/// </summary>
		private bool CheckCommonAvailability(LanguageElement active)
		{
			if(active == null)
				return false;

			// if short initialize return false;
			if(_Declaration is InitializedVariable && ((InitializedVariable)_Declaration).IsShortInitialize)
				return false;

			if(_Declaration != null)
			{
				LanguageElement parent = _Declaration.Parent;
				if(parent is Fixed)
					return false;
			}
			
			if(_Declaration is LetExpression || _Declaration is QueryIdent)
				return false;

			Expression variableExpression = GetVariableExpression();
			ArrayList references = GetAllReferences(_Declaration);
			if(references == null || references.Count == 0)
				return false;
			if(!IsValidExpression(variableExpression, references))
				return false;
			if(_Declaration is Variable && !(_Declaration is InitializedVariable) && _Assignment != null && !CheckForEqualParents(references))
				return false;
			
			// A compound assignment such as t += x inside a loop is refused, because its result
			// depends on what t held before.
			if(_Assignment != null && _Assignment is Assignment)
			{
				Assignment assignment = _Assignment as Assignment;
				if(assignment != null && assignment.AssignmentOperator != AssignmentOperatorType.Assignment && 
					assignment.ParentLoop != null)
						return false;
			}
			if(!CheckForReferencesBetweenAssignment(active))
				return false;
			if(!CheckForReferencesBetweenLastReference(active, references))
				return false;
			if(IsTempSelfInitialized())// i = i + iA;
				return false;

			// Recorded for the context string. The checks below may still refuse.
			if(references.Count == 1)
				_IsSingleReference = true;
			if(!CheckObjectCreationExpression(references))
				return false;
			if(AreReferencesInAssigment(active, references))//if(i == (i = 1)) i = i++;
				return false;
			if(GetParentLoop(_Declaration))
				return false;
			if(IsDeclarationIsUsing(_Declaration))
				return false;
			if(!AreValidReferenceParents(references))
				return false;
			if(AreStructDeclarationPropertiesAreChanged(_Declaration, references))
				return false;
			if(ElementIndexIsChanged(variableExpression, references))
				return false;

			return true;
		}

		/// <summary>
		/// Dispatches on the element under the caret: a use, a declaration with an initializer, or
		/// a plain declaration. Each type-specific pass fills the fields, and only when it succeeds
		/// does CheckCommonAvailability run on them. Query let variables are refused up front.
		/// </summary>
		private bool GetAvailability(CheckAvailabilityEventArgs ea)
		{
			LanguageElement active = ea.CodeActive;
			if(active == null)
				return false;
			if(active is LetExpression || active.Parent is LetExpression)
				return false;

			bool avail = false;
			if(active is ElementReferenceExpression)
				avail = GetAvailabilityForReference(ea.Selection, ea.Caret, active);
			else if(active is InitializedVariable)
				avail = GetAvailabilityForInitializedVariable(ea.Selection, ea.Caret, active);
			else if(active is Variable && !(active is InitializedVariable))
				avail = GetAvailabilityForVariable(ea.Selection, ea.Caret, active);

			return (avail && CheckCommonAvailability(active));
		}

		private bool CheckReferenceLocation(ElementReferenceExpression active)
		{
			if(active == null)
				return false;
			if(active.Level != 1 && active.Level != 2 && active.IsMulOperator == false)
				return false;

			return true;
		}

		/// <summary>
		/// Finds the local declaration for the use and counts its assignments. An initialized
		/// declaration with no assignments takes the initializer as the value, so int t = a + b
		/// gives "a + b". A plain declaration with exactly one assignment takes that assignment's
		/// right side. Only these accepted cases fill _Declaration, _Reference and _VariableValue.
		/// </summary>
		private bool IsRightReference(LanguageElement active)
		{
			if(active == null)
				return false;

			LanguageElement declaration = GetLocalDeclaration(active);
			int assCount = GetAssignmentsCount(declaration, (ElementReferenceExpression)active);
			if(assCount == 0 && declaration is InitializedVariable)
			{
				SetDeclarationAndReference(active, declaration);
				SetValueFromDeclaration();
				if(CheckReferenceUsingParent())
					return true;
			}
			else if((assCount == 1 && (declaration is Variable && !(declaration is InitializedVariable))) ||
				(assCount == 1 && (declaration is InitializedVariable) && IsUsingStatementParent(active)))
			{
				SetDeclarationAndReference(active, declaration);
				SetValueFromAssignment();
				if(CheckReferenceUsingParent())
					return true;
			}
			
			return false;
		}

		/// <summary>
		/// Handles a plain declaration, which needs at least one use and exactly one assignment.
		/// That assignment's right side becomes the value, and the first element-reference use
		/// becomes _Reference.
		/// </summary>
		private bool IsRightVariable(Variable active)
		{
			if(active == null)
				return false;

			ArrayList references = GetAllReferences(active);
			if(references == null || references.Count == 0)
				return false;

			// A first reference that is not an ElementReferenceExpression gives null, so
			// GetAssignmentsCount returns -1 and the availability pass returns false.
			int assCount = GetAssignmentsCount(active, references[0] as ElementReferenceExpression);
			if(assCount == 1)
			{
				_Declaration = active;
				GetReferenceForVariable(references);
				SetValueFromAssignment();
				if(!CheckReferenceUsingParent())
					return false;
				return true;
			}

			return false;
		}

		/// <summary>
		/// With zero assignments, the initializer is the value. When the first use is not an
		/// ElementReferenceExpression, the count is -1; a method or type reference in that position
		/// is still accepted as _Reference.
		/// </summary>
		private bool IsRightInitializedVariable(InitializedVariable active)
		{
			if(active == null)
				return false;

			ArrayList references = GetAllReferences(active);
			if(references == null || references.Count == 0)
				return false;

			int assCount = GetAssignmentsCount(active, references[0] as ElementReferenceExpression);
			if(assCount == 0)
			{
				GetReferenceForVariable(references);
				_Declaration = active;
				SetValueFromDeclaration();
				if(!CheckReferenceUsingParent())
					return false;
				return true;
			}
			else if(assCount == -1)
			{
				if(references[0] is MethodReferenceExpression || references[0] is TypeReferenceExpression)
				{
					_Declaration = active;
					_Reference = (LanguageElement)references[0];
					SetValueFromDeclaration();
					
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// True when the element is a detail of a for or foreach statement it belongs to directly,
		/// such as the loop variable in the header. An element inside a foreach's collection
		/// expression is not counted.
		/// </summary>
		private bool GetParentForLoop(LanguageElement element)
		{
			if(element == null)
				return false;

			LanguageElement defenition = element.Parent;
			if(defenition == null)
				return false;

			if(defenition is For || defenition is ForEach)
			{
				if(element.IsDetailNode)
				{
					if(defenition is ForEach)
					{
						Expression expr = ((ForEach)defenition).Expression;
						if(expr != null)
						{
							if(expr.Range.Contains(element.Range))
								return false;
						}
					}

					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// True when the element is a detail node and its ParentLoop is a for, foreach, do or while
		/// loop. A null element gives false, so callers may pass an absent assignment.
		/// </summary>
		private bool GetParentLoop(LanguageElement element)
		{
			if(element == null)
				return false;

			LanguageElement parentLoop = element.ParentLoop;
			if(parentLoop == null)
				return false;

			if(parentLoop is For || parentLoop is ForEach || parentLoop is Do || parentLoop is While)
			{
				if(element.IsDetailNode)
					return true;
			}

			return false;
		}

		/// <summary>
		/// When a selection exists, it must cover exactly the use's range. With no selection the
		/// check passes wherever the caret is.
		/// </summary>
		private bool IsValidReferenceSelection(TextViewSelection selection, SourcePoint caret, LanguageElement active)
		{
			if(active == null)
				return false;
			if(selection != null && selection.Exists && selection.LogicalRange != active.Range)
				return false;

			return true;
		}

		/// <summary>
		/// Any selection must lie within the declared name, and the caret must be in the name, as
		/// on t in int t = 5 but not on the 5.
		/// </summary>
		private bool IsValidVariableSelection(TextViewSelection selection, SourcePoint caret, Variable active)
		{
			if(active == null)
				return false;

			SourceRange nameRange = active.NameRange;
			if(selection != null && selection.Exists && nameRange.Contains(selection.Range) == false)
				return false;

			if(nameRange.Contains(caret) == false)
				return false;
			
			return true;
		}

		/// <summary>
		/// Refuses when the active element is a loop-header detail, or when the assignment, if
		/// there is one, is a detail node of its loop.
		/// </summary>
		private bool CheckParentLoop(LanguageElement active)
		{
			if(active == null)
				return false;

			if(GetParentForLoop(active))
				return false;
			if(GetParentLoop(_Assignment))
				return false;

			return true;
		}

		private bool IsValidObjectCreationExpression(ArrayList references)
		{
			if(references == null || references.Count == 0)
				return false;
			// Each inlined copy of an object creation makes a new instance. Only a single use is
			// allowed, and the reference list already excludes a separate assignment.
			if(_Assignment != null && references.Count > 1)
				return false;
			if(_Assignment == null && references.Count > 1)
				return false;

			return true;
		}

		/// <summary>
		/// Only object creation values are limited by use count. Any other value passes.
		/// </summary>
		private bool CheckObjectCreationExpression(ArrayList reference)
		{
			if(_Declaration == null || reference == null || reference.Count == 0)
				return false;

			Expression expression = GetVariableExpression();
			if(expression == null)
				return false;

			if(!(expression is ObjectCreationExpression))
				return true;

			if(IsValidObjectCreationExpression(reference))
				return true;

			return false;
		}

		/// <summary>
		/// True when the element's innermost loop is the same as that of each use and of the
		/// assignment, if any. It reads the cached use list from GetAllReferences.
		/// </summary>
		private bool IsDeclarationAndReferencesAreInsideOfOneLoop(LanguageElement active)
		{
			if(active == null)
				return false;

			LanguageElement instanceJunction = active.ParentLoop;
			ArrayList references = GetAllReferences(active);
			if(references == null || references.Count == 0)
				return false;

			for(int i = 0; i < references.Count; i++)
			{
				LanguageElement memberReference = references[i] as LanguageElement;
				if(memberReference != null)
				{
					LanguageElement memRefJunction = memberReference.ParentLoop;
					if(instanceJunction != memRefJunction)
						return false;
				}
			}

			if(_Assignment != null && instanceJunction != _Assignment.ParentLoop)
				return false;

			return true;
		}

		private bool IsUsingStatementParent(LanguageElement element)
		{
			return false;
		}

		/// <summary>
		/// Handles a use whose declaration lies outside the using-statement placement of the use.
		/// It needs exactly one assignment statement, whose right side becomes _VariableValue, and
		/// it then sets _IsUsingStatementParent.
		/// </summary>
		private bool InsideUsingStatement(LanguageElement active)
		{
			if(active == null)
				return false;

			if(IsUsingStatementParent(active))
			{
				LanguageElement declaration = GetLocalDeclaration(active);
				if(declaration == null)
					return false;

				int assCount = GetAssignmentsCount(declaration, (ElementReferenceExpression)active);
				if(assCount != 1)
					return false;

				_Declaration = declaration;
	
				if(!IsUsingStatementParent(declaration))
				{
					_Reference = (ElementReferenceExpression)active;
					if(!(_Assignment is Assignment))
						return false;
					Expression expression =	((Assignment)_Assignment).Expression;
					if(expression == null)
						return false;
					_VariableValue = Document.GetText(expression.Range);
					_IsUsingStatementParent = true;
					return true;	
				}
			}

			return false;
		}

		/// <summary>
		/// Refuses a value named IndexOf when a use's parent is named Insert and something the
		/// value reads sits, anywhere in the member, under an element named Remove. An example is
		/// int i = list.IndexOf(x); list.Remove(y); list.Insert(i, z), where recomputing IndexOf at
		/// the Insert could give a different index. Names are compared as exact strings.
		/// </summary>
		private bool ElementIndexIsChanged(Expression exp, ArrayList references)
		{
			if(exp == null || references == null)
				return false;

			bool indexOf = exp.Name == "IndexOf";
			if(!indexOf)
				return false;

			bool removeOrInsert = false;
			foreach(LanguageElement reference in references)
			{
				LanguageElement parent = reference.Parent;
				if(parent != null && parent.Name == "Insert")
				{
					removeOrInsert = true;
					break;
				}
			}
			if(!removeOrInsert)
				return false;

			ArrayList expReferences = NearestElementDetection.GetExpressionReferences(exp);
			if(expReferences == null || expReferences.Count == 0)
				return false;

			LanguageElement scope = exp.GetParentMethodOrAccessor();
			return ExpressionReferencesHaveRemoveCall(scope, expReferences);
		}

		/// <summary>
		/// Searches the active member when no scope is given. Returns true when any reference to an
		/// element the value reads has a parent named Remove.
		/// </summary>
		private bool ExpressionReferencesHaveRemoveCall(LanguageElement scope, ArrayList expReferences)
		{
			if(scope == null)
				scope = SolriNex.Source.ActiveMember;
			if(expReferences == null)
				return false;

			foreach(LanguageElement reference in expReferences)
			{
				IElement refElement = reference.GetDeclaration(false);
				if(refElement != null)
				{
					IElementCollection elements = refElement.FindAllReferences(scope);
					if(elements != null && elements.Count > 0)
					{
						foreach(IElement element in elements)
						{
							IElement parent = element.Parent;
							if(parent != null)
							{
								if(parent.Name == "Remove")
									return true;
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Deletes the declaration. It takes the line break up to the next statement along only
		/// when that gap holds nothing but whitespace, so any other text in the gap survives. For
		/// int t = 1; followed on the next line by Use(t);, the gap is only a line break, so both
		/// go together.
		/// </summary>
		private void RemoveDeclaration()
		{
			if(_Declaration == null || _DeclarationRange == SourceRange.Empty)
				return;

			SourceRange deleteRange = _DeclarationRange;
			SourceRange newLineRange = SourceRange.Empty;
			if(_Declaration.NextSibling != null)
			{
				// here we can have a problem with separate declarations on each line
				// so we need to take into accont a new-line range
				deleteRange = new SourceRange(_Declaration.Range.Start, _Declaration.NextSibling.Range.Start);
				newLineRange = new SourceRange(_Declaration.Range.End, _Declaration.NextSibling.Range.Start);
			}
			if(!newLineRange.IsEmpty && Document.GetText(newLineRange).Trim() != string.Empty)
				deleteRange = _Declaration.Range;

			// When the assignment is the statement right after the declaration, one range from the
			// declaration's start to the statement following the assignment removes both.
			// Otherwise the bound assignment range is cleared on its own.
			if(_Assignment != null)
			{
				if(_Declaration.NextSibling != null && _Assignment.NextSibling != null && 
					_Declaration.NextSibling.Range == _Assignment.Range && !_NextSiblingRange.IsEmpty)
						deleteRange = new SourceRange(_Declaration.Range.Start, _NextSiblingRange.Start);
				else
					Document.SetText(_AssignmentRange, string.Empty);
			}

			// A variable that shares a declaration list, such as t in int a, t;, is cut out of the
			// list instead of deleting the whole statement.
			if(((Variable)_Declaration).IsInDeclarationList)
				ElementDeletion.RemoveVariableFromMultipleDeclaration(_Declaration);
			else
				Document.SetText(deleteRange, string.Empty);	
		}

		/// <summary>
		/// A declaration inside a using statement, or one with a second declaration, is always
		/// removed. Otherwise it is removed only when no use fell on the other side of the
		/// using-statement split recorded by AddReferenceToList, since such uses still need it.
		/// </summary>
		private void DeleteDeclaration()
		{
			if(IsUsingStatementParent(_Declaration) || _SecondDeclarationExists)
			{
				RemoveDeclaration();
				return;
			}

			if(_IsUsingStatementParent)
			{
				if(!_AreReferencesOutsideUsing)
					RemoveDeclaration();
			}	
			else
			{
				if(!_AreReferencesInsideUsing)
					RemoveDeclaration();
			}
		}

		/// <summary>
		/// Clears the bound assignment range in the active document. An empty range means there is
		/// nothing to delete.
		/// </summary>
		private void DeleteAssignment()
		{
			if(_AssignmentRange == SourceRange.Empty)
				return;

			SolriNex.Documents.ActiveTextDocument.SetText(_AssignmentRange, string.Empty);
		}

		/// <summary>
		/// An AssignmentExpression is returned whole. For an Assignment statement, only its right
		/// side is returned.
		/// </summary>
		private Expression GetAssignmentExpression()
		{
			if(_Assignment == null)
				return null;

			if(_Assignment is AssignmentExpression)
				return (AssignmentExpression)_Assignment;
			else if(_Assignment is Assignment)
				return ((Assignment)_Assignment).Expression;
			else
				return null;
		}

		/// <summary>
		/// Climbs through the binary-operator parents of the element and returns the topmost one.
		/// For t in a + t * b, the parent is t * b and the result is a + t * b. An element whose
		/// parent is not a binary operator yields null.
		/// </summary>
		private BinaryOperatorExpression GetTopBinaryExpression(LanguageElement element)
		{
			if(element == null)
				return null;

			LanguageElement parent = element.Parent;
			LanguageElement top = element;
			
			while(parent is BinaryOperatorExpression || parent == null)
			{
				top = parent;
				parent = parent.Parent;
			}

			return top as BinaryOperatorExpression;
		}

		/// <summary>
		/// Wraps the text in parentheses, so "a + b" becomes "(a + b)". An empty text stays empty.
		/// </summary>
		private string ModifyExpressionText(string text)
		{
			if(text == string.Empty)
				return string.Empty;

			return "(" + text + ")";
		}

		/// <summary>
		/// Parenthesizes the value only for a use directly under a unary operator. With t = a + b,
		/// -t becomes -(a + b) rather than -a + b.
		/// </summary>
		private string ModifyExpressionTextForUnaryExpression(LanguageElement reference)
		{
			if(reference == null)
				return _VariableValue;

			if(reference is ElementReferenceExpression && reference.Parent is UnaryOperatorExpression)
				return ModifyExpressionText(_VariableValue);

			return _VariableValue;
		}

		/// <summary>
		/// Gives the value being inlined: the initializer of an InitializedVariable, or the right
		/// side of the assignment statement for a plain Variable. In any other case it returns
		/// null.
		/// </summary>
		private Expression GetVariableExpression()
		{
			if(_Declaration == null)
				return null;

			if(_Declaration is InitializedVariable)
				return ((InitializedVariable)_Declaration).Expression;
			else if(_Declaration is Variable && !(_Declaration is InitializedVariable) && _Assignment != null && _Assignment is Assignment)
				return ((Assignment)_Assignment).Expression;

			return null;
		}

		/// <summary>
		/// Decides whether a binary or conditional value needs parentheses where the use is an
		/// operand of a binary operator. It copies that operator, puts the parenthesized value on
		/// the use's side, simplifies a second copy, and returns true when both generate the same
		/// code, meaning Simplify kept the parentheses. With t = a + b, the use in t * c gives (a +
		/// b) * c.
		/// </summary>
		private bool IsValueNeedsModification(LanguageElement expression, LanguageElement reference)
		{
			if(expression == null || reference == null)
				return false;

			BinaryOperatorExpression parentExpression = reference.Parent as BinaryOperatorExpression;
			if(expression is BinaryOperatorExpression || expression is ConditionalExpression)
			{
				if(parentExpression != null)
				{
					parentExpression = (BinaryOperatorExpression)parentExpression.Clone();
					// The side is chosen by name, so when both operands are the temp, as in t * t,
					// the left side is replaced.
					if(parentExpression.LeftSide.Name == reference.Name)
						parentExpression.LeftSide = new ParenthesizedExpression((Expression)expression.Clone());
					else
						parentExpression.RightSide = new ParenthesizedExpression((Expression)expression.Clone());

					BinaryOperatorExpression tempClone = (BinaryOperatorExpression)parentExpression.Clone();
					BinaryOperatorExpression simpleTemp = parentExpression.Simplify() as BinaryOperatorExpression;

					string simpleExpression = SolriNex.Language.GenerateExpressionCode(simpleTemp);
					string cloneExpression = SolriNex.Language.GenerateExpressionCode(tempClone);

					return simpleExpression == cloneExpression;
				}
			}

			return false;
		}

		/// <summary>
		/// A bare initializer such as {1, 2} is valid only in a declaration. The value is therefore
		/// rebuilt as an array creation of the declared type around a clone of the initializer, and
		/// generated as code with the generator's final line break removed. When any piece is
		/// missing, the unchanged value text is returned.
		/// </summary>
		private string GenerateNewArrayInitializationValue(ArrayInitializerExpression expression)
		{
			if(expression == null || _Declaration == null)
				return _VariableValue;

			IElementBuilder elementBuilder = SolriNex.Language.GetActiveElementBuilder();
			ArrayInitializerExpression temp = expression.Clone() as ArrayInitializerExpression;
			if(temp == null)
				return _VariableValue;
						
			Variable declaration = _Declaration as Variable;
			if(declaration == null)
				return _VariableValue;

			TypeReferenceExpression tempType = declaration.MemberTypeReference;
			if(tempType == null)
				return _VariableValue;

			tempType = tempType.Clone() as TypeReferenceExpression;
			if(tempType == null)
				return _VariableValue;

			ArrayCreateExpression creation = new ArrayCreateExpression(tempType);
			creation.Initializer = temp;

			string textValue = SolriNex.Language.GenerateElement(creation);
			return SolriNex.StrUtil.RemoveLastLineTerminator(textValue);
		}

		/// <summary>
		/// Builds one replacement string per use, at the same index as its reference, deciding for
		/// each use whether the value must be parenthesized. The decisions read the parents of each
		/// use in the unedited tree.
		/// </summary>
		private ArrayList ModifyReferences(ArrayList references)
		{
			ArrayList modifyedReferences = new ArrayList();
			if(references == null || references.Count == 0)
				return modifyedReferences;

			Expression variableExpression = GetVariableExpression();
			if(variableExpression == null)
				return references;

			for(int i = 0; i < references.Count; i++)
			{
				LanguageElement reference = references[i] as LanguageElement;
				LanguageElement referenceParent = reference.Parent;
				// A plain copy of the value is added first and may be overwritten below, which
				// keeps the list index-aligned for ReplaceReferences.
				modifyedReferences.Add(_VariableValue);

				LanguageElement referenceParentParent = reference.Parent;
				// A conditional type cast is wrapped unless the use's parent is a method call.
				if(variableExpression is ConditionalTypeCast && 
					!(referenceParent is MethodCall) && !(referenceParent is MethodCallExpression))
				{
					modifyedReferences[i] = ModifyExpressionText(_VariableValue);
					continue;
				}
				if(reference != null)
				{
					// For binary or conditional values, when no binary operator encloses the use,
					// only the unary rule applies. Otherwise IsValueNeedsModification decides
					// whether the parentheses stay.
					if(_IsBinaryExpression || variableExpression is ConditionalExpression)
					{
						BinaryOperatorExpression topExpression = GetTopBinaryExpression(reference);
						if(topExpression == null || topExpression == reference)
						{
							modifyedReferences[i] = ModifyExpressionTextForUnaryExpression(reference);
							continue;
						}
						else
						{
							if(IsValueNeedsModification(variableExpression, reference))
								modifyedReferences[i] = ModifyExpressionText(_VariableValue);
							else
								modifyedReferences[i] = ModifyExpressionTextForUnaryExpression(reference);

							continue;
						}
					}
				}
				if(variableExpression is ConditionalExpression)
				{
					if(referenceParentParent is Expression && ((Expression)referenceParentParent).Level > 1)
						modifyedReferences[i] = ModifyExpressionText(_VariableValue);
					else if(referenceParentParent is RelationalOperation)
						modifyedReferences[i] = ModifyExpressionText(_VariableValue);
					continue;
				}
				// When the use's parent is a member or element access, as in t.Foo, the value is
				// wrapped if it is a cast, an array creation, a query, or, in Basic, an object
				// creation, so that the access applies to the whole value.
				if(referenceParentParent is MethodReferenceExpression || referenceParentParent is ElementReferenceExpression)
				{
					if(variableExpression is TypeCastExpression || variableExpression is ArrayCreateExpression 
						|| variableExpression is QueryExpressionBase || 
						((variableExpression is ObjectCreationExpression) && SolriNex.Language.IsBasic))
							modifyedReferences[i] = ModifyExpressionText(_VariableValue);
				}
				else if(reference is MethodReferenceExpression && !(variableExpression is ElementReferenceExpression))
					modifyedReferences[i] = ModifyExpressionText(_VariableValue);
			}
			return modifyedReferences;
		}

		/// <summary>
		/// Runs before ModifyReferences, so each replacement, wrapped or not, uses the expanded
		/// array creation text.
		/// </summary>
		private void ModifyVariableValue()
		{
			Expression expression = GetVariableExpression();
			if(expression == null)
				return;

			if(expression is ArrayInitializerExpression)
				_VariableValue = GenerateNewArrayInitializationValue((ArrayInitializerExpression)expression);
		}

		/// <summary>
		/// Writes values[i] over the name of references[i]. It goes from last to first so that,
		/// with uses in document order, rewriting one never shifts the text of those still waiting.
		/// Lists that are empty or of unequal length change nothing.
		/// </summary>
		private void ReplaceReferences(ArrayList references, ArrayList values)
		{
			if(references == null || references.Count == 0 || values == null || 
				values.Count == 0 || references.Count != values.Count)
					return;

			for(int i = references.Count - 1; i >= 0; i--)
			{
				LanguageElement memberRef = references[i] as LanguageElement;
				if(memberRef != null)
				{
					string value = values[i] as string;
					if(memberRef.Range != SourceRange.Empty)
						SolriNex.Documents.ActiveTextDocument.SetText(memberRef.NameRange, value);
				}
			}
		}

		/// <summary>
		/// Records the declaration and the use. A use that is not an ElementReferenceExpression
		/// leaves _Reference null, which later makes CheckFields fail.
		/// </summary>
		private void SetDeclarationAndReference(LanguageElement active, LanguageElement declaration)
		{
			if(active == null || declaration == null)
				return;

			_Declaration = declaration;
			_Reference = active as ElementReferenceExpression;
		}

		/// <summary>
		/// Reads the value's text from the document rather than generating it, so the original
		/// formatting carries over to each use.
		/// </summary>
		private void SetValueFromDeclaration()
		{
			Expression expression = GetVariableExpression();
			if(expression != null && expression.Range != SourceRange.Empty)
				_VariableValue = Document.GetText(expression.Range);
			if(expression != null && expression is BinaryOperatorExpression)
				_IsBinaryExpression = true;
		}

		/// <summary>
		/// Takes the value text from the assignment's right side and marks binary values for the
		/// parenthesis checks in ModifyReferences.
		/// </summary>
		private void SetValueFromAssignment()
		{
			Expression assignment = GetAssignmentExpression();
			if(assignment != null && assignment.Range != SourceRange.Empty)
				_VariableValue = Document.GetText(assignment.Range);
			if(assignment != null && assignment is BinaryOperatorExpression)
				_IsBinaryExpression = true;
		}

		/// <summary>
		/// Clears everything a previous availability check or apply left behind, including the
		/// cached use list and the cached document. The preview state (_Arrow90,
		/// _HandlingEditorForegroundPaint) is left for HidePreview.
		/// </summary>
		private void InitializeFields()
		{
			_DeclarationReferences = null;
			_PreviewReferences = null;
			_Declaration = null;
			_Document = null;
			_Reference = null;
			_Assignment = null;
			_ElementsToRemove = null;
			_ElementsToRemovePreview = null;

			_VariableValue = string.Empty;
			_IsBinaryExpression = false;
			_IsUsingStatementParent = false;
			_AreReferencesInsideUsing = false;
			_AreReferencesOutsideUsing = false;
			_SecondDeclarationExists = false;
			_IsSingleReference = false;
			_DeclarationRange = SourceRange.Empty;
			_AssignmentRange = SourceRange.Empty;
			_ReferenceRange = SourceRange.Empty;
		}

		/// <summary>
		/// Apply needs a declaration, a chosen use and a non-empty value text.
		/// </summary>
		private bool CheckFields()
		{
			if(_Declaration == null || _Reference == null || _VariableValue == string.Empty)
				return false;

			return true;
		}

		/// <summary>
		/// Binds the ranges to the document so they move as text before them changes length.
		/// RemoveDeclaration deletes through _DeclarationRange and _AssignmentRange, and the caret
		/// later moves to _ReferenceRange, all after the uses have been rewritten.
		/// </summary>
		private void BindRanges()
		{
			if(_Declaration != null)
			{
				_DeclarationRange = ElementDeletion.GetDeletionRange(_Declaration);
				_DeclarationRange.BindToCode(Document);
			}
			if(_Assignment != null)
			{
				_AssignmentRange = ElementDeletion.GetDeletionRange(_Assignment);
				_AssignmentRange.BindToCode(Document);
			}
			if(_ReferenceRange != SourceRange.Empty)
				_ReferenceRange.BindToCode(Document);
		}

		/// <summary>
		/// Releases the bindings taken in BindRanges. Empty or unbound ranges are skipped.
		/// </summary>
		private void RemoveBindings()
		{
			if(_DeclarationRange != SourceRange.Empty && _DeclarationRange.IsBoundToCode)
				_DeclarationRange.RemoveBinding();
			if(_AssignmentRange != SourceRange.Empty && _AssignmentRange.IsBoundToCode)
				_AssignmentRange.RemoveBinding();
			if(_ReferenceRange != SourceRange.Empty && _ReferenceRange.IsBoundToCode)
				_ReferenceRange.RemoveBinding();
		}

		/// <summary>
		/// Moves the caret to the start of the first use, which now holds the inlined value.
		/// </summary>
		private void ShowActionHint()
		{
			if(_ReferenceRange == SourceRange.Empty)
				return;

			int line = _ReferenceRange.Start.Line;
			int col = _ReferenceRange.Start.Offset;
			SolriNex.Caret.MoveTo(line, col);
		}

		/// <summary>
		/// Deletes the write-backs collected by IsElementReferenceExpression, which read x = x once
		/// the uses are replaced.
		/// </summary>
		private void RemoveRedundantElements()
		{
			if(_ElementsToRemove == null)
				return;
			if(_ElementsToRemove.Count == 0)
				return;

			foreach(SourceRange range in _ElementsToRemove)
				Document.DeleteText(range);
		}

		/// <summary>
		/// Every replacement string is computed from the untouched syntax tree before any text
		/// changes. Only then are the ranges bound, the uses rewritten, and the declaration and
		/// redundant write-backs deleted, with the bindings released last.
		/// </summary>
		private void DoRefactoring()
		{
			ArrayList references = GetAllReferences(_Declaration);	
			if(references == null || references.Count == 0)
				return;

			ModifyVariableValue();
			ArrayList values = ModifyReferences(references);

			BindRanges();
			ReplaceReferences(references, values);
			DeleteDeclaration();

			RemoveRedundantElements();
				
			RemoveBindings();
		}


		/// <summary>
		/// Runs only when the last availability pass left a complete set of fields. All edits share
		/// one parent undo unit, so a single undo reverts them. An exception is logged and not
		/// rethrown, the unit is still committed, and the fields are reset, so the next apply needs
		/// a fresh availability pass.
		/// </summary>
		private void ApplyRefactoring()
		{
			if(!CheckFields())
				return;
				
			ParentUndoUnit undoParentUnit= SolriNex.UndoStack.OpenParentUnit(DevExpress.Refactor.Core.UI.InlineTemp.Name, true);
			try
			{
				try
				{
					DoRefactoring();
					ShowActionHint();
				}
				catch(Exception exception)
				{
					Log.SendException(string.Format("{0} has failed", DevExpress.Refactor.Core.UI.InlineTemp.Name), exception);
				}
			}
			finally
			{
				if(undoParentUnit != null)
					SolriNex.UndoStack.CommitParentUnit(undoParentUnit);
				InitializeFields();
			}
		}

		/// <summary>
		/// Caches the active document on first use. InitializeFields clears it, so each pass picks
		/// up the document that is active at that time.
		/// </summary>
		private TextDocument Document
		{
			get
			{
				if (_Document == null)
					_Document = SolriNex.Documents.ActiveTextDocument;
				return _Document;
			}
		}
		/// <summary>
		/// Each availability query starts from cleared fields, so no state from an earlier caret
		/// position affects the checks.
		/// </summary>
		private void rpInlineVariable_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			InitializeFields();
			ea.Available = GetAvailability(ea);
		}

		private void rpInlineVariable_Execute(object sender, ApplyRefactoringEventArgs ea)
		{
			ApplyRefactoring();
		}

		/// <summary>
		/// Reports whether a use lies inside one of the write-backs marked for removal, and returns
		/// a copy of that write-back's range.
		/// </summary>
		private bool InsideRedundantElement(SourceRange refRange, out SourceRange redundantRange)
		{
			redundantRange = SourceRange.Empty;
			if(_ElementsToRemovePreview == null)
				return false;
			if(_ElementsToRemovePreview.Count == 0)
				return false;

			foreach(SourceRange range in _ElementsToRemovePreview)
			{
				if(range.Contains(refRange))
				{
					redundantRange = range.Clone();
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Builds the preview from the fields left by the availability pass. It gets the uses
		/// lazily, subscribes to foreground painting only once, and repaints the affected areas. It
		/// then places an arrow at the end of the assignment statement or initialized declaration,
		/// shifted by half a space width.
		/// </summary>
		private void rpInlineTemp_ShowPreview(object sender, PrepareRefactoringPreviewEventArgs ea)
		{
			if(_PreviewReferences == null)
			{
				_PreviewReferences = GetAllReferences(_Declaration);
				if(_PreviewReferences == null)
					return;
			}
			if(_PreviewReferences.Count == 0)
				return;
				
			if(!_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(this.EventNexus_EditorPaintForeground);
			}
			InvalidatePreviews(ea);

			_Arrow90 = new Arrow90();
			_Arrow90.FillColor = RefactorColors.ArrowFill;
			_Arrow90.OutlineColor = RefactorColors.ArrowOutline;
			if(_Assignment is Assignment)
				_Arrow90.Point = _Assignment.Range.End;
			else if(_Declaration is InitializedVariable)
				_Arrow90.Point = _Declaration.Range.End;
			_Arrow90.HorizontalOffset = ea.TextView.SpaceWidth / 2;
			_Arrow90.TextView = ea.TextView;
			_Arrow90.Show();
		}

		/// <summary>
		/// Reverses ShowPreview: hides the arrow and unsubscribes from painting, where a new
		/// delegate for the same method and instance removes the earlier one. It then repaints so
		/// the marks are erased.
		/// </summary>
		private void rpInlineTemp_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
		{
			if(_Arrow90 != null)
			{
				_Arrow90.Hide();
				_Arrow90 = null;
			}
			if(_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(this.EventNexus_EditorPaintForeground);
			}
			InvalidatePreviews(ea);
		}

		/// <summary>
		/// Invalidates each preview use, the declaration, the redundant write-backs and the
		/// assignment's deletion range. Each rectangle is grown so marks drawn beside the text are
		/// repainted as well: with SpaceWidth 8 and LineHeight 16, it gains 16 pixels on the left
		/// and right and 16 on the top and bottom.
		/// </summary>
		private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
		{
			int xOffset = ea.TextView.SpaceWidth * 2;
			int yOffset = ea.TextView.LineHeight;

			if(_PreviewReferences != null)
			{
				for(int i = 0; i < _PreviewReferences.Count; i++)
				{
					LanguageElement reference = _PreviewReferences[i] as LanguageElement;
					Rectangle invalidateRect = ea.TextView.GetRectangleFromLanguageElement(reference); 
					invalidateRect.Inflate(xOffset, yOffset);
					ea.TextView.Invalidate(invalidateRect);
				}
			}

			// Invalidating declaration statement
			Rectangle declarationRectangle = ea.TextView.GetRectangleFromLanguageElement(_Declaration);
			declarationRectangle.Inflate(xOffset, yOffset);
			ea.TextView.Invalidate(declarationRectangle);

			if(_ElementsToRemove != null)
			{
				foreach(SourceRange range in _ElementsToRemove)
				{
					Rectangle invalidateRect = ea.TextView.GetRectangleFromRange(range);
					invalidateRect.Inflate(xOffset, yOffset);
					ea.TextView.Invalidate(invalidateRect);
				}
			}
			if(_Assignment != null)
			{
				SourceRange assignmentDelRange = ElementDeletion.GetDeletionRange(_Assignment);
				Rectangle invalidateRect = ea.TextView.GetRectangleFromRange(assignmentDelRange);
				invalidateRect.Inflate(xOffset, yOffset);
				ea.TextView.Invalidate(invalidateRect);
			}
		}

		/// <summary>
		/// Runs on each foreground paint while the preview is subscribed. A use outside any
		/// redundant write-back gets an insert mark at its name and a strike-through; for a use
		/// inside one, the whole write-back is struck instead. The text before the value is then
		/// struck, the value is highlighted as moving code, and for an assignment the separate
		/// declaration is struck too.
		/// </summary>
		private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
		{
			using(InsertSymbol symbol = new InsertSymbol())
			{
				symbol.TextView = ea.TextView;
				symbol.FillColor = RefactorColors.InsertSymbol;

				using(StrikeThrough arrow = new StrikeThrough())
				{
					arrow.TextView = ea.TextView;
					arrow.FillColor = RefactorColors.StrikeThrough;

					if(_PreviewReferences != null)
					{
						for(int i = 0; i < _PreviewReferences.Count; i++)
						{
							if(_PreviewReferences[i] is LanguageElement)
							{
								LanguageElement reference = (LanguageElement)_PreviewReferences[i];
								SourceRange tempRange;
								if(!InsideRedundantElement(reference.Range, out tempRange))
								{
									symbol.Point = reference.NameRange.Top;
									symbol.Paint(ea.Graphics);

									arrow.Range = reference.NameRange;
									arrow.Paint(ea.Graphics);
								}
								else
								{
									arrow.Range = tempRange;
									arrow.Paint(ea.Graphics);
								}
							}
						}
					}
					

					SourceRange range = SourceRange.Empty;
					LanguageElement expression = null;
					bool isAss = false;
					if(_Assignment is Assignment)
					{
						expression = ((Assignment)_Assignment).Expression;
						range = _Assignment.Range;
						isAss = true;
					}
					else if(_Declaration is InitializedVariable)
					{
						expression = ((InitializedVariable)_Declaration).Expression;
						range = _Declaration.Range;
					}

					if(expression != null)
					{
						// The struck range runs from the start of the element to where the value
						// begins, such as the t = part of t = a + b.
						range.End = expression.Range.Start;
						arrow.Range = range;
						arrow.Paint(ea.Graphics);

						BrushStrokeHighlighter moveCode = new BrushStrokeHighlighter();
						moveCode.TextView = ea.TextView;
						moveCode.FillColor = RefactorColors.MoveCode;
						moveCode.Range = expression.Range;
						moveCode.Paint(ea.Graphics);

						if(isAss && _Declaration != null)
						{
							arrow.Range = _Declaration.Range;
							arrow.Paint(ea.Graphics);
						}
					}
				}
			}
		}

		/// <summary>
		/// Reports "1" when the last availability pass found exactly one use, and an empty context
		/// otherwise.
		/// </summary>
		private void rpInlineTemp_GetAvailabilityContextString(object sender, GetAvailabilityContextStringEventArgs ea)
		{
			ea.Context = string.Empty;
			if(_IsSingleReference)
				ea.Context = "1";
		}
	}
}
