/*
 * A designer-visible component that describes a feature's keyboard shortcuts. It holds a title, a
 * detail string, a user guide page, header labels and a row collection. Showing, hiding,
 * refreshing and visibility queries are delegated to SolriNex.Hints. Show passes along the Key,
 * Behavior, UndefinedText and OrText strings, so those labels must be set before showing.
 * StorageKey combines Title and FeatureDetail into an identifier. Four events let handlers size
 * and paint rows and icons; the On... methods raise them only when handlers are attached, and the
 * event args classes carry results and a Handled flag back to the raiser.
 */
using System;
using System.Drawing;
using System.ComponentModel;

namespace DevExpress.SolriNex.Core
{
    [ToolboxItem(true), System.ComponentModel.Designer(typeof(ShortcutsHintDesigner))]
    public class ShortcutsHint : System.ComponentModel.Component
    {
        /// <summary>
        /// Created in InitializeComponent and disposed with this component.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private AnimationSpeed _AnimationSpeed;
        private string _Title;
        private string _UserGuidePage;
        private string _FeatureDetail;
        /// <summary>
        /// Created once and exposed only through a getter, so the collection instance never
        /// changes. Only its contents are edited and serialized.
        /// </summary>
        private ShortcutsHintRows _Shortcuts = new ShortcutsHintRows();
        /// <summary>
        /// Default header labels and connector strings, used until code or the designer assigns
        /// others. The connector keeps its leading and trailing spaces.
        /// </summary>
        private string _Key = "Key";
        private string _Behavior = "Behavior";
        private string _Undefined = "Undefined";
        private string _Or = " or ";
        public ShortcutsHint()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Adding itself to the container means the component is disposed when that container is
        /// disposed.
        /// </summary>
        public ShortcutsHint(System.ComponentModel.IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);

            InitializeComponent();
        }
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only an explicit Dispose call, with disposing set to true, releases the owned
            // container. The finalizer path skips it.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        /// <summary>
        /// Forwards to the row collection, which finds the row by action name and replaces its
        /// description.
        /// </summary>
        public void ChangeBehaviorDescription(string actionName, string newDescription)
        {
            _Shortcuts.ChangeBehaviorDescription(actionName, newDescription);
        }
        public void Hide()
        {
            SolriNex.Hints.HideShortcutsHint(this);
        }
        /// <summary>
        /// Like Hide(), but lets the caller choose whether the hint slides down as it is hidden.
        /// </summary>
        public void Hide(bool slideDown)
        {
            SolriNex.Hints.HideShortcutsHint(this, slideDown);
        }
        /// <summary>
        /// The first false is forceDisplay, the same flag the Show(bool) overload lets callers set.
        /// The second flag is passed as false by both overloads.
        /// </summary>
        public void Show()
        {
            SolriNex.Hints.ShowShortcutsHint(this, false, false, Key, Behavior, UndefinedText, OrText);
        }

        public void Show(bool forceDisplay)
        {
            SolriNex.Hints.ShowShortcutsHint(this, forceDisplay, false, Key, Behavior, UndefinedText, OrText);
        }
        /// <summary>
        /// Calls Hints.RefreshForm with no argument, so this hint is not passed along.
        /// </summary>
        public void RefreshForm()
        {
            SolriNex.Hints.RefreshForm();
        }
        #region StorageKey
        /// <summary>
        /// For example, Title "Rename" and FeatureDetail "Local" give "Rename.Local". An empty
        /// Title with FeatureDetail "Local" gives "Local". Both empty or null give
        /// "NoTitleSpecified". Hints with the same title and detail share one key.
        /// </summary>
        internal string StorageKey
        {
            get
            {
                // This starting value is always overwritten by one of the three branches below.
                string ShortcutID = "";
                if (Title != null && Title.Length > 0)
                {
                    ShortcutID = Title;
                    if (_FeatureDetail != null && _FeatureDetail.Length > 0)
                        ShortcutID += "." + _FeatureDetail;
                }
                else if (_FeatureDetail != null && _FeatureDetail.Length > 0)
                    ShortcutID = _FeatureDetail;
                else ShortcutID = "NoTitleSpecified";
                return ShortcutID;
            }
        }
        #endregion
        #region Properties
        #region AnimationSpeed
        [Category("Appearance"),
        Description("Determines whether this ShortcutsHint will slide into view smoothly, fast, or simply appear immediately without animation. For performance-intensive hints, set this property to None."),
        DefaultValue(true)]
        public AnimationSpeed AnimationSpeed
        {
            get{return _AnimationSpeed;}
            // Like the other setters here, it only stores the value after an equality check. No
            // event is raised, and nothing is redrawn.
            set
            {
                if (_AnimationSpeed == value)
                    return;
                _AnimationSpeed = value;
            }
        }
        #endregion

