using System;
using DevExpress.Refactor;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core.ASP;
using DevExpress.ZenmeRix.TextBuffers;
using System.ComponentModel;
using DevExpress.SolriNex.UserControls;
using EnvDTE;
using System.IO;
using System.Collections;
using System.Text;
using DevExpress.SolriNex.VSCore;
using System.Runtime.InteropServices;
using Constants = EnvDTE.Constants;
using TextDocument = DevExpress.SolriNex.Core.TextDocument;
namespace Refactor_ExtractUserControl
{
	public class Refactor_ExtractUserControlPlugIn : StandardPlugIn
	{
		/// <summary>
		/// Prefix for every generated control tag ("user:TagName") and for the Register directive;
		/// GetTagRegisterDirective matches on this same prefix when it looks the directive up
		/// again.
		/// </summary>
		const string STR_Prefix = "user";
		const string STR_TagPrefix = "TagPrefix";
		const string STR_TagName = "TagName";
		const string STR_Src = "Src";
		const string STR_Control = "Control";
		/// <summary>
		/// The two AutoEventWireUp values; GetAutoEventWireUp picks one by IDE version.
		/// </summary>
		const string STR_False = "false";
		const string STR_True = "true";
		const string STR_Inherits = "Inherits";

		/// <summary>
		/// Created and subscribed in InitializeComponent; its events (availability, preview, apply,
		/// language) are the only entry points into this class.
		/// </summary>
		private RefactoringProvider rpExtractUserControl;
		private IContainer components = null;
		/// <summary>
		/// Preview windows exist only between PreparePreview and HidePreview; HidePreview sets them
		/// back to null.
		/// </summary>
		private CodePreviewWindow _TagPreview;
		private CodePreviewWindow _RegisterTagPreview;
		/// <summary>
		/// Captured by AddUserControlMultiDocLinks and read later by ehContainterCommit, so they
		/// describe only the most recent extraction.
		/// </summary>
		private string _DocumentFullPath;
		private string _UserControlFileFolder;
		private string _PageLanguageID;

		public Refactor_ExtractUserControlPlugIn()
		{
			// ZenmeRix-generated code...
			InitializeComponent();
			// Must follow InitializeComponent, because it sets properties on rpExtractUserControl,
			// which is only created there.
			LoadUserInterfaceText();
		}

		public void LoadUserInterfaceText()
		{
			// Replaces the designer-set description and names with the UI resource strings.
			rpExtractUserControl.Description = DevExpress.Refactor.Core.UI.ExtractToUserControl.Description;			
			rpExtractUserControl.DisplayName = DevExpress.Refactor.Core.UI.ExtractToUserControl.Name;
			rpExtractUserControl.ActionHintText = DevExpress.Refactor.Core.UI.ExtractToUserControl.Name;
			
		}
		
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}

