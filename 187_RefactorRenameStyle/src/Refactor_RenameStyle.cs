/*
 * Offers two refactorings that rename a CSS class or id selector together with every reference to
 * it. One covers project files only; the other also covers linked style sheets outside the
 * project. The availability check inspects the selector or class attribute at the caret or
 * selection and records the name, selector type, ancestor element name and start range in shared
 * fields. It also collects project CSS files holding a matching selector and linked sheets the
 * project lacks. Apply then picks the qualified or universal scope, adds matching web forms and
 * skin files, and gathers every matching range into one multi-document linked-identifier
 * container. Apply relies on the fields and lists left by the last availability check.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.IO;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.ASP;
using DevExpress.SolriNex.Common;

namespace Refactor_RenameStyle
{
	/// <summary>
	/// Records where the rename started; SetFields writes it from each kind of caret position found
	/// by CaretHasCorrectFocus.
	/// </summary>
	public enum InitiatedFrom
	{
		/// <summary>
		/// A class or CssClass attribute value in markup.
		/// </summary>
		StyleReference,		
		/// <summary>
		/// A selector found in the file-wide selector scan.
		/// </summary>
		ExternalStyleDefinition,
		/// <summary>
		/// A selector inside the style block active at the caret.
		/// </summary>
		InlineStyleDefinition,
		/// <summary>
		/// A class attribute in a .skin file, recorded only when the version check in
		/// IsStyleReferenceSelection passes.
		/// </summary>
		SkinFile
	}

	/// <summary>
	/// Both providers share the fields below, so whichever availability check ran last decides what
	/// the next Apply renames.
	/// </summary>
	public class Refactor_RenameStylePlugIn : StandardPlugIn
	{
		/// <summary>
		/// The designer code builds the providers first, so LoadUserInterfaceText can then replace
		/// their placeholder texts.
		/// </summary>
		public Refactor_RenameStylePlugIn()
		{
			InitializeComponent();
			
			LoadUserInterfaceText();
		}

		/// <summary>
		/// Overwrites the designer placeholders of both providers and the two submenu descriptions
		/// with resource strings. It needs InitializeComponent to have run, because the providers
		/// are null before that.
		/// </summary>
		public void LoadUserInterfaceText()
		{
			rpRenameStyleProjectFiles.Description = DevExpress.Refactor.Core.UI.RenameStyleProject.Description;
			rpRenameStyleProjectFiles.DisplayName = DevExpress.Refactor.Core.UI.RenameStyleProject.Name;
			rpRenameStyleProjectFiles.ActionHintText = DevExpress.Refactor.Core.UI.RenameStyleProject.Name;
			rpRenameStyleAllFiles.Description = DevExpress.Refactor.Core.UI.RenameStyleAll.Description;
			rpRenameStyleAllFiles.DisplayName = DevExpress.Refactor.Core.UI.RenameStyleAll.Name;
			rpRenameStyleAllFiles.ActionHintText = DevExpress.Refactor.Core.UI.RenameStyleAll.Name;
			DescriptionQualified = DevExpress.Refactor.Core.UI.RenameStyle.DescriptionQualified;
			DescriptionUniversal = DevExpress.Refactor.Core.UI.RenameStyle.DescriptionUniversal;
		}
	
		private IContainer components;
		/// <summary>
		/// Default text that LoadUserInterfaceText replaces; AddSubMenuItems shows it under the
		/// Qualified item.
		/// </summary>
		private string DescriptionQualified = "$The element selectors must match exactly. When there is only a class selector, it will be renamed as well.";
		private string DescriptionUniversal = "$All selectors are renamed, even if they have an element selector.";
		private RefactoringProvider rpRenameStyleProjectFiles;
		private RefactoringProvider rpRenameStyleAllFiles;
		/// <summary>
		/// Selector or class name being renamed; IsSameCssSelector compares it case-insensitively.
		/// </summary>
		private string _ClassName = string.Empty;
		private InitiatedFrom _InitiatedFrom;
		/// <summary>
		/// Universal means no usable selector type was found; GetReferencedWebForms and Apply both
		/// stop early in that case.
		/// </summary>
		private CssSelectorType _SelectorType = CssSelectorType.Universal;
		/// <summary>
		/// Element name that qualifies the selector; for attribute references it is the mapped HTML
		/// type of the parent control.
		/// </summary>
		private string _Ancestor = string.Empty;		
		/// <summary>
		/// Paths to scan during Apply; cleared and refilled on every successful focus check, then
		/// extended by Apply.
		/// </summary>
		private ArrayList _FilesInsideProject = new ArrayList();
		/// <summary>
		/// Linked style sheet paths the project does not contain; a non-empty list is what enables
		/// the all-files provider.
		/// </summary>
		private ArrayList _FilesOutsideProject = new ArrayList();
		/// <summary>
		/// Range placed in the selection after the links are built, so typing there edits all
		/// linked ranges at once.
		/// </summary>
		private SourceRange _ActiveLIDRange = new SourceRange();
		/// <summary>
		/// Scope chosen from the submenu; SetStyleScopeOption resets it to Qualified on every
		/// Apply.
		/// </summary>
		private StyleScopes _StyleScopes = StyleScopes.Qualified;

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}

		#region Component Designer generated code
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.rpRenameStyleProjectFiles = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.rpRenameStyleAllFiles = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpRenameStyleProjectFiles)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpRenameStyleAllFiles)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpRenameStyleProjectFiles
			// 
			this.rpRenameStyleProjectFiles.ActionHintText = "$";
			this.rpRenameStyleProjectFiles.AutoActivate = true;
			this.rpRenameStyleProjectFiles.AutoUndo = false;
			this.rpRenameStyleProjectFiles.Description = "$Renames the active CSS style and its references in project files.";
			this.rpRenameStyleProjectFiles.ProviderName = "Rename Style (in project files)";
			this.rpRenameStyleProjectFiles.Register = true;
			this.rpRenameStyleProjectFiles.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRenameStyleProjectFiles_CheckAvailability);
			this.rpRenameStyleProjectFiles.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpRenameStyleProjectFiles_LanguageSupported);
			this.rpRenameStyleProjectFiles.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRenameStyleProjectFiles_Apply);
			// 
			// rpRenameStyleAllFiles
			// 
			this.rpRenameStyleAllFiles.ActionHintText = "$";
			this.rpRenameStyleAllFiles.AutoActivate = true;
			this.rpRenameStyleAllFiles.AutoUndo = false;
			this.rpRenameStyleAllFiles.Description = "$Renames the active CSS style and its references in all referenced files.";
			this.rpRenameStyleAllFiles.ProviderName = "Rename Style (in all referenced files)";
			this.rpRenameStyleAllFiles.Register = true;
			this.rpRenameStyleAllFiles.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRenameStyleAllFiles_CheckAvailability);
			this.rpRenameStyleAllFiles.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpRenameStyleAllFiles_LanguageSupported);
			this.rpRenameStyleAllFiles.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRenameStyleAllFiles_Apply);
			((System.ComponentModel.ISupportInitialize)(this.rpRenameStyleProjectFiles)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpRenameStyleAllFiles)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

		/// <summary>
		/// Without a selection, the caret only has to lie inside the selector. With one, the
		/// selection must equal either the whole selector range or exactly the leaf name range, so
		/// a partial selection is rejected.
		/// </summary>
		private bool IsValidSelection(CssSelector selector, TextViewSelection selection)
		{
			if (selector == null)
				return false;
						
			SourcePoint sourcePoint = SolriNex.Caret.SourcePoint;
			if (selection == null || !selection.Exists)
				return selector.Range.Contains(sourcePoint);

			// For a selector such as p.note, this is the range of the last simple part, so
			// selecting only that part also counts.
			SourceRange leafRange = GetSelectorRangeWithoutType(selector);
			return selection.LogicalRange == selector.Range || selection.LogicalRange == leafRange;
		}

		/// <summary>
		/// Tries the inline style block, then the file-wide selectors, then a class attribute; the
		/// first match fills the fields and the rest are skipped.
		/// </summary>
		private bool CaretHasCorrectFocus(LanguageElement element, TextViewSelection selection, string activeLanguage)
		{
			if (element == null)
				return false;
		
			if(IsInlineCssSelectorSelected(element, selection) || IsExternalCssSelectorSelected(element, selection) || IsStyleReferenceSelection(element))
			{
				_FilesOutsideProject.Clear();
				_FilesInsideProject.Clear();
				// Must follow the match, because the CSS scan compares against the name, type and
				// ancestor that SetFields just stored.
				GetReferencedCssFiles(element.FileNode);
				return true;
			}

			return false;
		}

		/// <summary>
		/// The first selector in the file that passes IsValidSelection wins; later matches are
		/// ignored.
		/// </summary>
		private bool IsExternalCssSelectorSelected(LanguageElement element, TextViewSelection selection)
		{
			if (element == null)
				return false;

			CssSelectorCollection allSelectors = AspHelper.GetCssSelectors(element.FileNode);
			if (allSelectors == null || allSelectors.Count <= 0)
				return false;

			foreach(CssSelector selector in allSelectors)
			{
				if (IsValidSelection(selector, selection))
				{
					// The leaf part is stored so a compound selector is renamed by its last
					// component.
					CssSelector leafSelector = AspHelper.GetLeafSelector(selector);
					SetFields(InitiatedFrom.ExternalStyleDefinition, leafSelector, element);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Only the style block active at the element is searched, not every block in the document.
		/// </summary>
		private bool IsInlineCssSelectorSelected(LanguageElement element, TextViewSelection selection)
		{
			if (element == null)
				return false;

			HtmlStyleDefinition styleDefinition = AspHelper.GetActiveStyleDefinition(element);
			if (styleDefinition != null)
			{
				CssSelectorCollection selectors = AspHelper.GetCssSelectors(styleDefinition);		
				if (selectors == null || selectors.Count <= 0)
					return false;

				foreach(CssSelector selector in selectors)
				{
					if (IsValidSelection(selector, selection))
					{
						CssSelector leafSelector = AspHelper.GetLeafSelector(selector);
						SetFields(InitiatedFrom.InlineStyleDefinition, leafSelector, element);
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Accepts only a class or CssClass attribute (case-insensitive) whose range contains the
		/// caret.
		/// </summary>
		private bool IsStyleReferenceSelection(LanguageElement element)
		{
			if (element == null)
				return false;
					
			HtmlAttribute attribute = element as HtmlAttribute;
			if (attribute == null)
				return false;
		
			if ((string.Compare(attribute.Name, "class", true) != 0) && (string.Compare(attribute.Name, "CssClass", true) != 0))
				return false;
		
			if (!attribute.Range.Contains(SolriNex.Caret.SourcePoint))
				return false;

			// Maps the parent control's name to an HTML element type, so qualified matching can
			// compare it with element selectors in CSS.
			string htmlElementType = ASPControlToHtmlMapping.GetHtmlType(attribute.Parent.Name);				
			// Both branches record the Element selector type and the attribute value range; only
			// the origin differs.
			if (element.FileNode.Name.EndsWith(".skin") && SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005))
				SetFields(InitiatedFrom.SkinFile, attribute.Value, CssSelectorType.Element, attribute.ValueRange, htmlElementType);
			else
				SetFields(InitiatedFrom.StyleReference, attribute.Value, CssSelectorType.Element, attribute.ValueRange, htmlElementType);				
			
			return true;
		}

		/// <summary>
		/// Does nothing when either argument is null, leaving values from an earlier check in
		/// place.
		/// </summary>
		private void SetFields(InitiatedFrom initiatedFrom, CssSelector selector, LanguageElement element)
		{
			if (selector == null || element == null)
				return;

			_InitiatedFrom	= initiatedFrom;
			// The range is set before GetClassName because that method may narrow it to the word
			// at the caret.
			_ActiveLIDRange = GetSelectorRangeWithoutType(selector);
			_ClassName		= GetClassName(selector.Name);			
			// The type comes from the caret element's leaf selector, not from the selector
			// argument; a null leaf gives Universal, which makes Apply stop without renaming.
			_SelectorType	= GetSelectorType(element);
			_Ancestor		= GetAncestor(selector);
		}

		/// <summary>
		/// Here too the range is set before GetClassName, which may replace it.
		/// </summary>
		private void SetFields(InitiatedFrom initiatedFrom, string className, CssSelectorType type, SourceRange range, string ancestor)
		{
			_InitiatedFrom	= initiatedFrom;
			_ActiveLIDRange = range;
			_ClassName		= GetClassName(className);
			_SelectorType	= type;
			_Ancestor		= ancestor;
		}

		/// <summary>
		/// Splits on spaces and tabs. When there are several names, it takes the word under the
		/// caret and narrows the active range to it. For class="a b" with the caret on b, it
		/// returns "b". When the caret is not on a word, it returns the whole string.
		/// </summary>
		private string GetClassName(string className) 
		{
			if (String.IsNullOrEmpty(className))
				return string.Empty;

			string[] names = className.Split(new char[] {' ', '\t'});
			if (names != null && names.Length > 1)
			{
				TextView view = SolriNex.TextViews.Active;
				if (view != null)
				{
					Word word;
					if (view.GetWordAt(view.Caret.SourcePoint, out word) == GetWordResult.OnChar)
					{
						_ActiveLIDRange = word.Range;
						return word.Text;
					}
				}
			}

			return className;
		}

		/// <summary>
		/// Returns the name of the selector's ancestor, going one level higher when that ancestor
		/// is itself a selector node; returns empty when there is none.
		/// </summary>
		private string GetAncestor(CssSelector selector)
		{
			CssSelector ancestor = selector.Ancestor;
			if (ancestor == null)
				return string.Empty;

			if (ancestor.CssElementType == CssLanguageElementType.Selector)
				return ancestor.Ancestor.Name;
			else
				return ancestor.Name;
		}

		/// <summary>
		/// Yields the leaf's name range, or an empty range when the selector or its leaf is
		/// missing.
		/// </summary>
		private SourceRange GetSelectorRangeWithoutType(CssSelector selector)
		{
			if (selector == null)
				return SourceRange.Empty;
			
			CssSelector leafSelector = AspHelper.GetLeafSelector(selector);
			if (leafSelector != null)
				return leafSelector.NameRange;
			else 
				return SourceRange.Empty;
		}

		private CssSelectorType GetSelectorType(LanguageElement element)
		{
			CssSelector leaf = AspHelper.GetLeafSelector(element as CssSelector);
			if (leaf != null)
				return leaf.SelectorType;
			return CssSelectorType.Universal;
		}

		/// <summary>
		/// Returns lowercased paths of .aspx and .master files, or null when there is no active
		/// project.
		/// </summary>
		private ArrayList GetAllWebforms()
		{			
			ArrayList webforms = new ArrayList();
			ProjectElement project = SolriNex.Source.ActiveProject;
			if (project == null)
				return null;

			NodeList files = project.AllFiles;
			int nodeCount = files.Count;
			for(int i = 0; i < nodeCount; i++)
			{
				string fileName = (files[i] as SourceFile).Name.ToLower();				
				if (fileName.EndsWith(".aspx") || fileName.EndsWith(".master"))
					webforms.Add(fileName);
			}

			return webforms;
		}

		/// <summary>
		/// Adds a web form when an element of the ancestor type has CssClass, class or id equal to
		/// the name, or when its head style blocks define a matching selector.
		/// </summary>
		private void GetReferencedWebForms(SourceFile fileNode)
		{
			if (fileNode == null || _SelectorType == CssSelectorType.Universal)
				return;
			
			ArrayList webforms = GetAllWebforms();

			if (webforms == null || webforms.Count == 0)
				return;

			foreach (string webform in webforms)
			{
				SourceFile webformNode = GetSourceFile(webform);
				if(webformNode != null)
				{
					if (AspHelper.HtmlElementAttributeWithValueExists(webformNode.Nodes, _Ancestor, "CssClass", _ClassName) || 
						AspHelper.HtmlElementAttributeWithValueExists(webformNode.Nodes, _Ancestor, "class", _ClassName) ||
						AspHelper.HtmlElementAttributeWithValueExists(webformNode.Nodes, _Ancestor, "id", _ClassName) ||				
						HasRelatedInlineStyleDefinitions(webformNode))
						_FilesInsideProject.Add(webform);
				}
			}
		}

		/// <summary>
		/// First pass: project .css files holding a matching selector go to the inside list. Second
		/// pass: href values of linked style sheets are resolved, and those the project cannot find
		/// go to the outside list.
		/// </summary>
		private void GetReferencedCssFiles(SourceFile fileNode)
		{
			if (fileNode == null)
				return;

			ProjectElement project = fileNode.Project;
			if (project == null)
				return;

			NodeList files = project.AllFiles;
			int nodeCount = files.Count;
			for(int i = 0; i < nodeCount; i++)
			{
				string fileName = (files[i] as SourceFile).Name;
				if ((fileName.ToLower()).EndsWith(".css") && CssContainsReferences(fileName))
					_FilesInsideProject.Add(fileName);
			}

			LanguageElementCollection cssFiles = AspHelper.GetLinkedStyleSheets(fileNode);
			foreach (LanguageElement styleSheet in cssFiles)
			{
				HtmlElement htmlStyleSheet = styleSheet as HtmlElement;
				if (htmlStyleSheet != null)
				{
					HtmlAttribute attribute = htmlStyleSheet.Attributes["href"];
					if (attribute != null)
					{
						// Resolved against the project folder, not the folder of the page holding
						// the link.
						string filePath = GetFilePath(project, attribute.Value);						
						if (project.FindDiskFile(filePath) == null)
							_FilesOutsideProject.Add(filePath);
					}
				}
			}
		}

		/// <summary>
		/// Adds skin files where a server control has a CssClass equal to the name; skipped when
		/// the version check fails.
		/// </summary>
		private void GetReferencedSkinFiles()
		{
			if (!SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005))
				return;
				
			ProjectElement project = SolriNex.Source.ActiveProject;
			if (project == null)
				return;

			NodeList files = project.AllFiles;
			for (int i = 0; i < files.Count; i++)
			{
				string fileName = (files[i] as SourceFile).Name;
				if ((fileName.ToLower()).EndsWith(".skin"))
				{
					SourceFile skinFile = GetSourceFile(fileName);
					if (AspHelper.ServerControlAttributeWithValueExists(skinFile.Nodes, "CssClass", _ClassName))
						_FilesInsideProject.Add(fileName);
				}
			}
		}

		/// <summary>
		/// True when the path, resolved against the project folder, is found in the project.
		/// </summary>
		private bool FileBelongsToCurrentProject(SourceFile fileNode, string cssFileName)
		{
			if (fileNode == null || SolriNex.StrUtil.IsNullOrEmpty(cssFileName))
				return false;

			ProjectElement project = fileNode.Project;
			if (project == null)
				return false;

			string filePath = GetFilePath(project, cssFileName);
			return project.FindDiskFile(filePath) != null;
		}

		/// <summary>
		/// For a project file at dir/Site.proj and "styles/main.css", this yields the full path of
		/// dir/styles/main.css; GetFullPath also collapses ".." segments.
		/// </summary>
		private string GetFilePath(ProjectElement project, string relative)
		{
			if (project == null || relative == null || relative.Length == 0)
				return string.Empty;

			string directory = Path.GetDirectoryName(project.FilePath);
			string absolutionPath = Path.Combine(directory, relative);

			return Path.GetFullPath(absolutionPath);
		}

		/// <summary>
		/// Uses the project's parsed file when there is one; otherwise it parses the path as CSS on
		/// every call, whatever the extension.
		/// </summary>
		private SourceFile GetSourceFile(string filePath)
		{
			ProjectElement project = SolriNex.Source.ActiveProject;

			SourceFile sourceFile = project.FindDiskFile(filePath);
			if (sourceFile != null)
				return sourceFile;

			ParserBase cssParser = SolriNex.Language.GetParserFromLanguageID("CSS");
			sourceFile = cssParser.GetSourceFile(filePath);
			cssParser.ParseFile(sourceFile);
			return sourceFile;
		}

		/// <summary>
		/// True as soon as any selector's leaf matches the current name, type and ancestor.
		/// </summary>
		private bool CssContainsReferences(string filePath)
		{
			SourceFile styleSheet = GetSourceFile(filePath);
			if (styleSheet == null)
				return false;

			CssSelectorCollection selectors = AspHelper.GetCssSelectors(styleSheet);
			foreach(CssSelector selector in selectors)
			{
				CssSelector leafSelector = AspHelper.GetLeafSelector(selector);
				if (IsSameCssSelector(leafSelector))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Searches only style blocks that are direct children of head, and compares only leaf
		/// selectors.
		/// </summary>
		private bool IsInlineStyleDefinition(SourceFile fileNode)
		{
			HtmlElement head = AspHelper.GetHeadElement(fileNode);
			if (head == null)
				return false;

			for (int i = 0; i < head.NodeCount; i++)
			{
				HtmlStyleDefinition styleDefinition = head.Nodes[i] as HtmlStyleDefinition;
				if (styleDefinition != null)
				{
					CssSelectorCollection selectors = AspHelper.GetCssSelectors(styleDefinition);
					if (selectors != null && selectors.Count > 0)
					{
						foreach(CssSelector selector in selectors)
						{
							CssSelector leafSelector = AspHelper.GetLeafSelector(selector);
							if (IsSameCssSelector(leafSelector))
								return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Name (case-insensitive) and type must both match. After that, an empty ancestor on
		/// either side or the Universal scope is enough. With name "note" and ancestor "p",
		/// div.note matches only under Universal, while .note always matches.
		/// </summary>
		private bool IsSameCssSelector(CssSelector selector)
		{		
			if (string.Compare(selector.Name, _ClassName, true) != 0 || (selector.SelectorType != _SelectorType)) 
				return false;

			if (SolriNex.StrUtil.IsNullOrEmpty(_Ancestor))
				return true;
				
			string ancestor = GetAncestor(selector);
			if (SolriNex.StrUtil.IsNullOrEmpty(ancestor))
				return true;

			if (StyleScopes == StyleScopes.Universal)
				return true;

			return (string.Compare(ancestor, _Ancestor, true) == 0);
		}

		private StyleScopes StyleScopes
		{
			get{ return _StyleScopes; }
			set{ _StyleScopes = value; }
		}
		/// <summary>
		/// Adds head style-block matches, then class and CssClass values for the Element type, or
		/// the id value for the Id type.
		/// </summary>
		private void SetUpLinksWebform(SourceFile fileNode, FileSourceRangeCollection collection)
		{
			GetRelatedInlineStyleDefinitionRanges(collection, fileNode);

			if (_SelectorType == CssSelectorType.Element)
			{
				AspHelper.GetAllAttributeRanges(collection, fileNode.Nodes, "class", _ClassName, fileNode, _Ancestor, StyleScopes);
				AspHelper.GetAllAttributeRanges(collection, fileNode.Nodes, "CssClass", _ClassName, fileNode, _Ancestor, StyleScopes);				
			}

			if (_SelectorType == CssSelectorType.Id)
				GetIDAttributeRange(collection, fileNode);
		}

		/// <summary>
		/// Gathers the ranges for one file into a fresh collection and hands them to the container
		/// in one call.
		/// </summary>
		private void SetUpLinksWebforms(IMultiDocumentLinkedIdentifierContainter container, SourceFile fileNode)
		{
			FileSourceRangeCollection rangeCollection = new FileSourceRangeCollection();
						
			if (fileNode != null)
				SetUpLinksWebform(fileNode, rangeCollection);

			container.AddRange(rangeCollection);
		}

		/// <summary>
		/// A direct match contributes its name range; otherwise the leaf is tested and contributes
		/// its name range.
		/// </summary>
		private void SetUpLinksExternalStyleSheet(IMultiDocumentLinkedIdentifierContainter container, SourceFile fileNode)
		{
			FileSourceRangeCollection rangeCollection = new FileSourceRangeCollection();
			if (fileNode != null)
			{
				CssSelectorCollection selectors = AspHelper.GetCssSelectors(fileNode);
				foreach(CssSelector selector in selectors)
				{
					if (IsSameCssSelector(selector))
						rangeCollection.Add(new FileSourceRange(fileNode, selector.NameRange));
					else
					{
						CssSelector leafSelector = AspHelper.GetLeafSelector(selector);
						if (IsSameCssSelector(leafSelector))
							rangeCollection.Add(new FileSourceRange(fileNode, GetSelectorRangeWithoutType(leafSelector)));
					}
				}
			}
			container.AddRange(rangeCollection);
		}

		/// <summary>
		/// In a CSS document only selector ranges are linked; in markup the web form rules apply.
		/// </summary>
		private void SetupLinksCurrentDocument(IMultiDocumentLinkedIdentifierContainter container, SourceFile fileNode, bool initiatedFromCss)
		{
			FileSourceRangeCollection rangeCollection = new FileSourceRangeCollection();
			if (initiatedFromCss)
				GetExternalStyleDefinitionRanges(rangeCollection, fileNode);
			else
				SetUpLinksWebform(fileNode, rangeCollection);

			container.AddRange(rangeCollection);
		}

		/// <summary>
		/// Only .skin files are handled, and only CssClass attributes when the type is Element.
		/// </summary>
		private void SetupLinksSkinFile(IMultiDocumentLinkedIdentifierContainter container, SourceFile fileNode, string filePath)
		{
			if (!SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005) || !filePath.ToLower().EndsWith(".skin"))
				return;

			FileSourceRangeCollection rangeCollection = new FileSourceRangeCollection();
			if (_SelectorType == CssSelectorType.Element)
			{
				AspHelper.GetAllAttributeRanges(rangeCollection, fileNode.Nodes, "CssClass", _ClassName, fileNode, _Ancestor, StyleScopes);
			}

			container.AddRange(rangeCollection);
		}

		/// <summary>
		/// Same matching as SetUpLinksExternalStyleSheet, but adds to a caller's collection.
		/// </summary>
		public void GetExternalStyleDefinitionRanges(FileSourceRangeCollection collection, SourceFile fileNode)
		{
			if (fileNode != null)
			{
				CssSelectorCollection selectors = AspHelper.GetCssSelectors(fileNode);
				foreach(CssSelector selector in selectors)
				{
					if (IsSameCssSelector(selector))
						collection.Add(new FileSourceRange(fileNode, selector.NameRange));
					else
					{
						CssSelector leafSelector = AspHelper.GetLeafSelector(selector);
						if (IsSameCssSelector(leafSelector))
							collection.Add(new FileSourceRange(fileNode, GetSelectorRangeWithoutType(leafSelector)));
					}
				}
			}
		}

		/// <summary>
		/// Each range defaults to the leaf name range and is replaced by the selector's own name
		/// range when the selector itself matches.
		/// </summary>
		private void GetRelatedInlineStyleDefinitionRanges(FileSourceRangeCollection collection, SourceFile fileNode)
		{
			CssSelectorCollection relatedInlineDefinitions = GetRelatedInlineStyleDefinitions(fileNode);
			if (relatedInlineDefinitions == null || relatedInlineDefinitions.Count <= 0)
				return;

			foreach(CssSelector selector in relatedInlineDefinitions)
			{
				SourceRange range = GetSelectorRangeWithoutType(selector);
				if (IsSameCssSelector(selector))
					range = selector.NameRange;

				FileSourceRange fileRange = new FileSourceRange(fileNode, range);
				collection.Add(fileRange);
			}
		}

		/// <summary>
		/// Returns null when there is no head element; otherwise returns matching selectors, or
		/// their matching leaves, from style blocks directly under head.
		/// </summary>
		private CssSelectorCollection GetRelatedInlineStyleDefinitions(SourceFile fileNode)
		{
			HtmlElement head = AspHelper.GetHeadElement(fileNode);
			if (head == null)
				return null;

			CssSelectorCollection collection = new CssSelectorCollection();
		
			for (int i = 0; i < head.NodeCount; i++)
			{
				HtmlStyleDefinition styleDefinition = head.Nodes[i] as HtmlStyleDefinition;
				if (styleDefinition != null)
				{
					CssSelectorCollection selectors = AspHelper.GetCssSelectors(styleDefinition);
					if (selectors != null && selectors.Count > 0)
					{
						foreach(CssSelector selector in selectors)
						{
							if (IsSameCssSelector(selector))
								collection.Add(selector);
							else
							{
								CssSelector leafSelector = AspHelper.GetLeafSelector(selector);
								if (IsSameCssSelector(leafSelector))
									collection.Add(leafSelector);
							}
						}
					}
				}
			}

			return collection;
		}

		private bool HasRelatedInlineStyleDefinitions(SourceFile fileNode)
		{
			CssSelectorCollection selectors = GetRelatedInlineStyleDefinitions(fileNode);
			return (selectors != null && selectors.Count > 0);
		}

		/// <summary>
		/// Links only the id value of the element found for the name; the cast assumes the node
		/// passed is a source file.
		/// </summary>
		private void GetIDAttributeRange(FileSourceRangeCollection collection, LanguageElement fileNode)
		{
			HtmlElement element = AspHelper.FindByID(fileNode, _ClassName);
			if (element == null)
				return;

			HtmlAttribute attribute = element.Attributes["id"];
			if (attribute == null)
				return;

			FileSourceRange fileRange = new FileSourceRange((SourceFile)fileNode, attribute.ValueRange);
			collection.Add(fileRange);
		}		
		
		/// <summary>
		/// Skips the active file, which SetupLinksCurrentDocument already covered. Every other file
		/// runs through all three setups, and each adds only what it finds.
		/// </summary>
		private void ParseProjectFiles(bool initiatedFromCss, IMultiDocumentLinkedIdentifierContainter container)
		{
			for(int i = 0; i < _FilesInsideProject.Count; i++)
			{
				string filePath = _FilesInsideProject[i].ToString();
				if (filePath == string.Empty)
					continue;
				SourceFile fileNode = GetSourceFile(filePath);
				if (fileNode != null && SolriNex.Source.ActiveSourceFile != fileNode) 				
				{
					SetUpLinksWebforms(container, fileNode);
					SetUpLinksExternalStyleSheet(container, fileNode);		
					SetupLinksSkinFile(container, fileNode, filePath);
				}
			}
		}

		/// <summary>
		/// Files outside the project are treated as style sheets only.
		/// </summary>
		private void ParseNonProjectFiles(IMultiDocumentLinkedIdentifierContainter container)
		{
			for (int i = 0; i < _FilesOutsideProject.Count; i++)
			{
				string filePath = _FilesOutsideProject[i].ToString();
				if (filePath == string.Empty)
					continue;
				SourceFile fileNode = GetSourceFile(filePath);
				if (fileNode != null)
					SetUpLinksExternalStyleSheet(container, fileNode);
			}
		}

		#region Providers
		/// <summary>
		/// The scope is set first because the web form search reads it through IsSameCssSelector.
		/// Web forms and skins are then appended to the lists built during the availability check.
		/// The selection is set only after all links exist, and Invalidate redraws them in the
		/// active document.
		/// </summary>
		private void Apply(ApplyRefactoringEventArgs ea, bool allFiles)
		{
			SubMenuItem subMenuItem = ea.SelectedSubMenuItem;
			SetStyleScopeOption(subMenuItem);

			GetReferencedWebForms(ea.Element.FileNode);
			GetReferencedSkinFiles();

			// No links are built when the type stayed Universal.
			if (_SelectorType == CssSelectorType.Universal)
				return;

			bool initiatedFromCss = ea.ActiveLanguage == "CSS"; 
			IMultiDocumentLinkedIdentifierContainter container = SolriNex.LinkedIdentifiers.NewMultiDocumentContainer();			
			SetupLinksCurrentDocument(container, ea.Element.FileNode, initiatedFromCss);			
			ParseProjectFiles(initiatedFromCss, container);

			if (allFiles)
				ParseNonProjectFiles(container);

			ea.TextView.Selection.Set(_ActiveLIDRange);
			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			SolriNex.LinkedIdentifiers.Invalidate(document);
		}

		/// <summary>
		/// The item names must match the cases in SetStyleScopeOption.
		/// </summary>
		private void AddSubMenuItems(CheckAvailabilityEventArgs ea)
		{
			ea.AddSubMenuItem("Qualified", "Qualified", DescriptionQualified);
			ea.AddSubMenuItem("Universal", "Universal", DescriptionUniversal);
		}

		/// <summary>
		/// Resets to Qualified first, so a missing or unknown submenu item leaves the Qualified
		/// scope.
		/// </summary>
		private void SetStyleScopeOption(SubMenuItem subMenuItem)
		{
			StyleScopes = StyleScopes.Qualified;

			if (subMenuItem == null)
				return;

			switch (subMenuItem.Name)
			{
				case "Qualified":
					StyleScopes = StyleScopes.Qualified;
					break;
				case "Universal":
					StyleScopes = StyleScopes.Universal;
					break;
				default:
					return;
			}
		}

		#region ProjectFiles
		/// <summary>
		/// The custom captions are set only when every linked sheet is in the project; otherwise
		/// the provider's own texts remain.
		/// </summary>
		private void rpRenameStyleProjectFiles_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			if (!CaretHasCorrectFocus(ea.Element, ea.TextView.Selection, ea.ActiveLanguage))
				return;

			if (_FilesOutsideProject.Count == 0)
			{
				ea.MenuCaption = DevExpress.Refactor.Core.UI.RenameStyle.MenuCaption;
				ea.HintCaption = DevExpress.Refactor.Core.UI.RenameStyle.HintCaption;
				ea.HintText = DevExpress.Refactor.Core.UI.RenameStyle.HintText;
			}

			AddSubMenuItems(ea);
			ea.Availability = RefactoringAvailability.SubMenu;
		}
		
		private void rpRenameStyleProjectFiles_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			Apply(ea, false);
		}

		/// <summary>
		/// Offered only in HTML, HTML/XML and CSS documents.
		/// </summary>
		private void rpRenameStyleProjectFiles_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			ea.Handled = (ea.LanguageID == "HTML"
				|| ea.LanguageID == "HTML/XML"
				|| ea.LanguageID == "CSS");
		}
		#endregion

		#region AllFiles
		/// <summary>
		/// Offered only when the focus check also found at least one linked sheet outside the
		/// project.
		/// </summary>
		private void rpRenameStyleAllFiles_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			if (!CaretHasCorrectFocus(ea.Element, ea.TextView.Selection, ea.ActiveLanguage) || _FilesOutsideProject.Count <= 0)
				return;

			AddSubMenuItems(ea);
			ea.Availability = RefactoringAvailability.SubMenu;
		}

		private void rpRenameStyleAllFiles_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			Apply(ea, true);
		}

		private void rpRenameStyleAllFiles_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			ea.Handled = (ea.LanguageID == "HTML"
				|| ea.LanguageID == "HTML/XML"
				|| ea.LanguageID == "CSS");
		}
		#endregion		

		#endregion		
	}
}
