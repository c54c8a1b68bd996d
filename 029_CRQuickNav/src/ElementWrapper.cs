/*
 * Captures a snapshot of one parsed code element for the navigation list: its name, kind,
 * visibility, source ranges in one file, parent names and whether it is local, plus an
 * ElementWrapperPainter that renders it. Everything except the InActive flags and the painter's
 * match data is computed once in the constructor, where later steps read fields set by earlier
 * ones. ElementFilter reads these properties and writes the match data, and ElementsHintForm reads
 * the parent names and path.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.UserControls;
using System.Text.RegularExpressions;

namespace CR_QuickNav
{
    #region class ElementWrapper - (14)
    /// <summary>
	/// Summary description for ElementWrapper.
	/// </summary>
	public class ElementWrapper : IUpperCaseLettersElement
    {
        #region Fields - (30)

        private string _Path;
        private string _Name;
        private LanguageElementType _ElementType;
        private MemberVisibility _Visibility;
        private SourceRange _Range;
        private SourceRange _NameRange;
        private string _ParentMethod;
        private string _ParentType;
        private string _ParentNamespace;
        private bool _InActiveFile;
        private bool _InActiveNamespace;
        private bool _InActiveProject;
        private bool _InActiveSolution;
        private bool _IsConstructorOrDestructor;
        private bool _IsLocal;
        private ElementWrapperPainter _Painter;

        #endregion Fields

        #region Constructor - (1)

        /// <summary>
        /// Throws ArgumentNullException for a null element, and fileIndex picks which of the
        /// element's files and ranges to record. The order below matters: DefineParents needs _Path
        /// and _Name, while DefineSignature and CanDrawQualifier need _ElementType, _IsLocal and
        /// _IsConstructorOrDestructor, so all of these must be set before CreatePainter runs.
        /// </summary>
        public ElementWrapper(UpperCaseLettersCache cache, IElement element, bool isLocal, int fileIndex)
        {
            if (element == null)
                throw new ArgumentNullException("element", "element should be assigned");

            // Get path and source ranges
            SetPathAndRanges(element, fileIndex);

            // Element name
            _Name = GetElementName(element);

            _ElementType = element.ElementType;

            _IsLocal = isLocal;
            _IsConstructorOrDestructor = IsContructorOrDestructor(element);
            // visibility
            _Visibility = GetMemberVisibility(element);
            // painter
            CreatePainter(cache, element);
        }

        /// <summary>
        /// The painter is built from the raw element name, and then _Name is replaced by the name
        /// the signature step produces, so the Name property can differ from the parser's name.
        /// DefineParents runs before DefineSignature because the constructor case reads
        /// _ParentType. A negative image index falls back to 0.
        /// </summary>
        private void CreatePainter(UpperCaseLettersCache cache, IElement element)
        {
            // image
            _Painter = new ElementWrapperPainter(cache, _Name);
            _Painter.Icons = SolriNex.Resources.SourceModelImages;
            _Painter.IconIndex = (element.ImageIndex >= 0) ? element.ImageIndex : 0;
            // Parents
            string elementQualifier;
            string elementNodeInfo;
            DefineParents(element, out elementQualifier, out elementNodeInfo);
            _Painter.Qualifier = elementQualifier;
            _Painter.NodeInfo = elementNodeInfo;
            // Signature
            string lSignature;
            string lName;
            int nameIndex;
            DefineSignature(element, _Name, out lSignature, out lName, out nameIndex);
            _Name = lName;

            _Painter.Signature = lSignature;
            _Painter.Name = lName;
            _Painter.NameIndex = nameIndex;
            _Painter.DrawQualifier = CanDrawQualifier();
            _Painter.DrawNodeInfo = CanDrawNodeInfo();
        }

        private bool IsContructorOrDestructor(IElement element)
        {
            IMethodElement lMethodElem = element as IMethodElement;
            if (lMethodElem == null)
                return false;
            return (lMethodElem.IsConstructor || lMethodElem.IsDestructor);
        }

        private MemberVisibility GetMemberVisibility(IElement element)
        {
            IMemberElement lMemberElem = element as IMemberElement;
            if (lMemberElem == null)
                return MemberVisibility.Illegal;
            return lMemberElem.Visibility;
        }

        /// <summary>
        /// When fileIndex is outside either the Ranges or the NameRanges list, the path stays empty
        /// and both ranges stay SourceRange.Empty. A source-file element is its own file and always
        /// uses range 0; any other element uses the same index into Files, Ranges and NameRanges.
        /// </summary>
        private void SetPathAndRanges(IElement element, int fileIndex)
        {
            _Path = "";
            _NameRange = SourceRange.Empty;
            _Range = SourceRange.Empty;
            if (fileIndex < 0 || fileIndex >= element.Ranges.Count || fileIndex >= element.NameRanges.Count)
                return;
            int rangeIndex = fileIndex;
            ISourceFile file = element as ISourceFile;
            if (file != null)
                rangeIndex = 0;
            else
                file = element.Files[rangeIndex];
            _Path = file.Name;
            _Range = (SourceRange)element.Ranges[rangeIndex];
            _NameRange = (SourceRange)element.NameRanges[rangeIndex];
        }

        private string GetElementName(IElement element)
        {
            if (element == null)
                return String.Empty;
            if (element.ElementType == LanguageElementType.SourceFile)
                return System.IO.Path.GetFileName(element.Name);
            return element.Name;
        }

        /// <summary>
        /// Source files use their name as the whole signature. For a constructor or destructor with
        /// a known parent type Foo, a signature S becomes "Foo.S", or "FooS" when S already starts
        /// with '.', and the displayed name becomes "Foo" at index 0.
        /// </summary>
        private void DefineSignature(IElement element, string elementName, out string signature, out string name, out int nameIndex)
        {
            signature = "";
            name = elementName;
            nameIndex = 0;
            if (element == null)
                return;
            if (element.ElementType == LanguageElementType.SourceFile)
            {
                signature = elementName;
                return;
            }            
            signature = SignatureBuilder.GetSignature(element, true, out name, out nameIndex);
            if (_IsConstructorOrDestructor && !String.IsNullOrEmpty(_ParentType))
            {
                string dot = ".";
                if (signature != null && signature.StartsWith(dot))
                    dot = "";
                signature = _ParentType + dot + signature;
                name = _ParentType;
                nameIndex = 0;
            }
        }

        /// <summary>
        /// Records the parent method, type and namespace names, which stay null when absent. For a
        /// source file, the qualifier is the path up to the last occurrence of the file name, so
        /// "src\Foo.cs" gives "src\", and the second output carries the project name. For other
        /// elements, the qualifier is the parent type name.
        /// </summary>
        private void DefineParents(IElement element, out string qualifier, out string projectName)
        {
            qualifier = "";
            projectName = "";
            IElement parentElement = element.ParentMethod;
            if(parentElement != null)
                _ParentMethod = parentElement.Name;

            parentElement = element.ParentType;
            if (parentElement != null)
                _ParentType = parentElement.Name;

            parentElement = element.ParentNamespace;
            if (parentElement != null)
                _ParentNamespace = parentElement.Name;

            if(element.ElementType == LanguageElementType.SourceFile)
            {
                int nameIndex = _Path.LastIndexOf(_Name);
                if(nameIndex >= 0)
                    qualifier = _Path.Remove(nameIndex);
                IProjectElement projElem = element.Project;
                if(projElem != null)
                    projectName = projElem.Name;
            }
            else
                qualifier = _ParentType;
        }

        /// <summary>
        /// Qualifiers are hidden for source files, constructors, destructors and local elements;
        /// source files show node info instead.
        /// </summary>
        private bool CanDrawQualifier()
        {
            if (_ElementType == LanguageElementType.SourceFile)
                return false;
            return !(_IsConstructorOrDestructor || _IsLocal);
        }

        private bool CanDrawNodeInfo()
        {
            return (_ElementType == LanguageElementType.SourceFile);
        }

        #endregion Constructor

        #region Methods - (1)

        #region Public - (1)

        public void Draw(Graphics gr, Rectangle bounds, string filterMask, bool drawQualifier, bool isFocused, bool isFiltered)
        {
            _Painter.Draw(gr, bounds, filterMask, drawQualifier, isFocused, isFiltered);
        }

        #endregion Public
        #endregion Methods

        #region Properties - (21)

        public string Path
        {
            get { return _Path; }
        }

        public string Name
        {
            get { return _Name; }
        }

        public LanguageElementType ElementType
        {
            get { return _ElementType; }
        }

        public MemberVisibility Visibility
        {
            get { return _Visibility; }
        }

        public SourceRange Range
        {
            get { return _Range; }
        }

        public SourceRange NameRange
        {
            get { return _NameRange; }
        }

        public bool IsLocal
        {
            get { return _IsLocal; }
        }

        /// <summary>
        /// The constructor does not set this, so it stays false until assigned; ElementFilter's
        /// location check reads this flag and the other three InActive flags.
        /// </summary>
        public bool InActiveFile
        {
            get { return _InActiveFile; }
            set { _InActiveFile = value; }
        }

        public bool InActiveNamespace
        {
            get { return _InActiveNamespace; }
            set { _InActiveNamespace = value; }
        }

        public bool InActiveProject
        {
            get { return _InActiveProject; }
            set { _InActiveProject = value; }
        }

        public bool InActiveSolution
        {
            get { return _InActiveSolution; }
            set { _InActiveSolution = value; }
        }

        /// <summary>
        /// Changing this after construction does not recompute the signature, name or qualifier
        /// flag that the constructor derived from it.
        /// </summary>
        public bool IsConstructorOrDestructor
        {
            get { return _IsConstructorOrDestructor; }
            set 
            {
                if (_IsConstructorOrDestructor == value)
                    return;
                _IsConstructorOrDestructor = value;
            }
        }

        /// <summary>
        /// The value is stored on the painter rather than the wrapper; ElementFilter writes the
        /// latest name-match results here.
        /// </summary>
        public MatchCollection MatchColl
        {
            get { return _Painter.MatchColl; }
            set { _Painter.MatchColl = value; }
        }

        public bool HasUpperCaseMatch
        {
            get { return _Painter.HasUpperCaseMatch; }
            set { _Painter.HasUpperCaseMatch = value; }
        }

        /// <summary>
        /// Supplied by the painter, which was created with the element name as it stood before
        /// DefineSignature replaced it.
        /// </summary>
        public string UpperCaseLetters
        {
            get { return _Painter.UpperCaseLetters; }
        }

        public string ParentMethod
        {
            get { return _ParentMethod; }
        }

        public string ParentType
        {
            get { return _ParentType; }
        }

        public string ParentNamespace
        {
            get { return _ParentNamespace; }
        }
        #endregion Properties
    }
    #endregion class ElementWrapper
}
