using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using DevExpress.SolriNex.Core;
using Stream = System.IO.Stream;
using File = System.IO.File;
using StreamReader = System.IO.StreamReader;
using Path = System.IO.Path;
using Directory = System.IO.Directory;

namespace DevExpress.SolriNex.StructuralParser {
	public partial class SourceTreeResolver : ISourceTreeResolver {
        #region FindInParentNamespacesAndNestedUsings
        IElement FindInParentNamespacesAndNestedUsings(IProjectElement project, IElement start, string name) {
			if (start == null || string.IsNullOrEmpty(name))
				return null;
			if(project == null)
				return null;
			return project.FindElementInsideParentNamespace(start, name);
		}
        #endregion
        #region FindInDefaultNamespace
        IElement FindInDefaultNamespace(IElement element) {
			if (element == null)
				return null;
			return FindInDefaultNamespace(element, LiteModelUtils.GetSignaturePart(element));
		}
		IElement FindInDefaultNamespace(IElement start, string name) {
			if (start == null || name == null || name == string.Empty)
				return null;
            IProjectElement project = GetProject(start);
            IElement result = null;
            bool isCaseSensitive = IsLanguageCaseSensitive(start);
            // The project lookup runs first. The file's own types and namespaces are consulted
            // only when the project finds nothing.
            if (project != null) {
                result = FindInDefaultNamespace(project, name, isCaseSensitive);
            }
            if (result != null) return result;
            
            if (start.Files == null || start.Files.Count == 0)
                return null;
			// Only the first file is used for elements that span several files.
			ISourceFile file = start.Files[0];
            IElement element = LiteModelUtils.FindTypeOrNamespace((IElement)file, name, false, isCaseSensitive);
            if (element != null)
                return element;
			return null;
		}
		#endregion
		#region FindInReferencedNamespaces
		IElement FindInReferencedNamespaces(IElement element) {
			if (element == null)
				return null;
			return FindInReferencedNamespaces(element, LiteModelUtils.GetSignaturePart(element));
		}
		IElement FindInParentReferencedNamespaces(IProjectElement project, IElement start, string import, string name, bool isCaseSensitive) {
			// Walks outward from the innermost enclosing namespace. For each one it composes that
			// namespace's full name, the import and the name, so an import written relative to an
			// enclosing namespace still resolves.
			for (INamespaceElement currentNamespace = GetParentNamespace(start); currentNamespace != null; currentNamespace = currentNamespace.Parent as INamespaceElement) {
				string fullName = GetFullName(currentNamespace.FullName, import, name);
				IElement result = FindElementByFullName(project, fullName, isCaseSensitive);
				if (result != null)
					return result;
			}
			return null;
		}
		IElement FindInReferencedNamespaces(IProjectElement project, IElement start, StringCollection imports, string name, bool isCaseSensitive, bool skipNamespace, bool checkTypesFirst)
		{
			List<IElement> namespaces = new List<IElement>();
			IElement result = null;
            // Imports are walked from last to first, so when several imports hold the same name,
            // the one listed later wins.
            for (int i = imports.Count - 1; i >= 0; i--) {
                string import = imports[i];
				string fullName = GetFullName(import, name);
				result = FindElementByFullName(project, fullName, isCaseSensitive);
				if(result == null)
					result = FindInParentReferencedNamespaces(project, start, import, name, isCaseSensitive);
				if (result != null) {
                    // With skipNamespace, namespace matches are dropped entirely and the search
                    // moves on to the next import.
                    if (!(result is INamespaceElement) || !skipNamespace) {
                        // A hit is accepted only if it is visible through imports and can be
                        // searched into. Otherwise the loop continues with earlier imports.
                        if (IsVisibleFromImports(project, result) && SupportsNestedSearch(result)) {
                            CompleteElementIfNeeded(result);
                            // With checkTypesFirst, a namespace match is held back and the loop
                            // goes on, so a type from any import beats a namespace from a later
                            // one. Without it, the first visible hit of either kind is returned at
                            // once.
                            if (result is INamespaceElement && checkTypesFirst != false)
                                namespaces.Add(result);
                            else return result;
                        }
                    }
                }
				
			}
			// namespaces[0] is the match from the latest-listed import that held a namespace of
			// this name. It is used only when no import produced a type.
			if(checkTypesFirst && namespaces.Count > 0)
				return namespaces[0];
			return null;
		}
		IElement FindInReferencedNamespaces(IProjectElement project, ISourceFile file, StringCollection imports, string name)
		{
			IElement result = null;
			for(int i = imports.Count - 1; i >= 0; i--)
			{
				string import = imports[i];
				result = FindElementByFullNameInsideUsedAssemblies(project, file, GetFullName(import, name));
				// Unlike the project-wide search, used-assembly hits are checked only for
				// visibility, not for nested-search support.
				if(result != null && IsVisibleFromImports(project, result))
				{
					CompleteElementIfNeeded(result);
					return result;
				}
			}
			return null;
		}
        #region GetFileImportedNamespaces
        private void AddStrings(StringCollection target, StringCollection collection)
        {
            // Duplicates are not removed. A null target or an empty source leaves the target
            // unchanged.
            if (target == null || collection == null || collection.Count == 0)
                return;
            foreach (string s in collection)
            {
                target.Add(s);
            }
        }

