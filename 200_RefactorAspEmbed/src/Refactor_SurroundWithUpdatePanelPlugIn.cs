/*
 * Registers a refactoring that wraps the active HTML element, or a selected run of sibling
 * elements, in an ASP.NET Ajax UpdatePanel whose ContentTemplate holds copies of that markup.
 * CheckAvailability decides whether the action is offered and records the range to strike through.
 * The preview handlers show the generated markup in a preview window and subscribe to editor
 * foreground painting to draw that strike-through, and the hide handler unsubscribes. Apply runs
 * inside one compound undo action: it first adds missing Ajax entries to web.config, then inserts
 * a ScriptManager if the page has none, replaces the range with the panel, and finally formats the
 * result and selects its id.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.IO;

using DevExpress.SolriNex;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.ZenmeRix.TextBuffers;

using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.ASP;
using DevExpress.Refactor.Core.UI;
using XmlNode = System.Xml.XmlNode;
using XmlNodeType = System.Xml.XmlNodeType;
using Replacement = DevExpress.SolriNex.Core.Replacement;

namespace Refactor_AspEmbed
{
	/// <summary>
	/// TagPrefix, TagName and ConfigureEmbeddedControl are virtual, so a subclass can emit a
	/// different wrapping control through the same availability, preview and apply pipeline.
	/// </summary>
	public class Refactor_SurroundWithUpdatePanelPlugIn : StandardPlugIn
	{
		/// <summary>
		/// Either assembly name counts as Ajax support; both are substring-matched against page
		/// Register directives and looked up in web.config.
		/// </summary>
		private const string STR_MSAjaxAssemblyShortName = "Microsoft.Web.Extensions";
		private const string STR_AjaxAssemblyShortName = "System.Web.Extensions";
		private const string STR_UpdatePanel = "UpdatePanel";
        /// <summary>
        /// The ScriptManager id is fixed, unlike the panel id, which is made unique for each file.
        /// </summary>
        private const string STR_AspScriptManager = "asp:ScriptManager";
		private const string STR_ScriptManagerId = "ScriptManager1";
		private const string STR_TagPrefix = "asp";
        /// <summary>
        /// True while EventNexus_EditorPaintForeground is subscribed, so repeated previews don't
        /// subscribe twice and HidePreview only unsubscribes a handler that was added.
        /// </summary>
        private bool _HandlingEditorForegroundPaint;
		private CodeProvider embedUpdatePanelRefactoringProvider;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Set by CreatePreviewObjects; HidePreview hides it and sets it back to null.
		/// </summary>
		private CodePreviewWindow _PreviewWindow;
		/// <summary>
		/// Combined as "prefix:name", so the defaults give "asp:UpdatePanel"; an empty prefix gives
		/// a bare tag name and no runat attribute.
		/// </summary>
		protected virtual string TagPrefix 
		{
			get { return STR_TagPrefix; }
		}
		protected virtual string TagName
		{
			get { return STR_UpdatePanel; }
		}

		/// <summary>
		/// Written by CheckAvailability and read by the paint handler and InvalidatePreviews, so
		/// the preview strikes through whatever range the last availability check chose.
		/// </summary>
		private SourceRange _StrikeThroughRange = SourceRange.Empty; 
		/// <summary>
		/// Placeholder hint texts; the constructor replaces them through LoadUserInterfaceText.
		/// </summary>
		private string DescriptionSelection = 
			"$Surrounds the selection with an ASP.NET Ajax UpdatePanel";
		private string DescriptionActiveElement = 
			"$Surrounds the active element with an ASP.NET Ajax UpdatePanel";

		#region Init
		public Refactor_SurroundWithUpdatePanelPlugIn()
		{
			// This must run first, because LoadUserInterfaceText writes to the provider that
			// InitializeComponent creates.
			InitializeComponent();
			LoadUserInterfaceText();
		}

		public void LoadUserInterfaceText()
		{
			// Overwrites the designer-set provider texts with the resource texts.
			embedUpdatePanelRefactoringProvider.Description = SurroundWithUpdatePanel.Description;
			embedUpdatePanelRefactoringProvider.DisplayName = SurroundWithUpdatePanel.Name;
			embedUpdatePanelRefactoringProvider.ActionHintText = SurroundWithUpdatePanel.Name;

			DescriptionSelection = SurroundWithUpdatePanel.DescriptionSelection;
			DescriptionActiveElement = SurroundWithUpdatePanel.DescriptionActiveElement;
		}

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.embedUpdatePanelRefactoringProvider = new CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.embedUpdatePanelRefactoringProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// embedUpdatePanelRefactoringProvider
			// 
			this.embedUpdatePanelRefactoringProvider.ActionHintText = "$Surround with UpdatePanel";
			this.embedUpdatePanelRefactoringProvider.AutoActivate = true;
			this.embedUpdatePanelRefactoringProvider.AutoUndo = false;
			this.embedUpdatePanelRefactoringProvider.Description = "$Surrounds the selected element(s) with a ASP.NET Ajax UpdatePanel.";
			this.embedUpdatePanelRefactoringProvider.ProviderName = "Surround with UpdatePanel";
			this.embedUpdatePanelRefactoringProvider.Register = true;
			this.embedUpdatePanelRefactoringProvider.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.embedDivRefactoringProvider_CheckAvailability);
			this.embedUpdatePanelRefactoringProvider.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.embedUpdatePanelRefactoringProvider_PreparePreview);
			this.embedUpdatePanelRefactoringProvider.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.embedUpdatePanelRefactoringProvider_HidePreview);
			this.embedUpdatePanelRefactoringProvider.LanguageSupported += new LanguageSupportedEventHandler(this.embedDivRefactoringProvider_LanguageSupported);
			this.embedUpdatePanelRefactoringProvider.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.embedDivRefactoringProvider_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.embedUpdatePanelRefactoringProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
		#endregion

		#region ASP.NET Ajax Support Checking
		/// <summary>
		/// Checks whether MS/New Ajax assembly has been defined in a page.
		/// </summary>
		/// <param name="fileNode">SourceFile node.</param>
		/// <returns>True (if defined). Otherwise - false.</returns>
		private bool IsAjaxSupportDefinedInPage(SourceFile fileNode)
		{
			if (fileNode == null) return false;
			string assemblyReference = string.Empty;
			// Walks the RegisterDirective elements of the file; only a directive that names an
			// Ajax assembly and also uses the "asp" prefix counts.
			foreach (RegisterDirective root in new ElementEnumerable(fileNode, 
				typeof(RegisterDirective), true))
			{
				if (root != null && !SolriNex.StrUtil.IsNullOrEmpty(root.Assembly))
				{
					assemblyReference = root.Assembly;
					// Example: Assembly "System.Web.Extensions, ..." with TagPrefix "asp" matches,
					// but the same assembly with prefix "Asp" does not, because the prefix
					// comparison is case-sensitive.
					if ((assemblyReference.IndexOf(STR_MSAjaxAssemblyShortName) != -1 
						|| assemblyReference.IndexOf(STR_AjaxAssemblyShortName) != -1)
						&& (!string.IsNullOrEmpty(root.TagPrefix) 
						&& (string.Compare(root.TagPrefix, STR_TagPrefix, false) == 0)))
					{
						return true;
					}
				}
			}
			
			return false;
		}

		/// <summary>
		/// Gets a value indicating whether MS/New Ajax assembly has been defined in web.config.
		/// </summary>
		/// <returns>True (if defined). Otherwise - false.</returns>
		private bool IsAjaxSupportDefinedInWebConfig()
		{
			// The older assembly name is tried first, so when both are registered only the first
			// entry found has its tagPrefix checked.
			XmlNode configNode = WebConfigHelper.GetAssemblyDefinition(STR_MSAjaxAssemblyShortName);
			if (configNode == null)	// try another ajax references
				configNode = WebConfigHelper.GetAssemblyDefinition(STR_AjaxAssemblyShortName);

			if (configNode == null)
				return false;

			System.Xml.XmlAttribute tagPerfixAttribute = 
				configNode.Attributes["tagPrefix"];
			// A missing or empty tagPrefix is treated the same as a prefix other than exactly
			// "asp".
			if (tagPerfixAttribute == null || string.IsNullOrEmpty(tagPerfixAttribute.Value))
				return false;
			return string.Compare(tagPerfixAttribute.Value, STR_TagPrefix, false) == 0;
		}

		/// <summary>
		/// Gets a value indicating whether ASP.NET Ajax extension is enabled.
		/// </summary>
		private bool HasAspNetAjaxAssemblyReference(SourceFile fileNode)
		{
			// The page is checked first; web.config is read only when no matching page directive
			// exists.
			return IsAjaxSupportDefinedInPage(fileNode) || 
				IsAjaxSupportDefinedInWebConfig();
		}
		#endregion

		#region Creating nodes



		/// <summary>
		/// Starting at the first selected node, clones it and each following sibling into the
		/// parent while the node lies in the selection, and stops at the first outside node that
		/// belongs to a file. Clones are added so the original tree is left untouched.
		/// selectedNodes must not be empty.
		/// </summary>
		private void AddChildren(HtmlElement parentControl, LanguageElement[] selectedNodes)
		{
			for(LanguageElement node = selectedNodes[0]; node != null; 
				node = node.NextSibling)
			{
				if (!AspHelper.NodeIsContainedBy(node, selectedNodes) 
					&& (node.FileNode != null))
					break;
				parentControl.AddNode((LanguageElement)node.Clone());
			}
		}

		/// <summary>
		/// An empty ID leaves out the id attribute. Example: prefix "asp" and ID "UpdatePanel1"
		/// give an "asp:UpdatePanel" element with id="UpdatePanel1" and runat="server".
		/// </summary>
		private ServerControlElement CreateEmbeddedControl(string ID, 
			LanguageElement[] selectedNodes) 
		{
			ServerControlElement result = new ServerControlElement();
			result.Name = SolriNex.StrUtil.IsNullOrEmpty(TagPrefix) ? 
				TagName : TagPrefix + ":" + TagName;
			if (!SolriNex.StrUtil.IsNullOrEmpty(ID))
				result.AddAttribute("id", ID);
			if (!SolriNex.StrUtil.IsNullOrEmpty(TagPrefix))
				result.AddAttribute("runat", "server");
			return result;
		}


		private ServerControlElement CreateScriptManager() 
		{
			ServerControlElement result = new ServerControlElement();
			result.Name = STR_AspScriptManager;
			result.AddAttribute("id", STR_ScriptManagerId);
			result.AddAttribute("runat", "server");
			// Marked as an empty tag, so it renders without a separate closing tag.
			result.IsEmptyTag = true;
			return result;
		}

		protected virtual void ConfigureEmbeddedControl(LanguageElement[] selectedNodes, 
			HtmlElement serverControl, AspElementBuilder builder)
		{
			// The panel content goes inside a ContentTemplate child, not directly inside the panel
			// element.
			HtmlElement contentTemplateControl = builder.AddHtmlElement(serverControl, 
				"ContentTemplate", false, true);
			AddChildren(contentTemplateControl, selectedNodes);
		}

		/// <summary>
		/// Renders the ScriptManager on its own and strips the trailing line terminator, so
		/// GetScriptManagerCodeChanges can add its own line break and indentation in front.
		/// </summary>
		private string GetScriptManagerCode() 
		{
			AspElementBuilder asp = new AspElementBuilder();
			ServerControlElement serverControl = CreateScriptManager();
			asp.AddNode(null, serverControl);
			string code = asp.GenerateCode();
			code = SolriNex.StrUtil.RemoveLastLineTerminator(code);
			return code;
		}

		#endregion

		#region GetEmbeddedText()

		private string GetEmbeddedText(LanguageElement nodeToEmbed, string newName, 
			LanguageElement fileNode, int indent)
		{
			// A single node is wrapped in an array so that every overload ends in the same builder
			// path.
			LanguageElement[] nodesToEmbed = new LanguageElement[] { nodeToEmbed };
			return GetEmbeddedText(nodesToEmbed, newName, fileNode, indent);
		}

		private string GetEmbeddedText(LanguageElement[] nodesToEmbed, string newName, 
			LanguageElement fileNode, int indent)
		{
			return GetEmbeddedText(nodesToEmbed, newName, fileNode, false, indent);
		}

		/// <summary>
		/// A ScriptManager is added here only for the preview, and only when the page has none. For
		/// the real edit, it is inserted separately at the form by GetScriptManagerCodeChanges.
		/// </summary>
		private string GetEmbeddedText(LanguageElement[] nodesToEmbed, 
			string newName, LanguageElement fileNode, bool forPreview, int indent)
		{
			AspElementBuilder asp = new AspElementBuilder();
			if (!AspHelper.HasScriptManager(fileNode))
			{
				if (forPreview)
				{
					ServerControlElement scriptMan = CreateScriptManager();
					asp.AddNode(null, scriptMan);				
				}
			}

			ServerControlElement serverControl = CreateEmbeddedControl(newName, 
				nodesToEmbed);
			asp.AddNode(null, serverControl);
			ConfigureEmbeddedControl(nodesToEmbed, serverControl, asp);
			string code = asp.GenerateCode(
				SolriNex.Language.Active, indent);
			return SolriNex.StrUtil.RemoveLastLineTerminator(code); 
		}

		/// <summary>
		/// Renders the preview with indent 0. If the result runs past 10 lines, it renders again
		/// with a placeholder comment as the panel content and sets tooMuchText. Example: a 15-line
		/// selection is previewed as a panel around the comment, without the ScriptManager, because
		/// the placeholder uses the non-preview overload.
		/// </summary>
		private string GetPreviewText(LanguageElement[] nodesToEmbed, 
			string newName, bool selectionExists, out bool tooMuchText)
		{
			tooMuchText = false;
			string previewText = GetEmbeddedText(nodesToEmbed, newName, 
				nodesToEmbed[0].FileNode, true, 0);
			if (SolriNex.StrUtil.CountLines(previewText) > 10)
			{
				tooMuchText = true;
				AspElementBuilder asp = new AspElementBuilder();
				Comment comment = asp.AddHtmlComment(selectionExists ? 
					AspStrings.SelectionGoesHere : AspStrings.ActiveElementGoesHere);
				return GetEmbeddedText(comment, newName, 
					nodesToEmbed[0].FileNode, 0);
			}
			return previewText;

		}
		#endregion

		#region Checking validity of an UpdatePanel refactoring

		/// <summary>
		/// Only the element itself and its direct parent are compared, case-insensitively, against
		/// "asp:UpdatePanel"; no ancestor further up is examined.
		/// </summary>
		private bool IsSurroundedByUpdatePanel(LanguageElement firstElement)
		{
			if (firstElement == null) return false;
			string updatePanelName = TagPrefix + ":" + TagName;
			if (string.Compare(firstElement.Name, updatePanelName, true) == 0)
				return true;
			return (firstElement.Parent != null && 
				string.Compare(firstElement.Parent.Name, updatePanelName, true) == 0);
		}
		#endregion

		#region Code Changes

		/// <summary>
		/// Uses the selection's range when a selection exists and nodes are selected, and otherwise
		/// the active element's range. The start offset of that range becomes the indent. The
		/// outputs stay empty when the document, view or file is missing, which the caller treats
		/// as nothing to do.
		/// </summary>
		private void GetUpdatePanelCodeChanges(TextDocument document, LanguageElement active,
			LanguageElement[] selectedNodes, string newName, out SourceRange range, out string newExpansion)
		{
			range = SourceRange.Empty;
			newExpansion = string.Empty;

			if (document == null)
				return;
			
			TextView view = document.LastActiveView;
			SourceFile file = document.FileNode; 
			if (view == null || file == null)
				return;

			if (view.Selection.Exists && selectedNodes.Length > 0)
			{
				range = view.Selection.LogicalRange;
				newExpansion = GetEmbeddedText(selectedNodes, 
					newName, file, range.Start.Offset);
			}
			else
			{
				range = active.Range.LogicalRange;
				newExpansion = GetEmbeddedText(active, newName, 
					file, range.Start.Offset);
			}
			// Trimmed so the replacement text begins and ends with markup.
			newExpansion = newExpansion.Trim();
		}

		/// <summary>
		/// Prefers the start of the form's inner content. Without a form, uses the end of the
		/// control directive. Otherwise returns Empty.
		/// </summary>
		private SourcePoint GetScriptManagerInsPoint(SourceFile file) 
		{
			SourcePoint result = SourcePoint.Empty;
			if (file == null)
				return result;
			HtmlElement formElement = AspHelper.GetFormElement(file);
			if (formElement != null)
				return formElement.InnerRange.Start;
			ControlDirective directive = AspHelper.GetControlDirective(file);
			if (directive != null)
				return directive.Range.End;
			return result;
		}

		/// <summary>
		/// Leaves both outputs empty when the page already has a ScriptManager. Otherwise it
		/// prefixes the markup with CRLF and the leading whitespace of the line at the insertion
		/// point. Example: a form line indented by four spaces gives "\r\n    " followed by the
		/// ScriptManager tag.
		/// </summary>
		private void GetScriptManagerCodeChanges(TextDocument document, SourceFile file, 
			out SourcePoint point, out string newExpansion)
		{
			point = SourcePoint.Empty;
			newExpansion = string.Empty;

			if (file == null || AspHelper.HasScriptManager(file))
				return;

			point = GetScriptManagerInsPoint(file);
			newExpansion = !AspHelper.HasScriptManager(file) ? 
				GetScriptManagerCode() : string.Empty;
			newExpansion = SolriNex.StrUtil.RemoveLastLineTerminator(newExpansion);
			if (!SolriNex.StrUtil.IsNullOrEmpty(newExpansion))
			{
				string prefix = document.GetLine(point.Line);
				string indent = SolriNex.StrUtil.GetLeadingWhiteSpace(prefix);
				newExpansion = "\r\n" + indent + newExpansion;
			}
		}

		/// <summary>
		/// Reparses because ApplyChanges altered the text, then finds the panel by its generated
		/// id.
		/// </summary>
		private void FormatDocument(TextDocument document, bool hasForm, string name)
		{
			document.ParseIfTextChanged();
			SourceFile file = document.FileNode;
			if (file == null)
				return;

			HtmlElement newPanel = AspHelper.FindByID(file, name);
			if (newPanel == null)
				return;

			// When no ScriptManager was inserted, only the panel is formatted; otherwise the whole
			// form is formatted, so both edits are covered.
			if (!hasForm)
			{
				document.Format(newPanel.Range, true);
				return;
			}

			HtmlElement formElement = AspHelper.GetFormElement(file);
			if (formElement != null)
				document.Format(formElement.Range, true);
			else
				document.Format(newPanel.Range, true);
		}

		/// <summary>
		/// Leaves the new panel's id value selected in the view. This relies on the id attribute
		/// that CreateEmbeddedControl adds for a non-empty ID.
		/// </summary>
		private void SelectElement(TextDocument document, TextView view, string name)
		{
			document.ParseIfTextChanged();
			SourceFile file = document.FileNode;
			if (file == null)
				return;

			HtmlElement newPanel = AspHelper.FindByID(file, name);
			if (newPanel == null)
				return;

			SourceRange idAttrRange = newPanel.Attributes["id"].ValueRange;
			view.Selection.Set(idAttrRange);			
		}

		private void ChangeCurrentFile(ApplyRefactoringEventArgs ea, bool format)
		{
			SourceFile file = ea.TextDocument.FileNode;
			TextDocument document = ea.TextDocument;
			TextView currentView = ea.TextView;
			// The id is made unique within this file from TagName, and the same id is later used
			// to find the panel again after reparsing.
			string ID = AspHelper.GetUniqueID(file, TagName);

			string scriptManExpansion = string.Empty;
			SourcePoint scriptManPoint = SourcePoint.Empty;
			// Both edits are computed from the unmodified document before either is applied, so
			// their ranges refer to the same text.
			GetScriptManagerCodeChanges(document, file, out scriptManPoint, out scriptManExpansion);

			string newExpansion = string.Empty;
			SourceRange range = SourceRange.Empty;
			GetUpdatePanelCodeChanges(document, ea.Element, ea.SelectedNodes, ID, 
				out range, out newExpansion);
			
			if (newExpansion == string.Empty || range.IsEmpty) return;

			Replacement.FileChangeCollection fileChanges = new Replacement.FileChangeCollection();
			// Without a ScriptManager insertion there is one change. With one, a zero-length range
			// at the insertion point and the panel replacement go into the same collection and are
			// applied together.
			if (scriptManPoint.IsEmpty || scriptManExpansion == string.Empty)
				fileChanges.Add(new Replacement.FileChange(file.FilePath, range, 
					scriptManExpansion + newExpansion));
			else
			{
				fileChanges.Add(new Replacement.FileChange(file.FilePath, new 
					SourceRange(scriptManPoint, scriptManPoint), scriptManExpansion));
				fileChanges.Add(new Replacement.FileChange(file.FilePath, range, newExpansion));
			}

			SolriNex.File.ApplyChanges(fileChanges, false);	//-- Apply the Change

			// The format step can be switched off: Apply passes false when web.config was changed.
			if (format) FormatDocument(document, !scriptManPoint.IsEmpty, ID);
			SelectElement(document, currentView, ID);
		}
		#endregion

		#region Web.config actions

		/// <summary>
		/// A node with no children is treated like a missing one, so a configuration or system.web
		/// element without children is never edited.
		/// </summary>
		private static bool NodeIsNullOrEmpty(XmlNode node)
		{
			return (node == null) || (node.ChildNodes.Count == 0);
		}

		/// <summary>
		/// Searches only direct children, by exact case-sensitive name, and returns the first
		/// match.
		/// </summary>
		private static XmlNode FindChildByName(XmlNode root, string name)
		{
			if (NodeIsNullOrEmpty(root))
				return null;
			for (int i = 0; i < root.ChildNodes.Count; i++)
				if (root.ChildNodes[i].Name == name)
					return root.ChildNodes[i];
			return null;
		}

		/// <summary>
		/// Does nothing when the page or web.config already registers Ajax with the "asp" prefix.
		/// Otherwise it creates pages and controls under configuration/system.web as needed and
		/// appends an add element carrying tagPrefix, namespace and assembly. It returns true only
		/// when the document was modified.
		/// </summary>
		private bool AddAssemblyReferenceIfNecessry(SourceFile file, XmlDocument doc)
		{
            if (HasAspNetAjaxAssemblyReference(file))
                return false;

			XmlNode root = FindChildByName(doc, "configuration");
			if (NodeIsNullOrEmpty(root))
				return false;

			XmlNode webNode = FindChildByName(root, "system.web");
			if (NodeIsNullOrEmpty(webNode))
				return false;

			XmlNode pagesNode = FindChildByName(webNode, "pages");
			if (pagesNode == null)
			{
				pagesNode = doc.CreateNode(XmlNodeType.Element, "pages", string.Empty);
				webNode.AppendChild(pagesNode);
			}
				
			XmlNode controlsNode = FindChildByName(pagesNode, "controls");
			if (controlsNode == null)
			{
				controlsNode = doc.CreateNode(XmlNodeType.Element, "controls", string.Empty);
				pagesNode.AppendChild(controlsNode);
			}

			XmlNode addNode = doc.CreateNode(XmlNodeType.Element, "add", string.Empty);
			controlsNode.AppendChild(addNode);
			
			System.Xml.XmlAttribute tagPrefixAttr = doc.CreateNode(XmlNodeType.Attribute, 
				"tagPrefix", string.Empty) as System.Xml.XmlAttribute;
			tagPrefixAttr.Value = STR_TagPrefix;
			addNode.Attributes.Append(tagPrefixAttr);
			
			tagPrefixAttr = doc.CreateNode(XmlNodeType.Attribute, 
				"namespace", string.Empty) as System.Xml.XmlAttribute;
			tagPrefixAttr.Value = "System.Web.UI";
			addNode.Attributes.Append(tagPrefixAttr);
			
			tagPrefixAttr = doc.CreateNode(XmlNodeType.Attribute, 
				"assembly", string.Empty) as System.Xml.XmlAttribute;
			tagPrefixAttr.Value = SolriNex.Source.GetAjaxAssemblyName();
			addNode.Attributes.Append(tagPrefixAttr);

			return true;
		}

		/// <summary>
		/// Does nothing when web.config already has an Ajax section. Otherwise it appends an
		/// httpHandlers add entry mapping GET and HEAD requests for ScriptResource.axd to the
		/// script resource handler from the Ajax assembly.
		/// </summary>
		private bool AddScriptResourceIfNecessery(XmlDocument doc)
		{
			if (WebConfigHelper.ConfigContainsAjaxSection())
				return false;

			XmlNode root = FindChildByName(doc, "configuration");
			if (NodeIsNullOrEmpty(root))
				return false;

			XmlNode webNode = FindChildByName(root, "system.web");
			if (NodeIsNullOrEmpty(webNode))
				return false;

			XmlNode httpHandlers = FindChildByName(webNode, "httpHandlers");
			if (httpHandlers == null)
			{
				httpHandlers = doc.CreateNode(XmlNodeType.Element, "httpHandlers", string.Empty);
				webNode.AppendChild(httpHandlers);
			}

			XmlNode addNode = doc.CreateNode(XmlNodeType.Element, "add", string.Empty);
			httpHandlers.AppendChild(addNode);
			
			System.Xml.XmlAttribute newAttr = doc.CreateNode(XmlNodeType.Attribute, 
				"verb", string.Empty) as System.Xml.XmlAttribute;
			newAttr.Value = "GET,HEAD";
			addNode.Attributes.Append(newAttr);

			newAttr = doc.CreateNode(XmlNodeType.Attribute, 
				"path", string.Empty) as System.Xml.XmlAttribute;
			newAttr.Value = "ScriptResource.axd";
			addNode.Attributes.Append(newAttr);

			newAttr = doc.CreateNode(XmlNodeType.Attribute, 
				"type", string.Empty) as System.Xml.XmlAttribute;
			newAttr.Value = "System.Web.Handlers.ScriptResourceHandler, " + 
				SolriNex.Source.GetAjaxAssemblyName();
			addNode.Attributes.Append(newAttr);

			newAttr = doc.CreateNode(XmlNodeType.Attribute, 
				"validate", string.Empty) as System.Xml.XmlAttribute;
			newAttr.Value = "false";
			addNode.Attributes.Append(newAttr);
			
			return true;
		}

		private bool ChangeConfig(LanguageElement active)
		{
			if (active == null)
				return false;
			SourceFile file = active.FileNode;
			if (file == null)
				return false;
			string path = WebConfigHelper.GetConfigPath(false);
			XmlDocument doc = WebConfigHelper.GetConfigDocument(false);
			// Both helpers run before their results are combined, so each edit is made regardless
			// of the other's result; the next line amounts to a logical OR.
			bool assemblyReferenceAdded = AddAssemblyReferenceIfNecessry(file, doc);
			bool scriptResourceAdded = AddScriptResourceIfNecessery(doc);
			bool result = assemblyReferenceAdded ? true : scriptResourceAdded;
			if (result)
			{
				// The modified document is written back through the editor's text buffer, so the
				// change joins the compound undo action. If the buffer can't be opened, the method
				// returns false.
				ITextBuffer buffer = SolriNex.TextBuffers.Open(path);
				if (buffer == null)
					return false;
				StringBuilder sb = new StringBuilder();
				StringWriter tw = new StringWriter(sb);
				XmlTextWriter writer = new XmlTextWriter(tw);
				try
				{
					// The whole document is serialized with indentation, so the entire web.config
					// text is replaced, not just the new nodes.
					writer.Formatting = System.Xml.Formatting.Indented;
					doc.WriteTo(writer);
					string text = sb.ToString();
					buffer.SetText(1, 1, buffer.LineCount, buffer.GetLineLength(buffer.LineCount) + 1, text);
				}
				finally
				{
					tw.Close();
					writer.Close();
				}
			}
			return result;
		}
		#endregion

		#region Refactoring methods
		private void embedDivRefactoringProvider_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			// Groups the web.config and page edits into one undoable action, and the finally block
			// closes it even if an edit throws.
			ICompoundAction action = SolriNex.TextBuffers.NewMultiFileCompoundAction(
				embedUpdatePanelRefactoringProvider.DisplayName, true);
			try
			{
				bool configChanged = ChangeConfig(ea.Element);
				// When web.config changed, the page is not reformatted.
				ChangeCurrentFile(ea, !configChanged);
			}
			finally
			{
				action.Close();
			}
		}

		/// <summary>
		/// Offers the action only when Ajax is installed, the active element is an HtmlElement
		/// outside any asp-prefixed server control, and it lies in the body, a user control or a
		/// content placeholder. A selection must consist of HTML sibling elements. When the first
		/// selected element contains the last, only that element is struck through; otherwise the
		/// range runs from the first element to the final sibling after it. Either case is rejected
		/// if the element is already in an UpdatePanel.
		/// </summary>
		private void embedDivRefactoringProvider_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			if (ea.Element == null) return;
			if (!SolriNex.Source.IsAjaxInstalled)
				return;
			bool sucess = false;
			HtmlElement html = ea.Element as HtmlElement;
			if (html != null)
			{
				ServerControlElement parentControl = html.GetParent(LanguageElementType.ServerControlElement) as ServerControlElement;
				// The prefix comparison here ignores case.
				if (parentControl != null && string.Compare(parentControl.TagPrefix, STR_TagPrefix, true) == 0)
					return; // Can't surround if already within an asp server control.
				HtmlElement body = AspHelper.GetBodyElement(ea.TextDocument.FileNode);
				if (html.IsParentedBy(body) || AspHelper.IsInUserControl(html) || AspHelper.IsInContentPlaceHolder(html))
				{
					if (ea.TextView.Selection.Exists && ea.SelectedNodes.Length > 0)
					{
						LanguageElement first = ea.SelectedNodes[0];
						LanguageElement last = ea.SelectedNodes[ea.SelectedNodes.Length - 1];
						if (AspHelper.IsSelectionOfHtmlElementSiblings(
							first, last, ea.TextView.Selection, ea.SelectedNodes))
						{
							if (first.Range.Contains(last.Range))
							{
								if (IsSurroundedByUpdatePanel(first)) return;
								_StrikeThroughRange = first.Range;
							}
							else
							{
								// Walks to the last sibling after first, not to the last selected
								// node, so the struck range ends at that sibling.
								LanguageElement toLastNode = first.NextSibling;
								while (toLastNode.NextSibling != null)
									toLastNode = toLastNode.NextSibling;
								if (toLastNode != null)
									_StrikeThroughRange = new SourceRange(
										first.Range.Start, toLastNode.Range.End);
							}
							sucess = true;
						}
					}
					else
					{
						if (IsSurroundedByUpdatePanel(html)) return;
						_StrikeThroughRange = html.Range;
						sucess = true;
					}
				}
			}
			if (sucess)
			{
				ea.HintText = ea.TextView.Selection.Exists ?
					DescriptionSelection : DescriptionActiveElement;
				ea.Availability = RefactoringAvailability.Full;
			}
		}

		private void embedDivRefactoringProvider_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			// The action is enabled only for ASP languages.
			ea.Handled = AspHelper.IsAspLanguage(ea.LanguageID);
		}
		
		/// <summary>
		/// Places the preview at the selection start, or at the active element's start. When the
		/// preview was shortened to the placeholder, the method returns before subscribing the
		/// paint handler and invalidating, so no strike-through is drawn.
		/// </summary>
		private void embedUpdatePanelRefactoringProvider_PreparePreview(object sender, 
			PrepareRefactoringPreviewEventArgs ea)
		{
			string ID = AspHelper.GetUniqueID(ea.Element.FileNode, TagName);
			string previewText;
			bool tooMuchText;
			if (ea.TextView.Selection.Exists)
			{
				previewText = GetPreviewText(ea.SelectedNodes, ID, true, out tooMuchText);
				CreatePreviewObjects(previewText, ea.TextView.Selection.LogicalRange.Start);
			}
			else
			{
				previewText = GetPreviewText(new LanguageElement[] { ea.Element }, ID, 
					false, out tooMuchText);
				CreatePreviewObjects(previewText, ea.Element.Range.LogicalRange.Start);
			}

			if (tooMuchText) return;

			if (!_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new DevExpress.SolriNex.Core.EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}

			InvalidatePreviews(ea);
		}

        /// <summary>
        /// Undoes PreparePreview: hides and drops the window, unsubscribes painting if subscribed,
        /// and repaints the area so the strike-through disappears.
        /// </summary>
        private void embedUpdatePanelRefactoringProvider_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
        {
            if (_PreviewWindow != null)
            {
                _PreviewWindow.HidePreview();
                _PreviewWindow = null;
            }

            if (_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -= new DevExpress.SolriNex.Core.EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }

            InvalidatePreviews(ea);
        }

		/// <summary>
		/// A window is created only for non-empty code and a non-empty point; otherwise
		/// _PreviewWindow keeps its earlier value.
		/// </summary>
		private void CreatePreviewObjects(string code, SourcePoint topPoint)
		{
			if (!SolriNex.StrUtil.IsNullOrEmpty(code) && topPoint != SourcePoint.Empty)
			{
				_PreviewWindow = new CodePreviewWindow();
				_PreviewWindow.AddCode(code);
				_PreviewWindow.InsertionPoint = topPoint;
				_PreviewWindow.ShowPreview();
			}
		}

        /// <summary>
        /// Draws the strike-through over _StrikeThroughRange on every foreground paint, and creates
        /// and disposes a new StrikeThrough each time.
        /// </summary>
        void EventNexus_EditorPaintForeground(DevExpress.SolriNex.Core.EditorPaintEventArgs ea)
		{
			using (StrikeThrough st = new StrikeThrough())
			{
				st.TextView = ea.TextView;
				st.FillColor = RefactorColors.StrikeThrough;
				st.Range = _StrikeThroughRange;
				st.Paint(ea.Graphics);
			}
		}

		/// <summary>
		/// Inflates the range's rectangle on each side by two space widths horizontally and one
		/// line height vertically, then invalidates it. Example: SpaceWidth 7 and LineHeight 15
		/// widen it by 14 px on the left and right and by 15 px at the top and bottom.
		/// </summary>
		private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
		{
			Rectangle rectangle = ea.TextView.GetRectangleFromRange(_StrikeThroughRange);
			int hNewTextOffset = ea.TextView.SpaceWidth * 2;
			int vNewTextOffset = ea.TextView.LineHeight;
			rectangle.Inflate(hNewTextOffset, vNewTextOffset);
			ea.TextView.Invalidate(rectangle);
		}
		#endregion
	}
}
