/*
 * Narrows the caller's lists of reference and assignment descriptions for one variable, deciding
 * which references are replaced after an active assignment. The static Execute builds a temporary
 * instance, copies its arguments into fields, runs the private Execute pipeline and clears the
 * fields in a finally block. The pipeline first removes entries whose element lies outside the
 * code range. It then sets MakeReplacement on the remaining references: false before the active
 * assignment, inside its expression, or after a completing sibling branch, and true inside certain
 * enclosing loops. The lists are changed in place, so the caller sees every result.
 */
using System;
using System.Collections;
using System.CodeDom;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Temps.SplitTemporaryVariable
{

	public partial class ReferenceFilter
	{
		/// <summary>
		/// Private, so instances exist only inside the static Execute.
		/// </summary>
		private ReferenceFilter()
		{

		}
		#region Fields
		/// <summary>
		/// Span of code being processed; elements outside it are dropped from both lists.
		/// </summary>
		private SourceRange _CodeRange;
		private ArrayList _ReferenceDescriptions;
		private ArrayList _AssignmentDescriptions;
		private LanguageElement _Declaration;
		/// <summary>
		/// Assignment that starts the new variable; references before it and inside its own
		/// expression are excluded.
		/// </summary>
		private LanguageElement _ActiveAssignment;
		#endregion

		#region Private Methodes
		/// <summary>
		/// Returns false, leaving the fields unset, when the range is empty, any argument is null
		/// or either list is empty; static Execute then skips the pipeline. The lists are stored by
		/// reference, so later removals and flag changes reach the caller's lists.
		/// </summary>
		private bool InitializeVaribles(SourceRange codeRange, LanguageElement declaration, ArrayList assignmentDescriptions, ArrayList referenceDescriptions, LanguageElement activeAssignment)
		{
			if(codeRange.IsEmpty || declaration == null || assignmentDescriptions == null  || assignmentDescriptions.Count == 0 || referenceDescriptions == null || referenceDescriptions.Count == 0 || activeAssignment == null)
				return false;
			_CodeRange = codeRange;
			_Declaration = declaration;
			_AssignmentDescriptions = assignmentDescriptions;
			_ReferenceDescriptions = referenceDescriptions;
			_ActiveAssignment = activeAssignment;

			return true;
		}
		/// <summary>
		/// Runs from the finally block of static Execute, so the fields are cleared even when the
		/// pipeline throws.
		/// </summary>
		private void FinalizeVaribles()
		{
			_CodeRange = SourceRange.Empty;
			_Declaration = null;
			_AssignmentDescriptions = null;
			_ReferenceDescriptions = null;
			_ActiveAssignment = null;
		}

		private void RemoveNotCodeReferencesFromCollection()
		{
			// Walks backwards so RemoveAt does not shift entries not yet visited; entries of
			// another type or with no element are kept.
			for(int index = _ReferenceDescriptions.Count-1; index >= 0; index--)
			{
				ReferenceDescription item = _ReferenceDescriptions[index] as ReferenceDescription;
				if(item == null || item.Reference == null)
					continue;
				LanguageElement referece = item.Reference;

				
				SourceRange refRange = referece.Range;
				if(!_CodeRange.Contains(refRange))
					_ReferenceDescriptions.RemoveAt(index);
			}
		}

		private void RemoveNotCodeAssignmentsFromCollection()
		{
			for(int index = _AssignmentDescriptions.Count-1; index >= 0; index--)
			{
				AssignmentDescription item = _AssignmentDescriptions[index] as AssignmentDescription;
				
				// Entries of another type or with no assignment element are kept untouched.
				if(item == null || item.Assignment == null)
					continue;
				LanguageElement assignment = item.Assignment;
				
				if(!_CodeRange.Contains(assignment.Range))
					_AssignmentDescriptions.RemoveAt(index);
			}			
		}

		/// <summary>
		/// Only flips MakeReplacement to false and never removes entries. The test is strict, so a
		/// reference starting exactly at point keeps its flag; an empty point disables nothing.
		/// </summary>
		private void DisableReferencesAbovePoint(SourcePoint point)
		{
			if(point.IsEmpty)
				return;

			for(int index = 0; index < _ReferenceDescriptions.Count;index++)
			{
				ReferenceDescription item = _ReferenceDescriptions[index] as ReferenceDescription;
				if(item == null || item.Reference == null)
					continue;
				LanguageElement referece = item.Reference;

				if(referece.Range.Start < point)
					item.MakeReplacement = false;
			}
		}

		private void FilterReferencesAboveAciveAssignment()
		{
			DisableReferencesAbovePoint(_ActiveAssignment.Range.Start);
		}

		private void FilterReferencesInActiveAssignmentExpression()
		{
			if(_ActiveAssignment == null)
				return;
			DisableReferencesInAssignmentExpression(_ActiveAssignment, _ReferenceDescriptions);
		}

		private void FilterConditionReferences()
		{
			bool inConditionExpression;
			// The out value is not used here.
			ConditionFilter.Execute(_ActiveAssignment, _Declaration, _AssignmentDescriptions, _ReferenceDescriptions, out inConditionExpression);			
		}

		private void FilterLoopReferences(LanguageElement parentLoop)
		{
			if(parentLoop == null)
				return;
			SourceRange loopRange = parentLoop.Range;
			// Passing true re-enables every reference inside the loop, including ones disabled by
			// the earlier steps.
			FilterReferencesInRange(_ReferenceDescriptions, loopRange, true);
		}

		/// <summary>
		/// Spans from the start of the element's first detail to the end of its last; returns
		/// SourceRange.Empty for a null element or when either detail is missing.
		/// </summary>
		private SourceRange GetDetailsRange(LanguageElement element)
		{
			SourceRange result = SourceRange.Empty;

			if(element == null)
				return result;

			LanguageElement first = element.FirstDetail;
			LanguageElement last = element.LastDetail;

			if(first == null || last == null)
				return result;

			return new SourceRange(first.Range.Start, last.Range.End);
		}

		/// <summary>
		/// Sets MakeReplacement to the given value for each reference lying wholly inside range,
		/// never removing entries. Does nothing for a null or empty list or an empty range.
		/// </summary>
		public static void FilterReferencesInRange(ArrayList referenceDescriptions, SourceRange range, bool makeReplacement)
		{
			if(referenceDescriptions == null || referenceDescriptions.Count == 0 || range == SourceRange.Empty)
				return;

			for(int index = 0; index < referenceDescriptions.Count; index++)
			{
				ReferenceDescription item = referenceDescriptions[index] as ReferenceDescription;
				if(item == null || item.Reference == null)
					continue;
				LanguageElement refrenece = item.Reference;
				if(range.Contains(refrenece.Range))
					item.MakeReplacement = makeReplacement;
			}
		}
		
		/// <summary>
		/// Finds the assignment enclosing element and disables every reference InformationUtils
		/// places in that assignment's expression. Each entry is cast directly, so every entry must
		/// be a ReferenceDescription or the cast throws.
		/// </summary>
		public static void DisableReferencesInAssignmentExpression(LanguageElement element, ArrayList referenceDescriptions)
		{
			if(element == null || referenceDescriptions == null)
				return;

			LanguageElement assignment = InformationUtils.GetParentAssignment(element);
			if(assignment == null)
				return;
			
			for(int index = 0; index < referenceDescriptions.Count; index ++)
			{
				ReferenceDescription item = (ReferenceDescription)referenceDescriptions[index];

				if(InformationUtils.ElementInAssignmentExpression(assignment, item.Reference))
					item.MakeReplacement = false;
			}			
		}

		/// <summary>
		/// For each reference still marked for replacement that is itself assigned and sits in a
		/// loop not enclosing the declaration, re-enables all references in that loop. The flag is
		/// tested as each entry is reached, so references enabled by an earlier pass are examined
		/// too.
		/// </summary>
		private void FilterNotActiveLoopReferences()
		{
			for(int index = 0; index < _ReferenceDescriptions.Count; index++)
			{
				ReferenceDescription item = _ReferenceDescriptions[index] as ReferenceDescription;
				if(item == null || item.Reference == null || !item.MakeReplacement)
					continue;
				LanguageElement referece = item.Reference;

				if(!InformationUtils.ElementIsAssigned(referece))
					continue;

				LanguageElement loop = InformationUtils.GetParentLoop(referece);
				if(loop == null)
					continue;

				SourceRange loopRange = loop.Range;
				
				if(!loopRange.IsEmpty && loopRange.Contains(_Declaration.Range))
					continue;

				FilterReferencesInRange(_ReferenceDescriptions, loopRange, true);
			}			
		}

		/// <summary>
		/// Uses the loop GetLastLoopParent yields for the active assignment's parent; when that
		/// loop does not enclose the declaration, every reference inside it is re-enabled.
		/// </summary>
		private void FilterActiveLoopReferences()
		{
			LanguageElement lastParentLoop = null;
			
			InformationUtils.GetLastLoopParent(_ActiveAssignment.Parent, ref lastParentLoop);
			
			if(lastParentLoop == null)
				return;
			SourceRange loopRange = lastParentLoop.Range;
			if(!loopRange.IsEmpty && loopRange.Contains(_Declaration.Range))
				return;
			FilterLoopReferences(lastParentLoop);
		}

		/// <summary>
		/// True only for an if or try statement whose next code sibling reports CompletesPrevious;
		/// later steps treat such a pair as parallel branches.
		/// </summary>
		private bool HasParallelBranch(LanguageElement element)
		{
			if(element == null)
				return false;

			if(!(element is If) && !(element is Try))	// It must be if or try statement
				return false;
			
			return element.NextCodeSibling != null && element.NextCodeSibling.CompletesPrevious;
		}

		/// <summary>
		/// True when every reference still marked for replacement sits inside element or its next
		/// code sibling; disabled, null or element-less entries are ignored. False for a missing
		/// sibling or an empty list.
		/// </summary>
		private bool AllReferencesInBranches(LanguageElement element, ArrayList referenceDescriptions)
		{
			if(element == null ||  element.NextCodeSibling == null)
				return false;

			if(referenceDescriptions == null || referenceDescriptions.Count == 0)
				return false;

			SourceRange mainRange = element.Range;
			SourceRange siblingRange = element.NextCodeSibling.Range;

			for(int index = 0, count = referenceDescriptions.Count; index < count; index++)
			{
				ReferenceDescription item = referenceDescriptions[index] as ReferenceDescription;
				if(item == null || !item.MakeReplacement || item.Reference == null)
					continue;

				SourceRange rerenceRange = item.Reference.Range;
				if(!mainRange.Contains(rerenceRange) && !siblingRange.Contains(rerenceRange))
					return false;
			}
			
			return true;
		}

		/// <summary>
		/// Removes, rather than flags, each reference whose range lies inside range, walking
		/// backwards so removals skip nothing.
		/// </summary>
		private void ReplaceReferenceFromRange(SourceRange range, ArrayList referenceDescriptions)
		{
			if(referenceDescriptions == null || referenceDescriptions.Count == 0)				
				return;

			int count = referenceDescriptions.Count;

			for(int index = count-1; index >= 0; index--)
			{
				ReferenceDescription item = referenceDescriptions[index] as ReferenceDescription;
				if(item == null || item.Reference == null)
					continue;

				SourceRange itemRange = item.Reference.Range;
				if(range.Contains(itemRange))
					referenceDescriptions.RemoveAt(index);
			}
		}
		
		private void ReplaceReferencesFromParallelBranche(LanguageElement element, ArrayList tmpReferences)
		{
			if(element == null ||  element.NextCodeSibling == null)
				return;

			SourceRange siblingRange = element.NextCodeSibling.Range;
			ReplaceReferenceFromRange(siblingRange, tmpReferences);
		}

		/// <summary>
		/// Climbs from start's enclosing statement until a method, accessor or null, and for each
		/// parallel if or try drops the references in its following sibling branch.
		/// </summary>
		private void ReplaceReferencesFromParallelBranches(LanguageElement start, ArrayList referenceDescriptions)
		{
			LanguageElement parent = start.GetParentParentingStatement();
			while(true)
			{
				if(parent == null || parent is Method || parent is Accessor)
					return;
				if(HasParallelBranch(parent))
					ReplaceReferencesFromParallelBranche(parent, referenceDescriptions);

				parent = parent.Parent;
			}
		}
		
		/// <summary>
		/// Works on a copy, so the caller's list keeps the entries dropped here. It then climbs
		/// again and returns the sibling of the first parallel if or try whose two branches hold
		/// every remaining replaceable reference, or null at a method, accessor or the top. If the
		/// assignment is in an if block whose else holds one reference, that reference leaves the
		/// copy first.
		/// </summary>
		private LanguageElement GetLastComplitingSiblingElement(LanguageElement start, ArrayList referenceDescriptions)
		{
			if(start == null || referenceDescriptions == null || referenceDescriptions.Count == 0)
				return null;

			ArrayList tmpReferences = new ArrayList();
			tmpReferences.AddRange(referenceDescriptions);
			ReplaceReferencesFromParallelBranches(start, tmpReferences);

			LanguageElement parent = start.GetParentParentingStatement();
			while(true)
			{
				if(parent == null || parent is Method || parent is Accessor)
					return null;
				
				if(HasParallelBranch(parent))
				{
					if(AllReferencesInBranches(parent, tmpReferences))
						return parent.NextCodeSibling;
				}
				parent = parent.Parent;
			}
		}

		private void FilterReferencesAfterLastComplitingSibling(LanguageElement start, ArrayList referenceDescriptions)
		{
			LanguageElement element = GetLastComplitingSiblingElement(start, referenceDescriptions);
			if(element == null)
				return;
			// Runs from the start of that sibling to the end of the code range, so references in
			// the parallel branch and after it are marked not to be replaced.
			SourceRange range = new SourceRange(element.Range.Start, _CodeRange.End);
			FilterReferencesInRange(referenceDescriptions, range, false);
		}

		/// <summary>
		/// Order matters: range removal comes first so later steps see only in-range entries; the
		/// loop steps follow the disabling steps because they set flags back to true, and the last
		/// step disables again after a completing sibling.
		/// </summary>
		private void Execute()
		{
			RemoveNotCodeReferencesFromCollection();
			RemoveNotCodeAssignmentsFromCollection();

			if(_ActiveAssignment == null)
				return;
			
			FilterReferencesAboveAciveAssignment();
			
			FilterConditionReferences();
			FilterReferencesInActiveAssignmentExpression();
			
			FilterReferencesInParentMethodCall(_ActiveAssignment, _ReferenceDescriptions);
			
			// 3.1
			FilterActiveLoopReferences();
			
			// 3.2
			FilterNotActiveLoopReferences();
			// 3.3
			FilterReferencesAfterLastComplitingSibling(_ActiveAssignment, _ReferenceDescriptions);
		}

		#endregion 

		#region Public Method
		public static void Execute(SourceRange codeRange, LanguageElement declaration, ArrayList assignmentDescriptions, ArrayList referenceDescriptions, LanguageElement activeAssignment)
		{
			ReferenceFilter rf = new ReferenceFilter();
			try
			{
				// On false the lists are returned unchanged; the finally block still runs.
				if(!rf.InitializeVaribles(codeRange, declaration, assignmentDescriptions, referenceDescriptions, activeAssignment))
					return;
				
				rf.Execute();
			}
				
			finally
			{
				rf.FinalizeVaribles();
			}
			
		}

		#endregion 
	}


}
