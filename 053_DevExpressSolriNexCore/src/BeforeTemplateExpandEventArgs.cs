/*
 * Event data for a template about to expand: seven read-only values filled by SetValues, so one
 * instance can be refilled for each expansion instead of built anew.
 */
using System;

namespace DevExpress.SolriNex.Core
{
    /// <summary>
    /// Data raised before a template expands: the document, the view, the template name, the line,
    /// the text left and right of the caret and the expansion to insert.
    /// </summary>
    public class BeforeTemplateExpandEventArgs : EventArgs
    {
        private TextDocument _TextDocument;
        private TextView _TextView;
        private string _TemplateName;
        private int _Line;
        private string _LeftText;
        private string _RightText;
        private string _Expansion;

        public BeforeTemplateExpandEventArgs()
        {
            ClearValues();
        }

        /// <summary>
        /// Hidden from editor completion; resets every value so nothing of a previous expansion
        /// remains.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void ClearValues()
        {
            SetValues(null, null, string.Empty, 0, string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// Overwrites all seven values at once; the arguments are stored as given, null included.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void SetValues(TextDocument textDocument, TextView textView, string templateName, int line, string leftText, string rightText, string expansion)
        {
            _TextDocument = textDocument;
            _TextView = textView;
            _TemplateName = templateName;
            _Line = line;
            _LeftText = leftText;
            _RightText = rightText;
            _Expansion = expansion;
        }

        /// <summary>
        /// Read-only to handlers; only SetValues and ClearValues change these.
        /// </summary>
        public TextDocument TextDocument { get { return _TextDocument; } }
        public TextView TextView { get { return _TextView; } }
        public string TemplateName { get { return _TemplateName; } }
        public int Line { get { return _Line; } }
        public string LeftText { get { return _LeftText; } }
        public string RightText { get { return _RightText; } }
        public string Expansion { get { return _Expansion; } }
    }
}
