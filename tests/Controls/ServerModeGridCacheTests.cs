/*
 * Runs a server-mode grid cache over four saved orders. They are grouped by customer and sorted by
 * total, descending, inside each group. The test checks group placement, row counts, per-group
 * average summaries, the total count and the lookup of rows by key. The cache subclass serves rows
 * from a list already in display order, and the base class builds everything else from the data
 * source's sort, group and summary settings.
 */
using System.Collections.Generic;
using DevExpress.ZenmeRix.Controls.Data.Filtering;
using DevExpress.ZenmeRix.Controls.Xpo;
using DevExpress.ZenmeRix.Controls.Xpo.DB;
using DevExpress.ZenmeRix.Controls.Xpo.Helpers;
using DevExpress.ZenmeRix.Controls.Xpo.Metadata;
using Xunit;

namespace SolriNex.Tests.Controls
{
    public class ServerModeGridCacheTests
    {
        public class Order { public int Oid { get; set; } public string Customer { get; set; } public decimal Total { get; set; } }

        // A server-mode grid's cache over the rows in the order the grid shows them.
        class Cache : XpoServerModeGridCacheBase {
            readonly List<Order> rows;
            /// <summary>
            /// The list must already be in the order the sort settings produce, because the indexes
            /// the base class computes point into it.
            /// </summary>
            public Cache(XpoServerModeGridDataSourceBase source, List<Order> rows) : base(source, null) { this.rows = rows; }
            /// <summary>
            /// Oid is the key that GetRowIndexByKey matches against.
            /// </summary>
            public override object GetRowKey(int index) { return rows[index].Oid; }
            public override object GetRow(int index) { return rows[index]; }
        }

        // Part 062's cache asks the session for one row a group, then fills each group's place, row count and
        // summaries (an average rebuilt from the groups' sums and counts) and the totals.
        [Fact]
        public void GroupsBySortColumnWithSummariesAndFindsRowsByKey() {
            Session session = new Session();
            Order[] orders = {
                new Order { Oid = 1, Customer = "b", Total = 5 }, new Order { Oid = 2, Customer = "a", Total = 10 },
                new Order { Oid = 3, Customer = "b", Total = 1 }, new Order { Oid = 4, Customer = "a", Total = 20 } };
            foreach(Order order in orders) session.Save(order);
            XpoServerModeGridDataSourceBase source = new XpoServerModeGridDataSourceBase(session, new XPClassInfo(typeof(Order)));
            source.SortInfo.Add(new XpoServerModeGridSortInfo(new OperandProperty("Customer"), SortingDirection.Ascending));
            source.SortInfo.Add(new XpoServerModeGridSortInfo(new OperandProperty("Total"), SortingDirection.Descending));
            // Only the first sort column, Customer, forms groups. Total only orders rows within
            // each group.
            source.GroupCount = 1;
            source.SummaryInfo.Add(new XpoServerModeGridAggregateItem("avg", new OperandProperty("Total"), Aggregate.Avg));
            // Count needs no operand, so null stands for counting rows.
            source.TotalSummaryInfo.Add(new XpoServerModeGridAggregateItem("count", null, Aggregate.Count));
            // Group "a" sorted by descending total gives orders[3] (20) then orders[1] (10), and
            // group "b" gives orders[0] (5) then orders[2] (1).
            Cache cache = new Cache(source, new List<Order> { orders[3], orders[1], orders[0], orders[2] });

            Assert.Equal(4, cache.Count);
            Assert.Equal(4, cache.GetTotalSummary()["count"]);
            XpoListSourceGroupInfo a = cache.GetGroupByGroupValues("a"), b = cache.GetGroupByGroupValues("b");
            // Group "a" occupies rows 0 and 1, so it starts at 0 with two rows, and "b" follows at
            // 2.
            Assert.Equal(new[] { 0, 2 }, new[] { a.StartIndex, a.ChildDataRowCount });
            Assert.Equal(new[] { 2, 2 }, new[] { b.StartIndex, b.ChildDataRowCount });
            // The average is (20 + 10) / 2 = 15 for "a", and (5 + 1) / 2 = 3 for "b".
            Assert.Equal(15m, a.Summary["avg"]);
            Assert.Equal(3m, b.Summary["avg"]);
            // Oid 3 is orders[2], the last of the four rows. An unknown key gives -1.
            Assert.Equal(3, cache.GetRowIndexByKey(3));
            Assert.Equal(-1, cache.GetRowIndexByKey(9));
        }
    }
}
