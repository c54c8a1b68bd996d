/*
 * Parses one procedure parameter in this order: attributes, direction and optional modifiers, the
 * name, an optional suffix group, an optional type after a token of type 11, and an optional
 * default after a token of type 42. The suffix read after the name is appended to both the short
 * and the full type name, and the type tokens are passed to ParseMemberTypeReference. The string
 * constructor performs the same split on its name, moving text from the first parenthesis onward
 * into the type.
 */
using System;
using EnvDTE;
using DevExpress.SolriNex.StructuralParser;
using Expression = DevExpress.SolriNex.StructuralParser.Expression;

namespace RalsaBex.Basic
{
	public class Param : DevExpress.SolriNex.StructuralParser.Param
	{
		public Param() : base() { }
		public Param(string name) : base(name) { }
		public Param(string type, string name) : base(type, name) { }
		public Param(string name, string paramtype, Expression initializer) : this()
		{
			// For example, the name "values(3)" is split at index 6 into the name "values" and the
			// size "(3)", so the type "Integer" becomes "Integer(3)". A parenthesis at index 0, or
			// none at all, leaves the name whole.
			int parenIndex = name.IndexOf("(");
			string size = "";
			if (parenIndex > 0)
			{
				size = name.Substring(parenIndex);
				name = name.Substring(0, parenIndex);
			}
			_Name = name;
			ParamType = paramtype + size;

			string fullTypeName = ParserServices.LanguageService.GetFullTypeName(ParamType);
			SetFullTypeName(fullTypeName);

			// A missing initializer gives an empty DefaultValue, not null.
			DefaultValue = initializer == null ? String.Empty : initializer.ToString();
		}
		public void SetParamAttributes(NodeList attributes)
		{
			SetAttributes(attributes);
		}
		/// <summary>
		/// Modifier tokens are consumed in any order until a token of another type or the end of
		/// input; a later direction token overrides an earlier one.
		/// </summary>
		private void ReadParameterModifiers(ParseData data)
		{
			bool stop = false;
			while (data.TokenCount > 0 && !stop)
			{
				Token token = data.CurrentToken;
				switch (token.Type)
				{
					case 1010:
						Direction = DevExpress.SolriNex.StructuralParser.ArgumentDirection.In;
						data.Dequeue();
						break;
					case 1009:
						Direction = DevExpress.SolriNex.StructuralParser.ArgumentDirection.Ref;
						data.Dequeue();
						break;
					case 1061:
						IsOptional = true;
						data.Dequeue();
						break;
					case 1067:
						Direction = DevExpress.SolriNex.StructuralParser.ArgumentDirection.ParamArray;
						data.Dequeue();
						break;
					default:
						stop = true;
						break;
				}
			}
		}

		/// <summary>
		/// Reads an array type name modifier if present, otherwise returns an empty string.
		/// </summary>
		/// <returns>The array modifier or an empty string if it is not present.</returns>
		protected string ReadArrayTypeModifier(ParseData data, out DevExpress.SolriNex.StructuralParser.TokenQueueBase tokens)
		{
			tokens = new DevExpress.SolriNex.StructuralParser.TokenQueueBase();
			string result = string.Empty;
			if (data.CurrentTokenType != 73)
				return result;
			// The outer loop repeats while the next token is again of type 73, so consecutive
			// groups are joined into one string. Each inner loop copies tokens up to type 74.
			for (bool countTokens = false; data.TokenCount > 0 && !countTokens; countTokens = (data.CurrentTokenType != 73))
			{
				while (data.TokenCount > 0 && data.CurrentTokenType != 74)
				{
					tokens.Enqueue(data.CurrentToken);
					result += data.TokenEscapedValue;
					data.Dequeue();
				}
				// The closing token of type 74 is also taken, so each group's text and tokens
				// include both of its ends.
				tokens.Enqueue(data.CurrentToken);
				result += data.TokenEscapedValue;
				data.Dequeue();
			}
			return result;
		}
		public override void Parse(ParseData data)
		{
			ReadAttributes(data);
			ReadParameterModifiers(data);
			this.ReadNameAndRange(data, out _Name, out _NameRange);
			// Without a name, the element ends at the current position and nothing more is read.
			if (_Name == null || _Name == "")
			{
				SetEndPosition(data);
				return;
			}

			// A token of type 24 or 74 right after the name ends a parameter with no type or
			// default. A type 24 token is consumed, and a type 74 token is left in the queue.
			if (data.CurrentTokenType == 24 || data.CurrentTokenType == 74)
			{
				MarkEndPosition(data);
				if (data.CurrentTokenType == 24)
					data.Dequeue();
				return;
			}

			DevExpress.SolriNex.StructuralParser.TokenQueueBase arrayModifierTokens;
			DevExpress.SolriNex.StructuralParser.TokenQueueBase typeReferenceTokens = new DevExpress.SolriNex.StructuralParser.TokenQueueBase();

			string arrayModifier = ReadArrayTypeModifier(data, out arrayModifierTokens);

			if (data.CurrentTokenType == 11)
			{
				data.Dequeue();
				string paramType;
				DevExpress.SolriNex.StructuralParser.TokenQueueBase paramTypeTokens;
				ReadTypeName(data, out paramType, out _TypeRange, out paramTypeTokens);
				typeReferenceTokens.Append(paramTypeTokens);

				ParamType = paramType;
				// The full name is looked up before the suffix is added, and then both names gain
				// the same suffix text.
				string fullParamType = data.Parser.GetFullTypeName(ParamType);
				if (arrayModifier != string.Empty)
				{
					ParamType += arrayModifier;
					fullParamType += arrayModifier;
					typeReferenceTokens.Append(arrayModifierTokens);
				}

				SetFullTypeName(fullParamType);
				// The type tokens are parsed twice: alone with true, then joined with the suffix
				// tokens with false.
				ParseMemberTypeReference(data, paramTypeTokens, true);
				ParseMemberTypeReference(data, typeReferenceTokens, false);
			}

			if (data.CurrentTokenType == 42)
			{
				data.Dequeue();
				DefaultValue = (this.ReadExpression(data)).ToString();
			}

			MarkEndPosition(data);
			// A trailing token of type 24 is consumed, so the queue continues after it.
			if (data.CurrentTokenMatches(24))
			{
				data.Dequeue();
				return;
			}
		}

    public override BaseElement Clone(ElementCloneOptions options)
		{
			Param result = new Param();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
}
