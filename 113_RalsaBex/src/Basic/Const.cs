/*
 * Builds a Basic constant declaration element for the structural parser. The element is either
 * built directly from a name, an initializer and a range, or filled by Parse from the shared
 * ParseData token queue. Parse reads the parts in source order: attributes, access specifiers,
 * name, optional array modifiers on the name, an optional As clause, then an optional "="
 * initializer. The member type starts as "Object" and is replaced only when the As clause supplies
 * a type name or a New expression whose type can be read.
 */
using System;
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
    public class Const : Parser.Const
    {
        public Const()
            : base()
        {

        }

        public Const(string name, Expression expression, SourceRange range)
            : this()
        {
            _Name = name;
            _Expression = expression;

            // Registering the initializer as a detail node makes it part of the element tree, not
            // only a value stored in _Expression.
            AddDetailNode(expression);
            SetRange(range);
        }

        private void ReadInitExpression(ParseData data)
        {
            // With no tokens left, or with no Equals token next, _Expression keeps its current
            // value, which may be the object-creation expression from an As New clause.
            if (data.TokenCount == 0)
                return;
            if (data.CurrentTokenType != TokenType.Equals)
                return;
            data.Dequeue();

            _Expression = ReadExpression(data);
        }

        /// <summary>
        /// Handles "As New T(...)": the whole creation expression becomes the initializer. If it
        /// parses as an ObjectCreationExpression, its type supplies the reference, the text, the
        /// range and the full name. Any other expression leaves the type as "Object".
        /// </summary>
        private void ReadObjectCreationExpression(ParseData data)
        {
            _Expression = ReadExpression(data);
            ObjectCreationExpression creator = _Expression as ObjectCreationExpression;
            if (creator != null)
            {
                MemberTypeReference = creator.ObjectType.Clone() as TypeReferenceExpression;

                _MemberType = creator.ObjectType.ToString();
                _TypeRange = creator.ObjectType.Range;
                SetFullTypeName(data.Parser.GetFullTypeName(_MemberType));
            }
        }

        #region BaseElement Members
        /// <summary>
        /// Constants add no extra tokens.
        /// </summary>
        public override void GetExtraTokens(ParseData data)
        {

        }
        #endregion

        #region BaseContainerElement Members

        public override void Parse(ParseData data)
        {
            ReadAttributes(data);
            ReadAccessSpecifiers(data);

            ReadNameAndRange(data, out _Name, out _NameRange);
            _MemberType = "Object";
            SetFullTypeName(data.Parser.GetFullTypeName(_MemberType));
            // Without a name nothing else can be attached, so the rest of the queue is dropped and
            // the element keeps type "Object".
            if (_Name == null || _Name == "")
            {
                data.ClearQueue();
                return;
            }

            // Check for array modifiers on the variable name
            ParseData dataClone = data.CloneQueue();
            ElementParserBase parser = data.Parser.ElementParser;
            SourceTextRange arrayNameModifierString = parser.ParseArrayNameModifierString(dataClone);
            if (arrayNameModifierString != null)
            {
                ArrayModifier = arrayNameModifierString.Text;
                ArrayModifierQueue = arrayNameModifierString.Tokens.Clone();
            }

            LanguageElementCollection arrayNameModifiers = parser.ParseArrayNameModifiers(data);
            if (arrayNameModifiers != null)
            {
                ArrayNameModifiers.AddRange(arrayNameModifiers);
                AddDetailNodes(arrayNameModifiers);
            }

            // Parse the rest of the member
            if (data.CurrentTokenType == TokenType.As)
            {
                HasType = true;
                data.Dequeue();

                if (data.CurrentTokenType == TokenType.New)
                    ReadObjectCreationExpression(data);
                else
                {
                    TokenQueueBase typeNameQueue;
                    ReadTypeName(data, out _MemberType, out _TypeRange, out typeNameQueue);
                    MemberTypeQueue = typeNameQueue.Clone();

                    // The type reference is parsed twice: first from the bare type-name tokens,
                    // then from those tokens followed by the array-modifier tokens taken from the
                    // name. This lets modifiers written after the name show in the type.
                    ParseMemberTypeReference(data, typeNameQueue, true);

                    TokenQueueBase queue = new TokenQueueBase();
                    queue.Append(MemberTypeQueue);
                    queue.Append(ArrayModifierQueue);
                    ParseMemberTypeReference(data, queue, false);
                    SetFullTypeName(data.Parser.GetFullTypeName(MemberType));

                }
            }
            // The initializer is read after the type, which matches the order in "Name As Integer
            // = 5".
            ReadInitExpression(data);
            MarkEndPosition(data);
        }
        public override BaseElement Clone(ElementCloneOptions options)
        {
            Const clone = new Const();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        #endregion
    }
}
