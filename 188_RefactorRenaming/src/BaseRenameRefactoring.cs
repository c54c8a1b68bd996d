/*
 * Provides the shared base for rename refactorings. Subclasses supply the ranges to rename, and
 * the base turns them into linked identifiers so that editing one occurrence edits them all. Apply
 * either runs VsRenameCommand, when UseVS05Rename holds, or collects ranges through
 * GetRangesToRename, breaks any links already on them, links them in one document or across
 * documents, and then adjusts the selection. Helpers gather name ranges for declarations,
 * references, prototypes and implementations, and skip ranges inside macros, ranges spanning
 * several lines, and duplicates. The preview depends on call order: PrepareForPreview stores the
 * active document's ranges in a field, PaintPreview highlights them and HidePreview clears them.
 */
using System;
using System.Collections;
using System.Drawing;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Common.Processing;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.Core;
using DevExpress.Refactor.Diagnostics;
using VisualizerType = DevExpress.SolriNex.Common.Processing.VisualizerType;

using DevExpress.Refactor.Core.UI;


namespace Refactor_Renaming {

	public abstract class BaseRenameRefactoring : BaseRefactoring {
		#region Data Members

		/// <summary>
		/// Ranges highlighted by the preview; filled by PrepareForPreview, painted by PaintPreview,
		/// cleared by HidePreview. Null means no preview is showing.
		/// </summary>
		SourceRangeCollection _SourceRangeCollection;
		/// <summary>
		/// Reset at the start of every Apply and set only when that Apply ran VsRenameCommand; read
		/// through VS05RenameInvoked.
		/// </summary>
		bool				  _VS05RenameInvoked;

		#endregion
		#region Protected Methods

		protected abstract LanguageElement GetDeclaration(RefactoringContext context, bool isPreview);
		/// <summary>
		/// Called with isPreview true from the preview path and false from ApplyRename. With true,
		/// GetRenameScope narrows the search to the current file and GetVisualizer returns no
		/// progress visualizer.
		/// </summary>
		protected abstract FileSourceRangeCollection GetRangesToRename(RefactoringContext context, bool isPreview);

		#endregion
		#region Private Methods

		/// <summary>
		/// Returns only the ranges lying outside the given document, taken from the out parameter
		/// of RenameHelper.GetDocumentRanges; null inputs give null.
		/// </summary>
		FileSourceRangeCollection GetNonDocumentRanges(LanguageElement element, TextDocument document) {
			if(element == null || document == null)
				return null;
			RefactoringContext context = new RefactoringContext(SolriNex.Language.Active, document.ActiveView, document, element, element);
			FileSourceRangeCollection ranges = GetRangesToRename(context);
			FileSourceRangeCollection nonDocumentRanges;
			RenameHelper.GetDocumentRanges(document, ranges, out nonDocumentRanges);
			return nonDocumentRanges;
		}

		/// <summary>
		/// Dissolves every linked identifier overlapping a range in the current document before new
		/// links are made, so the new list does not overlap an old one. Ranges in other files are
		/// not used to search. Exceptions are logged rather than thrown, so ApplyRename still goes
		/// on to SetUpLinks.
		/// </summary>
		void BreakLinks(RefactoringContext context, FileSourceRangeCollection ranges) {
			if(ranges == null || ranges.Count == 0)
				return;
			try {
				TextDocument document = context.Document;
				SourceRangeCollection documentRanges = RenameHelper.GetDocumentRanges(document, ranges);
				foreach(SourceRange range in documentRanges) {
					ILinkedIdentifier[] lidOld = SolriNex.LinkedIdentifiers.Find(document, range);
					foreach(ILinkedIdentifier lid in lidOld) {
						// A link that belongs to a multi-document container has the whole
						// container broken, which also clears its links in other documents;
						// BreakAllLinksInRange then removes what remains locally.
						ILinkedIdentifierList lidList = lid.List;
						if(lidList.MultiDocumentContainer != null)
							lidList.MultiDocumentContainer.BreakAllLinks();
					}
					SolriNex.LinkedIdentifiers.BreakAllLinksInRange(document, range);
				}
			} catch(Exception ex) {
				Log.SendException(ex);
			}
		}

		/// <summary>
		/// The index into text is the point's offset minus the range start. Example: range starting
		/// at offset 8 with text "count" and the point at offset 10 gives index 2, the letter 'u',
		/// so the result is true. Indexes outside the text give false.
		/// </summary>
		bool IsAtLowerCaseLetter(SourceRange range, SourcePoint point, string text) {
			if(text == null || text.Length == 0)
				return false;
			int relativeOffset = point.Offset - range.Start.Offset;
			if(relativeOffset < 0 || relativeOffset >= text.Length)
				return false;
			char character = text[relativeOffset];
			return char.IsLower(character);
		}

