/*
 * Static helpers for adding a string resource to a .resx file and for preparing the edited code
 * around it. A name comes from a literal's text, stripped to identifier characters and made unique
 * against every data name in the document. The new data element is added to the loaded XmlDocument
 * and the whole document is serialized. That text replaces the file's buffer behind an undo unit
 * that reruns the custom tool. The ranges returned are FileSourceRangeCollection, the type
 * SetupLinkedIdentifiers takes.
 */
namespace Refactor_Resources {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Xml;
	using System.IO;
	using System.Text;
	using DevExpress.SolriNex.Core;
	using DevExpress.SolriNex.StructuralParser;
	using EnvDTE;
	using DevExpress.Refactor.Diagnostics;
	using static DevExpress.SolriNex.Interop.Services;
	using DevExpress.ZenmeRix.Win32;
	using XmlNode = System.Xml.XmlNode;
	using XmlAttribute = System.Xml.XmlAttribute;
	using XmlNodeType = System.Xml.XmlNodeType;
	using TextDocument = DevExpress.SolriNex.Core.TextDocument;

	public sealed class ResXHelper {

		/// <summary>
		/// Element and attribute names used in the .resx XML layout.
		/// </summary>
		const string STR_Root = "root";
		const string STR_Data = "data";
		const string STR_Name = "name";
		const string STR_Value = "value";
		const string STR_Comment = "comment";
		const string STR_Preserve = "preserve";
		const string STR_Xmlspace = "xml:space";

		/// <summary>
		/// Private, because the class has only static members.
		/// </summary>
		private ResXHelper() {
		}

