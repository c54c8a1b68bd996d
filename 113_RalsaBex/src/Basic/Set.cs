/*
 * Parses a property's set accessor the way Get does. It takes visibility from its own modifiers or
 * the enclosing Property and names itself set_ followed by the property name. It also reads an
 * optional parameter list that starts with a token of type 73 and ends at type 74.
 */
using DevExpress.SolriNex.StructuralParser;
using System;

namespace RalsaBex.Basic
{
	public class Set : DevExpress.SolriNex.StructuralParser.Set
	{
		public Set() : base() { _IsBreakable = true; }
		/// <summary>
		/// The parameters are both stored and added as detail nodes.
		/// </summary>
		public Set(SourceRange NameRange, LanguageElementCollection Params, LanguageElementCollection block) : this()
		{
			_NameRange = NameRange;
			_Name = ToString();
			_Parameters = Params;
			AddDetailNodes(Params);
			AddNodes(block);
		}

		public override void Parse(ParseData data)
		{
			// Read before SetContext makes this accessor the context.
			Property parent = data.Context as Property;

			data.Parser.SetContext(this);
			ReadAttributes(data);

			MemberVisibility memberVisibility = data.Parser.ParseAccessorVisibility(data);
			if (memberVisibility != MemberVisibility.None)
				this.Visibility = memberVisibility;
			else if (parent != null)
				Visibility = parent.Visibility;

			Token token = data.Dequeue(); // SET

			_Name = ToString();
			_NameRange = token.GetRange();

			// The opening token is consumed first, and ReadParameterList is then given 74 as the
			// end token type.
			if (data.CurrentTokenType == 73)
			{
				data.Dequeue();
				_Parameters = data.Parser.ElementParser.ReadParameterList(data, this, 74);
			}
		}

		public override string ToString()
		{
			// For a property named Count this yields set_Count.
			return String.Format("set_{0}", this.PropertyName);
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			Set result = new Set();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
}
