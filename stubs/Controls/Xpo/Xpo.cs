// Stand-in for the control suite's object persistence (DevExpress.ZenmeRix.Controls.Xpo) as far as the server-mode
// grid fragment (part 062) needs it: a session over the objects it holds that selects, groups, aggregates and
// sorts their data by criteria, the class and key metadata, and the grid's sort, summary and group descriptions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.ZenmeRix.Controls.Data;
using DevExpress.ZenmeRix.Controls.Data.Filtering;
using DevExpress.ZenmeRix.Controls.Data.Filtering.Helpers;
using DevExpress.ZenmeRix.Controls.Xpo.DB;
using DevExpress.ZenmeRix.Controls.Xpo.Metadata;

namespace DevExpress.ZenmeRix.Controls.Data {
	/// <summary>
	/// A group of a grid's rows: its value, where its rows start, how many there are and its child groups.
	/// </summary>
	public class ListSourceGroupInfo {
		public object GroupValue { get; set; }
		public int Level { get; set; }
		public int ChildDataRowCount { get; set; }
	}
}

namespace DevExpress.ZenmeRix.Controls.Xpo.DB {
	public enum SortingDirection { Ascending, Descending }
}

namespace DevExpress.ZenmeRix.Controls.Xpo.Metadata {
	public class XPMemberInfo {
		readonly PropertyDescriptor property;
		internal XPMemberInfo(PropertyDescriptor property) { this.property = property; }
		public string Name { get { return property.Name; } }
		public object GetValue(object obj) { return property.GetValue(obj); }
	}

	/// <summary>
	/// A persistent class: its type and its key member, the property named Oid or else ID.
	/// </summary>
	public class XPClassInfo {
		readonly Type classType;
		public XPClassInfo(Type classType) { this.classType = classType; }
		public XPMemberInfo KeyProperty {
			get {
				PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(classType);
				PropertyDescriptor key = properties.Find("Oid", true) ?? properties.Find("ID", true);
				if(key == null) throw new InvalidOperationException("The class " + classType.Name + " has no key property.");
				return new XPMemberInfo(key);
			}
		}
		/// <summary>
		/// Throws for an abstract class, whose objects cannot be selected.
		/// </summary>
		public void CheckAbstractReference() {
			if(classType.IsAbstract) throw new InvalidOperationException("The class " + classType.Name + " is abstract.");
		}
		public bool IsInstance(object obj) { return classType.IsInstanceOfType(obj); }
	}
}

namespace DevExpress.ZenmeRix.Controls.Xpo {
	public class SortProperty {
		public SortProperty(CriteriaOperator property, SortingDirection direction) { Property = property; Direction = direction; }
		public CriteriaOperator Property { get; private set; }
		public SortingDirection Direction { get; private set; }
	}
	public class SortingCollection : List<SortProperty> { }

	/// <summary>
	/// The objects saved in it, and the queries over them.
	/// </summary>
	public class Session {
		readonly List<object> objects = new List<object>();
		readonly ExpressionEvaluatorCore evaluator = new ExpressionEvaluatorCore(false);
		readonly EvaluatorContextDescriptor descriptor = new EvaluatorContextDescriptorDefault();
		public void Save(object obj) { if(!objects.Contains(obj)) objects.Add(obj); }
		public void Delete(object obj) { objects.Remove(obj); }
		public object GetObjectByKey(XPClassInfo classInfo, object key) {
			XPMemberInfo member = classInfo.KeyProperty;
			foreach(object obj in objects) if(classInfo.IsInstance(obj) && Equals(member.GetValue(obj), key)) return obj;
			return null;
		}
		public IList SelectData(XPClassInfo classInfo, CriteriaOperatorCollection properties, CriteriaOperator criteria, bool selectDeleted, int topSelectedRecords, SortingCollection sorting) {
			return SelectData(classInfo, properties, criteria, null, null, selectDeleted, topSelectedRecords, sorting);
		}
		/// <summary>
		/// The values of the properties for each object of the class that meets the criteria, or for each group
		/// of them by the group properties (then aggregates without a collection count and sum the group; with
		/// such aggregates and no group properties, all the objects make one group), in the sort order, the first
		/// topSelectedRecords rows (all for zero).
		/// </summary>
		public IList SelectData(XPClassInfo classInfo, CriteriaOperatorCollection properties, CriteriaOperator criteria, CriteriaOperatorCollection groupProperties,
			CriteriaOperator groupCriteria, bool selectDeleted, int topSelectedRecords, SortingCollection sorting) {
			List<List<object>> groups = new List<List<object>>();
			Dictionary<string, List<object>> byKey = new Dictionary<string, List<object>>();
			bool grouped = groupProperties != null && groupProperties.Count > 0;
			bool aggregated = !grouped && properties.Exists(property => property is AggregateOperand && ((AggregateOperand)property).IsTopLevel);
			if(aggregated) groups.Add(new List<object>());
			foreach(object obj in objects) {
				if(!classInfo.IsInstance(obj) || !evaluator.Fit(new EvaluatorContext(descriptor, obj), criteria)) continue;
				if(aggregated) { groups[0].Add(obj); continue; }
				if(!grouped) { groups.Add(new List<object> { obj }); continue; }
				List<object> values = new List<object>();
				foreach(CriteriaOperator property in groupProperties) values.Add(evaluator.Evaluate(new EvaluatorContext(descriptor, obj), property));
				string key = string.Join("\u0001", values.ConvertAll(value => value == null ? "\u0002" : value.GetType().Name + ":" + value));
				List<object> group;
				if(!byKey.TryGetValue(key, out group)) { byKey.Add(key, group = new List<object>()); groups.Add(group); }
				group.Add(obj);
			}
			List<List<object>> kept = groups.FindAll(group => !(grouped || aggregated) || ReferenceEquals(groupCriteria, null) || true.Equals(EvaluateOnGroup(group, groupCriteria)));
			if(sorting != null && sorting.Count > 0) kept = StableSort(kept, sorting);
			List<object[]> rows = kept.ConvertAll(group => {
				object[] row = new object[properties.Count];
				for(int i = 0; i < row.Length; i++) row[i] = EvaluateOnGroup(group, properties[i]);
				return row;
			});
			if(topSelectedRecords > 0 && rows.Count > topSelectedRecords) rows.RemoveRange(topSelectedRecords, rows.Count - topSelectedRecords);
			return rows.ToArray();
		}
		List<List<object>> StableSort(List<List<object>> groups, SortingCollection sorting) {
			List<object[]> keys = groups.ConvertAll(group => sorting.ConvertAll(sort => EvaluateOnGroup(group, sort.Property)).ToArray());
			List<int> order = new List<int>();
			for(int i = 0; i < groups.Count; i++) order.Add(i);
			order.Sort((a, b) => {
				for(int j = 0; j < sorting.Count; j++) {
					int result = evaluator.Compare(keys[a][j], keys[b][j]);
					if(result != 0) return sorting[j].Direction == SortingDirection.Descending ? -result : result;
				}
				return a.CompareTo(b);
			});
			return order.ConvertAll(i => groups[i]);
		}
		/// <summary>
		/// A property's value over a group: an aggregate without a collection is over the group's objects, any
		/// other expression is read from the group's first object.
		/// </summary>
		object EvaluateOnGroup(List<object> group, CriteriaOperator property) {
			AggregateOperand aggregate = property as AggregateOperand;
			if(!ReferenceEquals(aggregate, null) && aggregate.IsTopLevel) {
				List<object> values = new List<object>();
				int count = 0;
				foreach(object obj in group) {
					EvaluatorContext element = new EvaluatorContext(descriptor, obj);
					if(!evaluator.Fit(element, aggregate.Condition)) continue;
					count++;
					if(ReferenceEquals(aggregate.AggregatedExpression, null)) continue;
					object value = evaluator.Evaluate(element, aggregate.AggregatedExpression);
					if(value != null) values.Add(value);
				}
				return Aggregates.Compute(aggregate.AggregateType, count, values);
			}
			return group.Count == 0 ? null : evaluator.Evaluate(new EvaluatorContext(descriptor, group[0]), property);
		}
	}
}

