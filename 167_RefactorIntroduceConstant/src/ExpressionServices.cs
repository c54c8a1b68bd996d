/*
 * Builds suggested names and types for a constant introduced from an expression.
 * GetSuggestedConstantName takes a prefix for the value's type from the options, then picks one
 * path. A string literal's text becomes a camel-cased identifier, and a char literal contributes
 * its character. An assignment or initialized-variable parent lends its name, and anything else
 * gets the configured default name; the parts are joined with underscores.
 * GetPrimitiveExpressionType reports the declaration type, optionally promoting small integer
 * types to int. The options are loaded on construction and reloaded whenever the field is found
 * null.
 */
using System;
using System.Text;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;

namespace Refactor_IntroduceConstant {
  public class ExpressionServices {
    private const string STR_SystemInt32 = "System.Int32";
    private const string STR_DefaultConstantName = "Constant";

    IntroduceConstantOptions _Options;

    public ExpressionServices() {
      LoadOptions();
    }

    private void LoadOptions() {
      Options = OptIntroduceConstant.LoadOptions();
    }

    /// <summary>
    /// The getter reloads the options if they were set to null, and the setter ignores assigning
    /// the same instance.
    /// </summary>
    public IntroduceConstantOptions Options {
      get {
        if (_Options == null)
          LoadOptions();
        return _Options;
      }
      set {
        if (_Options == value)
          return;
        _Options = value;
      }
    }

    private bool IsCharValue(string value) {
      // Accepts only a three-character text in single quotes, such as 'a'.
      if (value == null || value.Length != 3)
        return false;
      char StartQuote = value[0];
      char EndQuote = value[value.Length - 1];
      if (StartQuote != '\'' || EndQuote != '\'')
        return false;
      return true;
    }

    private bool IsStringValue(string value) {
      // Returns true for texts of at least two characters whose last character is a double quote.
      if (value == null || value.Length < 2)
        return false;
      char StartQuote = value[0];
      char EndQuote = value[value.Length - 1];
      if (StartQuote != '@' || StartQuote != '\"')
        if (EndQuote != '\"')
          return false;
      return true;
    }

    private void ProcessTextValue(ref string value) {
      // Truncates to MaxConstantNameLength and capitalises the first character. With a limit of
      // zero the text is left untouched, not even capitalised. For example, with a limit of 5,
      // "helloWorld" becomes "Hello".
      if (value == null || value.Length == 0)
        return;
      int MaxConstantNameLength = Options.MaxConstantNameLength;
      if (MaxConstantNameLength == 0)
        return;
      if (value.Length > MaxConstantNameLength)
        value = value.Substring(0, MaxConstantNameLength);
      value = Char.ToUpper(value[0]) + value.Remove(0, 1);
    }

    private string ConvertVerbatimString(string name) {
      if (name == String.Empty || name.Length < 1)
        return name;
      if (name[0] == '@')
        return name.Substring(1);
      return name;
    }

    /// <summary>
    /// Removes an optional leading @ and the surrounding quotes, then keeps identifier characters.
    /// It drops an identifier character that directly follows '{' and skips the character after a
    /// backslash outside Basic and verbatim strings. Whitespace capitalises the next kept
    /// character. With prefix "STR", the literal "hello world" gives "helloWorld" and then
    /// "STR_HelloWorld", provided letters pass IsTrailingIdentifierChar.
    /// </summary>
    private string GetNameFromStringValue(string name, string prefix) {
      if (prefix == null)
        prefix = String.Empty;
      bool Verbatim = name != null && name.Length > 0 && name[0] == '@';
      string ConvertedName = ConvertVerbatimString(name);
      string DefaultConstantName = GetDefaultConstantName();
      string Result = FormatName(prefix, DefaultConstantName);
      if (ConvertedName == null || ConvertedName.Length < 2)
        return Result;

      string ResultCandidate = ConvertedName.Substring(1, ConvertedName.Length - 2);
      StringBuilder sbResult = new StringBuilder();
      bool Append = false;
      for (int i = 0; i < ResultCandidate.Length; i++) {
        char Source = ResultCandidate[i];
        if (SolriNex.Language.IsTrailingIdentifierChar(Source)) {
          if (i > 0 && ResultCandidate[i - 1] == '{')
            continue;
          if (Append) {
            sbResult.Append(Char.ToUpper(Source));
            Append = false;
          }
          else
            sbResult.Append(Source);
        }
        else {
          if (Source == '\\') {
            if (!SolriNex.Language.IsBasic && !Verbatim)
              i++;
          }
          else if (Char.IsWhiteSpace(Source))
            Append = true;
        }
      }
      Result = sbResult.ToString();
      if (Result.Length != 0) {
        // A name starting with a digit gets "STR" as its prefix when no prefix was given.
        if (Char.IsDigit(Result[0]) && String.IsNullOrEmpty(prefix))
          prefix = "STR";
        ProcessTextValue(ref Result);
        Result = FormatName(prefix, Result);
      }
      // Falls back to the default name when nothing usable was kept. It also falls back when there
      // is no prefix and only one character survived, since the length is then 0 + 1.
      if (Result.Length == prefix.Length + 1 || Result.Length == 0)
        Result = FormatName(prefix, DefaultConstantName);
      return Result;
    }

