/*
 * Parses a method call statement. Parse(data) skips an optional leading token of type 1011, reads
 * the name and calls the three-argument Parse, which reads an optional argument list bounded by
 * tokens of type 73 and 74 and records its range. A MethodReferenceExpression built from the name
 * then becomes the call's qualifier, and the end is moved to the last consumed token.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Basic
{ 
  public class MethodCall : DevExpress.SolriNex.StructuralParser.MethodCall
  {
    public MethodCall() : base() {}
    /// <summary>
    /// A methodName that is a LanguageElement becomes a child node, and the arguments are both set
    /// and added as detail nodes.
    /// </summary>
    public MethodCall(string name, object methodName, SourceRange nameRange, ExpressionCollection arguments, SourceRange range)
		{
			_Name = name;
			_NameRange = nameRange;
			SetArguments(arguments);
			LanguageElement elem = methodName as LanguageElement;
			if (elem != null)
				AddNode(elem);

			AddDetailNodes(arguments);
			SetRange(range);
		}

    // For method call statement
    public override void Parse(ParseData data, string name, SourceRange range)
    {
      base.Parse(data, name, range);
      // Without a token of type 73 after the name, the call has no argument list and keeps the
      // range set by the base Parse.
      if (!data.CurrentTokenMatches(73))
        return;
      Token openParens = data.Dequeue();

      // Arguments are read only when the next token is not of type 74, so an empty list leaves the
      // arguments unchanged.
      if (!data.CurrentTokenMatches(74))
      {
        SetArguments(data.Parser.ElementParser.ReadArguments(data, this));
      }

      Token closeParens = data.CurrentToken;
      // Running out of tokens before the closing token throws a ParserException.
      if (closeParens == null)
        throw new ParserException(") expected.");

      //Read range
      SetEnd(closeParens.Line, closeParens.EndColumn);

      Token closeParentheses = data.Dequeue();
      SetParensRange(openParens, closeParentheses);
    }

    
    public override void Parse(ParseData data)
    {
      if (data.CurrentTokenType == 1011)
      {
        data.Dequeue();
      }
      this.ReadNameAndRange(data, out _Name, out _NameRange);
      Parse(data, _Name, this.NameRange);

      // The qualifier covers only the name range, not the arguments.
      MethodReferenceExpression methodRef = new MethodReferenceExpression(null, _Name, _NameRange);
      methodRef.SetRange(_NameRange);
      AddNode(methodRef);
      Qualifier = methodRef;
   
      // The end is reset to the last consumed token, which also covers calls that had no argument
      // list.
      Token lastDequeuedToken = data.LastDequeuedToken;
      if(lastDequeuedToken!=null)
        SetEnd(lastDequeuedToken.Range.End);
    }

    public override BaseElement Clone(ElementCloneOptions options)
    {
      MethodCall result = new MethodCall();
      result.CloneDataFrom(this, options);
      return result;
    }
  }	
}
