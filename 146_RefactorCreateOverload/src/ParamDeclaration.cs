/*
 * Wraps one parser parameter for the overload UI. The constructor clones the Param and records
 * several things from the original: its source range and text in the active document, a default
 * initializer for its type, a name, and deep clones of its attributes and comments. Select,
 * UnSelect and InvertSelection set the flag that drives the output. A selected parameter becomes a
 * local variable through ToVariable, and its call argument becomes a value. An unselected one is
 * passed through by name. Draw strikes through the original text of selected parameters only. A
 * static counter, shared by every instance, names unnamed parameters.
 */
using System;

using System.Windows.Forms;
using System.Drawing;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.SolriNex.Diagnostics.General;

using EnvDTE;
using Expression = DevExpress.SolriNex.StructuralParser.Expression;
using DevExpress.SolriNex.Common;
using DevExpress.Refactor.Core.UI;

namespace Refactor_CreateOverload
{
    public class ParamDeclaration
    {
        #region Private members

        /// <summary>
        /// Prefix for generated names of unnamed parameters; the counter value is appended, giving
        /// for example "param0".
        /// </summary>
        private const string STR_DefaultName = "param";

        private MethodDescription _MethodDescription;
        /// <summary>
        /// Holds the clone made in the constructor, not the tree node passed in.
        /// </summary>
        private Param _Parameter; // Ref to declaration of the parameter
        /// <summary>
        /// Spans the parameter together with any leading attribute sections (see GetParamRange).
        /// </summary>
        private SourceRange _TextRange; // Source text - String Presentation of the parameter
        private string _Text;
        private Color _CrossLineColor = Color.Red;

        private string _DefaultParamName;
        private string _DefaultParamValue;

        /// <summary>
        /// Default initializer generated for the parameter's type with reference wrappers stripped;
        /// it is null for C++ arrays.
        /// </summary>
        private Expression _DefValueExpression;
        private NodeList _AttributeSections;
        private NodeList _Comments;

        private bool _IsSelected;

        /// <summary>
        /// Static, so numbering continues across instances until it is reset through ParamsCounter.
        /// </summary>
        private static int _ParamsCounter;

        #endregion Private members

        // Public
        // Constructors
        public ParamDeclaration(Param param, MethodDescription methodDescription)
        {
            _MethodDescription = methodDescription;
            _Parameter = param.Clone() as Param;
            _DefValueExpression = GetDefaultValueExpression(param.MemberTypeReference);
            // The range must be set before the next line, which reads the captured text through
            // it.
            _TextRange = GetParamRange(param);
            _Text = SolriNex.Documents.ActiveTextDocument.GetText(_TextRange);
            _DefaultParamName = GetDefaultParamName(param);
            _DefaultParamValue = param.DefaultValue;

            _AttributeSections = GetAttributeSections(param);
            _Comments = GetAttachedComments(param);

            _IsSelected = false;
        }
        // Private

        // Methods

        private Expression GetDefaultValueExpression(TypeReferenceExpression typeRef)
        {
            // Unwraps reference-type wrappers first, so the initializer matches the underlying
            // type.
            TypeReferenceExpression type = StripFromReferenceModificator(typeRef);
            // C++ arrays get no type default; the resulting null later makes ToVariable report an
            // array warning.
            if (SolriNex.Language.IsCPlusPlus && type.IsArrayType)
                return null;
            return DefaultValueGenerator.GetDefaultInitializerForType(type); ;
        }

        private void DrawCrossLine(TextView view, SourceRange range)
        {
            if (range.IsEmpty)
                return;

            // A new StrikeThrough is created for each paint and disposed right after painting.
            StrikeThrough st = new StrikeThrough();
            st.TextView = view;
            st.Range = new SourceRange(range.Start, range.End);
            st.Paint(view.Graphics);
            st.Dispose();
        }

        private void DrawReplacedText(EditorPaintEventArgs ea, SourceRange range)
        {
            // Does nothing without paint args or a view, or when the parameter had no range.
            if (ea == null || ea.TextView == null || range == SourceRange.Empty)
                return;

            // Overlays the captured original text in grey at the range start, then strikes through
            // that range.
            ea.OverlayText(_Text, range.Start.Line, range.Start.Offset, Color.Gray);
            DrawCrossLine(ea.TextView, range);
        }


