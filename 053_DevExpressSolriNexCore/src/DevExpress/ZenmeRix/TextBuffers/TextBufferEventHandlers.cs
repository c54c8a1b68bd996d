/*
 * Handler types for text buffer events; each gets one event-args object, and EventNexus offers the
 * removed, changing and changed ones.
 */
namespace DevExpress.ZenmeRix.TextBuffers
{
	public delegate void TextBufferRemovedEventHandler(TextBufferRemovedEventArgs ea);
	public delegate void TextBufferDisposingEventHandler(TextBufferDisposingEventArgs ea);
	public delegate void TextBufferChangingEventHandler(TextBufferChangingEventArgs ea);
	public delegate void TextBufferChangedEventHandler(TextBufferChangedEventArgs ea);
}
