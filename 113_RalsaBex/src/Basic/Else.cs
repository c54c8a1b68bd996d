/*
 * Represents a Basic Else branch, in block form or in single-line form where statements follow
 * Else on the same line. Parse first stretches the preceding sibling block's end to the Else
 * token. It then makes itself the parse context and consumes the keyword. For the single-line form
 * it parses the trailing statements itself through HandleChildren, chunk by chunk, until a chunk
 * ends at a line end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.PlugInCore;

using EnvDTE;
using EnvDTE80;

using DevExpress.SolriNex.StructuralParser;
using Parser = DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Basic
{
    public class Else : Parser.Else
    {
        public Else()
            : base()
        {

        }
        public Else(LanguageElementCollection block, SourceRange range)
            : this()
        {
            SetRange(range);
            AddNodes(block);
        }

        private bool OneLine(ParseData data)
        {
            bool oneLineIf = false;

            if (data.TokenCount > 0)
            {
                // It counts as single-line when a token follows Else and that token is neither a
                // line end nor a statement separator; an empty queue gives false.
                oneLineIf = (data.CurrentTokenType != TokenType.LineEnd) && (!(data.CurrentTokenType == TokenType.Statement));
            }
            return oneLineIf;
        }
        private bool IsEndOneLineElse(TokenQueueBase queue)
        {
            // An empty queue counts as ended, so HandleChildren's loop does not run at all when
            // nothing is queued. Otherwise the queue has ended only in single-line form with a
            // LineEnd as its last token.
            bool isEndType = true;
            if (queue.Count > 0)
            {
                Token token = queue.LastToken;
                isEndType = (IsOneLine && (token.Type == TokenType.LineEnd));
            }
            return isEndType;
        }

        protected override void HandleChildren(ParseData data)
        {
            bool needFlushQueue = true;

            TokenQueueBase queue;
            // Each pass queues tokens up to the next Statement token and hands them to the parser.
            // A chunk that ends at the line end stops the loop without flushing; otherwise the
            // next token queue is fetched.
            while (!IsEndOneLineElse(data.Queue))
            {
                queue = data.QueueUpTo(TokenType.Statement, false, true);
                data.HandleQueue(queue);
                if (IsEndOneLineElse(queue))
                {
                    needFlushQueue = false;
                    break;
                }
                else
                    data.Parser.NextTokenQueue(data.Queue);
            }

            // Set the SourceRange's end
            Token token = data.LastToken;
            if (token == null)
                token = data.LastDequeuedToken;
            // The remaining queue is flushed only if the loop stopped without a chunk reaching the
            // line end.
            if (needFlushQueue)
                data.HandleQueue();
            if (token != null)
                SetEnd(token.Range.Start);
        }

        /// <summary>
        /// In If x Then ... Else, for example, the If block's end becomes the Else token's range.
        /// Nothing changes unless the previous code sibling is a DelimiterCapableBlock.
        /// </summary>
        private void SetContextBlockEnd(Token token)
        {
            if (token == null)
                return;
            LanguageElement previousElement = this.PreviousCodeSibling;
            if (!(previousElement is DelimiterCapableBlock))
                return;

            DelimiterCapableBlock blockElement = (DelimiterCapableBlock)previousElement;
            blockElement.SetBlockEnd(token.Range);
        }
        public override void Parse(ParseData data)
        {
            Token currentToken = data.CurrentToken;
            // Use this to update the previous block's end:
            SetContextBlockEnd(currentToken);

            data.SetContext(this);

            _HasBlock = true;

            data.Dequeue(); // Consume the 'else' keyword
            _IsOneLine = OneLine(data);
            if (_IsOneLine)
                HandleChildren(data);

            // Any tokens still queued extend the element's end to the end of their range.
            if (data.TokenCount > 0)
            {
                SetEnd(data.TokenRange.End);
            }
        }

        public override string ToString()
        {
            return "Else";
        }

        public override BaseElement Clone(ElementCloneOptions options)
        {
            Else clone = new Else();
            clone.CloneDataFrom(this, options);
            return clone;
        }
    }
}
