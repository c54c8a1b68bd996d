/*
 * Represents a Basic ElseIf branch with its condition, in block form or single-line form. Parse
 * first stretches the preceding sibling block's end to this token. It then becomes the parse
 * context, reads the condition, and drops the token after it. In single-line form, HandleChildren
 * parses the rest of the line into child nodes and sends the parser back to the parent, since no
 * closing keyword follows.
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
using Expression = DevExpress.SolriNex.StructuralParser.Expression;
using Parser = DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Basic
{
    public class ElseIf : Parser.ElseIf
    {
        public ElseIf()
            : base()
        {

        }
        public ElseIf(Expression expression, LanguageElementCollection block, SourceRange range)
            : this()
        {
            _Condition = expression;
            // The condition is added as a node before the block's statements.
            AddNode(expression);
            AddNodes(block);
            SetRange(range);
        }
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
        private bool OneLine(ParseData data)
        {
            // An empty queue means block form; otherwise it is single-line when the next token is
            // neither a statement separator nor a line end.
            if (data.TokenCount == 0) return false;
            return (!data.CurrentTokenMatches(TokenType.Statement) && !data.CurrentTokenMatches(TokenType.LineEnd));
        }
        private bool IsEndOneLineIf(TokenQueueBase queue)
        {
            // Unlike Else's version, an empty queue counts as not ended.
            bool isEndType = false;
            if (queue.Count > 0)
            {
                Token token = queue.LastToken;
                isEndType = (IsOneLine && (token.Type == TokenType.LineEnd));
            }
            return isEndType;
        }
        protected override void HandleChildren(ParseData data)
        {
            // Only for one line elseif:
            NodeList nodes = new NodeList();
            TokenQueueBase queue;
            // Each chunk up to a Statement token is parsed into a fresh NodeList, and its nodes
            // become this element's children. After the loop the remaining queue is handled, and
            // GotoParent at the last token closes the single-line ElseIf.
            while (!IsEndOneLineIf(data.Queue))
            {
                queue = data.QueueUpTo(TokenType.Statement, false, true);
                nodes = new NodeList();
                data.HandleQueue(queue, nodes);
                for (int i = 0; i < nodes.Count; i++)
                {
                    AddNode((LanguageElement)nodes[i]);
                }
                data.Parser.NextTokenQueue();
            }
            Token token = data.LastToken;
            data.Parser.HandleQueue(data);
            data.Parser.GotoParent(token, 0);
        }

        public override void Parse(ParseData data)
        {
            Token currentToken = data.CurrentToken;
            // Use this to update the previous block's end:
            SetContextBlockEnd(currentToken);

            data.Parser.SetContext(this);

            _HasBlock = true;

            data.Dequeue(); // dequeue 'else'
            _Condition = ReadExpression(data);
            // Drops the token that follows the condition before deciding between single-line and
            // block form.
            data.Dequeue();

            _IsOneLine = OneLine(data);
            if (_IsOneLine)
                HandleChildren(data);
        }
        public override string ToString()
        {
            return "ElseIf";
        }

        public override BaseElement Clone(ElementCloneOptions options)
        {
            ElseIf clone = new ElseIf();
            clone.CloneDataFrom(this, options);
            return clone;
        }
    }
}
