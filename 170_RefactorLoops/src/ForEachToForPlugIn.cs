/*
 * Rewrites a foreach loop over an indexable collection as an index-based for loop. A
 * RefactoringProvider raises four events that drive everything else. CheckAvailability requires
 * the caret to sit before the loop variable in the header and the collection's type to be an array
 * or to have a Count or Length property. PreparePreview and HidePreview show the first line of the
 * generated loop and strike through the old header. Apply generates the loop, deletes the foreach
 * text, inserts the new code at its start and drops an iterator declaration that nothing else
 * uses. The generic and array flags decide whether element accesses get a cast, and the cached
 * document and element builder persist until InitializeFields clears them at the next availability
 * check.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using System.Collections;
using DevExpress.ZenmeRix.Utils;
using DevExpress.ZenmeRix.Controls;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.Diagnostics;
using t = DevExpress.ZenmeRix.Constants.TextCommands;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;

namespace Refactor_Loops
{
    public partial class ForEachToForPlugIn : StandardPlugIn
    {
        private const string STR_IEnumerable = "System.Collections.IEnumerable";
        /// <summary>
        /// Fallback iterator name, used when no enclosing method or accessor can be found to check
        /// for name clashes.
        /// </summary>
        private const string STR_DefaultIteratorVarName = "iVar";
        /// <summary>
        /// Candidate iterator names, tried in order; GetNextIteratorVarNameByIndex appends a number
        /// to the first one once these run out.
        /// </summary>
        private string[] STR_IteratorVarNames = new string[] { "i", "j", "k", "l", "m" };
        private const string STR_Count = "Count";
        private const string STR_Length = "Length";

        /// <summary>
        /// The refactoring provider created in InitializeComponent; its availability, preview, hide
        /// and apply events are wired to the handlers at the end of the class.
        /// </summary>
        RefactoringProvider rpForEach;
        private System.ComponentModel.IContainer components;
        private TextDocument _TextDocument;
        private DevExpress.SolriNex.StructuralParser.ElementBuilder _ElementBuilder;
        /// <summary>
        /// A detached clone of the loop being previewed, read by the preview window and the
        /// strike-through painter; it is null whenever no preview is showing.
        /// </summary>
        private ForEach _ActiveForEach;
        /// <summary>
        /// True while EventNexus_EditorPaintForeground is subscribed, so repeated PreparePreview
        /// calls don't add the handler twice and HidePreview only removes it when it was added.
        /// </summary>
        private bool _HandlingEditorForegroundPaint;
        private ArrayList _CodePreviews;
        /// <summary>
        /// Set by GetLengthExpression when the collection is an array; together with _IsGeneric it
        /// suppresses the cast on element access.
        /// </summary>
        private bool _IsArrayType;
        /// <summary>
        /// Set while checking availability from the resolved collection type, and read when the
        /// element access expression is built.
        /// </summary>
        private bool _IsGeneric;

        public ForEachToForPlugIn()
        {
            // Must run first, because LoadUserInterfaceText writes to rpForEach, which
            // InitializeComponent creates.
            InitializeComponent();
            LoadUserInterfaceText();
        }

        public void LoadUserInterfaceText()
        {
            // Replaces the designer's hint, description and display name with the text from the UI
            // resources.
            this.rpForEach.ActionHintText = DevExpress.Refactor.Core.UI.ForEachToFor.Name;
            this.rpForEach.Description = DevExpress.Refactor.Core.UI.ForEachToFor.Description;
            this.rpForEach.DisplayName = DevExpress.Refactor.Core.UI.ForEachToFor.Name;
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpForEach = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpForEach)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.rpForEach.ActionHintText = "$ForEach to For";
            this.rpForEach.AutoActivate = true;
            this.rpForEach.AutoUndo = true;
            this.rpForEach.Description = "$Converts ForEach loop to standard For loop.\r\nCaution -- In rare cases this refactoring may change a program's external behavior if the IEnumerator implementation includes important side effects, or if any of the IEnumerator members behave in a non-standard manner.";
            this.rpForEach.ProviderName = "ForEach to For";
            this.rpForEach.Register = true;
            this.rpForEach.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpForEach_CheckAvailability);
            this.rpForEach.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpForEach_PreparePreview);
            this.rpForEach.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpForEach_HidePreview);
            this.rpForEach.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpForEach_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpForEach)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        #region Check Availability Routines
        private bool PropertyExist(IElement expressionType, string nameProperty)
        {
            // Only type elements are searched, and the member must be a property; a method with
            // the same name does not count.
            if (expressionType == null) return false;

            ITypeElement iTypeElement = expressionType as ITypeElement;
            if (iTypeElement == null) return false;

            IPropertyElement iPropertyElement = iTypeElement.FindMember(nameProperty) as IPropertyElement;
            return (iPropertyElement != null);
        }

        private bool IsValidSelection(TextViewSelection selection, SourcePoint caretPos, ForEach forEach)
        {
            // Availability needs a caret, a loop and a loop variable node to measure against.
            if (selection == null || caretPos == SourcePoint.Empty ||
                 forEach == null || forEach.FirstDetail == null)
                return false;

            // Any active text selection disables the refactoring; only a bare caret qualifies.
            if (selection.Exists) return false;

            // The caret must lie between the start of the loop and the start of its variable,
            // excluding that start point itself. In "foreach (var x in items)" this means anywhere
            // from the f of foreach up to just before the variable.
            SourcePoint pt = forEach.FirstDetail.Range.Start;
            SourceRange range = new SourceRange(forEach.Range.Start, pt);
            return range.Contains(caretPos) && (caretPos != pt);
        }

        private bool IsValidForEachExpressionType(Expression expression)
        {
            if (expression == null) return false;

            // The resolved type is examined in stages: interfaces are rejected, a set of
            // non-indexable framework types is rejected, type references are followed, arrays are
            // accepted, and everything else must have Count or Length.
            SourceTreeResolver sourceTreeResolver = new SourceTreeResolver(new SourceTreeResolverOptions());

            IElement expressionType = expression.Resolve(sourceTreeResolver);
            if (expressionType == null) return false;

            // If expressionType IsType IInterfaceElement
            if (expressionType as IInterfaceElement != null) return false;

            {
                IGenericElement iGenericType = expressionType as IGenericElement;
                // Recorded here as a side effect; GetVariableInitializationExpression later uses
                // it to omit the cast, since a generic collection's indexer already has the
                // element type.
                if (iGenericType != null) _IsGeneric = iGenericType.IsGeneric;
            }
            // Get iTypeElement
            {
                ITypeReferenceExpression iPointer;

                ITypeElement iTypeElement = expressionType as ITypeElement;
                if (iTypeElement != null)
                {
                    string fullName = iTypeElement.FullName;
                    // Plain IEnumerable, generic IEnumerable, dictionaries, sets, linked lists, queues
                    // and stacks are rejected: they are enumerable but cannot be indexed by an integer
                    // position.
                    if (fullName == STR_IEnumerable) return false;
                    if (fullName == "System.Collections.Generic.IEnumerable`1") return false;
                    if (fullName == "System.Collections.Generic.Dictionary`2") return false;
                    if (fullName == "System.Collections.Generic.HashSet`1") return false;
                    if (fullName == "System.Collections.Generic.SortedDictionary`2") return false;
                    if (fullName == "System.Collections.Generic.LinkedList`1") return false;
                    if (fullName == "System.Collections.Generic.SortedSet`1") return false;
                    if (fullName == "System.Collections.Generic.Queue`1") return false;
                    if (fullName == "System.Collections.Generic.Stack`1") return false;
                    if (fullName == "System.Collections.Queue") return false;
                    if (fullName == "System.Collections.Stack") return false;
                }
                // Resolve Type references
                ITypeReferenceExpression iTypeReference = expressionType as ITypeReferenceExpression;
                // Follows the chain of plain type references through BaseType, keeping the last
                // non-null one, so the checks below see the innermost referenced type.
                while ((iTypeReference != null) &&
                     (iTypeReference.TypeReferenceType == TypeReferenceType.TypeReference))
                {
                    iTypeReference = iTypeReference.BaseType;
                    if (iTypeReference != null)
                        expressionType = iTypeReference;
                }
                // Resolve Type reference expressions
                iPointer = expressionType as ITypeReferenceExpression;
                if (iPointer != null)
                {
                    // Arrays are accepted at once whatever their element type; any other type
                    // reference is resolved to its declaration so its properties can be searched.
                    if (iPointer.IsArrayType || iPointer.FullSignature == "array`1")
                        return true;
                    else
                        expressionType = iPointer.Resolve(ParserServices.SourceTreeResolver);
                }
            }

            // Count and Length are the only properties that can supply the loop bound, so a type
            // with neither is rejected.
            if (PropertyExist(expressionType, STR_Count) ||
                 PropertyExist(expressionType, STR_Length))
                return true;

            return false;
        }

        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            // Each failed check yields None; the type resolution runs only after the element and
            // caret checks have passed.
            if (ea == null) return RefactoringAvailability.None;

            ForEach activeForEach = ea.Element as ForEach;
            if (activeForEach == null) return RefactoringAvailability.None;
            // Check Selection
            if (!IsValidSelection(ea.TextView.Selection, ea.Caret, activeForEach)) return RefactoringAvailability.None;
            // Check IEnumerable type
            if (!IsValidForEachExpressionType(activeForEach.Expression)) return RefactoringAvailability.None;

            return RefactoringAvailability.Enabled;
        }
        #endregion Check Availability Routines

        #region Apply Refactoring Routines
        private void InitializeFields()
        {
            // Clearing the cached document and builder makes the next access fetch the current
            // ones, and the flags start false so nothing from an earlier loop leaks into this one.
            this._TextDocument = null;
            this._ElementBuilder = null;
            this._IsArrayType = false;
            this._IsGeneric = false;
        }

        private string GetDocumentText(SourceRange textRange)
        {
            return TextDocument.GetText(textRange);
        }

        private void RemoveDocumentText(SourceRange textRange)
        {
            TextDocument.DeleteText(textRange);
        }

        private string GetLengthExpression(Expression expression)
        {
            // Returns the property name used as the loop bound, or an empty string if none is
            // found. Arrays give Length and set _IsArrayType; for other types Count wins over
            // Length, so a type with both gets Count.
            if (expression == null) return string.Empty;

            IElement lengthExpression = expression.Resolve(ParserServices.SourceTreeResolver);
            if (lengthExpression == null) return string.Empty;

            {
                ITypeReferenceExpression iPointer = lengthExpression as ITypeReferenceExpression;
                if (iPointer != null)
                {
                    if (iPointer.IsArrayType || iPointer.FullSignature == "array`1")
                    {
                        _IsArrayType = true;
                        return STR_Length;
                    }
                    // Same reference-following as in IsValidForEachExpressionType, so both methods
                    // reach the same underlying type.
                    while (iPointer != null &&
                         iPointer.TypeReferenceType == TypeReferenceType.TypeReference)
                    {
                        iPointer = iPointer.BaseType;
                        if (iPointer != null)
                            lengthExpression = iPointer;
                    }
                }

                if (lengthExpression is ITypeReferenceExpression)
                    lengthExpression = ((ITypeReferenceExpression)lengthExpression).Resolve(ParserServices.SourceTreeResolver);
            }

            if (PropertyExist(lengthExpression, STR_Count)) return STR_Count;
            if (PropertyExist(lengthExpression, STR_Length)) return STR_Length;

            return string.Empty;
        }

        /// <summary>
        /// Indexes 0 to 4 map directly to i, j, k, l and m. From index 5 on, the name is the first
        /// candidate plus a counter: index 5 gives 5 - 5 + 1 = 1, so "i1"; index 6 gives "i2".
        /// </summary>
        private string GetNextIteratorVarNameByIndex(int index)
        {
            int currentMaxIndex = STR_IteratorVarNames.Length;
            if (index < currentMaxIndex)
                return STR_IteratorVarNames[index];
            else
                return string.Format("{0}{1}", STR_IteratorVarNames[0], (index - currentMaxIndex + 1));
        }

        private string GetNextIteratorVarNameInScope(AccessSpecifiedElement scope)
        {
            if (scope == null) return STR_DefaultIteratorVarName;

            // Each time the candidate matches a variable in scope, the index advances and the
            // whole variable list is scanned again. If i and j are already declared, the result is
            // k.
            int iNameIndex = 0;
            string iName;
            bool notExists;
            do
            {
                notExists = true;
                iName = GetNextIteratorVarNameByIndex(iNameIndex);

                foreach (Variable variable in scope.AllVariables)
                    if (variable.Name == iName)
                    {
                        notExists = false;
                        iNameIndex++;
                        break;
                    }
            } while (!notExists);

            return iName;
        }

        private string GetForLoopIteratorVarName(ForEach activeForEach)
        {
            if (activeForEach == null) return STR_DefaultIteratorVarName;

            // Names are checked against every variable of the enclosing method or accessor, not
            // just those visible at the loop.
            AccessSpecifiedElement asElement = activeForEach.GetParentMethodOrAccessor() as
                 AccessSpecifiedElement;
            if (asElement == null) return STR_DefaultIteratorVarName;

            return GetNextIteratorVarNameInScope(asElement);
        }

        private string GetExpressionName(Expression expression)
        {
            if (expression == null) return string.Empty;
            // The collection is referred to by its exact source text, so an expression such as
            // GetItems() is repeated both in the bound and in each element access.
            return GetDocumentText(expression.Range);
        }

        private SourceRange GetForEachCodeRange(ForEach activeForEach)
        {
            SourceRange codeRange = SourceRange.Empty;
            if (activeForEach == null) return codeRange;
            return activeForEach.BlockCodeRange;
        }

        /// <summary>
        /// The trimmed body text is only checked for null by the generation methods; the body
        /// itself is rebuilt from the loop's nodes.
        /// </summary>
        private string GetForEachCode(ForEach activeForEach)
        {
            if (activeForEach == null) return string.Empty;

            SourceRange codeRange = GetForEachCodeRange(activeForEach);
            if (codeRange.IsEmpty || codeRange.Start.IsEmpty || codeRange.End.IsEmpty)
                return string.Empty;

            string forCode = GetDocumentText(codeRange);
            // A null character array makes TrimStart and TrimEnd remove white space.
            forCode = forCode.TrimStart(null);
            forCode = forCode.TrimEnd(null);
            return forCode;
        }

        private LanguageElement GetInitializerNode(ForEach activeForEach)
        {
            if (activeForEach == null) return null;

            // Comments can occur among the loop's detail nodes, so the first non-comment detail is
            // taken as the loop variable; if every detail is a comment, the result is null.
            LanguageElement initializer = activeForEach.FirstDetail;
            if (!(initializer is Comment))
                return initializer;

            if (activeForEach.DetailNodeCount > 1)
            {
                for (int i = 1; i < activeForEach.DetailNodeCount; i++)
                {
                    initializer = (LanguageElement)activeForEach.DetailNodes[i];
                    if (!(initializer is Comment))
                        return initializer;
                }
            }

            return null;
        }

        private Variable GetForEachVariable(ForEach activeForEach)
        {
            if (activeForEach == null) return null;
            LanguageElement initializer = GetInitializerNode(activeForEach);

            // The loop either declares its variable in the header or reuses one declared earlier;
            // the second case is resolved to that earlier local declaration.
            if (initializer is Variable)
                return (Variable)(initializer);

            if (initializer is ElementReferenceExpression)
                return (SolriNex.Refactoring.FindLocalDeclaration(initializer) as Variable);

            return null;
        }

        private Expression GetForLoopEndCondition(string initializer, string expressionName, string lengthExpression)
        {
            if (initializer == null || expressionName == null || lengthExpression == null)
                return null;

            // Builds the bound as collection text, the language's member access operator and the
            // property name, for example "items.Count", and then the comparison "i < items.Count".
            Expression endExpression = ElementBuilder.BuildElementReference(expressionName +
                 SolriNex.Language.PointerAccessOperator + lengthExpression);
            Expression conditionExpression = ElementBuilder.BuildRelationalOperation(initializer,
                 RelationalOperator.LessThan, endExpression);

            // In Basic the For statement takes an upper bound, not a condition. Instead of "i <
            // x.Count", the returned expression is the Count or Length expression with "- 1"
            // appended, which is then used as the ToExpression.
            if (SolriNex.Language.IsBasic)
            {// Need to adjust our expression to do direct comparison
                return new BinaryOperatorExpression(endExpression, BinaryOperatorType.Subtract,
                     new SnippetExpression("1"));
            }

            return conditionExpression;
        }

        private IndexerExpression GetIndexerExpression(string expressionName, string initializer)
        {
            // Produces collection[iterator], for example items[i], from plain source snippets
            // rather than resolved elements.
            IndexerExpression indexer = new IndexerExpression(new SnippetExpression(expressionName));
            ExpressionCollection arguments = new ExpressionCollection();
            arguments.Add(new SnippetExpression(initializer));
            indexer.Arguments = arguments;
            return indexer;
        }

        private bool HasIteratorReferenceOutsideForEach(ForEach activeForEach, LanguageElement declaration)
        {
            if (activeForEach == null) return false;

            LanguageElement parentElement = activeForEach.GetParentMethodOrPropertyAccessor();
            if (parentElement == null) return false;

            // References are searched throughout the enclosing method or accessor; any one whose
            // range falls outside the loop's range means the variable is used elsewhere.
            IElementCollection references = declaration.FindAllReferences(parentElement);
            if (references == null || references.Count == 0) return false;

            SourceRange range = activeForEach.Range;
            foreach (IElement reference in references)
                if (reference != null)
                {
                    LanguageElement refElement = reference.ToLanguageElement();
                    if (refElement != null && !range.Contains(refElement.Range))
                        return true;
                }

            return false;
        }

        private SourceRange GetIteratorVarRange(ForEach activeForEach)
        {
            if (activeForEach == null) return SourceRange.Empty;

            // Only applies when the loop reuses an existing variable rather than declaring one in
            // its header.
            ElementReferenceExpression iterVarReference = activeForEach.FirstDetail as ElementReferenceExpression;
            if (iterVarReference == null) return SourceRange.Empty;

            LanguageElement declaration = SolriNex.Refactoring.FindLocalDeclaration(iterVarReference);
            if (declaration == null) return SourceRange.Empty;
            // An empty range tells RemoveIteratorDeclaration to keep the declaration, because it
            // is still needed outside the loop.
            if (HasIteratorReferenceOutsideForEach(activeForEach, declaration)) return SourceRange.Empty;

            return declaration.GetFullBlockCutRange();
        }

        private Expression GetVariableInitializationExpression(ForEach activeForEach, Variable forEachVariable, string expressionName, string iteratorVarName)
        {
            if (activeForEach == null || forEachVariable == null || expressionName == null ||
                 expressionName.Length == 0 || iteratorVarName == null || iteratorVarName.Length == 0)
                return null;

            IndexerExpression indexer = GetIndexerExpression(expressionName, iteratorVarName);
            TypeCastExpression typedExpr = new TypeCastExpression(forEachVariable.MemberTypeReference, indexer);
            // The cast to the loop variable's type is added only for non-array, non-generic
            // collections that are not created inline. An ArrayList named list gives
            // (string)list[i], while a List<string> or an array gives list[i].
            Expression arrayExpr = (!_IsArrayType && !_IsGeneric && !(activeForEach.Expression is ObjectCreationExpression)) ?
                 (Expression)typedExpr : (Expression)indexer;
            return arrayExpr;
        }

        /// <summary>
        /// A copy of the indexed access for one reference to the loop variable; a cast that
        /// qualifies a member is parenthesized, ((Type)list[i]).Member.
        /// </summary>
        private Expression GetNewExpression(LanguageElement parent, Expression expression, string varName)
        {
            // Each replaced reference gets its own clone, so no single expression node is shared
            // between several places in the tree.
            Expression newExpression = (Expression)expression.Clone();
            IHasQualifier qualified = parent as IHasQualifier;
            if (newExpression is TypeCastExpression && qualified != null && qualified.Qualifier != null && qualified.Qualifier.Name == varName)
                return new ParenthesizedExpression(newExpression);
            return newExpression;
        }

        private void ReplaceForNode(LanguageElement node, string varName, Expression expression)
        {
            if (node == null || varName == null || expression == null)
                return;

            LanguageElement parent = node.Parent;
            if (parent == null) return;

            Expression newExpression = GetNewExpression(parent, expression, varName);
            if (newExpression == null) return;

            // Detail nodes and ordinary child nodes are kept in separate lists of the parent, so
            // the matching replace call has to be used.
            if (node.IsDetailNode)
            {
                parent.ReplaceDetailNode(node, newExpression);
            }
            else
            {
                parent.ReplaceNode(node, newExpression);
            }
        }

        private void ReplaceForNodes(NodeList nodes, string varName, Expression expression)
        {
            if (nodes == null || nodes.Count == 0 || SolriNex.StrUtil.IsNullOrEmpty(varName) ||
                 expression == null)
                return;

            for (int i = 0; i < nodes.Count; i++)
            {
                LanguageElement node = (LanguageElement)(nodes[i]);
                // References are matched by name alone. A matching reference is replaced and not
                // searched further; any other node is searched recursively through both its child
                // and detail nodes.
                if (node is ElementReferenceExpression && node.Name == varName)
                {
                    ReplaceForNode(node, varName, expression);
                }
                else
                {
                    ReplaceForNodes(node.Nodes, varName, expression);
                    ReplaceForNodes(node.DetailNodes, varName, expression);
                }
            }
        }
        private void AddVariableInitialization(ForEach activeForEach, For newFor, Variable forEachVariable, string expressionName, string iteratorVarName)
        {
            if (activeForEach == null || newFor == null || forEachVariable == null ||
                 expressionName == null || iteratorVarName == null)
                return;

            Expression variableExpression = GetVariableInitializationExpression(activeForEach, forEachVariable, expressionName, iteratorVarName);
            ElementBuilder.AddInitializedVariable(newFor, forEachVariable.MemberType, forEachVariable.Name, variableExpression);
        }

        private void AddVariableValueChecking(For newFor, Variable forEachVariable)
        {
            if (newFor == null || forEachVariable == null) return;

            string defaultValue = DefaultValueGenerator.GenerateDefaultValueForType(forEachVariable.MemberTypeReference.FullSignature);
            RelationalOperation checkExpr = ElementBuilder.BuildRelationalOperation(forEachVariable.Name, RelationalOperator.Inequality, defaultValue);
            If ifStatement = ElementBuilder.AddIf(newFor, checkExpr);
            ElementBuilder.AddContinue(ifStatement);
        }

        private void AddForEachCodeToForLoop(ForEach activeForEach, For newFor, Variable forEachVariable, string expressionName, string iteratorVarName)
        {
            if (activeForEach == null || newFor == null || forEachVariable == null || SolriNex.StrUtil.IsNullOrEmpty(expressionName) || SolriNex.StrUtil.IsNullOrEmpty(iteratorVarName)) return;

            // These are the loop's own body nodes, and ReplaceForNodes rewrites them in place;
            // this is why the preview works on a cloned loop.
            NodeList nodes = activeForEach.Nodes;
            Expression varInitExpression = GetVariableInitializationExpression(activeForEach, forEachVariable, expressionName, iteratorVarName);

            // Every reference to the loop variable in the body becomes the element access, so no
            // separate variable is declared inside the new loop.
            ReplaceForNodes(nodes, forEachVariable.Name, varInitExpression);

            LanguageElementCollection nodesList = new LanguageElementCollection();
            nodesList.AddRange(nodes);

            ElementBuilder.AddNodes(newFor, nodesList);
        }

        private void AddForEachBody(ForEach activeForEach, Variable forEachVariable, string iteratorVarName, string expressionName, string forEachCode, For newFor)
        {
            if (activeForEach == null || forEachVariable == null || iteratorVarName == null || forEachCode == null || newFor == null)
                return;

            AddForEachCodeToForLoop(activeForEach, newFor, forEachVariable, expressionName, iteratorVarName);
        }

        private string GenerateForLoop(ForEach activeForEach, Variable forEachVariable,
             string iteratorVarName, string expressionName, string lengthExpression, string forEachCode)
        {
            if (activeForEach == null || forEachVariable == null ||
                 iteratorVarName == null || expressionName == null ||
                 lengthExpression == null || forEachCode == null)
                return string.Empty;

            Expression forEndExpression = GetForLoopEndCondition(iteratorVarName,
                 expressionName, lengthExpression);

            // The loop is built on its own rather than inside an existing parent, and its
            // generated code is returned as text for insertion.
            For forStatement = ElementBuilder.AddFor(null, iteratorVarName, forEndExpression);
            if (SolriNex.Language.IsBasic)
            {// Hack the ToExpression to hardcode AxB value
                forStatement.ToExpression = forEndExpression;
            }

            AddForEachBody(activeForEach, forEachVariable, iteratorVarName,
                 expressionName, forEachCode, forStatement);

            // The trailing line terminator is removed, so the inserted text does not leave an
            // extra line break where the old loop ended.
            return SolriNex.StrUtil.RemoveLastLineTerminator(ElementBuilder.GenerateCode());
        }

        private string ConvertForEachToFor(ForEach activeForEach)
        {
            if (activeForEach == null) return string.Empty;

            // The name is computed once and then used both in the loop header and in every
            // rewritten element access.
            string iteratorVarName = t.Link(GetForLoopIteratorVarName(activeForEach));
            string forEachCode = GetForEachCode(activeForEach);
            string lengthExpression = GetLengthExpression(activeForEach.Expression);
            string expressionName = GetExpressionName(activeForEach.Expression);
            // All pieces are gathered from the untouched loop before GenerateForLoop rewrites its
            // body nodes.
            Variable forEachVariable = GetForEachVariable(activeForEach);

            return GenerateForLoop(activeForEach, forEachVariable, iteratorVarName, expressionName, lengthExpression, forEachCode);
        }

        private void InsertForLoop(SourcePoint forEachStart, string forLoop)
        {
            if (forEachStart == SourcePoint.Empty || forLoop == null) return;

            SolriNex.TextExpansions.Insert(TextDocument, forEachStart, forLoop, false, true);
            // Moves the caret to the start of the inserted loop.
            SolriNex.Caret.MoveTo(forEachStart);
        }

        private void RemoveForEachLoop(SourceRange forEachRange)
        {
            RemoveDocumentText(forEachRange);
        }

        private void RemoveIteratorDeclaration(SourceRange iteratorVarRange)
        {
            if (iteratorVarRange.IsEmpty) return;
            TextDocument.DeleteText(iteratorVarRange);
        }

        private void ApplyRefactoring(ForEach activeForEach)
        {
            if (activeForEach == null) return;

            // All text and ranges are computed before the document is edited: the loop text first,
            // then its start and the iterator declaration range. The old loop is deleted before
            // the new one is inserted at its former start, and the declaration is removed last.
            string forLoop = ConvertForEachToFor(activeForEach);
            SourcePoint forEachStart = activeForEach.Range.Start.Clone();
            SourceRange iteratorVarRange = GetIteratorVarRange(activeForEach);

            RemoveForEachLoop(activeForEach.Range);
            InsertForLoop(forEachStart, forLoop);
            RemoveIteratorDeclaration(iteratorVarRange);
        }
        #endregion Apply Refactoring Routines

        public TextDocument TextDocument
        {
            get
            {
                // Apply sets the field from its event arguments first; otherwise the active
                // document is fetched once and cached until InitializeFields clears it.
                if (_TextDocument == null)
                    _TextDocument = DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument;
                return _TextDocument;
            }

        }

        private DevExpress.SolriNex.StructuralParser.ElementBuilder ElementBuilder
        {
            get
            {
                // Obtained for the current language on first use and kept until InitializeFields
                // clears it at the next availability check.
                if (_ElementBuilder == null)
                    _ElementBuilder = DevExpress.SolriNex.Core.SolriNex.Language.GetActiveElementBuilder();
                return _ElementBuilder;
            }
        }

        #region RefactoringProvider Event Handlers

        private void rpForEach_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            // Resetting first also clears _IsGeneric before IsValidForEachExpressionType sets it
            // for this loop.
            InitializeFields();
            ea.Availability = GetAvailability(ea);
        }

        private void rpForEach_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            // Uses the document given by the event rather than the active one, and the live loop
            // element rather than the preview clone.
            _TextDocument = ea.TextDocument;
            ApplyRefactoring(ea.Element as ForEach);
        }

        private void CreateCodePreviewWindows(RefactoringPreviewEventArgs ea)
        {
            if (_ActiveForEach == null || _ActiveForEach.Expression == null)
                return;
            // A new list is started on each call; HideCodePreviewWindows hides whatever windows it
            // holds.
            _CodePreviews = new ArrayList();

            string forLoop = ConvertForEachToFor(_ActiveForEach);
            if (SolriNex.StrUtil.IsNullOrEmpty(forLoop)) return;

            // Only the first line of the generated loop, its header, is previewed, after removing
            // any text between «Link( and )» markers.
            string definition = forLoop.Substring(0, forLoop.IndexOf("\r\n"));
            SolriNex.StrUtil.RemoveTextTags(ref definition, "«Link(", ")»");

            // The window is anchored at the top of the loop being replaced.
            CodePreviewWindow cpw = new CodePreviewWindow(ea.TextView, _ActiveForEach.Range.Top);
            cpw.AddHighlightedCode(definition);
            cpw.ShowPreview();
            _CodePreviews.Add(cpw);
        }

        private void HideCodePreviewWindows()
        {
            if (_CodePreviews == null) return;

            // Entries that are not preview windows are skipped, and the list is dropped once all
            // windows are hidden.
            for (int i = 0; i < _CodePreviews.Count; i++)
            {
                CodePreviewWindow cpw = _CodePreviews[i] as CodePreviewWindow;
                if (cpw != null)
                    cpw.HidePreview();
            }
            _CodePreviews = null;
        }

        private void rpForEach_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
        {
            _ActiveForEach = ea.Element as ForEach;
            // Generation rewrites the loop's body nodes, so the preview works on a clone. The
            // clone's parent is set to the real enclosing member so that name lookup and reference
            // searches still find the surrounding scope.
            _ActiveForEach = (ForEach)_ActiveForEach.Clone();
            _ActiveForEach.SetParent(ea.Element.GetParentMethodOrPropertyOrEvent());

            if (!_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = true;
                DevExpress.SolriNex.Core.EventNexus.EditorPaintForeground += new EditorPaintEventHandler(this.EventNexus_EditorPaintForeground);
            }
            // Invalidation comes after the painter is subscribed, so the next repaint draws the
            // strike-through over the old loop.
            InvalidatePreviews(ea);
            CreateCodePreviewWindows(ea);
        }

        private void rpForEach_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
        {
            HideCodePreviewWindows();
            if (_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = false;
                // A new delegate for the same instance and method compares equal to the one that
                // was added, so this removes the subscription.
                DevExpress.SolriNex.Core.EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(this.EventNexus_EditorPaintForeground);
            }
            // Repaints the area once more without the handler, which erases the strike-through.
            InvalidatePreviews(ea);
            _ActiveForEach = null;
        }

        /// <summary>
        /// Invalidates the area of the foreach statement being replaced, with a small margin
        /// around it, so the editor repaints it.
        /// </summary>
        /// <param name="ea">Event arguments containing the affected text view and element information.</param>
        private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
        {
            if (_ActiveForEach == null) return;

            // Define the horizontal and vertical buffers
            int xShiftBuffer = ea.TextView.SpaceWidth * 2;
            // Inflate grows the rectangle by these amounts on every side: with a space width of 7
            // and a line height of 16, it widens by 14 pixels left and right and by 16 pixels
            // above and below.
            int yShiftBuffer = ea.TextView.LineHeight;

            // Get the rectangle that surrounds the text that is to be replaced.
            System.Drawing.Rectangle rectangle = ea.TextView.GetRectangleFromLanguageElement(_ActiveForEach);

            // Inflate the rectangle by the buffers
            rectangle.Inflate(xShiftBuffer, yShiftBuffer);

            // Invalidate that part of the text view
            ea.TextView.Invalidate(rectangle);
        }

        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
        {
            // Nothing is drawn once HidePreview has cleared the clone.
            if (_ActiveForEach == null || _ActiveForEach.Expression == null)
                return;

            // The painter is disposed after each paint, so a new one is created on every
            // foreground paint event.
            using (StrikeThrough painter = new StrikeThrough())
            {
                painter.TextView = ea.TextView;
                painter.FillColor = DevExpress.Refactor.Core.RefactorColors.StrikeThrough;
                // The struck range runs from the start of the loop to one column past the end of
                // the collection expression. In "foreach (var x in items)" this reaches the
                // closing parenthesis, so the header is struck through but the body is not.
                SourcePoint end = _ActiveForEach.Expression.Range.End;
                painter.Range = new SourceRange(_ActiveForEach.Range.Start,
                     new SourcePoint(end.Line, end.Offset + 1));
                painter.Paint(ea.Graphics);
            }
        }
        #endregion RefactoringProvider Event Handlers
    }
}
