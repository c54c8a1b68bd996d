/*
 * Models an indexer access: a source expression followed by a list of argument expressions. The
 * source goes through SetSource, which makes this node its parent, while the arguments go into a
 * collection that is created only when needed. Visiting and child enumeration yield the source
 * before the arguments. Serialization writes them in that same order after the base data and reads
 * them back the same way. ReplaceChild checks the source first and only then searches the argument
 * list.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteIndexerExpression : LiteExpression, IIndexerExpression, IExpression, IElement, IWithSource {
		LiteExpression _Source;
		/// <summary>
		/// Stays null until an argument is added, a list is cloned in or the node is written;
		/// readers use Arguments, which substitutes a shared empty collection.
		/// </summary>
		LiteExpressionCollection _ArgumentsList;
		public LiteIndexerExpression() {
		}
		public LiteIndexerExpression(LiteExpression source) {
			SetSource(source);
		}
		protected override void Accept(IElementVisitor visitor) {
			if (_Source != null)
				visitor.Visit(_Source);
			if (_ArgumentsList != null)
				LiteModelUtils.VisitNodeList(_ArgumentsList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_Source != null)
				yield return _Source;
			if (_ArgumentsList != null)
				foreach (IElement element in _ArgumentsList)
					yield return element;
		}
		protected void SetSource(LiteExpression source) {
			_Source = source;
			if (_Source == null)
				return;
			_Source.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			// A source of another type contributes only its base data, so the clone has no source
			// and no argument list.
			if (!(source is LiteIndexerExpression))
				return;
			LiteIndexerExpression typedSource = (LiteIndexerExpression)source;
			if (typedSource._Source != null)
				SetSource(typedSource._Source.Clone(options) as LiteExpression);
			if (typedSource._ArgumentsList != null) {
				_ArgumentsList = typedSource._ArgumentsList.DeepClone(options) as LiteExpressionCollection;
				SetParent(_ArgumentsList);
			}
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (_Source == oldElement)
				SetSource(newElement as LiteExpression);
			else if (LiteElementHelper.Contains(_ArgumentsList, oldElement))
				LiteElementHelper.Replace(_ArgumentsList, oldElement, newElement);
		}
		public void AddArgument(LiteExpression argument) {
			if (argument == null)
				return;
			// Goes through the lazy ArgumentsList property, so the first argument creates the
			// collection; a null argument returns before any collection is created.
			LiteElementHelper.AddElement(this, ArgumentsList, argument);
		}
		public void RemoveArgument(LiteExpression argument) {
			LiteElementHelper.RemoveElement(_ArgumentsList, argument);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteIndexerExpression result = new LiteIndexerExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver){
			if(resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			Write(writer, _Source);
			// Using ArgumentsList means an indexer with no arguments still writes an empty
			// collection, which ReadElements reads back.
			Write(writer, ArgumentsList);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			SetSource(Read(reader) as LiteExpression);
			ReadElements(ref _ArgumentsList, reader);
		}
		LiteExpressionCollection ArgumentsList { get {
			if (_ArgumentsList == null)
				_ArgumentsList = new LiteExpressionCollection();
			return _ArgumentsList; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.IndexerExpression; } }
		public override int ImageIndex { get { return 101; } }
		/// <summary>
		/// Reading arguments never allocates: while no collection exists, the shared empty
		/// collection is returned.
		/// </summary>
		public IExpressionCollection Arguments { get { return _ArgumentsList == null ? EmptyLiteElements.EmptyIExpressionCollection : _ArgumentsList; } }
		public IExpression Source { get { return _Source; } }
	}
}
