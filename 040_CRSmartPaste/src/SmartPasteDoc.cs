/*
 * Builds HTML documentation for the intelligent pastes of one language: a table that lists every
 * entry, and a detail page for a single named entry. The constructor restores the last viewed
 * language from storage and then takes that language's SmartPasteRegexCollection from the
 * SmartPasteLanguages store. Setting Language saves the new value and takes the matching
 * collection again. Pattern and paste text goes through SetUpLinks, which HTML-escapes angle
 * brackets and then turns %…% regex aliases and «…» template, string-provider and text-command
 * fields into links built by Html.CommandLink.
 */
using System;
using DevExpress.SolriNex.Core;

namespace CR_SmartPaste
{
  public class SmartPasteDoc
  {
    #region Private Data
    private const string STR_SmarpPasteImg = @"HdrImg_SmartPaste.jpg";
    private const string STR_GradientLineImg = @"..\ZenmeRix\LightBlueGradientLine.gif";
    private const string STR_SmartPasteDocHtml = @"IntelligentPasteDoc.htm";
    private const string STR_ContextProviderDoc = @"ContextProviderDoc.htm";
    private const string STR_TemplateCategoryDoc = @"TemplateCategoryDoc.htm";
    private const string STR_TemplateDoc = @"TemplateDoc.htm";
    private const string STR_TextCommandDoc = @"TextCommandDoc.htm";
    private const string STR_StringProviderDoc = @"StringProviderDoc.htm";
    private const string STR_RegExDoc = @"RegExDoc.htm";
    /// <summary>
    /// The « and » characters delimit fields in pattern and paste text; the &amp;laquo;/&amp;raquo;
    /// forms are what rewritten fields and formatted expansions are written with instead.
    /// </summary>
    private const string STR_LeftAngle = "«";
    private const string STR_RightAngle = "»";
    private const string STR_LeftAngleHtml = "&laquo;";
    private const string STR_RightAngleHtml = "&raquo;";

    private SmartPasteLanguages _SmartPasteRegexes;
    /// <summary>
    /// Collection for the current _Language, taken from _SmartPasteRegexes; every lookup and
    /// listing below reads it, so it has to be taken again whenever either of those changes.
    /// </summary>
    private SmartPasteRegexCollection _RegexCollection;
    private string _Language;
    #endregion
    #region Constructor
    public SmartPasteDoc(SmartPasteLanguages regexes)
    {
      _SmartPasteRegexes = regexes;
      // The language is loaded first because InitializeRegexCollection indexes the store by
      // Language.
      LoadLastLanguage();
      InitializeRegexCollection();
    }
    #endregion
    #region Public API

    public void InitializeRegexCollection()
    {
      _RegexCollection = _SmartPasteRegexes[this.Language];
    }
    private void LoadLastLanguage()
    {
      string activeLanguage = SolriNex.Language.Active;
      // Falls back to SolriNex.Language.Active when nothing was saved under Doc/LastLanguage.
      _Language = optSmartPaste.Storage.ReadString(@"Doc", @"LastLanguage", activeLanguage);
    }
    private void SaveLastLanguage()
    {
      using (DecoupledStorage storage = optSmartPaste.Storage)
        storage.WriteString(@"Doc", @"LastLanguage", _Language);
    }

    #endregion
    #region Properties

    public SmartPasteLanguages SmartPasteRegexes
    {
      get
      {
        return _SmartPasteRegexes;
      }
      set
      {
        _SmartPasteRegexes = value;
        // This uses Language, so the collection belongs to the language the page names.
        InitializeRegexCollection();
      }
    }
    public string Language
    {
      get
      {
        return _Language;
      }
      set
      {
        // An unchanged value returns early, which skips both the storage write and the collection
        // lookup.
        if (_Language == value)
          return;
        _Language = value;
        SaveLastLanguage();
        InitializeRegexCollection();      
      }
    }

    #endregion

