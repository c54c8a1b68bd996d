/*
 * Offers a refactoring that turns an initialized declaration such as int i = 0; into a bare
 * declaration plus a separate assignment statement. CheckAvailability runs a chain of guards, and
 * any one of them can withhold the offer. Apply reaches ApplyRefactoring, which wraps
 * SplitDeclaration in one undo unit. SplitDeclaration records ranges in fields and builds the
 * declaration and assignment text. DoSplitDeclaration then rewrites the declaration first and
 * inserts the assignment afterwards, either near a local or at the top of each matching
 * constructor for a field. Fields carry state between these steps, so InitializeFields resets them
 * before each run, while the preview handlers draw and remove highlights.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.Refactor.Diagnostics;
using DevExpress.SolriNex.Interop.OLE.Helpers;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using System.Collections;
using DevExpress.Refactor.Core;

namespace Refactor_Declarations
{
    public class SplitInitializationFromDeclarationPlugIn : StandardPlugIn
    {

        /// <summary>
        /// Preview adornments: the preview handler creates them and the hide handler hides them and
        /// sets them to null, so each preview starts with new objects.
        /// </summary>
        private BrushStrokeHighlighter _ExpressionPainter;
        private Arrow180 _Arrow180;
        private BrushStrokeHighlighter _NamePainter;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Set to true whenever the assignment ends up directly below the declaration, including
        /// fallbacks from near-reference placement. ConvertLocalInitialization,
        /// InsertInitialization and both declaration inserters read it.
        /// </summary>
        private bool _InsertBelow = false;
        /// <summary>
        /// True when the split variable shares a declaration list with others, as i does in int i =
        /// 0, j = 1;. ConvertLocalInitialization then places the assignment two lines below the
        /// list start, because the split-off declaration takes one extra line.
        /// </summary>
        private bool _IsMultivariable = false;

        /// <summary>
        /// Loaded lazily through the Options property. InitializeFields clears it, so each apply
        /// reads the current settings.
        /// </summary>
        private SplitInitializationFromDeclarationOptions _Options;

        /// <summary>
        /// Where the caret goes after a split. ConvertLocalInitialization writes it for below
        /// placement and InsertInitialization writes it for near-reference placement.
        /// </summary>
        private DevExpress.SolriNex.StructuralParser.SourcePoint _InitializationPoint;

        /// <summary>
        /// Range of the declaration being split. For a list member this is the last variable's
        /// range (see GetActiveRange), so below placement lands after the whole list.
        /// </summary>
        private DevExpress.SolriNex.StructuralParser.SourceRange _OldDeclarationRange;
        /// <summary>
        /// Range of the first variable in a declaration list. Its start offset gives the column for
        /// the assignment in the multivariable case.
        /// </summary>
        private DevExpress.SolriNex.StructuralParser.SourceRange _FirstDeclarationRange;

        /// <summary>
        /// The statement before which the assignment goes under near-reference placement.
        /// GetInitPointNearReference sets it, and InsertInitialization uses it to decide whether
        /// braces are needed.
        /// </summary>
        private DevExpress.SolriNex.StructuralParser.LanguageElement _TargetElement = null;

        DevExpress.Refactor.Core.RefactoringProvider rpSplitInitialization;
        DevExpress.SolriNex.PlugInCore.ActionHint actSplitInitialization;

        public SplitInitializationFromDeclarationPlugIn()
        {
            // The plug-in object should always call InitializeComponent to enable the plug-in to appear properly in the Plug-ins dialog box.
            InitializeComponent();
            // Runs after InitializeComponent because it overwrites the placeholder texts set there
            // on the components created there.
            LoadUserInterfaceText();
        }

        public void LoadUserInterfaceText()
        {
            // This method is called to enable multi-lingual plug-ins.
            rpSplitInitialization.Description = DevExpress.Refactor.Core.UI.SplitInitializationFromDeclaration.Description;
            rpSplitInitialization.DisplayName = DevExpress.Refactor.Core.UI.SplitInitializationFromDeclaration.Name;

            rpSplitInitialization.ActionHintText = DevExpress.Refactor.Core.UI.SplitInitializationFromDeclaration.ActionHintText;

            actSplitInitialization.Feature = DevExpress.Refactor.Core.SharedText.Refactoring;
            actSplitInitialization.Text = DevExpress.Refactor.Core.UI.SplitInitializationFromDeclaration.ActionHintText;
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        /// <summary>
        ///  Required method for Designer support - do not modify the
        ///  contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.rpSplitInitialization = new DevExpress.Refactor.Core.RefactoringProvider(components);
            this.actSplitInitialization = new DevExpress.SolriNex.PlugInCore.ActionHint(components);
            ((System.ComponentModel.ISupportInitialize)(this.rpSplitInitialization)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actSplitInitialization)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            //
            // rpSplitInitialization
            //
            this.rpSplitInitialization.Description = "$Breaks an initialized declaration for a local variable into a declaration and a separate initialization statement.";
            this.rpSplitInitialization.ProviderName = "Split Initialization from Declaration";
            this.rpSplitInitialization.Register = true;
            this.rpSplitInitialization.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(rpSplitInitializationFromDeclaration_Execute);
            this.rpSplitInitialization.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(rpSplitInitializationFromDeclaration_CheckAvailability);

            this.rpSplitInitialization.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpSplitInitializationFromDeclaration_ShowPreview);
            this.rpSplitInitialization.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpSplitInitializationFromDeclaration_HidePreview);

            //
            // actSplitInitialization
            //
            this.actSplitInitialization.Color = System.Drawing.Color.Red;
            this.actSplitInitialization.Feature = null;
            this.actSplitInitialization.OptionsPath = null;
            this.actSplitInitialization.ResetDisplayCountOnStartup = false;
            this.actSplitInitialization.Text = "$Split Initialization";

            this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.SplitInitializationFromDeclaration_OptionsChanged);
            ((System.ComponentModel.ISupportInitialize)(this.rpSplitInitialization)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actSplitInitialization)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        /// <summary>
        /// Constants cannot be assigned after their declaration, so they are never offered. Both a
        /// Const element and an initialized variable flagged IsConst count as constants.
        /// </summary>
        private bool IsConstVariable(LanguageElement variable)
        {
            if (variable == null)
                return false;

            if (variable is Const)
                return true;

            if ((variable is InitializedVariable) && ((InitializedVariable)variable).IsConst == true)
                return true;

            return false;
        }

        /// <summary>
        /// Accepts only initialized variables that have an expression. In C++ an array initializer
        /// list is refused, and in any language an array creation marked stackalloc is refused.
        /// Everything else passes.
        /// </summary>
        private bool IsValidExpression(LanguageElement active)
        {
            if (active == null)
                return false;

            InitializedVariable _InitializedVariable = active as InitializedVariable;
            if (_InitializedVariable == null)
                return false;

            Expression _Expression = _InitializedVariable.Expression;
            if (_Expression == null)
                return false;

            if (SolriNex.Language.IsCPlusPlus == true)
            {
                if (_Expression is ArrayInitializerExpression)
                    return false;
            }

            if (_Expression is ArrayCreateExpression)
            {
                ArrayCreateExpression _ArrayExpression = (ArrayCreateExpression)_Expression;
                if (_ArrayExpression.IsStackAlloc == true)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when a direct child of the method is a ConstructorInitializer chaining
        /// to this(...). Such a constructor first calls another constructor of the same type, so
        /// callers skip it and the field is not assigned twice. A base(...) initializer does not
        /// count.
        /// </summary>
        private bool HasConstructorInitializer(Method method)
        {
            if (method == null)
                return false;

            for (int i = 0; i < method.NodeCount; i++)
            {
                ConstructorInitializer _CInit = method.Nodes[i] as ConstructorInitializer;
                if (_CInit != null)
                {
                    if (_CInit.IsThis == true)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only fields are checked here; locals always pass. A field qualifies when its type
        /// declares at least one constructor with the same static-ness that does not chain to
        /// this(...), because those are the constructors InsertFieldInitialization writes into.
        /// Example: a static field in a class with only an instance constructor yields a count of
        /// zero and is refused.
        /// </summary>
        private bool CheckForConstructors(LanguageElement active)
        {
            if (active == null)
                return false;

            if (active is InitializedVariable)
            {
                InitializedVariable _InitializedVariable = (InitializedVariable)active;
                if (_InitializedVariable.IsField == true)
                {
                    LanguageElement _ParentType = active.GetParentClassInterfaceStructOrModule();
                    if (_ParentType == null)
                        return false;

                    bool _IsVariableStatic = false;

                    if (_InitializedVariable.IsStatic == true)
                        _IsVariableStatic = true;

                    int _ConstructorCount = 0;

                    for (int i = 0; i < _ParentType.NodeCount; i++)
                    {
                        Method _Method = _ParentType.Nodes[i] as Method;
                        if (_Method != null)
                        {
                            bool _IsMethodStatic = _Method.IsStatic;
                            if ((_Method.IsConstructor == true) &&
                                (this.HasConstructorInitializer(_Method) == false))
                            {
                                // Static-ness must match: a static field is assigned in the static
                                // constructor, and an instance field in instance constructors.
                                if (((_IsVariableStatic == true) && (_IsMethodStatic == true)) ||
                                    ((_IsVariableStatic == false) && (_IsMethodStatic == false)))
                                {
                                    _ConstructorCount++;
                                }
                            }
                        }
                    }

                    if (_ConstructorCount == 0)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The caret must lie within the variable name or exactly at the start of the variable's
        /// range. In int count = 5; a caret on count qualifies, but a caret on 5 does not.
        /// </summary>
        private bool CheckCaretPosition(RefactoringContext context,
                                        LanguageElement active)
        {
            if ((context == null) || (active == null))
                return false;

            // The guards before this call in CheckAvailability have already ensured the element is
            // an initialized variable, so the cast holds there.
            SourceRange _NameRange = ((Variable)active).NameRange;

            SourcePoint _CaretPos = context.Caret.SourcePoint;

            // check if the caret is in the Variable name or initializator
            if (_NameRange.Contains(_CaretPos) == true || active.Range.Start == _CaretPos)
                return true;

            return false;
        }

        /// <summary>
        /// Passes when there is no selection or when the selection lies entirely inside the
        /// declaration. A selection that extends beyond the declaration refuses the offer.
        /// </summary>
        private bool CheckSelection(RefactoringContext context,
                                    LanguageElement active)
        {
            if ((context == null) || (active == null))
                return false;

            TextViewSelection _Selection = context.Selection;
            if (_Selection != null)
            {
                if (_Selection.Exists == true)
                {
                    if (active.Range.Contains(_Selection.Range) == false)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private bool CheckParentElement(LanguageElement active)
        {
            if (active == null)
                return false;

            LanguageElement _Parent = active.Parent;

            // A declaration that is a detail node of a for, foreach, using or fixed header is
            // refused. Declarations in the bodies of those statements still pass.
            if ((_Parent is For) || (_Parent is ForEach) ||
                (_Parent is UsingStatement) || (_Parent is Fixed))
            {
                if (active.IsDetailNode == true)
                    return false;
            }

            // In Basic, a declaration that starts on the same line as its parent If belongs to a
            // single-line If and is refused.
            if (SolriNex.Language.IsBasic && _Parent is If &&
                ((If)_Parent).StartLine == active.StartLine)
                return false;

            return true;
        }

        /// <summary>
        /// Jagged arrays are recognised by their suffix, as in int[][] (length 7, ending in [][])
        /// or Integer()() in Basic. The length test asks for more than the four suffix characters.
        /// A plain int[] or a rectangular int[,] passes.
        /// </summary>
        private bool CheckDimensionOfArray(LanguageElement active)
        {
            if (active == null)
                return false;

            if (active is InitializedVariable)
            {
                string _MemberType = ((InitializedVariable)active).MemberType;
                if (_MemberType.Length > 4)
                {
                    if (_MemberType.EndsWith("()()") || _MemberType.EndsWith("[][]"))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// An explicit type reference that the parser marked Invalid refuses the offer. A variable
        /// with no type reference passes.
        /// </summary>
        private bool IsValidTypeReference(Variable active)
        {
            if (active == null)
                return false;

            TypeReferenceExpression _TypeReference = active.MemberTypeReference;
            if (_TypeReference != null)
            {
                if (_TypeReference.TypeReferenceType == TypeReferenceType.Invalid)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The guards run in order, and the first failure returns None. Implicitly typed, constant
        /// and short-initialize variables and invalid types are refused first. Then come the caret,
        /// selection, parent, array-shape, expression and constructor checks.
        /// </summary>
        private RefactoringAvailability CheckAvailability(RefactoringContext context)
        {
            if (context == null)
                return RefactoringAvailability.None;

            // GetActiveVariable also finds the variable when the caret element is a child of it,
            // such as part of the initializer expression.
            LanguageElement _Active = GetActiveVariable(context.CodeActive);
            if (!(_Active is InitializedVariable))
                return RefactoringAvailability.None;

            if (_Active is DevExpress.SolriNex.StructuralParser.ImplicitVariable)
                return RefactoringAvailability.None;

            if (this.IsConstVariable(_Active) == true)
                return RefactoringAvailability.None;

            if (((InitializedVariable)_Active).IsShortInitialize == true)
                return RefactoringAvailability.None;

            if (this.IsValidTypeReference((Variable)_Active) == false)
                return RefactoringAvailability.None;

            if (this.CheckCaretPosition(context, _Active) == false)
                return RefactoringAvailability.None;

            if (this.CheckSelection(context, _Active) == false)
                return RefactoringAvailability.None;

            if (this.CheckParentElement(_Active) == false)
                return RefactoringAvailability.None;

            if (this.CheckDimensionOfArray(_Active) == false)
                return RefactoringAvailability.None;

            if (this.IsValidExpression(_Active) == false)
                return RefactoringAvailability.None;

            if (this.CheckForConstructors(_Active) == false)
                return RefactoringAvailability.None;


            return RefactoringAvailability.Available;
        }

        /// <summary>
        /// Returns the initializer expression element, or null for anything that is not an
        /// initialized variable.
        /// </summary>
        private Expression GetDeclarationExpression(LanguageElement active)
        {
            if (active == null)
                return null;

            if (active is InitializedVariable)
            {
                InitializedVariable _InitializedVariable = (InitializedVariable)active;
                return _InitializedVariable.Expression;
            }

            return null;
        }

        private DevExpress.SolriNex.StructuralParser.SourceRange GetDeclarationRange(InitializedVariable active)
        {
            if (active == null)
                return SourceRange.Empty;

            return active.Range;
        }

        /// <summary>
        /// Reads the initializer's source text from the active document, so the assignment reuses
        /// the expression exactly as written, including any comments inside its range.
        /// </summary>
        private string GetDeclarationExpr(InitializedVariable active)
        {
            if (active == null)
                return string.Empty;

            Expression _Expression = active.Expression;
            if (_Expression == null)
                return string.Empty;

            return SolriNex.Documents.ActiveTextDocument.GetText(_Expression.Range);
        }

        /// <summary>
        /// When the parser produced no type reference, one is built from the type name string.
        /// </summary>
        private TypeReferenceExpression GetDeclarationType(InitializedVariable active)
        {
            if (active == null)
                return null;

            if (active.MemberTypeReference == null)
                return new TypeReferenceExpression(active.MemberType);
            else
                return active.MemberTypeReference;
        }

        private SourceRange GetParentRange(LanguageElement parent)
        {
            if (parent == null)
                return SourceRange.Empty;

            return parent.Range;
        }

        /// <summary>
        /// The generated assignment ends with a line terminator. Stripping it lets
        /// ConvertLocalInitialization and ConvertFieldInitialization add exactly the line breaks
        /// each placement needs.
        /// </summary>
        private string GenerateInitialization(DevExpress.SolriNex.StructuralParser.Assignment assignment)
        {
            if (assignment == null)
                return string.Empty;

            string _Initialization = SolriNex.Language.GenerateElement(assignment);

            return SolriNex.StrUtil.RemoveLastLineTerminator(_Initialization);
        }


        /// <summary>
        /// A bare array initializer is only valid in a declaration, so the assignment needs an
        /// explicit array creation. For int[] a = { 1, 2 }; this builds an assignment of a new
        /// int[] with the same initializers. The element type comes from the declared array type
        /// (int from int[]) and is cloned before it goes into the new element.
        /// </summary>
        private string GenerateNewArrayCreation(LanguageElement active,
                                                ArrayInitializerExpression expression,
                                                string name)
        {
            if ((active == null) || (expression == null) || name == string.Empty)
                return string.Empty;

            ElementBuilder elementBuilder = SolriNex.Language.GetActiveElementBuilder();

            ExpressionCollection _Initializers = new ExpressionCollection();
            _Initializers.AddRange(expression.Initializers);

            TypeReferenceExpression _TypeReference = ((InitializedVariable)active).MemberTypeReference;
            if (_TypeReference == null)
                _TypeReference = new TypeReferenceExpression(((InitializedVariable)active).MemberType);
            else
            {
                _TypeReference = ((IElement)_TypeReference.GetElementType()).ToLanguageElement() as TypeReferenceExpression;
                _TypeReference = (TypeReferenceExpression)_TypeReference.Clone();
            }

            ArrayCreateExpression _CreateExpression = new ArrayCreateExpression(_TypeReference);
            _CreateExpression.Initializer = new ArrayInitializerExpression(_Initializers);

            DevExpress.SolriNex.StructuralParser.Assignment _Assignment = elementBuilder.BuildAssignment(name, _CreateExpression);

            return this.GenerateInitialization(_Assignment);
        }

        /// <summary>
        /// Returns an empty string when any input is empty or there is no expression.
        /// DoSplitDeclaration treats that as nothing to split. Array initializers go through
        /// GenerateNewArrayCreation, and other expressions reuse their original text, giving i = 0
        /// for int i = 0;.
        /// </summary>
        private string CreateNewInitialization(LanguageElement active,
                                               string name,
                                               string expression)
        {
            string _Initialization = string.Empty;

            if ((active == null) || (name == string.Empty) || (expression == string.Empty))
                return _Initialization;

            Expression _Expression = this.GetDeclarationExpression(active);
            if (_Expression == null)
                return _Initialization;

            if (_Expression is DevExpress.SolriNex.StructuralParser.ArrayInitializerExpression)
            {
                _Initialization = this.GenerateNewArrayCreation(active, (DevExpress.SolriNex.StructuralParser.ArrayInitializerExpression)_Expression, name);
            }
            else
            {
                ElementBuilder _ElementBuilder = SolriNex.Language.GetActiveElementBuilder();
                DevExpress.SolriNex.StructuralParser.Assignment _Assignment = _ElementBuilder.BuildAssignment(name, expression);
                _Initialization = SolriNex.StrUtil.RemoveLastLineTerminator(SolriNex.Language.GenerateElement(_Assignment));
            }

            return _Initialization;
        }

        /// <summary>
        /// Decides whether near-reference placement is possible. An initializer with no references,
        /// such as a literal 5, can always move down. Otherwise there must be statements between
        /// the old declaration and the target element, and AnalyzeElementReferencesUse over those
        /// statements and the expression's references decides. This relies on _OldDeclarationRange,
        /// which SplitDeclaration sets before this runs.
        /// </summary>
        private bool IsPossibleToPutNearReference(LanguageElement active)
        {
            if ((active == null) || !(active is InitializedVariable))
                return false;

            Expression _Expression = ((InitializedVariable)active).Expression;
            if (_Expression == null)
                return false;

            LanguageElement _ParentStatement = active.GetParentingStatementParent();
            LanguageElement _TargetElement = DevExpress.Refactor.Core.NearestElementDetection.GetTargetElement(active);
            if ((_ParentStatement == null) || (_TargetElement == null))
                return false;

            ArrayList _References = DevExpress.Refactor.Core.NearestElementDetection.GetExpressionReferences(_Expression);
            if ((_References == null) || (_References.Count == 0))
                return true;

            ArrayList _NodesBetween = DevExpress.Refactor.Core.NearestElementDetection.GetNodesBetweenTarget(_ParentStatement,
                                                                                                             _OldDeclarationRange,
                                                                                                             _TargetElement.Range);
            if ((_NodesBetween == null) || (_NodesBetween.Count == 0))
                return false;

            if (DevExpress.Refactor.Core.NearestElementDetection.AnalyzeElementReferencesUse(_NodesBetween,
                                                                                             _References))
                return true;

            return false;
        }

        /// <summary>
        /// Returns the end of the old declaration and, as a side effect, sets _InsertBelow, which
        /// later steps read when they place and shape the assignment. Returns Empty when no
        /// declaration range was recorded.
        /// </summary>
        private DevExpress.SolriNex.StructuralParser.SourcePoint GetInitPointBelowDeclaration()
        {
            if (_OldDeclarationRange == SourceRange.Empty)
                return SourcePoint.Empty;

            _InsertBelow = true;
            return new SourcePoint(_OldDeclarationRange.End);
        }

        /// <summary>
        /// Stores the target statement in _TargetElement for InsertInitialization and returns the
        /// start of its range, so the assignment lands just before that statement. With no target
        /// or an empty range it falls back to below placement.
        /// </summary>
        private DevExpress.SolriNex.StructuralParser.SourcePoint GetInitPointNearReference(LanguageElement active)
        {
            if (active == null)
                return SourcePoint.Empty;

            LanguageElement _TargetElement = DevExpress.Refactor.Core.NearestElementDetection.GetTargetElement(active);
            this._TargetElement = _TargetElement;

            DevExpress.SolriNex.StructuralParser.SourceRange _Range = this.GetParentRange(_TargetElement);
            if ((_TargetElement == null) || (_Range == SourceRange.Empty))
            {
                _InsertBelow = true;
                return this.GetInitPointBelowDeclaration();
            }

            return new SourcePoint(_Range.Start.Line, _Range.Start.Offset);
        }

        /// <summary>
        /// BelowDeclaration takes precedence over NearReference. Near reference falls back to below
        /// when IsPossibleToPutNearReference refuses. With neither option set the result is Empty,
        /// and InsertInitialization inserts nothing at an empty point.
        /// </summary>
        private DevExpress.SolriNex.StructuralParser.SourcePoint GetLocalInitializationPoint(LanguageElement active)
        {
            if (active == null)
                return SourcePoint.Empty;

            if (Options.BelowDeclaration == true)
            {
                return this.GetInitPointBelowDeclaration();
            }
            else if (Options.NearReference == true)
            {
                if (this.IsPossibleToPutNearReference(active) == true)
                    return this.GetInitPointNearReference(active);
                else
                    return this.GetInitPointBelowDeclaration();
            }

            return SourcePoint.Empty;
        }

        /// <summary>
        /// Looks only at the first node of a Basic constructor. If its text, compared in lower
        /// case, contains new(), as in MyBase.New(), that node is returned so the assignment can
        /// follow the base call.
        /// </summary>
        private LanguageElement GetNewCallInsideConstructor(Method method)
        {
            if (method == null)
                return null;

            LanguageElement _NameString = null;
            if (method.NodeCount > 0)
                _NameString = method.Nodes[0] as LanguageElement;

            if (_NameString != null)
            {
                string _FirstString = SolriNex.Documents.ActiveTextDocument.GetText(_NameString.Range).ToLower();
                if (_FirstString.IndexOf("New()".ToLower()) != -1)
                    return _NameString;
            }

            return null;
        }

        /// <summary>
        /// Basic: the point is after the New() call when there is one, otherwise column 1 of the
        /// line below the constructor's block start. Other languages: the block start's line, one
        /// past the block's start offset, which is just after the opening brace. A brace at offset
        /// 5 gives offset 6.
        /// </summary>
        private SourcePoint GetFieldInitializationPoint(Method method)
        {
            if (SolriNex.Language.Active == "Basic")
            {
                LanguageElement _NewCall = this.GetNewCallInsideConstructor(method);
                if (_NewCall == null)
                {
                    SourcePoint _Start = method.BlockStart.Start;
                    return new SourcePoint(_Start.Line + 1, 1);
                }
                else
                    return new SourcePoint(_NewCall.Range.End);
            }
            else
            {
                return new SourcePoint(method.BlockStart.Start.Line, method.BlockRange.Start.Offset + 1);
            }
        }

        private string ConvertLocalInitialization(string initialization)
        {
            if (initialization == string.Empty)
                return string.Empty;

            if ((Options.BelowDeclaration == true) || (_InsertBelow == true))
            {
                int _Offset = (_IsMultivariable == true) ? _FirstDeclarationRange.Start.Offset : _OldDeclarationRange.Start.Offset;
                _InitializationPoint = new SourcePoint(_OldDeclarationRange.Start.Line + ((_IsMultivariable == true) ? 2 : 1), _Offset);

                string _IniLine = "\r\n" + initialization;
                // The text from column 1 up to the offset, normally indentation. With InsertLine
                // set it forms an extra line before the assignment that holds only this text.
                string _PreText = SolriNex.Documents.ActiveTextDocument.GetText(_OldDeclarationRange.Start.Line, 1,
                                                                                _OldDeclarationRange.Start.Line, _Offset);

                if (Options.InsertLine == true)
                    return "\r\n" + _PreText + _IniLine;
                else
                    return _IniLine;
            }

            return initialization + "\r\n";
        }

        /// <summary>
        /// Shapes the text for a constructor body. In Basic without a New() call the text goes at
        /// column 1 after the header, so a trailing break pushes the body down; with the call, a
        /// leading break puts it on a new line after the call. Other languages get a leading break
        /// after the opening brace.
        /// </summary>
        private string ConvertFieldInitialization(LanguageElement element, string initialization)
        {
            Method _Method = element as Method;
            string _Initialization = initialization;
            if ((_Method == null) || (initialization == string.Empty))
                return _Initialization;

            if (SolriNex.Language.Active == "Basic")
            {
                LanguageElement _NewCall = this.GetNewCallInsideConstructor(_Method);
                if (_NewCall == null)
                {
                    return _Initialization + "\r\n";
                }
                else
                    return "\r\n" + _Initialization;
            }
            else
            {
                _Initialization = "\r\n" + initialization;
                // A body on one line, such as { }, also needs a trailing break so the closing
                // brace moves to its own line.
                if (_Method.BlockRange.Start.Line == _Method.BlockRange.End.Line)
                    _Initialization += "\r\n";
            }

            return _Initialization;
        }

        /// <summary>
        /// Used when the target statement is the only child of its block, such as the lone
        /// statement of a brace-less if. The language reports the block start and end tags. The
        /// start tag and the assignment go at the initialization point, and the end tag goes after
        /// the original statement, so both statements end up inside one block. Then the enclosing
        /// method or accessor is reformatted.
        /// </summary>
        private void InsertInitializationWithCurlyBraces(TextDocument document,
                                                         DelimiterCapableBlock delimiterBlock,
                                                         string initialization,
                                                         DevExpress.SolriNex.StructuralParser.SourcePoint initializationPoint)
        {
            if ((document == null) || (delimiterBlock == null) ||
                (initialization == string.Empty) ||
                (initializationPoint == SourcePoint.Empty))
                return;

            LanguageElement _Oper = delimiterBlock.Nodes[0] as LanguageElement;
            if (_Oper == null)
                return;

            BlockInformationArgs _BlockInfo = SolriNex.Language.GetBlockNecessityInformation((ParentingStatement)delimiterBlock);
            if (_BlockInfo == null)
                return;

            SourcePoint _CloseStart = _Oper.Range.Start;
            SourcePoint _CloseEnd = _Oper.Range.End;

            // Binding the end point to the document makes it follow the text inserted before it.
            // Without the binding, the end tag would land at the old, now shifted position.
            _CloseEnd.BindToCode(document);

            string _StartBlockTag = _BlockInfo.BlockStartTag;
            string _EndBlockTag = _BlockInfo.BlockEndTag;

            // When the language reports no start tag, no line breaks are added around the tags.
            string _TextIni = _StartBlockTag + ((_StartBlockTag == string.Empty) ? string.Empty : "\r\n") + initialization;
            document.InsertText(initializationPoint, _TextIni);

            string _TextEnd = ((_StartBlockTag == string.Empty) ? string.Empty : "\r\n") + _EndBlockTag;
            document.InsertText(_CloseEnd, _TextEnd);

            _CloseEnd.RemoveBinding();

            document.Format(delimiterBlock.GetParentMethodOrAccessor().Range);
        }

        /// <summary>
        /// Near-reference placement stores a clone of the point for the caret and may need braces
        /// around the target. Every other placement inserts the text as given and formats only the
        /// inserted range.
        /// </summary>
        private void InsertInitialization(SourcePoint initializationPoint,
                                          string initialization)
        {
            if ((initializationPoint == SourcePoint.Empty) ||
                (initialization == string.Empty))
                return;

            TextDocument _Document = SolriNex.Documents.ActiveTextDocument;
            if (_Document == null)
                return;

            if ((Options.NearReference == true) && (_InsertBelow == false) && (_TargetElement != null))
            {
                _InitializationPoint = initializationPoint.Clone();

                DelimiterCapableBlock _DelimiterBlock = _TargetElement.Parent as DelimiterCapableBlock;
                if (_DelimiterBlock != null)
                {
                    // A single statement in a delimiter-capable block may lack braces, so adding a
                    // second statement there goes through the brace-aware path.
                    if (_DelimiterBlock.NodeCount == 1)
                    {
                        this.InsertInitializationWithCurlyBraces(_Document, _DelimiterBlock, initialization, initializationPoint);
                        return;
                    }
                }
            }

            SourceRange _NewRange = _Document.InsertText(initializationPoint, initialization);
            _Document.Format(_NewRange);

        }

        private void InsertLocalInitialization(LanguageElement active,
                                               SourcePoint initPoint,
                                               string initialization)
        {
            if ((active == null) || (initialization == string.Empty))
                return;

            // The point was computed before the declaration was rewritten, and the declaration
            // inserters have already adjusted it through their ref parameter.
            string _Initialization = this.ConvertLocalInitialization(initialization);
            this.InsertInitialization(initPoint, _Initialization);
        }

        /// <summary>
        /// Field assignments go into every constructor of the enclosing type that matches the
        /// field's static-ness and does not chain to this(...). This is the same rule
        /// CheckForConstructors counts by. The type is the current code element when it is a type,
        /// otherwise the type that encloses it.
        /// </summary>
        private void InsertFieldInitialization(LanguageElement active,
                                               string initialization)
        {

            LanguageElement _Source = SolriNex.Source.CodeActive;
            if (_Source == null)
                return;

            LanguageElement _TypeElement = null;
            if (_Source is ITypeElement)
                _TypeElement = _Source;
            else
                _TypeElement = _Source.GetParentClassInterfaceStructOrModule();

            if ((active == null) || (_TypeElement == null) || (initialization == string.Empty))
                return;

            bool _IsVariableStatic = ((InitializedVariable)active).IsStatic;
            for (int i = _TypeElement.NodeCount - 1; i >= 0; i--)
            {
                Method _Method = _TypeElement.Nodes[i] as Method;
                if (_Method != null)
                {
                    bool _IsMethodStatic = _Method.IsStatic;
                    if ((_Method.IsConstructor == true) && (this.HasConstructorInitializer(_Method) == false))
                    {
                        if (((_IsVariableStatic == true) && (_IsMethodStatic == true)) ||
                            ((_IsVariableStatic == false) && (_IsMethodStatic == false)))
                        {
                            SourcePoint _InitFieldPoint = GetFieldInitializationPoint(_Method);

                            string fieldInit = ConvertFieldInitialization(_Method, initialization);

                            // Each iteration inserts text into the document. Constructors are
                            // visited from last to first, so the parser's element ranges of the
                            // constructors still to be visited stay valid.
                            this.InsertInitialization(_InitFieldPoint, fieldInit);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Builds the declaration without its initializer by generating a new Variable with the
        /// same name and type. The type reference is cloned, or built from the type string when
        /// none was parsed. In Basic an object creation supplies its own type instead. Access
        /// specifiers are copied. Fields also keep their visibility, while locals are parented to
        /// their method or accessor before the text is generated. Returns null on empty input.
        /// </summary>
        private string CreateNewDeclaration(LanguageElement active, string name)
        {
            if ((active == null) || (name == string.Empty))
                return null;

            InitializedVariable _InitializedVariable = (InitializedVariable)active;
            Variable _NewVariable;
            TypeReferenceExpression _TypeRef;

            if (active is ImplicitVariable)
                _NewVariable = new ImplicitVariable(name);
            else
            {
                _NewVariable = new Variable(name);
                _TypeRef = null;

                if (_InitializedVariable.MemberTypeReference == null)
                    _TypeRef = this.GetDeclarationType(_InitializedVariable);
                else
                    _TypeRef = (TypeReferenceExpression)_InitializedVariable.MemberTypeReference.Clone();

                Expression _InitExp = ((InitializedValue)_InitializedVariable).Expression;
                if (_InitExp is ObjectCreationExpression)
                {
                    ObjectCreationExpression _CreationExp = (ObjectCreationExpression)_InitExp;

                    if (SolriNex.Language.IsBasic)
                        _TypeRef = _CreationExp.ObjectType;
                }

                _NewVariable.MemberTypeReference = _TypeRef;

            }

            _NewVariable.AccessSpecifiers = _InitializedVariable.AccessSpecifiers;

            if (_InitializedVariable.IsField)
                _NewVariable.Visibility = _InitializedVariable.Visibility;
            else
                _NewVariable.SetParent(_InitializedVariable.GetParentMethodOrPropertyAccessor());

            string _NewDeclaration = SolriNex.Language.GenerateElement(_NewVariable);

            return SolriNex.StrUtil.RemoveLastLineTerminator(_NewDeclaration);
        }

        /// <summary>
        /// A declaration in a using header cannot carry a statement terminator, so a trailing
        /// terminator is cut: Substring drops exactly one character, and Foo f; becomes Foo f.
        /// </summary>
        private string ConvertDeclaration(LanguageElement active, string declaration)
        {
            if ((active == null) || (declaration == string.Empty))
                return declaration;

            if ((active.Parent is UsingStatement) && declaration.EndsWith(SolriNex.Language.StatementTerminator))
                declaration = declaration.Substring(0, declaration.Length - 1);

            return declaration;
        }

        /// <summary>
        /// Returns the text on the range's first line from column 1 up to the range start, normally
        /// its indentation.
        /// </summary>
        private string GetPreElementString(SourceRange range)
        {
            if (range == SourceRange.Empty)
                return string.Empty;

            TextDocument _Document = SolriNex.Documents.ActiveTextDocument;
            if (_Document == null)
                return string.Empty;

            string _PreText = _Document.GetText(range.Start.Line, 1, range.Start.Line, range.Start.Offset);

            return _PreText;
        }

        /// <summary>
        /// Handles a variable declared in a list. For int i = 0, j = 1; with i active, a clone of
        /// the last variable's end point is bound so it follows the edits. Then i is removed from
        /// the list, leaving int j = 1;, and a line break plus int i; is inserted at the bound
        /// point and formatted.
        /// </summary>
        private SourceRange InsertSplittedDeclarationAfterMultivarDeclaration(TextDocument document, LanguageElement active, ref SourcePoint initializationPoint, string declaration)
        {
            if ((document == null) || (active == null) || (declaration == null) || (declaration.Length == 0))
                return SourceRange.Empty;

            // Declaration with more variables:
            SourcePoint _End = ((Variable)active).LastVariable.Range.End;
            SourcePoint _InsertIni = _End.Clone(); // Do not cut off subsequent code

            // Insert and format splitted new int u;
            declaration = "\r\n" + declaration;
            _InsertIni.BindToCode(document);

            // Cut off " i = 0" for int i = 0, j = 1;
            DevExpress.Refactor.Core.ElementDeletion.RemoveVariableFromMultipleDeclaration(active);

            // Insert new declaration after the declaration list
            DevExpress.SolriNex.StructuralParser.SourceRange _DeclarationRange = document.InsertText(_InsertIni, declaration);

            // Format declaration
            SourceRange _FDeclarationRange = document.Format(_DeclarationRange);

            // Below placement moves the point to the end of the new declaration. Otherwise the
            // point moves one line down, because one line was added above the target.
            if (_InsertBelow == true)
            {
                initializationPoint = _FDeclarationRange.End.Clone();
            }
            else
                initializationPoint = new SourcePoint(initializationPoint.Line + 1, initializationPoint.Offset);

            if (_InsertIni.IsBoundToCode == true)
                _InsertIni.RemoveBinding();

            return _FDeclarationRange;
        }

        /// <summary>
        /// Replaces the whole declaration text with the bare declaration, so int i = 0; becomes int
        /// i;, and then formats it.
        /// </summary>
        private SourceRange InsertSplittedDeclarationAfterSimpleDeclaration(TextDocument document, LanguageElement active, string declaration, ref SourcePoint initializationPoint)
        {
            if ((document == null) || (active == null) || (declaration == null) || (declaration.Length == 0))
                return SourceRange.Empty;

            // Insert Simple
            SourceRange _CurrentRange = active.Range;
            SourceRange _NewRange = document.SetText(_CurrentRange, declaration);
            SourceRange _FormattedRange = document.Format(_NewRange);

            // If formatting reports an empty range, the inserted range is used, so callers still
            // get the new text's position.
            if (_FormattedRange.IsEmpty == true)
                _FormattedRange = _NewRange;

            if (_InsertBelow == true)
                initializationPoint = _FormattedRange.End.Clone();

            return _FormattedRange;
        }

        private SourceRange InsertSplittedDeclaration(LanguageElement active,
                                                      string declaration,
                                                      ref SourcePoint initializationPoint)
        {
            if ((active == null) || (declaration == string.Empty))
                return SourceRange.Empty;

            string _Declaration = this.ConvertDeclaration(active, declaration);

            TextDocument _Document = SolriNex.Documents.ActiveTextDocument;
            if (_Document == null)
                return SourceRange.Empty;

            // Different for multivariable declarations
            SourceRange _FormattedRange = SourceRange.Empty;
            // A list member needs the list rewritten and a new line added. A lone declaration is
            // replaced in place.
            if (((Variable)active).IsInDeclarationList)
            {
                _FormattedRange = this.InsertSplittedDeclarationAfterMultivarDeclaration(_Document, active, ref initializationPoint, _Declaration);
            }
            else
                _FormattedRange = this.InsertSplittedDeclarationAfterSimpleDeclaration(_Document, active, declaration, ref initializationPoint);

            return _FormattedRange;
        }

        /// <summary>
        /// For a list member, returns the last variable's range, so below placement comes after the
        /// whole list rather than in its middle.
        /// </summary>
        private SourceRange GetActiveRange(LanguageElement active)
        {
            if (active == null)
                return SourceRange.Empty;

            if (((Variable)active).IsInDeclarationList)
            {
                LanguageElement _LastVar = DevExpress.Refactor.Core.DeclarationsHelper.GetLastVariableFromList(active);
                if (_LastVar != null)
                    return _LastVar.Range;
            }

            return active.Range;
        }

        /// <summary>
        /// Resets per-run state before each apply. Clearing _Options forces the options to be
        /// reread on their next use.
        /// </summary>
        private void InitializeFields()
        {
            _Options = null;
            _InsertBelow = false;
            _TargetElement = null;
            _OldDeclarationRange = SourceRange.Empty;
        }

        /// <summary>
        /// The order is fixed. The initialization point is computed from the untouched code, the
        /// declaration is then rewritten (which may shift that point, passed by ref), and only then
        /// is the assignment inserted.
        /// </summary>
        private void DoSplitDeclaration(LanguageElement active,
                                        string declaration,
                                        string initialization)
        {
            if ((active == null) || (declaration == string.Empty) || (initialization == string.Empty))
                return;

            // Being inside a method, property or event marks a local. Anything else is handled as
            // a field and assigned in constructors.
            bool _BelowDeclaration = active.InsideMethod || active.InsideProperty || active.InsideEvent;

            // This local is separate from the field of the same name, which ShowActionHint reads.
            SourcePoint _InitializationPoint = this.GetLocalInitializationPoint(active);

            SourceRange _FormattedRange = this.InsertSplittedDeclaration(active, declaration, ref _InitializationPoint);

            if (_BelowDeclaration == true)
                this.InsertLocalInitialization(active, _InitializationPoint, initialization);
            else
                this.InsertFieldInitialization(active, initialization);
        }

        /// <summary>
        /// Returns the element itself when it is an initialized variable, otherwise the nearest
        /// enclosing one, or null when there is none.
        /// </summary>
        InitializedVariable GetActiveVariable(LanguageElement element)
        {
            if (element == null)
                return null;

            if (element is InitializedVariable)
                return (InitializedVariable)element;
            else
                return element.GetParent(LanguageElementType.InitializedVariable) as InitializedVariable;

        }

        /// <summary>
        /// Records the original ranges and the multivariable flag in fields before any edit,
        /// because later steps need the positions of the untouched code. It then builds the
        /// declaration and assignment text from the name and the original expression text.
        /// </summary>
        private void SplitDeclaration(RefactoringContext context)

        {
            InitializedVariable _Active = GetActiveVariable(context.CodeActive);
            if (_Active == null)
                return;

            TextDocument _Document = SolriNex.Documents.ActiveTextDocument;
            if (_Document == null)
                return;

            _OldDeclarationRange = GetActiveRange(_Active);
            LanguageElement _FirstVariableInDeclList = DevExpress.Refactor.Core.DeclarationsHelper.GetFirstVariableFromList(_Active);
            if (_FirstVariableInDeclList != null)
            {
                _FirstDeclarationRange = _FirstVariableInDeclList.Range;
            }

            _IsMultivariable = _Active.IsInDeclarationList;

            string _Name = _Active.Name;
            string _Expression = this.GetDeclarationExpr(_Active);

            string _Declaration = this.CreateNewDeclaration(_Active, _Name);

            string _Initialization = this.CreateNewInitialization(_Active, _Name, _Expression);

            this.DoSplitDeclaration(_Active, _Declaration, _Initialization);
        }

        /// <summary>
        /// Moves the caret to the stored initialization point and does nothing when no point was
        /// stored.
        /// </summary>
        private void ShowActionHint()
        {
            if (_InitializationPoint == SourcePoint.Empty)
                return;

            SolriNex.Caret.MoveTo(_InitializationPoint);
        }

        /// <summary>
        /// All edits go into one parent undo unit, so a single undo reverts the whole split.
        /// </summary>
        private void ApplyRefactoring(RefactoringContext context)
        {
            if (context == null)
                return;

            this.InitializeFields();

            ParentUndoUnit pu = SolriNex.UndoStack.OpenParentUnit(DevExpress.Refactor.Core.UI.SplitInitializationFromDeclaration.Name, true);
            try
            {
                try
                {
                    this.SplitDeclaration(context);
                    this.ShowActionHint();
                }
                catch (Exception error)
                {
                    // The exception is logged and not rethrown. The finally block still commits
                    // the undo unit, so any partial edits remain one undoable step.
                    Log.SendException(string.Format("{0} has failed", rpSplitInitialization.DisplayName), error);
                }
            }
            finally
            {
                if (pu != null)
                    SolriNex.UndoStack.CommitParentUnit(pu);
            }
        }

        #region Options
        private void LoadOptions()
        {
            _Options = OptSplitInitializationFromDeclaration.LoadOptions();
        }

        /// <summary>
        /// Loads the options on first use, including the first use after InitializeFields has
        /// cleared them.
        /// </summary>
        private SplitInitializationFromDeclarationOptions Options
        {
            get
            {
                if (_Options == null)
                    LoadOptions();

                return _Options;
            }
        }

        #endregion

        #region Provider Routines

        private void rpSplitInitializationFromDeclaration_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
        {
            {
                // Wraps the event arguments in a context and reports the outcome of the guard
                // chain as the availability.
                DevExpress.Refactor.Core.RefactoringContext _RefactoringContext = new DevExpress.Refactor.Core.RefactoringContext(ea);

                ea.Availability = CheckAvailability(_RefactoringContext);
            }
        }


        private void rpSplitInitializationFromDeclaration_Execute(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea)
        {
            ApplyRefactoring(new DevExpress.Refactor.Core.RefactoringContext(ea));
        }

        private void SplitInitializationFromDeclaration_OptionsChanged(DevExpress.SolriNex.Core.OptionsChangedEventArgs ea)
        {
            // Reloads only when this refactoring's options page is among the changed pages.
            if (ea.OptionsPages.Contains(typeof(OptSplitInitializationFromDeclaration)))
                LoadOptions();
        }

        /// <summary>
        /// The preview marks what moves and what is copied. The initializer, including its
        /// assignment part, is highlighted as moved code and the name as copied code, and an arrow
        /// sits at the end of the active element. Nothing is drawn for a variable without an
        /// initializer.
        /// </summary>
        private void rpSplitInitializationFromDeclaration_ShowPreview(object sender, DevExpress.Refactor.Core.PrepareRefactoringPreviewEventArgs ea)
        {
            InitializedVariable _InitializedVariable = GetActiveVariable(ea.CodeActive);
            if (_InitializedVariable == null)
                return;

            if (_InitializedVariable.Expression == null)
                return;

            _ExpressionPainter = new BrushStrokeHighlighter();
            _NamePainter = new BrushStrokeHighlighter();

            _ExpressionPainter.TextView = ea.TextView;
            _ExpressionPainter.FillColor = DevExpress.Refactor.Core.RefactorColors.MoveCode;

            SourceRange _ExpressionRange = _InitializedVariable.Expression.Range;
            // The later of the type end and the name end marks where the assignment part begins.
            // In int x = 5 the name ends later, and in Basic Dim x As Integer = 5 the type does.
            // Starting the highlight there also covers the = sign.
            SourcePoint _TypePos = (_InitializedVariable.TypeRange.End > _InitializedVariable.NameRange.End) ? _InitializedVariable.TypeRange.End : _InitializedVariable.NameRange.End;

            // The start only moves back toward the name or type, never forward, and an empty
            // position is ignored.
            if ((_TypePos < _ExpressionRange.Start) && (_TypePos != SourcePoint.Empty))
                _ExpressionRange.Start = _TypePos;

            _ExpressionPainter.Range = _ExpressionRange;
            _ExpressionPainter.Show();

            _NamePainter.TextView = ea.TextView;
            _NamePainter.FillColor = DevExpress.Refactor.Core.RefactorColors.CopyCode;
            _NamePainter.Range = _InitializedVariable.NameRange;
            _NamePainter.Show();

            _Arrow180 = new Arrow180();
            _Arrow180.FillColor = DevExpress.Refactor.Core.RefactorColors.ArrowFill;
            _Arrow180.OutlineColor = DevExpress.Refactor.Core.RefactorColors.ArrowOutline;

            _Arrow180.Point = ea.CodeActive.Range.End;
            // Half a space width shifts the arrow slightly right of the element's end.
            _Arrow180.HorizontalOffset = ea.TextView.SpaceWidth / 2;
            _Arrow180.TextView = ea.TextView;
            _Arrow180.Show();
        }

        /// <summary>
        /// Each adornment is hidden and then cleared, so a second call finds nulls and does
        /// nothing.
        /// </summary>
        private void rpSplitInitializationFromDeclaration_HidePreview(object sender, DevExpress.Refactor.Core.HideRefactoringPreviewEventArgs ea)
        {
            if (_ExpressionPainter != null)
            {
                _ExpressionPainter.Hide();
                _ExpressionPainter = null;
            }

            if (_NamePainter != null)
            {
                _NamePainter.Hide();
                _NamePainter = null;

            }
            if (_Arrow180 != null)
            {
                _Arrow180.Hide();
                _Arrow180 = null;
            }
        }
        #endregion
    }
}