        #region UserGuidePage
        [Category("Behavior"),
        Description("A path to the user guide page (or a page file name) containing more information about the feature this ShortcutsHint documents.")]
        public string UserGuidePage
        {
            get { return _UserGuidePage; }
            set
            {
                if (_UserGuidePage == value)
                    return;
                _UserGuidePage = value;
            }
        }
        #endregion UserGuidePage
        #region Title
        /// <summary>
        /// Title is the first part of StorageKey, so renaming a hint also changes its storage key.
        /// </summary>
        [Category("Appearance"),
        Description("The title for the ShortcutsHint window."),
        Localizable(true)]
        public string Title
        {
            get { return _Title; }
            set
            {
                if (_Title == value)
                    return;
                _Title = value;
            }
        }
        #endregion Title
        #region FeatureDetail
        /// <summary>
        /// Appended to Title in StorageKey, or used alone when Title is empty. Changing it changes
        /// the key.
        /// </summary>
        [Category("Behavior"),
        Localizable(true),
        Description("The detail string to uniquely identify the feature this ShortcutsHint documents. If left empty, the Title of your ShortcutsHint will be used to determine persistence options, like whether this ShortcutsHint should be displayed.")]
        public string FeatureDetail
        {
            get { return _FeatureDetail; }
            set
            {
                if(_FeatureDetail == value)
                    return;
                _FeatureDetail = value;
            }
        }
        #endregion FeatureDetail
        #region Shortcuts
        [Category("Appearance"),
        Description("Shortcut binding descriptions for this ShortcutsHint."),
        Localizable(true),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ShortcutsHintRows Shortcuts
        {
            get
            {
                return _Shortcuts;
            }
        }
        #endregion Shortcuts
        #region Key
        [Category("Appearance"),
        Description("The title for the ShortcutsHint key header."),
        Localizable(true)]
        public string Key
        {
            get{ return _Key; }
            set
            {
                if (_Key == value)
                    return;
                _Key = value;
            }
        }
        #endregion
        #region Behavior
        [Category("Appearance"),
        Description("The title for the ShortcutsHint behavior header."),
        Localizable(true)]
        public string Behavior
        {
            get { return _Behavior; }
            set
            {
                if (_Behavior == value)
                    return;
                _Behavior = value;
            }
        }
        #endregion
        #region UndefinedText
        /// <summary>
        /// Hidden from the property grid and left out of designer serialization, so only code can
        /// change it. It is passed to Hints.ShowShortcutsHint on every Show.
        /// </summary>
        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string UndefinedText
        {
            get { return _Undefined; }
            set { _Undefined = value; }
        }
        #endregion
        #region OrText
        /// <summary>
        /// Hidden and left unserialized like UndefinedText, and likewise passed on every Show.
        /// </summary>
        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string OrText
        {
            get { return _Or; }
            set { _Or = value; }
        }
        #endregion OrText
        #region IsVisible
        /// <summary>
        /// Not cached; each read asks SolriNex.Hints whether this hint is currently displayed.
        /// </summary>
        public bool Visible
        {
            get
            {
                return SolriNex.Hints.IsShortcutsHintVisible(this);
            }
        }
        #endregion
        #region HasCalcRowSizeHandlers
        /// <summary>
        /// Get a boolean value indicating whether this ShortcutsHint control has any CalcRowSizeHandlers.
        /// </summary>
        /// <value>Boolean</value>
        [Browsable(false)]
        public bool HasCalcRowSizeHandlers
        {
            // True as soon as any handler is subscribed to CalcRowSize. The other three Has...
            // properties follow the same pattern for their events.
            get { return !(CalcRowSize == null); }
        }
        #endregion HasCalcRowSizeHandlers
        #region HasCalcIconSizeHandlers
        /// <summary>
        /// Get a boolean value indicating whether this ShortcutsHint control has any CalcIconSizeHandlers.
        /// </summary>
        /// <value>Boolean</value>
        [Browsable(false)]
        public bool HasCalcIconSizeHandlers
        {
            get { return !(CalcIconSize == null); }
        }
        #endregion HasCalcIconSizeHandlers
        #region HasDrawRowHandlers
        /// <summary>
        /// Get a boolean value indicating whether this ShortcutsHint control has any DrawRowHandlers.
        /// </summary>
        /// <value>Boolean</value>
        [Browsable(false)]
        public bool HasDrawRowHandlers
        {
            get { return !(DrawRow == null); }
        }
        #endregion HasDrawRowHandlers
        #region HasDrawIconHandlers
        /// <summary>
        /// Get a boolean value indicating whether this ShortcutsHint control has any DrawIconHandlers.
        /// </summary>
        /// <value>Boolean</value>
        [Browsable(false)]
        public bool HasDrawIconHandlers
        {
            get { return !(DrawIcon == null); }
        }
        #endregion HasDrawIconHandlers
        #endregion
        #region Methods
        #region OnCalcRowSize
        /// <summary>
        /// EditorBrowsable Never hides this from IntelliSense, and it is virtual so subclasses can
        /// intercept it. The handler check avoids invoking a null delegate. Handlers get the
        /// raiser's own args object, so the sizes and Handled they set reach the caller.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void OnCalcRowSize(CalcRowSizeEventArgs ea)
        {
            if(HasCalcRowSizeHandlers)
                CalcRowSize(this, ea);
        }
        #endregion OnCalcRowSize
        #region OnCalcIconSize
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void OnCalcIconSize(CalcIconSizeEventArgs ea)
        {
            if(HasCalcIconSizeHandlers)
                CalcIconSize(this, ea);
        }
        #endregion OnCalcIconSize
        #region OnDrawRow
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void OnDrawRow(DrawRowEventArgs ea)
        {
            if(HasDrawRowHandlers)
                DrawRow(this, ea);
        }
        #endregion OnDrawRow
        #region OnDrawIcon
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void OnDrawIcon(DrawIconEventArgs ea)
        {
            if(HasDrawIconHandlers)
                DrawIcon(this, ea);
        }
        #endregion OnDrawIcon
        #endregion
        #region Events
        /// <summary>
        /// Raised only through the On... methods above, each guarded by its Has... check.
        /// </summary>
        public event CalcRowSizeEventHandler CalcRowSize;
        public event CalcIconSizeEventHandler CalcIconSize;
        public event DrawRowEventHandler DrawRow;
        public event DrawIconEventHandler DrawIcon;
        #endregion Events
    }
    #region EventArgs
    #region DrawRowEA
    /// <summary>
    /// Does not derive from EventArgs. The parameterless constructor leaves the row, Graphics and
    /// brush null and the geometry empty. Handled starts false; a handler can set it for the
    /// raising code to read.
    /// </summary>
    public class DrawRowEventArgs
    {
        private ShortcutsHintRow _Row;
        private bool _Handled;
        private Point _Location;
        private Size _Size;
        private Graphics _Gr;
        private Brush _BackgroundBrush;
        public DrawRowEventArgs()
        {
            _Handled = false;
            _Row = null;
            _Gr = null;
            _Location = Point.Empty;
            _Size = Size.Empty;
            _BackgroundBrush = null;
        }
        /// <summary>
        /// The row, Graphics, background brush, location and size are stored as given, with no null
        /// checks.
        /// </summary>
        public DrawRowEventArgs(ShortcutsHintRow row, Graphics gr, Brush backgroundBrush, Point location, Size size)
        {
            _Handled = false;
            _BackgroundBrush = backgroundBrush;
            _Row = row;
            _Gr = gr;
            _Location = location;
            _Size = size;
        }

