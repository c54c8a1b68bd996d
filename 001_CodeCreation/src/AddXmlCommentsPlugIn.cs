/*
 * Adds an XML documentation comment above the member at the caret, copying it from the member that
 * this one overrides or implements when that member has one, and otherwise building a stub. The
 * code provider raises availability, preview and apply events, and preview and apply both use
 * GenerateXmlDocComment and GetInsertionPoint, so the previewed text and position match the
 * applied ones. For base members in referenced assemblies, the text comes from the .xml file next
 * to the assembly, or in an "en" subfolder, and is reformatted into prefixed comment lines. Parsed
 * documentation files are cached in _DocReaders, which exists only between InitializePlugIn and
 * FinalizePlugIn.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Xml;

using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.ZenmeRix.Constants;
using DC = DevExpress.SolriNex.Core;
using XmlNode = System.Xml.XmlNode;
using XmlElement = DevExpress.SolriNex.StructuralParser.XmlElement;
using XmlAttribute = DevExpress.SolriNex.StructuralParser.XmlAttribute;
using XmlText = DevExpress.SolriNex.StructuralParser.XmlText;

namespace Code_Creation
{
    public class AddXmlCommentsPlugIn : StandardPlugIn
    {
        #region Fields

        /// <summary>
        /// Cache of parsed documentation files, keyed by assembly file name; created in
        /// InitializePlugIn and set to null in FinalizePlugIn.
        /// </summary>
        private XmlDocReaderCollection _DocReaders;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Code provider built in InitializeComponent; its four event handlers below carry the
        /// whole feature.
        /// </summary>
        private DevExpress.SolriNex.Core.CodeProvider cpAddXmlComments;
        #endregion

        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            // A new collection on each initialization means documentation files are parsed again
            // after the plug-in is reloaded.
            this._DocReaders = new XmlDocReaderCollection();
        }
        #endregion

        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            this._DocReaders = null;
            base.FinalizePlugIn();
        }
        #endregion

        #region XmlDocCommentExist
        /// <summary>
        /// A null member counts as having no comment, but IsAvailable has already rejected null
        /// before calling this.
        /// </summary>
        private bool XmlDocCommentExist(Member activeMember)
        {
            if (activeMember == null)
                return false;
            // Check whether the member already has an XML comment
            return (activeMember.DocComment != null);
        }
        #endregion

        #region IsValidSelection
        /// <summary>
        /// With a selection, only a selection covering exactly the member's name qualifies. Without
        /// one, the caret must lie between the member's start and the end of its name, so for
        /// "public int Count { get; }" any caret from "public" through "Count" qualifies but one
        /// inside the braces does not.
        /// </summary>
        private bool IsValidSelection(Member activeMember, bool selectionExists, SourceRange selectionRange, SourcePoint caret)
        {
            if (activeMember == null)
                return false;
            SourceRange memberNameRange = activeMember.NameRange;
            // If the selection is empty verify that the caret is inside member declaration
            if (selectionExists)
                return (memberNameRange == selectionRange);
            else
            {
                SourcePoint startOfMember = activeMember.Range.Start;
                SourceRange memberDeclarationRange = new SourceRange(startOfMember, memberNameRange.End);

                return memberDeclarationRange.Contains(caret);
            }
        }
        #endregion

        #region IsAvailable
        /// <summary>
        /// Each check returns false on its first failure, so the action is offered only when every
        /// condition holds.
        /// </summary>
        private bool IsAvailable(CheckContentAvailabilityEventArgs ea)
        {
            Member activeMember = GetActiveMember(ea.Element);
            if (activeMember == null)
                return false;

            if (XmlDocCommentExist(activeMember))
                return false;

            if (!IsValidSelection(activeMember, ea.SelectionExists, ea.SelectionRange, ea.Caret))
                return false;

            // Do not add XML comment if the active member is declared inside of another method, or property, or event
            if (activeMember.InsideMethod || activeMember.InsideProperty || activeMember.InsideEvent)
                return false;

            // An empty prefix would leave GetFormattedFlatXmlString with nothing to put before
            // each line, so languages without one never get the action.
            string xmlDocCommentBegin = GetXmlDocCommentBegin();
            if (string.IsNullOrEmpty(xmlDocCommentBegin))
                return false;

            return true;
        }
        #endregion

        #region FormatXmlTag
        /// <summary>
        /// Tags outside the five passed in by GetFormattedFlatXmlString, such as
        /// "&lt;/remarks&gt;", are not followed by a new line.
        /// </summary>
        private static void FormatXmlTag(ref string result, string xmlDocCommentBegin, string tagName)
        {
            // Every occurrence of the closing tag is followed by a line break and a fresh prefix.
            // For example, with "///", "</summary><param" becomes "</summary>\r\n/// <param".
            result = result.Replace(tagName, tagName + "\r\n" + xmlDocCommentBegin + " ");
        }
        #endregion

        #region GenerateXmlDocComment
        /// <summary>
        /// Picks the text source. With no base member it builds a stub. With a base member in
        /// source code it generates text from a clone of that member's doc comment, or builds a
        /// stub if there is none. With a base member in a referenced assembly it reads the
        /// assembly's documentation file.
        /// </summary>
        private string GenerateXmlDocComment(Member activeMember)
        {
            string result = string.Empty;

            IMemberElement baseMember = GetBaseMember(activeMember);
            if (baseMember == null)
                result = GetDefaultXmlDocComment(activeMember);
            else if (!baseMember.InReferencedAssembly)
            {
                // base member in the same project or solution
                Member member = baseMember.ToLanguageElement() as Member;
                if (member == null)
                    result = GetDefaultXmlDocComment(activeMember);
                else
                {
                    XmlDocComment xmlDocComment = member.DocComment;

                    if (xmlDocComment == null)
                        result = GetDefaultXmlDocComment(activeMember);
                    else
                    {
                        XmlDocComment xmICloneable = xmlDocComment.Clone() as XmlDocComment;
                        // The language generator turns the cloned comment tree into comment text
                        // in the active language's syntax.
                        result = DevExpress.SolriNex.Core.SolriNex.Language.GenerateElement(xmICloneable);
                    }
                }
            }
            else
                // base member is in referenced assembly
               result = LoadXmlDocCommentFromFile(baseMember);

            // Any branch that yields nothing, such as a member missing from the documentation
            // file, falls back to the stub, so callers only get an empty string when the member is
            // null.
            if (string.IsNullOrEmpty(result))
                return GetDefaultXmlDocComment(activeMember);

            return result;
        }
        #endregion

        #region GetActiveMember
        /// <summary>
        /// Returns the element itself when it is a Member, else its enclosing method, property or
        /// event, else null.
        /// </summary>
        private Member GetActiveMember(LanguageElement element)
        {
            if (element == null)
                return null;

            Member result = element as Member;
            if (result == null)
                result = element.GetParentMethodOrPropertyOrEvent() as Member;

            return result;
        }
        #endregion

        #region GetAssemblyFileName
        private string GetAssemblyFileName(ITypeElement parentType)
        {
            string result = null;

            IAssemblyModel assemblyModel = parentType.AssemblyModel;

            if (assemblyModel != null)
            {
                AssemblyReference assembly = assemblyModel.Assembly;

                if (assembly != null)
                    result = assembly.FilePath;
                if (result != null && result.StartsWith(@"file:///"))
                    result = result.Remove(0, @"file:///".Length);
            }

            return result;
        }
        #endregion

        #region GetBaseMember
        /// <summary>
        /// For an override, the resolver's base member is used. Any other member is matched against
        /// the interface member it implements, which may be null and then leads to a stub.
        /// </summary>
        private IMemberElement GetBaseMember(Member activeMember)
        {
            if (activeMember == null)
                return null;
            if (activeMember.IsOverride)
            {
                ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
                return resolver.GetBaseMember(activeMember);
            }
            else
                return LiteModelUtils.GetInterfaceImplementedMember(activeMember, ParserServices.SourceTreeResolver);
        }
        #endregion

        #region GetDefaultXmlDocComment
        /// <summary>
        /// Builds the stub as an XmlDocComment tree and lets the active language generate its text.
        /// </summary>
        private string GetDefaultXmlDocComment(Member activeMember)
        {
            if (activeMember == null)
                return string.Empty;

            // Generate fake XmlDocComment
            XmlDocComment result = new XmlDocComment();
            // <summary>..</summary>
            XmlElement summary = new XmlElement("summary");
            // Puts the caret marker between line breaks in the summary. The preview handler strips
            // such markers with RemoveTagsForPreview.
            summary.AddNode(new XmlText("\r\n" + TextCommands.Caret + "\r\n"));
            result.AddNode(summary);

            Method method = activeMember as Method;
            if (method != null)
            {
                // <param name="name"></param>
                foreach (LanguageElement parameter in method.Parameters)
                {
                    // One param element per parameter, in declaration order, with only the name
                    // attribute filled and no description.
                    XmlElement param = new XmlElement("param");
                    XmlAttribute nameAttribute = new XmlAttribute("name");
                    nameAttribute.Value = parameter.Name;
                    param.AddDetailNode(nameAttribute);
                    result.AddNode(param);
                }

                // <returns></returns>
                if (method.MethodType == MethodTypeEnum.Function)
                    result.AddNode(new XmlElement("returns"));
            }
            return DevExpress.SolriNex.Core.SolriNex.Language.GenerateElement(result);
        }
        #endregion

        #region GetFormattedFlatXmlString
        /// <summary>
        /// Turns the flat inner XML of a documentation-file entry into prefixed comment lines. With
        /// "///", "&lt;summary&gt;Gets x.&lt;/summary&gt;&lt;returns&gt;y&lt;/returns&gt;" becomes
        /// "/// &lt;summary&gt;Gets x.&lt;/summary&gt;", a line break, "///
        /// &lt;returns&gt;y&lt;/returns&gt;", and then a leftover "/// " that the later steps
        /// remove.
        /// </summary>
        private string GetFormattedFlatXmlString(string result)
        {
            string xmlDocCommentBegin = GetXmlDocCommentBegin();
            result = xmlDocCommentBegin + " " + result;

            FormatXmlTag(ref result, xmlDocCommentBegin, "</summary>");
            FormatXmlTag(ref result, xmlDocCommentBegin, "</returns>");
            FormatXmlTag(ref result, xmlDocCommentBegin, "</param>");
            FormatXmlTag(ref result, xmlDocCommentBegin, "</exception>");
            FormatXmlTag(ref result, xmlDocCommentBegin, "</filterpriority>");

            // Trims the space that the last FormatXmlTag call left after the final prefix, so the
            // bare prefix can be matched at the end below.
            result = result.TrimEnd(' ', '\t');

            string[] lines = DevExpress.SolriNex.Core.SolriNex.StrUtil.SplitLines(result);
            if (lines != null && lines.Length > 0)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    string line = lines[i];
                    // Lines that come from multi-line text inside a tag lack the prefix and get
                    // one here. Lines that already start with it are left alone, so none gets a
                    // double prefix.
                    if (!line.StartsWith(xmlDocCommentBegin))
                        lines[i] = xmlDocCommentBegin + " " + line;
                }
                result = DevExpress.SolriNex.Core.SolriNex.StrUtil.JoinLines(lines);
            }
            // Removes the bare prefix left after the last closing tag, so the inserted block does
            // not end with an empty comment line.
            if (result.EndsWith(xmlDocCommentBegin))
                result = result.Remove(result.Length - xmlDocCommentBegin.Length);

            // Guarantees a final line break so the member's declaration starts on its own line
            // after insertion.
            if (!result.EndsWith("\r\n"))
                result = result + "\r\n";

            return result;
        }
        #endregion

        #region GetXmlDocStringForMember
        /// <summary>
        /// The collection indexer may load and cache the documentation file here. Returns null when
        /// no file is found or the member has no single matching entry. InnerXml is the content of
        /// the member element without its own tag.
        /// </summary>
        private string GetXmlDocStringForMember(string memberName, string assemblyFileName)
        {
            XmlDocReader reader = this._DocReaders[assemblyFileName];
            if (reader != null)
            {
                XmlNode memberDocTag = reader.GetXmlNode(memberName);
                if (memberDocTag != null)
                    return memberDocTag.InnerXml;
            }

            return null;
        }
        #endregion

        #region GetInsertionPoint
        /// <summary>
        /// When the member has attributes, the comment goes before the first attribute section, so
        /// it sits above the attributes rather than between them and the declaration.
        /// </summary>
        private static SourcePoint GetInsertionPoint(Member activeMember)
        {
            if (activeMember == null)
                return SourcePoint.Empty;

            if (activeMember.AttributeSectionsCount > 0)
            {
                LanguageElement firstAttribute = activeMember.AttributeSections[0] as LanguageElement;
                return firstAttribute.Range.Start;
            }
            else
                return activeMember.Range.Start;
        }
        #endregion

        #region GetMemberName
        /// <summary>
        /// Builds an ID such as "M:N.T.Foo" for method Foo of type N.T, with no parameter list.
        /// Members that are not methods, properties, fields or events get no kind prefix, and a
        /// missing type or type name gives an empty string.
        /// </summary>
        private string GetMemberName(ITypeElement parentType, IMemberElement baseMember)
        {
            if (parentType == null || baseMember == null)
                return string.Empty;

            string parentTypeName = parentType.FullName;
            if (string.IsNullOrEmpty(parentTypeName))
                return string.Empty;
            string result = parentTypeName + "." + baseMember.Name;
            if (baseMember is IMethodElement)
                result = "M:" + result;
            else if (baseMember is IPropertyElement)
                result = "P:" + result;
            else if (baseMember is IFieldElement)
                result = "F:" + result;
            else if (baseMember is IEventElement)
                result = "E:" + result;

            return result;
        }
        #endregion

        #region GetXmlDocCommentBegin
        private string GetXmlDocCommentBegin()
        {
            string result = string.Empty;
            // Returns the empty string when no language extension is active, which IsAvailable
            // treats as unsupported.
            LanguageExtensionBase extension = DevExpress.SolriNex.Core.SolriNex.Language.ActiveExtension;
            if (extension != null)
                result = extension.XMLDocCommentBegin;
            return result;
        }
        #endregion

        #region LoadXmlDocCommentFromFile
        /// <summary>
        /// Each missing piece (member, parent type, assembly path or entry text) returns an empty
        /// string, which GenerateXmlDocComment replaces with a stub.
        /// </summary>
        private string LoadXmlDocCommentFromFile(IMemberElement baseMember)
        {
            string result = string.Empty;
            if (baseMember == null)
                return result;

            ITypeElement parentType = baseMember.ParentType;
            if (parentType == null)
                return result;

            string assemblyFileName = GetAssemblyFileName(parentType);

            if (string.IsNullOrEmpty(assemblyFileName))
                return result;

            // The member ID comes from SignatureBuilder and must match the name attribute of a
            // member element in the documentation file.
            string memberName = SignatureBuilder.GetSignatureForXmlDocumentation(baseMember);
            result = GetXmlDocStringForMember(memberName, assemblyFileName);

            if (string.IsNullOrEmpty(result))
                return string.Empty;

            return GetFormattedFlatXmlString(result);
        }
        #endregion

        #region AddXmlComments
        private void AddXmlComments(TextDocument document, Member activeMember)
        {
            if (document == null || activeMember == null)
                return;

            // GenerateXmlDocComment falls back to a stub, so this only stops when the member is
            // null.
            string result = GenerateXmlDocComment(activeMember);
            if (string.IsNullOrEmpty(result))
                return;

            SourcePoint insertionPoint = GetInsertionPoint(activeMember);
            // Insertion goes through the text expansion service, the same path that handles
            // markers such as the caret marker put in the stub.
            DevExpress.SolriNex.Core.SolriNex.TextExpansions.Insert(document, insertionPoint, result, false, true);
        }
        #endregion

        #region Apply
        private void Apply(TextDocument document, Member activeMember)
        {
            if (document == null)
            {
                // Null inputs are logged with a stack trace and the apply does nothing.
                DevExpress.SolriNex.Diagnostics.Messages.Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }

            if (activeMember == null)
            {
                DevExpress.SolriNex.Diagnostics.Messages.Log.SendErrorWithStackTrace("Active Member is null.");
                return;
            }

            AddXmlComments(document, activeMember);
        }
        #endregion

        #region cpAddXmlComments_CheckAvailability
        /// <summary>
        /// Called by the provider to decide whether to offer the action at the current position.
        /// </summary>
        private void cpAddXmlComments_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable(ea);
        }
        #endregion

        #region cpAddXmlComments_Apply
        private void cpAddXmlComments_Apply(object sender, ApplyContentEventArgs ea)
        {
            // Finds the member again from the element rather than reusing the one from the
            // availability check.
            Member activeMember = GetActiveMember(ea.Element);

            Apply(ea.TextDocument, activeMember);
        }
        #endregion

        #region cpAddXmlComments_PreparePreview
        private void cpAddXmlComments_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            Member activeMember = GetActiveMember(ea.Element);
            if (activeMember == null)
                return;

            SourcePoint insertionPoint = GetInsertionPoint(activeMember);
            string preview = GenerateXmlDocComment(activeMember);
            // The caret marker and other tags are stripped, and the final line break is dropped,
            // so the preview shows only the comment text.
            DevExpress.SolriNex.Core.SolriNex.StrUtil.RemoveTagsForPreview(ref preview);
            preview = DevExpress.SolriNex.Core.SolriNex.StrUtil.RemoveLastLineTerminator(preview);
            ea.AddCodePreview(insertionPoint, preview, true);
        }
        #endregion

        #region cpAddXmlComments_LanguageSupported
        private void cpAddXmlComments_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Claims every language, so the real language check is the doc-comment prefix test in
            // IsAvailable.
            ea.Handled = true;
        }
        #endregion

        #region Constructor, Destructor, & Other Generated Stuff
        public AddXmlCommentsPlugIn()
        {
            // This call is required by the Designer.
            InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which owns cpAddXmlComments.
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        #region Designer generated code

        // NOTE: The following procedure is required by the PlugIn Designer
        // it can be modified using the PlugIn Designer.  
        // DO NOT MODIFY THIS METHOD OTHER WISE.

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddXmlCommentsPlugIn));
            this.cpAddXmlComments = new DevExpress.SolriNex.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.cpAddXmlComments)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cpAddXmlComments
            // 
            this.cpAddXmlComments.ActionHintText = "";
            this.cpAddXmlComments.AutoActivate = true;
            this.cpAddXmlComments.AutoUndo = true;
            this.cpAddXmlComments.Description = "Imports XML comments from a base type or interface if they exist otherwise create" +
                "s a new XML comments stub.";
            this.cpAddXmlComments.Image = ((global::System.Drawing.Bitmap)(resources.GetObject("cpAddXmlComments.Image")));
            this.cpAddXmlComments.NeedsSelection = false;
            this.cpAddXmlComments.ProviderName = "Add XML Comments";
            this.cpAddXmlComments.Register = true;
            this.cpAddXmlComments.SupportsAsyncMode = false;
            this.cpAddXmlComments.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.cpAddXmlComments_LanguageSupported);
            this.cpAddXmlComments.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpAddXmlComments_Apply);
            this.cpAddXmlComments.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpAddXmlComments_CheckAvailability);
            this.cpAddXmlComments.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpAddXmlComments_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.cpAddXmlComments)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
        #endregion
    }

    /// <summary>
    /// Loads a whole documentation file into memory when constructed and answers member lookups
    /// from it, caching each member that has exactly one match.
    /// </summary>
    public class XmlDocReader
    {
        #region Fields

        private XmlDocument _XmlDocument;
        private Hashtable _Items;
        #endregion

        #region Ctor

        public XmlDocReader(string fileName)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            this._Items = new Hashtable();
            this._XmlDocument = new XmlDocument();
            // No XmlResolver is set on either the document or the reader, so external resources
            // that the file references are not fetched.
            this._XmlDocument.XmlResolver = null;
            XmlTextReader reader = new XmlTextReader(fileName);
            reader.XmlResolver = null;
            this._XmlDocument.Load(reader);
            reader.Close();
        }
        #endregion

        #region GetMemberDocTag

        /// <summary>
        /// Only unique matches are cached, so a member with zero or several entries is queried
        /// again on every request. Any exception during the query yields null.
        /// </summary>
        private XmlNode GetMemberDocTag(string memberName)
        {
            if (_Items.Contains(memberName))
                return _Items[memberName] as XmlNode;

            try
            {
                // The path follows the doc/members/member layout that .NET XML documentation files
                // use, with the member ID compared against the name attribute.
                XmlNodeList xmlNodeList = this._XmlDocument.SelectNodes("doc/members/member[@name=\"" + memberName + "\"]");

                //verify that we found 1 and only 1 xmlnode
                if (xmlNodeList.Count == 1)
                {
                    XmlNode xmlNode = xmlNodeList.Item(0);
                    this._Items[memberName] = xmlNode;

                    return xmlNode;
                }
                else
                    return null;
            }
            catch
            {
                return null;
            }
        }
        #endregion

        #region GetXmlNode

        public XmlNode GetXmlNode(string memberName)
        {
            return GetMemberDocTag(memberName);
        }
        #endregion
    }

    /// <summary>
    /// Caches one XmlDocReader per assembly file name, without the directory.
    /// </summary>
    public class XmlDocReaderCollection : DictionaryBase
    {
        #region Fields

        private const string XML = ".xml";
        #endregion

        #region Indexer

        /// <summary>
        /// For "C:\Lib\A.dll" it tries "C:\Lib\A.xml", then "C:\Lib\en\A.xml", and returns null if
        /// neither exists. A cached reader for "A.dll" is returned for that name whatever folder is
        /// requested.
        /// </summary>
        public XmlDocReader this[string assembly]
        {
            get
            {
                string sFile = Path.GetFileName(assembly);
                XmlDocReader result = this.Dictionary[sFile] as XmlDocReader;
                if (result == null)
                {
                    string fullPath = Path.ChangeExtension(assembly, XML);
                    if (!File.Exists(fullPath))
                    {
                        // Try to locate xml documentation for .net assemblies 
                        string directory = Path.GetDirectoryName(assembly);
                        // Search for XML document in en folder
                        directory = Path.Combine(directory, "en");
                        assembly = Path.Combine(directory, sFile);

                        fullPath = Path.ChangeExtension(assembly, XML);
                        if (!File.Exists(fullPath))
                            return null;
                    }
                    // A file that fails to load throws from the constructor, so that file is not
                    // cached.
                    result = new XmlDocReader(fullPath);
                    this.Dictionary.Add(sFile, result);

                    if (result == null)
                        return null;
                }
                return result;
            }
        }
        #endregion
    }

    internal enum Accessor { Setter, Getter }
}