        StringCollection GetFileImportedNamespaces(IProjectElement project, ISourceFile fileNode)
        {
            // Returns null rather than an empty collection when there is no project, and callers
            // check for both.
            if (project == null)
                return null;

            StringCollection result = new StringCollection();

            StringCollection res = project.GetFileImportedNamespaces(fileNode);
            AddStrings(result, res);

            if (project.CanUseAspImportedNamespaces)
            {
                ISourceModelService service = ParserServices.SourceModelService;
                StringCollection asp = service.GetAspImportedNamespaces(project as ProjectElement);
                AddStrings(result, asp);
            }
            string basicCoreNamespace = "Microsoft.VisualBasic";
            // Website projects add Microsoft.VisualBasic implicitly for files with a .vb
            // extension, compared case-insensitively, unless an import already lists it.
            if (! result.Contains(basicCoreNamespace) && project is ProjectElement && ((ProjectElement)project).IsWebSite)
            {
                string fileName = fileNode.Name;
                string fileExtension = Path.GetExtension(fileName);
                if (!string.IsNullOrEmpty(fileExtension) && string.Compare(fileExtension, ".vb", true) == 0)
                    result.Add(basicCoreNamespace);
            }
            return result;
        }
        #endregion
        IElement FindInReferencedNamespaces(IElement start, string name) {
			if (start == null || string.IsNullOrEmpty(name))
				return null;
			if (start.Files == null || start.Files.Count == 0)
				return null;
			ISourceFile file = start.Files[0];
			IProjectElement project = GetProject(start);
			if(project == null)
				return null;
			bool skipNamespace = CheckSkipNamespaces(start);
			bool isCaseSensitive = IsLanguageCaseSensitive(start);
			bool checkTypesFirst = CheckTypesFirst(start);
            IElement result = null;
            SourceFile sourceFile = file as SourceFile;
            if (sourceFile != null)
            {
                StringCollection imports = new StringCollection();
                SortedList list = sourceFile.UsingList;
                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                        imports.Add((string)list.GetByIndex(i));
                }
                if (imports != null && imports.Count > 0)
                {
                    // Types in used assemblies are tried before the project-wide lookup, which
                    // also considers enclosing namespaces. For the same imports, an assembly type
                    // therefore shadows a project match.
                    result = FindInReferencedNamespaces(project, file, imports, name);
                    if (result != null)
                        return result;
                    result = FindInReferencedNamespaces(project, start, imports, name, isCaseSensitive, skipNamespace, checkTypesFirst);
                    if (result != null)
                        return result;
                }
            }

            // Project- or file-level imports, such as website or ASP imports, are consulted only
            // after the file's own using list has produced nothing.
            StringCollection fileImports = GetFileImportedNamespaces(project, file);

