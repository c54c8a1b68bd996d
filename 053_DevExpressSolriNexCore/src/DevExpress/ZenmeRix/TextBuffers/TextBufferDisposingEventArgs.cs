
namespace DevExpress.ZenmeRix.TextBuffers
{
	/// <summary>
	/// Contains information about the ITextBuffer being disposed.
	/// </summary>
    public class TextBufferDisposingEventArgs : TextBufferEventArgs
    {
        internal TextBufferDisposingEventArgs(ITextBuffer textBuffer)
            : base(textBuffer)
		{
		}

		/// <summary>
		/// Returns a text representation of the event arguments.
		/// </summary>
        public override string ToString()
        {
            // Full buffer name, like the added and removed messages.
            return string.Format("ITextBuffer disposing: \'{0}\'", TextBuffer.FullName);
        }
    }
}
