using System.IO;
using DevExpress.SolriNex.StructuralParser;
using RalsaBex.VB90;
using Xunit;

namespace SolriNex.Tests.Languages
{
  public class VBParserTests
  {
    // The file is read from disk into its file node, as the program parses a file.
    static SourceFile Parse(string text)
    {
      string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".vb");
      File.WriteAllText(path, text);
      try
      {
        SourceFile file = new SourceFile(path);
        new VB90Parser().ParseFile(file);
        return file;
      }
      finally
      {
        File.Delete(path);
      }
    }

    // A delegate reads its name after the Sub or Function word that follows Delegate.
    [Fact]
    public void ADelegateReadsItsNameAfterSubOrFunction()
    {
      foreach (string text in new[] { "Public Delegate Sub Changed(ByVal x As Integer)", "Delegate Function Check(ByVal s As String) As Boolean" })
      {
        TokenQueueBase queue = new TokenQueueBase();
        VB90Scanner reader = new VB90Scanner(text, 1, 1);
        for (; !reader.Eof; reader.MoveForward())
          queue.Enqueue(reader.CurrentToken);
        RalsaBex.Basic.DelegateDefinition definition = new RalsaBex.Basic.DelegateDefinition();
        definition.Parse(new ParseData(new VB90Parser(), queue, reader));
        Assert.Equal(text.Contains("Sub") ? "Changed" : "Check", definition.Name);
      }
    }

    static RalsaBex.Basic.Method ParseMethod(string text)
    {
      TokenQueueBase queue = new TokenQueueBase();
      VB90Scanner reader = new VB90Scanner(text, 1, 1);
      for (; !reader.Eof; reader.MoveForward())
        queue.Enqueue(reader.CurrentToken);
      RalsaBex.Basic.Method method = new RalsaBex.Basic.Method();
      method.Parse(new ParseData(new VB90Parser(), queue, reader));
      return method;
    }

    // A Widening conversion operator is implicit (op_Implicit), a Narrowing one explicit (op_Explicit).
    [Theory]
    [InlineData("Widening Operator CType(ByVal x As Integer) As C", "op_Implicit")]
    [InlineData("Narrowing Operator CType(ByVal x As C) As Integer", "op_Explicit")]
    public void AConversionOperatorIsNamedByItsKind(string text, string name)
    {
      Assert.Equal(name, ParseMethod(text).Name);
    }

    // MustInherit after MustOverride, or NotInheritable after NotOverridable, is read past like any
    // other modifier, up to the declaration's keyword.
    [Theory]
    [InlineData("MustOverride MustInherit Function F()", Tokens.Function)]
    [InlineData("NotOverridable NotInheritable Sub S()", Tokens.Sub)]
    public void AModifierWhoseFlagIsSetAlreadyIsReadPast(string text, int keyword)
    {
      TokenQueueBase queue = new TokenQueueBase();
      for (VB90Scanner reader = new VB90Scanner(text, 1, 1); !reader.Eof; reader.MoveForward())
        queue.Enqueue(reader.CurrentToken);
      RalsaBex.VBSpecifiersHelper.ParseSpecifiers(queue, new RalsaBex.Basic.Method());
      Assert.Equal(keyword, queue.CurrentToken.Type);
    }

    const string Shapes =
      "Namespace Shapes\r\n" +
      "    Public Class Circle\r\n" +
      "        Private _radius As Double\r\n" +
      "\r\n" +
      "        Public Function Area() As Double\r\n" +
      "            If _radius > 0 Then\r\n" +
      "                Return Math.PI * _radius * _radius\r\n" +
      "            Else\r\n" +
      "                Return 0\r\n" +
      "            End If\r\n" +
      "        End Function\r\n" +
      "    End Class\r\n" +
      "End Namespace\r\n";

