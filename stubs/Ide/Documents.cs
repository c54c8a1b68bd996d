// IDE stand-in (stubs/Ide): the automation model's open documents: each a text file held in a buffer, shown in one
// text window. Throws NotSupportedException only in the members that no caller of this tree calls (printing,
// extenders, new windows, undo and redo, documents of other kinds).
namespace IdeStandIn {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using EnvDTE;

	public class TextDocumentObject : TextDocument {
		DocumentObject _Parent;
		TextBuffer _Buffer;

		public TextDocumentObject(DocumentObject parent, TextBuffer buffer) {
			_Parent = parent;
			_Buffer = buffer;
			buffer.Document = this;
		}

		public TextBuffer Buffer { get { return _Buffer; } }
		public DocumentObject DocumentObject { get { return _Parent; } }

		public void ClearBookmarks() { _Buffer.ClearBookmarks(); }
		/// <summary>Bookmarks each line that holds a match.</summary>
		public bool MarkText(string Pattern, int vsFindOptionsValue = 0) {
			bool found = false;
			for (System.Text.RegularExpressions.Match match = TextSearch.Find(_Buffer, Pattern, vsFindOptionsValue & ~(int)vsFindOptions.vsFindOptionsFromStart, 0); match != null; match = TextSearch.Find(_Buffer, Pattern, vsFindOptionsValue & ~(int)vsFindOptions.vsFindOptionsFromStart, _Buffer.LineStart(_Buffer.LineOf(match.Index) + 1))) {
				_Buffer.SetBookmark(_Buffer.LineOf(match.Index), true);
				found = true;
				if (_Buffer.LineOf(match.Index) == _Buffer.LineCount - 1)
					break;
			}
			return found;
		}
		/// <summary>
		/// Tags is left as passed in this stub, unlike the IDE, which returns the tagged
		/// subexpressions of a regular-expression match in it; the replacement runs over the whole
		/// buffer, just as ReplaceText does.
		/// </summary>
		public bool ReplacePattern(string Pattern, string Replace, int vsFindOptionsValue, ref TextRanges Tags) { return ReplaceText(Pattern, Replace, vsFindOptionsValue); }
		public EditPoint CreateEditPoint(TextPoint TextPoint = null) {
			return new EditPointObject(this, TextPoint == null ? 0 : EditPointObject.OffsetOf(TextPoint));
		}
		public bool ReplaceText(string FindText, string ReplaceText, int vsFindOptionsValue = 0) {
			return TextSearch.ReplaceAll(_Buffer, FindText, ReplaceText, vsFindOptionsValue, 0, _Buffer.Length);
		}
		public void PrintOut() { throw new NotSupportedException(); }
		public DTE DTE { get { return _Parent.DTE; } }
		public Document Parent { get { return _Parent; } }
		public TextSelection Selection { get { return _Parent.TextSelection; } }
		public TextPoint StartPoint { get { return new EditPointObject(this, 0); } }
		public TextPoint EndPoint { get { return new EditPointObject(this, _Buffer.Length); } }
		public string Language { get { return _Parent.Language; } set { _Parent.Language = value; } }
		public string Type { get { return "Text"; } }
		public int IndentSize { get { return Editing.IndentSize; } }
		public int TabSize { get { return Editing.TabSize; } }
	}

	public class DocumentObject : Document {
		DteObject _Dte;
		TextDocumentObject _TextDocument;
		TextViewObject _View;
		TextSelectionObject _Selection;
		WindowObject _Window;
		string _FullName;
		string _Language;

		public DocumentObject(DteObject dte, string fullName, string text) {
			_Dte = dte;
			_FullName = System.IO.Path.GetFullPath(fullName);
			TextBuffer buffer = new TextBuffer(_FullName, text);
			buffer.Dirty = false;
			_TextDocument = new TextDocumentObject(this, buffer);
			_View = new TextViewObject(buffer);
			_Selection = new TextSelectionObject(_TextDocument, _View);
			_Window = new WindowObject(dte, this);
			_Language = LanguageOf(_FullName);
		}

		/// <summary>The IDE's language names, by file extension.</summary>
		static string LanguageOf(string fileName) {
			switch (System.IO.Path.GetExtension(fileName).ToLowerInvariant()) {
				case ".cs":
					return "CSharp";
				case ".vb":
					return "Basic";
				case ".cpp":
				case ".c":
				case ".h":
				case ".hpp":
					return "C/C++";
				case ".js":
					return "JScript";
				case ".xml":
				case ".config":
				case ".resx":
					return "XML";
				case ".xaml":
					return "XAML";
				case ".htm":
				case ".html":
				case ".aspx":
				case ".ascx":
				case ".master":
				case ".skin":
					return "HTML";
				case ".css":
					return "CSS";
				default:
					return "Plain Text";
			}
		}

		public TextBuffer Buffer { get { return _TextDocument.Buffer; } }
		public TextViewObject View { get { return _View; } }
		public TextDocumentObject TextDocument { get { return _TextDocument; } }
		public TextSelectionObject TextSelection { get { return _Selection; } }
		public WindowObject Window { get { return _Window; } }
		internal ProjectItemObject ProjectItemObject { get; set; }

