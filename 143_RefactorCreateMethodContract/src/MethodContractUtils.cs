/*
 * Static helpers for the method-contract refactorings, and the options that pick which contract
 * kind to use. The core path is GetReferenceTypeParameters. For each parameter it applies
 * IsValidForCheck, then ParamHasCheck searches the parameter's local references for an existing
 * guard of the requested CheckType: an if around an equality, is or IsNullOrEmpty test that
 * returns or throws, or an assert call. It collects the parameters that still lack one. Other
 * helpers find out parameters, type references, the language's null literal and text-command
 * strings, and MethodContractOptions holds three flags stored under the "Flags" section.
 */
#region Imports
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
using System.Collections;
#endregion
namespace Refactor_CreateMethodContract
{
	public partial class InfoUtils
	{
		/// <summary>
		/// Placeholder parameter name; parameters carrying it are skipped as having no real name.
		/// </summary>
		const string STR_EmptyParamName = "...";
		const string STR_NullName = "null";

		InfoUtils() { }

		/// <summary>
		/// True for the four AssignmentAnalysis results in which the name is assigned somewhere in
		/// scope, whether before or after it is read.
		/// </summary>
		static bool HasAssignment(LanguageElement scope, Param param)
		{
			if ((scope == null) || (param == null))
				return false;
			AssignmentAnalysisResult res = AssignmentAnalysis.Detect(scope, param.Name);
			return ((res == AssignmentAnalysisResult.ReferencedBeforeAssigned) || (res == AssignmentAnalysisResult.AssignedBeforeReferenced) || (res == AssignmentAnalysisResult.FirstUseIsAssignment) || (res == AssignmentAnalysisResult.AssignedOnly));
		}

		/// <summary>
		/// Null, or the placeholder after trimming, counts as no name.
		/// </summary>
		static bool NameIsEmpty(string name) 
		{
            if (name == null)
                return true;
            name = name.Trim();
			return name == STR_EmptyParamName;
		}

		/// <summary>
		/// A parameter passes when IsReferenceType says so, and also whenever isInnerTypeReference
		/// comes back false.
		/// </summary>
		static bool HasReferenceType(Param param) 
		{
			if (param == null)
				return false;
			bool isInnerTypeReference;
			bool res = DefaultValueGenerator.IsReferenceType(param, param.ParamType, out isInnerTypeReference);
			return res || (!isInnerTypeReference);
		}

		/// <summary>
		/// Only plain parameters qualify: not ref, out, optional or param arrays, with a real name
		/// and a type that passes HasReferenceType.
		/// </summary>
		static bool IsValidForCheck(Param param) 
		{
			return ((param != null) && (!param.IsReferenceParam) && (!param.IsOutParam) && (!param.IsOptional) && (!param.IsParamArray)
				&& (!NameIsEmpty(param.Name)) && HasReferenceType(param));
		}

		static bool InMethodCall(ReferenceExpressionBase expr, string qualifierName, string name, out LanguageElement call)
		{
			return InMethodCall(expr, qualifierName, name, false, out call);
		}

		/// <summary>
		/// Whether expr is an argument of a call to name qualified by qualifierName (null: any
		/// qualifier, empty: none), or with inArgument stands anywhere inside one; gives the call.
		/// </summary>
		static bool InMethodCall(ReferenceExpressionBase expr, string qualifierName, string name, bool inArgument, out LanguageElement call)
		{
			call = null;
			LanguageElement argument = expr;
			LanguageElement parent = expr.Parent;
			// With inArgument the walk climbs until the parent is no longer an expression or is a
			// method-call expression, so argument ends as the outermost expression under it; e.g.
			// starting from p in Assert(p != null), argument becomes the p != null operation.
			if (inArgument)
				while ((parent is Expression) && !(parent is MethodCallExpression))
				{
					argument = parent;
					parent = parent.Parent;
				}
			MethodReferenceExpression method = GetMethodReference(parent);
			IHasArguments hasArguments = parent as IHasArguments;
			if ((method == null) || (hasArguments == null) || (method.Name != name))
				return false;
			if (qualifierName != null)
			{
				string qualifier = (method.Qualifier == null) ? string.Empty : method.Qualifier.Name;
				if (qualifier != qualifierName)
					return false;
			}
			// The call counts only when argument is itself one of the call's arguments.
			foreach (Expression item in hasArguments.Arguments)
				if (item == argument)
				{
					call = parent;
					return true;
				}
			return false;
		}

		/// <summary>
		/// Statement calls and call expressions both hold the called method in Qualifier; anything
		/// else gives null.
		/// </summary>
		static MethodReferenceExpression GetMethodReference(LanguageElement element)
		{
			if (element == null)
				return null;
			if (element is MethodCall)
				return ((MethodCall)element).Qualifier as MethodReferenceExpression;
			if (element is MethodCallExpression)
				return ((MethodCallExpression)element).Qualifier as MethodReferenceExpression;
			return null;
		}

