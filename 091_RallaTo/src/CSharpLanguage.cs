/*
 * Registers C# with the SolriNex host as a language plug-in. The constructor sets C# syntax
 * properties on a LanguageExtension component and wires each of its events to a handler in this
 * class. Most handlers forward to a CSharpLanguageExtensionBase that the LanguageExtension
 * property builds on first access from the Visual Studio version and then reuses, so that version
 * must be readable from settings when the first forwarding event fires. The other handlers answer
 * directly: region and using formats, string-literal unescaping, variable removal ranges, block
 * start points, brace necessity, '@' keyword escaping, and code generators chosen by element kind.
 */
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.CodeDom.Compiler;
using CSharpLanguageExtensionHelper = TelraTro.CaretLocationHelper;

namespace RallaTo
{

#region class CSharpLanguage
	public class CSharpLanguage : StandardPlugIn
	{
		/// <summary>
		/// Component the host queries for C# syntax facts and raises events on; both its properties
		/// and its event subscriptions are set in InitializeComponent.
		/// </summary>
		private DevExpress.SolriNex.Extensions.LanguageExtension lngExtCSharp;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Backing cache for the LanguageExtension property; it stays null until the first handler
		/// that needs it runs.
		/// </summary>
		private CSharpLanguageExtensionBase _LanguageExtension;

