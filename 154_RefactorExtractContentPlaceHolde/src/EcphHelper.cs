/*
 * A static helper that builds the ASP.NET markup needed to split a page into a master page and a
 * content page. It creates a Page directive that points a content page at a master page, a Master
 * directive carrying code-behind, Language and Inherits attributes, and an asp:ContentPlaceHolder
 * server control rendered to text. Unique placeholder ids and file names come from AspHelper,
 * scoped to a source file or a project. Once both pages exist and have been parsed,
 * LinkContentPlaceHolderName ties the placeholder id in the master to the matching id in the
 * content page and selects it. The class keeps no state.
 */
using System;
using System.IO;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

using DevExpress.Refactor.Core.ASP;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_ExtractContentPlaceHolder
{
	public sealed class EcphHelper
	{
		#region Constants
		private const string STR_AspContentPlaceHolder = "asp:ContentPlaceHolder";

		private const string STR_NewCodeFile = "NewCodeFile";
		private const string STR_NewMasterPageFile = "NewMasterPageFile";
		private const string STR_NewContentPlaceHolderId = "NewContentPlaceHolderId";

		private const string STR_AspPageDirective = "Page";
		private const string STR_AspMasterDirective = "Master";
		private const string STR_LanguageAttribute = "Language";
		private const string STR_InheritsAttribute = "Inherits";
		private const string STR_CodeFileAttribute = "CodeFile";
		private const string STR_IdAttribute = "id";
		private const string STR_RunAtAttribute = "runat";
		private const string STR_AspxExt = ".aspx";
		private const string STR_MasterPageExt = ".master";

		#endregion Constants

		#region Constructors
		/// <summary>
		/// Private, so only the static members are used.
		/// </summary>
		private EcphHelper()
		{
		}
		#endregion Constructors

		public static PageDirective CreatePageDirectiveForContentPage(string masterPageFileName, string codeFileName, string pageLngID)
		{
			PageDirective newPageDirective = new PageDirective();
			newPageDirective.Name = STR_AspPageDirective;
			newPageDirective.MasterPageFile = masterPageFileName;
			// CodeFile gets a language-specific code-behind name from AspHelper, while Inherits is
			// derived from the same codeFileName.
			newPageDirective.CodeFile = AspHelper.GetCodeBehindFileName(codeFileName, pageLngID);
			newPageDirective.AddAttribute(STR_LanguageAttribute, AspHelper.GetLanguageString(pageLngID));
			newPageDirective.AddAttribute(STR_InheritsAttribute, AspHelper.GetClassName(codeFileName));
			return newPageDirective;
		}

		public static ServerControlElement CreateContextPlaceHolderElement(string contentPlaceHolderId)
		{
			ServerControlElement newElement = new ServerControlElement();
			newElement.Name = STR_AspContentPlaceHolder;
			newElement.AddAttribute(STR_IdAttribute, contentPlaceHolderId);
			newElement.AddAttribute(STR_RunAtAttribute, "server");
			return newElement;
		}

		/// <summary>
		/// Returns an empty string for a null file. Otherwise it picks an id that is unique within
		/// that file and renders the tag through the string overload.
		/// </summary>
		public static string BuildContentPlaceHolder(SourceFile fileNode)
		{
			if (fileNode == null)
			{
				return String.Empty;
			}

			string contentPlaceHolderId = GetUniqueContentPlaceHolderId(fileNode);
			return EcphHelper.BuildContentPlaceHolder(contentPlaceHolderId);
		}

		/// <summary>
		/// Returns null, not an empty string, when the id is null or empty. Callers of the two
		/// overloads can therefore get either value on failure.
		/// </summary>
		public static string BuildContentPlaceHolder(string contentPlaceHolderId)
		{
			if (contentPlaceHolderId == null || contentPlaceHolderId.Length == 0)
			{
				return null;
			}

			AspElementBuilder builder = new AspElementBuilder();
			ServerControlElement contextPlaceHolder = EcphHelper.CreateContextPlaceHolderElement(contentPlaceHolderId);
			// A null parent puts the element at the builder's top level, so GenerateCode renders
			// just this one tag with its id and runat="server" attributes.
			builder.AddNode(null, contextPlaceHolder);
			return builder.GenerateCode();
		}

		public static string GetUniqueCodeFileName(ProjectElement project)
		{
			return AspHelper.GenerateUniqueBaseFileName(project, STR_NewCodeFile, STR_AspxExt);
		}

		/// <summary>
		/// Appends the first entry of the colon-separated extension list for the language to the
		/// whole input name, keeping any extension it already has. For example, "A.master" with a
		/// list "x:y" gives "A.masterx". A list with no colon yields the full list string.
		/// </summary>
		public static string GetMasterCodeBehindFileName(string codeFileName, string pageLngID)
		{
			string str = codeFileName;
			string supportedFileExtensions = SolriNex.Language.GetSupportedFileExtensions(pageLngID);

			string[] splittedExtensions = supportedFileExtensions.Split(new char[1] { ':' });
			string ext = splittedExtensions[0];

			return String.Format("{0}{1}", str, ext);
		}

		/// <summary>
		/// The uniqueness check is scoped to the given element, typically the page's SourceFile.
		/// </summary>
		public static string GetUniqueContentPlaceHolderId(LanguageElement scope)
		{
			string str = STR_NewContentPlaceHolderId;
			return AspHelper.GetUniqueTagId(scope, str);
		}

		public static string GetUniqueMasterPageFileName(ProjectElement project)
		{
			return AspHelper.GenerateUniqueBaseFileName(project, STR_NewMasterPageFile, STR_MasterPageExt);
		}

        /// <summary>
        /// CodeFile is the full name plus the language extension, while Inherits drops the
        /// extension first. So "A.master" gives a class name built from "A".
        /// </summary>
        public static AspDirective CreateMasterDirective(string codeFileName, string pageLngID)
		{
			AspDirective newDirective = new AspDirective();
			newDirective.Name = STR_AspMasterDirective;
			newDirective.AddAttribute(STR_CodeFileAttribute, EcphHelper.GetMasterCodeBehindFileName(codeFileName, pageLngID));
			newDirective.AddAttribute(STR_LanguageAttribute, AspHelper.GetLanguageString(pageLngID));
			newDirective.AddAttribute(STR_InheritsAttribute, AspHelper.GetClassName(Path.GetFileNameWithoutExtension(codeFileName)));
			return newDirective;
		}

		/// <summary>
		/// Does nothing if any argument is missing. Both paths must name files the project can find
		/// on disk, and both must already be parsed so their id attributes can be located.
		/// </summary>
		public static void LinkContentPlaceHolderName(ProjectElement project, string masterPath, string contentPath, string id)
		{
			if (project == null || SolriNex.StrUtil.IsNullOrEmpty(masterPath) || 
									SolriNex.StrUtil.IsNullOrEmpty(contentPath) || 
									SolriNex.StrUtil.IsNullOrEmpty(id))
			{
				return;
			}

			SourceFile masterFile = project.FindDiskFile(masterPath);
			SourceFile contentFile = project.FindDiskFile(contentPath);

			TextDocument masterDocument = masterFile.Document as TextDocument;
			TextDocument contentDocument = contentFile.Document as TextDocument;

			// Finds the id attribute of the placeholder in the master, and the
			// ContentPlaceHolderID reference in the content page. If either range is empty, the id
			// is not linked.
			SourceRange masterRange = AspHelper.GetElementIdRange(masterFile, id);
			SourceRange contentRange = AspHelper.GetElementContentPlaceHolderIdRange(contentFile, id);
			if (masterRange.IsEmpty || contentRange.IsEmpty)
			{
				return;
			}

			// Groups the two ranges, one in each file, into a single multi-document linked
			// identifier. Both documents are then invalidated so the link is redrawn.
			IMultiDocumentLinkedIdentifierContainter container = SolriNex.LinkedIdentifiers.NewMultiDocumentContainer();
			container.Add(new FileSourceRange(masterFile, masterRange));
			container.Add(new FileSourceRange(contentFile, contentRange));

			SolriNex.LinkedIdentifiers.Invalidate(masterDocument);
			SolriNex.LinkedIdentifiers.Invalidate(contentDocument);

			// The `as` cast can yield null. The placeholder id is selected in the content page
			// only when it is a TextDocument.
			if (contentDocument != null)
			{
				contentDocument.SelectText(contentRange);
			}
	   }
	}
}
