using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;

namespace DevExpress.ZenmeRix.TextBuffers
{
	/// <summary>
	/// Contains information about the ITextBuffer that was renamed.
	/// </summary>
    public class TextBufferRenamedEventArgs : TextBufferEventArgs
    {
        private string m_OldName;
        private string m_NewName;

        internal TextBufferRenamedEventArgs(ITextBuffer textBuffer, string oldName, string newName)
            : base(textBuffer)
		{
		    // Names are stored as given and may be null.
		    m_OldName = oldName;
		    m_NewName = newName;
		}

		/// <summary>
		/// Returns a text representation of the event arguments.
		/// </summary>
        public override string ToString()
        {
            return string.Format("ITextBuffer renamed from '{0}' to '{1}'", m_OldName, m_NewName);
        }

		/// <summary>
		/// Contains the old name of the renamed ITextBuffer.
		/// </summary>
        public string OldName
        {
            get { return m_OldName; }
        }

		/// <summary>
		/// Contains the new name of the renamed ITextBuffer.
		/// </summary>
        public string NewName
        {
            get { return m_NewName; }
        }
    }
}