    private string GetNameFromCharValue(string value, string prefix) {
      string DefaultConstantName = GetDefaultConstantName();
      string Result = FormatName(prefix, DefaultConstantName);
      if (value == null || value.Length < 2)
        return Result;
      // For 'a' with prefix "CHAR" and the default name, this gives "CHAR_a_Constant". A character
      // that is not an identifier character keeps "CHAR_Constant".
      if (SolriNex.Language.IsTrailingIdentifierChar(value[1]))
        Result = FormatName(prefix, value[1].ToString(), DefaultConstantName);
      return Result;
    }

    private string FormatName(string prefix, string name, string suffix) {
      return String.Format("{0}_{1}", FormatName(prefix, name), suffix);
    }

    /// <summary>
    /// An empty prefix or name yields the other part alone, without an underscore.
    /// </summary>
    private string FormatName(string prefix, string name) {
      if (prefix == null || prefix.Length == 0)
        return name;
      if (name == null || name.Length == 0)
        return prefix;
      return String.Format("{0}_{1}", prefix, name);
    }

    private string CutSystemString(string stringToCut) {
      string Result = stringToCut;
      if (stringToCut == null || stringToCut.Length == 0)
        return Result;
      string System = "System";
      // Checks case-insensitively for a leading "System" and then removes that word and the
      // following access operator. For example, "System.Int32" gives "Int32" when the operator is
      // ".". If the cut throws, the full name is kept.
      if (0 == String.Compare(System, 0, stringToCut, 0, System.Length, true)) {
        try {
          Result = stringToCut.Substring(System.Length + SolriNex.Language.TypeAccessOperator.Length);
        }
        catch {
          Result = stringToCut;
        }
      }
      return Result;
    }

    public string TestPrefix(string prefix) {
      // Keeps only identifier characters. Returns null for null or empty input and when no
      // character qualifies.
      string Result = null;
      if (prefix == null || prefix.Length == 0) {
        return Result;
      }
      for (int i = 0; i < prefix.Length; i++) {
        char Temp = prefix[i];
        if (SolriNex.Language.IsTrailingIdentifierChar(Temp))
          Result += Temp;
      }
      return Result;
    }

    private string TestSuffix(string suffix) {
      string Result = null;
      if (suffix == null || suffix.Length == 0) {
        return Result;
      }
      for (int i = 0; i < suffix.Length; i++) {
        char Temp = suffix[i];
        if (SolriNex.Language.IsTrailingIdentifierChar(Temp))
          Result += Temp;
      }
      // When the limit is positive, the suffix is cut to MaxConstantNameLength characters.
      if (Options.MaxConstantNameLength > 0 && Result.Length > Options.MaxConstantNameLength)
        Result = Result.Substring(0, Options.MaxConstantNameLength);
      return Result;
    }

    private string GetSuggestedNameWithSuffix(string prefix, string name, string suffix) {
      string TestedSuffix = TestSuffix(suffix);
      if (TestedSuffix.Length != 0)
        return String.Format("{0}_{1}", FormatName(prefix, name), TestedSuffix);
      else
        return String.Format("{0}_{1}", prefix, name);
    }

    private string GetSuggestedNameByParent(LanguageElement parent) {
      string Result = null;
      if (parent == null)
        return Result;
      string SourceName = null;
      if (parent is InitializedVariable)
        SourceName = parent.Name;
      else if (parent is Assignment)
        SourceName = (((Assignment)parent).LeftSide).ToString();

      // Drops a single leading underscore, so a field named "_count" gives "count". Other
      // non-identifier characters are filtered out.
      int k = SourceName[0] == '_' ? 1 : 0;
      for (; k < SourceName.Length; k++) {
        char Source = SourceName[k];
        if (SolriNex.Language.IsTrailingIdentifierChar(Source))
          Result += Source;
      }
      return Result;
    }

