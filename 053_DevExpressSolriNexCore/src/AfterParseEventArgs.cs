/*
 * Carries the result of a parse to event handlers, adding the parsed element tree to the
 * before-parse arguments. Constructors either record a whole-file result or use the base
 * incremental setter to fill the parse range, parent, neighbouring nodes and deleted nodes, and
 * then store the new subtree.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
    public class AfterParseEventArgs : BeforeParseEventArgs
    {
        LanguageElement _ParseResult;

        /// <summary>
        /// Blank instance: the file name is empty, and the document and result are null, ready to
        /// be filled through SetValues.
        /// </summary>
        internal AfterParseEventArgs()
        {
            SetValues("", null, null);
        }

        public AfterParseEventArgs(string fileName, TextDocument textDocument, LanguageElement languageElement)
        {
            SetValues(fileName, textDocument, languageElement);
        }

        /// <summary>
        /// The base setter fills the range, parent, neighbours and deleted nodes first, and the
        /// parse result is then stored separately.
        /// </summary>
        public AfterParseEventArgs(string fileName, TextDocument textDocument, SourceRange parseRange, LanguageElement parent, LanguageElement nodeBefore, LanguageElement nodeAfter, LanguageElementCollection deletedNodes, LanguageElement parseResult)
        {
            SetValues(fileName, textDocument, parseRange, parent, nodeBefore, nodeAfter, deletedNodes);
            SetParseResult(parseResult);
            _ParseType = ParseType.Incremental;
        }

        internal void SetValues(string fileName, TextDocument textDocument, LanguageElement parseResult)
        {
            _TextDocument = textDocument;
            _FileName = fileName;
            _ParseResult = parseResult;
        }
        internal void SetParseResult(LanguageElement parseResult)
        {
            _ParseResult = parseResult;
        }

        public LanguageElement ParseResult { get { return _ParseResult; } }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Obsolete("Use ParseResult instead.")]
        public LanguageElement LanguageElement
        {
            get { return _ParseResult; }
        }
    }
}