		/// <summary>
		/// Recognizes three guard shapes around expr: an equality with expr on the left, an is test
		/// with expr on the left, or expr passed directly to IsNullOrEmpty under any qualifier;
		/// otherwise null.
		/// </summary>
		static LanguageElement GetCheck(ReferenceExpressionBase expr)
		{
			RelationalOperation relation = expr.Parent as RelationalOperation;
			if ((relation != null) && (relation.RelationalOperator == RelationalOperator.Equality) && (relation.LeftSide == expr))
				return relation;
			Is op = expr.Parent as Is;
			if ((op != null) && (op.LeftSide == expr))
				return op;
			LanguageElement call;
			InMethodCall(expr, null, "IsNullOrEmpty", out call);
			return call;
		}

		/// <summary>
		/// For Exit and ThrowException the guard must lie inside an If whose first statement
		/// returns or throws respectively; e.g. if (p == null) return; counts for Exit but not for
		/// ThrowException. Any other check type looks for expr anywhere inside the arguments of
		/// Debug.Assert or an unqualified assert.
		/// </summary>
		static bool ExpressionHasCheck(ReferenceExpressionBase expr, CheckType checkType)
		{
			if (expr == null)
				return false;

			if ((checkType == CheckType.Exit) || (checkType == CheckType.ThrowException))
			{
				LanguageElement check = GetCheck(expr);
				if (check == null)
					return false;
				If refIf = check.GetParent(LanguageElementType.If) as If;
				if (refIf == null)
					return false;
				LanguageElement firstStatement = refIf.FirstNode;
				if ((checkType == CheckType.Exit) && (firstStatement is Return))
					return true;
				if ((checkType == CheckType.ThrowException) && (firstStatement is Throw))
					return true;
			}
			else
			{
				LanguageElement call;
				return (InMethodCall(expr, "Debug", "Assert", true, out call) || InMethodCall(expr, "", "assert", true, out call));
			}
			return false;
		}

