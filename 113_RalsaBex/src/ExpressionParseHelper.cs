/*
 * Parses the list of expressions that follows a given start token in a ParseData queue and returns
 * them as a collection.
 */
using System.Collections.Generic;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex
{
  public sealed class ExpressionParseHelper
  {
    private ExpressionParseHelper()
    {
    }
    /// <summary>
    /// Returns null when data or its parser is missing or the current token is not startToken.
    /// Otherwise it consumes startToken and collects expressions separated by tokens of type 24
    /// until no separator follows or parsing fails.
    /// </summary>
    public static ExpressionCollection ParseExpressionList(ParseData data, int startToken)
    {
      if (data == null || data.Parser == null)
        return null;
      if (!data.CurrentTokenMatches(startToken))
        return null;
      ParserBase parser = data.Parser;
      data.Dequeue();
      ExpressionCollection result = new ExpressionCollection();
      bool done = false;
      Token lastStartToken = data.CurrentToken;
      while (!done)
      {
        Expression argument = parser.ParseExpression(data.Queue);
        if (argument == null)
          break;
        result.Add(argument);
        if (!data.CurrentTokenMatches(24))
          done = true;
        else
          data.Dequeue();
        Token currentStartToken = data.CurrentToken;
        // If a pass leaves the current token unchanged, nothing was consumed, so the loop stops
        // instead of repeating forever.
        if (lastStartToken == currentStartToken)
          break;
        lastStartToken = currentStartToken;
      }
      return result;
    }
  }
}