		#region ZenmeRix-generated code...
		#region InitializeComponent
		/// <summary>
		/// AutoUndo is off because Apply and ExtractUserControl open their own multi-file compound
		/// actions around the edits.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.rpExtractUserControl = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpExtractUserControl)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpExtractUserControl
			// 
			this.rpExtractUserControl.ActionHintText = "$";
			this.rpExtractUserControl.AutoActivate = true;
			this.rpExtractUserControl.AutoUndo = false;
			this.rpExtractUserControl.Description = "$Creates a UserControl for the selected block including content and dependent code" +
				".";
			this.rpExtractUserControl.ProviderName = "Extract UserControl";
			this.rpExtractUserControl.Register = true;
			this.rpExtractUserControl.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExtractUserControl_CheckAvailability);
			this.rpExtractUserControl.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExtractUserControl_PreparePreview);
			this.rpExtractUserControl.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpExtractUserControl_HidePreview);
			this.rpExtractUserControl.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpExtractUserControl_LanguageSupported);
			this.rpExtractUserControl.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExtractUserControl_Apply);
			((System.ComponentModel.ISupportInitialize)(this.rpExtractUserControl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion
		#endregion

		/// <summary>
		/// Maps the parsed file's project to its IDE project by name and asks the web-project
		/// helper about it; any missing link along the way yields false.
		/// </summary>
		bool IsWebProject( SourceFile fileNode )
		{
			if ( fileNode == null )
				return false;
            ProjectElement project = fileNode.Project;
            if (project == null)
                return false;
            EnvDTE.Project dteProject = SolriNex.Solution.FindEnvDTEProject(project.Name);
			if (dteProject == null)
				return false;
			return Manager.WebProject.IsWebProject(dteProject);
		}

		/// <summary>
		/// Chooses the directive attribute that names the code-behind file: "CodeFile" only when
		/// the IDE version is at least VS2005 and the project is a web project, otherwise
		/// "CodeBehind"; e.g. a non-web project in VS2005 still gets "CodeBehind".
		/// </summary>
		string GetCodeFileAttributeName( SourceFile fileNode )
		{
			if ( SolriNex.VSSettings.VersionLessThan(VisualStudioVersion.VS2005) || !IsWebProject(fileNode) )
				return "CodeBehind";
			return "CodeFile";
		}

		SourceFile GetCodeBehindFile(SourceFile fileNode )
		{
			if ( fileNode == null )
				return null;
			ProjectElement project = fileNode.Project;
			if ( project == null )
				return null;
			string relativeFilePath = string.Empty;
			string codeFileAttributeName = GetCodeFileAttributeName(fileNode);
			PageDirective pageDirective = AspHelper.GetPageDirective(fileNode);
			if ( pageDirective != null )
			{
				HtmlAttribute codeFileAttribute = pageDirective.Attributes[codeFileAttributeName];
				if ( codeFileAttribute != null )
					relativeFilePath = codeFileAttribute.Value;
			}
			// The @Control directive is read second, so when both directives carry the attribute
			// its value wins.
			ControlDirective controlDirective = AspHelper.GetControlDirective(fileNode);
			if ( controlDirective != null )
			{
				HtmlAttribute codeFileAttribute = controlDirective.Attributes[codeFileAttributeName];
				if ( codeFileAttribute != null )
					relativeFilePath = codeFileAttribute.Value;
			}
			string absoluteFilePath = project.GetFullPath(relativeFilePath);
			SourceFile result = project.FindDiskFile(absoluteFilePath);
			if ( result != null )
				return result;
			return null;
		}

		/// <summary>
		/// Returns the last tagName.Length characters ending at range.End, e.g. an Inherits value
		/// "Shop.WebUserControl1" that ends at offset 40 with tagName "WebUserControl1" (15 chars)
		/// gives offsets 25 to 40. The start line comes from range.Start while the start offset is
		/// counted back from range.End, so the value is taken to sit on one line.
		/// </summary>
		SourceRange GetCodeBehindClassNameRange( string tagName, SourceRange range )
		{
			SourcePoint start = range.Start;
			SourcePoint end = range.End;
			return new SourceRange(start.Line, end.Offset - tagName.Length, end.Line, end.Offset);
		}

		/// <summary>
		/// The tag name, file names and class name of the new control are all derived from this
		/// base name.
		/// </summary>
		string GetUniqueWebUserControlFileName(ProjectElement project)
		{
			return AspHelper.GenerateUniqueBaseFileName(project, "WebUserControl", ".ascx");
		}

		/// <summary>
		/// With a selection, collects the nodes the helper finds inside it. Without one, returns
		/// only the given element, and only if the caret lies within its name; otherwise the
		/// collection is empty.
		/// </summary>
		LanguageElementCollection GetExtractionNodes( TextDocument document, LanguageElement element )
		{
			TextViewSelection selection = document.ActiveView.Selection;
			if ( selection.Exists )
				return AspHelper.GetExtractionNodes(document.FileNode, selection, false);
			LanguageElementCollection result = new LanguageElementCollection();
			if ( element != null && element.NameRange.Contains(selection.LogicalRange) )
				result.Add(element);
			return result;
		}

		/// <summary>
		/// Converts each declaration to a language element and skips those that do not convert;
		/// returns null only for null input.
		/// </summary>
		LanguageElementCollection GetLanguageElements(IElementCollection declarations)
		{
			if ( declarations == null )
				return null;
			LanguageElementCollection result = new LanguageElementCollection();
			for ( int i = declarations.Count, j = 0; j < i; j++)
			{
				IElement declaration = declarations[j];
				LanguageElement element = declaration.ToLanguageElement();
				if ( element != null )
					result.Add(element);
			}
			return result;
		}

		/// <summary>
		/// Returns the first Register directive whose TagPrefix and TagName both equal the
		/// arguments under a case-sensitive string.Compare, or null.
		/// </summary>
		RegisterDirective GetTagRegisterDirective( SourceFile fileNode, string tagPrefix, string tagName )
		{
			if ( fileNode == null )
				return null;
			ArrayList registerDirectives = AspHelper.GetRegisterDirectives(fileNode);
			foreach ( RegisterDirective directive in registerDirectives )
			{
				if ( string.Compare(directive.TagPrefix, tagPrefix) == 0 && string.Compare(directive.TagName, tagName) == 0 )
					return directive;
			}
			return null;
		}

		/// <summary>
		/// Queues one deletion per node, covering the node's whole range in its own file; nodes
		/// without a file are skipped. ExtractUserControl uses this to drop handlers from the page
		/// after copying them into the new code-behind.
		/// </summary>
		void RemoveNodes( FileChangeCollection changes, LanguageElementCollection nodes )
		{
			if ( changes == null || nodes == null )
				return;
			for ( int i = nodes.Count, j = 0; j < i; j++ )
			{
				LanguageElement node = nodes[j];
				SourceFile fileNode = node.FileNode;
				if ( fileNode != null )
					changes.Add(new FileChange(fileNode.FilePath, node.Range, string.Empty));
			}
		}

		/// <summary>
		/// True when any of the files owns the element; null entries in the array fall through the
		/// overload as false.
		/// </summary>
		bool IsContainedInFile( SourceFile[] files, IElement element)
		{
			if ( files == null || element == null )
				return false;
			for ( int i = files.Length, j = 0; j < i; j++)
			{
				if ( IsContainedInFile(files[j], element) )
					return true;
			}
			return false;
		}

		/// <summary>
		/// Both the given file and each file of the declaration are taken through
		/// GetSourceFileProxy before the reference comparison, so the match is made on proxies
		/// rather than on whichever file objects the caller and the declaration hold.
		/// </summary>
		bool IsContainedInFile( SourceFile fileNode, IElement declaration )
		{
			if ( fileNode == null || declaration == null )
				return false;
			SourceFile file1 = fileNode.GetSourceFileProxy();
			ISourceFileCollection files = declaration.Files;
			if ( files == null || files.Count == 0 )
				return false;
			
			for ( int i = files.Count, j = 0; j < i; j++)
			{
				SourceFile file2 = files[j] as SourceFile;
				if ( file2 != null )
				{
					file2 = file2.GetSourceFileProxy();
					if ( file2 == file1 )
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True when any one of the declaration's ranges lies inside the given range, i.e. the
		/// symbol is declared inside the markup being extracted and moves along with it.
		/// </summary>
		bool IsContaiedInRange( SourceRange range, IElement element)
		{
			if ( element == null )
				return false;
			ITextRangeCollection ranges = element.Ranges;
			if ( ranges == null )
				return false;
			for ( int i = ranges.Count, j = 0; j < i; j++)
			{
				if ( range.Contains(ranges[j]) )
					return true;
			}
			return false;
		}

		/// <summary>
		/// Uses DeclarationsMatch against each node. In IsExternRef the nodes are the handlers
		/// being moved, so a call from one moved handler to another is not flagged.
		/// </summary>
		bool IsContainedInNodes( LanguageElementCollection nodes, IElement element )
		{
			if ( nodes == null || element == null )
				return false;
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			for ( int i = nodes.Count, j = 0; j < i; j++ )
			{
				LanguageElement node = nodes[j];
				if ( LiteModelUtils.DeclarationsMatch(resolver, node, element, false) )
						return true;
			}
			return false;
		}

		/// <summary>
		/// Locals and parameters travel with the copied method body, so they never count as
		/// external references.
		/// </summary>
		bool IsLocalDeclaration(IElement element)
		{
			if ( element == null )
				return false;
			IBaseVariable variable = element as IBaseVariable;
			if ( variable == null )
				return false;
			return variable.IsLocal || variable.IsParameter;
		}

		/// <summary>
		/// Walks the tags recursively: for each tag it collects the handlers named in that tag's
		/// own attributes, then those found in its child nodes. Entries that are not language
		/// elements are skipped.
		/// </summary>
		LanguageElementCollection GetDependentEventNodes(NodeList tags)
		{
			if ( tags == null )
				return null;
			LanguageElementCollection result = new LanguageElementCollection();
			for ( int i = tags.Count, j = 0; j < i; j++)
			{
				LanguageElement tag = tags[j] as LanguageElement;
				if ( tag != null )
				{
					LanguageElementCollection childElements = GetDependentEventNodes(tag);
					if ( childElements != null )
						result.AddRange(childElements);
					LanguageElementCollection bodyElements = GetDependentEventNodes(tag.Nodes);
					if ( bodyElements != null )
						result.AddRange(bodyElements);
				}
			}
			return result;
		}

		/// <summary>
		/// Each attribute value is resolved as a symbol name in the tag's context; only values that
		/// resolve to a method are kept, e.g. OnClick="Button1_Click" yields the method
		/// Button1_Click.
		/// </summary>
		LanguageElementCollection GetDependentEventNodes(LanguageElement tag)
		{
			if ( tag == null )
				return null;
			LanguageElementCollection result = new LanguageElementCollection();
			
			ElementEnumerable attributes = new ElementEnumerable(tag, typeof(HtmlAttribute), false);
			foreach ( HtmlAttribute attribute in attributes )
			{
				IElement declaration = SolriNex.Source.GetDeclaration(attribute, attribute.Value);
				if ( ElementFilters.IsMethod(declaration) )
				{
					LanguageElement handler = declaration.ToLanguageElement();
					if ( handler != null )
						result.Add(handler);
				}
			}
			//# Add VB specific code
			LanguageElementCollection vbMethods = GetVBHandleEvents(tag);
			if ( vbMethods != null )
				result.AddRange(vbMethods);
			return result;
		}

		/// <summary>
		/// Finds VB handlers wired by a Handles clause instead of an attribute. It takes the tag's
		/// ID, resolves the page base type and keeps each method whose Handles list references a
		/// source with exactly that name. For example, a Button with ID="Button1" matches "Sub
		/// Go(...) Handles Button1.Click". Any missing ID, base type or declaration returns the
		/// empty collection.
		/// </summary>
		LanguageElementCollection GetVBHandleEvents( LanguageElement tag )
		{
			if ( tag == null || tag.FileNode == null )
				return LanguageElementCollection.Empty;
			HtmlElement element = tag as HtmlElement;
			if ( element == null )
				return LanguageElementCollection.Empty;
			
			HtmlAttribute idAttribute = element.GetAttribute("ID");
			if ( idAttribute == null || string.IsNullOrEmpty(idAttribute.Value) )
				return LanguageElementCollection.Empty;
			string tagName = idAttribute.Value;

			SourceFile fileNode = tag.FileNode;
			string pageBaseTypeName = fileNode.AspPageBaseType;
			if ( string.IsNullOrEmpty(pageBaseTypeName) )
				return LanguageElementCollection.Empty;
            
			ITypeElement declaration = SolriNex.Source.GetDeclaration(tag, pageBaseTypeName)
				as ITypeElement;
			if ( declaration == null )
				return LanguageElementCollection.Empty;

			// The type found from the tag's context is looked up again by full name through its
			// project before its members are read.
			ProjectElement project = declaration.Project as ProjectElement;
			declaration = project.FindElementByFullName(declaration.FullName, 
				false, true, true) as ITypeElement;
			if ( declaration == null )
				return LanguageElementCollection.Empty;

			LanguageElementCollection result = new LanguageElementCollection();
			foreach ( IMemberElement member in declaration.Members )
			{
				IMethodElement method = member as IMethodElement;
				if ( method == null ||  method.HandlesExpressions == null || method.HandlesExpressions.Count <= 0 )
					continue;
				foreach ( IExpression expr in method.HandlesExpressions )
				{
					IReferenceExpression refExpr = expr as IReferenceExpression;
					if ( refExpr == null || refExpr.Source == null || 
						string.IsNullOrEmpty(refExpr.Source.Name) )
						continue;

					// The comparison is case-sensitive (ignoreCase is false).
					if ( string.Compare(refExpr.Source.Name, tagName, false ) == 0 )
					{
						LanguageElement handler = method.ToLanguageElement();
						if ( handler != null )
							result.Add(handler);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Joins the annotated code of each handler, each followed by CRLF. Handlers that produce
		/// no text are skipped, and a null or empty list gives an empty string.
		/// </summary>
		string GetDependentNodesCode(SourceFile[] excludedFiles, SourceRange excludedRange, 
			LanguageElementCollection nodes, string pageLngID)
		{
			if ( nodes == null || nodes.Count == 0 )
				return string.Empty;
			StringBuilder code = new StringBuilder();
			for ( int i = nodes.Count, j = 0; j < i; j++ )
			{
				LanguageElement node = nodes[j];
				string nodeCode = GetDependentNodeCode(excludedFiles, excludedRange, nodes, node, pageLngID);
				if ( nodeCode != null && nodeCode.Length > 0 )
					code.AppendFormat("{0}\r\n", nodeCode);
			}
			return code.ToString();
		}

		string GetDependentNodeCode(SourceFile[] excludedFiles, SourceRange excludedRange, 
			LanguageElementCollection nodes, LanguageElement node, string pageLngID )
		{
			if ( node == null )
				return string.Empty;
			SourceFile fileNode = node.FileNode;
			if ( fileNode == null ) 
				return string.Empty;
			
			ITextBuffer textBuffer = SolriNex.TextBuffers.Open( fileNode.FilePath );
            string code = textBuffer.GetText(node.Range);
            SmartTextBuffer codeBuffer = new SmartTextBuffer(code);
            ArrayList externRefs = GetExternTextRefs(codeBuffer, excludedFiles, excludedRange, nodes, node);
			AddCommentsToExternRefs(codeBuffer, externRefs, pageLngID);
			return codeBuffer.Text;
		}

		/// <summary>
		/// Enumerates the references inside the handler. Each range is shifted relative to the
		/// handler's start with ExtractFromDocument, so the TextReference addresses the copied text
		/// rather than the original document.
		/// </summary>
		ArrayList GetExternTextRefs( SmartTextBuffer codeBuffer, SourceFile[] excludedFiles, 
			SourceRange excludedRange, LanguageElementCollection nodes, LanguageElement node )
		{
			ArrayList externRefs = new ArrayList();
			// The filter is bounded by node.Range, so only references within this handler are
			// visited.
			ReferenceFilter filter = new ReferenceFilter(node.Range);
			ElementEnumerable le = new ElementEnumerable(node, filter, true);
			foreach ( LanguageElement element in le )
			{
				if ( IsExternRef(excludedFiles, excludedRange, nodes, element) )
				{
					SourceRange range = element.Range;
					range = range.ExtractFromDocument(node.Range.Start);
					TextReference reference = codeBuffer.CreateReference(range);
					externRefs.Add(reference);
				}
			}
			return externRefs;
		}

		/// <summary>
		/// A reference counts as external only when all of these hold: it resolves to a member, it
		/// is not a local or parameter, it is not declared inside the extracted markup, it is
		/// declared in the page or its code-behind, and it is not one of the handlers being moved.
		/// For example, a handler that sets Label1.Text is flagged when Label1 is declared on the
		/// page outside the selection, and not flagged when Label1 is inside the selection.
		/// </summary>
		bool IsExternRef( SourceFile[] externFiles, SourceRange selectionRange, 
			LanguageElementCollection nodes, LanguageElement le )
		{
			if ( externFiles == null || le == null )
				return false;
			IElement declaration = SolriNex.Source.GetDeclaration(le);
			if ( !ElementFilters.IsMember(declaration) )
				return false;

			if ( IsLocalDeclaration(declaration) )
				return false;

			if ( IsContaiedInRange(selectionRange, declaration) )
				return false;
			
			if ( !IsContainedInFile(externFiles, declaration) )
				return false;

			if ( IsContainedInNodes(nodes, declaration) )
				return false;
			
			return true;
		}

		void AddCommentsToExternRefs( SmartTextBuffer codeBuffer, ArrayList references, string pageLngID )
		{
			Hashtable pendingReferences = new Hashtable();
			foreach ( TextReference reference in references )
			{
				string refText = reference.Text;
				if ( !pendingReferences.ContainsKey(refText) )
				{
					pendingReferences.Add(refText, refText);
					string text = string.Format("REFACTOR: Reference to {0} needs resolution.", refText);
					string todo = SolriNex.Language.GetComment(text, pageLngID);
					int line = reference.Range.Start.Line;
					codeBuffer.InsertLine(line, todo);	
				}
			}
		}

		string GetAutoEventWireUp()
		{
			if ( SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005) )
				return STR_True;
			return STR_False;
		}

		/// <summary>
		/// Builds &lt;user:TagName id="..." runat="server"&gt;, the element that replaces the
		/// extracted markup on the page.
		/// </summary>
		ServerControlElement BuildUserControlTag( SourceFile fileNode, string tagName, string id )
		{
			string tagNameNs = STR_Prefix + ":" + tagName;
			ServerControlElement element = new ServerControlElement();
			element.Name = tagNameNs;            
			element.AddAttribute("id", id);
            element.AddAttribute("runat", "server" );

			return element;
		}

		string BuildUserControlTagCode(SourceFile fileNode, string tagName, string id)
		{
			ServerControlElement element = BuildUserControlTag(fileNode, tagName, id);
			return AspHelper.GenerateAspElement(element);
		}

		string BuildUserControlMarkupCode(SourceFile fileNode, string selection, string tagName, 
			string codeFile, string pageLanguage)
		{
			string codeFileAttributeName = GetCodeFileAttributeName(fileNode);
			AspElementBuilder builder = new AspElementBuilder();
			AspDirective directive = new AspDirective();

			directive.Name = STR_Control;
			
			string language = AspHelper.GetLanguageString(pageLanguage);
			directive.AddAttribute("Language", language);
			directive.AddAttribute("AutoEventWireUp", GetAutoEventWireUp());
			directive.AddAttribute(codeFileAttributeName, codeFile);
			ProjectElement project = fileNode.Project;
			string ns = string.Empty;
			// The namespace prefix for Inherits is DefaultNamespace, falling back to
			// RootNamespace, and only when the project supports root namespaces; e.g. "Shop" with
			// tag WebUserControl1 gives Inherits="Shop.WebUserControl1", and no namespace gives
			// just "WebUserControl1".
			if (project != null && project.SupportsRootNamespace)
			{
				ns = project.DefaultNamespace;
				if (ns == null || ns.Length == 0)
					ns = project.RootNamespace;
			}
			string tagNameNs = tagName;
			if (ns != null && ns.Length > 0)
				tagNameNs = ns + "." + tagNameNs;
			directive.AddAttribute(STR_Inherits, tagNameNs);

			builder.AddNode(null, directive);
			BuildRegisterDirectives(builder, fileNode);
			builder.AddSnippetCodeElement(null, selection);
			return builder.GenerateCode();
		}

		/// <summary>
		/// Clones of the page's directives are added to the builder instead of the page's own
		/// directive objects; entries that are not AspDirective are skipped.
		/// </summary>
		void BuildRegisterDirectives(AspElementBuilder builder, SourceFile fileNode)
		{
			if (builder == null || fileNode == null)
				return;
			ArrayList pageRegister = AspHelper.GetRegisterDirectives(fileNode);
			for (int i = pageRegister.Count, j = 0; j < i; j++)
			{
				AspDirective directive = pageRegister[j] as AspDirective;
				if (directive == null)
					continue;
				AspDirective copy = directive.Clone() as AspDirective;
				builder.AddNode(null, copy);
			}
		}

		/// <summary>
		/// Produces &lt;%@ Register TagPrefix="user" TagName=tagName Src=contentFile %&gt;, using
		/// the same content file name that ExtractUserControl writes.
		/// </summary>
		string BuildRegisterTagCode( string tagName, string fileName, string pageLngID )
		{
			string contentFileName = AspHelper.GetContentFileName(fileName, pageLngID, ".ascx");
			RegisterDirective directive = new RegisterDirective();
			directive.AddAttribute(STR_TagPrefix, STR_Prefix);
			directive.AddAttribute(STR_TagName, tagName);
			// Src is relative to the page, since the file is written next to the page.
			directive.AddAttribute(STR_Src, contentFileName);
			return AspHelper.GenerateAspElement(directive);
		}

		/// <summary>
		/// Writes the control's two files into folder and adds them to the IDE project. Nothing is
		/// written when there is no document, project or node, or when markup generation yields
		/// nothing. The code-behind class is named after fileName and derives from
		/// System.Web.UI.UserControl.
		/// </summary>
		void ExtractUserControl(TextDocument document, LanguageElementCollection nodes, 
			LanguageElementCollection eventNodes, string folder, 
			string tagName, string fileName)
		{
			if ( document == null || nodes == null || nodes.Count == 0 )
				return;
			EnvDTE.Project textProject = document.Project;
			if ( textProject == null )
				return;
			
			SourceFile documentFileNode = document.FileNode; 
			string pageLngID = AspHelper.GetAspPageLanguageID(documentFileNode.AspPageLanguage);
			string codeFile = AspHelper.GetCodeBehindFileName(fileName, pageLngID, ".ascx");
            string contentFile = AspHelper.GetContentFileName(fileName, pageLngID, ".ascx");
			string selection = AspHelper.GetNodesCode(document, nodes);
			string userControlMarkupCode = BuildUserControlMarkupCode( documentFileNode, selection, tagName,
				codeFile, pageLngID);
			if ( userControlMarkupCode == null || userControlMarkupCode.Length == 0 )
				return;
			// May be null when the page has no resolvable code-behind; a null entry in the
			// excluded-files array never matches, so only the page itself is then searched for
			// external references.
			SourceFile codeBehindFileNode = GetCodeBehindFile(documentFileNode);
			SourceRange selectionRange = nodes.GetRange();
			string dependentNodesCode = GetDependentNodesCode(new SourceFile[] {documentFileNode, codeBehindFileNode}, selectionRange, 
				eventNodes, pageLngID );
			string userControlCodeBehindCode = AspHelper.BuildCodeBehindCode(pageLngID, dependentNodesCode, fileName, 
				"System.Web.UI.UserControl");
			string userControlContentFilePath = Path.Combine( folder, contentFile );
			string userControlCodeBehindFilePath = Path.Combine( folder, codeFile );
			AspHelper.CreateFile(userControlContentFilePath, userControlMarkupCode);
			AspHelper.CreateFile(userControlCodeBehindFilePath, userControlCodeBehindCode);
			AspHelper.AddFileToProject(textProject, userControlContentFilePath);
			AspHelper.AddFileToProject(textProject, userControlCodeBehindFilePath);
			// Runs only after both files are on disk and in the project, because it needs to find
			// the .ascx in Solution Explorer.
			CreateDesignerFileForWebApplication(userControlContentFilePath);
		}

		/// <summary>
		/// Selects the new .ascx in Solution Explorer and runs the IDE's "Convert to Web
		/// Application" command if it is available. If the item is not found or the command is
		/// unavailable, nothing happens; exceptions are logged and not rethrown.
		/// </summary>
		void CreateDesignerFileForWebApplication(string contentFilePath)
		{
			try
			{
				bool itemSelected = SelectProjectItem(contentFilePath);
				if ( !itemSelected )
					return;
				EnvDTE.Command command = SolriNex.Command.Get("ClassViewContextMenus.ClassViewProject.ConverttoWebApplication");
				if (command != null && command.IsAvailable)
					SolriNex.Command.Execute("ClassViewContextMenus.ClassViewProject.ConverttoWebApplication");
			}
			catch(Exception e)
			{
				DevExpress.Refactor.Diagnostics.Log.SendException(e);
			}
		}

		/// <summary>
		/// Activates Solution Explorer and selects the matching item; returns false when either the
		/// window or the item is missing, which skips the conversion command.
		/// </summary>
		bool SelectProjectItem(string projectItemName)
		{
			if ( string.IsNullOrEmpty(projectItemName) )
				return false;

			EnvDTE.Window solutionExplorerWindow = SolriNex.ApplicationObject.Windows.Item(Constants.vsext_wk_SProjectWindow);
			if ( solutionExplorerWindow == null )
				return false;
			solutionExplorerWindow.Activate();

			UIHierarchyItem hierarchItem = this.FindSolutionExplorerItem(projectItemName);
			if ( hierarchItem == null )
				return false;
			hierarchItem.Select(vsUISelectionType.vsUISelectionTypeSelect);
			return true;
		}

		/// <summary>
		/// DTE hierarchy collections are 1-based, so Item(1) is the first root node, and the search
		/// starts there.
		/// </summary>
		UIHierarchyItem FindSolutionExplorerItem(string fileName)
		{
			UIHierarchy hierarchy = SolriNex.ApplicationObject.Windows.Item(Constants.vsext_wk_SProjectWindow).Object as UIHierarchy;
			if ( hierarchy == null )
				return null;

			if ( hierarchy.UIHierarchyItems.Count > 0 )
			{
				//# The callee provides the domain over which to search. 
				return FindSolutionExplorerItem(fileName, hierarchy.UIHierarchyItems.Item(1));
			}
			return null;
		}

		/// <summary>
		/// Depth-first search over Solution Explorer. A project item matches when any of its file
		/// names equals fileName exactly (case-sensitive). Every child is searched recursively,
		/// whether or not it is a project item.
		/// </summary>
		UIHierarchyItem FindSolutionExplorerItem(string fileName, UIHierarchyItem item)
		{
			if ( item.UIHierarchyItems.Count > 0 )
			{
				for ( int i = 1; i <= item.UIHierarchyItems.Count; i++ )
				{
					UIHierarchyItem nextItem = item.UIHierarchyItems.Item(i);
					ProjectItem projectItem = nextItem.Object as ProjectItem;
					if ( projectItem != null  )
					{
						//# If a project item has a pair of files (.aspx/.aspx.vb), the item
						//# appears only once in the solution explorer. However, when looking 
						//# in the disk folder we find both files.
						for ( short j = 1; j <= projectItem.FileCount; j++ )
						{
							//# In the .NET FileNames collection is 1-based
							//# Open MSDN help for ProjectItem.Item.
							if ( string.Compare(projectItem.get_FileNames(j), fileName, false ) == 0 )
								return nextItem;
						}
					}
					UIHierarchyItem result = FindSolutionExplorerItem(fileName, nextItem);
					if ( result != null )
						return result;
				}
			}
			return null;
		}

		/// <summary>
		/// Runs the whole extraction inside one multi-file compound action: pick a unique base name
		/// and tag ID, write the control files, then change the page. Errors are logged and the
		/// action is always closed.
		/// </summary>
		void ExtractUserControl( TextDocument document, XmlNode element, 
			LanguageElementCollection extractionNodes )
		{
			TextViewSelection selection = document.ActiveView.Selection;
			SourceFile fileNode = element.FileNode;
			ProjectElement project = fileNode.Project;
			string uniqueFileName = GetUniqueWebUserControlFileName(project);
			string tagBaseName = Path.GetFileNameWithoutExtension(uniqueFileName);
			string tagId = AspHelper.GetUniqueTagId(fileNode, tagBaseName);
			// The control's files go next to the page, which matches the page-relative Src in
			// BuildRegisterTagCode.
			string folder = Path.GetDirectoryName(document.FullName);
			ICompoundAction action = SolriNex.TextBuffers.NewMultiFileCompoundAction("Extract to UserControl", true);
			try
			{
				// Handlers must be gathered before any edit, while the extraction nodes still
				// point at valid page ranges.
				LanguageElementCollection eventNodes = GetDependentEventNodes(extractionNodes);
				ExtractUserControl(document, extractionNodes, eventNodes, folder, tagBaseName, uniqueFileName);

				//
				// Build the extraction code
				//
				string tagCode = BuildUserControlTagCode(fileNode, tagBaseName, tagId);
				tagCode = SolriNex.StrUtil.RemoveLastLineTerminator(tagCode);
				string pageLngID = AspHelper.GetAspPageLanguageID(fileNode.AspPageLanguage);
				string registerTagCode = BuildRegisterTagCode(tagBaseName, uniqueFileName, pageLngID);
				//
				// Create extraction file changes
				//
				SourcePoint registerInsertionPoint = AspHelper.GetRegisterDirectiveInsertionPoint(fileNode);
				FileChangeCollection changes = new FileChangeCollection();
				FileChange change = null;
				// A selection replaces exactly the selected text; with no selection the whole
				// element under the caret is replaced.
				if (selection.Exists)
				{
					change = new FileChange(document.FullName, selection.LogicalRange, tagCode);
					changes.Add(change);
				}
				else
				{
					change = new FileChange(document.FullName, element.Range, tagCode);
					changes.Add(change);
				}

				change = new FileChange(document.FullName, new SourceRange(registerInsertionPoint, 
					registerInsertionPoint), registerTagCode);
				changes.Add(change);
				// Handlers copied into the new code-behind are deleted from the page or its
				// code-behind in the same batch.
				RemoveNodes(changes, eventNodes);

				SolriNex.File.ApplyChanges(changes, true, false);

				// The page is reparsed so that AddUserControlMultiDocLinks can find the newly
				// inserted tag by its ID.
				SolriNex.Source.ParseIfTextChanged();

				AddUserControlMultiDocLinks(document, uniqueFileName, tagBaseName, tagId, pageLngID);
			}
			catch ( Exception ex )
			{
				DevExpress.Refactor.Diagnostics.Log.SendException(ex);
			}
			finally
			{
				action.Close();
			}
		}

		/// <summary>
		/// Saves the fields read by ehContainterCommit, selects the new tag's name and links every
		/// place that carries the tag name: the opening and closing tag names, the Register TagName
		/// value, the code-behind class name and the tail of the Inherits value. Editing one of
		/// them edits all, and committing triggers the file rename.
		/// </summary>
		void AddUserControlMultiDocLinks( TextDocument document, string fileName, string tagName, string id, 
			string pageLngID )
		{
			if ( document == null || fileName == null || fileName.Length == 0 )
				return;
			string fileFolder = Path.GetDirectoryName(document.FullName);
			//
			// Save info for tag name change
			//
			_DocumentFullPath = document.FullName;
			_UserControlFileFolder = fileFolder;
			_PageLanguageID = pageLngID;
			// The class in the code-behind is named after the tag, so the current tag name is also
			// the class name to look up.
			string oldTagName = tagName;
            string codeBehindFileName = AspHelper.GetCodeBehindFileName(fileName, pageLngID, ".ascx");
            string contentFileName = AspHelper.GetContentFileName(fileName, pageLngID, ".ascx");
			//
			// Add md links
			//
			ProjectElement project = document.ProjectElement;
			SourceFile fileNode = document.FileNode;
			if ( project == null || fileNode == null )
				return;
			
			string codeBehindFilePath = Path.Combine( fileFolder, codeBehindFileName );
			SourceFile codeBehindFileNode = project.FindDiskFile(codeBehindFilePath);
			string contentFilePath = Path.Combine( fileFolder, contentFileName );
			SourceFile contentFileNode = project.FindDiskFile(contentFilePath);
			
			ServerControlElement element = AspHelper.FindByID(fileNode, id) as ServerControlElement;
			if ( element != null )
				document.SelectText(element.TagNameRange);

			FileSourceRangeCollection ranges = new FileSourceRangeCollection();
			AddUserControlTagNameMultiDocLinks(ranges, fileNode, element);
			
			AddRegisterDirectiveTagNameMultiDocLinks(ranges, fileNode, tagName);
			
			AddCodeBehindFileMultiDocLinks(ranges, codeBehindFileNode, tagName, oldTagName);

			AddContentFileMultiDocLinks(ranges, contentFileNode, tagName);
			
			IMultiDocumentLinkedIdentifierContainter container = SolriNex.LinkedIdentifiers.NewMultiDocumentContainer();
            container.ContainterCommit += new MultiDocumentLidContainerCommittedEventHandler(ehContainterCommit);
			container.AddRange(ranges);
		}

		/// <summary>
		/// Links both the opening and the closing tag name of the inserted control.
		/// </summary>
		void AddUserControlTagNameMultiDocLinks(FileSourceRangeCollection ranges, SourceFile fileNode, ServerControlElement userControlTag)
		{
			if (ranges == null || fileNode == null || userControlTag == null)
				return;
			FileSourceRange rangeLink = new FileSourceRange(fileNode, userControlTag.TagNameRange);
			ranges.Add(rangeLink);
			rangeLink = new FileSourceRange(fileNode, userControlTag.CloseTagNameRange);
			ranges.Add(rangeLink);
		}

		/// <summary>
		/// Links the TagName value of the Register directive that uses the "user" prefix and this
		/// tag name; nothing is added if no such directive exists.
		/// </summary>
		void AddRegisterDirectiveTagNameMultiDocLinks(FileSourceRangeCollection ranges, SourceFile fileNode, string tagName)
		{
			if ( ranges == null || fileNode == null )
				return;
			RegisterDirective registerDirective = GetTagRegisterDirective(fileNode, STR_Prefix, tagName);
			if ( registerDirective != null )
			{
				HtmlAttribute tagNameAttribute = registerDirective.Attributes[STR_TagName];
				FileSourceRange directiveTagName = new FileSourceRange(fileNode, tagNameAttribute.ValueRange);
				ranges.Add(directiveTagName);
			}
		}

		/// <summary>
		/// Links only the name of the class found by className in the code-behind; nothing is added
		/// if the file or class is missing.
		/// </summary>
		void AddCodeBehindFileMultiDocLinks(FileSourceRangeCollection ranges, SourceFile codeBehindFile, string tagName, string className)
		{
			if ( codeBehindFile == null )
				return;

			Class elementClass = codeBehindFile.FindChildByName(className) as Class;
			if ( elementClass != null )
			{
				SourceRange range = elementClass.NameRange;
				SourceRange classNameRange = range;
				FileSourceRange rangeLink = new FileSourceRange(codeBehindFile, classNameRange);
				ranges.Add(rangeLink);
			}
		}

		/// <summary>
		/// Links only the part of Inherits that equals the tag name, leaving any namespace prefix
		/// untouched; e.g. in "Shop.WebUserControl1" only "WebUserControl1" is linked.
		/// </summary>
		void AddContentFileMultiDocLinks(FileSourceRangeCollection ranges, SourceFile contentFile, string tagName)
		{
			if ( contentFile == null )
				return;

			ControlDirective controlDirective = AspHelper.GetControlDirective(contentFile);
			HtmlAttribute inheritsAttribute = controlDirective.Attributes[STR_Inherits];
			SourceRange valueRange = inheritsAttribute.ValueRange;
			SourceRange codeFileClassNameRange = GetCodeBehindClassNameRange(tagName, valueRange);
			FileSourceRange rangeLink = new FileSourceRange(contentFile, codeFileClassNameRange);
			ranges.Add(rangeLink);
		}

		/// <summary>
		/// Renames the file inside a parent undo unit so it can be undone as one step. The undo
		/// unit is pushed only after the rename returns, and the parent unit is committed even if
		/// the rename throws.
		/// </summary>
		void RenameFile( string projectName, string sourceFullPath, string newFileName )
		{
			RenamedFileInProjectUndoUnit undoUnit = null;
			DevExpress.SolriNex.Interop.OLE.Helpers.ParentUndoUnit parentUnit = 
				SolriNex.UndoStack.OpenParentUnit("Change file name.");
			try
			{ 
				SolriNex.Solution.RenameFileInProject(projectName, sourceFullPath, newFileName);
				undoUnit = new RenamedFileInProjectUndoUnit(projectName, sourceFullPath, newFileName); 
				SolriNex.UndoStack.Add(undoUnit);
			}
			finally 
			{
				if (parentUnit != null)
					SolriNex.UndoStack.CommitParentUnit(parentUnit);
			}
		}

		/// <summary>
		/// Case-insensitive extension check; .asax documents are never offered the refactoring.
		/// </summary>
		bool IsAsaxDocument(TextDocument document)
		{
			string documentName = document.Name;
			string extension = Path.GetExtension(documentName);
			if ( string.Compare(extension, ".asax", true) == 0)
				return true;
			return false;
		}

		/// <summary>
		/// Has two modes. If there is no selection or no nodes, the caret must lie within the
		/// element's name and the element must be extractable. Otherwise the selection must contain
		/// every node and all nodes must be extractable. Non-XML elements and .asax documents are
		/// rejected first.
		/// </summary>
		RefactoringAvailability CheckAvailability(LanguageElement element, 
			TextDocument document, LanguageElementCollection nodes)
		{
			XmlNode xmlElement = element as XmlNode;
			if ( xmlElement == null )
				return RefactoringAvailability.NotAvailable;
			if ( nodes == null )
				return RefactoringAvailability.NotAvailable;
			int count = nodes.Count;
			TextView activeView = document.ActiveView;
			TextViewSelection selection = activeView.Selection;
			if (IsAsaxDocument(document))
				return RefactoringAvailability.NotAvailable;
			if ( !selection.Exists || count <= 0  ) 
			{
				if ( !element.NameRange.Contains(selection.LogicalRange) )
					return RefactoringAvailability.NotAvailable;
				if ( !AspHelper.CanExtractAspNode(element) )
					return RefactoringAvailability.NotAvailable;
				return RefactoringAvailability.Available;
			}
			if ( nodes == null || nodes.Count == 0 )
				return RefactoringAvailability.NotAvailable;
			SourceRange selectionRange = selection.LogicalRange;
			if (!AspHelper.RangeContainsAllNodes(nodes, selectionRange))
				return RefactoringAvailability.NotAvailable;
			if ( !AspHelper.CanExtractAspNodes(nodes) )
				return RefactoringAvailability.NotAvailable;
			return RefactoringAvailability.Available;
		}

		/// <summary>
		/// Wraps the extraction in an action named after the provider; ExtractUserControl opens its
		/// own action inside this one. Exceptions are logged, not rethrown.
		/// </summary>
		void Apply(ApplyRefactoringEventArgs ea)
		{
			TextDocument document = ea.TextDocument;
			XmlNode element = ea.Element as XmlNode;
			LanguageElementCollection extractionNodes = GetExtractionNodes(document,
				ea.Element);
			ICompoundAction action = SolriNex.TextBuffers.NewMultiFileCompoundAction(
				rpExtractUserControl.DisplayName, true);
			try
			{
				ExtractUserControl(document, element, extractionNodes);
			}
			catch ( Exception ex )
			{
				DevExpress.Refactor.Diagnostics.Log.SendException(ex);
			}
			finally
			{
				action.Close();
			}
		}

		/// <summary>
		/// Derives the unique file name, tag name and ID through the same helpers that
		/// ExtractUserControl calls, then previews the tag at the selection start and the Register
		/// directive at its insertion point.
		/// </summary>
		void PreparePreview(PrepareRefactoringPreviewEventArgs ea)
		{
			try
			{
				TextDocument document = ea.TextDocument;
				TextViewSelection selection = document.ActiveView.Selection;
				SourceFile fileNode = ea.Element.FileNode;
				ProjectElement project = fileNode.Project;
				string uniqueFileName = GetUniqueWebUserControlFileName(project);
				string tagName = Path.GetFileNameWithoutExtension(uniqueFileName);
				string tagId = AspHelper.GetUniqueTagId(fileNode, tagName);
				PrepareUserControlTagPreview(fileNode, selection.LogicalRange.Start, tagName, tagId);
				PrepareRegisterDirectivePreview(fileNode, uniqueFileName, tagName);
			}
			catch ( Exception ex )
			{
				DevExpress.Refactor.Diagnostics.Log.SendException(ex);
			}
		}

		void PrepareUserControlTagPreview(SourceFile fileNode, SourcePoint start, string tagName, string id)
		{
			string tagCode = BuildUserControlTagCode(fileNode, tagName, id);
			tagCode = SolriNex.StrUtil.RemoveLastLineTerminator(tagCode);
			_TagPreview = new CodePreviewWindow();
			_TagPreview.InsertionPoint = start;
			_TagPreview.AddCode(tagCode);
			_TagPreview.ShowPreview();
		}

		void PrepareRegisterDirectivePreview(SourceFile fileNode, string fileName, string tagName)
		{
			string pageLngID = AspHelper.GetAspPageLanguageID(fileNode.AspPageLanguage);
			string registerTag = BuildRegisterTagCode(tagName, fileName, pageLngID );
			// The trailing line terminator is removed only when present, so the preview shows no
			// extra blank line.
			if ( SolriNex.StrUtil.EndsWithLineTerminator(registerTag) )
				registerTag = SolriNex.StrUtil.RemoveLastLineTerminator(registerTag);
			SourcePoint point = AspHelper.GetRegisterDirectiveInsertionPoint(fileNode);
			_RegisterTagPreview = new CodePreviewWindow();
			_RegisterTagPreview.InsertionPoint = point;
			_RegisterTagPreview.AddCode(registerTag);
			_RegisterTagPreview.ShowPreview();

		}

		/// <summary>
		/// Hides each window and clears its field, so a repeated call does nothing.
		/// </summary>
		void HidePreview()
		{
			if ( _TagPreview != null )
			{
				_TagPreview.HidePreview();
				_TagPreview = null;
			}
			if ( _RegisterTagPreview != null )
			{
				_RegisterTagPreview.HidePreview();
				_RegisterTagPreview = null;
			}
		}

		/// <summary>
		/// The refactoring applies only to documents whose language ID is "HTML" or "HTML/XML".
		/// </summary>
		private void rpExtractUserControl_LanguageSupported(DevExpress.SolriNex.Core.LanguageSupportedEventArgs ea)
		{
			ea.Handled = ea.LanguageID == "HTML" || ea.LanguageID == "HTML/XML"; 
		}

		/// <summary>
		/// Extraction nodes are recomputed on every availability check, so the result follows the
		/// current selection and caret.
		/// </summary>
		private void rpExtractUserControl_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
		{
			LanguageElementCollection extractionNodes = GetExtractionNodes(ea.TextDocument, ea.Element);
			ea.Availability = CheckAvailability(ea.Element, ea.TextDocument, extractionNodes);
		}

		private void rpExtractUserControl_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea)
		{
			Apply(ea);
		}

		private void rpExtractUserControl_PreparePreview(object sender, DevExpress.Refactor.Core.PrepareRefactoringPreviewEventArgs ea)
		{
			PreparePreview(ea);
		}

		private void rpExtractUserControl_HidePreview(object sender, DevExpress.Refactor.Core.HideRefactoringPreviewEventArgs ea)
		{
			HidePreview();
		}

		/// <summary>
		/// Runs when the linked tag-name edit is committed. Old and new tag names double as base
		/// file names, so the control's files are renamed to follow the tag: e.g. renaming
		/// WebUserControl1 to Header maps each file name built from WebUserControl1 to the one
		/// built from Header in the saved folder. The project comes from the active project, and
		/// failures are logged.
		/// </summary>
		private void ehContainterCommit(MultiDocumentLidContainerCommittedEventArgs ea)
		{
			string fileFolder = _UserControlFileFolder;
            try
            {
                ProjectElement project = SolriNex.Source.ActiveProject;
                string oldTagName = ea.OldText;
                string oldFileName = oldTagName;
                string oldCodeBehindFileName = AspHelper.GetCodeBehindFileName(oldFileName, _PageLanguageID, ".ascx");
                string oldContentFileName = AspHelper.GetContentFileName(oldFileName, _PageLanguageID, ".ascx");
                string oldCodeBehindFilePath = Path.Combine(fileFolder, oldCodeBehindFileName);
                string oldContentFilePath = Path.Combine(fileFolder, oldContentFileName);

                string newTagName = ea.NewText;
                string newFileName = newTagName;
                string newCodeBehindFileName = AspHelper.GetCodeBehindFileName(newFileName, _PageLanguageID, ".ascx");
                string newContentFileName = AspHelper.GetContentFileName(newFileName, _PageLanguageID, ".ascx");
                string newCodeBehindFilePath = Path.Combine(fileFolder, newCodeBehindFileName);
                string newContentFilePath = Path.Combine(fileFolder, newContentFileName);
                FileChange directiveChange = null;
                FileChangeCollection changes = new FileChangeCollection();
                //
                // Rename tag name in register directive
                //
                SourceFile documentFileNode = project.FindDiskFile(_DocumentFullPath);
                // Matched on newTagName because the directive's TagName value is one of the linked
                // ranges and already holds the new text when the commit fires.
                RegisterDirective registerDirective = GetTagRegisterDirective(documentFileNode, STR_Prefix, newTagName);
                if (registerDirective != null)
                {
                    HtmlAttribute tagNameAttribute = registerDirective.Attributes[STR_Src];
                    // Only the value range is replaced, so Src becomes the bare new content
                    // file name, matching the page-relative form written by BuildRegisterTagCode.
                    directiveChange = new FileChange(_DocumentFullPath, tagNameAttribute.ValueRange, newContentFileName);
                    changes.Add(directiveChange);
                }
                //
                // Rename code behind file reference
                //
                SourceFile contentFileNode = project.FindDiskFile(oldContentFilePath);
                ControlDirective controlDirective = AspHelper.GetControlDirective(contentFileNode);
                if (controlDirective != null)
                {
                    string codeFileAttributeName = GetCodeFileAttributeName(documentFileNode);
                    HtmlAttribute codeFileAttribute = controlDirective.Attributes[codeFileAttributeName];
                    directiveChange = new FileChange(oldContentFilePath, codeFileAttribute.ValueRange, newCodeBehindFileName);
                    changes.Add(directiveChange);
                }
                // Text changes are applied before the renames, while both files still sit at the
                // paths the changes refer to.
                SolriNex.File.ApplyChanges(changes);
                RenameFile(project.Name, oldCodeBehindFilePath, newCodeBehindFileName);
                RenameFile(project.Name, oldContentFilePath, newContentFileName);
                
            }
            catch ( Exception ex )
            {
                    DevExpress.Refactor.Diagnostics.Log.SendException(ex);
            }
        }
    }
}
