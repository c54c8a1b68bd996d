using DevExpress.SolriNex.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.Hints
{
    public class FeatureHintTests
    {
        // A hint is shown up to its display limit; the options page turns a hint's feature off, and
        // what it set and the counts are read back from the settings.
        [Fact]
        public void AHintShowsUpToItsLimitWhileItsFeatureIsOn() {
            const string page = "Test Hints";
            using(DecoupledStorage storage = new DecoupledStorage("Hinting", page))
                storage.Clear();
            FeatureHintManager manager = new FeatureHintManager(page);
            HintStats hint = manager.GetHintStats("Duplicate Line", "Line duplicated", 2);
            hint.CountExecution();
            Assert.True(hint.CanDisplay());
            hint.CountDisplay();
            hint.CountDisplay();
            Assert.False(hint.CanDisplay());
            hint.DisplayLimit = 0;
            Assert.True(hint.CanDisplay());
            foreach(FeatureGroup group in manager)
                group.Enabled = false;
            Assert.False(hint.CanDisplay());
            manager.Save();

            HintStats read = new FeatureHintManager(page).GetHintStats("Duplicate Line", "Line duplicated", 2);
            Assert.False(read.CanDisplay());
            Assert.Equal(1, read.ExecutionCount);
            Assert.Equal(0, read.DisplayLimit);
        }
    }
}
