/*
 * Parses a Basic SyncLock header as a lock element: it drops the SyncLock keyword and reads the
 * locked expression, while ElementType reports it as a Lock.
 */
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Basic
{
	public class SyncLock : DevExpress.SolriNex.StructuralParser.Lock
	{
		public SyncLock()
		{
		}

		/// <summary>
		/// Builds a block element directly from an already parsed expression, statements and range.
		/// </summary>
		public SyncLock(Expression expression, LanguageElementCollection block, SourceRange range)
		{
			_HasBlock = true;

			Expression = expression;

			SetRange(range);
			AddNodes(block);
		}

		/// <summary>
		/// Left empty, so no child statements are parsed here.
		/// </summary>
		protected override void HandleChildren(ParseData data)
		{
		}

		public override void Parse(ParseData data)
		{
			data.SetContext(this);
			_HasBlock = true;
			data.Dequeue(); //syncLock

			Expression = ReadExpression(data);
		}

		public override int GetImageIndex()
		{
			return 29;
		}

		public override string ToString()
		{
			return "SyncLock";
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			SyncLock newSyncLock = new SyncLock();
			newSyncLock.CloneDataFrom(this, options);

			return newSyncLock;
		}

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Lock; }
		}

	}
}
