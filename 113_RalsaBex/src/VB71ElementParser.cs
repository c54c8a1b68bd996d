/*
 * Adapts the shared VB element parser to one language version: keyword checks go to the VB71Tokens
 * table, and generic modifiers and new-type-parameter constraints are never parsed, so both come
 * back null.
 */
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex
{
   public class VB71ElementParser : VBElementParserBase
   {
      public VB71ElementParser(ParserBase parser)
         : base(parser)
      {
      }

      #region Protected members
      public override VBTokensBase VBTokens
      {
         get { return VB71Tokens.Instance; }
      }
      public override bool IsKeyword(string value)
      {
         return VB71Tokens.Instance.IsKeyword(value);
      }
      public override GenericModifier ParseGenericModifier(ParseData data)
      {
         return null;
      }
      protected override NewTypeParameterConstraint CreateNewTypeParameterConstraint(TokenQueueBase queue)
      {
         return null;
      }
      #endregion
   }
}
