/*
 * Decides which candidate members a call can reach. It first filters by argument count and passing
 * through ParamsCountAndDirectionFilter. When types are checked and a resolver exists, it then
 * filters by implicit conversion of each argument type. The argument types are resolved once, on
 * first need, and shared by every later Apply and by the ranking. Over a collection, the survivors
 * are ranked by how many arguments match their parameter types exactly, and only the top scorers
 * are returned.
 */
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Passes the members that a call with the arguments can reach: by the number and passing
	/// of the arguments and, with checkTypes, by their types. Over a collection it then keeps the
	/// best overloads, those whose parameter types equal the most argument types, unless
	/// SkipOverloadResolution is set.
	/// </summary>
	public class MemberWithParametersFilter : IElementFilter, IElementCollectionFilter
	{
		readonly ISourceTreeResolver _Resolver;
		readonly IExpressionCollection _Arguments;
		readonly bool _CheckTypes;
		readonly ParamsCountAndDirectionFilter _CountFilter;
		/// <summary>
		/// Built lazily by the ArgumentTypes property. It is keyed by argument expression, and each
		/// value is that argument's resolved type.
		/// </summary>
		Hashtable _ArgumentTypes;
		bool _SkipOverloadResolution;
		bool _CheckExtensionMethod;
		bool _ArgumentCanBeUnresolved;

		public MemberWithParametersFilter(ISourceTreeResolver resolver, IExpressionCollection arguments, bool checkTypes)
		{
			_Resolver = resolver;
			_Arguments = arguments;
			// Without a resolver, type checks and ranking are both off. So CountExactMatches,
			// which calls the resolver, is never reached with a null one.
			_CheckTypes = checkTypes && resolver != null;
			_CountFilter = new ParamsCountAndDirectionFilter(arguments);
		}
		Hashtable ArgumentTypes
		{
			get
			{
				if (_ArgumentTypes == null)
					_ArgumentTypes = ArgumentsHelper.ResolveArgumentTypes(_Resolver, _Arguments);
				return _ArgumentTypes;
			}
		}
		public bool Apply(IElement element)
		{
			if (!_CountFilter.Apply(element))
				return false;
			if (!_CheckTypes)
				return true;
			// A new types filter is made per element and takes the current settings, so properties
			// set after construction still count at each Apply.
			MembersByArgumentTypesFilter typesFilter = new MembersByArgumentTypesFilter(_Resolver, _Arguments, ArgumentTypes, TypeConversionMode.ImplicitConversion);
			typesFilter.CheckExtensionMethod = _CheckExtensionMethod;
			typesFilter.ArgumentCanBeUnresolved = _ArgumentCanBeUnresolved;
			return typesFilter.Apply(element);
		}
		public bool SkipChildren(IElement element)
		{
			return false;
		}
		/// <summary>
		/// How many arguments have exactly the type of the parameter they go to.
		/// </summary>
		int CountExactMatches(IWithParameters member)
		{
			int result = 0;
			IParameterElementCollection parameters = member.Parameters;
			for (int i = 0; parameters != null && i < parameters.Count; i++)
			{
				IParameterElement parameter = parameters[i];
				// Matching stops at a params array, whose arguments don't map one to one, or at a
				// null parameter. An argument whose type did not resolve is skipped, not counted.
				if (parameter == null || parameter.IsParamArray)
					break;
				IExpression argument = ArgumentsHelper.GetArgument(_Arguments, i, parameter.Name, false);
				IElement argumentType = argument == null ? null : ArgumentTypes[argument] as IElement;
				if (argumentType == null)
					continue;
				IElement parameterType = _Resolver.ResolveType(parameter.Type);
				if (parameterType != null && CodeAnalysis.TypeComparer.TypesAreEqual(_Resolver, argumentType, parameterType))
					result++;
			}
			return result;
		}
		public IElementCollection Apply(IElementCollection elements)
		{
			IElementCollection result = new IElementCollection();
			if (elements == null)
				return result;
			foreach (IElement element in elements)
				if (element != null && Apply(element))
					result.Add(element);
			// With fewer than two survivors there is nothing to rank, so they are returned as
			// filtered.
			if (_SkipOverloadResolution || !_CheckTypes || result.Count < 2)
				return result;
			// Starting below zero makes the first member the first best. Example: with arguments
			// int and string, M(int, object) scores 1 and M(int, string) scores 2, so only the
			// second is kept; on a tie both stay. Each survivor must be an IWithParameters, or the
			// cast throws.
			int best = -1;
			IElementCollection bestMembers = new IElementCollection();
			foreach (IElement element in result)
			{
				int matches = CountExactMatches((IWithParameters)element);
				if (matches > best)
				{
					best = matches;
					bestMembers.Clear();
				}
				if (matches == best)
					bestMembers.Add(element);
			}
			return bestMembers;
		}
		public bool SkipOverloadResolution
		{
			get { return _SkipOverloadResolution; }
			set { _SkipOverloadResolution = value; }
		}
		public bool CheckExtensionMethod
		{
			get { return _CheckExtensionMethod; }
			set { _CheckExtensionMethod = value; }
		}
		public bool ArgumentCanBeUnresolved
		{
			get { return _ArgumentCanBeUnresolved; }
			set { _ArgumentCanBeUnresolved = value; }
		}
	}
}