		public CSharpLanguage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// BeginInit and EndInit bracket the property settings and event wiring, so the component
		/// and this plug-in finish initializing only after every handler is attached.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			lngExtCSharp = new DevExpress.SolriNex.Extensions.LanguageExtension(components);
			((System.ComponentModel.ISupportInitialize)(this.lngExtCSharp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// lngExtCSharp
			// 
			this.lngExtCSharp.BaseInstanceKeyword = "base";
			this.lngExtCSharp.CheckBaseMemberVirtualModifier = true;
			this.lngExtCSharp.ClassInstanceKeyword = "this";
			this.lngExtCSharp.DeclaresTypeBeforeName = true;
			this.lngExtCSharp.Description = "";
			this.lngExtCSharp.DotNetLanguageType = DevExpress.SolriNex.StructuralParser.DotNetLanguageType.CSharp;
			this.lngExtCSharp.ExtensionName = "CSharpExtension";
			this.lngExtCSharp.HasSerialMembersOrder = false;
			this.lngExtCSharp.IsCaseSensitive = true;
			this.lngExtCSharp.LanguageID = "CSharp";
			this.lngExtCSharp.LineContinuationCharacter = null;
			this.lngExtCSharp.MemberAccessOperator = ".";
			this.lngExtCSharp.PointerAccessOperator = ".";
			this.lngExtCSharp.RegionKeywords.End = "#endregion";
			this.lngExtCSharp.RegionKeywords.Start = "#region";
			this.lngExtCSharp.Register = true;
			this.lngExtCSharp.SingleLineCommentBegin = "//";
			this.lngExtCSharp.StatementTerminator = ";";
			this.lngExtCSharp.SupportedFileExtensions = ".cs";
			this.lngExtCSharp.SupportsCLRSettings = false;
			this.lngExtCSharp.SupportsConstantDeclarations = true;
			this.lngExtCSharp.SupportsDecoupledForeachDeclaration = false;
			this.lngExtCSharp.SupportsFileBuildAction = true;
			this.lngExtCSharp.SupportsImplicitPointers = true;
			this.lngExtCSharp.SupportsIncrementalParsing = true;
			this.lngExtCSharp.SupportsMacroses = false;
			this.lngExtCSharp.SupportsMultiLineComments = true;
			this.lngExtCSharp.SupportsNestedLanguages = false;
			this.lngExtCSharp.SupportsNestedNamespaceSearch = false;
			this.lngExtCSharp.SupportsObjectCreationFromMethod = false;
			this.lngExtCSharp.SupportsOutParameters = true;
			this.lngExtCSharp.SupportsParenslessCalls = false;
			this.lngExtCSharp.SupportsPrototypesAndImplementations = false;
			this.lngExtCSharp.SupportsPrototypesAndImplementions = false;
			this.lngExtCSharp.SupportsRootMembers = false;
			this.lngExtCSharp.SupportsRootNamespace = false;
			this.lngExtCSharp.SupportsTernaryExpressions = true;
			this.lngExtCSharp.SupportsTypes = true;
			this.lngExtCSharp.SupportsWithStatement = false;
			this.lngExtCSharp.TypeAccessOperator = ".";
			this.lngExtCSharp.VariableModifier = "";
			this.lngExtCSharp.XMLDocCommentBegin = "///";
			this.lngExtCSharp.XMLMultilineDocCommentBegin = "/**";
			this.lngExtCSharp.XMLMultilineDocCommentEnd = "*/";
			this.lngExtCSharp.GetLanguageElementCollapsibleRange += new DevExpress.SolriNex.Core.GetLanguageElementCollapsibleRangeEventHandler(lngExtCSharp_GetLanguageElementCollapsibleRange);
			this.lngExtCSharp.FormatUsingDirective += new DevExpress.SolriNex.Core.FormatUsingDirectiveEventHandler(lngExtCSharp_FormatUsingDirective);
			this.lngExtCSharp.GetProjectLoader += new DevExpress.SolriNex.Core.GetProjectLoaderEventHandler(lngExtCSharp_GetProjectLoader);
			this.lngExtCSharp.GetImplementsCode += new DevExpress.SolriNex.Core.GetImplementsCodeEventHandler(lngExtCSharp_GetImplementsCode);
			this.lngExtCSharp.GetVariableRemoveRanges += new DevExpress.SolriNex.Core.GetVariableRemoveRangesEventHandler(lngExtCSharp_GetVariableRemoveRanges);
			this.lngExtCSharp.GetBuiltInTypeWideningConversionTable += new DevExpress.SolriNex.Core.GetBuiltInTypeWideningConversionTableEventHandler(lngExtCSharp_GetBuiltInTypeWideningConversionTable);
			this.lngExtCSharp.GetCaretLocation += new DevExpress.SolriNex.Core.GetCaretLocationEventHandler(lngExtCSharp_GetCaretLocation);
			this.lngExtCSharp.CheckNumber += new DevExpress.SolriNex.Core.CheckNumberEventHandler(lngExtCSharp_CheckNumber);
			this.lngExtCSharp.GetFullTypeName += new DevExpress.SolriNex.Core.GetFullTypeNameEventHandler(lngExtCSharp_GetFullTypeName);
			this.lngExtCSharp.CheckProject += new DevExpress.SolriNex.Core.CheckProjectEventHandler(lngExtCSharp_CheckProject);
			this.lngExtCSharp.GetLanguageElementCodeGenerator += new DevExpress.SolriNex.Core.GetLanguageElementCodeGeneratorEventHandler(lngExtCSharp_GetLanguageElementCodeGenerator);
			this.lngExtCSharp.GetContinueStatement += new DevExpress.SolriNex.Core.GetContinueStatementEventHandler(lngExtCSharp_GetContinueStatement);
			this.lngExtCSharp.GetCodeDomProvider += new DevExpress.SolriNex.Core.GetCodeDomProviderEventHandler(lngExtCSharp_GetCodeDomProvider);
			this.lngExtCSharp.CheckBuiltInType += new DevExpress.SolriNex.Core.CheckBuiltInTypeEventHandler(lngExtCSharp_CheckBuiltInType);
			this.lngExtCSharp.GetExpressionCodeGenerator += new DevExpress.SolriNex.Core.GetExpressionCodeGeneratorEventHandler(lngExtCSharp_GetExpressionCodeGenerator);
			this.lngExtCSharp.GetTypeParameterInitializer += new DevExpress.SolriNex.Core.GetTypeParameterInitializerEventHandler(lngExtCSharp_GetTypeParameterInitializer);
			this.lngExtCSharp.GetIdentifierFromKeyword += new DevExpress.SolriNex.Core.GetIdentifierFromKeywordEventHandler(lngExtCSharp_GetIdentifierFromKeyword);
			this.lngExtCSharp.GetObjectTypeReferenceExpression += new DevExpress.SolriNex.Core.GetObjectTypeReferenceExpressionEventHandler(lngExtCSharp_GetObjectTypeReferenceExpression);
			this.lngExtCSharp.GetBlockNecessityInformation += new DevExpress.SolriNex.Core.GetBlockNecessityInformationEventHandler(lngExtCSharp_GetBlockNecessityInformation);
			this.lngExtCSharp.GetDefaultValueExpression += new DevExpress.SolriNex.Core.GetDefaultValueExpressionHandler(lngExtCSharp_GetDefaultValueExpression);
			this.lngExtCSharp.CheckKeyword += new DevExpress.SolriNex.Core.CheckKeywordEventHandler(lngExtCSharp_CheckKeyword);
			this.lngExtCSharp.CreateLanguageElement += new DevExpress.SolriNex.Core.CreateLanguageElementEventHandler(lngExtCSharp_CreateLanguageElement);
			this.lngExtCSharp.InheritType += new DevExpress.SolriNex.Core.InheritTypeEventHandler(lngExtCSharp_InheritType);
			this.lngExtCSharp.FormatRegion += new DevExpress.SolriNex.Core.FormatRegionEventHandler(lngExtCSharp_FormatRegion);
			this.lngExtCSharp.GetTokenCategory += new DevExpress.SolriNex.Core.GetTokenCategoryEventHandler(lngExtCSharp_GetTokenCategory);
			this.lngExtCSharp.GetXmlCodeGenerator += new DevExpress.SolriNex.Core.GetXmlCodeGeneratorEventHandler(lngExtCSharp_GetXmlCodeGenerator);
			this.lngExtCSharp.GetEscapedString += new DevExpress.SolriNex.Core.EscapedStringEventHandler(lngExtCSharp_GetEscapedString);
			this.lngExtCSharp.GetParser += new DevExpress.SolriNex.Core.GetParserEventHandler(lngExtCSharp_GetParser);
			this.lngExtCSharp.GetCodeBlockStart += new DevExpress.SolriNex.Core.GetCodeBlockStartEventHandler(lngExtCSharp_GetCodeBlockStart);
			this.lngExtCSharp.GetCodeGenerator += new DevExpress.SolriNex.Core.GetCodeGeneratorEventHandler(lngExtCSharp_GetCodeGenerator);
			this.lngExtCSharp.GetSimpleTypeName += new DevExpress.SolriNex.Core.GetSimpleTypeNameEventHandler(lngExtCSharp_GetSimpleTypeName);
			this.lngExtCSharp.GetOverloadableOperatorName += new DevExpress.SolriNex.Core.GetOverloadableOperatorNameEventHandler(lngExtCSharp_GetOverloadableOperatorName);
			this.lngExtCSharp.ImplementInterface += new DevExpress.SolriNex.Core.ImplementInterfaceEventHandler(lngExtCSharp_ImplementInterface);
			this.lngExtCSharp.GetLanguageElementIsCollapsible += new DevExpress.SolriNex.Core.GetLanguageElementIsCollapsibleEventHandler(lngExtCSharp_GetLanguageElementIsCollapsible);
			this.lngExtCSharp.GetTokens += new DevExpress.SolriNex.Core.GetTokensEventHandler(lngExtCSharp_GetTokens);
			this.lngExtCSharp.ProvideLinkClient += new DevExpress.SolriNex.Core.ProvideLinkClientEventHandler(lngExtCSharp_ProvideLinkClient);
			this.lngExtCSharp.ProvideTypeLinkClient += new DevExpress.SolriNex.Core.ProvideTypeLinkClientEventHandler(lngExtCSharp_ProvideTypeLinkClient);
			this.lngExtCSharp.GetDefaultAssemblyReferences += new DevExpress.SolriNex.Core.GetDefaultAssemblyReferencesEventHandler(lngExtCSharp_GetDefaultAssemblyReferences);
			this.lngExtCSharp.GetNullCheckExpression += new DevExpress.SolriNex.Core.GetNullCheckExpressionHandler(lngExtCSharp_GetNullCheckExpression);
			this.lngExtCSharp.GetElementBuilder += new DevExpress.SolriNex.Core.GetElementBuilderEventHandler(lngExtCSharp_GetElementBuilder);
			this.lngExtCSharp.RemoveKeywordEscapeCharactersFromIdentifier += new DevExpress.SolriNex.Core.RemoveKeywordEscapeCharactersFromIdentifierEventHandler(lngExtCSharp_RemoveKeywordEscapeCharactersFromIdentifier);
			this.lngExtCSharp.GetVisibility += new DevExpress.SolriNex.Core.GetVisibilityEventHandler(lngExtCSharp_GetVisibility);
			this.lngExtCSharp.CheckExtensionMethod += new DevExpress.SolriNex.Core.CheckExtensionMethodEventHandler(lngExtCSharp_CheckExtensionMethod);
			this.lngExtCSharp.GetNullReferenceExpression += new DevExpress.SolriNex.Core.GetNullReferenceExpressionEventHandler(lngExtCSharp_GetNullReferenceExpression);
			this.lngExtCSharp.GetBuiltInTypeNarrowingConversionTable += new DevExpress.SolriNex.Core.GetBuiltInTypeNarrowingConversionTableEventHandler(lngExtCSharp_GetBuiltInTypeNarrowingConversionTable);
			((System.ComponentModel.ISupportInitialize)(this.lngExtCSharp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		/// <summary>
		/// Returns null for every element type, so the CreateLanguageElement event below always
		/// yields null.
		/// </summary>
		public LanguageElement CreateLanguageElement(LanguageElementType type)
		{
			return null;
		}

		/// <summary>
		/// Created on first use because the concrete extension depends on the running Visual Studio
		/// version, which is read from SolriNex settings at that point.
		/// </summary>
		public CSharpLanguageExtensionBase LanguageExtension
		{
			get
			{
				if (_LanguageExtension == null)
				{
					VisualStudioVersion VSVersion = SolriNex.VSSettings.VisualStudioVersion;
					_LanguageExtension = CSharpLanguageExtensionBase.FromVisualStudioVersion(VSVersion);
				}
				return _LanguageExtension;
			}
		}

		private SourcePoint GetVariableEndPoint(Variable variable)
		{
			// An initialized variable ends after its initializer expression, so for "x = 5" the
			// end point lies after 5 rather than after the name.
			if (variable is InitializedVariable)
				return ((variable as InitializedVariable).Expression).Range.End;
			else
				return variable.NameRange.End;
		}

		private void lngExtCSharp_FormatRegion(string caption, ref string header, ref string footer)
		{
			// A caption of "Fields" gives the header "#region Fields"; the footer carries no
			// caption.
			header = String.Format("#region {0}", caption);
			footer = "#endregion";
		}

		private void lngExtCSharp_FormatUsingDirective(string aNamespace, ref string aUsingDirective)
		{
			aUsingDirective = string.Format("using {0};", aNamespace);
		}

		/// <summary>
		/// Turns the body of a C# string literal into the characters it denotes. On the first bad
		/// sequence the loop stops and escapedValue keeps only the characters built before it.
		/// </summary>
		private void lngExtCSharp_GetEscapedString(string value, bool isVerbatim, ref string escapedValue)
		{
			if (isVerbatim)
			{
				// In a verbatim literal the only escape is a doubled quote, so each "" becomes one
				// quote and backslashes are kept as they are.
				escapedValue = value.Replace("\"\"", "\"");
			}
			else
			{
				System.Text.StringBuilder resultValue = new System.Text.StringBuilder();
				bool fail = false;
				for (int i = 0, n = value.Length; i < n; i++)
				{
					char c = value[i];
					switch (c)
					{
						// A raw line break, a Unicode line or paragraph separator, or an unescaped
						// quote cannot appear inside a regular literal, so the scan stops here.
						case '\r':
						case '\n':
						case '\u2028':
						case '\u2029':
						case '"':
							fail = true;
							break;

						case '\\':
							// A backslash as the last character has no escape letter after it.
							if (i + 1 >= n)
							{
								fail = true;
								break;
							}
							char nextChar = value[i + 1];
							switch (nextChar)
							{
								case '"':
									resultValue.Append('\"');
									// Each simple escape consumes two characters: i++ here skips
									// the letter, and the loop's own increment moves past it.
									i++;
									break;

								case '\'':
									resultValue.Append('\'');
									i++;
									break;

								case '\\':
									resultValue.Append('\\');
									i++;
									break;

								case '0':
									resultValue.Append((char)0);
									i++;
									break;

								case 'a':
									resultValue.Append((char)7);
									i++;
									break;

								case 'b':
									resultValue.Append((char)8);
									i++;
									break;

								case 'f':
									resultValue.Append((char)12);
									i++;
									break;

								case 'n':
									resultValue.Append('\n');
									i++;
									break;

								case 'r':
									resultValue.Append('\r');
									i++;
									break;

								case 't':
									resultValue.Append('\t');
									i++;
									break;

								case 'v':
									resultValue.Append((char)11);
									i++;
									break;

								// \x takes one to four hex digits. For "\x41z", digits '4' and '1'
								// are read, 'z' ends the run, hex "41" is 65 ('A'), and i advances
								// by 3 so the next character read is 'z'.
								case 'x':
									if (i + 2 >= n)
									{
										fail = true;
										break;
									}
									if ("0123456789abcdefABCDEF".IndexOf(value[i + 2]) == -1)
									{
										fail = true;
										break;
									}
									int hexLength = 1;
									for (; hexLength < 4; hexLength++)
									{
										if (i + 2 + hexLength >= n ||
											"0123456789abcdefABCDEF".IndexOf(value[i + 2 + hexLength]) == -1)
										{
											break;
										}
									}
									string hex = value.Substring(i + 2, hexLength);
									int hexAsInt = Convert.ToInt32(hex, 16);
									resultValue.Append(Convert.ToChar(hexAsInt));
									i += hexLength + 1;
									break;

								case 'u':
									if (i + 5 >= n)
									{
										fail = true;
										break;
									}
									for (int j = i + 2; j <= i + 5; j++)
									{
										if ("0123456789abcdefABCDEF".IndexOf(value[j]) == -1)
										{
											fail = true;
											break;
										}
									}
									if (fail)
									{
										break;
									}
									string unicode = value.Substring(i + 2, 4);
									int unicodeAsInt = Convert.ToInt32(unicode, 16);
									resultValue.Append(Convert.ToChar(unicodeAsInt));
									// Skips the 'u' and the four digits; the loop increment then
									// steps past the last digit.
									i += 5;
									break;

								default:
									fail = true;
									break;
							}
							break;

						default:
							resultValue.Append(c);
							break;
					}
					if (fail)
					{
						break;
					}
				}
				escapedValue = resultValue.ToString();
			}
		}

		private void lngExtCSharp_GetParser(ref ParserBase aParser)
		{
			aParser = LanguageExtension.Parser;
		}

		private void lngExtCSharp_GetFullTypeName(string simpleName, ref string fullName)
		{
			fullName = LanguageExtension.GetFullTypeName(simpleName);
		}

		private void lngExtCSharp_GetSimpleTypeName(string aFullTypeName, ref string aSimpleTypeName)
		{
			aSimpleTypeName = LanguageExtension.GetSimpleTypeName(aFullTypeName);
		}

		private void lngExtCSharp_GetVisibility(MemberVisibility aVisibility, ref string aName, ref bool aSupported)
		{
			// Support is reported only when CodeGenHelper returns a non-empty keyword for the
			// visibility.
			aName = CodeGenHelper.GetVisibility(aVisibility);
			aSupported = false;
			if (aName.Length > 0)
				aSupported = true;
		}

		private CaretLocation lngExtCSharp_GetCaretLocation(string leftText, string rightText, LanguageElement activeElement)
		{
			// Only the text on either side of the caret is used; activeElement is not passed on.
			return CSharpLanguageExtensionHelper.GetCaretLocation(leftText, rightText);
		}

		private void lngExtCSharp_CheckKeyword(string keyword, ref bool result)
		{
			result = LanguageExtension.CheckKeyword(keyword);
		}

		private void lngExtCSharp_CreateLanguageElement(CreateLanguageElementEventArgs ea)
		{
			ea.Result = CreateLanguageElement(ea.ElementType);
		}

		private void lngExtCSharp_GetCodeDomProvider(ref CodeDomProvider provider)
		{
			provider = new Microsoft.CSharp.CSharpCodeProvider();
		}

		/// <summary>
		/// Adds to ranges the span to delete when a variable is removed, so that a declaration list
		/// such as "int a, b;" stays well formed.
		/// </summary>
		private void lngExtCSharp_GetVariableRemoveRanges(Variable variable, ArrayList ranges)
		{
			if (variable == null)
				return;
			if (!variable.IsInDeclarationList)
			{
				ranges.Add(variable.Range);
				return;
			}
			if (variable.IsStart || variable.IsMiddle)
			{
				// Removing a from "int a, b;" deletes from the start of 'a' to the start of 'b',
				// taking "a, " with it.
				Variable nextVariable = variable.NextVariable;
				ranges.Add(new SourceRange(variable.NameRange.Start, nextVariable.NameRange.Start));
				return;
			}
			if (variable.IsEnd)
			{
				// Removing the last variable b deletes from the end of a (or of a's initializer)
				// to the end of b, taking ", b" and leaving the terminator.
				Variable previousVariable = variable.PreviousVariable;
				ranges.Add(new SourceRange(GetVariableEndPoint(previousVariable),
					GetVariableEndPoint(variable)));
				return;
			}
		}

		private SourceRange lngExtCSharp_GetLanguageElementCollapsibleRange(LanguageElement element)
		{
			return LanguageExtension.GetCollapsibleRangeFromLanguageElement(element);
		}

		private bool lngExtCSharp_GetLanguageElementIsCollapsible(LanguageElement element)
		{
			return LanguageExtension.IsLanguageElementCollapsible(element);
		}

		private void lngExtCSharp_CheckBuiltInType(string typeName, ref bool result)
		{
			result = LanguageExtension.IsStandardType(typeName);
		}

		private void lngExtCSharp_GetExpressionCodeGenerator(ref ExpressionCodeGenBase generator)
		{
			generator = new CSharpExpressionCodeGen(new CSharpCodeGen());
		}

		private void lngExtCSharp_GetXmlCodeGenerator(ref XmlCodeGenBase generator)
		{
			generator = new CSharpXmlCodeGen(new CSharpCodeGen());
		}

		private void lngExtCSharp_GetLanguageElementCodeGenerator(LanguageElement element, ref LanguageElementCodeGenBase generator)
		{
			// The checks run in order and the first match wins; an element of no listed kind
			// leaves generator null. Each generator gets its own new CSharpCodeGen.
			generator = null;
			if (element == null)
				return;
			if (element is Expression)
				generator = new CSharpExpressionCodeGen(new CSharpCodeGen());
			else if (element is Member)
				generator = new CSharpMemberCodeGen(new CSharpCodeGen());
			else if (element is Statement)
				generator = new CSharpStatementCodeGen(new CSharpCodeGen());
			else if (element is SupportElement)
				generator = new CSharpSupportElementCodeGen(new CSharpCodeGen());
			else if (element is TypeDeclaration)
				generator = new CSharpTypeDeclarationCodeGen(new CSharpCodeGen());
			else if (element is XmlDocComment)
				generator = new CSharpXmlCodeGen(new CSharpCodeGen());
			else if (element is NamespaceReference)
				generator = new CSharpNamespaceReferenceGen(new CSharpCodeGen());
			else if (element is Namespace)
				generator = new CSharpNamespaceGen(new CSharpCodeGen());
		}

		private void lngExtCSharp_GetCodeBlockStart(LanguageElement element, ref SourcePoint start)
		{
			if (element == null)
			{
				start = SourcePoint.Empty;
				return;
			}
			start = element.Range.Start;
			// For a brace block, the start moves into the block body rather than staying at the
			// statement start.
			if (element is DelimiterCapableBlock)
			{
				DelimiterCapableBlock block = (DelimiterCapableBlock)(element as BaseElement);
				int line = block.BlockStart.Start.Line;
				if (line == block.BlockEnd.Start.Line)
					start = new SourcePoint(line, block.BlockStart.Start.Offset + 1);
				else
					start = new SourcePoint(line + 1, 1);
			}
		}

		/// <summary>
		/// Reports the braces to add to a parenting statement that has child nodes but no block.
		/// All outputs are cleared first, so an early return means no braces are needed.
		/// </summary>
		private void lngExtCSharp_GetBlockNecessityInformation(ParentingStatement statement, BlockInformationArgs ea)
		{
			ea.BlockStartTag = String.Empty;
			ea.BlockEndTag = String.Empty;
			ea.BlockStartPoint = SourcePoint.Empty;
			ea.BlockEndPoint = SourcePoint.Empty;
			if (statement == null || statement.HasBlock || statement.NodeCount == 0)
				return;
			// Case statements are skipped, so a switch section is never given braces here.
			if (statement is DevExpress.SolriNex.StructuralParser.Case)
				return;
			SourceRange blockDelimitersRange = SourceModelUtils.GetBlockDelimitersRange(statement);
			// An empty delimiter range means no place for braces could be found, and the cleared
			// outputs are kept.
			if (blockDelimitersRange.IsEmpty)
				return;
			ea.BlockStartTag = "{";
			ea.BlockEndTag = "}";
			ea.BlockStartPoint = blockDelimitersRange.Start;
			ea.BlockEndPoint = blockDelimitersRange.End;
		}

		private void lngExtCSharp_GetCodeGenerator(ref CodeGen generator)
		{
			generator = LanguageExtension.GetCodeGenerator();
		}

		private void lngExtCSharp_GetDefaultAssemblyReferences(ref StringCollection assemblyNames)
		{
		}

		private string lngExtCSharp_GetContinueStatement()
		{
			return "continue;";
		}

		private TokenCollection lngExtCSharp_GetTokens(string text)
		{
			return LanguageExtension.GetTokenCollection(text);
		}

		private string lngExtCSharp_GetTokenCategory(Token token)
		{
			return LanguageExtension.GetTokenCategory(token);
		}

		private void lngExtCSharp_CheckProject(EnvDTE.Project project, ref bool isSupported)
		{
			isSupported = LanguageExtension.IsProjectSupported(project);
		}

		private void lngExtCSharp_GetProjectLoader(ref ProjectLoaderBase loader)
		{
			loader = LanguageExtension.CreateProjectLoader();
		}

		private void lngExtCSharp_GetElementBuilder(ref ElementBuilder builder)
		{
			builder = LanguageExtension.GetElementBuilder();
		}

		private void lngExtCSharp_GetIdentifierFromKeyword(ref string keyword)
		{
			if (keyword == null || keyword.Length == 0)
				return;
			bool isKeyword = LanguageExtension.CheckKeyword(keyword) ||
				LanguageExtension.IsStandardType(keyword);
			if (!isKeyword)
				return;
			keyword = "@" + keyword;
		}

		/// <summary>
		/// Only names starting with '@' are changed, but Replace then removes every '@' in the
		/// string, not only the first.
		/// </summary>
		private void lngExtCSharp_RemoveKeywordEscapeCharactersFromIdentifier(ref string identifier)
		{
			if (identifier == null || identifier.Length <= 0)
				return;
			if (!identifier.StartsWith("@"))
				return;
			identifier = identifier.Replace("@", string.Empty);
		}

		private string lngExtCSharp_GetImplementsCode(Interface element, Member member, bool isFirstImplements)
		{
			return LanguageExtension.GenerateImplementsCode(element, null, isFirstImplements);
		}

		private void lngExtCSharp_ImplementInterface(TypeDeclaration type, Interface newInterface)
		{
			LanguageExtension.ImplementInterfaceForType(type, newInterface);
		}

		private ITypeLinkClient lngExtCSharp_ProvideTypeLinkClient()
		{
			return LanguageExtension.GetTypeLinkClient();
		}

		private ILinkClient lngExtCSharp_ProvideLinkClient()
		{
			return LanguageExtension.GetLinkClient();
		}

		/// <summary>
		/// Builds the expression default(name); for "T" the initializer is a call to "default" with
		/// the single argument T. A null or empty name leaves initializer unchanged.
		/// </summary>
		private void lngExtCSharp_GetTypeParameterInitializer(string name, ref Expression initializer)
		{
			if (SolriNex.StrUtil.IsNullOrEmpty(name))
				return;
			MethodReferenceExpression method = new MethodReferenceExpression(null, "default", SourceRange.Empty);
			MethodCallExpression methodCall = new MethodCallExpression(method);
			methodCall.Arguments.Add(new ElementReferenceExpression(name));
			initializer = methodCall;
		}

		private void lngExtCSharp_GetNullReferenceExpression(ref Expression expr)
		{
			expr = LanguageExtension.GetNullReferenceExpression();
		}

		private Expression lngExtCSharp_GetDefaultValueExpression(PrimitiveExpression primitive)
		{
			return LanguageExtension.GetDefaultValueExpression(primitive);
		}

		private void lngExtCSharp_CheckNumber(string number, ref bool result)
		{
			result = LanguageExtension.CheckNumber(number);
		}

		private void lngExtCSharp_GetObjectTypeReferenceExpression(ref TypeReferenceExpression expr)
		{
			expr = LanguageExtension.GetObjectTypeReferenceExpression();
		}

		/// <summary>
		/// A method counts as an extension only when its first parameter is an
		/// IExtensionMethodParam; a null method, a null parameter list or an empty one gives false.
		/// </summary>
		private void lngExtCSharp_CheckExtensionMethod(IMethodElement method, ref bool isExtension)
		{
			isExtension = false;
			if (method == null || method.Parameters == null || method.Parameters.Count == 0)
				return;
			IParameterElement parameter = method.Parameters[0];
			isExtension = parameter is IExtensionMethodParam;
		}

		private void lngExtCSharp_GetBuiltInTypeWideningConversionTable(out Hashtable conversionTable)
		{
			conversionTable = LanguageExtension.GetBuiltInTypeWideningConversionTable();
		}

		private Expression lngExtCSharp_GetNullCheckExpression(string valueName)
		{
			// Produces "valueName == <null reference>", using the language extension's null
			// expression for the right-hand side.
			ElementReferenceExpression leftExpression = new ElementReferenceExpression(valueName);
			Expression rightExpression = LanguageExtension.GetNullReferenceExpression();
			Expression operation = new RelationalOperation(leftExpression, RelationalOperator.Equality,
				rightExpression);
			return operation;
		}

		private void lngExtCSharp_GetOverloadableOperatorName(OperatorType op, int count, ref string operatorName)
		{
			// count is passed through with op, so CSharpOperatorHelper can give different names to
			// operators that share a symbol.
			operatorName = CSharpOperatorHelper.GetOperatorName(op, count);
		}

		private void lngExtCSharp_InheritType(TypeDeclaration type, TypeDeclaration ancestor)
		{
			LanguageExtension.InheritType(type, ancestor);
		}

		private void lngExtCSharp_GetBuiltInTypeNarrowingConversionTable(out Hashtable conversionTable)
		{
			conversionTable = LanguageExtension.GetBuiltInTypeNarrowingConversionTable();
		}

	}
#endregion
}
