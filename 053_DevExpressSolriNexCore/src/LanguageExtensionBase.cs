/*
 * Describes one programming language to the rest of the program: a set of settable traits
 * (statement terminator, access operators, comment delimiters, case sensitivity and many Supports
 * flags) plus a long list of events that a concrete language extension subscribes to for parsing,
 * code generation, type-name mapping, code folding, tokens and similar services. Each On* method
 * is the caller-facing entry point: it checks for a subscriber (or the matching Supports
 * property), invokes the event inside a try block and logs a handler's exception through
 * Log.SendException instead of rethrowing it. Most On* methods first seed their out or ref result
 * with a fallback, so a missing or failing handler still yields a usable value. A few settings are
 * also written into the inherited Properties store in a normalized form. Link clients are resolved
 * lazily from provider events and cached on first use.
 */
using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Windows.Forms;
using DevExpress.SolriNex.StructuralParser;
using EnvDTE;
using Expression = DevExpress.SolriNex.StructuralParser.Expression;
using DevExpress.SolriNex.Diagnostics.Core;

namespace DevExpress.SolriNex.Core
{
  /// <summary>
  /// Abstract base for a language extension; the Category and Description attributes expose its
  /// settings and events in a property grid, and ExtensionCategory groups every subclass under
  /// "Language".
  /// </summary>
  public abstract class LanguageExtensionBase : ExtensionBase
  {
    /// <summary>
    /// Builds a message that names the failing event and the runtime type's full name, so a log
    /// entry points at the concrete subclass rather than at this base; virtual, so a subclass can
    /// route or enrich the report differently.
    /// </summary>
    protected virtual void HandleException(string aEventName, Exception aException)
    {
      Log.SendException(string.Format("Exception thrown in a handler for the {0} event. Extension: {1}.", aEventName, GetType().FullName), aException);
    }
    /// <summary>
    /// Starts at Unknown, which the DotNetLanguageType setter maps to an empty string in Properties
    /// rather than to the enum name.
    /// </summary>
    private DotNetLanguageType _DotNetLanguageType = DotNetLanguageType.Unknown;
    /// <summary>
    /// String settings stay null until a subclass or designer assigns them; callers reading these
    /// getters must allow for null.
    /// </summary>
    private string _StatementTerminator;
    private string _SupportedFileExtensions;
    private string _MemberAccessOperator;
    private string _PointerAccessOperator;
    private string _TypeAccessOperator;
    private string _ClassInstanceKeyword;
    private string _BaseInstanceKeyword;
    private bool _IsCaseSensitive;
    private string _SingleLineCommentBegin;
    private string _XMLDocCommentBegin;
    private string _XMLMultilineDocCommentBegin;
    private string _XMLMultilineDocCommentEnd;

    /// <summary>
    /// Feature flags in this group default to false; the ones that start as true are declared
    /// further down with explicit initializers.
    /// </summary>
    private bool _SupportsIncrementalParsing;
    private bool _SupportsRootNamespace;
    private bool _SupportsParenslessCalls;
    private bool _SupportsMultiLineComments;
    private bool _SupportsTernaryExpressions;
    private bool _SupportsDecoupledForeachDeclaration;
    private bool _SupportsOutParameters;
    private bool _SupportsWithStatement;
    private bool _SupportsCLRSettings;
    private bool _SupportsObjectCreationFromMethod;
    private bool _SupportsRootMembers;
    private bool _SupportsNestedLanguages;
    private bool _SupportsConstantDeclarations;
    private bool _SupportsImplicitPointers;
    private bool _SupportsPrototypesAndImplementations;
    private bool _SupportsMacroses;
    private bool _HasSerialMembersOrder;
    /// <summary>
    /// Cached link clients; null means not yet resolved, and the Get*LinkClient methods fill each
    /// one on first call and then return it unchanged for the lifetime of this instance.
    /// </summary>
    private ILinkClient _LinkClient = null;
    private ITypeLinkClient _TypeLinkClient = null;
    private ITextLinkClient _TextLinkClient = null;
    private bool _SupportsVisibilitySections;
    private string _LineContinuationCharacter;
    /// <summary>
    /// These defaults differ from the other flags: nested namespace search, type support,
    /// type-before-name declarations and the base-member virtual check all start enabled, and the
    /// variable modifier starts as an empty string instead of null.
    /// </summary>
    private bool _SupportsNestedNamespaceSearch = true;
    private bool _SupportsTypes = true;
    private string _VariableModifier = string.Empty;
    private bool _DeclaresTypeBeforeName = true;
    private bool _CheckBaseMemberVirtualModifier = true;

