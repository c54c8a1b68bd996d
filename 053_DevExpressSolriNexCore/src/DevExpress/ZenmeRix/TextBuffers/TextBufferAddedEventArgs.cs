
namespace DevExpress.ZenmeRix.TextBuffers
{
	/// <summary>
	/// Contains information about the newly-added ITextBuffer.
	/// </summary>
    public class TextBufferAddedEventArgs : TextBufferEventArgs
    {
        internal TextBufferAddedEventArgs(ITextBuffer textBuffer)
            : base(textBuffer)
        {
		}

        /// <summary>
        /// Returns a text representation of the event arguments.
        /// </summary>
        public override string ToString()
        {
            // Full buffer name; change events print only the file name.
            return string.Format("ITextBuffer added: \'{0}\'", TextBuffer.FullName);
        }
    }
}