            if (fileImports != null && fileImports.Count > 0)
            {
                result = FindInReferencedNamespaces(project, file, fileImports, name);
                if (result != null)
                    return result;
                result = FindInReferencedNamespaces(project, start, fileImports, name, isCaseSensitive, skipNamespace, checkTypesFirst);
                if (result != null)
                    return result;
            }
			return null;
		}
		#endregion
		#region FindInGlobalNamespaces
		IElement FindInGlobalNamespaces(IElement start, string name) {
			if (start == null || string.IsNullOrEmpty(name))
				return null;
			if (start.Files == null || start.Files.Count == 0)
				return null;
			ISourceFile file = start.Files[0];
			IProjectElement project = GetProject(start);
			if(project == null)
				return null;
			bool skipNamespace = CheckSkipNamespaces(start);
			bool isCaseSensitive = IsLanguageCaseSensitive(start);
			bool checkTypesFirst = CheckTypesFirst(start);
			IElement result = null;
            SourceFile sourceFile = file as SourceFile;
            if (sourceFile == null)
                return null;
            SortedList list = sourceFile.UsingList;
            if (list == null)
                return null;
            StringCollection imports = new StringCollection();
            for (int i = 0; i < list.Count; i++)
            {
                // The using list's values are aliases. Only those that name a namespace reference
                // child of the file, with a non-empty global namespace name, become imports.
                string alias = (string)list.GetByIndex(i);
                INamespaceReference namespaceReference = sourceFile.FindChildByName(alias) as INamespaceReference;
                if (namespaceReference != null)
                {
                    string namespaceName = LiteModelUtils.GetGlobalNamespaceName(namespaceReference);
                    if (!string.IsNullOrEmpty(namespaceName))
                        imports.Add(namespaceName);
                }
            }
            if (imports != null && imports.Count > 0)
            {
                result = FindInReferencedNamespaces(project, file, imports, name);
                if (result != null)
                    return result;
                result = FindInReferencedNamespaces(project, start, imports, name, isCaseSensitive, skipNamespace, checkTypesFirst);
                if (result != null)
                    return result;
            }
			return null;
		}
		#endregion
		#region FindThisClass
		IElement FindThisClass(IElement start) {
			return FindThisClass(start, null);
		}
        private bool IsClassInstanceKeyword(IElement start, string name)
        {
            string languageId = LanguageService.GetLanguageID(start);
            return LanguageService.IsClassInstanceKeyword(languageId, name);
        }
		IElement FindThisClass(IElement start, string name) {
            if (start != null)
            {
                // A null name skips the keyword check and always yields the enclosing type.
                if (name == null || IsClassInstanceKeyword(start, name))
				    return GetParentType(start);
            }
			return null;
		}
		#endregion
		#region FindBaseClass
		IElement FindBaseClass(IElement start) {
			return FindBaseClass(start, null);
		}
        private bool IsBaseInstanceKeyword(IElement start, string name)
        {
            string languageId = LanguageService.GetLanguageID(start);
            return LanguageService.IsBaseInstanceKeyword(languageId, name);
        }
		IElement FindBaseClass(IElement start, string name) {
			// A null name skips the keyword check. Otherwise only the language's base keyword is
			// accepted.
			if (start == null || (name != null && !IsBaseInstanceKeyword(start, name)))
				return null;
			IElement parent = GetParentType(start);
			if (!(parent is ITypeElement))
				return null;
			ITypeElement currentType = parent as ITypeElement;
            ITypeElement result = ResolveTypeAncestor(currentType);
            return result;
		}
		#endregion
		#region FindThisReference,FindBaseReference,FindThisOrBaseReference
		IElement FindThisReference(IThisReferenceExpression element) 
		{
			if (element == null) return null;
			return GetParentType(element);
		}
		IElement FindBaseReference(IBaseReferenceExpression element) 
		{
			if (element == null) return null;
			IElement parent = GetParentType(element);
			if (!(parent is ITypeElement)) return null;
			ITypeElement currentType = parent as ITypeElement;
            ITypeElement result = ResolveTypeAncestor(currentType);
            return result;
		}
		IElement FindThisOrBaseReference(IElement element)
		{
			IElement result = null;
			if(element is IThisReferenceExpression)
			{
				result = FindThisReference((IThisReferenceExpression)element);
				if(result != null)
					return result;
			}
			if(element is IBaseReferenceExpression)
			{
				result = FindBaseReference((IBaseReferenceExpression)element);
				if(result != null)
					return result;
			}
			// Null for elements that are neither this nor base references.
			return result;
		}
		#endregion
		#region FindLocalVariable
		IElement FindLocalVariable(IElement element) {
			return FindLocalDeclaration(element);
		}
		IElement FindLocalVariable(IElement element, string name) {
			return FindLocalDeclaration(element, name);
		}
		#endregion
		#region FindTypeParameter
		/// <summary>
		/// The order is the element itself if it is a member, then the enclosing method, property,
		/// event and finally type. The innermost member wins.
		/// </summary>
		IMemberElement GetAccessSpecifiedElement(IElement start)
		{
			if(start == null)
				return null;
			if(start is IMemberElement)
				return (IMemberElement)start;
			IMethodElement declaringMethod = start.ParentMethod;
			if(declaringMethod != null)
				return declaringMethod;
			IPropertyElement declaringProperty = start.ParentProperty;
			if(declaringProperty != null)
				return declaringProperty;
			IEventElement declaringEvent = start.ParentEvent;
			if(declaringEvent != null)
				return declaringEvent;
			ITypeElement declaringType = GetParentType(start);
			if(declaringType != null)
				return declaringType;
			return null;
		}
		IGenericElement GetClosestGenericElement(IElement start)
		{
			if(start == null)
				return null;
			IElement element = start;
			IMemberElement parentMember = GetAccessSpecifiedElement(element);
			IGenericElement result = parentMember as IGenericElement;
			if(result != null)
				return result;
			// Climbs from the parent of each non-generic member until a generic one is found or no
			// member remains.
			while(result == null && parentMember != null)
			{
				element = parentMember.Parent;
				parentMember = GetAccessSpecifiedElement(element);
				result = parentMember as IGenericElement;
				if(result != null)
					return result;
			}
			return null;
		}
		ITypeParameter FindTypeParameter(ITypeParameterCollection parameters, string name)
		{
			if(parameters == null || name == null || name.Length == 0)
				return null;
			int count = parameters.Count;
			if(count == 0)
				return null;
			// Case sensitivity is taken from the first parameter's language and applied to the
			// whole collection.
			bool isCaseSensitive = IsLanguageCaseSensitive(parameters[0]);
			for(int i = 0; i < count; i++)
			{
				ITypeParameter current = parameters[i];
				if(LiteModelUtils.NamesMatch(current.Name, name, isCaseSensitive))
					return current;
			}
			return null;
		}
		IElement FindTypeParameter(IElement start, string name)
		{
			if(start == null || name == null || name.Length == 0)
				return null;
			ITypeParameter parm = null;
			// The loop sets parent to the generic element found, and the for step then moves to
			// that element's parent. The innermost generic declaration is checked first, so a
			// method's type parameter shadows a class's parameter of the same name.
			for(IElement parent = start; parent != null; parent = parent.Parent)
			{
				IGenericElement genericParent = GetClosestGenericElement(parent);
				if(genericParent == null)
					break;
				parent = genericParent;
				ITypeParameterCollection parms = genericParent.TypeParameters;
				// The walk stops at the first generic element without type parameters, even if an
				// outer one would match.
				if(parms == null)
					break;
				parm = FindTypeParameter(parms, name);
				if(parm != null)
					return parm;
			}
			return null;
		}
		#endregion
		#region FindGetSetMethods
		IElementCollection FindGetSetMethods(IEnumerable<IElement> members, string name, bool caseSensitive, bool useTypeArguments)
		{
			if(members == null)
				return null;
			IElementCollection result = new IElementCollection();
			foreach(IMemberElement member in members)
			{
				IPropertyElement property = member as IPropertyElement;
				// Only indexed properties contribute accessors. Both the getter and the setter can
				// be added.
				if(property != null && property.IsIndexed)
				{
					IMethodElement getMethod = property.GetMethod;
					if(getMethod != null)
					{
						if(LiteModelUtils.NamesMatch(getMethod, name, caseSensitive, useTypeArguments))
							result.Add(getMethod);
					}
					IMethodElement setMethod = property.SetMethod;
					if(setMethod != null)
					{
						if(LiteModelUtils.NamesMatch(setMethod, name, caseSensitive, useTypeArguments))
							result.Add(setMethod);
					}
				}
			}
			return result;
		}
		#endregion
		#region FindMembersOrGetSetMethods
		IElementCollection FindMembersOrGetSetMethods(IEnumerable<IElement> members, string name, bool caseSensitive, bool useTypeArguments)
		{
			if(members == null)
				return null;
			IElementCollection result = new IElementCollection();
			foreach(IMemberElement member in members)
			{
				// A member that matches by name is added as is. Accessors are examined only for
				// indexed properties whose own name does not match.
				if(LiteModelUtils.NamesMatch(member, name, caseSensitive, useTypeArguments))
					result.Add(member);
				else
				{
					IPropertyElement property = member as IPropertyElement;
					if(property != null && property.IsIndexed)
					{
						IMethodElement getMethod = property.GetMethod;
						if(getMethod != null)
						{
							if(LiteModelUtils.NamesMatch(getMethod, name, caseSensitive, useTypeArguments))
								result.Add(getMethod);
						}
						IMethodElement setMethod = property.SetMethod;
						if(setMethod != null)
						{
							if(LiteModelUtils.NamesMatch(setMethod, name, caseSensitive, useTypeArguments))
								result.Add(setMethod);
						}
					}
				}
			}
			return result;
		}
		IElementCollection FindMembersOrGetSetMethods(ITypeElement element, string name, bool caseSensitive, bool useTypeArguments)
		{
			if(element == null)
				return null;
			IMemberElementCollection members = element.Members;
			if(members == null || members.Count == 0)
				return null;
			return FindMembersOrGetSetMethods(members.GetEnumerable(), name, caseSensitive, useTypeArguments);
		}
		#endregion
		#region FindMembers
		IElementCollection FindMembers(IElement element, IExpression expr, string name)
		{
			return FindMembers(element, expr, name, true);
		}