    #region Friends
    /// <summary>
    /// Linear search by exact, case-sensitive name; it returns the first hit or null, and
    /// GetSmartPasteDoc turns null into an empty page.
    /// </summary>
    private SmartPasteRegex FindSmartPaste(string name)
    {
      for (int i = 0; i < _RegexCollection.Count; i++)
      {
        if (_RegexCollection[i].Name == name)
          return _RegexCollection[i];
      }
      return null;
    }
    private string ExtractCommandName(string contents)
    {
      // Example: "FormatDate(yyyy)" yields "FormatDate"; text with no "(" is returned whole.
      string result = contents;
      int parenIndex = contents.IndexOf(@"(");
      if (parenIndex > -1)
      {
        result = contents.Substring(0, parenIndex);
      }
      return result;
    }
    private string ReplaceRegExAlias(string contents)
    {
      string temp = contents;
      // A trailing digit is dropped from the link target only: contents "Identifier2" gives target
      // "Identifier" while "Identifier2" is still passed as contents. The surrounding percent
      // signs are written as the &#37; entity.
      if (Char.IsDigit(SolriNex.StrUtil.LastChar(temp)))
        temp = temp.Substring(0, contents.Length - 1);
      return @"&#37;" + GetRegExLink(temp, contents) + @"&#37;";
    }
    private string ReplaceTemplateAlias(string contents)
    {
      return STR_LeftAngleHtml + ":" + contents + STR_RightAngleHtml; 
    }
    private string ReplaceStringProvider(string contents)
    {
      // The link target is the name before "(", while the full contents, arguments included, are
      // passed along with it.
      string commandName = ExtractCommandName(contents);
      commandName = GetStringProviderLink(commandName, contents);
      commandName = STR_LeftAngleHtml + @"?" + commandName + STR_RightAngleHtml;
      return commandName;
    }
    private string ReplaceTextCommand(string contents)
    {
      string commandName = ExtractCommandName(contents);
      commandName = GetTextCommandLink(commandName, contents);
      commandName = STR_LeftAngleHtml + commandName + STR_RightAngleHtml;
      return commandName;
    }
    private string SetUpLinks(string expansion)
    {
      // Escaping runs before any link is inserted, so the markup that the link helpers produce is
      // not itself turned into &lt;/&gt;.
      string temp = FormatDocString(expansion);
      temp = SolriNex.StrUtil.ReplaceInnerText(temp, "%", "%", new ReplaceTextDelegate(ReplaceRegExAlias));
      // The «: and «? passes run before the plain « pass so that those fields reach their own
      // handlers; each handler writes &laquo;/&raquo; instead of « and », which leaves nothing for
      // the later plain pass to match again.
      temp = SolriNex.StrUtil.ReplaceInnerText(temp, STR_LeftAngle + ":", STR_RightAngle, new ReplaceTextDelegate(ReplaceTemplateAlias));
      temp = SolriNex.StrUtil.ReplaceInnerText(temp, STR_LeftAngle + @"?", STR_RightAngle, new ReplaceTextDelegate(ReplaceStringProvider));
      temp = SolriNex.StrUtil.ReplaceInnerText(temp, STR_LeftAngle, STR_RightAngle, new ReplaceTextDelegate(ReplaceTextCommand));
      return temp;
    }
    private string FormatDocString(string s)
    {
      string result = s;
      result = result.Replace("<", "&lt;");
      result = result.Replace(">", "&gt;");
      return result;
    }
    private string FormatExpansion(string expansion)
    {
      string result = @"";
      result = expansion.Replace(STR_LeftAngle, STR_LeftAngleHtml);
      result = result.Replace(STR_RightAngle, STR_RightAngleHtml);
      // Each tab becomes two non-breaking spaces and each CRLF becomes a </br> tag; a lone LF is
      // left unchanged.
      result = result.Replace("\x0009", Html.nbsp() + Html.nbsp());
      result = result.Replace("\r\n", "</br>");
      return Html.Code(result);
    }
    private string GetStringProviderLink(string target, string contents)
    {
      return Html.CommandLink(target, STR_StringProviderDoc, contents);
    }
    private string GetTextCommandLink(string target, string contents)
    {
      return Html.CommandLink(target, STR_TextCommandDoc, contents);
    }
    /// <summary>
    /// Example: category "Web/Forms" under path "CSharp" gives the encoded name "Web$bs$Forms" and
    /// the path "CSharp\Web$bs$Forms" inside the decoration. Categories with no templates get bold
    /// text instead of a link.
    /// </summary>
    private string GetCategoryLink(string path, TemplateCategory category)
    {
      string newPath = category.Name;
      newPath = newPath.Replace("\\", "$s$");
      newPath = newPath.Replace("/", "$bs$");
      string newPath2 = path + "\\" + newPath;
      string Decoration = String.Format("(Language={0},Category={1},Path={2})", _Language, category.Name, newPath2);

      if (category.Templates.Count > 0)
      {
      	newPath = Html.CommandLink(newPath, Decoration, STR_TemplateCategoryDoc, category.Name);
      }
      else
      {
      	newPath = Html.Bold(newPath);
      }
      return newPath;
    }
    private string GetTemplateLink(string template)
    {
      // Double quotes become &quot; so the name can sit inside the link's quoted attribute.
      string noQuotes = template.Replace("\"", "&quot;");
      // The category slot of the decoration is left empty.
      string decoration = String.Format("(Template={0}, Category={1})", noQuotes, "");
      noQuotes = Html.CommandLink(noQuotes, decoration, STR_TemplateDoc, template);
      return noQuotes;
    }
    private string SmartPasteLink(string name)
    {
      string innerContent = name.Replace("\"", "&quot;");
      string decoration = "(SmartPaste=" + innerContent + ")";
      innerContent = Html.CommandLink(innerContent, decoration, STR_SmartPasteDocHtml, name);
      return innerContent;
    }
    private string GetContextLink(string name, string path)
    {
      // Arguments after "(" are cut from the name, so "InClass(Foo)" becomes "InClass"; the path
      // is cut at its own first "(".
      int index = name.IndexOf("(");
      if (index != -1)
      {
        name = name.Substring(0, index);
        index = path.IndexOf("(");
        path = path.Substring(0, index);
      }      
      string decoration = "(DocTitle=" + name + ")";
      return Html.CommandLink(path, decoration, STR_ContextProviderDoc, name);
    }
    private string GetRegExLink(string regex, string name)
    {
      return Html.CommandLink(regex, STR_RegExDoc, name);
    }
    #endregion
    #region Public Methods

