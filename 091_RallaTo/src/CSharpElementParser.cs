using System.Collections.Specialized;
using DevExpress.SolriNex.StructuralParser;

namespace RallaTo
{
	/// <summary>
	/// What C# elements read from their statement's tokens, read with the rules of the C#
	/// parser: modifiers, the ancestor list after a type's colon, type parameters and arguments.
	/// </summary>
	public class CSharpElementParser : ElementParserBase
	{
		public CSharpElementParser(CSharp30Parser parser)
			: base(parser)
		{
		}

		CSharp30Parser CSharpParser
		{
			get { return (CSharp30Parser)Parser; }
		}
		public override void ReadAccessSpecifiers(ParseData data, AccessSpecifiedElement element)
		{
			CSharpParser.ReadModifiers(data.Queue, element);
		}
		public override StringCollection ReadImplements(ParseData data, LanguageElement element)
		{
			return CSharpParser.ReadTypeNames(data.Queue);
		}
		public override GenericModifier ParseGenericModifier(ParseData data)
		{
			return CSharpParser.ReadTypeParameterList(data.Queue);
		}
		public override ExpressionCollection ReadArguments(ParseData data, LanguageElement element)
		{
			return CSharpParser.ReadArguments(data.Queue);
		}
	}
}