    /// <summary>
    /// Sealed to the fixed category string "Language" for every subclass; the base class uses it to
    /// group extensions.
    /// </summary>
    protected internal override string ExtensionCategory
    {
      get { return "Language"; }
    }
    /// <summary>
    /// Resolves the type link client once and caches it; repeated calls return the same instance
    /// without raising ProvideTypeLinkClient again.
    /// </summary>
    internal ITypeLinkClient GetTypeLinkClient()
    {
      if (_TypeLinkClient != null)
        return _TypeLinkClient;

      // Walks the invocation list one handler at a time instead of invoking the event directly,
      // because a direct multicast call returns only the last handler's value. Here the first
      // non-null wins: with handlers A returning null, B returning client X and C returning Y, X
      // is cached and C is never called.
      if (ProvideTypeLinkClient != null)
        foreach (ProvideTypeLinkClientEventHandler handler in ProvideTypeLinkClient.GetInvocationList())
        {
          _TypeLinkClient = handler();
          if (_TypeLinkClient != null)
            break;
        }

      // When no handler is attached or all return null, a DefaultTypeLinkClient is created and
      // cached as well, so handlers added after this point are never consulted.
      if (_TypeLinkClient == null)
        _TypeLinkClient = new DefaultTypeLinkClient();
      return _TypeLinkClient;
    }
    /// <summary>
    /// Same first-non-null, then default, then cache sequence as GetTypeLinkClient, applied to
    /// ProvideTextLinkClient and DefaultTextLinkClient.
    /// </summary>
    internal ITextLinkClient GetTextLinkClient()
    {
      if (_TextLinkClient != null)
        return _TextLinkClient;

      if (ProvideTextLinkClient != null)
        foreach (ProvideTextLinkClientEventHandler handler in ProvideTextLinkClient.GetInvocationList())
        {
          _TextLinkClient = handler();
          if (_TextLinkClient != null)
            break;
        }

      if (_TextLinkClient == null)
        _TextLinkClient = new DefaultTextLinkClient();
      return _TextLinkClient;
    }
    /// <summary>
    /// Same resolution sequence for the general link client; the result is cached in _LinkClient
    /// and ProvideLinkClient is not raised again once a value is stored.
    /// </summary>
    internal ILinkClient GetLinkClient()
    {
      if (_LinkClient != null)
        return _LinkClient;

      if (ProvideLinkClient != null)
        foreach (ProvideLinkClientEventHandler handler in ProvideLinkClient.GetInvocationList())
        {
          _LinkClient = handler();
          if (_LinkClient != null)
            break;
        }

      if (_LinkClient == null)
        _LinkClient = new DefaultLinkClient();
      return _LinkClient;
    }
    /// <summary>
    /// Has no backing field: the value lives only in the inherited Properties store under the
    /// "languageid" key, so reads and writes go straight through that store.
    /// </summary>
    [Category("SolriNex"),
    Description("The ID string for the programming language represented by this LanguageExtension. This ID string must match the language ID string returned by SolriNex.Language.Active when a document that works with this language is open (e.g., \"CSharp\", \"C/C++\", \"Basic\").")]
    public string LanguageID
    {
      get { return Properties["languageid"]; }
      set { Properties["languageid"] = value; }
    }
    /// <summary>
    /// Keeps two forms: the raw string in the field, returned by the getter, and a
    /// semicolon-wrapped copy in Properties. For example, ".cs;.csx" is stored raw and as
    /// ";.cs;.csx;" under "supported_file_extensions"; null or empty stores an empty string
    /// instead.
    /// </summary>
    [Category("SolriNex"),
    Description("The file extensions supported by the parser (e.g., \".cs\", \".vb\", etc.). Separator two or more file extensions with semi-colons (\";\"). This property is consulted when a plug-in needs to parse a file on disk.")]
    public string SupportedFileExtensions
    {
      get { return _SupportedFileExtensions; }
      set
      {
        _SupportedFileExtensions = value;
        if (value == null || value.Length == 0)
          Properties["supported_file_extensions"] = string.Empty;
        else
          Properties["supported_file_extensions"] = ';' + _SupportedFileExtensions + ';';
      }
    }
    /// <summary>
    /// Matches a whole entry by wrapping both sides in semicolons. With ".cs;.csx" the search text
    /// is ";.cs;.csx;", so ".cs" matches ";.cs;" while ".c" does not match part of ".cs". The
    /// comparison is case-sensitive, so ".CS" fails; with no extensions set the text is ";;".
    /// </summary>
    internal protected virtual bool SupportsFileExtension(string fileExt)
    {
      // Built from the raw field rather than the Properties copy; concatenating a null field
      // yields ";;", so the lookup does not throw when the setter was never called.
      string ext = ";" + _SupportedFileExtensions + ";";
      return ext.IndexOf(";" + fileExt + ";") >= 0;
    }
    [Description("Gets or sets the file DotNetLanguageType for the current language."),
    Category("Language")]
    public DotNetLanguageType DotNetLanguageType
    {
      get { return _DotNetLanguageType; }
      // Keeps the enum in the field and mirrors it into Properties: Unknown becomes an empty
      // string, any other value its enum name, e.g. a value named CSharp is stored as "CSharp".
      set
      {
        _DotNetLanguageType = value;
        if (value == DotNetLanguageType.Unknown)
          Properties["dotnet_language_type"] = string.Empty;
        else
          Properties["dotnet_language_type"] = value.ToString();
      }
    }
    /// <summary>
    /// Plain stored value with no validation; an empty or null terminator is allowed for languages
    /// that end statements at line breaks.
    /// </summary>
    [Category("SolriNex"),
    Description("The character that terminates statements in this language. For example, in C#, the statement terminator would be \";\", for VB this field would be empty.")]
    public string StatementTerminator
    {
      get { return _StatementTerminator; }
      set { _StatementTerminator = value; }
    }
    /// <summary>
    /// The access-operator and keyword properties below are plain field wrappers; code that builds
    /// expressions reads them as given, so a null value propagates to those callers unchanged.
    /// </summary>
    [Category("SolriNex"),
    Description("The character(s) that allow access to members of a struct, class or interface. For example, in C# and VB, the member access operator is the \".\" character.")]
    public string MemberAccessOperator
    {
      get { return _MemberAccessOperator; }
      set { _MemberAccessOperator = value; }
    }
    [Category("SolriNex"),
    Description("Gets or sets line continuation character for the active language (e.g., \"_\" in VB).")]
    public string LineContinuationCharacter
    {
      get { return _LineContinuationCharacter; }
      set { _LineContinuationCharacter = value; }
    }
    [Category("SolriNex"),
    Description("The character(s) that allow access via pointer to members of a struct, class or interface.")]
    public string PointerAccessOperator
    {
      get { return _PointerAccessOperator; }
      set { _PointerAccessOperator = value; }
    }
    [Category("SolriNex"),
    Description("The character(s) that allow access to the nested elements of type.")]
    public string TypeAccessOperator
    {
      get { return _TypeAccessOperator; }
      set { _TypeAccessOperator = value; }
    }
    [Category("SolriNex"),
    Description("Gets or sets the keyword that allow access to the current instance of a class inside methods. For example, in C# the class instance keyword is \"this\".")]
    public string ClassInstanceKeyword
    {
      get { return _ClassInstanceKeyword; }
      set { _ClassInstanceKeyword = value; }
    }
    [Category("SolriNex"),
    Description("Gets or sets the keyword that allow access to the base instance of a class inside methods. For example, in C# the class instance keyword is \"base\".")]
    public string BaseInstanceKeyword
    {
      get { return _BaseInstanceKeyword; }
      set { _BaseInstanceKeyword = value; }
    }
    /// <summary>
    /// Stored only; this class does not use it for any comparison, including SupportsFileExtension,
    /// which stays case-sensitive regardless.
    /// </summary>
    [Category("SolriNex"),
    Description("Set this property to true if the language is case-sensitive. For example, in C# this is true, while in VB it is false.")]
    public bool IsCaseSensitive
    {
      get { return _IsCaseSensitive; }
      set { _IsCaseSensitive = value; }
    }
    /// <summary>
    /// DefaultValue(false) matches the field's implicit default, so the designer treats false as
    /// unchanged.
    /// </summary>
    [Category("Language"),
    Description("Set this to true if this language supports visibility sections."),
    DefaultValue(false)]
    public bool SupportsVisibilitySections
    {
      get { return _SupportsVisibilitySections; }
      set { _SupportsVisibilitySections = value; }
    }

