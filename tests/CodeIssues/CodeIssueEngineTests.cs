using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CR_CodeIssueUI;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.CodeIssues
{
  public class CodeIssueEngineTests
  {
    const string Source =
      "class Shape\n" +
      "{\n" +
      "  public Shape(int sides) { }\n" +
      "}\n" +
      "class Square : Shape\n" +
      "{\n" +
      "}\n";

    // The code issue engine, asked to refresh the active document's issues, checks it in the background with
    // the providers the loader registered, keeps what they find for the document and its summary light, and
    // repaints the document's views. Disable code issues for the active file checks it again and reports none, also
    // after the solution's suppressions are saved and loaded again.
    // Its plug-ins belong to the licensed product, which the stand-in does not load, so they are created here in
    // the running host as the loader creates them.
    [Fact]
    public void TheEngineFindsTheIssuesOfTheActiveDocument()
    {
      HostSession.Run("CodeIssueEngine.cs", Source, RefreshAndWait);
    }
    // A method added beside an overload of the same name is searched for its own references: a file that calls
    // only the other overload is no affected file of the change.
    [Fact]
    public void ANewOverloadAffectsNoFileThatCallsOnlyTheOtherOverload()
    {
      HostSession.Run("Overloads.cs", "class Shape\n{\n  public void Draw(int size) { }\n  public void Draw(string name) { }\n}\n"
        + "class Canvas\n{\n  void Paint(Shape shape) { shape.Draw(1); }\n}\n", AffectedFiles);
    }
    static void AffectedFiles()
    {
      HostSession.CaretAt("Draw(string", 1);
      ChangeDescriptor change = new ChangeDescriptor(HostSession.Document.FullName, DevExpress.SolriNex.Core.SolriNex.Source.ActiveMethod);
      change.ChangeType = ChangeDescriptorType.Created;
      Assert.Empty(change.AffectedItemsArray);
    }
    static void RefreshAndWait()
    {
      ErrorHighlightingPlugIn errorHighlighting = new ErrorHighlightingPlugIn();
      CodeSmellEnginePlugIn engine = new CodeSmellEnginePlugIn();
      try
      {
        TextDocument document = DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument;
        DevExpress.SolriNex.Core.SolriNex.Issues.RefreshActiveDocumentIssues();
        // The worker hands its result to the user interface's thread, which is this one.
        HostSession.WaitFor(() => ErrorHighlightingPlugIn.HasIssuesChecked(document));
        CodeIssue issue = DevExpress.SolriNex.Core.SolriNex.Issues.GetIssuesInDocument(document).Single();
        Assert.Equal("Can implement base type constructors", issue.Message);
        Assert.Equal(new SourceRange(5, 7, 5, 13), issue.Range);
        Assert.Equal(CodeIssueType.Hint, DevExpress.SolriNex.Core.SolriNex.Issues.GetWorst(document, CodeIssueType.Hint));
        DevExpress.SolriNex.Core.SolriNex.Command.Execute("CodeIssueDisableForActiveFile");
        HostSession.WaitFor(() => !DevExpress.SolriNex.Core.SolriNex.Issues.GetIssuesInDocument(document).Any());
        Assert.Empty(DevExpress.SolriNex.Core.SolriNex.Issues.GetIssuesInDocument(document));
        // Saved as the solution closes and loaded as it opens again, the file stays disabled.
        SolutionElement solution = DevExpress.SolriNex.Core.SolriNex.Source.ActiveSolution;
        ProviderSuppressionEngine suppression = (ProviderSuppressionEngine)IssueSuppressionPlugIn.Suppression;
        suppression.SaveSuppressions(solution);
        suppression.ClearSuppressions();
        DevExpress.SolriNex.Core.SolriNex.Issues.RefreshActiveDocumentIssues();
        HostSession.WaitFor(() => DevExpress.SolriNex.Core.SolriNex.Issues.GetIssuesInDocument(document).Any());
        suppression.LoadSuppressions(solution);
        DevExpress.SolriNex.Core.SolriNex.Issues.RefreshActiveDocumentIssues();
        HostSession.WaitFor(() => !DevExpress.SolriNex.Core.SolriNex.Issues.GetIssuesInDocument(document).Any());
        Assert.Empty(DevExpress.SolriNex.Core.SolriNex.Issues.GetIssuesInDocument(document));
      }
      finally
      {
        engine.FinalizePlugIn();
        errorHighlighting.FinalizePlugIn();
      }
    }
  }
}
