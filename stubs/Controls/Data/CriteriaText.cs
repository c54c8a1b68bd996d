// Stand-in for the control suite's criteria text (DevExpress.ZenmeRix.Controls.XtraEditors.Filtering and the
// editors' localizer): writes filter criteria as the words a user reads, with operator names from the localizer.
using System;
using System.Collections.Generic;
using System.Text;
using DevExpress.ZenmeRix.Controls.Data.Filtering;
using DevExpress.ZenmeRix.Controls.Data.Filtering.Helpers;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

namespace DevExpress.ZenmeRix.Controls.Data.Filtering.Helpers {
	public class CriteriaToStringVisitResult {
		public CriteriaToStringVisitResult(string result) { Result = result; }
		public string Result { get; private set; }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Controls {
	/// <summary>
	/// The texts of the editors; the active localizer gives them in the user's language, English by default.
	/// </summary>
	public class Localizer {
		static Localizer active = new Localizer();
		static readonly Dictionary<string, string> english = new Dictionary<string, string> {
			{ "Equal", "Equals" }, { "NotEqual", "Does not equal" }, { "Greater", "Is greater than" }, { "Less", "Is less than" },
			{ "GreaterOrEqual", "Is greater than or equal to" }, { "LessOrEqual", "Is less than or equal to" }, { "Plus", "+" }, { "Minus", "-" },
			{ "Multiply", "*" }, { "Divide", "/" }, { "Modulo", "%" }, { "IsNull", "Is blank" }, { "Not", "Not" }, { "And", "And" }, { "Or", "Or" },
			{ "Between", "Is between" }, { "In", "Is any of" }, { "Null", "(blank)" }
		};
		public static Localizer Active { get { return active; } set { active = value ?? new Localizer(); } }
		/// <summary>
		/// The text of an operator, by the name of its kind.
		/// </summary>
		public virtual string GetOperatorText(string name) {
			string text;
			return english.TryGetValue(name, out text) ? text : name;
		}
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Filtering {
	/// <summary>
	/// A component whose rows a filter selects.
	/// </summary>
	public interface IFilteredComponent {
	}
	/// <summary>
	/// What owns a prefilter.
	/// </summary>
	public interface IPrefilterOwnerBase {
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Filtering.LocalaizableCriteriaToStringProcessor {
	public interface ILocalaizableCriteriaToStringProcessorOpNames {
		string GetName(string operatorName);
	}

	public class LocalaizableCriteriaToStringProcessorLocalizerWrapper : ILocalaizableCriteriaToStringProcessorOpNames {
		public LocalaizableCriteriaToStringProcessorLocalizerWrapper(Localizer localizer) { Localizer = localizer; }
		public Localizer Localizer { get; private set; }
		public string GetName(string operatorName) { return Localizer.GetOperatorText(operatorName); }
	}

	/// <summary>
	/// Writes criteria as readable text: [Property] Operator Value, with the operator names of the source.
	/// </summary>
	public class LocalaizableCriteriaToStringProcessorCore : ICriteriaVisitor {
		readonly ILocalaizableCriteriaToStringProcessorOpNames opNamesSource;
		public LocalaizableCriteriaToStringProcessorCore(ILocalaizableCriteriaToStringProcessorOpNames opNamesSource) { this.opNamesSource = opNamesSource; }
		public ILocalaizableCriteriaToStringProcessorOpNames OpNamesSource { get { return opNamesSource; } }
		protected CriteriaToStringVisitResult Process(CriteriaOperator operand) {
			return ReferenceEquals(operand, null) ? new CriteriaToStringVisitResult(string.Empty) : (CriteriaToStringVisitResult)operand.Accept(this);
		}
		string Text(CriteriaOperator operand) { return Process(operand).Result; }
		string Name(object kind) { return opNamesSource.GetName(kind.ToString()); }
		public virtual object Visit(OperandValue operand) {
			if(operand.Value == null) return new CriteriaToStringVisitResult(Name("Null"));
			return new CriteriaToStringVisitResult(operand.Value is string ? "'" + operand.Value + "'" : Convert.ToString(operand.Value));
		}
		public virtual object Visit(OperandProperty operand) { return new CriteriaToStringVisitResult("[" + operand.PropertyName + "]"); }
		public virtual object Visit(BinaryOperator operand) {
			return new CriteriaToStringVisitResult(Text(operand.LeftOperand) + " " + Name(operand.OperatorType) + " " + Text(operand.RightOperand));
		}
		public virtual object Visit(UnaryOperator operand) {
			if(operand.OperatorType == UnaryOperatorType.IsNull) return new CriteriaToStringVisitResult(Text(operand.Operand) + " " + Name(operand.OperatorType));
			return new CriteriaToStringVisitResult(Name(operand.OperatorType) + " " + Text(operand.Operand));
		}
		public virtual object Visit(GroupOperator operand) {
			List<string> parts = operand.Operands.ConvertAll(item => item is GroupOperator ? "(" + Text(item) + ")" : Text(item));
			return new CriteriaToStringVisitResult(string.Join(" " + Name(operand.OperatorType) + " ", parts));
		}
		public virtual object Visit(BetweenOperator operand) {
			return new CriteriaToStringVisitResult(Text(operand.TestExpression) + " " + Name("Between") + " (" + Text(operand.BeginExpression) + ", " + Text(operand.EndExpression) + ")");
		}
		public virtual object Visit(InOperator operand) {
			return new CriteriaToStringVisitResult(Text(operand.LeftOperand) + " " + Name("In") + " (" + string.Join(", ", operand.Operands.ConvertAll(Text)) + ")");
		}
		public virtual object Visit(AggregateOperand operand) {
			string collection = operand.IsTopLevel ? string.Empty : Text(operand.CollectionProperty) + ".";
			return new CriteriaToStringVisitResult(collection + operand.AggregateType + "(" + Text(operand.AggregatedExpression) + ")");
		}
	}
}
