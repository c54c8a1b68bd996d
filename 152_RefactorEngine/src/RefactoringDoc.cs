/*
 * Builds HTML fragments that document refactorings, using Html helpers and a shared string builder
 * from SolriNex.StrUtil. GenerateRefactoringsList renders a table with one row per registered
 * provider. Each row's name links to RefactoringDoc.htm with the provider name as the command.
 * GenerateRefactoringDoc renders one provider's page from such a name, adding its description, a
 * note if it is disabled, and a link to its shortcut options. Both methods put back the cursor
 * that was current on entry in a finally block. Only the list method catches exceptions: it logs
 * them and returns an empty string.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.SolriNex;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics.General;
using DevExpress.Refactor;
using DevExpress.Refactor.Core;
namespace Refactor_Engine {
  public class RefactoringDoc {
    const string STR_GradientLineImg = "LightBlueGradientLine.gif";
    public RefactoringDoc() {     
    }
    public string GenerateRefactoringsList() {
      RefactoringProviderBase[] Providers = SolriNex.Refactoring.Providers;
      if (Providers == null)
        return String.Empty;
      // The cursor saved here is put back in the finally block whether the method succeeds or
      // fails.
      Cursor current = Cursor.Current;
      try {
        SharedStringBuilder stringBuilder = SolriNex.StrUtil.GetSharedStringBuilder();
        stringBuilder.Append(Html.TableStart());
        stringBuilder.Append(Html.HeaderRow("Refactoring", "Description"));
#pragma warning disable 612,618
        // A single counter is passed by reference to Html.Row for every row of the table.
        int counter = 0;
        foreach (RefactoringProviderBase providerRefactoring in Providers) {
          // A direct cast is used, so a provider of another subclass throws here; the catch below
          // then logs the error and the whole list comes back empty.
          RefactoringProvider provider = (RefactoringProvider) providerRefactoring;
          string description = Html.GetDescription(provider.Description);
          // The provider name in the link is the kind of name that GenerateRefactoringDoc later
          // looks up as its command.
          string command = Html.CommandLink(provider.DisplayName, @"RefactoringDoc.htm", provider.ProviderName);
          stringBuilder.Append(Html.Row(ref counter, Html.Bold(command), description));          
        }
#pragma warning restore 612,618
        stringBuilder.Append(Html.TableEnd());
        return stringBuilder.ToString();
      } catch (Exception ex) {
        Log.SendException(ex);
      } finally {
        Cursor.Current = current;
      }
      // Reached only after an exception has been caught and logged.
      return String.Empty;
    }
    public string GenerateRefactoringDoc(string command) {
      // A null or empty command yields an empty string, and the cursor is not touched.
      if (SolriNex.StrUtil.IsNullOrEmpty(command))
        return String.Empty;
      Cursor current = Cursor.Current;
      try {
        Cursor.Current = Cursors.WaitCursor;
        SharedStringBuilder stringBuilder = SolriNex.StrUtil.GetSharedStringBuilder();
        // The as-cast yields null both for an unknown name and for a provider that is not a
        // RefactoringProvider, and either case gets the not-loaded message.
        RefactoringProvider provider = SolriNex.Refactoring.Get(command) as RefactoringProvider;
        if (provider == null) {
          stringBuilder.Append(Html.h3(command));
          stringBuilder.Append(Html.RedText("Refactoring is not yet loaded in the environment"));
          return stringBuilder.ToString();
        }
        stringBuilder.Append(Html.GetTitleTable(@"Refactoring.bmp", provider.ProviderName));
        string description = Html.GetDescription(provider.Description);
#pragma warning disable 612,618
        stringBuilder.Append(Html.p(description));
        if (!provider.Enabled)
          stringBuilder.Append(Html.p("This refactoring is disabled."));
        stringBuilder.Append(Html.br());
        stringBuilder.Append(Html.img(STR_GradientLineImg) + Html.br());
        // For a provider named X this produces !~Options(IDE\Shortcuts,Refactor(X)), which is used
        // as the target of the Edit shortcut link.
        string link = String.Format(@"!~Options(IDE\Shortcuts,Refactor({0}))", provider.ProviderName);
        stringBuilder.Append(Html.Link(link, "Edit shortcut"));
#pragma warning restore 612,618
        return stringBuilder.ToString();
      } finally {
        Cursor.Current = current;
      }
    }
  }
}