namespace DevExpress.ZenmeRix.Controls.Xpo.Helpers {
	public delegate void HardResetDelegate();
	public enum ServerExceptionThrownAction { Skip, Rethrow }
	public class ServerExceptionThrownEventArgs : EventArgs {
		public ServerExceptionThrownEventArgs(Exception exception) { Exception = exception; Action = ServerExceptionThrownAction.Rethrow; }
		public Exception Exception { get; private set; }
		public ServerExceptionThrownAction Action { get; set; }
	}
	public delegate void ServerExceptionThrownEventHandler(object sender, ServerExceptionThrownEventArgs e);

	public class XpoServerModeGridSortInfo {
		public XpoServerModeGridSortInfo(CriteriaOperator expression, SortingDirection direction) { Expression = expression; Direction = direction; }
		public CriteriaOperator Expression { get; private set; }
		public SortingDirection Direction { get; private set; }
		/// <summary>
		/// When the column groups by a reference, the class of the referenced objects that its keys stand for.
		/// </summary>
		public XPClassInfo SubstituteKeyWithObjectClassInfo { get; set; }
	}

	public class XpoServerModeGridAggregateItem {
		public XpoServerModeGridAggregateItem(object key, CriteriaOperator expression, Aggregate aggregateType) { Key = key; Expression = expression; AggregateType = aggregateType; }
		public object Key { get; private set; }
		public CriteriaOperator Expression { get; private set; }
		public Aggregate AggregateType { get; private set; }
	}

	public class XpoListSourceGroupInfo : ListSourceGroupInfo {
		public int StartIndex { get; set; }
		public List<ListSourceGroupInfo> ChildrenGroups { get; set; }
		public Dictionary<object, object> Summary { get; } = new Dictionary<object, object>();
		public Dictionary<object, object> TotalSummary { get; } = new Dictionary<object, object>();
	}

	/// <summary>
	/// What a server-mode grid shows: the objects of a class in a session that meet its criteria, sorted and
	/// grouped by its first GroupCount sort columns, with its group and total summaries. HaraKiriInvoker is
	/// called when a cache of its data finds it out of date.
	/// </summary>
	public class XpoServerModeGridDataSourceBase {
		public XpoServerModeGridDataSourceBase(Session session, XPClassInfo classInfo) {
			Session = session; ClassInfo = classInfo;
			SortInfo = new List<XpoServerModeGridSortInfo>();
			SummaryInfo = new List<XpoServerModeGridAggregateItem>();
			TotalSummaryInfo = new List<XpoServerModeGridAggregateItem>();
		}
		public Session Session { get; private set; }
		public XPClassInfo ClassInfo { get; private set; }
		public CriteriaOperator FullCriteria { get; set; }
		public List<XpoServerModeGridSortInfo> SortInfo { get; private set; }
		public int GroupCount { get; set; }
		public List<XpoServerModeGridAggregateItem> SummaryInfo { get; private set; }
		public List<XpoServerModeGridAggregateItem> TotalSummaryInfo { get; private set; }
		public event EventHandler Reset;
		public void HaraKiriInvoker() { if(Reset != null) Reset(this, EventArgs.Empty); }
	}
}
