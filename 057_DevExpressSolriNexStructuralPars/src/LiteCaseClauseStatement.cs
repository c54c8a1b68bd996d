/*
 * Represents one clause of a case statement as up to two expression children: a start and an
 * optional end. Each setter makes this clause the parent of its expression. Accept,
 * GetAllChildren, WriteData and ReadData all handle the start first and the end second, and the
 * traversals skip null slots. Clone creates an empty instance and fills it with CloneDataFrom,
 * which asks each source expression to clone itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteCaseClauseStatement : LiteStatement, ICaseClauseStatement {
		LiteExpression _StartExpression, _EndExpression;

		public LiteCaseClauseStatement() : base() { }
		/// <summary>
		/// Both setters run, so each non-null argument gets this clause as its parent; either
		/// argument may be null.
		/// </summary>
		public LiteCaseClauseStatement(LiteExpression startExpression, LiteExpression endExpression) {
			SetStartExpression(startExpression);
			SetEndExpression(endExpression);
		}

		protected override void Accept(IElementVisitor visitor) {
			if (_StartExpression != null)
				visitor.Visit(_StartExpression);
			if (_EndExpression != null)
				visitor.Visit(_EndExpression);
		}

		protected override IEnumerable<IElement> GetAllChildren() {
			if (_StartExpression != null)
				yield return _StartExpression;
			if (_EndExpression != null)
				yield return _EndExpression;
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			// Base data has already been copied at this point, so a source of another type adds
			// nothing further.
			if (!(source is LiteCaseClauseStatement))
				return;
			LiteCaseClauseStatement literalSource = (LiteCaseClauseStatement)source;
			if (literalSource._StartExpression != null)
				SetStartExpression(literalSource._StartExpression.Clone(options) as LiteExpression);
			if (literalSource._EndExpression != null)
				SetEndExpression(literalSource._EndExpression.Clone(options) as LiteExpression);
		}

		/// <summary>
		/// Matches by reference. If oldElement is neither child, nothing changes. A replacement
		/// that is not a LiteExpression is stored as null through the as cast.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (_StartExpression == oldElement)
				SetStartExpression(newElement as LiteExpression);
			else if (_EndExpression == oldElement)
				SetEndExpression(newElement as LiteExpression);
		}

		/// <summary>
		/// Passing null clears the slot; the expression held before keeps whatever parent it had.
		/// </summary>
		public void SetStartExpression(LiteExpression expression) {
			this._StartExpression = expression;
			if (this._StartExpression != null)
				_StartExpression.SetParent(this);
		}
		public void SetEndExpression(LiteExpression expression) {
			this._EndExpression = expression;
			if (_EndExpression != null)
				_EndExpression.SetParent(this);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteCaseClauseStatement result = new LiteCaseClauseStatement();
			result.CloneDataFrom(this, options);
			return result;
		}

		/// <summary>
		/// Must mirror WriteData: base data, then start, then end, each of which may be null.
		/// </summary>
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			SetStartExpression((LiteExpression)LiteElement.Read(reader));
			SetEndExpression((LiteExpression)LiteElement.Read(reader));
		}

		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			Write(writer, _StartExpression);
			Write(writer, _EndExpression);
		}

		public IExpression StartExpression { get { return _StartExpression; } }

		public IExpression EndExpression { get { return _EndExpression; } }

		public override LanguageElementType ElementType { get { return LanguageElementType.CaseClause; } }

		public override int ImageIndex { get { return 58; } }
	}
}
