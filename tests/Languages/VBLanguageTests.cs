using Code_Creation;
using Code_Deletions;
using Code_Inversion;
using DevExpress.SolriNex.StructuralParser;
using RalsaBex;
using RalsaBex.VB90;
using SolriNex.Tests.Core;
using Xunit;
using static SolriNex.Tests.Refactorings.CodeProviderJobs;

namespace SolriNex.Tests.Languages
{
  public class VBLanguageTests
  {
    // A member's clause names the interface with its own type parameters, then the member, after a
    // comma when the member implements another already; the type's clause stands on a line of its own.
    [Fact]
    public void WritesImplementsClausesInVisualBasic()
    {
      SourceFile file = (SourceFile)new VB90Parser().ParseString(
        "Public Interface IShape(Of T)\r\n" +
        "    Sub Draw()\r\n" +
        "End Interface\r\n");
      Interface shape = (Interface)file.Nodes[0];
      Member draw = (Member)shape.Nodes[0];
      VB90LanguageExtension language = new VB90LanguageExtension();
      Assert.Equal(" Implements IShape(Of T).Draw", language.GenerateImplementsCode(shape, draw, true));
      Assert.Equal(", IShape(Of T).Draw", language.GenerateImplementsCode(shape, draw, false));
      Assert.Equal("\r\nImplements IShape(Of T)", language.GenerateImplementsCode(shape, null, true));
    }

    // Each version reserves its own words: "Using" is a name in Visual Basic 7.1; type keywords
    // are standard types, not keywords; 7.1 has no keyword for System.UInt32; an operation on a Byte
    // and a signed operand has the wider of the signed one and Int16.
    [Fact]
    public void AnswersForTheVersionOfVisualBasic()
    {
      VB71LanguageExtension vb71 = new VB71LanguageExtension();
      VB80LanguageExtension vb80 = new VB80LanguageExtension();
      Assert.False(vb71.CheckKeyword("Using"));
      Assert.True(vb80.CheckKeyword("using"));
      Assert.False(vb80.CheckKeyword("Integer"));
      Assert.True(vb80.IsStandardType("Integer"));
      Assert.True(vb80.CheckNumber("12"));
      Assert.False(vb80.CheckNumber("x12"));
      Assert.Equal("UInteger", vb80.GetSimpleTypeName("System.UInt32"));
      Assert.Equal("System.UInt32", vb71.GetSimpleTypeName("System.UInt32"));
      Assert.Equal("Keyword", vb71.GetTokenCategory(vb71.GetTokenCollection("Dim")[0]));
      Assert.Equal(PrimitiveType.Int64, vb71.GetBinaryOperatorType(PrimitiveType.Byte, PrimitiveType.Int64));
      Assert.Equal(PrimitiveType.Int16, vb71.GetBinaryOperatorType(PrimitiveType.SByte, PrimitiveType.Byte));
    }

