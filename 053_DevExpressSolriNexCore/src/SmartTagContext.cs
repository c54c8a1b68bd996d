/*
 * Captures a snapshot of the editor state around a caret position for smart tag code: the text
 * view and document, the language and its element builder, the caret and the characters beside it,
 * the selection with its nodes and expression, and the language elements that enclose the caret.
 * The constructors and the Update overloads fill the fields in one pass, and take anything not
 * passed in from the active view, document and language. Clear empties most of them. The values
 * stay fixed until the next Update, and SupressSelectionDetecting makes the selection getters
 * report no selection without touching the stored values.
 */
using System.Windows.Forms;
using System.Security;
using System.Runtime.Remoting.Lifetime;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
    public class SmartTagContext
    {
        private ElementBuilder _Builder;
        private TextDocument _TextDocument;
        private TextView _TextView;
        private TextViewCaret _Caret;
        private SourcePoint _CaretPoint;
        private LanguageElement _Element;
        private LanguageElement _CodeActive;
        private LanguageElement _MethodOrProperty;
        private LanguageElement _MethodOrPropertyAccessor;
        private LanguageElement _ClassInterfaceOrStruct;
        private Method _Method;

        private LanguageElement[] _SelectedNodes;
        private Expression _SelectedExpression;

        private char _LeftChar;
        private char _RightChar;
        private string _ActiveLanguage;

        private bool _SelectionExists;
        private bool _InSingleFile;
        private TextViewSelection _Selection;
        private SourceRange _SelectionRange;
        private SourceRange _TextViewRange;
        /// <summary>
        /// When true, the selection getters report no selection (an empty array, null, an empty
        /// range or false) while the stored values stay as computed, so turning it off brings them
        /// back without another Update.
        /// </summary>
        private bool _SupressSelectionDetecting;

        /// <summary>
        /// Starts from a cleared state, so a context built this way holds no view, element or caret
        /// until Update is called.
        /// </summary>
        public SmartTagContext()
        {
            Clear();
        }

        public SmartTagContext(TextView textView, SourcePoint caretPoint, SourceRange selectionRange)
            : this()
        {
            Update(textView, caretPoint, selectionRange);
        }
        /// <summary>
        /// Passing a null view makes Update take the active text view and document, and look the
        /// element up through SolriNex.Source rather than through a document.
        /// </summary>
        public SmartTagContext(SourcePoint caretPoint, SourceRange selectionRange)
            : this(null, caretPoint, selectionRange)
        { 
        }
        public SmartTagContext(SourcePoint caretPoint)
            : this(null, caretPoint, SourceRange.Empty)
        { }

        /// <summary>
        /// Returns true when the element has no project or belongs to the miscellaneous project; a
        /// null element gives false.
        /// </summary>
        bool IsInSingleFile(LanguageElement element)
        {
            if (element == null)
                return false;
            ProjectElement project = element.Project;
            return project == null || project.IsMiscProject;
        }

        /// <summary>
        /// Takes view, document and language from the given view, and falls back to the active
        /// language when that view has no document; with no view all three come from the active
        /// editor state. The element builder is then chosen for whichever language was found, and
        /// TextViewRange becomes the source range covered by the view's bounds, or Empty without a
        /// view.
        /// </summary>
        void InitializeCommonFields(TextView textView)
        {
            if (textView != null)
            {
                _TextView = textView;
                _TextDocument = textView.TextDocument;
                _ActiveLanguage = _TextDocument != null ? textView.TextDocument.Language : SolriNex.Language.Active;
            }
            else
            {
                _TextView = SolriNex.TextViews.Active;
                _TextDocument = SolriNex.Documents.ActiveTextDocument;
                _ActiveLanguage = SolriNex.Language.Active;
            }
            _Builder = SolriNex.Language.GetElementBuilder(_ActiveLanguage);
            _TextViewRange = _TextView != null ? _TextView.GetRangeFromRectangle(_TextView.Bounds) : SourceRange.Empty;
        }
        void InitializeElementRelatedFields()
        {
            // All of these are looked up from _Element alone, except CodeActive, which also needs
            // the resolved caret point.
            _CodeActive = SolriNex.Source.GetCodeActive(_Element, _CaretPoint);
            _MethodOrProperty = SolriNex.Source.GetActiveMethodOrProperty(_Element);
            _MethodOrPropertyAccessor = SolriNex.Source.GetActiveMethodOrPropertyAccessor(_Element);
            _ClassInterfaceOrStruct = SolriNex.Source.GetActiveClassInterfaceOrStruct(_Element);
            _Method = SolriNex.Source.GetActiveMethod(_Element);
            _InSingleFile = IsInSingleFile(_Element);
        }
        /// <summary>
        /// An empty caretPoint is replaced by the view caret's position, and an empty
        /// selectionRange by the view selection's logical range, so explicit arguments win over the
        /// live view.
        /// </summary>
        void InitializeCaretAndSelectionFields(SourcePoint caretPoint, SourceRange selectionRange)
        {
            _Caret = _TextView != null ? _TextView.Caret : null;
            _CaretPoint = caretPoint.IsEmpty && _Caret != null ? _Caret.SourcePoint : caretPoint;
            // Without a caret the surrounding characters keep their previous values, which are
            // '\0' after Clear.
            if (_Caret != null)
                _Caret.GetSurroundingChars(out _LeftChar, out _RightChar);
            _Selection = _TextView != null ? _TextView.Selection : null;
            _SelectionRange = selectionRange.IsEmpty ? (_Selection != null ?_Selection.LogicalRange : SourceRange.Empty) : selectionRange;
            // A range that is empty or collapsed to one point counts as no selection; only a range
            // that spans text leads to the node and expression lookups below.
            _SelectionExists = !_SelectionRange.IsEmpty && !_SelectionRange.IsPoint;
            if (!_SelectionExists)
            {
                _SelectedNodes = null;
                _SelectedExpression = null;
                return;
            }
            _SelectedNodes = SolriNex.Source.GetSelectedNodes(_TextDocument, _TextView, _SelectionRange);
            _SelectedExpression = SolriNex.Source.GetSelectedExpression(_TextDocument, _TextView, _SelectionRange);
        }
        internal void Update(SourcePoint caretPoint)
        {
            Update(null, caretPoint, SourceRange.Empty);
        }
        /// <summary>
        /// The element is looked up at the caretPoint argument as given, before an empty point is
        /// replaced by the caret position. The lookup uses the view's document when there is one
        /// and SolriNex.Source otherwise.
        /// </summary>
        internal void Update(TextView textView, SourcePoint caretPoint, SourceRange selectionRange)
        {
            if (textView != null && textView.TextDocument != null)
                _Element = textView.TextDocument.GetNodeAt(caretPoint);
            else
                _Element = SolriNex.Source.GetNodeAt(caretPoint);
            // Order matters. The element must be set before the element-related fields, the
            // view and document before the caret and selection fields, which read them, and the
            // caret before the element-related fields, which find the code active at it.
            InitializeCommonFields(textView);
            InitializeCaretAndSelectionFields(caretPoint, selectionRange);
            InitializeElementRelatedFields();
        }
        /// <summary>
        /// Refreshes from the active editor: the element is the active source element, and the
        /// empty point and range make the caret and selection come from the active view.
        /// </summary>
        internal void Update()
        {
            _Element = SolriNex.Source.Active;
            InitializeCommonFields(null);
            InitializeCaretAndSelectionFields(SourcePoint.Empty, SourceRange.Empty);
            InitializeElementRelatedFields();
        }
        /// <summary>
        /// SupressSelectionDetecting is not reset here, so a suppression set by a caller survives a
        /// Clear.
        /// </summary>
        internal void Clear()
        {
            _TextDocument = null;
            _TextView = null;
            _Caret = null;
            _CaretPoint = SourcePoint.Empty;
            _Element = null;
            _CodeActive = null;
            _MethodOrProperty = null;
            _MethodOrPropertyAccessor = null;
            _ClassInterfaceOrStruct = null;
            _Method = null;
            _SelectedNodes = null;
            _SelectedExpression = null;
            _LeftChar = '\0';
            _RightChar = '\0';
            _ActiveLanguage = null;
            _Builder = null;
            _SelectionExists = false;
            _SelectionRange = SourceRange.Empty;
            _TextViewRange = SourceRange.Empty;
        }

        public TextDocument TextDocument
        {
            get { return _TextDocument; }
        }
        public TextView TextView
        {
            get { return _TextView; }
        }
        public TextViewCaret Caret
        {
            get { return _Caret; }
        }
        public SourcePoint CaretPoint
        {
            get { return _CaretPoint; }
        }
        public LanguageElement Element
        {
            get { return _Element; }
        }
        public LanguageElement CodeActive
        {
            get { return _CodeActive; }
        }
        /// <summary>
        /// Returns null when the enclosing element that was found is not a Member.
        /// </summary>
        public Member MethodOrProperty
        {
            get { return _MethodOrProperty as Member; }
        }
        public LanguageElement MethodOrPropertyAccessor
        {
            get { return _MethodOrPropertyAccessor; }
        }
        public LanguageElement ClassInterfaceOrStruct
        {
            get { return _ClassInterfaceOrStruct; }
        }
        public Method Method
        {
            get { return _Method; }
        }
        /// <summary>
        /// While suppressed this returns an empty array, but without a selection it returns null,
        /// so callers need to handle both.
        /// </summary>
        public LanguageElement[] SelectedNodes
        {
            get
            {
                if (_SupressSelectionDetecting)
                    return new LanguageElement[0];
                return _SelectedNodes;
            }
        }
        public Expression SelectedExpression 
        {
            get 
            {
                if (_SupressSelectionDetecting)
                    return null;
                return _SelectedExpression;
            }
        }
        public char LeftChar 
        { 
            get { return _LeftChar; }
        }
        public char RightChar 
        { 
            get { return _RightChar; }
        }
        public string ActiveLanguage
        {
            get { return _ActiveLanguage; }
        }
        public ElementBuilder Builder
        {
            get { return _Builder; }
        }
        public bool SelectionExists
        {
            get 
            { 
                if (_SupressSelectionDetecting)
                    return false;
                return _SelectionExists;
            }
        }
        public bool InSingleFile
        {
            get { return _InSingleFile; }
        }
        public TextViewSelection Selection
        {
            get 
            {
                if (_SupressSelectionDetecting)
                    return null;
                return _Selection; 
            }
        }
        public SourceRange SelectionRange
        {
            get 
            {
                if (_SupressSelectionDetecting)
                    return SourceRange.Empty;
                return _SelectionRange; 
            }
        }
        /// <summary>
        /// Computed once per Update from the view bounds; it is not recomputed if the view changes
        /// before the next Update.
        /// </summary>
        public SourceRange TextViewRange
        {
            get { return _TextViewRange; }
        }
        public bool SupressSelectionDetecting
        {
            get { return _SupressSelectionDetecting; }
            set { _SupressSelectionDetecting = value; }
        }
    }
}