    // A class holds its members, a method its statements; each element's range runs from its first
    // word to its last, a block's header is its start and its End statement its end.
    [Fact]
    public void FindsClassesMethodsStatementsAndExpressionsAtTheirRanges()
    {
      SourceFile file = Parse(Shapes);
      Namespace space = (Namespace)file.Nodes[0];
      Assert.Equal(new SourceRange(1, 1, 13, 14), space.Range);

      Class circle = (Class)space.Nodes[0];
      Assert.Equal("Circle", circle.Name);
      Assert.Equal(new SourceRange(2, 5, 12, 14), circle.Range);
      Assert.Equal(new SourceRange(2, 18, 2, 24), circle.NameRange);
      Assert.Equal(MemberVisibility.Public, circle.Visibility);

      Variable radius = (Variable)circle.Nodes[0];
      Assert.Equal("_radius", radius.Name);
      Assert.Equal("Double", radius.MemberTypeReference.Name);
      Assert.Equal(new SourceRange(3, 9, 3, 34), radius.Range);

      Method area = (Method)circle.Nodes[1];
      Assert.Equal("Area", area.Name);
      Assert.Equal(new SourceRange(5, 9, 11, 21), area.Range);
      Assert.Equal(new SourceRange(11, 9, 11, 21), area.BlockEnd);

      If condition = (If)area.Nodes[0];
      Assert.Equal(new SourceRange(6, 13, 7, 51), condition.Range);
      RelationalOperation test = (RelationalOperation)condition.Condition;
      Assert.Equal(RelationalOperator.GreaterThan, test.RelationalOperator);
      Assert.Equal(new SourceRange(6, 16, 6, 27), test.Range);

      Return result = (Return)condition.Nodes[0];
      BinaryOperatorExpression product = (BinaryOperatorExpression)result.Expression;
      Assert.Equal(new SourceRange(7, 24, 7, 51), product.Range);
      Assert.Equal(BinaryOperatorType.Multiply, product.BinaryOperator);
      Assert.Equal("PI", product.LeftSide is BinaryOperatorExpression ? ((BinaryOperatorExpression)product.LeftSide).LeftSide.Name : null);

      Else otherwise = (Else)area.Nodes[1];
      Assert.Equal(new SourceRange(8, 13, 10, 19), otherwise.Range);
      Assert.Equal("0", ((Return)otherwise.Nodes[0]).Expression.Name);
    }

    // The program parses an open .vb file with the parser the Visual Basic plug-in hands the core:
    // the elements are the plug-in's own, at their places in the text.
    [Fact]
    public void TheProgramParsesAFileThroughTheVisualBasicPlugIn()
    {
      SolriNex.Tests.Core.HostSession.Run("Shapes.vb", Shapes, CheckShapes);
    }
    static void CheckShapes()
    {
      SourceFile file = DevExpress.SolriNex.Core.SolriNex.Source.ActiveSourceFile;
      Class circle = (Class)((LanguageElement)file.Nodes[0]).Nodes[0];
      RalsaBex.Basic.Method area = (RalsaBex.Basic.Method)circle.Nodes[1];
      Assert.Equal(new SourceRange(5, 9, 11, 21), area.Range);
      RalsaBex.Basic.If condition = (RalsaBex.Basic.If)area.Nodes[0];
      Assert.Equal(new SourceRange(6, 13, 7, 51), condition.Range);
      Assert.IsType<RalsaBex.Basic.Return>(condition.Nodes[0]);
    }

    // "a(1)" indexes a local array and calls a method otherwise; "Next j, i" closes both loops; a
    // one-line If holds the statements of its line; a branch of #If that does not hold is left out.
    [Fact]
    public void ReadsTheStatementsByVisualBasicsRules()
    {
      SourceFile file = Parse(
        "Module M\r\n" +
        "    Sub Run()\r\n" +
        "        Dim a(3) As Integer\r\n" +
        "        a(1) = 2\r\n" +
        "        Show(1)\r\n" +
        "        For i = 0 To 3\r\n" +
        "            For j = 0 To 3\r\n" +
        "        Next j, i\r\n" +
        "        If a(1) = 2 Then Show(2) : Show(3) Else Show(4)\r\n" +
        "#If DEBUG Then\r\n" +
        "        Show(5)\r\n" +
        "#End If\r\n" +
        "    End Sub\r\n" +
        "End Module\r\n");
      Method run = (Method)((LanguageElement)file.Nodes[0]).Nodes[0];
      Assert.Equal(6, run.NodeCount);

      Assignment assignment = (Assignment)run.Nodes[1];
      Assert.IsType<IndexerExpression>(assignment.LeftSide);
      MethodCall show = (MethodCall)run.Nodes[2];
      Assert.Equal("Show", show.Name);

      For outer = (For)run.Nodes[3];
      For inner = (For)outer.Nodes[0];
      Assert.Equal(new SourceRange(6, 9, 8, 18), outer.Range);
      Assert.Equal(new SourceRange(7, 13, 8, 18), inner.Range);

      If oneLine = (If)run.Nodes[4];
      Assert.True(oneLine.IsOneLine);
      Assert.Equal(2, oneLine.NodeCount);
      Assert.Equal(new SourceRange(9, 44, 9, 56), ((LanguageElement)run.Nodes[5]).Range);
    }
  }
}
