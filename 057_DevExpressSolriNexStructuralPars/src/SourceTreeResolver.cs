using System;
using System.Collections;
using System.IO;
using System.Collections.Specialized;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Common.Collections;
using DevExpress.SolriNex.StructuralParser;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using Stream = System.IO.Stream;
using File = System.IO.File;
using StreamReader = System.IO.StreamReader;
using Path = System.IO.Path;
using Directory = System.IO.Directory;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
using System.ComponentModel;
using System.Security.Permissions;
using System.Text;
using DevExpress.SolriNex.Diagnostics.General;
using System.Xml;
using VSLangProj;

namespace DevExpress.SolriNex.StructuralParser {

  /// <summary>
  /// Represents the default implementation of the ISourceTreeResolver interface.
  /// </summary>
  public partial class SourceTreeResolver : ISourceTreeResolver {
    /// <summary>
    /// Compared with a qualified element reference's name in GetMethodGroupReference; a qualified
    /// reference whose whole name is this single dot is not treated as naming a method group.
    /// </summary>
    private const string STR_Dot = ".";
    /// <summary>
    /// Type name passed to LiteModelUtils when a string-typed result must become a char pointer
    /// because the project has native compile options (see ResolveLanguagePointerType).
    /// </summary>
    private const string STR_Char = "char";

    /// <summary>
    /// Separator for namespace parts: used to split the project root namespace, to join a namespace
    /// name with a simple name, and trimmed from file extensions in GetFileExt.
    /// </summary>
    private const char CHAR_Dot = '.';
    private const char CHAR_At = '@';

    /// <summary>
    /// Fallback project for elements that carry none (see GetProject). It is held weakly, so it
    /// does not keep the project alive; a collected target reads as null. Set by SetActiveProject,
    /// swapped for the duration of FindQualifiedExpressionDeclaration and cleared by BeginResolve
    /// and EndResolve.
    /// </summary>
    private WeakReference _ActiveProject;
    /// <summary>
    /// Options, the source model service and the language service are fixed at construction; the
    /// main constructor rejects null for any of them.
    /// </summary>
    private SourceTreeResolverOptions _Options;
    private ISourceModelService _SourceModelService;
    private ILanguageService _LanguageService;

    /// <summary>
    /// Maps an ITypeElement to the array of its direct base types. Exists only between the first
    /// BeginResolve and the matching last EndResolve; while it is null, ResolveBaseTypes recomputes
    /// the bases on every call.
    /// </summary>
    private Hashtable _BaseTypesCache;
    /// <summary>
    /// Maps the enclosing property, method, event, or ASPX variable or HTML attribute to a
    /// LocalDeclarationCache of every local declared inside it; built lazily per key during a
    /// batch.
    /// </summary>
    private Hashtable _LocalDeclarationCaches;
    /// <summary>
    /// Maps an element to the type found for it by ResolveImplicitElementType. Null results are
    /// stored too, so a failed inference is not repeated within the batch.
    /// </summary>
    private Hashtable _ImplicitElements;
    /// <summary>
    /// Maps "projectName fullName" to the element found by the project's full-name lookup, null
    /// results included. Guarded by _FullNameCacheLock, not by the instance lock.
    /// </summary>
    private Hashtable _FullNameCache;
    /// <summary>
    /// Nesting depth of BeginResolve calls. The caches are created when it rises from 0 to 1 and
    /// dropped when EndResolve brings it back to 0; it is clamped so it never goes below 0.
    /// </summary>
    private int _ResolveCounter;

    /// <summary>
    /// Per-batch cache of declaration lists keyed by scope and name; FindDeclarations consults it
    /// only when no expression is supplied.
    /// </summary>
    private ResolverDeclarationsCache _DeclarationsCache;
    /// <summary>
    /// Element whose declarations FindAllElementDeclarations or FindFirstElementDeclaration is
    /// currently searching. A nested request for the same element returns null, which breaks direct
    /// self-recursion through those two methods.
    /// </summary>
    private IElement _ElementDeclaration;
    /// <summary>
    /// Explicit cache installed with SetResolvingCache; when it is null, GetResolvingCache falls
    /// back to the cache LiteModelUtils supplies.
    /// </summary>
    private IResolvingCache _ResolvingCache;

    /// <summary>
    /// Separate lock for _FullNameCache, so full-name lookups can be cached without taking the
    /// instance lock that guards the other caches.
    /// </summary>
    private object _FullNameCacheLock = new object();

    /// <summary>
    /// Initializes a new instance of this class.
    /// </summary>
    public SourceTreeResolver() : this(SourceTreeResolverOptions.Default) { }
    /// <summary>
    /// Initializes a new instance of this class with the specified SourceTreeResolverOptions.
    /// </summary>
    public SourceTreeResolver(SourceTreeResolverOptions options) :
      this(options, ParserServices.SourceModelService, ParserServices.LanguageService) { }
    /// <summary>
    /// Uses the source model service registered in ParserServices together with a caller-supplied
    /// language service.
    /// </summary>
    public SourceTreeResolver(SourceTreeResolverOptions options, ILanguageService languageService) :
      this(options, ParserServices.SourceModelService, languageService) { }
    /// <summary>
    /// Every other constructor ends here. A null options, source model service or language service
    /// throws ArgumentNullException naming the argument, so the properties below never return null.
    /// </summary>
    public SourceTreeResolver(SourceTreeResolverOptions options, ISourceModelService sourceModelService, ILanguageService languageService) {
      if(options == null)
        throw new ArgumentNullException("options");
      if(sourceModelService == null)
        throw new ArgumentNullException("sourceModelService");
      if(languageService == null)
        throw new ArgumentNullException("languageService");
      _Options = options;
      _SourceModelService = sourceModelService;
      _LanguageService = languageService;
    }

    /// <summary>
    /// Finds what an indexer expression such as a[i] refers to. The source is resolved first; for a
    /// type reference with an element type (array or pointer), indexing gives the element type, so
    /// the reference's Source is resolved and returned instead of an indexer. Otherwise an indexer
    /// property matching the arguments is sought in the type and its ancestors; when none is found,
    /// the source type itself is returned so callers still get a type-like result.
    /// </summary>
    private IElement FindIndexerDeclaration(IIndexerExpression expression) {
      if(expression == null)
        return null;
      IExpression source = expression.Source;
      if(source == null)
        return null;

      IElement sourceType = ResolveExpression(source);
      if(sourceType == null)
        return null;

      ITypeReferenceExpression typeReference;
      IExpression node;
      // The source may resolve to a type reference rather than a declaration, for example when a
      // is declared as int[]; resolve it again to reach the declaration.
      if(sourceType is ITypeReferenceExpression) {
        typeReference = (ITypeReferenceExpression)sourceType;
        sourceType = ResolveExpression(typeReference);
        // For int[] the reference's Source is the element type int, so a[0] resolves to the int
        // declaration.
        if(typeReference.HasElementType) {
          node = typeReference.Source;
          return node == null ? sourceType : ResolveExpression(node);
        }
      }
      // An array type element indexes to its BaseType, so the indexer search below runs on the
      // element type.
      if(sourceType is IArrayTypeElement) {
        IArrayTypeElement arrayElement = (IArrayTypeElement)sourceType;
        sourceType = arrayElement.BaseType;
      }
      // The as-cast leaves null for anything that is not a type element; FindIndexer returns null
      // for a null type and the source type is returned below.
      IElement indexer = FindIndexer(sourceType as ITypeElement, expression.Arguments);
      if(indexer != null)
        return indexer;
      return sourceType;
    }

    /// <summary>
    /// Uses the language service passed to the constructor; the result selects case-sensitive or
    /// case-insensitive name matching in almost every lookup below.
    /// </summary>
    private bool IsLanguageCaseSensitive(IElement element) {
      return LanguageService.IsLanguageCaseSensitive(element);
    }

    /// <summary>
    /// Passes the element's project (or the active project) so LiteModelUtils can apply
    /// project-specific naming when shortening the name.
    /// </summary>
    private string GetSimpleName(IElement element) {
      return LiteModelUtils.GetSimpleName(GetProject(element), element);
    }

    /// <summary>
    /// Elements that implement IHasResolvePoint name the element from which their names are looked
    /// up; every other element is its own lookup point.
    /// </summary>
    private IElement GetResolvePoint(IElement element) {
      IHasResolvePoint hasResolvePoint = element as IHasResolvePoint;
      if(hasResolvePoint != null)
        return hasResolvePoint.ResolvePoint;
      return element;
    }

    /// <summary>
    /// Keeps the leading run of characters that the language accepts as identifier characters and
    /// drops the rest. For a part "List&lt;int&gt;" the copy stops before '&lt;' when the language
    /// does not count '&lt;' as an identifier character, giving "List"; an empty or null name gives
    /// an empty string, and a first character that is not accepted also gives an empty string. The
    /// start argument does not affect the result.
    /// </summary>
    private string CutFullName(IElement start, string name) {
      if((name == null) || (name.Length == 0))
        return string.Empty;

      System.Text.StringBuilder str = new System.Text.StringBuilder();
      for(int i = 0; i < name.Length; i++) {
        char c = name[i];
        if(!LanguageService.IsTrailingIdentifierChar(c))
          break;
        str.Append(c);
      }

      return str.ToString();
    }

    /// <summary>
    /// True only for a type element named String declared directly in the System namespace of a
    /// referenced assembly; a String class declared in source does not count.
    /// </summary>
    private bool IsSystemString(IElement type) {
      if(type == null)
        return false;

      ITypeElement typeDecl = type as ITypeElement;
      if(typeDecl == null)
        return false;

      return IsCoreType(typeDecl, "String");
    }
    /// <summary>
    /// Picks the result type of a binary expression from its operand types. If one side is
    /// unresolved the other side's type wins. If both are primitive, the result comes from
    /// primitive rules: DateTime with DateTime gives System.TimeSpan, byte with byte gives Byte in
    /// Basic, and everything else uses the language's binary operator table or
    /// PrimitiveTypeUtils.PromoteTypes. Non-primitive pairs prefer System.String, then a pointer
    /// type for two pointers, and otherwise the left type.
    /// </summary>
    private IElement ChooseAppropriateType(IElement expression, IElement first, IElement second, IElement firstType, IElement secondType) {
      if(firstType == null && secondType == null)
        return null;
      if(firstType == null)
        return secondType;
      if(secondType == null)
        return firstType;

      // Both sides must name primitive types by full name before the primitive rules apply;
      // otherwise the string, pointer and left-hand fallbacks below decide.
      if(PrimitiveTypeUtils.IsPrimitiveType(firstType.FullName) && PrimitiveTypeUtils.IsPrimitiveType(secondType.FullName)) {
        PrimitiveType resultType = PrimitiveType.Object;
        PrimitiveType firstPrimitiveType = PrimitiveTypeUtils.ToPrimitiveType(firstType);
        PrimitiveType secondPrimitiveType = PrimitiveTypeUtils.ToPrimitiveType(secondType);
        // Two DateTime operands, for example d1 - d2, resolve to System.TimeSpan whatever the
        // operator is.
        if(firstPrimitiveType == PrimitiveType.DateTime && secondPrimitiveType == PrimitiveType.DateTime)
          return ResolveType(expression, "System.TimeSpan");

        // Reads the language service from ParserServices rather than the one given to the
        // constructor; when it is null, PrimitiveTypeUtils.PromoteTypes decides the result.
        ILanguageService languageService = ParserServices.LanguageService;
        if(languageService != null && languageService.IsBasic && firstPrimitiveType == PrimitiveType.Byte && secondPrimitiveType == PrimitiveType.Byte) {
          resultType = PrimitiveType.Byte;
        }
        else {
          if(languageService != null)
            resultType = languageService.GetBinaryOperatorType(firstPrimitiveType, secondPrimitiveType);
          else
            resultType = PrimitiveTypeUtils.PromoteTypes(firstType, secondType);
        }
        // Maps the chosen PrimitiveType back to its declaration in the core assembly.
        return Resolve(expression, resultType);
      }

      // String is checked on either side, so MyType + string and string + MyType both give String.
      if(IsSystemString(firstType))
        return firstType;
      if(IsSystemString(secondType))
        return secondType;
      // Two pointer operands, for example the difference of two pointers, give the primitive
      // pointer type.
      if(IsPointer(firstType) && IsPointer(secondType))
        return Resolve(expression, PrimitiveType.Pointer);

      return firstType;
    }
    /// <summary>
    /// True only for type reference expressions flagged as pointer types; resolved type
    /// declarations are never pointers here.
    /// </summary>
    private bool IsPointer(IElement element) {
      if(element == null)
        return false;
      ITypeReferenceExpression typeRef = element as ITypeReferenceExpression;
      if(typeRef == null)
        return false;
      return typeRef.IsPointerType;
    }
    /// <summary>
    /// Result type of a unary operator. A primitive operand type is promoted with
    /// PrimitiveTypeUtils.PromoteType and mapped back to a core type; a non-primitive type is
    /// returned unchanged. Null gives null.
    /// </summary>
    private IElement ChooseAppropriateType(IElement expression, IElement firstType) {
      if(firstType == null)
        return null;

      if(PrimitiveTypeUtils.IsPrimitiveType(firstType.FullName)) {
        PrimitiveType resultType = PrimitiveTypeUtils.PromoteType(firstType);
        return Resolve(expression, resultType);
      }
      return firstType;
    }

    /// <summary>
    /// AssemblyReferenceManager.Instance may be null, in which case no assembly can be looked up
    /// and null is returned.
    /// </summary>
    private AssemblyReference GetAssembly(string path) {
      AssemblyReferenceManager manager = AssemblyReferenceManager.Instance;
      if(manager == null)
        return null;
      return manager.GetAssemblyReference(path);
    }

    /// <summary>
    /// Returns every assembly the manager knows, or null when no manager exists.
    /// </summary>
    private AssemblyReferenceCollection GetAllAssemblies() {
      AssemblyReferenceManager manager = AssemblyReferenceManager.Instance;
      if(manager == null)
        return null;
      return manager.Assemblies;
    }

    /// <summary>
    /// The element's own project wins; only elements without one fall back to the weakly held
    /// active project. Locked because _ActiveProject is replaced by other calls, including
    /// FindQualifiedExpressionDeclaration, while a lookup may be running.
    /// </summary>
    private IProjectElement GetProject(IElement start) {
      lock(this) {
        if(start != null && start.Project != null)
          return start.Project;
        if(_ActiveProject == null)
          return null;
        return _ActiveProject.Target as IProjectElement;
      }
    }

    /// <summary>
    /// Finds the syntactic enclosing type. When the element has none but sits in a member whose
    /// name carries a qualifier, the type declared by that qualifier is taken as the parent type.
    /// </summary>
    private ITypeElement GetParentTypeForElement(IElement element) {
      if(element == null)
        return null;
      ITypeElement type = element.ParentType;
      if(type != null) return type;
      IMemberElement member = element.ParentMember;
      if(member == null) return null;
      IExpression nameQualifier = member.NameQualifier;
      if(nameQualifier == null)
        return null;
      // The qualifier itself, and anything nested inside it, must not be resolved through the
      // qualifier; doing so would make resolving the qualifier depend on its own result.
      if((nameQualifier == element) || element.IsParentedBy(nameQualifier))
        return null;
      return FindFirstDeclaration(member.NameQualifier) as ITypeElement;
    }

    /// <summary>
    /// Returns the enclosing namespace, preferring the element found by the namespace's full name
    /// through the project over the node in the element's own tree; when that lookup fails the
    /// syntactic namespace is kept.
    /// </summary>
    private INamespaceElement GetParentNamespace(IElement element) {
      if(element == null) return null;
      INamespaceElement ns = element.ParentNamespace;
      if(ns == null) return null;

      INamespaceElement foundNS = FindElementByFullName(element, ns.FullName) as INamespaceElement;
      return foundNS == null ? ns : foundNS;
    }

    private IExpressionCollection GetArguments(IMethodReferenceExpression expression) {
      return ArgumentsHelper.GetArguments(expression);
    }
    /// <summary>
    /// Collects the FullSignature of every reference that has a non-empty one. Null or empty input
    /// yields an empty collection, never null.
    /// </summary>
    private StringCollection GetReferenceFullSignatures(ITypeReferenceExpressionCollection references) {
      StringCollection signatures = new StringCollection();
      if(references == null || references.Count == 0)
        return signatures;
      for(int i = 0, n = references.Count; i < n; i++) {
        string fullSignature = references[i].FullSignature;
        if(fullSignature != null && fullSignature.Length > 0)
          signatures.Add(fullSignature);
      }
      return signatures;
    }

    /// <summary>
    /// Only when the SearchInAssemblies option is on and the element comes from an assembly model,
    /// the model is asked to complete the element before its members are read; source elements are
    /// left alone.
    /// </summary>
    private void CompleteElementIfNeeded(IElement element) {
      if(element == null)
        return;
      if(Options.SearchInAssemblies) {
        IAssemblyModel model = element.AssemblyModel;
        if(model != null)
          model.CompleteElementIfNeeded(element);
      }
    }
    private void CompleteElementsIfNeeded(IElement[] elements) {
      if(elements == null)
        return;
      for(int i = 0; i < elements.Length; i++)
        CompleteElementIfNeeded(elements[i]);
    }

    /// <summary>
    /// The filter for module-like children: the project's directly-visible-members filter, or a
    /// plain Variable filter when there is no element or no project.
    /// </summary>
    private IElementFilter GetModuleFilter(IElement element) {
      if(element == null)
        return new ElementTypeFilter(LanguageElementType.Variable);
      IProjectElement project = GetProject(element);
      if(project == null)
        return new ElementTypeFilter(LanguageElementType.Variable);
      return project.GetDirectlyVisibleMembersFilter();
    }
    /// <summary>
    /// Collects the parent's direct children that pass the module filter and completes each of them
    /// so their members can be searched.
    /// </summary>
    private IElementCollection GetElementModules(IElement parent) {
      if(parent == null)
        return null;
      IElementFilter filter = GetModuleFilter(parent);
      IElementCollection children = ElementCollector.CollectDirectChildren(parent, filter);
      CompleteElementsIfNeeded((IElement[])children.ToArray(typeof(IElement)));
      return children;
    }

    /// <summary>
    /// Memoizes GetElementModules per parent in the resolving cache; the result is stored even when
    /// it is empty, so later calls skip the collection.
    /// </summary>
    private IElementCollection GetModules(IElement parent) {
      if(parent == null)
        return null;
      IResolvingCache cache = GetResolvingCache();
      if(cache == null)
        return GetElementModules(parent);

      if(cache.ContainsElementModules(parent))
        return cache.GetElementModules(parent);

      IElementCollection modules = GetElementModules(parent);
      cache.AddElementModules(parent, modules);
      return modules;
    }
    /// <summary>
    /// Collects modules for several parents with the filter chosen from the first parent; this
    /// overload is not cached and does not complete elements.
    /// </summary>
    private IElementCollection GetModules(IElementCollection parents) {
      if(parents == null || parents.Count == 0)
        return null;
      IElementFilter filter = GetModuleFilter(parents[0]);
      return ElementCollector.CollectDirectChildren(parents, filter);
    }

    /// <summary>
    /// Adds only instance constructors; a static constructor is never the target of an object
    /// creation or constructor initializer. Members are read from Children, not Members.
    /// </summary>
    private void GetNotStaticConstructors(IElementCollection list, ITypeElement typeDeclaration) {
      if(list == null || typeDeclaration == null)
        return;
      IElementCollection members = typeDeclaration.Children;
      if(members == null)
        return;
      for(int i = 0, n = members.Count; i < n; i++) {
        if(members[i] is IMethodElement) {
          IMethodElement method = (IMethodElement)members[i];
          if((method.IsConstructor) && (!method.IsStatic))
            list.Add(method);
        }
      }
    }
    /// <summary>
    /// Always returns a collection; it is empty for a null type or when the type cannot be reduced
    /// to a type declaration.
    /// </summary>
    private IElementCollection GetConstructorsFromType(IElement type) {
      IElementCollection list = new IElementCollection();
      if(type == null)
        return list;
      ITypeElement decl = GetElementType(type);
      GetNotStaticConstructors(list, decl);
      return list;
    }
    /// <summary>
    /// A type element is returned as is. A type reference with an element type, such as T[] or a
    /// pointer to T, yields the resolved declaration of T. Anything else gives null.
    /// </summary>
    private ITypeElement GetElementType(IElement type) {
      if(type == null)
        return null;
      ITypeElement typeDecl = type as ITypeElement;
      if(typeDecl != null)
        return typeDecl;
      ITypeReferenceExpression typeRef = type as ITypeReferenceExpression;
      if((typeRef != null) && (typeRef.HasElementType)) {
        ITypeReferenceExpression elementType = typeRef.GetElementType();
        return ResolveType(elementType) as ITypeElement;
      }
      return null;
    }

    /// <summary>
    /// Full-name lookup in a project, cached while a batch is running. The key joins the project
    /// name (or an empty string) and the full name with a space, for example "Core System.String";
    /// misses are cached as null so they are not repeated. Outside a batch the project is asked
    /// directly every time.
    /// </summary>
    private IElement FindElementByFullName(IProjectElement project, string fullName, bool isCaseSensitive) {
      if(project == null || fullName == null)
        return null;
      lock(_FullNameCacheLock) {
        if(_FullNameCache == null)
          return project.FindElementByFullName(fullName, true, true, isCaseSensitive);

        IElement result = null;
        string projectName = "";
        if(!string.IsNullOrEmpty(project.Name))
          projectName = project.Name;
        string cacheKey = projectName + " " + fullName;
        // Contains is tested rather than reading the value, because a cached null must count as a
        // hit.
        if(_FullNameCache.Contains(cacheKey)) {
          result = _FullNameCache[cacheKey] as IElement;
        }
        else {
          result = project.FindElementByFullName(fullName, true, true, isCaseSensitive);
          _FullNameCache[cacheKey] = result;
        }
        return result;
      }
    }

    private IElement FindElementInsideNamespace(IProjectElement project, string fullName, string name, bool isCaseSensitive) {
      if(project == null)
        return null;
      return project.FindElementInsideNamespace(fullName, name, isCaseSensitive);
    }
    private IElement FindInDefaultNamespace(IProjectElement project, string name, bool isCaseSensitive) {
      if(project == null)
        return null;
      return project.FindElementInsideDefaultNamespace(name, isCaseSensitive);
    }

    /// <summary>
    /// Searches the project's referenced assemblies by full name, passing the
    /// CacheElementsFromAssemblies option through; an empty name or a missing project gives null.
    /// </summary>
    private IElement FindInProjectByFullName(IElement start, string fullName, bool caseSensitive) {
      if(start == null || fullName == null || fullName == string.Empty)
        return null;
      IProjectElement prj = GetProject(start);
      if(prj == null)
        return null;
      bool cacheAssemblies = Options.CacheElementsFromAssemblies;
      return prj.FindByFullNameInsideAssemblies(fullName, cacheAssemblies, caseSensitive);
    }

    /// <summary>
    /// Prefixes the name with the full name of the nearest enclosing namespace and searches
    /// assemblies: inside namespace A.B the name C becomes A.B.C. Elements outside any namespace
    /// give null.
    /// </summary>
    private IElement FindInProjectBySimpleName(IElement start, string name, bool caseSensitive) {
      if(start == null || name == null || name == string.Empty)
        return null;
      INamespaceElement nspace =
        start.GetParent(LanguageElementType.Namespace) as INamespaceElement;
      if(nspace == null)
        return null;
      string fullName = GetFullName(new string[] { nspace.FullName, name });
      return FindInProjectByFullName(start, fullName, caseSensitive);
    }

    /// <summary>
    /// Checks that an element comes from the assembly a namespace mapping names. Everything after
    /// the first comma of the mapped name is dropped, so "Lib, Culture=neutral" becomes "Lib", and
    /// the rest is compared case-insensitively. Elements without an assembly model always pass.
    /// </summary>
    private bool CheckAssembly(NamespaceInfo info, IElement element) {
      IAssemblyModel model = element.AssemblyModel;
      if(model == null || model.Assembly == null)
        return true;
      string assemblyName = info.AssemblyName;
      int pos = assemblyName.IndexOf(',');
      if(pos >= 0)
        assemblyName = assemblyName.Substring(0, pos);
      return string.Compare(model.Assembly.Name, assemblyName, true) == 0 ? true : false;
    }

    /// <summary>
    /// Tries namespace + "." + name for each mapping in order; the first element found whose
    /// assembly matches, or whose mapping names no assembly, is returned.
    /// </summary>
    private IElement FindDeclarationInsideNamespaces(System.Collections.Generic.IEnumerable<NamespaceInfo> namespaces, IElement element, string elementName) {
      if(namespaces == null || element == null || string.IsNullOrEmpty(elementName))
        return null;
      foreach(NamespaceInfo info in namespaces) {
        string fullName = info.NamespaceName + CHAR_Dot + elementName;
        IElement result = FindElementByFullName(element, fullName);
        if(result != null) {
          if(string.IsNullOrEmpty(info.AssemblyName) || CheckAssembly(info, result))
            return result;
        }
      }
      return null;
    }

    /// <summary>
    /// For elements in XAML files only: strips the qualifier from the element name and searches the
    /// CLR namespaces that XamlNamespaceHelper maps for the element.
    /// </summary>
    private IElement FindIfXamlFile(IElement element) {
      if(element == null)
        return null;
      if(!SourceModelUtils.IsXamlFile(element.FirstFile))
        return null;
      string elementName = SourceModelUtils.GetXamlNameWithoutQualifier(element.Name);
      System.Collections.Generic.IEnumerable<NamespaceInfo> namespaces = XamlNamespaceHelper.GetNamespacesForElement(element);
      return FindDeclarationInsideNamespaces(namespaces, element, elementName);
    }
    /// <summary>
    /// Same as FindIfXamlFile for ASPX files, using AspxNamespaceHelper's mappings; the name is
    /// cleaned with the same qualifier-stripping helper.
    /// </summary>
    private IElement FindAspxDeclaration(IElement element) {
      if(element == null)
        return null;
      if(!SourceModelUtils.IsAspxFile(element.FirstFile))
        return null;
      string elementName = SourceModelUtils.GetXamlNameWithoutQualifier(element.Name);
      System.Collections.Generic.IEnumerable<NamespaceInfo> namespaces = AspxNamespaceHelper.GetNamespacesForElement(element);
      return FindDeclarationInsideNamespaces(namespaces, element, elementName);
    }

    /// <summary>
    /// Resolves the given base-type names in order and returns the first one that is an interface;
    /// used by ResolveTypeAncestor for interfaces.
    /// </summary>
    private IElement FindAncestorInterface(IElement element, StringCollection names) {
      ArrayList list = ResolveBaseTypesList(element, names);
      if(list == null)
        return null;
      for(int i = 0; i < list.Count; i++) {
        if(list[i] is IElement) {
          IElement elem = (IElement)list[i];
          if(elem is IInterfaceElement)
            return elem;
        }
      }
      return null;
    }
    /// <summary>
    /// Variant of FindAncestorInterface that resolves type reference expressions instead of names.
    /// </summary>
    private IElement FindAncestorInterface(IElement element, ITypeReferenceExpressionCollection bases) {
      ArrayList list = ResolveBaseTypesList(element, bases);
      if(list == null)
        return null;
      for(int i = 0; i < list.Count; i++) {
        if(list[i] is IElement) {
          IElement elem = (IElement)list[i];
          if(elem is IInterfaceElement)
            return elem;
        }
      }
      return null;
    }

    /// <summary>
    /// Resolves the given base-type names in order and returns the first class or struct, skipping
    /// interfaces; used by ResolveTypeAncestor for classes and structs.
    /// </summary>
    private IElement FindAncestorClassOrStruct(IElement element, StringCollection names) {
      ArrayList list = ResolveBaseTypesList(element, names);
      if(list == null)
        return null;
      for(int i = 0; i < list.Count; i++) {
        if(list[i] is IElement) {
          IElement elem = (IElement)list[i];
          if(elem is IClassElement || elem is IStructElement)
            return elem;
        }
      }
      return null;
    }
    /// <summary>
    /// Variant of FindAncestorClassOrStruct that resolves type reference expressions instead of
    /// names.
    /// </summary>
    private IElement FindAncestorClassOrStruct(IElement element, ITypeReferenceExpressionCollection bases) {
      ArrayList list = ResolveBaseTypesList(element, bases);
      if(list == null)
        return null;
      for(int i = 0; i < list.Count; i++) {
        if(list[i] is IElement) {
          IElement elem = (IElement)list[i];
          if(elem is IClassElement || elem is IStructElement)
            return elem;
        }
      }
      return null;
    }

    /// <summary>
    /// Looks in one type for a member that the given member overrides or hides: candidates share
    /// its signature part, and FindMatchingMember picks the first whose parameter signature
    /// matches.
    /// </summary>
    private IElement FindBaseMemberDeclaration(ITypeElement type, IMemberElement member) {
      if(type == null)
        return null;
      string signature = LiteModelUtils.GetSignaturePart(member);
      IMemberElementCollection typeMembers = type.Members;
      if(typeMembers == null || typeMembers.Count == 0)
        return null;
      IElementCollection declarations = LiteModelUtils.FindElements(typeMembers, signature);
      return FindMatchingMember(declarations, member);
    }

    private IElement FindInTheCurrentType(IElement element) {
      if(element == null)
        return null;
      return FindInTheCurrentType(element, LiteModelUtils.GetSignaturePart(element));
    }
    /// <summary>
    /// Looks for a nested type or namespace named name inside the enclosing type (or inside start
    /// when it is a type), then across all of that type's base types.
    /// </summary>
    private IElement FindInTheCurrentType(IElement start, string name) {
      if(start == null || name == null || name == string.Empty)
        return null;
      ITypeElement td = GetParentOrCurrentType(start);
      if(td == null)
        return null;
      IElement result = LiteModelUtils.FindTypeOrNamespace(td, name, true, IsLanguageCaseSensitive(start));
      if(result == null)
        return FindInBaseTypes(td, name);
      return result;
    }

    private IElement FindInTheParentTypes(IElement element) {
      if(element == null)
        return null;
      return FindInTheParentTypes(element, LiteModelUtils.GetSignaturePart(element));
    }

    /// <summary>
    /// Returns the first match found in any non-null part, trying the parts in order.
    /// </summary>
    private IElement FindElementInParts(IElementCollection parts, string name) {
      if(parts == null || name == null || name.Length == 0)
        return null;

      for(int i = parts.Count, j = 0; j < i; j++) {
        IElement part = parts[j];
        if(part != null) {
          IElement result = LiteModelUtils.FindTypeOrNamespace(part, name, false, IsLanguageCaseSensitive(part));
          if(result != null)
            return result;
        }
      }
      return null;
    }

    /// <summary>
    /// Walks outward from the enclosing type. Each round checks the current type, then moves to its
    /// outer type and checks that outer type's base types; the starting type's own bases are
    /// covered by FindInTheCurrentType, which FindTypeOrNamespace runs first. The walk ends when a
    /// parent is not a type.
    /// </summary>
    private IElement FindInTheParentTypes(IElement start, string name) {
      if(start == null || name == null || name == string.Empty)
        return null;
      ITypeElement td = GetParentType(start);
      while(td != null) {
        IElement result = LiteModelUtils.FindTypeOrNamespace(td, name, false, IsLanguageCaseSensitive(td));
        if(result != null)
          return result;
        td = td.Parent as ITypeElement;
        result = FindInBaseTypes(td, name);
        if(result != null)
          return result;
      }

      return null;
    }
    /// <summary>
    /// Searches the flattened ancestor list from ResolveAllBaseTypes, nearest bases first in
    /// depth-first order, and returns the first match.
    /// </summary>
    private IElement FindInBaseTypes(ITypeElement type, string name) {
      if(type == null)
        return null;
      ITypeElement[] baseDeclarations = ResolveAllBaseTypes(type);
      if(baseDeclarations == null)
        return null;
      foreach(ITypeElement baseDeclaration in baseDeclarations) {
        IElement result = LiteModelUtils.FindTypeOrNamespace(baseDeclaration, name, false, IsLanguageCaseSensitive(baseDeclaration));
        if(result != null)
          return result;
      }
      return null;
    }

    private IElement FindInTheCurrentNamespace(IElement element) {
      if(element == null)
        return null;
      return FindInTheCurrentNamespace(element, LiteModelUtils.GetSignaturePart(element));
    }
    /// <summary>
    /// With a project, the project searches the enclosing namespace by its full name, which covers
    /// namespace parts declared in other files; without one, only the namespace node in this tree
    /// is searched.
    /// </summary>
    private IElement FindInTheCurrentNamespace(IElement start, string name) {
      if(start == null || name == null || name == string.Empty)
        return null;
      INamespaceElement nspace = GetParentNamespace(start);
      if(nspace == null)
        return null;
      bool isCaseSensitive = IsLanguageCaseSensitive(start);
      IProjectElement project = GetProject(start);
      if(project == null) {
        IElement declaration = LiteModelUtils.FindTypeOrNamespace(nspace, name, true, isCaseSensitive);
        if(declaration != null)
          return declaration;
        return null;
      }
      return FindElementInsideNamespace(project, nspace.FullName, name, isCaseSensitive);
    }

    /// <summary>
    /// Namespace-level declarations named name that are locals, fields or methods; ComplexOrFilter
    /// keeps an element that passes any of the three filters. Returns null when nothing matches by
    /// name.
    /// </summary>
    private IElementCollection FindNamespaceGlobals(IElementCollection children, string name) {
      if(children == null)
        return null;
      IElementCollection globals = FindElements(children, name);
      if(globals == null || globals.Count == 0)
        return null;
      IElementFilter[] filters = new IElementFilter[] {
          ElementFilters.Local,
          ElementFilters.Field,
          ElementFilters.Method
        };
      ElementFilterBase complexFilter = new ComplexOrFilter(filters);
      return complexFilter.Apply(globals);
    }

    /// <summary>
    /// Name matches restricted by MemberFilter; null when nothing matches by name.
    /// </summary>
    private IElementCollection FindMembers(IElementCollection children, string name) {
      if(children == null)
        return null;
      IElementCollection elements = FindElements(children, name);
      if(elements == null || elements.Count == 0)
        return null;
      MemberFilter filter = new MemberFilter();
      return filter.Apply(elements);
    }
    /// <summary>
    /// Case sensitivity is taken from the first child, so all children are assumed to come from one
    /// language. Null or empty input gives null.
    /// </summary>
    private IElementCollection FindElements(IElementCollection children, string name) {
      if(children == null || children.Count == 0)
        return null;
      LiteModelUtils.HasGenericNameSeparator(name);
      bool caseSensitive = IsLanguageCaseSensitive(children[0]);
      return LiteModelUtils.FindElements(children, name, caseSensitive);
    }

    /// <summary>
    /// Searches only the members declared directly in the enclosing namespace.
    /// </summary>
    private IElementCollection FindMembersInTheCurrentNamespace(IElement start, string name) {
      if(start == null || name == null || name == string.Empty)
        return null;
      INamespaceElement nspace = GetParentNamespace(start);
      if(nspace == null)
        return null;
      return FindMembers(nspace.Children, name);
    }

