/*
 * Parses a C# delegate declaration in source order: attributes, access modifiers, the delegate
 * keyword, return type, name, generic modifier and parameters, then sets the element's end.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace RallaTo.CSharp
{
	/// <summary>
	/// Managed DelegateDefinition element for C-like languages.
	/// </summary>
	public class DelegateDefinition : DevExpress.SolriNex.StructuralParser.DelegateDefinition
	{		
		public DelegateDefinition() : base()
		{			
		}
		public override void Parse(ParseData data)
		{
			base.Parse(data);
			ReadAttributes(data);
			ReadAccessSpecifiers(data);
			data.SkipUpTo(TokenType.Delegate, true);
			TokenQueueBase qBase;
			// The return type is read before the name. The token queue it yields is resolved by
			// ParseMemberTypeReference only after the name has been read.
			ReadTypeName(data, out _MemberType, out _TypeRange, out qBase);
			ReadNameAndRange(data, out _Name, out _NameRange);
			ParseMemberTypeReference(data, qBase);
			ParseGenericModifier(data);
			ReadParameters(data);
			SetEndPosition(data);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			DelegateDefinition result = new DelegateDefinition();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
}
