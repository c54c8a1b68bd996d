/*
 * Parses a Basic variable declarator such as Name As Type = value or Name As New Type. Parse reads
 * attributes, access specifiers and the name, defaults the type to Object, then reads optional
 * array modifiers, an optional As clause and an optional = initializer in that order. An As New
 * clause takes its type from the object creation expression instead of a type name.
 */
using System;

using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Basic
{
	public class InitializedVariable : DevExpress.SolriNex.StructuralParser.InitializedVariable
	{
		public InitializedVariable()
		{
		}
		public InitializedVariable(string name, Expression expression, SourceRange range)
		{
			_Name = name;

			_Expression = expression;
			AddDetailNode(expression);
			
			SetRange(range);
		}

		public void UpdateIt(MemberVisibility visibility, NodeList attributes, bool isConst)
		{
			SetAttributes(attributes);
			SetVisibility(visibility);
		}

		void ReadInitExpression(ParseData data)
		{
			// The initializer is optional, so nothing is read unless an assignment token comes
			// next.
			if (data.TokenCount == 0 || data.CurrentTokenType != (int)CSLexTokenType.Assignment)
				return;

			data.Dequeue();
			_Expression = ReadExpression(data);
		}

		void ReadObjectCreationExpression(ParseData data)
		{
			_Expression = ReadExpression(data);

			ObjectCreationExpression oce = _Expression as ObjectCreationExpression;
			if (oce != null)
			{
				IsObjectCreationInit = true;
				// For As New Foo(), the member type, its reference, range and full name all come
				// from the created object's type.
				MemberTypeReference = oce.ObjectType.Clone() as TypeReferenceExpression;
				_MemberType = oce.ObjectType.ToString();
				_TypeRange = oce.ObjectType.Range;
				SetFullTypeName(data.Parser.GetFullTypeName(_MemberType));
			}
		}

		public override void GetExtraTokens(ParseData data)
		{

		}

		public override void Parse(ParseData data)
		{
			ReadAttributes(data);
			ReadAccessSpecifiers(data);

			ReadNameAndRange(data, out _Name, out _NameRange);

			//initialized variables must have default types
			_MemberType = "Object";
			SetFullTypeName(data.Parser.GetFullTypeName(_MemberType));

			// A missing name discards the rest of the queue, so no more tokens are read for this
			// declaration.
			if (_Name == null || _Name == "")
			{
				data.ClearQueue();
				return;
			}

			ParseData cloneData = data.CloneQueue();

			ElementParserBase p = data.Parser.ElementParser;

			// The modifier text is taken from cloneData while the modifier nodes below are parsed
			// from data.
			SourceTextRange modifierInfo = p.ParseArrayNameModifierString(cloneData);
			if (modifierInfo != null)
			{
				ArrayModifier = modifierInfo.Text;
				ArrayModifierQueue = modifierInfo.Tokens.Clone();
			}

			LanguageElementCollection arrayModifiers = p.ParseArrayNameModifiers(data);
			if (arrayModifiers != null)
			{
				ArrayNameModifiers.AddRange(arrayModifiers);
				AddDetailNodes(arrayModifiers);
			}

			if (data.CurrentTokenType == (int)CSLexTokenType.As)
			{
				HasType = true;
				data.Dequeue(); //as
				if (data.CurrentTokenType == (int)CSLexTokenType.New)
				{
					ReadObjectCreationExpression(data);
				}
				else
				{
					TokenQueueBase tq;
					ReadTypeName(data, out _MemberType, out _TypeRange, out tq);
					MemberTypeQueue = tq.Clone();
					ParseMemberTypeReference(data, tq, true);

					// The type reference is parsed a second time from the type name tokens
					// followed by the array modifier tokens, so for x() As Integer it is built
					// from both parts.
					TokenQueueBase complete = new TokenQueueBase();
					complete.Append(MemberTypeQueue);
					complete.Append(ArrayModifierQueue);
					ParseMemberTypeReference(data, complete, false);

					SetFullTypeName(data.Parser.GetFullTypeName(MemberType));
				}
			}
			ReadInitExpression(data);
			MarkEndPosition(data);
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			InitializedVariable newInit = new InitializedVariable();
			newInit.CloneDataFrom(this, options);

			return newInit;
		}
	}
}
