/*
 * Turns an existing method into C#-style property source text, or into a lone get/set accessor,
 * and also builds bodiless accessor and property prototypes from only a type and a parameter name.
 * Each public Generate method first builds an element tree and then passes it with an indent to
 * SolriNex.Language.GenerateElement. When the active language supports prototypes and
 * implementations, an accessor is a clone of the method renamed to "get" or "set". Otherwise the
 * method's body text is read, from the open document or from the file on disk, and wrapped as a
 * snippet statement block. For setters, uses of the method's first parameter inside that body are
 * first renamed to the setter parameter name.
 */
using System;
using System.IO;
using System.Collections;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_MethodToProperty {
	internal sealed class CodeCreator {
		const string STR_Value = "value";

		/// <summary>
		/// All members are static, and the private constructor keeps the class from being
		/// instantiated.
		/// </summary>
		private CodeCreator() {
		}

		/// <summary>
		/// Reads the whole file from disk and cuts out the range; an empty path, an empty range or
		/// a missing file gives an empty string.
		/// </summary>
		private static string GetText(string path, SourceRange range) {
			string text = string.Empty;
			if (SolriNex.StrUtil.IsNullOrEmpty(path) || range.IsEmpty)
				return text;
			if (!File.Exists(path))
				return text;

			using (StreamReader reader = new StreamReader(path)) {
				string content = reader.ReadToEnd();
				text = SolriNex.StrUtil.GetText(content, range);
			}
			return text;
		}

		/// <summary>
		/// Uses the file node's in-memory TextDocument when there is one, and otherwise falls back
		/// to reading FilePath from disk.
		/// </summary>
		private static string GetText(SourceFile fileNode, SourceRange range) {
			if (fileNode == null || range.IsEmpty)
				return string.Empty;
			TextDocument document = fileNode.Document as TextDocument;
			if (document != null)
				return document.GetText(range);
			return GetText(fileNode.FilePath, range);
		}

		/// <summary>
		/// Starts from the logical range of the body code. For language blocks, the start moves
		/// back to the end of the opening delimiter when that point comes earlier, so any text
		/// between the delimiter and the first statement is kept.
		/// </summary>
		private static SourceRange GetMethodRange(Method method) {
			if (method == null)
				return SourceRange.Empty;
			SourceRange range = method.BlockCodeRange.LogicalRange;
			SourcePoint start = method.BlockStart.End;
			if (method.BlockType == DelimiterBlockType.LanguageBlock && !start.IsEmpty && start < range.Start)
				range.Start = start;
			return range;
		}

		/// <summary>
		/// A body that is only whitespace is reported as empty, so callers can treat it the same as
		/// a missing body.
		/// </summary>
		private static string GetMethodText(Method method) {
			SourceFile fileNode = method.FileNode;
			SourceRange range = GetMethodRange(method);
			if (range.IsEmpty)
				return string.Empty;
			string text = GetText(fileNode, range);
			if (text.Trim() == string.Empty)
				return string.Empty;
			return text;
		}

		/// <summary>
		/// Rewrites every reference registered in the buffer to newName. A null buffer or an empty
		/// name changes nothing.
		/// </summary>
		private static void ChangeBufferReferences(SmartTextBuffer buffer, string newName) {
			if (buffer == null || SolriNex.StrUtil.IsNullOrEmpty(newName))
				return;
			for (int i = 0; i < buffer.TextReferences.Count; i++) {
				DevExpress.SolriNex.Core.TextReference reference = (DevExpress.SolriNex.Core.TextReference)buffer.TextReferences[i];
				reference.Text = newName;
			}
		}

		/// <summary>
		/// Requires at least one parameter and casts the first one to Param. It returns the trimmed
		/// body with every reference to that parameter renamed to referencesName.
		/// </summary>
		private static string GetMethodText(Method method, string referencesName) {
			string text = GetMethodText(method);
			ArrayList references = (method.Parameters[0] as Param).References;
			// With nothing to rename, the body is returned trimmed as it is.
			if (references == null || references.Count == 0)
				return text.Trim();

			if (SolriNex.StrUtil.IsNullOrEmpty(text))
				return text;

			SmartTextBuffer buffer = new SmartTextBuffer(text);
			SourceRange range = GetMethodRange(method);
			SourcePoint methodStart = range.Start;
			for (int i = 0; i < references.Count; i++) {
				LanguageElement element = references[i] as LanguageElement;
				if (element != null) {
					// Reference ranges are in document coordinates, so they are made relative to
					// the body start to line up with positions in the buffer built from the
					// extracted text.
					SourceRange referenceRange = element.Range.ExtractFromDocument(methodStart);
					buffer.CreateReference(referenceRange);
				}
			}
			ChangeBufferReferences(buffer, referencesName);
			return buffer.Text.Trim();
		}

		/// <summary>
		/// Builds the nested reference baseExpr.name with no source range, and uses it as the
		/// qualifier of a cloned accessor.
		/// </summary>
		private static Expression CompleteQualifier(Expression baseExpr, string name) {
			return new QualifiedNestedReference(baseExpr, name, SourceRange.Empty);
		}

		/// <summary>
		/// A setter prototype has a typed parameter but no body.
		/// </summary>
		private static Set GetSetterPrototype(TypeReferenceExpression paramType, string paramName) {
			Set setter = GetSetter(paramType, paramName, string.Empty);
			setter.IsPrototype = true;
			return setter;
		}

		/// <summary>
		/// A getter prototype has no body, and its accessor type is set to the return type.
		/// </summary>
		private static Get GetGetterPrototype(TypeReferenceExpression returnType) {
			Get getter = GetGetter(string.Empty);
			getter.AcessorType = returnType;
			getter.IsPrototype = true;
			return getter;
		}

		/// <summary>
		/// A typed parameter is added only when both a type and a name are given, and a body only
		/// when code is non-empty.
		/// </summary>
		private static Set GetSetter(TypeReferenceExpression paramType, string paramName, string code) {
			Set setter = new Set();
			if (paramType != null && !SolriNex.StrUtil.IsNullOrEmpty(paramName)) {
				Param param = new Param(paramName);
				param.MemberTypeReference = paramType;
				setter.AddDetailNode(param);
			}

			if (!SolriNex.StrUtil.IsNullOrEmpty(code)) {
				SnippetCodeStatementBlock statement = new SnippetCodeStatementBlock(code);
				setter.AddNode(statement);
			}
			return setter;
		}

		private static Get GetGetter(string code) {
			Get getter = new Get();
			if (!SolriNex.StrUtil.IsNullOrEmpty(code)) {
				SnippetCodeStatementBlock statement = new SnippetCodeStatementBlock(code);
				getter.AddNode(statement);
			}
			return getter;
		}

		private static LanguageElement GetSetter(Method method, string propName, string paramName, bool generateVisibility) {
			return GetSetter(method, propName, paramName, generateVisibility, true);
		}

		/// <summary>
		/// In prototype-capable languages the setter is a clone renamed "set". Each reference to
		/// its first parameter is swapped for a plain reference named paramName, and then the
		/// parameter itself is renamed to propName. In other languages a Set node is built from the
		/// first parameter's type and the renamed body text, and it optionally copies the method's
		/// visibility.
		/// </summary>
		private static LanguageElement GetSetter(Method method, string propName, string paramName, bool generateVisibility, bool generateQualifier) {
			if (method == null)
				return null;
			LanguageElement result;
			if (SolriNex.Language.SupportsPrototypesAndImplementations()) {
				Method setter = method.Clone() as Method;
				setter.Name = "set";
				if (generateQualifier)
					setter.NameQualifier = CompleteQualifier(method.NameQualifier, propName);
				if (setter.ParameterCount > 0) {
					Param param = (Param)setter.Parameters[0];
					ArrayList references = param.References;
					if (references != null) {
						for (int i = 0; i < references.Count; i++) {
							LanguageElement element = references[i] as LanguageElement;
							element.Parent.ReplaceDetailNode(element, new ElementReferenceExpression(paramName, SourceRange.Empty));
						}
					}
					param.Name = propName;
				}
				result = setter;
			} else {
				Param param = (Param)method.Parameters[0];
				TypeReferenceExpression typeRef = param.MemberTypeReference;
				string methodText = GetMethodText(method, paramName);
				Set setter = GetSetter(typeRef, paramName, methodText);
				if (generateVisibility)
					setter.Visibility = method.Visibility;
				result = setter;
			}
			return result;
		}

		private static LanguageElement GetGetter(Method method, string propName, bool generateVisibility) {
			return GetGetter(method, propName, generateVisibility, true);
		}

		/// <summary>
		/// Same split as the setter: either a clone renamed "get", optionally qualified by
		/// propName, or a Get node wrapping the trimmed method body.
		/// </summary>
		private static LanguageElement GetGetter(Method method, string propName, bool generateVisibility, bool generateQualifier) {
			if (method == null)
				return null;
			LanguageElement result;
			if (SolriNex.Language.SupportsPrototypesAndImplementations()) {
				Method getter = method.Clone() as Method;
				getter.Name = "get";
				if (generateQualifier)
					getter.NameQualifier = CompleteQualifier(method.NameQualifier, propName);
				result = getter;
			} else {
				string methodText = GetMethodText(method);
				if (!string.IsNullOrEmpty(methodText))
					methodText = methodText.Trim();
				Get getter = GetGetter(methodText);
				if (generateVisibility)
					getter.Visibility = method.Visibility;
				result = getter;
			}
			return result;
		}

		/// <summary>
		/// Appends to list a clone of the method's doc comment, if there is one, followed by clones
		/// of each attribute section in order. A null source adds nothing.
		/// </summary>
		private static void AddSupportElementsForGeneration(ElementList list, Method source) {
			if (source == null)
				return;
			LanguageElement docCommentClone = null;
			if (source.DocComment != null) {
				docCommentClone = source.DocComment.Clone() as LanguageElement;
				list.AddNode(docCommentClone);
			}
			for (int i = 0; i < source.AttributeSectionsCount; i++) {
				LanguageElement section = source.AttributeSections[i] as LanguageElement;
				if (section != null) {
					docCommentClone = section.Clone() as LanguageElement;
					list.AddNode(docCommentClone);
				}
			}
		}

		/// <summary>
		/// Reads the file's text and takes the line at the point. It converts the point's offset
		/// into a column that counts tabs by the active text view's tab size.
		/// </summary>
		public static int GetWhiteSpaceCount(string path, SourcePoint point) {
			if (SolriNex.StrUtil.IsNullOrEmpty(path) || point.IsEmpty)
				return 0;
			string text = GetText(path);
			if (SolriNex.StrUtil.IsNullOrEmpty(text))
				return 0;
			string line = SolriNex.StrUtil.GetLineText(text, point.Line);
			int tabSize = SolriNex.TextViews.Active.TabSize;
			return SolriNex.StrUtil.OffsetToTabColumn(line, tabSize, point.Offset);
		}

		/// <summary>
		/// Open documents win over disk. Their full names are compared to path without regard to
		/// case.
		/// </summary>
		public static string GetText(string path) {
			if (SolriNex.StrUtil.IsNullOrEmpty(path))
				return string.Empty;
			foreach (TextDocument document in SolriNex.Documents.AllTextDocuments) {
				if (string.Compare(document.FullName, path, true) == 0)
					return document.Text;
			}
			if (!File.Exists(path))
				return string.Empty;
			string text;
			using (StreamReader reader = new StreamReader(path)) {
				text = reader.ReadToEnd();
			}
			return text;
		}

		public static string GenerateSetterPrototype(TypeReferenceExpression paramType, string paramName, int spacesCount) {
			return SolriNex.Language.GenerateElement(GetSetterPrototype(paramType, paramName), spacesCount);
		}

		public static string GenerateGetterPrototype(TypeReferenceExpression type, int spacesCount) {
			return SolriNex.Language.GenerateElement(GetGetterPrototype(type), spacesCount);
		}

		/// <summary>
		/// The property holds just one accessor prototype. paramName is used only when isSetter is
		/// true.
		/// </summary>
		public static string GeneratePropertyPrototype(TypeReferenceExpression type, string propName, string paramName, bool isSetter, int spacesCount) {
			Property property = new Property(string.Empty, propName);
			property.MemberTypeReference = type;
			if (isSetter)
				property.AddNode(GetSetterPrototype(type, paramName));
			else
				property.AddNode(GetGetterPrototype(type));
			return SolriNex.Language.GenerateElement(property, spacesCount);
		}

		/// <summary>
		/// Returns an empty string when no setter element could be built, such as for a null
		/// method.
		/// </summary>
		public static string GenerateSetter(Method method, string propName, string paramName, bool generateVisibility, int indent, bool generateQualifier) {
			LanguageElement res = GetSetter(method, propName, paramName, generateVisibility, generateQualifier);
			if (res == null) return string.Empty;
			return SolriNex.Language.GenerateElement(res, indent);
		}

		public static string GenerateGetter(Method method, string propName, bool generateVisibility, int indent, bool generateQualifier) {
			LanguageElement res = GetGetter(method, propName, generateVisibility, generateQualifier);
			if (res == null) return string.Empty;
			return SolriNex.Language.GenerateElement(res, indent);
		}

		/// <summary>
		/// The property takes the method's type, visibility (when asked) and a copy of its access
		/// specifiers. The inner accessor is built without its own visibility or qualifier.
		/// </summary>
		public static string GenerateProperty(Method method, string propName, string paramName, bool isSetter, bool generateVisibility, int indent) {
			if (method == null) return string.Empty;
			Property property = new Property(method.MemberType, propName);
			property.MemberTypeReference = method.MemberTypeReference;
			if (generateVisibility)
				property.Visibility = method.Visibility;
			if (method.AccessSpecifiers != null)
				property.SetAccessSpecifiers(method.AccessSpecifiers.Clone());

			if (isSetter) {
				// A setter property takes its type from the first parameter rather than from the
				// method's return type.
				if (method.ParameterCount > 0)
					property.MemberTypeReference = ((Param)method.Parameters[0]).MemberTypeReference;
				property.AddNode(GetSetter(method, propName, paramName, false, false));
			} else
				property.AddNode(GetGetter(method, propName, false, false));
			
			// The property is wrapped in an ElementList before generation.
			ElementList list = new ElementList();
			list.AddNode(property);
			return SolriNex.Language.GenerateElement(list, indent);
		}
	}
}
