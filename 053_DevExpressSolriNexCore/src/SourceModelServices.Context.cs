using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// What the caret of the active document is in (a string or a comment), and the elements
	/// around others.
	/// </summary>
	public sealed partial class SourceModelServices
	{
		/// <summary>
		/// The string literal of the active file that holds the caret, or null.
		/// </summary>
		public TextString ActiveString
		{
			get
			{
				SourceFile file = ActiveSourceFile;
				if (file == null || file.TextStrings == null)
					return null;
				SourcePoint caret = SolriNex.Caret.SourcePoint;
				foreach (TextString textString in file.TextStrings)
					if (textString.Range.Contains(caret))
						return textString;
				return null;
			}
		}
		/// <summary>
		/// The comment of the active file that holds the caret, or null.
		/// </summary>
		public Comment ActiveComment
		{
			get
			{
				SourceFile file = ActiveSourceFile;
				if (file == null)
					return null;
				SourcePoint caret = SolriNex.Caret.SourcePoint;
				foreach (Comment comment in SourceModelUtils.GetComments(file))
					if (comment.Range.Contains(caret))
						return comment;
				return null;
			}
		}
		public bool InsideComment
		{
			get { return ActiveComment != null; }
		}
		/// <summary>
		/// Raises each element to its ancestor (or itself) that is a child of the innermost element
		/// holding both, so that the two are siblings; both stay as they are without one.
		/// </summary>
		public void GetParentsThatAreSiblings(LanguageElement first, LanguageElement second, out LanguageElement firstSibling, out LanguageElement secondSibling)
		{
			firstSibling = first;
			secondSibling = second;
			LanguageElement parent = GetCommonParent(first, second);
			if (parent == null)
				return;
			while (firstSibling != parent && firstSibling.Parent != parent)
				firstSibling = firstSibling.Parent;
			while (secondSibling != parent && secondSibling.Parent != parent)
				secondSibling = secondSibling.Parent;
		}
		public bool InsideClassInterfaceStructOrModule
		{
			get { return ActiveClassInterfaceStructOrModule != null; }
		}
		/// <summary>
		/// The innermost element that holds both (or is one of them), or null.
		/// </summary>
		public LanguageElement GetCommonParent(LanguageElement first, LanguageElement second)
		{
			return SourceModelUtils.GetCommonParent(first, second);
		}
		/// <summary>
		/// The type's name less a namespace that the file imports: "System.Text.StringBuilder"
		/// gives "StringBuilder" in a file with "using System.Text;".
		/// </summary>
		public string StripNamespace(SourceFile file, string typeName)
		{
			if (file == null || String.IsNullOrEmpty(typeName))
				return typeName;
			string imported = null;
			foreach (NamespaceReference reference in new ElementEnumerable(file, typeof(NamespaceReference), true))
			{
				string name = reference.Name;
				if (!String.IsNullOrEmpty(reference.AliasName) || !typeName.StartsWith(name + ".") || (imported != null && imported.Length >= name.Length))
					continue;
				string rest = typeName.Substring(name.Length + 1);
				int end = rest.IndexOf('<');
				if ((end < 0 ? rest : rest.Substring(0, end)).IndexOf('.') < 0)
					imported = name;
			}
			return imported == null ? typeName : typeName.Substring(imported.Length + 1);
		}
		/// <summary>
		/// Makes the type descend from the ancestor in its document: the ancestor takes the place
		/// of the type's ancestor class, or comes first before the interfaces it names, or follows
		/// its head (Inherits on the next line in Visual Basic).
		/// </summary>
		public void InheritType(TypeDeclaration type, TypeDeclaration ancestor)
		{
			SourceFile file = type == null || ancestor == null ? null : type.FileNode;
			TextDocument document = file == null ? null : SolriNex.Documents.GetTextDocument(file.FilePath);
			if (document == null)
				return;
			TypeReferenceExpression primary = type.PrimaryAncestorType;
			if (primary != null && primary.Resolve(new SourceTreeResolver()) is IInterfaceElement)
				document.InsertText(primary.Range.Start, ancestor.Name + ", ");
			else if (primary != null)
				document.SetText(primary.Range, ancestor.Name);
			else if (SolriNex.Language.IsBasic)
				document.InsertText(SourceModelUtils.GetTypeHeadEndPoint(type), Environment.NewLine + "Inherits " + ancestor.Name);
			else
				document.InsertText(SourceModelUtils.GetTypeHeadEndPoint(type), " : " + ancestor.Name);
		}
	}
}
