using System;
using System.Collections.Specialized;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
    public partial class SourceTreeResolver : ISourceTreeResolver
    {
        private IElementCollection FindMembersInModules(IElementCollection modules, string name, bool caseSensitive)
        {
            if(modules == null || name == null || name.Length == 0)
                return null;
            // A name carrying the generic separator is matched as a generic name by FindMembers.
            bool isGeneric = LiteModelUtils.HasGenericNameSeparator(name);

            int modulesCount = modules.Count;
            if(modulesCount == 0)
                return null;

            // All modules are assumed to share the first module's language, so its case rule
            // applies to every module.
            bool ignoreCase = IsLanguageCaseSensitive(modules[0]);
            IElementCollection result = new IElementCollection();

            for(int i = 0; i < modulesCount; i++)
            {
                ITypeElement module = modules[i] as ITypeElement;
                // Modules may be only partly loaded, so each one is completed before its members
                // are read.
                CompleteElementIfNeeded(module);
                IElementCollection members = LiteModelUtils.FindMembers(module, name, ignoreCase, isGeneric);
                if(members != null && members.Count > 0)
                {
                    result.AddRange(members);
                }
            }
            return result;
        }

        private bool IsInDefaultNamespace(IElement element)
        {
            return element != null && GetParentNamespace(element) == null;
        }

        private IElementCollection FindModuleMembersInParentNamespaces(IElement start, string name)
        {
            IElementCollection result = new IElementCollection();
            if(start == null || name == null || name.Length == 0)
                return result;

            IProjectElement project = GetProject(start);
            if(project == null)
                return result;

            IElementCollection allMembers = project.GetModuleMembers(name);
            if(allMembers == null || allMembers.Count == 0)
                return result;

            IElement parent = start;

            // Each pass moves one namespace level outward. After the default-namespace level, the
            // parent becomes null and the loop ends.
            while(parent != null)
            {
                bool defaultNamespace = false;
                IElement currentLevel = GetParentNamespace(parent);
                if(currentLevel == null)
                {
                    defaultNamespace = true;
                }
                // If GetParentNamespace hands back the element itself, the walk cannot advance, so
                // the loop stops here instead of repeating forever.
                if(currentLevel == parent)
                {
                    return result;
                }
                parent = currentLevel;

                string levelFullName = string.Empty;

                if(!defaultNamespace)
                {
                    levelFullName = parent.FullName;
                }

                int groupCount = allMembers.Count;
                for(int i = 0; i < groupCount; i++)
                {
                    IElement element = allMembers[i];
                    if(element == null)
                        continue;
                    if(defaultNamespace && IsInDefaultNamespace(element))
                    {
                        result.Add(element);
                        continue;
                    }
                    // In the default namespace an element already in the default namespace is
                    // taken directly. Otherwise an element is kept when its full name starts with
                    // the full name of the namespace level being searched.
                    if(element.FullName.StartsWith(levelFullName))
                    {
                        result.Add(element);
                    }
                }
                
                // The innermost namespace level that yields any match wins, so a closer namespace
                // shadows the same module member in an outer one. Outer levels are searched only
                // while nothing has been found.
                if(result.Count > 0)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Resolves a named argument inside an attribute, for example Name in '[My(Name = 1)]'. It
        /// is looked for among the members of the attribute class first and then among its
        /// ancestors.
        /// </summary>
        private IElementCollection FindAttributeMemberDeclaration(IElement element)
        {
            if(element == null)
                return null;
            if(!(element is IExpression))
                return null;

            IExpression expr = (IExpression)element;
            if(!IsAttributeMemberAssignment(expr))
                return null;

            IAttributeElement attribute = expr.GetParent(LanguageElementType.Attribute) as IAttributeElement;
            if(attribute == null)
                return null;

            IElement attributeDeclaration = FindAttributeDeclaration(attribute);
            if(attributeDeclaration == null)
                return null;

            string name = LiteModelUtils.GetSignaturePart(element);
            if(name == null || name.Length == 0)
                return null;

            IElementCollection members = FindMembersInTheCurrentType(attributeDeclaration, expr, name, /*filterByArguments*/true);
            if(members != null && members.Count != 0)
                return members;

            members = FindMembersInHierarchy(attributeDeclaration, expr, name, /*filterByArguments*/true);
            if(members != null && members.Count != 0)
                return members;

            return null;
        }

        private IElementCollection FindDeclaration(IElement element)
        {
            return FindDeclaration(element, /*filterByArguments*/true);
        }

        /// <summary>
        /// Special cases are tried before general lookup in this order: this or base, an
        /// attribute's type, and a named argument inside an attribute. Only after these is the
        /// element's name used.
        /// </summary>
        private IElementCollection FindDeclaration(IElement element, bool filterByArguments)
        {
            IElementCollection resultColl = new IElementCollection();

            if(element == null)
                return resultColl;

            IElement declaration = FindThisOrBaseReference(element);
            if(declaration != null)
            {
                resultColl.Add(declaration);
                return resultColl;
            }

            declaration = FindAttributeDeclaration(element);
            if(declaration != null)
            {
                resultColl.Add(declaration);
                return resultColl;
            }

            resultColl = FindAttributeMemberDeclaration(element);
            if(resultColl != null && resultColl.Count != 0)
                return resultColl;

            string name = LiteModelUtils.GetSignaturePart(element);
            if(name == null || name.Length == 0)
                return resultColl;

            // For a type reference, type parameters, aliases, types and namespaces take
            // precedence. General member lookup is the fallback when none of them match.
            if(element is ITypeReferenceExpression)
            {
                IElementCollection typeRefResults = FindDeclarationsForTypeReference(element, name);

                if(typeRefResults != null && typeRefResults.Count > 0)
                {
                    return typeRefResults;
                }
            }

            return FindDeclarations(element, element as IExpression, filterByArguments, name);
        }

        private IElement FindAlias(IElementReferenceExpression element)
        {
            if(element == null)
                return null;

            return FindAlias((IElement)element, LiteModelUtils.GetSignaturePart(element));
        }

        private IExpression ConvertExpression(ISourceFile file, IExpression expression)
        {
            if(expression == null)
                return null;

            // The expression is temporarily reparented to the file so that ReduceToCommonType sees
            // it in file context. The finally block restores the original parent even when the
            // reduction throws, so the source tree is left unchanged.
            IElement oldParent = expression.Parent;

            IElementModifier modifier = expression as IElementModifier;
            if(modifier != null)
            {
                modifier.SetParent(file);
            }

            try
            {
                return LiteModelUtils.ReduceToCommonType(expression) as IExpression;
            }
            finally
            {
                if(modifier != null)
                {
                    modifier.SetParent(oldParent);
                }
            }
        }

        private IElement ResolveInContext(ISourceFile file, IElement context, IExpression expression)
        {
            if(file == null || expression == null)
                return null;

            IExpression converted = ConvertExpression(file, expression);

            // Unconverted expression still has its old parent.
            // That is why we remove the converted expression from the tree, when calling this method.
            // Therefore, we always need to set the 'context' value as its Parent.

            IElement oldParent = converted.Parent;

            // The finally block restores the previous parent even if resolution throws.
            IElementModifier modifier = converted as IElementModifier;
            if(modifier != null)
            {
                modifier.SetParent(context);
            }

            try
            {
                return ResolveExpression(converted);
            }
            finally
            {
                if(modifier != null)
                {
                    modifier.SetParent(oldParent);
                }
            }
        }

        private IEnumerable<IElement> GetChildren(IElement element, bool isLanguageElement)
        {
            if(element == null)
                return IElementCollection.Empty;
            // For a file, the root lite elements are used when the lookup does not start from a
            // full language element. Otherwise the ordinary child list is walked.
            ISourceFile file = element as ISourceFile;
            if(file != null && !isLanguageElement)
            {
                IEnumerable<IElement> children = GetFileRootLiteElements(file);
                if(children == null)
                    return IElementCollection.Empty;
                return children;
            }
            return element.AllChildren;
        }

        private IElement GetAliasDeclaration(IElement start, string name, bool isCaseSensitive, IElement child)
        {
            INamespaceReference @alias = child as INamespaceReference;
            if(@alias == null && child is IUsingDeclarationStatement)
            {
                @alias = ((IUsingDeclarationStatement)child).NamespaceReference;
            }
            if(@alias != null && IsMatchingAlias(@alias, start, name, isCaseSensitive))
            {
                return ConvertToAliasDeclaration(@alias, start);
            }
            return null;
        }

        private IElement GetExternAliasDeclaration(IElement start, string name, bool isCaseSensitive, IElement child)
        {
            IExternAlias @alias = child as IExternAlias;
            if(@alias != null && LiteModelUtils.NamesMatch(@alias, name, isCaseSensitive))
            {
                return ConvertToExternAliasDeclaration(@alias, start);
            }
            return null;
        }

        private IElement FindAlias(IElement start, string name)
        {
            if(start == null || name == null || name == string.Empty)
            {
                return null;
            }
            if(start.Files == null || start.Files.Count == 0)
            {
                return null;
            }
            IElement element = start.Parent;
            bool isCaseSensitive = IsLanguageCaseSensitive(start);
            bool isLanguageElement = start is LanguageElement;

            while(element != null)
            {
                // e.g. 'using AliasName = SomeType;'
                foreach(IElement child in GetChildren(element, isLanguageElement))
                {
                    IElement matchingAlias = GetAliasDeclaration(start, name, isCaseSensitive, child);
                    if(matchingAlias != null)
                        return matchingAlias;

                    matchingAlias = GetExternAliasDeclaration(start, name, isCaseSensitive, child);
                    if(matchingAlias != null)
                        return matchingAlias;
                }
                // The top-level element under the project has no file-level scope of its own. The
                // walk therefore jumps to the start element's first file so that using directives
                // at file level are scanned. From the file it continues upward as usual.
                if((element.Parent is IProjectElement) && !(element is ISourceFile))
                {
                    element = start.FirstFile;
                }
                else
                {
                    element = element.Parent;
                }
            }
            return null;
        }

        private IElement ConvertToAliasDeclaration(INamespaceReference reference, IElement start)
        {
            if(reference == null || reference.NameExpression == null || reference.Expression == null || start == null)
                return null;

            // With ResolveAliases set, the caller receives the alias declaration itself and not
            // the aliased element. Otherwise the alias target is resolved in the namespace that
            // encloses the start element.
            if(Options.ResolveAliases)
            {
                IElement lFxCopResult = new AliasDeclaration(reference.NameExpression.Name, reference.Expression);
                ((AliasDeclaration)lFxCopResult).NameRange = reference.NameExpression.FirstNameRange;

                return lFxCopResult;
            }
            else
            {
                INamespaceElement context = GetParentNamespace(start);
                IElement result = ResolveInContext(start.Files[0], context, reference.Expression);
                if(result == null)
                {
                    // Fallback when the target cannot be resolved in context: it is looked up by
                    // its written name as a full name.
                    result = FindElementByFullName(start, reference.Expression.Name);
                }
                // Added to handle generic types.
                if(result != null)
                {
                    // Generic aliases, such as one naming a constructed generic type, need the
                    // type arguments from the alias expression applied to the resolved element.
                    result = GenericElementActivator.ActivateGenericElementIfNeeded(result, reference.Expression);
                }
                return result;
            }
        }

        private AssemblyReference FindAssemblyByAlias(IExternAlias alias)
        {
            if(alias == null)
                return null;
            IProjectElement project = GetProject(alias);
            if(project == null)
                return null;

            return project.FindAssemblyByAlias(alias.Name);
        }

        private IElement ConvertToExternAliasDeclaration(IExternAlias alias, IElement start)
        {
            if(alias == null || string.IsNullOrEmpty(alias.Name))
                return null;

            AssemblyReference assembly = FindAssemblyByAlias(alias);

            if(assembly == null)
                return null;

            IElement lFxCopResult = new ExternAliasDeclaration(alias.Name, assembly);
            ((ExternAliasDeclaration)lFxCopResult).NameRange = alias.FirstNameRange;

            return lFxCopResult;
        }

        private bool IsMatchingAlias(INamespaceReference alias, IElement start, string name, bool isCaseSensitive)
        {
            if(alias == null || !alias.IsAlias || alias.NameExpression == null || string.IsNullOrEmpty(name))
            {
                return false;
            }
            // Aliases only apply inside the file that declares them. An alias from another file
            // with the same name must not match, so the file names are compared.
            if(alias.FirstFile == null || start.FirstFile == null || alias.FirstFile.Name != start.FirstFile.Name)
            {
                return false;
            }
            if(!LiteModelUtils.NamesMatch(alias.NameExpression.Name, name, isCaseSensitive))
            {
                return false;
            }
            IExpression aliasExpression = alias.Expression;

            // An alias whose target expression has an empty name range has no usable target text,
            // so it is not treated as a match.
            if(aliasExpression == null || aliasExpression.FirstNameRange.IsEmpty)
                return false;

            return true;
        }

        private IElement FindElementByFullName(ISourceFile fileNode, string fullName)
        {
            if(fileNode == null)
                return null;
            return LiteModelUtils.FindTypeOrNamespaceByLocation(fileNode, fullName, IsLanguageCaseSensitive(fileNode));
        }

        private IElement FindElementByFullNameInAllAssemblies(string fullName, bool isCaseSensitive)
        {
            AssemblyReferenceCollection assemblies = GetAllAssemblies();
            if(assemblies == null || assemblies.Count == 0)
                return null;

            IElement result = null;
            // Assemblies are searched in the order GetAllAssemblies returns them, and the first
            // match wins.
            for(int i = 0, count = assemblies.Count; i < count; i++)
            {
                AssemblyReference assembly = assemblies[i];
                if(assembly != null)
                {
                    result = assembly.FindElementByFullName(fullName, /*ignoreCase*/true, isCaseSensitive);
                    if(result != null)
                    {
                        return result;
                    }
                }
            }

            return result;
        }

        private IElement FindElementByFullNameInsideUsedAssemblies(IProjectElement project, ISourceFile file, string fullName)
        {
            if(file == null || fullName == null)
                return null;

            IElement result = null;

            SortedList assemblies = file.AssemblyList;
            // A SortedList enumerates its values in key order, so assemblies are searched in that
            // order and the first match wins.
            foreach(string assemblyPath in assemblies.Values)
            {
                result = FindElementByFullNameInsideAssembly(project, assemblyPath, fullName);
                if(result != null)
                    return result;
            }

            return null;
        }

        private IElement FindElementByFullNameInsideAssembly(IProjectElement project, string assemblyPath, string fullName)
        {
            if(assemblyPath == null || assemblyPath.Length == 0
                || fullName == null || fullName.Length == 0)
                return null;

            AssemblyReference assembly = GetAssembly(assemblyPath);
            IElement result = assembly.FindElementByFullName(fullName, /*ignoreCase*/true, project.IsCaseSensitiveLanguage);
            if(result != null)
                return result;

            return null;
        }

        private IElement FindElementByFullName(IElement start, string fullName)
        {
            if(start == null || string.IsNullOrEmpty(fullName))
            {
                return null;
            }

            return FindElementByFullName(start, fullName, IsLanguageCaseSensitive(start));
        }


        private IElement FindElementByFullName(IElement start, string fullName, bool isCaseSensitive)
        {
            if(start == null)
                return null;

            return FindElementByFullName(start, fullName, isCaseSensitive, GetProject(start));
        }

        private IElement FindElementByFullName(IElement start, string fullName, bool isCaseSensitive, IProjectElement lProjectElement)
        {
            if(start == null)
                return null;

            IElement result = null;

            // Without a project, the search goes to the element's first file. If there is no file,
            // it uses the element's own assembly model and then every known assembly.
            if(lProjectElement == null)
            {
                ISourceFile file = null;
                if(start.Files != null && start.Files.Count > 0)
                    file = start.Files[0];
                if(file != null)
                {
                    result = FindElementByFullName(file, fullName);
                }
                else
                {
                    IAssemblyModel assemblyModel = start.AssemblyModel;
                    if(assemblyModel != null)
                    {
                        result = assemblyModel.FindElementByFullName(fullName, isCaseSensitive);
                    }
                    if(result == null)
                    {
                        result = FindElementByFullNameInAllAssemblies(fullName, isCaseSensitive);
                    }
                }
                if(result != null)
                    return result;
            }
            else
            {
                result = FindElementByFullName(lProjectElement, fullName, isCaseSensitive);
                if(result != null)
                    return result;
            }

            return null;
        }

        private IElement ResolveConstraint(IElement start, ITypeParameterConstraint constraint)
        {
            if(start == null || constraint == null)
                return null;
            // The new() and class constraints only guarantee reference-type or constructor
            // semantics, so System.Object stands in for member lookup. A struct constraint maps to
            // System.ValueType.
            if(constraint is INewTypeParameterConstraint)
                return ResolveSystemObject(start);
            if(constraint is IClassTypeParameterConstraint)
                return ResolveSystemObject(start);
            if(constraint is IStructTypeParameterConstraint)
                return ResolveSystemValueType(start);

            // Any constraint that is not new, class or struct must be a named constraint. Another
            // kind would make this cast throw InvalidCastException.
            INamedTypeParameterConstraint namedConstraint = (INamedTypeParameterConstraint)constraint;
            return ResolveType(namedConstraint.TypeReference);
        }

        private IElement FindTypeForTypeParameter(IElement start, string name)
        {
            if(start == null || name == null || name.Length == 0)
                return null;

            IElement element = FindTypeParameter(start, name);
            if(element == null)
                return null;

            ITypeParameter param = (ITypeParameter)element;
            return CreateTypeParameterType(param);
        }

        private IElement CreateTypeParameterType(ITypeParameter param)
        {
            if(param == null)
                return null;

            LiteTypeElement result = null;

            ITypeParameterConstraintCollection constraints = param.Constraints;
            for(int i = 0, count = constraints.Count; i < count; i++)
            {
                ITypeParameterConstraint constraint = constraints[i];
                if(constraint != null)
                {
                    if(constraint is IClassTypeParameterConstraint)
                    {
                        if(result == null)
                        {
                            result = new LiteClassElement(param.Name);
                        }
                    }
                    else if(constraint is IStructTypeParameterConstraint)
                    {
                        // A struct constraint only sets the kind if nothing has created the
                        // element yet. If a named constraint came first, the element stays a
                        // class.
                        if(result == null)
                        {
                            result = new LiteStructElement(param.Name);
                        }
                    }
                    else if(constraint is INamedTypeParameterConstraint)
                    {
                        INamedTypeParameterConstraint namedConstraint = (INamedTypeParameterConstraint)constraint;
                        ITypeReferenceExpression typeRef = namedConstraint.TypeReference;
                        LiteTypeReferenceExpression lite = LiteModelUtils.ReduceToCommonType(typeRef) as LiteTypeReferenceExpression;
                        if(lite != null)
                        {
                            if(result == null)
                            {
                                result = new LiteClassElement(param.Name);
                            }
                            if(result.PrimaryAncestor == null)
                                result.SetPrimaryAncestor(lite);
                            else
                                result.AddSecondaryAncestor(lite);
                        }
                    }
                    // Other constraints (new etc.) do not really change the element used for resolving.
                }
            }

            // A parameter with no constraints, or only new(), still resolves as a plain class.
            if(result == null)
                result = new LiteClassElement(param.Name);
            result.IsTypeParameter = true;
            result.SetParent(param.Parent);

            return result;
        }

        private IElement FindInUsingDeclaration(IElement start, IExpression expr, string name)
        {
            return FindInUsingDeclaration(start, expr, name, /*resolveUsingNamespace*/ false);
        }

        private IElement FindInUsingDeclaration(IElement start, IExpression expr, string name, bool resolveUsingNamespace)
        {
            if(start == null)
                return null;

            ILanguageService service = ParserServices.LanguageService;
            if(!service.SupportsRootMembers())
            {
                return null;
            }

            UsingDeclarationResolver resolver = new UsingDeclarationResolver();
            resolver.ResolveUsingNamespace = resolveUsingNamespace;
            return resolver.Resolve(start, expr, name);
        }

        private IElement FindInParentLevelUsingDeclaration(IElement start, IExpression expr, string name)
        {
            return FindInParentLevelUsingDeclaration(start, expr, name, /*resolveUsingNamespace*/ false);
        }

        private IElement FindInParentLevelUsingDeclaration(IElement start, IExpression expr, string name, bool resolveUsingNamespace)
        {
            if(start == null)
                return null;
            ILanguageService service = ParserServices.LanguageService;
            if(!service.SupportsRootMembers())
            {
                return null;
            }
            UsingDeclarationResolver resolver = new UsingDeclarationResolver();
            resolver.ResolveUsingNamespace = resolveUsingNamespace;
            IElement element = start.Parent;
            while(element != null)
            {
                IElement result = resolver.Resolve(element, expr, name);
                if(result != null)
                {
                    return result;
                }
                element = element.Parent;
            }
            return null;
        }

        private IElement FindInFileLevelUsingDeclaration(IElement start, IExpression expr, string name)
        {
            return FindInFileLevelUsingDeclaration(start, expr, name, /*resolveUsingNamespace*/ false);
        }

        private IElement FindInFileLevelUsingDeclaration(IElement start, IExpression expr, string name, bool resolveUsingNamespace)
        {
            if(start == null)
                return null;

            ILanguageService service = ParserServices.LanguageService;
            if(!service.SupportsRootMembers())
            {
                return null;
            }

            UsingDeclarationResolver resolver = new UsingDeclarationResolver();
            resolver.ResolveUsingNamespace = resolveUsingNamespace;
            return resolver.ResolveFileLevel(start, expr, name);
        }

        /// <summary>
        /// The order of these steps is the lookup precedence. Markup files come first, then scopes
        /// from innermost to outermost, then imports, referenced assemblies, included files and
        /// finally simple-name matching across the project. The first hit wins, so moving a step
        /// changes which of two equally named elements is returned.
        /// </summary>
        private IElement FindTypeOrNamespace(IElement start, string name)
        {
            if(start == null || name == null || name == string.Empty)
            {
                return null;
            }

            IElement result = null;

            bool isCaseSensitive = IsLanguageCaseSensitive(start);

            result = FindIfXamlFile(start);
            if(result != null)
                return result;

            result = FindAspxDeclaration(start);
            if(result != null)
                return result;
            

            result = FindInUsingDeclaration(start, start as IExpression, name);
            if(result != null)
                return result;

            result = FindTypeForTypeParameter(start, name);
            if(result != null)
                return result;

            result = FindInTheCurrentType(start, name);
            if(result != null)
                return result;

            result = FindInTheParentTypes(start, name);
            if(result != null)
                return result;

            // On this first pass over parent-level using declarations, the namespaces they import
            // are not resolved. The pass with resolveUsingNamespace set comes only after the
            // current and parent namespaces have been searched.
            result = FindInParentLevelUsingDeclaration(start, start as IExpression, name);
            if(result != null)
                return result;

            result = FindInTheCurrentNamespace(start, name);
            if(result != null)
                return result;

            result = FindInParentNamespaces(start, name);
            if(result != null)
                return result;

            result = FindInParentLevelUsingDeclaration(start, start as IExpression, name, /*resolveUsingNamespace*/ true);
            if(result != null)
                return result;

            result = FindInProjectByFullName(start, name, isCaseSensitive);
            if(result != null)
                return result;

            result = FindInFileLevelUsingDeclaration(start, start as IExpression, name, /*resolveUsingNamespace*/ true);
            if(result != null)
                return result;

            result = FindInDefaultNamespace(start, name);
            if(result != null)
                return result;

            result = FindInReferencedNamespaces(start, name);
            if(result != null)
                return result;

            result = FindInReferencedToThisAssemblyNamespaces(start, name);
            if(result != null)
                return result;

            result = FindInsideIncludedFiles(start, name);
            if(result != null)
                return result;

            result = FindInProjectBySimpleName(start, name, isCaseSensitive);
            if(result != null)
                return result;
            return null;
        }

        private IElement FindInReferencedToThisAssemblyNamespaces(IElement start, string name)
        {
            if(start == null || name == null || name == string.Empty)
                return null;
            if(start.Files == null || start.Files.Count == 0)
                return null;

            IProjectElement project = GetProject(start);
            if(project == null)
                return null;
            bool checkSkipNamespace = CheckSkipNamespaces(start);

            bool isCaseSensitive = IsLanguageCaseSensitive(start);

            StringCollection importedNamespaces = project.ImportedNamespaces;

            StringCollection findInImportedNamespaces = new StringCollection();
            INamespaceElement namespaceReference;
            // Only imported names that exist as namespaces in the project are kept, each at most
            // once.
            foreach(string importedNamespace in importedNamespaces)
            {
                namespaceReference = project.FindElementByFullName(importedNamespace) as INamespaceElement;
                if(namespaceReference != null && !findInImportedNamespaces.Contains(importedNamespace))
                {
                    findInImportedNamespaces.Add(importedNamespace);
                }
            }

            return FindInReferencedNamespaces(project, start, findInImportedNamespaces, name, isCaseSensitive, checkSkipNamespace, /*isEnum*/ false);
        }

        private IElement FindAliasOrTypeOrNamespace(IElement start, string name)
        {
            IElement declaration = null;

            IProjectElement project = GetProject(start);
            // Built-in type keywords such as int are mapped to their full type name and looked up
            // only by that name. If that fails, alias and scope lookup are not tried.
            if(project != null && project.IsBuiltInType(start, name))
            {
                name = project.GetFullTypeName(start, name);
                declaration = FindElementByFullName(start, name);
                if(declaration != null)
                    return declaration;

                return null;
            }

            // Aliases are checked before scope lookup, so an alias shadows a type or namespace
            // with the same name.
            declaration = FindAlias(start, name);
            if(declaration != null)
            {
                return declaration;
            }

            declaration = FindTypeOrNamespace(start, name);
            if(declaration != null)
            {
                return declaration;
            }

            declaration = FindElementByFullName(start, name);
            if(declaration != null)
            {
                return declaration;
            }

            return null;
        }

        private IElementCollection FindAllMembersExceptConstructors(IElement start, IExpression expr, string name)
        {
            IElementCollection allMembers = FindAllMembers(start, expr, name);
            InversionFilter constructorsNotFilter = new InversionFilter(new ConstructorFilter());

            return ElementCollector.CollectElements(allMembers, constructorsNotFilter);
        }

        private IElementCollection FindMembersInImportedTypes(IElement start, IExpression expr, string name)
        {
            if(start == null || name == null || name == string.Empty)
            {
                return null;
            }
            IProjectElement project = GetProject(start);

            if(start.Files == null || start.Files.Count == 0)
            {
                return null;
            }
            ISourceFile file = start.Files[0];

            if(project == null)
            {
                return null;
            }
            // Imports that name a type make that type's members available. The first imported type
            // with matching members wins.
            StringCollection importedNamespaces = GetFileImportedNamespaces(project, file);

            // Bad input returns null, while a file with no imports or no match returns an empty
            // collection. Callers can rely on that difference.
            if(importedNamespaces == null || importedNamespaces.Count == 0)
            {
                return IElementCollection.Empty;
            }

            bool isCaseSensitive = IsLanguageCaseSensitive(start);
            for(int i = 0, count = importedNamespaces.Count; i < count; i++)
            {
                string fullName = importedNamespaces[i];
                IElement typeDecl = FindElementByFullName(project, fullName, isCaseSensitive);
                if(typeDecl is ITypeElement)
                {
                    IElementCollection members = FindMembers(typeDecl, expr, name);
                    if(members != null && members.Count > 0)
                        return members;
                }
            }
            return IElementCollection.Empty;
        }

        private IElementCollection FindModuleMembersInReferencedNamespaces(IElement start, string name)
        {
            if(start == null || name == null || name == string.Empty)
            {
                return null;
            }
            IProjectElement project = GetProject(start);

            if(start.Files == null || start.Files.Count == 0)
            {
                return null;
            }
            ISourceFile file = start.Files[0];

            if(project == null)
            {
                return null;
            }
            StringCollection importedNamespaces = GetFileImportedNamespaces(project, file);

            if(importedNamespaces == null || importedNamespaces.Count == 0)
            {
                return IElementCollection.Empty;
            }

            bool isCaseSensitive = IsLanguageCaseSensitive(start);
            // Imports are walked from last to first, so a later import takes precedence over an
            // earlier one when both contain the module member.
            for(int i = importedNamespaces.Count - 1; i >= 0; i--)
            {
                string fullName = importedNamespaces[i];
                IElement element = FindElementByFullName(project, fullName, isCaseSensitive);
                if(element != null)
                {
                    IElementCollection allMembers = null;
                    // Only namespaces are searched for module members here. An imported name that
                    // resolves to a type is skipped.
                    if(element is INamespaceElement)
                    {
                        allMembers = FindModuleMembers(element, name, isCaseSensitive);
                    }

                    if(allMembers != null && allMembers.Count > 0)
                    {
                        return allMembers;
                    }
                }
            }

            return IElementCollection.Empty;
        }

        private IElementCollection FindAllMembers(IElement start, IExpression expr, string name)
        {
            return FindAllMembers(start, expr, name, /*isNamespace*/false, /*filterByArguments*/ true);
        }

        private IElementCollection FindAllMembers(IElement start, IExpression expr, string name, bool filterByArguments)
        {
            return FindAllMembers(start, expr, name, /*isNamespace*/false, filterByArguments);
        }

        private bool IsInsideNameQualifier(IExpression expr)
        {
            if(expr == null)
                return false;
            IMemberElement parentMember = expr.ParentMember;
            if(parentMember == null)
                return false;
            IExpression nameQualifier = parentMember.NameQualifier;
            if(nameQualifier == null)
                return false;
            // True when the expression is the explicit interface qualifier of its member, or lies
            // inside it.
            return (expr == nameQualifier || expr.IsParentedBy(nameQualifier));
        }

        private IElementCollection FindAllMembers(IElement start, IExpression expr, string name, bool isNamespace, bool filterByArguments)
        {
            if(start == null || name == null || name == string.Empty)
            {
                return null;
            }

            IElementCollection resultMembers = new IElementCollection();

            // Members of the current type hide those of base types, and base types hide outer
            // types. The first non-empty result is returned. The result may be null or empty when
            // nothing matches.
            resultMembers = FindMembersInTheCurrentType(start, expr, name, filterByArguments);
            if(resultMembers != null && resultMembers.Count > 0)
                return resultMembers;

            resultMembers = FindMembersInHierarchy(start, expr, name, filterByArguments);
            if(resultMembers != null && resultMembers.Count > 0)
                return resultMembers;

            resultMembers = FindMembersInOuterTypes(start, expr, name);
            if(resultMembers != null && resultMembers.Count > 0)
                return resultMembers;

            return resultMembers;
        }

        private IElement FindInsideIncludedFiles(IElement start, IExpression expr, string name)
        {
            IElement result = FindInsideIncludedFiles(start, name);
            // A found element is activated with the type arguments of the expression, so a generic
            // type comes back constructed.
            if(result != null)
                return GenericElementActivator.ActivateGenericElementIfNeeded(this, result, expr);
            return null;
        }

        private IElement FindInsideIncludedFiles(IElement start, string name)
        {
            if(start == null || name == null || name == string.Empty)
            {
                return null;
            }
            IProjectElement project = GetProject(start);
            // C++ elements may have no owning project, so the active project is used in its place.
            if(project == null && ParserServices.LanguageService.IsCPlusPlus)
            {
                project = ParserServices.SourceModelService.ActiveProject;
            }
            if(project == null)
            {
                return null;
            }

            // An element with no file still gets searched, using an empty file name.
            if(start.Files == null || start.Files.Count == 0)
            {
                return project.FindElementInsideIncludes(string.Empty, name);
            }
            ISourceFile file = start.Files[0];

            return project.FindElementInsideIncludes(file.Name, name);
        }

        private bool IsInterfaceMember(IMemberElement member)
        {
            if(member == null)
                return false;
            string name = member.Name;
            if(name == null || name.Length == 0)
                return false;

            // A qualified member name such as 'IList.Item' marks an explicit interface
            // implementation.
            string languageId = LanguageService.GetLanguageID(member);
            return LanguageService.IsQualifiedName(name, languageId);
        }

        private IElement FindIndexerInCurrentType(ITypeElement type, IExpressionCollection arguments)
        {
            if(type == null || arguments == null)
                return null;

            ICollection members = LiteModelUtils.GetMembers(type);
            IElementCollection coll = new IElementCollection();
            coll.AddRange(members);

            // Only properties are kept, and then only those whose parameters accept the arguments.
            // Overload resolution is applied here.
            members = FilterIndexers(coll, arguments, true, false);

            return FindIndexer(members, arguments);
        }

        private IElementCollection FilterIndexers(IElementCollection members, IExpressionCollection arguments, bool filterByArguments, bool skipOverloadResolution)
        {
            IElementCollectionFilter filter = ElementFilters.Property;
            members = filter.Apply(members);

            if(filterByArguments)
            {
                MemberWithParametersFilter parametersFilter = new MemberWithParametersFilter(this, arguments, true);
                parametersFilter.SkipOverloadResolution = skipOverloadResolution;
                filter = parametersFilter;
                members = filter.Apply(members);
            }
            return members;
        }

        /// <summary>
        /// Returns the first indexed property whose parameter count and directions fit the
        /// arguments, not a ranked best match. Explicit interface implementations are skipped
        /// because they cannot be called through the type directly.
        /// </summary>
        private IElement FindIndexer(ICollection members, IExpressionCollection arguments)
        {
            if(arguments == null)
            {
                return null;
            }
            if(members == null || members.Count == 0)
            {
                return null;
            }

            ParamsCountAndDirectionFilter filter = new ParamsCountAndDirectionFilter(arguments);
            foreach(object member in members)
            {
                IPropertyElement property = member as IPropertyElement;
                if(property != null)
                {
                    if(property.IsIndexed)
                    {
                        if(!IsInterfaceMember(property))
                        {
                            if(filter.Apply(property))
                            {
                                return property;
                            }
                        }
                    }
                }
            }
            return null;
        }

        private IElement FindIndexerInHierarchy(IElement type, IExpressionCollection arguments)
        {
            if(type == null || arguments == null)
            {
                return null;
            }

            IElement result = null;

            ITypeElement parent = GetParentOrCurrentType(type);
            // The search starts with the ancestor of the type, not the type itself, and follows
            // the ancestor chain until it can no longer be resolved.
            for(ITypeElement t = ResolveTypeAncestor(parent) as ITypeElement; t != null; t = ResolveTypeAncestor(t) as ITypeElement)
            {
                result = FindIndexerInCurrentType(t, arguments);
                if(result != null)
                    return result;
            }

            return null;
        }

        private IElementCollection FindDeclarationsForTypeReference(IElement start, string name)
        {
            IElementCollection resultCollection = new IElementCollection();
            IElement result = null;

            result = FindTypeParameter(start, name);
            if(result != null)
            {
                resultCollection.Add(result);
                return resultCollection;
            }

            result = FindAliasOrTypeOrNamespace(start, name);
            if(result != null)
            {
                resultCollection.Add(result);
                return resultCollection;
            }

            return resultCollection;
        }

        /// <summary>
        /// For a page field linked to markup, the declaration is looked for in the master page. The
        /// master page file named by the MasterPageFile attribute of the page directive is resolved
        /// to a full path against the project, and its snapshot is searched by name.
        /// </summary>
        private IElement FindMasterDeclaration(IExpression expr, string name)
        {
            if(expr == null || name == null || name.Length == 0)
                return null;
            if(expr.Files == null || expr.Files.Count == 0)
                return null;
            SourceFile file = expr.Files[0] as SourceFile;
            if(file == null)
                return null;

            IFieldElement fieldElement = expr.Parent as IFieldElement;
            if(fieldElement == null)
                return null;

            if(fieldElement.NodeLink == null)
                return null;

            PageDirective pageDirectives = file.FindChildByElementType(LanguageElementType.PageDirective) as PageDirective;
            if(pageDirectives == null)
                return null;
            HtmlAttribute masterPageFile = pageDirectives.Attributes["MasterPageFile"];
            if(masterPageFile == null)
                return null;

            string fileName = masterPageFile.Value;
            ProjectElement project = file.Project;
            if(project == null)
                return null;
            fileName = project.GetFullPath(fileName);
            IElementCollection elements = project.SourceModel.GetFileSnapshotList(fileName);
            bool isCaseSensitive = IsLanguageCaseSensitive(expr);

            IElement result = LiteModelUtils.FindElement(elements, name, isCaseSensitive);
            if(result == null)
                return null;
            return result;
        }

        /// <summary>
        /// Member search is refused only for an ASP.NET tag variable that is not run at server, or
        /// for an HTML attribute whose element has no runat attribute. Everything else may search
        /// members.
        /// </summary>
        private bool CheckMemberSearchInTags(IExpression expr)
        {
            if(expr == null)
                return false;
            IElement parent = GetParentAspxVariableOrHtmlAttribute(expr);
            if(parent == null)
                return true;
            IBaseVariable variable = parent as IBaseVariable;
            HtmlAttribute attr = parent as HtmlAttribute;
            if(variable == null && attr == null)
                return true;
            if(variable != null && !variable.IsAspxTag)
                return true;
            if(variable != null && variable.IsRunAtServer)
                return true;
            if(attr != null)
            {
                HtmlElement el = attr.Parent as HtmlElement;
                if(el == null)
                    return true;
                if(el.Attributes["runat"] != null)
                    return true;
            }

            return false;
        }

        private bool CanSearchMembers(IExpression expr)
        {
            if(expr == null)
                return false;
            if(!CheckMemberSearchInTags(expr))
                return false;
            // An expression inside the base type list of its own type, as B in 'class A : B', must
            // not be resolved against A's members. Those members depend on B being resolved first.
            ITypeElement type = expr.ParentType;
            if(type == null)
                return true;
            if(IsBaseTypeReference(type.PrimaryAncestor, expr))
                return false;
            ITypeReferenceExpressionCollection ancestors = type.SecondaryAncestors;
            if(ancestors != null)
            {
                for(int i = 0, count = ancestors.Count; i < count; i++)
                {
                    if(IsBaseTypeReference(ancestors[i], expr))
                        return false;
                }
            }

            return true;
        }

        private bool IsBaseTypeReference(ITypeReferenceExpression typeRef, IExpression expr)
        {
            if(typeRef == null)
                return false;
            if(expr == typeRef || expr.IsParentedBy(typeRef))
                return true;
            return false;
        }

        private IElementCollection ActivateGenericElements(IElementCollection elements, IExpression expr)
        {
            // Null or empty input, or a missing expression, is returned unchanged, since there is
            // nothing to activate.
            if(elements == null || elements.Count == 0 || expr == null)
                return elements;
            return GenericElementActivator.ActivateGenericElements(this, elements, expr);
        }

    }
}
