/*
 * Finds the source position where a new declaration can go so that it sits in a block enclosing
 * both a target element and every given reference. GetBestInsertionPoint climbs from the target's
 * statement through the enclosing parenting statements and tests each with the private predicates.
 * The climb stops at a method or accessor. It then steps back over statements that complete a
 * previous one and returns the start of the chosen element.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;

namespace Refactor_IntroduceConstant {
  public class DeclarationHelper {
    /// <summary>
    /// The constructor is private and every member is static, so the class is never instantiated.
    /// </summary>
    private DeclarationHelper() {
    }

    private static bool IsMethodOrAccessor(LanguageElement element) {
      return element is Method || element is Accessor;
    }

    private static bool BlockContainsAllElements(LanguageElement element, LanguageElementCollection references) {
      // With no references to cover, any block qualifies, even a null one.
      if ((references == null) || (references.Count == 0))
        return true;
      if (element == null)
        return false;
      for (int i = 0; i < references.Count; i++) {
        if (!element.Contains(references[i]))
          return false;
      }
      return true;
    }

    /// <summary>
    /// Returns the element itself when it is a method or accessor. Otherwise it returns the nearest
    /// ancestor that is a ParentingStatement, method or accessor, or null when there is none.
    /// </summary>
    private static LanguageElement GetParentBlockOrMethodOrAccessor(LanguageElement element) {
      if (element == null)
        return null;
      if (IsMethodOrAccessor(element))
        return element;

      LanguageElement Result = element.Parent;
      while ((Result != null) && (!(Result is ParentingStatement))) {
        if (IsMethodOrAccessor(Result))
          break;
        Result = Result.Parent;
      }
      return Result;
    }

    private static bool HasBlockDelimiters(LanguageElement element) {
      if (element == null)
        return false;
      if (!(element is DelimiterCapableBlock))
        return false;
      DelimiterCapableBlock Block = (DelimiterCapableBlock)element;
      return Block.HasDelimitedBlock;
    }

    /// <summary>
    /// A switch body is never a host, and neither is a one-line if or else branch.
    /// </summary>
    private static bool CanHoldNewDeclaration(LanguageElement element) {
      if (element is Switch) {
        return false;
      }
      if (element is If) {
        If IfElement = (If)element;
        if (IfElement.IsOneLine) {
          return false;
        }
      }
      if (element is Else) {
        Else ElseElement = (Else)element;
        if (ElseElement.IsOneLine) {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Rejects placing the declaration directly before a case label or before an element that
    /// completes a previous one.
    /// </summary>
    private static bool NewDeclarationCanBeBefore(LanguageElement element) {
      if (element is Case) {
        return false;
      }
      if (element.CompletesPrevious) {
        return false;
      }
      return true;
    }

    public static SourcePoint GetBestInsertionPoint(LanguageElement target, LanguageElementCollection elements) {
      if (target == null)
        return SourcePoint.Empty;

      LanguageElement Active = target.GetParentStatementOrVariable();
      LanguageElement BestMatch = Active;

      LanguageElement Parent = GetParentBlockOrMethodOrAccessor(BestMatch);
      // Climbs while the current parent fails a test. A parent passes only if it covers all
      // references, may hold a declaration, the current match allows code before it, and the match
      // is not part of the parent's details. Reaching a method or accessor ends the climb, leaving
      // BestMatch at the outermost statement inside it.
      while (Parent != null) {
        bool ContainsAll = BlockContainsAllElements(Parent, elements);
        bool CanHold = ContainsAll && CanHoldNewDeclaration(Parent);
        bool IsBefore = CanHold && NewDeclarationCanBeBefore(BestMatch);
        bool Contains = IsBefore && Parent.HasInDetails(BestMatch);
        if (ContainsAll && CanHold && IsBefore && !Contains)
          break;
        BestMatch = Parent;
        Parent = GetParentBlockOrMethodOrAccessor(BestMatch);
        if (IsMethodOrAccessor(Parent))
          break;
      }

      Active = BestMatch;
      // An element that completes a previous one cannot be separated from it, so the insertion
      // point moves back to the sibling it completes.
      while ((Active != null) && (Active.CompletesPrevious))
        Active = Active.PreviousCodeSibling;

      if (Active == null)
        return SourcePoint.Empty;

      return Active.Range.Start;
    }
  }

}
