/*
 * Parses a C# property or indexer: type, name, any explicit interface prefix, and for indexers a
 * bracketed parameter list. An indexer named "this" is renamed so the name ends in "Item". When
 * the body starts with a curly brace, parsing of it is postponed.
 */
using System;
using DevExpress.SolriNex.StructuralParser;
using System.Collections;

namespace RallaTo.CSharp
{
	/// <summary>
	/// Managed Property element for C-like languages.
	/// </summary>
	public class Property : DevExpress.SolriNex.StructuralParser.Property
	{		
		public Property()
			: base()
		{			
		}
		protected override void ReadParametersList(ParseData data)
		{
			// Does nothing for null data or an empty queue. If the queue holds an opening
			// parenthesis, no parameters are read and only the end is marked.
			if ((data == null) || (data.TokenCount == 0))
				return;
			if (data.Queue.ContainsToken(TokenType.OpenParen))
			{
				MarkEndPosition(data);
				return;
			}
			
			SetParameters(_ElementParser.ReadParameterList(data, this, TokenType.CloseBracket));
		}
		private void ReadImplements(ParseData data)
		{
			CSharpParseHelper.ParseImplementExpression(data, this);
		}
		string RenameThisToItem(string name)
		{
			if (name == null || name.Length == 0) return string.Empty;
			// Only a trailing "this" is replaced: "this" becomes "Item" and "IList.this" becomes
			// "IList.Item". Null or empty input gives an empty string.
			if (name.EndsWith("this")) name = name.Substring(0, name.Length - 4) + "Item";
			return name;
		}
		public override void Parse(ParseData data)
		{
			ReadAttributes(data);
			ReadAccessSpecifiers(data);
			TokenQueueBase qBase;
			ReadTypeName(data, out _MemberType, out _TypeRange, out qBase);
			ReadNameAndRange(data, out _Name, out _NameRange);
			_Name = RenameThisToItem(_Name);
			ParseMemberTypeReference(data, qBase);
			ReadImplements(data);
			// An opening bracket after the name marks an indexer, and its parameters are read
			// before the body.
			if ((data.TokenCount > 0) && (data.CurrentTokenType == TokenType.OpenBracket))
				ReadParameters(data);
			bool delayedParsing = false;
			// The brace check is made before base.Parse runs. On-demand parsing is prepared only
			// when the body starts with a curly brace.
			if ((data.TokenCount > 0) && data.CurrentToken.Match(TokenType.OpenCurly))
				delayedParsing = true;
			base.Parse(data);
			if (delayedParsing)
				PrepareOnDemandParsing(data, data.LastDequeuedToken);
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			Property result = new Property();
			result.CloneDataFrom(this, options);
			return result;
		}


		public override bool UsePostponedParsing
		{
			get
			{
				return true;
			}
		}
	}
}