    private string CreateConstantName(string prefix, string constantName, string expressionName) {
      // With UseSuffix on, the expression text, filtered to identifier characters, is appended
      // after another underscore.
      if (Options.UseSuffix)
        return GetSuggestedNameWithSuffix(prefix, constantName, expressionName);
      return FormatName(prefix, constantName);
    }

    private string GetDefaultConstantName() {
      string Result = Options.DefaultConstantName;
      if (Result == null || Result.Length == 0)
        return STR_DefaultConstantName;
      return Options.DefaultConstantName;
    }

    private string GetPrimitiveExpressionType(PrimitiveExpression expression) {
      string Result = SolriNex.Language.GetSimpleTypeName(STR_SystemInt32);
      if (expression == null)
        return Result;
      return SolriNex.Language.GetSimpleTypeName(expression.ExpressionTypeName);
    }

    private string GetUnaryOperatorExpressionType(UnaryOperatorExpression expression) {
      string Result = SolriNex.Language.GetSimpleTypeName(STR_SystemInt32);
      if (expression == null)
        return Result;
      return GetExpressionType(expression.Expression);
    }

    private void PromoteSuggestedType(ref string type) {
      // Compares in lower case, so both "short" and "Int16" map to the language's name for
      // System.Int32.
      if ((type.ToLower() == "sbyte")
        || (type.ToLower() == "byte")
        || (type.ToLower() == "short")
        || (type.ToLower() == "ushort")
        || (type.ToLower() == "int16")
        || (type.ToLower() == "uint16"))
        type = SolriNex.Language.GetSimpleTypeName(STR_SystemInt32);
    }

    private string GetExpressionType(Expression expression) {
      // Literals report their own type, and unary expressions such as -5 take their operand's
      // type. Other expressions, and null, fall back to the simple name of System.Int32.
      string Result = SolriNex.Language.GetSimpleTypeName(STR_SystemInt32);
      if (expression == null)
        return Result;
      if (expression is PrimitiveExpression)
        Result = GetPrimitiveExpressionType((PrimitiveExpression)expression);
      else if (expression is UnaryOperatorExpression)
        Result = GetUnaryOperatorExpressionType((UnaryOperatorExpression)expression);
      if (Options.PromoteTypes)
        PromoteSuggestedType(ref Result);
      return Result;
    }

    #region Public Methods
    public string GetPrimitiveExpressionType(LanguageElement expression) {
      string Result = SolriNex.Language.GetSimpleTypeName(STR_SystemInt32);
      if (expression == null)
        return Result;
      // For C++ projects with native compile options, a string literal is typed as char* instead
      // of going through the expression type lookup.
      if (SolriNex.Language.IsCPlusPlus && expression is PrimitiveExpression) {
        ProjectElement activeProject = SolriNex.Source.ActiveProject;
        if (activeProject != null && activeProject.HasNativeCompileOptions) {
          PrimitiveExpression primitiveExpression = (PrimitiveExpression)expression;
          if (primitiveExpression.PrimitiveType == PrimitiveType.String)
            return "char*";
        }
      }
      if (expression is Expression)
        return GetExpressionType((Expression)expression);
      return Result;
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Returns the default name when the element is null or the name or type is empty. The type is
    /// expanded to its full name and stripped of "System", and the result selects a prefix from the
    /// options, e.g. "String" gives "STR". A type without a prefix yields names without one.
    /// </summary>
    public
    string GetSuggestedConstantName(LanguageElement active, string name, string type) {
      string DefaultConstantName = GetDefaultConstantName();
      if (active == null || name == String.Empty || type == String.Empty)
        return DefaultConstantName;

      string SimpleTypeName = CutSystemString(SolriNex.Language.GetFullTypeName(type));
      string TypePrefix = TestPrefix(Options.GetTypePrefix(SimpleTypeName));
      if (IsStringValue(name))
        return GetNameFromStringValue(name, TypePrefix);
      if (IsCharValue(name))
        return GetNameFromCharValue(name, TypePrefix);

      // Only a direct Assignment or InitializedVariable parent supplies a name; a value under any
      // other parent gets the default name.
      LanguageElement ParentElement = active.Parent;
      if (ParentElement != null) {
        if (ParentElement is Assignment || ParentElement is InitializedVariable) {
          string SuggestedName = GetSuggestedNameByParent(ParentElement);
          return CreateConstantName(TypePrefix, SuggestedName, name);
        }
      }
      return CreateConstantName(TypePrefix, DefaultConstantName, name);
    }
    #endregion
  }
}
