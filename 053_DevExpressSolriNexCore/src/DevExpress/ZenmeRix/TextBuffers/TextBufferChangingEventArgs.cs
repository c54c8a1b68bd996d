using DevExpress.SolriNex.Core;
using System.IO;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.ZenmeRix.TextBuffers
{
	/// <summary>
	/// Contains information regarding the text that is about to get changed.
	/// </summary>
    public class TextBufferChangingEventArgs : TextBufferEventArgs
    {
        private TextChangeType m_TextChangeType;
        private SourceRange m_DeletionRange;
        private string m_OldText;
        private string m_NewText;
        private bool m_Cancel;

        /// <summary>
		/// Initializes a new instance of the TextBufferChangingEventArgs class with the specified values.
		/// </summary>
        internal TextBufferChangingEventArgs(ITextBuffer textBuffer, TextChangeType textChangeType, SourceRange deletionRange, string oldText, string newText)
            : base(textBuffer)
		{
		    m_TextChangeType = textChangeType;
		    m_DeletionRange = deletionRange;
		    m_OldText = oldText;
		    // Null texts become empty so handlers and ToString can use them directly.
		    if (m_OldText == null)
		        m_OldText = string.Empty;
		    m_NewText = newText;
		    if (m_NewText == null)
		        m_NewText = string.Empty;
		}

		/// <summary>
		/// Returns a text representation of the event arguments.
		/// </summary>
        public override string ToString()
        {
            // Same layout as the cancelled message, with "deleting", "inserting" and "replacing".
            switch (m_TextChangeType)
            {
            	case TextChangeType.Deletion:
		            return string.Format(@"{0} - Text deleting: Text='{1}' ({2})", System.IO.Path.GetFileName(TextBuffer.FullName), PrettyPrintText(m_OldText), m_DeletionRange);
				case TextChangeType.Insertion:
                    return string.Format(@"{0} - Text inserting: Text='{1}'", System.IO.Path.GetFileName(TextBuffer.FullName), PrettyPrintText(m_NewText));
				case TextChangeType.Replacement:
					return string.Format(@"{0} - Text replacing: Old text='{1}' ({2}), New text='{3}'", System.IO.Path.GetFileName(TextBuffer.FullName), PrettyPrintText(m_OldText), m_DeletionRange, PrettyPrintText(m_NewText));
                default:
                    return string.Format("{0} - No text change", System.IO.Path.GetFileName(TextBuffer.FullName));
            }
        }

		/// <summary>
		/// Contains the short code that identifies the type of text change.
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
		/// Contains text that is about to be deleted.
		/// </summary>
        public string OldText
        {
            get { return m_OldText; }
        }

		/// <summary>
		/// Contains text that is about to be inserted.
		/// </summary>
        public string NewText
        {
            get { return m_NewText; }
        }

		/// <summary>
		/// Set to true to cancel the change.
		/// </summary>
        public bool Cancel
        {
            get { return m_Cancel; }
            set { m_Cancel = value; }
        }
    }
}
