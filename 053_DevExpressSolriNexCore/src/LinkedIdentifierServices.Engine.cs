using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The linked identifiers, kept by the registered linked identifier engine: those of a
	/// document, and the links that span several documents (when the engine makes those too).
	/// Without an engine a document has none.
	/// </summary>
	public sealed partial class LinkedIdentifierServices
	{
		static ILinkedIdentifierEngine Engine
		{
			get { return SolriNex.Interfaces.LinkedIdentifierEngine; }
		}

		static IMultiDocumentLinkedIdentifierEngine MultiDocumentEngine
		{
			get { return SolriNex.Interfaces.MultiDocumentLinkedIdentifierEngine ?? Engine as IMultiDocumentLinkedIdentifierEngine; }
		}

		public bool Active
		{
			get { return Engine != null && Engine.Active; }
		}

		public ILinkedIdentifierStorage ActiveStorage
		{
			get { return Engine != null ? Engine.ActiveStorage : null; }
		}

		public bool Changing
		{
			get { return Engine != null && Engine.Changing; }
		}

		public ILinkedIdentifierStorage GetStorage(TextDocument document)
		{
			return Engine != null ? Engine.GetStorage(document) : null;
		}

		public ILinkedIdentifier[] Find(TextDocument document, SourceRange range)
		{
			return Engine != null ? Engine.Find(document, range) : new ILinkedIdentifier[0];
		}

		public ILinkedIdentifier[] Find(TextDocument document, SourceRange range, LinkedIdentifierFindOptions options)
		{
			return Engine != null ? Engine.Find(document, range, options) : new ILinkedIdentifier[0];
		}

		public void Invalidate(TextDocument document)
		{
			if (Engine != null)
				Engine.Invalidate(document);
		}

		public void BreakAllLinksInRange(TextDocument document, SourceRange range)
		{
			if (Engine != null)
				Engine.BreakAllLinksInRange(document, range);
		}

		public void LockDelete()
		{
			if (Engine != null)
				Engine.LockDelete();
		}

		public void UnlockDelete()
		{
			if (Engine != null)
				Engine.UnlockDelete();
		}

		public void BeginLidChangeRollback()
		{
			if (Engine != null)
				Engine.BeginLidChangeRollback();
		}

		public void EndLidChangeRollback()
		{
			if (Engine != null)
				Engine.EndLidChangeRollback();
		}

		public IMultiDocumentLinkedIdentifierContainter NewMultiDocumentContainer()
		{
			return MultiDocumentEngine != null ? MultiDocumentEngine.NewContainer() : null;
		}

		public IMultiLidContainerGroup OpenMultiLidContainerGroup()
		{
			return MultiDocumentEngine != null ? MultiDocumentEngine.OpenMultiLidContainerGroup() : null;
		}

		/// <summary>
		/// Links the text at the range of the buffer with the same text in the other documents.
		/// </summary>
		public void AddMultiLink(ITextBuffer buffer, SourceRange range, string text)
		{
			if (MultiDocumentEngine != null)
				MultiDocumentEngine.AddMultiLink(buffer, range, text);
		}
	}
}
