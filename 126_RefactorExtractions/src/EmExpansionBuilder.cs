/*
 * Turns an ExtractMethodInfo into expansion text that holds text commands for formatting and
 * cursor movement. A normal expansion places the calling-side code first, then a jump to the
 * insertion point, then the generated method, and can wrap the method in a server script block. A
 * smart-paste expansion reverses this: the method comes first, then a jump to the cut point, then
 * the calling side. Both sides come from BuildCallingSideExpansion and
 * BuildExtractedMethodExpansion. Generated code has its type and name tags removed by
 * CleanExpansion.
 */
using System;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.ZenmeRix.Constants;

namespace Refactor_Extractions {
  public class EmExpansionBuilder
  {
    /// <summary>
    /// The private constructor blocks instances; every member is static.
    /// </summary>
    private EmExpansionBuilder() { }

    /// <summary>
    /// cleans up expansion text after C# generator.
    /// </summary>
    /// <param name="code">expansion text</param>
    /// <returns>clean  expansion text</returns>
    static string CleanExpansion(string code)
    {
      // Null or empty input yields an empty string.
      if(code == null || code.Length == 0)
        return string.Empty;
      SolriNex.StrUtil.RemoveTypeTags(ref code);
      SolriNex.StrUtil.RemoveNameTags(ref code);
      return code;
    }
    /// <summary>
    /// Adds a CRLF before or after the text only where the document at pastePoint needs one.
    /// </summary>
    static string AddLineTerminatorsIfNeeded(TextDocument document, DevExpress.SolriNex.StructuralParser.SourcePoint pastePoint, string text)
    {
      if(SolriNex.StrUtil.IsStartLineTerminatorNeeded(document, pastePoint))
        text = "\r\n" + text;
      if(SolriNex.StrUtil.IsEndLineTerminatorNeeded(document, pastePoint))
        text += "\r\n";
      return text;
    }
    static string CreateExpansion(TargetPickerLocation location, SourceRange range, ExtractMethodInfo emInfo)
    {
      return CreateExpansion(location, range, emInfo, false);
    }
    /// <summary>
    /// Works against the active text document. The calling side is adjusted at the selected range
    /// unless there are no calling-side elements and an invoke expression is present, in which case
    /// it is used as built.
    /// </summary>
    static string CreateExpansion(TargetPickerLocation location, SourceRange range, ExtractMethodInfo emInfo, bool isScript)
    {
      TextDocument document = SolriNex.Documents.ActiveTextDocument;
      SharedStringBuilder sb = SolriNex.StrUtil.GetSharedStringBuilder();
      sb.Append(TextCommands.BeginFormat);
      // Build the calling side expansion:
      string callingSideExpansion = BuildCallingSideExpansion(emInfo);
      if((emInfo.CallingSide != null && emInfo.CallingSide.Count > 0) || emInfo.InvokeExpression == null || emInfo.InvokeExpression.Length == 0)
        callingSideExpansion = ExtractionUtils.AdjustExpansion(document, range, callingSideExpansion);
      sb.Append(callingSideExpansion);
      sb.Append(TextCommands.EndFormat);

      sb.Append(TextCommands.GotoInsertionPoint);
      // Build the extracted method expansion
      string extractedMethodExpansion = BuildExtractedMethodExpansion(emInfo);
      extractedMethodExpansion = ExtractionUtils.AdjustExpansion(document, location.SourcePoint, extractedMethodExpansion);
      sb.Append(TextCommands.BeginFormat);
      // For script targets the method is wrapped in a server script block and formatting is closed
      // with EndFormat plus two "true" arguments instead of the plain EndFormat command.
      if(isScript) sb.Append("<script runat=\"server\">\r\n");
      sb.Append(extractedMethodExpansion);
      if(isScript) {
        sb.Append("</script>\r\n");
        sb.Append(SolriNex.TextCommands.Format("EndFormat", "true", "true"));
      }
      else
        sb.Append(TextCommands.EndFormat);
      return sb.ToString();
    }
    static string CreateSmartPasteExpansion(ExtractMethodInfo emInfo)
    {
      return CreateSmartPasteExpansion(null, emInfo, SourcePoint.Empty);
    }
    /// <summary>
    /// Line terminators are added only when a document and a non-empty paste point are given and
    /// the extraction is not an expression extract. The single-argument overload passes a null
    /// document, so it never adds them.
    /// </summary>
    static string CreateSmartPasteExpansion(TextDocument document, ExtractMethodInfo emInfo, SourcePoint pastePoint)
    {
      // Create our smart expansion:
      SharedStringBuilder sb = SolriNex.StrUtil.GetSharedStringBuilder();
      sb.Append(TextCommands.BeginFormat);
      string extractedMethod = BuildExtractedMethodExpansion(emInfo);
      sb.Append(extractedMethod);
      sb.Append(TextCommands.EndFormat);
      sb.Append(TextCommands.GotoCutPoint);
      sb.Append(TextCommands.BeginFormat);
      string newExpansion = BuildCallingSideExpansion(emInfo);
      if(document != null && !pastePoint.IsEmpty && !emInfo.IsExpressionExtract)
        newExpansion = AddLineTerminatorsIfNeeded(document, pastePoint, newExpansion);
      sb.Append(newExpansion);
      sb.Append(TextCommands.EndFormat);
      return sb.ToString();
    }
    /// <summary>
    /// Starts with a Marker command, then appends the generated calling-side elements. If there are
    /// none, the invoke expression is used instead. Block tags wrap the statement, one trailing
    /// line terminator is dropped, and tags are cleaned.
    /// </summary>
    public static string BuildCallingSideExpansion(ExtractMethodInfo emInfo)
    {
      // Build the return expression:
      System.Text.StringBuilder outputStr = new System.Text.StringBuilder();
      outputStr.Append(TextCommands.Marker);
      System.Text.StringBuilder sbReturnStatement = new System.Text.StringBuilder(String.Empty);
      int i;
      if(emInfo.CallingSide != null && emInfo.CallingSide.Count > 0)
      {
        for(i = 0; i < emInfo.CallingSide.Count; i++)
        {
          sbReturnStatement.Append(SolriNex.Language.GenerateElement(emInfo.CallingSide[i]));
        }
      }
      else if(emInfo.InvokeExpression != null)
      {
        sbReturnStatement.Append(emInfo.InvokeExpression);
      }

      // Block start and end tags should be removed later in ConvertCodeExtractionActions
      if(!SolriNex.StrUtil.IsNullOrEmpty(emInfo.BlockStartTag))
        sbReturnStatement.Insert(0, emInfo.BlockStartTag);
      if(!SolriNex.StrUtil.IsNullOrEmpty(emInfo.BlockStartTag))
        sbReturnStatement.Append(emInfo.BlockEndTag);

      string newReturnStatement = sbReturnStatement.ToString();
      // Remove trailing line terminator
      if(SolriNex.StrUtil.EndsWithLineTerminator(newReturnStatement))
        newReturnStatement = SolriNex.StrUtil.RemoveLastLineTerminator(newReturnStatement);

      // Add in return expression
      outputStr.Append(newReturnStatement);

      string text = outputStr.ToString();
      text = CleanExpansion(text);

      return text;
    }
    /// <summary>
    /// Generates the method, cleans tags and trims line ends, then adds a CRLF before, after or on
    /// both sides according to Options.NewLine. A null Options means no extra lines.
    /// </summary>
    public static string BuildExtractedMethodExpansion(ExtractMethodInfo emInfo)
    {
      SharedStringBuilder sb = SolriNex.StrUtil.GetSharedStringBuilder();
      string text = SolriNex.Language.GenerateElement(emInfo.ExtractedMethod);
      text = CleanExpansion(text);
      text = SolriNex.StrUtil.TrimLinesEnd(text);

      InsertNewLine newLine = InsertNewLine.None;
      if(emInfo.Options != null)
        newLine = emInfo.Options.NewLine;

      if(newLine == InsertNewLine.Before || newLine == InsertNewLine.BeforeAndAfter)
        sb.Append("\r\n");

      sb.Append(text);

      if(newLine == InsertNewLine.After || newLine == InsertNewLine.BeforeAndAfter)
        sb.Append("\r\n");

      return sb.ToString();
    }

