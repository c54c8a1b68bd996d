/*
 * Finds the CLR namespaces that an element in a XAML file can refer to through its XML prefix.
 * GetNamespacesForElement locates the owning markup element, reads its prefix, and collects each
 * xmlns attribute in the file that declares that prefix. Each attribute value is then mapped
 * either directly from a clr-namespace string or through the XML namespace tables of the project
 * and its referenced assemblies.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using System;
	using System.Collections.Generic;
	using DevExpress.SolriNex.Common.Collections;

	internal static class XamlNamespaceHelper {
		static SourceFile GetXamlFile(IElement element) {
			if (element == null)
				return null;
			ISourceFile file = element.FirstFile;
			if (!SourceModelUtils.IsXamlFile(file))
				return null;
			return file.ToLanguageElement() as SourceFile;
		}

		static SourcePoint GetFirstStartPoint(ITextRangeCollection range) {
			if (range == null || range.Count == 0)
				return SourcePoint.Empty;
			SourceRange r = range[0].ToSourceRange();
			if (r.IsEmpty)
				return SourcePoint.Empty;
			return r.Start;

		}

		/// <summary>
		/// Prefers the start of the first name range and falls back to the start of the first full
		/// range when no name range gives a point.
		/// </summary>
		static SourcePoint GetElementStartPoint(IElement element) {
			if (element == null)
				return SourcePoint.Empty;
			SourcePoint point = GetFirstStartPoint(element.NameRanges);
			if (!point.IsEmpty)
				return point;
			return GetFirstStartPoint(element.Ranges);
		}

		static NamespaceInfo GetClrNamespace(string clrString) {
			if (string.IsNullOrEmpty(clrString))
				return null;
			string[] values = clrString.Split(';');
			// Only values of the form "clr-namespace:Ns;assembly=Asm" are parsed;
			// "clr-namespace:My.Controls;assembly=Lib" gives namespace "My.Controls" and assembly
			// "Lib", and without an assembly part the assembly stays null.
			if (!values[0].StartsWith("clr-namespace:"))
				return null;
			string ns = values[0].Split(':')[1];
			string asm = null;
			if (values.Length > 1 && values[1].StartsWith("assembly="))
				asm = values[1].Split('=')[1];
			return new NamespaceInfo(ns, asm);
		}

		static IEnumerable<NamespaceInfo> GetNamespaces(AssemblyReference assembly, string xmlns) {
			if (assembly == null)
				return null;
			AssemblyModelBase asmModel = assembly.AssemblyModel;
			// An assembly's own XML namespace table is used when present; otherwise the referenced
			// source project's model is asked.
			if (asmModel != null && asmModel.XmlNamespaces != null)
				return asmModel.XmlNamespaces[xmlns];
			if (assembly.SourceProject != null && assembly.SourceProject.SourceModel != null)
				return assembly.SourceProject.SourceModel.GetXmlNamespaces(xmlns);
			return null;
		}

		static IList<NamespaceInfo> GetNamespaces(SourceFile file, string xmlns) {
			List<NamespaceInfo> list = new List<NamespaceInfo>();
			if (file == null || string.IsNullOrEmpty(xmlns))
				return list;
			// A clr-namespace value maps to exactly one namespace, so the project and assembly
			// tables are consulted only for other values.
			NamespaceInfo nsInfo = GetClrNamespace(xmlns);
			if (nsInfo != null) {
				list.Add(nsInfo);
				return list;
			}
			if (file.Project == null)
				return list;
			ProjectSourceModelCache source = file.Project.SourceModel;
			if (source == null)
				return list;
			IEnumerable<NamespaceInfo> namespaces = source.GetXmlNamespaces(xmlns);
			if (namespaces != null)
				list.AddRange(namespaces);
			if (source.Assemblies == null)
				return list;
			foreach (AssemblyReference reference in source.Assemblies) {
				IEnumerable<NamespaceInfo> asmNamespaces = GetNamespaces(reference, xmlns);
				if (asmNamespaces != null)
					list.AddRange(asmNamespaces);
			}
			return list;
		}

		public static IEnumerable<NamespaceInfo> GetNamespacesForElement(IElement element) {
			SourceFile file = GetXamlFile(element);
			if (file == null)
				yield break;
			HtmlElement htmlElem = GetHtmlElement(file, element);
			if (htmlElem == null)
				yield break;
			string defaultNS = SourceModelUtils.GetXamlQualifierFromName(htmlElem);
			ElementEnumerable nsEnumerator = new ElementEnumerable(file, LanguageElementType.HtmlAttribute, true);
			string qualifier;
			foreach (HtmlAttribute attr in nsEnumerator) {
				if (!SourceModelUtils.IsXamlXmlnsName(attr.Name, out qualifier))
					continue;
				// The prefix comparison is case-sensitive, and attributes are taken from the whole
				// file, not only from the element's ancestors.
				if (string.Compare(defaultNS, qualifier, false) != 0)
					continue;
				foreach (NamespaceInfo nsInfo in GetNamespaces(file, attr.Value))
					yield return nsInfo;
			}
		}

		public static HtmlElement GetHtmlElement(SourceFile file, IElement element) {
			if (element == null)
				return null;
			HtmlElement htmlElem = element as HtmlElement;
			if (htmlElem != null)
				return htmlElem;
			HtmlAttribute attribute = element as HtmlAttribute;
			if (attribute != null)
				return attribute.Parent as HtmlElement;
			// For other elements the markup element is found by looking up the node at the
			// element's start point, which may itself be an element or an attribute.
			SourcePoint point = GetElementStartPoint(element);
			if (point.IsEmpty)
				return null;
			if (file == null)
				return null;
			LanguageElement foundElem = file.GetNodeAt(point);
			if (foundElem == null)
				return null;
			htmlElem = foundElem as HtmlElement;
			if (htmlElem != null)
				return htmlElem;
			attribute = foundElem as HtmlAttribute;
			if (attribute != null)
				return attribute.Parent as HtmlElement;
			return null;
		}
	}
}
