/*
 * Fills a RefactoringInfo for one target element, which is a local variable or a reference to one,
 * and generates the text of a private query member along with the expression that calls it.
 * BuildRefactoringInfo runs a fixed sequence: containing member, initializer, dependencies,
 * required parameters, references, name, return type, and then code. The order matters, because
 * the choice between method and property, the name prefix and the argument list all depend on the
 * parameters found earlier. The member is built twice: a plain copy is stored on the info, and a
 * copy with MultiLink text commands around its name becomes the generated text. Calling code is
 * likewise produced in plain and linked forms.
 */
using System.Collections;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Core;

namespace Refactor_Temps.ReplaceTempWithQuery
{
	#region RefactoringInfoBuilder
  
	internal class RefactoringInfoBuilder
	{
		TextDocument _Document;
		LanguageElement _Target;

		public RefactoringInfoBuilder(TextDocument document, LanguageElement target)
		{
			_Document = document;
			_Target = target;
		}

		/// <summary>
		/// Copies the initializer's source text from the document as it stands; Initializer must be
		/// non-null, and the result is empty when there is no document.
		/// </summary>
		string GetCodeBody(RefactoringInfo info)
		{
			string result = string.Empty;
			if (_Document != null)
			{
				SourceRange range = info.Initializer.Range;
				result = _Document.GetText(range);
			}
			return result;
		}

		/// <summary>
		/// Variables and Params give their declared type, and any other element gives "object". The
		/// clone is parented to the original element so that simplification resolves names in that
		/// element's file.
		/// </summary>
		TypeReferenceExpression GetParamType(LanguageElement element)
		{
			string typeString = null;
			TypeReferenceExpression typeReferenceExpression = null;
			if (element is Variable)
			{
				Variable member = (Variable)element;
				typeString = member.MemberType;
				typeReferenceExpression = member.MemberTypeReference;
			}
			else if (element is Param)
			{
				Param member = (Param)element;
				typeString = member.ParamType;
				typeReferenceExpression = member.MemberTypeReference;
			}
			else
				typeString = "object";

			if (typeReferenceExpression == null && typeString == null)
				return null;

			if (typeReferenceExpression == null)
				return new TypeReferenceExpression(typeString, SourceRange.Empty);

			TypeReferenceExpression clone = typeReferenceExpression.Clone() as TypeReferenceExpression;
			clone.SetParent(element);
			return SourceModelUtils.SimplifyTypeReference(element.FileNode, clone);
		}

		/// <summary>
		/// Declares one parameter per non-null entry in info.Parameters, in order, with the type
		/// from GetParamType; when addTextCommands is true, each name is wrapped in MultiLink.
		/// </summary>
		void BuildParameters(Method method, RefactoringInfo info, bool addTextCommands)
		{
			if (method == null || info == null)
				return;
			LanguageElementCollection parameters = info.Parameters;
			int count = parameters.Count;
			for(int i = 0; i < count; i++)
			{
				LanguageElement element = parameters[i];
				if (element != null)
				{
					Param param = new Param();
					param.MemberTypeReference = GetParamType(element);
					if (addTextCommands)
						param.Name = DevExpress.ZenmeRix.Constants.TextCommands.MultiLink(element.Name);
					else
						param.Name = element.Name;
					method.Parameters.Add(param);
				}
			}
		}

		/// <summary>
		/// Passes each BaseVariable in info.Parameters as a plain name reference, in the same order
		/// as the declared parameters, so each argument binds to the variable with the same name at
		/// the call site.
		/// </summary>
		void BuildInvokeParameters(MethodCallExpression invoke, RefactoringInfo info)
		{	
			if (invoke == null || info == null)
				return;
			LanguageElementCollection parameters = info.Parameters;
			int count = parameters.Count;
			for(int i = 0; i < count; i++)
			{
				BaseVariable variable = parameters[i] as BaseVariable;
				if (variable != null)
				{
					ElementReferenceExpression expression = 
					new ElementReferenceExpression(variable.Name, SourceRange.Empty);
					invoke.Arguments.Add(expression);
				}
			}
		}