		IElementCollection FindMembers(IElement element, IExpression expr, string name, bool filterByArguments)
		{
			ITypeElement typeElement = element as ITypeElement;
			bool isGenericExpression = LiteModelUtils.HasGenericNameSeparator(name);
			bool isCaseSensitive = IsLanguageCaseSensitive(expr != null ? expr : element);
			// The order matters. Name matching comes first, then the type-parameter count filter,
			// then activation with the expression's type arguments, and argument filtering runs
			// last on the activated signatures.
			IElementCollection result = FindMembersOrGetSetMethods(typeElement, name, isCaseSensitive, isGenericExpression);
			result = FilterGenericTypesByTypeParameterCounts(result, expr);
			result = GenericElementActivator.ActivateGenericElements(this, result, expr);
			return FilterMembersByParameters(result, expr, filterByArguments);
		}

		IElementCollection FilterGenericTypesByTypeParameterCounts(IElementCollection members, IExpression expr)
		{
			if(members == null || expr == null)
				return members;
			IGenericExpression genericExpression = expr as IGenericExpression;
			if(genericExpression == null)
				return members;
			IElementCollection result = new IElementCollection();
			foreach(IElement element in members)
			{
				ITypeElement typeElement = element as ITypeElement;
				if(typeElement == null)
					result.Add(element);
				else
				{
					// Only types are filtered here. A generic expression keeps a type only when
					// both agree on genericity and the argument count equals the type parameter
					// count, so "List<int>" drops a two-parameter List.
					if(genericExpression.IsGeneric == typeElement.IsGeneric &&
						genericExpression.TypeArguments.Count == typeElement.TypeParameters.Count)
					result.Add(element);
				}
			}
			return result;
		}