    /// <summary>
    /// Climbs from the enclosing namespace outward and returns the members of the first namespace
    /// that has any with this name, so a nearer namespace hides an outer one.
    /// </summary>
    private IElementCollection FindMembersInParentNamespaces(IElement start, string name) {
      if(start == null || name == null || name == string.Empty)
        return null;
      for(INamespaceElement nspace = GetParentNamespace(start); nspace != null; nspace = GetParentNamespace(nspace)) {
        IElementCollection members = FindMembers(nspace.Children, name);
        if(members != null && members.Count > 0)
          return members;
      }

      return null;
    }

    /// <summary>
    /// Looks for file-level members in order: the file's cached lite elements, members of the ASPX
    /// page base type, members of the XAML base type, then script files. Without a project only the
    /// file's own children are searched. The file is first mapped to the project's cached disk file
    /// so the cached tables can be used.
    /// </summary>
    private IElementCollection FindMembersInTheDefaultNamespace(IElement start, string name) {
      if(start == null || name == null || name == string.Empty)
        return null;
      if(start.Files == null || start.Files.Count == 0)
        return null;
      ISourceFile fileNode = start.Files[0];
      if(fileNode == null)
        return null;

      IElementCollection result = null;
      IProjectElement project = GetProject(start);
      if(project == null) {
        result = FindMembers(fileNode.Children, name);
        if(result != null && result.Count > 0)
          return result;
        return null;
      }

      fileNode = project.FindDiskFile(fileNode);
      if(fileNode == null)
        return null;

      ProjectSourceModelCache cache = project.SourceModel;
      if(cache == null || cache.FileTables == null)
        return null;
      FileReferencesCache filicache = cache.FileTables[fileNode] as FileReferencesCache;
      if(filicache == null)
        return null;

      result = FindMembers(filicache.LiteElements, name);
      if(result != null && result.Count > 0)
        return result;

      result = FindMembersInAspxPageBaseType(start, fileNode, name);
      if(result != null && result.Count > 0)
        return result;

      result = FindMembersInXamlBaseType(start, fileNode, name);
      if(result != null && result.Count > 0)
        return result;
      
      result = FindMembersInScriptFiles(project, cache, fileNode, name);
      if(result != null && result.Count > 0)
        return result;

      return null;
    }

    /// <summary>
    /// Extension without the leading dot: "a/b.JS" gives "JS"; a path without an extension gives an
    /// empty string.
    /// </summary>
    private string GetFileExt(string path) {
      string ext = Path.GetExtension(path);
      if(ParserServices.StringService.IsNullOrEmpty(ext))
        return string.Empty;
      return ext.Trim(CHAR_Dot);
    }

    /// <summary>
    /// Case-insensitive check for the "js" extension.
    /// </summary>
    private bool IsSciptFile(string path) {
      return string.Compare(GetFileExt(path), "js", true) == 0;
    }
    private bool IsAspxFile(string path) {
      return string.Compare(GetFileExt(path), "aspx", true) == 0;
    }

    /// <summary>
    /// Normally searches the script files that the source file includes. When the file is itself a
    /// script, every other .js and .aspx file in the project is searched instead.
    /// </summary>
    private IElementCollection FindMembersInScriptFiles(IProjectElement project, ProjectSourceModelCache cache, ISourceFile fileNode, string name) {
      SourceFile file = fileNode as SourceFile;
      StringCollection files = file.IncludedScriptFiles;
      if(IsSciptFile(fileNode.Name))
        files = GetScriptFilesFromProject(project, fileNode.Name);
      return FindElementInScriptFiles(project, cache, files, name);
    }

    /// <summary>
    /// Collects every project file with a .js or .aspx extension except the active file, compared
    /// by exact name.
    /// </summary>
    private StringCollection GetScriptFilesFromProject(IProjectElement project, string activeFileName) {
      StringCollection result = new StringCollection();
      ProjectElement prj = project as ProjectElement;
      if(prj == null)
        return result;
      NodeList list = prj.AllFiles;
      if(list == null)
        return result;
      for(int i = 0, n = list.Count; i < n; i++) {
        SourceFile file = list[i] as SourceFile;
        if(file != null) {
          string path = file.Name;
          if(path != activeFileName && (IsSciptFile(path) || IsAspxFile(path)))
            result.Add(path);
        }
      }
      return result;
    }

    /// <summary>
    /// Merges the matching members of every listed script file found in the project's file tables;
    /// returns an empty collection, not null, when files were given but nothing matched.
    /// </summary>
    private IElementCollection FindElementInScriptFiles(IProjectElement project, ProjectSourceModelCache cache,
      StringCollection scriptFiles, string name) {
      if(scriptFiles == null || scriptFiles.Count == 0)
        return null;
      IElementCollection elements = new IElementCollection();
      for(int i = 0; i < scriptFiles.Count; i++) {
        ISourceFile node = project.FindDiskFile(scriptFiles[i]);
        if(node != null) {
          FileReferencesCache filicache = cache.FileTables[node] as FileReferencesCache;
          if(filicache != null) {
            IElementCollection children = FindMembers(filicache.LiteElements, name);
            if(children != null)
              elements.AddRange(children);
          }
        }
      }
      return elements;
    }

    /// <summary>
    /// Resolves the type named by the file's page base type, searches its direct members and then
    /// its hierarchy, letting page code see members inherited from the page's base class.
    /// </summary>
    private IElementCollection FindMembersInAspxPageBaseType(IElement start, ISourceFile fileNode, string name) {
      if(fileNode == null)
        return null;
      string baseTypeName = fileNode.AspPageBaseType;
      IElement typeDeclaration = ResolveType(start, baseTypeName);
      if(typeDeclaration == null)
        return null;
      IElementCollection result = FindMembers(typeDeclaration, start as IExpression, name);
      if(result != null && result.Count > 0)
        return result;

      return FindMembersInHierarchy(typeDeclaration, start as IExpression, name, true);
    }

    /// <summary>
    /// Resolves the base type named in the XAML file and searches only its direct members.
    /// </summary>
    private IElementCollection FindMembersInXamlBaseType(IElement start, ISourceFile fileNode, string name) {
      if(fileNode == null)
        return null;
      string baseTypeName = GetXamlBaseTypeName(fileNode);
      if(string.IsNullOrEmpty(baseTypeName))
        return null;
      IElement typeDeclaration = ResolveType(start, baseTypeName);
      if(typeDeclaration == null)
        return null;
      return FindMembers(typeDeclaration, start as IExpression, name);
    }
    /// <summary>
    /// Finds the qualified name of the class attribute for this XAML file, then returns the value
    /// of the first HTML attribute with that name anywhere in the file; an empty string when any
    /// step fails.
    /// </summary>
    private string GetXamlBaseTypeName(ISourceFile fileNode) {
      if(!SourceModelUtils.IsXamlFile(fileNode))
        return string.Empty;
      SourceFile node = fileNode.ToLanguageElement() as SourceFile;
      if(node == null)
        return string.Empty;
      string classAttrName = SourceModelUtils.GetXamlClassQualifiedName(node);
      if(string.IsNullOrEmpty(classAttrName))
        return string.Empty;
      ElementEnumerable unresolved = new ElementEnumerable(node, LanguageElementType.HtmlAttribute, true);
      foreach(HtmlAttribute attr in unresolved) {
        if(attr.Name == classAttrName)
          return attr.Value;
      }
      return string.Empty;
    }

    /// <summary>
    /// Returns the expression that names a method group, or null when the expression is not one. In
    /// languages that allow calls without parentheses a bare method name is a call, so only
    /// address-of contexts form a group there. An element reference used as the Source of a parent
    /// reference (the a in a.b) is not a group; otherwise the reference itself or the operand of an
    /// address-of expression is returned.
    /// </summary>
    private IExpression GetMethodGroupReference(IExpression expression) {
      if(expression == null)
        return null;
      ILanguageService language = ParserServices.LanguageService;
      if(language.SupportsParenslessCalls() && !(expression is IAddressOfExpression) && !(expression.Parent is IAddressOfExpression))
        return null;

      IExpression result = null;
      IElementReferenceExpression elementRef = expression as IElementReferenceExpression;
      if(elementRef != null) {
        IReferenceExpression parentReference = elementRef.Parent as IReferenceExpression;
        if(parentReference != null)
          if(parentReference.Source == elementRef)
            return null;
      }
      if(elementRef != null) {
        if(!(elementRef is IQualifiedElementReferenceExpression) || !(elementRef.Name == STR_Dot)) {
          result = elementRef;
        }
      }
      IAddressOfExpression addressOf = expression as IAddressOfExpression;
      if(result == null && addressOf != null)
        result = addressOf.Expression;

      return result;
    }

    /// <summary>
    /// True only when the collection is non-empty and every element is a method; a mix with fields
    /// or properties is not a method group.
    /// </summary>
    private bool IsMethodGroup(IElementCollection elements) {
      if(elements == null || elements.Count == 0)
        return false;
      foreach(IElement element in elements) {
        if(!ElementFilters.IsMethod(element))
          return false;
      }
      return true;
    }