        private string GetFromattedName()
        {
            return SolriNex.Strings.Get("FormatLocalName", Name);
        }

        private string GetLinkedName()
        {
            return DevExpress.ZenmeRix.Constants.TextCommands.Link(Name);
        }

        private string GetLinkedFromattedName()
        {
            return SolriNex.TextCommands.Format("Link", new string[] { GetFromattedName() });
        }

        private string GetDefaultParamName(Param param)
        {
            if (!SolriNex.StrUtil.IsNullOrEmpty(param.Name))
                return param.Name;

            // Post-increments the shared counter, so successive unnamed parameters get param0,
            // param1, and so on.
            return string.Format("{0}{1}", STR_DefaultName, _ParamsCounter++);
        }

        private NodeList GetAttributeSections(Param param)
        {
            if (param == null)
                return null;
            // Returns null rather than an empty list when there are no attributes;
            // GetAttachedComments does the same for comments.
            if (param.AttributeCount == 0)
                return null;

            return param.Attributes.DeepClone();
        }

        private NodeList GetAttachedComments(Param param)
        {
            if (param == null)
                return null;
            if (param.CommentCount == 0)
                return null;

            return new NodeList(param.Comments.DeepClone());
        }

        private SourceRange GetParamRange(Param param)
        {
            if (param == null)
                return SourceRange.Empty;

            SourceRange range = new SourceRange(param.Range.Start, param.Range.End);

            // Without attribute sections the parameter's own range is used. Otherwise the start
            // moves back to the first section, so a parameter like [In] int x is covered whole.
            if (param.AttributeSectionsCount == 0)
                return range;

            LanguageElement element = param.AttributeSections[0] as LanguageElement;
            if (element == null)
                return range;

            return new SourceRange(element.Range.Start, param.Range.End);
        }

        public static bool HasReferenceModificator(TypeReferenceExpression type)
        {
            if (type == null)
                return false;
            return type.IsReferenceType;
        }

        public static TypeReferenceExpression StripFromReferenceModificator(TypeReferenceExpression type)
        {
            if (type == null)
                return null;

            // Walks BaseType until the type is no longer a reference type or the chain ends in
            // null, so nested wrappers are all removed.
            while ((type != null) && (HasReferenceModificator(type)))
                type = type.BaseType;

            return type;
        }


        // Public

        // Methods
        public void Select()
        {
            _IsSelected = true;
        }

        public void UnSelect()
        {
            _IsSelected = false;
        }

        public void InvertSelection()
        {
            _IsSelected = !_IsSelected;
        }


        /// <summary>
        /// Recomputes the range, for example after the document changed; a null param keeps the old
        /// range.
        /// </summary>
        public void CorrectRange(Param param)
        {
            if (param == null)
                return;

            _TextRange = GetParamRange(param);
        }

        public Variable ToVariable(out string warning)
        {
            warning = "";

            if (_Parameter == null)
                return null;

            Variable variable;

            // Starts from the type default. An explicit default, taken from the expression first
            // and then from the text, replaces it.
            Expression defaultValueExpression = _DefValueExpression;
            bool needDefaultValueExpression = (_Parameter.DefaultValueExpression != null) || !SolriNex.StrUtil.IsNullOrEmpty(_Parameter.DefaultValue);
            if (needDefaultValueExpression)
            {
                if (_Parameter.DefaultValueExpression != null)
                    defaultValueExpression = _Parameter.DefaultValueExpression.Clone() as Expression;
                else
                    defaultValueExpression = new SnippetExpression(_Parameter.DefaultValue);
            }
            // Const wins first. An initialized variable is used when there is a value and the
            // parameter is not out, or when it had an explicit default. For example, out int with
            // no explicit default yields a plain Variable even though int has a type default.
            if (_Parameter.IsConst)
                variable = new Const();
            else if ((defaultValueExpression != null) && ((_Parameter.Direction != ArgumentDirection.Out) || needDefaultValueExpression))
                variable = new InitializedVariable();
            else
                variable = new Variable();

            // Uses the same linked formatted name that ToElementReferenceExpression yields for a
            // selected parameter, so the declaration and its uses share one name.
            variable.Name = this.GetLinkedFromattedName();
            variable.MemberTypeReference = StripFromReferenceModificator(_Parameter.MemberTypeReference);

            if (variable is InitializedVariable)
                (variable as InitializedVariable).Expression = defaultValueExpression;
            else if (variable is Const)
                (variable as Const).Expression = defaultValueExpression;

            // The warning depends only on the generated type default, checked against the stripped
            // type.
            if (variable.MemberTypeReference != null && variable.MemberTypeReference.IsArrayType && _DefValueExpression == null)
                warning = DevExpress.Refactor.Core.UI.CreateOverload.ArrayNeedsInitialization;
            return variable;
        }


