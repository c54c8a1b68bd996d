using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using System.IO;
using DevExpress.SolriNex.UserControls;
using DevExpress.Refactor.Core;
using DevExpress.ZenmeRix.TextBuffers;
using System.Collections.Generic;

namespace Refactor_ExtractionsXAML
{
	public partial class ExtractToXAMLResourcePlugIn : StandardPlugIn
	{        
		/// <summary>
		/// Full type name compared with an attribute's root namespace name, with its resolved
		/// declaration and with that declaration's base types, so attribute classes derived from it
		/// also match.
		/// </summary>
		const String STR_TypeConverterAttributeNamespace      = "System.ComponentModel.TypeConverterAttribute";
        /// <summary>
        /// Prefix of the markup text placed in rewritten values; its length (16 characters,
        /// trailing space included) is used to find where the key starts inside "{StaticResource
        /// Key}" when selecting it after a replace.
        /// </summary>
        const String STR_StaticResource                       = "{StaticResource ";
        const Char CHR_Dot                                    = '.';
        const Char CHR_Colon                                  = ':';

        /// <summary>
        /// Extraction state shared by the availability check, the previews, the paint handler and
        /// apply; it is rebuilt only when a different attribute is checked.
        /// </summary>
        ExtractToResourceTarget _Target;
        /// <summary>
        /// The first flag is true while a paint handler is subscribed, which prevents double
        /// subscription; the second is set by InvalidateExtractPreviews so the paint handler knows
        /// whether to also mark the duplicate ranges.
        /// </summary>
        Boolean _HandlingEditorForegroundPaint,
                _ReplaceAllPreview;
        /// <summary>
        /// Floating window that shows the resulting text during a preview; null whenever no preview
        /// is open.
        /// </summary>
        CodePreviewWindow _SamplePreview;
        
        #region Initialization/Finalization
        public ExtractToXAMLResourcePlugIn()
        {
            // Creates the three refactoring providers and attaches their availability, preview,
            // apply and language handlers.
            InitializeComponent();
        }

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
			
			// Runs after base initialization and overwrites the Description and ActionHintText
			// values set in the designer.
			LoadUserInterfaceText();
		}

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
        #endregion

