/*
 * Adds a refactoring that inserts a switch statement with one case per enum member when the caret
 * is on a variable, parameter or expression whose type resolves to an enumeration.
 * CheckAvailability runs the checks in IsAvailable. Apply and PreparePreview both map the element
 * under the caret through GetActiveElement, then build the switch text with
 * GenerateSwitchStatement and pass it through GetInsertionPoint. The preview caps the number of
 * cases and leaves out caret and marker commands. The applied version puts the caret in the first
 * case and a marker in each later one. Settings are read lazily and reloaded when the plugin's
 * options page changes.
 */
using System;
using System.ComponentModel;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix;
using Constants = DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using DocumentElement = DevExpress.SolriNex.StructuralParser.LanguageElement;

namespace Refactor_CreateCaseBlocks
{
    public partial class CreateCaseBlocksPlugIn : StandardPlugIn
    {
        #region Local Variables

        /// <summary>
        /// Cached settings, left null until the Settings property first reads them or the options
        /// page changes.
        /// </summary>
        private CreateCaseBlocksSettings _Settings;
        private System.ComponentModel.IContainer components;
        private DevExpress.Refactor.Core.RefactoringProvider rpCreateCaseBlocks;

        #endregion Local Variables
        #region PlugIn Boilerplate

        public CreateCaseBlocksPlugIn()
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

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        #endregion PlugIn Boilerplate
        #region Component Designer generated code

