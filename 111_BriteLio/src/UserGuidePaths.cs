/*
 * Builds documentation paths under the install folder's Documentation directory. Each product has
 * its own subfolder, and product files are looked up there. RootedPath tries every registered
 * product in order and returns the first folder holding the file. Tilde handling strips markers
 * from topic file names, and URI file paths are turned into local paths before lookup.
 */
using System;
using System.IO;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;

namespace BriteLio
{
	public class UserGuidePaths
	{
		private const string STR_Documentation = "Documentation";
		private const string STR_ClassdocXslt = "classdoc.xslt";
		private const string STR_XmlExtension = ".xml";
		private const string STR_TempFile = "----TEMP----.HTM";
		private const string STR_Tilde = "~";
		private const string STR_NotCTilde = "!C~";
		private const string STR_NotLTilde = "!L~";
		private const string STR_NotTilde = "!~";

		private UserGuidePaths() {}

		/// <summary>
		/// Relative to the SolriNex install folder: "Documentation" gives
		/// &lt;install&gt;\\Documentation.
		/// </summary>
		public static string GetDocumentationPath(string folder)
		{
			string installPath = SolriNex.Options.Paths.InstallPath;
			return Path.Combine(installPath, folder);
		}

		/// <summary>
		/// Yields &lt;install&gt;\Documentation\&lt;ProductDocumentation&gt;\&lt;Name&gt;.xml; a
		/// product with ProductDocumentation "X" and Name "Y" gives ...\Documentation\X\Y.xml.
		/// </summary>
		public static string GetProductDocumentationFile(ZenmeRixProduct product)
		{
			return GetProductDocumentationFile(STR_Documentation, product);
		}

		public static string GetProductDocumentationFile(string rootFolder, ZenmeRixProduct product)
		{
			if (product == null)
				return String.Empty;
			string productFolder = GetProductDocumentationFolder(rootFolder, product);
			string fileName = GetDocumentationFileName(product);
			return Path.Combine(productFolder, fileName);
		}

		public static string GetProductDocumentationFolder(ZenmeRixProduct product)
		{
			return GetProductDocumentationFolder(STR_Documentation, product);
		}

		public static string GetProductDocumentationFolder(string rootFolder, ZenmeRixProduct product)
		{
			if (product == null)
				return String.Empty;
			return GetProductDocumentationFolder(rootFolder, product.ProductDocumentation);
		}

		public static string GetProductDocumentationFolder(string product)
		{
			return GetProductDocumentationFolder(STR_Documentation, product);
		}

		/// <summary>
		/// If the product string is rooted, Path.Combine ignores the documentation folder and
		/// returns it as-is.
		/// </summary>
		public static string GetProductDocumentationFolder(string rootFolder, string product)
		{
			string documentationFolder = GetDocumentationPath(rootFolder);
			return Path.Combine(documentationFolder, product);
		}

		public static string GetDocumentationFileName(ZenmeRixProduct product)
		{
			return String.Format("{0}{1}", product.Name, STR_XmlExtension);
		}

		/// <summary>
		/// Null product gives null, a missing file gives an empty string; callers such as
		/// RootedPath treat both as not found.
		/// </summary>
		public static string FindFileByProduct(ZenmeRixProduct product, string fileName)
		{
			if (product == null)
				return null;
			string folder = GetProductDocumentationFolder(product);
			string result = Path.Combine(folder, fileName);
			if (File.Exists(result))
				return result;
			return String.Empty;
		}

		/// <summary>
		/// Tries the products in ProductManager.Products order, so a file shared by two product
		/// folders resolves to the earlier product.
		/// </summary>
		public static string RootedPath(string fileName)
		{
			ZenmeRixProduct[] products = ProductManager.Products;
			int productsLength = products.Length;
			for (int i = 0; i < productsLength; i++)
			{
				string path = UserGuidePaths.FindFileByProduct(products[i], fileName);
				if ((path != null) && (path.Length > 0))
					return path;
			}
			return String.Empty;
		}

		/// <summary>
		/// Each of the three markers is checked separately because "!L~" and "!C~" do not contain
		/// "!~".
		/// </summary>
		public static bool IsPathWithInternal(string path)
		{
			return (path.IndexOf(STR_NotTilde) > -1) || (path.IndexOf(STR_NotLTilde) > -1) || (path.IndexOf(STR_NotCTilde) > -1);
		}

		public static bool IsUriFilePath(string path)
		{
			if ((path == null) || (path.Length == 0))
				return false;
			return path.StartsWith("file://");
		}

		/// <summary>
		/// Order matters: a file URI is first made local, an existing local file is returned as is,
		/// then product folders are searched, and the local path is returned unchanged if no folder
		/// holds it.
		/// </summary>
		public static string CompleteMediaPath(string path)
		{
			if ((path == null) || (path.Length == 0))
				return String.Empty;
			string localPath = path;
			if (IsUriFilePath(localPath))
			{
				System.Uri uri = new System.Uri(path);
				localPath = uri.LocalPath;
			}
			if (System.IO.File.Exists(localPath))
				return localPath;
			string result = RootedPath(localPath);
			if ((result == null) || (result.Length == 0))
				return localPath;
			return result;
		}

		/// <summary>
		/// Keeps the text after the last tilde: "abc~page.htm" becomes "page.htm"; a path without a
		/// tilde is returned unchanged.
		/// </summary>
		public static string ExtractFileName(string path)
		{
			int index = path.LastIndexOf(STR_Tilde);
			if (index > -1)
				return path.Substring(index + 1);
			return path;
		}

		public static string RootedHtmlPath(string file)
		{
			return RootedPath(ExtractFileName(file));
		}

		/// <summary>
		/// The name is fixed, so every call returns the same file in the temp folder.
		/// </summary>
		public static string GetTempFilePath()
		{
			string path = System.IO.Path.GetTempPath();
			return System.IO.Path.Combine(path, STR_TempFile);
		}

		public static string DocumentationPath
		{
			get {return GetDocumentationPath(STR_Documentation);}
		}

		public static string ZenmeRixPath
		{
			get {return System.IO.Path.Combine(DocumentationPath, "ZenmeRix");}
		}

		/// <summary>
		/// The classdoc XSLT lives in the ZenmeRix documentation folder, not in a product folder.
		/// </summary>
		public static string XslTransformFilePath
		{
			get {return System.IO.Path.Combine(ZenmeRixPath, STR_ClassdocXslt);}
		}
	}
}
