/*
 * Helpers for the refactoring. The text lookups prefer open editor documents over the file on
 * disk. The remaining methods find the active method and parameter, a method's prototype or
 * implementation, and the matching parameter in a related method.
 */
using System;
using System.IO;

using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace Refactor_DecomposeParameters
{
	public partial class Utils
	{
		protected Utils()
		{
		}
		/// <summary>
		/// Reads the whole file from disk and cuts out the range; an empty path or range, or a
		/// missing file, gives an empty string.
		/// </summary>
		private static string GetText(string path, SourceRange range)
		{
			string result = string.Empty;
			if (SolriNex.StrUtil.IsNullOrEmpty(path) || range.IsEmpty)
				return result;
			if (File.Exists(path) == false)
				return result;
			using (StreamReader sr = new StreamReader(path))
			{
				string all = sr.ReadToEnd();
				result = SolriNex.StrUtil.GetText(all, range);
			}
			return result;
		}

		/// <summary>
		/// An open document whose name matches the path, ignoring case, takes precedence, so its
		/// current editor text is returned. Otherwise the file is read from disk, giving an empty
		/// string if it does not exist.
		/// </summary>
		public static string GetText(string path)
		{
			if (SolriNex.StrUtil.IsNullOrEmpty(path))
				return string.Empty;
			foreach (TextDocument document in SolriNex.Documents.AllTextDocuments)
				if (String.Compare(document.FullName, path, true) == 0)
					return document.Text;
			if (File.Exists(path) == false)
				return string.Empty;
			using (StreamReader sr = new StreamReader(path))
				return sr.ReadToEnd();

		}

		/// <summary>
		/// Uses the element's open text document when there is one, otherwise the range read from
		/// the file on disk.
		/// </summary>
		public static string GetText(LanguageElement e)
		{
			SourceFile file = e.FileNode;
			SourceRange range = e.Range;
			if (e.Document is TextDocument)
				return ((TextDocument)e.Document).GetText(range);
			return GetText(file.FilePath, range);
		}

		public static TypeReferenceExpression SimplifyTypeReference(SourceFile fileNode, TypeReferenceExpression type)
		{
			return SourceModelUtils.SimplifyTypeReference(fileNode, type);
		}

		public static Param GetActiveParameter(LanguageElement e)
		{
			if (e == null)
				return null;
			if (e is Param)
				return e as Param;
			return e.GetParent(LanguageElementType.Parameter) as Param;
		}

		public static Method GetActiveMethod()
		{
			return GetActiveMethod(SolriNex.Source.Active);
		}

		public static Method GetActiveMethod(LanguageElement e)
		{
			return SolriNex.Source.GetActiveMethod(e);
		}

		/// <summary>
		/// A method with no name qualifier gives null, and a prototype returns itself. Otherwise
		/// the resolver finds the prototype, which is converted back to a language element.
		/// </summary>
		public static Method GetPrototype(Method method)
		{
			if (method == null || method.ElementType == LanguageElementType.Method && method.NameQualifier == null)
                return null;
			if (method.ElementType == LanguageElementType.MethodPrototype)
				return method;
			SourceTreeResolver resolver = new SourceTreeResolver();
			IElement iElement = resolver.FindPrototype(method);
			if (iElement == null)
				return null;
			return LanguageElementRestorer.ConvertToLanguageElement(iElement) as Method;
		}

		/// <summary>
		/// Searches only the active project and returns the first implementation found, or null.
		/// </summary>
		public static Method GetImplementation(MethodPrototype prototype)
		{
			LanguageElement source = SolriNex.Source.ActiveProject;
			if (source == null || prototype == null)
				return null;
			SourceTreeResolver resolver = new SourceTreeResolver();
			MethodImplementationSearcher searcher = new MethodImplementationSearcher(resolver);
			IElementCollection resultCol = searcher.Search(source, prototype);
			if (resultCol == null || resultCol.Count == 0)
				return null;
			IElement res = resultCol[0];
			return LanguageElementRestorer.ConvertToLanguageElement(res) as Method;
		}

		/// <summary>
		/// Zero-based position of the parameter, or -1 when there is no parameter or its parent is
		/// not a method.
		/// </summary>
		public static int GetActiveParameterPos(LanguageElement e)
		{
			Param param = GetActiveParameter(e);
			if (param == null)
				return -1;
			Method method = param.Parent as Method;
			if (method == null)
				return -1;
			return method.Parameters.IndexOf(param);
		}

        /// <summary>
        /// Returns param itself when it already belongs to method. Otherwise it maps param by
        /// position from its owning method: index 1 in the owner maps to method.Parameters[1]. The
        /// result is null when method has too few parameters.
        /// </summary>
        public static Param FindParamInMethod(Method method, Param param)
        {
            if (method == null)
                return null;
            if (method.HasInDetails(param))
                return param;
            Method ownerMethod = param.Parent as Method;
            if (ownerMethod == null)
                return null;
            int pos = ownerMethod.Parameters.IndexOf(param);
            if (pos < 0 || pos > method.ParameterCount - 1)
                return null;
            return method.Parameters[pos] as Param;
        }
	}
}