		/// <summary>
		/// Decides whether SetSelection replaces the editor selection with the name range. An empty
		/// or point range never changes it. Always and Never decide outright. Otherwise the name is
		/// selected when nothing is selected, when the caret sits at the name's start, or when it
		/// sits on a lower-case letter of the name. A selection already inside the name is kept,
		/// and any other selection is replaced. Example: a caret on the 'N' of "myName" is not
		/// lower-case and lies inside the name, so the caret is kept.
		/// </summary>
		bool IsSelectionChangeNeeded(SourceRange selectionRange, SourceRange range, string text) {
			if(range.IsEmpty || range.IsPoint)
				return false;
			RenameOptions options = RenamePlugIn.Options;
			switch (options.SelectionOption) {
				case SelectionOption.Always:
					return true;
				case SelectionOption.Never:
					return false;
				default:
					if(selectionRange.IsEmpty)
						return true;
					if(selectionRange.IsPoint && range.Start == selectionRange.Start)
						return true;
					if(selectionRange.IsPoint && IsAtLowerCaseLetter(range, selectionRange.Start, text))
						return true;
					if(range.Contains(selectionRange))
						return false;
					return true;
			}
		}

		void SetSelection(RefactoringContext context) {
			if(context == null)
				return;
			SourceRange selectionRange = context.Selection.Range;
			SourceRange rangeToSelect = GetRangeToSelect(context);
			// The name text is passed on so IsAtLowerCaseLetter can inspect the character under
			// the caret.
			string text = context.Document.GetText(rangeToSelect);
			if(IsSelectionChangeNeeded(selectionRange, rangeToSelect, text))
				context.Selection.Set(rangeToSelect);
		}

		/// <summary>
		/// True when every range's file name matches the document's full name, ignoring case. If
		/// the document has no full name, the first range's file name becomes the reference, so the
		/// ranges only need to agree with each other. An empty collection counts as one document.
		/// </summary>
		bool IsOneDocumentLidList(TextDocument document, FileSourceRangeCollection ranges) {
			if(ranges == null || document == null)
				return false;
			string name = document.FullName;
			int count = ranges.Count;
			for(int index = 0; index < count; index++) {
				FileSourceRange range = ranges[index];
				SourceFile file = range.File;
				if(name == null)
					name = file.Name;
				else
					if(string.Compare(name, file.Name, true) != 0)
						return false;
			}
			return true;
		}

		/// <summary>
		/// Creates one new linked identifier list in the document's storage and adds every range to
		/// it. Any LinkedIdentifierAffix that SetRangeAffix left in a range's Data is attached to
		/// its identifier. A null result from Add skips that range.
		/// </summary>
		void SetUpLinksForDocument(TextDocument document, FileSourceRangeCollection ranges) {
			if(ranges == null || document == null)
				return;
			ILinkedIdentifierStorage storage = SolriNex.LinkedIdentifiers.GetStorage(document);
			ILinkedIdentifierList lidList = storage.NewList();
			int count = ranges.Count;
			for(int index = 0; index < count; index++) {
				FileSourceRange itemRange = ranges[index];
				ILinkedIdentifier lid = lidList.Add(itemRange.Range);
				if(lid != null)
					lid.Affix = itemRange.Data as LinkedIdentifierAffix;
			}
		}

		/// <summary>
		/// Single-document ranges go into a per-document list; mixed files need a multi-document
		/// container. The selection is set afterwards, then the document is invalidated so the new
		/// links are drawn.
		/// </summary>
		void SetUpLinks(RefactoringContext context, FileSourceRangeCollection ranges) {
			if(IsOneDocumentLidList(context.Document, ranges))
				SetUpLinksForDocument(context.Document, ranges);
			else {
				IMultiDocumentLinkedIdentifierContainter container = SolriNex.LinkedIdentifiers.NewMultiDocumentContainer();
				container.AddRange(ranges);
			}

			SetSelection(context);
			SolriNex.LinkedIdentifiers.Invalidate(context.Document);
		}