		IElementCollection FilterMembersByParameters(IElementCollection members, IExpression expr, bool filterByArguments) {
			if (members == null || members.Count == 0 || expr == null)
				return members;

			// A member counts as called only when the expression is the direct target of a method
			// call expression or statement. Only then are call arguments available for overload
			// filtering.
			bool hasArguments = (expr.Parent is IMethodCallExpression || expr.Parent is IMethodCallStatement);
			IExpressionCollection args = null;

			if (hasArguments) {
				IWithArguments withArguments = expr.Parent as IWithArguments;
				if (withArguments != null)
					args = withArguments.Args;
			}

			if (expr is IMethodReferenceExpression && hasArguments) {
				IElementCollection methodMembers = new IElementCollection();
				MemberWithParametersFilter filter = new MemberWithParametersFilter(this, args, true);
				// With filterByArguments, arguments whose type cannot be resolved do not rule out
				// a candidate.
				filter.ArgumentCanBeUnresolved = filterByArguments;
				IElementCollection normalMembers = new IElementCollection();
				for (int i = 0; i < members.Count; i++) {
					IElement element = members[i];
					IHasType hasType = element as IHasType;
					if(hasType == null || hasType.Type == null) {
						normalMembers.Add(element);
						continue;
					}
					IElement resolvedType = ResolveType(hasType.Type);
					// Members whose type resolves to a delegate can be invoked with any arguments.
					// They bypass the parameter filter and are kept as they are.
					if(resolvedType is IDelegateElement) {
						methodMembers.Add(element);
						continue;
					}
					// In Basic, a parameterless member followed by arguments may be an indexed
					// access on its value. It is kept when its type has an indexer, or is an
					// array, that accepts these arguments.
					if(ParserServices.LanguageService.IsBasic) {
						IWithParameters withParameters = element as IWithParameters;
						if(withParameters == null || withParameters.Parameters == null || withParameters.Parameters.Count == 0) {
							if(resolvedType is ITypeElement) {
								IElement indexer = FindIndexer((ITypeElement)resolvedType, args);
								if(indexer != null) {
									methodMembers.Add(element);
								}
							}
							else if(resolvedType != null) {
								if (resolvedType is ITypeReferenceExpression) {
									if (IsArrayIndexer((ITypeReferenceExpression)resolvedType, args))
										methodMembers.Add(element);
								}
							}
						}
					}
					normalMembers.Add(element);
				}
				// Delegate-typed and indexable members come first in the result, followed by the
				// members that pass the parameter filter.
				IElementCollection resultMembers = filter.Apply(normalMembers);
				if(resultMembers != null && resultMembers.Count > 0)
						methodMembers.AddRange(resultMembers);
				return methodMembers;
			}

			IExpression methodGroupReference = GetMethodGroupReference(expr);

			if (methodGroupReference == null)
				return members;

			// Context-based filtering applies only to a method group. Otherwise the members pass
			// through unchanged.
			if(!IsMethodGroup(members))
				return members;

			return MemberWithParametersSearcher.FilterByContext(this, expr, members);
		}

		bool IsConstField(IMemberElement member) {
			if (member == null)
				return false;
			IFieldElement field = member as IFieldElement;
			if (field == null)
				return false;
			return field.IsConst;
		}

		IElementCollection FilterConstStaticMembersOrTypes(IElementCollection elements) {
			IElementCollection results = new IElementCollection();
			if (elements == null)
				return results;
			int count = elements.Count;
			for (int i = 0; i < count; i++) {
				IMemberElement member = elements[i] as IMemberElement;
				if (member != null) {
					// Const fields are kept through their own check as well as static members and
					// nested types, since all are reachable through the type name.
					if (member.IsStatic || IsConstField(member) || member is ITypeElement) {
						results.Add(member);
					}
				}
			}
			return results;
		}

