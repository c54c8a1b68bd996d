/*
 * Parses a C# event declaration: attributes, modifiers, the event keyword, type, name, and any
 * explicit interface prefix through the shared helper. When an accessor block follows, the event
 * becomes the parser context and the block is left for on-demand parsing.
 */
using DevExpress.SolriNex.StructuralParser;
using System.Collections;

namespace RallaTo.CSharp
{
	/// <summary>
	/// Managed Event element for C-like languages.
	/// </summary>
	public class Event : DevExpress.SolriNex.StructuralParser.Event
	{		
		public Event() : base()
		{			
		}
		private void ReadImplements(ParseData data)
		{
			CSharpParseHelper.ParseImplementExpression(data, this);
		}
		public override void Parse(ParseData data)
		{
			ReadAttributes(data);
			ReadAccessSpecifiers(data);
			data.SkipUpTo(TokenType.Event, true);
			TokenQueueBase qBase;
			ReadTypeName(data, out _MemberType, out _TypeRange, out qBase);
			ParseMemberTypeReference(data, qBase);
			ReadNameAndRange(data, out _Name, out _NameRange);			
			ReadImplements(data);
			bool delayedParsing = false;
			// An unmatched opening curly brace in the queue means accessors follow. Otherwise the
			// declaration simply ends at the current position.
			if (data.Queue.HasUnparentedCurlyBraceOpen)
			{
				delayedParsing = true;
				base.Parse(data);
				data.Parser.SetContext(this);
			}
			else
				SetEndPosition(data);
			if (delayedParsing)
				PrepareOnDemandParsing(data, data.LastDequeuedToken);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Event result = new Event();
			result.CloneDataFrom(this, options);
			return result;
		}


		/// <summary>
		/// Reports that this element uses postponed parsing.
		/// </summary>
		public override bool UsePostponedParsing
		{
			get
			{
				return true;
			}
		}
	}
}
