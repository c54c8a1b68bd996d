/*
 * Converts member scope settings into visibility values, source keywords and display labels.
 * Keywords come from the SolriNex language service for a given language name, while English labels
 * are the fallback when no keyword is available.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.UserControls {
  public class Utils {
    /// <summary>
    /// Any visibility not listed, including Illegal, is shown as "Default".
    /// </summary>
    static private string GetVisibilityDefaultDisplayName(MemberVisibility visibility) {
      switch (visibility) {
        case MemberVisibility.Private:
          return "Private";
        case MemberVisibility.Internal:
          return "Internal";
        case MemberVisibility.Protected:
          return "Protected";
        case MemberVisibility.ProtectedInternal:
          return "Protected Internal";
        case MemberVisibility.Public:
          return "Public";
        default:
          return "Default";
      }
    }

    /// <summary>
    /// Scopes without a visibility counterpart, such as MatchParentScope, map to Illegal, the unset visibility.
    /// </summary>
    static public MemberVisibility GetVisibilityFromScope(MemberScope scope) {
      switch (scope) {
        case MemberScope.Default:
          return MemberVisibility.Illegal;
        case MemberScope.Private:
          return MemberVisibility.Private;
        case MemberScope.Assembly:
          return MemberVisibility.Internal;
        case MemberScope.Family:
          return MemberVisibility.Protected;
        case MemberScope.FamilyOrAssembly:
          return MemberVisibility.ProtectedInternal;
        case MemberScope.Public:
          return MemberVisibility.Public;
        default:
          return MemberVisibility.Illegal;
      }				
    }

    /// <summary>
    /// The visibility keyword of the language that a new member of the scope starts with, and a
    /// space; empty for Default. MatchParentScope takes the active type's visibility. An abstract
    /// member cannot be private, so it takes protected.
    /// </summary>
    static public string GetMemberScopeExpansion(MemberScope scope, string language, bool isAbstract) {
      if (isAbstract && scope == MemberScope.Private)
        scope = MemberScope.Family;
      return GetMemberScopeExpansion(scope, language);
    }

    static public string GetMemberScopeExpansion(MemberScope scope, string language) {
      MemberVisibility visibility = GetVisibilityFromScope(scope);
      // With no active type of this kind, MatchParentScope stays Illegal and yields an empty
      // string.
      AccessSpecifiedElement parent = DevExpress.SolriNex.Core.SolriNex.Source.ActiveType as AccessSpecifiedElement;
      if (scope == MemberScope.MatchParentScope && parent != null)
        visibility = parent.Visibility;
      if (visibility == MemberVisibility.Illegal)
        return string.Empty;
      string keyword;
      DevExpress.SolriNex.Core.SolriNex.Language.GetVisibility(visibility, language, out keyword);
      // A language without a keyword for this visibility also yields an empty string, so callers
      // never get a lone space.
      if (DevExpress.SolriNex.Core.SolriNex.StrUtil.IsNullOrEmpty(keyword))
        return string.Empty;
      return keyword + " ";
    }

    /// <summary>
    /// Default and MatchParentScope have fixed labels; other scopes show the language's keyword
    /// when a language service and language name are available, otherwise the English label, for
    /// example "Internal" for Assembly.
    /// </summary>
    static public string GetMemberScopeDisplayName(MemberScope scope, string language) {
      if (scope == MemberScope.Default)
        return "Default";
      if (scope == DevExpress.SolriNex.Core.MemberScope.MatchParentScope)
        return "Match Parent Scope";
      MemberVisibility visibility = GetVisibilityFromScope(scope);
      string AsStr = GetVisibilityDefaultDisplayName(visibility);
      if (DevExpress.SolriNex.Core.SolriNex.Language == null || DevExpress.SolriNex.Core.SolriNex.StrUtil.IsNullOrEmpty(language))
        return AsStr;
      string s;
      DevExpress.SolriNex.Core.SolriNex.Language.GetVisibility(visibility, language, out s);
      if (DevExpress.SolriNex.Core.SolriNex.StrUtil.IsNullOrEmpty(s))
        return AsStr;
      return s;
    }

  }
}