    /// <summary>
    /// DesignerSerializationVisibility.Content makes the designer serialize the members of the
    /// existing RegionKeywords object rather than replacing the instance; the field is initialized
    /// non-null, and only an explicit assignment of null leaves it empty.
    /// </summary>
    [Category("Keywords"),
    Description("Gets or sets the keywords that delimit the start and end of a hidden region in this language."),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public RegionKeywords RegionKeywords
    {
      get { return _RegionKeywords; }
      set { _RegionKeywords = value; }
    }
    private RegionKeywords _RegionKeywords = new RegionKeywords();

    [Category("Language"),
    Description("The character or characters used to delimit a single-line comment. If this language does not support single-line comments, leave this property blank.")]
    public string SingleLineCommentBegin
    {
      get { return _SingleLineCommentBegin; }
      set { _SingleLineCommentBegin = value; }
    }
    [Category("Language"),
    Description("The character or characters used to delimit a XML doc comment. If this language does not support XML doc comments, leave this property blank.")]
    public string XMLDocCommentBegin
    {
      get { return _XMLDocCommentBegin; }
      set { _XMLDocCommentBegin = value; }
    }
    
    [Category("Language"),
    Description("The character or characters used to delimit a multiline XML doc comment. If this language does not support multiline XML doc comments, leave this property blank.")]
    public string XMLMultilineDocCommentBegin
    {
      get  { return _XMLMultilineDocCommentBegin; }
      set  { _XMLMultilineDocCommentBegin = value; }
    }
    [Category("Language"),
    Description("The character or characters used to delimit the end of multiline XML doc comment. If this language does not support multiline XML doc comments, leave this property blank.")]
    public string XMLMultilineDocCommentEnd
    {
      get  { return _XMLMultilineDocCommentEnd; }
      set  { _XMLMultilineDocCommentEnd = value; }
    }

    /// <summary>
    /// Defaults to true through the field initializer, unlike most Supports flags.
    /// </summary>
    [Category("Language"),
    Description("Set this to true if language supports searching of the nested namespaces.")]
    public bool SupportsNestedNamespaceSearch
    {
      get { return _SupportsNestedNamespaceSearch; }
      set { _SupportsNestedNamespaceSearch = value; }
    }

    /// <summary>
    /// Also starts as true; a language must opt out explicitly to report that it has no type
    /// declarations.
    /// </summary>
    [Description("Set this to true if language supports type declarations"),
    Category("Language")]
    public bool SupportsTypes
    {
      get { return _SupportsTypes; }
      set { _SupportsTypes = value; }
    }

    [Category("Language"),
    Description("Set this to true if language supports method calls without parens.")]
    public bool SupportsParenslessCalls
    {
      get { return _SupportsParenslessCalls; }
      set { _SupportsParenslessCalls = value; }
    }
    [Category("Language"),
    Description("Set this to true if language supports root namespace feature.")]
    public bool SupportsRootNamespace
    {
      get { return _SupportsRootNamespace; }
      set { _SupportsRootNamespace = value; }
    }
    [Category("Language"),
    Description("Set this to true if language supports multi line comments.")]
    public bool SupportsMultiLineComments
    {
      get { return _SupportsMultiLineComments; }
      set { _SupportsMultiLineComments = value; }
    }
    [Category("Language"),
    Description("Set this to true if this language supports ternary expressions."),
    DefaultValue(false)]
    public bool SupportsTernaryExpressions
    {
      get { return _SupportsTernaryExpressions; }
      set { _SupportsTernaryExpressions = value; }
    }
    [Category("Language"),
    Description("Set this to true if language supports a decoupled declaration of the foreach iteration variable.")]
    public bool SupportsDecoupledForeachDeclaration
    {
      get { return _SupportsDecoupledForeachDeclaration; }
      set { _SupportsDecoupledForeachDeclaration = value; }
    }
    [Category("Language"),
    Description("Set this to true if language supports out parameters.")]
    public bool SupportsOutParameters
    {
      get { return _SupportsOutParameters; }
      set { _SupportsOutParameters = value; }
    }
    [Category("Language"),
    Description("Set this to true if language supports creation of the new objects using method declaration.")]
    public bool SupportsObjectCreationFromMethod
    {
      get { return _SupportsObjectCreationFromMethod; }
      set { _SupportsObjectCreationFromMethod = value; }
    }
    [Category("Language"),
    Description("Set this to true if language supports location of the methods directly inside of the files and namespaces.")]
    public bool SupportsRootMembers
    {
      get { return _SupportsRootMembers; }
      set { _SupportsRootMembers = value; }
    }
    [Category("Language"),
    Description("Set this to true if language supports nested languages.")]
    public bool SupportsNestedLanguages
    {
      get { return _SupportsNestedLanguages; }
      set { _SupportsNestedLanguages = value; }
    }
    [Category("Language"),
    Description("Returns true if the given language supports prototypes and implementations.")]
    public bool SupportsPrototypesAndImplementations
    {
      get { return _SupportsPrototypesAndImplementations; }
      set { _SupportsPrototypesAndImplementations = value; }
    }
    /// <summary>
    /// Obsolete spelling kept as a forwarding alias; it shares storage with
    /// SupportsPrototypesAndImplementations, so setting either one changes both.
    /// </summary>
    [Obsolete("Use SupportsPrototypesAndImplementations instead.")]
    public bool SupportsPrototypesAndImplementions
    {
      get { return this.SupportsPrototypesAndImplementations; }
      set { this.SupportsPrototypesAndImplementations = value; }
    }
    [Category("Language"),
    Description("Returns true if the given language supports work with macroses.")]
    public bool SupportsMacroses
    {
      get { return _SupportsMacroses; }
      set { _SupportsMacroses = value; }
    }
    [Category("Language"),
    Description("Returns true if the given language supports with statements.")]
    public bool SupportsWithStatement
    {
      get { return _SupportsWithStatement; }
      set { _SupportsWithStatement = value; }
    }
    [Category("Language"),
    Description("Returns true if the given language supports constant declarations.")]
    public bool SupportsConstantDeclarations
    {
      get { return _SupportsConstantDeclarations; }
      set { _SupportsConstantDeclarations = value; }
    }
    [Category("Language"),
    Description("Returns true if the given language supports CLR settings.")]
    public bool SupportsCLRSettings
    {
      get { return _SupportsCLRSettings; }
      set { _SupportsCLRSettings = value; }
    }
    [Category("Language"),
    Description("Returns true if the given language supports implicit pointer declarations, e.g. C# or VB language. C++ language requires explicit pointers.")]
    public bool SupportsImplicitPointers
    {
      get { return _SupportsImplicitPointers; }
      set { _SupportsImplicitPointers = value; }
    }
    [Category("Language"),
    Description("Returns true if the given language supports incremental parsing.")]
    public bool SupportsIncrementalParsing
    {
      get { return _SupportsIncrementalParsing; }
      set { _SupportsIncrementalParsing = value; }
    }
    [Category("Language"),
    Description("Set this to true if language has serial members order.")]
    public bool HasSerialMembersOrder
    {
      get { return _HasSerialMembersOrder; }
      set { _HasSerialMembersOrder = value; }
    }
    /// <summary>
    /// Starts as an empty string rather than null, so callers can concatenate it without a null
    /// check when the language sets no modifier.
    /// </summary>
    [Category("Language"),
    Description("Defines modifier for the variable declaraions.")]
    public string VariableModifier
    {
      get { return _VariableModifier; }
      set { _VariableModifier = value;}
    }
    /// <summary>
    /// Starts as true, matching type-first declaration order; a language that puts the name first
    /// sets it to false.
    /// </summary>
    [Category("Language"),
    Description("Set this to true if language declares type before name in declarations (variables, parameters ...).")]
    public bool DeclaresTypeBeforeName
    {
      get { return _DeclaresTypeBeforeName; }
      set { _DeclaresTypeBeforeName = value; }
    }

    /// <summary>
    /// Starts as true through the field initializer.
    /// </summary>
    [Category("Language"),
    Description("Returns true if current language has serial members order.")]
    public bool CheckBaseMemberVirtualModifier
    {
      get { return _CheckBaseMemberVirtualModifier; }
      set { _CheckBaseMemberVirtualModifier = value; }
    }
    [Category("Language"),
    Description("Returns true if current language supports file build action.")]
    public bool SupportsFileBuildAction
    {
      get { return _SupportsFileBuildAction; }
      set { _SupportsFileBuildAction = value; }
    }
    /// <summary>
    /// Backing field declared after its property; it starts as false.
    /// </summary>
    private bool _SupportsFileBuildAction;

    [Category("ZenmeRix"),
    Description("Handle this event when language supports visibility sections.")]
    public event ChangeElementSectionVisibilityEventHandler ChangeElementSectionVisibility;
    /// <summary>
    /// Ignores a null element before reaching the handler; otherwise it passes the element and the
    /// target visibility, and logs any exception instead of letting it reach the caller.
    /// </summary>
    protected internal virtual void OnChangeElementSectionVisibility(AccessSpecifiedElement element, MemberVisibility newVisibility)
    {
      if (element == null)
        return;
      try
      {
        ChangeElementSectionVisibility(element, newVisibility);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    /// <summary>
    /// Most Supports* properties follow this pattern: true when at least one handler is attached to
    /// the matching event. Callers test them before relying on an On* call, since without a handler
    /// the On* method returns only its seeded fallback.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsFormatRegion { get { return FormatRegion != null; } }
    [Category("ZenmeRix"),
    Description("Handle this event to format a region header and footer given its caption.")]
    public event FormatRegionEventHandler FormatRegion;
    /// <summary>
    /// Header and footer travel by ref, so with several handlers each sees what the previous one
    /// wrote, and with none the caller's initial strings come back unchanged.
    /// </summary>
    protected internal virtual void OnFormatRegion(string caption, ref string header, ref string footer)
    {
      if (FormatRegion == null)
        return;
      try
      {
        FormatRegion(caption, ref header, ref footer);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsCheckKeyword { get { return CheckKeyword != null; } }
    [Description("Handle this event to check if the passed string is a legal keyword.")]
    [Category("ZenmeRix")]
    public event CheckKeywordEventHandler CheckKeyword;
    /// <summary>
    /// The result is left as the caller passed it when no handler is attached or the handler throws
    /// before assigning; IsKeyword passes false, so an unhandled check reads as "not a keyword".
    /// </summary>
    protected internal virtual void OnCheckKeyword(string keyword, ref bool result)
    {
      if (CheckKeyword == null)
        return;
      try
      {
        CheckKeyword(keyword, ref result);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsCheckNumber { get { return CheckNumber != null; } }
    [Category("ZenmeRix"),
    Description("Handle this event to check if the passed string is a legal number.")]
    public event CheckNumberEventHandler CheckNumber;

    /// <summary>
    /// Same ref-result contract as OnCheckKeyword: the caller's initial value is the answer when
    /// nothing is subscribed.
    /// </summary>
    protected internal virtual void OnCheckNumber(string number, ref bool result)
    {
      if (CheckNumber == null)
        return;
      try
      {
        CheckNumber(number, ref result);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsCheckBuiltInType { get { return CheckBuiltInType != null; } }
    [Category("ZenmeRix"),
    Description("Handle this event to check if the passed string is a legal built in simple type name.")]
    public event CheckBuiltInTypeEventHandler CheckBuiltInType;
    /// <summary>
    /// Consumed by IsBuiltInType, which starts from false; a handler sets result to true for names
    /// the language treats as built-in simple types.
    /// </summary>
    protected internal virtual void OnCheckBuiltInType(string typeName, ref bool result)
    {
      if (CheckBuiltInType == null)
        return;
      try
      {
        CheckBuiltInType(typeName, ref result);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsCheckProject { get { return CheckProject != null; } }
    [Description("Handle this event to check if the passed project is supported by language extension."),
    Category("ZenmeRix")]
    public event CheckProjectEventHandler CheckProject;
    /// <summary>
    /// Receives an EnvDTE Project; result keeps the caller's initial value unless a handler changes
    /// it.
    /// </summary>
    protected internal virtual void OnCheckProject(Project project, ref bool result)
    {
      if (CheckProject == null)
        return;
      try
      {
        CheckProject(project, ref result);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsUsingDirective { get { return FormatUsingDirective != null; } }
    [Category("ZenmeRix"),
    Description("Handle this event to return a using directive (C#) or imports statement (VB) for the specified namespace (e.g., \"using System.IO;\" or \"Imports System.IO\").")]
    public event FormatUsingDirectiveEventHandler FormatUsingDirective;

    /// <summary>
    /// The directive string comes back unchanged without a handler, so callers should check
    /// SupportsUsingDirective rather than inspect the result.
    /// </summary>
    protected internal virtual void OnFormatUsingDirective(string ns, ref string usingDirective)
    {
      if (FormatUsingDirective == null)
        return;
      try
      {
        FormatUsingDirective(ns, ref usingDirective);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsGetEscapedString { get { return GetEscapedString != null; } }
    [Category("ZenmeRix"),
    Description("Handle this event to process a string value and return an escaped string value. E.g., in C#, turn \\r characters into carriage-returns.")]
    public event EscapedStringEventHandler GetEscapedString;
    /// <summary>
    /// The isVerbatim flag is forwarded unchanged so the handler can apply the language's rules for
    /// raw string literals; escapedValue keeps the caller's seed if nothing runs.
    /// </summary>
    protected internal virtual void OnGetEscapedString(string value, bool isVerbatim, ref string escapedValue)
    {
      if (GetEscapedString == null)
        return;
      try
      {
        GetEscapedString(value, isVerbatim, ref escapedValue);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsParser { get { return GetParser != null; } }
    [Category("ZenmeRix"),
    Description("Handle this event to return a descendant of DevExpress.SolriNex.StructuralParser.ParserBase capable of parsing this extension's language.")]
    public event GetParserEventHandler GetParser;
    /// <summary>
    /// The parser is passed by ref, so a caller-supplied instance survives when no handler is
    /// attached; because a ref assignment takes effect immediately, a value a handler stores before
    /// throwing also remains after the exception is logged.
    /// </summary>
    protected internal virtual void OnGetParser(ref ParserBase parser)
    {
      if (GetParser == null)
        return;
      try
      {
        GetParser(ref parser);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsCodeDomProvider { get { return GetCodeDomProvider != null; } }
    [Category("ZenmeRix"),
    Description("Handle this event to return a descendant of CodeDomProvider for this language extension.")]
    public event GetCodeDomProviderEventHandler GetCodeDomProvider;
    /// <summary>
    /// Same ref contract as OnGetParser, applied to a System.CodeDom.Compiler CodeDomProvider.
    /// </summary>
    protected internal virtual void OnGetCodeDomProvider(ref CodeDomProvider provider)
    {
      if (GetCodeDomProvider == null)
        return;
      try
      {
        GetCodeDomProvider(ref provider);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsGetSimpleTypeName { get { return GetSimpleTypeName != null; } }
    [Description("Handle this event to convert a full type name (e.g., \"System.Boolean\") to a simple type alias defined by this language (e.g., \"bool\" in C# or \"Boolean\" in VB)."),
    Category("ZenmeRix")]
    public event GetSimpleTypeNameEventHandler GetSimpleTypeName;
    /// <summary>
    /// Seeds the output with the input before checking for a handler, so with no subscriber the
    /// mapping is the identity: "System.Boolean" comes back as "System.Boolean". A handler that
    /// throws after changing the value leaves its partial result.
    /// </summary>
    protected internal virtual void OnGetSimpleTypeName(string fullTypeName, ref string simpleTypeName)
    {
      simpleTypeName = fullTypeName;
      if (GetSimpleTypeName == null)
        return;
      try
      {
        GetSimpleTypeName(fullTypeName, ref simpleTypeName);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }
    
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsGetBinaryOperatorType { get { return GetBinaryOperatorType != null; } }
    [Category("ZenmeRix"),
    Description("Handle this event to return binary operator type name for the given left and right types.")]
    public event GetBinaryOperatorTypeEventHandler GetBinaryOperatorType;
    /// <summary>
    /// The resulting PrimitiveType stays as the caller seeded it when no handler answers for the
    /// given pair of operand types.
    /// </summary>
    protected internal virtual void OnGetBinaryOperatorType(PrimitiveType first, PrimitiveType second, ref PrimitiveType type)
    {
      if (GetBinaryOperatorType == null)
        return;
      try
      {
        GetBinaryOperatorType(first, second, ref type);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsGetBuiltInTypeWideningConversionTable { get { return GetBuiltInTypeWideningConversionTable != null; } }
    [Category("ZenmeRix"),
    Description("Handle this event to get widening conversion table for the builtin types.")]
    public event GetBuiltInTypeWideningConversionTableEventHandler GetBuiltInTypeWideningConversionTable;

    /// <summary>
    /// The table is set to null first, as the out parameter requires, so without a handler or after
    /// an early exception the caller receives null and must check for it.
    /// </summary>
    protected internal virtual void OnGetBuiltInTypeWideningConversionTable(out Hashtable conversionTable)
    {
      conversionTable = null;
      if (GetBuiltInTypeWideningConversionTable == null)
        return;
      try
      {
        GetBuiltInTypeWideningConversionTable(out conversionTable);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsGetBuiltInTypeNarrowingConversionTable { get { return GetBuiltInTypeNarrowingConversionTable != null; } }
    [Category("ZenmeRix"),
    Description("Handle this event to get narrowing conversion table for the builtin types.")]
    public event GetBuiltInTypeNarrowingConversionTableEventHandler GetBuiltInTypeNarrowingConversionTable;

    /// <summary>
    /// Same null-first out contract as the widening table method.
    /// </summary>
    protected internal virtual void OnGetBuiltInTypeNarrowingConversionTable(out Hashtable conversionTable)
    {
      conversionTable = null;
      if (GetBuiltInTypeNarrowingConversionTable == null)
        return;
      try
      {
        GetBuiltInTypeNarrowingConversionTable(out conversionTable);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsGetNullReferenceExpression { get { return GetNullReferenceExpression != null; } }
    [Description("Handle this event to return a null expression for reference type."),
    Category("ZenmeRix")]
    public event GetNullReferenceExpressionEventHandler GetNullReferenceExpression;
    /// <summary>
    /// Gated on the Supports property rather than a direct null test; the two are equivalent, so an
    /// unset event leaves expr as passed.
    /// </summary>
    protected internal virtual void OnGetNullReferenceExpression(ref Expression expr)
    {
      if (!SupportsGetNullReferenceExpression)
        return;
      try
      {
        GetNullReferenceExpression(ref expr);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsGetObjectTypeReferenceExpression { get { return GetObjectTypeReferenceExpression != null; } }
    [Category("ZenmeRix"),
    Description("Handle this event to return an onject type reference expression.")]
    public event GetObjectTypeReferenceExpressionEventHandler GetObjectTypeReferenceExpression;

    /// <summary>
    /// Same gating; the caller's TypeReferenceExpression survives when no handler is attached.
    /// </summary>
    protected internal virtual void OnGetObjectTypeReferenceExpression(ref TypeReferenceExpression expr)
    {
      if (!SupportsGetObjectTypeReferenceExpression)
        return;
      try
      {
        GetObjectTypeReferenceExpression(ref expr);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsGetTypeParameterInitializer { get { return GetTypeParameterInitializer != null; } }
    [Category("ZenmeRix"),
    Description("Handle this event to return a default type parameter initializer.")]
    public event GetTypeParameterInitializerEventHandler GetTypeParameterInitializer;
    /// <summary>
    /// The type parameter's name is forwarded and the handler may replace the initializer by ref;
    /// without a handler the caller's value is kept.
    /// </summary>
    protected internal virtual void OnGetTypeParameterInitializer(string name, ref Expression initializer)
    {
      if (!SupportsGetTypeParameterInitializer)
        return;
      try
      {
        GetTypeParameterInitializer(name, ref initializer);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsGetFullTypeName { get { return GetFullTypeName != null; } }
    [Description("Handle this event to convert a simple type name (e.g., \"boolean\") to a full type alias defined by this language (e.g., \"System.Boolean\")."),
    Category("ZenmeRix")]
    public event GetFullTypeNameEventHandler GetFullTypeName;
    /// <summary>
    /// Seeds fullName with simpleName, so without a handler "boolean" stays "boolean"; this mirrors
    /// OnGetSimpleTypeName in the other direction.
    /// </summary>
    protected internal virtual void OnGetFullTypeName(string simpleName, ref string fullName)
    {
      fullName = simpleName;
      if (GetFullTypeName == null)
        return;
      try
      {
        GetFullTypeName(simpleName, ref fullName);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsVisibility { get { return GetVisibility != null; } }
    [Description("Handle this event to specify the names of visibilities (e.g., \"public\") and whether or not they are supported by this language."),
    Category("ZenmeRix")]
    public event GetVisibilityEventHandler GetVisibility;
    /// <summary>
    /// Sets supported to true before anything else, so a language without a handler is treated as
    /// supporting every visibility; name is not seeded and keeps whatever the caller passed.
    /// </summary>
    protected internal virtual void OnGetVisibility(MemberVisibility visibility, ref string name, ref bool supported)
    {
      supported = true;
      if (GetVisibility == null)
        return;
      try
      {
        GetVisibility(visibility, ref name, ref supported);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsVariableRemoveRanges { get { return GetVariableRemoveRanges != null; } }
    [Category("ZenmeRix"),
    Description("Handle this event to specify the source range of the variable.")]
    public event GetVariableRemoveRangesEventHandler GetVariableRemoveRanges;
    /// <summary>
    /// The handler receives the caller's list and adds ranges to it; nothing is returned, so an
    /// unhandled call leaves the list as it was.
    /// </summary>
    protected internal virtual void OnGetVariableRemoveRange(Variable variable, ArrayList ranges)
    {
      if (GetVariableRemoveRanges == null)
        return;
      try
      {
        GetVariableRemoveRanges(variable, ranges);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    /// <summary>
    /// Has no Supports* companion property; callers detect an absent handler through the Unknown
    /// result instead.
    /// </summary>
    [Category("ZenmeRix"),
    Description("Handle this event to specify where the caret is located: in comment, in string etc.")]
    public event GetCaretLocationEventHandler GetCaretLocation;
    /// <summary>
    /// Returns CaretLocation.Unknown both when no handler is attached and when the handler throws,
    /// so Unknown covers "not answered" as well as "not determined".
    /// </summary>
    protected internal virtual CaretLocation OnGetCaretLocation(string leftText, string rightText, LanguageElement activeElement)
    {
      if (this.GetCaretLocation == null)
        return CaretLocation.Unknown;
      try
      {
        return GetCaretLocation(leftText, rightText, activeElement);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
        return CaretLocation.Unknown;
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsCreateLanguageElement { get { return CreateLanguageElement != null; } }
    [Category("ZenmeRix"),
    Description("Handle this event to create language element for particular language.")]
    public event CreateLanguageElementEventHandler CreateLanguageElement;
    /// <summary>
    /// Wraps the requested element type in an event-args object and copies its Result back only
    /// after the handler returns; if the handler throws, result keeps the caller's original value.
    /// </summary>
    protected internal virtual void OnCreateLanguageElement(LanguageElementType type, ref LanguageElement result)
    {
      if (CreateLanguageElement == null)
        return;
      try
      {
        CreateLanguageElementEventArgs args = new CreateLanguageElementEventArgs(type);
        CreateLanguageElement(args);
        result = args.Result;
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    /// <summary>
    /// Reports only on GetCodeGenerator; the element-builder method below is gated by this same
    /// property.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsCodeGeneration { get { return this.GetCodeGenerator != null; } }
    [Category("Code Generation"),
    Description("Handle this event to return a descendant of DevExpress.SolriNex.StructuralParser.CodeGen capable of generating code for language elements.")]
    public event GetCodeGeneratorEventHandler GetCodeGenerator;
    /// <summary>
    /// The generator is passed by ref; without a code-generator handler the caller's instance is
    /// returned untouched.
    /// </summary>
    protected internal virtual void OnGetCodeGenerator(ref CodeGen generator)
    {
      if (!SupportsCodeGeneration)
        return;
      try
      {
        GetCodeGenerator(ref generator);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Category("Code Generation"),
    Description("Handle this event to return a custom descendant of DevExpress.SolriNex.StructuralParser.ElementBuilder capable of generating LanguageElement trees.")]
    public event GetElementBuilderEventHandler GetElementBuilder;
    /// <summary>
    /// Clears builder to null right before invoking the handler, so once the call proceeds a
    /// caller-supplied builder is discarded and the result is whatever the handler assigns, or
    /// null. The gate is SupportsCodeGeneration, so without a GetCodeGenerator handler the passed
    /// builder comes back unchanged.
    /// </summary>
    protected internal virtual void OnGetElementBuilder(ref ElementBuilder builder)
    {
      if (!SupportsCodeGeneration)
        return;
      try
      {
        builder = null;
        GetElementBuilder(ref builder);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsExpressionCodeGeneration { get { return this.GetExpressionCodeGenerator != null; } }
    [Category("Code Generation"),
    Description("Handle this event to return a descendant of DevExpress.SolriNex.StructuralParser.ExpressionCodeGenBase capable of generating code for language expressions.")]
    public event GetExpressionCodeGeneratorEventHandler GetExpressionCodeGenerator;
    /// <summary>
    /// Same ref-generator contract, gated by SupportsExpressionCodeGeneration.
    /// </summary>
    protected internal virtual void OnGetExpressionCodeGenerator(ref ExpressionCodeGenBase generator)
    {
      if (!SupportsExpressionCodeGeneration)
        return;
      try
      {
        GetExpressionCodeGenerator(ref generator);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsXmlCodeGeneration { get { return GetXmlCodeGenerator != null; } }
    [Description("Handle this event to return a descendant of DevExpress.SolriNex.StructuralParser.XmlCodeGenBase capable of generating code for language expressions."),
    Category("Code Generation")]
    public event GetXmlCodeGeneratorEventHandler GetXmlCodeGenerator;
    /// <summary>
    /// Same ref-generator contract for XmlCodeGenBase.
    /// </summary>
    protected internal virtual void OnGetXmlCodeGenerator(ref XmlCodeGenBase generator)
    {
      if (!SupportsXmlCodeGeneration)
        return;
      try
      {
        GetXmlCodeGenerator(ref generator);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsLanguageElementCodeGeneration { get { return GetLanguageElementCodeGenerator != null; } }
    [Description("Handle this event to return a descendant of DevExpress.SolriNex.StructuralParser.LanguageElementCodeGenBase capable of generating code for language expressions."),
    Category("Code Generation")]
    public event GetLanguageElementCodeGeneratorEventHandler GetLanguageElementCodeGenerator;
    /// <summary>
    /// The element is forwarded so the handler can choose a generator per element kind; without a
    /// handler the caller's generator is kept.
    /// </summary>
    protected internal virtual void OnGetLanguageElementCodeGenerator(LanguageElement element, ref LanguageElementCodeGenBase generator)
    {
      if (!SupportsLanguageElementCodeGeneration)
        return;
      try
      {
        GetLanguageElementCodeGenerator(element, ref generator);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Category("ZenmeRix"),
    Description("Handle this event to return a start point of code block for the given element.")]
    public event GetCodeBlockStartEventHandler GetCodeBlockStart;
    /// <summary>
    /// The start point is passed by ref and stays as the caller set it when no handler answers.
    /// </summary>
    protected internal virtual void OnGetCodeBlockStart(LanguageElement element, ref SourcePoint start)
    {
      if (GetCodeBlockStart == null)
        return;
      try
      {
        GetCodeBlockStart(element, ref start);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsGetBlockNecessityInformation { get { return GetBlockNecessityInformation != null; } }
    [Category("ZenmeRix"),
    Description("Handle this event to return information about the block adding nesessity for the given statement after inserting the new LanguageElement.")]
    public event GetBlockNecessityInformationEventHandler GetBlockNecessityInformation;
    /// <summary>
    /// The args object is shared with the handler, which records its answer in it; the method
    /// itself returns nothing.
    /// </summary>
    protected internal virtual void OnGetBlockNecessityInformation(ParentingStatement statement, BlockInformationArgs args)
    {
      if (GetBlockNecessityInformation == null)
        return;
      try
      {
        GetBlockNecessityInformation(statement, args);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    /// <summary>
    /// Unlike the other Supports* properties this one needs two events: folding counts as supported
    /// only when both the collapsible check and the range provider are attached.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsCodeFolding { get { return GetLanguageElementIsCollapsible != null && GetLanguageElementCollapsibleRange != null; } }
    [Description("Handle this event to inform the ZenmeRix if a LanguageElement can be collapsed or not. Don't handle event if your language does not support code-folding."),
    Category("Code folding")]
    public event GetLanguageElementIsCollapsibleEventHandler GetLanguageElementIsCollapsible;
    /// <summary>
    /// Returns false for a null element, when folding is not fully supported, or when the handler
    /// throws; only a successful handler call can yield true.
    /// </summary>
    protected internal virtual bool OnGetLanguageElementIsCollapsible(LanguageElement element)
    {
      if (element == null)
        return false;
      if (!SupportsCodeFolding)
        return false;
      try
      {
        return GetLanguageElementIsCollapsible(element);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
        return false;
      }
    }

    [Description("Handle this event to return a DevExpress.SolriNex.StructuralParser.SourceRange representing the block of code that is collapsible for the specified LanguageElement."),
    Category("Code folding")]
    public event GetLanguageElementCollapsibleRangeEventHandler GetLanguageElementCollapsibleRange;
    /// <summary>
    /// Returns SourceRange.Empty on the same three conditions as the collapsible check, so callers
    /// can treat an empty range as "do not fold".
    /// </summary>
    protected internal virtual SourceRange OnGetLanguageElementCollapsibleRange(LanguageElement element)
    {
      if (element == null)
        return SourceRange.Empty;
      if (!SupportsCodeFolding)
        return SourceRange.Empty;
      try
      {
        return GetLanguageElementCollapsibleRange(element);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
        return SourceRange.Empty;
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsDefaultAssemblyReferences { get { return GetDefaultAssemblyReferences != null; } }
    [Description("Handle this event to supply a collection of assembly names that should be referenced into a project by default."),
    Category("Assembly References")]
    public event GetDefaultAssemblyReferencesEventHandler GetDefaultAssemblyReferences;
    /// <summary>
    /// The StringCollection is passed by ref, so a handler may fill the caller's collection or
    /// substitute a new one; without a handler the reference is unchanged.
    /// </summary>
    protected internal virtual void OnGetDefaultAssemblyReferences(ref StringCollection assemblyNames)
    {
      if (GetDefaultAssemblyReferences == null)
        return;
      try
      {
        GetDefaultAssemblyReferences(ref assemblyNames);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsIdentifierFromKeyword { get { return GetIdentifierFromKeyword != null; } }
    [Category("ZenmeRix"),
    Description("Handle this event to get identifier from the given keyword.")]
    public event GetIdentifierFromKeywordEventHandler GetIdentifierFromKeyword;
    /// <summary>
    /// Rewrites the keyword in place; OnAddTypeSuffix relies on this to turn a keyword-shaped name
    /// into a usable identifier.
    /// </summary>
    protected internal virtual void OnGetIdentifierFromKeyword(ref string keyword)
    {
      if (GetIdentifierFromKeyword == null)
        return;
      try
      {
        GetIdentifierFromKeyword(ref keyword);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Category("ZenmeRix"),
    Description("Handle this event to remove keyword escape characters from the given identifier.")]
    public event RemoveKeywordEscapeCharactersFromIdentifierEventHandler RemoveKeywordEscapeCharactersFromIdentifier;
    /// <summary>
    /// Has no Supports* property; without a handler the identifier is returned unchanged.
    /// </summary>
    protected internal virtual void OnRemoveKeywordEscapeCharactersFromIdentifier(ref string identifier)
    {
      if (RemoveKeywordEscapeCharactersFromIdentifier == null)
        return;
      try
      {
        RemoveKeywordEscapeCharactersFromIdentifier(ref identifier);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsGetImplementsCode { get { return GetImplementsCode != null; } }
    [Description("Handle this to implement code from the given interface."),
    Category("ZenmeRix")]
    public event GetImplementsCodeEventHandler GetImplementsCode;
    /// <summary>
    /// Starts code as an empty string so the out parameter is always assigned; a throwing handler
    /// leaves it empty. isFirstImplement is forwarded for the handler to use.
    /// </summary>
    protected internal virtual void OnGetImplementsCode(Interface element, Member member, bool isFirstImplement, out string code)
    {
      code = string.Empty;
      if (GetImplementsCode == null)
        return;
      try
      {
        code = GetImplementsCode(element, member, isFirstImplement);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsGetMacroExpansion { get { return GetMacroExpansion != null; } }
    [Description("Handle this to get macro expansion in the specified file."),
    Category("ZenmeRix")]
    public event GetMacroExpansionEventHandler GetMacroExpansion;
    /// <summary>
    /// The expansion defaults to an empty string and the handler's return value replaces it; the
    /// file, document and range are forwarded as given.
    /// </summary>
    protected internal virtual void OnGetMacroExpansion(SourceFile file, TextDocument document, SourceRange range, ref string expansion)
    {
      expansion = string.Empty;
      if (GetMacroExpansion == null)
        return;
      try
      {
        expansion = GetMacroExpansion(file, document, range);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsGetContinueStatement { get { return GetContinueStatement != null; } }
    [Description("Handle this event to supply continue statement code."),
    Category("ZenmeRix")]
    public event GetContinueStatementEventHandler GetContinueStatement;
    /// <summary>
    /// Returns an empty string when no handler is attached or the handler throws; otherwise
    /// whatever the handler returns.
    /// </summary>
    protected internal virtual string OnGetContinueStatement()
    {
      if (GetContinueStatement == null)
        return string.Empty;
      string result = string.Empty;
      try 
      {
        result = GetContinueStatement();
      }
      catch(Exception ex)
      {
        Log.SendException(ex);
      }
      return result;
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsGetTokens { get { return GetTokens != null; } }
    [Description("Handle this event to supply tokens for the given text."),
    Category("ZenmeRix")]
    public event GetTokensEventHandler GetTokens;

    /// <summary>
    /// Allocates an empty TokenCollection up front, so the caller receives an empty collection
    /// rather than null when nothing is subscribed or the handler throws before returning.
    /// </summary>
    protected internal virtual TokenCollection OnGetTokens(string text)
    {
      TokenCollection result = new TokenCollection();
      if (GetTokens == null)
        return result;
      try
      {
        result = GetTokens(text);
      }
      catch(Exception ex)
      {
        Log.SendException(ex);
      }
      return result;
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsGetTokenCategory { get { return GetTokenCategory != null; } }
    [Description("Handle this event to supply token category for the given token."),
    Category("ZenmeRix")]
    public event GetTokenCategoryEventHandler GetTokenCategory;
    /// <summary>
    /// Empty string means no category, whether because of a missing handler or a logged exception.
    /// </summary>
    protected internal virtual string OnGetTokenCategory(Token token)
    {
      if (GetTokenCategory == null)
        return string.Empty;
      string result = string.Empty;
      try
      {
        result = GetTokenCategory(token);
      }
      catch(Exception ex)
      {
        Log.SendException(ex);
      }
      return result;
    }

    [Category("ZenmeRix"),
    Description("Handle this event to supply project loader for the language.")]
    public event GetProjectLoaderEventHandler GetProjectLoader;
    /// <summary>
    /// Returns null both without a handler and when the handler throws before assigning; the
    /// handler supplies the loader through a ref parameter rather than a return value.
    /// </summary>
    protected internal virtual ProjectLoaderBase OnGetProjectLoader()
    {
      if (this.GetProjectLoader == null)
        return null;
      ProjectLoaderBase result = null;
      try
      {
        GetProjectLoader(ref result);        
      }
      catch(Exception ex)
      {
        Log.SendException(ex);
      }
      return result;
    }

    /// <summary>
    /// Declared after OnGetProjectLoader but follows the same pattern: true when GetProjectLoader
    /// has a handler.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsProjectLoader { get { return GetProjectLoader != null; } }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsImplementInterface { get { return ImplementInterface != null; } }
    [Description("Handle this event to implement given interface for the given type."),
    Category("ZenmeRix")]
    public event ImplementInterfaceEventHandler ImplementInterface;
    /// <summary>
    /// Fire-and-forget: the handler changes the type declaration itself, and no result comes back
    /// to the caller.
    /// </summary>
    protected internal virtual void OnImplementInterface(TypeDeclaration type, Interface newInterface)
    {
      if (ImplementInterface == null)
        return;
      try
      {
        ImplementInterface(type, newInterface);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsInheritType { get { return InheritType != null; } }
    [Description("Handle this event to inherit specified type for the given type."),
    Category("ZenmeRix")]
    public event InheritTypeEventHandler InheritType;
    /// <summary>
    /// Same fire-and-forget shape as OnImplementInterface, for adding an ancestor type.
    /// </summary>
    protected internal virtual void OnInheritType(TypeDeclaration type, TypeDeclaration ancestor)
    {
      if (InheritType == null)
        return;
      try
      {
        InheritType(type, ancestor);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsGetElementFullName { get { return GetElementFullName != null; } }
    [Category("ZenmeRix"),
    Description("Handle this event to provide full name for the given element.")]
    public event GetElementFullNameEventHandler GetElementFullName;
    /// <summary>
    /// The full name defaults to String.Empty; a throwing handler leaves it empty.
    /// </summary>
    protected internal virtual void OnGetElementFullName(IElement element, out string fullName)
    {
      fullName = String.Empty;
      if (GetElementFullName == null)
        return;
      try
      {
        fullName = GetElementFullName(element);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    /// <summary>
    /// These three provider events have no On* wrapper; they are read only by the Get*LinkClient
    /// methods, and only until each of those has cached a client.
    /// </summary>
    [Category("ZenmeRix"),
    Description("Handle this event to provide an instance of an object implementing ILinkClient that is used to support standard linked identifiers.")]
    public event ProvideLinkClientEventHandler ProvideLinkClient;

    [Category("ZenmeRix"),
    Description("Handle this event to provide an instance of an object implementing ITypeLinkClient that is used to support type-aware linked identifiers.")]
    public event ProvideTypeLinkClientEventHandler ProvideTypeLinkClient;

    [Description("Handle this event to provide an instance of an object implementing ITextLinkClient that is used to support text linked identifiers.")]
    [Category("ZenmeRix")]
    public event ProvideTextLinkClientEventHandler ProvideTextLinkClient;

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsGetTypeSuffix { get { return GetTypeSuffix != null; } }
    [Category("ZenmeRix"),
    Description("Handle this event to provide suffix for the given type.")]
    public event GetTypeSuffixEventHandler GetTypeSuffix;
    /// <summary>
    /// The suffix defaults to an empty string; the expression and the type name are forwarded as
    /// given.
    /// </summary>
    protected internal virtual void OnGetTypeSuffix(Expression expression, string type, out string suffix)
    {
      suffix = string.Empty;
      if (GetTypeSuffix == null)
        return;
      try
      {
        suffix = GetTypeSuffix(expression, type);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Description("Handle this event to provide default value expression for the given primitive expression."),
    Category("ZenmeRix")]
    public event GetDefaultValueExpressionHandler GetDefaultValueExpression;
    /// <summary>
    /// Seeds defaultValue with the primitive itself, so without a handler or after an exception the
    /// caller gets the same expression object back.
    /// </summary>
    protected internal virtual void OnGetDefaultValueExpression(PrimitiveExpression primitive, out Expression defaultValue)
    {
      defaultValue = primitive;
      if (GetDefaultValueExpression == null)
        return;
      try
      {
        defaultValue = GetDefaultValueExpression(primitive);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsGetDefaultValueExpression { get { return GetDefaultValueExpression != null; } }
    [Description("Handle this event to provide expression for empty reference check."),
    Category("ZenmeRix")]
    public event GetNullCheckExpressionHandler GetNullCheckExpression;
    /// <summary>
    /// A null or empty name returns null without raising the event; otherwise the handler's
    /// expression is returned, or null if it throws.
    /// </summary>
    protected internal virtual void OnGetNullCheckExpression(string valueName, out Expression nullCheckExpression)
    {
      nullCheckExpression = null;
      if (valueName == null || valueName == string.Empty)
        return;
      try
      {
        nullCheckExpression = GetNullCheckExpression(valueName);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsNeedChangeLanguage { get { return NeedChangeLanguage != null; } }
    [Description("Handle this event to determine if it is necessary to change active language."),
    Category("ZenmeRix")]
    public event NeedChangeLanguageHandler NeedChangeLanguage;
    /// <summary>
    /// Defaults to false, so no handler means the active language is kept.
    /// </summary>
    protected internal virtual void OnNeedChangeLanguage(LanguageElement activeElement, SourcePoint caret, out bool result)
    {
      result = false;
      if (NeedChangeLanguage == null)
        return;
      try
      {
        result = NeedChangeLanguage(activeElement, caret);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsGetActiveLanguageID { get { return GetActiveLanguageID != null; } }
    [Category("ZenmeRix"),
    Description("Handle this event to get active language ID.")]
    public event GetActiveLanguageIDHandler GetActiveLanguageID;
    /// <summary>
    /// Seeds result with the globally active language ID and falls back to it again if the handler
    /// returns null or an empty string; if the handler throws, the seed remains.
    /// </summary>
    protected internal virtual void OnGetActiveLanguageID(IElement activeElement, SourcePoint caret, out string result)
    {
      result = SolriNex.Language.Active;
      if (GetActiveLanguageID == null)
        return;
      try
      {
        result = GetActiveLanguageID(activeElement, caret);
        if (SolriNex.StrUtil.IsNullOrEmpty(result))
          result = SolriNex.Language.Active;
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsCheckNativeType { get { return CheckNativeType != null; } }
    [Description("Handle this event to check if the passed type declaration is native."),
    Category("ZenmeRix")]
    public event CheckNativeTypeEventHandler CheckNativeType;
    /// <summary>
    /// Uses a local false as the ref seed, so an unanswered or failing check reports the type as
    /// not native.
    /// </summary>
    protected internal virtual bool OnCheckNativeType(TypeDeclaration type)
    {
      if (CheckNativeType == null)
        return false;
      try
      {
        bool match = false;
        CheckNativeType(type, ref match);
        return match;
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
      return false;
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsCheckExtensionMethod { get { return CheckExtensionMethod != null; } }
    [Category("ZenmeRix"),
    Description("Handle this event to check if the passed method is extension.")]
    public event CheckExtensionMethodEventHandler CheckExtensionMethod;
    /// <summary>
    /// Same local-false pattern as OnCheckNativeType, so a method counts as an extension method
    /// only when a handler sets the flag.
    /// </summary>
    protected internal virtual bool OnCheckExtensionMethod(IMethodElement method)
    {
      if (CheckExtensionMethod == null)
        return false;
      try
      {
        bool result = false;
        CheckExtensionMethod(method, ref result);
        return result;
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
      return false;
    }

    /// <summary>
    /// Maps a built-in full type name to the language service's simple name; any other name, or any
    /// name when no language service is registered, comes back unchanged.
    /// </summary>
    private static string GetSimpleTypeNameForBuiltInType(string type)
    {
      if (!ParserServices.HasLanguageService)
        return type;
      ILanguageService languageService = ParserServices.LanguageService;
      if (languageService.IsBuiltInType(type))
        return languageService.GetSimpleTypeName(type);
      return type;
    }
    /// <summary>
    /// Adapts the ref-based keyword check to a bool return, starting from false so an unhandled
    /// check means "not a keyword".
    /// </summary>
    private bool IsKeyword(string keyword)
    {
      bool result = false;
      OnCheckKeyword(keyword, ref result);
      return result;
    }
    /// <summary>
    /// Same adapter for the built-in type check, starting from false.
    /// </summary>
    private bool IsBuiltInType(string typeName)
    {
      bool result = false;
      OnCheckBuiltInType(typeName, ref result);
      return result;
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsAddTypeSuffix { get { return AddTypeSuffix != null; } }
    [Category("ZenmeRix"),
    Description("Handle this event to add type suffix for the given element and full type name.")]
    public event AddTypeSuffixEventHandler AddTypeSuffix;
    /// <summary>
    /// Computes a default suffix before consulting the handler: the full type name is reduced to a
    /// built-in simple name where one exists, then its namespace is stripped, and a keyword-shaped
    /// result that is not a built-in type is converted to an identifier.
    /// </summary>
    protected internal virtual string OnAddTypeSuffix(LanguageElement element, string fullTypeName)
    {
      // Replacing a built-in name before stripping the namespace keeps its simple alias rather
      // than the bare class name.
      string suffix = GetSimpleTypeNameForBuiltInType(fullTypeName);
      suffix = SolriNex.Source.StripNamespace(suffix);
      // Built-in type names are excluded because they can also pass the keyword check, and
      // converting them to an identifier would alter a valid type alias.
      if (IsKeyword(suffix) && !IsBuiltInType(suffix))
        OnGetIdentifierFromKeyword(ref suffix);
      // Without a handler the computed default is the answer; with one, the handler receives both
      // the full name and that default and may return something else.
      if (AddTypeSuffix == null)
        return suffix;
      try
      {
        return AddTypeSuffix(element, fullTypeName, suffix);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
      // Reached only when the handler throws, so a failing handler falls back to the computed
      // default rather than to an empty string.
      return suffix;
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SupportsGetOverloadableOperatorName { get { return GetOverloadableOperatorName != null; } }
    [Category("ZenmeRix"),
    Description("Handle this event to return overloadable operator name for the given operator type.")]
    public event GetOverloadableOperatorNameEventHandler GetOverloadableOperatorName;
    /// <summary>
    /// The operator type and count are forwarded to the handler; an empty string means no name,
    /// both without a handler and after a logged exception.
    /// </summary>
    protected internal virtual string OnGetOverloadableOperatorName(OperatorType op, int count)
    {
      if (GetOverloadableOperatorName == null)
        return string.Empty;
      try
      {
        string result = string.Empty;
        GetOverloadableOperatorName(op, count, ref result);
        return result;
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
      return string.Empty;
    }

  }
}