		/// <summary>
		/// add string resource to xml file build by SolriNex, 
		/// and returen the content of the new xml
		/// </summary>
		public static string AddStringResourceToXml(XmlDocument resDoc, string resName, string resValue, string resDescription) {
			// All four inputs must be non-empty, including the description. Failure returns an
			// empty string, which AddStringResource treats as no change.
			if(resDoc == null || 
				SolriNex.StrUtil.IsNullOrEmpty(resName) || 
				SolriNex.StrUtil.IsNullOrEmpty(resValue) || 
				SolriNex.StrUtil.IsNullOrEmpty(resDescription)
				)
				return string.Empty;
			// Only a direct child of the document named "root" is accepted.
			XmlNode root = ResXHelper.FindXMLChildByName(resDoc, STR_Root);
			if(root == null)
				return string.Empty;
			// Builds a data element with name and xml:space="preserve" attributes, holding value
			// and comment children, and appends it as the last child of root. resDoc itself is
			// changed, so later name lookups on it see the new name.
			XmlNode data = resDoc.CreateNode(XmlNodeType.Element, STR_Data, "");
			XmlAttribute attrName = resDoc.CreateNode(XmlNodeType.Attribute, STR_Name, "") as XmlAttribute;
			XmlAttribute attrSpace = resDoc.CreateNode(XmlNodeType.Attribute, STR_Xmlspace, "") as XmlAttribute;
			attrName.Value = resName;
			attrSpace.Value = STR_Preserve;
			data.Attributes.Append(attrName);
			data.Attributes.Append(attrSpace);
			root.AppendChild(data);
			XmlNode nodeValue = resDoc.CreateNode(XmlNodeType.Element, STR_Value, "");
			nodeValue.InnerText = resValue;
			XmlNode nodeComment = resDoc.CreateNode(XmlNodeType.Element, STR_Comment, "");
			nodeComment.InnerText = resDescription;
			data.AppendChild(nodeValue);
			data.AppendChild(nodeComment);
			// Serializes the entire document with indentation. The result is the full new text of
			// the file, not a fragment.
			StringBuilder sb = new StringBuilder();
			using(StringWriter sw = new StringWriter(sb)) {
				using(XmlTextWriter xtw = new XmlTextWriter(sw)) {
					xtw.Formatting = Formatting.Indented;
					resDoc.WriteTo(xtw);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// add string resource to the resource file,
		/// return the ranges that be chaged during the operation
		/// </summary>
		public static FileSourceRangeCollection AddStringResource(ProjectItem resProjectItem, SourceFile resFile, XmlDocument resDoc, string resName, string resValue, string resDescription) {
			// Returns null on any missing input, on a failed XML edit, or when the buffer cannot
			// be opened.
			if(resProjectItem == null || 
				resFile == null ||
				resDoc == null ||
				SolriNex.StrUtil.IsNullOrEmpty(resName) ||
				SolriNex.StrUtil.IsNullOrEmpty(resValue) ||
				SolriNex.StrUtil.IsNullOrEmpty(resDescription))
				return null;
			string newText = AddStringResourceToXml(resDoc, resName, resValue, resDescription);
			if(SolriNex.StrUtil.IsNullOrEmpty(newText))
				return null;
			return ApplyChangesToResFile(resProjectItem, resFile, newText);
		}

		/// <summary>
		/// change the content of source in TextBuffers
		/// </summary>
		static FileSourceRangeCollection ApplyChangesToResFile(ProjectItem resProjectItem, SourceFile resFile, string newText) {
			// before refactor
			DevExpress.ZenmeRix.TextBuffers.ITextBuffer textBuffer = SolriNex.TextBuffers.Open(resFile.Name);
			if(textBuffer == null)
				return null;

			// The undo unit is pushed before the change is applied. Undoing it reruns the item's
			// custom tool on the restored file.
			ResourceFileEditUndoUnit undoUnit = new ResourceFileEditUndoUnit(resProjectItem, resFile.Name);
			SolriNex.UndoStack.Add(undoUnit);

			// The change covers the buffer's whole range, so the file text is replaced completely
			// by newText.
			SourceRange range = textBuffer.Range;
			DevExpress.SolriNex.Core.Replacement.FileChangeCollection changes = new DevExpress.SolriNex.Core.Replacement.FileChangeCollection();
			changes.Add(new DevExpress.SolriNex.Core.Replacement.FileChange(resFile.Name, range, newText));
			// refactor
			FileSourceRangeCollection ranges = SolriNex.File.ApplyChanges(changes);
			// after refactor
			DevExpress.ZenmeRix.TextBuffers.IDocumentInfo documentInfo = textBuffer.GetDocumentInfo();
			// A failed HRESULT from releasing the document in the running document table is only
			// logged. The applied ranges are still returned.
			int res = VsRunningDocumentTable.UnlockDocument((uint)Microsoft.VisualStudio.Shell.Interop._VSRDTFLAGS.RDT_DontAddToMRU, (uint)documentInfo.DocCookie);
			if(HResult.Failed(res))
				Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8} return from IVsRunningDocumentTable.UnlockDocument().", res);
			return ranges;
		}

		/// <summary>
		/// find the child which has name 'name' in scoped children
		/// </summary>
		public static XmlNode FindXMLChildByName(XmlNode node, string name) {
			// A null name returns null here. An empty one is rejected by the overload.
			if(node == null || name == null)
				return null;
			return ResXHelper.FindXMLChildByName(node.ChildNodes, name);
		}

		/// <summary>
		/// find the child which has name 'name' in scoped children
		/// </summary>
		public static XmlNode FindXMLChildByName(XmlNodeList scope, string name) {
			if(scope == null || String.IsNullOrEmpty(name))
				return null;
			// Checks direct members of scope only, by qualified Name, and returns the first match.
			for(int i = 0; i < scope.Count; i++) {
				XmlNode child = scope[i];
				if(child.Name == name)
					return child;
			}
			return null;
		}

		/// <summary>
		/// find the child which has name 'nodeName' and attribute named 'attrName' and value equal with 'attrValue'
		/// </summary>
		public static XmlNode FindXMLChilde(XmlNodeList scope, string nodeName, string attrName, string attrValue) {
			if(scope == null || string.IsNullOrEmpty(nodeName) || string.IsNullOrEmpty(attrName) || string.IsNullOrEmpty(attrValue))
				return null;
			// Returns the first node whose name matches and whose attribute attrName has exactly
			// attrValue.
			for(int i = 0; i < scope.Count; i++) {
				XmlNode node = scope[i];
				if(node.Name == nodeName) {
					XmlAttribute attr = ResXHelper.FindXMLAttrByName(node.Attributes, attrName);
					if(attr != null && attr.Value == attrValue)
						return node;
				}
			}
			return null;
		}

		public static XmlAttribute FindXMLAttrByName(XmlAttributeCollection scope, string attrName) {
			if(scope == null || string.IsNullOrEmpty(attrName))
				return null;
			for(int i = 0; i < scope.Count; i++) {
				XmlAttribute attr = scope[i];
				if(attr.Name == attrName)
					return attr;
			}
			return null;
		}

		/// <summary>
		/// load xml file to an XmlDocument
		/// </summary>
		public static XmlDocument LoadResourceXmlDocument(string filePath) {
			// The stream is closed when loading ends. A parse error propagates to the caller.
			if(string.IsNullOrEmpty(filePath))
				return null;
			using(FileStream fs = File.OpenRead(filePath)) {
				XmlDocument xmlDoc = new XmlDocument();
				// With no resolver, external resources referenced by the file are not fetched
				// while loading.
				xmlDoc.XmlResolver = null;
				xmlDoc.Load(fs);
				return xmlDoc;
			}
		}

		/// <summary>
		/// get all resource name in xmlDoc, and add to ArrayList
		/// </summary>
		public static void GetResourceNames(ArrayList list, XmlNode node) {
			if(list == null || node == null)
				return;
			// Descends through every level, so data elements at any depth contribute their name.
			// Data elements without a name attribute are skipped.
			for(int i = 0; i < node.ChildNodes.Count; i++) {
				XmlNode child = node.ChildNodes[i];
				if(child.Name == STR_Data) {
					XmlAttribute nameAttr = child.Attributes[STR_Name];
					if(nameAttr != null)
						list.Add(nameAttr.Value);
				}
				ResXHelper.GetResourceNames(list, child);
			}
		}

		/// <summary>
		/// get unique string like 'baseName' and 'baseName0' and 'baseName1' etc.
		/// </summary>
		public static string GetUniqueName(string baseName, IList list) {
			// Suffixes start at 1. For base "Hello" with "Hello" and "Hello1" taken, the loop
			// tries "Hello", then "Hello1", then returns "Hello2". Comparison is exact and
			// case-sensitive.
			int i = 0;
			string uniqueName = baseName;
			while(true) {
				bool found = false;
				for(int j = 0; j < list.Count; j++) {
					if(list[j].ToString() == uniqueName) {
						found = true;
						break;
					}
				}
				if(found) {
					++i;
					uniqueName = baseName + i.ToString();
				}
				else
					return uniqueName;
			}
		}

		/// <summary>
		/// get an unique string base on 'name'
		/// </summary>
		public static string GetUniqueResName(XmlDocument resDoc, string name) {
			// Without a document the name is returned unchanged, not made unique.
			if(name == null)
				return string.Empty;
			if(resDoc == null)
				return name;
			ArrayList resNameList = new ArrayList();
			ResXHelper.GetResourceNames(resNameList, resDoc);
			return ResXHelper.GetUniqueName(name, resNameList);
		}

		/// <summary>
		/// The name of a new resource for the literal: its text (a string's value, an XML
		/// literal's element name) as an identifier, unique in the resource document.
		/// </summary>
		public static string GetResourceName(XmlDocument resDoc, LanguageElement element) {
			PrimitiveExpression primitive = element as PrimitiveExpression;
			// A string literal uses its value. Any other element uses its Name, and a null becomes
			// an empty string.
			string text = primitive != null && primitive.PrimitiveValue is string ? (string)primitive.PrimitiveValue : element.Name;
			string name = ProcessResourceName(resDoc, text == null ? string.Empty : text);
			// If nothing usable remains, falls back to "Resource", made unique the same way, e.g.
			// "Resource1".
			return name.Length > 0 ? name : GetUniqueResName(resDoc, "Resource");
		}

		/// <summary>
		/// drop the characters that can't be part of an identifier, capitalize the character after them,
		/// and make the result unique
		/// </summary>
		public static string ProcessResourceName(XmlDocument resDoc, string name) {
			// Each run of rejected characters is dropped and the next kept character is
			// capitalized. "hello world!" becomes "helloWorld", and "-abc" becomes "Abc". A
			// leading kept character keeps its case.
			string shortName = string.Empty;
			bool isWordStart = false;
			for(int i = 0; i <= name.Length - 1; i++) {
				char c = name[i];
				if(DevExpress.SolriNex.Core.SolriNex.Language.IsTrailingIdentifierChar(c)) {
					if(isWordStart)
						c = Char.ToUpper(c);
					shortName += c;
					isWordStart = false;
				}
				else
					isWordStart = true;
			}
			return GetUniqueResName(resDoc, shortName);
		}

		/// <summary>
		/// select the active LinkedIdentifier
		/// </summary>
		public static void SelectActiveLinkedIdentifier() {
			// Looks only at linked identifiers on the caret's line.
			TextDocument doc = SolriNex.Documents.ActiveTextDocument;
			SourcePoint sp = SolriNex.Caret.SourcePoint;
			SourceRange range = doc.GetLineRange(sp.Line);
			DevExpress.SolriNex.Core.ILinkedIdentifier[] identifiers = DevExpress.SolriNex.Core.SolriNex.LinkedIdentifiers.Find(doc, range);
			if(identifiers == null)
				return;
			foreach(DevExpress.SolriNex.Core.ILinkedIdentifier identifier in identifiers) {
				if(identifier.Range.Contains(sp)) {
					doc.ActiveView.Selection.Set(identifier.Range.End, identifier.Range.Start);
					return;
				}
			}
			// If none contains the caret, the first one on the line is selected instead.
			if(identifiers.Length > 0) {
				DevExpress.SolriNex.Core.ILinkedIdentifier identifier = identifiers[0];
				doc.ActiveView.Selection.Set(identifier.Range.End, identifier.Range.Start);
			}
		}

		public static void SetupLinkedIdentifiers(FileSourceRangeCollection ranges) {
			if(ranges == null)
				return;
			// Uses a buffer already open for the file, or opens one. Files whose buffer cannot be
			// obtained are skipped.
			foreach(FileSourceRange fileRange in ranges) {
				// Get text buffer
				string fileName = fileRange.File.Name;
				DevExpress.ZenmeRix.TextBuffers.ITextBuffer buffer = SolriNex.TextBuffers[fileName];
				if(buffer == null)
					buffer = SolriNex.TextBuffers.Open(fileName);
				if(buffer == null)
					continue;
				// Get SourceRange[]
				SourceRange[] sourceRange = fileRange.Data as SourceRange[];
				if(sourceRange == null)
					continue;
				// Setup linked identifiers
				foreach(SourceRange range in sourceRange) {
					string s = buffer.GetText(range);
					// Each range is linked using the text it currently holds.
					SolriNex.LinkedIdentifiers.AddMultiLink(buffer, range, s);
				}
			}
		}

		/// <summary>
		/// build a FileSourceRange present the source range of element in the principal source file
		/// </summary>
		public static FileSourceRange GetFileSourceRange(IElement element, bool removeQuotes) {
			if(element == null)
				return null;

			// Only the first name range and the first file of the element are used.
			SourceRange range = (SourceRange)element.NameRanges[0];
			// Shrinks the range by one character at each end. For "abc" with quotes it then covers
			// just abc.
			if(removeQuotes) {
				range.Start.Offset += 1;
				range.End.Offset -= 1;
			}

			// Create file source range
			ISourceFile file = element.Files[0];
			FileSourceRange fileSourceRange = new FileSourceRange((SourceFile)file, range);
			// Stores the single range in Data so SetupLinkedIdentifiers can link it.
			fileSourceRange.Data = new SourceRange[] { range };
			return fileSourceRange;
		}

		public static FileSourceRange GetFileSourceRange(IElement element) {
			return GetFileSourceRange(element, false);
		}

		/// <summary>
		/// Depth-first search: the element itself is checked before its children, in order. The
		/// first primitive whose value's text equals name is returned.
		/// </summary>
		public static IElement GetResNameExpression(IElement element, string name) {
			if(element == null)
				return null;
			IPrimitiveExpression expression = element as IPrimitiveExpression;
			if(expression != null && expression.Value.ToString() == name)
				return element;
			if(element.Children.Count == 0)
				return null;
			IElement result = null;
			foreach(IElement e in element.Children) {
				result = GetResNameExpression(e, name);
				if(result != null)
					return result;
			}
			return null;
		}

		/// <summary>
		/// Resolves the element's first declaration and returns it only if it is a property
		/// element, otherwise null.
		/// </summary>
		public static IPropertyElement GetResProperty(LanguageElement element) {
			SourceTreeResolverOptions options = new SourceTreeResolverOptions();
			SourceTreeResolver resolver = new SourceTreeResolver(options);
			return resolver.FindFirstElementDeclaration(element) as IPropertyElement;
		}

	}
}
