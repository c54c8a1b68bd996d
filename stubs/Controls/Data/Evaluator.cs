// Stand-in for the control suite's criteria evaluator (DevExpress.ZenmeRix.Controls.Data.Filtering.Helpers):
// computes a criteria expression over an object, reading its properties and collections through a descriptor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace DevExpress.ZenmeRix.Controls.Data.Filtering.Helpers {
	public class EvaluatorProperty {
		public EvaluatorProperty(string propertyPath) { PropertyPath = propertyPath; }
		public string PropertyPath { get; private set; }
	}

	/// <summary>
	/// How an evaluator reads the objects it works on: their properties, nested objects and collections.
	/// </summary>
	public abstract class EvaluatorContextDescriptor {
		public abstract object GetPropertyValue(object source, EvaluatorProperty propertyPath);
		public abstract EvaluatorContext GetNestedContext(object source, string propertyPath);
		public abstract IEnumerable GetCollectionContexts(object source, string collectionName);
	}

	/// <summary>
	/// Reads the public properties of plain objects.
	/// </summary>
	public class EvaluatorContextDescriptorDefault : EvaluatorContextDescriptor {
		public override object GetPropertyValue(object source, EvaluatorProperty propertyPath) {
			object value = source;
			foreach(string name in propertyPath.PropertyPath.Split('.')) {
				if(value == null) return null;
				PropertyDescriptor property = TypeDescriptor.GetProperties(value).Find(name, false);
				if(property == null) throw new ArgumentException("No property " + name + " in " + value.GetType().Name + ".");
				value = property.GetValue(value);
			}
			return value;
		}
		public override EvaluatorContext GetNestedContext(object source, string propertyPath) {
			object nested = GetPropertyValue(source, new EvaluatorProperty(propertyPath));
			return nested == null ? null : new EvaluatorContext(this, nested);
		}
		public override IEnumerable GetCollectionContexts(object source, string collectionName) {
			IEnumerable collection = GetPropertyValue(source, new EvaluatorProperty(collectionName)) as IEnumerable;
			return collection == null ? null : new CollectionContexts(this, collection);
		}
	}

	public class EvaluatorContext {
		public EvaluatorContext(EvaluatorContextDescriptor descriptor, object source) { Descriptor = descriptor; Source = source; }
		public EvaluatorContextDescriptor Descriptor { get; private set; }
		public object Source { get; private set; }
		public object GetPropertyValue(EvaluatorProperty property) { return Descriptor.GetPropertyValue(Source, property); }
	}

	/// <summary>
	/// The elements of a collection, each as a context of the same descriptor.
	/// </summary>
	public class CollectionContexts : IEnumerable {
		readonly EvaluatorContextDescriptor descriptor;
		readonly IEnumerable source;
		public CollectionContexts(EvaluatorContextDescriptor descriptor, IEnumerable source) { this.descriptor = descriptor; this.source = source; }
		public IEnumerator GetEnumerator() {
			foreach(object item in source) yield return new EvaluatorContext(descriptor, item);
		}
	}

	/// <summary>
	/// Computes criteria: comparisons, arithmetic, logic, and aggregates over collections.
	/// </summary>
	public class ExpressionEvaluatorCore : ICriteriaVisitor {
		readonly bool caseSensitive;
		EvaluatorContext context;
		public ExpressionEvaluatorCore(bool caseSensitive) { this.caseSensitive = caseSensitive; }
		public object Evaluate(EvaluatorContext context, CriteriaOperator criteria) {
			EvaluatorContext saved = this.context;
			this.context = context;
			try { return ReferenceEquals(criteria, null) ? null : criteria.Accept(this); } finally { this.context = saved; }
		}
		/// <summary>
		/// Whether the criteria hold for the context; no criteria always hold.
		/// </summary>
		public bool Fit(EvaluatorContext context, CriteriaOperator criteria) {
			return ReferenceEquals(criteria, null) || true.Equals(Evaluate(context, criteria));
		}
		object Eval(CriteriaOperator criteria) { return Evaluate(context, criteria); }
		public object Visit(OperandValue operand) { return operand.Value; }
		public object Visit(OperandProperty operand) { return context.GetPropertyValue(new EvaluatorProperty(operand.PropertyName)); }
		public object Visit(BinaryOperator operand) {
			object left = Eval(operand.LeftOperand), right = Eval(operand.RightOperand);
			switch(operand.OperatorType) {
				case BinaryOperatorType.Equal: return Compare(left, right) == 0;
				case BinaryOperatorType.NotEqual: return Compare(left, right) != 0;
				case BinaryOperatorType.Greater: return Compare(left, right) > 0;
				case BinaryOperatorType.Less: return Compare(left, right) < 0;
				case BinaryOperatorType.GreaterOrEqual: return Compare(left, right) >= 0;
				case BinaryOperatorType.LessOrEqual: return Compare(left, right) <= 0;
			}
			if(left == null || right == null) return null;
			if(operand.OperatorType == BinaryOperatorType.Plus && (left is string || right is string)) return Convert.ToString(left) + Convert.ToString(right);
			decimal a = Convert.ToDecimal(left, CultureInfo.InvariantCulture), b = Convert.ToDecimal(right, CultureInfo.InvariantCulture);
			switch(operand.OperatorType) {
				case BinaryOperatorType.Plus: return a + b;
				case BinaryOperatorType.Minus: return a - b;
				case BinaryOperatorType.Multiply: return a * b;
				case BinaryOperatorType.Divide: return a / b;
				default: return a % b;
			}
		}
		public object Visit(UnaryOperator operand) {
			object value = Eval(operand.Operand);
			switch(operand.OperatorType) {
				case UnaryOperatorType.IsNull: return value == null || value is DBNull;
				case UnaryOperatorType.Not: return value == null ? (object)null : !(bool)value;
				default: return value == null ? (object)null : -Convert.ToDecimal(value, CultureInfo.InvariantCulture);
			}
		}
		public object Visit(GroupOperator operand) {
			bool and = operand.OperatorType == GroupOperatorType.And;
			foreach(CriteriaOperator item in operand.Operands)
				if(true.Equals(Eval(item)) != and) return !and;
			return and;
		}
		public object Visit(BetweenOperator operand) {
			object value = Eval(operand.TestExpression);
			return Compare(value, Eval(operand.BeginExpression)) >= 0 && Compare(value, Eval(operand.EndExpression)) <= 0;
		}
		public object Visit(InOperator operand) {
			object value = Eval(operand.LeftOperand);
			foreach(CriteriaOperator item in operand.Operands) if(Compare(value, Eval(item)) == 0) return true;
			return false;
		}
		public object Visit(AggregateOperand operand) {
			if(operand.IsTopLevel) throw new InvalidOperationException("A top-level aggregate needs the rows of a group: " + operand);
			IEnumerable contexts = context.Descriptor.GetCollectionContexts(context.Source, operand.CollectionProperty.PropertyName);
			List<object> values = new List<object>();
			int count = 0;
			if(contexts != null) {
				foreach(EvaluatorContext element in contexts) {
					if(!Fit(element, operand.Condition)) continue;
					count++;
					if(!ReferenceEquals(operand.AggregatedExpression, null)) {
						object value = Evaluate(element, operand.AggregatedExpression);
						if(value != null && !(value is DBNull)) values.Add(value);
					}
				}
			}
			return Aggregates.Compute(operand.AggregateType, count, values);
		}
		/// <summary>
		/// Compares two values: numbers as numbers, text by the evaluator's case rule, null before everything.
		/// </summary>
		public int Compare(object left, object right) {
			if(left == null || right == null) return left == null ? (right == null ? 0 : -1) : 1;
			if(IsNumber(left) && IsNumber(right)) return Convert.ToDecimal(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(right, CultureInfo.InvariantCulture));
			if(left is string || right is string) return string.Compare(Convert.ToString(left), Convert.ToString(right), caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
			return Comparer.Default.Compare(left, right);
		}
		static bool IsNumber(object value) { return value is byte || value is short || value is int || value is long || value is float || value is double || value is decimal; }
	}

	/// <summary>
	/// The aggregate of the values of a group: Sum and Avg add them as numbers, Min and Max compare them.
	/// </summary>
	public static class Aggregates {
		public static object Compute(Aggregate aggregate, int count, IList<object> values) {
			switch(aggregate) {
				case Aggregate.Exists: return count > 0;
				case Aggregate.Count: return count;
				case Aggregate.Sum:
				case Aggregate.Avg:
					if(values.Count == 0) return null;
					decimal sum = 0;
					foreach(object value in values) sum += Convert.ToDecimal(value, CultureInfo.InvariantCulture);
					return aggregate == Aggregate.Sum ? sum : sum / values.Count;
				default:
					object best = null;
					foreach(object value in values) {
						int order = best == null ? 0 : Comparer.Default.Compare(value, best);
						if(best == null || (aggregate == Aggregate.Max ? order > 0 : order < 0)) best = value;
					}
					return best;
			}
		}
	}
}
