/*
 * Models a case statement: an optional selector expression, an optional clauses-list node, a
 * default flag and a body of statements. The body is kept in a collection that is allocated
 * lazily. Setters make this statement the parent of each new expression or clauses list, and
 * AddChild sends body statements into the collection through the helper. Accept visits the clauses
 * list as a single node, while GetAllChildren flattens it into its individual clauses between the
 * expression and the body. WriteData writes the flag, expression, clauses list and body in that
 * order, and ReadData reads them back in the same order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteCaseStatement : LiteStatement, ICaseStatement {
		bool _IsDefault;
		LiteExpression _Expression;
		LiteCaseClausesList _CaseClausesList;
		IElementCollection _ChildrenList;

		public LiteCaseStatement() : base() { }
		/// <summary>
		/// Sets only the expression; the clauses list and the body stay null until they are set or
		/// added.
		/// </summary>
		public LiteCaseStatement(LiteExpression expression) {
			SetExpression(expression);
		}
		/// <summary>
		/// Sets only the clauses list; the expression stays null.
		/// </summary>
		public LiteCaseStatement(LiteCaseClausesList clausesList) {
			SetCaseClauses(clausesList);
		}

		protected override void Accept(IElementVisitor visitor) {
			if (_Expression != null)
				visitor.Visit(_Expression);
			if (_CaseClausesList != null)
				visitor.Visit(_CaseClausesList);
			if (_ChildrenList != null)
				LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
		}

		protected override IEnumerable<IElement> GetAllChildren() {
			if (_Expression != null)
				yield return _Expression;
			if (_CaseClausesList != null) {
				// Clauses on LiteCaseClausesList returns an empty collection rather than null, so
				// this check passes whenever the list exists.
				if (_CaseClausesList.Clauses != null) {
					foreach (IElement iElement in _CaseClausesList.Clauses)
						yield return iElement;
				}
			}
			if (_ChildrenList != null) {
				foreach (IElement iElement in _ChildrenList)
					yield return iElement;
			}
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteCaseStatement))
				return;
			LiteCaseStatement literalSource = (LiteCaseStatement)source;
			// The default flag is copied as a plain value, before any child is cloned.
			_IsDefault = literalSource._IsDefault;
			if (literalSource._Expression != null)
				SetExpression(literalSource._Expression.Clone(options) as LiteExpression);
			if (literalSource._CaseClausesList != null)
				SetCaseClauses(literalSource._CaseClausesList.Clone(options) as LiteCaseClausesList);
			if (literalSource._ChildrenList != null) {
				// The body is deep-cloned as one collection rather than element by element.
				_ChildrenList = literalSource._ChildrenList.DeepClone(options);
				SetParent(_ChildrenList);
			}
		}

		/// <summary>
		/// Null elements are ignored. Any other element goes into the body collection, which is
		/// allocated on the first add.
		/// </summary>
		public override void AddChild(LiteElement element) {
			if (element == null)
				return;
			LiteElementHelper.AddElement(this, ChildrenList, element);
		}

		/// <summary>
		/// Compares references against the expression, the clauses list and the body collection. A
		/// replacement of the wrong type is stored as null through the as casts.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (_Expression == oldElement)
				SetExpression(newElement as LiteExpression);
			if (_CaseClausesList == oldElement)
				SetCaseClauses(newElement as LiteCaseClausesList);
			else if (LiteElementHelper.Contains(_ChildrenList, oldElement))
				LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
		}

		public void SetExpression(LiteExpression expression) {
			this._Expression = expression;
			if (this._Expression != null)
				_Expression.SetParent(this);
		}

		public void SetCaseClauses(LiteCaseClausesList clausesList) {
			this._CaseClausesList = clausesList;
			if (_CaseClausesList != null)
				_CaseClausesList.SetParent(this);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteCaseStatement result = new LiteCaseStatement();
			result.CloneDataFrom(this, options);
			return result;
		}

		/// <summary>
		/// The flag must be read first, because WriteData writes it ahead of every child element.
		/// </summary>
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			_IsDefault = reader.ReadBoolean();
			SetExpression((LiteExpression)LiteElement.Read(reader));
			SetCaseClauses((LiteCaseClausesList)LiteElement.Read(reader));
			ReadElements(ref _ChildrenList, reader);
		}

		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			writer.Write(_IsDefault);
			Write(writer, _Expression);
			Write(writer, _CaseClausesList);
			Write(writer, _ChildrenList);
		}

		IElementCollection ChildrenList {
			get {
				if (_ChildrenList == null)
					_ChildrenList = new IElementCollection();
				return _ChildrenList;
			}
		}

		public IExpression Expression { get { return _Expression; } }

		public ICaseClausesList CaseClauses { get { return _CaseClausesList; } }

		/// <summary>
		/// Returns only the body statements and never null. The expression and clauses are reached
		/// through their own properties.
		/// </summary>
		public override IElementCollection CodeChildren {
			get {
				if (_ChildrenList == null)
					return EmptyLiteElements.EmptyIElementCollection;
				return _ChildrenList;
			}
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Case; } }

		public override int ImageIndex { get { return 3; } }

		/// <summary>
		/// The only writable property here, and the only state of this class not held as a child
		/// element.
		/// </summary>
		public bool IsDefault { get { return _IsDefault; } set { _IsDefault = value; } }
	}
}