		/// <summary>
		/// The body is a single return of the initializer's original text as a snippet, so that
		/// text is not re-parsed. If the declaring statement sits directly in an unchecked block,
		/// the return is wrapped in unchecked so the expression keeps its overflow behaviour.
		/// </summary>
		LanguageElement BuildCodeBody(RefactoringInfo info)
		{
			string text = GetCodeBody(info);

			SnippetExpression snippet = new SnippetExpression(text);
			
			Return statement = new Return();
			statement.Expression = snippet;
			
			LanguageElement initializer = info.Initializer;
			if (initializer != null)
			{
				LanguageElement variable = initializer.GetParentStatementOrVariable();
				if (variable != null && variable.Parent is Unchecked)
				{
					Unchecked result = new Unchecked();
					result.AddNode(statement);
					return result;
				}
			}

			return statement;
		}
		
		Expression BuildMethodInvoke(RefactoringInfo info)
		{
			return BuildMethodInvoke(info, false);
		}

		/// <summary>
		/// Type arguments are copied from info.Method, so BuildQueryCode must already have stored
		/// it; SetCode keeps that order.
		/// </summary>
		Expression BuildMethodInvoke(RefactoringInfo info, bool link)
		{
			string queryName = info.QueryName;
			if (link)
				queryName = TextCommands.MultiLink(queryName);
			MethodReferenceExpression element = 
				new MethodReferenceExpression(queryName, SourceRange.Empty);
			ExpressionHelper.AddTypeArguments(element, info.Method);
			MethodCallExpression result = new MethodCallExpression(element);
			BuildInvokeParameters(result, info);
			return result;
		}

		Expression BuildPropertyReference(RefactoringInfo info)
		{
			return BuildPropertyReference(info, false);
		}

		Expression BuildPropertyReference(RefactoringInfo info, bool link)
		{
			string queryName = info.QueryName;
			if (link)
				queryName = TextCommands.MultiLink(queryName);
			return new ElementReferenceExpression(queryName);
		}

		/// <summary>
		/// Falls back to the object type when no return type was found, then parents the type to
		/// the target so simplification uses the target's file.
		/// </summary>
		TypeReferenceExpression GetReturnType(RefactoringInfo info)
		{
			TypeReferenceExpression returnType = null;
			string type = PrimitiveTypeUtils.GetFullTypeName(PrimitiveType.Object);
		
			if (info != null && info.ReturnType != null)
				returnType = info.ReturnType.Clone() as TypeReferenceExpression;
			if (returnType == null)
				returnType = new TypeReferenceExpression(type, SourceRange.Empty);
			
			LanguageElement target = info.Target;
			returnType.SetParent(target);
			return SourceModelUtils.SimplifyTypeReference(target.FileNode, returnType);
		}
		
		/// <summary>
		/// True when the variable has at least one recorded reference.
		/// </summary>
		bool NeedToLinkName(RefactoringInfo info)
		{
			if (info == null)
				return false;
			ArrayList references = info.References;
			if (references == null || references.Count == 0)
				return false;
			return true;
		}

		string GetQueryName(RefactoringInfo info, bool addTextCommands)
		{
			string result = info.QueryName;
			if (!addTextCommands)
				return result;

			result = TextCommands.MultiLink(result);
			return result;
		}

		/// <summary>
		/// The new member is always private, and it copies static and unsafe from the containing
		/// member so that code there can call it directly.
		/// </summary>
		void SetMemberAttributes(Member member, AccessSpecifiedElement element)
		{
			if (member == null)
				return;
			member.Visibility = MemberVisibility.Private;
			AccessSpecifiers accessSpecifiers = new AccessSpecifiers();
			accessSpecifiers.IsStatic = element.IsStatic;
			accessSpecifiers.IsUnsafe = element.IsUnsafe;
			member.AccessSpecifiers = accessSpecifiers;
		}

