using DevExpress.SolriNex.Core;
using System.IO;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.ZenmeRix.TextBuffers
{
	/// <summary>
	/// Contains information about a change that was cancelled.
	/// </summary>
    public class TextBufferChangeCancelledEventArgs : TextBufferEventArgs
    {
        private TextChangeType m_TextChangeType;
        private SourceRange m_DeletionRange;
        private string m_OldText;
        private string m_NewText;

        /// <summary>
        /// Initializes a new instance of the TextBufferChangeCancelledEventArgs class with the specified values.
        /// </summary>
        public TextBufferChangeCancelledEventArgs(ITextBuffer textBuffer, TextChangeType textChangeType, SourceRange deletionRange, string oldText, string newText)
            : base(textBuffer)
		{
		    m_TextChangeType = textChangeType;
		    m_DeletionRange = deletionRange;
		    m_OldText = oldText;
		    // Null texts become empty so ToString and PrettyPrintText never get null.
		    if (m_OldText == null)
		        m_OldText = string.Empty;
		    m_NewText = newText;
		    if (m_NewText == null)
		        m_NewText = string.Empty;
		}

		/// <summary>
		/// Returns a text representation of the event ararguments.
		/// </summary>
        public override string ToString()
        {
            // Deletion shows old text and range, insertion only new text, replacement both; any
            // other value prints "No text change".
            switch (m_TextChangeType)
            {
            	case TextChangeType.Deletion:
		            return string.Format(@"{0} - Text delete cancelled: Text='{1}' ({2})", System.IO.Path.GetFileName(TextBuffer.FullName), PrettyPrintText(m_OldText), m_DeletionRange);
				case TextChangeType.Insertion:
                    return string.Format(@"{0} - Text insert cancelled: Text='{1}'", System.IO.Path.GetFileName(TextBuffer.FullName), PrettyPrintText(m_NewText));
				case TextChangeType.Replacement:
					return string.Format(@"{0} - Text replace cancelled: Old text='{1}' ({2}), New text='{3}'", System.IO.Path.GetFileName(TextBuffer.FullName), PrettyPrintText(m_OldText), m_DeletionRange, PrettyPrintText(m_NewText));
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
		/// Contains information about the text being deleted.
		/// </summary>
        public SourceRange DeletionRange
        {
            get { return m_DeletionRange; }
        }

		/// <summary>
		/// Contains text that was deleted.
		/// </summary>
        public string OldText
        {
            get { return m_OldText; }
        }

		/// <summary>
		/// Contains text that was inserted.
		/// </summary>
        public string NewText
        {
            get { return m_NewText; }
        }
    }
}
