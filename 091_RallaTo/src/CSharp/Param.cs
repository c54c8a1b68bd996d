/*
 * Parses one C# method parameter: attributes, any ref, out or params modifiers, the type and the
 * name. It consumes the trailing comma so the next parameter starts on its own first token.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace RallaTo.CSharp
{
	/// <summary>
	/// Managed Param element for C-like languages.
	/// </summary>
	public class Param : DevExpress.SolriNex.StructuralParser.Param
	{		
		public Param()
			: base()
		{			
		}
		/// <summary>
		/// Directly following list is defined in ECMA-334
		/// </summary>
		void ReadParameterModifiers(ParseData data)
		{
			// Loops so several modifiers in a row are consumed. Each one overwrites Direction, so
			// the last modifier read wins.
			bool endLoop = false;
			while ((data.TokenCount > 0) && !endLoop)
			{
				Token token = data.CurrentToken;
				switch (token.Type)
				{
					case TokenType.Ref:
						this.Direction = ArgumentDirection.In_Out;
						data.Dequeue();
						break;

					case TokenType.Out:
						this.Direction = ArgumentDirection.Out;
						data.Dequeue();
						break;

					case TokenType.Params:
						this.Direction = ArgumentDirection.Params;
						data.Dequeue();
						break;

					default:
						endLoop = true;
						break;
				}
			}
		}
		private void DequeueComma(ParseData data)
		{
			if ((data != null) && (data.TokenCount > 0) && (data.CurrentTokenType == TokenType.Comma))
				data.Dequeue();
		}
		/// <summary>
		/// A comma or closing parenthesis here means the parameter has ended. The end is marked
		/// there and a comma is consumed, but a closing parenthesis is left in the queue.
		/// </summary>
		private bool CheckParamEnd(ParseData data)
		{
			if ((data.CurrentTokenType == TokenType.Comma) || (data.CurrentTokenType == TokenType.CloseParen))
			{
				MarkEndPosition(data);
				DequeueComma(data);
				return true;
			}
			return false;
		}
		public override void Parse(ParseData data)
		{
			ReadAttributes(data);
			ReadParameterModifiers(data);
			// Stops early when only attributes and modifiers came before the separator.
			if (CheckParamEnd(data))
				return;
			string typeName;
			TokenQueueBase qBase;
			ReadTypeName(data, out typeName, out _TypeRange, out qBase);
			this.ParamType = typeName;
			// The full type name comes from the parser's lookup of the type text just read.
			SetFullTypeName(data.Parser.GetFullTypeName(ParamType));

			ParseMemberTypeReference(data, qBase, true);
			
			// A separator right after the type means there is no name, and the parameter keeps
			// only its type.
			if (CheckParamEnd(data))
				return;
			ReadNameAndRange(data, out _Name, out _NameRange);
			// The end is set on the name token before the comma is consumed, so the comma stays
			// outside the range.
			MarkEndPosition(data, data.LastDequeuedToken);
			DequeueComma(data);
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			Param result = new Param();
			result.CloneDataFrom(this, options);
			return result;
		}

	}
}