        #region Row
        public ShortcutsHintRow Row
        {
            get{return _Row;}
            set{_Row = value;}
        }
        #endregion
        #region Handled
        public bool Handled
        {
            get{return _Handled;}
            set{_Handled = value;}
        }
        #endregion
        #region BackgroundBrush
        public Brush BackgroundBrush
        {
            get{return _BackgroundBrush;}
            set{_BackgroundBrush = value;}
        }
        #endregion
        #region Location
        public Point Location
        {
            get{return _Location;}
            set{_Location = value;}
        }
        #endregion
        #region Size
        public Size Size
        {
            get{return _Size;}
            set{_Size = value;}
        }
        #endregion
        #region Gr
        public Graphics Gr
        {
            get{return _Gr;}
            set{_Gr = value;}
        }
        #endregion
    }
    #endregion
    #region DrawIconEA
    /// <summary>
    /// Carries the same data as DrawRowEventArgs minus the size and background brush, since only an
    /// icon's position is supplied.
    /// </summary>
    public class DrawIconEventArgs
    {
        private ShortcutsHintRow _Row;
        private bool _Handled;
        private Point _Location;
        private Graphics _Gr;
        public DrawIconEventArgs()
        {
            _Handled = false;
            _Row = null;
            _Gr = null;
            _Location = Point.Empty;
        }
        public DrawIconEventArgs(ShortcutsHintRow row, Graphics gr, Point location)
        {
            _Handled = false;
            _Row = row;
            _Gr = gr;
            _Location = location;
        }

