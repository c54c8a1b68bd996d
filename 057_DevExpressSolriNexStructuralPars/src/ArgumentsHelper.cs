using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The arguments of calls as the resolver matches them to parameters: by position or, for a
	/// named argument (name:=value), by name; their resolved types; and whether an argument
	/// converts to its parameter.
	/// </summary>
	public static class ArgumentsHelper
	{
		/// <summary>
		/// The arguments of the call that the method reference names, or null when it is not
		/// called.
		/// </summary>
		public static IExpressionCollection GetArguments(IMethodReferenceExpression expression)
		{
			if (expression == null)
				return null;
			IWithArguments call = expression.Parent as IWithArguments;
			IWithSource source = call as IWithSource;
			if (call == null || (source != null && source.Source != expression))
				return null;
			return call.Args;
		}

		/// <summary>
		/// The name of a named argument, or null for a positional one.
		/// </summary>
		static string GetArgumentName(IExpression argument)
		{
			IAttributeVariableInitializer named = argument as IAttributeVariableInitializer;
			if (named == null || named.LeftSide == null)
				return null;
			return named.LeftSide.Name;
		}
		/// <summary>
		/// The argument that goes to the parameter at index with that name: the named argument
		/// of that name, else the positional argument at index (positional arguments stand before
		/// the named ones). Unless caseSensitive the names compare ignoring case, as in VB.
		/// </summary>
		public static IExpression GetArgument(IExpressionCollection arguments, int index, string parameterName, bool caseSensitive)
		{
			if (arguments == null)
				return null;
			for (int i = 0; i < arguments.Count; i++)
			{
				string name = GetArgumentName(arguments[i]);
				if (name != null && parameterName != null && String.Compare(name, parameterName, !caseSensitive) == 0)
					return arguments[i];
			}
			if (index < 0 || index >= arguments.Count || GetArgumentName(arguments[index]) != null)
				return null;
			return arguments[index];
		}

		/// <summary>
		/// The type of an argument: the value of a named argument, the variable that a ref or
		/// out argument passes.
		/// </summary>
		public static IElement ResolveExpression(ISourceTreeResolver resolver, IExpression argument)
		{
			if (resolver == null || argument == null)
				return null;
			IAttributeVariableInitializer named = argument as IAttributeVariableInitializer;
			if (named != null)
				argument = named.RightSide;
			IArgumentDirectionExpression direction = argument as IArgumentDirectionExpression;
			if (direction != null)
				argument = direction.Expression;
			if (argument == null)
				return null;
			return resolver.ResolveExpression(argument);
		}
		public static Hashtable ResolveArgumentTypes(ISourceTreeResolver resolver, IExpressionCollection arguments)
		{
			return ResolveArgumentTypes(resolver, arguments, true);
		}
		/// <summary>
		/// The type of each argument, keyed by the argument expression. Lambdas and anonymous
		/// methods get their type from the parameter they are passed to, so they are resolved only
		/// when resolveLambdas is set.
		/// </summary>
		public static Hashtable ResolveArgumentTypes(ISourceTreeResolver resolver, IExpressionCollection arguments, bool resolveLambdas)
		{
			Hashtable result = new Hashtable();
			if (arguments == null)
				return result;
			foreach (IExpression argument in arguments)
			{
				if (argument == null || (!resolveLambdas && argument is IAnonymousMethodExpression))
					continue;
				IElement type = ResolveExpression(resolver, argument);
				if (type != null)
					result[argument] = type;
			}
			return result;
		}

		/// <summary>
		/// Whether an argument of argumentType can be passed to the parameter: a ref or out
		/// parameter takes its own type only, any other parameter what converts to its type in
		/// that mode.
		/// </summary>
		public static bool HasParamConversion(ISourceTreeResolver resolver, IParameterElement parameter, IElement argumentType, IExpression argument, TypeConversionMode mode)
		{
			if (resolver == null || parameter == null || argumentType == null)
				return false;
			IElement parameterType = resolver.ResolveType(parameter.Type);
			if (parameterType == null)
				return false;
			if (parameter.Direction == ArgumentDirection.Ref || parameter.Direction == ArgumentDirection.Out)
				return TypeComparer.TypesAreEqual(resolver, argumentType, parameterType);
			return TypeComparer.HasConversion(resolver, argumentType, parameterType, argument, mode);
		}

		/// <summary>
		/// The integral types that an integer literal fits, smallest first (5 fits SByte, Byte,
		/// Int16, ...), as a constant converts to each of them; any other literal has its own type.
		/// </summary>
		public static IElementCollection GetMinimumArgumentTypesForPrimitive(ISourceTreeResolver resolver, IPrimitiveExpression primitive)
		{
			IElementCollection result = new IElementCollection();
			if (resolver == null || primitive == null)
				return result;
			PrimitiveType[] candidates = new PrimitiveType[] { primitive.PrimitiveType };
			if (PrimitiveTypeUtils.IsIntegerType(primitive.PrimitiveType) && primitive.Value != null)
				candidates = new PrimitiveType[] { PrimitiveType.SByte, PrimitiveType.Byte, PrimitiveType.Int16, PrimitiveType.UInt16,
					PrimitiveType.Int32, PrimitiveType.UInt32, PrimitiveType.Int64, PrimitiveType.UInt64 };
			foreach (PrimitiveType candidate in candidates)
			{
				if (candidates.Length > 1 && !Fits(primitive.Value, candidate))
					continue;
				IElement type = resolver.Resolve(primitive, candidate);
				if (type != null)
					result.Add(type);
			}
			return result;
		}
		static bool Fits(object value, PrimitiveType type)
		{
			decimal number;
			try
			{
				number = Convert.ToDecimal(value);
			}
			catch (Exception)
			{
				return false;
			}
			switch (type)
			{
				case PrimitiveType.SByte: return number >= SByte.MinValue && number <= SByte.MaxValue;
				case PrimitiveType.Byte: return number >= Byte.MinValue && number <= Byte.MaxValue;
				case PrimitiveType.Int16: return number >= Int16.MinValue && number <= Int16.MaxValue;
				case PrimitiveType.UInt16: return number >= UInt16.MinValue && number <= UInt16.MaxValue;
				case PrimitiveType.Int32: return number >= Int32.MinValue && number <= Int32.MaxValue;
				case PrimitiveType.UInt32: return number >= UInt32.MinValue && number <= UInt32.MaxValue;
				case PrimitiveType.Int64: return number >= Int64.MinValue && number <= Int64.MaxValue;
				case PrimitiveType.UInt64: return number >= UInt64.MinValue && number <= UInt64.MaxValue;
				default: return false;
			}
		}

		/// <summary>
		/// True when the reference is, by its plain name, one of generic's type parameters.
		/// </summary>
		public static bool IsTypeParameter(ITypeReferenceExpression type, IGenericElement generic)
		{
			if (type == null || generic == null || generic.TypeParameters == null || type.HasElementType || type.BaseType != null || type.IsGeneric)
				return false;
			return generic.TypeParameters.Find(type.Name) != null;
		}
		/// <summary>
		/// True when the reference or a part of it (its element type, a type argument) is one of
		/// generic's type parameters.
		/// </summary>
		public static bool UsesTypeParameters(ITypeReferenceExpression type, IGenericElement generic)
		{
			if (type == null)
				return false;
			if (IsTypeParameter(type, generic))
				return true;
			if (type.HasElementType && UsesTypeParameters(type.BaseType, generic))
				return true;
			if (type.IsGeneric && type.TypeArguments != null)
				foreach (ITypeReferenceExpression argument in type.TypeArguments)
					if (UsesTypeParameters(argument, generic))
						return true;
			return false;
		}
	}
}
