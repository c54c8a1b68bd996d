/*
 * Supplies Basic-specific subclasses of the structural parser's elements, each with a Parse
 * override that consumes tokens from the shared ParseData queue and a Clone override that builds a
 * blank instance and fills it through CloneDataFrom. The two conditional directives append token
 * text to their Expression until a token of type 1082 and then add themselves to the parser
 * context. The region directive instead becomes the parser's RegionContext. Imports parses one
 * clause, records it in the parent SourceFile's alias or using lists, and then parses each further
 * clause as a sibling Imports node.
 */
using System;
using System.Collections.Generic;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Basic
{
  #region XmlDocComment
  public class XMLDocComment : XmlDocComment
  {
    public XMLDocComment()
    {
    }
    /// <summary>
    /// Splits the stored text into lines and maps each to a SourceLine that starts after the
    /// three-character marker. Returns an empty collection when no string service exists or
    /// splitting yields null.
    /// </summary>
    public override SourceLineCollection SplitDocComment()
    {
      SourceLineCollection result = new SourceLineCollection();
      if (!ParserServices.HasStringService)
        return result;
      IStringService stringService = ParserServices.StringService;
      string[] lines = stringService.SplitLines(_Name);
      if (lines == null)
        return result;
      for (int i = 0; i < lines.Length; i++)
      {
        string lineString = lines[i];
        // The substring runs to the end of workString, so every SourceLine text ends with "\r\n".
        string workString = lineString + "\r\n";
        // Only the first apostrophe counts. With none, commentPos is -1 and startPosition becomes
        // 2, so the text then starts two characters into the line.
        int commentPos = workString.IndexOf("'");
        const int commentLength = 3;
        // Line numbers count up from the element's StartLine, one per split line.
        int startLine = this.StartLine + i;
        int startPosition = commentPos + commentLength;
        // Skips the three-character ''' marker. For "''' <summary>", commentPos is 0 and the text
        // starts at 3. The first line adds the element's StartOffset (5 gives column 8), and later
        // lines add 1 (column 4).
        int columnOffset = startPosition;
        if (i == 0)
          columnOffset = columnOffset + this.StartOffset;
        else
          columnOffset++;

        SourceLine result2 = new SourceLine(startLine, columnOffset, workString.Substring(startPosition));
        result.Add(result2);
      }
      return result;
    }
    public override BaseElement Clone(ElementCloneOptions options)
    {
      XMLDocComment result = new XMLDocComment();
      // CloneDataFrom copies this element's data into the blank instance; every Clone override
      // here follows this pattern.
      result.CloneDataFrom(this, options);
      return result;
    }
  }
  #endregion
  #region ElseIfDirective
  public class ElseIfDirective : ElifDirective
  {
    public ElseIfDirective()
    {
    }
    /// <summary>
    /// Unlike IfDirective.Parse, this first calls GotoParentContext, so the later AddToContext runs
    /// after that context change.
    /// </summary>
    public override void Parse(ParseData data)
    {
      base.GotoParentContext(data);
      // Drops the directive's leading token before the expression tokens are read.
      data.Dequeue();
      while (data.TokenCount > 0)
      {
        Token currentToken = data.Dequeue();
        // A token of type 1082 ends the expression and is consumed. If the queue empties first,
        // SetEndPosition is never called.
        if (currentToken.Type == 1082)
        {
          base.SetEndPosition(data);
          break;
        }
        // Escaped values are joined as they are, with nothing inserted between them.
        base.Expression = base.Expression + currentToken.EscapedValue;
      }
      base.AddToContext(data, this);
    }
    public override BaseElement Clone(ElementCloneOptions options)
    {
      ElseIfDirective result = new ElseIfDirective();
      result.CloneDataFrom(this, options);
      return result;
    }

    public override LanguageElementType ElementType
    {
      get { return LanguageElementType.ElseIfDirective; }
    }
  }
  #endregion
  #region IfDirective
  public class IfDirective : DevExpress.SolriNex.StructuralParser.IfDirective
  {
    public IfDirective()
    {
    }
    /// <summary>
    /// Uses the same token loop as ElseIfDirective.Parse but adds itself to the current context
    /// without moving to the parent first.
    /// </summary>
    public override void Parse(ParseData data)
    {
      data.Dequeue();
      while (data.TokenCount > 0)
      {
        Token currentToken = data.Dequeue();
        if (currentToken.Type == 1082)
        {
          base.SetEndPosition(data);
          break;
        }
        base.Expression = base.Expression + currentToken.EscapedValue;
      }
      base.AddToContext(data, this);
    }
    public override BaseElement Clone(ElementCloneOptions options)
    {
      IfDirective result = new IfDirective();
      result.CloneDataFrom(this, options);
      return result;
    }

    public override LanguageElementType ElementType
    {
      get { return LanguageElementType.IfDirective; }
    }
  }
  #endregion
  #region RegionDirective
  public class RegionDirective : DevExpress.SolriNex.StructuralParser.RegionDirective
  {
    public RegionDirective()
    {
    }
    public RegionDirective(string name)
    {
      this._Name = name;
    }
    /// <summary>
    /// Discards the first token and takes the next as the region name. It strips the name's first
    /// and last characters, so "\"Setup\"" (7 characters) becomes Setup through Substring(1, 5).
    /// </summary>
    public override void Parse(ParseData data)
    {
      Token token = data.Dequeue();
      if (data.TokenCount > 0)
      {
        token = data.Dequeue();
        _Name = token.EscapedValue;
        // Names shorter than two characters are kept unchanged; a two-character name becomes
        // empty.
        if (_Name.Length >= 2)
          _Name = _Name.Substring(1, _Name.Length - 2);
        SetStartTokenLength(token.Column);
      }
      // Nests this region under any region already open.
      if (data.Parser.RegionContext != null)
        data.Parser.RegionContext.AddNode(this);
      // Set last, so later regions nest under this one; nothing in this method restores the
      // previous context.
      data.Parser.RegionContext = this;
    }
    public override BaseElement Clone(ElementCloneOptions options)
    {
      RegionDirective result = new RegionDirective();
      result.CloneDataFrom(this, options);
      return result;
    }
  }
  #endregion
  #region SourceFile
  public class SourceFile : DevExpress.SolriNex.StructuralParser.SourceFile
  {
    /// <summary>
    /// Parameterless constructor used only by Clone.
    /// </summary>
    protected SourceFile()
    {

    }

    public SourceFile(string fileName)
      : base(fileName)
    {
    }
    public override BaseElement Clone(ElementCloneOptions options)
    {
      SourceFile result = new SourceFile();
      result.CloneDataFrom(this, options);
      return result;
    }
    public override int GetImageIndex()
    {
      // Every Basic source file reports the same fixed image index.
      return 74;
    }
  }
  #endregion

  #region Imports
  public class Imports : NamespaceReference
  {
    public Imports()
    {
    }
    public Imports(string name, SourceRange range)
    {
      this._Name = name;
      base.SetRange(range);
    }
    /// <summary>
    /// Consumes an optional leading token of type 108, reads the name, and parses it into a detail
    /// expression. When a token of type 42 follows, the name read so far becomes the alias and the
    /// target is parsed. Returns the target expression only in that alias case and null otherwise.
    /// </summary>
    private Expression ParseImportsClause(ParseData data)
    {
      if (data.CurrentTokenType == 108)
      {
        Token dimToken = data.Dequeue();
        base.SetStart(dimToken);
      }
      Token nameToken = data.CurrentToken;
      SourceRange nameRange;
      ReadNameAndRange(data, out _Name, out nameRange);
      this.NameRange = nameRange;
      Expression result = null;
      if (_Name != null && _Name.Length > 0)
      {
        // The name text is re-parsed from the name token's line and column, so the detail
        // expression carries source positions.
        ISourceReader reader = new SourceStringReader(_Name, nameToken.Line, nameToken.Column);
        Expression result2 = data.Parser.ExpressionParser.Parse(reader);
        if (result2 != null)
          AddDetailNode(result2);
      }
      if (data.TokenCount > 0 && data.CurrentTokenType == 42)
      {
        data.Dequeue();
        AliasName = _Name;
        AliasNameRange = this.NameRange;
        // Because of the 'as' cast, a target that is not an ElementReferenceExpression leaves
        // result null and _Name holding the alias text, while IsAlias is still set.
        Expression exp = data.Parser.ParseExpression(data.Queue) as ElementReferenceExpression;
        if (exp != null)
        {
          result = exp;
          AddDetailNode(exp);
          SetEnd(exp.Range);
          _Name = exp.ToString();
          NameRange = exp.Range;
        }
        this.IsAlias = true;
      }
      // Extends the range to the last consumed token whether or not an alias was read.
      if (data.LastDequeuedToken != null)
        SetEnd(data.LastDequeuedToken.Range.End);
      return result;
    }
    /// <summary>
    /// Acts only when the parent document is this namespace's SourceFile. An alias always goes into
    /// AliasList and goes into AliasHash as a cloned expression only the first time that alias name
    /// appears. A plain name goes into UsingList keyed by itself, and duplicates are skipped.
    /// </summary>
    private void AddToUsingList(ParseData data, Expression expression)
    {
      VisualStudioDocument parent = data.Parser.Context.GetParentDocument();
      if (parent is SourceFile)
      {
        SourceFile sFile = (SourceFile)parent;
        if (this.AliasName != null)
        {
          sFile.AliasList.Add(AliasName, _Name);
          if (expression != null)
          {
            Expression cloneExpression = expression.Clone() as Expression;
            if (!sFile.AliasHash.ContainsKey(AliasName))
            {
              sFile.AliasHash.Add(AliasName, cloneExpression);
            }
          }
        }
        else if (sFile.UsingList.IndexOfKey(_Name) < 0)
          sFile.UsingList.Add(_Name, _Name);
      }
    }
    /// <summary>
    /// Skips one token of type 24 between clauses. If a token of type 108 comes next, it creates a
    /// new Imports node, adds it to the context, and then calls its Parse, which recurses for each
    /// further clause.
    /// </summary>
    private void ParseRemainderImportsClauses(ParseData data)
    {
      if (data.TokenCount > 0)
      {
        Token currentToken = data.CurrentToken;
        if (currentToken.Type == 24)
          data.Dequeue();

        if (data.TokenCount == 0)
          return;
        if (data.CurrentTokenType != 108)
          return;
        Imports importsStatement = new Imports();
        importsStatement.Initialize(data);
        data.Parser.Context.AddNode(importsStatement);
        importsStatement.Parse(data);
      }
    }
    #region ILanguageElementCloneable Members
    public override BaseElement Clone(ElementCloneOptions options)
    {
      Imports result = new Imports();
      result.CloneDataFrom(this, options);
      return result;
    }
    #endregion
    #region ILanguageElement2 Members
    /// <summary>
    /// Order matters: AddToUsingList reads the _Name and AliasName that ParseImportsClause sets,
    /// and later clauses are parsed only after this one is recorded.
    /// </summary>
    public override void Parse(ParseData data)
    {
      Expression expression = ParseImportsClause(data);
      AddToUsingList(data, expression);
      ParseRemainderImportsClauses(data);
    }
    #endregion
    #region Object Members
    public override string ToString()
    {
      // An alias renders as "Imports X = Y"; a plain import renders as just its name.
      if (IsAlias)
        return "Imports " + AliasName + " = " + _Name;
      return _Name;
    }
    #endregion
  }
  #endregion
  #region Module
  public class Module : DevExpress.SolriNex.StructuralParser.Module
  {
    public Module()
    {
    }
    public Module(string name, SourceRange nameRange, LanguageElementCollection block, SourceRange range)
      : base(name, nameRange, block, range)
    {
    }
    /// <summary>
    /// Reads attributes and access specifiers, skips up to ModuleToken, then takes the current
    /// token's escaped value and range as the name. It dequeues that token and passes the rest to
    /// the base Parse.
    /// </summary>
    public override void Parse(ParseData data)
    {
      ReadAttributes(data);
      ReadAccessSpecifiers(data);
      data.SkipUpTo(ModuleToken, true);
      this._Name = data.TokenEscapedValue;
      this._NameRange = data.TokenRange;
      data.Dequeue();
      base.Parse(data);
    }
    public override BaseElement Clone(ElementCloneOptions options)
    {
      Module result = new Module();
      result.CloneDataFrom(this, options);
      return result;
    }
  }
  #endregion
}
