/*
 * Looks up the namespaces bound to an ASPX tag prefix for an element. GetNamespacesForElement
 * takes the element's first file and keeps it only if it is an ASPX file. It then takes the
 * qualifier prefix from the element's name and asks the project's source model cache for the
 * namespaces registered under that prefix. A missing file, prefix, project or cache gives an empty
 * sequence.
 */
using System.Collections.Generic;
using DevExpress.SolriNex.Common.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	internal static class AspxNamespaceHelper
	{
		#region features

		private static SourceFile GetAspxFile(IElement element)
		{
			if (element == null)
				return null;
			ISourceFile sourceFile = element.FirstFile;
			if (!SourceModelUtils.IsAspxFile(sourceFile))
				return null;
			return sourceFile.ToLanguageElement() as SourceFile;
		}

		private static IEnumerable<NamespaceInfo> GetAspxNamespaces(SourceFile file, string tagPrefix)
		{
			var result = new List<NamespaceInfo>();
			if (file == null || string.IsNullOrEmpty(tagPrefix))
				return result;
			if (file.Project == null)
				return result;
			ProjectSourceModelCache projectSourceModel = file.Project.SourceModel;
			if (projectSourceModel == null)
				return result;
			// The cache may return null, so its result is copied into a fresh list and callers
			// always get a non-null sequence.
			IEnumerable<NamespaceInfo> namespaces = projectSourceModel.GetAspxNamespaces(file, tagPrefix);
			if (namespaces != null)
				result.AddRange(namespaces);
			return result;
		}

    public static IEnumerable<NamespaceInfo> GetNamespacesForElement(IElement element) {
      SourceFile file = GetAspxFile(element);
      if (file == null)
        yield break;
      string tagPrefix = SourceModelUtils.GetXamlQualifierFromName(element.Name);
      if (string.IsNullOrEmpty(tagPrefix))
        yield break;
      IEnumerable<NamespaceInfo> namespaces = GetAspxNamespaces(file, tagPrefix);
      foreach (NamespaceInfo info in namespaces)
        yield return info;
    }

		#endregion
	}
}