		/// <summary>
		/// Edits the files directly through RenameHelper.ChangeFiles instead of linking. Null
		/// ranges or name leave everything untouched, and exceptions are logged.
		/// </summary>
		void Rename(FileSourceRangeCollection ranges, string name) { 
			if(ranges == null || name == null)
				return;
			RenameHelper helper = new RenameHelper();
			try {
				helper.ChangeFiles(ranges, name);
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		bool IsDestructor(IElement element) { 
			if(element == null)
				return false;
			IMethodElement methodElm = element as IMethodElement;
			if(methodElm == null)
				return false;
			return (methodElm.MethodType == MethodTypeEnum.Destructor) || (methodElm.MethodType == MethodTypeEnum.FinalDestructor);
		}
		/// <summary>
		/// Builds a copy whose start is moved one character to the right on the same line, for
		/// example start offset 4 becomes 5, so the first character of a destructor's name range is
		/// left out of the rename.
		/// </summary>
		FileSourceRange CorrectDestructorRange(FileSourceRange range) {
			if(range == null)
				return null; 
			SourceRange sourceRange = range.Range;
			sourceRange = new SourceRange(sourceRange.Start.Line, sourceRange.Start.Offset + 1, sourceRange.End.Line, sourceRange.End.Offset);
			return new FileSourceRange(range.File, sourceRange);
		}
		bool IsFreeVBVersionLoaded() { 
			return ProductManager.RestrictedMode; 
		}
		/// <summary>
		/// Acts only on a reference whose parent is an object initializer inside an object creation
		/// that has no ObjectType. For that case it generates, in the active language, the text of
		/// an assignment from element.Name to an empty snippet and stores it as a prefix affix with
		/// an empty suffix. PrefixOffset is the distance from the leftmost qualifier to the range:
		/// for "a.b.Name" with "a" at offset 16 and the range at 20, it is 4. The affix is read
		/// back in SetUpLinksForDocument.
		/// </summary>
		void SetRangeAffix(IElement element, FileSourceRange range) { 
			if(element == null)
				return;
			IReferenceExpression refExpr = element as IReferenceExpression;
			if(refExpr == null)
				return;
			IObjectInitializerExpression objInitExpr = element.Parent as IObjectInitializerExpression;
			if(objInitExpr == null)
				return;
			IObjectCreationExpression objCreateExpr = objInitExpr.Parent as IObjectCreationExpression;
			if(objCreateExpr == null)
				return;
			if(objCreateExpr.ObjectType != null)
				return;

			ElementBuilder bldr = SolriNex.Language.GetActiveElementBuilder();
			SnippetExpression snippetExpr = bldr.BuildSnippetExpression(string.Empty);
			AssignmentExpression assignmentExpr = bldr.BuildAssignmentExpression(element.Name, snippetExpr, AssignmentOperatorType.Assignment);
			string text = SolriNex.Language.GenerateExpressionCode(assignmentExpr);
			LinkedIdentifierAffix affix = new LinkedIdentifierAffix(text, string.Empty);
			IElement startElement = GetStartElement(element);
			affix.PrefixOffset = range.Range.Start.Offset - startElement.FirstNameRange.Start.Offset;
			range.Data = affix;
		}
		/// <summary>
		/// Follows the Source chain of qualified references to its leftmost element, so "a.b.c"
		/// yields "a". A non-qualified element is returned as is. The loop stops when a Source is
		/// null or is not itself qualified.
		/// </summary>
		IElement GetStartElement(IElement element) {
			if(element == null)
				return null;
			IQualifiedElementReferenceExpression qualified = element as IQualifiedElementReferenceExpression;
			if(qualified == null)
				return element;
			IElement ret = qualified;
			while(qualified != null) {
				if(qualified.Source != null)
					ret = qualified.Source;
				else
					break;
				qualified = ret as IQualifiedElementReferenceExpression;
			}
			return ret;
		}

		#endregion
		#region Protected Methods

		protected FileSourceRangeCollection GetRangesToRename(RefactoringContext context) {
			return GetRangesToRename(context, false);
		}
		
		#region LanguageElements resolution

		/// <summary>
		/// An HTML attribute resolves through its value. An HTML element first tries a
		/// type-or-namespace lookup. Everything else, and any failed HTML element lookup, uses the
		/// general GetDeclaration.
		/// </summary>
		protected IElement GetDeclarationForActiveNode(LanguageElement active) {
			if(active == null)
				return null;
			if(active is HtmlAttribute) {
				HtmlAttribute attr = (HtmlAttribute)active;
				return SolriNex.Source.GetDeclaration(active, attr.Value);
			}
			IElement declaration = null;
			if(active is HtmlElement) {
				SourceTreeResolver resolver = new SourceTreeResolver();
				declaration = resolver.FindTypeOrNamespace(active);
			}
			if(declaration != null)
				return declaration;
			return SolriNex.Source.GetDeclaration(active);
		}

		/// <summary>
		/// A declaration that is a parsed LanguageElement is looked up again by full name in the
		/// element's project, so the result is whatever FindElementByFullName returns. Other
		/// declarations, and elements with no project, come back unchanged.
		/// </summary>
		protected IElement GetDeclarationFromProjectCache(LanguageElement element, IElement declaration) {
			if(element == null)
				return null;
			if(declaration is LanguageElement) {
				ProjectElement project = element.Project;
				if(project == null)
					return declaration;
				return project.FindElementByFullName(declaration.FullName);
			}
			return declaration;
		}

		/// <summary>
		/// Walks every node under the doc comment. For each XML element whose lower-cased name is
		/// in tagNames (so tagNames must be lower-case) and whose first detail node is an attribute
		/// whose value equals name exactly, it collects the attribute's value range. Example:
		/// tagNames {"param"} and name "count" picks the value range of name="count". A null
		/// comment yields an empty array.
		/// </summary>
		protected SourceRange[] GetXmlParamSourceRanges(XmlDocComment xmlNode, string[] tagNames, string name) {
			if(xmlNode == null)
				return new SourceRange[0];
			ArrayList ranges = new ArrayList();
			SourceTreeEnumerator tenum = new SourceTreeEnumerator(xmlNode);
			while(tenum.MoveNext()) {
				XmlElement xmlElement = tenum.Current as XmlElement;
				if(xmlElement == null)
					continue;
				if(Array.IndexOf(tagNames, xmlElement.Name.ToLower()) >= 0) {
					XmlAttribute xmlAttr = xmlElement.DetailNodes[0] as XmlAttribute;
					if(xmlAttr != null) {
						if(xmlAttr.Value == name) {
							ranges.Add(xmlAttr.ValueRange);
						}
					}
				}
			}
			return (SourceRange[])ranges.ToArray(typeof(SourceRange));
		}

		/// <summary>
		/// Destructors recompute the range from their first file range shifted by
		/// CorrectDestructorRange; all other elements use NameRange.
		/// </summary>
		SourceRange GetSelectionNameRange(LanguageElement element) {
			if(IsDestructor(element)) {
				FileSourceRange fileRange = GetFileSourceRange(element);
				if(fileRange != null)
					fileRange = CorrectDestructorRange(fileRange);
				return fileRange.Range;
			}
			else
				return element.NameRange;
		}

		protected virtual SourceRange GetRangeToSelect(RefactoringContext context) {
			return GetRangeToSelect(context, false);
		}
		/// <summary>
		/// With checkXmlAttribute set and an XmlAttribute active, the attribute's value range
		/// replaces its name range.
		/// </summary>
		protected SourceRange GetRangeToSelect(RefactoringContext context, bool checkXmlAttribute) {
			if(context == null || context.CodeActive == null)
				return SourceRange.Empty;
			LanguageElement codeActive = context.CodeActive;
			SourceRange range = GetSelectionNameRange(codeActive);
			if(!checkXmlAttribute)
				return range;
			if(codeActive is XmlAttribute) {
				XmlAttribute xmlAttr = (XmlAttribute)codeActive;
				range = xmlAttr.ValueRange;
			}
			return range; 
		}
		/// <summary>
		/// For an HTML attribute, the range of a linked identifier already at its value wins,
		/// falling back to the value range. An object creation with a type uses the type's name
		/// range. Everything else goes through GetSelectionNameRange.
		/// </summary>
		protected SourceRange GetRangeToSelectForActiveNode(LanguageElement active) {
			if(active == null)
				return SourceRange.Empty;
			if(active is HtmlAttribute) {
				HtmlAttribute attr = (HtmlAttribute)active;
				ILinkedIdentifier[] lids = SolriNex.LinkedIdentifiers.Find(SolriNex.Documents.ActiveTextDocument, attr.ValueRange);
				if(lids == null || lids.Length == 0)
					return attr.ValueRange;
				return lids[0].Range;
			}
			if(active is ObjectCreationExpression) {
				ObjectCreationExpression objCreationExpr = active as ObjectCreationExpression;
				if (objCreationExpr.ObjectType != null)
					return objCreationExpr.ObjectType.NameRange;
			}
			return GetSelectionNameRange(active);
		}
		
		protected bool ActiveNodeContainsRange(LanguageElement active, SourceRange range) {
			if(active == null || range.IsEmpty)
				return false;
			SourceRange activeRange = GetRangeToSelectForActiveNode(active);
			return !activeRange.IsEmpty && activeRange.Contains(range);
		}

		/// <summary>
		/// Duplicate test used by AddRange: the same file object and an equal range. It does a
		/// linear scan.
		/// </summary>
		bool FileRangesContainsRange(FileSourceRangeCollection ranges, FileSourceRange range) { 
			if(ranges == null || range == null)
				return false;
			foreach(FileSourceRange curRange in ranges) {
				if(curRange.File == range.File) {
					if(curRange.Range.Equals(range.Range))
						return true;
				}
			}
			return false;
		}

		protected void AddRanges(FileSourceRangeCollection coll, IElementCollection elements) {
			if(elements == null || elements.Count == 0)
				return;
			int count = elements.Count;
			for(int i = 0; i < count; i++) {
				AddRange(coll, elements[i]);
			}
		}

		/// <summary>
		/// For an element in one file, its name range comes from GetNameRange, which returns null
		/// inside macros. That range is added only if it spans one line and is not already present.
		/// An element declared in several files pairs NameRanges[i] with Files[i] and skips empty
		/// ranges and ranges spanning several lines. Every added range first passes through
		/// SetRangeAffix. A null Files list adds nothing.
		/// </summary>
		protected virtual void AddRange(FileSourceRangeCollection coll, IElement element) {
			if(coll == null || element == null)
				return;
			if(element.Files == null)
				return;
			FileSourceRange fileRange = null;
			int filesCount = element.Files.Count;
			if(filesCount == 1) {
				fileRange = GetNameRange(element);
				if(fileRange != null) {
					if(fileRange.Range.LineCount == 1 && FileRangesContainsRange(coll, fileRange) == false) {
						SetRangeAffix(element, fileRange);
						coll.Add(fileRange);
						return;
					}
				}
			} else {
				for(int i = 0; i < filesCount; i++) {
					SourceRange rangeName = (SourceRange)element.NameRanges[i];
					if(!rangeName.IsEmpty && rangeName.LineCount == 1) {
						fileRange = new FileSourceRange(element.Files[i] as SourceFile, rangeName);
						if(!FileRangesContainsRange(coll, fileRange)) {
							SetRangeAffix(element, fileRange);
							coll.Add(fileRange);
						}
					}
				}
			}
		}

		/// <summary>
		/// Uses only the first name range and the first file.
		/// </summary>
		protected FileSourceRange GetFileSourceRange(IElement element) {
			if(element == null)
				return null;
			SourceRange range = (SourceRange)element.NameRanges[0];
			ISourceFile srcFile = element.Files[0];
			return new FileSourceRange(srcFile as SourceFile, range);
		}

		/// <summary>
		/// Returns the first macro, in the order of Values, whose name range equals or intersects
		/// range. Null when there are no macros or the inputs are empty.
		/// </summary>
		protected MacroInfo GetMacroInfo(SourceFile fileNode, SourceRange range) {
			if(fileNode == null || range.IsEmpty)
				return null;
			MacroInfoCollection macroRanges = fileNode.MacroRanges;
			if(macroRanges == null || macroRanges.Count == 0)
				return null;
			foreach(MacroInfo info in macroRanges.Values) {
				SourceRange macroRange = info.MacroNameRange;
				if(macroRange == range)
					return info;
				if(macroRange.Intersects(range))
					return info;
			}
			return null;
		}

		/// <summary>
		/// Same search as above, but it tests whether a macro name range contains the point.
		/// </summary>
		protected MacroInfo GetMacroInfo(SourceFile fileNode, SourcePoint point) {
			if(fileNode == null || point.IsEmpty)
				return null;
			MacroInfoCollection macroRanges = fileNode.MacroRanges;
			if(macroRanges == null || macroRanges.Count == 0)
				return null;
			foreach(MacroInfo info in macroRanges.Values) {
				SourceRange macroRange = info.MacroNameRange;
				if(macroRange.Contains(point))
					return info;
			}
			return null;
		}

		protected bool IsRangeInMacro(FileSourceRange range) {
			MacroInfo info = GetMacroInfo(range.File, range.Range);
			return info != null;
		}
		/// <summary>
		/// True when the caret lies inside a macro name in the current file.
		/// </summary>
		protected bool IsInMacro(RefactoringContext context) {
			if(context == null || context.Document == null)
				return false;
			SourceFile fileNode = context.Document.FileNode;
			MacroInfo info = GetMacroInfo(fileNode, context.CaretPoint);
			if(info != null)
				return true;
			return false;
		}

		/// <summary>
		/// For method calls the renamed name belongs to the called expression (Source), not to the
		/// call node. Destructors get the shifted range. A range inside a macro returns null, so
		/// AddRange drops it.
		/// </summary>
		protected FileSourceRange GetNameRange(IElement element) {
			FileSourceRange ret = null;
			if(element is IMethodCallExpression) {
				IMethodCallExpression methodCall = (IMethodCallExpression)element;
				if(methodCall.Source != null)
					ret = GetFileSourceRange(methodCall.Source);
			} else if(element is IMethodCallStatement) {
				IMethodCallStatement methodCallStmt = (IMethodCallStatement)element;
				if(methodCallStmt.Source != null)
					ret = GetFileSourceRange(methodCallStmt.Source);
			} else if(IsDestructor(element)) {
				FileSourceRange fsr = GetFileSourceRange(element);
				if(fsr != null)
					ret = CorrectDestructorRange(fsr);
			}
			else
				ret = GetFileSourceRange(element);
			if(IsRangeInMacro(ret))
				return null;
			return ret;
		}

		#endregion
		#region Scope management

		/// <summary>
		/// A generic modifier carries no name of its own, so its parent declaration is used.
		/// </summary>
		protected LanguageElement GetGenericParentIfNeeded(LanguageElement element) {
			if(element == null)
				return null;
			if(element is GenericModifier)
				return element.Parent;
			else
				return element;
		}

		/// <summary>
		/// Lifts to the enclosing method when that method's name-select range contains range and
		/// active does not already contain the method's name. In every other case active is
		/// returned.
		/// </summary>
		LanguageElement GetParentMethodIfNeeded(LanguageElement active, SourceRange range) {
			if(active == null)
				return active;
			Method method = active.GetParentMethod();
			if(method == null)
				return active;
			if(!ActiveNodeContainsRange(method, range))
				return active;
			if(active.Contains(method.NameRange))
				return active;
			return method;
		}

		LanguageElement GetChildAtRecursiveInNodes(NodeList nodes, SourcePoint point) {
			if(nodes == null)
				return null;
			int count = nodes.Count;
			for(int index = 0; index < count; index++) {
				LanguageElement result = GetChildAtRecursive(nodes[index] as LanguageElement, point);
				if(result != null)
					return result;
			}
			return null;
		}

		LanguageElement GetChildAtRecursiveInNodes(LanguageElement active, SourcePoint point) {
			if(active == null)
				return null;
			LanguageElement result = GetChildAtRecursiveInNodes(active.DetailNodes, point);
			if(result != null)
				return result;
			return null;
		}

		/// <summary>
		/// Returns active only when it is a leaf (no nodes and no detail nodes) containing the
		/// point. Otherwise it searches only detail nodes, depth first, and the first leaf found
		/// wins. A non-leaf with no matching detail leaf gives null.
		/// </summary>
		LanguageElement GetChildAtRecursive(LanguageElement active, SourcePoint point) {
			if(active == null)
				return null;
			if(active.Contains(point)) {
				if(active.NodeCount == 0 && active.DetailNodeCount == 0) {
					return active;
				}
			}
			LanguageElement result = GetChildAtRecursiveInNodes(active, point);
			if(result != null)
				return result;
			return null;
		}

		/// <summary>
		/// Falls back to active itself when no leaf detail node holds the point.
		/// </summary>
		LanguageElement GetActiveChildNode(LanguageElement active, SourcePoint point) {
			if(active == null)
				return null;
			LanguageElement result = GetChildAtRecursive(active, point);
			return result == null ? active : result;
		}
		bool NameRangeContainsCaretPosition(SourcePoint caretPosition, LanguageElement element) {
			return element != null ? element.NameRange.Contains(caretPosition) : false;
		}
		/// <summary>
		/// On a type reference, a caret on the parent's name selects the parent. A caret on a
		/// parameter name of a function pointer's parameterized parent selects that parameter.
		/// Otherwise it drills to the leaf at the caret, lifts a generic modifier to its
		/// declaration and, for non-methods, may lift to the parent method by the selection range.
		/// </summary>
		protected LanguageElement GetActiveElement(RefactoringContext context) {
			LanguageElement active = context.CodeActive;
			SourcePoint caretPosition = context.CaretPoint;
			if(active is TypeReferenceExpression) {
				LanguageElement parent = active.Parent;
				if(NameRangeContainsCaretPosition(caretPosition, parent))
					return parent;
				if(active is FunctionPointerTypeReference && parent is IHasParameters) {
					IHasParameters parameteredParent = (IHasParameters)parent;
					for(int i = 0; i < parameteredParent.ParameterCount; i++) {
						LanguageElement parameter = parameteredParent.Parameters[i];
						if(NameRangeContainsCaretPosition(caretPosition, parameter))
							return parameter;
					}
				}
			}
			active = GetActiveChildNode(active, caretPosition);
			active = GetGenericParentIfNeeded(active);
			if(!(active is Method))
				active = GetParentMethodIfNeeded(active, context.SelectionRange);
			return active;
		}

		/// <summary>
		/// A preview searches only the current file; a real rename searches the whole solution.
		/// </summary>
		protected virtual LanguageElement GetRenameScope(RefactoringContext context, bool isPreview) {
			if(context == null || context.CodeActive == null)
				return null;
			if(isPreview)
				return context.CodeActive.FileNode;
			else
				return context.CodeActive.Solution;
		}

		protected virtual void AddActiveFileReferenceRanges(FileSourceRangeCollection coll, IElement declaration, IElement scope, bool isPreview) {
			if(declaration != null) {
				if(scope == null)
					return;
			}
		}

		protected virtual void AddSolutionReferenceRanges(FileSourceRangeCollection coll, IElement declaration, IElement scope, bool isPreview) {
			if(declaration == null || scope == null)
				return;
			ReferenceSearcher searcher = new ReferenceSearcher();
			// Passes 0 as the third argument, with the progress visualizer for this mode; every
			// found reference is added through AddRanges.
			IElementCollection refs = searcher.FindLiteReferences(scope, declaration, 0, GetVisualizer(isPreview));
			AddRanges(coll, refs);
		}
		/// <summary>
		/// True only when the environment version check fails, the language is not C++ and the
		/// declaration is a private member. Anything else counts as usable beyond the active file.
		/// </summary>
		bool IsUsedInActiveFileOnly(IElement declaration) { 
			if(SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005))
				return false;
			if(SolriNex.Language.IsCPlusPlus)
				return false;
			IMemberElement memberElm = declaration as IMemberElement;
			if(memberElm == null)
				return false;
			return memberElm.Visibility == MemberVisibility.Private;
		}
		/// <summary>
		/// Private members meeting IsUsedInActiveFileOnly go to the overridable active-file method;
		/// everything else goes to the solution-wide reference search.
		/// </summary>
		protected virtual void AddReferenceRanges(FileSourceRangeCollection coll, IElement declaration, IElement scope, bool isPreview) {
			if(IsUsedInActiveFileOnly(declaration))
				AddActiveFileReferenceRanges(coll, declaration, scope, isPreview);
			else
				AddSolutionReferenceRanges(coll, declaration, scope, isPreview);
		}

		#endregion
		#region Prototypes and implementations

		/// <summary>
		/// Searches for implementations within scope, showing progress unless previewing.
		/// </summary>
		protected IElementCollection GetImplementations(IElement scope, IMethodElement declaration, bool isPreview) {
			SourceTreeResolver resolver = new SourceTreeResolver();
			MethodImplementationSearcher searcher = new MethodImplementationSearcher(resolver);
			searcher.Viewer = GetVisualizer(isPreview);
			return searcher.Search(scope, declaration);
		}

		protected IMethodPrototypeElement[] GetPrototypes(IMethodElement declaration) {
			if(declaration == null)
				return null;
			SourceTreeResolver resolver = new SourceTreeResolver();
			return resolver.FindPrototypes(declaration);
		}
		/// <summary>
		/// Collects implementations only for a prototype declaration, plus prototypes for any
		/// declaration; results are not deduplicated.
		/// </summary>
		protected IElementCollection GetAllMethods(IElement scope, IMethodElement declaration, bool isPreview) {
			if(declaration == null) 
				return null;
			IElementCollection coll = new IElementCollection();
			if(declaration is IMethodPrototypeElement) {
				IElementCollection implementations = GetImplementations(scope, declaration, isPreview);
				if(implementations != null)
					coll.AddRange(implementations);
			}
			IMethodPrototypeElement[] prototypes = GetPrototypes(declaration);
			if(prototypes != null)
				coll.AddRange(prototypes);
			return coll;
		}

		protected void AddImplementationNameRange(FileSourceRangeCollection coll, IMethodPrototypeElement declaration, IElement scope, bool isPreview) {
			IElementCollection implementations = GetImplementations(scope, declaration, isPreview);
			AddRanges(coll, implementations);
		}

		/// <summary>
		/// Adds every prototype's name range and returns the first prototype, or null when there is
		/// none.
		/// </summary>
		protected IMethodPrototypeElement AddPrototypeNameRange(FileSourceRangeCollection coll, IMethodElement declaration) {
			if(coll == null)
				return null;
			IMethodPrototypeElement[] prototypes = GetPrototypes(declaration);
			if(prototypes == null || prototypes.Length == 0)
				return null;
			foreach(IMethodPrototypeElement prototype in prototypes)
				AddRange(coll, prototype);
			return prototypes[0];
		}
		/// <summary>
		/// In languages with prototypes and implementations, a prototype declaration adds its
		/// prototypes and implementations. A method adds its prototypes, adds its own range only
		/// when it has no prototype, and then adds implementations. Other declarations, and all
		/// declarations in other languages, add just their own range.
		/// </summary>
		protected void AddDeclarationNameRange(FileSourceRangeCollection coll, IElement declaration, IElement scope, bool isPreview) {
			if(coll == null || declaration == null)
				return;
			if(SolriNex.Language.SupportsPrototypesAndImplementations()) {
				if(declaration is IMethodPrototypeElement) {
					AddPrototypeNameRange(coll, (IMethodElement)declaration);
					AddImplementationNameRange(coll, (IMethodPrototypeElement)declaration, scope, isPreview);
					return;
				}
				if(declaration is IMethodElement) {
					IMethodPrototypeElement prototype = AddPrototypeNameRange(coll, (IMethodElement)declaration);
					if(prototype == null)
						AddRange(coll, declaration);
					AddImplementationNameRange(coll, prototype, scope, isPreview);
					return;
				}
				AddRange(coll, declaration);
			}
			else
				AddRange(coll, declaration);
		}

		#endregion
		#region RenameBase overrides

		protected void ApplyRename(RefactoringContext context) {
			ApplyRename(context, GetRangesToRename(context));
		}
		/// <summary>
		/// BreakLinks must run before SetUpLinks, so the new list does not overlap stale links on
		/// the same ranges. Null or empty ranges do nothing.
		/// </summary>
		protected void ApplyRename(RefactoringContext context, FileSourceRangeCollection ranges) {
			if(ranges == null || ranges.Count == 0)
				return;
			BreakLinks(context, ranges);
			SetUpLinks(context, ranges);
		}

		/// <summary>
		/// Sealed so every subclass goes through the same choice between VsRenameCommand and linked
		/// editing; the flag is reset first so it reflects only this call.
		/// </summary>
		protected sealed override void Apply(RefactoringContext context) {
			_VS05RenameInvoked = false;
			if(UseVS05Rename) {
				_VS05RenameInvoked = true;
				VsRenameCommand.Execute();
			}
			else
				ApplyRename(context);
		}

		#endregion
		#endregion
		#region Preview

		/// <summary>
		/// Preview ranges are restricted to the active document, because only it is painted.
		/// </summary>
		protected SourceRangeCollection GetSourceRanges(RefactoringEventArgs ea, bool isPreview) {
			RefactoringContext context = new RefactoringContext(ea);
			FileSourceRangeCollection ranges = GetRangesToRename(context, isPreview);
			return RenameHelper.GetDocumentRanges(context.Document, ranges);
		}

		/// <summary>
		/// Clears the stored ranges first, so a failure leaves no stale preview. The ranges are
		/// invalidated so the editor repaints them. Painting is requested only when ranges were
		/// found, and exceptions are logged.
		/// </summary>
		protected override void PrepareForPreview(PrepareRefactoringPreviewEventArgs ea, out bool wantPaintPreview) {
			wantPaintPreview = false;
			_SourceRangeCollection = null;
			try {
				_SourceRangeCollection = GetSourceRanges(ea, true);
				if(_SourceRangeCollection.Count == 0)
					return;
				InvalidateSourceRanges(_SourceRangeCollection, ea.TextView);
				wantPaintPreview = true;
			} catch(Exception ex) {
				Log.SendException("Exception in PrepareForPreview.", ex);
			}
		}

		/// <summary>
		/// Invalidates the same areas again so the highlight is erased, then drops the ranges.
		/// </summary>
		protected override void HidePreview(HideRefactoringPreviewEventArgs ea) {
			if(_SourceRangeCollection != null) {
				InvalidateSourceRanges(_SourceRangeCollection, ea.TextView);
				_SourceRangeCollection = null;
			}
		}

		/// <summary>
		/// The brush is disposed once every stored range is painted.
		/// </summary>
		protected override void PaintPreview(EditorPaintEventArgs ea) {
			if(_SourceRangeCollection == null) 
				return;
			BrushStrokeHighlighter highlighter = new BrushStrokeHighlighter();
			using(Brush brush = new SolidBrush(RefactorColors.ChangeCode)) {
				foreach(SourceRange SourceRange in _SourceRangeCollection)
					highlighter.Paint(ea.Graphics, ea.TextView, SourceRange, brush);
			}
		}

		protected virtual void InvalidateSourceRanges(SourceRangeCollection sourceRanges, TextView textView) {
			if(sourceRanges == null)
				return;
			foreach(SourceRange range in sourceRanges) {
				Rectangle rect = textView.GetRectangleFromRange(range);
				// Inflate widens the rectangle by one space width on each side, so the highlight's
				// edges are repainted too.
				rect.Inflate(textView.SpaceWidth, 0);
				textView.Invalidate(rect);
			}
		}
		#endregion
		#region Other

		protected bool IsExplicitInterfaceMember(LanguageElement declaration) {
			if(declaration == null)
				return false;
			if(!(declaration is Member))
				return false;
			Member member = (Member)declaration;
			return member.IsExplicitInterfaceMember;
		}

		/// <summary>
		/// Previews never show progress; a real rename shows it only when the VisualizeProgress
		/// option is on.
		/// </summary>
		protected virtual IProgressVisualizer GetVisualizer(bool isPreview) {
			if(isPreview)
				return null;
			RenameOptions options = RenamePlugIn.Options;
			if(options.VisualizeProgress)
				return SolriNex.ProgressService.GetProgressVisualizer(VisualizerType.Progress, true, true);
			return null;
		}
		#endregion
		/// <summary>
		/// Caption and Description follow UseVS05Rename, so they match what Apply will actually do.
		/// </summary>
		public override string Caption {
			get { 
				if(UseVS05Rename)
					return SymbolicRename.Name;
				else
					return DevExpress.Refactor.Core.UI.Rename.Name;
			}
		}
		public override string Description {
			get {
				if(UseVS05Rename)
					return SymbolicRename.Description;
				else
					return DevExpress.Refactor.Core.UI.Rename.Description;
			}
		}
		/// <summary>
		/// True only when the environment version check passes, the active language is "Basic" and
		/// ProductManager.RestrictedMode is set. It is virtual, and Apply, Caption and Description
		/// all depend on it.
		/// </summary>
		public virtual bool UseVS05Rename { 
			get { return SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005) && SolriNex.Language.Active == "Basic" && IsFreeVBVersionLoaded(); }
		}
		public bool VS05RenameInvoked { get { return _VS05RenameInvoked; } }
	}
}
