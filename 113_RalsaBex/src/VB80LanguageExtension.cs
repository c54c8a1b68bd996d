/*
 * Provides Visual Basic support at the VS2005 level. Parsing reuses the VB 9.0 parser set to that
 * version, while keyword, number and standard-type checks consult the VB 9.0 token table and the
 * Tokens property exposes the VB 8.0 one. Two methods share one list of element kinds that fold in
 * the editor, and a small helper class forwards character translation to CharUtils.
 */
using System;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;
using RalsaBex.VB90;
using RalsaBex.VB80;

namespace RalsaBex{
    public class VB80LanguageExtension : VB71LanguageExtension{
        protected override ParserBase CreateParser(){
            VB90Parser parser = new VB90Parser();
            // The version is set on each new parser before it is returned, so every call gives a
            // parser already at VS2005.
            parser.VsVersion = VisualStudioVersion.VS2005;
            return parser;
        }
        protected internal override bool IsLanguageElementCollapsible(LanguageElement element){
            if(element == null)
                return false;
            // Null or any kind outside the ten listed returns false.
            switch(element.ElementType){
                case LanguageElementType.Class:
                case LanguageElementType.Constructor:
                case LanguageElementType.DestructorOrFinalizer:
                case LanguageElementType.Enum:
                case LanguageElementType.Method:
                case LanguageElementType.Property:
                case LanguageElementType.Interface:
                case LanguageElementType.Namespace:
                case LanguageElementType.Region:
                case LanguageElementType.Struct:
                return true;
            }
            return false;
        }
        protected internal override SourceRange GetCollapsibleRangeFromLanguageElement(LanguageElement element){
            if(element == null)
                return SourceRange.Empty;
            // Lists the same kinds as IsLanguageElementCollapsible. A foldable kind gets the
            // element's whole range and anything else gets SourceRange.Empty, so the two methods
            // stay consistent.
            switch(element.ElementType){
                case LanguageElementType.Class:
                case LanguageElementType.Constructor:
                case LanguageElementType.DestructorOrFinalizer:
                case LanguageElementType.Enum:
                case LanguageElementType.Method:
                case LanguageElementType.Property:
                case LanguageElementType.Interface:
                case LanguageElementType.Namespace:
                case LanguageElementType.Region:
                case LanguageElementType.Struct:
                return element.Range;
            }
            return SourceRange.Empty;
        }
        public override string GetSimpleTypeName(string fullName){
            return VB90Parser.GetSimpleTypeName(fullName);
        }
        public override bool CheckKeyword(string keyword){
            // A word the table marks both as a keyword and as a standard type returns false.
            return VB90Tokens.Instance.IsKeyword(keyword) && !VB90Tokens.Instance.IsStandardType(keyword);
        }
        public override bool CheckNumber(string number){
            // Only the first token is judged, so text whose first token is numeric returns true
            // even if more tokens follow.
            TokenCollection tokens = this.GetTokenCollection(number);
            // A null or empty token list returns false instead of indexing an empty collection.
            if(tokens == null || tokens.Count == 0)
                return false;
            Token token = tokens[0];
            return VB90Tokens.Instance.IsNumber(token.Type);
        }
        public override bool IsStandardType(string typeName) {
            return VB90Tokens.Instance.IsStandardType(typeName);
        }
        public override LanguageTokensBase Tokens {
            get { return VB80Tokens.Instance; }
        }
        public override string GetTokenCategory(Token token){
            // Categories come from the shared helper, keyed to VS2005.
            return VBTokensHelper.GetTokenCategory(token, VisualStudioVersion.VS2005);
        }
    }
}
namespace RalsaBex.VB80{
    internal class yy_translate {
        /// <summary>
        /// A static entry point that only forwards to CharUtils.Translate.
        /// </summary>
        public static char translate(char c) {
            return CharUtils.Translate(c);
        }
    }
}
