using System;
using System.Collections;
using System.IO;
using System.Collections.Specialized;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Common.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser {

  /// <summary>
  /// Represents the default implementation of the ISourceTreeResolver interface.
  /// </summary>
  public partial class SourceTreeResolver : ISourceTreeResolver {
    private const string STR_Dot = ".";
    private const string STR_Char = "char";

    private const char CHAR_Dot = '.';
    private const char CHAR_At = '@';

    /// <summary>
    /// Held weakly, so the resolver does not keep the project alive. Once it is collected,
    /// GetProject falls back to null.
    /// </summary>
    private WeakReference _ActiveProject;
    private SourceTreeResolverOptions _Options;
    private ISourceModelService _SourceModelService;
    private ILanguageService _LanguageService;

    private Hashtable _BaseTypesCache;
    private Hashtable _LocalDeclarationCaches;
    private Hashtable _ImplicitElements;
    private Hashtable _FullNameCache;
    private int _ResolveCounter;

    private ResolverDeclarationsCache _DeclarationsCache;
    private IElement _ElementDeclaration;
    private IResolvingCache _ResolvingCache;

    /// <summary>
    /// Guards every read and write of _FullNameCache.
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
    public SourceTreeResolver(SourceTreeResolverOptions options, ILanguageService languageService) :
      this(options, ParserServices.SourceModelService, languageService) { }
    /// <summary>
    /// All three arguments are required; null throws ArgumentNullException.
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
    /// Resolves the type an indexer expression yields. If the source resolves to a type reference
    /// with an element type, the element type is returned directly. An array element is replaced by
    /// its base type before looking for an indexer. If no indexer matches the arguments, the source
    /// type itself is returned rather than null.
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
      if(sourceType is ITypeReferenceExpression) {
        typeReference = (ITypeReferenceExpression)sourceType;
        sourceType = ResolveExpression(typeReference);
        // A type reference with an element type is answered by its source expression, if it has
        // one, and no indexer lookup is done.
        if(typeReference.HasElementType) {
          node = typeReference.Source;
          return node == null ? sourceType : ResolveExpression(node);
        }
      }
      if(sourceType is IArrayTypeElement) {
        IArrayTypeElement arrayElement = (IArrayTypeElement)sourceType;
        sourceType = arrayElement.BaseType;
      }
      IElement indexer = FindIndexer(sourceType as ITypeElement, expression.Arguments);
      if(indexer != null)
        return indexer;
      return sourceType;
    }

    private bool IsLanguageCaseSensitive(IElement element) {
      return LanguageService.IsLanguageCaseSensitive(element);
    }

    private string GetSimpleName(IElement element) {
      return LiteModelUtils.GetSimpleName(GetProject(element), element);
    }

    /// <summary>
    /// Elements that expose a resolve point are resolved from that point instead of from their own
    /// position.
    /// </summary>
    private IElement GetResolvePoint(IElement element) {
      IHasResolvePoint hasResolvePoint = element as IHasResolvePoint;
      if(hasResolvePoint != null)
        return hasResolvePoint.ResolvePoint;
      return element;
    }

    /// <summary>
    /// Returns the leading run of characters the language service accepts as trailing identifier
    /// characters, stopping at the first one it rejects. For "Foo(int)" this gives "Foo" when '('
    /// is rejected. Null or empty input gives an empty string.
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

    private bool IsSystemString(IElement type) {
      if(type == null)
        return false;

      ITypeElement typeDecl = type as ITypeElement;
      if(typeDecl == null)
        return false;

      return IsCoreType(typeDecl, "String");
    }
    /// <summary>
    /// Picks the result type of a binary operation from its two operand types. If only one operand
    /// type is known, that one is returned. If neither is known, the result is null.
    /// </summary>
    private IElement ChooseAppropriateType(IElement expression, IElement first, IElement second, IElement firstType, IElement secondType) {
      if(firstType == null && secondType == null)
        return null;
      if(firstType == null)
        return secondType;
      if(secondType == null)
        return firstType;

      if(PrimitiveTypeUtils.IsPrimitiveType(firstType.FullName) && PrimitiveTypeUtils.IsPrimitiveType(secondType.FullName)) {
        PrimitiveType resultType = PrimitiveType.Object;
        PrimitiveType firstPrimitiveType = PrimitiveTypeUtils.ToPrimitiveType(firstType);
        PrimitiveType secondPrimitiveType = PrimitiveTypeUtils.ToPrimitiveType(secondType);
        // DateTime with DateTime gives TimeSpan, whatever the operator is.
        if(firstPrimitiveType == PrimitiveType.DateTime && secondPrimitiveType == PrimitiveType.DateTime)
          return ResolveType(expression, "System.TimeSpan");

        // In Basic, Byte with Byte stays Byte instead of going through the language's promotion
        // rules.
        if(ParserServices.LanguageService.IsBasic && firstPrimitiveType == PrimitiveType.Byte && secondPrimitiveType == PrimitiveType.Byte) {
          resultType = PrimitiveType.Byte;
        }
        else {
          ILanguageService languageService = ParserServices.LanguageService;
          if(languageService != null)
            resultType = languageService.GetBinaryOperatorType(firstPrimitiveType, secondPrimitiveType);
          else
            resultType = PrimitiveTypeUtils.PromoteTypes(firstType, secondType);
        }
        return Resolve(expression, resultType);
      }

      // A string operand wins over any non-primitive other side, checking the first operand before
      // the second. For example, string + Foo gives string.
      if(IsSystemString(firstType))
        return firstType;
      if(IsSystemString(secondType))
        return secondType;
      // Two pointer operands give the pointer primitive type. Any other mix falls back to the
      // first operand's type.
      if(IsPointer(firstType) && IsPointer(secondType))
        return Resolve(expression, PrimitiveType.Pointer);

      return firstType;
    }
    private bool IsPointer(IElement element) {
      if(element == null)
        return false;
      ITypeReferenceExpression typeRef = element as ITypeReferenceExpression;
      if(typeRef == null)
        return false;
      return typeRef.IsPointerType;
    }
    /// <summary>
    /// Unary form: a primitive operand is promoted, and any other type is returned as it is.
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

    private AssemblyReference GetAssembly(string path) {
      AssemblyReferenceManager manager = AssemblyReferenceManager.Instance;
      if(manager == null)
        return null;
      return manager.GetAssemblyReference(path);
    }

    private AssemblyReferenceCollection GetAllAssemblies() {
      AssemblyReferenceManager manager = AssemblyReferenceManager.Instance;
      if(manager == null)
        return null;
      AssemblyReferenceCollection assemblies = manager.Assemblies;
      return assemblies;
    }

    /// <summary>
    /// The element's own project takes priority. The active project is used only when the element
    /// has none, and that project may already have been collected.
    /// </summary>
    private IProjectElement GetProject(IElement start) {
      lock(this) {
        if(start != null && start.Project != null)
          return (IProjectElement)start.Project;
        if(_ActiveProject == null)
          return null;
        return _ActiveProject.Target as IProjectElement;
      }
    }

    /// <summary>
    /// Falls back to the type named by the member's name qualifier when the element has no parent
    /// type. Returns null when the element is that qualifier or lies inside it, so the qualifier is
    /// never resolved from within itself.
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
      if((nameQualifier == element) || element.IsParentedBy(nameQualifier))
        return null;
      return FindFirstDeclaration(member.NameQualifier) as ITypeElement;
    }

    /// <summary>
    /// Prefers the namespace found by full name across the project over the syntactic parent, so
    /// members declared in other blocks of the same namespace are visible. Falls back to the
    /// syntactic parent when the lookup fails.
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
    /// Null or empty signatures are skipped, so the result can hold fewer entries than there are
    /// references.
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
    /// Completion of assembly-backed elements happens only when searching in assemblies is enabled.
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
    /// Without an element or a project, only variable declarations count as modules.
    /// </summary>
    private IElementFilter GetModuleFilter(IElement element) {
      if(element == null)
        return new ElementTypeFilter(LanguageElementType.VariableDeclaration);
      IProjectElement project = GetProject(element);
      if(project == null)
        return new ElementTypeFilter(LanguageElementType.VariableDeclaration);
      return project.GetDirectlyVisibleMembersFilter();
    }
    private IElementCollection GetElementModules(IElement parent) {
      if(parent == null)
        return null;
      IElementFilter filter = GetModuleFilter(parent);
      IElementCollection children = ElementCollector.CollectDirectChildren(parent, filter);
      CompleteElementsIfNeeded((IElement[])children.ToArray(typeof(IElement)));
      return children;
    }

    /// <summary>
    /// Results are cached per parent when a resolving cache exists. Without one, modules are
    /// collected anew on every call.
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
    /// The filter comes from the first parent only and is applied to all parents. Unlike the
    /// single-parent form, elements are neither completed nor cached.
    /// </summary>
    private IElementCollection GetModules(IElementCollection parents) {
      if(parents == null || parents.Count == 0)
        return null;
      IElementFilter filter = GetModuleFilter(parents[0]);
      return ElementCollector.CollectDirectChildren(parents, filter);
    }

    /// <summary>
    /// Collects instance constructors only; static constructors are left out.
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
    private IElementCollection GetConstructorsFromType(IElement type) {
      IElementCollection list = new IElementCollection();
      if(type == null)
        return list;
      ITypeElement decl = GetElementType(type);
      GetNotStaticConstructors(list, decl);
      return list;
    }
    /// <summary>
    /// A type reference with an element type resolves to the declaration of that element type. Any
    /// other non-declaration gives null.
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
    /// The key joins the project name and the full name with a space. For project "Core" and
    /// "System.String" the key is "Core System.String", and an unnamed project gives "
    /// System.String". Null results are stored too, and Contains tells them apart from keys not yet
    /// looked up. When the cache is null, every call goes to the project.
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
    /// Searches the project's referenced assemblies. The option decides whether elements loaded
    /// from them are cached.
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
    /// Only the nearest enclosing namespace is tried, combined with the name. An element outside
    /// any namespace gives null.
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
    /// The text after the first comma is dropped, so a display name such as "A, Version=..."
    /// compares as "A", ignoring case. An element without an assembly model always passes.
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
    /// Namespaces are tried in enumeration order and the first match wins. An entry without an
    /// assembly name accepts a match from any assembly.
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
    /// Uses the same qualifier stripping as XAML names, then the namespaces registered for the
    /// page.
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
    /// Returns the first interface in the order the base types resolve. Entries that are not
    /// elements are skipped.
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
    /// Returns the first class or struct in the order the base types resolve.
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
    /// Candidates are matched by signature part among the type's members, then narrowed to the one
    /// matching the member.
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
    /// The type itself is searched first, including nested lookups, and its base types only if that
    /// fails.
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
    /// Parts are searched in order and the first hit wins. Null parts are skipped.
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
    /// Walks outward through enclosing types. Each step searches the current type, moves to its
    /// parent type, and then searches that parent's base types.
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
    /// Base types are tried in the order ResolveAllBaseTypes returns them, and the first hit wins.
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
    /// With a project, the whole namespace across all files is searched by full name. Without one,
    /// only the syntactic namespace block is searched.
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
    /// Keeps only locals, fields and methods among the named children.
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

    private IElementCollection FindMembers(IElementCollection children, string name) {
      if(children == null)
        return null;
      IElementCollection elements = FindElements(children, name);
      if(elements == null || elements.Count == 0)
        return null;
      MemberFilter filter = new MemberFilter();
      return filter.Apply(elements);
    }
    private IElementCollection FindElements(IElementCollection children, string name) {
      if(children == null || children.Count == 0)
        return null;
      LiteModelUtils.HasGenericNameSeparator(name);
      // Case sensitivity is taken from the first child and applied to the whole collection.
      bool caseSensitive = IsLanguageCaseSensitive(children[0]);
      return LiteModelUtils.FindElements(children, name, caseSensitive);
    }

    private IElementCollection FindMembersInTheCurrentNamespace(IElement start, string name) {
      if(start == null || name == null || name == string.Empty)
        return null;
      INamespaceElement nspace = GetParentNamespace(start);
      if(nspace == null)
        return null;
      return FindMembers(nspace.Children, name);
    }

    /// <summary>
    /// The nearest namespace with a match wins, and outer namespaces are not consulted after it.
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
    /// Only the element's first file is used. Without a project, only that file's direct children
    /// are searched. Otherwise the order is: file-level elements, the page base type, the XAML base
    /// type, then script files. The first non-empty result wins.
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
    /// Dots are trimmed, so "a.JS" gives "JS". Callers compare ignoring case.
    /// </summary>
    private string GetFileExt(string path) {
      string ext = Path.GetExtension(path);
      if(ParserServices.StringService.IsNullOrEmpty(ext))
        return string.Empty;
      return ext.Trim(CHAR_Dot);
    }

    private bool IsSciptFile(string path) {
      return string.Compare(GetFileExt(path), "js", true) == 0;
    }
    private bool IsAspxFile(string path) {
      return string.Compare(GetFileExt(path), "aspx", true) == 0;
    }

    /// <summary>
    /// A script file sees every other script and page file in the project. Any other file sees only
    /// the scripts it includes.
    /// </summary>
    private IElementCollection FindMembersInScriptFiles(IProjectElement project, ProjectSourceModelCache cache, ISourceFile fileNode, string name) {
      SourceFile file = fileNode as SourceFile;
      StringCollection files = file.IncludedScriptFiles;
      if(IsSciptFile(fileNode.Name))
        files = GetScriptFilesFromProject(project, fileNode.Name);
      return FindElementInScriptFiles(project, cache, files, name);
    }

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
          // The active file is excluded by exact, case-sensitive name comparison.
          if(path != activeFileName && (IsSciptFile(path) || IsAspxFile(path)))
            result.Add(path);
        }
      }
      return result;
    }

    /// <summary>
    /// Matches from all files are gathered rather than stopping at the first. When none are found,
    /// the result is an empty collection, not null.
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
    /// Direct members of the page base type are tried first, then its hierarchy.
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
    /// Only direct members of the XAML base type are searched, not its hierarchy.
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
    /// Returns the value of the first HTML attribute whose name equals the class qualified name.
    /// Returns an empty string when there is none.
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
    /// Returns the expression naming a method group, or null.
    /// </summary>
    private IExpression GetMethodGroupReference(IExpression expression) {
      if(expression == null)
        return null;
      ILanguageService language = ParserServices.LanguageService;
      // In languages with parenless calls a bare name is a call, so only AddressOf forms can name
      // a method group there.
      if(language.SupportsParenslessCalls() && !(expression is IAddressOfExpression) && !(expression.Parent is IAddressOfExpression))
        return null;

      IExpression result = null;
      IElementReferenceExpression elementRef = expression as IElementReferenceExpression;
      if(elementRef != null) {
        // The source of a qualified reference, such as "a" in "a.b", is not a method group.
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
    /// An empty collection is not a method group. Every element must be a method.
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
    /// Each dot-separated segment of the root namespace is tried on its own as a root. For root
    /// "A.B" and name "X" the lookups are "A.X", then "B.X". Empty segments are skipped.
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
    /// With no enclosing namespace, the project's root namespace segments are tried. Without a
    /// project, only the syntactic namespace chain is walked.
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
  }
}