		IElementCollection FindConstStaticMembersOrTypes(ITypeElement type, IExpression expr, string name) {
			if(type == null || expr == null || string.IsNullOrEmpty(name))
				return null;
			bool useTypeArguments = LiteModelUtils.HasGenericNameSeparator(name);
			ConstStaticMembersOrTypesFilter filter = new ConstStaticMembersOrTypesFilter();
			// Private members are tried first without the nonPrivate flag. Only if that finds
			// nothing is the search widened with NonPrivate set.
			IMemberElementCollection members = LiteModelUtils.FindMembers(this, type, name, filter, false);
			if(members == null || members.Count == 0) {
				filter.NonPrivate = true;
				members = LiteModelUtils.FindMembers(this, type, name, filter, true);
			}
			IElementCollection results = new IElementCollection();
			foreach(IElement result in members)
				results.Add(result);
			return GenericElementActivator.ActivateGenericElements(this, results, expr);
		}
		#region Can use internal members
		static bool IsFriendProject(string[] friendAssemblies, IProjectElement project)
		{
			if(friendAssemblies == null || project == null)
				return false;
			string assemblyName = project.AssemblyName;
			if(string.IsNullOrEmpty(assemblyName))
				return false;
			for(int i = 0; i < friendAssemblies.Length; i++)
			{
				// Assembly names are compared case-insensitively.
				if(string.Compare(assemblyName, friendAssemblies[i], true) == 0)
					return true;
			}
			return false;
		}
		static bool InternalsAreVisibleToProject(IProjectElement active, IProjectElement project)
		{
			if(active == null || project == null)
				return false;
			// A project always sees its own internals. Otherwise the declaring side's friend list
			// must name the other project's assembly.
			if(active == project)
				return true;
			string[] friendAssemblies = active.FriendAssemblyNames;
			return IsFriendProject(friendAssemblies, project);
		}
		static bool InternalsAreVisibleToProject(IElement element, IProjectElement project)
		{
			if(element == null || project == null)
				return false;
			// Source elements take their friend list from the declaring project, and
			// referenced-assembly elements from the assembly model. Without a model, internals
			// count as hidden.
			if(!element.InReferencedAssembly)
				return InternalsAreVisibleToProject(element.Project, project);
			IAssemblyModel model = element.AssemblyModel;
			if (model == null)
				return false;
			string[] friendAssemblies = model.FriendAssemblyNames;
			return IsFriendProject(friendAssemblies, project);
		}
		#endregion
		#region Visible only
		IElementFilter GetMemberVisibilityFilter(IElement element, IExpression expr)
		{
			List<MemberVisibility> visibilities = new List<MemberVisibility>();
			visibilities.Add(MemberVisibility.Private);
			// The filter lists the visibilities to exclude and is then inverted. Private is always
			// excluded. Internal is excluded unless the element's internals are visible to the
			// expression's project, and always when there is no expression.
			if(expr == null || !InternalsAreVisibleToProject(element, expr.Project))
				visibilities.Add(MemberVisibility.Internal);
			MemberVisibilityFilter filter = new MemberVisibilityFilter(visibilities);
			InversionFilter inversionFilter = new InversionFilter(filter);
			return inversionFilter;
		}
		IElementCollection GetVisibleMembers(IElement element, IElementFilter filter)
		{
			ITypeElement typeElement = element as ITypeElement;
			if(typeElement == null)
				return null;
			IMemberElementCollection members = typeElement.Members;
			return ElementCollector.Filter(members, filter);
		}
		#endregion
        System.Collections.Hashtable DumpMembers(IElement element)
        {
            System.Collections.Hashtable result = new System.Collections.Hashtable();
            ITypeElement typeElement = element as ITypeElement;
            if (typeElement == null)
                return result;
            IMemberElementCollection members = typeElement.Members;
            foreach(IMemberElement member in members)
            {
                // Only the first member of each name is kept, so later overloads are left out of
                // the table.
                if (!result.ContainsKey(member.Name))
                {
                    result.Add(member.Name, member);
                }
            }
            return result;
        }
		IElementCollection FindNonPrivateMembers(IElement element, IExpression expr, string name)
		{
			return FindNonPrivateMembers(element, expr, name, true);
		}

		IElementCollection FindNonPrivateMembers(IElement element, IExpression expr, string name, bool filterByArguments) {
			if (element == null || name == null || name == string.Empty)
				return null;
			IElementCollection typedElements = GetElementDeclarations(element);
			if (typedElements == null)
				return null;
			bool isCaseSensitive = IsLanguageCaseSensitive(expr != null ? expr : element);
			IElementFilter filter = GetMemberVisibilityFilter(element, expr);
			for (int j = 0; j < typedElements.Count; j++) {
				IElement typedElement = typedElements[j];
				bool useTypeArguments = LiteModelUtils.HasGenericNameSeparator(name);
				IElementCollection members = GetVisibleMembers(element, filter);
				IElementCollection result = LiteModelUtils.FindElements(members, name, isCaseSensitive, useTypeArguments);
				if (result != null && result.Count > 0) {
					result = GenericElementActivator.ActivateGenericElements(this, result, expr);
					// Name matches are activated before constructor and argument filtering, so
					// both work on the activated signatures.
					result = FilterGenericConstructors(result, expr);
                    result = FilterMembersByParameters(result, expr, filterByArguments);
					return result;
				}
				// With no direct name match, the accessors of indexed properties are tried as a
				// fallback.
				if (members != null && members.Count > 0) {
					result = FindGetSetMethods(members.GetEnumerable(), name, isCaseSensitive, useTypeArguments);
					if (result != null && result.Count > 0)
						return GenericElementActivator.ActivateGenericElements(this, result, expr);
				}
			}
			return null;
		}

