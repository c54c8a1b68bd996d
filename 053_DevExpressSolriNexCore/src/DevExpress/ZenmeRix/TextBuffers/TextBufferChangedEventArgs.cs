using DevExpress.SolriNex.Core;
using System.IO;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.ZenmeRix.TextBuffers
{
	/// <summary>
	/// Contains arguments of the ITextBuffer.ContentChanged event.
	/// </summary>
    public class TextBufferChangedEventArgs : TextBufferEventArgs
    {
        private TextChangeType m_TextChangeType;
        private SourceRange m_InsertionRange;
        private SourceRange m_DeletionRange;
        private string m_NewText;

        internal TextBufferChangedEventArgs(ITextBuffer textBuffer, TextChangeType textChangeType, SourceRange deletionRange, SourceRange insertionRange, string newText)
            : base(textBuffer)
		{
		    m_TextChangeType = textChangeType;
		    m_InsertionRange = insertionRange;
		    m_DeletionRange = deletionRange;
		    // NewText is stored as given and may be null, unlike the changing and cancelled args.
		    m_NewText = newText;
		}

		/// <summary>
		/// Returns a text representation of the event arguments.
		/// </summary>
        public override string ToString()
        {
            // A deletion prints only its range, not the removed text.
            switch (m_TextChangeType)
            {
                case TextChangeType.Deletion:
                    return string.Format(@"{0} - Text deleted: Deletion range={1}", System.IO.Path.GetFileName(TextBuffer.FullName), m_DeletionRange);
				case TextChangeType.Insertion:
                    return string.Format(@"{0} - Text inserted: New text='{1}' ({2})", System.IO.Path.GetFileName(TextBuffer.FullName), PrettyPrintText(m_NewText), m_InsertionRange);
				case TextChangeType.Replacement:
                    return string.Format(@"{0} - Text replaced: Deletion range={1}, New text='{2}' ({3})", System.IO.Path.GetFileName(TextBuffer.FullName), m_DeletionRange, PrettyPrintText(m_NewText), m_InsertionRange);
                default:
                    return string.Format("{0} - No text change", System.IO.Path.GetFileName(TextBuffer.FullName));
            }
        }
        
		/// <summary>
		/// Contains the short code that describes the text change.
		/// </summary>
        public TextChangeType TextChangeType
        {
            get { return m_TextChangeType; }
        }

		/// <summary>
		/// Returns the text location of newly-inserted text.
		/// </summary>
        public SourceRange InsertionRange
        {
            get { return m_InsertionRange; }
        }

		/// <summary>
		/// Contains information about the text being deleted.
		/// </summary>
        public SourceRange DeletionRange
        {
            get { return m_DeletionRange; }
        }

		/// <summary>
		/// Contains inserted text.
		/// </summary>
        public string NewText
        {
            get { return m_NewText; }
        }
    }
}
