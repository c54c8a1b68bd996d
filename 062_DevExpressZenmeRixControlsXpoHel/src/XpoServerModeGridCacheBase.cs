/*
 * Builds and caches the group tree that a server-mode grid shows, from one grouped query against
 * the session. The query returns one row per leaf group, holding the group values, a row count and
 * partial aggregates. A recursive fill turns these rows into nested groups, each with a start
 * index into the flat row order. Group and total summaries are then computed on the client from
 * those partial aggregates. Subclasses supply rows by index and can use the group path, group
 * criteria and in-group sorting kept here to fetch them. A reset callback is invoked at most once
 * when a key lookup finds the cache out of step with the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DevExpress.ZenmeRix.Controls.Data;
using DevExpress.ZenmeRix.Controls.Data.Filtering;
using DevExpress.ZenmeRix.Controls.Data.Filtering.Helpers;
using DevExpress.ZenmeRix.Controls;
using DevExpress.ZenmeRix.Controls.Xpo;
using DevExpress.ZenmeRix.Controls.Xpo.Metadata;


namespace DevExpress.ZenmeRix.Controls.Xpo.Helpers {
	/// <summary>
	/// Base for grid caches; the group tree is built once in the constructor and then read by the
	/// public queries.
	/// </summary>
	public abstract class XpoServerModeGridCacheBase {
		/// <summary>
		/// Root of the tree, at level -1, with a null group value; its ChildDataRowCount is the
		/// total row count.
		/// </summary>
		protected readonly XpoListSourceGroupInfo TopGroup;
		protected readonly OperandProperty KeyExpression;
		protected readonly Session Session;
		protected readonly XPClassInfo ClassInfo;
		protected readonly CriteriaOperator Filter;
		protected readonly List<XpoServerModeGridSortInfo> SortInfo;
		protected readonly int GroupCount;
		/// <summary>
		/// Reset callback; it is cleared when invoked, so a null value marks this cache as dead.
		/// </summary>
		protected HardResetDelegate HaraKiriPull;
		public abstract object GetRowKey(int index);
		public abstract object GetRow(int index);
		SortingCollection inGroupSorting;
		private XpoServerModeGridCacheBase(Session session, XPClassInfo ci, CriteriaOperator filter, List<XpoServerModeGridSortInfo> sortInfo, int groupCount
			, List<XpoServerModeGridAggregateItem> groupsSummaryInfo, List<XpoServerModeGridAggregateItem> totalSummaryInfo, HardResetDelegate haraKiriPull, ServerExceptionThrownEventHandler serverExceptionThrownEventHandler) {
			ci.CheckAbstractReference();
			this.Session = session;
			ClassInfo = ci;
			Filter = filter;
			SortInfo = sortInfo;
			GroupCount = groupCount;
			// Row key column, used for key lookups and as the final tie-breaker in in-group
			// sorting.
			KeyExpression = new OperandProperty(ClassInfo.KeyProperty.Name);
			HaraKiriPull = haraKiriPull;
			// Subscribed before CreateGroups runs, so a failure in the constructor's query already
			// goes through NeedRethrowException.
			ServerExceptionThrown += serverExceptionThrownEventHandler;
			// Kept last because CreateGroups reads Session, ClassInfo, Filter, SortInfo and
			// GroupCount.
			TopGroup = CreateGroups(groupsSummaryInfo, totalSummaryInfo);
		}
		protected XpoServerModeGridCacheBase(XpoServerModeGridDataSourceBase src, ServerExceptionThrownEventHandler serverExceptionThrownEventHandler)
			: this(src.Session, src.ClassInfo, src.FullCriteria, src.SortInfo, src.GroupCount, src.SummaryInfo, src.TotalSummaryInfo, new HardResetDelegate(src.HaraKiriInvoker), serverExceptionThrownEventHandler) {
		}
		/// <summary>
		/// Expands summary items into server-side aggregate columns. Count(*), which has no
		/// expression, adds nothing because every row already carries a count column. Avg is split
		/// into Count and Sum so averages can be recombined across leaf rows; for example,
		/// Avg(Price) yields Count(Price) and Sum(Price).
		/// </summary>
		private static IEnumerable<AggregateFieldDescriptor> PrepareAggregateDescriptors(List<XpoServerModeGridAggregateItem> groupsSummaryInfo, List<XpoServerModeGridAggregateItem> totalSummaryInfo) {
			List<XpoServerModeGridAggregateItem> combined = new List<XpoServerModeGridAggregateItem>();
			combined.AddRange(groupsSummaryInfo);
			combined.AddRange(totalSummaryInfo);
			List<AggregateFieldDescriptor> result = new List<AggregateFieldDescriptor>();
			foreach(XpoServerModeGridAggregateItem si in combined) {
				// A null expression is accepted only for Count; any other aggregate without an
				// expression throws.
				if(ReferenceEquals(si.Expression, null)) {
					if(si.AggregateType != Aggregate.Count) {
						throw new ArgumentException(si.AggregateType.ToString() + "(*) is invalid");
					}
				}
				else {
					switch(si.AggregateType) {
						case Aggregate.Count:
						case Aggregate.Min:
						case Aggregate.Max:
						case Aggregate.Sum:
							result.Add(new AggregateFieldDescriptor(si.Expression, si.AggregateType));
							break;
						case Aggregate.Avg:
							result.Add(new AggregateFieldDescriptor(si.Expression, Aggregate.Count));
							result.Add(new AggregateFieldDescriptor(si.Expression, Aggregate.Sum));
							break;
						default:
							throw new ArgumentException(si.AggregateType.ToString() + "(" + CriteriaOperator.ToString(si.Expression) + ") is invalid (unexpected)");
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Identifies one aggregate column by expression and aggregate type, so the dictionary in
		/// CreateGroups can drop duplicates.
		/// </summary>
		private class AggregateFieldDescriptor {
			public readonly CriteriaOperator Expression;
			public readonly Aggregate AggregateType;
			public AggregateFieldDescriptor(CriteriaOperator expression, Aggregate aggregateType) {
				Expression = expression;
				AggregateType = aggregateType;
			}
			public override bool Equals(object obj) {
				AggregateFieldDescriptor another = obj as AggregateFieldDescriptor;
				if(object.ReferenceEquals(another, null))
					return false;
				return Equals(Expression, another.Expression) && AggregateType == another.AggregateType;
			}
			public override int GetHashCode() {
				// Expression is non-null here, because descriptors are only made for items that
				// have an expression.
				return Expression.GetHashCode() ^ AggregateType.GetHashCode();
			}
		}
		/// <summary>
		/// Lays out the selected columns as: the group values at 0..GroupCount-1, then the count at
		/// keyNumber, then one column per distinct aggregate. Example: two group levels with
		/// Sum(Price) and Avg(Price) give columns 0 and 1 for the groups, 2 for the count, 3 for
		/// Sum(Price) and 4 for Count(Price); the second Sum(Price) is skipped as a duplicate.
		/// </summary>
		private XpoListSourceGroupInfo CreateGroups(List<XpoServerModeGridAggregateItem> groupsSummaryInfo, List<XpoServerModeGridAggregateItem> totalSummaryInfo) {
			CriteriaOperatorCollection what = new CriteriaOperatorCollection();
			CriteriaOperatorCollection groupBy = new CriteriaOperatorCollection();
			SortingCollection sorting = new SortingCollection();
			// The first GroupCount entries of SortInfo are taken as the grouping columns, in
			// nesting order.
			for(int i = 0; i < GroupCount; i++) {
				XpoServerModeGridSortInfo si = SortInfo[i];
				what.Add(si.Expression);
				groupBy.Add(si.Expression);
				sorting.Add(new SortProperty(si.Expression, si.Direction));
			}
			int keyNumber = what.Count;
			what.Add(new AggregateOperand((string)null, (string)null, Aggregate.Count, null));
			Dictionary<AggregateFieldDescriptor, int> aggregateFieldNumbers = new Dictionary<AggregateFieldDescriptor, int>();
			foreach(AggregateFieldDescriptor afd in PrepareAggregateDescriptors(groupsSummaryInfo, totalSummaryInfo)) {
				if(!aggregateFieldNumbers.ContainsKey(afd)) {
					aggregateFieldNumbers.Add(afd, what.Count);
					what.Add(new AggregateOperand((OperandProperty)null, afd.Expression, afd.AggregateType, null));
				}
			}
			IList selection;
			try {
				// Grouping and sorting by the same expressions keeps the rows of each outer group
				// adjacent, which Fill relies on when it splits them.
				selection = Session.SelectData(ClassInfo, what, Filter, groupBy, null, false, 0, sorting);
			} catch(Exception e) {
				// When the handler does not ask for a rethrow, the empty selection produces a tree
				// with zero rows.
				if(NeedRethrowException(e))
					throw;
				else
					selection = new object[] { };
			}
			XpoListSourceGroupInfo result = new XpoListSourceGroupInfo();
			int currentTopRecord = 0;
			int currentGroupIndex = 0;
			// Depth -1 marks the root; both counters advance through the recursion by reference.
			Fill(result, -1, GroupCount, ref currentGroupIndex, ref currentTopRecord, selection, keyNumber, aggregateFieldNumbers, groupsSummaryInfo, totalSummaryInfo);
			return result;
		}
		/// <summary>
		/// Two rows belong to the same group at currentDepth when their columns 0..currentDepth all
		/// match.
		/// </summary>
		private static bool IsSameGroup(IList row1, IList row2, int currentDepth) {
			for(int i = currentDepth; i >= 0; i--) {
				if(!IsValuesEqual(row1[i], row2[i])) {
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Builds the tree recursively by consuming selection rows in order; each row is one leaf
		/// group. currentGroupIndex is the next unread row, and currentTopRecord is the running
		/// flat index used for StartIndex. Example: rows (A,x,3), (A,y,2), (B,x,4) give A starting
		/// at 0 with children x(0,3) and y(3,2), then B starting at 5 with x(5,4), for a total of
		/// 9.
		/// </summary>
		private void Fill(XpoListSourceGroupInfo currentGroup, int currentDepth, int groupsCount, ref int currentGroupIndex, ref int currentTopRecord, IList data, int countIndex, Dictionary<AggregateFieldDescriptor
			, int> aggregateIndexes, List<XpoServerModeGridAggregateItem> groupSummaryInfo, List<XpoServerModeGridAggregateItem> totalSummayInfo) {
			currentGroup.StartIndex = currentTopRecord;
			currentGroup.Level = currentDepth;
			currentGroup.StartIndex = currentTopRecord;
			if(currentDepth < 0) {
				currentGroup.GroupValue = null;
			} else {
				// The group value comes from this group's first row, at the column for this depth.
				var thisGroupValue = ((object[])data[currentGroupIndex])[currentDepth];
				// For this grouping column, the raw key is replaced by the object loaded from the
				// session.
				if(thisGroupValue != null && SortInfo[currentDepth].SubstituteKeyWithObjectClassInfo != null) {
					thisGroupValue = Session.GetObjectByKey(SortInfo[currentDepth].SubstituteKeyWithObjectClassInfo, thisGroupValue);
				}
				currentGroup.GroupValue = thisGroupValue;
			}
			int nextDepth = currentDepth + 1;
			currentGroup.ChildrenGroups = new List<ListSourceGroupInfo>();
			int currentGroupFirstIndex = currentGroupIndex;
			if(currentGroupIndex >= data.Count) {
				currentGroup.ChildDataRowCount = 0;
			}
			else if(nextDepth >= groupsCount) {
				// At a leaf, the count column gives the row count and exactly one selection row is
				// consumed. With GroupCount 0 the root itself is the leaf.
				currentGroup.ChildDataRowCount = (int)((object[])data[currentGroupIndex])[countIndex];
				currentTopRecord += currentGroup.ChildDataRowCount;
				currentGroupIndex++;
			}
			else {
				// Adds at least one child, then stops when the rows run out or the next row's
				// group prefix differs. The root never checks the prefix, so it consumes every
				// row.
				for(; ; ) {
					XpoListSourceGroupInfo childGroup = new XpoListSourceGroupInfo();
					Fill(childGroup, nextDepth, groupsCount, ref currentGroupIndex, ref currentTopRecord, data, countIndex, aggregateIndexes, groupSummaryInfo, totalSummayInfo);
					currentGroup.ChildDataRowCount += childGroup.ChildDataRowCount;
					currentGroup.ChildrenGroups.Add(childGroup);
					if(currentGroupIndex >= data.Count)
						break;
					if(currentGroup.ChildrenGroups.Count > 0 && currentDepth >= 0 && !IsSameGroup((IList)data[currentGroupFirstIndex], (IList)data[currentGroupIndex], currentDepth))
						break;
				}
			}
			// Selection rows from currentGroupFirstIndex up to, but not including,
			// currentGroupIndex are exactly this group's leaf rows.
			FillAggregates(currentGroup.Summary, currentGroup, data, currentGroupFirstIndex, currentGroupIndex, aggregateIndexes, groupSummaryInfo);
			// Total summaries are filled only for the root.
			if(currentDepth < 0)
				FillAggregates(currentGroup.TotalSummary, currentGroup, data, currentGroupFirstIndex, currentGroupIndex, aggregateIndexes, totalSummayInfo);
		}
		/// <summary>
		/// Count(*) items take the group's row count directly. Other items re-aggregate the partial
		/// aggregates of the window rows, which are copied once, only when first needed. If
		/// evaluation throws, the exception text is stored as the value.
		/// </summary>
		private static void FillAggregates(Dictionary<object, object> destinaion, XpoListSourceGroupInfo currentGroup, IList data, int windowStart, int nextWindowStart, Dictionary<AggregateFieldDescriptor, int> aggregateIndexes, List<XpoServerModeGridAggregateItem> summaryInfo) {
			if(summaryInfo.Count == 0)
				return;
			ArrayList thisGroupData = null;
			foreach(XpoServerModeGridAggregateItem si in summaryInfo) {
				if(ReferenceEquals(si.Expression, null)) {
					destinaion.Add(si.Key, currentGroup.ChildDataRowCount);
				}
				else {
					if(thisGroupData == null) {
						thisGroupData = new ArrayList();
						for(int i = windowStart; i < nextWindowStart; i++) {
							thisGroupData.Add(data[i]);
						}
					}
					ExpressionEvaluatorCore e = new ExpressionEvaluatorCore(true);
					CriteriaOperator expression = BuildAggregateEvaluationExpression(si, aggregateIndexes);
					object res;
					try {
						res = e.Evaluate(new EvaluatorContext(new AggregateEvaluatorContextDescriptor(), thisGroupData), expression);
					} catch(Exception ex) {
						res = ex.ToString();
					}
					destinaion.Add(si.Key, res);
				}
			}
		}
		/// <summary>
		/// Combines per-row partial aggregates: counts and sums are summed, mins take the Min and
		/// maxes the Max. Avg divides the summed sums by the summed counts; for example, partials
		/// Sum 10/Count 2 and Sum 20/Count 3 give 30 / 5 = 6. The collection name is ignored by the
		/// descriptor, which enumerates the row list directly.
		/// </summary>
		private static CriteriaOperator BuildAggregateEvaluationExpression(XpoServerModeGridAggregateItem si, Dictionary<AggregateFieldDescriptor, int> aggregateIndexes) {
			switch(si.AggregateType) {
				case Aggregate.Avg:
					return new OperandProperty("VirtualRoot")[(CriteriaOperator)null].Sum(BuildPropertyForAggregate(aggregateIndexes, Aggregate.Sum, si.Expression)) / new OperandProperty("VirtualRoot")[(CriteriaOperator)null].Sum(BuildPropertyForAggregate(aggregateIndexes, Aggregate.Count, si.Expression));
				case Aggregate.Count:
					return new AggregateOperand(new OperandProperty("VirtualRoot"), BuildPropertyForAggregate(aggregateIndexes, si.AggregateType, si.Expression), Aggregate.Sum, null);
				case Aggregate.Min:
				case Aggregate.Max:
				case Aggregate.Sum:
					return new AggregateOperand(new OperandProperty("VirtualRoot"), BuildPropertyForAggregate(aggregateIndexes, si.AggregateType, si.Expression), si.AggregateType, null);
				default:
					throw new InvalidOperationException();
			}
		}
		/// <summary>
		/// The property name is the column index as text, and AggregateEvaluatorContextDescriptor
		/// parses it back to read that column.
		/// </summary>
		private static OperandProperty BuildPropertyForAggregate(Dictionary<AggregateFieldDescriptor, int> aggregateIndexes, Aggregate agg, CriteriaOperator expression) {
			return new OperandProperty(aggregateIndexes[new AggregateFieldDescriptor(expression, agg)].ToString());
		}
		public Dictionary<object, object> GetTotalSummary() {
			return TopGroup.TotalSummary;
		}
		/// <summary>
		/// A null parent returns the top-level groups.
		/// </summary>
		public List<ListSourceGroupInfo> GetGroupInfo(ListSourceGroupInfo parentGroup) {
			if(parentGroup == null)
				return TopGroup.ChildrenGroups;
			return ((XpoListSourceGroupInfo)parentGroup).ChildrenGroups;
		}
		public int Count {
			get {
				return TopGroup.ChildDataRowCount;
			}
		}
		public static bool IsValuesEqual(object a, object b) {
			return Equals(a, b);
		}
		/// <summary>
		/// Follows the group values one level at a time. An empty list returns the root, and any
		/// unmatched value returns null.
		/// </summary>
		public XpoListSourceGroupInfo GetGroupByGroupValues(params object[] values) {
			return GetGroupByGroupValues(values, 0, TopGroup);
		}
		static XpoListSourceGroupInfo GetGroupByGroupValues(object[] values, int currentPosInValues, XpoListSourceGroupInfo currentGi) {
			if(values.Length <= currentPosInValues) {
				return currentGi;
			}
			object value = values[currentPosInValues];
			foreach(XpoListSourceGroupInfo child in currentGi.ChildrenGroups) {
				if(IsValuesEqual(value, (object)child.GroupValue)) {
					return GetGroupByGroupValues(values, currentPosInValues + 1, child);
				}
			}
			return null;
		}
		/// <summary>
		/// Returns the flat index of the row with this key, or -1. An ungrouped cache under 100000
		/// rows scans all rows directly. Otherwise the server is asked for the row's group values
		/// under the key and the filter, and only that group is scanned. A key that the server has
		/// but the cache cannot place triggers HaraKiri.
		/// </summary>
		public virtual int GetRowIndexByKey(object key) {
			XpoListSourceGroupInfo group;
			bool firstTimeKeyRequested = false;
			if(GroupCount == 0 && TopGroup.ChildDataRowCount < 100000) {
				group = TopGroup;
			}
			else {
				// With no grouping, only the key is selected, so the query just confirms that the
				// row exists.
				CriteriaOperatorCollection what = new CriteriaOperatorCollection();
				for(int i = 0; i < GroupCount; i++) {
					what.Add(SortInfo[i].Expression);
				}
				if(GroupCount == 0) {
					what.Add(KeyExpression);
				}
				CriteriaOperator where = KeyExpression;
				if(key == null) {
					where = where.IsNull();
				}
				else {
					where = where == new OperandValue(key);
				}
				where = where & Filter;
				IList data;
				try {
					// Fetches at most one row.
					data = Session.SelectData(ClassInfo, what, where, false, 1, null);
				} catch(Exception e) {
					if(NeedRethrowException(e))
						throw;
					else
						return -1;
				}
				if(data.Count == 0) {
					return -1;
				}
				firstTimeKeyRequested = true;
				if(GroupCount == 0) {
					group = TopGroup;
				}
				else {
					IList row = (IList)data[0];
					ArrayList groupValues = new ArrayList(row.Count);
					// Applies the same key-to-object substitution as Fill, so the values compare
					// equal to the stored GroupValue.
					for(int i = 0; i < row.Count; i++) {
						var thisVal = row[i];
						object substituted;
						if(thisVal != null && SortInfo[i].SubstituteKeyWithObjectClassInfo != null) {
							substituted = Session.GetObjectByKey(SortInfo[i].SubstituteKeyWithObjectClassInfo, thisVal);
						}
						else
							substituted = thisVal;
						groupValues.Add(substituted);
					}
					group = GetGroupByGroupValues(groupValues.ToArray());
					if(group == null) {
						HaraKiri();
						return -1;
					}
				}
			}
			// Scans only the group's range, calling the subclass GetRowKey for each index.
			for(int index = group.StartIndex; index < group.StartIndex + group.ChildDataRowCount; index++) {
				if(IsValuesEqual(key, GetRowKey(index)))
					return index;
			}
			// The server confirmed the row exists, but it was not found in the cached range, so
			// the cache is reset.
			if(firstTimeKeyRequested)
				HaraKiri();
			return -1;
		}
		public bool IsDead {
			get {
				return HaraKiriPull == null;
			}
		}
		/// <summary>
		/// Clears the field before invoking the callback, so it runs at most once, even if it calls
		/// back into this method.
		/// </summary>
		public void HaraKiri() {
			HardResetDelegate d = HaraKiriPull;
			HaraKiriPull = null;
			if(d != null)
				d();
		}
		/// <summary>
		/// Returns the path from the root down to the leaf group that contains the flat index.
		/// </summary>
		protected List<XpoListSourceGroupInfo> GetGroupsForRow(int index) {
			List<XpoListSourceGroupInfo> result = new List<XpoListSourceGroupInfo>();
			FillGroupsForRow(index, result, TopGroup);
			return result;
		}
		static void FillGroupsForRow(int targetIndex, List<XpoListSourceGroupInfo> result, XpoListSourceGroupInfo currentGroup) {
			result.Add(currentGroup);
			if(currentGroup.ChildrenGroups == null || currentGroup.ChildrenGroups.Count == 0)
				return;
			foreach(XpoListSourceGroupInfo child in currentGroup.ChildrenGroups) {
				// A child covers the half-open range from StartIndex to StartIndex +
				// ChildDataRowCount.
				if(child.StartIndex <= targetIndex && child.ChildDataRowCount + child.StartIndex > targetIndex) {
					FillGroupsForRow(targetIndex, result, child);
					return;
				}
			}
			// Reached when a group has children but none of them covers the index, such as an
			// index beyond Count.
			throw new InvalidOperationException("internal error: can't find group for row");
		}
		/// <summary>
		/// Skips groups[0], the root; groups[i] is matched against SortInfo[i-1], using IsNull for
		/// a null value. The conditions are combined with AND.
		/// </summary>
		protected CriteriaOperator BuildGroupCriteria(List<XpoListSourceGroupInfo> groups) {
			CriteriaOperator result = null;
			for(int i = 1; i < groups.Count; i++) {
				object groupValue = groups[i].GroupValue;
				CriteriaOperator crit = SortInfo[i - 1].Expression;
				if(groupValue == null) {
					crit = crit.IsNull();
				}
				else {
					crit = crit == new OperandValue(groupValue);
				}
				result &= crit;
			}
			return result;
		}
		/// <summary>
		/// Built on first use and cached, since SortInfo and GroupCount are readonly.
		/// </summary>
		protected SortingCollection GetGroupSorting() {
			if(inGroupSorting == null) {
				inGroupSorting = BuildInGroupSorting();
			}
			return inGroupSorting;
		}
		/// <summary>
		/// Uses the sort entries after the grouping columns. The key is appended when it is absent,
		/// in the last entry's direction (ascending if there are none), so rows inside a group have
		/// a fixed order.
		/// </summary>
		SortingCollection BuildInGroupSorting() {
			bool keyPresent = false;
			SortingCollection sorting = new SortingCollection();
			DevExpress.ZenmeRix.Controls.Xpo.DB.SortingDirection keyDirection = DevExpress.ZenmeRix.Controls.Xpo.DB.SortingDirection.Ascending;
			for(int i = GroupCount; i < SortInfo.Count; i++) {
				XpoServerModeGridSortInfo si = SortInfo[i];
				if(object.Equals(KeyExpression, si.Expression)) {
					keyPresent = true;
				}
				sorting.Add(new SortProperty(si.Expression, si.Direction));
				keyDirection = si.Direction;
			}
			if(!keyPresent) {
				sorting.Add(new SortProperty(KeyExpression, keyDirection));
			}
			return sorting;
		}
		/// <summary>
		/// Raises the event; returns true only when a handler has set the action to Rethrow.
		/// </summary>
		protected bool NeedRethrowException(Exception e) {
			ServerExceptionThrownEventArgs ar = new ServerExceptionThrownEventArgs(e);
			if(ServerExceptionThrown != null)
				ServerExceptionThrown(this, ar);
			return ar.Action == ServerExceptionThrownAction.Rethrow;
		}
		/// <summary>
		/// Evaluates over selection rows: each source is an object[], property paths are column
		/// indexes, and collection names are ignored.
		/// </summary>
		class AggregateEvaluatorContextDescriptor : EvaluatorContextDescriptor {
			public override IEnumerable GetCollectionContexts(object source, string collectionName) {
				return new CollectionContexts(this, (IEnumerable)source);
			}
			public override EvaluatorContext GetNestedContext(object source, string propertyPath) {
				return new EvaluatorContext(this, source);
			}
			public override object GetPropertyValue(object source, EvaluatorProperty propertyPath) {
				object[] data = (object[])source;
				return data[int.Parse(propertyPath.PropertyPath)];
			}
		}
		/// <summary>
		/// Private; its only subscriber is the handler passed to the constructor.
		/// </summary>
		private event ServerExceptionThrownEventHandler ServerExceptionThrown;
	}
}