		IElementCollection FilterGenericConstructors(IElementCollection members, IExpression expr) {
			IElementReferenceExpression exprRef = expr as IElementReferenceExpression;
			if (members == null || exprRef == null)
				return members;
			IElementCollection results = new IElementCollection();
			foreach(IElement element in members) {
				IMethodElement methodElement = element as IMethodElement;
				if(methodElement != null && methodElement.IsConstructor) {
					ITypeElement typeElement = methodElement.ParentType;
					// Drops constructors whose declaring type's genericity differs from the
					// reference. For example, "Foo<int>" does not bind to the constructor of a
					// non-generic Foo.
					if(typeElement != null && typeElement.IsGeneric != exprRef.IsGeneric)
						continue;
				}
				results.Add(element);
			}
			return results;
		}

		ITypeElement GetTypeElementDeclaration(ITypeElement type) {
			if (type == null)
				return null;
			// Activated generics, assembly types and lite elements are returned as they are. Any
			// other type is looked up again by full name to get its declaration.
			if (type.IsActivatedGeneric)
				return type;
			if (type.AssemblyModel != null)
				return type;
			if (type is LiteElement)
				return type;
			return FindElementByFullName(type, type.FullName) as ITypeElement;
		}

		ITypeElement GetParentOrCurrentType(IElement element) {
			if (element == null)
				return null;
			if (element is ITypeElement)
				return GetTypeElementDeclaration((ITypeElement)element);
			else
				return GetParentType(element);
		}

		IElementCollection GetElementDeclarations(IElement element) {
			IElementCollection result = new IElementCollection();
			// At most one element is returned, either the type itself or the enclosing type.
			ITypeElement type = GetParentOrCurrentType(element);
			if (type != null)
				result.Add(type);
			return result;
		}

		bool IsNamelessType(IMemberElement member)
		{
			ITypeElement type = member as ITypeElement;
			if(type == null)
				return false;
			string typeName = type.Name;
			if(typeName == null || typeName.Length == 0)
				return true;
			return false;
		}
		IElementCollection FindFieldsInNestedTypes(IElement element, IExpression expr, string name) {
			ITypeElement type = element as ITypeElement;
			if (type == null)
				return null;
			bool useTypeArguments = LiteModelUtils.HasGenericNameSeparator(name);
			bool isCaseSensitive = IsLanguageCaseSensitive(expr);
			IMemberElementCollection members = type.Members;
            foreach (IMemberElement member in members)
            {
                // Only types with a null or empty name are descended into. The recursion returns
                // the first non-empty match, depth-first.
                if (IsNamelessType(member))
                {
                    ITypeElement typeMember = member as ITypeElement;
                    IElementCollection result = LiteModelUtils.FindFields(typeMember, name, isCaseSensitive, useTypeArguments);
                    if (result != null && result.Count > 0)
                        return GenericElementActivator.ActivateGenericElements(this, result, expr);
                    result = FindFieldsInNestedTypes(typeMember, expr, name);
                    if(result != null && result.Count > 0)
                        return result;
                }
            }
			return null;
		}
		IElementCollection FindDelegateMembers(IDelegateElement delegateElement, IExpression expr, String name) {
			if(delegateElement == null)
				return null;
			IElementCollection delegateMethods = delegateElement.DelegateMethods;
			if(delegateMethods == null)
				return null;
			IElementCollection result = LiteModelUtils.FindElements(delegateMethods, name);
			if(result == null)
				return null;
			return GenericElementActivator.ActivateDelegateMembersIfNeeded(delegateElement, result);
		}
		IElementCollection FindMembersInTheCurrentType(IElement start, IExpression expr, string name, bool filterByArguments) {
			if (start == null || name == null || name == string.Empty)
				return null;
			ILanguageService languageService = ParserServices.LanguageService;

			IElementCollection declarations = GetElementDeclarations(start);
			for (int i = 0; i < declarations.Count; i++) {
				IElement element = declarations[i];
				IElementCollection members = FindMembers(element, expr, name, filterByArguments);
				if (members != null && members.Count > 0)
					return members;
				IDelegateElement delegateElement = element as IDelegateElement;
				if(delegateElement != null) {
					members = FindDelegateMembers(delegateElement, expr, name);
					if (members != null && members.Count > 0)
						return members;
				}
				// Fields of nameless nested types are searched only for languages that support
				// root members. Module members come last.
				if(languageService.SupportsRootMembers()) {
					members = FindFieldsInNestedTypes(element, expr, name);
					if (members != null && members.Count > 0)
						return members;
				}
				members = FindModuleMembers(element, name, IsLanguageCaseSensitive(expr));
				if(members != null && members.Count > 0)
					return members;
			}
			return null;
		}

