/*
 * Produces a name that does not clash with existing declarations in a source-tree scope by
 * appending 1, 2, 3 and so on to a requested name. The public GetUniqueName overloads run the core
 * probing loop for one element kind. GetUniqueNameInsideScope picks a chain of kinds from the
 * scope's shape (method-like, type, namespace or file) and returns the first renamed candidate
 * that any kind in the chain yields. Collision tests go through ElementIsExistInScope, which scans
 * a scope's Nodes, DetailNodes and method parameters with CompareElements, and recurses into
 * children only inside members. The class has only static methods and keeps no state between
 * calls.
 */
using System;
using DevExpress.SolriNex.Diagnostics.General;

namespace DevExpress.SolriNex.StructuralParser {
  public sealed class NameCollision {
    /// <summary>
    /// Upper bound on the numeric suffix: the generic loop and the member loop both stop once it is
    /// reached, and GetNewElementName refuses larger numbers.
    /// </summary>
    private const int _MaxElementsCount = 1000;
    private NameCollision() {
    }
    /// <summary>
    /// True when one element is of the requested kind and bears the name. Any Variable subclass
    /// counts for a Variable request even if its ElementType differs. For namespace references the
    /// alias is compared too, so an alias 'IO' blocks the name 'IO'.
    /// </summary>
    private static bool CompareElements(LanguageElement elementInScope, LanguageElementType type, string name, bool caseSensitive) {
      if (elementInScope == null || type == LanguageElementType.Unknown || name == string.Empty)
        return false;

      if (elementInScope.ElementType == type || (type == LanguageElementType.Variable && elementInScope is Variable)) {
        if (SourceModelUtils.NamesMatch(elementInScope, name, caseSensitive)) {
          return true;
        }
        else {
          if (type == LanguageElementType.NamespaceReference)
            if (SourceModelUtils.NamesMatch(((NamespaceReference)elementInScope).AliasName, name, caseSensitive))
              return true;
        }
      }
      return false;
    }
    private static bool ElementIsExistInParameters(LanguageElement scope, LanguageElementType type, string name, bool caseSensitive) {
      if (scope == null || type == LanguageElementType.Unknown || name == string.Empty)
        return false;

      if (scope is Method) {
        Method method = (Method)scope;
        if (method.ParameterCount > 0) {
          LanguageElementCollection parameters = method.Parameters;
          for (int index = 0; index < parameters.Count; index++) {
            LanguageElement element = parameters[index];
            if (CompareElements(element, type, name, caseSensitive))
              return true;
          }
        }
      }
      return false;
    }
    /// <summary>
    /// Compares each direct child. With isMemberScope it also walks that child's own subtree
    /// through ElementIsExistInScope, so the two methods recurse into each other down to the
    /// leaves.
    /// </summary>
    private static bool ElementExistsInScopeNodes(NodeList nodes, bool isMemberScope, LanguageElementType type, string name, bool caseSensitive) {
      if (nodes == null || nodes.Count == 0 || name == null || name == string.Empty)
        return false;

      for (int index = 0; index < nodes.Count; index++) {
        LanguageElement element = nodes[index] as LanguageElement;
        if (element != null) {
          if (CompareElements(element, type, name, caseSensitive))
            return true;
          if (isMemberScope && ElementIsExistInScope(element ,type ,name, caseSensitive))
            return true;
        }
      }
      return false;
    }
    private static bool ElementIsExistInScope(LanguageElement scope, LanguageElementType type, string name, bool caseSensitive) {
      if (scope == null || type == LanguageElementType.Unknown || name == null || name == string.Empty) {
        return false;
      }
      // The implicit setter parameter 'value' is not a node of the accessor, so it is reported as
      // taken for any kind; this test ignores case whatever caseSensitive says.
      if (scope is Set && name.ToLower() == "value") {
        return true;
      }
      // Inside a member, or any block nested in a method, property or event, the search recurses
      // into every child, so locals in nested blocks are seen; at type or namespace level only
      // direct children are compared.
      bool isMember = (scope is Member || scope.GetParentMethodOrPropertyOrEvent() != null);
      if (ElementExistsInScopeNodes(scope.Nodes, isMember, type, name, caseSensitive)) {
        return true;
      }
      if (ElementExistsInScopeNodes(scope.DetailNodes, isMember, type, name, caseSensitive)) {
        return true;
      }

      // Parameters are checked last, and only when the scope itself is a Method.
      return ElementIsExistInParameters(scope, type, name, caseSensitive);
    }
    