		Method BuildMethod(RefactoringInfo info)
		{
			return BuildMethod(info, true);
		}

		/// <summary>
		/// With addTextCommands the name is wrapped in MultiLink, but parameters are always added
		/// unlinked.
		/// </summary>
		Method BuildMethod(RefactoringInfo info, bool addTextCommands)
		{
			Method method = new Method();
			
			AccessSpecifiedElement parentCode = info.ParentCode as AccessSpecifiedElement;
			if (parentCode != null)
			{
				SetMemberAttributes(method, parentCode);
				SourceRange range = info.Initializer.Range;
				// The method is marked unsafe when the initializer's start lies in an unsafe
				// context, even if the containing member is not itself unsafe.
				bool isInsideUnsafe = SourceModelUtils.IsInsideUnsafe(info.ParentCode, range.Start);
				if (isInsideUnsafe)
					method.IsUnsafe = true;
				ExpressionHelper.AddGenericModifierIfNeeded(parentCode, method, range);
			}
			
			Method targetMethod = info.Target.GetParentMethod();
			// The new method takes the same name qualifier as the method containing the target.
			if (targetMethod != null && targetMethod.NameQualifier != null)
				method.NameQualifier = targetMethod.NameQualifier.Clone() as Expression;

			method.MethodType = MethodTypeEnum.Unknown;
			method.Name = GetQueryName(info, addTextCommands);
			method.MemberTypeReference = GetReturnType(info);
			if (method.MemberTypeReference != null)
				method.MethodType = MethodTypeEnum.Function;
			BuildParameters(method, info, false);
			method.AddNode(BuildCodeBody(info));
			return method;
		}

		Property BuildProperty(RefactoringInfo info)
		{
			return BuildProperty(info, true);
		}
		/// <summary>
		/// A property has no parameters; its getter holds the same return body that a method would.
		/// </summary>
		Property BuildProperty(RefactoringInfo info, bool addTextCommands)
		{
			Property property = new Property();
			AccessSpecifiedElement parentCode = info.ParentCode as AccessSpecifiedElement;
			if (parentCode != null)
			{
				SetMemberAttributes(property, parentCode);
			}
			property.Name = GetQueryName(info, addTextCommands);
			property.MemberTypeReference = GetReturnType(info);

			Get getCode = new Get();
			getCode.AddNode(BuildCodeBody(info));
			property.AddNode(getCode);
			return property;
		}

		/// <summary>
		/// The plain member is stored on the info for later use, such as BuildMethodInvoke's type
		/// arguments, while the linked copy is generated as text with its type tags removed.
		/// </summary>
		string BuildQueryCode(RefactoringInfo info)
		{
			string code = string.Empty;
			if (IsMethod(info))
			{
				info.Method = BuildMethod(info, false);
				code = SolriNex.Language.GenerateElement(BuildMethod(info));
			}
			else
			{
				info.Property = BuildProperty(info, false);
				code = SolriNex.Language.GenerateElement(BuildProperty(info));
			}
			SolriNex.StrUtil.RemoveTypeTags(ref code);
			return code;
		}

		string BuildInvokeCode(RefactoringInfo info)
		{
			string code = string.Empty;
			if (IsMethod(info))
				code = SolriNex.Language.GenerateElement(BuildMethodInvoke(info));
			else
				code = SolriNex.Language.GenerateElement(BuildPropertyReference(info));
			return code;
		}

		string BuildInvokeCodeExpansion(RefactoringInfo info)
		{
			string code = string.Empty;
			if (IsMethod(info))
				code = SolriNex.Language.GenerateElement(BuildMethodInvoke(info, true));
			else
				code = SolriNex.Language.GenerateElement(BuildPropertyReference(info, true));
			return code;
		}

