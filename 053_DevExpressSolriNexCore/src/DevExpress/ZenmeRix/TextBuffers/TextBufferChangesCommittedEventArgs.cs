using System;
using DevExpress.SolriNex.StructuralParser;
using System.IO;

namespace DevExpress.ZenmeRix.TextBuffers
{
	/// <summary>
	/// Contains arguments of the TextBufferChangesCommittedEventArgs.ChangesCommitted event.
	/// </summary>
    public class TextBufferChangesCommittedEventArgs : TextBufferEventArgs
    {
        private ChangeCommitFlags m_Flags;
        private SourceRange m_Range;

        internal TextBufferChangesCommittedEventArgs(ITextBuffer textBuffer, ChangeCommitFlags flags, SourceRange range)
            : base(textBuffer)
		{
		    m_Flags = flags;
            m_Range = range;
		}

		/// <summary>
		/// Returns a text representation of the event rags.
		/// </summary>
        public override string ToString()
        {
            // Range and Flags are printed as their own ToString output.
            return string.Format(@"{0} - Text changes committed: Range={1}, Flags = {2}", System.IO.Path.GetFileName(TextBuffer.FullName), m_Range, m_Flags);            
        }

		/// <summary>
		/// Contains flags associated with the newly-committed changes.
		/// </summary>
        public ChangeCommitFlags Flags
        {
            get { return m_Flags; }
        }

        /// <summary>
		/// Returns the range of the newly-committed changes.
		/// </summary>
        public SourceRange Range
        {
            get { return m_Range; }
        }
    }
}
