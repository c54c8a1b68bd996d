/*
 * Adds two editor commands that move focus to the next or previous expression-level element of the
 * active source file, plus a context the host evaluates to decide whether Tab and Shift+Tab should
 * drive those commands. The GetElementsToFocus overloads, dispatched by GetElementsToFocusByType,
 * walk the parsed tree and collect focus targets into an ArrayList, which is then sorted and
 * locally reordered around binary expressions. That list is cached per document in
 * _ElementsToFocus and dropped after each parse, when a document closes, or when the cached
 * document is deactivated. On execute, FocusElement finds the element in focus and picks its
 * neighbour with GetNextElement. It then selects the neighbour, selects only part of it, or places
 * the caret, depending on its kind. When the Direction parameter is true, the context check runs
 * the same forward search with _DoNotMoveCaret set, and _CaretMoved carries the result of a caret
 * move into the availability decision.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Extensions;
using System.Drawing;

namespace CR_ExpressionFocus
{
  public class ExpressionFocusPlugIn : StandardPlugIn
  {
    #region Fields

    /// <summary>
    /// Registered under "Editor\\Selection\\ExpressionFocus Available"; its ContextSatisfied
    /// handler delegates to ExpressionFocusIsAvailable with the boolean Direction parameter.
    /// </summary>
    private DevExpress.SolriNex.Extensions.ContextProvider cpExpressionFocusAvailable;
    /// <summary>
    /// Bound to actExpressionFocusNext_Execute, which focuses in the Forward direction.
    /// </summary>
    private DevExpress.SolriNex.Core.Action actExpressionFocusNext;
    /// <summary>
    /// Bound to actExpressionFocusPrev_Execute, which focuses in the Backward direction.
    /// </summary>
    private DevExpress.SolriNex.Core.Action actExpressionFocusPrev;
    /// <summary>
    /// Owns both actions and the context provider created in InitializeComponent.
    /// </summary>
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Lazily filled by the ActiveTextDocument getter and cleared by InvalidateDocument; while it
    /// is set, the cached element list belongs to this document.
    /// </summary>
    private TextDocument _ActiveTextDocument;
    /// <summary>
    /// Focus targets for the cached document, in navigation order; null means the next read of
    /// ElementsToFocus rebuilds the list from the file's parse tree.
    /// </summary>
    private ArrayList _ElementsToFocus;
    /// <summary>
    /// Element most recently handed to FocusElement(LanguageElement).
    /// </summary>
    private LanguageElement _Active;
    /// <summary>
    /// True only while CheckNextElement runs, so that FocusElementBodyForward returns a positional
    /// successor, when one exists, before trying to move the caret into an empty member body.
    /// </summary>
    private bool _DoNotMoveCaret;
    /// <summary>
    /// Set only by FocusElementBodyForward after it moves the caret into an empty body;
    /// CheckNextElement treats it as success, and ExpressionFocusIsAvailable reports availability
    /// and clears it.
    /// </summary>
    private bool _CaretMoved;

    #endregion

    #region PlugIn Designer Code

    public ExpressionFocusPlugIn()
    {
      InitializeComponent();
    }

    public override void InitializePlugIn()
    {
      base.InitializePlugIn();
    }

    public override void FinalizePlugIn()
    {
      base.FinalizePlugIn();
    }

    #endregion

    #region Methods
    /// <summary>
    /// Creates both actions and the context provider with its required boolean Direction parameter
    /// (default false), and hooks their handlers. It also subscribes the parse, closing and
    /// deactivation events that discard the cached element list. BeginInit/EndInit bracket the
    /// property assignments so each component applies them as a batch.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof (ExpressionFocusPlugIn));
      DevExpress.SolriNex.Core.Parameter cpFocusElementAvailable_DirectionType = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.BooleanParameterType());
      this.actExpressionFocusNext = new DevExpress.SolriNex.Core.Action(this.components);
      this.actExpressionFocusPrev = new DevExpress.SolriNex.Core.Action(this.components);
      this.cpExpressionFocusAvailable = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.actExpressionFocusNext)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actExpressionFocusPrev)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cpExpressionFocusAvailable)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // actExpressionFocusNext
      // 
      this.actExpressionFocusNext.ActionName = "ExpressionFocusNext";
      this.actExpressionFocusNext.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
      this.actExpressionFocusNext.Description = "Selects the next expression, or moves the caret to the next entry point (e.g., b" +
        "etween the parens of a method call), whichever comes first.";
      this.actExpressionFocusNext.Image = ((System.Drawing.Bitmap)(resources.GetObject("actExpressionFocusNext.Image")));
      this.actExpressionFocusNext.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
      this.actExpressionFocusNext.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actExpressionFocusNext_Execute);
      // 
      // actExpressionFocusPrev
      // 
      this.actExpressionFocusPrev.ActionName = "ExpressionFocusPrev";
      this.actExpressionFocusPrev.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
      this.actExpressionFocusPrev.Description = "Selects the previous expression, or moves the caret to the previous entry point" +
        " (e.g., between the parens of a method call), whichever comes first.";
      this.actExpressionFocusPrev.Image = ((System.Drawing.Bitmap)(resources.GetObject("actExpressionFocusPrev.Image")));
      this.actExpressionFocusPrev.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
      this.actExpressionFocusPrev.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actExpressionFocusPrev_Execute);
      // 
      // cpExpressionFocusAvailable
      // 
      this.cpExpressionFocusAvailable.Description = "Satisfied if it\'s appropriate to use the Tab and/or Shift+Tab keys to set focus t" +
        "o the next or previous expression. In general, this means there is no selection" +
        " and the caret is not adjacent to leading or trailing white space (where the Ta" +
        "b key would be useful for indenting the code), or it means a selection exists t" +
        "hat precisely contains an expression (without including leading or trailing whit" +
        "e space).";
      cpFocusElementAvailable_DirectionType.DefaultValue = false;
      cpFocusElementAvailable_DirectionType.Description = "FocusDirection";
      cpFocusElementAvailable_DirectionType.Name = "Direction";
      cpFocusElementAvailable_DirectionType.Optional = false;
      this.cpExpressionFocusAvailable.Parameters.Add(cpFocusElementAvailable_DirectionType);
      this.cpExpressionFocusAvailable.ProviderName = "Editor\\Selection\\ExpressionFocus Available";
      this.cpExpressionFocusAvailable.Register = true;
      this.cpExpressionFocusAvailable.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.cpExpressionFocusAvailable_ContextSatisfied);
      //
      this.AfterParse += new DevExpress.SolriNex.Core.AfterParseEventHandler(this.ExpressionFocus_AfterParse);
      this.DocumentClosing += new DevExpress.SolriNex.Core.DocumentEventHandler(this.ExpressionFocus_DocumentClosing);
      this.DocumentDeactivated += new DevExpress.SolriNex.Core.DocumentEventHandler(this.ExpressionFocus_DocumentDeactivated);
      //
      ((System.ComponentModel.ISupportInitialize)(this.actExpressionFocusNext)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actExpressionFocusPrev)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cpExpressionFocusAvailable)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
    }

    /// <summary>
    /// Adds the operands of element when it is a BinaryOperatorExpression and returns true; returns
    /// false and adds nothing otherwise. Callers use it as "expand if binary" and ignore the
    /// result; the binary expression itself is never added here.
    /// </summary>
    public bool GetElementsForBinaryExpresssions(ArrayList list, LanguageElement element)
    {
      if ((element == null) || (list == null))
        return false;
      BinaryOperatorExpression binaryExpresssion = element as BinaryOperatorExpression;
      if (binaryExpresssion == null)
        return false;

      GetElementsToFocus(list, (BinaryOperatorExpression)element);
      return true;
    }

    /// <summary>
    /// The initial value goes in first, then its operands if it is binary, then either the
    /// arguments of a call or the type-specific targets with recursive=false. For example, `int x =
    /// a + 1;` yields `a + 1`, then `a` and `1`.
    /// </summary>
    public void GetElementsToFocus(ArrayList list, InitializedVariable variable)
    {
      if ((variable == null) || (list == null))
        return;
      LanguageElement initialValue = variable.Expression;
      list.Add(initialValue);
      GetElementsForBinaryExpresssions(list, initialValue);
      if (initialValue is MethodCallExpression)
        GetElementsToFocus(list, (MethodCallExpression)initialValue, false);
      else
        GetElementsToFocusByType(list, initialValue, false);
    }

    /// <summary>
    /// Treats the right-hand side of an assignment exactly as an initialized variable's initial
    /// value.
    /// </summary>
    public void GetElementsToFocus(ArrayList list, Assignment assignment)
    {
      if ((assignment == null) || (list == null))
        return;
      LanguageElement expression = assignment.Expression;
      list.Add(expression);
      GetElementsForBinaryExpresssions(list, expression);
      if (expression is MethodCallExpression)
        GetElementsToFocus(list, (MethodCallExpression)expression, false);
      else
        GetElementsToFocusByType(list, expression, false);
    }

    /// <summary>
    /// A call with no arguments is added whole, so FocusElement later places the caret between its
    /// parentheses; otherwise every argument is added as is, with no further expansion.
    /// </summary>
    public void GetElementsToFocus(ArrayList list, MethodCall methodCall)
    {
      if ((methodCall == null) || (list == null))
        return;
      if (methodCall.Arguments.Count == 0)
        list.Add(methodCall);
      else
        list.AddRange(methodCall.Arguments);
    }

    public void GetElementsToFocus(ArrayList list, NamespaceReference reference)
    {
      if ((reference == null) || (list == null))
        return;
      list.Add(reference);
    }

    /// <summary>
    /// A bare `return;` has no expression and contributes nothing.
    /// </summary>
    public void GetElementsToFocus(ArrayList list, Return returnElement)
    {
      if ((returnElement == null) || (list == null))
        return;
      Expression exp = returnElement.Expression;

      if (exp != null)
      {
        list.Add(exp);
        GetElementsForBinaryExpresssions(list, exp);
        if (exp is MethodCallExpression)
          GetElementsToFocus(list, (MethodCallExpression)exp, false);
        else
          GetElementsToFocusByType(list, exp, false);
      }
    }

    /// <summary>
    /// The condition and, if binary, its operands come first; the walk then continues through the
    /// statement's child nodes.
    /// </summary>
    public void GetElementsToFocus(ArrayList list, If ifElement)
    {
      if ((ifElement == null) || (list == null))
        return;

      if (ifElement.Expression != null)
      {
        list.Add(ifElement.Expression);
        GetElementsForBinaryExpresssions(list, ifElement.Expression);
      }
      GetElementsToFocusRecursive(list, ifElement);
    }

    /// <summary>
    /// Adds every detail node of the loop as is, then walks its child nodes.
    /// </summary>
    public void GetElementsToFocus(ArrayList list, For forElement)
    {
      if ((forElement == null) || (list == null))
        return;

      list.AddRange(forElement.DetailNodes);
      GetElementsToFocusRecursive(list, forElement);
    }

    /// <summary>
    /// Adds the loop condition, then walks the body's child nodes.
    /// </summary>
    public void GetElementsToFocus(ArrayList list, While whileElement)
    {
      if ((whileElement == null) || (list == null))
        return;

      list.Add(whileElement.Condition);
      GetElementsToFocusRecursive(list, whileElement);
    }

    /// <summary>
    /// Same shape as the while-loop overload: the condition, then the child nodes.
    /// </summary>
    public void GetElementsToFocus(ArrayList list, Do doElement)
    {
      if ((doElement == null) || (list == null))
        return;

      list.Add(doElement.Condition);
      GetElementsToFocusRecursive(list, doElement);
    }

    /// <summary>
    /// Adds every detail node as is, then walks the child nodes.
    /// </summary>
    public void GetElementsToFocus(ArrayList list, ForEach foreachElement)
    {
      if ((foreachElement == null) || (list == null))
        return;

      list.AddRange(foreachElement.DetailNodes);
      GetElementsToFocusRecursive(list, foreachElement);
    }

    /// <summary>
    /// Adds every detail node as is, then walks the child nodes, where case labels are handled by
    /// the Case overload.
    /// </summary>
    public void GetElementsToFocus(ArrayList list, Switch switchElement)
    {
      if ((switchElement == null) || (list == null))
        return;

      list.AddRange(switchElement.DetailNodes);
      GetElementsToFocusRecursive(list, switchElement);
    }

    /// <summary>
    /// A case with a null Expression contributes only the targets found among its children.
    /// </summary>
    public void GetElementsToFocus(ArrayList list, Case caseElement)
    {
      if ((caseElement == null) || (list == null))
        return;
      if (caseElement.Expression != null)
        list.Add(caseElement.Expression);

      GetElementsToFocusRecursive(list, caseElement);
    }

    /// <summary>
    /// A method with parameters contributes each parameter, which FocusElement later selects by
    /// range. A parameterless method contributes itself so the caret can be placed between its
    /// parentheses. The body is walked afterwards.
    /// </summary>
    public void GetElementsToFocus(ArrayList list, Method method)
    {
      if ((method == null) || (list == null))
        return;

      if (method.Parameters.Count != 0)
        list.AddRange(method.Parameters);
      else
        list.Add(method);

      GetElementsToFocusRecursive(list, method);
    }

    /// <summary>
    /// Adds the class itself, which FocusElement turns into a selection of its name, then walks its
    /// members.
    /// </summary>
    public void GetElementsToFocus(ArrayList list, Class classElement)
    {
      if ((classElement == null) || (list == null))
        return;
      list.Add(classElement);
      GetElementsToFocusRecursive(list, classElement);
    }

    /// <summary>
    /// Adds the namespace itself, then walks its contents.
    /// </summary>
    public void GetElementsToFocus(ArrayList list, Namespace nameSpace)
    {
      if ((nameSpace == null) || (list == null))
        return;
      list.Add(nameSpace);
      GetElementsToFocusRecursive(list, nameSpace);
    }

    /// <summary>
    /// Only the struct itself is added; its members are not walked.
    /// </summary>
    public void GetElementsToFocus(ArrayList list, Struct structElement)
    {
      if ((structElement == null) || (list == null))
        return;

      list.Add(structElement);
    }
    public void GetElementsToFocus(ArrayList list, DelegateDefinition delegatedefinition)
    {
      if ((delegatedefinition == null) || (list == null))
        return;

      list.Add(delegatedefinition);
    }

    /// <summary>
    /// Adds the enumeration, which focuses by name, then walks its members.
    /// </summary>
    public void GetElementsToFocus(ArrayList list, Enumeration enumeration)
    {
      if ((enumeration == null) || (list == null))
        return;

      list.Add(enumeration);
      GetElementsToFocusRecursive(list, enumeration);
    }

    public void GetElementsToFocus(ArrayList list, EnumElement enumelement)
    {
      if ((enumelement == null) || (list == null))
        return;

      list.Add(enumelement);
    }

    public void GetElementsToFocus(ArrayList list, XmlText xmlText)
    {
      if ((xmlText == null) || (list == null))
        return;

      list.Add(xmlText);
    }

    /// <summary>
    /// Only an element without child nodes qualifies; FocusXmlElement later places the caret right
    /// after its opening tag.
    /// </summary>
    public void GetElementsToFocus(ArrayList list, XmlElement xmlElement)
    {
      if ((xmlElement == null) || (list == null))
        return;
      if (xmlElement.NodeCount == 0)
        list.Add(xmlElement);
    }

    /// <summary>
    /// Expands a binary expression into its operands, without adding the expression itself, unless
    /// it sits directly under a call. Each detail node is handled by kind: nested binaries recurse,
    /// and references, literals and casts are added when their parent is binary. Calls are added
    /// together with their arguments, and parenthesized groups are added before their inner
    /// operands. For example, `a * (b + c)` yields `a`, `(b + c)`, `b`, `c`.
    /// </summary>
    public void GetElementsToFocus(ArrayList list, BinaryOperatorExpression binaryExpresssion)
    {
      if ((binaryExpresssion == null) || (list == null))
        return;

      LanguageElement parent = binaryExpresssion.Parent;

      if ((parent is MethodCall) || (parent is MethodCallExpression))
        return;
      for (int j = 0; j < binaryExpresssion.DetailNodeCount; j++)
      {
        LanguageElement exp = binaryExpresssion.DetailNodes[j] as LanguageElement;
        if (exp is BinaryOperatorExpression)
          GetElementsToFocus(list, (BinaryOperatorExpression)exp);
        else if (exp is ElementReferenceExpression)
          GetElementsToFocus(list, (ElementReferenceExpression)exp);
        else if (exp is PrimitiveExpression)
          GetElementsToFocus(list, (PrimitiveExpression)exp);
        else if (exp is MethodCallExpression)
          GetElementsToFocus(list, (MethodCallExpression)exp, true);
        else if (exp is ParenthesizedExpression)
          GetElementsToFocus(list, (ParenthesizedExpression)exp);
        else if (exp is TypeCastExpression)
          GetElementsToFocus(list, (TypeCastExpression)exp);
      }
    }

    /// <summary>
    /// A reference is a target only as a direct operand of a binary expression; in any other
    /// position this overload adds nothing.
    /// </summary>
    public void GetElementsToFocus(ArrayList list, ElementReferenceExpression reference)
    {
      if ((reference == null) || (list == null))
        return;

      LanguageElement parent = reference.Parent;
      if (parent == null)
        return;
      if (!(parent is BinaryOperatorExpression))
        return;

      list.Add(reference);
    }

    /// <summary>
    /// Same rule as for references: a literal counts only as a direct binary operand.
    /// </summary>
    public void GetElementsToFocus(ArrayList list, PrimitiveExpression expresssion)
    {
      if ((expresssion == null) || (list == null))
        return;

      LanguageElement parent = expresssion.Parent;
      if (parent == null)
        return;
      if (!(parent is BinaryOperatorExpression))
        return;

      list.Add(expresssion);
    }

    /// <summary>
    /// addToList adds the call itself; callers that have already added it pass false. Each argument
    /// is added, and GetElementsForBinaryExpresssions is tried on it as well.
    /// </summary>
    public void GetElementsToFocus(ArrayList list, MethodCallExpression methodCallExpression, bool addToList)
    {
      if ((methodCallExpression == null) || (list == null))
        return;
      if (addToList)
        list.Add(methodCallExpression);
      if (methodCallExpression.Arguments.Count != 0)
      {
        for (int i = 0; i < methodCallExpression.Arguments.Count; i++)
        {
          LanguageElement exp = methodCallExpression.Arguments[i];
          list.Add(exp);
          GetElementsForBinaryExpresssions(list, exp);
        }
      }
    }

    /// <summary>
    /// Adds the parenthesized group, then the operands of its inner expression when that expression
    /// is binary.
    /// </summary>
    public void GetElementsToFocus(ArrayList list, ParenthesizedExpression parenthesizedExpression)
    {
      if ((parenthesizedExpression == null) || (list == null))
        return;

      list.Add(parenthesizedExpression);
      LanguageElement exp = parenthesizedExpression.Expression;
      GetElementsForBinaryExpresssions(list, exp);
    }

    /// <summary>
    /// Adds every initializer, expands each one by type with recursion allowed, and then walks the
    /// statement's child nodes.
    /// </summary>
    public void GetElementsToFocus(ArrayList list, UsingStatement usingStatement)
    {
      if ((usingStatement == null) || (list == null))
        return;

      LanguageElementCollection initializers = usingStatement.Initializers;

      list.AddRange(initializers);

      for (int i = 0; i < initializers.Count; i++)
      {
        LanguageElement element = initializers[i];
        GetElementsToFocusByType(list, element, true);
      }

      GetElementsToFocusRecursive(list, usingStatement);
    }

    /// <summary>
    /// Adds every detail node of the lock as is, then walks its body.
    /// </summary>
    public void GetElementsToFocus(ArrayList list, Lock lockElement)
    {
      if ((lockElement == null) || (list == null))
        return;

      list.AddRange(lockElement.DetailNodes);
      GetElementsToFocusRecursive(list, lockElement);
    }

    /// <summary>
    /// The cast itself is a target only under a binary expression. When its first child is a call,
    /// that call's arguments are added but the call is not.
    /// </summary>
    public void GetElementsToFocus(ArrayList list, TypeCastExpression typeCastExpression)
    {
      if ((typeCastExpression == null) || (list == null))
        return;

      LanguageElement parent = typeCastExpression.Parent;
      if (parent is BinaryOperatorExpression)
        list.Add(typeCastExpression);
      if (typeCastExpression.NodeCount > 0)
      {
        LanguageElement exp = (LanguageElement)typeCastExpression.Nodes[0];
        if (exp is MethodCallExpression)
          GetElementsToFocus(list, (MethodCallExpression)exp, false);
      }
    }

    /// <summary>
    /// Adds the detail nodes of the creation expression with no further expansion.
    /// </summary>
    public void GetElementsToFocus(ArrayList list, ObjectCreationExpression objectCreationExpression)
    {
      if ((objectCreationExpression == null) || (list == null))
        return;
      list.AddRange(objectCreationExpression.DetailNodes);
    }

    /// <summary>
    /// Adds the constant; FocusElement later selects only its value.
    /// </summary>
    public void GetElementsToFocus(ArrayList list, Const constElement)
    {
      if ((constElement == null) || (list == null))
        return;

      list.Add(constElement);
    }

    /// <summary>
    /// Runs after sorting: a binary expression preceded directly by a literal, call, parenthesized
    /// group or reference swaps places with that element, so the whole expression is visited before
    /// that operand. For example, `[a, a + 1]` becomes `[a + 1, a]`. Each binary moves back at most
    /// one slot per pass. Binaries whose parent is a loop header, a call or an object creation stay
    /// where they are.
    /// </summary>
    public void ReOrderForBinaryExpressions(ArrayList list)
    {
      if (list == null)
        return;

      for (int i = 0; i < list.Count; ++i)
      {
        LanguageElement curr = list[i] as LanguageElement;

        if (curr == null)
          continue;

        if (curr is BinaryOperatorExpression && i > 0) // If Binary Expr found and it is not first element
        {
          LanguageElement currExprParent = curr.Parent;
          if ((currExprParent is Do) || (currExprParent is For) || (currExprParent is While) || (currExprParent is ForEach) ||
              (currExprParent is MethodCall) || (currExprParent is MethodCallExpression) || (currExprParent is ObjectCreationExpression))
            continue;

          LanguageElement prev = list[i - 1] as LanguageElement;

          if (prev == null)
            continue;

          if ((prev is PrimitiveExpression) || (prev is MethodCallExpression) || (prev is ParenthesizedExpression) || (prev is ElementReferenceExpression))
          {
            list[i] = prev;
            list[i - 1] = curr;
          }
        }
      }
    }

    /// <summary>
    /// Routes an element to its typed overload by runtime type, checking in the order written. The
    /// XmlText branch excludes XmlElement, and an XmlElement with children falls through. Kinds
    /// that match no branch are descended only when recursive is true; expression-level callers
    /// pass false so unrelated subexpressions are not scanned.
    /// </summary>
    public void GetElementsToFocusByType(ArrayList list, LanguageElement element, bool recursive)
    {
      if (element == null)
        return;

      if (element is InitializedVariable)
        GetElementsToFocus(list, (InitializedVariable)element);
      else if (element is Assignment)
        GetElementsToFocus(list, (Assignment)element);
      else if (element is MethodCall)
        GetElementsToFocus(list, (MethodCall)element);
      else if (element is MethodCallExpression)
        GetElementsToFocus(list, (MethodCallExpression)element, true);
      else if (element is Return)
        GetElementsToFocus(list, (Return)element);
      else if (element is If)
        GetElementsToFocus(list, (If)element);
      else if (element is For)
        GetElementsToFocus(list, (For)element);
      else if (element is While)
        GetElementsToFocus(list, (While)element);
      else if (element is Do)
        GetElementsToFocus(list, (Do)element);
      else if (element is ForEach)
        GetElementsToFocus(list, (ForEach)element);
      else if (element is Switch)
        GetElementsToFocus(list, (Switch)element);
      else if (element is Case)
        GetElementsToFocus(list, (Case)element);
      else if (element is Method)
        GetElementsToFocus(list, (Method)element);
      else if (element is NamespaceReference)
        GetElementsToFocus(list, (NamespaceReference)element);
      else if (element is Class)
        GetElementsToFocus(list, (Class)element);
      else if (element is Namespace)
        GetElementsToFocus(list, (Namespace)element);
      else if (element is Struct)
        GetElementsToFocus(list, (Struct)element);
      else if (element is DelegateDefinition)
        GetElementsToFocus(list, (DelegateDefinition)element);
      else if (element is Enumeration)
        GetElementsToFocus(list, (Enumeration)element);
      else if (element is EnumElement)
        GetElementsToFocus(list, (EnumElement)element);
      else if ((element is XmlText) && (!(element is XmlElement)))
        GetElementsToFocus(list, (XmlText)element);
      else if ((element is XmlElement) && (element.NodeCount == 0))
        GetElementsToFocus(list, (XmlElement)element);
      else if (element is UsingStatement)
        GetElementsToFocus(list, (UsingStatement)element);
      else if (element is Lock)
        GetElementsToFocus(list, (Lock)element);
      else if (element is ObjectCreationExpression)
        GetElementsToFocus(list, (ObjectCreationExpression)element);
      else if (element is TypeCastExpression)
        GetElementsToFocus(list, (TypeCastExpression)element);
      else if (element is Const)
        GetElementsToFocus(list, (Const)element);
      else
        if (recursive)
        GetElementsToFocusRecursive(list, element);
    }

    /// <summary>
    /// Visits only the direct child nodes (not detail nodes), each with recursion allowed.
    /// Unrecognised containers are therefore descended until a recognised kind is found, and that
    /// kind's overload decides how deep to go.
    /// </summary>
    public void GetElementsToFocusRecursive(ArrayList list, LanguageElement element)
    {
      if ((list == null) || (element == null))
        return;

      for (int i = 0; i < element.NodeCount; i++)
      {
        LanguageElement childElement = (LanguageElement)element.Nodes[i];
        GetElementsToFocusByType(list, childElement, true);
      }
    }

    /// <summary>
    /// Builds the full navigation list under element: never null, empty for a null element, and
    /// without element itself, since only its children are walked. The list is sorted with
    /// CoordinatesComparerForward before ReOrderForBinaryExpressions runs, because the swap logic
    /// compares neighbours.
    /// </summary>
    public ArrayList GetElementsToFocus(LanguageElement element)
    {
      ArrayList list = new ArrayList();
      if (element == null)
        return list;

      GetElementsToFocusRecursive(list, element);
      list.Sort(new CoordinatesComparerForward());
      ReOrderForBinaryExpressions(list);

      return list;
    }

    /// <summary>
    /// True only when a method's BlockCodeRange, or that of a property's first accessor, equals
    /// SourceRange.Empty. It returns false for other kinds, for a property without nodes, and when
    /// the property's first node is not an Accessor.
    /// </summary>
    private bool IsMemberCodeEmpty(LanguageElement active)
    {
      if (active == null)
        return false;

      if (active is Method)
      {
        SourceRange range = ((Method)active).BlockCodeRange;
        if (range == SourceRange.Empty)
          return true;
      }
      else if (active is Property)
      {
        if (((Property)active).NodeCount > 0)
        {
          Accessor accessor = ((Property)active).Nodes[0] as Accessor;
          if (accessor == null)
            return false;
          SourceRange range = accessor.BlockCodeRange;
          if (range == SourceRange.Empty)
            return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Chooses where the caret should go inside an empty method or first-accessor body, returning
    /// SourcePoint.Empty when no spot applies.
    /// </summary>
    private SourcePoint GetMemberBodyCaretPos(LanguageElement active)
    {
      if (active == null)
        return SourcePoint.Empty;

      SourcePoint start = SourcePoint.Empty;
      SourcePoint end = SourcePoint.Empty;
      if (active is Method)
      {
        start = ((Method)active).BlockStart.Start;
        end = ((Method)active).BlockEnd.End;
      }
      else if (active is Property)
      {
        if (((Property)active).NodeCount > 0)
        {
          Accessor accessor = ((Property)active).Nodes[0] as Accessor;
          if (accessor == null)
            return SourcePoint.Empty;
          start = accessor.BlockStart.Start;
          end = accessor.BlockEnd.End;
        }
      }

      // A SolriNex marker strictly between the brace lines of the body wins over any computed
      // position, so the caret returns to a spot the user marked there.
      IEnumerator enm = SolriNex.Markers.GetEnumerator();
      while (enm.MoveNext())
      {
        IMarker curr = (IMarker)enm.Current;

        if ((curr.TextDocument == SolriNex.Documents.ActiveTextDocument) && (start.Line < curr.Line) &&
          (end.Line > curr.Line))
          return new SourcePoint(curr.Line, curr.Column);
      }

      // With the braces on the same or adjacent lines, the caret goes one column past the start of
      // the opening brace.
      if (start.Line == end.Line)
        return new SourcePoint(start.Line, start.Offset + 1);
      else if (start.Line == (end.Line - 1))
        return new SourcePoint(start.Line, start.Offset + 1);
      // Check first line after BlockStart.
      if (end.Line > (start.Line + 1))
      {
        int line = (start.Line + 1);
        TextDocument doc = SolriNex.Documents.ActiveTextDocument;
        if (doc == null)
          return SourcePoint.Empty;

        // With at least one line between the braces, the line after the opening brace decides. A
        // whitespace-only line puts the caret after its last character. An empty line gets one
        // indent deeper than the member's start column: a member starting at tab column 5 with
        // TabSize 4 gives column 9. Any other content yields SourcePoint.Empty.
        string str = doc.GetLine(line);
        if ((str.Length > 0) && (str.Trim().Length == 0))
          return new SourcePoint(line, (str.Length + 1));
        else if (str.Length == 0)
          return new SourcePoint(line, doc.OffsetToTabColumn(active.Range.Start.Line, active.Range.Start.Offset) + doc.TabSize);
      }

      return SourcePoint.Empty;
    }

    /// <summary>
    /// Forward-only step that enters an empty member body instead of jumping to the next element.
    /// It applies when the caret is right after a method's open parenthesis, or on a property's
    /// first line, and the body is empty. shouldReturn true tells the caller to return the result
    /// as is: null after a caret move, or the positional next element when no caret spot exists.
    /// </summary>
    private LanguageElement FocusElementBodyForward(ArrayList elements, LanguageElement active, SourcePoint caretPos, FocusDirection direction, out bool shouldReturn)
    {
      shouldReturn = false;
      // In no-move mode, finding a positional successor returns early with shouldReturn still
      // false, so the caller skips the caret move and continues with its own index-based search.
      if (_DoNotMoveCaret)
      {
        LanguageElement si = GetNextElement(elements, caretPos, direction);
        if (si != null)
          return si;
      }
      if (active is Method)
      {
        if ((caretPos == ((Method)active).ParamOpenRange.End) &&
            IsMemberCodeEmpty(active) &&
            (direction == FocusDirection.Forward))
        {
          SourcePoint caretPoint = GetMemberBodyCaretPos(active);
          if (caretPoint == SourcePoint.Empty)
          {
            shouldReturn = true;
            return GetNextElement(elements, caretPos, direction);
          }
          _CaretMoved = true;
          SolriNex.Caret.MoveTo(caretPoint.Line, caretPoint.Offset);
          shouldReturn = true;
          return null;
        }
      }
      else if (active is Property)
      {
        if ((caretPos.Line == active.Range.Start.Line) &&
             IsMemberCodeEmpty(active) &&
             (direction == FocusDirection.Forward))
        {
          SourcePoint caretPoint = GetMemberBodyCaretPos(active);
          if (caretPoint == SourcePoint.Empty)
          {
            shouldReturn = true;
            return GetNextElement(elements, caretPos, direction);
          }
          _CaretMoved = true;
          SolriNex.Caret.MoveTo(caretPoint.Line, caretPoint.Offset);
          shouldReturn = true;
          return null;
        }
      }

      return null;
    }

    /// <summary>
    /// True when the active method or accessor has an empty body and the caret is past the start of
    /// its opening brace. This makes navigation positional and reports the context as unavailable.
    /// </summary>
    private bool IsCaretInsideMemberBody()
    {
      LanguageElement active = SolriNex.Source.Active;
      if (active == null)
        return false;

      SourcePoint _lCaret = SolriNex.Caret.SourcePoint;
      if (active is Method)
      {
        Method method = (Method)active;
        SourceRange blockStart = method.BlockStart;

        if ((method.BlockCodeRange == SourceRange.Empty) && (_lCaret > blockStart.Start))
          return true;
      }
      else if (active is Accessor)
      {
        SourceRange blockStart = ((Accessor)active).BlockStart;

        if ((((Accessor)active).BlockCodeRange == SourceRange.Empty) && (_lCaret > blockStart.Start))
          return true;
      }

      return false;
    }

    /// <summary>
    /// Backward counterpart for an empty, parameterless method picked as the target. If the caret
    /// is already inside its body, the method is focused, which places the caret in its
    /// parentheses. Otherwise the caret moves into the body, or, if no spot exists, focus goes to
    /// the positional previous element. shouldReturn tells FocusElement(FocusDirection) that focus
    /// has already been handled.
    /// </summary>
    private void FocusElementBodyBackward(FocusDirection direction, SourcePoint lCaret, LanguageElement lNext, out bool shouldReturn)
    {
      shouldReturn = false;
      if ((lNext is Method) &&
           (direction == FocusDirection.Backward) &&
           IsMemberCodeEmpty(lNext) &&
           (((Method)lNext).ParameterCount == 0))
      {
        if (IsCaretInsideMemberBody())
        {
          FocusElement(lNext);
          shouldReturn = true;
          return;
        }
        SourcePoint caretPoint = GetMemberBodyCaretPos(lNext);
        if (caretPoint == SourcePoint.Empty)
        {
          LanguageElement nextElement = GetNextElement(this.ElementsToFocus, lCaret, direction);
          FocusElement(nextElement);
          shouldReturn = true;
          return;
        }
        SolriNex.Caret.MoveTo(caretPoint.Line, caretPoint.Offset);
        shouldReturn = true;
      }
    }

    /// <summary>
    /// Positional search over the ordered list. Forward returns the first element that starts at or
    /// after testPoint, so an element starting exactly at the caret qualifies. Backward scans from
    /// the end for the first element that ends before testPoint; a method also qualifies once the
    /// caret is past its open parenthesis. Null entries are skipped, and null means no candidate.
    /// </summary>
    public LanguageElement GetNextElement(ArrayList list, SourcePoint testPoint, FocusDirection direction)
    {
      if (direction == FocusDirection.Forward)
      {
        for (int i = 0; i < list.Count; i++)
        {
          LanguageElement curr = list[i] as LanguageElement;
          if ((curr != null) && curr.Range.Start >= testPoint)
            return curr;
        }
      }
      else if (direction == FocusDirection.Backward)
      {
        for (int i = (list.Count - 1); i >= 0; i--)
        {
          LanguageElement curr = list[i] as LanguageElement;
          if (curr == null)
            continue;
          if ((curr is Method) && (((Method)curr).ParamOpenRange.End < testPoint))
            return curr;
          if (curr.Range.End < testPoint)
            return curr;
        }
      }

      return null;
    }

    /// <summary>
    /// Index-based step from the element in focus, falling back to the positional search when the
    /// caret is inside an empty body, when active is not in the list, or when the neighbour ends
    /// before the caret. Forward from the last index and backward from index 0 return null. For
    /// example, with list [p1, p2, p3] and active p2, Forward picks p3.
    /// </summary>
    public LanguageElement GetNextElement(ArrayList elements, LanguageElement active, SourcePoint caretPos, FocusDirection direction)
    {
      if ((elements == null) || (active == null))
        return null;

      if (IsCaretInsideMemberBody())
        return GetNextElement(elements, caretPos, direction);
      // When active is a method and the caret is not right after its open parenthesis, the start
      // index is lowered by one, so a forward step lands on the method itself. For example, a
      // method at index 4 gives pos 3 and newPos 4.
      bool getNext = ((active is Method) && (caretPos != ((Method)active).ParamOpenRange.End));
      bool shouldReturn;
      LanguageElement res = FocusElementBodyForward(elements, active, caretPos, direction, out shouldReturn);
      if (shouldReturn)
        return res;
      int count = elements.Count;
      if (count == 0)
        return null;

      int pos = elements.IndexOf(active) - ((getNext) ? 1 : 0);
      if (pos < 0)
        return GetNextElement(elements, caretPos, direction);

      int newPos = -1;
      if (pos >= 0)
      {
        if (direction == FocusDirection.Forward)
        {
          if (pos == (count - 1))
            return null;
          newPos = pos + 1;
        }
        if (direction == FocusDirection.Backward)
        {
          if (pos == 0)
            return null;
          newPos = pos - 1;
        }
      }

      if (newPos != -1)
      {
        LanguageElement element = (LanguageElement)elements[newPos];
        if (direction == FocusDirection.Forward)
        {
          if (element.EndsBefore(caretPos))
            return GetNextElement(elements, caretPos, direction);
          return (LanguageElement)elements[newPos];
        }
        else if (direction == FocusDirection.Backward)
        {
          if (element.EndsBefore(caretPos))
            return GetNextElement(elements, caretPos, direction);
          return (LanguageElement)elements[newPos];
        }
      }
      return null;
    }

    public void SelectElement(LanguageElement element)
    {
      if (element == null)
        return;
      SelectRange(element.Range);
    }

    /// <summary>
    /// An empty range is ignored. Otherwise the caret moves to the range start before the selection
    /// is applied.
    /// </summary>
    public void SelectRange(SourceRange range)
    {
      if (range == SourceRange.Empty)
        return;
      SourcePoint caret = new SourcePoint(range.Start.Line, range.Start.Offset);
      SolriNex.Caret.MoveTo(caret);
      SolriNex.Selection.SelectRange(range.End.Line, range.End.Offset, range.Start.Line, range.Start.Offset);
    }

    /// <summary>
    /// Returns the point just after the first '(' in the element's text, computed on the element's
    /// start line. For example, "Foo(a)" starting at offset 9 gives 9 + 3 + 1 = 13. It returns
    /// SourcePoint.Empty when there is no parenthesis.
    /// </summary>
    public SourcePoint GetOpenParenEnd(LanguageElement element)
    {
      if (element == null)
        return SourcePoint.Empty;
      TextDocument doc = (TextDocument)element.Document;
      if (doc == null)
        return SourcePoint.Empty;
      SourceRange logical = element.Range;
      string text = doc.GetText(element.Range);
      int pos = text.IndexOf("(");
      if (pos == -1)
        return SourcePoint.Empty;
      return new SourcePoint(logical.Start.Line, logical.Start.Offset + pos + 1);
    }

    /// <summary>
    /// Returns the point of the last ')' in the element's text, on its start line; for "Foo(a)" at
    /// offset 9 that is 9 + 5 = 14.
    /// </summary>
    public SourcePoint GetCloseParenStart(LanguageElement element)
    {
      if (element == null)
        return SourcePoint.Empty;
      TextDocument doc = (TextDocument)element.Document;
      if (doc == null)
        return SourcePoint.Empty;
      SourceRange logical = element.Range;
      string text = doc.GetText(element.Range);
      int pos = text.LastIndexOf(")");
      if (pos == -1)
        return SourcePoint.Empty;
      return new SourcePoint(logical.Start.Line, logical.Start.Offset + pos);
    }

    /// <summary>
    /// An exact match returns element. Otherwise it climbs the parents while the selection contains
    /// each one's range and returns the widest contained ancestor, or null when element itself lies
    /// outside the selection.
    /// </summary>
    public LanguageElement GetClosestToSelectionParent(TextSelection selection, LanguageElement element)
    {
      if ((selection == null) || (element == null))
        return null;

      if (element.MatchesSelection())
        return element;

      LanguageElement res = null, parent = element;
      while ((parent != null) && (selection.Range.Contains(parent.Range)))
      {
        res = parent;
        parent = parent.Parent;
      }

      if (res != null)
        return res;
      return null;
    }

    /// <summary>
    /// Without a selection, or when the selection covers no nodes, this is the host's active
    /// element; otherwise the first selected node widened by GetClosestToSelectionParent.
    /// </summary>
    public LanguageElement GetElementInFocus()
    {
      LanguageElement aElem = SolriNex.Source.Active;
      if (aElem == null)
        return null;
      TextSelection ts = SolriNex.Selection.Active;
      if (ts.IsEmpty)
        return aElem;
      LanguageElement[] selected = SolriNex.Source.GetSelectedNodes();
      if (selected.Length == 0)
        return aElem;
      return GetClosestToSelectionParent(ts, selected[0]);
    }

    /// <summary>
    /// A call with no arguments gets the caret between its parentheses; one with arguments is
    /// selected whole.
    /// </summary>
    public void Focus(MethodCall methodCall)
    {
      if (methodCall == null)
        return;

      if (methodCall.Arguments.Count == 0)
      {
        SourcePoint caret = GetOpenParenEnd(methodCall);

        SolriNex.Caret.MoveTo(caret);
        return;
      }
      SelectElement(methodCall);
    }

    /// <summary>
    /// A parameterless method gets the caret right after its open parenthesis; otherwise the method
    /// is selected whole, since its parameters are separate list entries.
    /// </summary>
    public void Focus(Method method)
    {
      if (method == null)
        return;

      if (method.Parameters.Count == 0)
      {
        SourcePoint caret = method.ParamOpenRange.End;

        SolriNex.Caret.MoveTo(caret);
        return;
      }
      SelectElement(method);
    }

    public void FocusName(LanguageElement element)
    {
      if (element == null)
        return;
      SelectRange(element.NameRange);
    }

    /// <summary>
    /// The cast to Const holds because FocusElement calls this only for LanguageElementType.Const.
    /// </summary>
    public void FocusValue(LanguageElement element)
    {
      if (element == null)
        return;
      SelectRange(((Const)element).Value.Range);
    }

    /// <summary>
    /// Selects the text between the first '(' and the last ')' of the element.
    /// </summary>
    public void FocusParams(LanguageElement element)
    {
      if (element == null)
        return;
      SourcePoint start = GetOpenParenEnd(element);
      SourcePoint end = GetCloseParenStart(element);
      SourceRange range = SourceRange.Empty;
      range.Start = start;
      range.End = end;
      SelectRange(range);
    }

    /// <summary>
    /// Selects the text after the first space of the element. The start column is the space's index
    /// plus two and does not include the element's own start column. For `using System;` beginning
    /// in column 1, the space is at index 5, so the selection starts at column 7. Outside Basic,
    /// the last column of the element is left out.
    /// </summary>
    public void FocusReferenceName(LanguageElement element)
    {
      if (element == null)
        return;
      string text = SolriNex.Documents.ActiveTextDocument.GetText(element.Range);
      if (text != string.Empty)
      {
        int blankPos = text.IndexOf(" ");
        if (blankPos != -1)
        {
          SourceRange range = new SourceRange(element.Range.Start.Line, blankPos + 1 + 1, element.Range.Start.Line, element.Range.End.Offset - 1);

          if (SolriNex.Language.Active == "Basic")
            range = new SourceRange(element.Range.Start.Line, blankPos + 1 + 1, element.Range.Start.Line, element.Range.End.Offset);
          SelectRange(range);
        }
      }
    }

    private bool CheckForMultiLineText(SourceRange range)
    {
      if (range == SourceRange.Empty)
        return false;
      if (range.End.Line > range.Start.Line)
        return true;
      return false;
    }

    /// <summary>
    /// Null and empty strings count as blank; only space, tab, CR and LF count as blank characters.
    /// </summary>
    private bool IsWhiteSpacesString(string text)
    {
      if ((text == null) || (text.Length == 0))
        return true;
      for (int i = 0; i < text.Length; i++)
      {
        char currChar = text[i];
        if ((currChar != ' ') && (currChar != '\t') && (currChar != '\r') && (currChar != '\n'))
          return false;
      }
      return true;
    }

    /// <summary>
    /// True when the block's first line is blank from the text's start column onward, including
    /// when the line is too short to reach it. A line of length 10 with text starting at column 12
    /// gives 10 - 12 + 1 = -1, so the result is true.
    /// </summary>
    private bool IsFirstStringEmpty(SourceRange elementRange, SourceRange textRange)
    {
      if ((elementRange == SourceRange.Empty) || (textRange == SourceRange.Empty))
        return false;
      TextDocument doc = SolriNex.Documents.ActiveTextDocument;
      string firstLine = doc.GetLine(elementRange.Start.Line);
      if ((firstLine.Length - textRange.Start.Offset + 1) <= 0)
        return true;
      if (firstLine.Length >= (textRange.Start.Offset - 1))
      {
        string firstString = firstLine.Substring(textRange.Start.Offset - 1);
        if ((firstString == null) || (firstString.Length == 0))
          return true;
        if (IsWhiteSpacesString(firstString))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Reads the last text line from the outer range's start column to the text's end column and
    /// drops its first three characters before the blank check; empty text counts as blank.
    /// </summary>
    private bool IsLastStringEmpty(SourceRange docRange, SourceRange textRange)
    {
      if ((docRange.IsEmpty) || (textRange.IsEmpty))
        return false;
      TextDocument doc = SolriNex.Documents.ActiveTextDocument;
      string lastString = doc.GetText(textRange.End.Line, docRange.Start.Offset, textRange.End.Line, textRange.End.Offset);
      if ((lastString == null) || (lastString.Length == 0))
        return true;
      lastString = lastString.Substring(3);
      if (IsWhiteSpacesString(lastString))
        return true;
      return false;
    }

    /// <summary>
    /// Moves the start to the line after the block start, keeping the block's start column.
    /// </summary>
    private SourcePoint CorrectRangeStart(SourceRange elementRange, SourceRange textRange)
    {
      if ((elementRange.IsEmpty) || (textRange.IsEmpty))
        return SourcePoint.Empty;
      return new SourcePoint(elementRange.Start.Line + 1, elementRange.Start.Offset);
    }

    private SourcePoint CorrectRangeEnd(SourceRange textRange)
    {
      if (textRange.IsEmpty)
        return SourcePoint.Empty;
      TextDocument doc = SolriNex.Documents.ActiveTextDocument;
      string lastLine = doc.GetLine(textRange.End.Line - 1);
      if (lastLine == null)
        return SourcePoint.Empty;

      return new SourcePoint(textRange.End.Line - 1, lastLine.Length + 1);
    }

    /// <summary>
    /// Selects XML text, trimming a blank first and last line when the text spans lines. It needs
    /// the element to have a parent and a grandparent, whose ranges bound those checks.
    /// </summary>
    public void FocusXmlText(LanguageElement element)
    {
      if (element == null)
        return;

      SourceRange global = element.Parent.Parent.Range;
      SourceRange block = element.Parent.Range;
      SourceRange range = element.Range;
      SourcePoint start = range.Start;
      SourcePoint end = range.End;
      string textTest = SolriNex.Documents.ActiveTextDocument.GetText(range);
      if (CheckForMultiLineText(range)) // if multi line text
      {
        if (IsFirstStringEmpty(block, range))
          start = CorrectRangeStart(block, range);
        if (IsLastStringEmpty(global, range))
          end = CorrectRangeEnd(range);
      }
      SourceRange rangeToFocus = new SourceRange(start, end);
      SelectRange(rangeToFocus);
    }

    /// <summary>
    /// Places the caret just after the first '&gt;' of a childless element. For `&lt;br/&gt;`
    /// starting at offset 5, '&gt;' is at index 4, giving offset 10.
    /// </summary>
    public void FocusXmlElement(LanguageElement element)
    {
      if ((element == null) || (element.NodeCount > 0))
        return;

      SourceRange range = element.Range;
      string elementText = SolriNex.Documents.ActiveTextDocument.GetText(range);
      int tagEndPos = elementText.IndexOf(">");
      SourcePoint point = new SourcePoint(range.Start.Line, range.Start.Offset + tagEndPos + 1);
      SolriNex.Caret.MoveTo(point);
    }

    /// <summary>
    /// Chooses how a target is shown. Class-like kinds select their name, and constants their
    /// value. Methods and argument-less calls get the caret in their parentheses, Params select the
    /// text between parentheses, and namespace references their name. XML kinds use their own
    /// helpers, and any other kind is selected whole. An XmlElement with children changes nothing.
    /// </summary>
    public void FocusElement(LanguageElement element)
    {
      if (element == null)
        return;
      _Active = element;
      switch (element.ElementType)
      {
        case LanguageElementType.Class:
        case LanguageElementType.Struct:
        case LanguageElementType.Delegate:
        case LanguageElementType.Enum:
          FocusName(element);
          break;
        case LanguageElementType.Method:
          Focus((Method)element);
          break;
        case LanguageElementType.Params:
          FocusParams(element);
          break;
        case LanguageElementType.Const:
          FocusValue(element);
          break;
        case LanguageElementType.MethodCall:
          Focus((MethodCall)element);
          break;
        case LanguageElementType.NamespaceReference:
          FocusReferenceName(element);
          break;
        case LanguageElementType.XmlText:
          FocusXmlText(element);
          break;
        case LanguageElementType.XmlElement:
          if (element.NodeCount == 0)
            FocusXmlElement(element);
          break;
        default:
          SelectElement(element);
          break;
      }
      return;
    }

    /// <summary>
    /// Command path: find the element in focus, choose its neighbour, let the backward empty-body
    /// rule handle it first, and otherwise focus the neighbour.
    /// </summary>
    public void FocusElement(FocusDirection direction)
    {
      SourcePoint sp = SolriNex.Caret.SourcePoint;
      LanguageElement active = GetElementInFocus();
      LanguageElement next = GetNextElement(this.ElementsToFocus, active, sp, direction);

      bool shouldReturn;
      FocusElementBodyBackward(direction, sp, next, out shouldReturn);
      if (shouldReturn)
        return;

      FocusElement(next);
    }

    /// <summary>
    /// Dropping the document also drops the element list, so the next command rebuilds both for
    /// whatever document is then active.
    /// </summary>
    public void InvalidateDocument()
    {
      if (_ActiveTextDocument != null)
      {
        _ActiveTextDocument = null;
        InvalidateElements();
      }
    }

    public void InvalidateElements()
    {
      if (_ElementsToFocus != null)
      {
        _ElementsToFocus.Clear();
        _ElementsToFocus = null;
      }
    }

    /// <summary>
    /// Builds the list only when none is cached; with no active document, an empty list is cached
    /// instead.
    /// </summary>
    public ArrayList GetElementsToFocusIfNeeded()
    {
      if (_ElementsToFocus != null)
        return _ElementsToFocus;

      _ElementsToFocus = new ArrayList();

      if (this.ActiveTextDocument != null)
      {
        SourceFile file = this.ActiveTextDocument.FileNode;
        _ElementsToFocus = GetElementsToFocus(file);
      }
      return _ElementsToFocus;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Stays bound to the first document read after the last invalidation, keeping the cached list
    /// and its document in step.
    /// </summary>
    public TextDocument ActiveTextDocument
    {
      get
      {
        if (_ActiveTextDocument == null)
          _ActiveTextDocument = SolriNex.Documents.ActiveTextDocument;
        return _ActiveTextDocument;
      }
    }

    public ArrayList ElementsToFocus
    {
      get
      {
        return GetElementsToFocusIfNeeded();
      }
    }

    #endregion

    #region EventHandlers

    /// <summary>
    /// With no active document there is nothing to navigate, so the cache is dropped instead.
    /// </summary>
    private void actExpressionFocusNext_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea)
    {
      TextDocument doc = SolriNex.Documents.ActiveTextDocument;
      if (doc == null)
      {
        InvalidateDocument();
        return;
      }
      FocusElement(FocusDirection.Forward);
    }

    private void actExpressionFocusPrev_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea)
    {
      TextDocument doc = SolriNex.Documents.ActiveTextDocument;
      if (doc == null)
      {
        InvalidateDocument();
        return;
      }
      FocusElement(FocusDirection.Backward);
    }

    private void ExpressionFocus_DocumentClosing(DocumentEventArgs ea)
    {
      InvalidateDocument();
    }

    /// <summary>
    /// Only deactivating the cached document invalidates; other documents leave the cache alone.
    /// </summary>
    private void ExpressionFocus_DocumentDeactivated(DocumentEventArgs ea)
    {
      if (_ActiveTextDocument == ea.Document)
        InvalidateDocument();
    }

    /// <summary>
    /// Every parse can replace the tree, so cached element references are discarded and the list is
    /// rebuilt lazily.
    /// </summary>
    private void ExpressionFocus_AfterParse(AfterParseEventArgs ea)
    {
      InvalidateDocument();
    }

    #endregion

    #region SelectionExpressions

    private bool CheckForMultiLineSelection(TextSelection selection)
    {
      if (selection == null)
        return false;
      if (selection.Range.Start.Line != selection.Range.End.Line)
        return true;
      return false;
    }

    /// <summary>
    /// True when the selected text begins or ends with whitespace or a newline; an empty selection
    /// gives false.
    /// </summary>
    private bool CheckForWhiteSpacesInSelection(TextSelection selection)
    {
      if ((selection == null) || (selection.Text == string.Empty))
        return false;
      string selectedText = selection.Text;
      char firstChar = selectedText[0];
      char lastChar = selectedText[selectedText.Length - 1];
      if (CharUtils.IsWhiteSpace(firstChar) || (CharUtils.IsWhiteSpace(lastChar) || CharUtils.IsNewLine(firstChar) || CharUtils.IsNewLine(lastChar)))
        return true;
      return false;
    }

    /// <summary>
    /// Kinds that are accepted as the element in focus while a selection is present, plus an
    /// initialized variable declared in a for header.
    /// </summary>
    private bool CheckForExclusionElements(LanguageElement active)
    {
      if (active == null)
        return false;
      return ((active is Enumeration) || (active is Param) || (active is Const) ||
              (active is Class) || (active is Method) || (active is Struct) ||
              (active is XmlText) || (active is DelegateDefinition) || (active is Namespace) ||
              (active is NamespaceReference) || ((active is InitializedVariable) && (active.Parent is For)));
    }

    /// <summary>
    /// True only when the logical ranges of element and selection are equal.
    /// </summary>
    private bool CheckForExactlySelectedElement(LanguageElement active, TextSelection selection)
    {
      if ((active == null) || (selection == null) || (selection.Text == string.Empty))
        return false;
      SourceRange currRange, selRange;
      currRange = active.Range.LogicalRange;
      selRange = selection.Range.LogicalRange;
      if (currRange == selRange)
        return true;
      return false;
    }

    /// <summary>
    /// Looks for an ancestor, from the parent up to but not including the SourceFile, whose logical
    /// range equals the selection.
    /// </summary>
    private bool CheckForOtherSelectedElements(LanguageElement active, TextSelection selection)
    {
      if ((active == null) || (selection == null) || (selection.Text == string.Empty))
        return false;
      SourceRange selRange = selection.Range.LogicalRange;
      LanguageElement testElement = active.Parent;
      if (testElement == null)
        return false;
      SourceRange currRange;
      do
      {
        currRange = testElement.Range.LogicalRange;
        if (currRange == selRange)
          return true;
        testElement = testElement.Parent;
      }
      while ((testElement != null) && !(testElement is SourceFile));
      return false;
    }

    /// <summary>
    /// True means Tab should keep its normal editor meaning. With no selection, only the line
    /// contexts decide. XML elements are always accepted. A bad line context on a collapsible
    /// element rejects. Otherwise a selection without edge whitespace is accepted when the element
    /// is an excluded kind, or when it or one of its ancestors matches the selection exactly.
    /// </summary>
    private bool CheckBadSelectionAndElements(LanguageElement active)
    {
      if (active == null)
        return true;

      TextSelection ts = SolriNex.Selection.Active;
      if ((ts == null) || (ts.Text == string.Empty))
        return CheckBadLineContexts(active);
      if ((active is XmlElement) || (active is XmlText))
        return false;
      if (CheckBadLineContexts(active) && active.IsCollapsible)
        return true;
      if (!CheckForWhiteSpacesInSelection(ts))
      {
        if (CheckForExclusionElements(active))
          return false;
        if (CheckForExactlySelectedElement(active, ts))
          return false;
        if (CheckForOtherSelectedElements(active, ts))
          return false;
      }
      return true;
    }

    /// <summary>
    /// Bad unless "After First Char" is satisfied, "AtEndOfLine" is not (ignored for XmlText), and
    /// "InString" is not; any one failing returns true.
    /// </summary>
    private bool CheckBadLineContexts(LanguageElement active)
    {
      if (active == null)
        return false;
      ContextResult contextAfterChar = SolriNex.Context.Satisfied("Editor\\Line\\After First Char");
      ContextResult contextInEOL = SolriNex.Context.Satisfied("Editor\\Line\\AtEndOfLine");
      ContextResult contextInString = SolriNex.Context.Satisfied("Editor\\Code\\InString");

      bool res1 = contextAfterChar == ContextResult.Yes,
           res2 = contextInEOL == ContextResult.No || (active is XmlText),
           res3 = contextInString == ContextResult.No;

      return !res1 || !res2 || !res3;
    }

    private bool CheckForRefactoringActive()
    {
      return SolriNex.Refactoring.IsActive;
    }

    /// <summary>
    /// Runs the forward search in no-move mode and succeeds when that search moved the caret or
    /// produced a successor. _DoNotMoveCaret is reset right after, so commands run in normal mode.
    /// </summary>
    private bool CheckNextElement(LanguageElement active)
    {
      if (active == null)
        return false;
      _DoNotMoveCaret = true; // Tell focus method do not move caret - just return next element
      SourcePoint sp = SolriNex.Caret.SourcePoint;
      ArrayList list = GetElementsToFocusIfNeeded();
      LanguageElement elementToFocus = this.GetNextElement(list, active, sp, FocusDirection.Forward);
      _DoNotMoveCaret = false;
      if (_CaretMoved) // caret moved test
        return true;
      if (elementToFocus == null) // normal behaviour test
        return false;

      return true;
    }

    /// <summary>
    /// Checks run in order: no active element or caret in a snippet field means unavailable.
    /// Forward additionally requires a successor. A caret inside an empty body means unavailable. A
    /// pending caret move means available, and the flag is consumed. Finally, a bad selection or an
    /// active refactoring means unavailable.
    /// </summary>
    private bool ExpressionFocusIsAvailable(bool direction)
    {
      LanguageElement active = SolriNex.Source.Active;
      if (active == null)
        return false;

      if (SolriNex.Caret.InCodeSnippetField())
        return false;

      if (direction == true)
        if (!CheckNextElement(active))
          return false;

      if (IsCaretInsideMemberBody())
        return false;

      if (_CaretMoved)
      {
        _CaretMoved = false;
        return true;
      }

      if (CheckBadSelectionAndElements(active) || CheckForRefactoringActive())
        return false;
      return true;
    }

    /// <summary>
    /// A true Direction means forward; only then does the check require a next element.
    /// </summary>
    private void cpExpressionFocusAvailable_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      bool direction = ea.Parameters.GetBool("Direction");
      ea.Satisfied = ExpressionFocusIsAvailable(direction);
    }
    #endregion
  }
}
