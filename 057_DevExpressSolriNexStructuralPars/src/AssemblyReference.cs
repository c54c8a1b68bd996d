/*
 * Describes one assembly reference: its identity (name, version numbers, culture, public key
 * token, strong name), file path, source project and aliases. Constructors fill it from another
 * reference, a System.Reflection.AssemblyName, a bare path, a VSLangProj Reference, or a web site
 * reference. Values read from the VS Reference go through helpers that turn certain exceptions
 * into empty or null values. Element lookups and invalidation are forwarded to an
 * AssemblyModelBase that AssemblyReferenceManager.Instance creates on first use; project
 * references never get one, so these lookups return null for them. The source project and the
 * parsed alias list are also resolved lazily and cached.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Collections.Generic;
using System.Text;
using VSLangProj;
using VSLangProj80;
using DevExpress.SolriNex.Common;
using DevExpress.ZenmeRix.WebProjectInfo;

namespace DevExpress.SolriNex.StructuralParser
{
    using Version = System.Version;
    public class AssemblyReference : PathElement
    {
        #region Fields - Private
        /// <summary>
        /// The kind of reference, as given by the VSLangProj project model.
        /// </summary>
        private prjReferenceType _Type;
        private bool _StrongName;
        /// <summary>
        /// The version as text, kept apart from the four numeric parts.
        /// </summary>
        private string _Version;
        private int _RevisionNumber;
        private string _PublicKeyToken;
        private int _MinorVersion;
        private int _MajorVersion;
        private string _Identity;
        private string _Description;
        private string _Culture;
        private bool _CopyLocal;
        private int _BuildNumber;
        /// <summary>
        /// Set only through the FullName property; CloneDataFrom copies it, the copy constructor
        /// does not.
        /// </summary>
        private string _FullName;
        private bool _IsBroken;
        /// <summary>
        /// A non-empty value makes IsProjectReference true, and then AssemblyModel returns null.
        /// </summary>
        private string _SourceProjectFullName;
        /// <summary>
        /// Created the first time AssemblyModel is read, then reused.
        /// </summary>
        private AssemblyModelBase _AssemblyModel; // We need assembly only when we try to work with them
        #endregion
        /// <summary>
        /// The project resolved from SourceProjectFullName and cached; ClearSourceProject resets
        /// it.
        /// </summary>
        private ProjectElement _SourceProject;
        /// <summary>
        /// Raw comma-separated aliases. The parsed list below is reset to null whenever this string
        /// changes, so Aliases parses it again.
        /// </summary>
        private string _AliasesString;
        private List<string> _Aliases;
        /// <summary>
        /// Returns the cached project, or otherwise resolves it against the active solution through
        /// GetSourceProject, which caches what it finds.
        /// </summary>
        public ProjectElement SourceProject
        {
            get
            {
                if (_SourceProject != null)
                    return _SourceProject;
                ISourceModelService modelService = ParserServices.SourceModelService;
                SolutionElement solution = modelService.ActiveSolution;
                return GetSourceProject(solution);
            }
        }

        #region Constructors
        protected AssemblyReference() : base() { }
        /// <summary>
        /// Copies the identity fields, path and alias string. Unlike CloneDataFrom, it leaves
        /// FullName, IsBroken and the source project name unset.
        /// </summary>
        public AssemblyReference(AssemblyReference reference) : base()
        {
            _BuildNumber = reference.BuildNumber;
            _CopyLocal = reference.CopyLocal;
            _Culture = reference.Culture;
            _Description = reference.Description;
            _Identity = reference.Identity;
            _MajorVersion = reference.MajorVersion;
            _MinorVersion = reference.MinorVersion;
            _Name = reference.Name;
            SetFilePath(reference.FilePath);
            _PublicKeyToken = reference.PublicKeyToken;
            _RevisionNumber = reference.RevisionNumber;
            _StrongName = reference.StrongName;
            _Type = reference.Type;
            _Version = reference.Version;
            _AliasesString = reference._AliasesString;
        }

        public AssemblyReference(System.Reflection.AssemblyName assemblyName)
            : base()
        {
            if (assemblyName == null)
                throw new ArgumentNullException("assemblyName");
            Version version = assemblyName.Version;
            _BuildNumber = version.Build;
            _MajorVersion = version.Major;
            _MinorVersion = version.Minor;
            _RevisionNumber = version.Revision;
            _CopyLocal = false;
            _Culture = assemblyName.CultureInfo.Name;
            _Description = string.Empty;
            _Identity = string.Empty;
            _Name = assemblyName.Name;
            SetFilePath(assemblyName.CodeBase);
            _PublicKeyToken = GetPublicKeyToken(assemblyName);
            // A reference counts as strongly named when it has a non-empty token; an assembly
            // without a token gets an empty string here, so this is false.
            _StrongName = _PublicKeyToken != null && _PublicKeyToken.Length > 0;
            _Type = prjReferenceType.prjReferenceTypeAssembly;
            _Version = assemblyName.Version.ToString();
        }

        /// <summary>
        /// Only the path is set; every other field keeps its default.
        /// </summary>
        public AssemblyReference(string assemblyPath)
            : base()
        {
            if (assemblyPath == null)
                throw new ArgumentNullException("assemblyPath");
            SetFilePath(assemblyPath);
        }

        /// <summary>
        /// Properties of the VS Reference that can throw are read through the helpers below.
        /// </summary>
        public AssemblyReference(Reference reference)
            : base()
        {
            _BuildNumber = reference.BuildNumber;
            _CopyLocal = reference.CopyLocal;
            _Culture = reference.Culture;
            _Description = GetDescription(reference);
            _Identity = reference.Identity;
            _MajorVersion = reference.MajorVersion;
            _MinorVersion = reference.MinorVersion;
            _Name = reference.Name;
            SetFilePath(reference.Path);
            SetPublicKeyToken(reference);
            _RevisionNumber = reference.RevisionNumber;
            _StrongName = reference.StrongName;
            _Type = reference.Type;
            SetVersion(reference);
            SetSourceProjectFullName(reference);
            SetAliasesString(reference);
        }

        /// <summary>
        /// Fills only the name, path, strong name flag and source project name. StrongName is true
        /// whenever the web reference's value is non-null.
        /// </summary>
        public AssemblyReference(WebSiteReferenceInfo reference)
            : base()
        {
            Name = reference.Name;
            SetFilePath(reference.FullPath);
            _StrongName = reference.StrongName != null;
            if (reference.ReferencedProject != null)
            {
                try
                {
                    // An exception while reading the project's name is swallowed, so the reference
                    // is then not treated as a project reference.
                    SetSourceProjectFullName(reference.ReferencedProject.FullName);
                }
                catch (Exception) { }
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Returns an empty string when the reference is null or does not implement Description.
        /// </summary>
        private string GetDescription(Reference reference)
        {
            if (reference == null)
                return string.Empty;
            try
            {
                return reference.Description;
            }
            catch (NotImplementedException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Writes each token byte as two lowercase hex digits; for example, bytes 0x0A and 0xFF
        /// give "0aff". A null or empty token gives an empty string.
        /// </summary>
        private string GetPublicKeyToken(System.Reflection.AssemblyName assemblyName)
        {
            byte[] token = assemblyName.GetPublicKeyToken();
            if (token == null || token.Length == 0)
                return string.Empty;
            StringBuilder keyInHex = new StringBuilder();
            for (int i = 0; i < token.Length; i++)
                keyInHex.Append(token[i].ToString("x2"));
            return keyInHex.ToString();
        }
        /// <summary>
        /// A NullReferenceException while reading the token leaves it null.
        /// </summary>
        private void SetPublicKeyToken(Reference reference)
        {
            _PublicKeyToken = null;
            try
            {
                _PublicKeyToken = reference.PublicKeyToken;
            }
            catch (NullReferenceException)
            {
                _PublicKeyToken = null;
            }
        }
        /// <summary>
        /// As with the token, a NullReferenceException leaves the version text null.
        /// </summary>
        private void SetVersion(Reference reference)
        {
            _Version = null;
            try
            {
                _Version = reference.Version;
            }
            catch (NullReferenceException)
            {
                _Version = null;
            }
        }
        /// <summary>
        /// Null when the reference or its source project is missing, or when reading it throws a
        /// NullReferenceException.
        /// </summary>
        private void SetSourceProjectFullName(Reference reference)
        {
            _SourceProjectFullName = null;
            if (reference == null)
                return;
            try
            {
                if (reference.SourceProject == null)
                    return;
                _SourceProjectFullName = reference.SourceProject.FullName;
            }
            catch (NullReferenceException)
            {
                _SourceProjectFullName = null;
            }
        }

        /// <summary>
        /// Aliases are read only from a Reference3. Any other reference type, or any exception,
        /// leaves an empty string.
        /// </summary>
        private void SetAliasesString(Reference reference)
        {
            SetAliasesString(string.Empty);
            if (reference == null)
                return;
            try
            {
                Reference3 reference3 = reference as Reference3;
                if (reference3 == null)
                    return;
                string aliasesString = reference3.Aliases;
                SetAliasesString(aliasesString);
            }
            catch
            {
                SetAliasesString(string.Empty);
            }
        }

        /// <summary>
        /// Tries a case-insensitive text comparison first, then compares the paths as URIs. If
        /// either path cannot be parsed as a URI, for example a relative path, the result is false.
        /// </summary>
        private bool PathsAreEqual(string first, string second)
        {
            if (String.Compare(first, second, true) == 0)
                return true;
            try
            {
                Uri firstUri = new Uri(first);
                Uri secondUri = new Uri(second);
                return firstUri == secondUri;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Copies every identity field, including FullName, IsBroken and the source project name.
        /// The cached model, the project and the parsed aliases are not copied and are resolved
        /// again when needed.
        /// </summary>
        protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is AssemblyReference))
                return;
            AssemblyReference reference = (AssemblyReference)source;
            _Type = reference._Type;
            _StrongName = reference._StrongName;
            _Version = reference._Version;
            _RevisionNumber = reference._RevisionNumber;
            _PublicKeyToken = reference._PublicKeyToken;
            _MinorVersion = reference._MinorVersion;
            _MajorVersion = reference._MajorVersion;
            _Identity = reference._Identity;
            _Description = reference._Description;
            _Culture = reference._Culture;
            _CopyLocal = reference._CopyLocal;
            _BuildNumber = reference._BuildNumber;
            _FullName = reference._FullName;
            _IsBroken = reference._IsBroken;
            _SourceProjectFullName = reference._SourceProjectFullName;
            _AliasesString = reference._AliasesString;
        }

        /// <summary>
        /// With no solution it returns null without caching. When the lookup finds nothing, the
        /// null is stored, so the next call tries again.
        /// </summary>
        internal ProjectElement GetSourceProject(SolutionElement solution)
        {
            if (_SourceProject != null)
                return _SourceProject;
            if (solution == null)
                return null;
            _SourceProject = solution.GetProjectByFullName(SourceProjectFullName);
            return _SourceProject;
        }
        

        #region API

        /// <summary>
        /// The factory methods return null for a null source instead of throwing.
        /// </summary>
        public static AssemblyReference CreateFromReference(AssemblyReference reference)
        {
            if (reference == null)
                return null;
            return new AssemblyReference(reference);
        }

        public static AssemblyReference CreateFromReference(Reference reference)
        {
            if (reference == null)
                return null;
            return new AssemblyReference(reference);
        }
        public static AssemblyReference CreateFromReference(WebSiteReferenceInfo reference)
        {
            if (reference == null)
                return null;
            return new AssemblyReference(reference);
        }
        /// <summary>
        /// The shared manager that creates assembly models.
        /// </summary>
        private AssemblyReferenceManager AssemblyManager { get { return AssemblyReferenceManager.Instance; } }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void SetSourceProjectFullName(string fullName) { _SourceProjectFullName = fullName; }

        #endregion

        #region IsEqual

        /// <summary>
        /// This overload compares Description but not the source project name; the overload below
        /// does the reverse. The path comparison uses PathsAreEqual.
        /// </summary>
        public virtual bool IsEqual(VSLangProj.Reference reference)
        {
            bool result = false;
            if (reference == null)
                return result;
            return
                Name == reference.Name &&
                StrongName == reference.StrongName &&
                PublicKeyToken == reference.PublicKeyToken &&
                PathsAreEqual(FilePath, reference.Path) &&
                Culture == reference.Culture &&
                Description == GetDescription(reference) &&
                MajorVersion == reference.MajorVersion &&
                MinorVersion == reference.MinorVersion &&
                RevisionNumber == reference.RevisionNumber &&
                BuildNumber == reference.BuildNumber;
        }

        public virtual bool IsEqual(AssemblyReference reference)
        {
            if (reference == null)
                return false;
            return
                Name == reference.Name &&
                StrongName == reference.StrongName &&
                PublicKeyToken == reference.PublicKeyToken &&
                PathsAreEqual(FilePath, reference.FilePath) &&
                Culture == reference.Culture &&
                MajorVersion == reference.MajorVersion &&
                MinorVersion == reference.MinorVersion &&
                RevisionNumber == reference.RevisionNumber &&
                BuildNumber == reference.BuildNumber &&
                SourceProjectFullName == reference.SourceProjectFullName;
        }
        #endregion

        /// <summary>
        /// Returns null when there is no assembly model, for example for a project reference.
        /// </summary>
        public virtual IElement FindElementByFullName(string fullName, bool cache, bool caseSensitive)
        {
            return FindElementByFullName(fullName, cache, caseSensitive, true);
        }
        public virtual IElement FindElementByFullName(string fullName, bool cache, bool caseSensitive, bool complete)
        {
            AssemblyModelBase assemblyModel = AssemblyModel;
            if (assemblyModel == null)
                return null;
            return assemblyModel.FindElementByFullName(fullName, cache, caseSensitive, complete);
        }
        public IElementCollection FindExtensionMethods(string nameSpace, string name, bool isCaseSensitive)
        {
            AssemblyModelBase assemblyModel = AssemblyModel;
            if (assemblyModel == null)
                return null;
            return assemblyModel.FindExtensionMethods(nameSpace, name, isCaseSensitive);
        }
        /// <summary>
        /// Reading AssemblyModel creates the model first if none exists yet.
        /// </summary>
        public virtual void InvalidateAssembly()
        {
            AssemblyModelBase model = AssemblyModel;
            if (model == null)
                return;
            model.Invalidate();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void SetAliasesString(string aliasesString)
        {
            // Dropping the parsed list makes the next read of Aliases parse the new string.
            _AliasesString = aliasesString;
            _Aliases = null;
        }

        #region Implementation of IClonable

        /// <summary>
        /// Starts from the empty protected constructor, so every value comes from CloneDataFrom.
        /// </summary>
        public override BaseElement Clone(ElementCloneOptions options)
        {
            AssemblyReference result = new AssemblyReference();
            result.CloneDataFrom(this, options);
            return result;
        }

        #endregion
        #region Public properties
        public virtual prjReferenceType Type { get { return _Type; } }
        public virtual bool StrongName { get { return _StrongName; } }
        public virtual string Version { get { return _Version; } }
        public virtual int RevisionNumber { get { return _RevisionNumber; } }
        public virtual string PublicKeyToken { get { return _PublicKeyToken; } }
        public virtual int MinorVersion { get { return _MinorVersion; } }
        public virtual int MajorVersion { get { return _MajorVersion; } }
        public virtual string Identity { get { return _Identity; } }
        public virtual string Description { get { return _Description; } }
        public virtual string Culture { get { return _Culture; } }
        public virtual bool CopyLocal
        {
            get { return _CopyLocal; }
        }
        public virtual int BuildNumber { get { return _BuildNumber; } }
        public override LanguageElementType ElementType { get { return LanguageElementType.AssemblyReference; } }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool HasFullName { get { return _FullName != null && _FullName.Length > 0; } }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual string FullName
        {
            get { return _FullName; }
            set
            {
                // Assigning the same value does nothing.
                if (_FullName == value)
                    return;
                _FullName = value;
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool IsBroken { get { return _IsBroken; } set { _IsBroken = value; } }
        public virtual string SourceProjectFullName { get { return _SourceProjectFullName; } }
        #endregion
        #region Internal methods
        /// <summary>
        /// Clears the cache only when the given project is the one cached.
        /// </summary>
        internal void ClearSourceProject(ProjectElement proj)
        {
            if (proj == null)
                return;
            if (_SourceProject != null && _SourceProject == proj)
                _SourceProject = null;
        }
        #endregion
        #region Public properties


        /// <summary>
        /// Any non-empty source project name makes this a project reference.
        /// </summary>
        public virtual bool IsProjectReference { get { return _SourceProjectFullName != null && _SourceProjectFullName.Length > 0; } }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual AssemblyModelBase AssemblyModel
        {
            get
            {
                // Project references are backed by a project, not by metadata, so they have no
                // assembly model.
                if (IsProjectReference)
                    return null;
                if (_AssemblyModel != null)
                    return _AssemblyModel;
                // The model is created under the instance lock and cached for later reads.
                lock (this)
                {
                    _AssemblyModel = AssemblyManager.CreateAssemblyModel(this);
                    return _AssemblyModel;
                }
            }
        }

        /// <summary>
        /// Splits on commas, drops empty pieces, then trims each one. For example, "global, A"
        /// gives "global" and "A", while " a, ,b" gives "a", "" and "b", because empty pieces are
        /// dropped before trimming. A null string gives null.
        /// </summary>
        private List<string> GetAliases(string aliasesString)
        {
            if (aliasesString == null)
                return null;
            List<string> values = new List<string>();
            StringSplitOptions splitOptions = StringSplitOptions.RemoveEmptyEntries;
            string[] aliases = aliasesString.Split(new char[] { ',' }, splitOptions);
            foreach (string aliasToAdd in aliases)
                values.Add(aliasToAdd.Trim());
            return values;
        }

        /// <summary>
        /// Parses on first read and caches the list. It stays null for references built without an
        /// alias string, such as those made from a path, an AssemblyName or a web reference.
        /// </summary>
        public virtual IEnumerable<string> Aliases
        {
            get 
            {
                if (_Aliases != null)
                    return _Aliases;
                lock (this)
                {
                    _Aliases = GetAliases(_AliasesString);
                    return _Aliases;
                }
            }
        }        
        #endregion
    }
}
