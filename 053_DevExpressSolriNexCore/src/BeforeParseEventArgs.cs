/*
 * Describes a parse that is about to happen: the file name and document, and whether the parse is
 * full or incremental. For incremental parses it also carries the parse range, the parent, the
 * NodeBefore and NodeAfter elements, and a collection of deleted nodes. The fields are protected
 * so the after-parse subclass can fill them directly.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
    public class BeforeParseEventArgs : EventArgs
    {
        protected TextDocument _TextDocument;
        protected string _FileName;

        protected ParseType _ParseType;
        protected SourceRange _ParseRange;
        protected LanguageElement _Parent;
        protected LanguageElement _NodeBefore;
        protected LanguageElement _NodeAfter;
        protected LanguageElementCollection _DeletedNodes;

        /// <summary>
        /// Blank instance with an empty file name and a null document; the parse type keeps the
        /// enum's default value and the incremental fields stay null.
        /// </summary>
        public BeforeParseEventArgs()
        {
            SetValues("", null);
        }

        /// <summary>
        /// Full parse: ParseRange is SourceRange.Empty, and Parent, NodeBefore, NodeAfter and
        /// DeletedNodes stay null.
        /// </summary>
        public BeforeParseEventArgs(string fileName, TextDocument textDocument)
        {
            SetValues(fileName, textDocument);
            _ParseType = ParseType.Full;
            _ParseRange = SourceRange.Empty;
        }

        public BeforeParseEventArgs(string fileName, TextDocument textDocument, SourceRange parseRange, LanguageElement parent, LanguageElement nodeBefore, LanguageElement nodeAfter, LanguageElementCollection deletedNodes)
        {
            SetValues(fileName, textDocument, parseRange, parent, nodeBefore, nodeAfter, deletedNodes);
            _ParseType = ParseType.Incremental;
        }
        internal void SetValues(string fileName, TextDocument textDocument)
        {
            _TextDocument = textDocument;
            _FileName = fileName;
        }
        /// <summary>
        /// Always marks the parse Incremental, whatever type the instance had before; the
        /// two-argument overload changes neither the type nor the range.
        /// </summary>
        public void SetValues(string fileName, TextDocument textDocument, SourceRange parseRange, LanguageElement parent, LanguageElement nodeBefore, LanguageElement nodeAfter, LanguageElementCollection deletedNodes)
        {
            SetValues(fileName, textDocument);
            _ParseType = ParseType.Incremental;
            _ParseRange = parseRange;
            _Parent = parent;
            _NodeAfter = nodeAfter;
            _NodeBefore = nodeBefore;
            _DeletedNodes = deletedNodes;
        }

        public TextDocument TextDocument { get { return _TextDocument; } }
        public string FileName { get { return _FileName; } }

        public LanguageElement NodeBefore { get { return _NodeBefore; } }
        public LanguageElement NodeAfter { get { return _NodeAfter; } }
        public LanguageElementCollection DeletedNodes { get { return _DeletedNodes; } }
        public LanguageElement Parent { get { return _Parent; } }
        public SourceRange ParseRange { get { return _ParseRange; } }

        public ParseType ParseType { get { return _ParseType; } }
    }
}