        /// <summary>
        /// Selected parameters are referenced by the linked formatted name, matching the variable
        /// from ToVariable; others use the plain Name.
        /// </summary>
        public Expression ToElementReferenceExpression()
        {
            string paramName = this.Name;
            if (_IsSelected)
                paramName = GetLinkedFromattedName();
            return new ElementReferenceExpression(paramName);
        }


        public Expression ToDirectionExpression()
        {
            Expression expression = ToElementReferenceExpression();
            if (expression == null)
                return null;

            // In arguments stay bare; out and ref arguments are wrapped with their direction.
            if (this.Direction == ArgumentDirection.In)
                return expression;

            return new ArgumentDirectionExpression(Direction, expression);
            ;
        }

        public Expression ToConstructorArg()
        {
            // A selected parameter passes a value: its DefaultValue text if set, else the type
            // default, which may be null. Unlike ToVariable, it does not consult
            // DefaultValueExpression.
            if (IsSelected)
            {
                bool needDefaultValueExpression = !SolriNex.StrUtil.IsNullOrEmpty(_Parameter.DefaultValue);
                Expression defaultValueExpression = _DefValueExpression;
                if (needDefaultValueExpression)
                    defaultValueExpression = new SnippetExpression(_Parameter.DefaultValue);
                return defaultValueExpression;
            }
            return ToElementReferenceExpression();
        }

        public void Draw(EditorPaintEventArgs ea)
        {
            // Exceptions while painting are caught and logged, not thrown.
            if (!this.IsSelected) return;

            try
            {
                DrawReplacedText(ea, this.TextRange);
            }
            catch (Exception e)
            {
                Log.SendError(string.Format("CreateOverload : Exception {0} was getting during drowing of the cross line", e.Message));
            }
        }

        private string Marker
        {
            get { return SolriNex.TextCommands.Format("Marker"); }
        }

        // Properties
        public MethodDescription MethodDescription { get { return _MethodDescription; } }

        public Param Parameter
        {
            get { return _Parameter; }
        }

        public string Name
        {
            get
            {
                // Returns empty without a parameter, and the generated default name when the
                // parameter is unnamed.
                if (_Parameter == null)
                    return string.Empty;

                if (SolriNex.StrUtil.IsNullOrEmpty(_Parameter.Name))
                    return _DefaultParamName;

                return _Parameter.Name;
            }
        }

        public string LinkedName
        {
            get
            {
                return GetLinkedFromattedName();
            }
        }

        public string ParamType
        {
            get
            {
                if (_Parameter == null)
                    return string.Empty;
                return _Parameter.ParamType;
            }
        }

        public ArgumentDirection Direction
        {
            get
            {
                if (_Parameter == null)
                    return ArgumentDirection.In;
                return _Parameter.Direction;
            }
        }

        public SourceRange TextRange { get { return _TextRange; } }

        public string DefaultParamName
        {
            get { return _DefaultParamName; }
        }

        /// <summary>
        /// Starts as the parameter's DefaultValue and is settable, but ToVariable and
        /// ToConstructorArg read _Parameter.DefaultValue instead.
        /// </summary>
        public string DefaultParamValue
        {
            get { return _DefaultParamValue; }
            set { _DefaultParamValue = value; }
        }

        public NodeList AttributeSections { get { return _AttributeSections; } }

        public NodeList Comments { get { return _Comments; } }

        public bool IsSelected { get { return _IsSelected; } }

        /// <summary>
        /// Gives access to the shared counter so numbering of generated names can be reset.
        /// </summary>
        public static int ParamsCounter { get { return _ParamsCounter; } set { _ParamsCounter = value; } }
    }
}