		public void Activate() { _Dte.ActivateWindow(_Window); }
		/// <summary>
		/// vsSaveChangesPrompt shows no prompt in this stub, unlike the IDE, which asks the user
		/// whether to save. Here only vsSaveChangesYes writes the file, and both Prompt and No
		/// close the document without saving, so the default drops unsaved edits.
		/// </summary>
		public void Close(vsSaveChanges Save = vsSaveChanges.vsSaveChangesPrompt) {
			if (Save == vsSaveChanges.vsSaveChangesYes)
				this.Save();
			_Dte.CloseDocument(this);
		}
		public Window NewWindow() { throw new NotSupportedException(); }
		public bool Redo() { throw new NotSupportedException(); }
		public bool Undo() { throw new NotSupportedException(); }
		public vsSaveStatus Save(string FileName = "") {
			string path = String.IsNullOrEmpty(FileName) ? _FullName : FileName;
			File.WriteAllText(path, Buffer.Text);
			if (path == _FullName)
				Buffer.Dirty = false;
			_Dte.EventsObject.RaiseDocumentSaved(this);
			return vsSaveStatus.vsSaveSucceeded;
		}
		/// <summary>The text document, for the model kinds "TextDocument" and "" alike.</summary>
		public object Object(string ModelKind = "") {
			if (String.IsNullOrEmpty(ModelKind) || ModelKind == "TextDocument")
				return _TextDocument;
			return null;
		}
		public void PrintOut() { throw new NotSupportedException(); }
		public void ClearBookmarks() { Buffer.ClearBookmarks(); }
		public bool MarkText(string Pattern, int Flags = 0) { return _TextDocument.MarkText(Pattern, Flags); }
		public bool ReplaceText(string FindText, string ReplaceText, int Flags = 0) { return _TextDocument.ReplaceText(FindText, ReplaceText, Flags); }
		public DTE DTE { get { return _Dte; } }
		public string Kind { get { return Constants.vsDocumentKindText; } }
		public Documents Collection { get { return _Dte.DocumentsObject; } }
		public Window ActiveWindow { get { return _Window; } }
		public string FullName { get { return _FullName; } }
		/// <summary>The document's file was renamed: the document and its buffer take the new path.</summary>
		internal void Rename(string fullName) {
			_FullName = fullName;
			Buffer.FilePath = fullName;
		}
		public string Name { get { return System.IO.Path.GetFileName(_FullName); } }
		public string Path { get { return System.IO.Path.GetDirectoryName(_FullName) + System.IO.Path.DirectorySeparatorChar; } }
		public bool ReadOnly { get; set; }
		public bool Saved { get { return !Buffer.Dirty; } set { Buffer.Dirty = !value; } }
		public Windows Windows { get { return new WindowsObject(_Dte, new List<WindowObject> { _Window }); } }
		public ProjectItem ProjectItem { get { return ProjectItemObject; } }
		public object Selection { get { return _Selection; } }
		public object get_Extender(string ExtenderName) { throw new NotSupportedException(); }
		public object ExtenderNames { get { return new object[0]; } }
		public string ExtenderCATID { get { throw new NotSupportedException(); } }
		public int IndentSize { get { return Editing.IndentSize; } }
		public string Language { get { return _Language; } set { _Language = value; } }
		public int TabSize { get { return Editing.TabSize; } }
		public string Type { get { return "Text"; } }
	}

	public class DocumentsObject : Documents {
		DteObject _Dte;
		public DocumentsObject(DteObject dte) {
			_Dte = dte;
		}
		public IEnumerator GetEnumerator() { return _Dte.OpenDocuments.GetEnumerator(); }
		/// <summary>By 1-based index, by name or by full path.</summary>
		public Document Item(object index) {
			if (index is int)
				return _Dte.OpenDocuments[(int)index - 1];
			string name = Convert.ToString(index);
			foreach (DocumentObject document in _Dte.OpenDocuments)
				if (String.Equals(document.FullName, name, StringComparison.OrdinalIgnoreCase) || String.Equals(document.Name, name, StringComparison.OrdinalIgnoreCase))
					return document;
			throw new ArgumentException("No open document " + name);
		}
		public Document Add(string Kind) { throw new NotSupportedException(); }
		public void CloseAll(vsSaveChanges Save = vsSaveChanges.vsSaveChangesPrompt) {
			foreach (DocumentObject document in _Dte.OpenDocuments.ToArray())
				document.Close(Save);
		}
		public void SaveAll() {
			foreach (DocumentObject document in _Dte.OpenDocuments)
				document.Save();
		}
		public Document Open(string PathName, string Kind = "Auto", bool ReadOnly = false) {
			DocumentObject document = _Dte.OpenDocument(PathName);
			document.ReadOnly = ReadOnly;
			return document;
		}
		public DTE DTE { get { return _Dte; } }
		public DTE Parent { get { return _Dte; } }
		public int Count { get { return _Dte.OpenDocuments.Count; } }
	}
}
