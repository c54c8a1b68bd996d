/*
 * Works out, for one variable and a selected range of nodes, where that variable is declared,
 * used, modified and assigned relative to the selection: before it, inside it or after it. Every
 * Calculate overload ends in the four-argument one. That overload builds an empty instance and
 * fills the declaration and assignment flags from the selection's assignment analysis. It then
 * calls SetUseOptions, which walks the variable's references and reads those assignment flags, so
 * they must be set first. After construction, only ResolvedType and IsValueType can change.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	public class VariableUsageInfo {
		/// <summary>
		/// Private, so instances only come from Calculate.
		/// </summary>
		private VariableUsageInfo() {
		}

		/// <summary>
		/// Parameters report their ParamType and other variables their MemberType; a null variable
		/// gives an empty string rather than null.
		/// </summary>
		private static string GetTypeName(BaseVariable local) {
			if(local == null)
				return string.Empty;
			if(local is Param)
				return ((Param)local).ParamType;
			else
				return local.MemberType;
		}
		/// <summary>
		/// True only when the selection's assignment analysis reports FirstUseIsAssignment,
		/// AssignedBeforeReferenced or AssignedOnly; every other result gives false, including
		/// ReferencedBeforeAssigned.
		/// </summary>
		private static bool IsFirstAssignmentInside(BaseVariable local, NodesSelection selection) {
			if(local == null || selection == null)
				return false;
			CodeAnalysis.AssignmentAnalysisResult result = selection.AnalyseAssignments(local, false);
			switch(result) {
				case CodeAnalysis.AssignmentAnalysisResult.FirstUseIsAssignment:
				case CodeAnalysis.AssignmentAnalysisResult.AssignedBeforeReferenced:
				case CodeAnalysis.AssignmentAnalysisResult.AssignedOnly:
					return true;
				default:
					return false;
			}
		}
		/// <summary>
		/// Runs the same first-assignment test on the part of the code that follows the selection.
		/// </summary>
		private static bool IsFirstAssignmentAfter(BaseVariable local, NodesSelection selection) {
			if(local == null || selection == null)
				return false;
			return IsFirstAssignmentInside(local, selection.SelectionAfter);
		}
		/// <summary>
		/// Runs the same first-assignment test on the part of the code that precedes the selection.
		/// </summary>
		private static bool IsFirstAssignmentBefore(BaseVariable local, NodesSelection selection) {
			if(local == null || selection == null)
				return false;
			return IsFirstAssignmentInside(local, selection.SelectionBefore);
		}
		/// <summary>
		/// Broader than IsFirstAssignmentInside because it also accepts ReferencedBeforeAssigned,
		/// so it is true when the selection assigns the variable at all, whatever the order.
		/// </summary>
		private static bool HasAssignmentInside(BaseVariable local, NodesSelection selection) {
			if(local == null || selection == null)
				return false;
			CodeAnalysis.AssignmentAnalysisResult result = selection.AnalyseAssignments(local, false);
			switch(result) {
				case CodeAnalysis.AssignmentAnalysisResult.FirstUseIsAssignment:
				case CodeAnalysis.AssignmentAnalysisResult.AssignedBeforeReferenced:
				case CodeAnalysis.AssignmentAnalysisResult.AssignedOnly:
				case CodeAnalysis.AssignmentAnalysisResult.ReferencedBeforeAssigned:
					return true;
				default:
					return false;
			}
		}
		private static bool HasAssignmentAfter(BaseVariable local, NodesSelection selection) {
			if(local == null || selection == null)
				return false;
			return HasAssignmentInside(local, selection.SelectionAfter);
		}
		private static bool HasAssignmentBefore(BaseVariable local, NodesSelection selection) {
			if(local == null || selection == null)
				return false;
			return HasAssignmentInside(local, selection.SelectionBefore);
		}
		/// <summary>
		/// Matches the shape cin &gt;&gt; x; where the reference is the right operand of a binary
		/// expression that is itself a statement, and the left operand is a reference named cin. A
		/// reference in any other position gives false.
		/// </summary>
		bool IsCinInput(ElementReferenceExpression expression) {
			if(expression == null)
				return false;
			LanguageElement parent = expression.Parent;
			if(parent == null)
				return false;
			BinaryOperatorExpression binary = parent as BinaryOperatorExpression;
			if(binary == null)
				return false;
			if(!(binary.Parent is Statement))
				return false;
			ElementReferenceExpression left = binary.LeftSide as ElementReferenceExpression;
			if(left == null)
				return false;
			if(binary.RightSide != expression)
				return false;
			return left.Name == "cin";
		}
		/// <summary>
		/// True only for references passed with ref or out.
		/// </summary>
		static bool IsInModifiedArgumentDirection(ElementReferenceExpression expression) {
			if(expression == null)
				return false;
			ArgumentDirectionExpression direction = expression.Parent as ArgumentDirectionExpression;
			if(direction == null)
				return false;
			return direction.Direction == ArgumentDirection.Ref || direction.Direction == ArgumentDirection.Out;
		}
		/// <summary>
		/// The checks run in order: a direct modification, a ref or out argument, then cin input.
		/// Indirect modification counts only when the caller says the variable is a value type. A
		/// null reference (a non-reference expression) gives false.
		/// </summary>
		bool IsModified(ElementReferenceExpression expression, bool isValueType) {
			if(expression == null)
				return false;
			if(expression.IsModified)
				return true;
			if(IsInModifiedArgumentDirection(expression))
				return true;
			if(IsCinInput(expression))
				return true;
			return isValueType && expression.IsIndirectlyModified;
		}
		/// <summary>
		/// Does nothing for a null variable or an empty range. With no references given, it copies
		/// the variable's own reference list; if that is null too, no use flags are set.
		/// </summary>
		void SetUseOptions(BaseVariable local, LanguageElementCollection references, SourceRange range, bool isValueType) {
			if(local == null || range == SourceRange.Empty)
				return;
			if(references == null) {
				ArrayList nodes = local.References;
				if(nodes != null) {
					references = new LanguageElementCollection();
					references.AddRange(nodes);
				}
			}
			if(references != null) {
				// Elements that are not expressions are skipped.
				for(int i = 0; i < references.Count; i++) {
					Expression expression = references[i] as Expression;
					if(expression != null) {
						ElementReferenceExpression r = expression as ElementReferenceExpression;
						// Each reference falls into at most one region. One that overlaps a
						// boundary of the range is in none of them and is ignored.
						SourceRange rangeOfEngament = expression.Range;
						// r is null for expressions that are not element references, so isModified
						// is false for them. The region's modified flag can then still become true
						// through its HasAssignment flag.
						bool isModified = IsModified(r, isValueType);
						if(rangeOfEngament.EndsBefore(range)) {
							_IsUsedBeforeRange = true;
							// Modified flags are sticky: once true they are never recomputed.
							// Because each is ORed with the region's assignment flag, a region
							// that contains an assignment is marked modified as soon as any
							// reference there is seen, even a read.
							if(!_IsModifiedBeforeRange)
								_IsModifiedBeforeRange = isModified || _HasAssignmentBefore;
						} else
							if(range.Contains(rangeOfEngament)) {
							_IsUsedInsideRange = true;
							if(!_IsModifiedInsideRange)
								_IsModifiedInsideRange = isModified || _HasAssignmentInside;
							} else
								if(rangeOfEngament.StartsAfter(range)) {
							_IsUsedAfterRange = true;
							if(!_IsModifiedAfterRange)
								_IsModifiedAfterRange = isModified || _HasAssignmentAfter;
								}
					}
				}
			}
		}
		/// <summary>
		/// Uses the variable's own references and treats it as not a value type.
		/// </summary>
		public static VariableUsageInfo Calculate(BaseVariable local, NodesSelection selection) {
			return Calculate(local, null, selection);
		}
		/// <summary>
		/// Treats the variable as not a value type.
		/// </summary>
		public static VariableUsageInfo Calculate(BaseVariable local, LanguageElementCollection references, NodesSelection selection) {
			return Calculate(local, references, selection, false);
		}
		public static VariableUsageInfo Calculate(BaseVariable local, LanguageElementCollection references, NodesSelection selection, bool isValueType) {
			VariableUsageInfo result = new VariableUsageInfo();
			// A null variable or selection yields an instance with every flag false and every name
			// null.
			if(local == null || selection == null)
				return result;
			LanguageElement parentMethod = local.GetParentMethodOrPropertyAccessor();
			if(parentMethod == null)
				parentMethod = local.GetParentMethodOrEventAccessor();
			SourceRange range = selection.Range;
			result._Name = local.Name;
			result._TypeName = GetTypeName(local);
			result._FullTypeName = local.FullTypeName;
			result._Variable = local;
			result._Range = range;
			result._IsInitialized = local is InitializedVariable;
			// A declaration that straddles a boundary of the range leaves all three declaration
			// flags false.
			result._IsDeclaredBeforeRange = local.EndsBefore(range.Start);
			result._IsDeclaredInsideRange = range.Contains(local.Range);
			result._IsDeclaredAfterRange = local.StartsAfter(range.End);
			result._IsValueType = isValueType;
			// These six flags must be set before SetUseOptions runs, because it reads the
			// HasAssignment ones.
			result._FirstReferenceInsideIsReassignment = IsFirstAssignmentInside(local, selection);
			result._FirstReferenceAfterIsReassignment = IsFirstAssignmentAfter(local, selection);
			result._FirstReferenceBeforeIsReassignment = IsFirstAssignmentBefore(local, selection);
			result._HasAssignmentBefore = HasAssignmentBefore(local, selection);
			result._HasAssignmentInside = HasAssignmentInside(local, selection);
			result._HasAssignmentAfter = HasAssignmentAfter(local, selection);
			result.SetUseOptions(local, references, range, isValueType);
			// Copied unchanged from the selection after the reference walk.
			result._IsRangeEnclosedInLoop = selection.IsRangeEnclosedInLoop;
			result._HasReturnFlowBreaks = selection.HasReturnFlowBreaks;
			return result;
		}

		string _Name;
		string _FullTypeName;
		string _TypeName;
		BaseVariable _Variable;
		SourceRange _Range;
		/// <summary>
		/// Never set by Calculate; callers supply it through the ResolvedType setter.
		/// </summary>
		IElement _ResolvedType;
		bool _IsInitialized;
		bool _IsDeclaredBeforeRange;
		bool _IsDeclaredInsideRange;
		bool _IsDeclaredAfterRange;
		bool _IsUsedBeforeRange;
		bool _IsUsedInsideRange;
		bool _IsUsedAfterRange;
		bool _IsModifiedBeforeRange;
		bool _IsModifiedInsideRange;
		bool _IsModifiedAfterRange;
		bool _FirstReferenceInsideIsReassignment;
		bool _FirstReferenceAfterIsReassignment;
		bool _FirstReferenceBeforeIsReassignment;
		bool _HasAssignmentBefore;
		bool _HasAssignmentInside;
		bool _HasAssignmentAfter;
		bool _IsRangeEnclosedInLoop;
		bool _HasReturnFlowBreaks;
		bool _IsValueType;

		public string Name { get { return _Name; } }
		public string FullTypeName { get { return _FullTypeName; } }
		public string TypeName { get { return _TypeName; } }
		public BaseVariable Variable { get { return _Variable; } }
		public SourceRange Range { get { return _Range; } }
		public bool IsInitialized { get { return _IsInitialized; } }
		public bool IsDeclaredBeforeRange { get { return _IsDeclaredBeforeRange; } }
		public bool IsDeclaredInsideRange { get { return _IsDeclaredInsideRange; } }
		public bool IsDeclaredAfterRange { get { return _IsDeclaredAfterRange; } }
		public bool IsUsedBeforeRange { get { return _IsUsedBeforeRange; } }
		public bool IsUsedInsideRange { get { return _IsUsedInsideRange; } }
		public bool IsUsedAfterRange { get { return _IsUsedAfterRange; } }
		public bool IsRangeEnclosedInLoop { get { return _IsRangeEnclosedInLoop; } }
		public bool HasReturnFlowBreaks { get { return _HasReturnFlowBreaks; } }
		public bool IsModifiedBeforeRange { get { return _IsModifiedBeforeRange; } }
		public bool IsModifiedInsideRange { get { return _IsModifiedInsideRange; } }
		public bool IsModifiedAfterRange { get { return _IsModifiedAfterRange; } }
		public bool FirstReferenceInsideIsReassignment { get { return _FirstReferenceInsideIsReassignment; } }
		public bool FirstReferenceAfterIsReassignment { get { return _FirstReferenceAfterIsReassignment; } }
		public bool FirstReferenceBeforeIsReassignment { get { return _FirstReferenceBeforeIsReassignment; } }
		public IElement ResolvedType { get { return _ResolvedType; } set { _ResolvedType = value; } }
		/// <summary>
		/// Setting this afterwards does not recompute the modified flags already derived from it in
		/// SetUseOptions.
		/// </summary>
		public bool IsValueType { get { return _IsValueType; } set { _IsValueType = value; } }
	}
}
