/*
 * Runs code-issue checks for queued change items and reports the results. MergeChange takes the
 * queue lock and finds the first queued change that the new change excludes. It reconciles the two
 * and then enqueues the new change's affected items. For each item, ProcessItemAsync records the
 * active change and file, and CheckCodeIssues resolves references in the file or in the item's
 * scope before running the issue check. For a scoped check, it merges the new results with the
 * cached issues that lie outside that scope. The outcome goes to Checked subscribers and to
 * EventNexus, and StopActiveItemCalculation can cut a running check short through the shared abort
 * flag and resolver field.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics.General;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Threading;

namespace CR_CodeIssueUI {

	public class CodeIssueQueueWorker : SimpleQueueWorker<ChangeDescriptorItem> {
		/// <summary>
		/// The change that owns the item being processed, or null between items; IsActiveChange
		/// compares against it.
		/// </summary>
		ChangeDescriptor _ActiveDescriptor;
		string _ActiveFile;
		string _ActiveFilePath;
		/// <summary>
		/// Set only while Resolve runs, so StopActiveItemCalculation can reach the live resolver.
		/// </summary>
		ScopeReferencesResolver _ActiveResolver;
		bool _CalculationIsActive;
		/// <summary>
		/// Set by StopActiveItemCalculation and reset at both the start and the end of
		/// CheckCodeIssues.
		/// </summary>
		bool _IsAborted;

		EventHandler<CodeIssuesCheckedEventArgs> _CheckedHandler;

		#region Private methods
		ScopeResolveResult ResolveScope(IElement scope) {
			IElementFilter filter = new DeclarationReferenceFilter();
			ScopeReferencesFlags flags = ScopeReferencesFlags.ResolveUndeclaredReferences;
			// The resolver is stored before Resolve starts so that a stop request can interrupt
			// it, and the finally clears it even when Resolve throws.
			_ActiveResolver = new ScopeReferencesResolver(filter, flags);
			try {
				return _ActiveResolver.Resolve(scope);
			} finally {
				_ActiveResolver = null;
			}
		}
		/// <summary>
		/// An old issue survives only if neither its start nor its end falls in the scope's first
		/// range. With a scope of 10–50, an issue at 45–60 is dropped, while one at 5–60 is kept.
		/// With a null scope, newIssues is returned as is, even if it is null.
		/// </summary>
		IEnumerable<CodeIssue> CombineIssues(IElement scope, IEnumerable<CodeIssue> oldIssues, IEnumerable<CodeIssue> newIssues) {
			if (scope == null)
				return newIssues;
			SourceRange scopeRange = scope.FirstRange;
			List<CodeIssue> list = new List<CodeIssue>();
			foreach (CodeIssue codeIssue in oldIssues) {
				SourceRange issueRange = codeIssue.Range;
				if (scopeRange.Contains(issueRange.Start) || scopeRange.Contains(issueRange.End))
					continue;
				codeIssue.UpdateRangeFromMarker();
				list.Add(codeIssue);
			}
			if (newIssues != null)
				list.AddRange(newIssues);
			return list;
		}
		void CheckCodeIssues(ChangeDescriptorItem item) {
			if (item == null)
				return;
			SourceFile fileNode = item.FileNode;
			if (fileNode == null)
				return;
			// If CanCheckCodeIssues refuses the document, the method returns here and IsChecked
			// stays false.
			item.IsChecked = false;
			TextDocument document = (TextDocument)fileNode.Document;
			if (document != null && !SolriNex.Issues.CanCheckCodeIssues(document))
				return;
			_CalculationIsActive = true;
			if (document != null)
				document.BeginAnalysis();
			IEnumerable<CodeIssue> oldIssues = null;
			IEnumerable<CodeIssue> newIssues = null;
			_IsAborted = false;
			try {
				// A ThreadAbortException is rethrown by the runtime after this catch, so in that
				// case the finally still runs but the lines after it do not.
				try {
					oldIssues = SolriNex.Issues.GetCachedCodeIssues(fileNode);
					IElement scope = fileNode;
					bool applyToExistingIssues = false;
					// Without a scope the whole file is checked and its results stand alone. With
					// a scope, only issues inside it are replaced.
					if (item.Scope != null) {
						scope = item.Scope;
						applyToExistingIssues = true;
					}
					ScopeResolveResult result = ResolveScope(scope);
					// After an abort during resolution newIssues stays null, so a scoped check
					// passes on only the surviving old issues.
					if (!_IsAborted)
						newIssues = SolriNex.Issues.CheckCodeIssues(result, fileNode, scope);
					if (applyToExistingIssues)
						newIssues = CombineIssues(scope, oldIssues, newIssues);
				} catch (Exception ex) {
					if (!(ex is ThreadAbortException))
						Log.SendExceptionSync(ex);
				}
			} finally {
				if (document != null)
					document.EndAnalysis();
				item.IsChecked = true;
			}
			_CalculationIsActive = false;
			// The abort flag is passed to OnChecked before being reset, so subscribers learn
			// whether results are partial.
			OnChecked(item, oldIssues, newIssues, _IsAborted);
			_IsAborted = false;
		}
		#endregion
		#region SimpleQueueWorker overriden methods
		protected override void ProcessItemAsync(ChangeDescriptorItem item) {
			if (item == null)
				return;
			// The finally clears these fields, so ActiveFile and ActiveFilePath read null between
			// items.
			_ActiveDescriptor = item.Change;
			try {
				string fileName = "";
				string filePath = "";
				if (item.FileNode != null) {
					fileName = item.FileNode.Name;
					filePath = item.FileNode.FilePath;
				}
				_ActiveFile = fileName;
				_ActiveFilePath = filePath;
				CheckCodeIssues(item);
			}
			finally {
				_ActiveFile = null;
				_ActiveFilePath = null;
				_ActiveDescriptor = null;
			}
		}
		/// <summary>
		/// Two nulls count as the same, and one null never matches a non-null item.
		/// </summary>
		protected override bool AreSame(ChangeDescriptorItem first, ChangeDescriptorItem second) {
			if (first == null && second == null)
				return true;
			if (first == null || second == null)
				return false;
			return first.IsEqualTo(second);
		}
		#endregion

		#region Protected methods
		protected virtual void OnChecked(ChangeDescriptorItem changeItem, IEnumerable<CodeIssue> oldCodeIssues, IEnumerable<CodeIssue> newCodeIssues, bool wasAborted) {
			// The delegate is copied to a local so that unsubscribing during the call cannot null
			// it between the check and the invoke.
			EventHandler<CodeIssuesCheckedEventArgs> handler = _CheckedHandler;
			if (handler == null)
				return;
			try {
				CodeIssuesCheckedEventArgs e = new CodeIssuesCheckedEventArgs(changeItem, oldCodeIssues, newCodeIssues, wasAborted);
				handler(this, e);
				// EventNexus is notified only when Checked has a subscriber, and not if that
				// subscriber throws.
				EventNexus.OnCodeIssuesChecked(this, e);
			} catch (Exception ex) {
				if (!(ex is ThreadAbortException))
					Log.SendExceptionSync(ex);
			}
		}
		#endregion

		#region Private methods 2
		void EnqueueChange(ChangeDescriptor change) {
			foreach (ChangeDescriptorItem item in change.AffectedItems)
				Enqueue(item);
		}
		/// <summary>
		/// Works on a snapshot of the queue and returns the first excluded change in queue order.
		/// Callers hold InnerQueueLock.
		/// </summary>
		ChangeDescriptor FindFirstExcludedChange(ChangeDescriptor change) {
			if (change == null)
				return null;
			int count = InnerQueue.Count;
			ChangeDescriptorItem[] array = new ChangeDescriptorItem[count];
			InnerQueue.CopyTo(array, 0);
			for (int i = 0; i < count; i++) {
				ChangeDescriptorItem item = array[i];
				if (change.Excludes(item.Change))
					return item.Change;
			}
			return null;
		}
		/// <summary>
		/// Returns null for a null item, otherwise a possibly empty list of queued matches.
		/// </summary>
		List<ChangeDescriptorItem> GetIdenticalItems(ChangeDescriptorItem changeItem) {
			if (changeItem == null)
				return null;
			int count = InnerQueue.Count;
			ChangeDescriptorItem[] array = new ChangeDescriptorItem[count];
			InnerQueue.CopyTo(array, 0);
			List<ChangeDescriptorItem> result = new List<ChangeDescriptorItem>();
			for (int i = 0; i < count; i++) {
				ChangeDescriptorItem item = array[i];
				if (AreSame(changeItem, item))
					result.Add(item);
			}
			return result;
		}
		bool IsActiveChange(ChangeDescriptor excludedChange) {
			return _ActiveDescriptor == excludedChange;
		}
		void RemoveItems(IEnumerable<ChangeDescriptorItem> items) {
			if (items == null)
				return;
			foreach (ChangeDescriptorItem item in items)
				RemoveItem(item);
		}
		/// <summary>
		/// Keeps the first match queued and removes the rest. For example, three identical queued
		/// items leave one, and containsChangedItem is true whenever any match exists.
		/// </summary>
		void RemoveItemsExceptFirst(IEnumerable<ChangeDescriptorItem> items, out bool containsChangedItem) {
			containsChangedItem = false;
			if (items == null)
				return;
			bool dequeueFirstItem = true;
			foreach (ChangeDescriptorItem item in items) {
				containsChangedItem = true;
				if (!dequeueFirstItem)
					RemoveItem(item);
				dequeueFirstItem = false;
			}
		}
		/// <summary>
		/// Used when the excluded change is the one being processed. Its unchecked items leave the
		/// queue and the new change's matching items, and its checked items are handed to the new
		/// change through AddNewItems.
		/// </summary>
		void MergeWithActiveChange(ChangeDescriptor excludedChange, ChangeDescriptor change) {
			if (excludedChange == null || change == null)
				return;
			IEnumerable<ChangeDescriptorItem> uncheckedItems = excludedChange.UnCheckedItems;
			RemoveItems(uncheckedItems);
			change.RemoveIdenticalItems(uncheckedItems);
			change.AddNewItems(excludedChange.CheckedItems);
		}
		/// <summary>
		/// An excluded change that is not active loses all its items from the queue and from the
		/// new change.
		/// </summary>
		void MergeWithChange(ChangeDescriptor excludedChange, ChangeDescriptor change) {
			if (excludedChange == null || change == null)
				return;
			ChangeDescriptorItem[] allItems = excludedChange.AffectedItemsArray;
			RemoveItems(allItems);
			change.RemoveIdenticalItems(allItems);
		}
		#endregion

		#region SimpleQueueWorker overriden methods 2
		/// <summary>
		/// Also detaches the item from its descriptor, keeping the descriptor's lists in step with
		/// the queue.
		/// </summary>
		protected override void RemoveItem(ChangeDescriptorItem item) {
			base.RemoveItem(item);
			ChangeDescriptor changeDescriptor = item.Change;
			if (changeDescriptor != null)
				changeDescriptor.RemoveItem(item);
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Does nothing unless a check is running. The resolver is copied to a local because
		/// ResolveScope may clear the field at any moment.
		/// </summary>
		public void StopActiveItemCalculation() {
			if (!_CalculationIsActive)
				return;
			_IsAborted = true;
			ScopeReferencesResolver resolver = _ActiveResolver;
			if (resolver != null)
				resolver.StopResolving();
			SolriNex.Issues.StopCalculation();
		}
		/// <summary>
		/// Only the first excluded change is merged. In every non-null case the new change is
		/// enqueued before the lock is released.
		/// </summary>
		public void MergeChange(ChangeDescriptor change) {
			if (change == null)
				return;
			SynchronizationManager.Enter(InnerQueueLock);
			try {
				ChangeDescriptor excludedChange = FindFirstExcludedChange(change);
				if (excludedChange == null) {
					EnqueueChange(change);
					return;
				}
				if (IsActiveChange(excludedChange))
					MergeWithActiveChange(excludedChange, change);
				else
					MergeWithChange(excludedChange, change);
				EnqueueChange(change);
			} finally {
				SynchronizationManager.Exit(InnerQueueLock);
			}
		}
		/// <summary>
		/// An item with no Change keeps one queued copy, while one with a Change has every queued
		/// copy removed.
		/// </summary>
		public void RemoveIdenticalItems(ChangeDescriptorItem changeItem, out bool containsChangedItem) {
			containsChangedItem = false;
			if (changeItem == null)
				return;
			SynchronizationManager.Enter(InnerQueueLock);
			try {
				List<ChangeDescriptorItem> identicalItems = GetIdenticalItems(changeItem);
				if (changeItem.Change == null)
					RemoveItemsExceptFirst(identicalItems, out containsChangedItem);
				else
					RemoveItems(identicalItems);
			} finally {
				SynchronizationManager.Exit(InnerQueueLock);
			}
		}
		#endregion

		#region SimpleQueueWorker overriden properties
		protected override string ThreadName {
			get { return "SolriNex CodeIssue Thread"; }
		}
		#endregion
		#region Internal properties
		internal string ActiveFile {
			get { return _ActiveFile; }
		}
		internal string ActiveFilePath {
			get { return _ActiveFilePath; }
		}
		#endregion
		#region Events
		#region Checked
		public event EventHandler<CodeIssuesCheckedEventArgs> Checked {
			add { _CheckedHandler += value; }
			remove { _CheckedHandler -= value; }
		}
		#endregion
		#endregion
	}

	/// <summary>
	/// Accepts attribute elements and reference expressions, except built-in type names, type
	/// references with a TypeReferenceType other than None, nullable types, and XML element or
	/// attribute references. It rejects everything else.
	/// </summary>
	internal class DeclarationReferenceFilter : ElementFilterBase {
		#region Private methods
		bool CanCheckUndeclaredReference(IReferenceExpression reference) {
			if (reference == null)
				return false;
			ILanguageService languageService = ParserServices.LanguageService;
			if (languageService.IsBuiltInType(reference.Name))
				return false;
			ITypeReferenceExpression typeReferenceExpression = reference as ITypeReferenceExpression;
			if (typeReferenceExpression != null && typeReferenceExpression.TypeReferenceType != TypeReferenceType.None)
				return false;
			if (typeReferenceExpression != null && typeReferenceExpression.IsNullable)
				return false;
			if (reference is IXmlElementReferenceExpression)
				return false;
			if (reference is IXmlAttributeReferenceExpression)
				return false;
			return true;
		}
		#endregion
		#region ElementFilterBase overriden methods
		public override bool Apply(IElement element) {
			if (element is IAttributeElement)
				return true;
			IReferenceExpression reference = element as IReferenceExpression;
			if (reference == null || !CanCheckUndeclaredReference(reference))
				return false;
			return true;
		}
		#endregion
	}
}
