/*
 * Models one method parameter, or the method's return value treated as an out parameter, while
 * parameters are being reordered. Each constructor captures the item's text, type, range and name
 * offset from the method declaration's saved code text, then calls SaveState so the original text
 * and range can be brought back later. ToReturnDeclaration and FromReturnDeclaration toggle return
 * status through ChangeText, which restores the saved text when the status matches the original
 * and builds default text otherwise. After the code text is rewritten, SetParamStartPos must be
 * called before RestoreRange and RestoreNameLink can locate the item again; CreateParam turns the
 * current state into a parser Param.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_ReorderParams
{
	public class ParamDeclaration
	{
		private string _Name;
		private string _Qualifier;
		private string _Text;

		private string _ParamType;

		/// <summary>
		/// A clone taken at construction, so later edits here leave the parsed method's own type
		/// reference unchanged.
		/// </summary>
		private TypeReferenceExpression _MemberTypeReference;

		/// <summary>
		/// Relative to the method declaration's saved code range start, so it indexes into
		/// CodeRange.Text rather than into the whole document.
		/// </summary>
		private SourceRange _TextRange;

		/// <summary>
		/// Tracked reference created by SetParamStartPos; RestoreRange does nothing while it is
		/// null.
		/// </summary>
		private TextReference _ParamStartPos;

		/// <summary>
		/// Set to -1 by the return-value constructor and -2 by the parameter constructor;
		/// WasReturnParameter and GetDefaultReturnParamName test for -1, and the public setter can
		/// change it.
		/// </summary>
		private int _ID;
		private bool _HasPointerType;
		private bool _IsOut;
		private bool _IsRef;
		private bool _IsVisible;
		private bool _IsLink;
		private bool _IsConst;
		private bool _IsReturn;
		/// <summary>
		/// Return status at construction; ChangeText compares _IsReturn against it to decide
		/// between saved and generated text.
		/// </summary>
		private bool _WasReturn;
		private bool _CanBeReturnParameter;
		private string _SavedDefaultReturnName;
		private string _SavedText;
		private SourceRange _SavedTextRange;
		private ILinkedIdentifierList _LinkList;
		/// <summary>
		/// Character distance from the start of the item's text to its name, or -1 when the range
		/// is empty or the language gives no offset.
		/// </summary>
		private int _NameOffset;
		private const string STR_DefaultTypeName = "SomeType";
		private const string STR_ObjectText = "object";
		private MethodDeclaration _MethodDeclaration;

		private ParamDeclaration(MethodDeclaration methodDeclaration)
		{
			_MethodDeclaration = methodDeclaration;
		}

		/// <summary>
		/// Builds the return-value item: name generated from the type, range covering the return
		/// type clause, and out direction.
		/// </summary>
		public ParamDeclaration(Method method, MethodDeclaration methodDeclaration)
			: this(methodDeclaration)
		{
			_CanBeReturnParameter = true;
			_ParamType = GetMethodType(method);
			_MemberTypeReference = GetMemberTypeReference(method);
			_IsVisible = ReturnTypeIsVisible(method);
			_Name = RefactorUtils.GenerateParamNameByType(RefactorUtils.ProcessType(_ParamType));
			_Qualifier = GetQualifierName(method);
			_TextRange = DefineReturnRange(method);
			_NameOffset = DefineReturnNameOffset(method);
			_Text = DefineReturnParamText();
			_HasPointerType = ((method.MemberTypeReference != null) && method.MemberTypeReference.IsPointerType);
			_IsConst = method.IsConst;
			_IsReturn = true;
			_IsLink = false;
			_IsRef = false;
			// Treating the return value as out makes CreateParam give it ArgumentDirection.Out.
			_IsOut = true;
			_WasReturn = _IsReturn;
			_ID = -1;
			// Must run last, because it copies _Text and _TextRange assigned above.
			SaveState();
		}

		public ParamDeclaration(Param param, Param impParam, MethodDeclaration methodDeclaration)
			: this(methodDeclaration)
		{
			// The implementation parameter is used only to decide whether the parameter could
			// become the return value; without one the parameter itself is used.
			if (impParam == null)
				impParam = param;
			_CanBeReturnParameter = DefineReturnParameterAbility(impParam);
			_Name = param.Name;
			_Qualifier = GetQualifierName(param);
			_ParamType = param.ParamType;
			_MemberTypeReference = GetMemberTypeReference(param);

			SourceRange paramRange = GetParamRange(param);
			// An empty range leaves _TextRange at its default, so DefineNameOffset then returns
			// -1.
			if (!paramRange.IsEmpty)
				_TextRange = paramRange.ExtractFromDocument(_MethodDeclaration.CodeRange.SaveTextRange.Start);

			_NameOffset = DefineNameOffset(param);
			_Text = SolriNex.StrUtil.GetText(_MethodDeclaration.CodeRange.Text, _TextRange);
			_HasPointerType = ((param.MemberTypeReference != null) && param.MemberTypeReference.IsPointerType);
			_IsConst = param.IsConst;
			_IsOut = param.IsOutParam;
			_IsRef = param.IsReferenceParam;
			_IsReturn = false;
			_IsVisible = true;
			_WasReturn = _IsReturn;
			_ID = -2;
			DefineLinkPresence(param, _MethodDeclaration.CodeEditor);
			SaveState();
		}

		/// <summary>
		/// A function with no declared type gets "object" in Basic and the placeholder name
		/// elsewhere; a null method also gets the placeholder, and every other case returns
		/// MemberType unchanged.
		/// </summary>
		string GetMethodType(Method method)
		{
			if (method == null)
				return STR_DefaultTypeName;

			if ((method.MethodType == MethodTypeEnum.Function) && (method.MemberType == null || method.MemberType == string.Empty))
			{
				if (_MethodDeclaration.CodeEditor.ActiveLanguage == "Basic")
					return STR_ObjectText;
				else
					return STR_DefaultTypeName;
			}
			return method.MemberType;
		}

		TypeReferenceExpression GetMemberTypeReference(Method method)
		{
			if (method == null)
				return null;

			if (method.MemberTypeReference != null)
				return method.MemberTypeReference.Clone() as TypeReferenceExpression;
			// A function lacking a type reference gets an "object" reference so later text
			// generation has a type to print.
			if ((method.MethodType == MethodTypeEnum.Function) && (method.MemberTypeReference == null))
				return new TypeReferenceExpression(STR_ObjectText);
			return null;
		}

		TypeReferenceExpression GetMemberTypeReference(Param param)
		{
			if (param == null || param.MemberTypeReference == null)
				return null;
			return param.MemberTypeReference.Clone() as TypeReferenceExpression;
		}

		/// <summary>
		/// Visible only when a return type is declared and its type range is non-empty; hidden
		/// return values get synthetic "As object" text and ranges.
		/// </summary>
		private bool ReturnTypeIsVisible(Method method)
		{
			if (method != null && (method.MemberType != null) && (method.MemberType != String.Empty))
				return !method.TypeRange.IsEmpty;
			else
				return false;
		}

		/// <summary>
		/// Parameters typed by a type character and parameters of partial methods are excluded
		/// outright; otherwise the assignment analysis decides.
		/// </summary>
		bool DefineReturnParameterAbility(Param param)
		{
			if (param.MemberTypeReference != null && param.MemberTypeReference.IsTypeCharacter)
				return false;
			if (_MethodDeclaration.IsPartial)
				return false;
			return DevExpress.SolriNex.StructuralParser.CodeAnalysis.AssignmentAnalysis.ParamererCanBeReturn(param);
		}

		/// <summary>
		/// Empty and point ranges count as empty; with no method declaration a real range counts as
		/// non-empty, otherwise the text is trimmed and tested.
		/// </summary>
		bool RangeTextIsEmpty(SourceRange range)
		{
			if (range.IsEmpty || range.IsPoint)
				return true;
			if (_MethodDeclaration == null)
				return false;
			SourceRange modifyingRange = range.ExtractFromDocument(_MethodDeclaration.CodeRange.SaveTextRange.Start);
			string text = SolriNex.StrUtil.GetText(_MethodDeclaration.CodeRange.Text, modifyingRange);
			if (String.IsNullOrEmpty(text))
				return true;
			text = text.Trim();
			return String.IsNullOrEmpty(text);
		}

		SourceRange GetParamRange(Param param)
		{
			if (param == null)
				return SourceRange.Empty;
			SourceRange result = new SourceRange(param.Range.Start, param.Range.End);

			if (param.AttributeSectionsCount > 0)
			{
				LanguageElement LE = param.AttributeSections[0] as LanguageElement;
				if (LE != null)
					if (LE.Range.Start < result.Start)
						result.Start = LE.Range.Start;
			}

			if (param.CommentCount > 0)
			{
				SourcePoint resultStartPoint = result.End;
				for (int i = 0; i < param.CommentCount; i++)
				{
					Comment comment = param.Comments[i];
					// Comments starting before the current end are skipped, not treated as a stop.
					if (!(comment.Range.Start < resultStartPoint))
					{
						SourceRange currRange = new SourceRange(resultStartPoint, comment.Range.Start);
						if (RangeTextIsEmpty(currRange))
						{
							resultStartPoint = comment.Range.End;
							continue;
						}
						break;
					}
				}
				result.End = resultStartPoint;
			}

			return result;
		}

		string GetQualifierName(Param param)
		{
			return GetQualifierName(param.Parent as Method);
		}

		string GetQualifierName(Method method)
		{
			if (method != null && method.NameQualifier != null)
				return SolriNex.Language.GenerateElement(method.NameQualifier);
			return String.Empty;
		}

		/// <summary>
		/// Basic functions span from "As" to the end of the type; with no As clause, a synthetic
		/// range the length of "As object" starts one column after the closing parenthesis. C-style
		/// languages span from the type, or an earlier const, to the end of the name; Basic subs
		/// and other languages get an empty range.
		/// </summary>
		SourceRange DefineReturnRange(Method method)
		{
			SourceRange result = SourceRange.Empty;

			switch (_MethodDeclaration.CodeEditor.ActiveLanguage)
			{
				case "Basic":
					if (method.MethodType == MethodTypeEnum.Function)
					{
						if (!method.AsRange.Start.IsEmpty && !method.TypeRange.End.IsEmpty)
							result = new SourceRange((method.AsRange.Start), (method.TypeRange.End));
						else
						{
							SourceRange range = method.ParamCloseRange;
							if (!range.IsEmpty)
							{
								string type = GetBasicDefaultReturnParamText(STR_ObjectText);
								SourcePoint startPoint = method.ParamCloseRange.End;
								startPoint = startPoint.OffsetPoint(0, 1);
								SourcePoint endPoint = new SourcePoint(startPoint.Line, startPoint.Offset + type.Length);
								result = new SourceRange(startPoint, endPoint);
							}
						}
					}
					break;
				case "CSharp":
				case "C/C++":
				case "JavaScript":
					SourcePoint rangeBegin = RefactorUtils.GetMethodTypeRange(method).Start;
					if (!method.ConstRange.IsEmpty)
					{
						if (method.ConstRange.Start < rangeBegin)
							rangeBegin = method.ConstRange.Start;
					}
					result = new SourceRange(rangeBegin, method.NameRange.End);
					break;
			}

			// Converted to the saved code range's coordinates like every other stored range.
			if (!result.IsEmpty)
				result = result.ExtractFromDocument(_MethodDeclaration.CodeRange.SaveTextRange.Start);
			return result;
		}

		/// <summary>
		/// Hidden or rangeless return values get "As object" whatever the active language.
		/// </summary>
		string DefineReturnParamText()
		{
			if (_IsVisible && !_TextRange.IsEmpty)
				return SolriNex.StrUtil.GetText(_MethodDeclaration.CodeRange.Text, _TextRange);
			return GetBasicDefaultReturnParamText(STR_ObjectText);
		}

		/// <summary>
		/// Returns the name's index within CodeRange.Text itself, not a distance from
		/// _TextRange.Start as DefineNameOffset does.
		/// </summary>
		int DefineSharpReturnNameOffset(Method method)
		{
			string text = _MethodDeclaration.CodeRange.Text;
			SourcePoint savedStartPoint = _MethodDeclaration.CodeRange.SaveTextRange.Start;

			SourcePoint nameStartPoint = method.NameRange.Start;
			nameStartPoint = nameStartPoint.ExtractFromDocument(savedStartPoint);
			return SolriNex.StrUtil.ToIndex(text, nameStartPoint);
		}

		int DefineBasicReturnNameOffset(Method method)
		{
			return -1;
		}

		int DefineReturnNameOffset(Method method)
		{
			if (_TextRange == SourceRange.Empty)
				return -1;

			if (_MethodDeclaration.CodeEditor.ActiveLanguage == "CSharp" ||
				_MethodDeclaration.CodeEditor.ActiveLanguage == "C/C++" ||
				_MethodDeclaration.CodeEditor.ActiveLanguage == "JavaScript")
				return DefineSharpReturnNameOffset(method);

			if (_MethodDeclaration.CodeEditor.ActiveLanguage == "Basic")
				return DefineBasicReturnNameOffset(method);

			return -1;
		}

		/// <summary>
		/// For "ref int count" with the range starting at "ref", the name index minus the start
		/// index gives 8.
		/// </summary>
		int DefineNameOffset(Param param)
		{
			if (_TextRange == SourceRange.Empty)
				return -1;
			string text = _MethodDeclaration.CodeRange.Text;
			SourcePoint savedStartPoint = _MethodDeclaration.CodeRange.SaveTextRange.Start;

			SourcePoint nameStartPoint = param.NameRange.Start;
			nameStartPoint = nameStartPoint.ExtractFromDocument(savedStartPoint);
			int nameIndex = SolriNex.StrUtil.ToIndex(text, nameStartPoint);
			int paramIndex = SolriNex.StrUtil.ToIndex(text, _TextRange.Start);
			return nameIndex - paramIndex;
		}

		/// <summary>
		/// Only the first linked identifier list found on the name is kept, and it is marked
		/// persistent.
		/// </summary>
		void DefineLinkPresence(Param param, CodeEditor codeEditor)
		{
			TextDocument doc = codeEditor.TextDocument;
			if (doc == null)
				return;
			ILinkedIdentifier[] links = SolriNex.LinkedIdentifiers.Find(doc, param.NameRange);
			_IsLink = links.Length > 0;
			if (_IsLink)
			{
				_LinkList = links[0].List;
				_LinkList.Options = LinkedIdentifierListOptions.Persistent;
			}
		}

		/// <summary>
		/// The default return name comes from the method declaration's saved name, falling back to
		/// this item's name.
		/// </summary>
		void SaveState()
		{
			if (_MethodDeclaration != null)
				_SavedDefaultReturnName = _MethodDeclaration.SaveName;
			else
				_SavedDefaultReturnName = Name;
			_SavedTextRange = _TextRange;
			_SavedText = _Text;
		}

		/// <summary>
		/// Only C/C++ alters the type: reference types are replaced and array modifiers optionally
		/// stripped. The result is always a clone, or null when no type is known.
		/// </summary>
		TypeReferenceExpression GetBaseParamTypeReference(bool stripArrayModifiers)
		{
			if (_MemberTypeReference == null)
				return null;

			string currentLanguage = _MethodDeclaration.CodeEditor.ActiveLanguage;

			TypeReferenceExpression resultTRE = _MemberTypeReference;

			if (currentLanguage == "C/C++")
			{
				resultTRE = SourceModelUtils.ReplaceReferenceType(resultTRE);
				if (stripArrayModifiers)
					resultTRE = RefactorUtils.GetTypeReferenceWithoutArrayModificator(resultTRE);
			}

			return resultTRE.Clone() as TypeReferenceExpression;
		}

		string GetDefaultInnerParamText()
		{
			int offset;
			return RefactorUtils.GenerateParamText(_Name, _MemberTypeReference, _IsConst, _IsOut, _IsRef, out offset);
		}

		/// <summary>
		/// Uses the array-stripped type when available, else _ParamType. Type "int" with name
		/// "GetCount" gives "int GetCount" in C-style languages and "As int" in Basic; other
		/// languages give an empty string.
		/// </summary>
		string GetDefaultReturnParamText()
		{
			string currentLanguage = _MethodDeclaration.CodeEditor.ActiveLanguage;
			TypeReferenceExpression typeReference = GetBaseParamTypeReference(true);
			string typeName = _ParamType;
			if (typeReference != null)
				typeName = RefactorUtils.GenerateType(typeReference);
			if (currentLanguage == "Basic")
				return GetBasicDefaultReturnParamText(typeName);
			if (currentLanguage == "CSharp" || currentLanguage == "C/C++" || currentLanguage == "JavaScript")
				return GetSharpDefaultReturnParamText(typeName, GetDefaultReturnParamName(), _IsConst);
			return String.Empty;
		}

		string GetDefaultParamText()
		{
			if (_IsReturn)
				return GetDefaultReturnParamText();
			return GetDefaultInnerParamText();
		}

		/// <summary>
		/// Returning to the original status brings back the exact saved text, so a parameter made
		/// the return value and then back keeps its original formatting.
		/// </summary>
		void ChangeText()
		{
			if (_IsReturn == _WasReturn)
				_Text = _SavedText;
			else
				_Text = GetDefaultParamText();
		}

		ArgumentDirection GetArgumentDirection()
		{
			// Out takes precedence when both flags are set.
			if (_IsOut)
				return ArgumentDirection.Out;
			if (_IsRef)
				return ArgumentDirection.Ref;
			return ArgumentDirection.In;
		}

		public static string GetSharpDefaultReturnParamText(string type, string methodName, bool isConst)
		{
			if (isConst)
				return String.Format("{0} {1} {2}", "const", type, methodName);
			return String.Format("{0} {1}", type, methodName);
		}

		public static string GetBasicDefaultReturnParamText(string type)
		{
			if (type == null || type.Length == 0)
				return String.Empty;
			return String.Format("As {0}", type);
		}

		public string GetDefaultReturnParamName()
		{
			return GetDefaultReturnParamName(true);
		}

		/// <summary>
		/// Linked methods and the return-derived item reuse the method's saved name; others get
		/// SharedText.Get followed by the processed name with its first letter upper-cased, then
		/// optionally type-qualified.
		/// </summary>
		public string GetDefaultReturnParamName(bool useQualifier)
		{
			string result = String.Empty;
			if (_MethodDeclaration.IsLink || ID == -1)
				result = _MethodDeclaration.SaveName;
			else
			{
				string processedName = RefactorUtils.ProcessName(_Name);
				result = SharedText.Get + Char.ToUpper(processedName[0]) + processedName.Remove(0, 1);
			}

			if (!useQualifier)
				return result;

			return SourceModelUtils.GetTypeQualifiedName(_Qualifier, result);
		}

		public void ToReturnDeclaration()
		{
			if (_IsReturn)
				return;
			_IsReturn = true;
			ChangeText();
		}

		public void FromReturnDeclaration()
		{
			if (!_IsReturn)
				return;
			_IsReturn = false;
			ChangeText();
		}

		/// <summary>
		/// Visible items and parameters are found by searching the current code text for _Text from
		/// the tracked start; a hidden return value gets a synthetic "As object"-length range at
		/// that start.
		/// </summary>
		public void RestoreRange()
		{
			string text = _MethodDeclaration.CodeRange.Text;
			if (_ParamStartPos == null)
				return;

			if (_IsVisible || !_IsReturn)
			{
				_TextRange = SolriNex.StrUtil.RangeOf(text, _ParamStartPos.StartPos, _Text);
			}
			else
			{
				string type = GetBasicDefaultReturnParamText(STR_ObjectText);
				SourcePoint startPoint = _ParamStartPos.Range.Start;
				SourcePoint endPoint = new SourcePoint(startPoint.Line, startPoint.Offset + type.Length);
				_TextRange = new SourceRange(startPoint, endPoint);
			}
		}

		/// <summary>
		/// Only linked, non-return parameters are relinked. With the text starting at index 20, a
		/// name offset of 4 and name "count", the link covers indexes 24 through 28.
		/// </summary>
		public void RestoreNameLink()
		{
			if (_IsLink && !_IsReturn)
			{
				CodeRange codeRange = _MethodDeclaration.CodeRange;
				int startOffset = SolriNex.StrUtil.ToIndex(codeRange.Text, _TextRange.Start) + _NameOffset;
				int endOffset = startOffset + _Name.Length - 1;
				codeRange.CreateLink(startOffset, endOffset, _LinkList);
			}
		}

		public void SetParamName(string name)
		{
			_Name = name;
		}

		/// <summary>
		/// Tracks a one-character range at the position and replaces any earlier reference, so only
		/// one is held; an empty point is ignored.
		/// </summary>
		public void SetParamStartPos(SourcePoint pos)
		{
			if (pos.IsEmpty)
				return;
			SourceRange currentRange = new SourceRange(pos.Line, pos.Offset, pos.Line, pos.Offset + 1);
			if (_ParamStartPos != null)
				_MethodDeclaration.CodeRange.RemoveReference(_ParamStartPos);
			_ParamStartPos = _MethodDeclaration.CodeRange.CreateReference(currentRange);
		}

		/// <summary>
		/// In C++, out parameters get a reference type; the direction follows the out and ref
		/// flags.
		/// </summary>
		public Param CreateParam()
		{
			Param currentParam = new Param(_ParamType, _Name);
			if (MemberTypeReference != null)
			{
				currentParam.MemberTypeReference = _MemberTypeReference;
				if (this._IsOut && SolriNex.Language.IsCPlusPlus)
					currentParam.MemberTypeReference = SourceModelUtils.CreateReferenceType(_MemberTypeReference);
			}
			currentParam.Direction = GetArgumentDirection();
			return currentParam;
		}

		public string Name { get { return _Name; } }

		public string Text
		{
			get { return _Text; }
			set
			{
				if (_Text == value)
					return;
				_Text = value;
			}
		}

		public SourceRange TextRange
		{
			get { return _TextRange; }
			set
			{
				if (_TextRange == value)
					return;
				_TextRange = value;
			}
		}

		public SourceRange SavedTextRange
		{
			get { return _SavedTextRange; }
			set
			{
				if (_SavedTextRange == value)
					return;
				_SavedTextRange = value;
			}
		}

		public string ParamType
		{
			get { return _ParamType; }
			set
			{
				if (_ParamType == value)
					return;
				_ParamType = value;
			}
		}

		public TypeReferenceExpression BaseParamTypeReference
		{
			get { return GetBaseParamTypeReference(false); }
		}

		public TypeReferenceExpression MemberTypeReference
		{
			get { return _MemberTypeReference; }
		}

		public ILinkedIdentifierList LinkList
		{
			get { return _LinkList; }
		}

		public int ID
		{
			get { return _ID; }
			set
			{
				if (_ID == value)
					return;
				_ID = value;
			}
		}

		public string SavedDefaultReturnName
		{
			get { return _SavedDefaultReturnName; }
			// For the return item, a new saved name regenerates its text at once.
			set
			{
				if (_SavedDefaultReturnName == value)
					return;
				_SavedDefaultReturnName = value;
				if (_IsReturn)
					_Text = GetDefaultParamText();
			}
		}

		public bool IsLink { get { return _IsLink; } }
		public bool IsOut { get { return _IsOut; } }
		public bool IsRef { get { return _IsRef; } }
		public bool IsReturn { get { return _IsReturn; } }
		public bool IsVisible { get { return _IsVisible; } }
		public bool HasPointerType { get { return _HasPointerType; } }
		/// <summary>
		/// Based on ID, which the setter can change, rather than on the stored return status.
		/// </summary>
		public bool WasReturnParameter { get { return (_ID == -1); } }
		public bool CanBeReturnParameter { get { return _CanBeReturnParameter; } }
	}
}
