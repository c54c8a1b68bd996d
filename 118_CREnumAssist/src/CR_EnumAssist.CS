using DevExpress.SolriNex.PlugInCore;
using System;
using System.Collections;
using System.ComponentModel;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_EnumAssist {
  public
    partial
    class
    EnumAssistPlugIn : StandardPlugIn {
    DevExpress.SolriNex.Extensions.IntellassistExtension ieEnumAssist;
    private
      // Required designer variable.
      System.ComponentModel.IContainer components = null;
    #region Plug-In Construction
    public EnumAssistPlugIn() {
      //
      // Required for Windows Forms Class Composition Designer support
      //
      InitializeComponent();
    }
    #endregion

    #region Internal Event Handling (Plug-In Initialization Steps)
    public override void InitializePlugIn() {
      base.InitializePlugIn();
    }
    public override void FinalizePlugIn() {
      base.FinalizePlugIn();
    }
    #endregion

    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      this.ieEnumAssist = new DevExpress.SolriNex.Extensions.IntellassistExtension(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.ieEnumAssist)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // EnumIntellAssist
      // 
      this.ieEnumAssist.ActivationOverrides.InCode = DevExpress.SolriNex.Core.ActivationState.Default;
      this.ieEnumAssist.ActivationOverrides.InComments = DevExpress.SolriNex.Core.ActivationState.Default;
      this.ieEnumAssist.ActivationOverrides.InStrings = DevExpress.SolriNex.Core.ActivationState.Default;
      this.ieEnumAssist.Description = "";
      this.ieEnumAssist.DisplayName = "Enum Assist";
      this.ieEnumAssist.ExtensionName = "EnumIntellAssist";
      this.ieEnumAssist.Register = true;
      this.ieEnumAssist.Useable.Anywhere = true;
      this.ieEnumAssist.Useable.InClasses = true;
      this.ieEnumAssist.Useable.InMethods = true;
      this.ieEnumAssist.GetSuggestions += new DevExpress.SolriNex.Extensions.GetIntellassistSuggestionsEventHandler(this.ieEnumAssist_GetSuggestions);
      ((System.ComponentModel.ISupportInitialize)(this.ieEnumAssist)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

    }

    #region Add-In specific Methods

    bool IsValidElementType(IElement element) {
      if (element == null)
        return false;
      if (element is Assignment || element is AssignmentExpression || element is RelationalOperation || element is InitializedVariable || element is Case)
        return true;
      return false;
    }

    // The innermost element around the caret that takes an enum value: an assignment, a
    // comparison, an initialized variable or a case.
    IElement GetActiveElement() {
      LanguageElement element = DevExpress.SolriNex.Core.SolriNex.Source.Active;
      while (element != null && !IsValidElementType(element))
        element = element.Parent;
      return element;
    }

    // The expression whose type is the enum: the left side, the variable's type, or the
    // switched expression of a case.
    Expression GetElementExpression(LanguageElement element) {
      if (element is Assignment)
        return ((Assignment)element).LeftSide;
      if (element is BinaryOperatorExpression)
        return ((BinaryOperatorExpression)element).LeftSide;
      if (element is InitializedVariable)
        return ((InitializedVariable)element).MemberTypeReference;
      Switch parentSwitch = element == null ? null : element.Parent as Switch;
      return parentSwitch == null ? null : parentSwitch.Expression;
    }

    IElement GetExpressionEnumType(Expression expression) {
      IElement result = null;

      if (expression == null)
        return result;

      SourceTreeResolver resolver =
        new SourceTreeResolver(new SourceTreeResolverOptions());
      result = expression.Resolve(resolver);

      if (result == null)
        return null;
      if (!(result is IEnumerationElement))
        return null;

      return result;
    }
    void FillSuggestionsList(DevExpress.SolriNex.Extensions.GetIntellassistSuggestionsEventArgs e, IElement lType) {
      string SimpleName = DevExpress.SolriNex.Core.SolriNex.Language.GetSimpleTypeName(lType.FullName);
      IElementCollection Old = lType.Children;

      SourcePoint caretPoint = DevExpress.SolriNex.Core.SolriNex.Caret.SourcePoint;
      LanguageElement NodeBefore = DevExpress.SolriNex.Core.SolriNex.Source.GetNodeBefore(
        caretPoint);
      if (NodeBefore != null)
        NodeBefore = NodeBefore.GetChildAt(new SourcePoint(caretPoint.Line, caretPoint.Offset - e.ValueToMatch.Length - 2));

      bool found = false;
      int Count = Old.Count;
      ArrayList arr = new ArrayList();
      string txt = e.ValueToMatch.ToLower();
      for (int i = 0; i < Count; ++i) {
        IEnumElement Element = Old[i] as IEnumElement;
        if (Element != null) {
          string Name = Element.Name;
          DevExpress.SolriNex.Extensions.IntellassistSuggestion s =
            new DevExpress.SolriNex.Extensions.
              IntellassistSuggestion(
                string.Format("{0}{2}{1}", SimpleName, Name,
                DevExpress.SolriNex.Core.SolriNex.Language.TypeAccessOperator));
          if (NodeBefore != null && NodeBefore is ElementReferenceExpression &&
            string.Compare(NodeBefore.Name, SimpleName, false) == 0) {
            s = new DevExpress.SolriNex.Extensions.
              IntellassistSuggestion(Name);
          } else {
            if (!SimpleName.ToLower().StartsWith(txt))
              return;
          }
          found = true;
          if (Name.ToLower().StartsWith(txt))
            e.HighPriorityList.Add(s);
          else
            arr.Add(s);
        }
      }
      if (!found)
        return;
      e.SuppressLastSuggestion = true;
      for (int i = 0; i < arr.Count; ++i) {
        e.StandardPriorityList.Add(( DevExpress.SolriNex.Extensions.IntellassistSuggestion )arr[i]);
      }
    }
    private void ieEnumAssist_GetSuggestions(DevExpress.SolriNex.Extensions.GetIntellassistSuggestionsEventArgs e) {
      LanguageElement ActiveElement = ( LanguageElement )GetActiveElement();
      if (ActiveElement == null)
        return;

      Expression Expr = GetElementExpression(ActiveElement);
      if (Expr == null)
        return;

      IElement ExprType = GetExpressionEnumType(Expr);
      if (ExprType == null)
        return;
      FillSuggestionsList(e, ExprType);
    }
    #endregion
  }
}
