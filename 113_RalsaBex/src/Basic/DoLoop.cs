/*
 * Represents a Basic Do...Loop statement whose While or Until condition may follow either the Do
 * keyword or the Loop keyword. Parse handles the Do line: it makes the element the parser context
 * so later statements nest inside it, then reads an optional condition. ParseLoop handles the
 * closing Loop line, reads an optional condition there, marks the end and returns the parser
 * context to its parent. The _IsWhile and _IsUntil flags record which keyword was seen.
 */
using System.Windows.Forms;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.PlugInCore;

using EnvDTE;
using EnvDTE80;

using DevExpress.SolriNex.StructuralParser;
using Expression = DevExpress.SolriNex.StructuralParser.Expression;
using Parser = DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Basic
{
    public class DoLoop : Parser.Do
    {
        protected bool _IsWhile;
        protected bool _IsUntil;

        public DoLoop()
            : base()
        {

        }
        /// <summary>
        /// Unlike the other constructors here, this one does not chain to this(); it always sets a
        /// block and takes its child nodes and range as given.
        /// </summary>
        public DoLoop(bool isWhile, bool isUntill, Expression expression, LanguageElementCollection nodes, SourceRange range)
        {
            _HasBlock = true;
            _IsWhile = isWhile;
            _IsUntil = isUntill;
            _Expression = expression;
            AddNodes(nodes);
            SetRange(range);
        }

        /// <summary>
        /// The first dequeued token is the Do or Loop keyword. At most one of While and Until is
        /// recognized, and the two flags are set so they never both hold. If neither keyword
        /// follows, _Expression is left alone, so "Do" followed later by "Loop While x" still gets
        /// its condition. With endContext false, one more token is dequeued after the keyword or
        /// condition.
        /// </summary>
        private void ParseWhileUntil(ParseData data, bool endContext)
        {
            data.Dequeue(); // Dequeue 'do' or 'loop'
            if (data.CurrentTokenType == TokenType.While)
            {
                _IsWhile = true;
                _IsUntil = false;
                data.Dequeue(); // Dequeue the 'while' keyword
                _Expression = ReadExpression(data);
            }
            else if (data.CurrentTokenType == TokenType.Until)
            {
                _IsWhile = false;
                _IsUntil = true;
                data.Dequeue(); // Dequeue the 'until' keyword
                _Expression = ReadExpression(data);
            }

            if (endContext)
            {
                MarkEndPosition(data);
                data.Parser.SetContext(this.Parser.Context.Parent);
            }
            else
            {
                data.Dequeue();
            }
        }

        public void ParseLoop(ParseData data)
        {
            ParseWhileUntil(data, true);
        }

        protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;

            // Base data is copied first. The flags are copied only from another DoLoop, so a plain
            // Do source leaves them false.
            base.CloneDataFrom(source, options);

            // Bail if source isn't also a DoLoop:
            if (!(source is DoLoop))
                return;


            DoLoop intelliSource = (DoLoop)source;
            _IsWhile = intelliSource._IsWhile;
            _IsUntil = intelliSource._IsUntil;
        }

        #region IParentingStatement Members

        public override void Parse(ParseData data)
        {
            data.Parser.SetContext(this);
            _HasBlock = true;
            ParseWhileUntil(data, false);
        }
        #endregion
        public override string ToString()
        {
            return "Do";
        }

        public override BaseElement Clone(ElementCloneOptions options)
        {
            DoLoop clone = new DoLoop();
            clone.CloneDataFrom(this, options);
            return clone;
        }

        public bool IsWhile
        {
            get
            {
                // True when either the flag set during parsing or the base ConditionType says
                // While, so instances filled only by base logic still report correctly.
                if (_IsWhile)
                    return true;
                return (ConditionType == DoConditionType.While);
            }
        }

        public bool IsUntil
        {
            get
            {
                if (_IsUntil)
                    return true;
                return (ConditionType == DoConditionType.Until);
            }
        }
    }
}
