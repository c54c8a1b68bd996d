
/*
 * Event arguments for a removed text buffer; the base constructor rejects a null buffer, and
 * ToString shows its full name.
 */
namespace DevExpress.ZenmeRix.TextBuffers
{
	/// <summary>
	/// Contains information about the removed ITextBuffer.
	/// </summary>
    public class TextBufferRemovedEventArgs : TextBufferEventArgs
    {
        internal TextBufferRemovedEventArgs(ITextBuffer textBuffer)
            : base(textBuffer)
		{
		}

		public override string ToString()
		{
            return string.Format("ITextBuffer removed: \'{0}\'", TextBuffer.FullName);
		}
    }
}
