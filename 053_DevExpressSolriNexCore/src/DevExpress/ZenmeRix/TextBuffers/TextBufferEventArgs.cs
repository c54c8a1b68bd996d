using System;
using System.Text;

namespace DevExpress.ZenmeRix.TextBuffers
{
	/// <summary>
	/// The base class for all arguments of TextBuffers events.
	/// </summary>
    public abstract class TextBufferEventArgs : EventArgs
    {
        private ITextBuffer m_TextBuffer;

        internal TextBufferEventArgs(ITextBuffer textBuffer)
        {
            // Every derived args class relies on TextBuffer being non-null in ToString.
            if (textBuffer == null)
                throw new ArgumentNullException("textBuffer");
            m_TextBuffer = textBuffer;
        }

        /// <summary>
        /// Makes whitespace visible in logs: "a b\r\n" becomes "a·b\r\n" shown literally, each
        /// control character as two visible characters. A null text gives an empty result.
        /// </summary>
        protected string PrettyPrintText(string text)
        {
            StringBuilder sb = new StringBuilder(text);
            sb.Replace("\r", @"\r");
            sb.Replace("\n", @"\n");
            sb.Replace("\t", @"\t");
            sb.Replace(" ", "·");
            return sb.ToString();
        }

        /// <summary>
        /// Contains a reference to the ITextBuffer to which these arguments correspond.
        /// </summary>
        public ITextBuffer TextBuffer
        {
            get { return m_TextBuffer; }
        }
    }
}
