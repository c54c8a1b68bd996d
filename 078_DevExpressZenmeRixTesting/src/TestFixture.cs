/*
 * Builds an editor test environment from a marked-up test file, then compares what a test produced
 * against expected code. Setup reads the test file and splits it into one or more source files at
 * fileStart/fileEnd tags. It strips the `<<:name:>>` markers while recording where each one sat,
 * writes the stripped files, and adds them to a fresh test solution and project. Each file is
 * opened, and its markers become edit points, linked identifiers, text fields, caret and
 * selection. Teardown closes the document and solution and resets all shared state. The assert
 * helpers then find the Test and Result files or namespaces and compare their element trees, code
 * text, links and fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Text;
using System.IO;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Extensions;
using VSLangProj;
using CR = DevExpress.SolriNex.Core.SolriNex;

namespace DevExpress.ZenmeRix.Testing
{
	/// <summary>
	/// Abstract base for test fixtures. A derived class supplies the language and fixture name.
	/// SetUp and TearDown bracket each test: PrepareFile runs before the test body and CleanUpFile
	/// after it.
	/// </summary>
	public abstract class TestFixture : DevExpress.SolriNex.PlugInCore.StandardPlugIn
	{
		#region Private Members
		/// <summary>
		/// Marker names. Each is written in a test file wrapped in STR_MarkerPrefix and
		/// STR_MarkerSyffix, so caret appears as `&lt;&lt;:caret:&gt;&gt;`.
		/// </summary>
		private const string STR_CaretMarker = "caret";
		private const string STR_AnchorMarker = "anchor";
		private const string STR_TargetMarker = "target";
		private const string STR_LinkStartMarker = "linkStart";
		private const string STR_LinkEndMarker = "linkEnd";
		private const string STR_FieldStartMarker = "fieldStart";
		private const string STR_FieldEndMarker = "fieldEnd";
		/// <summary>
		/// fileStart is never searched alone: GetNextFile looks for the prefix plus this name
		/// without the suffix, so a quoted file name can sit before the closing `:&gt;&gt;`.
		/// </summary>
		private const string STR_FileStartMarker = "fileStart";
		private const string STR_FileEndMarker = "fileEnd";
		private const string STR_Marker = "marker";

		/// <summary>
		/// Prefix and suffix are joined around a marker name by FormatMarkerText. They are also
		/// searched separately when cutting a file into parts.
		/// </summary>
		private string STR_MarkerPrefix = "<<:";
		private string STR_MarkerSyffix = ":>>";

		/// <summary>
		/// Registered with the test framework in Initialize and disposed in Dispose.
		/// </summary>
		private TestProvider _TestProvider;
		private SourceFile _ActiveFileNode;
		private TextDocument _ActiveDocument;
		private TextView _ActiveView;
		private SolutionElement _ActiveSolution;
		/// <summary>
		/// Set when at least one link or field is created from markers. Reset by PrepareFile and
		/// CleanUpFile.
		/// </summary>
		private bool _ContainsLinks;
		private bool _ContainsFields;
		/// <summary>
		/// Maps a marker name such as caret, anchor or target to the EditPoint created for it. The
		/// table is shared across every file opened for one test, so only the first occurrence of
		/// each name is kept. The points are disposed in CleanUpFile.
		/// </summary>
		private Hashtable _Markers = new Hashtable();
		private TestSolution m_Solution;
		#endregion

		#region Constructor
		public TestFixture()
		{
			// Runs during base construction, so the FixtureName override is read before any
			// derived constructor body has run. The override must not depend on state that such a
			// body sets.
			Initialize();
		}

		private void Initialize()
		{
			// The provider is configured between BeginInit and EndInit calls on both this object
			// and the provider. Its name, registration and target are therefore all applied
			// together when initialization ends.
			_TestProvider = new TestProvider();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(_TestProvider)).BeginInit();

			_TestProvider.ProviderName = FixtureName;
			_TestProvider.Register = true;
			_TestProvider.Target = this;

			((System.ComponentModel.ISupportInitialize)(_TestProvider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

		#region Private Methods
		private bool IsOptionSet(AssertResultsOptions target, AssertResultsOptions option)
		{
			// True only when every bit of option is present in target. For example, with a
			// combined option, all of its component bits must be set.
			return ((target & option) == option);
		}

		private void SetActiveDocument(TextDocument document)
		{
			_ActiveDocument = document;
		}

		private void SetActiveView(TextView view)
		{
			_ActiveView = view;
		}

		private void SetFileNode(SourceFile node)
		{
			_ActiveFileNode = node;
		}

		private void SetSolution(SolutionElement solution)
		{
			_ActiveSolution = solution;
		}

		private void PositionCaretAndSelection()
		{
			bool hasCaretMarker = ContainsMarker(STR_CaretMarker);
			bool hasAnchorMarker = ContainsMarker(STR_AnchorMarker);

			// Position caret:
			if (hasCaretMarker)
			{
				EditPoint caretMarker;
				if (hasAnchorMarker)
				{
					caretMarker = GetMarker(STR_CaretMarker);
					EditPoint anchorMarker = GetMarker(STR_AnchorMarker);
					ActiveSelection.Set(anchorMarker.ToSourcePoint(), caretMarker.ToSourcePoint());
				}
				else
				{
					caretMarker = GetMarker(STR_CaretMarker);
					ActiveCaret.MoveTo(caretMarker.ToSourcePoint());
				}
			}
			else
				ActiveCaret.MoveTo(1, 1);
		}

		/// <summary>
		/// Turns one linkStart/linkEnd pair into a linked range. Ranges whose text is identical are
		/// added to the same list in linkLists. For example, two ranges both covering "count" are
		/// linked with each other, while a range covering "total" gets its own list. Negative
		/// indexes or missing storage or tables create nothing.
		/// </summary>
		private void CreateLink(ILinkedIdentifierStorage storage, Hashtable linkLists, int start, int end)
		{
			if (storage == null || linkLists == null || start < 0 || end < 0)
				return;

			// Set before the range is created, so ContainsLinks reports true as soon as any valid
			// pair was seen.
			_ContainsLinks = true;
			SourceRange range = new SourceRange(GetSourcePointFromIndex(start), GetSourcePointFromIndex(end));
			string linkedText = ActiveDocument.GetText(range);

			ILinkedIdentifierList list = linkLists[linkedText] as ILinkedIdentifierList;
			if (list == null)
			{
				list = storage.NewList();
				list.Options = LinkedIdentifierListOptions.TreatInsertionsPriorToIdentifierAsPartOfIdentifier;
				linkLists.Add(linkedText, list);
			}

			list.Add(range);
		}

		/// <summary>
		/// Creates a text field spanning a fieldStart/fieldEnd pair. Both indexes refer to the
		/// stripped file text, and the field is added to the active document's field collection.
		/// </summary>
		private void CreateField(int start, int end)
		{
			if (start < 0 || end < 0)
				return;

			_ContainsFields = true;
			SourcePoint startPoint = GetSourcePointFromIndex(start);
			SourcePoint endPoint = GetSourcePointFromIndex(end);
			EditPoint editStart = CR.EditPoints.New(ActiveDocument, startPoint);
			EditPoint editEnd = CR.EditPoints.New(ActiveDocument, endPoint);
			TextField field = new TextField(editStart, editEnd);
			ActiveDocument.TextFields.Add(field);
		}

		/// <summary>
		/// Converts a zero-based index into the stripped text into a SourcePoint. It adds 1 to get
		/// the position that EditPoints.New takes, and disposes the temporary edit point
		/// afterwards.
		/// </summary>
		private SourcePoint GetSourcePointFromIndex(int index)
		{
			EditPoint point = CR.EditPoints.New(ActiveDocument, index + 1);
			try
			{
				return point.ToSourcePoint();
			}
			finally
			{
				point.Dispose();
			}
		}

		private bool ContainsMarker(string text)
		{
			return _Markers.ContainsKey(text);
		}

		private string FormatMarkerText(string text)
		{
			return string.Format("{0}{1}{2}", STR_MarkerPrefix, text, STR_MarkerSyffix);
		}

		/// <summary>
		/// Returns null for a name that was never registered, so callers check ContainsMarker
		/// first.
		/// </summary>
		private EditPoint GetMarker(string text)
		{
			if (!ContainsMarker(text))
				return null;

			return (EditPoint)_Markers[text];
		}

		private void DeleteDirectory(string path)
		{
			DeleteDirectory(new DirectoryInfo(path));
		}

		/// <summary>
		/// Repeats the recursive delete, swallowing every exception, until the directory no longer
		/// exists. The method therefore returns only once the directory is gone.
		/// </summary>
		private void DeleteDirectory(DirectoryInfo info)
		{
			if (info == null)
				throw new ArgumentNullException("info");
			while (info.Exists)
			{
				try
				{
					info.Delete(true);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Picks the entry with the smallest index. Outputs -1 and an empty string when the list is
		/// null or empty.
		/// </summary>
		private void GetMinMarkerIndex(SortedList list, out int markerIndex, out string markerText)
		{
			markerIndex = -1;
			markerText = string.Empty;
			if (list == null)
				return;

			IList keys = list.GetKeyList();
			IList values = list.GetValueList();
			for (int i = 0; i < keys.Count; ++i)
			{
				int idx = (int)keys[i];
				if (i == 0 || idx < markerIndex)
				{
					markerIndex = idx;
					markerText = (string)values[i];
				}
			}
		}

		/// <summary>
		/// Finds, from position idx, the first occurrence of each marker kind, then returns the one
		/// that starts earliest. Different marker texts cannot start at the same position, so the
		/// SortedList never receives a duplicate key. File tags are not searched here because
		/// SeparateFiles has already removed them.
		/// </summary>
		private void GetNextMarkerIndex(string code, int idx, out int markerIndex, out string markerText)
		{
			markerIndex = -1;
			markerText = string.Empty;
			// An empty code string, or a start at or past the end, yields -1 and no marker.
			if (code == null || code.Length == 0 || idx >= code.Length)
				return;

			SortedList list = new SortedList();
			string marker = FormatMarkerText(STR_CaretMarker);
			int index = code.IndexOf(marker, idx);
			if (index >= 0)
				list.Add(index, STR_CaretMarker);
			marker = FormatMarkerText(STR_AnchorMarker);
			index = code.IndexOf(marker, idx);
			if (index >= 0)
				list.Add(index, STR_AnchorMarker);
			marker = FormatMarkerText(STR_TargetMarker);
			index = code.IndexOf(marker, idx);
			if (index >= 0)
				list.Add(index, STR_TargetMarker);
			marker = FormatMarkerText(STR_LinkStartMarker);
			index = code.IndexOf(marker, idx);
			if (index >= 0)
				list.Add(index, STR_LinkStartMarker);
			marker = FormatMarkerText(STR_LinkEndMarker);
			index = code.IndexOf(marker, idx);
			if (index >= 0)
				list.Add(index, STR_LinkEndMarker);
			marker = FormatMarkerText(STR_FieldStartMarker);
			index = code.IndexOf(marker, idx);
			if (index >= 0)
				list.Add(index, STR_FieldStartMarker);
			marker = FormatMarkerText(STR_FieldEndMarker);
			index = code.IndexOf(marker, idx);
			if (index >= 0)
				list.Add(index, STR_FieldEndMarker);
			marker = FormatMarkerText(STR_Marker);
			index = code.IndexOf(marker, idx);
			if (index >= 0)
				list.Add(index, STR_Marker);

			GetMinMarkerIndex(list, out markerIndex, out markerText);
		}

		/// <summary>
		/// Scans the whole text for markers in order. After each hit it resumes just past that
		/// marker's full formatted text. The result maps original (unstripped) indexes to marker
		/// names, ascending. For example, in "a&lt;&lt;:caret:&gt;&gt;b" caret is recorded at index
		/// 1 and scanning resumes at index 12.
		/// </summary>
		private SortedList GetMarkerIndexes(string code)
		{
			SortedList markerIndexes = new SortedList();

			string text; int index;
			int startFrom = 0;
			while (true)
			{
				GetNextMarkerIndex(code, startFrom, out index, out text);
				if (index < 0 || text == null || text.Length == 0)
					break;
				markerIndexes.Add(index, text);
				startFrom = index + FormatMarkerText(text).Length;
			}
			return markerIndexes;
		}

		/// <summary>
		/// Deletes any existing file at filePath, writes fileCode with every marker removed, and
		/// returns where each marker was. Keys have the form "position.n". Position is the marker's
		/// index in the stripped text, and n counts markers that landed on the same position.
		/// </summary>
		private NameValueCollection PrepareTestFile(string filePath, string fileCode)
		{
			if (File.Exists(filePath))
				File.Delete(filePath);

			NameValueCollection markers = new NameValueCollection();
			Hashtable keys = new Hashtable();
			int start;
			string marker;
			SortedList list = GetMarkerIndexes(fileCode);
			IList keyList = list.GetKeyList();
			IList valueList = list.GetValueList();

			// Deleted existing markers from file code
			int removedMarkersLength = 0;
			StringBuilder codeBuilder = new StringBuilder(fileCode);
			int keyCount = keyList.Count;
			for(int i = 0; i < keyCount; ++i)
			{
				// Subtracting the length of the markers already removed converts the original
				// index into an index in the stripped text.
				start = (int)keyList[i] - removedMarkersLength;
				marker = FormatMarkerText((string)valueList[i]);
				int markerLength = marker.Length;
				codeBuilder.Remove(start, markerLength);

				// Adjacent markers collapse to one stripped position, so they get increasing
				// suffixes. In "a<<:fieldStart:>><<:fieldEnd:>>b", fieldStart is at 1 and becomes
				// key "1.1". fieldEnd is originally at 17; minus the 16 removed characters that is
				// 1 again, so its key becomes "1.2".
				int repeatCount = 0;
				string markerKey;
				do
				{
					repeatCount++;
					markerKey = string.Format("{0}.{1}", start, repeatCount);
				} while (keys.ContainsKey(markerKey));

				keys.Add(markerKey, markerKey);
				markers.Add(markerKey, (string)valueList[i]);

				removedMarkersLength += markerLength;
			}
			// Written with the same code page that SeparateFiles uses when reading the test file.
			using (StreamWriter writer = new StreamWriter(filePath, false, Encoding.GetEncoding(1252)))
			{
				writer.Write(codeBuilder.ToString());
				writer.Flush();
			}

			return markers;
		}

		/// <summary>
		/// Keeps the directory of basePath. It uses newName's extension if newName has one,
		/// otherwise basePath's extension. For example, base "C:\t\Sample.cs" with "Helper" gives
		/// "C:\t\Helper.cs", and with "Helper.vb" gives "C:\t\Helper.vb".
		/// </summary>
		private string ChangeFileName(string basePath, string newName)
		{
			string baseExt = Path.GetExtension(basePath);
			string baseDir = Path.GetDirectoryName(basePath);

			string ext = Path.GetExtension(newName);
			string nameWithoutExt = Path.GetFileNameWithoutExtension(newName);

			if (ext != null && ext.Length > 0)
				baseExt = ext;
			string name = string.Format("{0}{1}", nameWithoutExt, baseExt);
			return Path.Combine(baseDir, name);
		}

		/// <summary>
		/// Returns the trimmed text between the first two double quotes, or an empty string if
		/// there is no quoted part. For example, ` "Foo.cs"` gives "Foo.cs".
		/// </summary>
		private string GetFileName(string text)
		{
			if (CR.StrUtil.IsNullOrEmpty(text))
				return string.Empty;

			string quote="\"";
			int index1 = text.IndexOf(quote, 0);
			if (index1 < 0)
				return string.Empty;
			index1 += quote.Length;

			int index2 = text.IndexOf(quote, index1);
			if (index2 < 0)
				return string.Empty;

			string fileName = text.Substring(index1, index2-index1);
			return fileName.Trim();
		}

		/// <summary>
		/// Reads the next block of the form `&lt;&lt;:fileStart
		/// "name":&gt;&gt;code&lt;&lt;:fileEnd:&gt;&gt;` at or after idx. On success, idx moves
		/// past the end tag so the next call continues from there. It returns false once no further
		/// complete block exists.
		/// </summary>
		private bool GetNextFile(string code, ref int idx, out string fileName, out string fileCode)
		{
			fileName = string.Empty;
			fileCode = string.Empty;

			string tagStart = STR_MarkerPrefix + STR_FileStartMarker;
			string tagEnd = FormatMarkerText(STR_FileEndMarker);

			idx = code.IndexOf(tagStart, idx);
			if (idx < 0)
				return false;
			// Both the closing suffix of the start tag and the end tag are searched from the start
			// tag's position, so the file name ends at the first `:>>` after fileStart.
			int tagStartEnd = code.IndexOf(STR_MarkerSyffix, idx);
			int tagEndStart = code.IndexOf(tagEnd, idx);
			if (tagStartEnd < 0 || tagEndStart < 0)
				return false;

			// get file name - location between start tag markers
			int index1 = idx + tagStart.Length;
			int index2 = tagStartEnd + STR_MarkerSyffix.Length;
			string fileInfo = code.Substring(index1, tagStartEnd-index1);
			fileName = GetFileName(fileInfo);

			// get file code - all text between start and end tags
			fileCode = code.Substring(index2, tagEndStart - index2);

			idx = tagEndStart + tagEnd.Length;

			return true;
		}

		/// <summary>
		/// Reads the test file and splits it into the code of each contained file plus the path
		/// each should be written to. Without any fileStart tag, the whole text is returned as one
		/// file at the original path.
		/// </summary>
		private string[] SeparateFiles(string filePath, out string[] createdFilePaths)
		{
			string tagStart = STR_MarkerPrefix + STR_FileStartMarker;

			string code;
			using (StreamReader reader = new StreamReader(filePath, Encoding.GetEncoding(1252)))
				code = reader.ReadToEnd();

			if (code.IndexOf(tagStart) < 0)
			{
				createdFilePaths = new string[] {filePath};
				return new string[]{code};
			}

			ArrayList fileCodeList = new ArrayList();
			ArrayList filePathList = new ArrayList();
			int index = 0;
			int idx = 0;
			string fileName, fileCode;
			string testFileName = string.Empty, testFileCode = string.Empty;
			while (GetNextFile(code, ref idx, out fileName, out fileCode))
			{
				string baseName = Path.GetFileNameWithoutExtension(filePath);
				string newName = fileName;
				// Unnamed blocks are numbered after the test file's base name. For Sample.cs, the
				// first and second unnamed blocks become Sample1.cs and Sample2.cs.
				if (CR.StrUtil.IsNullOrEmpty(newName))
				{
					index++;
					newName = string.Format("{0}{1}", baseName, index);
				}
					
				// A block named exactly "Test" (without an extension) is held back and appended
				// last. It is therefore opened last in OpenTestFiles and ends up as the active
				// document.
				if (newName == "Test")
				{
					testFileName = ChangeFileName(filePath, newName);
					testFileCode = fileCode;
				}
				else
				{
					fileCodeList.Add(fileCode);
					filePathList.Add(ChangeFileName(filePath, newName));
				}
			}
			if (!CR.StrUtil.IsNullOrEmpty(testFileName))
			{
				fileCodeList.Add(testFileCode);
				filePathList.Add(testFileName);
			}
			createdFilePaths = (string[])filePathList.ToArray(typeof(string));
			return (string[])fileCodeList.ToArray(typeof(string));
		}

		/// <summary>
		/// Splits the test file, then writes each part stripped of markers. The returned marker
		/// collections line up by index with createdFilePaths.
		/// </summary>
		private NameValueCollection[] PrepareTestFiles(string testFilePath, out string[] createdFilePaths)
		{
			string[] fileCodes = SeparateFiles(testFilePath, out createdFilePaths);
			int length = createdFilePaths.Length;
			NameValueCollection[] list = new NameValueCollection[length];
			for (int i = 0; i < length; ++i)
				list[i] = PrepareTestFile(createdFilePaths[i], fileCodes[i]);
			return list;
		}

		private bool MarkerIsLink(string markerText)
		{
			return (MarkerIsLinkStart(markerText) || MarkerIsLinkEnd(markerText));
		}

		private bool MarkerIsLinkStart(string markerText)
		{
			return markerText == STR_LinkStartMarker;
		}

		private bool MarkerIsLinkEnd(string markerText)
		{
			return markerText == STR_LinkEndMarker;
		}

		private bool MarkerIsField(string markerText)
		{
			return (MarkerIsFieldStart(markerText) || MarkerIsFieldEnd(markerText));
		}

		private bool MarkerIsFieldStart(string markerText)
		{
			return markerText == STR_FieldStartMarker;
		}

		private bool MarkerIsFieldEnd(string markerText)
		{
			return markerText == STR_FieldEndMarker;
		}

		/// <summary>
		/// Applies one file's recorded markers to the active document, in ascending position order.
		/// Plain "marker" entries drop a document marker. linkStart/linkEnd and fieldStart/fieldEnd
		/// must alternate and become links and fields; a nested start or an unmatched end throws.
		/// Links and fields are tracked separately, so they may overlap. A start with no later end
		/// creates nothing. Any other name becomes a named EditPoint in _Markers.
		/// </summary>
		private void CreateMarkers(NameValueCollection markers)
		{
			if (markers == null || markers.Count == 0)
				return;

			int linkStartIndex = -1;
			int fieldsStartIndex = -1;

			ILinkedIdentifierStorage storage = CR.LinkedIdentifiers.GetStorage(this.ActiveDocument);
			Hashtable linkLists = new Hashtable();

			for (int i = 0; i < markers.Count; ++i)
			{
				string key = markers.Keys[i];
				string value = markers.GetValues(i)[0];

				// remove repeat count from code
				int index = key.IndexOf('.');
				// Keys are "position.n" from PrepareTestFile. Only the part before the dot is a
				// position.
				int startIndex = index >= 0 ? int.Parse(key.Substring(0, index)) : int.Parse(key);

				if (value == STR_Marker)
				{
					CR.Markers.Drop(this.ActiveDocument, GetSourcePointFromIndex(startIndex));
					continue;
				}

				if (MarkerIsLinkStart(value))
				{
					if (linkStartIndex >= 0)
						throw new InvalidOperationException("A <<:linkStart:>> tag was found but <<:linkEnd:>> was expected.");

					// Found link start tag. Set link Start pos.
					linkStartIndex = startIndex;
					continue;
				}

				if (MarkerIsLinkEnd(value))
				{
					if (linkStartIndex < 0)
						throw new InvalidOperationException("A <<:linkEnd:>> tag was found without a matching <<:linkStart:>> tag.");

					CreateLink(storage, linkLists, linkStartIndex, startIndex);
					linkStartIndex = -1;
					continue;
				}

				if (MarkerIsFieldStart(value))
				{
					if (fieldsStartIndex >= 0)
						throw new InvalidOperationException("A <<:fieldStart:>> tag was found but <<:fieldEnd:>> was expected.");

					// Found field start tag. Set field Start pos.
					fieldsStartIndex = startIndex;
					continue;
				}

				if (MarkerIsFieldEnd(value))
				{
					if (fieldsStartIndex < 0)
						throw new InvalidOperationException("A <<:fieldEnd:>> tag was found without a matching <<:fieldStart:>> tag.");

					CreateField(fieldsStartIndex, startIndex);
					fieldsStartIndex = -1;
					continue;
				}

				if (!MarkerIsLink(value) && !MarkerIsField(value) && !ContainsMarker(value))
				{
					// Only the first occurrence of a name across all opened files is kept. Later
					// duplicates are skipped, so Add never sees an existing key.
					EditPoint point = CR.EditPoints.New(ActiveDocument, startIndex+1, true, value);
					_Markers.Add(value, point);
				}
			}
		}

		/// <summary>
		/// Returns the text of line up to the first differing character, followed by "&lt;---" and
		/// what was expected. For example, line "int a;" against "int b;" gives "int
		/// &lt;---Expected b but was a.". It returns an empty string when one line is a prefix of
		/// the other.
		/// </summary>
		private string GetLinesDifference(string line, string expectedLine, bool ignoreCase)
		{
			int minLength = Math.Min(line.Length, expectedLine.Length);
			for (int i=0; i < minLength; ++i)
			{
				char ch = line[i];
				if (String.Compare(ch.ToString(), expectedLine[i].ToString(), ignoreCase) != 0)
				{
					return line.Substring(0, i) + "<---" + string.Format("Expected {0} but was {1}.\r\n", expectedLine[i], line[i]);
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Reports a line-count mismatch first. Otherwise it reports the first differing line,
		/// numbered from 1, with a character-level pointer from GetLinesDifference. Returns an
		/// empty string when all lines match.
		/// </summary>
		private string GetDifference(string text, string expectedText, bool ignoreCase)
		{
			string[] linesFirst = CR.StrUtil.SplitLines(text);
			string[] linesSecond = CR.StrUtil.SplitLines(expectedText);

			if (linesFirst.Length != linesSecond.Length)
			{
				return string.Format("Expected {0} lines but was {1}.", linesSecond.Length, linesFirst.Length);
			}

			for (int i = 0; i < linesFirst.Length; ++i)
			{
				if (String.Compare(linesFirst[i], linesSecond[i], ignoreCase) != 0)
				{
					string difference = GetLinesDifference(linesFirst[i], linesSecond[i], ignoreCase);
					return string.Format("Lines {0} are different.\r\nExpected:\r\n{1}\r\nBut was\r\n{2}\r\n{3}", (i + 1), linesSecond[i], linesFirst[i], difference);
				}
			}
			return string.Empty;
		}

		private ILinkedIdentifier[] GetLinksFromElement(LanguageElement value)
		{
			TextDocument document = value.Document as TextDocument;
			Assert.IsNotNull(document, "document is null");

			return CR.LinkedIdentifiers.Find(document, value.Range);
		}

		/// <summary>
		/// Collects the fields whose start or end lies inside the element's range. A field only
		/// partly inside is therefore included. Returns an empty array when the document has no
		/// field collection.
		/// </summary>
		private TextField[] GetFieldsFromElement(LanguageElement value)
		{
			TextDocument document = value.Document as TextDocument;
			Assert.IsNotNull(document, "document is null");

			TextFields allFields = document.TextFields;
			if (allFields == null)
				return new TextField[0];

			ArrayList list = new ArrayList();
			for (int i = 0; i < allFields.Count; ++i)
			{
				TextField field = allFields[i];
				SourceRange fieldRange = field.Range;
				SourceRange elementRange = value.Range;
				if (!elementRange.Contains(fieldRange.Start) && !value.Range.Contains(fieldRange.End))
					continue;

				list.Add(field);
			}

			return (TextField[])list.ToArray(typeof(TextField));
		}

		/// <summary>
		/// Removes every whitespace character, not just leading and trailing ones. For example, "a
		/// b\r\n c" becomes "abc".
		/// </summary>
		private string TrimAllWhiteSpaces(string text)
		{
			string result = string.Empty;
			if (text == null || text.Length == 0)
				return result;

			int length = text.Length;
			for (int i = 0; i < length; ++i)
			{
				if (!Char.IsWhiteSpace(text[i]))
					result += text[i];
			}
			return result;
		}

		private void AssertCodeIsEqual(LanguageElement value, LanguageElement expectedValue, AssertResultsOptions options)
		{
			AssertCodeIsEqual(value, expectedValue, true, options);
		}

		/// <summary>
		/// Compares whole lines of source text. When useElementRange is false and both elements are
		/// delimiter-capable blocks, only the code inside their blocks is compared. Lines are taken
		/// from the range's start line for its height, so text outside the range on those lines is
		/// included. The IgnoreCase and IgnoreWhiteSpaces options are applied to both texts before
		/// the equality assertion.
		/// </summary>
		private void AssertCodeIsEqual(LanguageElement value, LanguageElement expectedValue, bool useElementRange, AssertResultsOptions options)
		{
			Assert.IsNotNull(value, "value is null");
			Assert.IsNotNull(expectedValue, "expectedValue is null");

			SourceRange valueRange = value.Range;
			SourceRange expectedValueRange = expectedValue.Range;

			if (!useElementRange)
				if (value is DelimiterCapableBlock && expectedValue is DelimiterCapableBlock)
				{
					valueRange = ((DelimiterCapableBlock)value).BlockCodeRange;
					expectedValueRange = ((DelimiterCapableBlock)expectedValue).BlockCodeRange;
				}
			
			// No need to format file here. Because it was formated while creation.
			TextDocument valueDocument = value.Document as TextDocument;
			TextDocument expectedValueDocument = expectedValue.Document as TextDocument;

			Assert.IsNotNull(valueDocument, "value TextDocument is null");
			Assert.IsNotNull(expectedValueDocument, "expected value TextDocument is null");

			string[] lines = valueDocument.GetLines(valueRange.Start.Line, valueRange.Height);
			string text = CR.StrUtil.JoinLines(lines);
			string[] expectedLines = expectedValueDocument.GetLines(expectedValueRange.Start.Line, expectedValueRange.Height);
			string expectedText = CR.StrUtil.JoinLines(expectedLines);

			if (IsOptionSet(options, AssertResultsOptions.IgnoreCase))
			{
				text = text.ToLower();
				expectedText = expectedText.ToLower();
			}

			if (IsOptionSet(options, AssertResultsOptions.IgnoreWhiteSpaces))
			{
				text = TrimAllWhiteSpaces(text);
				expectedText = TrimAllWhiteSpaces(expectedText);
			}

			Assert.AreEqual(text, expectedText, ResultFormatOptions.Default);
		}

		private void AssertTypesAreEqual(object value, object expectedValue)
		{
			Assert.IsNotNull(value, "value is null");
			Assert.IsNotNull(expectedValue, "expectedValue is null");

			Assert.AreEqual(value.GetType().FullName, expectedValue.GetType().FullName);
		}

		/// <summary>
		/// Recursively compares two element trees. At each node it checks type names, optionally
		/// compares code, then recurses into detail nodes and child nodes pairwise by index.
		/// </summary>
		private void AssertElementsAreEqual(LanguageElement value, LanguageElement expectedValue, AssertResultsOptions options)
		{
			Assert.IsNotNull(value, "value is null");
			Assert.IsNotNull(expectedValue, "expectedValue is null");

			AssertTypesAreEqual(value, expectedValue);

			if (IsOptionSet(options, AssertResultsOptions.CompareCode))
				AssertCodeIsEqual(value, expectedValue, options);

			// When the detail node counts differ, a code comparison with default options runs
			// first. Where the code differs, the mismatch is therefore reported as text.
			if (value.DetailNodeCount != expectedValue.DetailNodeCount)
				AssertCodeIsEqual(value, expectedValue, AssertResultsOptions.Default);
			for (int i = 0; i < value.DetailNodeCount; i++)
				AssertElementsAreEqual((LanguageElement)(value.DetailNodes[i]), (LanguageElement)(expectedValue.DetailNodes[i]), options);

			AssertChildrenAreEqual(value, expectedValue, options);
		}

		private void AssertChildrenAreEqual(LanguageElement value, LanguageElement expectedValue, AssertResultsOptions options)
		{
			Assert.IsNotNull(value, "value is null");
			Assert.IsNotNull(expectedValue, "expectedValue is null");

			if (value.NodeCount != expectedValue.NodeCount)
				AssertCodeIsEqual(value, expectedValue, AssertResultsOptions.Default);

			for (int i = 0; i < value.NodeCount; i++)
				AssertElementsAreEqual((LanguageElement)value.Nodes[i], (LanguageElement)expectedValue.Nodes[i], options);
		}

		private SourceRange AdjustSourceRangeLines(SourceRange range, int lineAdjustment)
		{
			return new SourceRange(
				range.Start.Line + lineAdjustment, 
				range.Start.Offset,
				range.End.Line + lineAdjustment, 
				range.End.Offset);
		}

		/// <summary>
		/// Requires equal field counts, then requires every expected field to have an actual field
		/// with the same text and the same range. Ranges are compared relative to each element's
		/// start line. Matches are not consumed, so one actual field can satisfy several expected
		/// ones.
		/// </summary>
		private void AssertFieldsAreEqual(LanguageElement value, LanguageElement expectedValue)
		{
			Assert.IsNotNull(value, "value is null");
			Assert.IsNotNull(expectedValue, "expectedValue is null");

			// No need to format file here. Because it was formated while creation.
			TextField[] valueFields = GetFieldsFromElement(value);
			Assert.IsNotNull(valueFields, "valueFields is null");
			TextField[] expectedValueFields = GetFieldsFromElement(expectedValue);
			Assert.IsNotNull(expectedValueFields, "expectedValueFields is null");

			Assert.AreEqual(
				valueFields.Length, expectedValueFields.Length, 
				"TextFields counts are different. Expected {0} but was {1}.", expectedValueFields.Length, valueFields.Length);

			if (valueFields.Length == 0 && expectedValueFields.Length == 0)
				return;

			for (int expectedFieldIndex = 0; expectedFieldIndex < expectedValueFields.Length; ++expectedFieldIndex)
			{
				TextField expectedField = expectedValueFields[expectedFieldIndex];
				string expectedFieldText = expectedField.Text;
				SourceRange expectedRange = AdjustSourceRangeLines(expectedField.Range, -expectedValue.StartLine);
				bool isSuccess = false;
				for (int fieldIndex = 0; fieldIndex < valueFields.Length; ++fieldIndex)
				{
					TextField field = valueFields[fieldIndex];
					string fieldText = field.Text;
					SourceRange range = AdjustSourceRangeLines(field.Range, -value.StartLine);
					isSuccess = (range == expectedRange && fieldText == expectedFieldText);
					if (isSuccess)
						break;
				}
				// Adding value.StartLine back reports the expected position in the actual
				// document's line numbers.
				Assert.IsTrue(isSuccess, "Could not find a field with Range = {0} and Text = '{1}'.", AdjustSourceRangeLines(expectedRange, value.StartLine), expectedFieldText);
			}
		}

		/// <summary>
		/// Same matching scheme as AssertFieldsAreEqual, applied to linked identifiers found within
		/// each element's range.
		/// </summary>
		private void AssertLinksAreEqual(LanguageElement value, LanguageElement expectedValue)
		{
			Assert.IsNotNull(value, "value is null");
			Assert.IsNotNull(expectedValue, "expectedValue is null");

			// No need to format file here. Because it was formated while creation.
			ILinkedIdentifier[] valueLinks = GetLinksFromElement(value);
			Assert.IsNotNull(valueLinks, "valueLinks is null");
			ILinkedIdentifier[] expectedValueLinks = GetLinksFromElement(expectedValue);
			Assert.IsNotNull(expectedValueLinks, "expectedValueLinks is null");

			Assert.AreEqual(
				valueLinks.Length, expectedValueLinks.Length, 
				"Link counts are different. Expected {0} but was {1}.", expectedValueLinks.Length, valueLinks.Length);

			if (valueLinks.Length == 0 && expectedValueLinks.Length == 0)
				return;

			for (int expectedLinkIndex = 0; expectedLinkIndex < expectedValueLinks.Length; ++expectedLinkIndex)
			{
				ILinkedIdentifier expectedLink = expectedValueLinks[expectedLinkIndex];
				string expectedLinkText = expectedLink.Text;
				SourceRange expectedRange = AdjustSourceRangeLines(expectedLink.Range, -expectedValue.StartLine);
				bool isSuccess = false;
				for (int linkIndex = 0; linkIndex < valueLinks.Length; ++linkIndex)
				{
					ILinkedIdentifier link = valueLinks[linkIndex];
					string linkText = link.Text;
					SourceRange range = AdjustSourceRangeLines(link.Range, -value.StartLine);
					isSuccess = (range == expectedRange && linkText == expectedLinkText);
					if (isSuccess)
						break;
				}
				Assert.IsTrue(isSuccess, "Could not find a link with Range = {0} and Text = '{1}'.",
					AdjustSourceRangeLines(expectedRange, value.StartLine), expectedLinkText);
			}
		}

		/// <summary>
		/// Searches every namespace in the file and returns the first whose name matches exactly,
		/// or null.
		/// </summary>
		private Namespace FindNamespace(SourceFile scope, string name)
		{
			foreach (Namespace ns in scope.AllNamespaces)
				if (ns.Name == name)
					return ns;
			return null;
		}

		private bool FindFile(string name, out SourceFile file)
		{
			return FindFile(name, out file, true);
		}

		/// <summary>
		/// Looks through all open text documents and returns the first whose file name equals name,
		/// ignoring case. With cropExtension the extension is dropped before comparing, so "test"
		/// matches "Test.cs". An empty name finds nothing.
		/// </summary>
		private bool FindFile(string name, out SourceFile file, bool cropExtension)
		{
			file = null;
			if (CR.StrUtil.IsNullOrEmpty(name))
				return false;

			foreach (TextDocument document in CR.Documents.AllTextDocuments)
			{
				SourceFile sourceFile = document.FileNode;
				if (sourceFile != null)
				{
					string fileName = cropExtension ? 
						Path.GetFileNameWithoutExtension(sourceFile.Name) : 
						Path.GetFileName(sourceFile.Name);
					if (string.Compare(fileName, name, true) == 0)
					{
						file = sourceFile;
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Records each field's range using tab columns instead of character offsets. Untabify can
		/// then recreate the fields at the same visual positions after tabs become spaces.
		/// </summary>
		private SourceRangeCollection GetAllFields(TextDocument document)
		{
			SourceRangeCollection list = new SourceRangeCollection();
			if (document == null)
				return list;

			for (int i = 0; i < document.TextFields.Count; ++i)
			{
				SourceRange range = document.TextFields[i].Range;
				int startTabCol = document.OffsetToTabColumn(range.Start.Line, range.Start.Offset);
				int endTabCol = document.OffsetToTabColumn(range.End.Line, range.End.Offset);
				list.Add(new SourceRange(range.Start.Line, startTabCol, range.End.Line, endTabCol));
			}
			return list;
		}

		/// <summary>
		/// Records every link in the document as tab-column ranges, for the same reason as
		/// GetAllFields.
		/// </summary>
		private SourceRangeCollection GetAllLinks(TextDocument document)
		{
			SourceRangeCollection list = new SourceRangeCollection();
			if (document == null)
				return list;

			ILinkedIdentifier[] links = CR.LinkedIdentifiers.Find(document, document.Range);
			if (links == null)
				return list;

			for (int i=0; i<links.Length; ++i)
			{
				SourceRange range = links[i].Range;
				int startTabCol = document.OffsetToTabColumn(range.Start.Line, range.Start.Offset);
				int endTabCol = document.OffsetToTabColumn(range.End.Line, range.End.Offset);
				list.Add(new SourceRange(range.Start.Line, startTabCol, range.End.Line, endTabCol));
			}
			return list;
		}

		private void RestoreFields(TextDocument document, SourceRangeCollection ranges)
		{
			if (document == null || ranges == null)
				return;

			int count = ranges.Count;
			for (int i = 0; i < count; ++i)
			{
				EditPoint editStart = CR.EditPoints.New(document, ranges[i].Start);
				EditPoint editEnd = CR.EditPoints.New(document, ranges[i].End);
				TextField field = new TextField(editStart, editEnd);
				document.TextFields.Add(field);
			}
		}

		/// <summary>
		/// All restored ranges go into a single new list, so after restoring they form one linked
		/// group. The grouping by text done in CreateLink is not preserved.
		/// </summary>
		private void RestoreLinks(TextDocument document, SourceRangeCollection ranges)
		{
			if (document == null || ranges == null || ranges.Count == 0)
				return;

			ILinkedIdentifierStorage storage = CR.LinkedIdentifiers.GetStorage(document);
			ILinkedIdentifierList list = storage.NewList(LinkedIdentifierListOptions.TreatInsertionsPriorToIdentifierAsPartOfIdentifier);
			int count = ranges.Count;
			for (int i = 0; i < count; ++i)
				list.Add(ranges[i]);
		}
		#endregion

		#region Protected Methods
		public SourceFile FindTestFile()
		{
			SourceFile file;
			if (!FindFile("Test", out file))
				return null;
			return file;
		}

		public SourceFile FindResultFile()
		{
			SourceFile file;
			if (!FindFile("Result", out file))
				return null;
			return file;
		}

		protected void AssertResults()
		{
			AssertResults(AssertResultsOptions.Default);
		}

		/// <summary>
		/// Compares the Test and Result files when both are open. Otherwise it compares the Test
		/// and Result namespaces inside the active file. CompareElements takes precedence over
		/// CompareCode. With neither option set, nothing is compared.
		/// </summary>
		protected void AssertResults(AssertResultsOptions options)
		{
			SourceFile testFile = null, resultFile = null;
			bool bothFilesExist = FindFile("Test", out testFile) && FindFile("Result", out resultFile);
			if (!bothFilesExist)
			{
				Namespace test = FindNamespace(this.ActiveFileNode, "Test");
				Assert.IsNotNull(test, "Could not locate \"Test\"");

				Namespace result = FindNamespace(this.ActiveFileNode, "Result");
				Assert.IsNotNull(result, "Could not locate \"Result\"");

				if (IsOptionSet(options, AssertResultsOptions.CompareElements))
					AssertChildrenAreEqual(test, result, options);
				else if (IsOptionSet(options, AssertResultsOptions.CompareCode))
					AssertCodeIsEqual(test, result, false, options);
			}
			else
			{
				if (IsOptionSet(options, AssertResultsOptions.CompareElements))
					AssertChildrenAreEqual(testFile, resultFile, options);
				else if (IsOptionSet(options, AssertResultsOptions.CompareCode))
					AssertCodeIsEqual(testFile, resultFile, false, options);
			}
		}

		/// <summary>
		/// Here the file names must include their extensions, because extensions are not cropped.
		/// Both namespace names must be non-empty and found in their files.
		/// </summary>
		protected void AssertResults(string testFileName, string testNamespace, string resultFileName, string resultNamespace, AssertResultsOptions options)
		{
			Assert.IsFalse(String.IsNullOrEmpty(testNamespace));
			Assert.IsFalse(String.IsNullOrEmpty(resultNamespace));
			SourceFile testFile = null, resultFile = null;
			Assert.IsTrue(FindFile(testFileName, out testFile, false) && FindFile(resultFileName, out resultFile, false));

			Namespace test = FindNamespace(testFile, testNamespace);
			Assert.IsNotNull(test, string.Format("Could not locate \"{0}\"", testNamespace));

			Namespace result = FindNamespace(resultFile, resultNamespace);
			Assert.IsNotNull(result, string.Format("Could not locate \"{0}\"", resultNamespace));

			if (IsOptionSet(options, AssertResultsOptions.CompareElements))
				AssertChildrenAreEqual(test, result, options);
			else if (IsOptionSet(options, AssertResultsOptions.CompareCode))
				AssertCodeIsEqual(test, result, false, options);
		}

		protected void AssertLinks()
		{
			AssertLinks("Test", "Result");
		}

		/// <summary>
		/// The file names come from the arguments. The namespace fallback, however, always looks
		/// for namespaces named "Test" and "Result" in the active file.
		/// </summary>
		protected void AssertLinks(string test, string result)
		{
			SourceFile testFile = null, resultFile = null;
			bool bothFilesExist = FindFile(test, out testFile) && FindFile(result, out resultFile);
			if (!bothFilesExist)
			{
				Namespace testNamespace = FindNamespace(this.ActiveFileNode, "Test");
				Assert.IsNotNull(testNamespace, "Could not locate \"Test\"");

				Namespace resultNamespace = FindNamespace(this.ActiveFileNode, "Result");
				Assert.IsNotNull(resultNamespace, "Could not locate \"Result\"");
				AssertLinksAreEqual(testNamespace, resultNamespace);
			}
			else
				AssertLinksAreEqual(testFile, resultFile);
		}

		protected void AssertFields()
		{
			SourceFile testFile = null, resultFile = null;
			bool bothFilesExist = FindFile("Test", out testFile) && FindFile("Result", out resultFile);
			if (!bothFilesExist)
			{
				Namespace testNamespace = FindNamespace(this.ActiveFileNode, "Test");
				Assert.IsNotNull(testNamespace, "Could not locate \"Test\"");

				Namespace resultNamespace = FindNamespace(this.ActiveFileNode, "Result");
				Assert.IsNotNull(resultNamespace, "Could not locate \"Result\"");
				AssertFieldsAreEqual(testNamespace, resultNamespace);
			}
			else
				AssertFieldsAreEqual(testFile, resultFile);
		}

		protected void Untabify()
		{
			Untabify(this.ActiveDocument);
		}

		/// <summary>
		/// One saved selection is taken per view of the document, so Untabify can put every view
		/// back afterwards.
		/// </summary>
		private IEnumerable<ISavedSelection> SaveViewSelections(TextDocument document)
		{
			TextView[] views = document.GetTextViews(false);
			return Array.ConvertAll<TextView, ISavedSelection>(views, delegate(TextView view) { return view.Selection.Save(); });
		}
		
		/// <summary>
		/// Tabs would shift character offsets, so links and fields are first captured as tab-column
		/// ranges and removed. The text is then untabified, and the links and fields are recreated.
		/// View selections are restored even if this fails. The document is reparsed afterwards so
		/// the active file node reflects the new text.
		/// </summary>
		protected void Untabify(TextDocument document)
		{
			IEnumerable<ISavedSelection> savedSelection = SaveViewSelections(document);
			try
			{
				SourceRangeCollection links = GetAllLinks(document);
				SourceRangeCollection fields = GetAllFields(document);

				CR.LinkedIdentifiers.BreakAllLinksInRange(document, document.Range);
				document.TextFields.Clear();

				document.Untabify(document.Range);

				RestoreLinks(document, links);
				RestoreFields(document, fields);
			}
			finally
			{
				foreach (ISavedSelection selection in savedSelection)
				{
					selection.Restore();
					selection.Dispose();
				}
			}
			ParseIfTextChanged(document);
		}

		/// <summary>
		/// Each document is activated before it is untabified. The document that was active at the
		/// start is activated again at the end.
		/// </summary>
		protected void UntabifyAllDocuments()
		{
			TextDocument activeDocument = this.ActiveDocument;
			foreach (TextDocument document in CR.Documents.AllTextDocuments)
			{
				document.Activate();
				Untabify(document);
			}
			CR.Documents.Activate(activeDocument);
		}

		protected void Format()
		{
			Format(this.ActiveDocument);
		}

		protected void Format(TextDocument document)
		{
			if (document == null)
				return;
			document.Format();
			ParseIfTextChanged(document);
		}

		/// <summary>
		/// XAML documents are skipped. Every other open document is formatted and reparsed.
		/// </summary>
		protected void FormatAllDocuments()
		{
			foreach (TextDocument document in CR.Documents.AllTextDocuments)
			{
				if (CR.Language.IsXAMLLanguage(document.LanguageExtension.LanguageID))
					continue;

				Format(document);
			}
		}

		protected void ForceParse()
		{
			ForceParse(this.ActiveDocument);
		}

		protected void ForceParse(TextDocument document)
		{
			document.InsertText(1, 1, " ");
			document.DeleteText(1, 1, 1, 2);
			document.ParseIfTextChanged();
			// Reparsing can replace the file node, so the cached node is refreshed for the active
			// document.
			if (document == ActiveDocument)
				SetFileNode(ActiveDocument.FileNode);
		}

		protected void ForceParseAllDocuments()
		{
			foreach (TextDocument document in CR.Documents.AllTextDocuments)
				ForceParse(document);
		}

		protected void ParseIfTextChanged()
		{
			ParseIfTextChanged(ActiveDocument);
		}

		/// <summary>
		/// Refreshes _ActiveFileNode when the active document was reparsed. It then asserts that a
		/// file node exists, even for other documents.
		/// </summary>
		protected void ParseIfTextChanged(TextDocument document)
		{
			if (document == null)
				return;
			document.ParseIfTextChanged();
			if (document == _ActiveDocument)
				_ActiveFileNode = _ActiveDocument.FileNode;
			Assert.IsNotNull(_ActiveFileNode);
		}

		protected void SyncProjectSymbols()
		{
			ProjectElement project = CR.Source.ActiveProject;
			if (project != null)
				project.SyncProjectSymbolsAfterWait();
			EventNexus.OnSolutionParsed();
		}

		/// <summary>
		/// Moves the caret to the target marker if the test file had one; otherwise it does
		/// nothing.
		/// </summary>
		protected void MoveToTarget()
		{
			if (!_Markers.Contains(STR_TargetMarker))
				return;
			EditPoint caretMarker = (EditPoint)_Markers[STR_TargetMarker];
			this.ActiveCaret.MoveTo(caretMarker.ToSourcePoint());
		}

		protected void SetUpHelper(TestHelper helper)
		{
			if (helper == null)
				return;
			helper.SetActiveDocument(this.ActiveDocument);
			helper.SetActiveView(this.ActiveView);
		}

		/// <summary>
		/// Order: code style (only when a language is specified), then IDE settings, then options,
		/// then a reload. OnRestoreOptions undoes the settings and options and reloads.
		/// </summary>
		protected void OnUpdateOptions(TestHelper helper)
		{
			if (helper == null)
				return;

			if (Language != Language.Unspecified)
				helper.UpdateCodeStyle(Language);

			helper.UpdateVSSettings(Language);

			helper.UpdateOptions();
			helper.ReloadOptions();
		}

		protected void OnRestoreOptions(TestHelper helper)
		{
			if (helper == null)
				return;

			helper.RestoreVSSettings();

			helper.RestoreOptions();
			helper.ReloadOptions();
		}

		protected void OnAfterExecute(TestHelper helper)
		{
			if (helper == null)
				return;

			helper.AfterExecute();
		}

		protected virtual void AddCustomReference(TestProject project)
		{
		}

		/// <summary>
		/// The test provider is disposed only on explicit disposal, before base cleanup.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_TestProvider.Dispose();
				_TestProvider = null;
			}

			base.Dispose(disposing);
		}
		#endregion

		#region private
		/// <summary>
		/// The comparison is case-sensitive, so ".CS" and any unlisted extension give Unspecified.
		/// </summary>
		private Language GetLanguageFromFileExt(string extension)
		{
			switch (extension)
			{
				case ".cs":
					return Language.CSharp;
				case ".vb":
					return Language.Basic;
				case ".cpp":
					return Language.CPlusPlus;
				case ".aspx":
				case ".html":
				case ".htm":
					return Language.ASP;
				default:
					return Language.Unspecified;
			}
		}

		/// <summary>
		/// The fixture's Language takes precedence; the test file's extension is used only when
		/// Language is Unspecified. Common framework references are always added. The WPF
		/// assemblies are added only for XAML when the version check passes. AddCustomReference
		/// lets a derived class add more.
		/// </summary>
		private TestProject AddProject(TestSolution solution, string testFilePath)
		{
			Language language = Language;
			if (language == Language.Unspecified)
				language = GetLanguageFromFileExt(Path.GetExtension(testFilePath));

			TestProject project = solution.AddProject(language);
			project.AddReference("System.Drawing");
			project.AddReference("System.Windows.Forms");
			project.AddReference("System.Xml");
			project.AddReference("System.Web");

			if (CR.VSSettings.VersionAtLeast(VisualStudioVersion.VS2008))
			{
				if (language == Language.XAML)
				{
					project.AddReference("PresentationFramework");
					project.AddReference("PresentationCore");
					project.AddReference("WindowsBase");
				}
			}

			AddCustomReference(project);
			return project;
		}

		/// <summary>
		/// For each prepared file: copy it into the project, open it in code view (falling back to
		/// the designer), and make it the active document and view. Markers, caret and selection
		/// are then applied to it. VB pretty listing is suppressed for the whole loop and restored
		/// even on failure.
		/// </summary>
		private void OpenTestFiles(TestProject project, string testFilePath)
		{
			string[] createdFilePaths = null;
			CR.VSSettings.SuppressVBPrettyListing();
			try
			{
				NameValueCollection[] markers = PrepareTestFiles(testFilePath, out createdFilePaths);
				for (int i = 0; i < markers.Length; ++i)
				{
					EnvDTE.ProjectItem item = project.AddFromFileCopy(createdFilePaths[i]);
					EnvDTE.Window window = item.Open("{7651A701-06E5-11D1-8EBD-00A0C90F26EA}");		// Code
					if (window == null)
						window = item.Open(EnvDTE.Constants.vsViewKindDesigner);

					window.Activate();

					SetActiveDocument(CR.Documents.ActiveTextDocument);
					SetActiveView(_ActiveDocument.ActiveView);
					// CreateMarkers and PositionCaretAndSelection both work on ActiveDocument and
					// ActiveView. The active document and view must therefore be set first.
					CreateMarkers(markers[i]);
					_ActiveDocument.ClearFieldsOnExpanding = false;
					_ActiveDocument.TextFields.MakeEndPointsPushable();
					PositionCaretAndSelection();
					ParseIfTextChanged(_ActiveDocument);
				}
			}
			finally
			{
				CR.VSSettings.RestoreVBPrettyListing();
				// With several files, the active document and view are re-read from the
				// environment after all have been opened.
				if (createdFilePaths != null && createdFilePaths.Length > 1)
				{
					SetActiveDocument(CR.Documents.ActiveTextDocument);
					SetActiveView(CR.Documents.ActiveTextView);
				}
			}
		}

		/// <summary>
		/// Temporarily applies ClearReferencesAfterRun to the reference manager while the solution
		/// closes, then restores the previous setting even if Close throws.
		/// </summary>
		private void CloseSolution()
		{
			bool prevClear = AssemblyReferenceManager.Instance.CanClear;
			AssemblyReferenceManager.Instance.CanClear = ClearReferencesAfterRun;
			try
			{
				m_Solution.Close();
			}
			finally
			{
				AssemblyReferenceManager.Instance.CanClear = prevClear;
			}
		}
		#endregion

		#region Protected Virtual Methods
		/// <summary>
		/// Runs before each test. Tests that do not use a test file only get their flags reset.
		/// Otherwise a solution is built, the files are opened, and the active file node and
		/// solution are captured in that order: SetSolution reads the node that SetFileNode has
		/// just set. Project symbols are synced last.
		/// </summary>
		protected virtual void PrepareFile()
		{
			TestInfo currentTest = CR.Test.RunningTest;
			_ContainsLinks = false;
			_ContainsFields = false;
			if (!currentTest.UsesTestFile)
				return;

			string testFilePath = CR.Test.RunningTest.TestFilePath;
			m_Solution = new TestSolution();
			TestProject project = AddProject(m_Solution, testFilePath);
			OpenTestFiles(project, testFilePath);
			SetFileNode(_ActiveDocument.FileNode);
			SetSolution(_ActiveFileNode.Solution);
			SyncProjectSymbols();
		}

		/// <summary>
		/// Runs after each test. Closing the active document saves changes. If the open document
		/// count did not drop, a leak message is logged. Every marker EditPoint is disposed, and
		/// all per-test state is cleared so the next SetUp starts empty.
		/// </summary>
		protected virtual void CleanUpFile()
		{
			if (m_Solution != null)
			{
				if (_ActiveDocument != null)
				{
					int count = CR.Documents.Count;
					if (!_ActiveDocument.IsDisposed)
						_ActiveDocument.Close(EnvDTE.vsSaveChanges.vsSaveChangesYes);
					int afterCount = CR.Documents.Count;
					if (afterCount >= count)
						DevExpress.SolriNex.Diagnostics.General.Log.SendMsg("Leaked document");
				}
				else
					DevExpress.SolriNex.Diagnostics.General.Log.SendMsg("_ActiveDocument is null");
				CloseSolution();
			}

			foreach (EditPoint marker in _Markers.Values)
				marker.Dispose();
			_Markers.Clear();
			_ContainsLinks = false;
			_ContainsFields = false;

			_ActiveDocument = null;
			_ActiveView = null;
			_ActiveFileNode = null;
			_ActiveSolution = null;
		}
		#endregion

		#region Protected Properties
		/// <summary>
		/// Passed to the reference manager while the solution closes. Derived fixtures can return
		/// false to keep references.
		/// </summary>
		protected virtual bool ClearReferencesAfterRun
		{
			get	{ return true; }
		}
		protected TestProvider TestProvider
		{
			get { return _TestProvider; }
		}
		/// <summary>
		/// These getters assert that their value is set, so reading them before PrepareFile or
		/// after CleanUpFile fails the test.
		/// </summary>
		protected LanguageElement ActiveElement
		{
			get
			{
				LanguageElement element = CR.Source.Active;
				Assert.IsNotNull(element, "ActiveElement is null");
				return element;
			}
		}
		protected SourceFile ActiveFileNode
		{
			get
			{
				Assert.IsNotNull(_ActiveFileNode, "ActiveFileNode is null");
				return _ActiveFileNode;
			}
		}
		protected TextDocument ActiveDocument
		{
			get 
			{
				Assert.IsNotNull(_ActiveDocument, "ActiveDocument is null");
				return _ActiveDocument;
			}
		}
		protected TextView ActiveView
		{
			get 
			{
				Assert.IsNotNull(_ActiveView, "ActiveView is null");
				return _ActiveView;
			}
		}
		protected TextViewCaret ActiveCaret
		{
			get { return ActiveView.Caret; }
		}
		protected TextViewSelection ActiveSelection
		{
			get { return ActiveView.Selection; }
		}
		protected SolutionElement ActiveSolution
		{
			get { return _ActiveSolution; }
		}
		protected abstract Language Language { get; }
		protected TestSolution Solution { get { return m_Solution; } }
		protected bool ContainsLinks
		{	
			get { return _ContainsLinks; }
		}
		protected bool ContainsFields
		{	
			get { return _ContainsFields; }
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Compares the element trees of two open files found by name. The extension is cropped by
		/// default.
		/// </summary>
		public void AssertResults(string firstFileName, string secondFileName)
		{
			AssertResults(firstFileName, secondFileName, true);
		}

		public void AssertResults(string firstFileName, string secondFileName, bool cropExtension)
		{
			SourceFile firstFile, secondFile;
			Assert.IsTrue(FindFile(firstFileName, out firstFile, cropExtension), "Could not locate {0} file.", firstFileName);
			Assert.IsTrue(FindFile(secondFileName, out secondFile, cropExtension), "Could not locate {0} file.", secondFileName);
			AssertChildrenAreEqual(firstFile, secondFile, AssertResultsOptions.Default);
		}
		#endregion

		#region Public Attibutes
		/// <summary>
		/// The idle timer is disabled before the file is prepared and resumed only after cleanup in
		/// TearDown.
		/// </summary>
		[SetUp] 
		public virtual void SetUp() 
		{
			CR.DisableIdleTimer();
			PrepareFile();
		}

		[TearDown] 
		public virtual void TearDown() 
		{
			CleanUpFile();
			CR.ResumeIdleTimer();
		}
		#endregion

		/// <summary>
		/// Used as the provider name in Initialize, which runs from the base constructor.
		/// </summary>
		protected abstract string FixtureName { get; }
	}
}
