using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Extensions {
  /// <summary>
  /// Caret location flags taken when constructed. The fields are readonly, so later caret moves do
  /// not change a stored copy. Empty has every flag false.
  /// </summary>
  public struct CaretContext {
    public readonly bool InComment;
    public readonly bool InString;
    public readonly bool InMethod;
    public readonly bool InClass;
    public static readonly CaretContext Empty;

    public CaretContext(CaretLocation location) {
      InComment = DevExpress.SolriNex.Core.SolriNex.Language.IsComment(location);
      InString = DevExpress.SolriNex.Core.SolriNex.Language.IsString(location);
      // InMethod and InClass read the editor's current source state and ignore location. Only
      // InComment and InString use it.
      InMethod = DevExpress.SolriNex.Core.SolriNex.Source.InsideMethodOrPropertyAccessor;
      InClass = DevExpress.SolriNex.Core.SolriNex.Source.InsideClassInterfaceOrStruct;
    }
  }

  /// <summary>
  /// Request data for GetSuggestions handlers. SetValues fills in a request, and ClearValues resets
  /// everything except the caret context.
  /// </summary>
  public class GetIntellassistSuggestionsEventArgs : EventArgs {
   #region Constructor

    public GetIntellassistSuggestionsEventArgs()
      : base() {
      // The lists must exist before ClearValues runs, because ClearValues calls Clear on both.
      _StandardPriorityList = new IntellassistSuggestionCollection();
      _HighPriorityList = new IntellassistSuggestionCollection();
      ClearValues();
    }
    #endregion
    #region ClearValues

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void ClearValues() {
      // Strings reset to empty, not null, so handlers reading them before SetValues get empty
      // strings.
      _ValueToMatch = String.Empty;
      _TextToRight = String.Empty;
      _TextToLeft = String.Empty;
      _CaseSensitive = false;
      _SuppressLastSuggestion = false;
      _StandardPriorityList.Clear();
      _HighPriorityList.Clear();
    }
    #endregion
    #region SetValues

    private CaretContext _Context;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void SetValues(string valueToMatch, string textToLeft, string textToRight, bool caseSensitive, CaretContext context) {
      _ValueToMatch = valueToMatch;
      _TextToRight = textToRight;
      _TextToLeft = textToLeft;
      _CaseSensitive = caseSensitive;
      _Context = context;

    }
    #endregion
    #region ValueToMatch

    private string _ValueToMatch;

    public string ValueToMatch {
      get { return _ValueToMatch; }
    }
    #endregion
    #region InComment

    /// <summary>
    /// The In* properties read the stored context, which has every flag false until SetValues
    /// supplies one.
    /// </summary>
    public bool InComment {
      get { return _Context.InComment; }
    }
    #endregion
    #region InString

    public bool InString {
      get { return _Context.InString; }
    }
    #endregion
    #region InMethod

    public bool InMethod {
      get { return _Context.InMethod; }
    }
    #endregion
    #region InClass

    public bool InClass {
      get { return _Context.InClass; }
    }
    #endregion
    #region CaseSensitive

    private bool _CaseSensitive;

    public bool CaseSensitive {
      get { return _CaseSensitive; }
    }
    #endregion
    #region SuppressLastSuggestion

    private bool _SuppressLastSuggestion;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool SuppressLastSuggestion {
      get { return _SuppressLastSuggestion; }
      set { _SuppressLastSuggestion = value; }
    }
    #endregion
    #region TextToRight

    private string _TextToRight;

    public string TextToRight {
      get { return _TextToRight; }
    }
    #endregion
    #region TextToLeft

    private string _TextToLeft;

    public string TextToLeft {
      get { return _TextToLeft; }
    }
    #endregion

    #region StandardPriorityList

    /// <summary>
    /// Created once, with no setter. Handlers add suggestions to this same instance.
    /// </summary>
    private IntellassistSuggestionCollection _StandardPriorityList;

    /// <summary>
    /// Use this collection to populate a list of suggestions to be offered by Intellassist. Those items matching the supplied name tag will receive a STANDARD priority rating when sorting.
    /// </summary>
    public IntellassistSuggestionCollection StandardPriorityList {
      get { return _StandardPriorityList; }
    }
    #endregion
    #region HighPriorityList

    private IntellassistSuggestionCollection _HighPriorityList;
    
    /// <summary>
    /// Use this collection to populate a list of suggestions to be offered by Intellassist. Those items matching the supplied name tag will receive a HIGH priority rating when sorting.
    /// </summary>
    public IntellassistSuggestionCollection HighPriorityList {
      get { return _HighPriorityList; }
    }
    #endregion
  }

  public class SuggestionAcceptedEventArgs : EventArgs {
    public SuggestionAcceptedEventArgs(IntellassistSuggestion acceptedSuggestion) {
      _AcceptedSuggestion = acceptedSuggestion;
      // The one-argument constructor records the key as Unknown.
      _AcceptKey = AcceptKey.Unknown;
    }
    public SuggestionAcceptedEventArgs(IntellassistSuggestion acceptedSuggestion, AcceptKey acceptKey) {
      _AcceptedSuggestion = acceptedSuggestion;
      _AcceptKey = acceptKey;
    }

    #region AcceptedSuggestion
    private IntellassistSuggestion _AcceptedSuggestion;

    public IntellassistSuggestion AcceptedSuggestion {
      get { return _AcceptedSuggestion; }
    }
    #endregion
    #region AcceptKey, AcceptKey

    private AcceptKey _AcceptKey;

    public AcceptKey AcceptKey {
      get { return _AcceptKey; }
    }
    #endregion
  }

  /// <summary>
  /// Lets an add-in offer Intellassist suggestions, limited by caret location through Useable and
  /// by activation thresholds through ActivationOverrides.
  /// </summary>
  public class IntellassistExtension : ExtensionBase {
    /// <summary>
    /// IntellassistExtension constructor. Automatically creates an Intellassist extension.
    /// </summary>
    public IntellassistExtension(IContainer container) {
      container.Add(this);
      InitializeComponent();
    }

    /// <summary>
    /// IntellassistExtension constructor. Automatically creates an Intellassist extension.
    /// </summary>
    public IntellassistExtension() : base() {
      InitializeComponent();
    }

    protected override void Dispose(bool disposing) {
      if(disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    private System.ComponentModel.Container components;

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      components = new System.ComponentModel.Container();
    }
    #endregion
    #region EndInit
    /// <summary>
    /// This runs after designer-assigned properties are in place. The values set on
    /// ActivationOverrides then serve as fallbacks when stored options are read.
    /// </summary>
    protected override void EndInit() {
      base.EndInit();
      LoadActivationSettings();
    }
    #endregion
    protected internal override string ExtensionCategory {
      get { return "Intellassist"; }
    }

    #region ExtensionUsability

    /// <summary>
    /// Nested settings object, shown as an expandable node in the property grid.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ExtensionUsability {
      #region ContextSatisfied

      /// <summary>
      /// Returns a boolean value indicating whether Intellassist can be activated in the current location.
      /// </summary>
      public bool ContextSatisfied(CaretContext context) {
        // Location flags are OR-ed, and Anywhere short-circuits the rest. If every flag is false
        // (the default), the extension is never usable. With only InStrings set, a caret in a
        // string inside a method gives true.
        if(_Anywhere)
          return true;

        if(_InComments && context.InComment)
          return true;

        if(_InStrings && context.InString)
          return true;

        if(_InMethods && context.InMethod)
          return true;

        if(_InClasses && context.InClass)
          return true;

        return false;
      }
      #endregion
      #region InComments
      [Category("Intellassist"), Description("If true, this Intellassist extension is appropriate for use in comments.")]
      [DefaultValue(false)]
      public bool InComments {
        get { return _InComments; }
        set {
          // Assigning the current value returns early. No change notification is raised either
          // way.
          if(_InComments == value)
            return;

          _InComments = value;
        }
      }

      private bool _InComments;
      #endregion
      #region InStrings
      private bool _InStrings;

      [Category("Intellassist"), Description("If true, this Intellassist extension is appropriate for use in strings.")]
      [DefaultValue(false)]
      public bool InStrings {
        get { return _InStrings; }
        set {
          if(_InStrings == value)
            return;

          _InStrings = value;
        }
      }

      #endregion
      #region InMethods
      private bool _InMethods;

      [Category("Intellassist"), Description("If true, this Intellassist extension is appropriate for use in methods and properties.")]
      [DefaultValue(false)]
      public bool InMethods {
        get { return _InMethods; }
        set {
          if(_InMethods == value)
            return;

          _InMethods = value;
        }
      }

      #endregion
      #region InClasses
      private bool _InClasses;

      [Category("Intellassist"), Description("If true, this Intellassist extension is appropriate for use inside a classes, structs, or interfaces.")]
      [DefaultValue(false)]
      public bool InClasses {
        get { return _InClasses; }
        set {
          if(_InClasses == value)
            return;

          _InClasses = value;
        }
      }
      #endregion
      #region Anywhere
      private bool _Anywhere;

      /// <summary>
      /// If true, this Intellassist extension is appropriate for use anywhere (not explicitely prohibited by other "UseIn..." properties) in the source file.
      /// </summary>
      [Category("Intellassist"), Description("If true, this Intellassist extension is appropriate for use anywhere (not explicitely prohibited by other \"UseIn...\" properties) in the source file.")]
      [DefaultValue(false)]
      public bool Anywhere {
        get { return _Anywhere; }
        set {
          if(_Anywhere == value)
            return;

          _Anywhere = value;
        }
      }
      #endregion
    }

    #endregion

    #region CharCountActivationOverrides

    // Override the settings in the 
    // Options | Editor | Auto Complete | Intellisense
    // for any strings or comments.

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class CharCountActivationOverrides {
      #region InComments
      private int _InComments;

      /// <summary>
      /// Set to a number greater than zero to override the Intellassist minimum character count settings for activation in comments. This is a default override -- customers can specify a value that overrides this.
      /// </summary>
      [Category("Intellassist"), Description("Set to a number greater than zero to override the Intellassist minimum character count settings for activation in comments. This is a default override -- customers can specify a value that overrides this.")]
      [DefaultValue(false)]
      public int InComments {
        get { return _InComments; }
        set {
          if(_InComments == value)
            return;

          _InComments = value;
        }
      }
      #endregion
      #region InStrings
      private int _InStrings;

      /// <summary>
      /// Set to a number greater than zero to override the Intellassist minimum character count settings for activation in strings. This is a default override -- customers can specify a value that overrides this.
      /// </summary>
      [Category("Intellassist"), Description("Set to a number greater than zero to override the Intellassist minimum character count settings for activation in strings. This is a default override -- customers can specify a value that overrides this.")]
      [DefaultValue(false)]
      public int InStrings {
        get { return _InStrings; }
        set {
          if(_InStrings == value)
            return;

          _InStrings = value;
        }
      }
      #endregion
      #region InCode
      private int _InCode;

      /// <summary>
      /// Set to a number greater than zero to override the Intellassist minimum character count settings for activation in source code (not in comments or strings). This is a default override -- customers can specify a value that overrides this.
      /// </summary>
      [Category("Intellassist"), Description("Set to a number greater than zero to override the Intellassist minimum character count settings for activation in source code (not in comments or strings). This is a default override -- customers can specify a value that overrides this.")]
      [DefaultValue(false)]
      public int InCode {
        get { return _InCode; }
        set {
          if(_InCode == value)
            return;

          _InCode = value;
        }
      }

      #endregion
    }

    /// <summary>
    /// A read-only property with Content serialization: the designer writes the nested values into
    /// this existing instance instead of replacing it.
    /// </summary>
    private CharCountActivationOverrides _ActivationOverrides = new CharCountActivationOverrides();
    /// <summary>
    /// Use this property to specify an override for the general activation settings.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CharCountActivationOverrides ActivationOverrides {
      get { return _ActivationOverrides; }
    }
    #endregion
    #region LoadActivationSettings
    public void LoadActivationSettings() {
      // Values are keyed by ExtensionName, and each current override is the fallback when its key
      // is absent. The storage is disposed when the block exits.
      using(DecoupledStorage storage = DevExpress.SolriNex.Core.SolriNex.Options.GetStorage("Editor\\Auto Complete\\Intellassist", "Activation")) {
        _ActivationOverrides.InCode = storage.ReadInt32(ExtensionName, "InCode", _ActivationOverrides.InCode);
        _ActivationOverrides.InStrings = storage.ReadInt32(ExtensionName, "InStrings", _ActivationOverrides.InStrings);
        _ActivationOverrides.InComments = storage.ReadInt32(ExtensionName, "InComments", _ActivationOverrides.InComments);
      }
    }
    #endregion
    #region Usable

    private ExtensionUsability _Usable = new ExtensionUsability();

    /// <summary>
    /// Use this property to specify whether the Intellassist extension is useable in specific locations.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public ExtensionUsability Useable {
      get { return _Usable; }
    }
    #endregion

    /// <summary>
    /// ActiveExtension points at this extension only while the GetSuggestions handlers run. Code
    /// called from a handler can read it to find the caller.
    /// </summary>
    public virtual void OnGetSuggestions(GetIntellassistSuggestionsEventArgs e) {
      if(GetSuggestions == null)
        return;

      ActiveExtension = this;
      GetSuggestions(e);
      ActiveExtension = null;
    }

    public virtual void OnSuggestionAccepted(SuggestionAcceptedEventArgs e) {
      // With no handler attached, acceptance is ignored.
      if(SuggestionAccepted != null)
        SuggestionAccepted(e);
    }

    /// <summary>
    /// Occurs when Intellassist is triggered. Handle this event to provide a list of your custom suggestions.
    /// </summary>
    [Description("Occurs when Intellassist is triggered. Handle this event to provide a list of your custom suggestions.")]
    public event GetIntellassistSuggestionsEventHandler GetSuggestions;

    /// <summary>
    /// Occurs when a suggestion provided by this Intellassist extension is accepted by the user.
    /// </summary>
    [Description("Occurs when a suggestion provided by this Intellassist extension is accepted by the user.")]
    public event SuggestionAcceptedEventHandler SuggestionAccepted;

    /// <summary>
    /// Static, so one value is shared by all extensions. It is null outside OnGetSuggestions.
    /// </summary>
    internal static IntellassistExtension ActiveExtension;
  }
}
