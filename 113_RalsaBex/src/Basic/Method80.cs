/*
 * A Method variant whose constructors only pass through to Method. It overrides
 * PrepareOnDemandParsing to capture the unparsed body text so it can be parsed later.
 * PostponedData receives the source span of the given token, line and column offsets relative to
 * the method's start, the parser's region context, and the comments inside that span.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Basic {
    public class Method80 : Method {
        public Method80(string name,
            LanguageElementCollection attributes,
            LanguageElementCollection statements,
            LanguageElementCollection parameters,
            SourceRange range,
            ExpressionCollection implements,
            MethodTypeEnum methodType,
            GenericModifier generic)
            : base(name, attributes, statements, parameters, range, implements, methodType, generic) {
        }
        public Method80(string name,
            LanguageElementCollection attributes,
            LanguageElementCollection statements,
            LanguageElementCollection parameters,
            SourceRange range,
            ExpressionCollection implements,
            MethodTypeEnum methodType,
            GenericModifier generic,
            string memberType)
            : this(name, attributes, statements, parameters, range, implements, methodType, generic) {
            // Records the return type name after the chained constructor has run.
            _MemberType = memberType;
        }
        
        //===================================================
        protected override void PrepareOnDemandParsing(ParseData data, Token token) {
            // No postponed data is set up when data, its token reader or the token is null, or
            // when the parser has postponed parsing turned off.
            if (data == null || data.TokenReader == null || token == null)
                return;
            if (!data.Parser.UsePostponedParse)
                return;
            Token containerToken = token;
            if (containerToken == null)
                return;
            // PostponedData is replaced before the source reader is checked, so a null reader
            // leaves an empty PostponedParsingData on the method.
            PostponedData = new PostponedParsingData();
            ISourceReader sourceReader = data.Parser.Tokenizer.SourceReader;
            if (sourceReader == null)
                return;
            PostponedData.UnparsedCode = sourceReader.GetSubStream(containerToken.StartPosition, containerToken.Length,
                containerToken.Line, containerToken.Column);
            PostponedData.LineOffset = PostponedData.UnparsedCode.StartLine - InternalRange.Start.Line;
            PostponedData.ColumnOffset = PostponedData.UnparsedCode.StartColumn - InternalRange.Start.Offset;
            PostponedData.RegionContext = data.Parser.RegionContext;
            PostponeComments(containerToken.Range, data.Parser);
        }
    }
}