    // The generator writes each element as Visual Basic reads it: what the parser reads from a file (types,
    // members with their clauses, every statement with its block) comes back as the file's text.
    [Fact]
    public void WritesWhatTheParserReads()
    {
      string code = "Imports System.Text\r\nNamespace N\r\n\t''' <summary>The class</summary>\r\n\t<Serializable()> _\r\n\tPublic MustInherit Class A\r\n\t\tInherits Base\r\n\t\tImplements IFoo\r\n"
        + "\t\tPrivate f As Integer\r\n\t\tPublic Shared ReadOnly g As String = \"x\"\r\n\t\tPublic Event Changed As EventHandler\r\n\t\tPublic Delegate Function D(ByVal x As Integer) As Boolean\r\n"
        + "\t\tPublic Sub New(ByVal x As Integer)\r\n\t\t\tMyBase.New(x)\r\n\t\tEnd Sub\r\n\t\tShared Sub New()\r\n\t\tEnd Sub\r\n\t\tPublic ReadOnly Property Name() As String\r\n\t\t\tGet\r\n\t\t\t\tReturn \"x\"\r\n\t\t\tEnd Get\r\n\t\tEnd Property\r\n"
        + "\t\tPublic MustOverride Sub Abs()\r\n\t\tPrivate Sub OnClick(ByVal sender As Object, ByVal e As EventArgs) Handles b.Click Implements IFoo.Click\r\n\t\tEnd Sub\r\n"
        + "\t\tPublic Function G(ByVal x As Integer, ByRef y As String, Optional ByVal z As Integer = 2) As Integer\r\n\t\t\tDim o As New StringBuilder()\r\n\t\t\tStatic s As Integer\r\n"
        + "\t\t\tIf x > 0 AndAlso Not (y Is Nothing) Then\r\n\t\t\t\tReturn 1\r\n\t\t\tElseIf x < -1 Then\r\n\t\t\t\tf -= 1\r\n\t\t\tElse\r\n\t\t\t\tThrow New Exception(\"x\")\r\n\t\t\tEnd If\r\n"
        + "\t\t\tFor i As Integer = 0 To 9 Step 2\r\n\t\t\t\tContinue For\r\n\t\t\tNext\r\n\t\t\tFor Each c As Char In y\r\n\t\t\t\tExit For\r\n\t\t\tNext\r\n"
        + "\t\t\tWhile f > 0\r\n\t\t\t\tf = f \\ 2\r\n\t\t\tEnd While\r\n\t\t\tDo\r\n\t\t\t\tf = f - 1\r\n\t\t\tLoop Until f = 0\r\n"
        + "\t\t\tSelect Case x\r\n\t\t\t\tCase 1, 3 To 5, Is > 7\r\n\t\t\t\t\tf = 1\r\n\t\t\t\tCase Else\r\n\t\t\t\t\tf = 4\r\n\t\t\tEnd Select\r\n"
        + "\t\t\tTry\r\n\t\t\t\to.Append(y(1))\r\n\t\t\tCatch ex As Exception When x > 1\r\n\t\t\t\tf = 0\r\n\t\t\tFinally\r\n\t\t\t\tf = 2\r\n\t\t\tEnd Try\r\n"
        + "\t\t\tUsing r As New StringBuilder()\r\n\t\t\t\tSyncLock Me\r\n\t\t\t\t\tWith r\r\n\t\t\t\t\t\t.Append(CType(x, Long))\r\n\t\t\t\t\tEnd With\r\n\t\t\t\tEnd SyncLock\r\n\t\t\tEnd Using\r\n"
        + "\t\t\tReturn If(x > 1, x, y.Length) Mod 3\r\n\t\tEnd Function\r\n\tEnd Class\r\n"
        + "\tPublic Structure S\r\n\t\tImplements IFoo\r\n\tEnd Structure\r\n\tFriend Module M\r\n\t\tPublic Sub Main()\r\n\t\tEnd Sub\r\n\tEnd Module\r\n"
        + "\tPublic Interface IFoo\r\n\t\tInherits IBar\r\n\t\tSub Go(ByVal x As Integer)\r\n\tEnd Interface\r\n\tPublic Enum E As Byte\r\n\t\tA\r\n\t\tB = 3\r\n\tEnd Enum\r\nEnd Namespace\r\n";
      SourceFile file = (SourceFile)new VB90Parser().ParseString(code);
      Assert.Equal(code.Replace("<Serializable()>", "<Serializable>"), new VB90CodeGen().GenerateCode(file));
    }

