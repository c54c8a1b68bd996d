using DevExpress.SolriNex.StructuralParser;

namespace RallaTo
{
	/// <summary>
	/// Parts of C# declarations that the element classes read from their statement's tokens.
	/// </summary>
	public sealed class CSharpParseHelper
	{
		private CSharpParseHelper()
		{
		}
		/// <summary>
		/// The interface of an explicit implementation, read as part of the member's name
		/// ("IList.Add"): it becomes the member's name qualifier and the name keeps the last part.
		/// </summary>
		public static void ParseImplementExpression(ParseData data, Member member)
		{
			if (data == null || member == null || member.Name == null)
				return;
			string name = member.Name;
			int dot = name.LastIndexOf('.');
			if (dot <= 0 || dot == name.Length - 1)
				return;
			SourceRange nameRange = member.NameRange;
			string interfaceName = name.Substring(0, dot);
			ExpressionParserBase expressionParser = data.Parser == null ? null : data.Parser.ExpressionParser;
			if (expressionParser != null)
			{
				SourcePoint start = nameRange.Start;
				Expression qualifier = expressionParser.Parse(new SourceStringReader(interfaceName, start.Line, start.Offset));
				if (qualifier != null)
					member.NameQualifier = qualifier;
			}
			member.Name = name.Substring(dot + 1);
			if (!nameRange.IsEmpty && nameRange.Start.Line == nameRange.End.Line)
				member.NameRange = new SourceRange(nameRange.Start.Line, nameRange.End.Offset - member.Name.Length, nameRange.End.Line, nameRange.End.Offset);
		}
	}
}