        bool CanCheckInterfaces(IElement current)
        {
            if(current is IInterfaceElement)
                return true;
            ITypeElement type = current as ITypeElement;
            if(type != null && type.IsTypeParameter)
                return true;
            return false;
        }
        bool IsLocatedInside(IElement element, IElement scope)
        {
            if(element == null || scope == null)
                return false;
            if(element.IsParentedBy(scope))
                return true;
            // Besides parentage, the element's name range is tested against each of the scope's
            // ranges, since a type can span several ranges.
            TextRange range = element.FirstNameRange;
            SourceRange source = range.ToSourceRange();
            ITextRangeCollection ranges = scope.Ranges;
            if(ranges == null || ranges.Count == 0)
                return false;
            int count = ranges.Count;
            for(int i = 0; i < count; i++)
            {
                if(ranges[i].ToSourceRange().Contains(source))
                    return true;
            }
            return false;
        }
		IElementCollection FindMembersInHierarchy(IElement start, IExpression expr, string name, bool filterByArguments)
        {
            // The table holds every type already visited in this search. It stops diamond-shaped
            // interface graphs from being searched twice and cycles from looping.
            Hashtable types = new Hashtable();
            IElement current = GetParentOrCurrentType(start);
            // Interface bases are searched only when starting from an interface or a type
            // parameter. For classes, interface members are skipped.
            bool canCheckInterfaces = CanCheckInterfaces(current);
            return FindMembersInHierarchy(types, start, expr, name, canCheckInterfaces, filterByArguments);
        }
        IElementCollection FindMembersInHierarchy(Hashtable types, IElement start, IExpression expr, string name, bool canCheckInterfaces, bool filterByArguments)
        {
            if (start == null || name == null || name == string.Empty)
                return null;
			IElementCollection result;
			IElement current = GetParentOrCurrentType(start);
            ITypeElement[] types1 = ResolveBaseTypes(current as ITypeElement);
            for (int i = 0, cnt = types1.Length; i < cnt; i++)
            {
                ITypeElement t = types1[i];
                if (t != null)
                {
                    if (canCheckInterfaces || !(t is IInterfaceElement))
                    {
                        if (!types.ContainsKey(t))
                        {
                            types.Add(t, t);
                            // Private members of a base are searchable only when the current type
                            // is nested in it or the expression lies within its text.
                            if (current.IsParentedBy(t) || IsLocatedInside(expr, t))
								result = FindMembers(t, expr, name, filterByArguments);
							else
								result = FindNonPrivateMembers(t, expr, name, filterByArguments);
							if(result != null && result.Count > 0)
								return result;
							// Depth-first: a base type's entire ancestry is searched before the
							// next direct base.
							result = FindMembersInHierarchy(types, t, expr, name, canCheckInterfaces, filterByArguments);
							if(result != null && result.Count > 0)
								return result;
                        }
                    }
                }
            }
            // When nothing is found the result is an empty collection, while bad input gives null.
            return IElementCollection.Empty;
        }
        IElementCollection FindMembersInOuterTypes(IElement start, IExpression expr, string name)
        {
            if (start == null || expr == null || string.IsNullOrEmpty(name))
                return null;
			IElementCollection results;
			bool isCaseSensitive = IsLanguageCaseSensitive(start);
            ITypeElement outerType = GetParentType(start);
            while (outerType != null)
            {
                // Outer types expose only const, static and nested-type members to nested code,
                // plus module members. The walk goes from the nearest enclosing type outward.
                results = FindConstStaticMembersOrTypes(outerType, expr, name);
                if (results != null && results.Count > 0)
                    return results;
                results = FindModuleMembers(outerType, name, isCaseSensitive);
                if(results != null && results.Count > 0)
                    return results;
                outerType = GetParentType(outerType);
            }
            return null;
        }
		IElementCollection FindModuleMembersInternal(IElement parent, string name, bool caseSensitive) {
			if(name == null || name.Length == 0)
				return null;
			IElementCollection declarations = GetModules(parent);
			return FindMembersInModules(declarations, name, caseSensitive);
		}

		IElementCollection FindModuleMembers(IElement parent, string name, bool caseSensitive) {
			if(name == null || name.Length == 0)
				return null;
			IResolvingCache cache =  GetResolvingCache();
			if(cache == null) {
				return FindModuleMembersInternal(parent, name, caseSensitive);
			}
			else {
				if(cache.ContainsModuleMembers(parent, name, caseSensitive)) {
					return cache.GetModuleMembers(parent, name, caseSensitive);
				}
				IElementCollection result = FindModuleMembersInternal(parent, name, caseSensitive);
				// The result is stored even when null or empty, so a repeated query with the same
				// parent and name does not redo the module search.
				cache.AddModuleMembers(parent, name, result);
				return result;
			}
		}
		#endregion
	}
}