    // The code providers write Visual Basic, each block indented by the host's format: Add Else Statement gives
    // the If an Else, Reverse For Loop counts down, Remove Setter leaves a ReadOnly property, Add XML Comments
    // documents the function, Declare Local dims the variable, Declare Class writes the class, Convert to
    // Function makes the Sub a Function with its As clause and Convert to Procedure the Function a Sub.
    [Fact]
    public void CodeProvidersWriteVisualBasic()
    {
      HostSession.Run("Providers.vb", "Public Class A\r\n\tPrivate f As Integer\r\n\tPublic Property Name() As String\r\n\t\tGet\r\n\t\t\tReturn \"x\"\r\n\t\tEnd Get\r\n\t\tSet(ByVal value As String)\r\n\t\t\tf = 1\r\n\t\tEnd Set\r\n\tEnd Property\r\n"
        + "\tPublic Function G(ByVal x As Integer) As Integer\r\n\t\tIf x > 0 Then\r\n\t\t\tReturn 1\r\n\t\tEnd If\r\n\t\tFor i As Integer = 0 To 9\r\n\t\t\tf += i\r\n\t\tNext\r\n\t\ttotal = 5\r\n\t\tDim w As Widget = New Widget()\r\n\t\tReturn 0\r\n\tEnd Function\r\n"
        + "\tPublic Sub Title(ByVal s As String)\r\n\t\tDim t As String = s.Trim()\r\n\t\tReturn t\r\n\tEnd Sub\r\n\tPublic Function Count() As Integer\r\n\t\tf = 2\r\n\t\tReturn f\r\n\tEnd Function\r\nEnd Class\r\n", WriteEach);
    }
    static void WriteEach()
    {
      With(delegate
      {
        Apply("Add Else Statement", "If x > 0", 1, "Ifx>0ThenReturn1ElseEndIf");
        Apply("Reverse For Loop", "For i", 1, "ForiAsInteger=9To0Step-1f+=iNext");
        Apply("Remove Setter", "Property Name", 10, "PublicReadOnlyPropertyName()AsStringGetReturn\"x\"EndGetEndProperty");
        Apply("Add XML Comments", "Function G", 9, "'''<summary>''''''</summary>'''<paramname=\"x\"/>'''<returns/>PublicFunctionG(");
        Apply("Declare Local", "total", 1, "DimtotalAsInteger=5");
        Apply("Declare Class", "New Widget", 5, "PublicClassWidgetPublicSubNew()EndSubEndClass");
        Apply("Convert to Function", "Return t", 1, "PublicFunctionTitle(ByValsAsString)AsStringDimtAsString=s.Trim()ReturntEndFunction");
        Apply("Convert to Procedure", "Function Count", 10, "PublicSubCount()f=2EndSub");
        Assert.Equal("Public Class Widget\n\tPublic Sub New()\n\n\tEnd Sub\nEnd Class\nPublic Class A\n\tPrivate f As Integer\n\tPublic ReadOnly Property Name() As String\n"
          + "\t\tGet\n\t\t\tReturn \"x\"\n\t\tEnd Get\n\tEnd Property\n\t'''<summary>\n\t'''\n\t'''</summary>\n\t'''<param name=\"x\" />\n"
          + "\t'''<returns />\n\tPublic Function G(ByVal x As Integer) As Integer\n\t\tIf x > 0 Then\n\t\t\tReturn 1\n\t\tElse\n\n\t\tEnd If\n\t\tFor i As Integer = 9 To 0 Step -1\n"
          + "\t\t\tf += i\n\t\tNext\n\t\tDim total As Integer = 5\n\t\tDim w As Widget = New Widget()\n\t\tReturn 0\n\tEnd Function\n\tPublic Function Title(ByVal s As String) As String\n\t\tDim t As String = s.Trim()\n"
          + "\t\tReturn t\n\tEnd Function\n\tPublic Sub Count()\n\t\tf = 2\n\tEnd Sub\nEnd Class\n",
          System.Text.RegularExpressions.Regex.Replace(HostSession.Document.Buffer.Text, "«[^»]*»|\r", ""));
      }, new AddElseStatementPlugIn(), new ReverseForLoopPlugIn(), new RemoveSetterPlugIn(), new AddXmlCommentsPlugIn(), new ConvertToFunctionPlugIn());
    }

    // The refactorings write Visual Basic, indented by block: Reverse Conditional inverts the If's condition and
    // swaps its branches (the statements of each, not its head and End lines), Split Initialization from
    // Declaration dims the variable and assigns it on the next line.
    [Fact]
    public void RefactoringsWriteVisualBasic()
    {
      HostSession.Run("Refactorings.vb", "Public Class R\r\n\tPrivate f As Integer\r\n\tSub M(ByVal up As Integer)\r\n\t\tIf up > 0 Then\r\n\t\t\tf = 1\r\n\t\t\tM(up - 1)\r\n\t\tElse\r\n\t\t\tf = 2\r\n\t\tEnd If\r\n"
        + "\t\tDim sum As Integer = up + f\r\n\tEnd Sub\r\nEnd Class\r\n", Refactor);
    }
    static void Refactor()
    {
      foreach (string[] job in new[] { new[] { "If up", "Reverse Conditional" }, new[] { "sum", "Split Initialization from Declaration" } })
      {
        HostSession.CaretAt(job[0], 1);
        DevExpress.SolriNex.Core.RefactoringProviderBase provider = DevExpress.SolriNex.Core.SolriNex.Refactoring.Get(job[1]);
        Assert.Contains(provider, DevExpress.SolriNex.Core.SolriNex.Refactoring.AvailableRefactorings);
        provider.Execute();
      }
      Assert.Equal("Public Class R\n\tPrivate f As Integer\n\tSub M(ByVal up As Integer)\n\t\tIf up <= 0 Then\n\t\t\tf = 2\n\t\tElse\n\t\t\tf = 1\n\t\t\tM(up - 1)\n\t\tEnd If\n"
        + "\t\tDim sum As Integer\n\t\tsum = up + f\n\tEnd Sub\nEnd Class\n", System.Text.RegularExpressions.Regex.Replace(HostSession.Document.Buffer.Text, "«[^»]*»|\r", ""));
    }
  }
}
