/*
 * Adds a namespace reference to a document unless the name is already in effect there.
 * DeclareReference trims the name, then sends HTML or XML documents down the ASP path and all
 * others down the code path. The ASP path checks the file's import directives and the project's
 * imported namespaces, then inserts after the last file-level import, at the html tag, or at the
 * top. The code path expands the root namespace token and checks references, project imports, the
 * root namespace, includes and the active namespace. It then picks a line from directives,
 * includes and the caret. GetAspImportedNamespaces separately gathers the namespaces listed in web
 * config files.
 */
namespace DevExpress.SolriNex.Core{
	using System;
	using System.Collections;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.IO;
	using System.Xml;
	using XmlNode = System.Xml.XmlNode;
	using XmlAttribute = System.Xml.XmlAttribute;
	using DevExpress.SolriNex.Diagnostics.Core;
	using DevExpress.SolriNex.StructuralParser;
	
	[EditorBrowsable(EditorBrowsableState.Never)]	
  public partial class NamespaceReferenceHelper {
    /// <summary>
    /// No instances can be created outside the class; every member shown is static.
    /// </summary>
    private NamespaceReferenceHelper(){
    }
    /// <summary>
    /// The keys are scanned linearly rather than looked up by key, so the comparison can ignore
    /// case; a null list or an empty name gives false.
    /// </summary>
    static bool ContainsName(SortedList list, string name, bool ignoreCase){
      if (list == null || name == null || name.Length == 0)
        return false;
      foreach (string key in list.Keys)
        if (string.Compare(key, name, ignoreCase) == 0)
          return true;
      return false;
    }
    static AspImportDirective[] GetAspNamespaceReferences(LanguageElement scope){
      ArrayList list = new ArrayList();
      // Collects every element the scope enumerates that is an import directive, keeping
      // enumeration order.
      foreach (LanguageElement node in scope) 
        if (node is AspImportDirective)
          list.Add(node);
      return (AspImportDirective[])list.ToArray(typeof(AspImportDirective));
    }
    static bool ContainsName(AspImportDirective[] directives, string name, bool isCaseSensetiveLanguage){
      if (directives == null || directives.Length == 0)
        return false;
      for(int i = 0, count = directives.Length; i < count; i++) 
        if (directives[i].Namespace != null && string.Compare(directives[i].Namespace, name, !isCaseSensetiveLanguage) == 0)
          return true;
      return false;
    }
    static HtmlElement GetHtmlTag(LanguageElement file){
      for (int i = 0; i < file.NodeCount; i++) {
        HtmlElement htmlTag = file.Nodes[i] as HtmlElement;
        // Only top-level nodes of the file are examined, and the first html element wins.
        if (htmlTag != null && htmlTag.HtmlElementType == HtmlElementType.Html)
          return htmlTag;
      }
      return null;
    }
    static SourcePoint GetAspImportDirectiveInsPoint(LanguageElement file, AspImportDirective[] directives){
      SourcePoint retval = new SourcePoint(1, 1);
      HtmlElement htmlTag = GetHtmlTag(file);
      if (htmlTag != null)
        retval = htmlTag.Range.Start;
      if (directives == null || directives.Length == 0)
        return retval;
      int count = directives.Length;
      int maxLine = -1;
      for (int i = 0; i < count; i++) {
        AspImportDirective directive = directives[i];
        // Directives nested under other elements are ignored; if none sits directly under the
        // file, maxLine stays -1 and the fallback is used.
        if (directive.Parent is SourceFile && directive.EndLine > maxLine)
          maxLine = directive.EndLine;
      }
      if (maxLine == -1)
        return retval;
      maxLine++;
      return new SourcePoint(maxLine, 1);
    }
    static string GetNamespaceFromXmlNode(XmlNode node){
      // The element name must be exactly add, while the namespace attribute name is matched
      // without regard to case.
      if (node == null || node.Name != "add")
        return null;
      for (int i = 0; i < node.Attributes.Count; i++) {
        XmlAttribute attr = node.Attributes[i];
        if (string.Compare(attr.Name, "namespace", true) == 0)
          return attr.Value;
      }
      return null;
    }
    /// <summary>
    /// Depth-first, pre-order search that returns the first element named namespaces in document
    /// order, with the name compared without regard to case.
    /// </summary>
    static XmlNode GetNamespaceNode(XmlNode node){
      if (node == null)
        return null;
      if (string.Compare(node.Name, "namespaces", true) == 0)
        return node;
      else
        return GetNamespaceNode(node.ChildNodes);
    }
    static XmlNode GetNamespaceNode(XmlNodeList nodes){
      if (nodes == null || nodes.Count == 0)
        return null;
      for (int i = 0; i < nodes.Count; i++) {
        XmlNode node = GetNamespaceNode(nodes[i]);
        if (node != null)
          return node;
      }
      return null;
    }
    static void CollectNamespacesFromXmlDocument(StringCollection coll, XmlDocument document){
      if (coll == null || document == null)
        return;
      XmlNodeList nodes = document.ChildNodes;
      if (nodes == null || nodes.Count == 0)
        return;
      XmlNode namespacesNode = GetNamespaceNode(nodes);
      if (namespacesNode == null || namespacesNode.ChildNodes == null)
        return;
      // Only direct children of the namespaces element are read. Entries without a non-empty
      // namespace are skipped, and duplicates are kept.
      for (int i = 0; i < namespacesNode.ChildNodes.Count; i++) {
        XmlNode node = namespacesNode.ChildNodes[i];
        string ns = GetNamespaceFromXmlNode(node);
        if (ns != null && ns.Length > 0) 
          coll.Add(ns);
      }
    }
    static void CollectNamespacesFromConfig(StringCollection coll, string path){
      if (path == null || path.Length == 0 || !File.Exists(path))
        return;
      XmlTextReader reader = new XmlTextReader(path);
      // DTD processing is ignored and both resolvers are null, so loading fetches no external
      // entities. A parse error still reaches the caller, after the finally block closes the
      // reader.
      reader.DtdProcessing = DtdProcessing.Ignore;
      reader.XmlResolver = null;
      try {
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.Load(reader);
        CollectNamespacesFromXmlDocument(coll, doc);
      } finally {
        reader.Close();
      }
    }
    static void CollectNamespacesFromConfig(StringCollection coll, ProjectElement project, bool isGlobalConfig){
      if (coll == null)
        return;
      // Whatever path comes back, an empty or nonexistent one is ignored by the overload above.
      string configPath = WebConfigHelper.GetConfigPath(project, isGlobalConfig);
      CollectNamespacesFromConfig(coll, configPath);
    }
    static bool ContainsInAspImportedNamespaces(ProjectElement project, string namespaceName, bool ignoreCase){
      if (project == null)
        return false;
      StringCollection nshPath = project.ImportedNamespaces;
      if (nshPath == null)
        return false;
      // The count is read once into i, and each imported namespace is compared in turn.
      for (int i = nshPath.Count, j = 0; j < i; j++) {
        string ns = nshPath[j];
        if (string.Compare(namespaceName, ns, ignoreCase) == 0)
          return true;
      }
      return false;
    }
    static void DeclareAspNamespaceReference(TextDocument doc, string namespaceName){
      if (doc == null)
        return;
      LanguageElement file = doc.FileNode;
      if (file == null)
        return;
      // Without a language extension the language is treated as case-insensitive.
      bool isCaseSensetiveLanguage = false;
      if (doc.LanguageExtension != null)
        isCaseSensetiveLanguage = doc.LanguageExtension.IsCaseSensitive;
      AspImportDirective[] directives = GetAspNamespaceReferences(file);
      // A namespace already imported in the file or by the project leaves the document untouched.
      if (ContainsName(directives, namespaceName, isCaseSensetiveLanguage)) 
        return;
      if (ContainsInAspImportedNamespaces(file.Project, namespaceName, !isCaseSensetiveLanguage))
        return;
      SourcePoint insPoint = GetAspImportDirectiveInsPoint(file, directives);
      if (insPoint.IsEmpty)
        return;
      // The directive text is built for this document's language extension, and an empty result
      // means nothing is inserted.
      string declaration = SolriNex.Language.GetUsingDirective(namespaceName, doc.LanguageExtension);
      if (SolriNex.StrUtil.IsNullOrEmpty(declaration))
        return;
      // The trailing CRLF puts the directive on its own line and pushes the text at the insertion
      // point down.
      doc.InsertText(insPoint, declaration + "\r\n");
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static bool ContainsInImportedNamespaces(TextDocument doc, string namespaceName, bool ignoreCase){
      ProjectElement project = doc.ProjectElement;
      if (project == null || project.ImportedNamespaces == null)
        return false;
      // Unlike the ASP check, this reads the project from the document itself.
      for (int i = project.ImportedNamespaces.Count, j = 0; j < i; j++) {
        string ns = project.ImportedNamespaces[j];
        if (string.Compare(namespaceName, ns, ignoreCase) == 0)
          return true;
      }
      return false;
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static bool IsRootNamespace(TextDocument doc, string namespaceName, bool ignoreCase){
      ProjectElement project = doc.ProjectElement;
      if (project == null || project.RootNamespace == null)
        return false;
      // A name equal to the project's root namespace counts as already referenced in
      // DocumentContainsCodeNamespaceReference.
      return string.Compare(namespaceName, project.RootNamespace, ignoreCase) == 0;
    }
    static bool DirectiveShouldBeFirst(CompilerDirective directive){
      return directive is OptionDirective || directive is IncludeDirective; 
    }
    static int GetAppropriateStartLine(SourceFile fileNode){
      int lineIndex = 1;
      if (fileNode == null)
        return lineIndex;
      int firstCodeBlockLine = 0;
      // The start line of the first code element at the root bounds the search; with none, it
      // stays 0 and no directive qualifies.
      if (fileNode.NodeCount > 0) {
        for (int i = 0; i < fileNode.NodeCount; i++) {
          CodeElement node = fileNode.Nodes[i] as CodeElement;
          if (node != null) {
            SourcePoint start = node.Range.Start;
            firstCodeBlockLine = start.Line;
            break;
          }
        }
      }
      CompilerDirective directiveToPlaceAfter = null;
      for (int i = 0; i < fileNode.CompilerDirectives.Count; i++) {
        CompilerDirective curDirective = fileNode.CompilerDirectives[i];
        if (curDirective == null)
          continue;
        SourcePoint start = curDirective.Range.Start;
        if (start.Line < firstCodeBlockLine && DirectiveShouldBeFirst(curDirective))
          directiveToPlaceAfter = curDirective;
      }
      if (directiveToPlaceAfter != null)
        return directiveToPlaceAfter.EndLine + 1;
      return lineIndex;
    }
    /// <summary>
    /// The elements at a file's root that place a new namespace reference: its include directives,
    /// which it follows, and the namespaces, types and root functions, which it precedes.
    /// </summary>
    static LanguageElementType[] GetFileRootFilter(){
      return new LanguageElementType[] { LanguageElementType.IncludeDirective, LanguageElementType.Namespace,
        LanguageElementType.Class, LanguageElementType.Struct, LanguageElementType.Interface, LanguageElementType.Union,
        LanguageElementType.Enum, LanguageElementType.Delegate, LanguageElementType.Method };
    }
    static int GetCodeDeclarationLine(TextDocument doc){
      SourceFile fileNode = doc.FileNode;
      // Starts from the line after any leading option or include directives, then refines it from
      // the file's root elements.
      int retval = GetAppropriateStartLine(fileNode);
      if (fileNode == null)
        return retval;
      int endInclude = 0;
      LanguageElementType[] filter = GetFileRootFilter();
      foreach (LanguageElement node in new ElementEnumerable(fileNode, new ElementTypeFilter(filter), false)) {
        // Include start lines overwrite one another as they are met, so endInclude holds the last
        // include seen before the first other element.
        if (node.ElementType == LanguageElementType.IncludeDirective)
          endInclude = node.StartLine;
        else {
          // When includes come ahead of the first declaration, the reference goes on the line
          // after the last of them.
          if (endInclude != 0){
            retval = endInclude + 1;
            break;
          }
          SourceRange range = node.GetFullBlockRange();
          retval = range.Start.Line - 1;
          if (retval > 0)
            break;
          retval = 1;
          break;
        }
      }

      TextView view = doc.LastActiveView;
      if(view != null) {
        int caretLine = view.Caret.Line;
        if (endInclude > retval && endInclude < caretLine)
          retval = endInclude + 1;
      }
      return retval;
    }
    static bool DocumentContainsCodeNamespaceReference(TextDocument doc, string namespaceName, bool isCaseSensetiveLanguage){
      SortedList nameSpaces = doc.NamespaceReferences;
      SortedList includes = doc.IncludeDirectives;
      // A null reference list counts as already containing the name, so nothing is inserted.
      // Matches ignore case unless the language is case-sensitive.
      if (nameSpaces == null || ContainsName(nameSpaces, namespaceName, !isCaseSensetiveLanguage))
        return true;
      if (ContainsInImportedNamespaces(doc, namespaceName, !isCaseSensetiveLanguage))
        return true;
      if (IsRootNamespace(doc, namespaceName, !isCaseSensetiveLanguage))
        return true;
      // A name starting with # stands for an include: "# foo.h" becomes "foo.h" after the # is
      // removed and the rest trimmed, and is then looked up among the include directives.
      if (namespaceName.Length != 0 && namespaceName.IndexOf("#") == 0){
        string include = namespaceName.Remove(0, 1).Trim();
        if (ContainsName(includes, include, !isCaseSensetiveLanguage))
          return true;
      }
      return false;
    }
    static bool InActiveNamespace(TextDocument doc, string namespaceName, bool isCaseSensetiveLanguage) {
      TextDocument activeDoc = SolriNex.Documents.ActiveTextDocument;
      // Only the active document has an active namespace; for any other document this returns
      // false.
      if(activeDoc == null || activeDoc != doc)
        return false;
      return string.Compare(SolriNex.Source.ActiveNamespaceName, namespaceName, !isCaseSensetiveLanguage) == 0;
    }
    /// <summary>
    /// Placeholder token that ReplaceRootNamespace swaps for the active project's root namespace.
    /// </summary>
    static string STR_RootNamespace = "«RootNamespace»";
    static string ReplaceRootNamespace(string namespaceName){
      if (namespaceName == null || namespaceName == string.Empty)
        return namespaceName;
      ProjectElement project = SolriNex.Source.ActiveProject;
      if (project == null)
        return namespaceName;
      string rootNamespace = project.RootNamespace;
      if (rootNamespace == null || rootNamespace == string.Empty)
        return namespaceName;
      // Example: with root namespace MyApp, «RootNamespace».Utils becomes MyApp.Utils. An empty
      // name, no active project or an empty root namespace returns the name unchanged.
      return namespaceName.Replace(STR_RootNamespace, rootNamespace);
    }
    static void DeclareCodeNamespaceReference(TextDocument doc, string namespaceName){
      if (doc == null)
        return;
      LanguageExtensionBase extension = doc.LanguageExtension;
			bool isCaseSensetiveLanguage = extension != null && extension.IsCaseSensitive;
      // The token is expanded before the presence checks, so they compare the expanded name.
      namespaceName = ReplaceRootNamespace(namespaceName);
      if (DocumentContainsCodeNamespaceReference(doc, namespaceName, isCaseSensetiveLanguage) || InActiveNamespace(doc, namespaceName, isCaseSensetiveLanguage))
        return;
			int lineNumber = GetCodeDeclarationLine(doc);
      string declaration = SolriNex.Language.GetUsingDirective(namespaceName);
      // Inserts at column 1 of the computed line, with CRLF; an empty directive leaves the
      // document unchanged.
      if (declaration != null && declaration.Length != 0)
        doc.InsertText(new SourcePoint(lineNumber, 1), declaration + "\r\n");
    }
    static bool IsAspDocument(TextDocument document){
      if (document == null)
        return false;
      return SolriNex.Language.IsHtmlOrXmlLanguage(document.Language);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static StringCollection GetAspImportedNamespaces(){
      ProjectElement project = SolriNex.Source.ActiveProject;
      return GetAspImportedNamespaces(project);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static StringCollection GetAspImportedNamespaces(ProjectElement project){
      // A collection is returned even without a project, empty in that case. The global config is
      // read first, then each local config in the order returned, and duplicates are not removed.
      StringCollection retval = new StringCollection();
      if (project == null)
        return retval;
      CollectNamespacesFromConfig(retval, project, true);
      string[] localConfigPaths = WebConfigHelper.GetLocalConfigPaths(project);
      if (localConfigPaths != null) 
        for (int i = localConfigPaths.Length, j = 0; j < i; j++) {
          string configPath = localConfigPaths[j];
          CollectNamespacesFromConfig(retval, configPath);
        }
      return retval;
	  }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static void DeclareReference(string namespaceName){
      // With no active document, the overload below does nothing.
      TextDocument document = SolriNex.Documents.ActiveTextDocument;
      DeclareReference(document, namespaceName);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static void DeclareReference(TextDocument document, string namespaceName){
      if (document == null)
        return;
      if (namespaceName == null)
        return;
      // Surrounding whitespace is trimmed, and a null or blank name is ignored.
      namespaceName = namespaceName.Trim();
      if (namespaceName == "")
        return;
      if (IsAspDocument(document))
        DeclareAspNamespaceReference(document, namespaceName);
      else
        DeclareCodeNamespaceReference(document, namespaceName);
    }
  }
}
