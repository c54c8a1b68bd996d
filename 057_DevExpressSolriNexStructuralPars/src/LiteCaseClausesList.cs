/*
 * Holds the clauses of a case statement in one collection that stays null until something first
 * writes to it. Adding and setting go through the private ClausesList getter, which creates the
 * collection on demand. Readers use Clauses, which returns a shared empty collection instead of
 * allocating one. Visiting and child enumeration skip the collection while it is null. Cloning and
 * serialization work on the collection as a whole.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteCaseClausesList : LiteSolidElement, ICaseClausesList {
		LiteCaseClauseCollection _CaseClauseList;

		public LiteCaseClausesList() : base() { }
		public LiteCaseClausesList(LiteCaseClauseCollection caseClauses) {
			SetCaseClauses(caseClauses);
		}

		protected override void Accept(IElementVisitor visitor) {
			if (_CaseClauseList != null)
				LiteModelUtils.VisitNodeList(_CaseClauseList, visitor);
		}

		protected override IEnumerable<IElement> GetAllChildren() {
			if (_CaseClauseList != null) {
				foreach (IElement iElement in _CaseClauseList)
					yield return iElement;
			}
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			// Base data is already copied; a source of another type contributes no clauses.
			if (!(source is LiteCaseClausesList))
				return;
			LiteCaseClausesList literalSource = (LiteCaseClausesList)source;
			if (literalSource._CaseClauseList != null) {
				// The collection is deep-cloned in one call rather than clause by clause.
				_CaseClauseList = literalSource._CaseClauseList.DeepClone(options) as LiteCaseClauseCollection;
				SetParent(_CaseClauseList);
			}
		}

		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (LiteElementHelper.Contains(_CaseClauseList, oldElement))
				LiteElementHelper.Replace(_CaseClauseList, oldElement, newElement);
		}

		/// <summary>
		/// A null clause is ignored. Otherwise the helper adds it to the collection, which is
		/// allocated on demand, and passes this list as the owner.
		/// </summary>
		public void AddCaseClause(LiteCaseClauseStatement clause) {
			if (clause == null)
				return;
			LiteElementHelper.AddElement(this, ClausesList, clause);
		}

		public void AddCaseClauses(LiteCaseClauseCollection clauses) {
			if (clauses == null)
				return;
			LiteElementHelper.AddElements(this, ClausesList, clauses);
		}

		/// <summary>
		/// Clearing first makes this a replace rather than an append. A null argument leaves an
		/// allocated but empty collection.
		/// </summary>
		public void SetCaseClauses(LiteCaseClauseCollection clauses) {
			ClausesList.Clear();
			AddCaseClauses(clauses);
		}

		/// <summary>
		/// Uses the raw field, so removing never causes the collection to be allocated.
		/// </summary>
		public void RemoveCaseClause(LiteCaseClauseStatement clause) {
			LiteElementHelper.RemoveElement(_CaseClauseList, clause);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteCaseClausesList result = new LiteCaseClausesList();
			result.CloneDataFrom(this, options);
			return result;
		}

		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			ReadElements(ref _CaseClauseList, reader);
		}

		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			Write(writer, _CaseClauseList);
		}

		/// <summary>
		/// Allocates on first access, so only the mutating paths use it.
		/// </summary>
		LiteCaseClauseCollection ClausesList {
			get {
				if (_CaseClauseList == null)
					_CaseClauseList = new LiteCaseClauseCollection();
				return _CaseClauseList;
			}
		}

		/// <summary>
		/// Never returns null. While nothing has been added, callers get the shared empty
		/// collection.
		/// </summary>
		public ICaseClauseCollection Clauses {
			get {
				if (_CaseClauseList == null)
					return EmptyLiteElements.EmptyICaseClauseCollection;
				return _CaseClauseList;
			}
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.CaseClausesList; } }

		public override int ImageIndex { get { return 50; } }
	}
}
