// Stand-in for the control suite's filter criteria (DevExpress.ZenmeRix.Controls.Data.Filtering): a criteria
// expression tree (properties, values, operators, aggregates over collections), its text form and its visitors.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace DevExpress.ZenmeRix.Controls.Data.Filtering {
	public enum Aggregate { Exists, Count, Max, Min, Avg, Sum }
	public enum BinaryOperatorType { Equal, NotEqual, Greater, Less, LessOrEqual, GreaterOrEqual, Plus, Minus, Multiply, Divide, Modulo }
	public enum UnaryOperatorType { IsNull, Not, Minus }
	public enum GroupOperatorType { And, Or }

	public interface ICriteriaVisitor {
		object Visit(OperandValue operand);
		object Visit(OperandProperty operand);
		object Visit(BinaryOperator operand);
		object Visit(UnaryOperator operand);
		object Visit(GroupOperator operand);
		object Visit(BetweenOperator operand);
		object Visit(InOperator operand);
		object Visit(AggregateOperand operand);
	}

	/// <summary>
	/// A node of a criteria expression. Two criteria are equal when their text forms are.
	/// </summary>
	public abstract class CriteriaOperator {
		public abstract object Accept(ICriteriaVisitor visitor);
		public static string ToString(CriteriaOperator criteria) {
			return ReferenceEquals(criteria, null) ? string.Empty : (string)criteria.Accept(new CriteriaToTextVisitor());
		}
		public override string ToString() { return ToString(this); }
		public override bool Equals(object obj) {
			CriteriaOperator other = obj as CriteriaOperator;
			return !ReferenceEquals(other, null) && other.GetType() == GetType() && ToString() == other.ToString();
		}
		public override int GetHashCode() { return ToString().GetHashCode(); }
		public CriteriaOperator IsNull() { return new UnaryOperator(UnaryOperatorType.IsNull, this); }
		public static BinaryOperator operator ==(CriteriaOperator left, CriteriaOperator right) { return new BinaryOperator(left, right, BinaryOperatorType.Equal); }
		public static BinaryOperator operator !=(CriteriaOperator left, CriteriaOperator right) { return new BinaryOperator(left, right, BinaryOperatorType.NotEqual); }
		public static BinaryOperator operator /(CriteriaOperator left, CriteriaOperator right) { return new BinaryOperator(left, right, BinaryOperatorType.Divide); }
		/// <summary>
		/// Both criteria; a missing one (null) leaves the other.
		/// </summary>
		public static CriteriaOperator operator &(CriteriaOperator left, CriteriaOperator right) {
			if(ReferenceEquals(left, null)) return right;
			if(ReferenceEquals(right, null)) return left;
			return new GroupOperator(GroupOperatorType.And, left, right);
		}
	}

	public class OperandValue : CriteriaOperator {
		public OperandValue(object value) { Value = value; }
		public object Value { get; private set; }
		public override object Accept(ICriteriaVisitor visitor) { return visitor.Visit(this); }
	}

	public class OperandProperty : CriteriaOperator {
		public OperandProperty(string propertyName) { PropertyName = propertyName; }
		public string PropertyName { get; private set; }
		public override object Accept(ICriteriaVisitor visitor) { return visitor.Visit(this); }
		/// <summary>
		/// The property as a collection, its elements filtered by the condition; an aggregate of it follows.
		/// </summary>
		public AggregateOperand this[CriteriaOperator condition] { get { return new AggregateOperand(this, null, Aggregate.Exists, condition); } }
	}

	public class BinaryOperator : CriteriaOperator {
		public BinaryOperator(CriteriaOperator leftOperand, CriteriaOperator rightOperand, BinaryOperatorType operatorType) {
			LeftOperand = leftOperand; RightOperand = rightOperand; OperatorType = operatorType;
		}
		public CriteriaOperator LeftOperand { get; private set; }
		public CriteriaOperator RightOperand { get; private set; }
		public BinaryOperatorType OperatorType { get; private set; }
		public override object Accept(ICriteriaVisitor visitor) { return visitor.Visit(this); }
	}

	public class UnaryOperator : CriteriaOperator {
		public UnaryOperator(UnaryOperatorType operatorType, CriteriaOperator operand) { OperatorType = operatorType; Operand = operand; }
		public UnaryOperatorType OperatorType { get; private set; }
		public CriteriaOperator Operand { get; private set; }
		public override object Accept(ICriteriaVisitor visitor) { return visitor.Visit(this); }
	}

	public class GroupOperator : CriteriaOperator {
		public GroupOperator(GroupOperatorType operatorType, params CriteriaOperator[] operands) { OperatorType = operatorType; Operands = new CriteriaOperatorCollection(); Operands.AddRange(operands); }
		public GroupOperatorType OperatorType { get; private set; }
		public CriteriaOperatorCollection Operands { get; private set; }
		public override object Accept(ICriteriaVisitor visitor) { return visitor.Visit(this); }
	}

	public class BetweenOperator : CriteriaOperator {
		public BetweenOperator(CriteriaOperator testExpression, CriteriaOperator beginExpression, CriteriaOperator endExpression) {
			TestExpression = testExpression; BeginExpression = beginExpression; EndExpression = endExpression;
		}
		public CriteriaOperator TestExpression { get; private set; }
		public CriteriaOperator BeginExpression { get; private set; }
		public CriteriaOperator EndExpression { get; private set; }
		public override object Accept(ICriteriaVisitor visitor) { return visitor.Visit(this); }
	}

	public class InOperator : CriteriaOperator {
		public InOperator(CriteriaOperator leftOperand, params CriteriaOperator[] operands) { LeftOperand = leftOperand; Operands = new CriteriaOperatorCollection(); Operands.AddRange(operands); }
		public CriteriaOperator LeftOperand { get; private set; }
		public CriteriaOperatorCollection Operands { get; private set; }
		public override object Accept(ICriteriaVisitor visitor) { return visitor.Visit(this); }
	}

	/// <summary>
	/// An aggregate (count, sum...) of an expression over the elements of a collection property that meet the
	/// condition; without a collection, over the rows of the group being selected.
	/// </summary>
	public class AggregateOperand : CriteriaOperator {
		public AggregateOperand(OperandProperty collectionProperty, CriteriaOperator aggregatedExpression, Aggregate aggregateType, CriteriaOperator condition) {
			CollectionProperty = collectionProperty; AggregatedExpression = aggregatedExpression; AggregateType = aggregateType; Condition = condition;
		}
		public AggregateOperand(string collectionProperty, string aggregatedExpression, Aggregate aggregateType, CriteriaOperator condition)
			: this(collectionProperty == null ? null : new OperandProperty(collectionProperty), aggregatedExpression == null ? null : new OperandProperty(aggregatedExpression), aggregateType, condition) { }
		public OperandProperty CollectionProperty { get; private set; }
		public CriteriaOperator AggregatedExpression { get; private set; }
		public Aggregate AggregateType { get; private set; }
		public CriteriaOperator Condition { get; private set; }
		public bool IsTopLevel { get { return ReferenceEquals(CollectionProperty, null); } }
		public AggregateOperand Sum(CriteriaOperator aggregatedExpression) { return new AggregateOperand(CollectionProperty, aggregatedExpression, Aggregate.Sum, Condition); }
		public override object Accept(ICriteriaVisitor visitor) { return visitor.Visit(this); }
	}

	public class CriteriaOperatorCollection : List<CriteriaOperator> { }

	/// <summary>
	/// Writes criteria in their text form: [Property], values, operators and Aggregate([Collection][Condition], expression).
	/// </summary>
	class CriteriaToTextVisitor : ICriteriaVisitor {
		static readonly string[] binary = { "=", "<>", ">", "<", "<=", ">=", "+", "-", "*", "/", "%" };
		string Text(CriteriaOperator criteria) { return ReferenceEquals(criteria, null) ? string.Empty : (string)criteria.Accept(this); }
		public object Visit(OperandValue operand) {
			if(operand.Value == null) return "null";
			if(operand.Value is string) return "'" + ((string)operand.Value).Replace("'", "''") + "'";
			// Non-string values go through invariant Convert.ToString, so a DateTime comes out in
			// invariant date-and-time form and a decimal has no suffix. The suite's criteria text
			// writes dates between # signs and decimals with an m suffix.
			return Convert.ToString(operand.Value, CultureInfo.InvariantCulture);
		}
		public object Visit(OperandProperty operand) { return "[" + operand.PropertyName + "]"; }
		/// <summary>
		/// Every binary operator is wrapped in parentheses, so [A] = 1 comes out as ([A] = 1). The
		/// suite's own text adds parentheses only where precedence needs them, so this stub's text
		/// is longer but groups the same way.
		/// </summary>
		public object Visit(BinaryOperator operand) { return "(" + Text(operand.LeftOperand) + " " + binary[(int)operand.OperatorType] + " " + Text(operand.RightOperand) + ")"; }
		public object Visit(UnaryOperator operand) {
			switch(operand.OperatorType) {
				case UnaryOperatorType.IsNull: return Text(operand.Operand) + " Is Null";
				case UnaryOperatorType.Not: return "Not " + Text(operand.Operand);
				default: return "-" + Text(operand.Operand);
			}
		}
		public object Visit(GroupOperator operand) { return Join(operand.Operands, " " + operand.OperatorType + " "); }
		public object Visit(BetweenOperator operand) { return Text(operand.TestExpression) + " Between(" + Text(operand.BeginExpression) + ", " + Text(operand.EndExpression) + ")"; }
		public object Visit(InOperator operand) { return Text(operand.LeftOperand) + " In " + Join(operand.Operands, ", "); }
		public object Visit(AggregateOperand operand) {
			string collection = operand.IsTopLevel ? string.Empty : Text(operand.CollectionProperty) + "[" + Text(operand.Condition) + "].";
			return collection + operand.AggregateType + "(" + Text(operand.AggregatedExpression) + ")";
		}
		string Join(IEnumerable<CriteriaOperator> operands, string separator) {
			StringBuilder text = new StringBuilder("(");
			foreach(CriteriaOperator operand in operands) {
				if(text.Length > 1) text.Append(separator);
				text.Append(Text(operand));
			}
			return text.Append(")").ToString();
		}
	}
}
