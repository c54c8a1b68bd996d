/*
 * Checks that the code issue providers report each issue at the exact text range of its trigger. A
 * class fixture runs one host session that opens a C# sample and a Visual Basic sample, lets the
 * engine check each in turn, and writes every issue found as a text line to a report file. The
 * fixture reads that file back once, and every test compares against those lines. Expected lines
 * are built from the samples themselves: each trigger is found in its sample, and its «» markers
 * become a 1-based line and column range in the format the session writes. A test passes a table
 * of issue names and triggers, and requires each expected line to appear exactly once, or not at
 * all.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CR_CodeIssueUI;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using File = System.IO.File;

namespace SolriNex.Tests.CodeIssues
{
  /// <summary>
  /// The code issues of 011 (CodeIssueProviders) over one C# sample that holds a trigger for each: one session of the
  /// stand-in checks the sample as the program does, and each [Fact] looks up, in what was found, the issues of a kind.
  /// </summary>
  public class CodeIssueProvidersTests : IClassFixture<CodeIssueProvidersTests.CSharpSession>
  {
    // A member whose maintenance complexity passes the limit of a complex member: 120 nested conditions.
    static readonly string Complex = "    public int Complex(int value)\n    {\n" +
      string.Concat(Enumerable.Range(0, 120).Select(i => "      if (value == " + i + ") { if (value > " + i + ") { value--; } }\n")) +
      "      return value;\n    }";
    /// <summary>
    /// Many triggers below are invalid C#. Each trigger used by the tests must occur exactly once
    /// in this text, or Expected fails its assertion. A new trigger may therefore need surrounding
    /// text to be unique, as in '\n    «IShape»();', which leaves out 'new IShape();'. Expected
    /// positions are computed from this text, so inserting lines moves them without any edit to the
    /// tables.
    /// </summary>
    static readonly string Sample =
      "using System;\n" +
      "using System.Collections.Generic;\n" +
      "using System.IO;\n" +
      "using System.Text;\n" +
      "\n" +
      "namespace Issues\n" +
      "{\n" +
      "  namespace EmptyInner\n" +
      "  {\n" +
      "  }\n" +
      "  public class PlainShape\n" +
      "  {\n" +
      "    public abstract int AbstractInPlain();\n" +
      "    public PlainShape() { }\n" +
      "    ~PlainShape() { }\n" +
      "    public event EventHandler Moved { private add { } remove { } }\n" +
      "  }\n" +
      "  public abstract class Figure\n" +
      "  {\n" +
      "    private abstract void AbstractPrivate();\n" +
      "    public abstract sealed void AbstractSealed();\n" +
      "    public abstract virtual void AbstractVirtual();\n" +
      "    public abstract void AbstractBody() { }\n" +
      "    public abstract int AbstractFine();\n" +
      "    private virtual void VirtualPrivate() { }\n" +
      "    public virtual void VirtualFine() { }\n" +
      "    public virtual void NewBase() { }\n" +
      "    public virtual void SealedBase() { }\n" +
      "    protected virtual void Guarded() { }\n" +
      "    public sealed void SealedNonOverride() { }\n" +
      "    public extern void ExternBody() { }\n" +
      "    public void NoBody();\n" +
      "    public Figure(int sides);\n" +
      "    public Figure Figure;\n" +
      "    public static abstract Figure operator -(Figure f);\n" +
      "    public static Figure operator +(Figure f) { return f; }\n" +
      "    public static Figure operator !(Figure f, Figure g) { return f; }\n" +
      "    public static Figure operator *(Figure f, params Figure[] g) { return f; }\n" +
      "    public static Figure operator ~(Figure f);\n" +
      "    Figure operator /(Figure f, Figure g) { return f; }\n" +
      "    public static int this[int index] { get { return index; } }\n" +
      "    public void Missing() { }\n" +
      "    public DoSomething() { }\n" +
      "    public void Last(params int[] values, int after) { }\n" +
      "    public void Square(params int[,] values) { }\n" +
      "    const static int StaticConst = 1;\n" +
      "    public static delegate void StaticDelegate();\n" +
      "    public void BaseInStatic() { }\n" +
      "    public static void UsesThis() { this.VirtualFine(); }\n" +
      "    public static void UsesBase() { base.ToString(); }\n" +
      "    public void Params() { Func<int, int> f = (params int[] p) => 0; Action a = delegate(params int[] q) { }; }\n" +
      "  }\n" +
      "  public class Derived : Figure\n" +
      "  {\n" +
      "    public override virtual void VirtualFine() { }\n" +
      "    public new override void NewBase() { }\n" +
      "    public sealed override void SealedBase() { }\n" +
      "    private override void Guarded() { }\n" +
      "    public override int AbstractFine() { throw new NotImplementedException(); }\n" +
      "    public void CallsBase() { base.Missing(); }\n" +
      "  }\n" +
      "  public class MoreDerived : Derived\n" +
      "  {\n" +
      "    public override void SealedBase() { }\n" +
      "  }\n" +
      "  public sealed class Closed\n" +
      "  {\n" +
      "    public virtual void VirtualInSealed() { }\n" +
      "    protected int ProtectedInSealed;\n" +
      "    public sealed override string ToString() { return \"\"; }\n" +
      "  }\n" +
      "  public sealed abstract class SealedAbstract\n" +
      "  {\n" +
      "  }\n" +
      "  public struct Point\n" +
      "  {\n" +
      "    public virtual void VirtualInStruct() { }\n" +
      "    protected int ProtectedInStruct;\n" +
      "    public Point() { }\n" +
      "    ~Point() { }\n" +
      "  }\n" +
      "  public struct NotInterface : Closed\n" +
      "  {\n" +
      "  }\n" +
      "  public static abstract class StaticAbstract\n" +
      "  {\n" +
      "  }\n" +
      "  public static sealed class StaticSealed\n" +
      "  {\n" +
      "  }\n" +
      "  public static class Helpers\n" +
      "  {\n" +
      "    public void InstanceInStatic() { }\n" +
      "    protected static void ProtectedInStatic() { }\n" +
      "    static public Helpers() { }\n" +
      "    static Helpers(int value) { }\n" +
      "    public static void ThisParams(this params int[] values) { }\n" +
      "    public static void ThisSecond(int value, this int other) { }\n" +
      "    public static void ExtParams(this int value, params int[] more) { }\n" +
      "    public static unsafe void ExtPointer(this int value, int* pointer) { }\n" +
      "    public static class NestedExtensions\n" +
      "    {\n" +
      "      public static void NestedExt(this int value) { }\n" +
      "    }\n" +
      "  }\n" +
      "  public static class GenericExtensions<T>\n" +
      "  {\n" +
      "    public static void GenericExt(this int value) { }\n" +
      "  }\n" +
      "  public class FromSealed : Closed\n" +
      "  {\n" +
      "  }\n" +
      "  public class FromStatic : Helpers\n" +
      "  {\n" +
      "  }\n" +
      "  public class FromValueType : ValueType\n" +
      "  {\n" +
      "  }\n" +
      "  public class FromEnum : System.Enum\n" +
      "  {\n" +
      "  }\n" +
      "  public class GenericAttribute<T> : Attribute\n" +
      "  {\n" +
      "  }\n" +
      "  public interface IShape\n" +
      "  {\n" +
      "    IShape();\n" +
      "    int Area() { return 0; }\n" +
      "    event EventHandler Changed { add { } remove { } }\n" +
      "    int Size { get; private set; }\n" +
      "  }\n" +
      "  public partial class Halves\n" +
      "  {\n" +
      "    public partial void PartialPublic();\n" +
      "    partial void PartialOut(out int value);\n" +
      "    partial void OnlyOnePart();\n" +
      "  }\n" +
      "  public class NotPartial\n" +
      "  {\n" +
      "    partial void PartialOutsidePartial();\n" +
      "  }\n" +
      "  public partial class OnePartial\n" +
      "  {\n" +
      "  }\n" +
      "  public class Statics\n" +
      "  {\n" +
      "    Helpers[] staticArray;\n" +
      "    Helpers staticVariable;\n" +
      "    public void Create()\n" +
      "    {\n" +
      "      Figure figure = new Figure(3);\n" +
      "      IShape shape = new IShape();\n" +
      "      Helpers helpers = new Helpers();\n" +
      "    }\n" +
      "    public Statics() : this() { }\n" +
      "    public void Yields()\n" +
      "    {\n" +
      "      try { yield return 1; } catch { yield return 2; } finally { yield return 3; }\n" +
      "    }\n" +
      "    public void Leaves()\n" +
      "    {\n" +
      "      for (;;) { try { } finally { break; } }\n" +
      "    }\n" +
      "    public int Returns()\n" +
      "    {\n" +
      "      try { return 0; } finally { return 1; }\n" +
      "    }\n" +
      "    public void Catches()\n" +
      "    {\n" +
      "      try { } catch { }\n" +
      "      try { }\n" +
      "    }\n" +
      "    public void Void { get; set; }\n" +
      "  }\n" +
      "  public class Redundancies\n" +
      "  {\n" +
      "    int zeroed = 0;\n" +
      "    string _name;\n" +
      "    public string Name { get { return _name; } set { _name = value; } }\n" +
      "    public int Count { get; private set; }\n" +
      "    public Redundancies() : base() { }\n" +
      "    ~Redundancies() { }\n" +
      "    public int Pick(bool flag)\n" +
      "    {\n" +
      "      if (flag)\n" +
      "        return 1;\n" +
      "      else\n" +
      "        return 2;\n" +
      "    }\n" +
      "    public void Handler(object sender, EventArgs e) { }\n" +
      "    public void EmptyElse(bool flag) { if (flag) Pick(flag); else { } }\n" +
      "    public void Qualifiers() { this.Pick(true); base.ToString(); string f = String.Format(\"plain\"); }\n" +
      "    public void Switches(int number)\n" +
      "    {\n" +
      "      switch (number) { }\n" +
      "      switch (number) { case 1: break; }\n" +
      "    }\n" +
      "    public void Finally()\n" +
      "    {\n" +
      "      try { Pick(true); } finally { }\n" +
      "    }\n" +
      "    public void Lambdas()\n" +
      "    {\n" +
      "      Func<int, int> twice = (int x) => x * 2;\n" +
      "      EventHandler handler = new EventHandler(Handler);\n" +
      "      EventHandler anonymous = delegate(object s, EventArgs a) { Pick(true); };\n" +
      "    }\n" +
      "    public void Types() { System.String text = System.String.Empty; }\n" +
      "  }\n" +
      "  public class Hints\n" +
      "  {\n" +
      "    int Sum(int a, int b) { return a + b; }\n" +
      "    void NeverCalled() { Sum(1, 2); }\n" +
      "    public string Coalesce(string text)\n" +
      "    {\n" +
      "      return text != null ? text : \"\";\n" +
      "    }\n" +
      "    public int Ternary(bool flag)\n" +
      "    {\n" +
      "      int result;\n" +
      "      if (flag)\n" +
      "        result = 1;\n" +
      "      else\n" +
      "        result = 2;\n" +
      "      return result;\n" +
      "    }\n" +
      "    public void Locals()\n" +
      "    {\n" +
      "      int unused = 5;\n" +
      "      int temp = Sum(1, 2);\n" +
      "      Console.WriteLine(temp);\n" +
      "      StreamReader reader = new StreamReader(\"file\");\n" +
      "      reader.ReadLine();\n" +
      "      string joined = \"a\" + temp + \"b\";\n" +
      "      string lines = \"line\\r\\n\";\n" +
      "      bool same = joined.ToLower() == lines.ToLower();\n" +
      "      List<int> list = new List<int>();\n" +
      "      list.Add(1);\n" +
      "      foreach (int item in list) Console.WriteLine(item);\n" +
      "      int later;\n" +
      "      later = 3;\n" +
      "      Console.WriteLine(later + Undeclared);\n" +
      "    }\n" +
      "    public void Owners()\n" +
      "    {\n" +
      "      System.ComponentModel.Container box = new System.ComponentModel.Container();\n" +
      "      box.Add(null);\n" +
      "      List<StreamReader> readers = new List<StreamReader>();\n" +
      "      StreamReader added = new StreamReader(\"added\");\n" +
      "      readers.Add(added);\n" +
      "    }\n" +
      "    public void Flags(bool on) { switch (on) { case true: break; case false: break; } }\n" +
      "    public void Cases(int value)\n" +
      "    {\n" +
      "      if (value == 1) Sum(1, 1); else if (value == 2) Sum(2, 2); else if (value == 3) Sum(3, 3);\n" +
      "    }\n" +
      "    public void Nested(bool flag)\n" +
      "    {\n" +
      "      if (flag)\n" +
      "      {\n" +
      "        Sum(1, 2);\n" +
      "      }\n" +
      "    }\n" +
      "    public void Generic<TUnused>() { }\n" +
      "    public string Break() { return \"\\r\\n\"; }\n" +
      "    public void Initialize() { Redundancies item = new Redundancies(); item.Name = \"n\"; }\n" +
      "    public int Conditional(bool flag)\n" +
      "    {\n" +
      "      int chosen = 1;\n" +
      "      if (flag)\n" +
      "        chosen = 2;\n" +
      "      return chosen;\n" +
      "    }\n" +
      "    public event EventHandler Updated;\n" +
      "    void Hints_Updated(object sender, EventArgs e) { }\n" +
      "    public void Hook() { Updated += new EventHandler(Hints_Updated); }\n" +
      "    public void Arrays() { Helpers[] many = new Helpers[2]; }\n" +
      "    public void Qualified() { System.Console.WriteLine(\"x\"); }\n" +
      Complex + "\n" +
      "  }\n" +
      "}\n";
    /// <summary>
    /// Opened beside the C# sample. Its issues are written with the prefix 'VB ', so they match
    /// only expectations built from this text with that prefix. Its triggers, too, must each occur
    /// once here.
    /// </summary>
    const string VisualBasicSample =
      "Public Class Sample\n" +
      "    Private count As Integer = 0\n" +
      "    Public Sub Catches()\n" +
      "        Try\n" +
      "            count = 1\n" +
      "        Catch\n" +
      "        End Try\n" +
      "    End Sub\n" +
      "    Public Function Pick(ByVal x As Integer) As Integer\n" +
      "        Select Case x\n" +
      "            Case 10-20\n" +
      "                Return 1\n" +
      "        End Select\n" +
      "        Return 0\n" +
      "    End Function\n" +
      "End Class\n";

    // The test process's own report: the session's domain and the test's share it, other test runs do not.
    static readonly string Report = Path.Combine(Path.GetTempPath(), "CodeIssueProvidersTests-" + System.Diagnostics.Process.GetCurrentProcess().Id + ".txt");

    /// <summary>The issues found in the sample, a line each: provider, kind, range.</summary>
    public class CSharpSession
    {
      /// <summary>
      /// Two lines per issue found (provider name and message), in the form built by Line. They are
      /// read once and shared by every test through the fixture.
      /// </summary>
      public readonly string[] Issues;
      /// <summary>
      /// xUnit builds this fixture once for the whole class, so the samples are checked once. The
      /// report is read right after Run returns, so CheckAll must have written it by then. It is
      /// then deleted, so no file stays behind in the temp folder.
      /// </summary>
      public CSharpSession()
      {
        HostSession.Run("Issues.cs", Sample, CheckAll, "Issues.vb", VisualBasicSample);
        Issues = File.ReadAllLines(Report);
        File.Delete(Report);
      }
    }
    readonly string[] _Issues;
    /// <summary>
    /// Receives the fixture that xUnit shares across the class's tests; each test only reads its
    /// array.
    /// </summary>
    public CodeIssueProvidersTests(CSharpSession session)
    {
      _Issues = session.Issues;
    }

    // With the code issue plug-ins created as the loader creates them (their product module's licence is not in the
    // stand-in), the engine checks the active document in the background with every registered provider, and keeps
    // what they find for it: the C# sample's, then the Visual Basic sample's, open beside it in its project.
    static void CheckAll()
    {
      CodeIssueProviders providers = new CodeIssueProviders();
      ErrorHighlightingPlugIn errorHighlighting = new ErrorHighlightingPlugIn();
      CodeSmellEnginePlugIn engine = new CodeSmellEnginePlugIn();
      // The finally block finalizes the three plug-ins in reverse order of creation, even when a
      // check or the report write throws.
      try
      {
        // The C# sample is active first, so its lines go in with no prefix.
        List<string> lines = CheckActiveDocument("");
        // Activates Issues.vb by its full path, in the folder of the session's document. The next
        // CheckActiveDocument checks whatever text document is active when its loop first reads
        // it, so this activation must have taken effect by then.
        DevExpress.SolriNex.Core.SolriNex.ApplicationObject.Documents.Item(Path.Combine(Path.GetDirectoryName(HostSession.Document.FullName), "Issues.vb")).Activate();
        lines.AddRange(CheckActiveDocument("VB "));
        // All lines of both samples go to the report in one write, C# first.
        File.WriteAllLines(Report, lines.ToArray());
      }
      finally
      {
        engine.FinalizePlugIn();
        errorHighlighting.FinalizePlugIn();
        providers.FinalizePlugIn();
      }
    }
    static List<string> CheckActiveDocument(string prefix)
    {
      // Waits up to two minutes for the engine to finish checking the active document. document
      // starts as null, which differs from any active document, so the first pass picks the active
      // one and requests a refresh. A later change of the active document restarts the request for
      // the new one. If the deadline passes first, nothing is raised here: the lines are collected
      // from what was found so far, and the assertions then show what is missing.
      DateTime deadline = DateTime.Now.AddSeconds(120);
      TextDocument document = null;
      while (!ErrorHighlightingPlugIn.HasIssuesChecked(document) && DateTime.Now < deadline)
      {
        if (document != DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument)
        {
          document = DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument;
          DevExpress.SolriNex.Core.SolriNex.Issues.RefreshActiveDocumentIssues();
        }
        // DoEvents handles this thread's pending window messages between polls, so work the engine
        // queues on this thread can run while the test waits. The 20 ms sleep keeps the poll from
        // spinning.
        Application.DoEvents();
        Thread.Sleep(20);
      }
      // Each issue under its provider's name, and with its message.
      List<string> lines = new List<string>();
      // Each issue gives two lines with the same type and range: one under its provider's name and
      // one under 'MESSAGE ' plus its message, so a test can check either.
      foreach (CodeIssue issue in DevExpress.SolriNex.Core.SolriNex.Issues.GetIssuesInDocument(document))
        foreach (string name in new[] { issue.Provider.ProviderName, "MESSAGE " + issue.Message })
          lines.Add(prefix + Line(name, issue.Type, issue.Range.Start.Line, issue.Range.Start.Offset, issue.Range.End.Line, issue.Range.End.Offset));
      return lines;
    }
    static string Line(string provider, CodeIssueType type, int startLine, int startOffset, int endLine, int endOffset)
    {
      // The type is written by its enum name. For example, 'Undisposed local', Warning, 12, 5, 12,
      // 11 gives 'Undisposed local Warning 12,5-12,11'.
      return string.Format("{0} {1} {2},{3}-{4},{5}", provider, type, startLine, startOffset, endLine, endOffset);
    }

    /// <summary>
    /// The issue's line for each pair of the table (the issue's name, its trigger: text that stands once in the sample,
    /// with the issue's range between « and »).
    /// </summary>
    static IEnumerable<string> Expected(string sample, string prefix, CodeIssueType type, string[] table)
    {
      // The table alternates name and trigger, so an odd length makes table[i + 1] throw for the
      // last name once the sequence is enumerated.
      for (int i = 0; i < table.Length; i += 2)
      {
        string trigger = table[i + 1];
        // The trigger is searched for without its markers, and IndexOf must equal LastIndexOf. A
        // trigger that is missing or occurs twice fails here, with the trigger text as the
        // assertion's message.
        int at = sample.IndexOf(trigger.Replace("«", "").Replace("»", ""));
        Assert.True(at >= 0 && at == sample.LastIndexOf(trigger.Replace("«", "").Replace("»", "")), trigger);
        // start is the index of the first character after «. Subtracting 1 for the « that precedes
        // » makes end the index just past the range's last character, so the end position is
        // exclusive. For 'int «Sum»(int a' found at at, start = at + 4 ('S') and end = at + 7
        // ('('). On a line indented by four spaces, that is column 9 to column 12. An empty pair
        // '«»' gives start equal to end.
        int start = at + trigger.IndexOf('«');
        int end = at + trigger.IndexOf('»') - 1;
        // Position turns both ends into 1-based line and column numbers, in the same format as the
        // session's lines.
        yield return prefix + Line(table[i], type, Position(sample, start, true), Position(sample, start, false), Position(sample, end, true), Position(sample, end, false));
      }
    }
    static int Position(string sample, int index, bool line)
    {
      int lineStart = sample.LastIndexOf('\n', Math.Max(index - 1, 0)) + 1;
      return line ? sample.Take(index).Count(c => c == '\n') + 1 : index - lineStart + 1;
    }
    // Each issue is reported once at its trigger (in the C# sample, or in the one given).
    void AssertReported(CodeIssueType type, params string[] table)
    {
      // With no prefix, these expectations match only the provider-name lines of the C# sample,
      // never its 'MESSAGE ' lines or the Visual Basic lines.
      AssertReportedIn(Sample, "", type, table);
    }
    void AssertReportedIn(string sample, string prefix, CodeIssueType type, params string[] table)
    {
      // Only the expected lines not found exactly once survive the filter, so on failure xUnit
      // shows them against the empty array. A duplicate report fails as well as a missing one.
      Assert.Equal(new string[0], Expected(sample, prefix, type, table).Where(line => _Issues.Count(issue => issue == line) != 1));
    }
    void AssertNotReported(CodeIssueType type, params string[] table)
    {
      // Passes when none of the expected lines appears at all. An issue of the same name at
      // another range, or of another type, does not count.
      Assert.Equal(new string[0], Expected(Sample, "", type, table).Where(line => _Issues.Contains(line)));
    }

    /// <summary>
    /// Each pair below expects one Error with exactly that name and range. Triggers include text
    /// around the name to tell apart members with the same name. For example, 'override virtual
    /// void «VirtualFine»()' excludes Figure's 'public virtual void VirtualFine()'. Likewise,
    /// 'public override void «SealedBase»()' occurs only in MoreDerived, since Derived's reads
    /// 'sealed override'.
    /// </summary>
    [Fact]
    public void ErrorsAreReportedAtTheirTriggers()
    {
      AssertReported(CodeIssueType.Error,
        "Abstract member cannot be declared in nonabstract class", "int «AbstractInPlain»()",
        "Abstract member cannot be private", "void «AbstractPrivate»()",
        "Abstract member cannot be marked as sealed", "void «AbstractSealed»()",
        "Abstract member cannot be marked as virtual", "void «AbstractVirtual»()",
        "Abstract member cannot declare a body", "void «AbstractBody»()",
        "Extern member cannot declare a body", "void «ExternBody»()",
        "Interface member cannot have a definition", "int «Area»()",
        "Virtual member cannot be private", "void «VirtualPrivate»()",
        "Virtual member cannot be declared in sealed class", "void «VirtualInSealed»()",
        "Virtual member cannot be declared in structures", "void «VirtualInStruct»()",
        "Override member cannot be marked as virtual", "override virtual void «VirtualFine»()",
        "Override member cannot be marked as new", "new override void «NewBase»()",
        "Override member cannot change access rights", "private override void «Guarded»()",
        "Cannot override inherited sealed member", "public override void «SealedBase»()",
        "Static class cannot be abstract", "class «StaticAbstract»",
        "Static class cannot be sealed", "class «StaticSealed»",
        "Cannot declare instance member in a static class", "void «InstanceInStatic»()",
        "Static class cannot contain protected member", "void «ProtectedInStatic»()",
        "Member cannot be sealed because it is not an override", "void «SealedNonOverride»()",
        "Sealed class cannot be abstract", "class «SealedAbstract»",
        "Struct cannot contain parameterless constructor", "public «Point»() { }",
        "Partial method cannot have access modifiers or the virtual, abstract, override, new, sealed, or extern modifiers", "void «PartialPublic»()",
        "Partial method must be declared within a partial class or partial struct", "void «PartialOutsidePartial»()",
        "Partial method cannot have out parameters", "out int «value»",
        "Extension method must be defined in a non-generic static class", "void «GenericExt»(",
        "Cannot inherit from sealed type", "FromSealed : «Closed»",
        "Cannot inherit from static class", "FromStatic : «Helpers»",
        "Cannot inherit from special class 'System.ValueType'", "FromValueType : «ValueType»",
        "Cannot inherit from special class 'System.ValueType'", "FromEnum : System.«Enum»",
        "Interface expected", "NotInterface : «Closed»",
        "Generic class cannot derive from Attribute", "class «GenericAttribute»<T>",
        "Only class types can contain destructors", "«~Point»()",
        "Operator must be declared static and public", "Figure operator «/»(",
        "Operator cannot have 'params' parameter", "params Figure[] «g»",
        "Lambda expression cannot have 'params' parameter", "(params int[] «p») =>",
        "Anonymous method cannot have 'params' parameter", "delegate(params int[] «q»)",
        "Operator cannot be abstract", "abstract Figure operator «-»(",
        "Operator must declare a body", "Figure operator «~»(Figure f);",
        "Protected member cannot be declared in struct", "int «ProtectedInStruct»;",
        "Keyword this/Me is not valid in a static member", "UsesThis() { «this».",
        "Keyword \"base\" is not valid in a static member", "UsesBase() { «base».",
        "Static constructors cannot have access modifiers", "static public «Helpers»()",
        "Static constructors must be parameterless", "static «Helpers»(int value)",
        "Interface events cannot have add or remove accessors", "EventHandler «Changed»",
        "Interface cannot contain constructors", "\n    «IShape»();",
        "Indexer cannot be static", "static int «this»[",
        "Delegate cannot be marked static", "static delegate void «StaticDelegate»()",
        "Member must declare a body because it is not marked abstract or extern", "void «NoBody»();",
        "Constructor must declare a body", "public «Figure»(int sides);",
        "Method must have a return type", "public «DoSomething»() { }",
        "Constructor cannot call itself", "Statics() : «this»()",
        "The params parameter must be the last parameter in a formal parameter list", "params int[] «values», int after",
        "The params parameter must be a single dimensional array", "params int[,] «values»",
        "Member names cannot be the same as their enclosing type", "public Figure «Figure»;",
        "Undeclared element", "later + «Undeclared»",
        "Try statement without catch or finally", "      «try» { }\n    }",
        "Control cannot leave the body of a finally clause", "finally { «break»; }",
        "Control cannot leave the body of a finally clause", "finally { «return» 1; }",
        "Parameter modifier 'this' should be the first parameter of extension method", "void «ThisSecond»(",
        "Extension method cannot have a parameter array used with 'this' modifier", "void «ThisParams»(",
        "Accessor in an interface cannot have modifiers", "Size { get; private «set»; }",
        "Event accessors cannot have modifiers", "Moved { «private add { }» remove",
        "Cannot yield in the body of a try block with a catch clause", "try { «yield» return 1; }",
        "Cannot yield in the body of a catch clause", "catch { «yield» return 2; }",
        "Cannot yield in the body of a finally clause", "finally { «yield» return 3; }",
        "Cannot create an instance of abstract class", "new «Figure»(3)",
        "Cannot create an instance of interface", "new «IShape»()",
        "Cannot create an instance of static class", "new «Helpers»()",
        "Cannot declare variable of static type", "«Helpers» staticVariable",
        "Array elements cannot be of static type", "new «Helpers»[2]");
      // Also checked here: 'later', declared and then assigned on the next line, gives a
      // PotentialError at the assignment's name.
      AssertReported(CodeIssueType.PotentialError, "Can combine initialization with declaration", "«later» = 3;");
      // Both special-class triggers share the provider name about System.ValueType in the table
      // above. Their messages differ, so the 'MESSAGE ' lines show that FromEnum's message names
      // System.Enum.
      AssertReportedIn(Sample, "MESSAGE ", CodeIssueType.Error,
        "Cannot inherit from special class 'System.ValueType'", "FromValueType : «ValueType»",
        "Cannot inherit from special class 'System.Enum'", "FromEnum : System.«Enum»");
    }

    [Fact]
    public void WarningsAndNoticesAreReportedAtTheirTriggers()
    {
      // 'Member is not implemented' spans a whole member, from public to its closing brace.
      // 'Redundant type qualifier' spans only 'System.' with its dot.
      AssertReported(CodeIssueType.Warning,
        "Member is not implemented", "«public void Missing() { }»",
        "Undisposed local", "StreamReader «reader» =",
        "Undisposed local", "Container «box» =",
        "Undisposed local", "StreamReader «added» =",
        "Member is not implemented", "«public override int AbstractFine() { throw new NotImplementedException(); }»",
        "Redundant type qualifier", "{ «System.»String text",
        "Redundant type qualifier", "Qualified() { «System.»Console");
      AssertReported(CodeIssueType.Info,
        "Protected member in sealed type will be private", "int «ProtectedInSealed»;",
        "Catch block is empty", "try { } «catch» { }");
      AssertReported(CodeIssueType.Notice, "Partial method has only single part", "partial void «OnlyOnePart»()");
      // The range spans the whole Complex member. Trim drops its four leading spaces, so the range
      // starts at 'public' and ends just past the closing brace of its last line.
      AssertReported(CodeIssueType.CodeSmell, "Complex member", "«" + Complex.Trim() + "»");
    }

    [Fact]
    public void HintsAreReportedAtTheirTriggers()
    {
      AssertReported(CodeIssueType.Hint,
        "Redundant constructor", "public «PlainShape»() { }",
        "Member can be static", "int «Sum»(int a",
        "Property can be auto-implemented", "string «Name» {",
        "Type can be moved to separate file", "class «Hints»",
        "Redundant String.Format call", "«String.Format»(\"plain\")",
        "String.Format can be used", "joined = «\"a\" + temp + \"b\"»;",
        "String.Compare can be used", "same = «joined.ToLower() == lines.ToLower()»;",
        "Null coalescing operation can be used", "return «text != null» ?",
        "Default branch is missing", "switch («number») { case",
        "Partial class has only a single part", "partial class «OnePartial»",
        "Redundant sealed modifier", "sealed override string «ToString»()",
        "Empty namespace declaration", "«namespace EmptyInner\n  {\n  }»",
        "Ternary expression can be used", "int result;\n      «if» (flag)",
        "ForEach Action can be called", "«foreach» (int item",
        "Redundant delegate creation", "new «EventHandler»(Handler)",
        "Can inline temporary variable", "string «lines» =",
        "Environment.NewLine can be used", "Break() { return «\"\\r\\n\"»; }",
        "Initializer can be used", "Redundancies «item» = new");
      // Refactoring is a type of its own, so the same pair under Hint would not match.
      AssertReported(CodeIssueType.Refactoring, "Can initialize conditionally", "int «chosen» = 1;");
    }

    [Fact]
    public void VisualBasicIssuesAreReportedAtTheirTriggers()
    {
      // The Catch trigger keeps its indentation and newline, because 'Catch' alone also occurs
      // inside 'Catches'.
      AssertReportedIn(VisualBasicSample, "VB ", CodeIssueType.Info, "Catch block is empty", "        «Catch»\n");
      AssertReportedIn(VisualBasicSample, "VB ", CodeIssueType.DeadCode, "Redundant field initialization", "count As Integer« = 0»");
      AssertReportedIn(VisualBasicSample, "VB ", CodeIssueType.Error, "Case statement has incorrect range of integers expression", "Case «10-20»");
    }

    [Fact]
    public void DeadCodeIsReportedAtItsTrigger()
    {
      // 'Redundant field initialization' spans ' = 0', starting at the space after the name.
      // 'Empty case statement' spans only the first switch's keyword; its trigger text 'switch
      // (number) { }' occurs once, since the second switch in Switches has a case.
      AssertReported(CodeIssueType.DeadCode,
        "Unused declaration", "int «unused» = 5",
        "Unused member", "void «NeverCalled»()",
        "Redundant destructor", "«~Redundancies»()",
        "Lambda parameter has redundant type specification", "(«int» x) =>",
        "Unused type parameter", "Generic<«TUnused»>",
        "Empty finally block", "} «finally» { }",
        "Empty case statement", "«switch» (number) { }",
        "Redundant base constructor call", "Redundancies() : «base»()",
        "Redundant field initialization", "int zeroed« = 0»;",
        "Redundant else statement", "«else» { }",
        "Redundant this qualifier", "Qualifiers() { «this».Pick",
        "Redundant base qualifier", "CallsBase() { «base».Missing",
        "Empty event handler", "void «Hints_Updated»(object");
    }

    // Beside each trigger stands what the rule lets pass: an abstract member of an abstract class, a public virtual
    // one, a sealed override, a partial method in a partial class, a destructor of a class, base in an instance
    // member, a try with a catch, a parameter, a setter's value, a method that calls an instance method, a used method
    // and a read local, a method with a body (and a later 'this' parameter), a static class's constructor parameter;
    // a using directive's namespace qualifies nothing.
    [Fact]
    public void IssuesAreNotReportedBesideTheirTriggers()
    {
      AssertNotReported(CodeIssueType.Error,
        "Abstract member cannot be declared in nonabstract class", "abstract int «AbstractFine»()",
        "Virtual member cannot be private", "public virtual void «VirtualFine»()",
        "Member cannot be sealed because it is not an override", "sealed override void «SealedBase»()",
        "Partial method must be declared within a partial class or partial struct", "partial void «OnlyOnePart»()",
        "Only class types can contain destructors", "«~PlainShape»()",
        "Keyword \"base\" is not valid in a static member", "this.Pick(true); «base».",
        "Try statement without catch or finally", "«try» { } catch { }",
        "Undeclared element", "return «a» + b;",
        "Undeclared element", "_name = «value»;");
      AssertNotReported(CodeIssueType.Error,
        "Member must declare a body because it is not marked abstract or extern", "void «ThisSecond»(",
        "Cannot declare instance member in a static class", "static Helpers(int «value») { }");
      AssertNotReported(CodeIssueType.Hint, "Member can be static", "public void «Locals»()");
      // Flags switches over a bool with both values as cases, so no missing-default hint is
      // expected there.
      AssertNotReported(CodeIssueType.Hint, "Default branch is missing", "switch («on») {");
      // The empty «» range expects a zero-width issue at the start of System on the sample's third
      // line, such as 'Redundant type qualifier Warning 3,7-3,7'. The table holds two names for
      // the same trigger.
      AssertNotReported(CodeIssueType.Warning, "Redundant type qualifier", "using «»System.IO;", "Can remove type qualifier", "using «»System.IO;");
      AssertNotReported(CodeIssueType.DeadCode,
        "Unused member", "int «Sum»(int a",
        "Unused declaration", "int «temp» =");
    }
  }
}
