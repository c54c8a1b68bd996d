/*
 * Checks that usage history survives a save to storage and a load back. Sorting with the comparer
 * and a context ranks first an item used in that context. Next comes an item used more often
 * without one, and then an unused item. The storage stub keeps strings in memory under keys joined
 * from section and key.
 */
using System.Collections;
using System.Collections.Generic;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.Core
{
	public class ObjectUsageComparerTests
	{
		class Storage : IDecoupledStorage
		{
			readonly Dictionary<string, string> _Values = new Dictionary<string, string>();
			public bool ReadBoolean(string section, string key, bool defaultValue) { return defaultValue; }
			public void WriteBoolean(string section, string key, bool value) { }
			/// <summary>
			/// A key never written reads as an empty string.
			/// </summary>
			public string ReadString(string section, string key) { string value; return _Values.TryGetValue(section + "/" + key, out value) ? value : string.Empty; }
			public void WriteString(string section, string key, string value) { _Values[section + "/" + key] = value; }
		}

		[Fact]
		public void UseInTheContextRanksFirstAndOutlivesSaveAndLoad()
		{
			ObjectUsageHistoryWithContext history = new ObjectUsageHistoryWithContext();
			history.Use("A");
			history.Use("A");
			// Records "C x" as used within the context "|A;B|C x|", which is the same context the
			// comparer is given below.
			history.Use("|A;B|C x|", "C x");
			Storage storage = new Storage();
			history.Save(storage);
			ObjectUsageHistoryWithContext loaded = new ObjectUsageHistoryWithContext();
			loaded.Load(storage);

			ArrayList items = new ArrayList(new[] { "B", "A", "C x" });
			items.Sort(new ObjectUsageComparer(loaded, "|A;B|C x|"));
			// "C x" wins through its use in the context, even though "A" was used twice. "B" was
			// never used, so it comes last.
			Assert.Equal(new object[] { "C x", "A", "B" }, items.ToArray());
		}
	}
}