        /// <summary>
        /// Registers the provider and wires the Apply, CheckAvailability and PreparePreview
        /// handlers plus OptionsChanged; BeginInit/EndInit bracket the property assignments.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateCaseBlocksPlugIn));
            this.rpCreateCaseBlocks = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpCreateCaseBlocks)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpCreateCaseBlocks
            // 
            this.rpCreateCaseBlocks.ActionHintText = "Create Case Blocks";
            this.rpCreateCaseBlocks.AutoActivate = true;
            this.rpCreateCaseBlocks.AutoUndo = true;
            this.rpCreateCaseBlocks.Description = "Generates case statements for each element in the Enum identifier at the caret.";
            this.rpCreateCaseBlocks.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpCreateCaseBlocks.Image")));
            this.rpCreateCaseBlocks.NeedsSelection = false;
            this.rpCreateCaseBlocks.ProviderName = "Create Case Blocks from Enum";
            this.rpCreateCaseBlocks.Register = true;
            this.rpCreateCaseBlocks.SupportsAsyncMode = false;
            this.rpCreateCaseBlocks.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpCreateCaseBlocks_Apply);
            this.rpCreateCaseBlocks.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpCreateCaseBlocks_CheckAvailability);
            this.rpCreateCaseBlocks.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpCreateCaseBlocks_PreparePreview);
            // 
            // CreateCaseBlocksPlugIn
            // 
            this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.CreateCaseBlocksPlugIn_OptionsChanged);
            ((System.ComponentModel.ISupportInitialize)(this.rpCreateCaseBlocks)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        #endregion Component Designer generated code
        #region Logic

        #region Helpers

        /// <summary>
        /// Rejects elements whose direct parent is a switch or case, and elements outside a method,
        /// property or event accessor body, so the generated statement always lands in executable
        /// code.
        /// </summary>
        private bool IsValidElementParent(LanguageElement active)
        {
            if (active == null)
                return false;

            LanguageElement parent = active.Parent;

            // no switches in switches
            if (parent is Switch ||
                parent is Case)
                return false;

            // inside of a source element
            if (!active.InsideMethod &&
                !active.InsideProperty &&
                !active.InsideEventAccessor)
                return false;

            return true;
        }

        private bool IsValidElement(LanguageElement active)
        {
            if (active == null)
                return false;

            return active is BaseVariable ||
                active is Expression;
        }

        /// <summary>
        /// An expression that itself resolves to an enum member or an enum type is rejected, so the
        /// caret on Color.Red or on Color alone does not qualify; otherwise the element must
        /// resolve to an enumeration.
        /// </summary>
        private bool IsValidElementType(LanguageElement active)
        {
            if (active == null)
                return false;

            if (active is Expression)
            {
                IElement element = active.GetDeclaration(false);

                if (element is IEnumElement ||
                    element is IEnumerationElement)
                    return false;
            }

            IEnumerationElement enumeration = GetEnumerationElement(active);

            if (enumeration == null)
                return false;

            return true;
        }

        /// <summary>
        /// With a selection, it must match the element's range exactly. Without one, a variable
        /// qualifies only when the caret is inside its name (not its type or initializer), and an
        /// expression when the caret is anywhere in its range.
        /// </summary>
        private bool IsValidSelection(LanguageElement active, bool selectionExists, SourceRange selectionRange, SourcePoint caret)
        {
            if (active == null)
                return false;

            // selection exists
            if (selectionExists)
                return active.Range == selectionRange;

            // inside variable name
            if (active is BaseVariable)
            {
                SourceRange range = active.NameRange;
                return range.Contains(caret);
            }

            // inside variable use or property
            return active.Range.Contains(caret);
        }

        /// <summary>
        /// Runs the structural checks first and the type resolve last, so the resolve only happens
        /// for elements that already passed.
        /// </summary>
        private bool IsAvailable(CheckContentAvailabilityEventArgs ea)
        {
            LanguageElement active = GetActiveElement(ea.Element);

            if (active == null)
                return false;

            // variable declaration, param, exppression...
            if (!IsValidElement(active))
                return false;

            // no switches in switches...
            // not a variable or param declaration...
            if (!IsValidElementParent(active))
                return false;

            // the cursor is on the element
            if (!IsValidSelection(active, ea.SelectionExists, ea.SelectionRange, ea.Caret))
                return false;

            // local variable | parameter find enumeration via the type reference type name
            // field | property find enumeration via the expression resolve
            if (!IsValidElementType(active))
                return false;

            return true;
        }

        /// <summary>
        /// When the caret lands on a type reference or method reference, its parent element is used
        /// instead, and all later checks and generation work on that parent.
        /// </summary>
        private LanguageElement GetActiveElement(LanguageElement element)
        {
            if (element == null)
                return null;

            if (element is TypeReferenceExpression)
                return element.Parent;

            if (element is MethodReferenceExpression)
                return element.Parent;

            return element;
        }

        /// <summary>
        /// The enumeration that types the element: a variable's or parameter's through its type
        /// reference, an expression's through the expression's resolve.
        /// </summary>
        private IEnumerationElement GetEnumerationElement(LanguageElement active)
        {
            if (active is BaseVariable)
                return ResolveEnumeration(((BaseVariable)active).MemberTypeReference);
            return ResolveEnumeration(active as Expression);
        }

        /// <summary>
        /// Range struck through in the preview: just the name for a variable, the whole range for
        /// an expression.
        /// </summary>
        private SourceRange GetActiveElementRange(LanguageElement active)
        {
            if (active is BaseVariable)
                return active.NameRange;

            if (active is Expression)
                return active.Range;

            return active.Range;
        }

        /// <summary>
        /// A variable is switched on by its name as snippet text; an expression is cloned, leaving
        /// the original node in place in the tree.
        /// </summary>
        private Expression GetSwitchExpression(LanguageElement active)
        {
            if (active is BaseVariable)
                return new SnippetExpression(active.Name);
            else if (active is Expression)
                return active.Clone() as Expression;

            return null;
        }

        /// <summary>
        /// A null member name returns a bare case with no expression and no break.
        /// </summary>
        private Case GetCaseBlock(IEnumerationElement enumeration, string enumElementName, bool isFirst, bool isPreview)
        {
            Case textCase = new Case();

            // Add the case expression
            if (enumElementName == null)
                return textCase;

            string enumElementFullName = enumeration.FullName;
            string op = SolriNex.Language.TypeAccessOperator;
            // Dots in the full type name become the language's type access operator before the
            // namespace is stripped. For example, with "." as the operator and member Red, this
            // yields the stripped type name followed by ".Red".
            enumElementFullName = enumElementFullName.Replace(".", op);
            string caseExpression = SolriNex.Source.StripNamespace(enumElementFullName) + op + enumElementName;

            textCase.Expression = new SnippetExpression(caseExpression);

            // add the case statements
            if (!isPreview)
            {
                // The first case gets the caret text command and each later case a marker, so
                // after expansion the caret sits in the first case body.
                if (isFirst)
                    textCase.AddNode(new SnippetCodeElement(Constants.TextCommands.Caret + "\r\n"));
                else
                    textCase.AddNode(new SnippetCodeElement(Constants.TextCommands.Marker + "\r\n"));
            }

            textCase.AddNode(new Break());

            return textCase;
        }

        /// <summary>
        /// Returns an empty string when the element does not resolve to an enumeration. Children
        /// that are not enum members are skipped and do not advance index.
        /// </summary>
        private string GenerateSwitchStatement(LanguageElement active, bool isPreview)
        {
            string source = string.Empty;

            IEnumerationElement enumeration = GetEnumerationElement(active);

            if (enumeration == null)
                return source;

            // create a switch and give it an expression
            Switch textSwitch = new Switch();
            textSwitch.Expression = GetSwitchExpression(active);

            // add a case for each enumeration element
            int index = 0;
            IElementCollection children = enumeration.Children;

            for (int i = 0; i < children.Count; i++)
            {
                IEnumElement enumElement = children[i] as IEnumElement;

                if (enumElement == null)
                    continue;

                // limit the preview
                if (isPreview && index > 2)
                {
                    SnippetCodeElement snippetElement = new SnippetCodeElement("...\r\n");
                    textSwitch.AddNode(snippetElement);
                    break;
                }

                // create a case
                bool isFirst = (index == 0);
                Case textCase = GetCaseBlock(enumeration, enumElement.Name, isFirst, isPreview);
                textSwitch.AddNode(textCase);
                index++;
            }

            // create the default case; library continue
            if (!enumeration.InReferencedAssembly && Settings.GenerateDefaultBlock)
            {
                Case defaultCase = GetCaseBlock(enumeration, string.Empty, false, isPreview);
                defaultCase.IsDefault = true;
                textSwitch.AddNode(defaultCase);
            }

            // generate the switch
            return SolriNex.Language.GenerateElement(textSwitch);
        }

        /// <summary>
        /// Resolves through the parser's source tree resolver; returns null for a null expression
        /// or a result that is not an enumeration.
        /// </summary>
        private IEnumerationElement ResolveEnumeration(Expression expression)
        {
            if (expression == null)
                return null;

            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;

            IElement element = expression.Resolve(resolver);
            return element as IEnumerationElement;
        }

        /// <summary>
        /// switchCode is passed by ref because, when the code is placed after an element's end with
        /// nothing following it, a leading line break is prepended so the switch starts on its own
        /// line.
        /// </summary>
        private SourcePoint GetInsertionPoint(LanguageElement active, ref string switchCode)
        {
            SourcePoint sourcePoint = SourcePoint.Empty;
            // Parameters insert at the start of the containing method's or accessor's code block.
            if (active is Param)
            {
                LanguageElement element = active.GetParentMethodOrAccessor();
                SolriNex.Language.GetCodeBlockStart(element, ref sourcePoint);
            }
            else if (active is BaseVariable)
            {
                // Local variables insert before the next sibling statement, or else right after
                // the declaration.
                LanguageElement element = active.NextCodeSibling;
                if (element != null)
                    return element.Range.Start;
                switchCode = "\r\n" + switchCode;
                return active.Range.End;
            }
            else if (active is Expression)
            {
                // Expressions insert relative to their enclosing statement; with none,
                // SourcePoint.Empty is returned.
                LanguageElement element = active.GetParentStatementOrVariable();
                if (element == null)
                    return sourcePoint;

                // A return statement gets the switch placed before it, since code after it would
                // be unreachable.
                if (element is Return)
                    return element.Range.Start;

                // jump over could be switch / or, etc.
                for (int i = 0; i < 100; i++)
                {
                    LanguageElement nextElement = element.NextCodeSibling;

                    if (nextElement == null ||
                        !nextElement.CompletesPrevious)
                        break;

                    element = nextElement;
                }
                if (element.NextCodeSibling != null)
                    return element.NextCodeSibling.Range.Start;
                switchCode = "\r\n" + switchCode;
                return element.Range.End;
            }

            return sourcePoint;
        }

        /// <summary>
        /// Null document or element is logged with a stack trace and nothing is inserted.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, LanguageElement active)
        {
            if (document == null)
            {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }

            if (active == null)
            {
                Log.SendErrorWithStackTrace("Active LanguageElement is null.");
                return;
            }

            // generate the switch statement
            string switchCode = GenerateSwitchStatement(active, false);

            // find the insertion point
            SourcePoint sourcePoint = GetInsertionPoint(active, ref switchCode);

            // insert the statement
            SolriNex.TextExpansions.Insert(document, sourcePoint, switchCode, false, true);
        }

        #endregion Helpers
        #region Property

        /// <summary>
        /// Loads on first access and reuses the instance; OptionsChanged replaces it.
        /// </summary>
        private CreateCaseBlocksSettings Settings
        {
            get
            {
                if (_Settings == null)
                    _Settings = CreateCaseBlocksSettings.LoadFrom(OptCreateCaseBlocks.Storage);

                return _Settings;
            }
        }

        #endregion Property
        #region Events

        #region rpCreateCaseBlocks

        private void rpCreateCaseBlocks_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable(ea);
        }

        private void rpCreateCaseBlocks_Apply(object sender, ApplyContentEventArgs ea)
        {
            LanguageElement active = GetActiveElement(ea.Element);

            ApplyRefactoring(ea.TextDocument, active);
        }

        private void rpCreateCaseBlocks_PreparePreview(object sender, global::DevExpress.SolriNex.Core.PrepareContentPreviewEventArgs ea)
        {
            LanguageElement active = GetActiveElement(ea.Element);

            string switchCode = GenerateSwitchStatement(active, true);
            SourcePoint sourcePoint = GetInsertionPoint(active, ref switchCode);

            // Strips the line breaks the generator emits, and the one GetInsertionPoint may
            // prepend, so the preview shows only the switch text.
            switchCode = switchCode.TrimStart(new char[] { '\r', '\n' });
            switchCode = switchCode.TrimEnd(new char[] { '\r', '\n' });

            ea.AddCodePreview(sourcePoint, switchCode, true);
            // Strikes through the active element to mark what the refactoring was invoked on.
            ea.AddStrikethrough(GetActiveElementRange(active));
        }

        #endregion rpCreateCaseBlocks
        #region CreateCaseBlocksPlugIn

        /// <summary>
        /// Reloads only when this plugin's own options page is among the changed pages.
        /// </summary>
        private void CreateCaseBlocksPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            if (ea.OptionsPages.Contains(typeof(OptCreateCaseBlocks)))
                _Settings = CreateCaseBlocksSettings.LoadFrom(OptCreateCaseBlocks.Storage);
        }

        #endregion CreateCaseBlocksPlugIn

        #endregion Events
        #endregion Logic
    }
}
