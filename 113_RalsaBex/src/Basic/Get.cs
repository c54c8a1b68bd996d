/*
 * Parses a property's get accessor. Visibility comes from the accessor's own modifiers when
 * present, otherwise from the enclosing Property, and the accessor is named from the property
 * name.
 */
using DevExpress.SolriNex.StructuralParser;
using System;

namespace RalsaBex.Basic
{
	public class Get : DevExpress.SolriNex.StructuralParser.Get
	{
		/// <summary>
		/// The parameterised constructor chains here, so every instance starts as breakable.
		/// </summary>
		public Get() : base () { _IsBreakable = true; }
		public Get(SourceRange NameRange, LanguageElementCollection block) : this()
		{
			_NameRange = NameRange;
			_Name = ToString();
			AddNodes(block);
		}

		public override void Parse(ParseData data)
		{
			// The context must be read before SetContext replaces it with this accessor.
			Property parent = data.Context as Property;

			data.Parser.SetContext(this);
			ReadAttributes(data);
			MemberVisibility memberVisibility = data.Parser.ParseAccessorVisibility(data);
			if (memberVisibility != MemberVisibility.None)
				this.Visibility = memberVisibility;
			else if (parent != null)
				Visibility = parent.Visibility;

			Token token = data.Dequeue(); // GET

			_Name = ToString();
			_NameRange = token.GetRange();
		}
		public override string ToString()
		{
			// For a property named Count this yields get_Count.
			return String.Format("get_{0}", this.PropertyName);
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			Get result = new Get();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
}
