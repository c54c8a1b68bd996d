/*
 * Parses a region directive. The name is the directive token's text after its first word. The
 * region is nested under the parser's current region and then becomes the current region itself.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace RallaTo.CSharp
{
	/// <summary>
	/// Managed RegionDirective element for C-like languages.
	/// </summary>
	public class RegionDirective : DevExpress.SolriNex.StructuralParser.RegionDirective
	{		
		public RegionDirective() : base()
		{			
		}
		public override void Parse(ParseData data) 
		{ 
			Token token = data.CurrentToken;
			string text = string.Empty;
			if (token != null)
				text = token.EscapedValue;
			// Scanning starts at index 1 and stops at the first whitespace. For "#region Data
			// Access", Pos ends at 7 and the name is "Data Access". A missing token gives an empty
			// name.
			int Pos = 1;
			while((Pos < text.Length) && (!Char.IsWhiteSpace(text, Pos)))
				Pos ++;
			_Name = text.Substring(Pos).TrimStart();
			// The start token length is Pos, the length of the keyword part.
			SetStartTokenLength(Pos);
			if (data.Parser != null)
			{
				// An open region adopts this one as a child, and this region becomes the context
				// for the regions parsed after it.
				if (data.Parser.RegionContext != null)
					data.Parser.RegionContext.AddNode(this);
				data.Parser.RegionContext = this;
			}
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			RegionDirective result = new RegionDirective();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
}