    /// <summary>
    /// The candidate is built from the original name, not the previous candidate, so 'temp' with 3
    /// gives 'temp3'. A null name is treated as empty, and an empty name or a number outside
    /// 0..1000 comes back without a suffix.
    /// </summary>
    private static string GetNewElementName(string name, int elementNumber) {
      string result = name;
      if (name == null) {
        result = string.Empty;
      }
      if (result == string.Empty || elementNumber < 0 || elementNumber > _MaxElementsCount) {
        return result;
      }
      return result + elementNumber.ToString();
    }
    /// <summary>
    /// Tries local-level kinds in a fixed order and returns the first candidate that differs from
    /// the input; if no kind collides, the input is returned unchanged.
    /// </summary>
    private static string GetUniqueNameForLocal(LanguageElement scope, string name, bool caseSensitive) {
      string result = name;
      result = GetUniqueName(scope, LanguageElementType.Variable, name, caseSensitive);
      if (result != name) return result;
      result = GetUniqueName(scope, LanguageElementType.Parameter, name, caseSensitive);
      if (result != name) return result;
      result = GetUniqueName(scope, LanguageElementType.TypeParameter, name, caseSensitive);
      if (result != name) return result;
      result = GetUniqueName(scope, LanguageElementType.Collection, name, caseSensitive);
      if (result != name) return result;
      result = GetUniqueName(scope, LanguageElementType.CollectionMemberInitializer, name, caseSensitive);
      if (result != name) return result;
      return result;
    }
    private static string GetUniqueNameForMember(LanguageElement scope, string name, bool caseSensitive) {
      string result = name;
      // For a type, members are looked up with FindMember instead of walking nodes, probing name,
      // name1, name2 until one is free.
      ITypeElement type = scope as ITypeElement;
      if (type != null) {
        int num = 0;
        string newName = name;
        IMemberElement member = type.FindMember(newName);
        while (member != null) {
          // Example: with members Foo and Foo1 present, both are found, num reaches 2 and Foo2 is
          // returned.
          newName = name + (++num).ToString();
          member = type.FindMember(newName);

          // Past the bound an error is logged and the last probed name is returned without a
          // further lookup.
          if (num > _MaxElementsCount) {
            Log.SendErrorWithStackTrace("Can't get unique name because there's too much members.");
            break;
          }
        }
        return newName;
      }
      // Scopes that are not type elements fall back to kind-by-kind checks, ending with type and
      // namespace names.
      result = GetUniqueNameForLocal(scope, name, caseSensitive);
      if (result != name) return result;
      result = GetUniqueName(scope, LanguageElementType.VariableDeclarator, name, caseSensitive);
      if (result != name) return result;
      result = GetUniqueName(scope, LanguageElementType.UsingBlock, name, caseSensitive);
      if (result != name) return result;
      result = GetUniqueName(scope, LanguageElementType.IteratorBlock, name, caseSensitive);
      if (result != name) return result;
      result = GetUniqueNameForType(scope, name, caseSensitive);
      if (result != name) return result;
      return result;
    }
    private static string GetUniqueNameForType(LanguageElement scope, string name, bool caseSensitive) {
      string result = name;
      //Types
      result = GetUniqueName(scope, LanguageElementType.ComplexTypeDeclaration, name, caseSensitive);
      if (result != name) return result;
      result = GetUniqueName(scope, LanguageElementType.ExtendedType, name, caseSensitive);
      if (result != name) return result;
      result = GetUniqueName(scope, LanguageElementType.ElementReference, name, caseSensitive);
      if (result != name) return result;
      result = GetUniqueName(scope, LanguageElementType.TopLevelUndefType, name, caseSensitive);
      if (result != name) return result;
      result = GetUniqueName(scope, LanguageElementType.ElementReferenceExpression, name, caseSensitive);
      if (result != name) return result;
      result = GetUniqueName(scope, LanguageElementType.Namespace, name, caseSensitive);
      if (result != name) return result;
      result = GetUniqueNameForNamespace(scope, name, caseSensitive);
      if (result != name) return result;
      return result;
    }
    private static string GetUniqueNameForNamespace(LanguageElement scope, string name, bool caseSensitive) {
      string result = name;
      result = GetUniqueName(scope, LanguageElementType.NamespaceReference, name, caseSensitive);
      if (result != name) return result;
      return result;
    }
    /// <summary>
    /// A source file can hold declarations at every level, so the local, member and type chains are
    /// all tried before the qualified-name kind.
    /// </summary>
    private static string GetUniqueNameForFile(LanguageElement scope, string name, bool caseSensitive) {
      string result = name;
      result = GetUniqueNameForLocal(scope, name, caseSensitive);
      if (result != name) return result;
      result = GetUniqueNameForMember(scope, name, caseSensitive);
      if (result != name) return result;
      result = GetUniqueNameForType(scope, name, caseSensitive);
      if (result != name) return result;
      result = GetUniqueName(scope, LanguageElementType.NamespaceOrTypeName, name, caseSensitive);
      if (result != name) return result;
      return result;
    }

