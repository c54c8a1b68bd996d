/*
 * Offers a refactoring that declares a method stub for a call whose target does not exist yet,
 * plus an abstract variant and a smart-paste suggestion. An availability check resolves the
 * element under the caret to a call, validates it, and records in _DeclareObject whether a plain
 * method or a delegate-compatible handler is needed. Applying either inserts at once or first runs
 * a target picker, then generates code, inserts it and drops a marker at the call. When smart
 * paste is enabled, a copy of a qualifying call arms _WaitingForSmartPaste and remembers the call,
 * so a later paste can offer the generated stub. Most state lives in fields that InitializeFields
 * resets at each availability check and ApplyRefactoring clears when it finishes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Constants;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.Refactor.Core;
using DeclareObject = Code_Declare.DeclareObject;

namespace Refactor_CreateMethodStub
{
  public partial class CreateMethodStubPlugIn : StandardPlugIn
  {
    /// <summary>
    /// Context name that must be satisfied before smart paste is offered, so the stub is only
    /// pasted onto an empty line.
    /// </summary>
    private const string STR_OnEmptyLine = @"Editor\Line\OnEmptyLine";
    /// <summary>
    /// Return type text that turns the generated method into a subroutine; "System.Void" is
    /// accepted as well in SetMethodType.
    /// </summary>
    private const string STR_Void = "void";

    private IContainer components;
    private DevExpress.SolriNex.Core.CodeProvider rpCreateMethodStub;
    private DevExpress.SolriNex.PlugInCore.TargetPicker tpCreateMethodStub;
    private SmartPasteExtension spCreateMethodStub;

    /// <summary>
    /// Cached options, loaded lazily by the Options property, dropped in FinalizePlugIn and
    /// reloaded when the options page changes.
    /// </summary>
    private DeclareMethodStubOptions _Options;
    /// <summary>
    /// Location the user chose in the target picker; null until TargetSelected fires, and reset by
    /// InitializeFields.
    /// </summary>
    private TargetPickerLocation _PickerLocation = null;
    /// <summary>
    /// Call being declared, kept between Apply and the picker's TargetSelected event, and between a
    /// copy and the following smart paste.
    /// </summary>
    private LanguageElement _ActiveElementReference = null;
    private SourceTreeResolver _Resolver = null;
    /// <summary>
    /// Set when a copy grabs a declarable call; the next smart-paste request consumes it and clears
    /// it whether or not a suggestion is made.
    /// </summary>
    private bool _WaitingForSmartPaste = false;
    /// <summary>
    /// True when the call's qualifier resolved to a type; CorrectElementCode reads it to decide on
    /// a leading line break.
    /// </summary>
    private bool _HasTypeQualifier = false;
    private ElementBuilder _ElementBuilder = null;
    /// <summary>
    /// Start of the element under the caret at copy time; smart paste looks the call up again from
    /// this point.
    /// </summary>
    private SourcePoint _ActiveStart;
    /// <summary>
    /// Fallback insertion point used when the qualified type has no element to start the picker on.
    /// </summary>
    private SourcePoint _TargetPoint;
    /// <summary>
    /// Return type inferred for the call, cached so repeated generation reuses the first inference
    /// until InitializeFields clears it.
    /// </summary>
    private string _ElementType = null;
    private CodeProvider rpCreateMethodStubAbstract;
    /// <summary>
    /// What kind of element to generate; reset to Method and possibly upgraded to MethodDelegate
    /// during each availability check, then read by the generation code.
    /// </summary>
    private DeclareObject _DeclareObject;
    private DevExpress.SolriNex.Core.ShortcutsHint keyHntDeclareMethod;
    /// <summary>
    /// Whether the ordinary or the abstract provider was applied; GenerateMethod and DeclareElement
    /// branch on it.
    /// </summary>
    private DeclareMethodMode _DeclareMethodMode;

    /// <summary>
    /// InitializeComponent must run first because LoadUserInterfaceText writes to the components it
    /// creates.
    /// </summary>
    public CreateMethodStubPlugIn()
    {
      InitializeComponent();
      LoadUserInterfaceText();
      rpCreateMethodStub.CodeIssueMessage = "Undeclared element";
    }

    /// <summary>
    /// Overwrites the designer's placeholder texts; ChangeBehaviorDescription finds rows by the
    /// same action names given to the hint rows in InitializeComponent.
    /// </summary>
    void LoadUserInterfaceText()
    {
      rpCreateMethodStub.ActionHintText = DevExpress.Refactor.Core.UI.DeclareMethod.Name;
      this.rpCreateMethodStub.DisplayName = DevExpress.Refactor.Core.UI.DeclareMethod.Name;
      this.rpCreateMethodStub.Description = DevExpress.Refactor.Core.UI.DeclareMethod.Description;

      keyHntDeclareMethod.ChangeBehaviorDescription("Refactor Target Move Up", DevExpress.Refactor.Core.SharedText.MoveTargetPickerUp);
      keyHntDeclareMethod.ChangeBehaviorDescription("Refactor Target Move Down", DevExpress.Refactor.Core.SharedText.MoveTargetPickerDown);
      keyHntDeclareMethod.ChangeBehaviorDescription("Refactor Accept", "Declare Method at target location.");
      keyHntDeclareMethod.ChangeBehaviorDescription("Refactor Cancel", DevExpress.Refactor.Core.SharedText.CancelThisRefactoring);

      keyHntDeclareMethod.Key = DevExpress.Refactor.Core.UI.ShortCutHint.Key;
      keyHntDeclareMethod.Behavior = DevExpress.Refactor.Core.UI.ShortCutHint.Behavior;
      keyHntDeclareMethod.UndefinedText = DevExpress.Refactor.Core.UI.ShortCutHint.UndefinedText;
      keyHntDeclareMethod.OrText = DevExpress.Refactor.Core.UI.ShortCutHint.OrText;
      keyHntDeclareMethod.Title = "Declare Method -- Targeting";
    }

    public override void InitializePlugIn()
    {
      base.InitializePlugIn();
    }

    /// <summary>
    /// Clearing the cache makes the Options property reload settings if the plug-in is used again.
    /// </summary>
    public override void FinalizePlugIn()
    {
      this._Options = null;
      base.FinalizePlugIn();
    }

    #region IDE generated code
    /// <summary>
    /// Creates both code providers (sharing one LanguageSupported handler), the target picker with
    /// its red insertion arrow, the smart-paste extension and the shortcut hint, and wires every
    /// event handler used below.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateMethodStubPlugIn));
      DevExpress.SolriNex.Core.InsertionPoint insertionPoint1 = new DevExpress.SolriNex.Core.InsertionPoint();
      DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow1 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
      DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow2 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
      DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow3 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
      DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow4 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
      this.rpCreateMethodStub = new DevExpress.SolriNex.Core.CodeProvider(this.components);
      this.tpCreateMethodStub = new DevExpress.SolriNex.PlugInCore.TargetPicker(this.components);
      this.spCreateMethodStub = new DevExpress.SolriNex.Extensions.SmartPasteExtension(this.components);
      this.rpCreateMethodStubAbstract = new DevExpress.SolriNex.Core.CodeProvider(this.components);
      this.keyHntDeclareMethod = new DevExpress.SolriNex.Core.ShortcutsHint(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.rpCreateMethodStub)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.tpCreateMethodStub)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.spCreateMethodStub)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.rpCreateMethodStubAbstract)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // rpCreateMethodStub
      // 
      this.rpCreateMethodStub.ActionHintText = "";
      this.rpCreateMethodStub.AutoActivate = false;
      this.rpCreateMethodStub.AutoUndo = false;
      this.rpCreateMethodStub.Description = "Generates a method for the method call with appropriate parameters.";
      this.rpCreateMethodStub.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpCreateMethodStub.Image")));
      this.rpCreateMethodStub.NeedsSelection = false;
      this.rpCreateMethodStub.ProviderName = "Create Method Stub";
      this.rpCreateMethodStub.Register = true;
      this.rpCreateMethodStub.SupportsAsyncMode = false;
      this.rpCreateMethodStub.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpCreateMethodStub_LanguageSupported);
      this.rpCreateMethodStub.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpCreateMethodStub_Apply);
      this.rpCreateMethodStub.Cancelled += new DevExpress.Refactor.Core.RefactoringCancelledEventHandler(this.rpCreateMethodStub_Cancelled);
      this.rpCreateMethodStub.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpCreateMethodStub_CheckAvailability);
      // 
      // tpCreateMethodStub
      // 
      this.tpCreateMethodStub.BigHint = null;
      this.tpCreateMethodStub.Code = null;
      insertionPoint1.ArrowFillColor = System.Drawing.Color.Red;
      insertionPoint1.ArrowFillOpacity = ((byte)(30));
      insertionPoint1.ArrowLineColor = System.Drawing.Color.Red;
      insertionPoint1.LineColor = System.Drawing.Color.Red;
      insertionPoint1.LineOpacity = ((byte)(200));
      this.tpCreateMethodStub.InsertionPoint = insertionPoint1;
      this.tpCreateMethodStub.IsModalMode = false;
      this.tpCreateMethodStub.ShortcutsHint = this.keyHntDeclareMethod;
      this.tpCreateMethodStub.Canceled += new System.EventHandler(this.tpCreateMethodStub_Cancelled);
      this.tpCreateMethodStub.TargetSelected += new DevExpress.SolriNex.PlugInCore.TargetSelectedEventHandler(this.tpCreateMethodStub_TargetSelected);
      // 
      // spCreateMethodStub
      // 
      this.spCreateMethodStub.Description = "Generates a method for the method call with appropriate parameters.";
      this.spCreateMethodStub.ExtensionName = "Declare Method Stub Intelligent Paste";
      this.spCreateMethodStub.Register = true;
      this.spCreateMethodStub.GetSmartPasteSuggestions += new DevExpress.SolriNex.Extensions.GetSmartPasteSuggestionsHandler(this.spCreateMethodStub_GetSmartPasteSuggestions);
      // 
      // rpCreateMethodStubAbstract
      // 
      this.rpCreateMethodStubAbstract.ActionHintText = "";
      this.rpCreateMethodStubAbstract.AutoActivate = false;
      this.rpCreateMethodStubAbstract.AutoUndo = false;
      this.rpCreateMethodStubAbstract.Description = "Generates a method for the method call with appropriate parameters.";
      this.rpCreateMethodStubAbstract.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpCreateMethodStubAbstract.Image")));
      this.rpCreateMethodStubAbstract.NeedsSelection = false;
      this.rpCreateMethodStubAbstract.ProviderName = "Declare Method (abstract)";
      this.rpCreateMethodStubAbstract.Register = true;
      this.rpCreateMethodStubAbstract.SupportsAsyncMode = false;
      this.rpCreateMethodStubAbstract.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpCreateMethodStub_LanguageSupported);
      this.rpCreateMethodStubAbstract.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpCreateMethodStubAbstract_Apply);
      this.rpCreateMethodStubAbstract.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpCreateMethodStubAbstract_CheckAvailability);
      // 
      // keyHntDeclareMethod
      // 
      this.keyHntDeclareMethod.AnimationSpeed = DevExpress.SolriNex.Core.AnimationSpeed.Medium;
      this.keyHntDeclareMethod.Behavior = "Behavior";
      this.keyHntDeclareMethod.FeatureDetail = null;
      this.keyHntDeclareMethod.Key = "Key";
      shortcutsHintRow1.ActionName = "Refactor Target Move Up";
      shortcutsHintRow1.Behavior = "$Move the target picker <b>up</b>.";
      shortcutsHintRow1.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
      shortcutsHintRow1.RowName = "";
      shortcutsHintRow1.RowStyle = DevExpress.SolriNex.Core.RowStyle.NoExtraSpace;
      shortcutsHintRow2.ActionName = "Refactor Target Move Down";
      shortcutsHintRow2.Behavior = "$Move the target picker <b>down</b>.";
      shortcutsHintRow2.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
      shortcutsHintRow2.RowName = "";
      shortcutsHintRow2.RowStyle = DevExpress.SolriNex.Core.RowStyle.Normal;
      shortcutsHintRow3.ActionName = "Refactor Accept";
      shortcutsHintRow3.Behavior = "<b>Place the Method</b> at the target location.";
      shortcutsHintRow3.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Accept;
      shortcutsHintRow3.RowName = "";
      shortcutsHintRow3.RowStyle = DevExpress.SolriNex.Core.RowStyle.NoExtraSpace;
      shortcutsHintRow4.ActionName = "Refactor Cancel";
      shortcutsHintRow4.Behavior = "$<b>Cancel</b> this refactoring.";
      shortcutsHintRow4.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Cancel;
      shortcutsHintRow4.RowName = "";
      shortcutsHintRow4.RowStyle = DevExpress.SolriNex.Core.RowStyle.Extra;
      this.keyHntDeclareMethod.Shortcuts.Add(shortcutsHintRow1);
      this.keyHntDeclareMethod.Shortcuts.Add(shortcutsHintRow2);
      this.keyHntDeclareMethod.Shortcuts.Add(shortcutsHintRow3);
      this.keyHntDeclareMethod.Shortcuts.Add(shortcutsHintRow4);
      this.keyHntDeclareMethod.Title = "Declare Method -- Targeting";
      this.keyHntDeclareMethod.UserGuidePage = null;
      // 
      // CreateMethodStubPlugIn
      // 
      this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.CreateMethodStubPlugIn_OptionsChanged);
      this.CommandExecuting += new DevExpress.SolriNex.Core.CommandExecutingEventHandler(this.CreateMethodStubPlugIn_CommandExecuting);
      ((System.ComponentModel.ISupportInitialize)(this.rpCreateMethodStub)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.tpCreateMethodStub)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.spCreateMethodStub)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.rpCreateMethodStubAbstract)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

    }
    #endregion

    /// <summary>
    /// Runs validation in sequence and fails on the first check that rejects the reference.
    /// CheckDelegateMethodDeclaration sets _DeclareObject as a side effect, so it must come before
    /// the abstract branch that reads that field.
    /// </summary>
    private bool CanDeclareElement(LanguageElement activeReference, DeclareMethodMode mode)
    {
      if (activeReference == null)
        return false;

      if (!IsValidReferenceName(activeReference))
        return false;

      if (!IsValidReferenceParent(activeReference))
        return false;

      if (!IsValidReferenceLevel(activeReference, mode))
        return false;

      if (HasDeclaration(activeReference))
        return false;

      if (!HasValidArguments(activeReference))
        return false;

      if (IsExistingDelegateMethod(activeReference))
        return false;

      if (!this.CheckDelegateMethodDeclaration(activeReference))
        return false;

      if (mode == DeclareMethodMode.Abstract)
      {
        if (_DeclareObject == DeclareObject.MethodDelegate)
          return false;

        // When no enclosing type declaration is found, the abstract variant is not rejected here.
        TypeDeclaration typeDeclaration = activeReference.GetParentTypeDeclaration() as TypeDeclaration;
        // it is allowed only within types declared as abstract
        if (typeDeclaration != null && !typeDeclaration.IsAbstract)
          return false;
      }
      return true;
    }


    /// <summary>
    /// Always resets _DeclareObject to Method first, so a stale MethodDelegate from an earlier
    /// check cannot leak. A bare name passed where a delegate is expected switches it to
    /// MethodDelegate; a name inside an Implements clause is accepted only when the enclosing
    /// member is a method.
    /// </summary>
    private bool CheckDelegateMethodDeclaration(LanguageElement activeReference)
    {
      if (activeReference == null)
        return false;
      _DeclareObject = DeclareObject.Method;

      if (activeReference is ElementReferenceExpression)
      {
        IDelegateElement delegateDeclaration = this.GetDelegateDeclaration(activeReference);
        if (delegateDeclaration != null)
        {
          _DeclareObject = DeclareObject.MethodDelegate;
          return true;
        }

        Member parentMember = activeReference.GetParentMethodOrPropertyOrEvent() as Member;
        if (parentMember != null && this.IsInsideImplementsExpressions(parentMember, activeReference))
          return parentMember is Method;
      }
      return true;
    }


    /// <summary>
    /// For a call with one child node the name node is tested; for an AddressOf operand only a
    /// method declaration counts, so a same-named non-method element does not block the
    /// refactoring.
    /// </summary>
    private bool HasDeclaration(LanguageElement activeReference)
    {
      if (activeReference is MethodCallExpression && activeReference.NodeCount == 1)
        return SolriNex.CodeMod.HasDeclaration(activeReference.Nodes[0] as LanguageElement);
      else if (activeReference.Parent is AddressOfExpression)
        return activeReference.GetDeclaration() is IMethodElement;
      else
        return SolriNex.CodeMod.HasDeclaration(activeReference);
    }


    /// <summary>
    /// A call with no arguments passes; otherwise each argument's resolved declaration, or null
    /// when it has none, must be accepted by IsValidArgumentDeclaration.
    /// </summary>
    private bool HasValidArguments(LanguageElement activeReference)
    {
      if (activeReference == null)
        return false;

      ExpressionCollection methodCallArguments = this.GetMethodCallArguments(activeReference);
      if (methodCallArguments == null || methodCallArguments.Count == 0)
        return true;

      foreach (Expression methodCallArgument in methodCallArguments)
      {
        IElement declaration = methodCallArgument.GetDeclaration();
        LanguageElement identifier = null;
        if (declaration != null)
          identifier = declaration.ToLanguageElement();
        if (!this.IsValidArgumentDeclaration(identifier))
          return false;
      }
      return true;
    }


    /// <summary>
    /// Shared by both providers and by the copy handler: find the call, check the caret or
    /// selection lies on it, validate it for the given mode, and refuse positions inside a macro.
    /// </summary>
    private bool IsAvailable(LanguageElement active, TextDocument document, TextViewSelection selection, SourcePoint caret, DeclareMethodMode mode)
    {
      if (active == null || document == null || selection == null)
        return false;

      LanguageElement activeReference = this.GetActiveMethodCall(active);
      if (activeReference == null)
        return false;

      if (!IsValidSelection(document, selection, activeReference, caret))
        return false;

      if (!this.CanDeclareElement(activeReference, mode))
        return false;

      if (SolriNex.CodeMod.IsInsideMacro(active.FileNode, caret))
        return false;

      return true;
    }


    /// <summary>
    /// True when the reference lies within one of the member's Implements expressions, meaning the
    /// name is being used as an implemented member name.
    /// </summary>
    private bool IsInsideImplementsExpressions(Member parentMember, LanguageElement activeReference)
    {
      if (parentMember == null || activeReference == null)
        return false;
      ExpressionCollection implementsExpressions = parentMember.ImplementsExpressions;
      if (implementsExpressions == null)
        return false;
      SourceRange range = activeReference.Range;
      foreach (Expression implementsExpression in implementsExpressions)
        if (implementsExpression.Range.Contains(range))
          return true;
      return false;
    }


    /// <summary>
    /// An unqualified reference (Level 1) passes, as does one qualified with this. Any other
    /// qualifier must resolve to a type that has a source file, and only in the ordinary mode; for
    /// example other.Foo() with other's class in the solution is accepted, but not for the abstract
    /// variant.
    /// </summary>
    private bool IsValidReferenceLevel(LanguageElement activeReference, DeclareMethodMode mode)
    {
      if (activeReference == null)
        return false;
      bool allowInheritedQualifier = (mode == DeclareMethodMode.Abstract);

      Expression expression = GetMethodReferenceExpression(activeReference);
      if (expression == null)
        expression = activeReference as Expression;
      if (expression == null)
        return false;
      if (expression.Level == 1)
        return true;
      if (!(expression is IHasQualifier))
        return false;
      Expression qualifierExpression = ((IHasQualifier)(expression)).Qualifier;
      if (qualifierExpression is ThisReferenceExpression)
        return true;
      TypeDeclaration typeDeclaration = this.GetTypeFromQualifier(activeReference);
      if (typeDeclaration != null && typeDeclaration.FileNode != null && !allowInheritedQualifier)
        return true;
      return false;
    }


    /// <summary>
    /// In Basic, IIf and If look like calls, and keywords parse as names, so neither may be
    /// declared as methods.
    /// </summary>
    private bool IsValidReferenceName(LanguageElement activeReference)
    {
      if (activeReference == null)
        return false;
      string activeName = activeReference.Name;
      if (SolriNex.Language.IsBasic)
        if ((activeName.ToLower() == "iif" || activeName.ToLower() == "if"))
          return false;

      if (SolriNex.Language.IsBasic && SolriNex.Language.IsKeyword(activeName))
        return false;

      return true;
    }


    /// <summary>
    /// References inside a case clause are not offered.
    /// </summary>
    private bool IsValidReferenceParent(LanguageElement activeReference)
    {
      if (activeReference == null)
        return false;
      if (activeReference.GetParent(LanguageElementType.CaseClause) != null)
        return false;

      return true;
    }


    /// <summary>
    /// With no selection the caret may sit anywhere from the reference start to one terminator
    /// length past its end. With a selection it must match the whole reference, only its name, or
    /// the reference shortened by the terminator length.
    /// </summary>
    private bool IsValidSelection(TextDocument document, TextViewSelection selection, LanguageElement activeReference, SourcePoint caret)
    {
      if (document == null || selection == null || activeReference == null)
        return false;

      SourceRange activeRange = activeReference.Range;
      int size = SolriNex.Language.StatementTerminator.Length;

      // For example, with a one-character terminator and a reference ending at column 20, end
      // becomes column 21, so a caret just after the terminator still counts.
      SourcePoint end = activeRange.End;
      end.Offset += size;
      if (!selection.Exists)
      {
        SourceRange wholeReferenceRange = new SourceRange(activeRange.Start, end);
        return wholeReferenceRange.Contains(caret);
      }

      // VB code contains "Call " text at method call statements
      SourceRange selectionRange = selection.Range.LogicalRange;
      // A Basic call statement's range begins with "Call ", so the selection start is moved to the
      // range start before comparing.
      if (SolriNex.Language.IsBasic)
      {
        string text = document.GetText(activeRange);
        if (text.ToLower().StartsWith("call "))
          selectionRange.Start = activeRange.Start; // shift selection start leftwards
      }
      // Selecting exactly the whole call is accepted.
      if (selectionRange == activeRange)
        return true;
      // Selecting just the method name is accepted.
      if (selectionRange == activeReference.NameRange)
        return true;

      // the active reference can be a part of offered element declaration:
      // selection range is (reference without terminator)
      end.Offset -= size * 2;
      // End has now moved back twice the terminator length, landing one terminator length before
      // the original end; with a one-character terminator and an original end at column 20 this is
      // column 19.
      activeRange = new SourceRange(activeRange.Start, end);
      if (selectionRange == activeRange)
        return true;

      return false;
    }


    /// <summary>
    /// Chooses captions by mode and by _DeclareObject, so it must run after CanDeclareElement. It
    /// also updates the ordinary provider's DisplayName, which ApplyRefactoring later uses as the
    /// undo action name.
    /// </summary>
    private void SetupDisplayName(CheckAvailabilityEventArgs ea, DeclareMethodMode mode)
    {
      string newDisplayName, newDescription;
      if (mode == DeclareMethodMode.Abstract)
      {
        newDisplayName = "Declare Method (abstract)";
        newDescription = "Generates an abstract method for the selected method reference with appropriate parameters.";
      }
      else
      {
        if (_DeclareObject == DeclareObject.MethodDelegate)
        {
          newDisplayName = DevExpress.Refactor.Core.UI.DeclareMethod.EventHandlerName;
          newDescription = DevExpress.Refactor.Core.UI.DeclareMethod.EventHandlerDescription;
        }
        else
        {
          newDisplayName = DevExpress.Refactor.Core.UI.DeclareMethod.Name;
          newDescription = DevExpress.Refactor.Core.UI.DeclareMethod.Description;
        }
      }
      ea.MenuCaption = newDisplayName;
      ea.HintCaption = newDisplayName;
      ea.HintText = newDescription;
      this.rpCreateMethodStub.DisplayName = newDisplayName;
      this.rpCreateMethodStub.ActionHintText = newDisplayName;
    }


    /// <summary>
    /// Only an available result gets captions set up; otherwise the menu keeps whatever it had.
    /// </summary>
    private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea, DeclareMethodMode mode)
    {
      TextDocument document = ea.TextDocument;
      TextViewSelection selection = ea.TextView.Selection;
      LanguageElement element = ea.Element;
      SourcePoint caret = ea.Caret;

      if (this.IsAvailable(element, document, selection, caret, mode))
      {
        this.SetupDisplayName(ea, mode);
        return RefactoringAvailability.Available;
      }
      return RefactoringAvailability.Unavailable;
    }


    private void DeclareNamespaceReference()
    {
    }


    /// <summary>
    /// Dispatches on _DeclareObject; the constructor case and unknown values yield an empty string,
    /// which the insertion code treats as nothing to insert.
    /// </summary>
    private string GenerateElement(LanguageElement activeReference, TypeDeclaration typeDeclaration)
    {
      switch (this._DeclareObject)
      {
        case DeclareObject.Method:
          return this.GenerateMethod(activeReference, typeDeclaration);
        case DeclareObject.MethodDelegate:
          return this.GenerateMethodDelegate(activeReference, typeDeclaration);
        case DeclareObject.MethodConstructor:
          return string.Empty;
        default:
          break;
      }
      return string.Empty;
    }


    /// <summary>
    /// A plain element reference, other than a qualified alias, is returned as is. A method
    /// reference is replaced by its parent call, and an initialized value by its initializer. The
    /// result is returned only when it is a method call or call expression; otherwise null.
    /// </summary>
    private LanguageElement GetActiveMethodCall(LanguageElement active)
    {
      if (active == null)
        return null;
      LanguageElement activeReference = active;
      if (active is ElementReferenceExpression && !(active is QualifiedAliasExpression))
        return active;

      if (active is MethodReferenceExpression)
        activeReference = active.Parent;
      else if (active is InitializedValue)
        activeReference = (active as InitializedValue).Expression;

      if (activeReference is MethodCall || activeReference is MethodCallExpression)
        return activeReference;
      return null;
    }


    /// <summary>
    /// Looks for the delegate type expected at the reference's position. First the parent
    /// expression is resolved; an event with no type falls back to System.Action. Then the
    /// parameter at the argument's position in the called member is tried, and finally each
    /// constructor of a created type, as in new SomeType(Handler).
    /// </summary>
    private IDelegateElement GetDelegateDeclaration(LanguageElement activeReference)
    {
      if (activeReference == null)
        return null;
      LanguageElement expression = activeReference.Parent;
      if (expression == null)
        return null;

      IElement declaration = null;
      Expression expressionToResolveDelegate = this.GetExpressionToResolveDelegate(expression);
      if (expressionToResolveDelegate != null)
      {
        declaration = expressionToResolveDelegate.Resolve(Resolver);
        if (declaration is IDelegateElement)
          return declaration as IDelegateElement;
        if (declaration == null)
        {
          IEventElement eventElement = expressionToResolveDelegate.GetDeclaration(false) as IEventElement;
          if (eventElement != null && eventElement.Type == null)
            return SolriNex.Source.FindType("System.Action") as IDelegateElement;
        }
      }
      else
        declaration = expression.GetDeclaration(false);
      // declaration may be null here; GetDelegateDeclarationFromMember then returns null and the
      // constructor search is tried.
      IDelegateElement result = GetDelegateDeclarationFromMember(activeReference, declaration, expression);
      if (result != null)
        return result;

      if (declaration is ITypeElement && (expression is ObjectCreationExpression || 
        expression is AddressOfExpression && expression.Parent is ObjectCreationExpression))
      {
        LanguageElement ee = expression is ObjectCreationExpression ? expression : expression.Parent;
        ITypeElement typeDeclaration = declaration as ITypeElement;
        foreach (IElement element in SourceModelUtils.GetElementEnumerator(typeDeclaration, ElementFilters.Constructor))
        {
          result = GetDelegateDeclarationFromMember(activeReference, element, ee);
          if (result != null) return result;
        }
      }

      return null;
    }


    /// <summary>
    /// Finds the argument's index in the parent's argument list (using the AddressOf wrapper when
    /// present) and resolves the parameter type at that index. For Run(1, Handler) the index is 1,
    /// so the second parameter's type is tested for being a delegate.
    /// </summary>
    private IDelegateElement GetDelegateDeclarationFromMember(
        LanguageElement activeReference, IElement declaration, LanguageElement parent)
    {
      if (activeReference == null || declaration == null || parent == null)
        return null;

      if (declaration is IWithParameters && parent is IHasArguments)
      {
        ExpressionCollection args = ((IHasArguments)parent).Arguments;
        if (args == null)
          return null;
        int index;
        if (activeReference.Parent is AddressOfExpression)
          index = args.IndexOf(activeReference.Parent);
        else
          index = args.IndexOf(activeReference);
        if (index < 0)
          return null;
        IParameterElementCollection parameters = ((IWithParameters)(declaration)).Parameters;
        if (parameters == null || index > parameters.Count)
          return null;
        // Calls with a different number of arguments than parameters are not matched, so optional
        // or params overloads are skipped.
        if (parameters.Count != args.Count)
          return null;
        IParameterElement parameter = parameters[index];
        if (parameter == null || parameter.Type == null)
          return null;

        IElement typeDeclaration = parameter.Type.Resolve(Resolver);
        return typeDeclaration as IDelegateElement;
      }

      return null;
    }


    /// <summary>
    /// Without a qualified target type, the position follows the MethodPosition option: start or
    /// end of the enclosing member, otherwise the picker's point. With a target type, the picker's
    /// point is used, or _TargetPoint when no picker ran.
    /// </summary>
    private SourcePoint GetInsertionPoint(LanguageElement activeReference, TypeDeclaration typeDeclaration)
    {
      if (activeReference == null)
        return SourcePoint.Empty;

      if (typeDeclaration == null)
      {
        LanguageElement parentMethod = activeReference.GetParentMethodOrPropertyOrEvent();
        if (parentMethod == null)
          parentMethod = activeReference.GetParentStatementOrVariable();
        if (parentMethod == null)
          return SourcePoint.Empty;

        switch (Options.MethodPosition)
        {
          case MemberPosition.TopOfType:
            return parentMethod.Range.Start;
          case MemberPosition.BelowSource:
            return parentMethod.Range.End;
          default:
            return this._PickerLocation.SourcePoint;
        }
      }
      else
      {
        if (this._PickerLocation != null)
          return this._PickerLocation.SourcePoint;
        return this._TargetPoint;
      }
    }


    /// <summary>
    /// Returns null for elements that carry no argument list.
    /// </summary>
    private ExpressionCollection GetMethodCallArguments(LanguageElement methodCall)
    {
      if (!(methodCall is IHasArguments))
        return null;
      return ((IHasArguments)(methodCall)).Arguments;
    }


    /// <summary>
    /// The first child node of a call is expected to be its method reference; anything else gives
    /// null.
    /// </summary>
    private MethodReferenceExpression GetMethodReferenceExpression(LanguageElement methodCall)
    {
      if (methodCall == null) 
        return null;
      if (methodCall.NodeCount < 1) 
        return null;
      return methodCall.Nodes[0] as MethodReferenceExpression;
    }


    private Member GetParentMember(LanguageElement element)
    {
      if (element != null)
        return element.GetParentMethodOrPropertyOrEvent() as Member;
      else
        return null;
    }


    /// <summary>
    /// Generated code is built against the target type's file, or the active file when the method
    /// stays in the current type.
    /// </summary>
    private SourceFile GetTargetSourceFile(TypeDeclaration typeDeclaration)
    {
      if (typeDeclaration == null)
        return SolriNex.Source.ActiveSourceFile;
      else
        return typeDeclaration.FileNode;
    }


    /// <summary>
    /// In C++ an out-of-class member definition carries a name qualifier; resolving it gives the
    /// class the new method belongs to.
    /// </summary>
    private TypeDeclaration GetTypeFromNameQualifier(LanguageElement activeReference)
    {
      if (activeReference == null)
        return null;
      if (SolriNex.Language.IsCPlusPlus)
      {
        Member parentMethod = activeReference.GetParentMethodOrPropertyOrEvent() as Member;
        if (parentMethod != null && parentMethod.NameQualifier != null)
        {
          IElement nameQualifier = parentMethod.NameQualifier.Resolve(Resolver);
          if (nameQualifier != null)
            return nameQualifier.ToLanguageElement() as TypeDeclaration;
        }
      }

      return null;
    }


    /// <summary>
    /// Returns the type the new method should go into when it differs from the current one. With no
    /// qualifier or a this qualifier only the C++ name qualifier is considered; any other qualifier
    /// is resolved by ResolveQualifier.
    /// </summary>
    private TypeDeclaration GetTypeFromQualifier(LanguageElement activeReference)
    {
      Expression expression = this.GetMethodReferenceExpression(activeReference);
      if (expression == null)
        expression = activeReference as Expression;
      if (expression == null)
        return null;
      if (!(expression is IHasQualifier))
        return null;
      Expression qualifierExpression = ((IHasQualifier)expression).Qualifier;
      if (qualifierExpression == null)
        return this.GetTypeFromNameQualifier(activeReference);
      if (qualifierExpression is ThisReferenceExpression)
        return this.GetTypeFromNameQualifier(activeReference);
      return ResolveQualifier(qualifierExpression);
    }


    /// <summary>
    /// Chooses where the picker starts in the target type: the first method whose name sorts after
    /// the call's name, honoring the language's case sensitivity. For methods Alpha and Delta and a
    /// call Beta, it returns Delta; with no later name the last method, and with no methods the
    /// first child node.
    /// </summary>
    private LanguageElement GetTypePickerStartElement(TypeDeclaration typeDeclaration, LanguageElement methodCall)
    {
      if (methodCall == null)
        return null;

      bool ignoreCase = !SolriNex.Language.IsCaseSensitive;
      string elementName = methodCall.Name;

      LanguageElement lastMethod = null;

      foreach (LanguageElement element in typeDeclaration.AllMethods)
      {
        lastMethod = element;
        if (String.Compare(element.Name, elementName, ignoreCase) > 0)
          return element;
      }

      if (lastMethod != null)
        return lastMethod;
      if (typeDeclaration.NodeCount == 0)
        return null;
      return typeDeclaration.Nodes[0] as LanguageElement;
    }


    private bool IsAssignmentReference(LanguageElement activeReference)
    {
      if (activeReference == null)
        return false;
      Assignment assignment = activeReference.GetParent(LanguageElementType.Assignment) as Assignment;
      if (assignment == null)
        return false;
      Expression leftSide = assignment.LeftSide;
      if (leftSide == null)
        return false;

      return leftSide.Range.Contains(activeReference.Range);
    }


    /// <summary>
    /// Miscellaneous-files projects count as native, otherwise the project's native compile flag
    /// decides; non-C++ languages always return false.
    /// </summary>
    private bool IsNativeCPlusPlus()
    {
      if (SolriNex.Language.IsCPlusPlus)
      {
        ProjectElement activeProject = SolriNex.Source.ActiveProject;
        if (activeProject != null && EnvDTEUtils.IsMiscProject(activeProject.Kind))
          return true;

        if (activeProject != null)
          return activeProject.HasNativeCompileOptions;
      }
      return false;
    }


    /// <summary>
    /// Smart paste applies only to a copy from the active document whose entry has an anchor or
    /// document, with the caret on an empty code line in a type body but outside any method or
    /// accessor, comment or string.
    /// </summary>
    private bool IsSmartPasteAvailable(ClipboardEntry entry)
    {
      if (entry == null)
        return false;

      if (entry.Operation != ClipboardOperation.Copy)
        return false;

      if (!entry.HasAnchor && !entry.HasDocument)
        return false;

      // Check that you are not in the middle of code
      if (SolriNex.Context.Satisfied(STR_OnEmptyLine) != ContextResult.Satisfied)
        return false;

      TextDocument document = SolriNex.Documents.ActiveTextDocument;
      if (document != entry.Document)
        return false;

      if (!SolriNex.Caret.InsideCode)
        return false;

      if (SolriNex.Caret.InsideComment || SolriNex.Caret.InsideString)
        return false;

      if (!SolriNex.Source.InsideClassInterfaceStructOrModule || SolriNex.Source.InsideMethodOrPropertyAccessor)
        return false;

      return true;
    }


    /// <summary>
    /// A qualifier resolving to a type is mapped back to its declarations; partial parts are sorted
    /// with FileNameSorter and the first is taken. A qualifier resolving to a type reference uses
    /// its base type; anything else gives null.
    /// </summary>
    private TypeDeclaration ResolveQualifier(Expression qualifier)
    {
      if (qualifier == null)
        return null;
      IElement resolved = qualifier.Resolve(Resolver);
      if (resolved is ITypeElement)
      {
        LanguageElementCollection languageElementsCollection = LanguageElementRestorer.ConvertToLanguageElements(resolved);
        if (languageElementsCollection != null)
        {
          if (languageElementsCollection.Count > 1)
          {
            // sort partial types by their file order
            languageElementsCollection.Sort(new FileNameSorter());

            // we choose the first type
            return languageElementsCollection[0] as TypeDeclaration;
          }
          if (languageElementsCollection.Count > 0)
            return languageElementsCollection[0] as TypeDeclaration;
        }

        return null;
      }
      else if (resolved is ITypeReferenceExpression)
      {
        ITypeReferenceExpression typeReferenceExpression = (ITypeReferenceExpression)resolved;
        if (typeReferenceExpression.BaseType != null)
        {
          IElement typeDeclaration = typeReferenceExpression.BaseType.Resolve(Resolver);
          if (typeDeclaration is ITypeElement)
            return typeDeclaration.ToLanguageElement() as TypeDeclaration;
        }
      }
      return null;
    }


    /// <summary>
    /// A leading line break is forced when inserting below the source without a type qualifier, or
    /// when the picker's location has no element below it.
    /// </summary>
    private string CorrectElementCode(string elementCode)
    {
      if (elementCode == string.Empty)
        return string.Empty;
      bool forceCarriageReturn =
          (Options.MethodPosition == MemberPosition.BelowSource && !this._HasTypeQualifier) ||
          (this._PickerLocation != null && this._PickerLocation.BottomElement == null);
      return CorrectElementCode(elementCode, forceCarriageReturn);
    }


    /// <summary>
    /// Forcing replaces the trailing line terminator with a leading one, so the stub is separated
    /// from the code it follows.
    /// </summary>
    private string CorrectElementCode(string elementCode, bool forceCorrect)
    {
      if (elementCode == string.Empty)
        return string.Empty;
      if (forceCorrect)
        return "\r\n" + SolriNex.StrUtil.RemoveLastLineTerminator(elementCode);
      return elementCode;
    }


    /// <summary>
    /// Prefers the method reference's name, which excludes qualifier and arguments, over the whole
    /// element's name.
    /// </summary>
    private string GetElementName(LanguageElement activeReference)
    {
      if (activeReference == null)
        return string.Empty;
      MethodReferenceExpression methodReferenceExpression = this.GetMethodReferenceExpression(activeReference);
      if (methodReferenceExpression != null)
        return methodReferenceExpression.Name;
      else
        return activeReference.Name;
    }


    /// <summary>
    /// If the enclosing member is generic and the call passes type arguments, the enclosing generic
    /// modifier is cloned. If only the call has type arguments, one type parameter is created per
    /// argument name, so Foo&lt;T&gt;() yields a method with a type parameter T.
    /// </summary>
    private void SetMemberGenericParameters(Member member, LanguageElement parent, LanguageElement activeReference)
    {
      if (member == null || parent == null || activeReference == null)
        return;
      MethodReferenceExpression methodReferenceExpression = this.GetMethodReferenceExpression(activeReference);
      AccessSpecifiedElement accessSpecifiedElement = parent as AccessSpecifiedElement;
      if (accessSpecifiedElement != null && accessSpecifiedElement.GenericModifier != null && methodReferenceExpression != null
          && methodReferenceExpression.TypeArguments != null && methodReferenceExpression.TypeArguments.Count > 0)
      {
        member.SetGenericModifier((GenericModifier)accessSpecifiedElement.GenericModifier.Clone());
      }
      // If any type arguments are specified in the method-ref expression, create new ones based on the types specified.
      else if (methodReferenceExpression != null && methodReferenceExpression.TypeArguments != null && methodReferenceExpression.TypeArguments.Count > 0)
      {
        TypeParameterCollection localTypeParameters = new TypeParameterCollection();
        foreach (TypeReferenceExpression typeArgument in methodReferenceExpression.TypeArguments)
          localTypeParameters.Add(new TypeParameter(typeArgument.Name));
        member.SetGenericModifier(new GenericModifier(localTypeParameters));
      }
    }


    /// <summary>
    /// Applies visibility and return kind, then copies static, unsafe, const and generic traits
    /// from the enclosing member or statement.
    /// </summary>
    private void SetMemberParameters(Member member, string type, LanguageElement activeReference, TypeDeclaration typeDeclaration)
    {
      if (member == null || type == null || activeReference == null)
        return;

      this.SetMemberVisibility(member, typeDeclaration);

      this.SetMethodType(member as Method, type);

      LanguageElement parentMethod = activeReference.GetParentMethodOrProperty();
      if (parentMethod == null)
        parentMethod = activeReference.GetParentStatementOrVariable();

      this.SetMemberStaticProperty(member, parentMethod, activeReference);
      this.SetMemberUnsafeProperty(member, parentMethod, activeReference);
      this.SetMemberConstProperty(member, parentMethod, activeReference);
      this.SetMemberGenericParameters(member, parentMethod, activeReference);

    }


    private void SetMemberParent(Member member, LanguageElement parent)
    {
      if (member == null || parent == null)
        return;
      member.SetParent(parent);
    }


    /// <summary>
    /// Copies the C++ const-member-function flag so a stub called from a const method can be called
    /// there.
    /// </summary>
    private void SetMemberConstProperty(Member member, LanguageElement parent, LanguageElement activeReference)
    {
      #region const
      if (activeReference == null)
        return;

      if (!(member is Method)) 
        return;

      if (!(parent is Method)) 
        return;

      ((Method)(member)).IsMemberFunctionConst = ((Method)(parent)).IsMemberFunctionConst;
      #endregion
    }


    /// <summary>
    /// Constructors are skipped. An unqualified call copies the enclosing member's static flag;
    /// this, base and new qualifiers leave an instance method. Otherwise the stub is static only
    /// when the qualifier is itself a type name, as in Helper.Foo(), and not a variable.
    /// </summary>
    private void SetMemberStaticProperty(Member member, LanguageElement parent, LanguageElement activeReference)
    {
      #region static
      if (member == null || activeReference == null)
        return;

      if (this._DeclareObject == DeclareObject.MethodConstructor)
        return;
      Expression methodReferenceExpression = this.GetMethodReferenceExpression(activeReference);
      if (methodReferenceExpression == null)
        methodReferenceExpression = activeReference as Expression;
      if (methodReferenceExpression == null)
        return;
      Expression qualifier = null;
      if (methodReferenceExpression is IHasQualifier)
        qualifier = ((IHasQualifier)(methodReferenceExpression)).Qualifier;
      if (qualifier == null)
      {
        member.IsStatic = parent is Member && (((Member)(parent)).IsStatic);
        return;
      }
      if (qualifier is ThisReferenceExpression)
        return;
      if (qualifier is BaseReferenceExpression)
        return;
      if (qualifier is ObjectCreationExpression) 
        return;
      ITypeElement type = qualifier.GetDeclaration() as ITypeElement;
      member.IsStatic = type != null;
      #endregion
    }


    /// <summary>
    /// Inherits the enclosing member's unsafe flag and forces unsafe when the call sits under a
    /// pointer reference expression.
    /// </summary>
    private void SetMemberUnsafeProperty(Member member, LanguageElement parent, LanguageElement activeReference)
    {
      #region unsafe
      if (member == null || parent == null || activeReference == null)
        return;

      if (parent is Member)
        member.IsUnsafe = ((Member)parent).IsUnsafe;
      if (activeReference.GetParent(LanguageElementType.PointerReferenceExpression) != null)
        member.IsUnsafe = true;
      #endregion
    }


    /// <summary>
    /// Stubs placed in another type, and constructors, are public; stubs in the current type use
    /// the code style's default scope for methods or properties.
    /// </summary>
    private void SetMemberVisibility(Member member, TypeDeclaration typeDeclaration)
    {
      if (member == null)
        return;
      if (typeDeclaration != null || _DeclareObject == DeclareObject.MethodConstructor)
      {
        member.Visibility = MemberVisibility.Public;
        return;
      }
      MemberVisibility scope = MemberVisibility.Public;
      if (member is Property)
        scope = SolriNex.CodeStyle.ScopeProperty;
      else
        scope = SolriNex.CodeStyle.ScopeMethod;
      member.Visibility = scope;
    }


    /// <summary>
    /// Native C++ gets no body; its name is wrapped in caret and block-anchor text commands
    /// instead. Other languages get the target file's throw statement, wrapped the same way. The
    /// wrapping is skipped if a parameter name already carries the caret command.
    /// </summary>
    private void AddMethodBody(SourceFile targetFile, Method method)
    {
      if (method == null)
        return;

      // check if the caret appears in one of parameter names
      bool caretIncluded = false;
      foreach (LanguageElement parameter in method.Parameters)
        if (parameter.Name.IndexOf(TextCommands.Caret) >= 0)
        {
          caretIncluded = true;
          break;
        }

      if (this.IsNativeCPlusPlus())
      {
        if (!caretIncluded)
          method.Name = TextCommands.Caret + method.Name + TextCommands.BlockAnchor;
        return;
      }

      LanguageElement statement = CodeHelper.GetThrowStatement(targetFile, caretIncluded);
      {
        LanguageElement statementee;
        if (caretIncluded)
          statementee = statement;
        else
        {
          string statementCode = SolriNex.CodeMod.GenerateCode(statement);
          statementee = new SnippetCodeElement(
              TextCommands.Caret + statementCode + TextCommands.BlockAnchor + "\r\n");
        }
        method.AddNode(statementee);
      }
    }


    /// <summary>
    /// Mirrors each delegate parameter's name, simplified type, direction and implicit and optional
    /// flags, so the stub matches the delegate signature.
    /// </summary>
    private void AddMethodDelegateParameters(Method method, IDelegateElement delegateDeclaration,
        SourceFile targetFile)
    {
      if (method == null || delegateDeclaration == null)
        return;
      foreach (IParameterElement delegateParameter in delegateDeclaration.Parameters)
      {
        Param param = new Param(delegateParameter.Name);
        param.MemberTypeReference = this.GetParamTypeFromTypeReference(targetFile, delegateParameter.Type);
        param.Direction = delegateParameter.Direction;
        param.IsImplicit = delegateParameter.IsImplicit;
        param.IsOptional = delegateParameter.IsOptional;
        method.Parameters.Add(param);
      }
    }


    /// <summary>
    /// Parameters are inferred from the call's arguments against the active source file.
    /// </summary>
    private void AddMethodParameters(Method method, LanguageElement methodCall)
    {
      SourceFile targetFile = SolriNex.Source.ActiveSourceFile;
      SolriNex.CodeMod.AddMethodParameters(targetFile, method, methodCall, true);
    }


    /// <summary>
    /// Without a target file the language's object type is used. Otherwise the parameter type is
    /// resolved (falling back to the raw reference), simplified for the file, and its namespace
    /// stripped.
    /// </summary>
    private TypeReferenceExpression GetParamTypeFromTypeReference(
        SourceFile targetFile, ITypeReferenceExpression paramType)
    {
      if (targetFile == null)
        return SolriNex.Language.GetObjectTypeReferenceExpression();

      IElement declaration = null;
      if (paramType != null)
        declaration = (paramType.Resolve(ParserServices.SourceTreeResolver) as ITypeElement);
      if (declaration == null)
        declaration = paramType;

      TypeReferenceExpression typeReferenceExpression = SourceModelUtils.SimplifyTypeReference(
          targetFile, SourceModelUtils.CreateTypeReferenceExpression(declaration));

      return new TypeReferenceExpression(SolriNex.Source.StripNamespace(targetFile,
          SolriNex.Language.GenerateExpressionCode(typeReferenceExpression)));
    }


    /// <summary>
    /// A void return makes a subroutine; any other type makes a function.
    /// </summary>
    private void SetMethodType(Method method, string type)
    {
      if (method == null)
        return;
      if (type == STR_Void || type == "System.Void")
        method.MethodType = MethodTypeEnum.Subroutine;
      else
        method.MethodType = MethodTypeEnum.Function;
    }


    /// <summary>
    /// Builds a handler whose return type and parameters come from the expected delegate, then adds
    /// body and parent before generating the code.
    /// </summary>
    private string GenerateMethodDelegate(LanguageElement activeReference, TypeDeclaration typeDeclaration)
    {
      if (activeReference == null)
        return string.Empty;

      SourceFile targetFile = this.GetTargetSourceFile(typeDeclaration);

      IDelegateElement delegateDeclaration = this.GetDelegateDeclaration(activeReference);
      TypeReferenceExpression returnTypeExpression =
          SourceModelUtils.SimplifyTypeReference(targetFile,
          SourceModelUtils.CreateTypeReferenceExpression(delegateDeclaration.Type));
      string rawName = this.GetElementName(activeReference);
      string rawType = SolriNex.Language.GenerateExpressionCode(returnTypeExpression);

      Method method = this.ElementBuilder.BuildMethod(rawType, rawName);
      this.SetMemberParameters(method, rawType, activeReference, typeDeclaration);
      this.AddMethodDelegateParameters(method, delegateDeclaration, targetFile);
      this.AddMethodBody(targetFile, method);
      this.SetMemberParent(method, typeDeclaration);

      return this.CorrectElementCode(SolriNex.Language.GenerateElement(method));
    }


    /// <summary>
    /// A name used in an Implements clause clones the enclosing member's signature under the new
    /// name, without the clause. Otherwise name and inferred return type build a fresh method. The
    /// abstract variant marks it abstract with internal visibility.
    /// </summary>
    private string GenerateMethod(LanguageElement methodCall, TypeDeclaration typeDeclaration)
    {
      if (methodCall == null)
        return string.Empty;

      if (this.IsInsideImplementsExpressions(this.GetParentMember(methodCall), methodCall))
      {
        Member member = (Member)this.GetParentMember((methodCall)).Clone();
        member.Name = methodCall.Name;
        member.SetParent(typeDeclaration);
        member.ImplementsExpressions.Clear();
        return this.CorrectElementCode(SolriNex.Language.GenerateElement(member));
      }

      string name = this.GetElementName(methodCall);
      string type;
      if (!SolriNex.StrUtil.IsNullOrEmpty(this._ElementType))
        type = this._ElementType;
      else
        type = this._ElementType = SolriNex.CodeMod.GetElementType(methodCall);

      Method method = this.ElementBuilder.BuildMethod(type, name);
      this.SetMemberParameters(method, type, methodCall, typeDeclaration);
      this.AddMethodParameters(method, methodCall);
      this.AddMethodBody(this.GetTargetSourceFile(typeDeclaration), method);
      this.SetMemberParent(method, typeDeclaration);

      if (this._DeclareMethodMode == DeclareMethodMode.Abstract)
      {
        method.IsAbstract = true;
        method.Visibility = MemberVisibility.Internal;
      }
      return this.CorrectElementCode(SolriNex.Language.GenerateElement(method));
    }

    /// <summary>
    /// Acts only when the new member was added to an interface that the call's own type implements.
    /// Unless the call sits in an Implements clause, matching code is generated for that type and
    /// inserted just after the enclosing member.
    /// </summary>
    private void InsertImplementation(TextDocument document, LanguageElement activeReference, TypeDeclaration typeDeclaration)
    {
      if (document == null || activeReference == null)
        return;

      if (!(typeDeclaration is Interface))
        return;

      // Bind the empty interface - modify the sourcefile
      Member parentMember = this.GetParentMember(activeReference);

      if (!IsInsideImplementsExpressions(parentMember, activeReference))
      {
        ITypeElement implicitInterface = activeReference.GetParentTypeDeclaration() as ITypeElement;
        if (implicitInterface != null && implicitInterface.Is(typeDeclaration.FullName))
        {
          if (parentMember != null)
          {
            SourcePoint beforeEnd = parentMember.Range.End;
            TypeDeclaration type = implicitInterface.ToLanguageElement() as TypeDeclaration;
            string code = this.GenerateElement(activeReference, type);
            // Adds a leading line break only when the generated text does not already start with
            // one.
            code = this.CorrectElementCode(code, !code.StartsWith("\r\n"));
            SolriNex.TextExpansions.Insert(document, beforeEnd, code, false, true);
          }
        }
      }
    }

    /// <summary>
    /// When the target type has a file, that file is activated and receives the code, after which
    /// the current document's interface implementation is added and the inserted range scrolled
    /// into view.
    /// </summary>
    private void InsertElementCode(TextDocument document,
      LanguageElement activeReference, TypeDeclaration typeDeclaration, SourcePoint insertPoint, string elementCode)
    {
      if (document == null || activeReference == null || SolriNex.StrUtil.IsNullOrEmpty(elementCode))
        return;

      TextDocument insertDocument = document;
      if (typeDeclaration != null && typeDeclaration.FileNode != null)
      {
        SourceFile insertSourceFile = typeDeclaration.FileNode;
        insertDocument = (TextDocument)DevExpress.SolriNex.Core.SolriNex.File.Activate(insertSourceFile.Name);
      }
      SourceRange range = SolriNex.TextExpansions.Insert(insertDocument, insertPoint, elementCode, false, true);
      this.InsertImplementation(document, activeReference, typeDeclaration);
      document.ActiveView.MakeVisible(range);
    }

    /// <summary>
    /// Does nothing without a call, an insertion point or code. The ordinary mode drops a marker at
    /// the call's name in the call's document before inserting.
    /// </summary>
    private void DeclareElement(LanguageElement activeReference, TypeDeclaration typeDeclaration,
        SourcePoint insertPoint, string elementCode)
    {
      if (activeReference == null || insertPoint == SourcePoint.Empty || elementCode == null)
        return;

      TextDocument document = SolriNex.Documents.ActiveTextDocument;
      if (document == null)
        return;                   

      if (this._DeclareMethodMode != DeclareMethodMode.Abstract)
      {
        SourcePoint placeMarkerPoint = activeReference.NameRange.Start;
        DevExpress.SolriNex.Core.SolriNex.Markers.Drop((TextDocument)activeReference.Document, 
          placeMarkerPoint, MarkerStyle.Type1, 0, false, true);
      }
      this.InsertElementCode(document, activeReference, typeDeclaration, insertPoint, elementCode);
    }


    /// <summary>
    /// For an unqualified call the picker starts at the enclosing member in the current view. For a
    /// qualified call the type's file is activated and the picker starts near the alphabetical
    /// neighbor. An empty type skips the picker and inserts at its code block start.
    /// </summary>
    private void StartTargetPicker(TextView view)
    {
      if (view == null)
        return;

      LanguageElement element = null;
      TextView typeView = view;

      TypeDeclaration typeDeclaration = GetTypeFromQualifier(_ActiveElementReference);
      if (typeDeclaration == null)
      {
        element = _ActiveElementReference.GetParentMethodOrPropertyOrEvent();
        if (element == null)
          element = _ActiveElementReference.GetParentStatementOrVariable();
      }
      else
      {
        TextDocument interfaceTextDocument = 
          (TextDocument)DevExpress.SolriNex.Core.SolriNex.File.Activate(typeDeclaration.FileNode.Name);
        typeView = interfaceTextDocument.ActiveView;
        element = GetTypePickerStartElement(typeDeclaration, _ActiveElementReference);
        if (element == null)
        {
          SolriNex.Language.GetCodeBlockStart(typeDeclaration, ref _TargetPoint);
          ApplyRefactoring(_ActiveElementReference);
          return;
        }
      }

      if (element == null)
      {
        ApplyRefactoring(_ActiveElementReference);
        return;
      }

      tpCreateMethodStub.Start(view, typeView, element, InsertCode.Atomic, null);
    }


    /// <summary>
    /// Groups every edit, across files, into one compound action named after the provider. The
    /// finally block deactivates the provider, closes the action and clears the remembered call
    /// even if generation throws.
    /// </summary>
    private void ApplyRefactoring(LanguageElement activeReference)
    {
      if (activeReference == null)
        return;
      ICompoundAction compoundTextBuffer = SolriNex.TextBuffers.NewMultiFileCompoundAction(this.rpCreateMethodStub.DisplayName, true);
      try
      {
        TypeDeclaration typeDeclaration = this.GetTypeFromQualifier(activeReference);
        _HasTypeQualifier = typeDeclaration != null;

        SourcePoint insertPoint = this.GetInsertionPoint(activeReference, typeDeclaration);
        string elementCode = GenerateElement(activeReference, typeDeclaration);
        DeclareElement(activeReference, typeDeclaration, insertPoint, elementCode);
        DeclareNamespaceReference();
      }
      finally
      {
        this.rpCreateMethodStub.Deactivate();
        compoundTextBuffer.Close();
        this._ActiveElementReference = null;
      }
    }


    /// <summary>
    /// Run at each availability check so caches from an earlier invocation do not affect the next
    /// one.
    /// </summary>
    private void InitializeFields()
    {
      this._Resolver = null;
      this._ElementBuilder = null;
      this._PickerLocation = null;
      this._ElementType = null;
      _HasTypeQualifier = false;
      this._TargetPoint = SourcePoint.Empty;
    }


    /// <summary>
    /// The element builder for the active language is fetched once per invocation and reset by
    /// InitializeFields.
    /// </summary>
    private ElementBuilder ElementBuilder
    {
      get
      {
        if (this._ElementBuilder == null)
          this._ElementBuilder = SolriNex.Language.GetActiveElementBuilder();
        return this._ElementBuilder;
      }
    }


    private void LoadOptions()
    {
      this._Options = OptDeclareMethodStub.LoadOptions();
    }


    /// <summary>
    /// Loads options on first access; the OptionsChanged handler replaces them later.
    /// </summary>
    public DeclareMethodStubOptions Options
    {
      get
      {
        if (_Options == null)
          LoadOptions();
        return _Options;
      }
    }


    /// <summary>
    /// A resolver is created on first use and shared by all resolution in one invocation until
    /// InitializeFields clears it.
    /// </summary>
    private SourceTreeResolver Resolver
    {
      get
      {
        if (this._Resolver == null)
          this._Resolver = new SourceTreeResolver(new SourceTreeResolverOptions());
        return this._Resolver;
      }
    }


    /// <summary>
    /// The picker runs when the options ask for it or whenever the call is qualified by another
    /// type; otherwise code is inserted at once. Activate is called before either path, which ends
    /// by deactivating.
    /// </summary>
    private void ApplyDeclareMethod(ApplyContentEventArgs ea)
    {
      this._ActiveElementReference = this.GetActiveMethodCall(ea.Element);
      if (this._ActiveElementReference == null)
        return;
      this.rpCreateMethodStub.Activate();
      if (this.Options.MethodPosition == MemberPosition.UsePicker ||
          this.GetTypeFromQualifier(this._ActiveElementReference) != null)
        this.StartTargetPicker(ea.TextView);
      else
        this.ApplyRefactoring(this._ActiveElementReference);
    }


    /// <summary>
    /// Resets per-invocation fields before computing availability for the ordinary mode.
    /// </summary>
    private void rpCreateMethodStub_CheckAvailability(object sender, DevExpress.SolriNex.Core.CheckContentAvailabilityEventArgs ea)
    {
      InitializeFields();
      ea.Availability = this.GetAvailability(ea, DeclareMethodMode.Usial);
    }

    /// <summary>
    /// Selects between the ordinary stub and the abstract stub.
    /// </summary>
    enum DeclareMethodMode
    {
      Usial,
      Abstract
    }

    /// <summary>
    /// The mode must be set before ApplyDeclareMethod because generation reads it.
    /// </summary>
    private void rpCreateMethodStub_Apply(object sender, DevExpress.SolriNex.Core.ApplyContentEventArgs ea)
    {
      _DeclareMethodMode = DeclareMethodMode.Usial;
      ApplyDeclareMethod(ea);
    }


    private void rpCreateMethodStub_Cancelled(object sender, DevExpress.Refactor.Core.RefactoringCancelledEventArgs ea)
    {
      this._WaitingForSmartPaste = false;
    }


    /// <summary>
    /// Stores the chosen location for GetInsertionPoint and CorrectElementCode, then performs the
    /// insertion.
    /// </summary>
    private void tpCreateMethodStub_TargetSelected(object sender, TargetSelectedEventArgs ea)
    {
      this._PickerLocation = ea.Location;
      ApplyRefactoring(_ActiveElementReference);
    }


    /// <summary>
    /// Cancelling the picker only deactivates the provider; _ActiveElementReference is left as it
    /// was.
    /// </summary>
    private void tpCreateMethodStub_Cancelled(object sender, EventArgs e)
    {
      this.rpCreateMethodStub.Deactivate();
    }



    /// <summary>
    /// Stricter than IsValidReferenceLevel: smart paste accepts only an unqualified call or one
    /// qualified with this.
    /// </summary>
    private bool IsValidMethodLevel(LanguageElement methodCall)
    {
      if (methodCall == null)
        return false;

      MethodReferenceExpression methodReference = this.GetMethodReferenceExpression(methodCall);
      if (methodReference == null)
        return false;
      if (methodReference.Level == 1)
        return true;

      if (methodReference.Level == 2 && methodReference.Qualifier is ThisReferenceExpression)
        return true;

      return false;
    }


    /// <summary>
    /// Runs only when enabled, the editor has focus and a copy armed it. The call is found again
    /// from the remembered start point and its code offered as a suggestion. Failures are logged,
    /// and the state is cleared in every case.
    /// </summary>
    private void spCreateMethodStub_GetSmartPasteSuggestions(object aSender, GetSmartPasteSuggestionsEventArgs ea)
    {
      if (!Options.EnableSmartPaste)
        return;

      if (!SolriNex.Editor.HasFocus)
        return;

      if (!this._WaitingForSmartPaste)
        return;

      try
      {
        // Then check the clipboard entry
        ClipboardEntry entry = SolriNex.Clipboard.LastEntry;
        if (!IsSmartPasteAvailable(entry))
          return;

        // Get node at the source position
        LanguageElement activeNode = SolriNex.Source.GetNodeAt(_ActiveStart);

        // Determine active element reference
        _ActiveElementReference = GetActiveMethodCall(activeNode);
        if (_ActiveElementReference == null)
          return;

        if (!IsValidMethodLevel(_ActiveElementReference))
          return;

        TypeDeclaration typeDeclaration = GetTypeFromQualifier(_ActiveElementReference);

        string code = GenerateElement(_ActiveElementReference, typeDeclaration);
        code = SolriNex.StrUtil.RemoveLastLineTerminator(code);
        
        ea.AddSuggestion(code, true, "Declare Method Stub Intelligent Paste", 
          DevExpress.SolriNex.Core.SolriNex.Options.GetFullName(typeof(OptDeclareMethodStub)));
      }
      catch (Exception e)
      {
        DevExpress.SolriNex.Diagnostics.General.Log.SendException(
            "Declare Method Stub Intelligent Paste has failed.", e);
      }
      finally
      {
        this._ActiveElementReference = null;
        this._WaitingForSmartPaste = false;
      }
    }


    /// <summary>
    /// On Edit.Copy, remembers the element under the caret and its call, and arms smart paste only
    /// if the ordinary refactoring would be available there; any other copy disarms it.
    /// </summary>
    private void CreateMethodStubPlugIn_CommandExecuting(CommandExecutingEventArgs ea)
    {
      if (!Options.EnableSmartPaste)
        return;

      if (!(ea.CommandName == "Edit.Copy"))
        return;
      this._WaitingForSmartPaste = false;

      TextDocument document = SolriNex.Documents.ActiveTextDocument;
      if (document == null)
        return;
      TextView textView = SolriNex.Documents.ActiveTextView;
      if (textView == null)
        return;
      TextViewSelection selection = textView.Selection;
      if (selection == null)
        return;

      // Check active element under caret
      LanguageElement active = SolriNex.Source.Active;
      if (active == null)
        return;
      this._ActiveStart = active.Range.Start;
      // Binding the point to the document lets it follow text edits made before the paste.
      this._ActiveStart.BindToCode(document);

      // Determine active method call
      this._ActiveElementReference = this.GetActiveMethodCall(active);
      if (this._ActiveElementReference == null)
        return;

      this._WaitingForSmartPaste = this.IsAvailable(active, document, selection,
        SolriNex.Caret.SourcePoint, DeclareMethodMode.Usial);
    }


    /// <summary>
    /// Reloads only when the page for this refactoring was changed.
    /// </summary>
    private void CreateMethodStubPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
    {
      if (ea.OptionsPages.Contains(typeof(OptDeclareMethodStub)))
        this.LoadOptions();
    }


    /// <summary>
    /// Supports every language except the listed markup languages.
    /// </summary>
    private void rpCreateMethodStub_LanguageSupported(LanguageSupportedEventArgs ea)
    {
      ea.Handled = true;
      switch (ea.LanguageID)
      {
        case "HTML":
        case "HTML/XML":
        case "XML":
        case "XAML":
          ea.Handled = false;
          break;

      }
    }

    /// <summary>
    /// Same as the ordinary check but validated for the abstract mode.
    /// </summary>
    private void rpCreateMethodStubAbstract_CheckAvailability(object sender, DevExpress.SolriNex.Core.CheckContentAvailabilityEventArgs ea)
    {
      InitializeFields();
      ea.Availability = this.GetAvailability(ea, DeclareMethodMode.Abstract);
    }

    /// <summary>
    /// Sets the abstract mode before sharing the ordinary apply path.
    /// </summary>
    private void rpCreateMethodStubAbstract_Apply(object sender, DevExpress.SolriNex.Core.ApplyContentEventArgs ea)
    {
      _DeclareMethodMode = DeclareMethodMode.Abstract;
      ApplyDeclareMethod(ea);
    }
  }
}