    private IElement FindInParentNamespaces(IElement element) {
      if(element == null)
        return null;
      return FindInParentNamespaces(element, LiteModelUtils.GetSignaturePart(element));
    }
    /// <summary>
    /// Used when start has no enclosing namespace. Each segment of the project root namespace is
    /// tried on its own as a prefix: with root "A.B" and name "Foo" it tries "A.Foo" and then
    /// "B.Foo", returning the first found.
    /// </summary>
    private IElement FindInRootParentNamespaces(IElement start, string name) {
      if(start == null || name == null || name == string.Empty)
        return null;

      IProjectElement project = GetProject(start);
      if(project == null)
        return null;

      string projectRootNs = project.RootNamespace;
      if(projectRootNs == null)
        return null;

      bool isCaseSensitive = IsLanguageCaseSensitive(start);
      string[] roots = projectRootNs.Split(CHAR_Dot);
      for(int i = roots.Length, k = 0; k < i; k++) {
        string root = roots[k];
        if(root != null && root.Length > 0) {
          string rootName = GetFullName(new string[] { root, name });
          IElement result = FindElementByFullName(project, rootName, isCaseSensitive);
          if(result != null)
            return result;
        }
      }

      return null;
    }
    /// <summary>
    /// Without an enclosing namespace the project root namespace parts are tried. Without a
    /// project, the namespace node and its parent nodes are searched locally; otherwise the project
    /// searches enclosing namespaces and nested usings.
    /// </summary>
    private IElement FindInParentNamespaces(IElement start, string name) {
      if(start == null || name == null || name == string.Empty)
        return null;

      INamespaceElement nspace = GetParentNamespace(start);
      if(nspace == null)
        return FindInRootParentNamespaces(start, name);

      IProjectElement project = GetProject(start);
      if(project == null) {
        bool isCaseSensitive = IsLanguageCaseSensitive(start);

        IElement declaration = LiteModelUtils.FindTypeOrNamespace(nspace, name, true, isCaseSensitive);
        if(declaration != null)
          return declaration;
        declaration = LiteModelUtils.FindTypeOrNamespaceInParents(nspace, name, isCaseSensitive);
        if(declaration != null)
          return declaration;
        return null;
      }
      return FindInParentNamespacesAndNestedUsings(project, start, name);
    }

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
		/// <summary>
		/// Asks the project for the name in its default namespace first, then falls back to the
		/// top-level declarations of start's first file.
		/// </summary>
		IElement FindInDefaultNamespace(IElement start, string name) {
			if (start == null || name == null || name == string.Empty)
				return null;
            IProjectElement project = GetProject(start);
            IElement result = null;
            bool isCaseSensitive = IsLanguageCaseSensitive(start);
            if (project != null) {
                result = FindInDefaultNamespace(project, name, isCaseSensitive);
            }
            if (result != null) return result;
            
            if (start.Files == null || start.Files.Count == 0)
                return null;
			ISourceFile file = start.Files[0];
            IElement element = LiteModelUtils.FindTypeOrNamespace(file, name, false, isCaseSensitive);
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
		/// <summary>
		/// Treats an import as possibly relative to an enclosing namespace. Inside namespace A.B
		/// with import "C" and name "D" it tries "A.B.C.D" and then "A.C.D", climbing through
		/// parent namespace nodes until one is found.
		/// </summary>
		IElement FindInParentReferencedNamespaces(IProjectElement project, IElement start, string import, string name, bool isCaseSensitive) {
			for (INamespaceElement currentNamespace = GetParentNamespace(start); currentNamespace != null; currentNamespace = currentNamespace.Parent as INamespaceElement) {
				string fullName = GetFullName(currentNamespace.FullName, import, name);
				IElement result = FindElementByFullName(project, fullName, isCaseSensitive);
				if (result != null)
					return result;
			}
			return null;
		}
		/// <summary>
		/// Searches imports from last to first, so a later import wins over an earlier one. For
		/// each import the name is tried as import.name and then relative to enclosing namespaces.
		/// A hit counts only if it is visible from the imports and, for namespaces, if the language
		/// allows nested namespace search; namespace hits are dropped when skipNamespace is set.
		/// </summary>
		IElement FindInReferencedNamespaces(IProjectElement project, IElement start, StringCollection imports, string name, bool isCaseSensitive, bool skipNamespace, bool checkTypesFirst)
		{
			List<IElement> namespaces = new List<IElement>();
			IElement result = null;
            for (int i = imports.Count - 1; i >= 0; i--) {
                string import = imports[i];
				string fullName = GetFullName(import, name);
				result = FindElementByFullName(project, fullName, isCaseSensitive);
				if(result == null)
					result = FindInParentReferencedNamespaces(project, start, import, name, isCaseSensitive);
				if (result != null) {
                    // Namespaces are skipped only when skipNamespace is set; type and member hits
                    // always pass this test.
                    if (!(result is INamespaceElement) || !skipNamespace) {
                        if (IsVisibleFromImports(project, result) && SupportsNestedSearch(result)) {
                            CompleteElementIfNeeded(result);
                            // With checkTypesFirst a namespace hit is kept aside and the search
                            // goes on looking for a type or member; without it the first
                            // acceptable hit, namespace or not, is returned at once.
                            if (result is INamespaceElement && checkTypesFirst != false)
                                namespaces.Add(result);
                            else return result;
                        }
                    }
                }
				
			}
			// Only reached when no type or member was found; the first namespace kept came from
			// the latest import, because imports are scanned in reverse.
			if(checkTypesFirst && namespaces.Count > 0)
				return namespaces[0];
			return null;
		}
		/// <summary>
		/// Searches the assemblies listed for the file for import.name, last import first; the hit
		/// must be visible from the imports and is completed before it is returned.
		/// </summary>
		IElement FindInReferencedNamespaces(IProjectElement project, ISourceFile file, StringCollection imports, string name)
		{
			IElement result = null;
			for(int i = imports.Count - 1; i >= 0; i--)
			{
				string import = imports[i];
				result = FindElementByFullNameInsideUsedAssemblies(project, file, GetFullName(import, name));
				if(result != null && IsVisibleFromImports(project, result))
				{
					CompleteElementIfNeeded(result);
					return result;
				}
			}
			return null;
		}
        #region GetFileImportedNamespaces
        /// <summary>
        /// Appends every string; duplicates are not removed.
        /// </summary>
        private void AddStrings(StringCollection target, StringCollection collection)
        {
            if (target == null || collection == null || collection.Count == 0)
                return;
            foreach (string s in collection)
            {
                target.Add(s);
            }
        }

        /// <summary>
        /// Builds the namespace list visible in a file: the project's imports for the file, plus
        /// ASP imports when the project allows them, plus Microsoft.VisualBasic for .vb files in a
        /// web site project when it is not already listed. Returns null without a project.
        /// </summary>
        StringCollection GetFileImportedNamespaces(IProjectElement project, ISourceFile fileNode)
        {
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
        /// <summary>
        /// First searches the file's own using list (the SortedList values, in key order) in the
        /// listed assemblies and then through the project; then does the same with the
        /// project-level imports for the file. The first hit wins.
        /// </summary>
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
                    result = FindInReferencedNamespaces(project, file, imports, name);
                    if (result != null)
                        return result;
                    result = FindInReferencedNamespaces(project, start, imports, name, isCaseSensitive, skipNamespace, checkTypesFirst);
                    if (result != null)
                        return result;
                }
            }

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
		/// <summary>
		/// Maps each using entry to the namespace reference child of that name and collects its
		/// global namespace name; those names are then searched in assemblies first and through the
		/// project second.
		/// </summary>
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
		/// <summary>
		/// Without a name, or when the name is the language's keyword for the current instance,
		/// returns the enclosing type; any other name gives null.
		/// </summary>
		IElement FindThisClass(IElement start, string name) {
            if (start != null)
            {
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
		/// <summary>
		/// Without a name, or when the name is the language's keyword for the base instance,
		/// returns the ancestor of the enclosing type as chosen by ResolveTypeAncestor.
		/// </summary>
		IElement FindBaseClass(IElement start, string name) {
			if (start == null || (name != null && !IsBaseInstanceKeyword(start, name)))
				return null;
			IElement parent = GetParentType(start);
			if (!(parent is ITypeElement))
				return null;
			ITypeElement currentType = parent as ITypeElement;
            return ResolveTypeAncestor(currentType) as ITypeElement;
		}
		#endregion
		#region FindThisReference,FindBaseReference,FindThisOrBaseReference
		/// <summary>
		/// A this reference resolves to the enclosing type.
		/// </summary>
		IElement FindThisReference(IThisReferenceExpression element) 
		{
			if (element == null) return null;
			return GetParentType(element);
		}
		/// <summary>
		/// A base reference resolves to the enclosing type's ancestor as chosen by
		/// ResolveTypeAncestor.
		/// </summary>
		IElement FindBaseReference(IBaseReferenceExpression element) 
		{
			if (element == null) return null;
			IElement parent = GetParentType(element);
			if (!(parent is ITypeElement)) return null;
			ITypeElement currentType = parent as ITypeElement;
            return ResolveTypeAncestor(currentType) as ITypeElement;
		}
		/// <summary>
		/// Returns null for any element that is neither a this nor a base reference.
		/// </summary>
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
		/// Finds the nearest member that carries an access specifier: the element itself if it is a
		/// member, else the enclosing method, property, event, and finally type, in that order.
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
		/// <summary>
		/// Walks outward through enclosing members until one is generic. For a lambda inside a
		/// non-generic method M of generic class C&lt;T&gt;, M is found first, is not generic, and
		/// the walk continues to C.
		/// </summary>
		IGenericElement GetClosestGenericElement(IElement start)
		{
			if(start == null)
				return null;
			IElement element = start;
			IMemberElement parentMember = GetAccessSpecifiedElement(element);
			IGenericElement result = parentMember as IGenericElement;
			if(result != null)
				return result;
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
		/// <summary>
		/// Case sensitivity comes from the first parameter; the first parameter whose name matches
		/// is returned.
		/// </summary>
		ITypeParameter FindTypeParameter(ITypeParameterCollection parameters, string name)
		{
			if(parameters == null || name == null || name.Length == 0)
				return null;
			int count = parameters.Count;
			if(count == 0)
				return null;
			bool isCaseSensitive = IsLanguageCaseSensitive(parameters[0]);
			for(int i = 0; i < count; i++)
			{
				ITypeParameter current = parameters[i];
				if(LiteModelUtils.NamesMatch(current.Name, name, isCaseSensitive))
					return current;
			}
			return null;
		}
		/// <summary>
		/// Searches type parameters from the innermost generic element outward, so a method's T
		/// hides a class's T. After each check parent is set to the generic element, so the loop
		/// step moves to its parent and the next round finds the next enclosing generic element.
		/// </summary>
		IElement FindTypeParameter(IElement start, string name)
		{
			if(start == null || name == null || name.Length == 0)
				return null;
			ITypeParameter parm = null;
			for(IElement parent = start; parent != null; parent = parent.Parent)
			{
				IGenericElement genericParent = GetClosestGenericElement(parent);
				if(genericParent == null)
					break;
				parent = genericParent;
				ITypeParameterCollection parms = genericParent.TypeParameters;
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
		/// <summary>
		/// For indexed properties only, collects the get and set accessors whose names match, so a
		/// name that matches an accessor resolves to it.
		/// </summary>
		IElementCollection FindGetSetMethods(IEnumerable<IElement> members, string name, bool caseSensitive, bool useTypeArguments)
		{
			if(members == null)
				return null;
			IElementCollection result = new IElementCollection();
			foreach(IMemberElement member in members)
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
			return result;
		}
		#endregion
		#region FindMembersOrGetSetMethods
		/// <summary>
		/// Collects members whose names match; for a member that does not match, the get and set
		/// accessors of an indexed property are tested instead. Every element is cast to
		/// IMemberElement by the foreach.
		/// </summary>
		IElementCollection FindMembersOrGetSetMethods(IEnumerable<IElement> members, string name, bool caseSensitive, bool useTypeArguments)
		{
			if(members == null)
				return null;
			IElementCollection result = new IElementCollection();
			foreach(IMemberElement member in members)
			{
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

		/// <summary>
		/// Member lookup pipeline: match by name (accessors of indexed properties included), drop
		/// generic types whose arity differs from the expression's type arguments, activate
		/// generics with the expression's type arguments, then filter by call arguments. Case
		/// sensitivity follows the expression when there is one.
		/// </summary>
		IElementCollection FindMembers(IElement element, IExpression expr, string name, bool filterByArguments)
		{
			ITypeElement typeElement = element as ITypeElement;
			bool isGenericExpression = LiteModelUtils.HasGenericNameSeparator(name);
			bool isCaseSensitive = IsLanguageCaseSensitive(expr != null ? expr : element);
			IElementCollection result = FindMembersOrGetSetMethods(typeElement, name, isCaseSensitive, isGenericExpression);
			result = FilterGenericTypesByTypeParameterCounts(result, expr);
			result = GenericElementActivator.ActivateGenericElements(this, result, expr);
			return FilterMembersByParameters(result, expr, filterByArguments);
		}

		/// <summary>
		/// Keeps non-type members unchanged; a type is kept only when its genericness and
		/// type-parameter count equal those of the generic expression. For Foo&lt;int&gt;,
		/// Foo&lt;T&gt; stays while Foo and Foo&lt;T,U&gt; are dropped.
		/// </summary>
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
					if(genericExpression.IsGeneric == typeElement.IsGeneric &&
						genericExpression.TypeArguments.Count == typeElement.TypeParameters.Count)
					result.Add(element);
				}
			}
			return result;
		}

		/// <summary>
		/// Filters candidates by the call that uses the expression. Inside a method call,
		/// delegate-typed members are kept because the call invokes the delegate; in Basic, where
		/// x(0) may also index, a parameterless member whose type has a matching indexer or is an
		/// array of matching rank is kept as well. Everything else goes through the parameter
		/// filter and is appended after those. Outside a call, a method group is narrowed by its
		/// target context.
		/// </summary>
		IElementCollection FilterMembersByParameters(IElementCollection members, IExpression expr, bool filterByArguments) {
			if (members == null || members.Count == 0 || expr == null)
				return members;

			// Only a parent method call expression or statement supplies arguments; any other
			// parent means no argument list.
			bool hasArguments = (expr.Parent is IMethodCallExpression || expr.Parent is IMethodCallStatement);
			IExpressionCollection args = null;

			if (hasArguments) {
				IWithArguments withArguments = expr.Parent as IWithArguments;
				if (withArguments != null)
					args = withArguments.Args;
			}

			// Members of the delegate and indexing kinds are added to methodMembers first, so they
			// come before parameter-filtered members in the result.
			if (expr is IMethodReferenceExpression && hasArguments) {
				IElementCollection methodMembers = new IElementCollection();
				MemberWithParametersFilter filter = new MemberWithParametersFilter(this, args, true);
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
					// A member whose type is a delegate can be invoked with any arguments the
					// delegate accepts, so it is not filtered here.
					if(resolvedType is IDelegateElement) {
						methodMembers.Add(element);
						continue;
					}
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
					// Members already accepted as indexable are added here too and can appear
					// twice if they also pass the parameter filter.
					normalMembers.Add(element);
				}
				IElementCollection resultMembers = filter.Apply(normalMembers);
				if(resultMembers != null && resultMembers.Count > 0)
						methodMembers.AddRange(resultMembers);
				return methodMembers;
			}

			IExpression methodGroupReference = GetMethodGroupReference(expr);

			if (methodGroupReference == null)
				return members;

			// A method group filter applies only when every candidate is a method; a mixed set is
			// returned unchanged.
			if(!IsMethodGroup(members))
				return members;

			return MemberWithParametersSearcher.FilterByContext(this, expr, members);
		}

		/// <summary>
		/// True only for fields declared const.
		/// </summary>
		bool IsConstField(IMemberElement member) {
			if (member == null)
				return false;
			IFieldElement field = member as IFieldElement;
			if (field == null)
				return false;
			return field.IsConst;
		}

		/// <summary>
		/// Keeps members that can be reached through a type name: static members, const fields and
		/// nested types. Returns an empty collection for null input.
		/// </summary>
		IElementCollection FilterConstStaticMembersOrTypes(IElementCollection elements) {
			IElementCollection results = new IElementCollection();
			if (elements == null)
				return results;
			int count = elements.Count;
			for (int i = 0; i < count; i++) {
				IMemberElement member = elements[i] as IMemberElement;
				if (member != null) {
					if (member.IsStatic || IsConstField(member) || member is ITypeElement) {
						results.Add(member);
					}
				}
			}
			return results;
		}

		/// <summary>
		/// Finds statics, consts and nested types named name. A first search uses the default
		/// filter with the last flag false; when it finds nothing the search is repeated with
		/// NonPrivate set and the flag true. The results are activated with the expression's type
		/// arguments.
		/// </summary>
		IElementCollection FindConstStaticMembersOrTypes(ITypeElement type, IExpression expr, string name) {
			if(type == null || expr == null || string.IsNullOrEmpty(name))
				return null;
			bool useTypeArguments = LiteModelUtils.HasGenericNameSeparator(name);
			ConstStaticMembersOrTypesFilter filter = new ConstStaticMembersOrTypesFilter();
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
		/// <summary>
		/// Compares the project's assembly name case-insensitively with each friend assembly name;
		/// a project without an assembly name never matches.
		/// </summary>
		static bool IsFriendProject(string[] friendAssemblies, IProjectElement project)
		{
			if(friendAssemblies == null || project == null)
				return false;
			string assemblyName = project.AssemblyName;
			if(string.IsNullOrEmpty(assemblyName))
				return false;
			for(int i = 0; i < friendAssemblies.Length; i++)
			{
				if(string.Compare(assemblyName, friendAssemblies[i], true) == 0)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Internals are visible within the same project and to projects listed among the active
		/// project's friend assemblies.
		/// </summary>
		static bool InternalsAreVisibleToProject(IProjectElement active, IProjectElement project)
		{
			if(active == null || project == null)
				return false;
			if(active == project)
				return true;
			string[] friendAssemblies = active.FriendAssemblyNames;
			return IsFriendProject(friendAssemblies, project);
		}
		/// <summary>
		/// Elements from source use their own project's friend list; elements from referenced
		/// assemblies use the friend names recorded in their assembly model.
		/// </summary>
		static bool InternalsAreVisibleToProject(IElement element, IProjectElement project)
		{
			if(element == null || project == null)
				return false;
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
		/// <summary>
		/// Builds an inverted filter that excludes private members always, and internal members
		/// unless they are visible to the expression's project; without an expression internal
		/// members are excluded too.
		/// </summary>
		IElementFilter GetMemberVisibilityFilter(IElement element, IExpression expr)
		{
			List<MemberVisibility> visibilities = new List<MemberVisibility>();
			visibilities.Add(MemberVisibility.Private);
			if(expr == null || !InternalsAreVisibleToProject(element, expr.Project))
				visibilities.Add(MemberVisibility.Internal);
			MemberVisibilityFilter filter = new MemberVisibilityFilter(visibilities);
			return new InversionFilter(filter);
		}
		/// <summary>
		/// Applies the filter to the type's members; null for anything that is not a type.
		/// </summary>
		IElementCollection GetVisibleMembers(IElement element, IElementFilter filter)
		{
			ITypeElement typeElement = element as ITypeElement;
			if(typeElement == null)
				return null;
			IMemberElementCollection members = typeElement.Members;
			return ElementCollector.Filter(members, filter);
		}
		#endregion
        /// <summary>
        /// Maps each member name to the first member with that name; later overloads are not kept.
        /// </summary>
        System.Collections.Hashtable DumpMembers(IElement element)
        {
            System.Collections.Hashtable result = new System.Collections.Hashtable();
            ITypeElement typeElement = element as ITypeElement;
            if (typeElement == null)
                return result;
            IMemberElementCollection members = typeElement.Members;
            foreach(IMemberElement member in members)
            {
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

		/// <summary>
		/// Member lookup in a type seen from outside: only members passing the visibility filter
		/// are searched. Matches are activated, constructors of a different genericness are dropped
		/// and call arguments are applied; when no member matches by name, accessors of indexed
		/// properties are tried.
		/// </summary>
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
				IElementCollection members = GetVisibleMembers(typedElement, filter);
				IElementCollection result = LiteModelUtils.FindElements(members, name, isCaseSensitive, useTypeArguments);
				if (result != null && result.Count > 0) {
					result = GenericElementActivator.ActivateGenericElements(this, result, expr);
					result = FilterGenericConstructors(result, expr);
                    result = FilterMembersByParameters(result, expr, filterByArguments);
					return result;
				}
				if (members != null && members.Count > 0) {
					result = FindGetSetMethods(members.GetEnumerable(), name, isCaseSensitive, useTypeArguments);
					if (result != null && result.Count > 0)
						return GenericElementActivator.ActivateGenericElements(this, result, expr);
				}
			}
			return null;
		}

		/// <summary>
		/// Drops constructors whose declaring type's genericness differs from the reference, so new
		/// Foo&lt;int&gt;() does not pick a constructor of a non-generic Foo.
		/// </summary>
		IElementCollection FilterGenericConstructors(IElementCollection members, IExpression expr) {
			IElementReferenceExpression exprRef = expr as IElementReferenceExpression;
			if (members == null || exprRef == null)
				return members;
			IElementCollection results = new IElementCollection();
			foreach(IElement element in members) {
				IMethodElement methodElement = element as IMethodElement;
				if(methodElement != null && methodElement.IsConstructor) {
					ITypeElement typeElement = methodElement.ParentType;
					if(typeElement != null && typeElement.IsGeneric != exprRef.IsGeneric)
						continue;
				}
				results.Add(element);
			}
			return results;
		}

		/// <summary>
		/// Activated generics, assembly types and lite elements are kept; other types are re-found
		/// by full name through the project so the project-level declaration is used. A failed
		/// lookup gives null.
		/// </summary>
		ITypeElement GetTypeElementDeclaration(ITypeElement type) {
			if (type == null)
				return null;
			if (type.IsActivatedGeneric)
				return type;
			if (type.AssemblyModel != null)
				return type;
			if (type is LiteElement)
				return type;
			return FindElementByFullName(type, type.FullName) as ITypeElement;
		}

		/// <summary>
		/// A type is normalised to its declaration; any other element yields its enclosing type.
		/// </summary>
		ITypeElement GetParentOrCurrentType(IElement element) {
			if (element == null)
				return null;
			if (element is ITypeElement)
				return GetTypeElementDeclaration((ITypeElement)element);
			else
				return GetParentType(element);
		}

		/// <summary>
		/// Holds at most one type: the normalised type or the enclosing type of the element.
		/// </summary>
		IElementCollection GetElementDeclarations(IElement element) {
			IElementCollection result = new IElementCollection();
			ITypeElement type = GetParentOrCurrentType(element);
			if (type != null)
				result.Add(type);
			return result;
		}

		/// <summary>
		/// True for a type member with an empty or null name.
		/// </summary>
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
		/// <summary>
		/// Fields of unnamed nested types are reachable through the enclosing type, so they are
		/// searched recursively, depth-first. For struct S { union { int a; }; }, s.a finds a
		/// inside the unnamed union.
		/// </summary>
		IElementCollection FindFieldsInNestedTypes(IElement element, IExpression expr, string name) {
			ITypeElement type = element as ITypeElement;
			if (type == null)
				return null;
			bool useTypeArguments = LiteModelUtils.HasGenericNameSeparator(name);
			bool isCaseSensitive = IsLanguageCaseSensitive(expr);
			IMemberElementCollection members = type.Members;
            foreach (IMemberElement member in members)
            {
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
		/// <summary>
		/// Searches the delegate's own methods by name and activates them for the delegate's type
		/// arguments.
		/// </summary>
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
		/// <summary>
		/// For the enclosing or given type: direct members, then delegate methods when the type is
		/// a delegate, then fields of unnamed nested types when the language supports root members,
		/// then module members under the type. The first non-empty step wins.
		/// </summary>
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

        /// <summary>
        /// True for interfaces and type parameters. For other types FindMembersInHierarchy and
        /// FindMethodDeclarationsInBaseTypes skip interface bases and search the class chain only.
        /// </summary>
        bool CanCheckInterfaces(IElement current)
        {
            if(current is IInterfaceElement)
                return true;
            ITypeElement type = current as ITypeElement;
            if(type != null && type.IsTypeParameter)
                return true;
            return false;
        }
        /// <summary>
        /// True when the element is a descendant of scope, or when the element's first name range
        /// lies within any range of scope; the second test covers elements that are not attached to
        /// the scope's tree.
        /// </summary>
        bool IsLocatedInside(IElement element, IElement scope)
        {
            if(element == null || scope == null)
                return false;
            if(element.IsParentedBy(scope))
                return true;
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
            Hashtable types = new Hashtable();
            IElement current = GetParentOrCurrentType(start);
            bool canCheckInterfaces = CanCheckInterfaces(current);
            return FindMembersInHierarchy(types, start, expr, name, canCheckInterfaces, filterByArguments);
        }
        /// <summary>
        /// Depth-first search of the base types. The types table records every visited base so
        /// diamond hierarchies and cycles are searched once. A base that contains the start type or
        /// the expression may expose its private members; other bases are searched through
        /// FindNonPrivateMembers. Returns an empty collection, not null, when nothing is found.
        /// </summary>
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
                            // Code inside the base type itself may see that type's private
                            // members, so the unrestricted FindMembers is used there.
                            if (current.IsParentedBy(t) || IsLocatedInside(expr, t))
								result = FindMembers(t, expr, name, filterByArguments);
							else
								result = FindNonPrivateMembers(t, expr, name, filterByArguments);
							if(result != null && result.Count > 0)
								return result;
							result = FindMembersInHierarchy(types, t, expr, name, canCheckInterfaces, filterByArguments);
							if(result != null && result.Count > 0)
								return result;
                        }
                    }
                }
            }
            return IElementCollection.Empty;
        }
        /// <summary>
        /// Walks outward through enclosing types, searching only statics, consts, nested types and
        /// module members; instance members of an outer type cannot be reached without an instance.
        /// </summary>
        IElementCollection FindMembersInOuterTypes(IElement start, IExpression expr, string name)
        {
            if (start == null || expr == null || string.IsNullOrEmpty(name))
                return null;
			IElementCollection results;
			bool isCaseSensitive = IsLanguageCaseSensitive(start);
            ITypeElement outerType = GetParentType(start);
            while (outerType != null)
            {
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
		/// <summary>
		/// Searches every module collected under parent for members named name.
		/// </summary>
		IElementCollection FindModuleMembersInternal(IElement parent, string name, bool caseSensitive) {
			if(name == null || name.Length == 0)
				return null;
			IElementCollection declarations = GetModules(parent);
			return FindMembersInModules(declarations, name, caseSensitive);
		}

		/// <summary>
		/// Cached per parent, name and case mode in the resolving cache; empty results are cached
		/// too.
		/// </summary>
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
				cache.AddModuleMembers(parent, name, result);
				return result;
			}
		}
		#endregion

        /// <summary>
        /// Accumulates matches from every module, not just the first one with a match; modules are
        /// completed before their members are read. The case flag is derived from the first module.
        /// </summary>
        private IElementCollection FindMembersInModules(IElementCollection modules, string name, bool caseSensitive)
        {
            if(modules == null || name == null || name.Length == 0)
                return null;
            bool isGeneric = LiteModelUtils.HasGenericNameSeparator(name);

            int modulesCount = modules.Count;
            if(modulesCount == 0)
                return null;

            bool ignoreCase = IsLanguageCaseSensitive(modules[0]);
            IElementCollection result = new IElementCollection();

            for(int i = 0; i < modulesCount; i++)
            {
                ITypeElement module = modules[i] as ITypeElement;
                CompleteElementIfNeeded(module);
                IElementCollection members = LiteModelUtils.FindMembers(module, name, ignoreCase, isGeneric);
                if(members != null && members.Count > 0)
                {
                    result.AddRange(members);
                }
            }
            return result;
        }

        /// <summary>
        /// True when the element has no enclosing namespace.
        /// </summary>
        private bool IsInDefaultNamespace(IElement element)
        {
            return element != null && GetParentNamespace(element) == null;
        }

        /// <summary>
        /// Fetches every module member with this name in the project, then climbs from the
        /// enclosing namespace outward. At each level it keeps members whose full names start with
        /// that namespace's full name; at the default level the prefix is empty, so everything left
        /// matches. The climb stops at the first level that kept anything, so start in A.B sees A.B
        /// members before A members.
        /// </summary>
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

            while(parent != null)
            {
                bool defaultNamespace = false;
                IElement currentLevel = GetParentNamespace(parent);
                if(currentLevel == null)
                {
                    defaultNamespace = true;
                }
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
                    if(element.FullName.StartsWith(levelFullName))
                    {
                        result.Add(element);
                    }
                }
                
                if(result.Count > 0)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// For the left side of a named attribute argument, as in [Attr(Name = value)], finds the
        /// member Name on the attribute's type, searching the type and then its hierarchy.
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
        /// Finds the declarations of an element in this order: this or base reference, attribute
        /// type, attribute member, type parameter or alias/type/namespace for type references, and
        /// finally the general scope search. The first step that finds something ends the search.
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

            return FindAlias(element, LiteModelUtils.GetSignaturePart(element));
        }

        /// <summary>
        /// Temporarily moves the expression under the file so ReduceToCommonType sees the file
        /// context, and restores the original parent in finally even when the reduction throws.
        /// </summary>
        private IExpression ConvertExpression(ISourceFile file, IExpression expression)
        {
            if(expression == null)
                return null;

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

        /// <summary>
        /// Resolves a copy of the expression as though it were located in context, then restores
        /// the copy's parent; used to resolve alias targets in the alias's own namespace.
        /// </summary>
        private IElement ResolveInContext(ISourceFile file, IElement context, IExpression expression)
        {
            if(file == null || expression == null)
                return null;

            IExpression converted = ConvertExpression(file, expression);

            // Unconverted expression still has its old parent.
            // That is why we remove the converted expression from the tree, when calling this method.
            // Therefore, we always need to set the 'context' value as its Parent.

            IElement oldParent = converted.Parent;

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

        /// <summary>
        /// A source file searched on behalf of a lite element yields its cached root lite elements,
        /// so lite lookups stay within the lite model; other elements use AllChildren.
        /// </summary>
        private IEnumerable<IElement> GetChildren(IElement element, bool isLanguageElement)
        {
            if(element == null)
                return IElementCollection.Empty;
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

        /// <summary>
        /// Accepts namespace references directly or through a using declaration statement; only a
        /// matching alias is converted into a declaration.
        /// </summary>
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

        /// <summary>
        /// Matches an extern alias by name and converts it to a declaration bound to its assembly.
        /// </summary>
        private IElement GetExternAliasDeclaration(IElement start, string name, bool isCaseSensitive, IElement child)
        {
            IExternAlias @alias = child as IExternAlias;
            if(@alias != null && LiteModelUtils.NamesMatch(@alias, name, isCaseSensitive))
            {
                return ConvertToExternAliasDeclaration(@alias, start);
            }
            return null;
        }

        /// <summary>
        /// Walks from start's parent outward, checking each scope's children for a matching using
        /// alias or extern alias, so a nearer alias hides an outer one. When it reaches a top-level
        /// node whose parent is the project and that node is not a file, it jumps to start's first
        /// file so file-level usings are still seen.
        /// </summary>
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

        /// <summary>
        /// With the ResolveAliases option the alias itself is returned as an AliasDeclaration
        /// carrying its name range. Otherwise the alias target is resolved in the enclosing
        /// namespace, then by full name, and generic targets such as using L = List&lt;int&gt; are
        /// activated.
        /// </summary>
        private IElement ConvertToAliasDeclaration(INamespaceReference reference, IElement start)
        {
            if(reference == null || reference.NameExpression == null || reference.Expression == null || start == null)
                return null;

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
                    result = FindElementByFullName(start, reference.Expression.Name);
                }
                // Added to handle generic types.
                if(result != null)
                {
                    result = GenericElementActivator.ActivateGenericElementIfNeeded(result, reference.Expression);
                }
                return result;
            }
        }

        /// <summary>
        /// Asks the project which assembly reference carries this extern alias name.
        /// </summary>
        private AssemblyReference FindAssemblyByAlias(IExternAlias alias)
        {
            if(alias == null)
                return null;
            IProjectElement project = GetProject(alias);
            if(project == null)
                return null;

            return project.FindAssemblyByAlias(alias.Name);
        }

        /// <summary>
        /// Returns null when the name is empty or no assembly carries the alias.
        /// </summary>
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

        /// <summary>
        /// An alias matches only when it is a real alias, lives in the same file as start (compared
        /// by file name), has the requested name and has a target with a non-empty name range.
        /// </summary>
        private bool IsMatchingAlias(INamespaceReference alias, IElement start, string name, bool isCaseSensitive)
        {
            if(alias == null || !alias.IsAlias || alias.NameExpression == null || string.IsNullOrEmpty(name))
            {
                return false;
            }
            if(alias.FirstFile == null || start.FirstFile == null || alias.FirstFile.Name != start.FirstFile.Name)
            {
                return false;
            }
            if(!LiteModelUtils.NamesMatch(alias.NameExpression.Name, name, isCaseSensitive))
            {
                return false;
            }
            IExpression aliasExpression = alias.Expression;

            if(aliasExpression == null || aliasExpression.FirstNameRange.IsEmpty)
                return false;

            return true;
        }

        /// <summary>
        /// Looks the name up by location in the file, honouring the file's case rules.
        /// </summary>
        private IElement FindElementByFullName(ISourceFile fileNode, string fullName)
        {
            if(fileNode == null)
                return null;
            return LiteModelUtils.FindTypeOrNamespaceByLocation(fileNode, fullName, IsLanguageCaseSensitive(fileNode));
        }

        /// <summary>
        /// Returns the match from the first assembly, in the manager's order, that contains it.
        /// </summary>
        private IElement FindElementByFullNameInAllAssemblies(string fullName, bool isCaseSensitive)
        {
            AssemblyReferenceCollection assemblies = GetAllAssemblies();
            if(assemblies == null || assemblies.Count == 0)
                return null;

            IElement result = null;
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

        /// <summary>
        /// Tries each assembly path listed for the file in turn; the first match wins.
        /// </summary>
        private IElement FindElementByFullNameInsideUsedAssemblies(IProjectElement project, ISourceFile file, string fullName)
        {
            if(file == null || fullName == null)
                return null;

            IElement result = null;

            SortedList assemblies = file.AssemblyList;
            foreach(string assemblyPath in assemblies.Values)
            {
                result = FindElementByFullNameInsideAssembly(project, assemblyPath, fullName);
                if(result != null)
                    return result;
            }

            return null;
        }

        /// <summary>
        /// Looks the name up in one assembly with the project's case rule.
        /// </summary>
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

        /// <summary>
        /// With a project, the cached project lookup is used. Without one, the first file is
        /// searched by location; if the element has no file, its assembly model and then every
        /// known assembly are searched.
        /// </summary>
        private IElement FindElementByFullName(IElement start, string fullName, bool isCaseSensitive, IProjectElement lProjectElement)
        {
            if(start == null)
                return null;

            IElement result = null;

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

        /// <summary>
        /// new() and class constraints give System.Object, a struct constraint gives
        /// System.ValueType, and any other constraint is treated as a named constraint whose type
        /// reference is resolved.
        /// </summary>
        private IElement ResolveConstraint(IElement start, ITypeParameterConstraint constraint)
        {
            if(start == null || constraint == null)
                return null;
            if(constraint is INewTypeParameterConstraint)
                return ResolveSystemObject(start);
            if(constraint is IClassTypeParameterConstraint)
                return ResolveSystemObject(start);
            if(constraint is IStructTypeParameterConstraint)
                return ResolveSystemValueType(start);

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

        /// <summary>
        /// Builds a lite type named after the type parameter. A class constraint gives a class and
        /// a struct constraint gives a struct; the first named constraint becomes the primary
        /// ancestor and later ones secondary ancestors. For where T : struct, IComparable the
        /// result is a struct whose primary ancestor is IComparable. It is marked IsTypeParameter
        /// and parented like the parameter so lookups from it run in the generic scope.
        /// </summary>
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
                            // A named constraint creates a class when no class or struct
                            // constraint came before it.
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

        /// <summary>
        /// Using-declaration lookups apply only to languages that support root members;
        /// UsingDeclarationResolver searches the using declarations at start's level.
        /// </summary>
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

        /// <summary>
        /// Runs the using-declaration resolver at each ancestor of start, innermost first, and
        /// returns the first hit.
        /// </summary>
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

        /// <summary>
        /// Runs the using-declaration resolver at file level only.
        /// </summary>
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
        /// The scope chain for a type or namespace name; the first non-null result wins, so the
        /// order decides shadowing. XAML and ASPX mappings come first, then using declarations,
        /// type parameters, the current type, outer types, parent-level usings, the current
        /// namespace, parent namespaces, parent-level using namespaces, project assemblies,
        /// file-level usings, the default namespace, imports, project-level imports, included
        /// files, and the name qualified by the enclosing namespace. A type parameter T therefore
        /// hides a type T declared in the namespace.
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

        /// <summary>
        /// Uses the project-level imports that exist as namespaces in the project, without
        /// duplicates, and searches them with namespace skipping decided by CheckSkipNamespaces and
        /// with the types-first option off.
        /// </summary>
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

        /// <summary>
        /// A built-in type keyword is turned into the project's full type name and looked up by
        /// full name only; no other scope is tried for it. Other names try aliases, then the scope
        /// chain of FindTypeOrNamespace, then the raw name as a full name.
        /// </summary>
        private IElement FindAliasOrTypeOrNamespace(IElement start, string name)
        {
            IElement declaration = null;

            IProjectElement project = GetProject(start);
            if(project != null && project.IsBuiltInType(start, name))
            {
                name = project.GetFullTypeName(start, name);
                declaration = FindElementByFullName(start, name);
                if(declaration != null)
                    return declaration;

                return null;
            }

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

        /// <summary>
        /// Member search whose result excludes constructors.
        /// </summary>
        private IElementCollection FindAllMembersExceptConstructors(IElement start, IExpression expr, string name)
        {
            IElementCollection allMembers = FindAllMembers(start, expr, name);
            InversionFilter constructorsNotFilter = new InversionFilter(new ConstructorFilter());

            return ElementCollector.CollectElements(allMembers, constructorsNotFilter);
        }

        /// <summary>
        /// Tries each imported name that denotes a type and returns the members of the first
        /// imported type that has a match; an empty collection when no import applies.
        /// </summary>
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
            StringCollection importedNamespaces = GetFileImportedNamespaces(project, file);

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

        /// <summary>
        /// Searches module members of imported namespaces, last import first; imports that name
        /// something other than a namespace are ignored.
        /// </summary>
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
            for(int i = importedNamespaces.Count - 1; i >= 0; i--)
            {
                string fullName = importedNamespaces[i];
                IElement element = FindElementByFullName(project, fullName, isCaseSensitive);
                if(element != null)
                {
                    IElementCollection allMembers = null;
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

        /// <summary>
        /// True when the expression is, or lies inside, the name qualifier of its enclosing member.
        /// </summary>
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
            return (expr == nameQualifier || expr.IsParentedBy(nameQualifier));
        }

        /// <summary>
        /// Member search from start: members of the current type, then inherited members, then
        /// statics, consts and modules of outer types. The first non-empty result wins.
        /// </summary>
        private IElementCollection FindAllMembers(IElement start, IExpression expr, string name, bool isNamespace, bool filterByArguments)
        {
            if(start == null || name == null || name == string.Empty)
            {
                return null;
            }

            IElementCollection resultMembers = new IElementCollection();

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

        /// <summary>
        /// Finds the name in included files and activates a generic result with the expression's
        /// type arguments.
        /// </summary>
        private IElement FindInsideIncludedFiles(IElement start, IExpression expr, string name)
        {
            IElement result = FindInsideIncludedFiles(start, name);
            if(result != null)
                return GenericElementActivator.ActivateGenericElementIfNeeded(this, result, expr);
            return null;
        }

        /// <summary>
        /// For C++ an element without a project falls back to the active project of the source
        /// model service. Without a file, an empty file name is passed to the include search.
        /// </summary>
        private IElement FindInsideIncludedFiles(IElement start, string name)
        {
            if(start == null || name == null || name == string.Empty)
            {
                return null;
            }
            IProjectElement project = GetProject(start);
            if(project == null && ParserServices.LanguageService.IsCPlusPlus)
            {
                project = ParserServices.SourceModelService.ActiveProject;
            }
            if(project == null)
            {
                return null;
            }

            if(start.Files == null || start.Files.Count == 0)
            {
                return project.FindElementInsideIncludes(string.Empty, name);
            }
            ISourceFile file = start.Files[0];

            return project.FindElementInsideIncludes(file.Name, name);
        }

        /// <summary>
        /// True when the member's name is qualified in its language; such explicitly qualified
        /// indexers are skipped by FindIndexer.
        /// </summary>
        private bool IsInterfaceMember(IMemberElement member)
        {
            if(member == null)
                return false;
            string name = member.Name;
            if(name == null || name.Length == 0)
                return false;

            string languageId = LanguageService.GetLanguageID(member);
            return LanguageService.IsQualifiedName(name, languageId);
        }

        /// <summary>
        /// Indexer lookup in one type: its properties are filtered by the arguments with overload
        /// resolution, and FindIndexer picks the first suitable indexed property.
        /// </summary>
        private IElement FindIndexerInCurrentType(ITypeElement type, IExpressionCollection arguments)
        {
            if(type == null || arguments == null)
                return null;

            ICollection members = LiteModelUtils.GetMembers(type);
            IElementCollection coll = new IElementCollection();
            coll.AddRange(members);

            members = FilterIndexers(coll, arguments, true, false);

            return FindIndexer(members, arguments);
        }

        /// <summary>
        /// Keeps properties only and, when asked, those whose parameters accept the arguments;
        /// skipOverloadResolution is passed to the parameter filter.
        /// </summary>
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
        /// Returns the first indexed property that is not explicitly qualified and whose parameter
        /// count and directions fit the arguments.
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

        /// <summary>
        /// Walks the ancestor chain given by ResolveTypeAncestor, one ancestor per step, and
        /// returns the first indexer found; the chain ends after System.Object, whose ancestor is
        /// null.
        /// </summary>
        private IElement FindIndexerInHierarchy(IElement type, IExpressionCollection arguments)
        {
            if(type == null || arguments == null)
            {
                return null;
            }

            IElement result = null;

            ITypeElement parent = GetParentOrCurrentType(type);
            for(ITypeElement t = ResolveTypeAncestor(parent) as ITypeElement; t != null; t = ResolveTypeAncestor(t) as ITypeElement)
            {
                result = FindIndexerInCurrentType(t, arguments);
                if(result != null)
                    return result;
            }

            return null;
        }

        /// <summary>
        /// A type reference names a type parameter or an alias, type or namespace; the result holds
        /// at most one element.
        /// </summary>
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
        /// For a field in an ASPX page that carries a node link, searches the master page named by
        /// the page directive's MasterPageFile attribute. The path is made absolute through the
        /// project and the name is looked up in that file's snapshot.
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
        /// Decides whether members may be searched for an expression in markup. Code outside tags,
        /// non-ASPX variables, run-at-server variables and attributes of elements with a runat
        /// attribute allow it; attributes and variables of plain client-side tags do not.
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

        /// <summary>
        /// Members of the enclosing type are not searched from inside that type's own base list: in
        /// class C : B, the name B must not resolve to a member of C.
        /// </summary>
        private bool CanSearchMembers(IExpression expr)
        {
            if(expr == null)
                return false;
            if(!CheckMemberSearchInTags(expr))
                return false;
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

        /// <summary>
        /// True when the expression is the type reference or lies inside it.
        /// </summary>
        private bool IsBaseTypeReference(ITypeReferenceExpression typeRef, IExpression expr)
        {
            if(typeRef == null)
                return false;
            if(expr == typeRef || expr.IsParentedBy(typeRef))
                return true;
            return false;
        }

        /// <summary>
        /// Activation needs an expression and a non-empty collection; otherwise the input is
        /// returned unchanged.
        /// </summary>
        private IElementCollection ActivateGenericElements(IElementCollection elements, IExpression expr)
        {
            if(elements == null || elements.Count == 0 || expr == null)
                return elements;
            return GenericElementActivator.ActivateGenericElements(this, elements, expr);
        }

		/// <summary>
		/// The general scope search for a simple name, in this order: aliases, types and namespaces
		/// at file or using level; this and base; locals; using declarations; type parameters;
		/// master pages; members of the enclosing types; namespace members; parent-level usings;
		/// file members; aliases, types and namespaces; included files; file-level usings; module
		/// and imported members. The first step that finds something returns, so earlier steps
		/// shadow later ones.
		/// </summary>
		private IElementCollection SearchForDeclarations(IElement start, IExpression expr, string name, bool isNamespace, bool filterByParameters) {
			if (start == null || name == null || name == String.Empty)
				return null;
			IElementCollection Declarations = new IElementCollection();
			IElement Declaration = null;
			// Names directly under a file or a using can only denote aliases, types or namespaces.
			if (start.Parent is ISourceFile || start.Parent is INamespaceReference) {
				Declaration = FindAliasOrTypeOrNamespace(start, name);
				if (Declaration != null) {
					Declaration = GenericElementActivator.ActivateGenericElementIfNeeded(this, Declaration, expr);
					Declarations.Add(Declaration);
					return Declarations;
				}
			}
			if (expr is IBaseReferenceExpression || expr is IThisReferenceExpression) {
				Declaration = FindThisClass(start, name);
				if (Declaration != null) {
					Declaration = GenericElementActivator.ActivateGenericElementIfNeeded(this, Declaration, expr);
					Declarations.Add(Declaration);
					return Declarations;
				}
				Declaration = FindBaseClass(start, name);
				if (Declaration != null) {
					Declaration = GenericElementActivator.ActivateGenericElementIfNeeded(this, Declaration, expr);
					Declarations.Add(Declaration);
					return Declarations;
				}
			}
			// A local found this way must not be the element being looked up.
			Declaration = FindLocalVariable(start, name);
			if (Declaration != null && Declaration != start) {
				IVariableDeclarationStatement LocalVariableDeclaration = Declaration as IVariableDeclarationStatement;
				// When the local is an implicitly declared variable, a member with the same name
				// is preferred if one exists.
				if (LocalVariableDeclaration != null && LocalVariableDeclaration.IsImplicit) {
					IElementCollection Members = FindAllMembers(start, expr, name, true);
					if (Members != null && Members.Count > 0)
						return Members;
				}
				GenericElementActivator.ActivateGenericElementIfNeeded(Declaration, expr);
				Declarations.Add(Declaration);
				return Declarations;
			}
			Declaration = FindInUsingDeclaration(start, expr, name);
			if (Declaration != null) {
				Declaration = GenericElementActivator.ActivateGenericElementIfNeeded(this, Declaration, expr);
				Declarations.Add(Declaration);
				return Declarations;
			}
			Declaration = FindTypeParameter(start, name);
			if (Declaration != null) {
				Declaration = GenericElementActivator.ActivateGenericElementIfNeeded(this, Declaration, expr);
				Declarations.Add(Declaration);
				return Declarations;
			}
			Declaration = FindMasterDeclaration(expr, name);
			if (Declaration != null) {
				Declaration = GenericElementActivator.ActivateGenericElementIfNeeded(this, Declaration, expr);
				Declarations.Add(Declaration);
				return Declarations;
			}
			IElementCollection MemberDeclarations = null;
			// Members of enclosing types are searched early unless the expression is in client
			// markup or in its own type's base list.
			bool searchMembersAtTheBeggining = CanSearchMembers(expr);
			if (searchMembersAtTheBeggining) {
				ITypeElement type = expr as ITypeElement;
				if (type == null) {
					type = GetParentType(start);
				}
				MemberDeclarations = FindAllMembers(type, expr, name, isNamespace, filterByParameters);
				if (MemberDeclarations != null && MemberDeclarations.Count > 0) {
					IElement Member = MemberDeclarations[0];
					// A type reference cannot name a field or method, so member results are
					// accepted for it only if the first one is a type or namespace.
					if (expr is ITypeReferenceExpression) {
						if (ElementFilters.IsTypeOrNamespace(Member)) {
							return MemberDeclarations;
						}
					}
					else
						return MemberDeclarations;
				}
			}
			// isNamespace restricts the search to namespaces, so namespace-level globals and file
			// members are skipped.
			if (!isNamespace) {
				MemberDeclarations = FindMembersInTheCurrentNamespace(start, name);
				if (MemberDeclarations != null && MemberDeclarations.Count > 0)
					return ActivateGenericElements(MemberDeclarations, expr);
				MemberDeclarations = FindMembersInParentNamespaces(start, name);
				if (MemberDeclarations != null && MemberDeclarations.Count > 0)
					return ActivateGenericElements(MemberDeclarations, expr);
				Declaration = FindInParentLevelUsingDeclaration(start, start as IExpression, name);
				if (Declaration != null) {
					Declaration = GenericElementActivator.ActivateGenericElementIfNeeded(this, Declaration, expr);
					Declarations.Add(Declaration);
					return Declarations;
				}
				MemberDeclarations = FindMembersInTheDefaultNamespace(start, name);
				if (MemberDeclarations != null && MemberDeclarations.Count > 0)
					return ActivateGenericElements(MemberDeclarations, expr);
			}
			Declaration = FindAliasOrTypeOrNamespace(start, name);
			if (Declaration != null) {
				Declaration = GenericElementActivator.ActivateGenericElementIfNeeded(this, Declaration, expr);
				Declarations.Add(Declaration);
				return Declarations;
			}
			Declaration = FindInsideIncludedFiles(start, expr, name);
			if (Declaration != null) {
				Declaration = GenericElementActivator.ActivateGenericElementIfNeeded(this, Declaration, expr);
				Declarations.Add(Declaration);
				return Declarations;
			}
			Declaration = FindInFileLevelUsingDeclaration(start, expr, name);
			if (Declaration != null) {
				Declaration = GenericElementActivator.ActivateGenericElementIfNeeded(this, Declaration, expr);
				Declarations.Add(Declaration);
				return Declarations;
			}
			// Module members and imported members are skipped inside a member's name qualifier,
			// which can only name a type.
			bool insideNameQualifier = IsInsideNameQualifier(expr);
			if (!isNamespace && !insideNameQualifier) {
				Declarations = FindModuleMembersInParentNamespaces(start, name);
				if (Declarations != null && Declarations.Count > 0)
					return GenericElementActivator.ActivateGenericElements(this, Declarations, expr);
				Declarations = FindMembersInImportedTypes(start, expr, name);
				if (Declarations != null && Declarations.Count > 0)
					return Declarations;
				Declarations = FindModuleMembersInReferencedNamespaces(start, name);
				if (Declarations != null && Declarations.Count > 0)
					return GenericElementActivator.ActivateGenericElements(this, Declarations, expr);
			}
			// Fallback for names used in query clauses: the query's translation holds a
			// counterpart with the same name range. That counterpart is resolved instead, unless
			// it is the very expression under the same parent, which would repeat this search.
			if (Declarations == null || Declarations.Count == 0) {
				if (expr == null) return Declarations;
				IQueryExpression parentQuery = expr.GetParent(LanguageElementType.QueryExpression) as IQueryExpression;
				if (parentQuery == null) return Declarations;
				IExpression translation = parentQuery.Translation;
				if (translation == null) return Declarations;
				if (expr.IsParentedBy(translation)) return Declarations;
				IExpression translationExpression = FindChildByNameRange(translation, expr.FirstNameRange) as IExpression;
				if (translationExpression == null || (translationExpression == expr && translationExpression.Parent == expr.Parent)) return Declarations;
				return FindDeclarationForExpression(translationExpression);
			}
			return Declarations;
		}
		private IElementCollection FindDeclarations(IElement start, IExpression expr, string name) {
			return FindDeclarations(start, expr, name, false, true);
		}
		private IElementCollection FindDeclarations(IElement start, IExpression expr, bool filterByArguments, string name) {
			return FindDeclarations(start, expr, name, false, filterByArguments);
		}
		private IElementCollection FindDeclarations(IElement start, IExpression expr, string name, bool isNamespace) {
			return FindDeclarations(start, expr, name, isNamespace, true);
		}
		/// <summary>
		/// Locked so the declaration cache and active project stay consistent. With an expression
		/// the results depend on it, so they are not cached; without one they are cached by scope
		/// and name, with case ignored for case-insensitive projects.
		/// </summary>
		private IElementCollection FindDeclarations(IElement start, IExpression expr, string name, bool isNamespace, bool filterByArgumens) {
			lock(this) {
			if (expr != null)
				return SearchForDeclarations(start, expr, name, isNamespace, filterByArgumens);
			if (_DeclarationsCache != null) {
				IProjectElement activeProject = GetProject(start);
				bool caseInsensitiveLanguage = activeProject != null && !activeProject.IsCaseSensitive(start);
				IElementCollection cachedDeclarations;
				if (_DeclarationsCache.GetDeclarations(start, name, caseInsensitiveLanguage, out cachedDeclarations))
					return cachedDeclarations;
				cachedDeclarations = SearchForDeclarations(start, expr, name, isNamespace, filterByArgumens);
				_DeclarationsCache.PutDeclarations(start, name, cachedDeclarations);
				return cachedDeclarations;
			}
			else {
				return SearchForDeclarations(start, expr, name, isNamespace, filterByArgumens);
			}
			}
		}
		/// <summary>
		/// Unwraps type references: one with an element type resolves through its element type, a
		/// nullable one becomes the activated Nullable&lt;T&gt;, anything else is returned as
		/// given.
		/// </summary>
		IElement ResolveTypeReferenceElementType(IElement type) {
			if (type == null)
				return null;
			ITypeReferenceExpression reference = type as ITypeReferenceExpression;
			if (reference == null)
				return type;
			if (reference.HasElementType) {
				ITypeReferenceExpression elementType = reference.GetElementType();
				return ResolveElementType(elementType);
			}
			if (reference.IsNullable) {
				return ResolveNullable(reference);
			}
			return type;
		}
		/// <summary>
		/// Basic only: the name New (any case) is a constructor reference unless the expression's
		/// own name is the escaped form "[New]", which is an ordinary identifier.
		/// </summary>
		bool IsConstructorReference(IExpression expression, string name) {
			if (name == null || name.Length == 0) return false;
			ILanguageService language = ParserServices.LanguageService;
			if (!language.IsBasic) return false;
			string bracketedName = GetKeywordIdName(name);
			string expressionName = GetExpressionName(expression);
			if(String.Compare(expressionName, bracketedName, true) == 0) return false;
			return String.Compare(name, "new", true) == 0;
		}
		string GetExpressionName(IExpression expression) {
			if (expression == null || String.IsNullOrEmpty(expression.Name)) return String.Empty;
			return expression.Name;
		}
		string GetKeywordIdName(string name) {
			return String.Format("[{0}]", name);
		}
		/// <summary>
		/// Starts at the type's bases, not the type itself, and returns the first parameterless
		/// instance constructor found depth-first.
		/// </summary>
		IElement GetDefaultConstructor(IElement type) {
			if (type == null) return null;
			ITypeElement typeElement = GetElementType(type);
			if (typeElement == null) return null;
			Hashtable checkedTypes = new Hashtable();
			return GetBaseDefaultConstructor(checkedTypes, typeElement);
		}
		/// <summary>
		/// checkedTypes records every visited type so recursive or repeated bases are searched
		/// once.
		/// </summary>
		IElement GetBaseDefaultConstructor(Hashtable checkedTypes, ITypeElement type) {
			if (type == null) return null;
			if (checkedTypes.Contains(type)) return null;
			checkedTypes.Add(type, type);
			ITypeElement[] baseTypes = ResolveBaseTypes(type);
			if (baseTypes == null) return null;
			foreach (ITypeElement baseType in baseTypes) {
				IElementCollection constructors = GetConstructorsFromType(baseType);
				IElement defaultConstructor = GetDefaultConstructor(constructors);
				if (defaultConstructor != null) return defaultConstructor;
				defaultConstructor = GetBaseDefaultConstructor(checkedTypes, baseType);
				if (defaultConstructor != null) return defaultConstructor;
			}
			return null;
		}
		/// <summary>
		/// A constructor with no parameter list or an empty one.
		/// </summary>
		bool IsDefaultConstructor(IElement element) {
			if (element == null) return false;
			if (!ElementFilters.IsConstructor(element)) return false;
			IWithParameters withParameters = element as IWithParameters;
			return withParameters != null && (withParameters.Parameters == null || withParameters.Parameters.Count == 0);
		}
		IElement GetDefaultConstructor(IElementCollection constructors) {
			if (constructors == null) return null;
			foreach (IElement constructor in constructors) {
				if (IsDefaultConstructor(constructor))
					return constructor;
			}
			return null;
		}
		IElementCollection FindDeclarationsInContext(IElement context, IExpression expr, string name) {
			return FindDeclarationsInContext(context, expr, name, true);
		}
		/// <summary>
		/// Looks up name as a member of context. For a namespace: nested types and namespaces, then
		/// the full name, then module members and namespace globals. For other contexts: the
		/// context is resolved to its type and unwrapped from arrays and nullables; Basic New
		/// yields constructors; then the type's members, inherited members, System.Object members
		/// for interfaces and My.Forms properties.
		/// </summary>
		IElementCollection FindDeclarationsInContext(IElement context, IExpression expr, string name, bool filterByArguments) {
			IElementCollection Declarations = new IElementCollection();
			if (context == null) return Declarations;
			CompleteElementIfNeeded(context);
			if (context is INamespaceElement) {
				INamespaceElement Namespace = (INamespaceElement) context;
				bool languageIsCaseSensitive = IsLanguageCaseSensitive(expr);
				IElement LocalDeclaration = LiteModelUtils.FindTypeOrNamespace(Namespace, name, false, languageIsCaseSensitive);
				if (LocalDeclaration != null) {
					CompleteElementIfNeeded(LocalDeclaration);
					LocalDeclaration = GenericElementActivator.ActivateGenericElementIfNeeded(this, LocalDeclaration, expr);
					Declarations.Add(LocalDeclaration);
					return Declarations;
				}
				// With an expression the expression's project is used for the full-name lookup
				// rather than the context's.
				if (expr != null)
					LocalDeclaration = FindElementByFullName(context, GetFullName(context.FullName, name), IsLanguageCaseSensitive(expr), expr.Project);
				else
					LocalDeclaration = FindElementByFullName(context, GetFullName(context.FullName, name), IsLanguageCaseSensitive(expr));
				if (LocalDeclaration != null) {
					Declarations.Add(LocalDeclaration);
					return Declarations;
				}
				IElementCollection MathchingMembers = FindModuleMembers(context, name, languageIsCaseSensitive);
				if(MathchingMembers != null)
				{
					Declarations.AddRange(MathchingMembers);
					return Declarations;
				}

				Declarations = FindNamespaceGlobals(Namespace.Children, name);
				if (Declarations != null) {
					CompleteElementsIfNeeded((IElement[])Declarations.ToArray(typeof(IElement)));
				}
				return Declarations;
			}
			IElement ContextSourceType = ResolveElementType(context);
			if (ContextSourceType == null) {
				return Declarations;
			}
			ContextSourceType = ResolveTypeReferenceElementType(ContextSourceType);
			if (expr is IReferenceExpression && IsConstructorReference(expr, name)) {
				IExpressionCollection arguments = null;
				IMethodReferenceExpression methodReference = expr as IMethodReferenceExpression;
				if (methodReference != null)
					arguments = GetArguments(methodReference);
				IElementCollection constructors = GetConstructorsFromType(ContextSourceType);
				// With no arguments and no declared constructors, a parameterless constructor
				// inherited from a base type is used.
				if (arguments == null || arguments.Count == 0) {
					if (constructors == null || constructors.Count == 0) {
						IElement defaultConstructor = GetDefaultConstructor(ContextSourceType);
						if (defaultConstructor != null)
							return new IElementCollection(){defaultConstructor};
					}
				}
				return FilterMembers(constructors, arguments);
			}
			IElementCollection CurrentTypeMembers = FindMembersInTheCurrentType(ContextSourceType, expr, name, filterByArguments);
			if (CurrentTypeMembers != null && CurrentTypeMembers.Count > 0)
				return CurrentTypeMembers;
			IElementCollection HierarchyMembers = FindMembersInHierarchy(ContextSourceType, expr, name, filterByArguments);
			if (HierarchyMembers != null && HierarchyMembers.Count > 0)
				return HierarchyMembers;
			// we need to search declarations in System.Object in the case of interface.
			// For example, see GetHashCode method
			if (ContextSourceType is IInterfaceElement) {
				ITypeElement systemObjectStruct = ResolveSystemObject(expr);
				Declarations = FindMembersInTheCurrentType(systemObjectStruct, expr, name, filterByArguments);
				if (Declarations != null && Declarations.Count > 0)
					return Declarations;
			}
			if (Declarations == null || Declarations.Count == 0) {
				Declarations = MyFormsResolver.ResolveMyFormsProperty(this, ContextSourceType, name);
				if (Declarations != null && Declarations.Count > 0)
					return Declarations;
			}
			if (Declarations != null) {
				CompleteElementsIfNeeded((IElement[])Declarations.ToArray(typeof(IElement)));
			}
			return Declarations;
		}
		IElementCollection FindDeclarationsInContext(IElementCollection contexts, IExpression expr, string name) {
			return FindDeclarationsInContext(contexts, expr, name, true);
		}
		/// <summary>
		/// Merges results from every context instead of stopping at the first context that matches.
		/// </summary>
		IElementCollection FindDeclarationsInContext(IElementCollection contexts, IExpression expr, string name, bool filterByArguments) {
			IElementCollection resolved = new IElementCollection();
			if (name == String.Empty || contexts == null || contexts.Count == 0)
				return resolved;
			for (int i = 0; i < contexts.Count; i++) {
				IElementCollection declarations  = FindDeclarationsInContext(contexts[i], expr, name, filterByArguments);
				if(declarations != null)
					resolved.AddRange(declarations);
			}
			return resolved;
		}
		/// <summary>
		/// True when the expression's parent is a namespace reference, as in a using alias.
		/// </summary>
		bool IsAliasImport(IExpression expression) {
			if (expression == null) return false;
			IElement parent = expression.Parent;
			if (parent == null) return false;
			return parent.ElementType == LanguageElementType.NamespaceReference || parent is INamespaceReference;
		}
		/// <summary>
		/// An array type reference has the members of System.Array.
		/// </summary>
		IElement ResolveSystemArrayType(IExpression expression) {
			if (!(expression is ITypeReferenceExpression)) return null;
			ITypeReferenceExpression reference = (ITypeReferenceExpression)expression;
			if (!reference.IsArrayType) return null;
			return ResolveSystemArray(reference);
		}
		/// <summary>
		/// Builds a lite array type of the given element type with the reference's rank.
		/// </summary>
		IElement ResolveArrayTypeElement(ITypeElement source, IExpression expression) {
			if (source == null) return null;
			if (!(expression is ITypeReferenceExpression)) return null;
			ITypeReferenceExpression reference = (ITypeReferenceExpression)expression;
			if (!reference.IsArrayType) return null;
			return LiteModelUtils.CreateArrayType(source, reference.Rank);
		}
		/// <summary>
		/// True for type references that are neither plain references nor arrays, such as pointers.
		/// </summary>
		bool IsComplexPointer(IElement element) {
			if (element == null || !(element is ITypeReferenceExpression)) return false;
			ITypeReferenceExpression reference = (ITypeReferenceExpression)element;
			return reference.TypeReferenceType != TypeReferenceType.Reference && reference.TypeReferenceType != TypeReferenceType.Array;
		}
		bool IsArray(IElement element) {
			if (element == null || !(element is ITypeReferenceExpression)) return false;
			ITypeReferenceExpression reference = (ITypeReferenceExpression)element;
			return reference.TypeReferenceType == TypeReferenceType.Array;
		}
		bool IsNullable(IElement element) {
			if (element == null || !(element is ITypeReferenceExpression)) return false;
			ITypeReferenceExpression reference = (ITypeReferenceExpression)element;
			return reference.IsNullable;
		}
		IElement ResolveSource(IExpression source) {
			if (source == null) return null;
			return ResolveExpression(source);
		}
		/// <summary>
		/// global::X.Y resolves by full name; alias::X looks X up in the assembly bound to the
		/// extern alias alias. Both activate generic results.
		/// </summary>
		IElementCollection FindExpressionDeclarationInAlias(IQualifiedAliasExpression alias, IExpression expression) {
			if (alias == null || expression == null) return null;
			IElement Declaration = null;
			IElementCollection DeclarationCollection = null;
			string signature = LiteModelUtils.GetSignaturePart(expression);
			if (alias.IsGlobal) {
				Declaration = FindElementByFullName(expression, signature);
				if (Declaration == null) return null;
				Declaration = GenericElementActivator.ActivateGenericElementIfNeeded(this, Declaration, expression);
				DeclarationCollection = new IElementCollection();
				DeclarationCollection.Add(Declaration);
				return DeclarationCollection;
			}
			ExternAliasDeclaration Alias = FindAlias(expression, alias.Name) as ExternAliasDeclaration;
			if (Alias == null) return null;
			AssemblyReference assemblyRef = Alias.Reference;
			if (assemblyRef == null) return null;
			bool languageIsCaseSensitive = IsLanguageCaseSensitive(expression);
			Declaration = assemblyRef.FindElementByFullName(signature, true, languageIsCaseSensitive);
			if (Declaration != null) {
				Declaration = GenericElementActivator.ActivateGenericElementIfNeeded(this, Declaration, expression);
				DeclarationCollection = new IElementCollection();
				DeclarationCollection.Add(Declaration);
				return DeclarationCollection;
			}
			return null;
		}
		/// <summary>
		/// Resolves a qualified expression a.b by resolving a and looking up b in its type. The
		/// active project is switched to the expression's project for the call, so lookups from
		/// project-less elements use it, and is restored in finally. Locked because _ActiveProject
		/// is shared.
		/// </summary>
		IElementCollection FindQualifiedExpressionDeclaration(IExpression expression, out IElement sourceType, bool filterByArguments) {
			lock(this) {
			sourceType = null;
			IElementCollection Results = new IElementCollection();
			if (expression == null) return Results;

			WeakReference savedActiveProject = _ActiveProject;
			IProjectElement project = expression.Project;
			if (project != null) _ActiveProject = new WeakReference(project);
			try {
				if (expression is IWithSource) {
					IExpression sourceExpression = ((IWithSource)expression).Source;
					// An expression without a source is unqualified and goes through the general
					// declaration search.
					if (sourceExpression == null) {
						return FindDeclaration(expression, filterByArguments);
					}
					IQualifiedAliasExpression alias = sourceExpression as IQualifiedAliasExpression;
					if (alias != null) {
						IElementCollection DeclarationCollection = FindExpressionDeclarationInAlias(alias, expression);
						if (DeclarationCollection != null && DeclarationCollection.Count > 0) {
							return DeclarationCollection;
						}
					}
					// A name qualifier, when present, replaces Source as the part to resolve
					// first.
					IReferenceExpression expressionAsReferenceExpression = expression as IReferenceExpression;
					if (expressionAsReferenceExpression != null && expressionAsReferenceExpression.NameQualifier != null) {
						sourceExpression = expressionAsReferenceExpression.NameQualifier;
					}
					IReferenceExpression referenceExpression = sourceExpression as IReferenceExpression;
					if (SourceModelUtils.IsGlobalReferenceExpression(referenceExpression)) {
						string signature = LiteModelUtils.GetSignaturePart(expression);
						IElement declaration = FindElementByFullName(expression, signature);
						IElementCollection declarationCollection = new IElementCollection();
						if (declaration == null) return declarationCollection;;
						declarationCollection.Add(declaration);
						return declarationCollection;
					}
					// A reference flagged as a multiplication operator is searched as an
					// unqualified name built from its signature.
					if (expressionAsReferenceExpression.IsMulOperator) {
						string signature = LiteModelUtils.GetSignaturePart(expression);
						return FindDeclarations(expression, expression, signature);
					}
					IElement source = ResolveSource(sourceExpression);
					if (source == null) return Results;
					sourceType = source;
					IElement resolvedPointerType = null;
					// A pointer source exposes the members of its element type, so that type
					// becomes the context.
					if(IsComplexPointer(source)) {
						ITypeReferenceExpression type = ((ITypeReferenceExpression)source).GetElementType();
						if(type != null)
							resolvedPointerType = ResolveType(type);
					}
					if (resolvedPointerType != null)
						Results.Add(resolvedPointerType);
					else if (source is IArrayTypeElement) {
						IElement arrayType = ResolveSystemArray(expression);
						if(arrayType != null)
							Results.Add(arrayType);
					}
					else {
						IElement arrayType = ResolveSystemArrayType(source as IExpression);
						if(arrayType != null)
							Results.Add(arrayType);
						else if(source != null) {
							// When the qualified expression itself is an array type reference,
							// System.Array is returned directly.
							arrayType = ResolveSystemArrayType(expression);
							if(arrayType != null) {
								Results.Add(arrayType);
								return Results;
							}
							Results.Add(source);
						}
					}
					if (Results.Count == 0)
						return Results;
					string name = GetSimpleName(expression);
					IElementCollection DeclarationsWithActiveArguments = FindDeclarationsInContext(Results, expression, name, filterByArguments);
					if (DeclarationsWithActiveArguments != null && DeclarationsWithActiveArguments.Count > 0)
						return DeclarationsWithActiveArguments;
					// Last try: for namespace contexts, the full name namespace.name is looked up
					// directly.
					return FindDeclarationsInContextByFullName(Results, expression, name);
				}
			}
			finally {
				_ActiveProject = savedActiveProject;
			}
			return Results;
			}
		}
		/// <summary>
		/// Full-name lookup of name inside each namespace context; non-namespace contexts are
		/// skipped.
		/// </summary>
		IElementCollection FindDeclarationsInContextByFullName(IElementCollection contexts, IElement expression, string name) {
			IElementCollection resolved = new IElementCollection();
			if (expression == null || String.IsNullOrEmpty(name) || contexts == null || contexts.Count == 0)
				return resolved;

			foreach (IElement context in contexts) {
				INamespaceElement Namespace = context as INamespaceElement;
				if (Namespace != null) {
					IElement Declaration = FindElementByFullName(expression, GetFullName(Namespace.FullName, name));
					if (Declaration != null)
						resolved.Add(Declaration);
				}
			}
			return resolved;
		}
		IElementCollection FindDeclarationForQualifiedExpression(IExpression expression, out IElement sourceType) {
			return FindDeclarationForQualifiedExpression(expression, out sourceType, true);
		}
		/// <summary>
		/// When the qualified search fails, a reference whose segments are all plain names is
		/// looked up by its full signature and kept only if it is a type or namespace. A Basic
		/// event expression is then tried by event name and used only when exactly one event is
		/// found.
		/// </summary>
		IElementCollection FindDeclarationForQualifiedExpression(IExpression expression, out IElement sourceType,  bool filterByArguments) {
			IElementCollection Declarations = FindQualifiedExpressionDeclaration(expression, out sourceType, filterByArguments);
			if (Declarations != null && Declarations.Count > 0) return Declarations;
			Declarations = new IElementCollection();
			if (expression is IReferenceExpression && QualifiedExpressionHelper.HasCleanReferences(expression)) {
				IReferenceExpression reference = (IReferenceExpression)expression;
				string signature = reference.FullSignature;
				IElement declaration = FindElementByFullName(expression, signature);
				if (declaration != null && ElementFilters.IsTypeOrNamespace(declaration)) {
					Declarations.Add(declaration);
				}
			}
			if (Declarations.Count == 0 && LanguageService.IsBasicEventExpression(expression)) {
				IElementCollection events = FindDeclarations(expression, expression, LanguageService.GetBasicEventName(expression));
				if (events != null && events.Count == 1 && events[0] is IEventElement) {
					Declarations.AddRange(events);
				}
			}
			return Declarations;
		}
		/// <summary>
		/// The type's own indexers are tried before those of its ancestors.
		/// </summary>
		IElement FindIndexer(ITypeElement type, IExpressionCollection arguments) {
			if (type == null || arguments == null) return null;
			IElement indexerInCurrentType = FindIndexerInCurrentType(type, arguments);
			if (indexerInCurrentType != null) {
				return indexerInCurrentType;
			}
			IElement indexerInHierarchy = FindIndexerInHierarchy(type, arguments);
			if (indexerInHierarchy != null) {
				return indexerInHierarchy;
			}
			return null;
		}
		/// <summary>
		/// Compares resolved member types by reference, so only the same declaration object counts
		/// as a match.
		/// </summary>
		IElement FindMemberByReturnType(IElementCollection members, IElement type) {
			if (type == null) return null;
			for (int i = members.Count, j = 0; j < i; j++) {
				IElement memberType = ResolveElementTypeInternal(members[j]);
				if (memberType == type) return members[j];
			}
			return null;
		}
		/// <summary>
		/// The cached lite root elements of the project's copy of the file; null when any link in
		/// the chain is missing.
		/// </summary>
		IEnumerable<IElement> GetFileRootLiteElements(ISourceFile file) {
			if (file == null) return null;
			IProjectElement project = file.Project;
			if (project == null) return null;
			file = project.FindDiskFile(file);
			if (file == null) return null;
			ProjectSourceModelCache projectCache = project.SourceModel;
			if (projectCache == null || projectCache.FileTables == null) return null;
			FileReferencesCache fileCache = projectCache.FileTables[file] as FileReferencesCache;
			if (fileCache == null) return null;
			return fileCache.LiteElements;
		}
		/// <summary>
		/// Without a project, prototypes are searched in the file's children; otherwise in the
		/// cached lite elements of the project's copy of the file.
		/// </summary>
		IMemberElement[] FindPrototypesInFile(ISourceFile file, IMemberElement member) {
			if (file == null || member == null) return null;
			IProjectElement project = file.Project;
			if (project == null)
				return FindPrototypes(file.Children, member);
			// Normalize FileNode to our cached version
			file = project.FindDiskFile(file);
			if (file == null) return null;

			ProjectSourceModelCache projectCache = project.SourceModel;
			if (projectCache == null || projectCache.FileTables == null) return null;
			FileReferencesCache fileCache = projectCache.FileTables[file] as FileReferencesCache;
			if (fileCache == null) return null;
			return FindPrototypes(fileCache.LiteElements, member);
		}

		void CollectPrototypeMembers(IElementCollection members, IElementCollection children, string signature)
		{
			CollectPrototypeMembersFromExterns(members, children, signature);
			CollectRootPrototypeMembers(members, children, signature);
		}

		/// <summary>
		/// Collects members named by signature from every extern declaration block among children.
		/// </summary>
		void CollectPrototypeMembersFromExterns(IElementCollection members, IElementCollection children, string signature)
		{
			ElementFilterBase filter = new ElementTypeFilter(LanguageElementType.ExternDeclaration);
			IElementCollection externs = filter.Apply(children);
			if (externs == null) return;
			for (int i = externs.Count, j = 0; j < i; j++)
			{
				IElement externElement = externs[j];
				IElementCollection matchingMembers = LiteModelUtils.FindElements(externElement.Children, signature);
				if (matchingMembers != null && matchingMembers.Count > 0)
					members.AddRange(matchingMembers);
			}
		}

		/// <summary>
		/// Collects members named by signature directly among children.
		/// </summary>
		void CollectRootPrototypeMembers(IElementCollection members, IElementCollection children, string signature)
		{
			IElementCollection matchingMembers = LiteModelUtils.FindElements(children, signature);
			if (matchingMembers != null && matchingMembers.Count > 0)
				members.AddRange(matchingMembers);
		}

		/// <summary>
		/// Collects candidates with the member's signature part from extern blocks and top level,
		/// keeps method prototypes and extern members, then keeps those whose signatures match the
		/// member. Returns null when none match by name.
		/// </summary>
		IMemberElement[] FindPrototypes(IElementCollection children, IMemberElement member) {
			if (children == null || children.Count == 0 || member == null) return null;
			string signature = LiteModelUtils.GetSignaturePart(member);
			IElementCollection matchingMembers = new IElementCollection();
			CollectPrototypeMembers(matchingMembers, children, signature);
			if (matchingMembers.Count == 0) return null;
			PredicateElementFilter filterCOREMethods = new PredicateElementFilter(
				delegate (IElement element) {
				bool methodPrototype = element.ElementType == LanguageElementType.MethodPrototype;
				return methodPrototype || ElementFilters.IsExternMember(element);
			});
			matchingMembers = filterCOREMethods.Apply(matchingMembers);
			IElementCollection members = FindMatchingMembers(matchingMembers, member);
			if (members == null) return null;
			return (IMemberElement[])members.ToArray(typeof(IMemberElement));
		}
		/// <summary>
		/// Searches prototypes among the children of the member's enclosing namespace.
		/// </summary>
		IMemberElement[] FindPrototypesInCurrentNamespace(IMemberElement member) {
			if (member == null) return null;
			INamespaceElement Namespace = GetParentNamespace(member);
			if (Namespace == null) return null;
			return FindPrototypes(Namespace.Children, member);
		}
		/// <summary>
		/// Climbs from the enclosing namespace outward and returns the first non-empty set of
		/// prototypes.
		/// </summary>
		IMemberElement[] FindPrototypesInParentNamespaces(IMemberElement member) {
			if (member == null) return null;
			INamespaceElement Namespace = GetParentNamespace(member);
			while (Namespace != null) {
				IMemberElement[] prototypes = FindPrototypes(Namespace.Children, member);
				if (prototypes != null && prototypes.Length > 0) return prototypes;
				Namespace = GetParentNamespace(Namespace);
			}
			return null;
		}
		/// <summary>
		/// Searches every project file the project selects by the member's name and merges their
		/// prototypes; without a project only the member's own file is searched.
		/// </summary>
		IMemberElement[] FindPrototypesInDefaultNamespace(IMemberElement member) {
			if (member == null) return null;
			IProjectElement project = GetProject(member);
			if (project == null) {
				return FindPrototypesInFile(member.FirstFile, member);
			}
			IElementCollection prototypes = new IElementCollection();
			FilteredSourceFile[] files = project.FilterDiskFiles(member.Name);
			if (files != null && files.Length > 0) {
				foreach (FilteredSourceFile eachFile in files) {
					ISourceFile file = eachFile.File;
					IMemberElement[] foundPrototypes = FindPrototypesInFile(file, member);
					if (foundPrototypes != null && foundPrototypes.Length > 0)
						prototypes.AddRange(foundPrototypes);
				}
			}
			return (IMemberElement[])prototypes.ToArray(typeof(IMemberElement));
		}

		/// <summary>
		/// When the declaring element is a const, volatile or const-volatile member, returns a
		/// clone of the resolved lite type carrying that flag; the original lite element is left
		/// unchanged. The clone keeps the original's parent.
		/// </summary>
		IElement AddFlagsIfNeeded(IElement liteElement, IElement languageElement) {
			LiteMemberElement liteMember = liteElement as LiteMemberElement;
			Member languageMember = languageElement as Member;
			if (liteMember == null || languageMember == null) return liteElement;
			LanguageElementType type = languageMember.ElementType;
			if (type != LanguageElementType.ConstVolatile && type != LanguageElementType.Const && type != LanguageElementType.Volatile)
				return liteElement;
			LiteMemberElement clonedMember = liteMember.Clone() as LiteMemberElement;
			if (clonedMember == null) return liteElement;
			switch (type) {
				case LanguageElementType.Const:
					clonedMember.IsConst = true;
					break;
				case LanguageElementType.Volatile:
					clonedMember.IsVolatile = true;
					break;
				case LanguageElementType.ConstVolatile:
					clonedMember.IsConstVolatile = true;
					break;
			}
			IElement parent = liteElement.Parent;
			if (parent != null)
				clonedMember.SetParent(parent);
			return clonedMember;
		}
		/// <summary>
		/// Finds the type declared for an element. An enum member's type is its enum. A type
		/// reference with an element type is returned itself; a generic reference is resolved
		/// directly. Otherwise the declared type is resolved from its resolve point, then by simple
		/// type name, then by inference for implicit elements, then through a typedef. Const and
		/// volatile flags are carried onto the result.
		/// </summary>
		IElement ResolveElementTypeDeclaration(IElement element) {
			if (element == null) return null;
			if (element is IEnumElement) return element.Parent;
			ITypeReferenceExpression Type = LiteModelUtils.GetElementType(element);
			if (Type != null && Type.HasElementType) return Type;
			IElement ResolvedElement = null;
			if (Type != null && Type.IsGeneric) {
				ResolvedElement = ResolveExpression(Type);
				ResolvedElement = AddFlagsIfNeeded(ResolvedElement, element);
				return ResolvedElement;
			}
			IElement resolvePoint = element;
			if (Type != null) {
				resolvePoint = GetResolvePoint(Type);
			}
			if (Type != null) {
				ResolvedElement = ResolveExpression(Type);
			}
			if (ResolvedElement != null) {
				ResolvedElement = AddFlagsIfNeeded(ResolvedElement, element);
				return ResolvedElement;
			}
			// for implicit properties (they are visible/parsed only in VB at the moment)
			if(Type == null && element is IPropertyElement && ParserServices.LanguageService.GetLanguageID(element) == "Basic") {
				return ResolveCoreType(element, "System.Object");
			}
			string typeName = LiteModelUtils.GetSimpleElementTypeName(element);
			ResolvedElement = ResolveType(resolvePoint, typeName);
			if (ResolvedElement != null) {
				ResolvedElement = AddFlagsIfNeeded(ResolvedElement, element);
				return ResolvedElement;
			}
			ResolvedElement = ResolveImplicitElementType(element);
			if (ResolvedElement != null) {
				ResolvedElement = AddFlagsIfNeeded(ResolvedElement, element);
				return ResolvedElement;
			}
			ResolvedElement = ResolveTypeDefType(Type);
			ResolvedElement = AddFlagsIfNeeded(ResolvedElement, element);
			return ResolvedElement;
		}
		/// <summary>
		/// Infers types of implicit variables, implicitly typed lambda parameters and query
		/// identifiers. The result is cached per batch, null included; locked because the cache is
		/// shared.
		/// </summary>
		IElement ResolveImplicitElementType(IElement element) {
			lock(this) {
			if (element == null) return null;
			if (_ImplicitElements != null && _ImplicitElements.ContainsKey(element)) {
				return _ImplicitElements[element] as IElement;
			}
			IElement resolvedElement = ResolveImplicitVariableType(element);
			if (resolvedElement == null)
				resolvedElement = ResolveImplicitLambdaParameterType(element);
			if (resolvedElement == null)
				resolvedElement = ResolveQueryIdent(element);
			if (_ImplicitElements != null) {
					_ImplicitElements.Add(element, resolvedElement);
			}
			return resolvedElement;
			}
		}
		/// <summary>
		/// A foreach variable gets the element type of the collection it iterates.
		/// </summary>
		IElement ResolveImplicitVariableTypeInsideForEach(IVariableDeclarationStatement local) {
			if (local == null) return null;
			if (!local.HasIterationExpression) return null;
			IExpression iterationExpression = local.IterationExpression;
			if (iterationExpression == null) return null;
			IElement iterationExpressionType = ResolveExpression(iterationExpression);
			if (iterationExpressionType == null) return null;
			return ResolveIterationElementType(iterationExpressionType);
		}

		/// <summary>
		/// Element type of an iterated collection: the Source of a type reference (int for int[]),
		/// the base type of an array type element, the type argument of a generic list, collection
		/// or enumerable interface found among the ancestors, or the type of Current on the type
		/// returned by GetEnumerator. For List&lt;int&gt; the ancestor IList&lt;int&gt; gives int.
		/// </summary>
		private IElement ResolveIterationElementType(IElement element)
		{
			if (element == null)
				return null;
			ITypeReferenceExpression typeRefExpression = element as ITypeReferenceExpression;
			if(typeRefExpression != null)
			{
				IExpression expression = typeRefExpression.Source;
				if (expression == null)
					return null;
				return ResolveExpression(expression);
			}
			IArrayTypeElement arrayType = element as IArrayTypeElement;
			if(arrayType != null)
			{
				return arrayType.BaseType;
			}
			ITypeElement type = element as ITypeElement;
			if (type == null)
				return null;
			// Inspect generic list / collection / enumerable interfaces
			IElement result = ResolveIterationElementTypeFromInterface(type);
			if (result != null)
				return result;
			// Try to get element type by GetEnumerator() method 
			return ResolveIterationElementTypeFromEnumerator(type);
		}
		/// <summary>
		/// Matches IList`1, ICollection`1 and IEnumerable`1 of System.Collections.Generic by full
		/// name, ignoring case.
		/// </summary>
		private bool IsArrayInterface(ITypeElement type)
		{
			if (type == null)
				return false;		
			string typeFullName = type.FullName;
			return (string.Compare(typeFullName, "system.collections.generic.IList`1", true) == 0) || (string.Compare(typeFullName, "system.collections.generic.ICollection`1", true) == 0)
				|| (string.Compare(typeFullName, "system.collections.generic.IEnumerable`1", true) == 0);
		}
		private IElement ResolveIterationElementTypeFromInterface(ITypeElement type)
		{
			Hashtable typesHash = new Hashtable();
			return ResolveIterationElementTypeFromInterface(typesHash, type);
		}
		/// <summary>
		/// Searches the type and its ancestors depth-first for one of the generic list interfaces;
		/// typesHash keeps each type from being searched twice.
		/// </summary>
		private IElement ResolveIterationElementTypeFromInterface(Hashtable typesHash, ITypeElement type)
		{
			if (type == null)
				return null;
			if (typesHash.ContainsKey(type))
				return null;
			if (IsArrayInterface(type))
				return ResolveIterationElementTypeFromArrayInterface(type);
			typesHash.Add(type, type);
			ITypeElement[] types = ResolveBaseTypes(type);
			if (types == null)
				return null;
			int count = types.Length;
			for (int i = 0; i < count; ++i)
			{
				ITypeElement baseType = types[i];
				IElement result = ResolveIterationElementTypeFromInterface(typesHash, baseType);
				if (result != null)
					return result;
			}
			return null;
		}
		/// <summary>
		/// Resolves the activated type of the interface's first type parameter; an interface that
		/// is not activated yields null.
		/// </summary>
		private IElement ResolveIterationElementTypeFromArrayInterface(ITypeElement type)
		{
			if (type == null)
				return null;
			ITypeParameterCollection typeParams = type.TypeParameters;
			if (typeParams == null || typeParams.Count == 0)
				return null;
			ITypeParameter typeParam = typeParams[0];
			ITypeReferenceExpression found = typeParam.ActivatedType;
			return ResolveType(found);
		}
		/// <summary>
		/// Follows the enumerator pattern: the public parameterless GetEnumerator's return type
		/// must have a Current property, whose type is the element type.
		/// </summary>
		private IElement ResolveIterationElementTypeFromEnumerator(ITypeElement type)
		{
			if (type == null)
				return null;
			IMethodElement getEnumeratorMethod = type.FindMember("GetEnumerator", ElementFilters.PublicParameterLessMethod, true) as IMethodElement;
			if (getEnumeratorMethod == null)
				return null;
			ITypeElement returnType = ResolveElementType(getEnumeratorMethod) as ITypeElement;
			if (returnType == null)
				return null;
			IPropertyElement current = returnType.FindMember("Current", ElementFilters.Property, true) as IPropertyElement;
			if (current == null)
				return null;
			return ResolveElementType(current);
		}
		/// <summary>
		/// An implicitly typed local takes the element type when it is a foreach variable,
		/// System.Object for a null literal initializer, and otherwise its initializer's type, so x
		/// = 5 resolves to the primitive type of 5.
		/// </summary>
		private IElement ResolveImplicitVariableType(IElement element)
		{
			if (element == null)
				return null;
			IVariableDeclarationStatement varDeclStatement = element as IVariableDeclarationStatement;
			if (varDeclStatement == null)
				return null;
			//Type is Object if infer is off
			if (SourceModelUtils.IsInferOptionOff(element))
				return ResolveType(element, "System.Object");
			IElement elementInsideForEach = ResolveImplicitVariableTypeInsideForEach(varDeclStatement);
			if (elementInsideForEach != null)
				return elementInsideForEach;
			IExpression initializer = varDeclStatement.Expression;
			if (initializer != null)
			{
				PrimitiveExpression primitiveExpression = initializer as PrimitiveExpression;
				if (primitiveExpression != null && primitiveExpression.IsNullLiteral && primitiveExpression.PrimitiveType == PrimitiveType.Void)
					return ResolveType(primitiveExpression, "System.Object");
				else
					return ResolveExpression(initializer);
			}
			return null;
		}
		/// <summary>
		/// Only parameters of an anonymous method with no declared type are inferred; the inference
		/// result maps parameter names to their types.
		/// </summary>
		private IElement ResolveImplicitLambdaParameterType(IElement element)
		{
			if (element == null)
				return null;
			ILambdaImplicitlyTypedParam param = element as ILambdaImplicitlyTypedParam;
			if (param == null)
				return null;
			IAnonymousMethodExpression methodExp = param.Parent as IAnonymousMethodExpression;
			if (methodExp == null)
				return null;
			if (param.Type != null)
				return null;
			LambdaInferenceResult result = ResolveLambdaExpression(methodExp);
			if (result == null)
				return null;
			Hashtable paramsInferencePair = result.LambdaParameters;
			if (paramsInferencePair == null)
				return null;
			ITypeReferenceExpression found = paramsInferencePair[param.Name] as ITypeReferenceExpression;
			return ResolveType(found);
		}
		/// <summary>
		/// A query identifier is typed from its in clause, else from an into clause.
		/// </summary>
		private IElement ResolveQueryIdent(IElement element)
		{
			if (element == null)
				return null;
			IElement ident = ResolveQueryIdentInsideInExpression(element);
			if (ident != null)
				return ident;
			ident = ResolveQueryIdentInsideIntoExpression(element);
			if (ident != null)
				return ident;
			return null;
		}
		/// <summary>
		/// For an into or join-into identifier, finds the element with the same name range in the
		/// query's translation and resolves its type.
		/// </summary>
		private IElement ResolveQueryIdentInsideIntoExpression(IElement element)
		{
			if (element == null)
				return null;
			IExpression into = null;
			IElement parent = element.Parent;
			if (parent != null)
			{
				if (parent is IIntoExpression || parent is IJoinIntoExpression)
					into = parent as IExpression;
			}
			if (into == null)
				return null;
			IQueryExpression query = into.GetParent(LanguageElementType.QueryExpression) as IQueryExpression;
			if (query == null)
				return null;
			IExpression translation = query.Translation;
			if (translation == null)
				return null;
			IElement previous = FindChildByNameRange(translation, element.FirstNameRange);
			return ResolveType(previous);
		}
		/// <summary>
		/// Expressions resolve themselves directly, which bypasses the cache in ResolveExpression;
		/// other elements resolve their declared types.
		/// </summary>
		private IElement ResolveType(IElement element)
		{
			if (element == null)
				return null;
			IExpression expression = element as IExpression;
			if (expression != null)
				return expression.Resolve(this);
			return ResolveElementType(element);
		}
		/// <summary>
		/// Returns the first element, in SourceModelUtils' enumeration order, whose first name
		/// range equals nameRange; null when none.
		/// </summary>
		private IElement FindChildByNameRange(IElement element, SourceRange nameRange)
		{
			if (element == null)
				return null;
			IElementFilter filter = new PredicateElementFilter( delegate(IElement testElement) 
			{ 
				if (testElement == null) return false; 
				return (testElement.FirstNameRange== nameRange); 
			} );
			IEnumerable<IElement> enumerator = SourceModelUtils.GetElementEnumerator(element, filter);
			IEnumerator<IElement> enumer = enumerator.GetEnumerator();
			if (!enumer.MoveNext())
				return null;
			return enumer.Current;
		}
		/// <summary>
		/// For from x in source, x has the element type of source.
		/// </summary>
		private IElement ResolveQueryIdentInsideInExpression(IElement element)
		{
			IQueryIdent ident = element as IQueryIdent;
			if (ident == null)
				return null;
			IInExpression inExpression = ident.Parent as IInExpression;
			if (inExpression == null)
				return null;
			IExpression expression = inExpression.Expression;
			if (expression == null)
				return null;
			IElement elementType = ResolveExpression(expression);
			if (elementType == null)
				return null;
			return ResolveIterationElementType(elementType);
		}
		/// <summary>
		/// When the type expression names a typedef field, the typedef's own type is returned.
		/// </summary>
		private IElement ResolveTypeDefType(IElement type)
		{
			if (type == null)
				return null;
			IExpression expression = type as IExpression;
			if (expression == null)
				return null;
			IElement declaration = FindFirstDeclaration(expression);
			if (declaration == null)
				return null;
			IFieldElement field = declaration as IFieldElement;
			if (field == null)
				return null;
			if (!field.IsTypeDef)
				return null;
			return ResolveElementType(field);
		}
		/// <summary>
		/// Type references for pointers, arrays and nullables are their own type. Constructors and
		/// destructors give their declaring type. A resolution that returns the element itself is
		/// treated as a failure. Fixed-size buffers become pointer types, and a typedef field
		/// result is resolved again.
		/// </summary>
		private IElement DoResolveElementType(IElement element)
		{
			if (IsComplexPointer(element) || IsArray(element) || IsNullable(element))
				return element;
			IMethodElement method = element as IMethodElement;
			if (method != null)
			{
				if (method.IsConstructor || method.IsDestructor)
					return method.ParentType;
			}
			IElement result = ResolveElementTypeDeclaration(element);
			if (result == null)
				return null;
			// An element resolving to itself would make it its own type; null is returned instead.
			if (result == element)
				return null;
			result = ResolveFixedSizeBuffer(element, result);
			if (result is IFieldElement)
				return DoResolveElementType(result);
			else
				return result;
		}
		/// <summary>
		/// A fixed-size buffer field or local is typed as a reference to its element type, built
		/// with the same flags used for address-of results.
		/// </summary>
		private IElement ResolveFixedSizeBuffer(IElement element, IElement type)
		{
			bool fixedBuffer = false;
			IFieldElement field = element as IFieldElement;
			if (field != null)
				fixedBuffer = field.IsFixedSizeBuffer;
			IVariableDeclarationStatement variable = element as IVariableDeclarationStatement;
			if (variable != null)
				fixedBuffer = variable.IsFixedSizeBuffer;
			if (fixedBuffer)
				return LiteModelUtils.CreateTypeReferenceExpression(type, true, false);
			return type;
		}
		/// <summary>
		/// Cached type resolution. A null marker is stored before resolving, so a recursive request
		/// for the same element returns null instead of looping; the finally block replaces it with
		/// the real result, or leaves null when resolution throws.
		/// </summary>
		private IElement ResolveElementTypeInternal(IElement element)
		{
			IResolvingCache cache = GetResolvingCache();
			if (cache == null)
				return DoResolveElementType(element);
			if (cache.ContainsElementType(element))
				return cache.GetElementType(element);
			// add null as mark for search in progress
			IElement result = null;
			cache.AddElementType(element, result);
			try
			{
				result = DoResolveElementType(element);
			}
			finally
			{
				// add actual value for search results
				cache.AddElementType(element, result);
			}
			return result;
		}
		/// <summary>
		/// Looks the full name up in the core assembly reported by AssemblyReferenceManager.
		/// </summary>
		private ITypeElement FindElementInCoreAssembly(string fullName, bool isCaseSensitive)
		{
			string assemblyPath = AssemblyReferenceManager.Instance.GetCoreAssemblyPath();
			return FindElementInAssembly(assemblyPath, fullName, isCaseSensitive);
		}
		private ITypeElement FindElementInAssembly(string assemblyPath, string fullName, bool isCaseSensitive)
		{
			return AssemblyReferenceManager.Instance.FindElementByFullName(assemblyPath, fullName, isCaseSensitive) as ITypeElement;
		}
		private ITypeElement ResolveSystemXElement(IElement start)
		{
			return ResolveType(start, "System.Xml.Linq.XElement") as ITypeElement;
		}
		private ITypeElement ResolveSystemXDocument(IElement start)
		{
			return ResolveType(start, "System.Xml.Linq.XDocument") as ITypeElement;
		}
		private ITypeElement ResolveXNamespace(IElement start)
		{
			return ResolveType(start, "System.Xml.Linq.XNamespace") as ITypeElement;
		}
		/// <summary>
		/// Builds IEnumerable&lt;XElement&gt; by activating the generic interface with a reference
		/// to XElement; null when the language has no active element builder or either type is
		/// missing.
		/// </summary>
		private ITypeElement ResolveSystemIEnumerableOfXElement(IElement start)
		{
			ILanguageService service = ParserServices.LanguageService;
			ElementBuilder builder = service.GetActiveElementBuilder();
			if (builder == null)
				return null;
			ITypeElement iEnumerable = ResolveSystemGenericIEnumerable(start);
			if (iEnumerable == null)
				return null;
			ITypeElement xElement = ResolveSystemXElement(start);
			if (xElement == null)
				return null;
			ITypeReferenceExpression reference = LiteModelUtils.CreateTypeReferenceExpression(xElement);
			if (reference == null)
				return null;
			ITypeReferenceExpressionCollectionImpl typeRefList = new ITypeReferenceExpressionCollectionImpl();
			typeRefList.Add(reference);
			return GenericElementActivator.ActivateGenericElementIfNeeded(iEnumerable, typeRefList) as ITypeElement;
		}
		/// <summary>
		/// True only for a namespace named System that comes from a referenced assembly.
		/// </summary>
		private bool IsSystemNamespace(IElement element)
		{
			if (element == null)
				return false;
			if (element.ElementType != LanguageElementType.Namespace)
				return false;
			if (!element.InReferencedAssembly)
				return false;
			if (element.Name != "System")
				return false;
			return true;
		}
		/// <summary>
		/// True for a type with the given name declared directly in System of a referenced
		/// assembly; a source-declared class named Object does not count.
		/// </summary>
		private bool IsCoreType(ITypeElement type, string typeName)
		{
			if (type == null)
				return false;
			if (!type.InReferencedAssembly)
				return false;
			if (type.Name != typeName)
				return false;
			return IsSystemNamespace(type.Parent);
		}
		private bool IsSystemObject(ITypeElement type)
		{
			return IsCoreType(type, "Object");
		}
		private bool IsSystemDelegate(ITypeElement type)
		{
			return IsCoreType(type, "Delegate");
		}
		private bool IsSystemMulticastDelegate(ITypeElement type)
		{
			return IsCoreType(type, "MulticastDelegate");
		}
		/// <summary>
		/// When start is the Source of a parent reference, as a in a.B, returns the parent's
		/// signature part B; otherwise null.
		/// </summary>
		private string GetParentReferenceExpressionName(IElement start)
		{
			if (start == null)
				return null;
			if (start.Parent == null)
				return null;
			if (!(start.Parent is IReferenceExpression))
				return null;
			IReferenceExpression referenceExpression = (IReferenceExpression)start.Parent;
			if (referenceExpression.Source == start)
				return LiteModelUtils.GetSignaturePart(referenceExpression);
			else
				return null;
		}
		private bool IsConst(IElement element)
		{
			if (element == null)
				return false;
			if (element is IFieldElement)
				return ((IFieldElement)element).IsConst;
			if (element is IVariableDeclarationStatement)
				return ((IVariableDeclarationStatement)element).IsConst;
			return false;
		}
		/// <summary>
		/// True when any element can be reached through a type name: a static member, an enum
		/// member, a const or a type.
		/// </summary>
		private bool ContainsTypeAccessedElement(IElementCollection elements)
		{
			if (elements == null)
				return false;
			int count = elements.Count;
			for (int i = 0; i < count; ++i)
			{
				if (LiteModelUtils.IsStaticMember(elements[i]))
					return true;
				if (LiteModelUtils.IsEnumElement(elements[i]))
					return true;
				if (IsConst(elements[i]))
					return true;
				if (LiteModelUtils.IsTypeDeclaration(elements[i]))
					return true;
			}
			return false;
		}
		/// <summary>
		/// For implicit locals, collects their enclosing members.
		/// </summary>
		private IElementCollection GetMembersFromImplicitVariables(IElementCollection elements)
		{
			if (elements == null)
				return null;
			IElementCollection members = new IElementCollection();
			int count = elements.Count;
			for (int i = 0; i < count; ++i)
			{
				IElement element = elements[i];
				if (elements[i] is ILocalDeclaration)
				{
					ILocalDeclaration variableDecl = (ILocalDeclaration)element;
					if (variableDecl.IsImplicit)
					{
						IMemberElement member = variableDecl.ParentMember;
						if (member != null)
							members.Add(member);
					}
				}

			}
			return members;
		}
		/// <summary>
		/// Resolves a dotted name when the scope search fails. The whole name is tried first;
		/// otherwise segments are cut to identifier characters and accumulated. A prefix that is
		/// not found by full name is looked up as a member of the previous result. For A.B.C with
		/// A.B a type but no A.B.C type, C is looked up among A.B's members. The list holds the
		/// last element found, or is empty after a failed step.
		/// </summary>
		private ArrayList ResolveUsingFullName(IElement start, string fullName)
		{
			if ((fullName == null) || (fullName == string.Empty))
				return null;
			ArrayList result = new ArrayList();
			IElement element = FindElementByFullName(start, fullName);
			if (element != null)
			{
				result.Add(element);
				return result;
			}
			string[] names = fullName.Split('.');
			string finfFullName = string.Empty;
			IElement lastType = null;
			for (int i = 0; i < names.Length; i++)
			{
				string cuttedName = CutFullName(start, names[i]);
				if (i == 0)
					finfFullName = cuttedName;
				else
					finfFullName = GetFullName(new string[] { finfFullName, cuttedName });
				element = FindElementByFullName(start, finfFullName);
				if (element != null)
				{
					lastType = element;
				}
				else
				{
					IElementCollection declarations = FindDeclarationsInContext(lastType, start as IExpression, cuttedName);
					if (declarations != null && declarations.Count > 0)
					{
						lastType = declarations[0];
					}
					else
					{
						lastType = null;
						break;
					}
				}
			}
			if (lastType != null)
				result.Add(lastType);
			return result;
		}
		private IMemberElement GetBaseMember(ITypeElement type, IMemberElement target)
		{
			Hashtable types = new Hashtable();
			return GetBaseMember(types, type, target);
		}
		/// <summary>
		/// Finds the virtual or abstract member in the base types that target overrides. Members
		/// declared new hide rather than override, so they are skipped; the types table stops
		/// revisiting. The search is depth-first.
		/// </summary>
		private IMemberElement GetBaseMember(Hashtable types, ITypeElement type, IMemberElement target)
		{
			ITypeElement[] baseTypes = ResolveBaseTypes(type);
			if (baseTypes == null)
				return null;
			if (baseTypes.Length == 0)
				return null;
			IMemberElement baseMember = null;
			foreach (ITypeElement baseType in baseTypes)
			{
				if (types.ContainsKey(baseType))
					continue;
				types.Add(baseType, baseType);
				baseMember = FindBaseMemberDeclaration(baseType, target) as IMemberElement;
				if (baseMember != null)
				{
					// A new member breaks the override chain, so this base type's match is ignored
					// and its own bases are not searched from here.
					if (baseMember.IsNew)
						continue;
					if (CheckBaseMemberVirtualModifier(baseMember))
						return baseMember;
					if (baseMember.IsAbstract)
						return baseMember;
				}			
				baseMember = GetBaseMember(types, baseType, target);
				if (baseMember != null)
					return baseMember;
			}
			return null;
		}
		/// <summary>
		/// In languages without implicit pointers, types in a project that are not ref or value
		/// classes or structs are native and have no implicit System.Object or System.ValueType
		/// base.
		/// </summary>
		private bool IsNativeUnmanagedType(ITypeElement type)
		{
			if (type == null)
				return false;
			IProjectElement project = type.Project;
			if (project == null)
				return false;
			ILanguageService service = ParserServices.LanguageService;
			if (service == null)
				return false;
			if (service.SupportsImplicitPointers())
				return false;
			return (!(type is IRefClassElement))
					&& (!(type is IRefStructElement))
					&& (!(type is IValueClassElement))
					&& (!(type is IValueStructElement));
		}
		/// <summary>
		/// Appends the resolved secondary ancestors that are type elements, in declaration order.
		/// </summary>
		private void ResolveSecondaryAncestors(List<ITypeElement> collector, ITypeElement type)
		{
			if (type == null)
				return;
			ArrayList baseTypes = ResolveBaseTypesList(type, type.SecondaryAncestors);
			if (baseTypes == null || baseTypes.Count == 0)
				return;
			foreach (IElement element in baseTypes)
			{
				ITypeElement baseType = element as ITypeElement;
				if (baseType != null)
					collector.Add(baseType);
			}
			
		}
		/// <summary>
		/// Direct base types. System.Object has none. An enum has System.Enum. A delegate has
		/// System.MulticastDelegate, which in turn has System.Delegate. Other types list their
		/// primary and secondary ancestors; a class or struct without a class base gets
		/// System.Object or System.ValueType first, unless it is a native type, and interfaces get
		/// System.Object first. class C : IDisposable yields [Object, IDisposable]; struct S yields
		/// [ValueType].
		/// </summary>
		private ITypeElement[] ResolveBaseTypesInternal(ITypeElement type)
		{
			if (type == null)
				return new ITypeElement[0];
			if (IsSystemObject(type))
				return new ITypeElement[0];
			List<ITypeElement> tempBaseTypes = new List<ITypeElement>();
			if (type is IEnumerationElement)
			{
				ITypeElement enumType = ResolveSystemEnumType(type);
				if (enumType != null)
					tempBaseTypes.Add(enumType);
				return tempBaseTypes.ToArray();
			}
			if (type is IDelegateElement && !IsSystemDelegate(type))
			{
				ITypeElement result = null;
				if (IsSystemMulticastDelegate(type))
					result = ResolveSystemDelegateType(type);
				else
					result = ResolveSystemMultiCastDelegateType(type);
				if (result != null)
					tempBaseTypes.Add(result);
				return tempBaseTypes.ToArray();
			}
			ITypeReferenceExpression typeReference = type.PrimaryAncestor;
			if (typeReference != null)
			{
				ITypeElement baseType = ResolveExpression(typeReference) as ITypeElement;
				// The reference's own Resolve is tried when ResolveExpression gives null, which
				// happens when the cache holds an in-progress marker for it.
				if (baseType == null)
					baseType = typeReference.Resolve(this) as ITypeElement;
				if (baseType != null)
					tempBaseTypes.Add(baseType);
			}
			ResolveSecondaryAncestors(tempBaseTypes, type);
			if (!ContainsNonInterfaceTypes(tempBaseTypes) && !(type is IInterfaceElement))
			{
				if (IsNativeUnmanagedType(type))
					return new ITypeElement[0];
				ITypeElement valueType = null;
				if (type is IStructElement)
					valueType = ResolveSystemValueType(type);
				else
					valueType = ResolveSystemObject(type);
				if (valueType != null)
					tempBaseTypes.Insert(0, valueType);
			}
			if (type is IInterfaceElement)
			{
				ITypeElement objectType = ResolveSystemObject(type);
				if (objectType != null)
					tempBaseTypes.Insert(0, objectType);
			}
			return tempBaseTypes.ToArray();
		}

		/// <summary>
		/// Returns null outside a batch, telling ResolveBaseTypes to compute; a null type gives an
		/// empty array.
		/// </summary>
		private ITypeElement[] GetBaseTypesFromCache(ITypeElement type)
		{
			lock(this)
			{
				if (type == null)
					return new ITypeElement[0];
				if (_BaseTypesCache == null)
					return null;
				object item = _BaseTypesCache[type];
				return item as ITypeElement[];
			}
		}
		/// <summary>
		/// The first array stored for a type is kept; later additions are ignored.
		/// </summary>
		private void AddToBaseTypesCache(ITypeElement type, ITypeElement[] baseTypes)
		{
			lock(this)
			{
				if (type == null)
					return;
				if (_BaseTypesCache == null)
					return;
				if (_BaseTypesCache.ContainsKey(type))
					return;
				_BaseTypesCache.Add(type, baseTypes);
			}
		}
		/// <summary>
		/// Depth-first, pre-order list of every ancestor, each once. For class C : B with B : A, C
		/// gives [B, A, Object].
		/// </summary>
		private void ResolveAllBaseTypes(ArrayList result, Hashtable hash, ITypeElement type)
		{
			if (hash == null || result == null || type == null)
				return;
			ITypeElement[] bases = ResolveBaseTypes(type);
			int count = bases.Length;
			for (int i = 0; i < count; ++i)
			{
				ITypeElement currType = bases[i];
				if (currType == null)
					continue;
				if (hash.ContainsKey(currType))
					continue;
				hash.Add(currType, currType);
				result.Add(currType);
				ResolveAllBaseTypes(result, hash, currType);
			}
		}
		private IElementCollection FilterMembers(IElementCollection members, IExpressionCollection arguments, bool filterByArguments)
		{
			return FilterMembers(members, arguments, filterByArguments, false);
		}
		private IElementCollection FilterMembers(IElementCollection members, IExpressionCollection arguments, bool filterByArguments, bool skipOverloadResolution)
		{
			return FilterMembers(members, arguments, filterByArguments, skipOverloadResolution, false);
		}
		/// <summary>
		/// Keeps members whose parameters accept the arguments. When none do and the language
		/// allows calls without parentheses, the arguments may instead index the member's value, so
		/// members with a matching indexer or array type are returned.
		/// </summary>
		private IElementCollection FilterMembers(IElementCollection members, IExpressionCollection arguments, bool filterByArguments, bool skipOverloadResolution, bool checkExtensionMethod)
		{
			IElementCollectionFilter filter = new MemberWithParametersFilter(this, arguments, true) { SkipOverloadResolution = skipOverloadResolution, CheckExtensionMethod = checkExtensionMethod, ArgumentCanBeUnresolved = filterByArguments };
			IElementCollection methods = filter.Apply(members);
			if ((methods == null || methods.Count == 0) && ParserServices.LanguageService.SupportsParenslessCalls())
				if (filterByArguments)
					return FilterMembersWithIndexersType(members, arguments, skipOverloadResolution);
			return methods;
		}
		/// <summary>
		/// Keeps members whose declared type has an indexer accepting the arguments, or is an array
		/// whose rank matches.
		/// </summary>
		private IElementCollection FilterMembersWithIndexersType(IElementCollection members, IExpressionCollection arguments, bool skipOverloadResolution)
		{
			if (members == null || members.Count == 0)
				return IElementCollection.Empty;
			IElementCollection result = new IElementCollection();
			for (int i = 0; i < members.Count; i++) 
			{
				IHasType hasType = members[i] as IHasType;
				if (hasType == null)
					continue;
				if (hasType.Type == null)
					continue;
				IElement type = ResolveType(hasType.Type);
				if (type == null)
					continue;
				if (type is ITypeElement)
				{
					IElement indexer = FindIndexer((ITypeElement)type, arguments);
					if (indexer != null)
						result.Add(members[i]);
				}
				else if (type is ITypeReferenceExpression)
					if (IsArrayIndexer((ITypeReferenceExpression)type, arguments))
						result.Add(members[i]);
			}
			return result;
		}
		/// <summary>
		/// The array's rank must equal the argument count and each argument must convert implicitly
		/// to Int32: int[,] accepts (i, j) but not (i). No arguments gives false.
		/// </summary>
		private bool IsArrayIndexer(ITypeReferenceExpression typeRef, IExpressionCollection arguments)
		{
			if (typeRef == null || typeRef.TypeReferenceType != TypeReferenceType.Array)
				return false;
			if (arguments == null)
				return false;
			int args = arguments.Count;
			if (args == 0 || args != typeRef.Rank)
				return false;
			foreach (IExpression arg in arguments)
			{
				IElement resolvedArg = ResolveType(arg);
				IElement intType = ResolveCoreType("System.Int32", false);
				if (!TypeComparer.HasConversion(this, intType, resolvedArg, TypeConversionMode.ImplicitConversion))
					return false;
			}
			return true;
		}
		/// <summary>
		/// True when any listed type is not an interface.
		/// </summary>
		private bool ContainsNonInterfaceTypes(List<ITypeElement> types)
		{
			if (types == null || types.Count == 0)
				return false;		
			for (int i = 0; i < types.Count; ++i)
			{
				if (!(types[i] is IInterfaceElement))
					return true;
			}
			return false;
		}
		private ITypeElement GetParentType(IElement element)
		{
			return FindParentType(element);
		}
		/// <summary>
		/// True for the left side of a named attribute initializer inside an attribute.
		/// </summary>
		private bool IsAttributeInitializerLeft(IExpression expression)
		{
			if (expression == null)
				return false;
			IAttributeVariableInitializer attrVariable = expression.GetParent(LanguageElementType.AttributeVariableInitializer) as IAttributeVariableInitializer;
			if (attrVariable == null)
				return false;
			if (attrVariable.LeftSide != expression)
				return false;
			return (expression.GetParent(LanguageElementType.Attribute) != null);
		}
		/// <summary>
		/// True for the left side of an assignment inside an attribute, the other form of a named
		/// attribute argument.
		/// </summary>
		private bool IsAttributeAssignmentLeft(IExpression expression)
		{
			if (expression == null)
				return false;
			IAssignmentExpression assignExpression = expression.GetParent(LanguageElementType.AssignmentExpression) as IAssignmentExpression;
			if (assignExpression == null)
				return false;
			if (assignExpression.LeftSide != expression)
				return false;
			return (expression.GetParent(LanguageElementType.Attribute) != null);

		}
		/// <summary>
		/// Calling a delegate gives the delegate's declared return type.
		/// </summary>
		private IElement ResolveDelegateMethodCallType(IExpression source)
		{
			if (source == null)
				return null;
			IElement element = ResolveExpression(source);
			IDelegateElement delegateElement = element as IDelegateElement;
			if (delegateElement != null)
				return ResolveType(delegateElement.Type);
			return null;
		}
		/// <summary>
		/// Collects every local among all descendants, plus a method's implicit variable.
		/// </summary>
		private void GetLocalDeclarations(IElement element, IElementCollection result)
		{
			if (element == null)
				return;
			if (element is IMethodElement)
			{
				IMethodElement method = (IMethodElement)element;
				if (method.HasImplicitVariable)
					result.Add(method.ImplicitVariable);
			}
			IEnumerable<IElement> children = element.AllChildren;
			if (children == null)
				return;
			foreach(IElement child in children)
			{
				if (ElementFilters.IsLocal(child))
					result.Add(child);
				GetLocalDeclarations(child, result);
			}
		}
		/// <summary>
		/// Builds the local cache for one scope, using that scope's case rule.
		/// </summary>
		private LocalDeclarationCache CreateLocalDeclarationCache(IElement key)
		{
			if (key == null)
				return null;
			IElementCollection localDeclarations = new IElementCollection();
			GetLocalDeclarations(key, localDeclarations);
			return new LocalDeclarationCache(localDeclarations, IsLanguageCaseSensitive(key));
		}
		/// <summary>
		/// Returns the innermost HTML attribute around start, else the nearest enclosing variable
		/// that is an ASPX tag.
		/// </summary>
		private IElement GetParentAspxVariableOrHtmlAttribute(IElement start)
		{
			if (start == null)
				return null;
			HtmlAttribute parentAttribute = start.GetParent(LanguageElementType.HtmlAttribute) as HtmlAttribute;
			if (parentAttribute != null)// Can use resolver inside HtmlAttribute
				return parentAttribute;
			IBaseVariable variable = start.GetParent(LanguageElementType.Variable, LanguageElementType.InitializedVariable) as IBaseVariable;
			while (variable != null)
			{
				if (variable.IsAspxTag)
					return variable;
				variable = variable.GetParent(LanguageElementType.Variable, LanguageElementType.InitializedVariable) as IBaseVariable;
			}
			return null;
		}
		/// <summary>
		/// Returns the local cache of the enclosing property, method, event or ASPX scope, creating
		/// it on first use. Null outside a batch or when there is no such scope; locked because the
		/// table is shared.
		/// </summary>
		private LocalDeclarationCache GetLocalDeclarationCache(IElement start)
		{
			lock(this)
			{
				if (start == null)
					return null;
				IElement parentElement = start.ParentProperty;
				if (parentElement == null)
					parentElement = start.ParentMethod;
				if (parentElement == null)
					parentElement = start.ParentEvent;
				if (parentElement == null)
				{
					IElement aspxVariableOrHtmlAttribute = GetParentAspxVariableOrHtmlAttribute(start);
					if (aspxVariableOrHtmlAttribute != null)
						parentElement = aspxVariableOrHtmlAttribute;
				}
				if (parentElement == null)
					return null;
				if (_LocalDeclarationCaches == null)
					return null;
				LocalDeclarationCache newLocalDeclarationCache = null;
				if (!_LocalDeclarationCaches.ContainsKey(parentElement))
				{
					newLocalDeclarationCache = CreateLocalDeclarationCache(parentElement);
					_LocalDeclarationCaches.Add(parentElement, newLocalDeclarationCache);
				}
				return (LocalDeclarationCache)_LocalDeclarationCaches[parentElement];
			}
		}
		/// <summary>
		/// Finds the methods an expression names. Variables other than implicit ones are returned
		/// as they are. Method definitions are replaced by prototypes when the language separates
		/// them, and only members with parameters are kept. When none remain and the search may
		/// leave the current class, base types are searched using the first declaration's name and
		/// type.
		/// </summary>
		private IElementCollection FindInstanceMemberDeclarations(IExpression element, IExpressionCollection arguments, bool searchOnlyInCurrentClass, bool filterByArguments)
		{
			IElementCollection declarations = FindDeclarationForExpression(element, filterByArguments);
			if (declarations == null || declarations.Count == 0)
				return null;		
			IElement firstElement = declarations[0];
			string memberName = firstElement.Name;
			ITypeElement type = firstElement.ParentType;
			if (firstElement is IBaseVariable)
			{
				IVariableDeclarationStatement variableDeclStatement = firstElement as IVariableDeclarationStatement;
				if (variableDeclStatement == null || !variableDeclStatement.IsImplicit)
					return declarations;
			}
			//Replace method definitions with prototypes if needed
			declarations = AddPrototypesIfNeeded(declarations);
			IElementCollection members = GetMemberDeclarationsList(declarations);
			if (members != null && members.Count > 0)
				return members;
			if (!searchOnlyInCurrentClass)
			{
				Hashtable types = new Hashtable();
				bool canCheckInterfaces = CanCheckInterfaces(type);
				return FindMethodDeclarationsInBaseTypes(types, element, type, memberName, arguments, filterByArguments, canCheckInterfaces);
			}
			return null;
		}
		/// <summary>
		/// In languages with prototypes and implementations, each method is replaced by its
		/// prototypes when any are found; other elements pass through.
		/// </summary>
		private IElementCollection AddPrototypesIfNeeded(IElementCollection declarations)
		{
			if (declarations == null)
				return null;
			ILanguageService service = ParserServices.LanguageService;
			if (!service.SupportsPrototypesAndImplementations())
				return declarations;
			IElementCollection result = new IElementCollection();
			foreach (IElement element in declarations)
			{
				IMethodElement method = element as IMethodElement;
				if (method != null)
				{
					IMethodPrototypeElement[] prototypes = FindPrototypes(method);
					if (prototypes != null)
						result.AddRange(prototypes);
					else
						result.Add(method);
				}
				else
					result.Add(element);
			}
			return result;
		}

		private IElementCollection FindExtensionMethodDeclarations(IExpression element, IExpressionCollection arguments, bool filterByArguments)
		{
			if (element == null)
				return null;
			return FindExtensionMethods(element, arguments, filterByArguments);
		}

		/// <summary>
		/// Extension method search, in order: types in each enclosing namespace from the innermost
		/// outward and the project's extension methods registered under it, then the default
		/// namespace, the root namespace and imported namespaces. The first non-empty filtered
		/// result wins.
		/// </summary>
		private IElementCollection FindExtensionMethods(IExpression element, IExpressionCollection arguments, bool filterByArguments)
		{
			if (element == null)
				return null;
			IProjectElement project = GetProject(element);
			IElementCollection result = null;
			bool isLanguageCaseSensitive = IsLanguageCaseSensitive(element);
			for (INamespaceElement parentNS = GetParentNamespace(element); parentNS != null; parentNS = GetParentNamespace(parentNS))
			{
				result = FindExtensionMethods(parentNS, element, arguments, isLanguageCaseSensitive);
				if (result != null && result.Count > 0)
				{
					result = FilterExtensionMethods(result, element, arguments, filterByArguments);
					if (result != null && result.Count > 0)
						return result;
				}
				if (project != null)
				{
					string name = LiteModelUtils.GetSignaturePart(element, false);
					result = project.FindExtensionMethods(parentNS.FullName, name, isLanguageCaseSensitive);
					if (result != null && result.Count > 0)
					{
						result = FilterExtensionMethods(result, element, arguments, filterByArguments);
						if (result != null && result.Count > 0)
							return result;
					}
				}
			}
			result = FindExtensionMethodsInDefaultNamespace(project, element, arguments, isLanguageCaseSensitive);
			if (result != null && result.Count > 0)
				return result;
			result = FindExtensionMethodsInRootNamespace(project, element, arguments, isLanguageCaseSensitive);
			if (result != null && result.Count > 0)
				return result;
			result = FindExtensionMethodsInReferencedNamespaces(project, element, arguments, isLanguageCaseSensitive);
			if (result != null && result.Count > 0)
				return result;
			return null;
		}

		/// <summary>
		/// Searches the types declared directly in the project's root namespace.
		/// </summary>
		private IElementCollection FindExtensionMethodsInRootNamespace(IProjectElement activeProject, IExpression element, IExpressionCollection arguments, bool isCaseSensitive) {
			if (element == null)
				return null;
			IElementCollection rootNamespaceTypes = null;
			if (activeProject != null) {
				string rootNamespaceName = activeProject.RootNamespace;
				if (rootNamespaceName == null)
					return null;
				IElement rootNamespace = activeProject.FindElementByFullName(rootNamespaceName);
				if (rootNamespace == null)
					return null;
				rootNamespaceTypes = ElementCollector.CollectElements(rootNamespace.Children, ElementFilters.Type);
			}
			if (rootNamespaceTypes != null) {
				IElementCollection extensionMethods = FindExtensionMethods(rootNamespaceTypes, element, arguments, isCaseSensitive);
				return FilterExtensionMethods(extensionMethods, element, arguments, true);
			}
			return null;
		}
		/// <summary>
		/// Searches the project's root symbols, or without a project the types in the expression's
		/// first file.
		/// </summary>
		private IElementCollection FindExtensionMethodsInDefaultNamespace(IProjectElement activeProject, IExpression element, IExpressionCollection arguments, bool isCaseSensitive) {
			if (element == null)
				return null;
			IElementCollection projectSymbols = null;
			if (activeProject != null) {
				ProjectSourceModelCache projectModel = activeProject.SourceModel;
				IElementCollection rootProjectSymbols = projectModel.RootProjectSymbols;
				projectSymbols = ElementCollector.CollectElements(rootProjectSymbols, ElementFilters.Type);
			}
			else {
				ISourceFile file = element.FirstFile;
				if (file != null) {
					projectSymbols = ElementCollector.CollectElements(file.Children, ElementFilters.Type);
				}
			}
			if (projectSymbols != null) {
				IElementCollection extensionMethods = FindExtensionMethods(projectSymbols, element, arguments, isCaseSensitive);
				return FilterExtensionMethods(extensionMethods, element, arguments, true);
			}
			return null;
		}
		/// <summary>
		/// Tries the import relative to each enclosing namespace, innermost first, as in
		/// FindInParentReferencedNamespaces.
		/// </summary>
		private IElementCollection FindExtensionMethodsInParentReferencedNamespaces(IProjectElement project, IExpression element, IExpressionCollection arguments, string import, string name, bool isCaseSensitive) {
			for (INamespaceElement parent = GetParentNamespace(element); parent != null; parent = parent.Parent as INamespaceElement) {
				string parentFullName = parent.FullName;
				string fullName = GetFullName(new string[] {parentFullName, import});
				IElementCollection extensionMethods = project.FindExtensionMethods(fullName, name, isCaseSensitive);
				if (extensionMethods == null || extensionMethods.Count == 0)
					continue;
				extensionMethods = FilterExtensionMethods(extensionMethods, element, arguments, true);
				if (extensionMethods != null && extensionMethods.Count > 0) {
					return extensionMethods;
				}
			}
			return null;
		}
		/// <summary>
		/// For each file import, extension methods are tried under the import as written, then
		/// relative to the enclosing namespaces.
		/// </summary>
		private IElementCollection FindExtensionMethodsInReferencedNamespaces(IProjectElement activeProject, IExpression element, IExpressionCollection arguments, bool isCaseSensitive) {
			if (element == null)
				return null;
			if (activeProject == null)
				return null;
			ISourceFile file = element.FirstFile;
			if (activeProject == null || file == null)
				return null;
			StringCollection namespaceImports = GetFileImportedNamespaces(activeProject, file);
			if (namespaceImports == null || namespaceImports.Count == 0)
				return null;
			IElementCollection extensionMethods = null;
			string name = LiteModelUtils.GetSignaturePart(element, false);
			foreach (string import in namespaceImports) {
				extensionMethods = activeProject.FindExtensionMethods(import, name, isCaseSensitive);
				if (extensionMethods != null && extensionMethods.Count != 0) {
					extensionMethods = FilterExtensionMethods(extensionMethods, element, arguments, true);
					if (extensionMethods != null && extensionMethods.Count > 0) {
						return extensionMethods;
					}
				}
				extensionMethods = FindExtensionMethodsInParentReferencedNamespaces(activeProject, element, arguments, import, name, isCaseSensitive);
				if (extensionMethods != null && extensionMethods.Count > 0) {
					return extensionMethods;
				}
			}
            return null;
		}
		/// <summary>
		/// Only static types and modules can hold extension methods; each candidate is normalised
		/// and completed first.
		/// </summary>
		private IElementCollection GetExtensionMethods(IElementCollection types, IExpression element, IExpressionCollection arguments, bool isCaseSensitive) {
			int typesCount = types.Count;
			IElementCollection result = new IElementCollection();
			for (int i = 0; i < typesCount; i++) {
				ITypeElement type = types[i] as ITypeElement;
				if (type != null) {
					ITypeElement typeDeclaration = GetTypeElementDeclaration(type);
					if (CanContainExtensionMethods(typeDeclaration)) {
						CompleteElementIfNeeded(typeDeclaration);
						IElementCollection methods = FindExtensionMethods(typeDeclaration, element, isCaseSensitive);
						if (methods != null) {
							result.AddRange(methods);
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// The receiver becomes the first argument: for list.Where(f) the extension arguments are
		/// (list, f).
		/// </summary>
		private IExpressionCollection GetExtensionMethodArguments(IElement element, IExpressionCollection arguments) {
			if (element == null)
				return null;
			IWithSource memberReferenceElement = element as IWithSource;
			if (memberReferenceElement == null)
				return null;
			IExpression source = memberReferenceElement.Source;
			LiteExpressionCollection extArguments = new LiteExpressionCollection();
			if (source != null) {
				extArguments.Add(source);
			}
			if (arguments != null)
				extArguments.AddRange(arguments);
			return extArguments;
		}
		private string GetLanguageID(IElement element) {
			ILanguageService service = ParserServices.LanguageService;
			return service.GetLanguageID(element);
		}
		/// <summary>
		/// Keeps members named like the expression that are flagged as extension methods.
		/// </summary>
		private IElementCollection FindExtensionMethods(ITypeElement type, IElement element, bool isCaseSensitive) {
			if (type == null || element == null)
				return null;
			string name = LiteModelUtils.GetSignaturePart(element);
			bool hasGenericNameSeparator = LiteModelUtils.HasGenericNameSeparator(name);
			IElementCollection members = LiteModelUtils.FindMembers(type, name, isCaseSensitive, hasGenericNameSeparator);
			if (members == null)
				return null;
			IElementCollection extensionMethods = new IElementCollection();
			int membersCount = members.Count;
			for (int j = 0; j < membersCount; j++) {
				IMethodElement mtd = members[j] as IMethodElement;
				if (mtd != null && mtd.IsExtensionMethod()) {
					extensionMethods.Add(mtd);
				}
			}
			return extensionMethods;
		}
		/// <summary>
		/// Generic extension methods are activated with the receiver included among the arguments,
		/// then filtered with extension-method checking on.
		/// </summary>
		private IElementCollection FilterExtensionMethods(IElementCollection methods, IElement element, IExpressionCollection arguments, bool filterByArguments) {
			if (methods == null || methods.Count == 0 || element == null)
				return null;
			IExpression expression = element as IExpression;
			IExpressionCollection extArguments = GetExtensionMethodArguments(element, arguments);
			if (methods != null && methods.Count > 0) {
				methods = GenericElementActivator.ActivateGenericElements(this, methods, expression, extArguments);
			}
			if (methods != null && methods.Count > 0) {
				return FilterMembers(methods, extArguments, filterByArguments, false, true);
			}
			return null;
		}
		private IElementCollection FindExtensionMethods(INamespaceElement nameSpace, IExpression element, IExpressionCollection arguments, bool isCaseSensitive) {
			if (nameSpace == null)
				return null;
			ITypeElementCollection allTypes = nameSpace.Types;
			IElementCollection types = new IElementCollection();
			types.AddRange(allTypes);
			return FindExtensionMethods(types, element, arguments, isCaseSensitive);
		}
		private IElementCollection FindExtensionMethods(IElementCollection types, IExpression element, IExpressionCollection arguments, bool isCaseSensitive) {
			if (types == null)
				return null;
			IElementCollection extensionMethods = GetExtensionMethods(types, element, arguments, isCaseSensitive);
			if (extensionMethods != null && extensionMethods.Count > 0) {
				return extensionMethods;
			}
			return null;
		}
		/// <summary>
		/// True for modules and static types.
		/// </summary>
		private bool CanContainExtensionMethods(ITypeElement type) {
			return type != null && ((type is IModuleElement) || type.IsStatic);
		}
		/// <summary>
		/// Depth-first over base types with a visited table; interface bases are skipped unless
		/// canCheckInterfaces. Returns the first base whose members with this name include methods
		/// accepting the arguments.
		/// </summary>
		private IElementCollection FindMethodDeclarationsInBaseTypes(Hashtable types, IExpression element, ITypeElement type, string name, IExpressionCollection arguments, bool filterByArguments, bool canCheckInterfaces) {
			if (type == null || name == null)
				return null;
			ITypeElement[] inheritedTypes = ResolveBaseTypes(type);
			if (inheritedTypes == null)
				return null;
			int count = inheritedTypes.Length;
			for (int i = 0; i < count; i++) {
				ITypeElement inhType = inheritedTypes[i];
				if (!canCheckInterfaces && inhType is IInterfaceElement) {
					continue;
				}
				if (types.ContainsKey(inhType)) {
					continue;
				}
				types.Add(inhType, inhType);
				IElementCollection members = FindMembers(inhType, element, name);
				if (members != null && members.Count > 0) {
					IElementCollection methods = GetMemberDeclarationsList(members);
					IElementCollection declarations = FilterMembers(methods, arguments, filterByArguments);
					if (declarations != null && declarations.Count > 0) {
						return declarations;
					}
				}
				IElementCollection subDeclarations = FindMethodDeclarationsInBaseTypes(types, element, inhType, name, arguments, filterByArguments, canCheckInterfaces);
				if (subDeclarations != null && subDeclarations.Count > 0) {
					return subDeclarations;
				}
			}
			return null;
		}
		/// <summary>
		/// Members of implicit variables come first, then elements with parameters; duplicates are
		/// dropped by reference.
		/// </summary>
		private IElementCollection GetMemberDeclarationsList(IElementCollection elements) {
			IElementCollection declarations = new IElementCollection();
			Hashtable ht = new Hashtable();
			IElementCollection implicitVars = GetMembersFromImplicitVariables(elements);
			if (implicitVars != null)
				AddRange(declarations, ht, implicitVars);
			ElementTypeFilter tf = new ElementTypeFilter(typeof(IWithParameters));
			IElementCollection methods = tf.Apply(elements);
			AddRange(declarations, ht, methods);
			return declarations;
		}
		/// <summary>
		/// The lambda's type is inferred by LambdaExpressionInference from its context.
		/// </summary>
		private IElement ResolveLambdaType(IAnonymousMethodExpression expression) {
			LambdaExpressionInference li = new LambdaExpressionInference(this);
			LambdaInferenceResult result = li.Resolve(expression);
			return ResolveType(result.LambdaType);
		}
		private LambdaInferenceResult ResolveLambdaExpression(IAnonymousMethodExpression expression) {
			LambdaExpressionInference li = new LambdaExpressionInference(this);
			return li.Resolve(expression);
		}
		/// <summary>
		/// Relational and logical expressions give Boolean, except bitwise &amp; and |, which also
		/// apply to integers and give their operand type.
		/// </summary>
		private bool IsBooleanBinaryOperatorExpression(IBinaryOperatorExpression expression) {
			if (expression.BinaryOperator == BinaryOperatorType.BitwiseAnd)
				return false;
			if (expression.BinaryOperator == BinaryOperatorType.BitwiseOr)
				return false;
			return expression is IRelationalOperationExpression || expression is ILogicalOperationExpression;
		}
		private bool IsPrimitiveExpression(IExpression expr) {
			return (expr as IPrimitiveExpression) != null;
		}
		/// <summary>
		/// Shortcut when both operands are literals: Boolean for comparisons, String when either is
		/// a string, Char when either is a char, and the language's result type for two integers,
		/// with SByte mapped to Byte. "a" + 1 gives String; 'a' + 1 gives Char. Other literal pairs
		/// give null.
		/// </summary>
		private IElement ResolvePrimitivesBinaryOperator(IBinaryOperatorExpression expression, IExpression left, IExpression right) {
			if (IsBooleanBinaryOperatorExpression(expression)) {
				return Resolve(expression, PrimitiveType.Boolean);
			}
			IPrimitiveExpression leftPrimitive = (IPrimitiveExpression)left;
			IPrimitiveExpression rightPrimitive = (IPrimitiveExpression)right;
			if (leftPrimitive.Value is string || rightPrimitive.Value is string) {
				return Resolve(expression, PrimitiveType.String);
			}
			if (leftPrimitive.Value is char || rightPrimitive.Value is char) {
				return Resolve(expression, PrimitiveType.Char);
			}
			if (PrimitiveTypeUtils.IsIntegerType(leftPrimitive.PrimitiveType) && PrimitiveTypeUtils.IsIntegerType(rightPrimitive.PrimitiveType)) {
				PrimitiveType type = PrimitiveType.Object;
				ILanguageService service = ParserServices.LanguageService;
				if (service != null) {
					type = service.GetBinaryOperatorType(leftPrimitive.PrimitiveType, rightPrimitive.PrimitiveType);
				}
				if (type == PrimitiveType.SByte)
					type = PrimitiveType.Byte;
				return Resolve(expression, type);
			}
			return null;
		}
		/// <summary>
		/// Result type of a binary expression: literal shortcut, user-defined or built-in
		/// operators, null-coalescing, enums, Boolean results, an integer literal with a
		/// non-literal operand, and finally ChooseAppropriateType.
		/// </summary>
		private IElement ResolveBinaryOperatorExpression(IBinaryOperatorExpression expression) {
			if (expression == null)
				return null;
			IExpression left = expression.LeftSide;
			IExpression right = expression.RightSide;
			bool isLeftPrimitive = IsPrimitiveExpression(left);
			bool isRightPrimitive = IsPrimitiveExpression(right);
			if(isLeftPrimitive && isRightPrimitive) {
				IElement type = ResolvePrimitivesBinaryOperator(expression, left, right);
				if(type != null) {
					return type;
				}
			}
			IElement leftType = left != null ? ResolveElementType(left.Resolve(this)) : null;
			IElement rightType = right != null ? ResolveElementType(right.Resolve(this)) : null;
			OperatorResolver resolver = new OperatorResolver(this);
			IElement op = resolver.ResolveBinaryOperator(expression, leftType, rightType);
			if (op != null)
				return op;
			ITypeReferenceExpression leftReference = leftType as ITypeReferenceExpression;
			ITypeReferenceExpression rightReference = rightType as ITypeReferenceExpression;
			// For a ?? b where a is nullable and b resolves to the underlying type, the underlying
			// type is the result: int? a ?? 0 gives int.
			if (leftReference != null && leftReference.IsNullable && expression is INullCoalescingExpression && rightReference == null) {
				IElement leftResolvedType = FindFirstDeclaration(leftReference.Source);
				if (leftResolvedType == rightType) {
					return leftResolvedType;
				}
			}
			if (leftType is IEnumerationElement || rightType is IEnumerationElement) {
				return TypeComparer.ResolveBinaryOperatorWithEnumsType(this, expression.BinaryOperator, left, right);
			}
			if (IsBooleanBinaryOperatorExpression(expression)) {
				return Resolve(expression, PrimitiveType.Boolean);
			}
			// An integer literal next to a typed operand takes the other operand's type: for x + 1
			// the result is the type of x.
			if(isLeftPrimitive && !isRightPrimitive) {
				if(rightType != null) {
					IPrimitiveExpression primitive = (IPrimitiveExpression)left;
					if(PrimitiveTypeUtils.IsIntegerType(primitive.PrimitiveType)){
						return rightType;
					}
				}
			}
			if(!isLeftPrimitive && isRightPrimitive) {
				if(leftType != null) {
					IPrimitiveExpression primitive = (IPrimitiveExpression)right;
					if(PrimitiveTypeUtils.IsIntegerType(primitive.PrimitiveType)){
						return leftType;
					}
				}
			}
			return ChooseAppropriateType(expression, left, right, leftType, rightType);
		}
		/// <summary>
		/// Resolves the operand expression's type, then asks OperatorResolver.
		/// </summary>
		private IElement ResolveUnaryOperatorExpression(IUnaryOperatorExpression expression) {
			IElement exprType = ResolveExpression(expression);
			IElement type = ResolveElementType(exprType);
			return ResolveUnaryOperatorExpression(expression, type);
		}
		private IElement ResolveUnaryOperatorExpression(IUnaryOperatorExpression expression, IElement type) {
			OperatorResolver resolver = new OperatorResolver(this);
			return resolver.ResolveUnaryOperator(expression, type);
		}
		/// <summary>
		/// In languages without implicit pointers, a string-typed result becomes a char pointer
		/// when the project has native compile options, else a pointer to String.
		/// </summary>
		private IElement ResolveLanguagePointerType(IExpression expression, IElement resolved) {
			IProjectElement project = GetProject(expression);
			ILanguageService service = ParserServices.LanguageService;
			if (!service.SupportsImplicitPointers() && IsSystemString(resolved)) {
				if (project != null && project.HasNativeCompileOptions) {
					return LiteModelUtils.CreateTypeReferenceExpression(expression, STR_Char, true, false);
				}
				return LiteModelUtils.CreateTypeReferenceExpression(resolved, true);
			}
			return resolved;
		}
		/// <summary>
		/// True for an implicit local that holds the returned value.
		/// </summary>
		private bool IsImplicitVariable(IElement element) {
			if (element == null)
				return false;
			ILocalDeclaration localDeclaration = element as ILocalDeclaration;
			if (localDeclaration == null)
				return false;
			return localDeclaration.IsImplicit && localDeclaration.IsReturnedValue;
		}
		/// <summary>
		/// Virtual counts as the root of an override chain only when the language service requires
		/// it.
		/// </summary>
		private bool CheckBaseMemberVirtualModifier(IMemberElement target) {
			ILanguageService service = ParserServices.LanguageService;
			bool result = service.CheckBaseMemberVirtualModifier();
			return result && target.IsVirtual;
		}
		#region Caches
		#region Resolve counter
		/// <summary>
		/// Nested calls are counted; only the first creates the per-batch caches and clears the
		/// active project.
		/// </summary>
		public void BeginResolve() {
			lock(this) {
				_ResolveCounter++;
				if (_ResolveCounter == 1) {
					_BaseTypesCache = new Hashtable();
					_ImplicitElements = new Hashtable();
					_LocalDeclarationCaches = new Hashtable();
					_DeclarationsCache = new ResolverDeclarationsCache();
					_ActiveProject = null;
					lock(_FullNameCacheLock) {
						_FullNameCache = new Hashtable();
					}
				}
			}
		}
		/// <summary>
		/// The caches are dropped only when the outermost batch ends; extra calls leave the counter
		/// at zero.
		/// </summary>
		public void EndResolve() {
			lock(this) {
				_ResolveCounter--;
				if (_ResolveCounter <= 0) {
					_ResolveCounter = 0;
					_ActiveProject = null;
					if (_BaseTypesCache != null)
						_BaseTypesCache.Clear();
					_BaseTypesCache = null;
					if (_LocalDeclarationCaches != null)
						_LocalDeclarationCaches.Clear();
					_LocalDeclarationCaches = null;
					if (_DeclarationsCache != null)
						_DeclarationsCache.Clear();
					_DeclarationsCache = null;
					if (_ImplicitElements != null)
						_ImplicitElements.Clear();
					_ImplicitElements = null;
					lock(_FullNameCacheLock) {
						if (_FullNameCache != null)
							_FullNameCache.Clear();
						_FullNameCache = null;
					}
				}
			}
		}
		#endregion
		#endregion
		/// <summary>
		/// Public entry for the type or namespace scope chain, using the element's signature part
		/// as the name.
		/// </summary>
		public IElement FindTypeOrNamespace(IElement element) {
			if (element == null)
				return null;
			return FindTypeOrNamespace(element, LiteModelUtils.GetSignaturePart(element));
		}
		/// <summary>
		/// Returns the type enclosing element. When LiteModelUtils.IsAncestorForType reports the
		/// element as an ancestor reference of that type, the search moves to the next enclosing
		/// type. Lite and activated types are kept; others are replaced by the project-level type
		/// with the same full name when one is found.
		/// </summary>
		public ITypeElement FindParentType(IElement element) {
			if (element == null)
				return null;
			ITypeElement rawParentType = GetParentTypeForElement(element);
			if (rawParentType == null)
				return null;
			if (LiteModelUtils.IsAncestorForType(rawParentType, element))
				return FindParentType(rawParentType);
			if (rawParentType is LiteElement || rawParentType.IsActivatedGeneric)
				return rawParentType;
			ITypeElement parentType = FindElementByFullName(element, rawParentType.FullName) as ITypeElement;
			if (parentType == null)
				return rawParentType;
			return parentType;
		}
		public IFieldElement FindPrototype(IBaseVariable variable) {
			if (variable == null)
				return null;
			IBaseVariable[] prototypes = FindPrototypes(variable);
			if (prototypes == null || prototypes.Length == 0)
				return null;
			return prototypes[0] as IFieldElement;
		}
		/// <summary>
		/// A qualified variable looks among the children of the qualifier's declaration for fields
		/// with its signature; an unqualified field searches the project's namespaces. Entries that
		/// are not fields become null in the converted array.
		/// </summary>
		public IFieldElement[] FindPrototypes(IBaseVariable variable) {
			if (variable == null)
				return null;
			if (variable.NameQualifier != null) {
				IElement declaration = FindFirstDeclaration(variable.NameQualifier);
				if (declaration == null)
					return null;
				string signature = LiteModelUtils.GetSignaturePart(variable, true, false);
				IElementCollection fields = LiteModelUtils.FindElements(declaration.Children, signature);
				if (fields == null || fields.Count == 0)
					return null;
				return (IFieldElement[])fields.ToArray(typeof (IFieldElement));
			}
			IFieldElement field = variable as IFieldElement;
			if (field == null)
				return null;
			IMemberElement[] prototypes = FindMemberPrototypesInProject(field);
			if(prototypes != null) {
				return Array.ConvertAll<IMemberElement, IFieldElement>(prototypes, delegate(IMemberElement input) { return input as IFieldElement; });
			}
			return null;
		}
		/// <summary>
		/// Property accessor elements are their own prototypes. For a qualified accessor whose
		/// qualifier names a property, the name exactly "get" (case-sensitive) gives the getter and
		/// any other name the setter.
		/// </summary>
		[ EditorBrowsable(EditorBrowsableState.Never) ]
			public IElement FindAccessorPrototype(IMethodElement method) {
			if (method == null)
				return null;
			if (method.ElementType == LanguageElementType.PropertyAccessorGet || method.ElementType == LanguageElementType.PropertyAccessorSet)
				return (IMethodPrototypeElement)method;
			if (method.NameQualifier == null)
				return null;
			IElement declaration = FindFirstDeclaration(method.NameQualifier);
			if (declaration == null || !(declaration is IPropertyElement))
				return null;
			IPropertyElement property = (IPropertyElement)declaration;
			if (string.Compare(method.Name, "get", false) == 0) {
				return property.GetMethod;
			}
			else {
				return property.SetMethod;
			}
		}
		public IMethodPrototypeElement FindPrototype(IMethodElement method) {
			IMethodPrototypeElement[] prototypes = FindPrototypes(method);
			return FindMostCompletePrototype(prototypes);
		}
		/// <summary>
		/// Sorts the array in place by optional parameter count and returns the last, so the
		/// prototype with the most optional parameters wins: of counts 0 and 2, the one with 2.
		/// </summary>
		private IMethodPrototypeElement FindMostCompletePrototype(IMethodPrototypeElement[] prototypes) {
			if (prototypes == null || prototypes.Length == 0)
				return null;
			int count = prototypes.Length;
			Array.Sort(prototypes, OptionalParametersCountComparer.Default);
			return prototypes[count - 1];
		}
		/// <summary>
		/// A qualified method looks among its qualifier's children; a method declared in a type is
		/// its own prototype when it is one; others search the project. A null method gives an
		/// empty array and other failures give null.
		/// </summary>
		public IMethodPrototypeElement[] FindPrototypes(IMethodElement method) {
			if (method == null)
				return new IMethodPrototypeElement[0];
			if (method.NameQualifier != null) {
				IElement declaration = FindFirstDeclaration(method.NameQualifier);
				if (declaration == null)
					return null;
				IElementCollection members = LiteModelUtils.FindElements(declaration.Children, LiteModelUtils.GetSignaturePart(method, true, false));
				if (members == null || members.Count == 0)
					return null;
				ElementTypeFilter tf = new ElementTypeFilter(LanguageElementType.Method);
				members = tf.Apply(members);
				IMethodPrototypeElement mtd = FindMatchingMember(members, method) as IMethodPrototypeElement;
				return new IMethodPrototypeElement[] { mtd };
			}
			else if(method.Parent is ITypeElement) {
				if(method is IMethodPrototypeElement) {
					return new IMethodPrototypeElement[] { (IMethodPrototypeElement)method };
				}
			}
			else {
				IMemberElement[] methods = FindMemberPrototypesInProject(method);
				if(methods != null) {
					return Array.ConvertAll<IMemberElement, IMethodPrototypeElement>(methods, delegate(IMemberElement input) { return input as IMethodPrototypeElement; });
				}
			}
			return null;
		}
		/// <summary>
		/// Searches the enclosing namespace, then parent namespaces, then the default namespace.
		/// </summary>
		private IMemberElement[] FindMemberPrototypesInProject(IMemberElement member) {
			IMemberElement[] prototypes = FindPrototypesInCurrentNamespace(member);
			if(prototypes != null && prototypes.Length > 0) {
				return prototypes;
			}
			prototypes = FindPrototypesInParentNamespaces(member);
			if(prototypes != null && prototypes.Length > 0) {
				return prototypes;
			}
			prototypes = FindPrototypesInDefaultNamespace(member);
			if(prototypes != null && prototypes.Length > 0) {
				return prototypes;
			}
			return null;
		}
		/// <summary>
		/// True when the reference's local declaration is an implicit returned-value variable that
		/// is suitable for this reference.
		/// </summary>
		public bool IsImplicitVariableReference(IElement reference) {
			if (reference == null)
				return false;
			IElement declaration = FindLocalDeclaration(reference, LiteModelUtils.GetSignaturePart(reference));
			if (declaration == null)
				return false;
			if (!(declaration is IVariableDeclarationStatement))
				return false;
			IVariableDeclarationStatement local = (IVariableDeclarationStatement)declaration;
			if (!DeclarationTester.IsSuitableForLocalReference(local, reference))
				return false;
			return local.IsImplicit && local.IsReturnedValue;
		}
		public bool IsAttributeMemberAssignment(IExpression expression) {
			return IsAttributeAssignmentLeft(expression) || IsAttributeInitializerLeft(expression);
		}
		/// <summary>
		/// Keeps references inside the method, compared with its snapshot version, that refer to
		/// the implicit returned-value variable.
		/// </summary>
		public IElementCollection GetImplicitVariableReferences(IElementCollection elements, IMethodElement method) {
			if (elements == null)
				return IElementCollection.Empty;
			if (method == null)
				return elements;
			IElement methodElement = LiteModelUtils.FindElementInSnapshotStructure(method);
			IElementCollection result = new IElementCollection();
			int count = elements.Count;
			for (int i = 0; i < count; i++) {
				IElement reference = elements[i];
				if (reference != null && LiteModelUtils.DeclarationsMatch(this, reference.ParentMethod, methodElement) && IsImplicitVariableReference(reference)) {
					result.Add(reference);
				}
			}
			return result;
		}
		/// <summary>
		/// Keeps references outside the method or not referring to the implicit variable; here the
		/// method itself is compared, not its snapshot.
		/// </summary>
		public IElementCollection GetNotImplicitVariableReferences(IElementCollection elements, IMethodElement method) {
			if (elements == null)
				return IElementCollection.Empty;
			if (method == null)
				return elements;
			IElementCollection result = new IElementCollection();
			int count = elements.Count;
			for (int i = 0; i < count; i++) {
				IElement reference = elements[i];
				if (reference != null) {
					if (!LiteModelUtils.DeclarationsMatch(this, reference.ParentMethod, method) || !IsImplicitVariableReference(reference)) {
						result.Add(reference);
					}
				}
			}
			return result;
		}
		/// <summary>
		/// A repeated request for the element currently being searched returns null; the previous
		/// element is restored in finally.
		/// </summary>
		public IElementCollection FindAllElementDeclarations(IElement element) {
			if (_ElementDeclaration == element)
				return null;
			IElement oldElementDeclaration = _ElementDeclaration;
			_ElementDeclaration = element;
			try {
				return FindElementDeclarations(element);
			}
			finally {
				_ElementDeclaration = oldElementDeclaration;
			}
		}
		/// <summary>
		/// Same re-entrancy guard as FindAllElementDeclarations, returning only the first
		/// declaration.
		/// </summary>
		public IElement FindFirstElementDeclaration(IElement element) {
			if (_ElementDeclaration == element)
				return null;
			IElement oldElementDeclaration = _ElementDeclaration;
			_ElementDeclaration = element;
			try {
				IElementCollection declarations = FindElementDeclarations(element);
				if (declarations == null || declarations.Count == 0)
					return null;
				return declarations[0];
			}
			finally {
				_ElementDeclaration = oldElementDeclaration;
			}
		}
		/// <summary>
		/// Dispatches by element kind: call statements, method references, constructor
		/// initializers, object creations, other expressions and attributes each use their own
		/// search. Other elements are their own declaration when DeclarationTester accepts them.
		/// </summary>
		public IElementCollection FindElementDeclarations(IElement element) {
			if (element is IMethodCallStatement) {
				IMethodCallStatement methodCall = element as IMethodCallStatement;
				if (methodCall.Source is IMethodReferenceExpression) {
					IExpressionCollection arguments = methodCall.Arguments;
					return FindMethodDeclarations((IMethodReferenceExpression)methodCall.Source, arguments);
				}
				else if (methodCall.Source != null) {
					// A call whose callee is not a method reference is treated as a delegate
					// invocation, and its return type is returned as the declaration.
					IElement sourceType = ResolveDelegateMethodCallType(methodCall.Source);
					if (sourceType != null) {
						return new IElementCollection { sourceType };
					}
				}
			}
			if (element is IMethodReferenceExpression) {
				IExpressionCollection arguments = GetArguments((IMethodReferenceExpression)(element));
				IElementCollection methodDeclarations = FindMethodDeclarations((IMethodReferenceExpression)element, arguments);
				if (methodDeclarations != null && methodDeclarations.Count > 0)
					return methodDeclarations;
				// When no method matches, a single type, constructor, property or event is
				// accepted; any other result gives null.
				methodDeclarations = FindDeclarationForExpression((IExpression)element);
				if (methodDeclarations != null && methodDeclarations.Count == 1) {
					IElement mtd = methodDeclarations[0];
					if (mtd is ITypeElement)
						return methodDeclarations;
					if (ElementFilters.IsConstructor(mtd))
						return methodDeclarations;
					if (mtd is IPropertyElement)
						return methodDeclarations;
					if (mtd is IEventElement)
						return methodDeclarations;
				}
				return null;
			}
			if (element is IConstructorInitializerElement) {
				IConstructorInitializerElement initializer = (IConstructorInitializerElement)element;
				return FindConstructors(initializer, initializer.Arguments);
			}
			if (element is IObjectCreationExpression) {
				IObjectCreationExpression creation = (IObjectCreationExpression)element;
				// When no constructor matches, the declaration of the created type is returned.
				IElementCollection constructors = FindConstructors(creation, creation.Arguments);
				if (constructors != null && constructors.Count > 0)
					return constructors;
				return FindDeclaration(creation.ObjectType);
			}
			if (element is IExpression) {
				IExpression expression = element as IExpression;
				return FindDeclarationForExpression(expression);
			}
			if (element is IAttributeElement) {
				return FindDeclaration(element);
			}
			else {
				IElementCollection declarations = new IElementCollection();
				if (DeclarationTester.DeclarationIsValid(element)) {
					declarations.Add(element);
				}
				return declarations;
			}
		}
		/// <summary>
		/// Only locals that DeclarationTester finds suitable for this reference are returned.
		/// </summary>
		public IElement FindLocalDeclaration(IElement element) {
			if (element == null)
				return null;
			IElement declaration = FindLocalDeclaration(element, LiteModelUtils.GetSignaturePart(element));
			if (!(declaration is ILocalDeclaration)) {
				return null;
			}
			ILocalDeclaration local = (ILocalDeclaration)declaration;
			if (!DeclarationTester.IsSuitableForLocalReference(local, element))
				return null;
			return local;
		}
		/// <summary>
		/// True when start lies within the translation of its enclosing query.
		/// </summary>
		private bool IsInsideQueryTranslation( IElement start ){
			IQueryExpression expr = start.GetParent(LanguageElementType.QueryExpression) as IQueryExpression;
			if( expr == null ){
				return false;
			}
			IExpression rightSide = expr.Translation;
			if( rightSide == null ){
				return false;
			}
			return start.IsParentedBy(rightSide);
		}
		private bool IsInsideLambdaExpression(IElement start) {
			ILambdaExpression lambda = start.GetParent(LanguageElementType.LambdaExpression) as ILambdaExpression;
			return !(lambda == null);
		}
		/// <summary>
		/// The local cache is not used for C++, inside query translations or inside lambdas; those
		/// cases take the tree walk.
		/// </summary>
		private bool CanUseLocalsCache( IElement start ){
			if( start == null ){
				return true;
			}
			ILanguageService service = ParserServices.LanguageService;
			if (service.IsCPlusPlus) {
				return false;
			}
			if( IsInsideQueryTranslation(start) ){
				return false;
			}
			if (IsInsideLambdaExpression(start)) {
				return false;
			}
			return true;
		}
		/// <summary>
		/// Uses the scope's local cache when allowed and it finds a match; otherwise walks the
		/// tree, with the sibling helper from the resolving cache when one exists.
		/// </summary>
		public IElement FindLocalDeclaration(IElement start, string name) {
			SourceTreeResolver.LocalDeclarationCache declarations = GetLocalDeclarationCache(start);
			SiblingHelper siblingHelper = null;
			IResolvingCache cache = GetResolvingCache();
			if (cache != null) {
				siblingHelper = cache.GetSiblingHelper(start);
			}
			if (declarations == null) {
				return LiteModelUtils.FindLocalDeclaration(start, name, siblingHelper);
			}
			if( CanUseLocalsCache(start) ){
				IElement cachedDeclaration = declarations.FindDeclaration(start, name);
				if (cachedDeclaration != null) {
					return cachedDeclaration;
				}
			}
			return LiteModelUtils.FindLocalDeclaration(start, name, siblingHelper);
		}
		public IElement FindFieldDeclaration(IElement element) {
			return LiteModelUtils.FindFieldDeclaration(element);
		}
		public IElementCollection FindDeclarationForExpression(IExpression expression) {
			IElement sourceType;
			return FindDeclarationForExpression(expression, out sourceType);
		}
		public IElementCollection FindDeclarationForExpression(IExpression expression, bool filterByArguments) {
			IElement sourceType;
			return FindDeclarationForExpression(expression, filterByArguments, out sourceType);
		}
		public IElementCollection FindDeclarationForExpression(IExpression expression, out IElement sourceType) {
			return FindDeclarationForExpression(expression, true, out sourceType);
		}

		/// <summary>
		/// Dispatches by expression kind. References use the qualified search, then extension
		/// methods for method references or references with a resolved source. this and base,
		/// method calls, indexers and member initializers each have their own path.
		/// </summary>
		public IElementCollection FindDeclarationForExpression(IExpression expression, bool filterByArguments, out IElement sourceType) {
			sourceType = null;
			IElementCollection result = new IElementCollection();

			if (expression is IElementReferenceExpression ||
				  expression is IMethodReferenceExpression ||
				  expression is ITypeReferenceExpression) {
				IElementCollection coll = this.FindDeclarationForQualifiedExpression(expression, out sourceType, filterByArguments);
				if (coll != null && coll.Count > 0) {
					return coll;
				}
				if (expression is IMethodReferenceExpression ||
					 (expression is IElementReferenceExpression && sourceType != null)) {
					IExpressionCollection arguments = new LiteExpressionCollection();
					IMethodReferenceExpression refExpr = expression as IMethodReferenceExpression;
					if (refExpr != null) {
						arguments = this.GetArguments(refExpr);
					}
					coll = this.FindExtensionMethodDeclarations(expression, arguments, filterByArguments);
					if (coll != null && coll.Count > 0) {
						return coll;
					}
				}
			}
			else if (expression is IThisReferenceExpression ||
				expression is IBaseReferenceExpression) {
				IElement element = this.FindThisOrBaseReference(expression);
				result = new IElementCollection();
				if (element != null) {
					result.Add(element);
				}
				return result;
			}
			else if (expression is IMethodCallExpression) {
				IMethodCallExpression mce = (IMethodCallExpression)expression;
				IMethodReferenceExpression mre = mce.Source as IMethodReferenceExpression;
				if (mre == null) {
					return result;
				}

				// Method calls are searched without restricting to the current class; on failure
				// the callee reference is resolved as a qualified expression.
				IElementCollection coll = this.FindMethodDeclarations(mre, mce.Arguments, false, filterByArguments);
				if (coll != null && coll.Count > 0) {
					return coll;
				}
				return this.FindDeclarationForQualifiedExpression(mre, out sourceType);
			}
			else if (expression is IIndexerExpression) {
				IIndexerExpression indexer = (IIndexerExpression)expression;
				IElement element = this.FindIndexerDeclaration(indexer);
				if (element != null) {
					result.Add(element);
				}
				return result;
			}
			else if (expression is IMemberInitializerExpression) {
				// A member initializer's name is a member of the type created by the enclosing
				// object creation expression.
				IObjectCreationExpression createExpr = expression.GetParent(LanguageElementType.ObjectCreationExpression) as IObjectCreationExpression;
				if (createExpr == null) {
					return null;
				}
				IElement owner = this.Resolve(createExpr);
				if (owner == null) {
					return null;
				}
				string name = LiteModelUtils.GetSignaturePart(expression);
				return this.FindDeclarationsInContext(owner, expression, name);
			}
			return this.FindDeclarationForQualifiedExpression(expression, out sourceType);
		}

		/// <summary>
		/// Returns a collection containing just the element; empty for null.
		/// </summary>
		public IElementCollection FindAllPartialDeclarations(IElement element) {
			if (element == null)
				return IElementCollection.Empty;

			IElementCollection result = new IElementCollection();
			IProjectElement project = this.GetProject(element);
			if (project == null) {
				result.Add(element);
				return result;
			}

			result.Add(element);
			return result;
		}

		/// <summary>
		/// First declaration found for the expression, or null.
		/// </summary>
		public IElement FindFirstDeclaration(IExpression expression) {
			IElementCollection coll = this.FindDeclarationForExpression(expression);
			if (coll == null || coll.Count == 0) {
				return null;
			}
			return coll[0];
		}

		public IElementCollection FindMethodDeclarations(IMethodReferenceExpression element, IExpressionCollection arguments) {
			return this.FindMethodDeclarations(element, arguments, false);
		}

		public IElementCollection FindMethodDeclarations(IMethodReferenceExpression element, IExpressionCollection arguments, bool searchOnlyInCurrentClass) {
			return this.FindMethodDeclarations((IExpression)element, arguments, searchOnlyInCurrentClass);
		}

		public IElementCollection FindMethodDeclarations(IExpression element, IExpressionCollection arguments, bool searchOnlyInCurrentClass) {
			return this.FindMethodDeclarations(element, arguments, searchOnlyInCurrentClass, true);
		}

		/// <summary>
		/// Without arguments, the call is made with argument filtering off.
		/// </summary>
		public IElementCollection FindMethodDeclarations(IExpression element, bool searchOnlyInCurrentClass) {
			return this.FindMethodDeclarations(element, null, searchOnlyInCurrentClass, false);
		}

		/// <summary>
		/// Adds elements not yet recorded in keys, so duplicates are dropped by reference.
		/// </summary>
		private void AddRange(IElementCollection coll, Hashtable keys, IElementCollection elements) {
			if (coll == null || keys == null || elements == null) {
				return;
			}
			int count = elements.Count;
			for (int i = 0; i < count; ++i) {
				IElement element = elements[i];
				if (!keys.ContainsKey(element)) {
					keys.Add(element, null);
					coll.Add(element);
				}
			}
		}

		/// <summary>
		/// Instance and inherited methods are searched first; extension methods only when none are
		/// found.
		/// </summary>
		public IElementCollection FindMethodDeclarations(IExpression element, IExpressionCollection arguments,
			bool searchOnlyInCurrentClass, bool filterByArguments) {

			if (element == null) {
				return null;
			}
			IElementCollection declarations = this.FindInstanceMemberDeclarations(element, arguments, searchOnlyInCurrentClass, filterByArguments);
			if (declarations != null && declarations.Count > 0) {
				return declarations;
			}
			return this.FindExtensionMethodDeclarations(element, arguments, filterByArguments);
		}

		public IElementCollection FindMethodOrDelegateDeclarations(IExpression element, IExpressionCollection arguments) {
			if (element == null) {
				return null;
			}
			IElementCollection elements = this.FindDeclarationForExpression(element);
			return this.FindMethodOrDelegateDeclarations(elements, arguments);
		}

		/// <summary>
		/// Elements typed by a delegate are replaced in place by that delegate type so they can be
		/// filtered by the delegate's parameters. The given collection is modified.
		/// </summary>
		public IElementCollection FindMethodOrDelegateDeclarations(IElementCollection elements, IExpressionCollection arguments) {
			if (elements == null) {
				return null;
			}
			IElementCollection coll = elements;
			if (coll == null || coll.Count == 0) {
				return null;
			}

			for (int i = 0; i < coll.Count; i++) {
				IElement element = coll[i];
				if (element is IMethodElement) {
					continue;
				}
				IElement type = this.ResolveElementType(element);
				if (type == null) {
					continue;
				}
				if (type is IDelegateElement) {
					coll[i] = type;
				}
			}
			return this.FilterMembers(coll, arguments);
		}

		/// <summary>
		/// The constructors of the created type, filtered by arguments.
		/// </summary>
		public IElementCollection FindConstructors(IObjectCreationExpression element, IExpressionCollection arguments) {
			if (element == null) {
				return null;
			}
			IElement type = element.Resolve(this);
			if (type == null) {
				return null;
			}
			IElementCollection constructors = this.GetConstructorsFromType(type);
			return this.FilterMembers(constructors, arguments);
		}

		/// <summary>
		/// this(...) uses the current class and base(...) the ancestor class.
		/// </summary>
		public IElementCollection FindConstructors(IConstructorInitializerElement element, IExpressionCollection arguments) {
			if (element == null) {
				return null;
			}
			ITypeElement type = null;
			switch (element.Target) {
				case InitializerTarget.ThisClass:
					type = this.FindThisClass(element) as ITypeElement;
					break;
				case InitializerTarget.Ancestor:
					type = this.FindBaseClass(element) as ITypeElement;
					break;
			}
			if (type == null) {
				return null;
			}
			IElementCollection constructors = this.GetConstructorsFromType(type);
			return this.FilterMembers(constructors, arguments);
		}

		public IElementCollection FindConstructors(ITypeElement type, IExpressionCollection arguments) {
			if (type == null) {
				return null;
			}
			IElementCollection constructors = this.GetConstructorsFromType(type);
			return this.FilterMembers(constructors, arguments);
		}

		/// <summary>
		/// The reference is resolved as a type name, and that type's constructors are filtered by
		/// arguments.
		/// </summary>
		public IElementCollection FindConstructors(IMethodReferenceExpression reference, IExpressionCollection arguments) {
			if (reference == null) {
				return null;
			}
			ITypeElement type = this.FindTypeOrNamespace(reference) as ITypeElement;
			if (type == null) {
				return null;
			}
			IElementCollection constructors = this.GetConstructorsFromType(type);
			return this.FilterMembers(constructors, arguments);
		}

		/// <summary>
		/// True when the target's type descends from the declaration's type and both members trace
		/// back to matching base members.
		/// </summary>
		public bool IsDeclarationOverriden(IElement declaration, IElement target) {
			if (declaration == null || target == null)
				return false;

			if (!ElementFilters.IsMember(declaration))
				return false;

			IMemberElement declMember = declaration as IMemberElement;
			if (declMember == null)
				return false;

			IMemberElement targetMember = target as IMemberElement;
			if (targetMember == null)
				return false;

			ITypeElement declType = declaration.ParentType;
			ITypeElement targetType = target.ParentType;
			if (declType == null || targetType == null)
				return false;

			if (!targetType.DescendsFrom(declType))
				return false;

			IMemberElement declBase = this.GetBaseMember(declMember);
			IMemberElement targetBase = this.GetBaseMember(targetMember);
			if (declBase == null || targetBase == null)
				return false;

			return LiteModelUtils.DeclarationsMatch(this, declBase, targetBase, false);
		}

		/// <summary>
		/// Finds the root member of an override chain: virtual (when the language requires it) or
		/// abstract members are their own root, new members have none, and others search their base
		/// types.
		/// </summary>
		public IMemberElement GetBaseMember(IMemberElement target) {
			IMemberElement result = target;
			if (target == null)
				return result;

			if (CheckBaseMemberVirtualModifier(target))
				return target;

			if (target.IsAbstract)
				return target;

			if (target.IsNew)
				return null;

			ITypeElement type = this.GetParentType(target);
			if (type == null)
				return result;
			return GetBaseMember(type, target);
		}

		public IElement FindMatchingMember(IElementCollection members, IMemberElement member) {
			return this.FindMatchingMember(members, member, false);
		}

		/// <summary>
		/// Returns the first member whose parameter signature matches.
		/// </summary>
		public IElement FindMatchingMember(IElementCollection members, IMemberElement member, bool ignoreInterfaceName) {
			if (members == null || members.Count == 0) {
				return null;
			}
			int count = members.Count;
			for (int i = 0; i < count; i++) {
				IMemberElement currentMember = members[i] as IMemberElement;
				if (currentMember == null) {
					continue;
				}
				if (SignatureHelper.SignaturesMatch(this, currentMember as IWithParameters, member as IWithParameters, ignoreInterfaceName)) {
					return currentMember;
				}
			}
			return null;
		}

		public IElementCollection FindMatchingMembers(IElementCollection members, IMemberElement member) {
			return this.FindMatchingMembers(members, member, false);
		}

		/// <summary>
		/// Members with parameters are matched by signature; others by signature part, with case
		/// following the candidate's language.
		/// </summary>
		public IElementCollection FindMatchingMembers(IElementCollection members, IMemberElement member, bool ignoreInterfaceName) {
			if (members == null || members.Count == 0) {
				return null;
			}
			IElementCollection result = new IElementCollection();
			int count = members.Count;
			for (int i = 0; i < count; i++) {
				IMemberElement currentMember = members[i] as IMemberElement;
				if (currentMember == null) {
					continue;
				}
				IWithParameters currentWithParameters = currentMember as IWithParameters;
				IWithParameters memberWithParameters = member as IWithParameters;
				if (currentWithParameters != null && memberWithParameters != null) {
					if (SignatureHelper.SignaturesMatch(this, currentWithParameters, memberWithParameters, ignoreInterfaceName)) {
						result.Add(currentMember);
					}
					continue;
				}
				string currentSig = LiteModelUtils.GetSignaturePart(currentMember);
				string memberSig = LiteModelUtils.GetSignaturePart(member);
				if (String.Compare(currentSig, memberSig, !IsLanguageCaseSensitive(currentMember)) == 0) {
					result.Add(currentMember);
				}
			}
			return result;
		}

		/// <summary>
		/// Keeps only the interfaces among the direct base types.
		/// </summary>
		public ArrayList ResolveAncestorInterfaces(ITypeElement type) {
			ArrayList result = new ArrayList();
			if (type == null) {
				return result;
			}
			ITypeElement[] coll = this.ResolveBaseTypes(type);
			if (coll == null) {
				return result;
			}
			int count = coll.Length;
			for (int i = 0; i < count; i++) {
				if (coll[i] is IInterfaceElement) {
					result.Add(coll[i]);
				}
			}
			return result;
		}

		/// <summary>
		/// The single ancestor of a type: null for System.Object, System.Enum for enums, the
		/// resolved primary ancestor, then the first class or struct (or for interfaces, the first
		/// interface) among secondary ancestors, and finally System.Object.
		/// </summary>
		public IElement ResolveTypeAncestor(ITypeElement type) {
			if (type == null)
				return null;

			if (this.IsSystemObject(type))
				return null;

			if (type is IEnumerationElement) {
				return this.ResolveType(type, "System.Enum");
			}

			ITypeElement executionOrderType = type;
			IElement ancestor = null;

			if (executionOrderType.PrimaryAncestor != null) {
				ancestor = executionOrderType.PrimaryAncestor.Resolve(this);
			}

			if (ancestor == null && executionOrderType.PrimaryAncestor != null &&
				executionOrderType.PrimaryAncestor.Name != null && executionOrderType.PrimaryAncestor.Name.Length > 0) {
				// When resolving the primary ancestor fails, its full signature is resolved as a
				// type name from the type.
				ancestor = this.ResolveType(executionOrderType, executionOrderType.PrimaryAncestor.FullSignature);
			}

			if (ancestor != null)
				return ancestor;

			LiteTypeReferenceExpressionCollection secondaryAncestorsCopy = new LiteTypeReferenceExpressionCollection();

			if (type.ElementType == LanguageElementType.Class ||
				type.ElementType == LanguageElementType.Struct) {
				secondaryAncestorsCopy.AddRange(executionOrderType.SecondaryAncestors);
				ancestor = this.FindAncestorClassOrStruct(executionOrderType, secondaryAncestorsCopy);
				if (ancestor == null) {
					// The references are resolved first; if none is a class or struct, their full
					// signatures are resolved as names.
					ancestor = this.FindAncestorClassOrStruct(executionOrderType, this.GetReferenceFullSignatures(executionOrderType.SecondaryAncestors));
				}

				if (ancestor != null)
					return ancestor;

			}
			else if (type.ElementType == LanguageElementType.Interface) {
				secondaryAncestorsCopy.AddRange(executionOrderType.SecondaryAncestors);
				ancestor = this.FindAncestorInterface(executionOrderType, secondaryAncestorsCopy);
				if (ancestor != null)
					return ancestor;
			}
			return this.ResolveSystemObject(type);
		}

		/// <summary>
		/// Uses the per-batch cache when one exists; otherwise computes the bases every time.
		/// </summary>
		public ITypeElement[] ResolveBaseTypes(ITypeElement type) {
			ITypeElement[] result = this.GetBaseTypesFromCache(type);
			if (result != null) {
				return result;
			}
			result = this.ResolveBaseTypesInternal(type);
			this.AddToBaseTypesCache(type, result);
			return result;
		}

		public ITypeElement[] ResolveAllBaseTypes(ITypeElement type) {
			ArrayList coll = new ArrayList();
			Hashtable keys = new Hashtable();
			this.ResolveAllBaseTypes(coll, keys, type);
			return (ITypeElement[])coll.ToArray(typeof(ITypeElement));
		}

		/// <summary>
		/// Resolves each non-empty name and keeps the ones found.
		/// </summary>
		public ArrayList ResolveList(IElement element, StringCollection simpleNames) {
			ArrayList result = new ArrayList();
			if (element == null || simpleNames == null || simpleNames.Count == 0) {
				return result;
			}
			for (int i = 0; i < simpleNames.Count; i++) {
				string name = simpleNames[i];
				if (name == null || name.Length == 0) {
					continue;
				}
				IElement type = this.ResolveFirst(element, name);
				if (type != null) {
					result.Add(type);
				}
			}
			return result;
		}

		public IElement ResolveFirst(IElement start, string fullName) {
			return this.ResolveFirst(start, fullName, false);
		}

		/// <summary>
		/// First element that Resolve finds for the dotted name, or null.
		/// </summary>
		public IElement ResolveFirst(IElement start, string fullName, bool isNamespace) {
			ArrayList coll = this.Resolve(start, fullName, isNamespace);
			if (coll == null || coll.Count == 0) {
				return null;
			}
			return (IElement)coll[0];
		}

		/// <summary>
		/// Type declarations and namespaces are their own type; other elements go through the
		/// cached resolution.
		/// </summary>
		public IElement ResolveElementType(IElement element) {
			if (element == null) {
				return null;
			}
			if (LiteModelUtils.IsTypeDeclaration(element)) {
				return element;
			}
			if (LiteModelUtils.IsNamespace(element)) {
				return element;
			}
			return this.ResolveElementTypeInternal(element);
		}

		/// <summary>
		/// True when start is the member part of a reference whose source names a type or
		/// namespace.
		/// </summary>
		private bool HasNamespaceOrTypeReferenceSource(IElement start) {
			if (start == null) {
				return false;
			}
			IReferenceExpression r = start as IReferenceExpression;
			if (r == null) {
				return false;
			}
			IReferenceExpression source = r.Source as IReferenceExpression;
			if (source == null) {
				return false;
			}
			IElement actualSource = this.FindFirstElementDeclaration(source);
			return ElementFilters.IsTypeOrNamespace(actualSource);
		}

		/// <summary>
		/// Decides whether a name whose declaration is type is used as a type rather than as a
		/// member: when a member has the same name as its type, Color.Red may mean either. A member
		/// with the name takes the type reading only if it has this type and the next name is a
		/// static, const, enum or type member of the type.
		/// </summary>
		public bool IsTypeReference(IElement type, IElement start) {
			if (type == null || start == null) {
				return false;
			}
			if (start is ITypeReferenceExpression) {
				return true;
			}
			if (ElementFilters.IsLocal(type)) {
				return false;
			}
			string typeName = LiteModelUtils.GetSignaturePart(type);
			string parentName = GetParentReferenceExpressionName(start);
			if (ElementFilters.IsType(type)) {
				if (this.HasNamespaceOrTypeReferenceSource(start)) {
					return true;
				}
				IElementCollection typeDecls = this.FindAllMembersExceptConstructors(start, null, typeName);
				if (typeDecls == null || typeDecls.Count == 0) {
					return true;
				}
				IElementCollection types = ElementFilters.Type.Apply(typeDecls);
				if (types != null && types.Count > 0) {
					return true;
				}
				IElement matchingMember = this.FindMemberByReturnType(typeDecls, type);
				if (matchingMember == null) {
					return false;
				}
				if (parentName == null || parentName.Length == 0) {
					return false;
				}
				IElementCollection downMembers = this.FindAllMembers(type, null, parentName);
				return this.ContainsTypeAccessedElement(downMembers);
			}
			// For a member, the type reading requires its type to have the member's name and the
			// following name to be reachable through that type.
			IElement typeDecl = this.ResolveElementType(type);
			if (typeDecl == null) {
				return false;
			}
			bool isCaseSensitive = LiteModelUtils.IsCaseSensitive(start);
			if (!LiteModelUtils.NamesMatch(typeDecl, typeName, isCaseSensitive)) {
				return false;
			}
			if (parentName == null || parentName.Length == 0) {
				return false;
			}
			IElementCollection allMembers = this.FindAllMembers(typeDecl, null, parentName);
			return this.ContainsTypeAccessedElement(allMembers);
		}

		/// <summary>
		/// Case rules come from the caller.
		/// </summary>
		private ITypeElement ResolveCoreType(string typeName, bool isCaseSensitive) {
			return this.FindElementInCoreAssembly(typeName, isCaseSensitive);
		}

		/// <summary>
		/// Looks the full name up in the core assembly using start's case rule.
		/// </summary>
		public ITypeElement ResolveCoreType(IElement start, string typeName) {
			bool isCaseSensitive = this.IsLanguageCaseSensitive(start);
			return this.FindElementInCoreAssembly(typeName, isCaseSensitive);
		}

		public ITypeElement ResolveSystemObject(IElement start) {
			return this.ResolveCoreType(start, PrimitiveTypeUtils.GetFullTypeName(PrimitiveType.Object));
		}

		public ITypeElement ResolveSystemString(IElement start) {
			return this.ResolveCoreType(start, PrimitiveTypeUtils.GetFullTypeName(PrimitiveType.String));
		}

		public ITypeElement ResolveSystemArray(IElement start) {
			return this.ResolveCoreType(start, "System.Array");
		}

		public ITypeElement ResolveSystemValueType(IElement start) {
			return this.ResolveCoreType(start, "System.ValueType");
		}

		public ITypeElement ResolveSystemEnumType(IElement start) {
			return this.ResolveCoreType(start, "System.Enum");
		}

		public ITypeElement ResolveSystemDelegateType(IElement start) {
			return this.ResolveCoreType(start, "System.Delegate");
		}

		public ITypeElement ResolveSystemMultiCastDelegateType(IElement start) {
			return this.ResolveCoreType(start, "System.MulticastDelegate");
		}

		public ITypeElement ResolveSystemNullable(IElement start) {
			return this.ResolveCoreType(start, "System.Nullable`1");
		}

		public ITypeElement ResolveSystemGenericIEnumerable(IElement start) {
			return this.ResolveCoreType(start, "System.Collections.Generic.IEnumerable`1");
		}

		public IElement ResolveType(ITypeReferenceExpression typeRef) {
			return this.ResolveExpression(typeRef);
		}

		/// <summary>
		/// A type declaration with the requested name is returned as is. Otherwise the name is
		/// mapped to its full name by the language; with a project, primitive names come from the
		/// core assembly, and any other name goes through the alias, type and namespace search.
		/// </summary>
		public IElement ResolveType(IElement start, string typeName) {
			if (start == null || typeName == null || typeName.Length == 0) {
				return null;
			}
			bool isCaseSensitive = this.IsLanguageCaseSensitive(start);
			if (LiteModelUtils.IsTypeDeclaration(start)) {
				if (LiteModelUtils.NamesMatch(LiteModelUtils.GetSignaturePart(start), typeName, isCaseSensitive)) {
					return start;
				}
			}
			IProjectElement project = this.GetProject(start);
			IElement result = null;
			string languageId = this.LanguageService.GetLanguageID(start);
			string fullTypeName = this.LanguageService.GetFullTypeName(typeName, languageId);
			if (project != null) {
				if (PrimitiveTypeUtils.IsPrimitiveType(fullTypeName)) {
					result = this.ResolveCoreType(fullTypeName, isCaseSensitive);
				}
				else {
					result = this.FindAliasOrTypeOrNamespace(start, fullTypeName);
				}
			}
			else if (project == null) {
				result = this.FindAliasOrTypeOrNamespace(start, fullTypeName);
			}
			else {
				result = this.FindInProjectByFullName(start, fullTypeName, isCaseSensitive);
			}
			return result;
		}

		/// <summary>
		/// Resolves each non-empty name to a type; names that are not types are dropped.
		/// </summary>
		public ArrayList ResolveBaseTypesList(IElement element, StringCollection simpleNames) {
			ArrayList result = new ArrayList();
			if (element == null || simpleNames == null || simpleNames.Count == 0) {
				return result;
			}
			for (int i = 0; i < simpleNames.Count; i++) {
				string name = simpleNames[i];
				if (name == null || name.Length == 0) {
					continue;
				}
				ITypeElement type = this.ResolveType(element, name) as ITypeElement;
				if (type != null) {
					result.Add(type);
				}
			}
			return result;
		}

		/// <summary>
		/// Each reference is resolved through ResolveExpression, or through its own Resolve when
		/// that gives null; unresolved references are dropped.
		/// </summary>
		public ArrayList ResolveBaseTypesList(IElement element, ITypeReferenceExpression[] bases) {
			ArrayList result = new ArrayList();
			if (element == null || bases == null || bases.Length == 0) {
				return result;
			}
			int count = bases.Length;
			for (int i = 0; i < count; i++) {
				ITypeReferenceExpression current = bases[i];
				if (current == null) {
					continue;
				}
				IElement type = this.ResolveExpression(current);
				if (type == null) {
					type = current.Resolve(this);
				}
				if (type != null) {
					result.Add(type);
				}
			}
			return result;
		}

		/// <summary>
		/// Copies the collection into an array for the array overload.
		/// </summary>
		public ArrayList ResolveBaseTypesList(IElement element, ITypeReferenceExpressionCollection bases) {
			if (bases == null) {
				return new ArrayList();
			}
			ITypeReferenceExpression[] bases2 = new ITypeReferenceExpression[bases.Count];
			for (int i = 0; i < bases.Count; ++i) {
				bases2[i] = bases[i];
			}
			return this.ResolveBaseTypesList(element, bases2);
		}

		/// <summary>
		/// When the expression names a method group, the delegate type expected by its context is
		/// returned.
		/// </summary>
		private IElement TryResolveMethodGroupType(IExpression expression) {
			if (expression == null) {
				return null;
			}
			IElement type = this.ResolveMethodGroup(expression);
			if (type == null) {
				return null;
			}
			return MemberWithParametersSearcher.FindDelegateInContext(this, expression);
		}

		/// <summary>
		/// A method group resolves to its context's delegate type; otherwise the first declaration
		/// found, including extension methods when the source resolved, gives the type.
		/// </summary>
		public IElement Resolve(IElementReferenceExpression expression) {
			if (expression == null) {
				return null;
			}
			IElement methodGroupType = this.TryResolveMethodGroupType(expression);
			if (methodGroupType != null) {
				return methodGroupType;
			}
			IElement sourceType;
			IElementCollection coll = this.FindDeclarationForQualifiedExpression(expression, out sourceType);
			if (coll == null || coll.Count == 0) {
				if (sourceType != null) {
					coll = this.FindExtensionMethodDeclarations(expression, null, true);
				}
			}
			if (coll == null || coll.Count == 0) {
				return null;
			}
			IElement element = coll[0];
			return this.ResolveElementType(element);
		}

		public ArrayList Resolve(IElement start, string fullName) {
			return this.Resolve(start, fullName, false);
		}

		/// <summary>
		/// Access operators are normalised, then the dotted name is resolved one segment at a time:
		/// the first in scope, each later one as a member of every result so far. For A.B, all
		/// declarations of A are found and B is looked up in each. ResolveUsingFullName is the
		/// fallback.
		/// </summary>
		public ArrayList Resolve(IElement start, string fullName, bool isNamespace) {
			if (fullName == null || fullName == string.Empty) {
				return null;
			}
			fullName = SourceModelUtils.ReplaceAccessOperators(fullName);
			IElementCollection lastCollection = new IElementCollection();
			string[] names = fullName.Split('.');
			string name = string.Empty;
			int length = names.Length;
			for (int i = 0; i < length; ++i) {
				name = names[i];
				if (i == 0) {
					lastCollection = this.FindDeclarations(start, start as IExpression, name, isNamespace);
				}
				else {
					lastCollection = this.FindDeclarationsInContext(lastCollection, start as IExpression, name);
				}
			}
			ArrayList result = null;
			if (lastCollection != null) {
				result = new ArrayList(lastCollection);
			}
			if (result == null || result.Count == 0) {
				result = this.ResolveUsingFullName(start, fullName);
			}
			return result;
		}

		public IMethodElement FindRealization(IMethodPrototypeElement prototype) {
			if (prototype == null) {
				return null;
			}
			return null;
		}

		/// <summary>
		/// An unqualified attribute name is searched without an expression, which allows caching; a
		/// qualified one is searched in the qualifier's declarations. The first result must derive
		/// from System.Attribute.
		/// </summary>
		private ITypeElement FindAttributeDeclaration(IAttributeElement attribute, string name) {
			IElementCollection list = null;
			IExpression qualifier = attribute.Qualifier;
			if (qualifier == null) {
				list = this.FindDeclarations(attribute, null, name);
				if (list == null || list.Count == 0) {
					return null;
				}
			}
			else {
				IElementCollection qualifierDeclarations = this.FindDeclarationForExpression(qualifier);
				list = this.FindDeclarationsInContext(qualifierDeclarations, qualifier, name);
				if (list == null || list.Count == 0) {
					return null;
				}
			}
			return this.GetAttributeDeclaration(list);
		}

		private ITypeElement GetAttributeDeclaration(IElementCollection coll) {
			if (coll == null || coll.Count == 0) {
				return null;
			}
			ITypeElement result = coll[0] as ITypeElement;
			if (result == null || !result.Is("System.Attribute")) {
				return null;
			}
			return result;
		}

		/// <summary>
		/// Tries the name as written, then with "Attribute" appended when absent, then always
		/// appended. [Obsolete] tries Obsolete and ObsoleteAttribute; [FooAttribute] tries
		/// FooAttribute and then FooAttributeAttribute.
		/// </summary>
		public IElement FindAttributeDeclaration(IElement element) {
			if (element == null || !(element is IAttributeElement)) {
				return null;
			}
			IAttributeElement attribute = (IAttributeElement)element;
			string attributeName = FormAttributeName(attribute, AttributeSyffixAppendOptions.DoNotAppend);
			ITypeElement result = this.FindAttributeDeclaration(attribute, attributeName);
			if (result != null) {
				return result;
			}
			string attributeSyffixed = FormAttributeName(attribute, AttributeSyffixAppendOptions.AppendIfAbsent);
			if (attributeSyffixed != attributeName) {
				result = this.FindAttributeDeclaration(attribute, attributeSyffixed);
				if (result != null) {
					return result;
				}
			}
			string attributeSyffixedForced = FormAttributeName(attribute, AttributeSyffixAppendOptions.Always);
			if (attributeSyffixedForced == attributeName) {
				return null;
			}
			return this.FindAttributeDeclaration(attribute, attributeSyffixedForced);
		}

		public IElementCollection FilterMembers(IElementCollection members, IExpressionCollection arguments) {
			return this.FilterMembers(members, arguments, true);
		}

		/// <summary>
		/// Taking an address gives a pointer type in languages without implicit pointers, and for
		/// value types in other languages; otherwise the type itself.
		/// </summary>
		public IElement Resolve(IAddressOfExpression expression) {
			if (expression == null) {
				return null;
			}
			IExpression source = expression.Expression;
			if (source == null) {
				return null;
			}
			IElement type = source.Resolve(this);
			IElement resultType = this.ResolveElementType(type);
			ILanguageService service = ParserServices.LanguageService;
			if (!service.SupportsImplicitPointers()) {
				return LiteModelUtils.CreateTypeReferenceExpression(resultType, true, false);
			}
			if (DefaultValueGenerator.IsValueType(resultType as ITypeElement)) {
				return LiteModelUtils.CreateTypeReferenceExpression(resultType, true, false);
			}
			return resultType;
		}

		/// <summary>
		/// True for an element type reference without a base type, as written for new[] { ... }.
		/// </summary>
		private bool IsImplicitArrayType(ITypeReferenceExpression typeRef) {
			if (typeRef == null) {
				return false;
			}
			return typeRef.HasElementType && typeRef.BaseType == null;
		}

		/// <summary>
		/// Infers the best common type of the initializers and makes an array of it.
		/// </summary>
		private IElement ResolveImplicitArrayType(IArrayCreateExpression expression) {
			if (expression == null) {
				return null;
			}
			IArrayInitializerExpression init = expression.Initializer;
			if (init == null) {
				return null;
			}
			IExpressionCollection inits = init.Initializers;
			TypeInference inference = new TypeInference();
			ITypeReferenceExpression refExpr = inference.InferBestCommonType(inits);
			if (refExpr == null) {
				return null;
			}
			ITypeElement type = this.ResolveType(refExpr) as ITypeElement;
			return this.CreateArrayType(expression, type);
		}

		/// <summary>
		/// The rank is the number of dimension expressions, or 1 when none are written: new
		/// int[2,3] gives rank 2.
		/// </summary>
		private IElement CreateArrayType(IArrayCreateExpression expression, ITypeElement type) {
			if (type == null) {
				return null;
			}
			int dimension = 1;
			IExpressionCollection dimensions = expression.Dimensions;
			if (dimensions != null && dimensions.Count > 0) {
				dimension = dimensions.Count;
			}
			return LiteModelUtils.CreateArrayType(type, dimension);
		}

		/// <summary>
		/// A base type with an element type or nullable is returned as is, unless it is an implicit
		/// array; otherwise an array of the resolved base type is built.
		/// </summary>
		public IElement Resolve(IArrayCreateExpression expression) {
			if (expression == null) {
				return null;
			}
			IExpression baseType = expression.BaseType;
			if (baseType == null) {
				return null;
			}
			if (baseType is ITypeReferenceExpression) {
				ITypeReferenceExpression typeRef = (ITypeReferenceExpression)baseType;
				if (typeRef.HasElementType || typeRef.IsNullable) {
					if (this.IsImplicitArrayType(typeRef)) {
						return this.ResolveImplicitArrayType(expression);
					}
					return typeRef;
				}
			}
			ITypeElement type = baseType.Resolve(this) as ITypeElement;
			return this.CreateArrayType(expression, type);
		}

		public IElement Resolve(IArgumentDirectionExpression expression) {
			if (expression == null) {
				return null;
			}
			IExpression source = expression.Expression;
			if (source == null) {
				return null;
			}
			IElement element = source.Resolve(this);
			return this.ResolveElementType(element);
		}

		/// <summary>
		/// An assignment has the type of its left side.
		/// </summary>
		public IElement Resolve(IAssignmentExpression expression) {
			if (expression == null) {
				return null;
			}
			IExpression source = expression.LeftSide;
			if (source == null) {
				return null;
			}
			IElement element = source.Resolve(this);
			return this.ResolveElementType(element);
		}

		public IElement Resolve(ICheckedExpression expression) {
			if (expression == null) {
				return null;
			}
			IExpression source = expression.Expression;
			if (source == null) {
				return null;
			}
			IElement element = source.Resolve(this);
			return this.ResolveElementType(element);
		}

		/// <summary>
		/// default(T) has the type T.
		/// </summary>
		public IElement Resolve(IDefaultValueExpression expression) {
			if (expression == null) {
				return null;
			}
			ITypeReferenceExpression typeRef = expression.TypeReference;
			if (typeRef == null) {
				return null;
			}
			IElement type = typeRef.Resolve(this);
			return this.ResolveElementType(type);
		}

		public IElement Resolve(IArrayInitializerExpression expression) {
			return null;
		}

		public IElement Resolve(IAnonymousMethodExpression expression) {
			return this.ResolveLambdaType(expression);
		}

		public IElement Resolve(ILambdaExpression expression) {
			return this.ResolveLambdaType(expression);
		}

		/// <summary>
		/// When both branches resolve, the true branch's type is used; when one fails, the other's
		/// is used.
		/// </summary>
		public IElement Resolve(IConditionalExpression expression) {
			if (expression == null) {
				return null;
			}
			IExpression trueExpr = expression.TrueExpression;
			IElement trueType = null;
			if (trueExpr != null) {
				trueType = trueExpr.Resolve(this);
			}

			IExpression falseExpr = expression.FalseExpression;
			IElement falseType = null;
			if (falseExpr != null) {
				falseType = falseExpr.Resolve(this);
			}

			if (trueType == null) {
				return this.ResolveElementType(falseType);
			}
			if (falseType == null) {
				return this.ResolveElementType(trueType);
			}

			return this.ResolveElementType(trueType);
		}

		public IElement Resolve(IUncheckedExpression expression) {
			if (expression == null) {
				return null;
			}
			IExpression source = expression.Expression;
			if (source == null) {
				return null;
			}
			IElement element = source.Resolve(this);
			return this.ResolveElementType(element);
		}

		/// <summary>
		/// Uses an operator result when one is found, else Boolean when there is no operand, else
		/// the operand's type.
		/// </summary>
		public IElement Resolve(ILogicalInversionExpression expression) {
			if (expression == null) {
				return null;
			}
			IElement inverseOperatorType = this.ResolveUnaryOperatorExpression(expression);
			if (inverseOperatorType != null) {
				return inverseOperatorType;
			}
			IExpression source = expression.Expression;
			if (source == null) {
				return this.Resolve(expression, PrimitiveType.Boolean);
			}
			return source.Resolve(this);
		}

		/// <summary>
		/// Falls back to the left side's type, or Boolean without a left side.
		/// </summary>
		public IElement Resolve(ILogicalOperationExpression expression) {
			if (expression == null) {
				return null;
			}
			IElement operatorType = this.ResolveBinaryOperatorExpression(expression);
			if (operatorType != null) {
				return operatorType;
			}
			IExpression source = expression.LeftSide;
			if (source == null) {
				return this.Resolve(expression, PrimitiveType.Boolean);
			}
			return source.Resolve(this);
		}

		/// <summary>
		/// Relational expressions are Boolean unless an operator overload gives another type.
		/// </summary>
		public IElement Resolve(IRelationalOperationExpression expression) {
			if (expression == null) {
				return null;
			}
			IElement operatorType = this.ResolveBinaryOperatorExpression(expression);
			if (operatorType != null) {
				return operatorType;
			}
			return this.Resolve(expression, PrimitiveType.Boolean);
		}

		public IElement Resolve(IParenthesizedExpression expression) {
			if (expression == null) {
				return null;
			}
			IExpression source = expression.Expression;
			if (source == null) {
				return null;
			}
			IElement element = this.ResolveExpression(source);
			return this.ResolveElementType(element);
		}

		/// <summary>
		/// Builds a property for an anonymous type: new { A = x } gives A of x's type and new { y }
		/// gives y of y's type. The resolved type is stored on the wrapper so it need not be
		/// resolved again.
		/// </summary>
		private LiteMemberElement GetAnonymousTypeMember(IExpression expression) {
			if (expression == null) {
				return null;
			}
			string name = expression.Name;
			IElement type = null;
			IMemberInitializerExpression mie = expression as IMemberInitializerExpression;
			if (mie != null) {
				IExpression value = mie.Value;
				if (value != null) {
					type = this.ResolveExpression(value);
				}
			}
			else {
				type = this.ResolveExpression(expression);
			}
			LiteTypeReferenceExpression r = LiteModelUtils.CreateTypeReferenceExpression(type) as LiteTypeReferenceExpression;
			LiteTypeReferenceExpressionWrapper wrapper = new LiteTypeReferenceExpressionWrapper(r);
			wrapper.ResolvedType = type;
			return new LitePropertyElement(name, wrapper);
		}

		/// <summary>
		/// Inside a query, the anonymous type is parented to the query so lookups from it run in
		/// query scope.
		/// </summary>
		private IElement GetParentForObjectInitializer(IObjectInitializerExpression init) {
			if (init == null) {
				return null;
			}

			IElement queryParent = init.GetParent(LanguageElementType.QueryExpression);
			if (queryParent != null) {
				return queryParent;
			}

			return init;
		}

		/// <summary>
		/// Builds a new lite anonymous type on each call with one property per initializer.
		/// </summary>
		private IElement ResolveAnonymousType(IObjectInitializerExpression init) {
			if (init == null) {
				return null;
			}
			LiteAnonymousTypeElement result = new LiteAnonymousTypeElement();
			IElement parent = this.GetParentForObjectInitializer(init);
			result.SetParent(parent);
			IExpressionCollection coll = init.Initializers;
			int count = coll.Count;
			for (int i = 0; i < count; ++i) {
				IExpression current = coll[i];
				if (current == null) {
					continue;
				}
				LiteMemberElement member = this.GetAnonymousTypeMember(current);
				if (member == null) {
					continue;
				}
				result.AddMember(member);
			}
			return result;
		}

        #region Resolving
        #region IObjectCreationExpression...
        /// <summary>
        /// In languages with root members, a call through a built-in type name is a cast to that
        /// type: int(x) gives int.
        /// </summary>
        private IElement ResolveMethodCallTypeCast(IMethodCallExpression expression) {
            if(expression == null)
                return null;

            IReferenceExpression reference = expression.Source as IReferenceExpression;
            if(reference == null)
                return null;

            ILanguageService langService = ParserServices.LanguageService;
            if(!langService.SupportsRootMembers())
                return null;

            string name = reference.Name;
            if(langService.IsBuiltInType(name)) {
                string typeName = langService.GetFullTypeName(name);
                return ResolveType(expression, typeName);
            }
            return null;
        }
        /// <summary>
        /// Without an object type, an initializer makes an anonymous type. In languages without
        /// implicit pointers the created type is wrapped in a reference; C++ native creations pass
        /// false as the last flag.
        /// </summary>
        public IElement Resolve(IObjectCreationExpression expression) {
            if(expression == null)
                return null;

            IExpression creationType = expression.ObjectType;
            if(creationType == null) {
                IObjectInitializerExpression objectInitializer = expression.ObjectInitializer;
                if(objectInitializer != null) {
                    return ResolveAnonymousType(objectInitializer);
                }
                return null;
            }

            IElement elem = ResolveExpression(creationType);
            if(elem == null)
                return null;
            ILanguageService langauge = ParserServices.LanguageService;
            bool needPointer = true;
            if(langauge.IsCPlusPlus && !(expression is ManagedObjectCreationExpression) && !(expression is LiteElement))
                needPointer = false;
            if(!langauge.SupportsImplicitPointers()) {
                return LiteModelUtils.CreateTypeReferenceExpression(elem, true, needPointer);
            }
            return elem;
        }
        #endregion
        #region ITypeCastExpression...
        /// <summary>
        /// A cast has the type it names.
        /// </summary>
        public IElement Resolve(ITypeCastExpression expression) {
            if(expression == null)
                return null;

            IExpression typeRef = expression.TypeReference;
            if(typeRef == null)
                return null;

            return ResolveExpression(typeRef);
        }
        #endregion

        #region IConditionalTypeCast...
        /// <summary>
        /// The conditional cast has the type on its right side.
        /// </summary>
        public IElement Resolve(IConditionalTypeCast expression) {
            if(expression == null)
                return null;

            IExpression typeRef = expression.RightSide;
            if(typeRef == null)
                return null;

            return ResolveExpression(typeRef);
        }
        #endregion

        #region ITypeCheckExpression...
        public IElement Resolve(ITypeCheckExpression expression) {
            if(expression == null) return null;

            return Resolve(expression, PrimitiveType.Boolean);
        }
        #endregion

        #region ITypeReferenceExpression...
        /// <summary>
        /// Resolves a type reference. Anonymous type references return their type. An unqualified
        /// name is resolved from the resolve point and must be a type, namespace or typedef.
        /// global:: and alias:: prefixes are handled, element and nullable types are returned as
        /// they are, and a qualified name is looked up in its source.
        /// </summary>
        public IElement Resolve(ITypeReferenceExpression expression) {
            if(expression == null) return null;

            IAnonymousTypeReferenceExpression anonymousExpression = expression as IAnonymousTypeReferenceExpression;
            if(anonymousExpression != null)
                return anonymousExpression.AnonymousType;

            IElement scope = GetResolvePoint(expression);
            anonymousExpression = scope as IAnonymousTypeReferenceExpression;
            if(anonymousExpression != null)
                return anonymousExpression.AnonymousType;
            IExpression src = expression.Source;
            if(src == null) {
                IElement result = ResolveType(scope, LiteModelUtils.GetSignaturePart(expression));
                if(result == null)
                    result = FindFirstElementDeclaration(expression);

                // A typedef field resolves to its declared type; any other non-type result is
                // rejected.
                if(!ElementFilters.IsTypeOrNamespace(result)) {
                    IFieldElement field = result as IFieldElement;
                    if(field != null && field.IsTypeDef)
                        result = ResolveElementTypeDeclaration(field);
                    else
                        return null;
                }
                return GenericElementActivator.ActivateGenericElementIfNeeded(this, result, expression);
            }

            if(SourceModelUtils.IsGlobalReferenceExpression(src as IReferenceExpression)) {
                IElement result = FindElementByFullName(scope, LiteModelUtils.GetSignaturePart(expression));
                if(result == null || !ElementFilters.IsTypeOrNamespace(result))
                    return null;
                return GenericElementActivator.ActivateGenericElementIfNeeded(this, result, expression);
            }

            IQualifiedAliasExpression qualifiedAlias = src as IQualifiedAliasExpression;
            if(qualifiedAlias != null) {
                IElementCollection le = FindExpressionDeclarationInAlias(qualifiedAlias, expression);
                if(le != null && le.Count > 0) {
                    return le[0];
                }
            }

            if(expression.HasElementType || expression.IsNullable)
                return expression;


            IElement res = ResolveExpression(src);
            if(res != null) {
                string sig = LiteModelUtils.GetSignaturePart(expression);
                IElementCollection de = FindDeclarationsInContext(res, expression, sig);
                if(de != null && de.Count > 0) {
                    // We need to resolve generic elements as well.
                    return GenericElementActivator.ActivateGenericElementIfNeeded(this, de[0], expression);
                }
                if(res is INamespaceElement) {
                    INamespaceElement ns = (INamespaceElement)res;
                    IElement elem = FindElementByFullName(expression, GetFullName(ns.FullName, sig));
                    if(elem != null)
                        return GenericElementActivator.ActivateGenericElementIfNeeded(this, elem, expression);
                }
            }

            // the full qualified signature is clean and could not be resolved from src 
            // we should try to find a match w/o any contectual information
            if(QualifiedExpressionHelper.HasCleanReferences(expression)) {
                IElement elem = FindElementByFullName(scope, expression.FullSignature);
                if(elem != null) {
                    // We need to resolve generic elements as well.
                    return GenericElementActivator.ActivateGenericElementIfNeeded(this, elem, expression);
                }
            }
            return null;
        }
        #endregion
        #region ITypeReferenceEX....
        /// <summary>
        /// Maps a primitive type to its declaration in the core assembly.
        /// </summary>
        public IElement Resolve(IElement start, PrimitiveType type) {
            if(start == null)
                return null;
            string typeName = PrimitiveTypeUtils.GetFullTypeName(type);
            return ResolveCoreType(start, typeName);
        }
        #endregion
        #region IPrimitiveExpression....
        /// <summary>
        /// Literals take their primitive type, adjusted to a pointer for strings in some languages.
        /// </summary>
        public IElement Resolve(IPrimitiveExpression expression) {
            if(expression == null)
                return null;

            IElement elem = Resolve(expression, expression.PrimitiveType);
            return ResolveLanguagePointerType(expression, elem);
        }
        #endregion
        #region IThisReferenceExpression....
        public IElement Resolve(IThisReferenceExpression expression) {
            if(expression == null)
                return null;
            return FindThisReference(expression);
        }
        #endregion
        #region IBaseReferenceExpression....
        public IElement Resolve(IBaseReferenceExpression expression) {
            if(expression == null)
                return null;
            return FindBaseReference(expression);
        }
        #endregion
        #region IIndexerExpresion....
        /// <summary>
        /// An indexer expression has the type of the indexer or element found.
        /// </summary>
        public IElement Resolve(IIndexerExpression expression) {
            IElement decl = FindIndexerDeclaration(expression);
            if(decl != null) {
                return ResolveElementType(decl);
            }
            return null;
        }
        #endregion
        #region IIsExpression....
        public IElement Resolve(ITypeOfIsExpression expression) {
            if(expression == null)
                return null;

            return Resolve(expression, PrimitiveType.Boolean);
        }
        #endregion
        #region ISizeOfExpression....
        public IElement Resolve(ISizeOfExpression expression) {
            if(expression == null)
                return null;

            return Resolve(expression, PrimitiveType.Int32);
        }
        #endregion
        #region IUnaryOperatorExpression....
        /// <summary>
        /// Operator overloads come first. Incrementing or decrementing keeps the operand's type,
        /// pointers included; other operators on a pointer work on the pointee type. Other
        /// operators promote primitive types through ChooseAppropriateType.
        /// </summary>
        public IElement Resolve(IUnaryOperatorExpression expression) {
            if(expression == null)
                return null;

            IExpression operand = expression.Expression;
            if(operand == null)
                return null;

            IElement elem = ResolveExpression(operand);
            IElement type = ResolveElementType(elem);
            IElement isResult = ResolveUnaryOperatorExpression(expression, type);
            if(isResult != null)
                type = isResult;
            ITypeReferenceExpression tr = type as ITypeReferenceExpression;
            if(tr != null && IsComplexPointer(tr)) {
                if(expression is IUnaryIncrementExpression || expression is IUnaryDecrementExpression)
                    return type;
                type = ResolveType(tr.BaseType);
            }
            if(expression is IUnaryIncrementExpression || expression is IUnaryDecrementExpression)
                return type;
            return ChooseAppropriateType(expression, type);
        }
        #endregion
        #region IBinaryOperatorExpression....
        public IElement Resolve(IBinaryOperatorExpression expression) {
            if(expression == null)
                return null;
            IElement elem = ResolveBinaryOperatorExpression(expression);
            return ResolveLanguagePointerType(expression, elem);
        }
        #endregion
        #region ITypeOfExpression...
        public IElement Resolve(ITypeOfExpression expression) {
            if(expression == null)
                return null;

            return ResolveCoreType(expression, "System.Type");
        }
        #endregion
        #region MethodReferenceExpression....
        /// <summary>
        /// An unqualified method name goes through ResolveFirst; a qualified one takes the type of
        /// its first declaration.
        /// </summary>
        public IElement Resolve(IMethodReferenceExpression expression) {
            if(expression == null)
                return null;

            IExpression source = expression.Source;
            if(source == null)
                return ResolveFirst(expression, LiteModelUtils.GetSignaturePart(expression));

            IElement dec = FindFirstDeclaration(expression);
            return ResolveElementType(dec);
        }
        #endregion
        #region IMethodCallExpression...
        /// <summary>
        /// Type of a call. For a named callee: an indexed property gives its type, a property whose
        /// type has a matching indexer gives the indexer's type, an array-typed callee gives its
        /// element type. Other callees are resolved and checked for delegates and indexers.
        /// Otherwise overloads and extension methods are chosen, delegates give their type, and
        /// built-in type names act as casts.
        /// </summary>
        public IElement Resolve(IMethodCallExpression expression) {
            if(expression == null)
                return null;
            IExpression main = expression.Source;
            if(main == null)
                return null;
            IElement prj = null;
            IExpressionCollection args = expression.Arguments;
            IElementCollection decl = null;
            if(main is IMethodReferenceExpression || main is IElementReferenceExpression) {
                decl = FindDeclarationForExpression(main, out prj);
                if(decl != null && decl.Count > 0) {
                    IElement elem = decl[0];
                    // Methods and implicit return variables go on to overload selection; other
                    // callees are examined as delegates, indexers or arrays.
                    if(elem != null && !(elem is IMethodElement) && !IsImplicitVariable(elem)) {
                        IElement indexer = null;
                        IPropertyElement prop = elem as IPropertyElement;
                        if(prop != null) { // indexed property
                            if(prop.IsIndexed) {
                                return ResolveElementType(prop);
                            } else { // indexer
                                ITypeReferenceExpression typeRef = prop.Type;
                                if(typeRef != null) {
                                    ITypeElement te = typeRef.Resolve(this) as ITypeElement;
                                    indexer = FindIndexer(te, expression.Arguments);
                                    if(indexer != null) {
                                        return ResolveElementType(indexer);
                                    }
                                }
                            }
                        }
                        IElement type = ResolveElementType(elem);
                        if(type is ITypeElement) {
                            indexer = FindIndexer((ITypeElement)type, expression.Arguments);
                            if(indexer != null) {
                                return ResolveElementType(indexer);
                            }
                        }
                        ITypeReferenceExpression arTypeRef = type as ITypeReferenceExpression;
                        if(arTypeRef != null && arTypeRef.IsArrayType) {
                            return ResolveType(arTypeRef.BaseType);
                        }
                        ITypeElement typElem = type as ITypeElement;
                        if(typElem != null) {
                            indexer = FindIndexer(typElem, expression.Arguments);
                            if(indexer != null) {
                                return ResolveElementType(indexer);
                            }
                        }
                    }
                }
            } else {
                IElement s = ResolveExpression(main);
                if(s == null)
                    return null;
                if(s is ITypeReferenceExpression) {
                    ITypeReferenceExpression typeRef = (ITypeReferenceExpression)s;
                    if(typeRef.HasElementType && typeRef.BaseType != null) {
                        ITypeReferenceExpression expr = typeRef.BaseType;
                        return (ResolveExpression(expr));
                    }
                    s = ResolveExpression(typeRef);
                }
                IDelegateElement delg = s as IDelegateElement;
                if(delg != null) {
                    IElement res = ResolveType(delg.Type);
                    if(res != null)
                        return res;
                }
                IElement indexer1 = FindIndexer(s as ITypeElement, args);
                if(indexer1 != null)
                    return ResolveElementType(indexer1);
            }
            IElement declaration = null;
            decl = FindMethodOrDelegateDeclarations(decl, args);
            // Extension methods are tried only when the callee's source was resolved.
            if(decl == null || decl.Count == 0) {
                if(prj != null) {
                    decl = FindExtensionMethodDeclarations(main as IMethodReferenceExpression, expression.Arguments, true);
                }
            }
            if(decl != null && decl.Count > 0) {
                declaration = decl[0];
            }
            if(declaration is IDelegateElement) {
                return ResolveElementTypeInternal(declaration);
            }
            if(declaration == null) {
                IElement typeCast = ResolveMethodCallTypeCast(expression);
                if(typeCast != null)
                    return typeCast;
            }
            return ResolveElementType(declaration);
        }
        #endregion
        #region IIsNotExpression....
        public IElement Resolve(IIsNotExpression expression) {
            if(expression == null)
                return null;

            return Resolve(expression, PrimitiveType.Boolean);
        }
        #endregion
        #region IMemberAccessExpresion....
        /// <summary>
        /// Nearest enclosing statement, or null.
        /// </summary>
        private IElement GetParentStatement(IElement element) {
            if(element == null) {
                return null;
            }

            IElement res = element.Parent;
            while(res != null && !(res is IStatement)) {
                res = res.Parent;
            }
            return res;
        }

        /// <summary>
        /// Code block elements are the boundaries past which an object initializer is not looked
        /// for.
        /// </summary>
        private static bool IsCodeBlockElement(IElement element) {
            if(element == null) {
                return false;
            }
            return
                element is IStatement ||
                    element is IBaseVariable ||
                    element is IAnonymousMethodExpression ||
                    element is IMemberElement;
        }

        /// <summary>
        /// Climbs from the expression to the nearest object initializer, stopping at statements,
        /// variables, anonymous methods and members.
        /// </summary>
        private static IObjectInitializerExpression GetParentObjectInitializerExpression(IExpression expression) {
            if(expression == null) {
                return null;
            }

            IElement prev = expression;
            IElement current = prev.Parent;
            while(current != null) {
                if(IsCodeBlockElement(current)) {
                    return null;
                }

                if(current is IObjectInitializerExpression) {
                    return (IObjectInitializerExpression)current;
                }

                prev = current;
                current = prev.Parent;
            }
            return null;
        }

        public IElement Resolve(IMemberAccessExpression expression) {
            if(expression == null) {
                return null;
            }

            // Parent object initializer means we are resolving an implicit member access expression, as follows:

            // XLColumn column = new XLColumn { Width = 20 };

            // where "Width" is a member access expression.

            IObjectInitializerExpression parentObjectInitializer = GetParentObjectInitializerExpression(expression);
            if(parentObjectInitializer != null) {
                IObjectCreationExpression objectCreation = parentObjectInitializer.Parent as IObjectCreationExpression;
                if(objectCreation != null && objectCreation.ObjectType != null) {
                    ITypeReferenceExpression type = objectCreation.ObjectType;
                    return ResolveExpression(type);
                }
            }

            // Parent with statement means we are resolving an implicit member access expression, as follows:

            // XLColumn column = new XLColumn();
            // with (column)
            // {
            //     .Width = 20
            // }

            // where .Width is a member access expression.

            IElement parentWith = expression.ParentWith;
            if(parentWith == null) {
                return null;
            }

            if(!(parentWith is IWithStatement)) {
                return null;
            }

            IWithStatement withStatement = (IWithStatement)parentWith;
            IExpression withExpression = withStatement.Expression;
            if(withExpression == null) {
                return null;
            }

            // Check for nested with statements:
            if(expression.IsParentedBy(withExpression)) {
                // When the member access sits inside the with statement's own expression, it
                // belongs to the enclosing with statement.
                withStatement = withStatement.GetParent(LanguageElementType.With) as IWithStatement;
            }

            if(withStatement == null) {
                return null;
            }

            withExpression = withStatement.Expression;
            if(withExpression == null) {
                return null;
            }

            return ResolveExpression(withExpression);
        }
        #endregion
        #region IQueryExpression...
        /// <summary>
        /// A query has the type of its translation; a translation that is still a query node gives
        /// null.
        /// </summary>
        public IElement Resolve(IQueryExpression expression) {
            if(expression == null)
                return null;

            IExpression translation = expression.Translation;
            if(translation == null)
                return null;

            if(translation is IQueryExpressionBase) {
                return null;
            }

            return ResolveExpression(translation);
        }
        #endregion
        #region IMemberInitializerExpression...
        /// <summary>
        /// A member initializer has the type of the member it assigns.
        /// </summary>
        public IElement Resolve(IMemberInitializerExpression expression) {
            if(expression == null) {
                return null;
            }

            IElementCollection le = FindDeclarationForExpression(expression);
            if(le == null || le.Count == 0) {
                return null;
            }

            IElement type = le[0];
            return ResolveElementType(type);
        }
        #endregion
        #region IXmlNode...
        /// <summary>
        /// XML literals resolve to the System.Xml.Linq types.
        /// </summary>
        public IElement Resolve(IXmlNode expression) {
            if(expression == null) {
                return null;
            }
            return ResolveSystemXElement(expression);
        }

        /// <summary>
        /// An XML expression starting with a processing instruction is a document; otherwise an
        /// element.
        /// </summary>
        public IElement Resolve(IXmlExpression expression) {
            if(expression == null) {
                return null;
            }
            IElementCollection children = expression.Children;
            if(children != null && children.Count > 0) {
                XmlProcessingInstruction instruction = children[0] as XmlProcessingInstruction;
                if(instruction != null)
                    return ResolveSystemXDocument(expression);
            }
            return ResolveSystemXElement(expression);
        }

        public IElement Resolve(IXmlElementReferenceExpression expression) {
            if(expression == null) {
                return null;
            }

            return ResolveSystemIEnumerableOfXElement(expression);
        }

        public IElement Resolve(IXmlAttributeReferenceExpression expression) {
            if(expression == null) {
                return null;
            }

            return ResolveSystemString(expression);
        }

        public IElement Resolve(IGetXmlNamespaceOperator expression) {
            if(expression == null) {
                return null;
            }
            return ResolveXNamespace(expression);
        }
        #endregion
        /// <summary>
        /// Metadata type references are cached by full signature, so all references to one assembly
        /// type share an entry; other expressions are cached individually.
        /// </summary>
        private bool ContainsResolvedElement(IResolvingCache cache, IExpression expression, ExpressionCacheInfo metaDataInfo) {
            if(cache == null || expression == null)
                return false;
            if(metaDataInfo != null)
                return cache.ContainsMetaDataElement(metaDataInfo.FullSignature);
            return cache.ContainsResolvedElement(expression);
        }

        /// <summary>
        /// A cached generic template is activated again for each expression, so List&lt;int&gt; and
        /// List&lt;string&gt; share an entry but get their own activated types.
        /// </summary>
        private IElement GetResolvedElement(IResolvingCache cache, IExpression expression, ExpressionCacheInfo metaDataInfo) {
            if(cache == null || expression == null)
                return null;
            if(metaDataInfo != null) {
                IElement result = cache.GetMetaDataElement(metaDataInfo.FullSignature);
                if(metaDataInfo.TypeRef.IsGeneric)
                    result = GenericElementActivator.ActivateGenericElementIfNeeded(this, result, expression);
                return result;
            }
            return cache.GetResolvedElement(expression);
        }

        /// <summary>
        /// Generic results are stored as their template. A signature with generic outer classes but
        /// no type arguments is rewritten to include them, so instances with different arguments do
        /// not share an entry.
        /// </summary>
        private void AddResolvedElement(IResolvingCache cache, IExpression expression, ExpressionCacheInfo metaDataInfo, IElement result) {
            if(cache == null || expression == null)
                return;
            if(metaDataInfo != null) {
                if(metaDataInfo.TypeRef.IsGeneric) {
                    IGenericElement generic = result as IGenericElement;
                    if(generic != null && generic.GenericTemplate != null)
                        result = generic.GenericTemplate;
                }
                else if(LiteModelUtils.HasGenericOuterClasses(metaDataInfo.TypeRef) && !LiteModelUtils.SignatureContainsTypeArguments(metaDataInfo.FullSignature))
                    metaDataInfo.FullSignature = metaDataInfo.AssemblyName + LiteModelUtils.GetSignatureWithTypeArguments(metaDataInfo.TypeRef);

                cache.AddMetaDataElement(metaDataInfo.FullSignature, result);
                return;
            }
            cache.AddResolvedElement(expression, result);
        }

        /// <summary>
        /// Expressions being resolved without a cache on the current thread; each thread has its
        /// own list, created on first use.
        /// </summary>
        [ThreadStatic]
        static ArrayList _ResolvingWithoutCache;

        /// <summary>
        /// Resolves an expression to its type, with optional profiling. A null marker is stored
        /// before resolving and replaced in finally, so a recursive request for the same expression
        /// gets null, and a failure leaves null cached.
        /// </summary>
        public IElement ResolveExpression(IExpression expression) {
            if(expression == null) {
                return null;
            }
            IProfilingTask task = null;
            if(ParserServices.ProfilingService.NeedProfileResolving) {
                string name = expression.Name;
                string sign = expression.ToString();
                task = ParserServices.ProfilingService.StartTask("Resolving: " + name + " " + sign);
            }
            try {
                IResolvingCache cache = GetResolvingCache();
                // Expressions that carry their own resolve point bypass the cache and are resolved
                // every time, as is everything when no cache is available. Without a cache, a
                // re-entrant request for an expression being resolved gives null, as the cache's
                // entry would.
                if(expression is IHasResolvePoint)
                    return expression.Resolve(this);
                if(cache == null) {
                    if(_ResolvingWithoutCache == null)
                        _ResolvingWithoutCache = new ArrayList();
                    if(_ResolvingWithoutCache.Contains(expression))
                        return null;
                    _ResolvingWithoutCache.Add(expression);
                    try {
                        return expression.Resolve(this);
                    }
                    finally {
                        _ResolvingWithoutCache.Remove(expression);
                    }
                }

                ExpressionCacheInfo typeInfo = ExpressionCacheInfo.GetMetaDataTypeRef(expression);

                if(ContainsResolvedElement(cache, expression, typeInfo))
                    return GetResolvedElement(cache, expression, typeInfo);

                IElement result = null;
                try {
                    AddResolvedElement(cache, expression, typeInfo, result);
                    result = expression.Resolve(this);
                }
                finally {
                    AddResolvedElement(cache, expression, typeInfo, result);
                }
                return result;
            }
            finally {
                if(task != null)
                    ParserServices.ProfilingService.EndTask(task);
            }
        }

        /// <summary>
        /// Logs only while a profiling task is running.
        /// </summary>
        private void LogMessage(IProfilingTask task, string msg) {
            if(task == null)
                return;
            Log.SendMsg(msg);
        }

        /// <summary>
        /// Builds a method group only when every declaration of the reference is a method; argument
        /// filtering is off so all overloads are kept.
        /// </summary>
        private IElement ResolveMethodGroupCore(IExpression expression) {
            if(expression == null)
                return null;

            IExpression reference = GetMethodGroupReference(expression);
            if(reference == null)
                return null;

            IElementCollection initialMethods = FindDeclarationForExpression(reference, false);
            if(initialMethods == null || initialMethods.Count == 0)
                return null;

            IElementCollection methods = ElementFilters.Method.Apply(initialMethods);
            if(methods == null || methods.Count == 0 || methods.Count != initialMethods.Count)
                return null;

            LiteMethodGroupElement group = new LiteMethodGroupElement();
            group.AddElements(methods);
            return group;
        }

        /// <summary>
        /// Cached with an in-progress null marker, like ResolveExpression.
        /// </summary>
        public IElement ResolveMethodGroup(IExpression expression) {
            if(expression == null)
                return null;

            IResolvingCache cache = GetResolvingCache();
            if(cache == null)
                return ResolveMethodGroupCore(expression);

            if(cache.ContainsResolvedMethodGroup(expression))
                return cache.GetResolvedMethodGroup(expression);

            IElement result = null;
            cache.AddResolvedMethodGroup(expression, result);
            try {
                result = ResolveMethodGroupCore(expression);
            }
            finally {
                cache.AddResolvedMethodGroup(expression, result);
            }
            return result;
        }

        /// <summary>
        /// int? resolves to System.Nullable`1 activated with int.
        /// </summary>
        public IElement ResolveNullable(ITypeReferenceExpression typeRef) {
            if(typeRef == null || !typeRef.IsNullable)
                return null;
            ITypeElement type = ResolveSystemNullable(typeRef);
            if(type == null)
                return null;
            ITypeReferenceExpressionCollectionImpl args = new ITypeReferenceExpressionCollectionImpl();
            args.Add(SourceModelUtils.GetNullableUnderlyingType(typeRef));
            return GenericElementActivator.ActivateGenericElementIfNeeded(type, args);
        }
        #endregion
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal static string FormAttributeName(IAttributeElement element) {
            return FormAttributeName(element, AttributeSyffixAppendOptions.AppendIfAbsent);
        }
        /// <summary>
        /// Names starting with '@' are cleaned and never get the suffix. The "attribute" test is
        /// case-insensitive. A null element gives an empty string and an empty name gives null.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal static string FormAttributeName(IAttributeElement element, AttributeSyffixAppendOptions options) {
            if(element == null)
                return String.Empty;
            string result = element.Name;
            if(result == null || result.Length == 0)
                return null;

            if(result.StartsWith('@'.ToString())) {
                result = SourceModelUtils.CleanUpName(result);
            } else {
                switch(options) {
                    case AttributeSyffixAppendOptions.DoNotAppend:
                        break;
                    case AttributeSyffixAppendOptions.AppendIfAbsent:
                        if(result.ToLower().EndsWith("attribute"))
                            break;
                        result += "Attribute";
                        break;
                    case AttributeSyffixAppendOptions.Always:
                        result += "Attribute";
                        break;
                }
            }
            return result;
        }

        public void SetResolvingCache(IResolvingCache cache) {
            _ResolvingCache = cache;
        }

        /// <summary>
        /// The explicitly set cache wins over the one LiteModelUtils supplies.
        /// </summary>
        public IResolvingCache GetResolvingCache() {
            if(_ResolvingCache != null)
                return _ResolvingCache;
            return LiteModelUtils.GetResolvingCache();
        }

        /// <summary>
        /// A namespace is resolved by its name. A member whose use is really a type reference is
        /// replaced by the type with that name.
        /// </summary>
        public IElement GetDeclaration(IElement element) {
            if(element == null)
                return null;
            string name = element.Name;
            if(element is INamespaceElement)
                return ResolveFirst(element, name);
            IElement decl = FindFirstElementDeclaration(element);
            if(ElementFilters.IsMember(decl) && IsTypeReference(decl, element) && !(decl is ITypeElement)) {
                decl = ResolveType(element, name);
            }
            return decl;
        }

        #region ResolverDeclarationsCache
        /// <summary>
        /// Caches declaration lists by scope element and then by name.
        /// </summary>
        class ResolverDeclarationsCache {
            Hashtable _Cache;

            public ResolverDeclarationsCache() {
                _Cache = new Hashtable();
            }

            /// <summary>
            /// Returns true only when the scope has an entry for the name, matched with the
            /// requested case rule; a cached empty list is a hit.
            /// </summary>
            bool GetDeclarations(Hashtable cache, IElement scope, string name, bool ignoreCase, out IElementCollection declarations) {
                declarations = null;
                object data = cache[scope];
                HybridObjectStorage store = null;
                if(data != null) {
                    store = (HybridObjectStorage)data;
                    if(name != null && store.Contains(name, ignoreCase)) {
                        declarations = (IElementCollection)store.Get(name, ignoreCase);
                        return true;
                    }
                }
                return false;
            }
            /// <summary>
            /// Creates the per-scope store on first use; a null name is not stored.
            /// </summary>
            void PutDeclarations(Hashtable cache, IElement scope, string name, IElementCollection declarations) {
                object data = cache[scope];
                HybridObjectStorage store = null;
                if(data != null)
                    store = (HybridObjectStorage)data;
                if(store == null) {
                    store = new HybridObjectStorage();
                    cache.Add(scope, store);
                }
                if(name != null)
                    store.Add(name, declarations);
            }
            /// <summary>
            /// The scope is the enclosing type, else the enclosing namespace, else a file whose
            /// full name ends in "xaml" (any case); without one nothing is cached.
            /// </summary>
            IElement GetScope(IElement start) {
                IElement scope = start.ParentType;
                if(scope == null)
                    scope = start.ParentNamespace;
                if(scope == null && start.FirstFile != null && start.FirstFile.FullName.ToLower().EndsWith("xaml"))
                    scope = start.FirstFile;
                return scope;
            }
            public bool GetDeclarations(IElement start, string name, bool ignoreCase, out IElementCollection declarations) {
                declarations = null;
                IElement scope = GetScope(start);
                if(scope == null)
                    return false;
                return GetDeclarations(_Cache, scope, name, ignoreCase, out declarations);
            }
            public void PutDeclarations(IElement start, string name, IElementCollection declarations) {
                IElement scope = GetScope(start);
                if(scope == null)
                    return;
                PutDeclarations(_Cache, scope, name, declarations);
            }
            public void Clear() {
                if(_Cache != null)
                    _Cache.Clear();
                _Cache = null;
            }
        }
        #endregion
        #region LocalDeclarationCache
        /// <summary>
        /// Indexes locals by signature part; each name maps to its declarations in discovery order.
        /// </summary>
        class LocalDeclarationCache {
            Hashtable _Locals;
            public LocalDeclarationCache(IElementCollection locals, bool isCaseSensetive) {
                _Locals = HashtableUtils.CreateHashtable(isCaseSensetive);
                if(locals == null || locals.Count == 0)
                    return;
                foreach(IElement element in locals) {
                    string signature = LiteModelUtils.GetSignaturePart(element);
                    if(signature != null) {
                        IElementCollection sm = null;
                        if(_Locals.ContainsKey(signature)) {
                            sm = _Locals[signature] as IElementCollection;
                        } else {
                            sm = new IElementCollection();
                            _Locals.Add(signature, sm);
                        }
                        sm.Add(element);
                    }
                }
            }
            /// <summary>
            /// True when the declaration's first name begins after the element's, meaning it is
            /// declared later; missing name ranges give false.
            /// </summary>
            bool StartsAfter(IElement declaration, IElement element) {
                if(declaration == null || element == null)
                    return false;
                if(declaration.NameRanges == null || declaration.NameRanges.Count == 0)
                    return false;
                if(element.NameRanges == null || element.NameRanges.Count == 0)
                    return false;
                TextRange decrange = declaration.NameRanges[0];
                TextRange elrange = element.NameRanges[0];
                SourcePoint decstart = (SourcePoint)decrange.Start;
                SourcePoint elstart = (SourcePoint)elrange.Start;
                return decstart > elstart;
            }
            /// <summary>
            /// Returns an empty collection for unknown names.
            /// </summary>
            IElementCollection GetLocals(string name) {
                IElementCollection coll = new IElementCollection();
                if(!_Locals.ContainsKey(name))
                    return coll;
                return _Locals[name] as IElementCollection;
            }
            /// <summary>
            /// Scans candidates from last to first, skips those declared after start and returns
            /// the first whose parent scope contains start. Of two loops each declaring i, only the
            /// one enclosing start qualifies.
            /// </summary>
            public IElement FindDeclaration(IElement start, string name) {
                IElementCollection loc = GetLocals(name);
                if(loc == null || loc.Count == 0)
                    return null;
                int count = loc.Count;
                for(int i = count - 1; i >= 0; i--) {
                    IElement elem = loc[i];
                    if(StartsAfter(elem, start))
                        continue;
                    IElement parent = SourceModelUtils.GetParent(elem);
                    if(parent != null && start.IsParentedBy(parent))
                        return elem;
                }
                return null;
            }
        }
        #endregion
        #region OptionalParametersCountComparer
        /// <summary>
        /// Orders by optional parameter count, with a missing list sorting first.
        /// </summary>
        class OptionalParametersCountComparer : IComparer {
            public static readonly OptionalParametersCountComparer Default = new OptionalParametersCountComparer();

            #region IComparer Members
            public int Compare(object x, object y) {
                IElementCollection prms1 = ParametersHelper.GetOptionalParameters(x as IWithParameters);
                IElementCollection prms2 = ParametersHelper.GetOptionalParameters(y as IWithParameters);
                if(prms1 == null && prms2 == null)
                    return 0;
                if(prms1 == null)
                    return -1;
                if(prms2 == null)
                    return 1;
                return Comparer.DefaultInvariant.Compare(prms1.Count, prms2.Count);
            }
            #endregion
        }
        #endregion

        #region Utility

        /// <summary>
        /// Joins the non-empty parts with dots after normalising access operators: ("A", "", "B")
        /// gives "A.B". A single part is returned unchanged.
        /// </summary>
        public static string GetFullName(params string[] parts) {
            if(parts == null || parts.Length == 0)
                return String.Empty;
            if(parts.Length == 1)
                return parts[0];
            StringBuilder res = new StringBuilder();
            string part = parts[0];
            if(part != null && part.Length > 0) {
                res.Append(SourceModelUtils.ReplaceAccessOperators(part));
            }
            for(int i = 1, n = parts.Length; i < n; i++) {
                part = parts[i];
                if(part != null && part.Length > 0) {
                    res.Append(".");
                    res.Append(SourceModelUtils.ReplaceAccessOperators(part));
                }
            }
            return res.ToString();
        }
        /// <summary>
        /// Compares file names without extensions, ignoring case.
        /// </summary>
        private static ISourceFile FindFile(IProjectElement project, string name) {
            ISourceFileCollection files = project.GetAllFiles();
            if(files == null)
                return null;
            for(int i = files.Count, j = 0; j < i; j++) {
                ISourceFile file = files[j];
                string fileNameWithExt = System.IO.Path.GetFileNameWithoutExtension(file.Name);
                if(String.Compare(fileNameWithExt, name, true) == 0)
                    return file;
            }
            return null;
        }
        /// <summary>
        /// True when a string argument, trimmed, starts with value followed by a comma: "Lib,
        /// PublicKey=..." matches value "Lib".
        /// </summary>
        private static bool HasArgument(IAttributeElement attr, string value) {
            if(attr == null || attr.Arguments == null || string.IsNullOrEmpty(value))
                return false;
            for(int i = attr.Arguments.Count, j = 0; j < i; j++) {
                IPrimitiveExpression primitive = attr.Arguments[j] as IPrimitiveExpression;
                if(primitive != null && primitive.Value != null && primitive.PrimitiveType == PrimitiveType.String) {
                    string s = (string)primitive.Value;
                    s = s.Trim();
                    if(s.StartsWith(value + ","))
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Namespaces and elements of the same project are visible. Other members must be public,
        /// published or protected, or internal to a friend.
        /// </summary>
        public static bool IsVisibleFromImports(IProjectElement project, IElement element) {
            if(element == null)
                return false;

            if(element is INamespaceElement)
                return true;

            if(element.Project != null && element.Project == project)
                return true;

            if(element is IMemberElement) {
                IMemberElement member = (IMemberElement)element;
                return member.Visibility == MemberVisibility.Public ||
                member.Visibility == MemberVisibility.Published ||
                member.Visibility == MemberVisibility.Protected ||
                (member.Visibility == MemberVisibility.Internal && InternalsAreVisibleToProject(element, project));
            }
            return false;
        }
        /// <summary>
        /// Non-namespaces always qualify; namespaces qualify only when the language allows nested
        /// namespace search, or when no language service exists.
        /// </summary>
        public static bool SupportsNestedSearch(IElement element) {
            if(element == null)
                return false;
            if(ParserServices.LanguageService == null)
                return true;
            return !(element is INamespaceElement) || ParserServices.LanguageService.SupportsNestedNamespaceSearch();
        }
        /// <summary>
        /// True for a reference that is not under a using and is not part of an enclosing
        /// reference. In A.B, A's parent is the reference B, so A gives false.
        /// </summary>
        public static bool CheckSkipNamespaces(IElement element) {
            if(element == null)
                return false;

            IReferenceExpression refe = element as IReferenceExpression;
            if(refe == null)
                return false;

            if(refe.Parent is INamespaceReference)
                return false;

            IReferenceExpression parentRefe = refe.Parent as IReferenceExpression;
            return parentRefe == null;
        }
        /// <summary>
        /// True when the reference is the qualifier of a method reference, as X in X.M(); there
        /// types are preferred over namespaces.
        /// </summary>
        public static bool CheckTypesFirst(IElement element) {
            if(element == null)
                return false;

            IReferenceExpression refe = element as IReferenceExpression;
            if(refe == null)
                return false;

            if(refe.Parent is INamespaceReference)
                return false;

            IReferenceExpression parentRefe = refe.Parent as IReferenceExpression;
            return parentRefe is IMethodReferenceExpression;
        }
        #endregion
        public SourceTreeResolverOptions Options {
            get { return _Options; }
        }
        public ISourceModelService SourceModelService {
            get { return _SourceModelService; }
        }
        public ILanguageService LanguageService {
            get { return _LanguageService; }
        }
        /// <summary>
        /// Kept weakly; used by GetProject for elements without a project.
        /// </summary>
        public void SetActiveProject(IProjectElement project) {
            _ActiveProject = new WeakReference(project);
        }
  }
}
