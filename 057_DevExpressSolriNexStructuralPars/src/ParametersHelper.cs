/*
 * Computes the Param list, each with an In, Ref or Out direction, that a source range inside a
 * method, accessor, property or anonymous method needs for the locals it shares with the
 * surrounding code. The public CalculateRequiredParameters collects the target's locals, builds a
 * name hash of candidate locals for the range and a NodesSelection. For each local it then
 * resolves the type, computes a VariableUsageInfo, and applies the declared-before rules first and
 * the declared-inside rules second. ContainsLocalReferences runs a cheaper yes/no form of the same
 * usage test. Smaller helpers recognise pin_ptr and interior_ptr type names and pick out optional
 * parameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.ZenmeRix.Common;
namespace DevExpress.SolriNex.StructuralParser
{
	public class ParametersHelper
	{
		/// <summary>
		/// Bare name accepted by IsPinPtrPointer only when the type is generic.
		/// </summary>
		const string STR_PINPTR = "pin_ptr";
		/// <summary>
		/// Bare name accepted by IsInteriorPtrPointer, and also the name of the type that
		/// ConvertPinToInteriorPtr builds.
		/// </summary>
		const string STR_INTERIORPTR = "interior_ptr";
		/// <summary>
		/// Private constructor: every member is static, so no instance is needed.
		/// </summary>
		ParametersHelper()
		{
		}
		/// <summary>
		/// These variable kinds carry no written type, so GetParameterTypeFromVariable takes their
		/// type from the resolved declaration instead of MemberTypeReference.
		/// </summary>
		static bool IsImplicitlyTyped(BaseVariable variable)
		{
			return variable is ImplicitVariable || variable is LambdaImplicitlyTypedParam || variable is QueryIdent;
		}
		/// <summary>
		/// Accepts either a type declaration or a type reference and returns null for anything
		/// else. The clone is parented to start so that simplification, done against start's file,
		/// sees the context of the code that is being analysed.
		/// </summary>
		static TypeReferenceExpression GetSimpleTypeRef(LanguageElement start, IElement element)
		{
			TypeReferenceExpression result = null;
			if (element is ITypeElement)
				result = SourceModelUtils.CreateTypeReferenceExpression(element);
			if (element is ITypeReferenceExpression)
				result = SourceModelUtils.CreateTypeReferenceExpression(element);
			if (result == null)
				return null;
			TypeReferenceExpression simpleClone = result.Clone() as TypeReferenceExpression;
			simpleClone.SetParent(start);
			SourceFile fileNode = start.FileNode;
			return GetSimpleTypeRef(fileNode, simpleClone);
		}
		static TypeReferenceExpression GetSimpleTypeRef(SourceFile fileNode, TypeReferenceExpression typeRef)
		{
			if (typeRef == null)
				return null;
			return SourceModelUtils.SimplifyTypeReference(fileNode, typeRef);
		}
		/// <summary>
		/// Implicitly typed variables take the simplified resolved type. Otherwise the declared
		/// type is cloned, so the new Param gets its own node rather than the variable's. With no
		/// declared type, a reference is built from info.TypeName.
		/// </summary>
		static TypeReferenceExpression GetParameterTypeFromVariable(VariableUsageInfo info)
		{
			if (info == null)
				return null;
			TypeReferenceExpression returnResult = null;
			BaseVariable variable = info.Variable;
			if (IsImplicitlyTyped(variable))
				return GetSimpleTypeRef(variable, info.ResolvedType);
			if (variable.MemberTypeReference != null)
				returnResult = variable.MemberTypeReference.Clone() as TypeReferenceExpression;
			else
				returnResult = new TypeReferenceExpression(info.TypeName);
			return returnResult;
		}
		/// <summary>
		/// Only in languages without implicit pointers is a value-typed variable wrapped as a
		/// reference type, and only when its type is not already a pointer, an array or a built-in
		/// type. For example, a struct variable of type Point becomes a reference to Point, while
		/// int stays int.
		/// </summary>
		static TypeReferenceExpression GetParameterType(VariableUsageInfo info)
		{
			TypeReferenceExpression myTypeName = GetParameterTypeFromVariable(info);
			if (myTypeName == null)
				return null;
			ILanguageService languageService = ParserServices.LanguageService;
			if (!languageService.SupportsImplicitPointers())
				if (info.IsValueType)
					if (!myTypeName.IsPointerType)
						if (!myTypeName.IsArrayType)
							if (!languageService.IsBuiltInType(myTypeName.FullSignature))
								myTypeName = SourceModelUtils.CreateReferenceType(myTypeName);
			return myTypeName;
		}
		/// <summary>
		/// Returns null when the usage info has no variable. The type may still come back null, in
		/// which case the Param is created without a MemberTypeReference.
		/// </summary>
		static Param CreateParameter(VariableUsageInfo info, ArgumentDirection direction)
		{
			if (info.Variable == null)
				return null;
			TypeReferenceExpression myTypeName = GetParameterType(info);
			Param result = new Param(info.Name);
			SetParameterFlags(result, info.Variable);
			result.MemberTypeReference = myTypeName;
			result.Direction = direction;
			return result;
		}
		/// <summary>
		/// Copies each storage and modifier flag one for one. Does nothing if either side is null.
		/// </summary>
		static void SetParameterFlags(Param parameter, BaseVariable variable)
		{
			if (parameter == null || variable == null)
				return;
			parameter.IsConst = variable.IsConst;
			parameter.IsConstVolatile = variable.IsConstVolatile;
			parameter.IsAuto = variable.IsAuto;
			parameter.IsRegister = variable.IsRegister;
			parameter.IsVolatile = variable.IsVolatile;
			parameter.IsStatic = variable.IsStatic;
			parameter.IsMutable = variable.IsMutable;
			parameter.IsInline = variable.IsInline;
			parameter.IsVirtual = variable.IsVirtual;
			parameter.IsExplicit = variable.IsExplicit;
			parameter.IsFriend = variable.IsFriend;
			parameter.IsTypeDef = variable.IsTypeDef;
		}
		static Param GetParamFromOutsideLocal(VariableUsageInfo info)
		{
			if (info == null)
				return null;
			if (!info.IsDeclaredBeforeRange)
				return null;
			if (!info.IsUsedInsideRange)
				return null;
			Param result = CreateParameter(info, ArgumentDirection.In);
			Param originalParam = info.Variable as Param;
			// A ref or out parameter keeps its own direction. With return-flow breaks the result
			// is returned at once, and Out is widened to Ref when the first reference before the
			// range is a reassignment.
			if (originalParam != null)
				if (originalParam.IsReferenceParam || originalParam.IsOutParam)
				{
					result.Direction = originalParam.Direction;
					if (info.HasReturnFlowBreaks)
					{
						if (info.FirstReferenceBeforeIsReassignment && result.Direction == ArgumentDirection.Out)
							result.Direction = ArgumentDirection.Ref;
						return result;
					}
				}
			// If the range only reads the variable, passing it in is enough.
			if (!info.IsModifiedInsideRange)
				return result;
			// A modified value must flow back when it is read after the range or when a loop
			// re-enters the range. It does not flow back (In) if, outside a loop, the first use
			// after the range overwrites it anyway.
			if (info.IsUsedAfterRange || info.IsRangeEnclosedInLoop)
			{
				result.Direction = ArgumentDirection.Ref;
				if (info.FirstReferenceInsideIsReassignment)
					result.Direction = ArgumentDirection.Out;
				if (!info.IsRangeEnclosedInLoop && info.FirstReferenceAfterIsReassignment)
					result.Direction = ArgumentDirection.In;
			}
			// Variables that are themselves parameters stop here. They are dropped only when their
			// first use inside is a reassignment and no direction was set.
			if (originalParam != null)
			{
				if (info.FirstReferenceInsideIsReassignment && result.Direction == ArgumentDirection.None)
					return null;
				return result;
			}
			// This point is reached only when the range modifies the variable. Implicit variables
			// become Out when the range assigns them first, and Ref otherwise.
			if (info.Variable.IsImplicit)
			{
				if (info.FirstReferenceInsideIsReassignment)
					result.Direction = ArgumentDirection.Out;
				else
					result.Direction = ArgumentDirection.Ref;
				return result;
			}
			// For a variable with no initializer that is never assigned before the range, there is
			// no value to pass in. Ref becomes Out, and a missing direction drops the parameter.
			if (!info.IsInitialized && !info.IsModifiedBeforeRange)
			{
				if (result.Direction == ArgumentDirection.None)
					return null;
				if (result.Direction == ArgumentDirection.Ref)
					result.Direction = ArgumentDirection.Out;
			}
			// An uninitialized variable that is not assigned first before the range becomes Out.
			// It is downgraded to Ref when the range reads it before writing and the language has
			// no out parameters.
			if (!info.IsInitialized)
				if (!info.FirstReferenceBeforeIsReassignment)
				{
					result.Direction = ArgumentDirection.Out;
					if (!info.FirstReferenceInsideIsReassignment)
					{
						ILanguageService languageService = ParserServices.LanguageService;
						if (!languageService.SupportsOutParameters())
							result.Direction = ArgumentDirection.Ref;
					}
				}
			return result;
		}
		/// <summary>
		/// Handles locals declared inside the range and read after it. They become Out parameters
		/// when they are initialized or touched inside the range. They are skipped when the first
		/// use after the range reassigns them, because the inside value would then be discarded.
		/// </summary>
		static Param GetParamFromInsideLocal(VariableUsageInfo info)
		{
			if (info == null)
				return null;
			if (!info.IsDeclaredInsideRange)
				return null;
			if (!info.IsUsedAfterRange)
				return null;
			if (info.IsInitialized || (info.IsModifiedInsideRange || info.IsUsedInsideRange))
				if (!info.FirstReferenceAfterIsReassignment)
					return CreateParameter(info, ArgumentDirection.Out);
			return null;
		}
		/// <summary>
		/// True only for a typedef field whose type is a function-pointer type reference.
		/// </summary>
		static bool IsFunctionPointerTypeDef(IElement declaration)
		{
			if (declaration == null)
				return false;
			IFieldElement field = declaration as IFieldElement;
			if (field == null)
				return false;
			if (!field.IsTypeDef)
				return false;
			ITypeReferenceExpression typeRef = field.Type;
			if (typeRef == null)
				return false;
			return typeRef.ElementType == LanguageElementType.FunctionPointerTypeReference;
		}
		/// <summary>
		/// On true, type stays null. On false, type holds the found declaration, or null when none
		/// was found.
		/// </summary>
		static bool HasFunctionPointerType(ISourceTreeResolver resolver, IElement element, out IElement type)
		{
			type = null;
			if (resolver == null)
				return false;
			if (element == null)
				return false;
			ITypeReferenceExpression typeRef = null;
			IHasType hasType = element as IHasType;
			if (hasType != null)
				typeRef = hasType.Type;
			IElement returnDecl = resolver.FindFirstDeclaration(typeRef);
			if (returnDecl == null)
				return false;
			if (IsFunctionPointerTypeDef(returnDecl))
				return true;
			type = returnDecl;
			return false;
		}
		/// <summary>
		/// Function-pointer typedefs are never value types. In every other case, type is replaced
		/// by the resolver's element type, overwriting what HasFunctionPointerType returned.
		/// </summary>
		static bool ElementHasValueType(ISourceTreeResolver resolver, IElement element, out IElement type)
		{
			type = null;
			if (resolver == null)
				return false;
			if (element == null)
				return false;
			if (HasFunctionPointerType(resolver, element, out type))
				return false;
			type = resolver.ResolveElementType(element);
			return IsValueType(type);
		}
		/// <summary>
		/// An unresolved type counts as a value type exactly when the language lacks implicit
		/// pointers. Pointer and array references never count. Apart from those, languages without
		/// implicit pointers treat every type as a value type, and the others treat only structs as
		/// value types.
		/// </summary>
		static bool IsValueType(IElement type)
		{
			ILanguageService languageService = ParserServices.LanguageService;
			if (type == null)
				return !languageService.SupportsImplicitPointers();
			if (type is ITypeReferenceExpression)
			{
				ITypeReferenceExpression typeRef = (ITypeReferenceExpression)type;
				if (typeRef.IsPointerType || typeRef.IsArrayType)
					return false;
			}
			if (!languageService.SupportsImplicitPointers())
				return true;
			return type is IStructElement;
		}
		/// <summary>
		/// The resolved type is stored on the info because GetParameterTypeFromVariable reads it
		/// for implicitly typed variables. The declared-before rules take precedence over the
		/// declared-inside rules.
		/// </summary>
		static Param GetRequiredParameter(ISourceTreeResolver resolver, BaseVariable local, LanguageElementCollection references, NodesSelection selection)
		{
			if (local == null)
				return null;
			if (selection == null)
				return null;
			IElement type = null;
			bool isValueType = ElementHasValueType(resolver, local, out type);
			VariableUsageInfo info = VariableUsageInfo.Calculate(local, references, selection, isValueType);
			info.ResolvedType = type;
			Param result = GetParamFromOutsideLocal(info);
			if (result != null)
				return result;
			result = GetParamFromInsideLocal(info);
			return result;
		}
		/// <summary>
		/// Fills list in place. usedLocals filters locals by name. When referencesHash is given, a
		/// local with no entry or an empty collection is skipped. When it is null, null references
		/// are passed through to the usage calculation.
		/// </summary>
		static void CalculateRequiredParameters(LanguageElementCollection list, LanguageElementCollection locals, Hashtable referencesHash, NodesSelection selection, Hashtable usedLocals)
		{
			if (list == null)
				return;
			if (locals == null)
				return;
			if (selection == null)
				return;
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			// BeginResolve is paired with EndResolve in the finally block, so the resolver is
			// closed even if a local's calculation throws.
			resolver.BeginResolve();
			try
			{
				for (int i = 0; i < locals.Count; i++)
				{
					BaseVariable local = locals[i] as BaseVariable;
					if (local == null)
						continue;
					if (usedLocals != null)
						if (!usedLocals.ContainsKey(local.Name))
							continue;
					LanguageElementCollection references = null;
					if (referencesHash != null)
						if (referencesHash.ContainsKey(local))
							references = referencesHash[local] as LanguageElementCollection;
					if (referencesHash != null)
						if (references == null || references.Count == 0)
							continue;
					Param parameter = GetRequiredParameter(resolver, local, references, selection);
					if (parameter == null)
						continue;
					// Names must be unique. Of two locals sharing a name, for example two loops
					// each declaring i, only the first yields a parameter.
					if (SourceModelUtils.FindElement(list, parameter.Name) != null)
						continue;
					list.Add(parameter);
				}
			}
			finally
			{
				resolver.EndResolve();
			}
		}
		/// <summary>
		/// Stops at the first variable that is declared before the range and is read or modified
		/// inside it. Null items are ignored.
		/// </summary>
		static bool ContainsLocalReferences(IEnumerable<BaseVariable> variables, NodesSelection selection)
		{
			if (variables == null)
				return false;
			if (selection == null)
				return false;
			foreach (BaseVariable item in variables)
			{
				if (item == null)
					continue;
				VariableUsageInfo info = VariableUsageInfo.Calculate(item, selection);
				if (!info.IsDeclaredBeforeRange)
					continue;
				if (info.IsUsedInsideRange || info.IsModifiedInsideRange)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Keys are local names, with case sensitivity following target's language. When a name
		/// repeats, the first element found keeps it.
		/// </summary>
		static Hashtable GetPossibleUsedLocalsHash(LanguageElement target, SourceRange range)
		{
			ILanguageService languageService = ParserServices.LanguageService;
			bool isCaseSensitive = languageService.IsLanguageCaseSensitive(target);
			Hashtable possibleUsedLocals = HashtableUtils.CreateHashtable(isCaseSensitive);
			LocalNameFilter localFilter = new LocalNameFilter(range);
			ElementEnumerable locals = new ElementEnumerable(target, localFilter, true);
			foreach (LanguageElement local in locals)
			{
				if (possibleUsedLocals.ContainsKey(local.Name))
					continue;
				possibleUsedLocals.Add(local.Name, local);
			}
			return possibleUsedLocals;
		}
		/// <summary>
		/// Collects the locals from target and applies no reference filtering.
		/// </summary>
		public static LanguageElementCollection CalculateRequiredParameters(LanguageElement target, SourceRange range)
		{
			return CalculateRequiredParameters(target, range, null, null);
		}
		/// <summary>
		/// Never returns null. An empty collection results for a null target, an empty range, an
		/// unsupported target kind, or a range outside the target.
		/// </summary>
		public static LanguageElementCollection CalculateRequiredParameters(LanguageElement target, SourceRange range, LanguageElementCollection locals, Hashtable referencesHash)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			if (target == null)
				return result;
			if (range == SourceRange.Empty)
				return result;
			if (!(target is Method) && !(target is Accessor) && !(target is Property) && !(target is AnonymousMethodExpression))
				return result;
			if (!target.Range.Contains(range))
				return result;
			LanguageElementCollection allLocals = locals;
			ArrayList localsArray = null;
			if (allLocals == null)
			{
				localsArray = SourceModelUtils.CollectLocalDeclarations(target);
				allLocals = new LanguageElementCollection();
				allLocals.AddRange(localsArray);
			}
			Hashtable possibleUsedLocals = GetPossibleUsedLocalsHash(target, range);
			NodesSelection selection = NodesSelection.Get(target, range);
			CalculateRequiredParameters(result, allLocals, referencesHash, selection, possibleUsedLocals);
			return result;
		}
		/// <summary>
		/// Unlike the overload below, this one accepts any scope kind and takes its variables from
		/// the caller.
		/// </summary>
		public static bool ContainsLocalReferences(LanguageElement scope, SourceRange range, IEnumerable<BaseVariable> variables)
		{
			if (scope == null)
				return false;
			if (range == SourceRange.Empty)
				return false;
			if (!scope.Range.Contains(range))
				return false;
			NodesSelection selection = NodesSelection.Get(scope, range);
			return ContainsLocalReferences(variables, selection);
		}
		/// <summary>
		/// Accepts methods, accessors and properties, but not anonymous methods, and checks every
		/// local declared in target.
		/// </summary>
		public static bool ContainsLocalReferences(LanguageElement target, SourceRange range)
		{
			if (target == null)
				return false;
			if (range == SourceRange.Empty)
				return false;
			if (!(target is Method) && !(target is Accessor) && !(target is Property))
				return false;
			if (!target.Range.Contains(range))
				return false;
			ArrayList locals = SourceModelUtils.CollectLocalDeclarations(target);
			IEnumerable<BaseVariable> localVariables = null;
			if (locals != null)
				localVariables = ArrayEx.Convert<object, BaseVariable>(locals.ToArray());
			NodesSelection selection = NodesSelection.Get(target, range);
			return ContainsLocalReferences(localVariables, selection);
		}
		/// <summary>
		/// Non-pin types come back as the same instance. pin_ptr&lt;T&gt; becomes a new
		/// interior_ptr&lt;T&gt; with deep-cloned type arguments and an empty range, so the
		/// original is left untouched.
		/// </summary>
		public static TypeReferenceExpression ConvertPinToInteriorPtr(TypeReferenceExpression type)
		{
			if (type == null)
				return null;
			if (!IsPinPtrPointer(type))
				return type;
			TypeReferenceExpressionCollection arguments = type.TypeArguments;
			if (arguments != null)
				arguments = arguments.DeepClone();
			TypeReferenceExpression result = new TypeReferenceExpression(
				STR_INTERIORPTR,
				arguments,
				SourceRange.Empty);
			return result;
		}
		/// <summary>
		/// Matches either a name whose text starts with "pin_ptr&lt;" or a generic type whose name
		/// is exactly pin_ptr, case-sensitively.
		/// </summary>
		public static bool IsPinPtrPointer(TypeReferenceExpression type)
		{
			if (type == null)
				return false;
			string typeName = type.Name;
			if (typeName == null)
				return false;
			if (typeName.Length == 0)
				return false;
			if (typeName.StartsWith("pin_ptr<"))
				return true;
			if (!type.IsGeneric)
				return false;
			return (string.Compare(typeName, STR_PINPTR) == 0);
		}
		/// <summary>
		/// Same test as IsPinPtrPointer, but for interior_ptr.
		/// </summary>
		public static bool IsInteriorPtrPointer(TypeReferenceExpression type)
		{
			if (type == null)
				return false;
			string typeName = type.Name;
			if (typeName == null)
				return false;
			if (typeName.Length == 0)
				return false;
			if (typeName.StartsWith("interior_ptr<"))
				return true;
			if (!type.IsGeneric)
				return false;
			return (string.Compare(typeName, STR_INTERIORPTR) == 0);
		}
		public static bool HasPinPtrPointers(MemberWithParameters member)
		{
			if (member == null)
				return false;
			return HasPinPtrPointers(member.MemberTypeReference, member.Parameters);
		}
		/// <summary>
		/// Checks the return type first and then each parameter in order. A null type with
		/// parameters simply falls through to the parameter loop.
		/// </summary>
		public static bool HasPinPtrPointers(TypeReferenceExpression type, LanguageElementCollection parameters)
		{
			if (type == null && parameters == null)
				return false;
			if (IsPinPtrPointer(type))
				return true;
			if (parameters == null)
				return false;
			foreach (Param item in parameters)
				if (IsPinPtrPointer(item.MemberTypeReference))
					return true;
			return false;
		}
		/// <summary>
		/// Returns null when element or its parameter collection is null. Otherwise it returns a
		/// new collection, possibly empty, holding the optional parameters in declaration order.
		/// </summary>
		public static IElementCollection GetOptionalParameters(IWithParameters element)
		{
			if (element == null)
				return null;
			if (element.Parameters == null)
				return null;
			IElementCollection result = new IElementCollection();
			IParameterElementCollection parameters = element.Parameters;
			foreach (IParameterElement item in parameters)
			{
				if (!item.IsOptional)
					continue;
				result.Add(item);
			}
			return result;
		}
	}
}