        #region Row
        public ShortcutsHintRow Row
        {
            get{return _Row;}
            set{_Row = value;}
        }
        #endregion
        #region Handled
        public bool Handled
        {
            get{return _Handled;}
            set{_Handled = value;}
        }
        #endregion
        #region Location
        public Point Location
        {
            get{return _Location;}
            set{_Location = value;}
        }
        #endregion
        #region Gr
        public Graphics Gr
        {
            get{return _Gr;}
            set{_Gr = value;}
        }
        #endregion
    }
    #endregion
    #region  CalcRowSizeEA
    /// <summary>
    /// The two-argument constructor chains to the four-argument one with 0 for both sizes. Width
    /// and height therefore stay zero unless the raiser supplies them or a handler writes them.
    /// </summary>
    public class CalcRowSizeEventArgs
    {
        private Graphics _Gr;
        private bool _Handled;
        private ShortcutsHintRow _Row;
        private int _RowWidth;
        private int _RowHeight;
        #region Construction
        public CalcRowSizeEventArgs(ShortcutsHintRow row, Graphics gr) : this(row, gr, 0, 0) { }

        public CalcRowSizeEventArgs(ShortcutsHintRow row, Graphics gr, int rowWidth, int rowHeight)
        {
            _Handled = false;
            _Row = row;
            _Gr = gr;
            _RowWidth = rowWidth;
            _RowHeight = rowHeight;
        }
        #endregion
        #region Properties
        public Graphics gr
        {
            get{return _Gr;}
            set{_Gr = value;}
        }
        public bool Handled
        {
            get{return _Handled;}
            set{_Handled = value;}
        }
        public ShortcutsHintRow Row
        {
            get{return _Row;}
            set{_Row = value;}
        }
        public int RowWidth
        {
            get{return _RowWidth;}
            set{_RowWidth = value;}
        }
        public int RowHeight
        {
            get{return _RowHeight;}
            set{_RowHeight = value;}
        }
        #endregion
    }
    #endregion
    #region CalcIconSizeEA
    /// <summary>
    /// IconWidth and IconHeight start at 0. A handler writes them into this object for the raiser
    /// to read back.
    /// </summary>
    public class CalcIconSizeEventArgs
    {
        #region Construction
        public CalcIconSizeEventArgs(ShortcutsHintRow row, Graphics gr)
        {
            _Handled = false;
            _Row = row;
            _Gr = gr;
            _IconWidth = 0;
            _IconHeight = 0;
        }
        #endregion
        #region Properties
        private Graphics _Gr;
        public Graphics gr
        {
            get{return _Gr;}
            set{_Gr = value;}
        }
        private bool _Handled;
        public bool Handled
        {
            get{return _Handled;}
            set{_Handled = value;}
        }
        private ShortcutsHintRow _Row;
        public ShortcutsHintRow Row
        {
            get{return _Row;}
            set{_Row = value;}
        }
        private int _IconWidth;
        public int IconWidth
        {
            get{return _IconWidth;}
            set{_IconWidth = value;}
        }
        private int _IconHeight;
        public int IconHeight
        {
            get{return _IconHeight;}
            set{_IconHeight = value;}
        }
        #endregion
    }
    #endregion
    #endregion
}
