/*
 * Checks that check-as-you-type spelling over a shown text box keeps a word ignored once unmarked
 * after later edits, while a newly typed unknown word is still marked.
 */
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser;
using SolriNex.Tests.Core;
using Xunit;

namespace SolriNex.Tests.Controls
{
    public class SpellCheckerTests
    {
        // Check as you type: a word ignored once stays unmarked when the text changes and the background check
        // runs again, which marks a new unknown word.
        [Fact]
        public void AWordIgnoredOnceStaysUnmarkedWhenCheckedAgain() {
            SpellChecker checker = new SpellChecker { SpellCheckMode = SpellCheckMode.AsYouType };
            SpellCheckerCustomDictionary dictionary = new SpellCheckerCustomDictionary();
            // Only "good" is known, so "wrod" and the later "baad" count as unknown words.
            dictionary.AddWord("good");
            checker.Dictionaries.Add(dictionary);
            using(Form form = new Form()) {
                TextBox box = new TextBox { Text = "wrod good" };
                form.Controls.Add(box);
                form.Show();
                checker.Check(box);
                // WaitFor only pumps messages until its deadline and never throws, so the later
                // asserts decide; position 1 lies inside "wrod".
                HostSession.WaitFor(() => checker.Manager.ViewInfoManager.GetErrorAt(new IntPosition(1)) != null, 10);
                checker.Manager.OperationsManager.GetCommand(SpellCheckOperation.Ignore).Execute(checker.Manager.ViewInfoManager.GetErrorAt(new IntPosition(1)), string.Empty);
                box.AppendText(" baad");
                // In "wrod good baad", position 12 falls inside "baad" (offsets 10 to 13), so its
                // error shows the check ran again.
                HostSession.WaitFor(() => checker.Manager.ViewInfoManager.GetErrorAt(new IntPosition(12)) != null, 10);
                Assert.NotNull(checker.Manager.ViewInfoManager.GetErrorAt(new IntPosition(12)));
                Assert.Null(checker.Manager.ViewInfoManager.GetErrorAt(new IntPosition(1)));
            }
        }
    }
}
