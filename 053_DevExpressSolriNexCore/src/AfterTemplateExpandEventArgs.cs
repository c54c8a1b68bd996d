/*
 * Holds the document, view, template name, line and source range reported after a template
 * expansion. An instance can be refilled: ClearValues resets every field to its default and
 * SetValues overwrites all five at once, and both are hidden from editor browsing.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
    public class AfterTemplateExpandEventArgs : EventArgs
    {
        private TextDocument _TextDocument;
        private TextView _TextView;
        private int _Line;
        private string _TemplateName;
        private SourceRange _Range;

        public AfterTemplateExpandEventArgs()
            : base()
        {
            ClearValues();
        }

        public AfterTemplateExpandEventArgs(TextDocument textDocument, TextView textView, string templateName, int line, SourceRange range)
        {
            SetValues(textDocument, textView, templateName, line, range);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void ClearValues()
        {
            _TextDocument = null;
            _TextView = null;
            _TemplateName = string.Empty;
            _Line = 0;
            _Range = SourceRange.Empty;
        }

        /// <summary>
        /// Stores the values as given; no argument is checked.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void SetValues(TextDocument textDocument, TextView textView, string templateName, int line, SourceRange range)
        {
            _TextDocument = textDocument;
            _TextView = textView;
            _TemplateName = templateName;
            _Line = line;
            _Range = range;
        }

        public TextDocument TextDocument { get { return _TextDocument; } }
        public TextView TextView { get { return _TextView; } }
        public string TemplateName { get { return _TemplateName; } }
        public int Line { get { return _Line; } }
        public SourceRange Range { get { return _Range; } }
    }
}
