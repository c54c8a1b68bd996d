/*
 * Copies the generic-parameter text of a parsed element onto a CodeDom method name.
 * GetGenericModifier reads that text from the element's document, and PatchGenericName appends it,
 * passed through AddTypeTagsToText, leaving the name unchanged whenever the lookup yields null or
 * empty.
 */
using System;
using System.CodeDom;
using CR = DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Text;

namespace DevExpress.Refactor.Core.Internal
{
  public class Patches
  {
    public static void PatchGenericName(CodeMemberMethod method, string modifier)
    {
      if (method == null)
        return;
      if (modifier == null || modifier.Length == 0)
        return;
      method.Name = method.Name + StringUtils.AddTypeTagsToText(modifier);
    }
    public static void PatchGenericName(CR.LanguageElement target, CodeMemberMethod method)
    {
      string genericModifier = GetGenericModifier(target);
      PatchGenericName(method, genericModifier);
    }
    public static string GetGenericModifier(CR.LanguageElement target)
    {
      if (target == null)
        return null;

      if (!(target is CR.AccessSpecifiedElement))
        return null;

      CR.AccessSpecifiedElement element = (CR.AccessSpecifiedElement)target;

      if (!element.IsGeneric)
        return null;

      // The modifier is read from the document by source range, so an element whose Document is
      // not a TextDocument yields null and no patch.
      CR.SourceRange iRange = element.GenericModifier.Range;
      DevExpress.SolriNex.Core.TextDocument iDocument = element.Document as DevExpress.SolriNex.Core.TextDocument;
      if (iDocument == null)
        return null;
      return iDocument.GetText(iRange);
    }
  }
}
