/*
 * An abstract base runs a split-variable refactoring in the active editor. Initialize captures the
 * active view, document and member, lets the subclass find the declaration, picks a unique new
 * name, gathers references and assignment descriptions, and asks the subclass for the active
 * assignment. Execute then gets a paste range from the subclass, wraps each reference in a
 * ReferenceDescription, filters them, clears old links on the declaration and edits the code.
 * Initialize must succeed before Execute or ReferenceRanges, and Execute clears the captured view,
 * document, member and lists whether it finishes or throws.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Temps.SplitTemporaryVariable{
	/// <summary>
	/// Subclasses supply declaration lookup, assignment choice, paste range, name derivation and
	/// declaration insertion; this class fixes the order of those calls and the edits around them.
	/// </summary>
	public abstract class RefactorExecutor
	{
		#region Fields
		protected TextView _ActiveView;
		protected TextDocument _ActiveDocument;
		protected LanguageElement _ActiveMember;
		protected BaseVariable _Declaration;
		protected string _NewVariableName;
		protected ILinkedIdentifierList _NewLinksList;
		/// <summary>
		/// SourceRange.Empty means there is nothing to do, so Execute and ReferenceRanges stop
		/// early.
		/// </summary>
		protected SourceRange _PasteRange;
		protected ArrayList _References;
		/// <summary>
		/// One description per reference; only those whose MakeReplacement is still set after
		/// filtering are replaced.
		/// </summary>
		protected ArrayList _ReferenceDescriptions;
		protected ArrayList _AssignmentDescriptions;
		protected AssignmentDescription _ActiveAssignment;
		#endregion

		#region Protected abstract methods
		protected abstract bool DefineDeclaration(LanguageElement element);
		protected abstract AssignmentDescription GetActiveAssignment();
		protected abstract void DefinePasteRange();
		protected abstract string ProcessDeclarationName(string oldName);
		/// <summary>
		/// Reports in nameRange where the new name was written (empty if nowhere) and whether the
		/// first collected range was already transformed.
		/// </summary>
		protected abstract void AddDeclaration(ArrayList ranges, out SourceRange nameRange, out bool firstAssignmentWasTransformed);
		#endregion

		public RefactorExecutor()
		{
		}

		#region Public methods
		public virtual bool Initialize(bool considerReassignments)
		{
			return Initialize(false, considerReassignments);
		}

		/// <summary>
		/// Returns false at the first missing piece: no source, no usable view (unless allowed), no
		/// usable document, no active member or code, or no declaration from the subclass.
		/// </summary>
		public virtual bool Initialize(bool allowNullTextView, bool considerReassignments)
		{
			ClearFields();

			if (SolriNex.Source == null)
				return false;

			_ActiveView = SolriNex.TextViews.Active;

			if (!allowNullTextView)
				if (_ActiveView == null || _ActiveView.IsDisposing || _ActiveView.IsDisposed)
					return false;

			_ActiveDocument = SolriNex.Documents.ActiveTextDocument;

			if (_ActiveDocument == null || _ActiveDocument.IsDisposing || _ActiveDocument.IsDisposed)
				return false;

			_ActiveMember = InformationUtils.GetActiveMember(SolriNex.Source.CodeActive);

			if (_ActiveMember == null)
				return false;

			LanguageElement activeCode = SolriNex.Source.CodeActive;

			if (activeCode == null)
				return false;

			if (!DefineDeclaration(activeCode))
				return false;

			// The name is needed here because DefineReferenceDescriptions hands it to each
			// description; MakeCodeChanges computes it again before editing.
			DefineNewVariableName(_ActiveMember);
			_References = InformationUtils.GetReferencesFromMember(_ActiveMember, _Declaration);
			_AssignmentDescriptions = AssignmentQualifier.GetAssignmentDescriptions(_ActiveMember, _Declaration, _References, considerReassignments);
			_ActiveAssignment = GetActiveAssignment();
			return true;
		}

		/// <summary>
		/// Available only when the subclass found an active assignment during Initialize.
		/// </summary>
		protected virtual bool GetAvailability()
		{
			return _ActiveAssignment != null;
		}

		/// <summary>
		/// Lists are emptied before being dropped; _Declaration and _NewVariableName are left as
		/// they are.
		/// </summary>
		private void ClearFields()
		{
			_ActiveDocument = null;
			_ActiveView = null;
			_ActiveMember = null;
			_ActiveAssignment = null;
			_NewLinksList = null;
			_PasteRange = SourceRange.Empty;

			if (_References != null)
			{
				_References.Clear();
				_References = null;
			}

			if (_ReferenceDescriptions != null)
			{
				_ReferenceDescriptions.Clear();
				_ReferenceDescriptions = null;
			}

			if (_AssignmentDescriptions != null)
			{
				_AssignmentDescriptions.Clear();
				_AssignmentDescriptions = null;
			}
		}

		/// <summary>
		/// Without an active assignment nothing is filtered, so every description keeps its
		/// default.
		/// </summary>
		protected virtual void FilterReferenceDescriptions()
		{
			if (_ActiveAssignment == null)
				return;

			ReferenceFilter.Execute(_PasteRange, _Declaration, _AssignmentDescriptions, _ReferenceDescriptions, _ActiveAssignment.Assignment);
		}

		/// <summary>
		/// Always leaves a new list, empty when there are no references, so later steps never meet
		/// null.
		/// </summary>
		protected virtual void DefineReferenceDescriptions()
		{
			_ReferenceDescriptions = new ArrayList();

			if (_References == null || _References.Count == 0)
				return;

			for (int i = 0; i < _References.Count; i++)
				_ReferenceDescriptions.Add(new ReferenceDescription((LanguageElement)_References[i], _NewVariableName, _NewLinksList));
		}

		private void DefineNewLinksList()
		{
			_NewLinksList = SolriNex.LinkedIdentifiers.ActiveStorage.NewList();
		}

		private void DefineNewVariableName(LanguageElement scope)
		{
			_NewVariableName = NameCollision.GetUniqueNameInsideScope(scope, ProcessDeclarationName(OldVariableName));
		}

		private ArrayList GetReferenceRanges()
		{
			return GetReferenceRanges(true);
		}

		/// <summary>
		/// With bindRanges, each range is bound to _ActiveDocument before collection; SetupLinks
		/// removes those bindings after replacing the text.
		/// </summary>
		private ArrayList GetReferenceRanges(bool bindRanges)
		{
			ArrayList ranges = new ArrayList();

			if (_ReferenceDescriptions == null || _ReferenceDescriptions.Count == 0)
				return ranges;

			for (int i = 0; i < _ReferenceDescriptions.Count; i++)
			{
				ReferenceDescription description = (ReferenceDescription)_ReferenceDescriptions[i];

				if (!description.MakeReplacement)
					continue;

				SourceRange range = description.Reference.Range;

				if (bindRanges)
					range.BindToCode(_ActiveDocument);

				ranges.Add(range);
			}

			return ranges;
		}

		/// <summary>
		/// Keeps the link with the smallest start: starts 40, 12 and 90 give the one at 12; ties
		/// keep the first seen, and a null list gives null.
		/// </summary>
		private ILinkedIdentifier GetTopLink(ILinkedIdentifierList list)
		{
			ILinkedIdentifier topLink = null;

			if (list == null)
				return topLink;

			IEnumerator enumerator = list.GetEnumerator();

			while (enumerator.MoveNext())
			{
				ILinkedIdentifier linkedID = enumerator.Current as ILinkedIdentifier;

				if (linkedID == null)
					continue;

				if (topLink == null || topLink.Range.Start > linkedID.Range.Start)
					topLink = linkedID;
			}

			return topLink;
		}

		/// <summary>
		/// Skips silently if there is no link, document or active view.
		/// </summary>
		private void SelectTopLink(ILinkedIdentifierList list)
		{
			ILinkedIdentifier topLink = GetTopLink(list);

			if (topLink == null || topLink.TextDocument == null || topLink.TextDocument.ActiveView == null)
				return;

			TextView view = topLink.TextDocument.ActiveView;
			view.Selection.Set(topLink.Range);
		}

		/// <summary>
		/// Each range's text becomes newLinkText, the range SetText returns is added to the list,
		/// and the original's binding is removed; Invalidate runs once after every edit.
		/// </summary>
		private void SetupLinks(ILinkedIdentifierList list, ArrayList ranges, string newLinkText)
		{
			if (list == null || ranges == null || ranges.Count == 0)
				return;

			for (int i = 0; i < ranges.Count; i++)
			{
				SourceRange range = list.TextDocument.SetText((SourceRange)ranges[i], newLinkText);
				list.Add(range);

				SourceRange source = (SourceRange)ranges[i];

				if (source.IsBoundToCode)
					((SourceRange)ranges[i]).RemoveBinding();
			}

			list.Invalidate();
		}

		/// <summary>
		/// The member range is bound so it can still be formatted after the edits change it; the
		/// finally block formats, unbinds and selects the first link even if an edit throws.
		/// </summary>
		protected virtual void MakeCodeChanges()
		{
			DefineNewLinksList();
			DefineNewVariableName(_ActiveMember);
			SourceRange editRange = _ActiveMember.Range;
			editRange.BindToCode(_ActiveDocument);

			try
			{
				ArrayList ranges = GetReferenceRanges();
				SourceRange nameRange;
				bool firstAssignmentWasTransformed;
				AddDeclaration(ranges, out nameRange, out firstAssignmentWasTransformed);

				// The first range belongs to the assignment AddDeclaration already transformed, so
				// it is not rewritten again.
				if (firstAssignmentWasTransformed && ranges.Count > 0)
					ranges.RemoveAt(0);

				// The declared name is linked together with the replaced references.
				if (!nameRange.IsEmpty)
					ranges.Add(nameRange);

				SetupLinks(_NewLinksList, ranges, _NewVariableName);
			}
			finally
			{
				_ActiveDocument.Format(editRange);
				editRange.RemoveBinding();
				SelectTopLink(_NewLinksList);
			}
		}

		/// <summary>
		/// Clears the whole list behind the first linked identifier on the declaration's range,
		/// then repaints the member.
		/// </summary>
		private void RepleaceOldLinks()
		{
			if (_Declaration == null)
				return;

			ILinkedIdentifier[] linkedIDs = SolriNex.LinkedIdentifiers.Find(_ActiveDocument, _Declaration.Range);

			if (linkedIDs == null || linkedIDs.Length == 0)
				return;

			linkedIDs[0].List.Clear();

			if (_ActiveMember != null && _ActiveView != null)
				_ActiveView.Invalidate(_ActiveMember.Range);
		}

		/// <summary>
		/// Filtering needs both the paste range and the descriptions, so those come first; after
		/// ClearFields, Initialize must run again before another Execute.
		/// </summary>
		public virtual void Execute()
		{
			try
			{
				DefinePasteRange();

				if (_PasteRange.IsEmpty)
					return;

				DefineReferenceDescriptions();
				FilterReferenceDescriptions();
				RepleaceOldLinks();
				MakeCodeChanges();
			}
			finally
			{
				ClearFields();
			}
		}
		#endregion

		#region Public properties
		protected virtual string OldVariableName
		{
			get
			{
				if (_Declaration == null)
					return string.Empty;

				return _Declaration.Name;
			}
		}

		public TextView ActiveView
		{
			get
			{
				return _ActiveView;
			}
		}

		public TextDocument ActiveDocument
		{
			get
			{
				return _ActiveDocument;
			}
		}

		public bool IsAvailable
		{
			get
			{
				return GetAvailability();
			}
		}

		/// <summary>
		/// Previews the ranges Execute would replace, without binding or editing them, and rebuilds
		/// the descriptions on every read.
		/// </summary>
		public ArrayList ReferenceRanges
		{
			get
			{
				DefinePasteRange();

				if (_PasteRange.IsEmpty)
					return new ArrayList();

				DefineReferenceDescriptions();
				FilterReferenceDescriptions();
				return GetReferenceRanges(false);
			}
		}
		#endregion
	}
}
