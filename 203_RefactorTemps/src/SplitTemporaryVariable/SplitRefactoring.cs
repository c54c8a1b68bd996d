/*
 * Splits a reused local variable or parameter by declaring a new variable at the assignment under
 * the caret, with a name built from user options. DefineDeclaration resolves the variable.
 * GetActiveAssignment picks the split point under the caret. DefinePasteRange bounds the affected
 * code from a block parent of that assignment to the end of the member. AddDeclaration either
 * rewrites the first renaming assignment into a declaration or inserts a separate one, initialized
 * from the old variable only when a value may be needed, and it wraps the edit with any block tags
 * the language requires. DeclarationPoint and DeclarationCode report the same position and text
 * without editing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.Refactor.Core;

namespace Refactor_Temps.SplitTemporaryVariable
{
	public class SplitRefactoring : RefactorExecutor
	{
		public SplitRefactoring()
		{
		}
		/// <summary>
		/// Accepts a variable or a reference whose local declaration is a BaseVariable; since
		/// parameters are checked as BaseVariable too, both locals and parameters qualify.
		/// </summary>
		protected override bool DefineDeclaration(DevExpress.SolriNex.StructuralParser.LanguageElement element)
		{
			if (element == null)
				return false;
			if (!(element is Variable || element is ElementReferenceExpression))
				return false;


			LanguageElement le = SolriNex.Refactoring.FindLocalDeclaration(element);
			if ((le == null) || !(le is BaseVariable))
				return false;
			_Declaration = le as BaseVariable;
			return true;
		}
		protected override AssignmentDescription GetActiveAssignment()
		{
			// Returns the first split-point assignment under the caret. For assignments and
			// assignment expressions the caret must lie in the left side, and for
			// argument-direction expressions anywhere in the expression. Returns null when none
			// matches.
			SourcePoint current = SolriNex.Caret.SourcePoint;
			if (_AssignmentDescriptions == null || _AssignmentDescriptions.Count == 0)
				return null;
			for (int i = 0; i < _AssignmentDescriptions.Count; i++)
			{
				AssignmentDescription assignDescr = (AssignmentDescription)_AssignmentDescriptions[i];
				if (assignDescr.UseAsSplitPoint)
				{
					if (assignDescr.Assignment is Assignment)
					{
						SourceRange sr = (assignDescr.Assignment as Assignment).LeftSide.Range;
						if (sr.Contains(current))
							return assignDescr;
					}
					if (assignDescr.Assignment is AssignmentExpression)
					{
						SourceRange sr = (assignDescr.Assignment as AssignmentExpression).LeftSide.Range;
						if (sr.Contains(current))
							return assignDescr;
					}
					if (assignDescr.Assignment is ArgumentDirectionExpression)
					{
						if (assignDescr.Assignment.Range.Contains(current))
							return assignDescr;
					}
				}
			}
			return null;
		}
		protected override void DefinePasteRange()
		{
			_PasteRange = SourceRange.Empty;
			if (_ActiveAssignment == null || _ActiveAssignment.Assignment == null || _ActiveAssignment.Assignment.Parent == null)
				return;
			LanguageElement startParent = _ActiveAssignment.Assignment;
			// The range starts at the last block parent found for the assignment rather than at
			// the assignment itself, and ends at the member's range end.
			LanguageElement endParent = InformationUtils.GetLastBlockParent(startParent);
			SourcePoint start = endParent.Range.Start;
			SourcePoint end = InformationUtils.GetMemberRangeEnd(_ActiveMember);
			_PasteRange = new SourceRange(start, end);
		}
		protected override String ProcessDeclarationName(String oldName)
		{
			if (oldName == null || oldName.Length == 0)
				return String.Empty;
			SplitVariableOptions splitOptions = OptSplitVariable.GetOptions();
			splitOptions.ActiveLanguage = SolriNex.Language.Active;
			String oldNamePref = splitOptions.ActiveRecord.Prefix;
			String oldNameSuf = splitOptions.ActiveRecord.Suffix;
            string newName = SolriNex.Strings.Get("PropertyNameFromLocal", oldName);
            // The option record for the active language supplies a prefix and suffix around the
            // converted name, and FormatLocalName then applies the local naming template.
            newName = String.Format("{0}{1}{2}", oldNamePref, newName, oldNameSuf);			
			return SolriNex.Strings.Get("FormatLocalName", newName);
		}
		private LanguageElement GetFirstSplitableAssignment()
		{
			for (int i = 0; i < _AssignmentDescriptions.Count; i++)
			{
				AssignmentDescription assignDescr = _AssignmentDescriptions[i] as AssignmentDescription;
				// Skips the declaration itself and any assignment outside the paste range, and
				// returns the first remaining split point in list order.
				if (assignDescr.UseAsSplitPoint && assignDescr.Assignment != _Declaration)
				{
					LanguageElement assign = assignDescr.Assignment;
					if (_PasteRange.Contains(assign.Range))
						return assign;
				}
			}
			return null;
		}
		private bool IsInitializedParam(BaseVariable element)
		{
			if (element == null)
				return false;
			Param param = element as Param;
			if (param == null)
				return false;
			// In and ref parameters enter the method holding a value, so they count as
			// initialized.
			return param.Direction == ArgumentDirection.In || param.Direction == ArgumentDirection.Ref;
		}
		/// <summary>
		/// Decides whether the new declaration copies the old variable. An empty position gives
		/// true. It gives false for an explicit declaration that is neither initialized nor
		/// modified before insPos and is not an in/ref parameter. It is true when there is no split
		/// assignment. Otherwise it is false only if that assignment's statement starts exactly at
		/// insPos.
		/// </summary>
		private bool GetInitializationNecessity(SourcePoint insPos)
		{
			if (insPos.IsEmpty)
				return true;

			if (_Declaration != null && !_Declaration.IsImplicit)
			{
				SourceRange searchRange = new SourceRange(_Declaration.Range.End, insPos);
				NodesSelection selection = NodesSelection.Get(_ActiveMember, searchRange);
				VariableUsageInfo info = VariableUsageInfo.Calculate(_Declaration, selection);
				if (!info.IsInitialized && !info.IsModifiedInsideRange &&
					!IsInitializedParam(_Declaration))
					return false;
			}
			LanguageElement firstSplitableAssignment = GetFirstSplitableAssignment();
			if (firstSplitableAssignment == null)
				return true;
			if (firstSplitableAssignment is ArgumentDirectionExpression ||
				firstSplitableAssignment is AssignmentExpression)
			{
				// An assignment inside an expression is measured from its enclosing statement, or
				// from the previous sibling when that statement completes it.
				LanguageElement statement = firstSplitableAssignment.GetParentStatementOrVariable();
				if (statement != null)
					firstSplitableAssignment = statement;
				if (firstSplitableAssignment.CompletesPrevious)
					firstSplitableAssignment = firstSplitableAssignment.PreviousSibling;
			}

			return firstSplitableAssignment.Range.Start != insPos;
		}
		private void SaveBlockArgs(SourcePoint insPos)
		{
			if (insPos.IsEmpty)
				return;
			// Finds the statement holding insPos and asks the language whether block start and end
			// tags must be added around its parenting statement.
			LanguageElement leAtInsPos = _ActiveDocument.FileNode.GetChildAt(insPos);
			if (leAtInsPos == null)
				return;
			ParentingStatement ps = leAtInsPos.GetParentParentingStatement();
			if (ps == null)
				return;
			BlockInformationArgs args = SolriNex.Language.GetBlockNecessityInformation(ps);
			if (args.BlockStartPoint.IsEmpty && args.BlockEndPoint.IsEmpty)
				return;
			// Changes are only queued here, and InsertBlockTags applies them after the declaration
			// edit.
			_DocChange = new DocChangeElement(_ActiveDocument);
			if (!args.BlockStartPoint.IsEmpty)
			{
				_StartBlock = new IndentionInsertTextChange(_DocChange, args.BlockStartPoint, args.BlockStartTag);
				_StartBlock.PushStartBorder = false;
				_StartBlock.PushEndBorder = false;
				_DocChange.AddChange(_StartBlock);
			}
			if (!args.BlockEndPoint.IsEmpty)
			{
				_EndBlock = new IndentionInsertTextChange(_DocChange, args.BlockEndPoint, args.BlockEndTag);
				_DocChange.AddChange(_EndBlock);
			}
		}
		private void InsertBlockTags()
		{
			if (_DocChange == null)
				return;
			try
			{
				_DocChange.ApplyChanges();
			}
			finally
			{
				// Fields are cleared even if applying fails, so a later run never reuses stale
				// changes.
				_DocChange = null;
				_StartBlock = null;
				_EndBlock = null;
			}
		}
		private void AddDeclaration(string declaration, SourcePoint insPos, int namePos,
			out SourceRange nameRange)
		{
			// The name range is taken relative to insPos before any text goes in; the leading line
			// break is inserted only after binding.
			nameRange = new SourceRange(insPos.Line,
				insPos.Offset + namePos,
				insPos.Line, insPos.Offset + namePos + _NewVariableName.Length);

			bool needStartLT = SolriNex.StrUtil.IsStartLineTerminatorNeeded(_ActiveDocument, insPos);
			bool needEndLT = SolriNex.StrUtil.IsEndLineTerminatorNeeded(_ActiveDocument, insPos);
			if (needEndLT)
			{
				declaration += "\r\n";
				string line = _ActiveDocument.GetLine(insPos.Line);
				if ((line != null) && (line != String.Empty))
				{
					string spaces = SolriNex.StrUtil.GetLeadingWhiteSpace(line);
					declaration += spaces;
				}
			}
			_ActiveDocument.InsertText(insPos, declaration);
			nameRange.BindToCode(_ActiveDocument);
			if (needStartLT)
				_ActiveDocument.InsertText(insPos, "\r\n");
		}
		private void AssignmentToDeclaration(Assignment assg, string declaration, int namePos,
			out SourceRange nameRange)
		{
			// namePos is counted from the assignment's start, which stays the start of the
			// declaration once the text is replaced.
			nameRange = new SourceRange(assg.Range.Start.Line,
				assg.Range.Start.Offset + namePos,
				assg.Range.Start.Line, assg.Range.Start.Offset + namePos + _NewVariableName.Length);
			_ActiveDocument.SetText(assg.Range, declaration);
			nameRange.BindToCode(_ActiveDocument);
		}
		protected override void AddDeclaration(ArrayList ranges, out SourceRange nameRange, 
			out bool firstAssignmentWasTransformed)
		{
			firstAssignmentWasTransformed = false;
			// Without a position from the references, the declaration goes at the start of the
			// active assignment.
			SourcePoint insPos = DeclarationHelper.GetNewDeclarationPos(_ReferenceDescriptions);
			if (insPos.IsEmpty)
				insPos = _ActiveAssignment.Assignment.Range.Start;

			TypeReferenceExpression declType = null;
			if (_Declaration.MemberTypeReference != null)
				declType = _Declaration.MemberTypeReference.Clone() as TypeReferenceExpression;

			Assignment firstAssign = InformationUtils.GetFirstRenamingAssignment(
				_AssignmentDescriptions, _ReferenceDescriptions);
			// When the first renaming assignment starts exactly at the insertion point, that
			// assignment itself is rewritten into the declaration, with its expression as
			// initializer.
			if (firstAssign != null && firstAssign.Range.Start == insPos)
			{
				firstAssignmentWasTransformed = true;
				int namePos;
				String decl = InformationUtils.GenerateDeclaration(
					_NewVariableName,
					declType,
					firstAssign.Expression,
					true,
					out namePos);
				// Block information is read before the edit, and the tags are applied in finally
				// whether or not the edit succeeds.
				SaveBlockArgs(insPos);
				try
				{
					AssignmentToDeclaration(firstAssign, decl, namePos, out nameRange);
				}
				finally
				{
					InsertBlockTags();
				}
			}
			else
			{
				int namePos;
				bool init = GetInitializationNecessity(insPos);
				String decl = InformationUtils.GenerateDeclaration(_NewVariableName,
					declType,
					_Declaration.Name,
					init,
					out namePos);
				SaveBlockArgs(insPos);
				try
				{
					AddDeclaration(decl, insPos, namePos, out nameRange);
				}
				finally
				{
					InsertBlockTags();
				}
			}
		}
		private string Cursor { get { return SolriNex.TextCommands.Format("Cursor"); } }
		private string BlockAnchor { get { return SolriNex.TextCommands.Format("BlockAnchor"); } }
		private DocChangeElement _DocChange;
		private IndentionInsertTextChange _StartBlock;
		private IndentionInsertTextChange _EndBlock;
		private bool DeclarationInRange
		{
			// True only when a paste range exists and encloses the old declaration.
			get { return !_PasteRange.IsEmpty && _PasteRange.Contains(_Declaration.Range); }
		}
		public SourcePoint DeclarationPoint
		{
			get
			{
				// Recomputes the paste range and filtering, then applies the same position rule as
				// AddDeclaration.
				DefinePasteRange();
				FilterReferenceDescriptions();
				SourcePoint insPos = DeclarationHelper.GetNewDeclarationPos(_ReferenceDescriptions);
				if (insPos.IsEmpty)
					insPos = _ActiveAssignment.Assignment.Range.Start;
				return insPos;
			}
		}
		public String DeclarationCode
		{
			get
			{
				SourcePoint insPos = DeclarationPoint;
				Assignment firstAssign = InformationUtils.GetFirstRenamingAssignment(
					_AssignmentDescriptions, 
					_ReferenceDescriptions);
				TypeReferenceExpression declType = null;
				if (_Declaration.MemberTypeReference != null)
					declType = _Declaration.MemberTypeReference.Clone() as TypeReferenceExpression;

				int namePos;
				if (firstAssign != null && firstAssign.Range.Start == insPos)
				{
					// In the in-place case only the declaration without initializer is produced,
					// and a trailing semicolon is removed.
					string result = InformationUtils.GenerateDeclaration(
						_NewVariableName,
						declType,
						null,
						false,
						out namePos);
					if(result.EndsWith(";"))
						result = result.Remove(result.Length - 1, 1);
					return result;
				}
				// Otherwise the text matches what AddDeclaration inserts, including the
				// initialization decision.
				bool init = GetInitializationNecessity(insPos);
				return InformationUtils.GenerateDeclaration(_NewVariableName,
					declType,
					_Declaration.Name,
					init,
					out namePos);
			}
		}

	}
}