		/// <summary>
		/// One checked reference among the parameter's local references is enough.
		/// </summary>
		static bool ParamHasCheck(LanguageElement scope, Param param, CheckType checkType)
		{
			if ((scope == null) || (param == null))
				return false;
			ArrayList expressions = SolriNex.Refactoring.FindAllLocalReferences(scope, param);
			if ((expressions == null) || (expressions.Count == 0))
				return false;
			for (int i = expressions.Count, j = 0; j < i; j++)
			{
				ReferenceExpressionBase expr = expressions[j] as ReferenceExpressionBase;
				if ((expr != null) && ExpressionHasCheck(expr, checkType))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Adds a valid, unchecked parameter to collection once, and returns true only when the
		/// parameter already has a check. Invalid parameters and a null collection give false and
		/// add nothing.
		/// </summary>
		static bool ParamHasCheck(ArrayList collection, LanguageElement scope, Param param, CheckType checkType)
		{
			bool result = false;
			if ((collection == null) || (!IsValidForCheck(param)))
				return result;
			if (ParamHasCheck(scope, param, checkType))
				result = true;
			else if (!collection.Contains(param))
				collection.Add(param);
			return result;
		}

		public static string GetLinkedText(string text)
		{
			if ((text == null) || (text.Length == 0))
				return string.Empty;
			return SolriNex.TextCommands.Format("Link", text);
		}

		public static ArrayList GetOutTypeParameters(Method method, bool checkAssignments)
		{
			bool ignored;
			return GetOutTypeParameters(method, checkAssignments, out ignored);
		}

		/// <summary>
		/// hasAssignment reports whether any named out parameter is assigned in the method, even
		/// when checkAssignments is false; with checkAssignments, assigned ones are left out of the
		/// list.
		/// </summary>
		public static ArrayList GetOutTypeParameters(Method method, bool checkAssignments, out bool hasAssignment)
		{
			hasAssignment = false;
			ArrayList result = new ArrayList();
			if (method == null)
				return result;
			for (int i = 0; i < method.Parameters.Count; i++)
			{
				Param param = method.Parameters[i] as Param;
				if ((param != null) && param.IsOutParam && (!NameIsEmpty(param.Name)))
				{
				  	bool paramHasAssignment = HasAssignment(method, param);
					if (paramHasAssignment)
						hasAssignment = true;
				  	if (checkAssignments && paramHasAssignment)
						continue;
					result.Add(param);
				}
			}
			return result;
		}

		public static ArrayList GetReferenceTypeParameters(IHasParameters hasParameters, CheckType checkType)
		{
			bool ignored;
			return GetReferenceTypeParameters(hasParameters, checkType, out ignored);
		}

		/// <summary>
		/// For a property accessor, its own parameters and its implicit variable are checked within
		/// the accessor. Outside C++ the scope then widens to the whole property and the parameters
		/// are checked again there, with ParamHasCheck keeping the list free of duplicates.
		/// hasCheck turns true once any valid parameter is found already checked.
		/// </summary>
		public static ArrayList GetReferenceTypeParameters(IHasParameters hasParameters, CheckType checkType, out bool hasCheck)
		{
			hasCheck = false;
			ArrayList result = new ArrayList();
			if (hasParameters == null)
				return result;
			LanguageElement scope = hasParameters as LanguageElement;
			if (hasParameters is PropertyAccessor)
			{
				PropertyAccessor accessor = (PropertyAccessor)hasParameters;
				for (int i = 0; i < hasParameters.Parameters.Count; i++)
				{
					Param param = hasParameters.Parameters[i] as Param;
					if (ParamHasCheck(result, scope, param, checkType) && (!hasCheck))
						hasCheck = true;
				}
				if (ParamHasCheck(result, accessor, accessor.ImplicitVariable as Param, checkType) && (!hasCheck))
					hasCheck = true;
				if (SolriNex.Language.IsCPlusPlus)
					return result;
				scope = accessor.GetParentProperty();
			}
			for (int i = 0; i < hasParameters.Parameters.Count; i++)
			{
				Param param = hasParameters.Parameters[i] as Param;
				if (ParamHasCheck(result, scope, param, checkType) && (!hasCheck))
					hasCheck = true;
			}
			return result;
		}

		/// <summary>
		/// Members without a type reference are typed as object.
		/// </summary>
		public static TypeReferenceExpression GetTypeReference(Member element)
		{
			TypeReferenceExpression typeRef = element.MemberTypeReference;
			if (typeRef == null)
				typeRef = new TypeReferenceExpression("object");
			return typeRef;
		}

		public static LanguageElement GetActiveMethodOrPropertyAccessor(LanguageElement element)
		{
			if (element == null)
				return null;
			if ((element is Method) || (element is PropertyAccessor))
				return element;
			return element.GetParentMethodOrAccessor();
		}

		/// <summary>
		/// Generates the active language's text for a void primitive and lowercases it, falling
		/// back to "null" when generation yields nothing.
		/// </summary>
		public static string GetNullName()
		{
			PrimitiveExpression expr = new PrimitiveExpression(string.Empty);
			expr.PrimitiveType = PrimitiveType.Void;
			string name = SolriNex.Language.GenerateElement(expr);
			if (string.IsNullOrEmpty(name))
				name = STR_NullName;
			else
				name = name.ToLower();
			return name;
		}

		/// <summary>
		/// Each of these properties formats its named text command anew on every read.
		/// </summary>
		public static string GotoInsertionPoint
		{
			get
			{
				return SolriNex.TextCommands.Format("GotoInsertionPoint");
			}
		}

		public static string BeginFormat
		{
			get
			{
				return SolriNex.TextCommands.Format("BeginFormat");
			}
		}

		public static string EndFormat
		{
			get
			{
				return SolriNex.TextCommands.Format("EndFormat");
			}
		}

		public static string Marker
		{
			get
			{
				return SolriNex.TextCommands.Format("Marker");
			}
		}

		public static string Cursor
		{
			get
			{
				return SolriNex.TextCommands.Format("Cursor");
			}
		}
	}

	/// <summary>
	/// Flags choosing the contract style. The private constructor sets the defaults (ExitMethod on,
	/// the other two off), and instances come only from LoadFrom or Default.
	/// </summary>
	public class MethodContractOptions
	{
		MethodContractOptions()
		{
			_ExitMethod = true;
			_ThrowExceptions = false;
			_UseAssertions = false;
		}

		public void Save(DecoupledStorage storage)
		{
			if (storage == null)
				return;
			// Save and Load must use the same section and key names for values to round-trip.
			storage.WriteBoolean("Flags", "ExitMethod", _ExitMethod);
			storage.WriteBoolean("Flags", "ThrowExceptions", _ThrowExceptions);
			storage.WriteBoolean("Flags", "UseAssertions", _UseAssertions);
		}

		public void Load(DecoupledStorage storage)
		{
			if (storage == null)
				return;
			// The same values as the constructor's defaults are passed here as the third argument.
			_ExitMethod = storage.ReadBoolean("Flags", "ExitMethod", true);
			_ThrowExceptions = storage.ReadBoolean("Flags", "ThrowExceptions", false);
			_UseAssertions = storage.ReadBoolean("Flags", "UseAssertions", false);
		}

		public static MethodContractOptions LoadFrom(DecoupledStorage storage)
		{
			MethodContractOptions options = new MethodContractOptions();
			options.Load(storage);
			return options;
		}

		/// <summary>
		/// A new instance on each read, so changing one does not affect later reads.
		/// </summary>
		public static MethodContractOptions Default
		{
			get
			{
				return new MethodContractOptions();
			}
		}

		public bool ExitMethod
		{
			get { return _ExitMethod; }
			set { _ExitMethod = value; }
		}

		public bool ThrowExceptions
		{
			get { return _ThrowExceptions; }
			set { _ThrowExceptions = value; }
		}

		public bool UseAssertions
		{
			get { return _UseAssertions; }
			set { _UseAssertions = value; }
		}

		bool _ExitMethod;
		bool _ThrowExceptions;
		bool _UseAssertions;
	}
}
