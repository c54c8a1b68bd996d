using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Passes the members that the arguments can call by their number and passing: every
	/// parameter without a default gets an argument (by position or by name), no argument is
	/// left over unless a params array takes the rest, and an argument passed by reference goes
	/// to a ref or out parameter.
	/// </summary>
	public class ParamsCountAndDirectionFilter : ElementFilterBase
	{
		readonly IExpressionCollection _Arguments;

		public ParamsCountAndDirectionFilter(IExpressionCollection arguments)
		{
			_Arguments = arguments;
		}
		static bool IsPassedByReference(IExpression argument)
		{
			IArgumentDirectionExpression direction = argument as IArgumentDirectionExpression;
			if (direction == null)
				return false;
			return direction.Direction == ArgumentDirection.Out || direction.Direction == ArgumentDirection.Ref || direction.Direction == ArgumentDirection.InOut;
		}
		static bool TakesReference(IParameterElement parameter)
		{
			ArgumentDirection direction = parameter.Direction;
			return direction == ArgumentDirection.Out || direction == ArgumentDirection.Ref || direction == ArgumentDirection.InOut;
		}
		public override bool Apply(IElement element)
		{
			IWithParameters withParameters = element as IWithParameters;
			if (withParameters == null)
				return false;
			IParameterElementCollection parameters = withParameters.Parameters;
			int argumentCount = _Arguments == null ? 0 : _Arguments.Count;
			int parameterCount = parameters == null ? 0 : parameters.Count;
			ArrayList used = new ArrayList();
			for (int i = 0; i < parameterCount; i++)
			{
				IParameterElement parameter = parameters[i];
				if (parameter == null)
					return false;
				if (parameter.IsParamArray)
					return true;
				IExpression argument = ArgumentsHelper.GetArgument(_Arguments, i, parameter.Name, false);
				if (argument == null)
				{
					if (parameter.IsOptional)
						continue;
					return false;
				}
				if (IsPassedByReference(argument) && !TakesReference(parameter))
					return false;
				used.Add(argument);
			}
			return used.Count == argumentCount;
		}
	}
}
