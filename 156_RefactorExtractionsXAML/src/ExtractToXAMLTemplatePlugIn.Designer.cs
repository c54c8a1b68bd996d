using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Core;
using System;
using System.Globalization;
using UI = DevExpress.Refactor.Core.UI;
namespace Refactor_ExtractionsXAML {
    public partial class ExtractToXAMLTemplatePlugIn {
        private const string STR_ControlTemlate = "ControlTemplate";
        private const string STR_Template = ".Template";
        private const string STR_TemplateName = "{0}Template";

        public override void InitializePlugIn() {
            base.InitializePlugIn();
            LoadUserInterface();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        private void LoadUserInterface() {
            rpExtractToXAMLTemplate.DisplayName = UI.ExtractToXamlTemplate.Name;
            rpExtractToXAMLTemplate.ActionHintText = UI.ExtractToXamlTemplate.Name;
            rpExtractToXAMLTemplate.Description = UI.ExtractToXamlTemplate.Description;
        }

        private bool IsControlTemplate(HtmlElement element) {
            if (element == null)
                return false;
            return element.Name == STR_ControlTemlate;
        }

        private bool IsDotTemplate(HtmlElement element) {
            if (element == null)
                return false;
            return element.Name.EndsWith(STR_Template);
        }

        private HtmlElement GetDotTemplateTag(HtmlElement element) {
            if (element == null)
                return null;
            if (IsDotTemplate(element))
                return element;
            if (!IsControlTemplate(element))
                return null;
            return element.Parent as HtmlElement;
        }

        private SourceRange GetDotTemplateRemoveRange(HtmlElement dotTemplate) {
            if (dotTemplate == null)
                return SourceRange.Empty;
            SourcePoint Start = dotTemplate.Range.Start;
            SourcePoint End;
            LanguageElement nextElement = dotTemplate.NextSibling;
            if (nextElement != null)
                End = nextElement.Range.Start;
            else
                End = dotTemplate.Range.End;
            return new SourceRange(Start, End);
        }

        private HtmlElement GetControlTemplateTag(HtmlElement element) {
            if (element == null)
                return null;
            if (IsControlTemplate(element))
                return element;
            if (!IsDotTemplate(element))
                return null;
            return element.FindChildByName(STR_ControlTemlate) as HtmlElement;
        }

        private HtmlElement GetActiveTag(LanguageElement element) {
            HtmlElement htmlTag = element as HtmlElement;
            if (htmlTag == null)
                htmlTag = element.Parent as HtmlElement;
            return htmlTag;
        }

        private bool GetAvailability(LanguageElement element, TextViewSelection selection) {
            if (element == null)
                return false;
            HtmlElement target = GetActiveTag(element);
            if (target == null)
                return false;
            if (!IsValidTarget(target))
                return false;
            if (selection.Exists)
                if (!IsValidSelection(target, selection))
                    return false;
            return true;
        }

        private bool IsValidSelection(HtmlElement target, TextViewSelection selection) {
            if (target == null || selection == null)
                return false;
            if (selection.Range.StartPrecedesEnd)
                return (target.Range == selection.Range);
            else
                return (target.Range.Start == selection.Range.End) && (target.Range.End == selection.Range.Start);
        }

        private HtmlElement GetParentResourceDictionary(HtmlElement target) {
            if (target == null)
                return null;
            LanguageElement currentElement = target;
            while (currentElement != null && !(currentElement is SourceFile)) {
                if (currentElement.Name == "ResourceDictionary")
                    return currentElement as HtmlElement;
                currentElement = currentElement.Parent;
            }
            return null;
        }

        private bool IsValidTarget(HtmlElement target) {
            if (target == null)
                return false;
            if ((!IsDotTemplate(target)) && (!IsControlTemplate(target)))
                return false;
            if (GetParentResourceDictionary(target) != null)
                return false;
            return true;
        }

        private void Apply(HtmlElement dotTemplate, HtmlElement controlTemplate) {
            if ((dotTemplate == null) || (controlTemplate == null) || (dotTemplate.FileNode == null))
                return;
            string file = dotTemplate.FileNode.Name;
            if (String.IsNullOrEmpty(file))
                return;
            HtmlElement element = dotTemplate.Parent as HtmlElement;
            if (element == null)
                return;
            string templateName = GetTemplateName(element);
            FileChangeCollection changes = new FileChangeCollection();
            AddTemplateAttributeToControl(element, dotTemplate, templateName, file, changes);
            MoveTemplateToResourceSection(controlTemplate, templateName, file, changes);
            SourceRange refRange = element.Range;
            refRange.BindToCode(SolriNex.Documents.ActiveTextDocument);
            XamlHelper.ApplyChanges(changes, rpExtractToXAMLTemplate.DisplayName);
            ILinkedIdentifier[] idens = SolriNex.LinkedIdentifiers.Find(SolriNex.Documents.ActiveTextDocument, refRange);
            if (idens == null || idens.Length == 0)
                return;
            SourceRange idenRange = idens[0].Range;
            SolriNex.Documents.ActiveTextView.Selection.Set(idenRange.End, idenRange.Start);
        }

        private void MoveTemplateToResourceSection(HtmlElement controlTemplate, string templateName, string file, FileChangeCollection changes) {
            if (controlTemplate == null || changes == null || String.IsNullOrEmpty(templateName) || String.IsNullOrEmpty(file))
                return;
            HtmlElement element = controlTemplate;
            element.AddAttribute("x:Key", templateName);

            HtmlElement resourceDictionary = XamlHelper.GetResourceDictionary(file);
            SourcePoint insertionPoint = SourcePoint.Empty;
            if (resourceDictionary == null)
                element = GenerateResourceDictionary(file, element, out insertionPoint);
            else
                insertionPoint = resourceDictionary.InnerRange.End;
            if ((element == null) || insertionPoint.IsEmpty)
                return;
            string code = SolriNex.Language.GenerateElement(element);
            code = SolriNex.StrUtil.RemoveLastLineTerminator(code);
            changes.Add(new FileChange(file, new SourceRange(insertionPoint), code));
        }

        private HtmlElement GenerateResourceDictionary(string file, HtmlElement node, out SourcePoint insertionPoint) {
            insertionPoint = SourcePoint.Empty;
            if (String.IsNullOrEmpty(file) || node == null)
                return null;
            HtmlElement resourceDictionary = new HtmlElement();
            resourceDictionary.Name = "ResourceDictionary";
            resourceDictionary.HasCloseTag = true;
            resourceDictionary.AddNode(node);

            HtmlElement resourcesElement = XamlHelper.GetClassResourcesElement(file);
            if (resourcesElement != null) {
                insertionPoint = resourcesElement.InnerRange.End;
                return resourceDictionary;
            }
            return GenerateClassResources(file, resourceDictionary, out insertionPoint);
        }

        private HtmlElement GenerateClassResources(string file, HtmlElement node, out SourcePoint insertionPoint) {
            insertionPoint = SourcePoint.Empty;
            if (String.IsNullOrEmpty(file) || node == null)
                return null;

            HtmlElement classElement = XamlHelper.GetClassElement(file);
            if (classElement == null)
                return null;

            HtmlElement resourceNode = new HtmlElement();
            resourceNode.Name = String.Format(CultureInfo.InvariantCulture, "{0}.Resources", new object[] { classElement.Name });
            resourceNode.HasCloseTag = true;
            resourceNode.AddNode(node);
            insertionPoint = classElement.InnerRange.Start;
            return resourceNode;
        }

        private void AddTemplateAttributeToControl(HtmlElement control, HtmlElement dotTemplate, string templateName, string file, FileChangeCollection changes) {
            if (control == null || dotTemplate == null || changes == null || String.IsNullOrEmpty(templateName) || String.IsNullOrEmpty(file))
                return;
            if (control.NodeCount <= 1) {
                ReplaceControlTag(control, templateName, file, changes);
                return;
            }

            SourceRange dotTemplateRemoveRange = GetDotTemplateRemoveRange(dotTemplate);
            changes.Add(new FileChange(file, dotTemplateRemoveRange, String.Empty));

            HtmlAttribute newAttribute = new HtmlAttribute();
            newAttribute.Name = " Template";
            newAttribute.Value = String.Format(CultureInfo.InvariantCulture, "\"{{StaticResource {0}}}\"", new object[] { templateName });
            string code = SolriNex.Language.GenerateElement(newAttribute);
            changes.Add(new FileChange(file, new SourceRange(control.NameRange.End), code));
        }

        private void ReplaceControlTag(HtmlElement control, string templateName, string file, FileChangeCollection changes) {
            if (control == null || changes == null || String.IsNullOrEmpty(templateName) || String.IsNullOrEmpty(file))
                return;
            control.AddAttribute("Template", String.Format(CultureInfo.InvariantCulture, "{{StaticResource {0}}}", new object[] { templateName }));
            control.IsEmptyTag = true;
            string code = SolriNex.Language.GenerateElement(control);
            code = SolriNex.StrUtil.RemoveLastLineTerminator(code);
            changes.Add(new FileChange(file, control.Range, code));
        }

        private string GetTemplateName(HtmlElement control) {
            if (control == null)
                return String.Empty;
            string templateName = String.Format(CultureInfo.InvariantCulture, STR_TemplateName, new object[] { control.Name });
            return TextCommands.MultiLink(XamlHelper.GetUniqueXKey(templateName, control.FileNode));
        }
        private void rpExtractToXAMLTemplate_LanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled = ea.LanguageID == "XAML";
        }

        private void rpExtractToXAMLTemplate_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            ea.Available = GetAvailability(ea.Element, ea.Selection);
        }

        private void rpExtractToXAMLTemplate_Apply(object sender, ApplyContentEventArgs ea) {
            HtmlElement target = GetActiveTag(ea.Element);
            if (target == null)
                return;
            Apply(GetDotTemplateTag(target), GetControlTemplateTag(target));
        }
    }
}