        #region LoadUserInterfaceText
        /// <summary>
        /// Assigns display names, descriptions and hints from the UI text classes; ApplyExtract
        /// later reads DisplayName to name its undo action.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpExtractToXamlResource.DisplayName = DevExpress.Refactor.Core.UI.ExtractToXamlResource.Name;
            rpExtractToXamlResource.Description = DevExpress.Refactor.Core.UI.ExtractToXamlResource.Description;
            rpExtractToXamlResource.ActionHintText = DevExpress.Refactor.Core.UI.ExtractToXamlResource.ActionHintText;
            rpExtractAllToXamlResource.DisplayName = DevExpress.Refactor.Core.UI.ExtractToXamlResourceReplaceAll.Name;
            rpExtractAllToXamlResource.Description = DevExpress.Refactor.Core.UI.ExtractToXamlResourceReplaceAll.Description;
            rpExtractAllToXamlResource.ActionHintText = DevExpress.Refactor.Core.UI.ExtractToXamlResource.ActionHintText;
            rpReplaceWithXamlResource.DisplayName = DevExpress.Refactor.Core.UI.ReplaceWithXamlResource.Name;
            rpReplaceWithXamlResource.Description = DevExpress.Refactor.Core.UI.ReplaceWithXamlResource.Description;
            rpReplaceWithXamlResource.ActionHintText = DevExpress.Refactor.Core.UI.ReplaceWithXamlResource.ActionHintText;
        }
        #endregion

        #region Check expandable attribute
        /// <summary>
        /// Accepts a selection only when it covers exactly the attribute value range, in either
        /// direction, so a selection dragged from the end of the value back to its start also
        /// qualifies.
        /// </summary>
        Boolean IsValidSelection(HtmlAttribute attribute, TextViewSelection selection)
        {
            if (attribute == null || selection == null || !selection.Exists)
                return false;

            SourceRange valueRange = attribute.ValueRange;
            if (selection.Range.Start == valueRange.Start && selection.Range.End == valueRange.End)
                return true;
            if (selection.Range.Start == valueRange.End && selection.Range.End == valueRange.Start)
                return true;
            return false;
        }

        /// <summary>
        /// Resolves the element under the caret, or its first HtmlAttribute child, to an attribute
        /// that all three refactorings can work on; returns null when any rule fails.
        /// </summary>
        HtmlAttribute GetValidHtmlAttribute(LanguageElement element, TextViewSelection selection)
        {
            if (element == null)
                return null;
            HtmlAttribute attribute = element as HtmlAttribute;
            if (attribute == null)
                attribute = element.FindChildByElementType(LanguageElementType.HtmlAttribute) as HtmlAttribute;
            // Name attributes, empty values and values containing braces are rejected, so markup
            // extensions such as an existing {StaticResource ...} are not offered again.
            if (attribute == null || attribute.Name == "Name" || String.IsNullOrEmpty(attribute.Value) || attribute.Value.Contains("{") || attribute.Value.Contains("}"))
                return null;

            HtmlElement tag = attribute.GetParent(LanguageElementType.HtmlElement) as HtmlElement;

            if (tag == null)
                return null;

            // Tags without a parent are rejected, and so are tags whose parent is the source file,
            // which leaves out attributes on the root tag.
            if ((tag.Parent == null) || (tag.Parent as ISourceFile != null))
                return null;
            
            // With no selection the caret position is enough; a selection that exists must cover
            // exactly the value.
            if (selection != null && selection.Exists && !IsValidSelection(attribute, selection))
                return null;

            return attribute;
        }        
        #endregion

        #region IsExtractAvailable
        /// <summary>
        /// Gets all base types of a type and matches each full name against the converter attribute
        /// name; a null base type array counts as no match.
        /// </summary>
        Boolean HasConverterInBaseTypes(ITypeElement type)
        {
            ITypeElement[] baseTypes = SolriNex.Source.GetAllBaseTypes(type);
            if (baseTypes == null)
                return false;
            for (Int32 i = 0; i < baseTypes.Length; i++)
                if (baseTypes[i].FullName == STR_TypeConverterAttributeNamespace)
                    return true;
            return false;
        }

        Boolean HasTypeConverterAttribute(ITypeElement type)
        {
            if (type == null)
                return false;
            
            // Each attribute is checked by root namespace name first, then through its resolved
            // declaration's full name and that declaration's base types.
            for (Int32 i = 0; i < type.Attributes.Count; i++)
            {
                if (type.Attributes[i].RootNamespaceFullName == STR_TypeConverterAttributeNamespace)
                    return true;
                
                IAttributeElement attr = type.Attributes[i];
                
                IElement declaration = SolriNex.Source.GetDeclaration(attr);
                if (declaration != null)
                {
                    if (declaration.FullName == STR_TypeConverterAttributeNamespace)
                        return true;

                    if (HasConverterInBaseTypes(declaration as ITypeElement))
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Checks, does the type has type converter that converts type to string
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        Boolean TypeConvertableToString(ITypeElement type)
        {
            String typeFullName = type.FullName;
            // Names with exactly two dot-separated parts under System pass without inspection:
            // "System.Double" splits into 2 parts, "System.Windows.Thickness" into 3 and goes to
            // the attribute check.
            if (typeFullName.Split(CHR_Dot).Length == 2 && type.FullName.StartsWith("System."))
                return true;
            return HasTypeConverterAttribute(type);
        }

        /// <summary>
        /// Builds the key as PrefixWord followed by the first word of the trimmed value; uniqueness
        /// is handled later by GetUniqueXKey.
        /// </summary>
        String GenerateResourceKey(HtmlAttribute attr)
        {
            String str = SolriNex.StrUtil.ExtractStartingWord(attr.Value.Trim());
            // Falls back to PrefixSymbol when the value yields no starting word.
            if (String.IsNullOrEmpty(str))
                str = DevExpress.Refactor.Core.UI.ExtractToXamlResource.PrefixSymbol;
            return DevExpress.Refactor.Core.UI.ExtractToXamlResource.PrefixWord + str;
        }

        /// <summary>
        /// Scans every file of the active solution, comparing names with ordinal, case-sensitive
        /// string equality; returns false when there is no active solution or the name is empty.
        /// </summary>
        Boolean FileContainsInSolution(String file)
        {
            if (String.IsNullOrEmpty(file))
                return false;
            SolutionElement solution = SolriNex.Source.ActiveSolution;
            if (solution == null)
                return false;
            foreach (ISourceFile fileElement in solution.AllFiles)
                if (fileElement.Name == file)
                    return true;
            return false;
        }

        /// <summary>
        /// Proposes a file next to the current XAML file; returns an empty string when the
        /// attribute or its file node is missing.
        /// </summary>
        String GenerateNewFileName(HtmlAttribute attr)
        {
            if (attr == null)
                return String.Empty;
            ISourceFile current = attr.FileNode;
            if (current == null)
                return String.Empty;

            String path = Path.GetDirectoryName(current.Name);
            String result = Path.Combine(path, "Words.xaml");
            Int32 index = 0;
            // A name is taken if it exists on disk or in the solution; with Words.xaml and
            // Words1.xaml taken, the loop runs twice and returns Words2.xaml.
            while (File.Exists(result) || FileContainsInSolution(result))
            {
                index++;
                result = Path.Combine(path, String.Format("Words{0}.xaml", index));
            }
            return result;
        }

        /// <summary>
        /// Decides whether extraction applies to the attribute and, as a side effect, fills _Target
        /// with the key and the duplicate ranges.
        /// </summary>
        Boolean GetExtractAvailability(HtmlAttribute attr)
        {
            if (attr == null)
                return false;

            // Repeated checks on the same attribute reuse the cache, so a preview and apply that
            // follow see the same key and ranges.
            if (_Target != null && _Target.Attribute == attr)
                return true;
            // The cache is replaced before the type checks, so a failed check still discards the
            // state of the previously checked attribute.
            _Target = new ExtractToResourceTarget();

            ITypeElement type = type = XamlHelper.GetTypeForAttribute(attr);

            // Only attributes whose target type can be produced from a string qualify.
            if (type == null || !TypeConvertableToString(type))
                return false;

            String key = GenerateResourceKey(attr);

            // The key is made unique against the current file here and again against the
            // dictionary file when the edits are built.
            key = XamlHelper.GetUniqueXKey(key, attr.FileNode);

            _Target.Key = key;
            _Target.Attribute = attr;

            // Collects every other attribute in the file with an identical value and the same
            // resolved type; these ranges are rewritten by replace-all and highlighted in its
            // preview.
            ElementEnumerable elements = new ElementEnumerable(attr.FileNode, LanguageElementType.HtmlAttribute, true);
            foreach (HtmlAttribute curAttr in elements)
            {
                if (curAttr.Value == attr.Value && curAttr != attr && type == XamlHelper.GetTypeForAttribute(curAttr))
                {
                    _Target.DoubleRanges.Add(curAttr.ValueRange);
                }
            }
            return true;
        }

        /// <summary>
        /// The first submenu item's name is the full path of a proposed new file; the following
        /// items use the full paths of existing dictionary files, shown by file name only. Apply
        /// reads that name as the target file.
        /// </summary>
        void FillSubMenu(CheckContentAvailabilityEventArgs ea, HtmlAttribute attr)
        {
            ea.AddSubMenuItem(GenerateNewFileName(attr), DevExpress.Refactor.Core.UI.ExtractToXamlResource.CreateNewFile, DevExpress.Refactor.Core.UI.ExtractToXamlResource.CreateNewFileDescription);
            SourceFile[] files = XamlHelper.GetDictionaryFiles(attr.FileNode);
            if (files != null && files.Length > 0)
            {
                foreach (SourceFile file in files)
                    ea.AddSubMenuItem(file.Name, Path.GetFileName(file.Name), DevExpress.Refactor.Core.UI.ExtractToXamlResource.UseExistsFile);
            }
        }
        #endregion

        #region Extract
        /// <summary>
        /// Applies the extraction edits and then selects the new key inside the rewritten value.
        /// </summary>
        void ApplyExtract(ExtractToResourceTarget target, String file, Boolean replaceAll)
        {
            if (target == null)
                return;

            // The undo action takes the display name of whichever provider was invoked.
            String actionName = rpExtractToXamlResource.DisplayName;
            if (replaceAll)
                actionName = rpExtractAllToXamlResource.DisplayName;

            // The compound action and the linked-identifier group are closed in the finally block,
            // even if building or applying the changes throws.
            ICompoundAction ca = SolriNex.TextBuffers.NewMultiFileCompoundAction(actionName, true);
            IMultiLidContainerGroup grp = SolriNex.LinkedIdentifiers.OpenMultiLidContainerGroup();
            try
            {
                SourcePoint sp = target.Attribute.Range.Start;
                // Binding the point to the document lets it follow text shifts caused by edits,
                // such as namespace declarations inserted earlier in the same file.
                sp.BindToCode(SolriNex.Documents.ActiveTextDocument);
                FileChangeCollection changes = GetExtractChanges(target, file, replaceAll);
                SolriNex.File.ApplyChanges(changes, true, true);
                // Reparsing is needed so GetNodeAt finds the rewritten attribute rather than the
                // stale tree.
                SolriNex.Source.ParseIfTextChanged();
                SourceFile current = SolriNex.Source.ActiveSourceFile;
                if (current != null)
                {
                    HtmlAttribute attrForSelection = current.GetNodeAt(sp) as HtmlAttribute;
                    if (attrForSelection != null)
                    {
                        // The range is anchored one character before the value's end and reaches
                        // back the length of the key; with the value ending at offset 40 and a
                        // 4-character key it runs from offset 39 back to 35.
                        SourceRange range = new SourceRange(attrForSelection.ValueRange.End.Line, attrForSelection.ValueRange.End.Offset - 1,
                                                            attrForSelection.ValueRange.End.Line, attrForSelection.ValueRange.End.Offset - target.Key.Length - 1);
                        SolriNex.Documents.ActiveTextDocument.SelectText(range);
                    }
                }
                // Once the selection is made the point no longer needs to follow edits.
                sp.RemoveAllBindings();
            }
            finally
            {
                if (grp != null)
                    grp.Close();
                if (ca != null)
                    ca.Close();
            }            
        }

        /// <summary>
        /// Returns the solution's SourceFile for a path, first creating the file when it does not
        /// exist on disk.
        /// </summary>
        SourceFile GetSourceFile(String file)
        {
            if (String.IsNullOrEmpty(file))
                return null;
            // A missing file is created only when there is an active project to add it to;
            // otherwise null is returned and nothing is created.
            if (!File.Exists(file))
            {
                ProjectElement project = SolriNex.Source.ActiveProject;
                if (project == null)
                    return null;
                // The returned stream is closed at once, because only an empty file is needed.
                File.Create(file).Close();
                // Undo units for creating the file and adding it to the project are pushed in that
                // order.
                CreatedFileUndoUnit undo = new CreatedFileUndoUnit(file, String.Empty);
                SolriNex.UndoStack.Add(undo);
                SolriNex.Solution.AddFileToProject(project.Name, file);
                SolriNex.UndoStack.Add(new AddedProjectFileUndoUnit(project.Name, file));
                // Project symbols are synced so the solution lookup below can find the new file.
                project.SyncProjectSymbolsAfterWait();
            }

            // Exact, case-sensitive name match; null if the file is not in the active solution.
            SolutionElement solution = SolriNex.Source.ActiveSolution;
            if (solution == null)
                return null;

            foreach (SourceFile sourceFile in solution.AllFiles)
                if (sourceFile.Name == file)
                    return sourceFile;
            return null;
        }

        /// <summary>
        /// Builds the resource element: named by the resolved type's name qualified with qualifier,
        /// carrying Uid and Key attributes qualified with sysQualifier, and holding the original
        /// attribute value as its text.
        /// </summary>
        HtmlElement CreateResourceElement(ExtractToResourceTarget target, String qualifier, String sysQualifier)
        {
            if (target == null || target.AttributeResolvedType == null)
                return null;

            HtmlElement tag = new HtmlElement();            
            tag.Name = XamlHelper.GetQualifiedName(target.AttributeResolvedType.Name, qualifier);
            tag.HasCloseTag = true;
            // Uid and Key both get LinkedKey.
            tag.AddAttribute(XamlHelper.GetQualifiedName("Uid", sysQualifier), target.LinkedKey);            
            tag.AddAttribute(XamlHelper.GetQualifiedName("Key", sysQualifier), target.LinkedKey);

            HtmlText text = new HtmlText();
            text.Text = target.Attribute.Value;

            tag.AddNode(text);
            return tag;
        }

        /// <summary>
        /// Builds the clr-namespace mapping for a type: for Demo.Controls.Gauge in assembly Demo
        /// the qualifier is "Demo" and the result is "clr-namespace:Demo.Controls;assembly=Demo".
        /// </summary>
        String GetNameSpaceLink(ITypeElement type, out String qualifier)
        {
            qualifier = String.Empty;
            if (type == null)
                return String.Empty;
            String typeName = type.FullName;
            String nameSpace = typeName.Remove(typeName.LastIndexOf(CHR_Dot));
            qualifier = typeName.Split(CHR_Dot)[0];
            // A full name starting with a dot has an empty first segment, so the whole name
            // becomes the qualifier.
            if (String.IsNullOrEmpty(qualifier))
                qualifier = typeName;
            return String.Format("clr-namespace:{0};assembly={1}", nameSpace, type.AssemblyModel.Assembly.Name);
        }

        /// <summary>
        /// Adds the edit that inserts the resource into the dictionary file, creating the file and
        /// a ResourceDictionary root when the file has no root element.
        /// </summary>
        void AddChangesInResourceFile(ExtractToResourceTarget target, String file, FileChangeCollection changes)
        {
            if (target == null || String.IsNullOrEmpty(file) || changes == null)
                return;

            SourceFile sourceFile = GetSourceFile(file);
            if (sourceFile == null)
                return;

            // target.Key is updated in place, so later reads of the key, including the selection
            // length in ApplyExtract, see the adjusted value.
            target.Key = XamlHelper.GetUniqueXKey(target.Key, sourceFile);
            SourcePoint point = SourcePoint.Empty;

            if (target.AttributeResolvedType == null)
                return;

            String nsQualifier;
            String nameSpace = GetNameSpaceLink(target.AttributeResolvedType, out nsQualifier);
            String typeNs = target.AttributeResolvedType.FullName.Remove(target.AttributeResolvedType.FullName.LastIndexOf(CHR_Dot));
            // If the type's CLR namespace is already in scope at the end of the file, no prefix is
            // needed and the qualifier is cleared.
            if (sourceFile.LastChild != null)
            {
                IEnumerable<String> nameSpaces = NamespaceHelper.GetNameSpacesBeforePoint(sourceFile, sourceFile.LastChild.Range.End);
                foreach (String ns in nameSpaces)
                {
                    if (ns == typeNs)
                    {
                        nsQualifier = String.Empty;
                        break;
                    }
                }
            }

            // An existing prefix mapped to the same clr-namespace link takes priority;
            // sysQualifier is the prefix bound to the XAML language namespace, or empty if none is
            // declared.
            String qFound = XamlHelper.GetXmlnsQualifier(sourceFile, nameSpace);
            String sysQualifier = XamlHelper.GetXmlnsQualifier(sourceFile, @"http://schemas.microsoft.com/winfx/2006/xaml");
            if (!String.IsNullOrEmpty(qFound))
                nsQualifier = qFound;
            // A file without a root element, such as a new empty one, gets a whole
            // ResourceDictionary containing the resource.
            HtmlElement elementForPaste = sourceFile.FirstChild as HtmlElement;
            if (elementForPaste == null)
            {
                // The new root declares xmlns:x, so Key and Uid are qualified with "x".
                sysQualifier = "x";
                elementForPaste = new HtmlElement();
                elementForPaste.Name = "ResourceDictionary";
                elementForPaste.HasCloseTag = true;
                elementForPaste.AddAttribute("xmlns", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
                elementForPaste.AddAttribute("xmlns:x", "http://schemas.microsoft.com/winfx/2006/xaml");
                // Types whose namespace is covered by either standard XAML namespace need no extra
                // prefix declaration.
                if (NamespaceHelper.XmlnsContains("http://schemas.microsoft.com/winfx/2006/xaml/presentation", typeNs) ||
                    NamespaceHelper.XmlnsContains("http://schemas.microsoft.com/winfx/2006/xaml", typeNs))
                    nsQualifier = String.Empty;
                if (!String.IsNullOrEmpty(nsQualifier))
                    elementForPaste.AddAttribute("xmlns:" + nsQualifier, nameSpace);
                // The whole generated dictionary is inserted at the very beginning of the file.
                point = new SourcePoint(1, 1);
                elementForPaste.AddNode(CreateResourceElement(target, nsQualifier, sysQualifier));
            }
            else
            {
                // With an existing root, missing namespace declarations go onto its start tag and
                // the resource alone is generated.
                AddNamespacesIfNeeded(file, changes, nsQualifier, nameSpace, qFound, ref sysQualifier, elementForPaste);
                // Inserting at the end of the root's inner range places the resource after the
                // existing entries and before the closing tag.
                point = elementForPaste.InnerRange.End;
                elementForPaste = CreateResourceElement(target, nsQualifier, sysQualifier);
            }
            // One insertion carries either the whole new dictionary or the single resource
            // element.
            changes.Add(new FileChange(file, new SourceRange(point), SolriNex.Language.GenerateElement(elementForPaste)));            
        }

        /// <summary>
        /// Inserts only the declarations the file lacks, right after the root tag name;
        /// sysQualifier is passed by reference so the caller qualifies Key and Uid with "x" when
        /// that prefix is added here.
        /// </summary>
        void AddNamespacesIfNeeded(String file, FileChangeCollection changes, String qualifier, String nameSpace, String qFound, ref String sysQualifier, HtmlElement elementForPaste)
        {
            // The type prefix is declared only when no existing prefix maps the namespace and a
            // qualifier is still needed.
            if (String.IsNullOrEmpty(qFound) && !String.IsNullOrEmpty(qualifier))
            {
                HtmlAttribute attrForPaste = new HtmlAttribute();
                attrForPaste.Name = "xmlns:" + qualifier;
                attrForPaste.Value = "\"" + nameSpace + "\"";
                changes.Add(new FileChange(file, new SourceRange(elementForPaste.NameRange.End), SolriNex.Language.GenerateElement(attrForPaste)));
            }
            // An empty sysQualifier means the XAML language namespace has no prefix yet, so "x" is
            // declared.
            if (String.IsNullOrEmpty(sysQualifier))
            {
                sysQualifier = "x";
                HtmlAttribute attrForPaste = new HtmlAttribute();
                attrForPaste.Name = "xmlns:" + sysQualifier;
                attrForPaste.Value = "\"http://schemas.microsoft.com/winfx/2006/xaml\"";
                changes.Add(new FileChange(file, new SourceRange(elementForPaste.NameRange.End), SolriNex.Language.GenerateElement(attrForPaste)));
            }            
        }

        /// <summary>
        /// Makes the XAML file that holds the attribute merge the dictionary file by inserting an
        /// empty ResourceDictionary tag whose Source is the relative path.
        /// </summary>
        void AddResourceDictionaryTag(ExtractToResourceTarget target, String file, FileChangeCollection changes)
        {
            if (target == null || changes == null || String.IsNullOrEmpty(file))
                return;

            SourceFile sourceFile = target.Attribute.FileNode;
            if (sourceFile == null)
                return;            
            
            HtmlElement addElement = new HtmlElement();
            addElement.Name = "ResourceDictionary";
            addElement.HasCloseTag = false;
            addElement.IsEmptyTag = true;

            String fileToLink = GetRelativeLinkPath(Path.GetDirectoryName(sourceFile.Name), file);
            // A leading separator is removed so Source stays relative.
            if (fileToLink.StartsWith(Path.DirectorySeparatorChar.ToString()))
                fileToLink = fileToLink.Remove(0, 1);
            addElement.AddAttribute("Source", fileToLink);

            // If any ResourceDictionary already has exactly this Source text, nothing is added; a
            // differently written path to the same file does not match.
            ElementEnumerable elements = new ElementEnumerable(sourceFile, LanguageElementType.HtmlElement, true);
            foreach (HtmlElement item in elements)
                if (item.Name == "ResourceDictionary")
                {
                    HtmlAttribute source = item.Attributes["Source"];
                    if (source != null && source.Value == fileToLink)
                        return;
                }

            HtmlElement elementToAdd = sourceFile.FindChildByName("ResourceDictionary.MergedDictionaries") as HtmlElement;
            // When no MergedDictionaries element is found, GenerateDictionaryTag wraps the link in
            // the missing levels and reports where to insert them.
            if (elementToAdd == null)
                addElement = GenerateDictionaryTag(sourceFile, addElement, out elementToAdd);

            if (elementToAdd == null || addElement == null)
                return;

            String strToAdd = SolriNex.Language.GenerateElement(addElement);
            // The trailing line terminator is removed so the insertion does not leave a line break
            // after the tag.
            strToAdd = SolriNex.StrUtil.RemoveLastLineTerminator(strToAdd);
            // The link goes at the start of the target element's inner range, ahead of any
            // existing children.
            changes.Add(new FileChange(sourceFile.Name, new SourceRange(elementToAdd.InnerRange.Start), strToAdd));
        }

        /// <summary>
        /// Returns file relative to folder for a Source attribute.
        /// </summary>
        private static String GetRelativeLinkPath(String folder, String file)
        {
            // The trailing backslash makes the prefix test match only whole folder names and makes
            // Uri treat the folder as a directory.
            String prefix = folder.EndsWith(@"\") ? folder : folder + @"\";
            if (file.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                return file.Substring(prefix.Length);
            // For C:\P\Views and C:\P\Res\Words.xaml the relative URI is "../Res/Words.xaml",
            // unescaped (%20 becomes a space) and turned into "..\Res\Words.xaml"; a file under
            // the folder, such as C:\P\Views\Res\Words.xaml, is handled by the prefix test above
            // and gives "Res\Words.xaml".
            Uri folderUri = new Uri(prefix);
            Uri fileUri = new Uri(file);
            return Uri.UnescapeDataString(folderUri.MakeRelativeUri(fileUri).ToString()).Replace('/', '\\');
        }

        HtmlElement GenerateClosedTag(String name, HtmlElement child)
        {
            HtmlElement element = new HtmlElement();
            element.Name = name;
            element.HasCloseTag = true;
            element.AddNode(child);
            return element;
        }

        /// <summary>
        /// Covers three cases: a ResourceDictionary exists, so only the MergedDictionaries wrapper
        /// is returned; a FirstChildName.Resources element exists, so ResourceDictionary with
        /// MergedDictionaries inside is returned; otherwise all three levels are returned for
        /// insertion into the file's first child, which root reports.
        /// </summary>
        HtmlElement GenerateDictionaryTag(SourceFile currentFile, HtmlElement child, out HtmlElement root)
        {
            HtmlElement elementForAdd = GenerateClosedTag("ResourceDictionary.MergedDictionaries", child);
            root = currentFile.FindChildByName("ResourceDictionary") as HtmlElement;
            if (root != null)
                return elementForAdd;

            HtmlElement result = GenerateClosedTag("ResourceDictionary", elementForAdd);
            root = currentFile.FindChildByName(currentFile.FirstChild.Name + ".Resources") as HtmlElement;
            if (root != null)
                return result;

            result = GenerateClosedTag(currentFile.FirstChild.Name + ".Resources", result);
            root = currentFile.FirstChild as HtmlElement;
            return result;            
        }

        /// <summary>
        /// Collects all extraction edits; returns an empty collection when the target is null.
        /// </summary>
        FileChangeCollection GetExtractChanges(ExtractToResourceTarget target, String file, Boolean replaceAll)
        {
            FileChangeCollection changes = new FileChangeCollection();
            if (target == null)
                return changes;

            // The resource file edit comes first because it may change target.Key; the merge link
            // and the value replacement follow.
            AddChangesInResourceFile(target, file, changes);
            AddResourceDictionaryTag(target, file, changes);

            String fileForReplace = target.Attribute.FileNode.Name;
            // The original value is replaced with StaticLinkedKey.
            changes.Add(new FileChange(fileForReplace, target.Attribute.ValueRange, target.StaticLinkedKey));
            // Single extraction stops here; replace-all also rewrites each cached duplicate range
            // in the same file.
            if (!replaceAll)
                return changes;

            foreach (SourceRange range in target.DoubleRanges)
                changes.Add(new FileChange(fileForReplace, range, target.StaticLinkedKey));
            return changes;
        }
        #endregion

        #region Replace
        /// <summary>
        /// Finds text nodes whose text equals the value, whose parent tag resolves to the same type
        /// as the attribute and which have a non-empty key; each one becomes a candidate carrying
        /// the key and the file name.
        /// </summary>
        List<ReplaceWithResourceTarget> GetAlreadyUsedKeys(SourceFile file, ITypeElement attrType, String value)
        {
            List<ReplaceWithResourceTarget> keys = new List<ReplaceWithResourceTarget>();
            if (file == null || attrType == null)
                return keys;
            ElementEnumerable elements = new ElementEnumerable(file, LanguageElementType.HtmlText, true);
            foreach (HtmlText text in elements)
            {
                // Ordinal, case-sensitive comparison of the whole text.
                if (text.Text == value)
                {
                    ITypeElement resType;
                    HtmlElement element = text.Parent as HtmlElement;
                    if (element != null)
                    {
                        resType = XamlHelper.GetTypeForTag(element);
                        // Types are compared by reference.
                        if (attrType == resType)
                        {
                            String key = XamlHelper.GetElementKey(element);
                            if (!String.IsNullOrEmpty(key))
                                keys.Add(new ReplaceWithResourceTarget(key, file.Name));
                        }
                    }
                }
            }
            return keys;
        }

        /// <summary>
        /// Gathers candidates from every dictionary file of the attribute's file; returns null when
        /// there is no attribute, no dictionary file or no resolved type, which the handler treats
        /// like an empty list.
        /// </summary>
        List<ReplaceWithResourceTarget> GetAlreadyUsedKeys(HtmlAttribute attr)
        {
            if (attr == null)
                return null;

            SourceFile[] files = XamlHelper.GetDictionaryFiles(attr.FileNode);
            if (files == null || files.Length == 0)
                return null;

            ITypeElement attrType = XamlHelper.GetTypeForAttribute(attr);
            if (attrType == null)
                return null;

            List<ReplaceWithResourceTarget> keys = new List<ReplaceWithResourceTarget>();
            foreach (SourceFile file in files)
                keys.AddRange(GetAlreadyUsedKeys(file, attrType, attr.Value));
            return keys;
        }

        /// <summary>
        /// Applies the replace edits and selects the key inside the new "{StaticResource key}"
        /// value.
        /// </summary>
        void ApplyReplace(HtmlAttribute attr, ReplaceWithResourceTarget target)
        {
            if (attr == null || target == null)
                return;
            SourcePoint attrPoint = attr.ValueRange.Start;
            // The bound point follows edits made before it in the file, so the selection lands in
            // the rewritten value.
            attrPoint.BindToCode(SolriNex.Documents.ActiveTextDocument);

            FileChangeCollection changes = GetReplaceChanges(attr, target);
            if (changes != null)
                XamlHelper.ApplyChanges(changes, rpReplaceWithXamlResource.DisplayName);

            // The key starts 16 characters after the value start; with the value at offset 10 and
            // key "Title" the range is offsets 26 to 31.
            SourceRange range = new SourceRange(attrPoint.Line, attrPoint.Offset + STR_StaticResource.Length,
                                                attrPoint.Line, attrPoint.Offset + STR_StaticResource.Length + target.Key.Length);
            // Bindings are removed before reparsing; the range already holds the tracked
            // coordinates.
            attrPoint.RemoveAllBindings();
            SolriNex.Source.ParseIfTextChanged();
            SolriNex.Documents.ActiveTextDocument.SelectText(range);
        }

        /// <summary>
        /// Builds the replace edits: the attribute value becomes StaticLinkedKey, attributes in the
        /// dictionary file whose value equals the key become LinkedKey, and attributes in the
        /// current file whose value equals StaticKey have their key part rewritten.
        /// </summary>
        FileChangeCollection GetReplaceChanges(HtmlAttribute attr, ReplaceWithResourceTarget target)
        {
            if (attr == null || target == null)
                return null;
            FileChangeCollection changes = new FileChangeCollection();
            changes.Add(new FileChange(attr.FileNode.Name, attr.ValueRange, target.StaticLinkedKey));
            SourceFile usedFile = null;
            // The dictionary file is looked up in the active project only; if it is not found,
            // null is returned and ApplyReplace applies no edits.
            foreach (SourceFile file in SolriNex.Source.ActiveProject.AllFiles)
                if (file.Name == target.File)
                {
                    usedFile = file;
                    break;
                }
            if (usedFile == null)
                return null;

            ElementEnumerable elements = new ElementEnumerable(usedFile, LanguageElementType.HtmlAttribute, true);
            foreach (HtmlAttribute curAttr in elements)
            {
                if (curAttr.Value == target.Key)
                {
                    changes.Add(new FileChange(usedFile.Name, curAttr.ValueRange, target.LinkedKey));
                }
            }

            // The second pass covers the current file.
            elements = new ElementEnumerable(attr.FileNode, LanguageElementType.HtmlAttribute, true);
            foreach (HtmlAttribute curAttr in elements)
            {
                if (curAttr.Value == target.StaticKey)
                {
                    SourceRange range = new SourceRange(curAttr.ValueRange.Start.Line, curAttr.ValueRange.Start.Offset + STR_StaticResource.Length,
                                                        curAttr.ValueRange.Start.Line, curAttr.ValueRange.Start.Offset + target.StaticKey.Length - 1);
                    changes.Add(new FileChange(attr.FileNode.Name, range, target.LinkedKey));
                }
            }
            return changes;
        }
        #endregion

        #region Previews
        #region Extract Preview
        /// <summary>
        /// Subscribes the extraction paint handler once, invalidates the affected ranges so
        /// highlights are drawn, and shows the resulting markup at the value start.
        /// </summary>
        void PrepareExtractPreview(ExtractToResourceTarget target, Boolean replaceAll)
        {
            if (target == null)
                return;
            if (!_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForegroundExtraction);
            }
            // Invalidation also records the mode that the paint handler reads.
            InvalidateExtractPreviews(target, replaceAll);
            CreateExtractCodePreviewWindow(target);
        }

        /// <summary>
        /// Closes the window, unsubscribes, then invalidates, so the repaint happens without
        /// highlights.
        /// </summary>
        void HideExtractPreview(ExtractToResourceTarget target, Boolean replaceAll)
        {
            if (_SamplePreview != null)
            {
                _SamplePreview.HidePreview();
                _SamplePreview = null;
            }
            if (_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = false;
                // Removing with a new delegate instance works because delegate equality compares
                // target and method.
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForegroundExtraction);
            }
            InvalidateExtractPreviews(target, replaceAll);
        }

        void CreateExtractCodePreviewWindow(ExtractToResourceTarget target)
        {
            if (target == null)
                return;
            TextView textView = SolriNex.Documents.ActiveTextView;
            if (textView == null)
                return;
            // Shows the value that extraction will write, "{StaticResource " followed by the key
            // and a closing brace.
            String code = STR_StaticResource + target.Key + "}";
            _SamplePreview = new CodePreviewWindow(textView, target.Attribute.ValueRange.Start);
            _SamplePreview.AddCode(code);
            _SamplePreview.ShowPreview();
        }

        /// <summary>
        /// The main value range is invalidated in both modes; duplicate ranges only for
        /// replace-all.
        /// </summary>
        void InvalidateExtractPreviews(ExtractToResourceTarget target, Boolean replaceAll)
        {
            if (target == null)
                return;
            _ReplaceAllPreview = replaceAll;
            if (replaceAll)
            {
                foreach (SourceRange range in target.DoubleRanges)
                    InvalidateRange(range);
            }
            InvalidateRange(target.Attribute.ValueRange);
        }

        /// <summary>
        /// Repaints the editor area of a range, doing nothing for an empty range or when there is
        /// no active view.
        /// </summary>
        void InvalidateRange(SourceRange range)
        {
            if (range.IsEmpty)
                return;
            TextView tv = SolriNex.Documents.ActiveTextView;
            if (tv == null)
                return;
            Int32 halfChar = tv.SpaceWidth * 2;
            Int32 lineHeight = tv.LineHeight;
            Rectangle rect = tv.GetRectangleFromRange(range);
            // Inflate grows the rectangle on every side: by two space widths left and right and by
            // a line height above and below, so highlight strokes drawn outside the text are
            // repainted.
            rect.Inflate(halfChar, lineHeight);
            tv.Invalidate(rect);
        }
        
        void PaintStrikeThrough(EditorPaintEventArgs ea, RangeHighlighter expHighlighter, SourceRange range, Color color)
        {
            // One highlighter is reused for several ranges by resetting view, color and range
            // before each paint.
            expHighlighter.TextView = ea.TextView;
            expHighlighter.FillColor = color;
            expHighlighter.Range = range;
            expHighlighter.Paint(ea.Graphics);            
        }
        #endregion

        #region Replace preview
        /// <summary>
        /// Shows the candidate's StaticKey at the value start and subscribes the replacement paint
        /// handler once.
        /// </summary>
        void PrepareReplacePreview(HtmlAttribute attr, ReplaceWithResourceTarget target)
        {
            if (attr == null || target == null)
                return;
            TextView textView = SolriNex.Documents.ActiveTextView;
            if (textView == null)
                return;

            if (!_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForegroundReplacement);
            }
            InvalidateRange(attr.ValueRange);
            _SamplePreview = new CodePreviewWindow(textView, attr.ValueRange.Start);
            _SamplePreview.AddCode(target.StaticKey);
            _SamplePreview.ShowPreview();            
        }

        /// <summary>
        /// Does nothing when the attribute cannot be resolved.
        /// </summary>
        void HideReplacePreview(HtmlAttribute attr)
        {
            if (attr == null)
                return;
            if (_SamplePreview != null)
            {
                _SamplePreview.HidePreview();
                _SamplePreview = null;
            }
            if (_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForegroundReplacement);
            }
            InvalidateRange(attr.ValueRange);
        }
        #endregion
        #endregion

        #region EventNexus.EditorPaintForeground
        /// <summary>
        /// Marks the value, and in replace-all mode each duplicate, from the cached _Target without
        /// reparsing.
        /// </summary>
        void EventNexus_EditorPaintForegroundExtraction(EditorPaintEventArgs ea)
        {
            if (_Target == null)
                return;
            // The using block disposes the highlighter after this paint pass.
            using (BrushStrokeHighlighter expHighlighter = new BrushStrokeHighlighter())
            {
                if (_ReplaceAllPreview)
                {
                    foreach(SourceRange range in _Target.DoubleRanges)
                        PaintStrikeThrough(ea, expHighlighter, range, RefactorColors.MoveCode);
                }
                PaintStrikeThrough(ea, expHighlighter, _Target.Attribute.ValueRange, RefactorColors.MoveCode);
            }            
        }

        /// <summary>
        /// Resolves the attribute from the active element on every paint, without a selection
        /// check, and strikes through its value.
        /// </summary>
        void EventNexus_EditorPaintForegroundReplacement(EditorPaintEventArgs ea)
        {
            HtmlAttribute attr = GetValidHtmlAttribute(SolriNex.Source.Active, null);
            if (attr == null)
                return;            
            using (StrikeThrough expHighlighter = new StrikeThrough())
            {
                PaintStrikeThrough(ea, expHighlighter, attr.ValueRange, RefactorColors.StrikeThrough);
            }
        }
        #endregion        

        #region Extract to resource
        private void rpExtractToXamlResource_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            HtmlAttribute attr = GetValidHtmlAttribute(ea.Element, ea.Selection);
            // The submenu is filled only when extraction is available.
            ea.Available = GetExtractAvailability(attr);
            if (!ea.Available)
                return;
            FillSubMenu(ea, attr);
        }

        private void rpExtractToXamlResource_Apply(object sender, ApplyContentEventArgs ea)
        {
            // The selected item's name is the path of the resource file, new or existing.
            ApplyExtract(_Target, ea.SelectedSubMenuItem.Name, false);
        }

        private void rpExtractToXamlResource_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            // The preview is built only once a submenu item is highlighted.
            if (ea.SelectedSubMenuItem == null)
                return;
            PrepareExtractPreview(_Target, false);
        }
        
        private void rpExtractToXamlResource_HidePreview(object sender, HideContentPreviewEventArgs ea)
        {
            HideExtractPreview(_Target, false);
        }
        #endregion

        #region Extract to resource (replace all)
        private void rpExtractAllToXamlResource_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            HtmlAttribute attr = GetValidHtmlAttribute(ea.Element, ea.Selection);
            Boolean extractAvailable = GetExtractAvailability(attr);
            // Replace-all also needs the cached target to report it as available.
            ea.Available = extractAvailable && _Target != null && _Target.IsReplaceAllAvailable;
            if (!ea.Available)
                return;
            FillSubMenu(ea, attr);
        }

        private void rpExtractAllToXamlResource_Apply(object sender, ApplyContentEventArgs ea)
        {
            ApplyExtract(_Target, ea.SelectedSubMenuItem.Name, true);
        }

        private void rpExtractAllToXamlResource_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            if (ea.SelectedSubMenuItem == null)
                return;
            PrepareExtractPreview(_Target, true);
        }

        private void rpExtractAllToXamlResource_HidePreview(object sender, HideContentPreviewEventArgs ea)
        {
            HideExtractPreview(_Target, true);
        }
        #endregion

        #region Replace with resource
        private void rpReplaceWithXamlResource_CheckAvailability(object sender, DevExpress.SolriNex.Core.CheckContentAvailabilityEventArgs ea)
        {
            HtmlAttribute attr = GetValidHtmlAttribute(ea.Element, ea.Selection);
            List<ReplaceWithResourceTarget> usedStrings = GetAlreadyUsedKeys(attr);
            ea.Available = (usedStrings != null) && (usedStrings.Count > 0);
            if (!ea.Available)
                return;
            foreach (ReplaceWithResourceTarget used in usedStrings)
            {
                // Item names come from SubMenuIndex; Apply and PreparePreview rebuild the target
                // from them with ParseFromIndex.
                ea.AddSubMenuItem(used.SubMenuIndex, String.Format(DevExpress.Refactor.Core.UI.ReplaceWithXamlResource.UseKeyFrom, used.Key, used.ShortFile));
            }
        }

        private void rpReplaceWithXamlResource_Apply(object sender, ApplyContentEventArgs ea)
        {
            HtmlAttribute attr = GetValidHtmlAttribute(ea.Element, ea.Selection);
            // The attribute is resolved again from the event arguments rather than cached.
            ApplyReplace(attr, ReplaceWithResourceTarget.ParseFromIndex(ea.SelectedSubMenuItem.Name));
        }

        private void rpReplaceWithXamlResource_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            if (ea.SelectedSubMenuItem == null)
                return;
            PrepareReplacePreview(GetValidHtmlAttribute(ea.Element, ea.Selection), ReplaceWithResourceTarget.ParseFromIndex(ea.SelectedSubMenuItem.Name));
        }

        private void rpReplaceWithXamlResource_HidePreview(object sender, HideContentPreviewEventArgs ea)
        {
            // Resolves the attribute from the active element, with no selection check.
            HideReplacePreview(GetValidHtmlAttribute(SolriNex.Source.Active, null));
        }
        #endregion

        /// <summary>
        /// All three providers share this handler and are offered only when the language id is
        /// "XAML".
        /// </summary>
        private void rpExtractToXaml_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = ea.LanguageID == "XAML";    
        }
	}
}
