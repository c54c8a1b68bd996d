/*
 * Turns a method parameter into a separate local variable, named from the parameter plus a
 * "Result" suffix, by overriding the hooks of RefactorExecutor. DefineDeclaration settles on the
 * parameter. The first recorded assignment always acts as the active one. The paste range covers
 * the member body. AddDeclaration either inserts the new declaration at the body start,
 * initialized from the parameter, or rewrites the first assignment in place when it is a direct
 * method statement with no earlier reference. DeclarationRange stores the transform flag that
 * DeclarationCode reads, so it has to be queried first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.Refactor.Core;

namespace Refactor_Temps.SplitTemporaryVariable
{
	public class RemoveRefactoring : RefactorExecutor
	{
		public RemoveRefactoring()
		{
		}
		/// <summary>
		/// Accepts a Param itself, or a reference whose local declaration resolves to a Param; a
		/// reference to a plain local resolves to null through the cast and yields false.
		/// </summary>
		protected override bool DefineDeclaration(LanguageElement element)
		{
			if (element == null)
				return false;
			if (element is Param)
				return DefineDeclarationFromParam(element as Param);
			if (element is ElementReferenceExpression)
			{
				LanguageElement le = SolriNex.Refactoring.FindLocalDeclaration(element);
				return DefineDeclarationFromParam(le as Param);
			}
			return false;
		}
		private bool DefineDeclarationFromParam(Param param)
		{
			// Out and ref parameters and implicitly typed lambda parameters are rejected, and
			// _Declaration is only set on success.
			if (param == null || param.IsOutParam || param.IsReferenceParam || param is LambdaImplicitlyTypedParam)
				return false;
			_Declaration = param;
			return true;
		}
		protected override AssignmentDescription GetActiveAssignment()
		{
			if (_AssignmentDescriptions == null || _AssignmentDescriptions.Count == 0)
				return null;
			// The first recorded assignment is the active one whatever the caret position.
			return _AssignmentDescriptions[0] as AssignmentDescription;
		}
		protected override void DefinePasteRange()
		{
			_PasteRange = SourceRange.Empty;
			// The range runs from the start of the member's first child to the end of its last,
			// and a member with no children leaves it Empty.
			LanguageElement first = InformationUtils.GetFirstMemberChild(_ActiveMember);
			LanguageElement last = InformationUtils.GetLastMemberChild(_ActiveMember);
			if (first == null || last == null)
				return;
			SourcePoint start = first.Range.Start;
			SourcePoint end = last.Range.End;
			_PasteRange = new SourceRange(start, end);
		}
		/// <summary>
		/// Follows the BaseType chain while it is still an array and returns the last array level,
		/// the one whose BaseType is not an array.
		/// </summary>
		private TypeReferenceExpression GetTopLevelArray(TypeReferenceExpression type)
		{
			TypeReferenceExpression topLevelArray = type;
			while (topLevelArray.BaseType != null && topLevelArray.BaseType.IsArrayType)
				topLevelArray = topLevelArray.BaseType;
			return topLevelArray;
		}
		/// <summary>
		/// True only in C++ for a parameter whose type is a rank-1 array of a resolved built-in
		/// element type and whose first assignment creates an array.
		/// </summary>
		private bool NeedChangeToPointer(TypeReferenceExpression type, Assignment assign)
		{
			if (!(_Declaration is Param) || !SolriNex.Language.IsCPlusPlus)
				return false;
			if (type == null || !type.IsArrayType || type.Rank != 1)
				return false;
			if (assign == null || !(assign.Expression is ArrayCreateExpression))
				return false;
			TypeReferenceExpression baseArray = type.BaseType;
			if ((baseArray == null) || baseArray.HasElementType)
				return false;
			ITypeElement tElt = ParserServices.SourceTreeResolver.ResolveType(baseArray) as ITypeElement;
			return (tElt != null) && SolriNex.Language.IsBuiltInType(tElt.FullName);
		}
		private TypeReferenceExpression GetDeclarationType(AssignmentDescription assign)
		{
			TypeReferenceExpression declType = null;
			if (_Declaration.MemberTypeReference == null)
				return declType;
			// A clone is edited so the parameter's own type reference stays untouched.
			declType = _Declaration.MemberTypeReference.Clone() as TypeReferenceExpression;
			if (NeedChangeToPointer(declType, assign.Assignment as Assignment))
			{
				TypeReferenceExpression topLevelArray = GetTopLevelArray(declType);
				// Rank 0 with pointer kind and IsManaged off turns a one-dimensional array of a
				// built-in type into an unmanaged pointer to that type.
				topLevelArray.Rank = 0;
				topLevelArray.TypeReferenceType = TypeReferenceType.Pointer;
				topLevelArray.IsManaged = false;
			}
			return declType;
		}
		protected override String ProcessDeclarationName(String oldName)
		{
			// For a parameter named count, the FormatLocalName template receives countResult.
			string tmp = String.Format("{0}{1}", oldName, "Result");
			return SolriNex.Strings.Get("FormatLocalName", tmp);
		}
		private SourceRange GetNewDeclarationLocation(out bool transformFirstAssignment)
		{
			transformFirstAssignment = false;
			// The default is a zero-width range at the body start, which means insert rather than
			// replace.
			SourceRange result = new SourceRange(_PasteRange.Start, _PasteRange.Start); ;
			if (_AssignmentDescriptions == null || _AssignmentDescriptions.Count == 0)
				return result;
			AssignmentDescription assignDescr = _AssignmentDescriptions[0] as AssignmentDescription;
			Assignment assign = assignDescr.Assignment as Assignment;
			// The first assignment is only replaced in place if it sits directly in the method
			// body and no reference to the parameter comes before it; otherwise the new local goes
			// at the body start.
			if (assign == null || assign.Parent == null || !(assign.Parent is Method) || InformationUtils.HasReferencesBeforeAssignment(assign, _References))
				return result;
			transformFirstAssignment = true;
			return assign.Range;
		}
		private string GenerateDeclaration(bool transformFirstAssignment, out int namePos)
		{
			TypeReferenceExpression declType = GetDeclarationType(_AssignmentDescriptions[0] as AssignmentDescription);
			if (transformFirstAssignment)
			{
				AssignmentDescription assignDescr = _AssignmentDescriptions[0] as AssignmentDescription;
				Assignment assign = assignDescr.Assignment as Assignment;
				// The initializer is the right-hand text of the assignment, copied from the
				// document as written.
				string defValue = _ActiveDocument.GetText(assign.Expression.Range);
				return InformationUtils.GenerateDeclaration(
					_NewVariableName,
					declType,
					defValue,
					true,
					out namePos);
			}
			else
			{
				// Without the transformation the new local is initialized from the parameter's
				// name.
				return InformationUtils.GenerateDeclaration(
					_NewVariableName,
					declType,
					_Declaration.Name,
					true,
					out namePos);
			}
		}
		private void RemoveCodeFromRange(SourceRange range, ArrayList linkRanges)
		{
			// A zero-width range is a pure insertion, so nothing is deleted.
			if (range.IsEmpty || range.Start == range.End)
				return;

			// Walks backwards so RemoveAt does not shift indices still to be visited; link ranges
			// inside the deleted text are unbound and dropped from the list.
			for (int i = linkRanges.Count - 1; i >= 0; i--)
			{
				if (range.Contains((SourceRange)linkRanges[i]))
				{
					SourceRange sr = (SourceRange)linkRanges[i];
					if (sr.IsBoundToCode)
						((SourceRange)linkRanges[i]).RemoveBinding();
					linkRanges.RemoveAt(i);
				}
			}
			_ActiveDocument.DeleteText(range.LogicalRange);
		}
		protected override void AddDeclaration(ArrayList ranges, out SourceRange nameRange, out bool firstAssignmentWasTransformed)
		{
			firstAssignmentWasTransformed = false;
			nameRange = SourceRange.Empty;
			int namePos;
			bool transform;
			SourceRange insPos = GetNewDeclarationLocation(out transform);
			String declaration = GenerateDeclaration(transform, out namePos);
			// An empty location inserts nothing and leaves nameRange Empty.
			if (insPos.IsEmpty)
				return;

			RemoveCodeFromRange(insPos, ranges);

			bool needStartLT = SolriNex.StrUtil.IsStartLineTerminatorNeeded(_ActiveDocument, insPos.Start);
			bool needEndLT = SolriNex.StrUtil.IsEndLineTerminatorNeeded(_ActiveDocument, insPos.Start);
			// The trailing line break plus the current line's leading whitespace keeps the
			// following code on its own line at the same indentation.
			if (needEndLT)
			{
				declaration += "\r\n";
				string line = _ActiveDocument.GetLine(insPos.Start.Line);
				if ((line != null) && (line != String.Empty))
				{
					string spaces = SolriNex.StrUtil.GetLeadingWhiteSpace(line);
					declaration += spaces;
				}
			}
			_ActiveDocument.InsertText(insPos.Start, declaration);
			// nameRange is computed from insPos.Start and namePos before any leading line break
			// goes in, and is then bound to the document.
			nameRange = new SourceRange(insPos.Start.Line,
				insPos.Start.Offset + namePos,
				insPos.Start.Line, insPos.Start.Offset + namePos + _NewVariableName.Length);
			nameRange.BindToCode(_ActiveDocument);

			if (needStartLT)
				_ActiveDocument.InsertText(insPos.Start, "\r\n");
		}
		private string Cursor { get { return SolriNex.TextCommands.Format("Cursor"); } }
		private string BlockAnchor { get { return SolriNex.TextCommands.Format("BlockAnchor"); } }
		public SourceRange DeclarationRange
		{
			get
			{
				DefinePasteRange();
				DefineReferenceDescriptions();
				FilterReferenceDescriptions();
				// Runs the range and reference setup itself and stores the flag that
				// DeclarationCode later uses.
				return GetNewDeclarationLocation(out _TransformFirstAssignment);
			}
		}
		public string DeclarationCode
		{
			get
			{
				int namePos;
				return GenerateDeclaration(_TransformFirstAssignment, out namePos);
			}
		}
		private bool _TransformFirstAssignment;
	}
	public class LanguageElementComparer : IComparer
	{

		/// <summary>
		/// Orders by range start, and counts the two as equal if either argument is not a
		/// LanguageElement.
		/// </summary>
		public int Compare(object x, object y)
		{
			LanguageElement le1 = x as LanguageElement;
			LanguageElement le2 = y as LanguageElement;
			if (le1 == null || le2 == null)
				return 0;
			if (le1 != null && le2 != null)
				if (le1.Range.Start < le2.Range.Start)
					return -1;
				else
					if (le1.Range.Start == le2.Range.Start)
						return 0;
					else
						if (le1.Range.Start > le2.Range.Start)
							return 1;
			return 0;
		}

	}
	public class SourceRangeComparer : IComparer
	{

		/// <summary>
		/// Orders ranges by start point, and SourceRange.Empty compares equal to anything.
		/// </summary>
		public int Compare(object x, object y)
		{
			SourceRange le1 = (SourceRange)x;
			SourceRange le2 = (SourceRange)y;
			if (le1 == SourceRange.Empty || le2 == SourceRange.Empty)
				return 0;
			if (le1 != SourceRange.Empty && le2 != SourceRange.Empty)
				if (le1.Start < le2.Start)
					return -1;
				else
					if (le1.Start == le2.Start)
						return 0;
					else
						if (le1.Start > le2.Start)
							return 1;
			return 0;
		}

	}
}