    /// <summary>
    /// Returns an empty string when emInfo is null.
    /// </summary>
    public static string BuildSmartPasteExpansion(ExtractMethodInfo emInfo)
    {
      if(emInfo == null)
        return string.Empty;
      return CreateSmartPasteExpansion(emInfo);
    }
    public static string BuildSmartPasteExpansion(TextDocument document, ExtractMethodInfo emInfo, SourcePoint pastePoint)
    {
      if(emInfo == null)
        return string.Empty;
      return CreateSmartPasteExpansion(document, emInfo, pastePoint);
    }
    public static string BuildExpansion(TargetPickerLocation location, SourceRange range, ExtractMethodInfo emInfo)
    {
      return BuildExpansion(location, range, emInfo, false);
    }
    /// <summary>
    /// Returns an empty string when location or emInfo is null.
    /// </summary>
    public static string BuildExpansion(TargetPickerLocation location, SourceRange range, ExtractMethodInfo emInfo, bool isScript)
    {
      if(location == null || emInfo == null)
        return string.Empty;
      return CreateExpansion(location, range, emInfo, isScript);
    }
    /// <summary>
    /// Returns an empty string when there is no prototype. Names are rewritten on the result of
    /// Clone rather than on the prototype held by info. The method name and each parameter name are
    /// wrapped as linked fields before code is generated and cleaned.
    /// </summary>
    public static string BuildPrototype(ExtractMethodInfo info)
    {
      MethodPrototype prototype = info.ExtractedMethodPrototype;
      if(prototype == null)
        return string.Empty;
      prototype = prototype.Clone() as MethodPrototype;
      prototype.Name = TextCommands.MultiLink(prototype.Name);
      for(int i = 0; i < prototype.Parameters.Count; i++)
      {
       prototype.Parameters[i].Name = TextCommands.MultiLink(prototype.Parameters[i].Name);
      }
      string result = SolriNex.Language.GenerateElement(prototype);
      result = CleanExpansion(result);
      return result;
    }
  }
}