    public string GetAllSmartPastesDoc()
    {
      string result = "";
      int row = 0;
      result += Html.p(String.Format("The table below lists all currently registered {0} intelligent pastes:", Language));
      result += Html.br();
      result += Html.TableStart();
      result += Html.HeaderRow("Name", "Comment");

      // The table has one row per entry in collection order.
      for (int i = 0; i < _RegexCollection.Count; i++)
      {
        SmartPasteRegex element = _RegexCollection[i];
        string key = SmartPasteLink(element.Name);
        string value = element.Comment;
        // An entry without a comment shows its escaped, linked paste text in place of the comment.
        if ((value == null) || (value == ""))
          value = Html.BlueText(Html.Code(SetUpLinks(element.ReplaceWith)));
        else
          value = Html.GetDescription(value);
        // row is passed by reference so Html.Row can carry its state from one row to the next.
        result += Html.Row(ref row, key, value);
      }

      result += Html.TableEnd();
      return result;
    }

    public string GetSmartPasteDoc(string smartPaste)
    {
      string result = "";
      // An unknown name leaves result empty, so the caller gets an empty string rather than an
      // error.
      SmartPasteRegex element = FindSmartPaste(smartPaste);
      
      if (element != null)
      {
        result += Html.GetTitleTable(STR_SmarpPasteImg, element.Name);
        if ((element.Comment != null) && (element.Comment != ""))
          result = result + Html.GetDescription(element.Comment) + Html.br();
        result += Html.h4("Match Pattern");
        result += Html.BlueText(Html.Code(SetUpLinks(element.MatchWith)));
        result += Html.h4("Paste");
        result += Html.BlueText(Html.Code(SetUpLinks(element.ReplaceWith)));
        result += Html.h4("Context");
        // ReadableContext is the plain form and is used here only to test for an empty context;
        // the printed form goes through GetContextLink so that each context name becomes a link.
        if ((element.ReadableContext != null) && (element.ReadableContext != ""))
          result += Html.p(element.GetReadableContext(new ContextNameDecorator(GetContextLink)));
        else
          result += Html.p("A binding context has not been specified for this item.");
        result = result + Html.img(STR_GradientLineImg) + Html.br();
      }
      return result;
    }
    #endregion
  }
}