    #region API
    public static string GetUniqueNameInsideScope(LanguageElement scope, string name) {
      return GetUniqueNameInsideScope(scope, name, true);
    }
    /// <summary>
    /// Any scope that is not one of the listed kinds gets the name back unchanged.
    /// </summary>
    public static string GetUniqueNameInsideScope(LanguageElement scope, string name, bool caseSensitive) {
      if (scope is Method || scope is Accessor || scope is Property|| scope is AnonymousMethodExpression) {
        return GetUniqueNameForLocal(scope, name, caseSensitive);
      }
      if (scope is TypeDeclaration) {
        return GetUniqueNameForMember(scope, name, caseSensitive);
      }
      if (scope is Namespace) {
        return GetUniqueNameForType(scope, name, caseSensitive);
      }
      if (scope is SourceFile) {
        return GetUniqueNameForFile(scope, name, caseSensitive);
      }

      return name;
    }
    /// <summary>
    /// Uses the element's enclosing class as the scope and the element's own kind.
    /// </summary>
    public static string GetUniqueName(LanguageElement element, string name) {
      return GetUniqueName(element.GetClass(), element.ElementType, name);
    }
    public static string GetUniqueName(LanguageElement element, string name, bool caseSensitive) {
      return GetUniqueName(element.GetClass(), element.ElementType, name, caseSensitive);
    }
    public static string GetUniqueName(LanguageElement scope, LanguageElement element, string name) {
      return GetUniqueName(scope, element.ElementType, name);
    }
    public static string GetUniqueName(LanguageElement scope, LanguageElement element, string name, bool caseSensitive) {
      return GetUniqueName(scope, element.ElementType, name, caseSensitive);
    }
    public static string GetUniqueName(LanguageElement scope, LanguageElementType type, string name) {
      return GetUniqueName(scope, type, name, true);
    }
    /// <summary>
    /// Probes name, name1, name2 and so on until ElementIsExistInScope reports no clash of the
    /// given kind. Example: Variables i and i1 exist, so i collides, i1 collides and i2 is
    /// returned. An empty name or the Unknown kind is returned as is, and a null name comes back
    /// null because the scope search rejects it.
    /// </summary>
    public static string GetUniqueName(LanguageElement scope, LanguageElementType type, string name, bool caseSensitive) {
      string newName = name;
      string result = name;
      if (type == LanguageElementType.Unknown || name == string.Empty) {
        return result;
      }
      int elementNumber = 0;
      // After 1000 attempts the loop stops and returns name1000 without testing it.
      while (ElementIsExistInScope(scope, type, newName, caseSensitive) && elementNumber < _MaxElementsCount) {
        elementNumber++;
        result = newName = GetNewElementName(name, elementNumber);
      }

      return result;
    }
    #endregion
  }
}