		/// <summary>
		/// Matches by name only, so a second variable with a name already in the list counts as
		/// present.
		/// </summary>
		bool IsInList(LanguageElementCollection list, LanguageElement element)
		{
			for (int i = 0; i < list.Count; i++)
			{
				LanguageElement target = list[i];
				if (target.Name == element.Name)
					return true;
			}
			return false;
		}

		/// <summary>
		/// A missing ParentCode gives a property. Otherwise the query is a method when the target
		/// is in a qualified method, has no enclosing type, needs a generic modifier, or needs any
		/// parameter. For example, a + b over two locals becomes a method, while _field * 2 becomes
		/// a property.
		/// </summary>
		bool IsMethod(RefactoringInfo info)
		{
			AccessSpecifiedElement parentCode = info.ParentCode as AccessSpecifiedElement;
			
			LanguageElement element = info.ParentCode;
			if (element == null)
				return false;
		
			element = element.GetParentClassInterfaceStructOrModule();
			if (info.IsInsideImplementationMethod || element == null)
				return true;

			SourceRange range = info.Initializer.Range;
			if (ExpressionHelper.NeedToAddGenericModifier(parentCode, info.Parameters, range)
				|| info.Parameters.Count > 0)
				return true;

			return false;
		}

		void SetParentCode(RefactoringInfo info)
		{
			if (_Target == null)
				return;
			// The containing member is the nearest enclosing method or property; its scope is
			// searched for parameters and name clashes.
			info.ParentCode = _Target.GetParentMethodOrProperty();
		}

		void SetInitializer(RefactoringInfo info)
		{
			info.Initializer = ReplaceTempWithQueryPlugIn.GetInitialiser(info.Target);
		}

		/// <summary>
		/// Returns the variables that ParentCode declares and the initializer's range reads; if
		/// there is no initializer, it returns an empty collection.
		/// </summary>
		LanguageElementCollection GetParameters(RefactoringInfo info)
		{
			if (info == null || info.Initializer == null)
				return new LanguageElementCollection();

			SourceRange range = info.Initializer.Range;
			return ParametersHelper.CalculateRequiredParameters(info.ParentCode, range);
		}

		CodeDependency SetDependencies(RefactoringInfo info)
		{
			CodeDependency dependencies = CodeDependencyBuilder.Build(_Target, CodeDependencyTargets.AllExceptInterfaceMembers);
			
			info.Dependencies = dependencies;
			return dependencies;
		}

		/// <summary>
		/// Only Param entries are added, and a name that is already listed is skipped.
		/// </summary>
		void SetParameters(RefactoringInfo info, LanguageElementCollection parameters)
		{
			if (parameters == null)
				return;
			for (int i = 0; i < parameters.Count; i++)
			{
				Param param = parameters[i] as Param;
				if (param != null && !IsInList(info.Parameters, param))
				{
					info.Parameters.Add(param);
				}
			}
		}

		void SetReferences(RefactoringInfo info)
		{
			if (info == null)
				return;

			BaseVariable variable = info.Target as BaseVariable;
			if (variable == null)
				return;

			info.References = variable.References;
		}

		/// <summary>
		/// When ParentCode is null, the enclosing method or event accessor is used, or failing that
		/// a property accessor. The type scope is checked first and then the member scope, each
		/// only if its option is set, so both checks can rename the query.
		/// </summary>
		string GetUniqueName(RefactoringInfo info, string name, ReplaceTempWithQueryOptions options)
		{
			if (info == null || name == null || name.Length == 0)
				return name;
    
			string uniqueName = name;
			LanguageElement parent = info.ParentCode;
			if (parent == null)
			{
				LanguageElement element = info.Target;
				if (element != null)
				{
					parent = element.GetParentMethodOrEventAccessor();
					if (parent == null)
						parent = element.GetParentMethodOrPropertyAccessor();
				}
			}

			bool caseSensitive = SolriNex.Language.IsCaseSensitive;
			if (parent != null)
			{
				LanguageElement parentElement = parent.GetParentClassInterfaceStructOrModule();
				if (parentElement != null && options.TypeScopeUniqueName)
					uniqueName = NameCollision.GetUniqueNameInsideScope(parentElement, uniqueName, caseSensitive);
				if (options.MemberScopeUniqueName)
					uniqueName = NameCollision.GetUniqueNameInsideScope(parent, uniqueName, caseSensitive);
			}
			return uniqueName;
		}

		void SetQueryName(RefactoringInfo info, ReplaceTempWithQueryOptions options, bool checkUniqueName)
		{
			if (info == null)
				return;

			// Builds the base name from the "PropertyNameFromLocal" resource applied to the
			// target's name, then strips keyword escape characters.
			string name = SolriNex.Strings.Get("PropertyNameFromLocal", info.Target.Name);
			SolriNex.Language.RemoveKeywordEscapeCharactersFromIdentifier(ref name);

			// A query that takes parameters gets the shared Get prefix, so the name reads as a
			// method call.
			if (info.Parameters.Count > 0)
				name = SharedText.Get+name;
    
			if (checkUniqueName)
				info.QueryName = GetUniqueName(info, name, options);
			else
				info.QueryName = name;
		}
		
		TypeReferenceExpression GetTypeFromExpression(Expression expr)
		{
			
			IElement type = SolriNex.Refactoring.GetExpressionType(expr);
			if (type == null)
				return null;
			return SourceModelUtils.CreateTypeReferenceExpression(type);
		}

		/// <summary>
		/// The target is either a Variable or a reference that resolves to its local declaration; a
		/// variable must be found, because its type is read without a check.
		/// </summary>
		void SetReturnType(RefactoringInfo info)
		{
			LanguageElement parent = _Target;
			Variable variable = parent as Variable;
			if (variable == null)
			{
				ElementReferenceExpression eref = _Target as ElementReferenceExpression;
				LanguageElement local = SolriNex.Refactoring.FindLocalDeclaration(eref);
				variable = local as Variable;
			}
			info.ReturnType = variable.MemberTypeReference;
			
			// An implicitly typed variable takes its type from the inferred type of its
			// initializing expression.
			if (variable is ImplicitVariable)
			{
				ImplicitVariable implicitVariable = (ImplicitVariable)variable;
				info.ReturnType = GetTypeFromExpression(implicitVariable.Expression);
			}
		}

		/// <summary>
		/// Code must be built first, because it stores info.Method, which the two calling builders
		/// read.
		/// </summary>
		void SetCode(RefactoringInfo info)
		{
			info.Code = BuildQueryCode(info);
			info.CallingCode = BuildInvokeCode(info);
			info.CallingCodeExpansion = BuildInvokeCodeExpansion(info);
		}

		public RefactoringInfo BuildRefactoringInfo(bool checkUniqueName)
		{
			return BuildRefactoringInfo(new ReplaceTempWithQueryOptions(), checkUniqueName);
		}

		/// <summary>
		/// Parameters are set before the name because the Get prefix depends on their count, and
		/// the return type is set before SetCode, which uses it.
		/// </summary>
		public RefactoringInfo BuildRefactoringInfo(ReplaceTempWithQueryOptions options, bool checkUniqueName)
		{
			RefactoringInfo result = new RefactoringInfo();
			result.Target = _Target;
			SetParentCode(result);
			SetInitializer(result);
			SetDependencies(result);
    
			LanguageElementCollection parameters = GetParameters(result);
			SetParameters(result, parameters);
			SetReferences(result);

			SetQueryName(result, options, checkUniqueName);
			SetReturnType(result);

			SetCode(result);
			return result;
		}
    
	}
	#endregion RefactoringInfoBuilder
}
