using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using Refactor_ReorderAttributes;

namespace Refactor_ReorderParams{
	/// <summary>
	/// Represent of method header code.
	/// </summary>
	public class MethodDeclaration{
		private CodeRange _CodeRange;
		private CodeEditor _CodeEditor;

		private ParamCollection _ParamDeclarations;
		private ParamDeclaration _ActiveParameter;

		//Properties CodeRange references
		private TextReference _NamePosReference;
		private TextReference _ParamOpenReference,_ParamCloseReference;
		private TextReference _NotUsedParamsReference;
		private TextReference _TypeArrayReference = null;
		private TextReference _UnsafeKeywordReference = null;

		//Saved values
		private SourceRange _NameRange;
		private SourceRange _TypeRange;
		private SourceRange _ConstRange;
		private SourceRange _AsRange;
		private SourceRange _MethodKeyWordRange;
		private SourceRange _ExtensionParameterRange;
		private bool _IsConstructor;
		private string _SaveName;
		private string _SaveType;
		private string _SaveExpansion;
		private int _SaveParamCount;
		private ArrayList _InitialParamsDirections = null;

		//Properties value
		private bool _IsLink;
		private ILinkedIdentifierList _LinkList;
		private bool _HasParamArray;
		private bool _HasOptionalParam;
		private bool _HasParenTags;
		private bool _CaretIsAvailable;
		private bool _ExpansionWasChanged;
		private bool _NeedToChangeCode;
		private bool _ChangeName;
		private bool _IsUnsafe;
		private bool _ContainsYields;
		
		private bool _IsExtensionMethod;
		private bool _IsConst;
		private bool _IsPartial;
		private bool _IsMemberFunctionConst;
		private bool _HasTypeCharacter;
		private CallingConventionSpecifier _CallingConvention;
		private string _CharsetModifier;
		private Expression _Qualifier;
		private AccessSpecifiers _AccessSpecifiers;
		private MethodTypeEnum _MethodType;

		private LanguageElementCollection _Params;

		#region Constructors and Factory
		private MethodDeclaration(CodeEditor codeEditor){
			_CodeEditor = codeEditor;
			_ParamDeclarations = new ParamCollection();
			Initialize();
		}
		private MethodDeclaration(CodeEditor codeEditor, Method method){
			_CodeEditor = codeEditor;
			_ParamDeclarations = new ParamCollection();
			Initialize(method);
		}
		public static MethodDeclaration FromCaret(CodeEditor codeEditor){
			if(codeEditor == null || SolriNex.Source == null)
				return null;
			Method method = RefactorUtils.GetActiveMethod();
			if(method == null)
				return null;
			return new MethodDeclaration(codeEditor);
		}
		public static MethodDeclaration FromMethod(CodeEditor codeEditor, Method method){
			if(codeEditor == null || method == null)
				return null;
			return new MethodDeclaration(codeEditor, method);
		}
		#endregion

		#region Get saved info
		private void Initialize(){
			Initialize(RefactorUtils.GetActiveMethod());
		}
		private void Initialize(Method method){
			if(method == null)
				return;
			_ChangeName = true;
			SaveInitialFields(method);
			DefineCodeRange(method);
			_IsConstructor = (method.MethodType == MethodTypeEnum.Constructor);
			_NameRange = GetNameRange(method);
			_TypeRange = GetTypeRange(method);
			_ConstRange = GetConstRange(method);
			_AsRange = GetAsRange(method);
			_MethodKeyWordRange = GetMethodKeyWordRange(method);
			_IsUnsafe = GetUnsafeFlag(method);
			_ContainsYields = RefactorUtils.ContainsYields(method);
			_IsExtensionMethod = method.IsExtensionMethod();
			_IsConst = method.IsConst;
			_IsMemberFunctionConst = method.IsMemberFunctionConst;
			_IsPartial = method.IsPartial;
			_CallingConvention = method.CallingConvention;
			_CharsetModifier = method.CharsetModifier;
			_HasTypeCharacter = method.MemberTypeReference != null && method.MemberTypeReference.IsTypeCharacter;
			if(method.NameQualifier != null)
				_Qualifier = method.NameQualifier.Clone() as Expression;
			if(method.AccessSpecifiers != null)
				_AccessSpecifiers = method.AccessSpecifiers.Clone();
			_MethodType = method.MethodType;
			DefineReferences(method);
			SaveParams(method);
			DefineParamsDeclarations(method, _IsExtensionMethod);
			DefineNameLink(method);
			DefineActiveParameter(method);
			SaveInitialParamsDirections();
			SetCaretAvailability();
		}
		private void SaveInitialFields(Method method){
			_SaveName = method.Name;
			_SaveType = method.MemberType;
			SourceRange declarationRange = GetDeclarationRange(method);
			if(!declarationRange.IsEmpty)
				_SaveExpansion = RefactorUtils.GetText(_CodeEditor.TextDocument, _CodeEditor.FileNode, declarationRange);
		}
		private void DefineCodeRange(Method method){
			if(method == null)
				return;
			SourceRange declarationRange = GetDeclarationRange(method);
			// Without a range there is no CodeRange, and every later range is taken relative to
			// it, so this fails right away instead of going on.
			if(declarationRange == SourceRange.Empty)
				throw new Exception(string.Format("ParamReordering : can not define declaration range for the method : {0}", method.ToString()));
			_CodeRange = _CodeEditor.CreateCodeRange(declarationRange);
		}
		private SourceRange GetBasicDeclarationRange(Method method){
			if(method.MethodType == MethodTypeEnum.Constructor)
				return new SourceRange(method.ParamOpenRange.Start, method.ParamCloseRange.End);
			//Basic
			TypeReferenceExpression memberTypeReference = method.MemberTypeReference;
			bool isTypeCharacter = (memberTypeReference != null) && memberTypeReference.IsTypeCharacter;
			SourcePoint end = SourcePoint.Empty;
			SourceRange typeRange = method.TypeRange;
			// In Basic the range ends after the As type. When there is none, or the type is only a
			// type character, it ends at the closing paren.
			if(!typeRange.IsEmpty && !isTypeCharacter)
				end = new SourcePoint(method.TypeRange.End);
			else
				if(!method.ParamCloseRange.IsEmpty)
				end = new SourcePoint(method.ParamCloseRange.End);
			if(end.IsEmpty)
				return SourceRange.Empty;
			return new SourceRange(method.MethodKeyWordRange.Start, end);
		}
		private SourceRange GetCSharpDeclarationRange(Method method){
			if(method.ParamCloseRange.IsEmpty)
				return SourceRange.Empty;
			if(method.MethodType == MethodTypeEnum.Constructor)
				return new SourceRange(method.ParamOpenRange.Start, method.ParamCloseRange.End);
			//C#
			SourcePoint start = method.Range.Start;
			SourcePoint end = method.ParamCloseRange.End;
			// In C++ a trailing return type can come after the closing paren, so the range is
			// widened to cover it.
			if(method.MethodType == MethodTypeEnum.Function && method.MemberTypeReference != null){
				SourcePoint typeEnd = method.MemberTypeReference.Range.End;
				if(typeEnd > end)
					end = typeEnd;
			}
			return new SourceRange(start, end);
		}
		private SourceRange GetDeclarationRange(Method method){
			switch(_CodeEditor.ActiveLanguage){
				case "Basic":{
					return GetBasicDeclarationRange(method);
				}
				case "CSharp":
				case "C/C++":
				case "JavaScript":{
					return GetCSharpDeclarationRange(method);
				}
			}
			return GetCSharpDeclarationRange(method);
		}
		private SourceRange GetNameRange(Method method){
			if((_CodeRange != null) && (method.NameRange != SourceRange.Empty)){
				// Ranges are stored relative to the start of the CodeRange, so they stay correct
				// after the header text is rebuilt; RestoreToDocument maps them back.
				return method.NameRange.ExtractFromDocument(_CodeRange.SaveTextRange.Start);
			}
			return SourceRange.Empty;
		}
		/// <summary>
		/// Возвращает диапазон типа записанный в отдельном <see cref="CodeRange"/>
		/// </summary>
		/// <param name="method">Метод, для которого рассчитывается диапазон типа</param>
		private SourceRange GetTypeRange(Method method){
			if(method == null)
				return SourceRange.Empty;
			SourceRange typeRange = RefactorUtils.GetMethodTypeRange(method);
			if(!typeRange.IsEmpty)
				return typeRange.ExtractFromDocument(_CodeRange.SaveTextRange.Start);
			return SourceRange.Empty;
		}
		private SourceRange GetConstRange(Method method){
			if((method == null) || (method.ConstRange.IsEmpty))
				return SourceRange.Empty;
			SourcePoint codeRangeStart = _CodeRange.SaveTextRange.Start;
			return method.ConstRange.ExtractFromDocument(codeRangeStart);
		}
		private SourceRange GetAsRange(Method method){
			if((_CodeEditor.ActiveLanguage == "Basic") && (method.MethodType == MethodTypeEnum.Function))
				if(!method.AsRange.IsEmpty)
					return method.AsRange.ExtractFromDocument(_CodeRange.SaveTextRange.Start);
			return SourceRange.Empty;
		}
		private SourceRange GetMethodKeyWordRange(Method method){
			if(method.MethodKeyWordRange != SourceRange.Empty)
				return method.MethodKeyWordRange.ExtractFromDocument(_CodeRange.SaveTextRange.Start);
			return SourceRange.Empty;
		}
		private bool GetUnsafeFlag(Method method){
			if(method == null)
				return false;
			if(method.IsUnsafe == true)
				return true;
			TypeDeclaration parentClass = method.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
			if((parentClass != null) && parentClass.IsUnsafe == true)
				return true;
			return false;
		}
		private void DefineNameLink(Method method){
			TextDocument textDocument = _CodeEditor.TextDocument;
			if(textDocument == null)
				return;
			ILinkedIdentifier[] ids = SolriNex.LinkedIdentifiers.Find(textDocument, method.NameRange);
			_IsLink = (ids.Length > 0);
			if(_IsLink){
				_LinkList = ids[0].List;
				// Only the visible linked copies are updated while the header is edited.
				_LinkList.Options = LinkedIdentifierListOptions.UpdateOnlyVisibleOnes;
			}
		}
		/// <summary>
		/// Метод едоставляет проверку параметра на то, является лои он последним - параметром массива или
		/// параметром с дефолтныым значением. В этом случае он не может быть перемещен. Для таких параметров
		/// выставляется соответствующий флаг и метод возвращает значение <see langword="true"/>, для остальных
		/// - возвращает <see langword="false"/>
		/// </summary>
		/// <param name="param">объект параметра</param>
		/// <param name="prototypeParam">объект соответствующего параметра из прототипа</param>
		/// <returns><see langword="true"/> если параметр является последним специального типа</returns>
		private bool CheckForLastParameter(Param param, Param prototypeParam){
			if(prototypeParam != null)
				param = prototypeParam;
			if(RefactorUtils.IsParamArray(param)){
				_HasParamArray = true;
				return true;
			}
			if(param.IsOptional){
				_HasOptionalParam = true;
				return true;
			}
			return false;
		}
		/// <summary>
		/// Метод ищет в прототипе метода параметр с заданным номером
		/// </summary>
		/// <param name="prototype">Прототип метода</param>
		/// <param name="paramNumber">Номер параметра</param>
		/// <returns>Найденый параметр</returns>
		private Param FindParameterInProrotype(MethodPrototype prototype, int paramNumber){
			if(prototype == null)
				return null;
			if((paramNumber < 0) || (paramNumber > prototype.ParameterCount - 1))
				return null;
			return prototype.Parameters[paramNumber] as Param;
		}
		private Param FindParameterInImplementation(Method method, int paramNumber){
			if(method == null)
				return null;
			if((paramNumber < 0) || (paramNumber > method.ParameterCount - 1))
				return null;
			return method.Parameters[paramNumber] as Param;
		}
		/// <summary>
		/// Метод для определения положения параметра this в extension-методе
		/// </summary>
		/// <param name="method">Объект метода</param>
		/// <returns>Положение параметра this в методе</returns>
		private SourceRange GetExtensionParameterRange(Method method, bool isExtensionMethod){
			if(!isExtensionMethod || (_CodeRange == null) || (method.ParameterCount == 0))
				return SourceRange.Empty;
			Param param = method.Parameters[0] as Param;
			if((param == null) || param.Range.IsEmpty)
				return SourceRange.Empty;
			return param.Range.ExtractFromDocument(_CodeRange.SaveTextRange.Start);
		}
		/// <summary>
		/// Метод для определения внутренних параметров метода. Метод работает последовательно с каждым параметром метода.
		/// Если параметр является первым, последним или параметром params(поэтому он не может быть перемещен), 
		/// то для него не создается соответствующая информация <see cref="ParamDeclaration"/> для последующих
		/// операций
		/// </summary>
		/// <param name="method">Объект метода</param>
		private void DefineInnerParamDeclarations(Method method, bool isExtensionMethod){
			_SaveParamCount = method.ParameterCount;
			MethodPrototype methodPrototype = RefactorUtils.GetMethodPrototype(method) as MethodPrototype;
			Method firstImplementation = RefactorUtils.GetFirstMethodImplementation(method);
			int cnt = 0;
			int startCount = 0;
			_ExtensionParameterRange = SourceRange.Empty;
			if(isExtensionMethod){
				startCount++;
				_ExtensionParameterRange = GetExtensionParameterRange(method, isExtensionMethod);
			}
			// For an extension method, index 0 is the this parameter and is left out of the
			// reorderable list. ParamDeclaration IDs therefore count only the declarations made
			// here, starting at 0.
			for(int i=startCount; i<method.ParameterCount; i++){
				Param param = method.Parameters[i] as Param;
				if(param != null){
					Param prototypeParam = FindParameterInProrotype(methodPrototype, i);
					Param implementationParam = FindParameterInImplementation(firstImplementation, i);
					// Params-array and optional parameters (checked on the prototype when there is
					// one) are not wrapped. They stay in _Params and are appended last by
					// AddParametersToPrototype.
					if(CheckForLastParameter(param, prototypeParam) || param is IExtensionMethodParam){
						continue;
					}
					ParamDeclaration pd = new ParamDeclaration(param, implementationParam, this);
					// ID is the running index among wrapped parameters. The return declaration
					// keeps its own ID (read as -1 elsewhere), which marks it as the original
					// return value.
					pd.ID = cnt;
					cnt++;
					this._ParamDeclarations.Add(pd);
				}
			}
		}
		/// <summary>
		/// Метод определяет параметр метода, если тот является функцией. В этом слуае параметр функции 
		/// вставляется в список параметров как параметр, который может быть перемещен в список аргументов. 
		/// Для него создается соответствующий объект <see cref="ParamDeclaration"/>
		/// </summary>
		/// <param name="method">Объект метода</param>
		private void DefineReturnParamDeclaration(Method method){
			if(method == null || method.MethodType != MethodTypeEnum.Function)
				return;
			// Iterator methods are not given a return declaration, so their return type can never
			// move into the parameter list.
			if(RefactorUtils.ContainsYields(method))
				return;
			TypeReferenceExpression refType = method.MemberTypeReference;
			// A Basic type character gives no separate type text that could be moved, so no return
			// declaration is created.
			if(refType != null && refType.IsTypeCharacter)
				return;
			ParamDeclaration param = new ParamDeclaration(method, this);
			this._ParamDeclarations.Add(param);
		}
		/// <summary>
		/// Метод для работы со списком объектов <see cref="ParamDeclaration"/>. Resets a list and 
		/// defines information on internal parameters and return parameter (if Method is Function).
		/// </summary>
		/// <param name="method"> Метод</param>
		private void DefineParamsDeclarations(Method method, bool isExtensionMethod){
			_ParamDeclarations.Clear();
			// The position of the return declaration follows the language syntax: before the
			// parameters for C# and C/C++, and after them in Basic. ReturnParameter,
			// GetParamsOrder and the move rules all depend on this order.
			if(_CodeEditor.ActiveLanguage == "CSharp" || _CodeEditor.ActiveLanguage == "C/C++")
				DefineReturnParamDeclaration(method);
			DefineInnerParamDeclarations(method, isExtensionMethod);
			if(_CodeEditor.ActiveLanguage == "Basic")
				DefineReturnParamDeclaration(method);
		}
		/// <summary>
		/// Метод для сохранения начального порядка параметров
		/// </summary>
		private void SaveInitialParamsDirections(){
			_InitialParamsDirections = new ArrayList();
			if(_ParamDeclarations == null || _ParamDeclarations.Count == 0)
				return;
			for(int i=0; i<_ParamDeclarations.Count; i++){
				if(!_ParamDeclarations[i].IsReturn){
					ArgumentDirection direction = ArgumentDirection.In;
					if(_ParamDeclarations[i].IsOut)
						direction = ArgumentDirection.Out;
					else if(_ParamDeclarations[i].IsRef)
						direction = ArgumentDirection.Ref;
					_InitialParamsDirections.Add(direction);
				}
			}
		}
		/// <summary>
		/// Метод для сохранения изначального списка параметров метода
		/// </summary>
		/// <param name="method">Объект метода</param>
		private void SaveParams(Method method){
			if(method == null)
				return;
			// Parameters are copied from the prototype when one exists, so attributes such as
			// optional and params come from the declaration rather than the implementation.
			Method methodPrototype = RefactorUtils.GetMethodPrototype(method);
			if(methodPrototype != null)
				method = methodPrototype;
			_Params = new LanguageElementCollection();
			int paramCount = method.ParameterCount;
			for(int i=0; i<paramCount; i++){
				// Clones are used so that later edits to the document tree do not change these
				// saved originals.
				_Params.Add(method.Parameters[i].Clone() as Param);
			}
		}
		private ParamDeclaration GetFirstMoveableParameter(bool useReturnParam){
			ParamDeclaration result = null;
			if(_ParamDeclarations == null)
				return result;
			for(int i=0; i<_ParamDeclarations.Count; i++){
				SelectorPosition position = GetParamenterPosition(_ParamDeclarations[i]);
				if(position != SelectorPosition.None){
					if(useReturnParam || !_ParamDeclarations[i].IsReturn)
						return _ParamDeclarations[i];
				}
			}
			return null;
		}
		private Param GetActiveParam(){
			LanguageElement activeElement = SolriNex.Source.Active;
			if(activeElement == null)
				return null;
			if(activeElement is Param)
				return (Param)activeElement;
			return activeElement.GetParent(LanguageElementType.Parameter) as Param;
		}
		private void DefineActiveParameter(Method method){
			_ActiveParameter = GetFirstMoveableParameter(true);
			if(method == null || _ParamDeclarations == null)
				return;
			Param activeParam = GetActiveParam();
			if(activeParam != null){
				int paramPos = _ParamDeclarations.Find(activeParam.Name);
				SelectorPosition position = SelectorPosition.None;
				if(paramPos > -1 && paramPos <= _ParamDeclarations.Count - 1)
					position = GetParamenterPosition(_ParamDeclarations[paramPos]);
				if(position != SelectorPosition.None)
					_ActiveParameter = _ParamDeclarations[paramPos];
			}
			else{
				SourcePoint caretPoint = SourcePoint.Empty;
				if(_CodeEditor != null && _CodeEditor.TextView != null && _CodeEditor.TextView.Caret != null)
					caretPoint = _CodeEditor.TextView.Caret.SourcePoint;
				if(caretPoint.IsEmpty)
					return;
				if(!method.TypeRange.IsEmpty && method.TypeRange.Contains(caretPoint) && ReturnParameter != null){
					_ActiveParameter = ReturnParameter;
					return;
				}
				ParamDeclaration firstParam = GetFirstMoveableParameter(false);
				if(firstParam != null)
					_ActiveParameter = firstParam;
			}
		}
		private void DefineReferences(Method method){
			DefineNamePosReference();
			DefineNotUsedParamsReference(method);
			DefineParamTagReferences(method);
			DefineArrayReference(method);
			DefineUnsafeKeywordReference(method);
		}
		private void DefineNotUsedParamsReference(Method method){
			_NotUsedParamsReference = null;
			if(method == null)
				return;
			for(int i=0; i<method.ParameterCount; i++){
				Param param = method.Parameters[i] as Param;
				// Everything from the first optional or params parameter through the last
				// parameter is one fixed block. It is marked so painters can show it as unmovable.
				if(param.IsOptional || param.IsParamArray){
					Param lastParam = method.Parameters[method.ParameterCount - 1] as Param;
					SourcePoint codeRangeStart = _CodeRange.SaveTextRange.Start;
					SourceRange notUsedRange = new SourceRange(param.Range.Start, lastParam.Range.End);
					notUsedRange = notUsedRange.ExtractFromDocument(codeRangeStart);
					_NotUsedParamsReference = _CodeRange.CreateReference(notUsedRange);
					return;
				}
			}
		}
		private void DefineNamePosReference(){
			if(!_NameRange.IsEmpty)
				_NamePosReference = _CodeRange.CreateReference(new SourceRange(_NameRange.Start, _NameRange.Start));
		}
		private void DefineParamTagReferences(Method method){
			_ParamOpenReference = null;
			_ParamCloseReference = null;
			_HasParenTags = false;
			if(method == null || _CodeRange == null || method.ParamOpenRange.IsEmpty || method.ParamCloseRange.IsEmpty)
				return;
			_HasParenTags = true;
			SourcePoint codeRangeStart = _CodeRange.SaveTextRange.Start;
			SourceRange openRange = method.ParamOpenRange.ExtractFromDocument(codeRangeStart);
			SourceRange closeRange = method.ParamCloseRange.ExtractFromDocument(codeRangeStart);
			_ParamOpenReference = _CodeRange.CreateReference(openRange);
			_ParamCloseReference = _CodeRange.CreateReference(closeRange);
		}
		private void DefineArrayReference(Method method){
			if(method == null || _CodeEditor.ActiveLanguage != "C/C++")
				return;
			SourceRange arrayRange = SourceRange.Empty;
			TypeReferenceExpression arrayReference = RefactorUtils.GetMethodArrayReference(method);
			if(arrayReference != null){
				arrayRange = arrayReference.Range;
				// For a garbage-collected array return type, the range is made to start right
				// after the closing paren.
				if(arrayReference.GCType != GCReferenceType.None)
					arrayRange.Start = method.ParamCloseRange.End;
			}
			else{
				SourcePoint closeEnd = method.ParamCloseRange.End;
				// With no array suffix, an empty point after the closing paren marks where one
				// could go.
				arrayRange = new SourceRange(closeEnd, closeEnd);
			}
			if(arrayRange.IsEmpty)
				return;
			arrayRange = arrayRange.ExtractFromDocument(_CodeRange.SaveTextRange.Start);
			_TypeArrayReference = _CodeRange.CreateReference(arrayRange);
		}
		private void DefineUnsafeKeywordReference(Method method){
			if(method == null)
				return;
			if(_CodeEditor.ActiveLanguage != "CSharp")
				return;
			SourceRange unsafeRange = SourceRange.Empty;
			if(!method.UnsafeRange.IsEmpty)
				unsafeRange = method.UnsafeRange;
			else if(!method.VisibilityRange.IsEmpty){
				// With no unsafe keyword present, the anchor is placed one column after the
				// visibility keyword, where the keyword would be inserted.
				SourcePoint afterVisibility = method.VisibilityRange.End.OffsetPoint(0, 1);
				unsafeRange = new SourceRange(afterVisibility, afterVisibility);
			}
			else{
				SourcePoint methodStart = method.Range.Start;
				unsafeRange = new SourceRange(methodStart, methodStart);
			}
			if(unsafeRange.IsEmpty)
				return;
			unsafeRange = unsafeRange.ExtractFromDocument(_CodeRange.SaveTextRange.Start);
			_UnsafeKeywordReference = _CodeRange.CreateReference(unsafeRange);
			// The start of this reference is kept in place when text is inserted at its position.
			_UnsafeKeywordReference.OffsetStartPos = false;
		}
		private string GetActiveName(bool useQualifier){
			string qualifier = string.Empty;
			if(_Qualifier != null && useQualifier)
				qualifier = SolriNex.Language.GenerateElement(_Qualifier);
			if(ReturnParameter == null)
				return SourceModelUtils.GetTypeQualifiedName(qualifier, _SaveName);
			return ReturnParameter.GetDefaultReturnParamName(useQualifier);
		}
		/// <summary>
		/// Метод для определения следующего за текущим перемещаемого аргумента. Поиск идет от текущего аргумента
		/// до первого параметра. Если аргументов на возможность перемещения нет, то происходит возврат параметра
		/// с номером, который был до поиска. Если в этом объекте useCycle передано значение <see langword="true"/>, 
		/// то поиск переходит к параметрам, следующим за параметром по номеру. В этом случае поиск будет прерван 
		/// после того, как будет достигнут параметр, номер которого был до поиска, или после достижения последнего
		/// параметра в списке.
		/// </summary>
		private ParamDeclaration GetNearestMoveableParameter(MoveDirection direction, bool useCycle){
			if(_ActiveParameter == null)
				return null;
			ParamDeclaration param = _ActiveParameter;
			do{
				switch(direction){
					case MoveDirection.Backward:{
						param = _ParamDeclarations.GetPrior(param, useCycle);
						break;
					}
					case MoveDirection.Forward:{
						param = _ParamDeclarations.GetNext(param, useCycle);
						break;
					}
				}
				// The search went around the cycle without finding a movable parameter, so the
				// active one is kept.
				if(param == _ActiveParameter)
					break;
				if(param == null){
					param = _ActiveParameter;
					break;
				}
				SelectorPosition position = GetParamenterPosition(param);
				if(position != SelectorPosition.None)
					break;
				if(!useCycle){
					// Without cycling, reaching either end of the list with nothing movable leaves
					// the active parameter unchanged.
					if(direction == MoveDirection.Forward && _ParamDeclarations.IndexOf(param) == _ParamDeclarations.Count - 1){
						param = _ActiveParameter;
						break;
					}
					if(direction == MoveDirection.Backward && _ParamDeclarations.IndexOf(param) == 0){
						param = _ActiveParameter;
						break;
					}
				}
			}while(true);
			return param;
		}
		private ParamDeclaration GetNextMoveableParameter(bool useCycle){
			return GetNearestMoveableParameter(MoveDirection.Forward, useCycle);
		}
		private ParamDeclaration GetPriorMoveableParameter(bool useCycle){
			return GetNearestMoveableParameter(MoveDirection.Backward, useCycle);
		}
		/// <summary>
		/// Метод для изменения местами параметров, которые имеют номера в списке - Pos1 и Pos2
		/// </summary>
		/// <param name="Pos1">Номер первого параметра т списке <see cref="ParamDeclaration"/></param>
		/// <param name="Pos2">Номер второго параметра в списке <see cref="ParamDeclaration"/></param>
		private void TransposeParams(int Pos1, int Pos2){
			int pos1 = Math.Min(Pos1, Pos2);
			int pos2 = Math.Max(Pos1, Pos2);
			ParamDeclaration tempDeclaration = this._ParamDeclarations[pos1];
			switch(_CodeEditor.ActiveLanguage){
				case "Basic":{
					// In Basic the return slot is last, so it is always the higher index. The
					// value that moves down into it becomes the new return value, and the old one
					// rejoins the list.
					if(this._ParamDeclarations[pos2].IsReturn){
						if(this._IsConstructor)
							return;
						else{
							this._ParamDeclarations[pos2].FromReturnDeclaration();
							this._ParamDeclarations[pos1].ToReturnDeclaration();
						}
					}
					break;
				}
				case "CSharp":
				case "C/C++":
				case "JavaScript":{
					// In the C-like languages the return slot is index 0, so it is always the
					// lower index.
					if(this._ParamDeclarations[pos1].IsReturn){
						if(this._IsConstructor)
							return;
						else{
							this._ParamDeclarations[pos1].FromReturnDeclaration();
							this._ParamDeclarations[pos2].ToReturnDeclaration();
						}
					}
					break;
				}
			}
			// The swap runs after the return flags have been traded, so each object's IsReturn
			// matches its new slot.
			this._ParamDeclarations[pos1] = this._ParamDeclarations[pos2];
			this._ParamDeclarations[pos2] = tempDeclaration;
		}
		private void TransposeParams(ParamDeclaration Param1, ParamDeclaration Param2){
			int pos1 = this._ParamDeclarations.Find(Param1);
			int pos2 = this._ParamDeclarations.Find(Param2);
			TransposeParams(pos1, pos2);
		}
		/// <summary>
		/// Метод для перемещения активного(из переменной _ActiveParameter) параметра в соответствующем направлении.
		/// Действия зависят от параметров. Перемещаемый параметр может быть параметром метода или параметром функции.
		/// Перемещающиеся объект может находиться в допустимом месте перемещения или оно может быть за какими-либо границами
		/// (функцией или последним параметром, например). При перемещении за эти границы коичество аргументов
		/// меняется. Например, при перемещении влево параметра функции, функция становится методом, при перемещении
		/// параметра списка аргументов в список параметров, количество внутренних аргументов растет.
		/// </summary>
		/// <param name="direction">Направление перемещения параметра</param>
		private void MoveParameterInList(MoveDirection direction){
			ParamDeclaration destinationParam = GetNearDeclaration(direction);
			bool isMoveable = GetMoveAvailability(direction, this._ActiveParameter, destinationParam);
			if(isMoveable){
				// When the destination is the parameter itself, it is at the edge of the list.
				// Moving past that edge turns it into the return value, but never for a
				// constructor.
				if(this._ActiveParameter == destinationParam && !this._IsConstructor){
					if(this._ActiveParameter.CanBeReturnParameter){
						this._ActiveParameter.ToReturnDeclaration();
					}
				}
				else
					this.TransposeParams(this._ActiveParameter, destinationParam);
			}
		}
		/// <summary>
		/// Метод для перемещения параметра возврата в указанном направлении. Только для методов типа функция
		/// </summary>
		/// <param name="direction">Для определения направления перемещения</param>
		private void MoveReturnParameter(MoveDirection direction){
			ParamDeclaration destinationParam = GetNearDeclaration(direction);
			bool isMoveable = GetMoveAvailability(direction, this._ActiveParameter, destinationParam);
			if(!isMoveable)
				return;
			// A move that is allowed for the return value always takes it back into the list; it
			// never trades places with a neighbour.
			this._ActiveParameter.FromReturnDeclaration();
		}
		/// <summary>
		/// Метод для перемещения активного(из переменной _ActiveParameter) параметра в указанном направлении,
		/// постоянного или параметра функции
		/// </summary>
		/// <param name="direction">Задает направление перемещения</param>
		private void MoveActiveParameter(MoveDirection direction){
			SelectorPosition position = GetActiveParamenterPosition();
			if(_ActiveParameter != null && position != SelectorPosition.None){
				try{
					if(this._ActiveParameter.IsReturn)
						this.MoveReturnParameter(direction);
					else
						this.MoveParameterInList(direction);
				}
				finally{
					this.SetCaretAvailability();
				}
			}
		}
		#endregion

		#region Correct saved values
		/// <summary>
		/// Метод для установки соответствующих флагов, что занчение выражения было изменено.
		/// </summary>
		/// <param name="oldParamPos">Старая позиция параметра</param>
		/// <param name="oldReturnState">Сообщает, был ли активный объект параметра функцией до перемещения</param>
		private void SetFlagsForExpansionChanges(int oldParamPos, bool oldReturnState){
			int newParamPos = this._ParamDeclarations.Find(this._ActiveParameter);
			bool newReturnState = this._ActiveParameter.IsReturn;
			// A change of position or of return state requires the header text to be rebuilt. Only
			// a change of return state requires changes to code outside the header.
			this._ExpansionWasChanged = oldParamPos != newParamPos || !(oldReturnState == newReturnState);
			this._NeedToChangeCode = !(oldReturnState == newReturnState);
		}
		/// <summary>
		/// Метод, применяющийся при изменении объявления метода в окне изменения подписи. Метод обновляет 
		/// параметры ReturnParamDeclaration в соответствии с выбранным структурным объектом - параметром
		/// </summary>
		/// <param name="newReturnParameterID">Идентификационный номер объекта параметра <see cref="ParamDeclaration"/></param>
		private void ProcessReturnParameter(int newReturnParameterID, out bool wasChanged){
			wasChanged = false;
			ParamDeclaration formerRetParam = this.ReturnParameter;
			ParamDeclaration newRetParam = null;
			int retParamPosition = this._ParamDeclarations.Find(newReturnParameterID);
			if(retParamPosition >= 0)
				newRetParam = this._ParamDeclarations[retParamPosition];
			if(formerRetParam != newRetParam)
				wasChanged = true;
			else 
				return;
			if(formerRetParam != null)
				formerRetParam.FromReturnDeclaration();
			if(newRetParam != null)
				newRetParam.ToReturnDeclaration();
		}
		/// <summary>
		/// Створает коллекцию <see cref="ParamCollection"/> с новым списком объектов параметров метода
		/// </summary>
		/// <param name="newParamsOrder">Новый порядок идентификаторов параметров</param>
		private ParamCollection GetNewReorderedParameters(ArrayList newParamsOrder){
			ParamCollection result = new ParamCollection();
			if(_ParamDeclarations == null || _ParamDeclarations.Count == 0)
				return result;
			int paramsListCount = newParamsOrder.Count;
			for(int i=0; i<paramsListCount; i++){
				int idParam = (int)newParamsOrder[i];
				int pdPosition = this._ParamDeclarations.Find(idParam);
				ParamDeclaration pd = null;
				if(pdPosition >= 0)
					pd = this._ParamDeclarations[pdPosition];
				if(pd != null)
					result.Add(pd);
			}
			return result;
		}
		/// <summary>
		/// Refills the parameter declarations with the new parameters order
		/// </summary>
		/// <param name="parameters">New parameters order structure</param>
		private void RefreshParameters(ParamCollection parameters){
			if(_ParamDeclarations == null)
				return;
			_ParamDeclarations.Clear();
			if(parameters == null || parameters.Count == 0)
				return;
			int paramCount = parameters.Count;
			for(int i=0; i<paramCount; i++){
				_ParamDeclarations.Add(parameters[i]);
			}
		}
		/// <summary>
		/// Method for changes inner methods parameters. Must be aplied when dialog for new Method Signature 
		/// apply New Signature changes
		/// </summary>
		private void ProcessInnerParameters(ArrayList newParamsOrder, int newReturnParameterID){
			ParamCollection pdCollection = this.GetNewReorderedParameters(newParamsOrder);
			//Get function parameter
			ParamDeclaration returnDeclaration = null;
			// The return declaration is looked up before RefreshParameters clears the list;
			// newParamsOrder holds only inner parameter IDs.
			int retParamPosition = _ParamDeclarations.Find(newReturnParameterID);
			if(retParamPosition >= 0)
				returnDeclaration = _ParamDeclarations[retParamPosition];
			this.RefreshParameters(pdCollection);
			// The return declaration is added back at the language's return slot: last for Basic
			// and first otherwise, which ReturnParameter depends on.
			if(returnDeclaration != null){
				if(_CodeEditor.ActiveLanguage == "Basic")
					_ParamDeclarations.Add(returnDeclaration);
				else
					_ParamDeclarations.Insert(0, returnDeclaration);
			}
		}
		/// <summary>
		/// Метод корректирует положение объектов объявлений параметров
		/// </summary>
		private void CorrectParamDeclarationRanges(){
			for(int i=0; i<this._ParamDeclarations.Count; i++){
				this._ParamDeclarations[i].RestoreRange();
			}
		}
		private void CorrectParamDeclarationLinks(){
			for(int i=0; i<this._ParamDeclarations.Count; i++){
				this._ParamDeclarations[i].RestoreNameLink();
			}
		}
		private void GetNamePos(string name, out int startPos, out int endPos){
			startPos = -1;
			endPos = -1;
			int openParamPos = this._CodeRange.Text.IndexOf("(");
			if(openParamPos < 0)
				return;
			string methodPrototype = this._CodeRange.Text.Substring(0, openParamPos);
			// The last match before the first "(" is taken, so a return type or qualifier that
			// contains the name is passed over. endPos is inclusive.
			startPos = methodPrototype.LastIndexOf(name);
			if(startPos > -1)
				endPos = startPos + name.Length - 1;
		}
		private void CorrectNameLink(){
			if(!this._IsLink || this.OpenParenRange.IsEmpty)
				return;
			int start, end;
			this.GetNamePos(this.Name, out start, out end);
			this._CodeRange.CreateLink(start, end, _LinkList);
		}
		private void CorrectCodeRangeLinks(){
			// Old links point into the replaced text, so they are removed before the name and
			// parameter links are made again.
			this._CodeRange.RemoveLinks();
			this.CorrectNameLink();
			this.CorrectParamDeclarationLinks();
		}
		private void SetCaretAvailability(){
			this._CaretIsAvailable = this.ActiveParameter != null && this.ActiveParameter.IsReturn && !this._IsLink;
		}
		#endregion

		#region Refresh Data
		/// <summary>
		/// Метод для изменения положения объявления метода и соответствующих ему объектов. Метод используется
		/// при перемещении параметра. Сначала создается объект MethodHeaderChanger. Затем вызывается у объекта
		/// метод ChangeCodeRange
		/// </summary>
		private void ChangeCodeRange(){
			MethodHeaderChanger methodHeaderChanger = new MethodHeaderChanger(this);
			methodHeaderChanger.ChangeCodeRange();
		}
		/// <summary>
		/// Метод для обновления всей необходимой информации и объектов относительно объявления метода
		/// </summary>
		public void RefreshDatas(){
			// The saved text state is restored first, then the header is rebuilt and parameter
			// ranges and links are adjusted against the new text, in that order.
			this._CodeRange.RestoreState();
			this.ChangeCodeRange();
			this.CorrectParamDeclarationRanges();
			this.CorrectCodeRangeLinks();
		}
		#endregion

		#region Set active parameter
		/// <summary>
		/// Метод для установления нового активного параметра метода
		/// </summary>
		/// <param name="declaration">объект <see cref="ParamDeclaration"/> нового параметра</param>
		public void SetActiveParam(ParamDeclaration declaration){
			if(declaration == null || (declaration == this._ActiveParameter))
				return;
			this._ActiveParameter = declaration;
			this.SetCaretAvailability();
		}
		public void SetActiveParam(int paramPosition){
			if(paramPosition < 0)
				paramPosition = 0;
			if(paramPosition > this._ParamDeclarations.Count - 1)
				paramPosition = this._ParamDeclarations.Count - 1;
			ParamDeclaration declaration = this._ParamDeclarations[paramPosition];
			SetActiveParam(declaration);
		}
		public void ChangeActiveParam(MoveDirection direction){
			ChangeActiveParam(direction, true);
		}
		public void ChangeActiveParam(MoveDirection direction, bool useCycle){
			if(this._ParamDeclarations.Count == 0)
				return;
			switch(direction){
				case MoveDirection.Forward:{
					_ActiveParameter = _ParamDeclarations.GetNext(_ActiveParameter, useCycle);
					break;
				}
				case MoveDirection.Backward:{
					_ActiveParameter = _ParamDeclarations.GetPrior(_ActiveParameter, useCycle);
					break;
				}
			}
			SetCaretAvailability();
		}
		public void ChangeActiveMovableParam(MoveDirection direction){
			ChangeActiveMovableParam(direction, true);
		}
		public void ChangeActiveMovableParam(MoveDirection direction, bool useCycle){
			if(this._ParamDeclarations.Count == 0)
				return;
			switch(direction){
				case MoveDirection.Forward:{
					_ActiveParameter = this.GetNextMoveableParameter(useCycle);
					break;
				}
				case MoveDirection.Backward:{
					_ActiveParameter = this.GetPriorMoveableParameter(useCycle);
					break;
				}
			}
			SetCaretAvailability();
		}
		#endregion

		#region Change Method Code
		public void MakeReordering(MoveDirection direction){
			if(this.ActiveParameter == null)
				return;
			int oldParamPos = this._ParamDeclarations.Find(this._ActiveParameter);
			bool oldReturnState = this._ActiveParameter.IsReturn;
			try{
				// The flags and refresh run in finally, so the header is redrawn even if the move
				// throws.
				this.MoveActiveParameter(direction);
				return;
			}
			finally{
				this.SetFlagsForExpansionChanges(oldParamPos, oldReturnState);
				if(this._ExpansionWasChanged)
					this.RefreshDatas();
			}
		}
		/// <summary>
		/// Этот метод применяется при изменении заголовка метода в окне изменения сигнатуры. Метод определяет изменения,
		/// произошедшие с объявлением метода, в соответствии с которыми изменяется объявление метода, его параметры,
		/// ссылки на объявления методов в перегруженных методах и вызовах метода
		/// </summary>
		public void ChangeSignature(string newMethodName, int newReturnParameterID, ArrayList newParamsOrder){
			try{
				this.ProcessReturnParameter(newReturnParameterID, out this._NeedToChangeCode);
				this.ProcessInnerParameters(newParamsOrder, newReturnParameterID);
			}
			finally{
				// A signature change always forces a rebuild, even if nothing differs.
				this._ExpansionWasChanged = true;
				this.RefreshDatas();
			}
		}
		public void SetReturnVariableName(string name){
			ParamDeclaration returnParam = ReturnParameter;
			if(returnParam == null)
				return;
			returnParam.SetParamName(name);
		}
		/// <summary>
		/// Метод для определения порядка обновления вызовов метода. Обновление требуется, если вызвано перемещение блока
		/// параметров, перемещение параметра где-либо, кроме последней позиции или перемещение в функцию.
		/// </summary>
		/// <returns>Возвращает true, если требуется обновить вызовы метода</returns>
		public bool GetChangeMethodCallsNecessity(){
			if(this._ParamDeclarations == null || this._ParamDeclarations.Count == 0)
				return false;
			// retIndex is 1 only when the C-like return slot at index 0 is occupied; for Basic the
			// return slot is last and does not shift positions.
			int retIndex = 0;
			switch(_CodeEditor.ActiveLanguage){
				case "CSharp":{
					if(_ParamDeclarations[0].IsReturn)
						retIndex = 1;
					break;
				}
				case "C/C++":{
					if(_ParamDeclarations[0].IsReturn)
						retIndex = 1;
					break;
				}
				case "JavaScript":{
					if(_ParamDeclarations[0].IsReturn)
						retIndex = 1;
					break;
				}
			}
			for(int i=0; i<this._ParamDeclarations.Count; i++){
				// A return slot holding an ID of 0 or more means a real parameter was turned into
				// the return value, so every call site changes; the original return value has no position.
				if(this._ParamDeclarations[i].IsReturn){
					if(this._ParamDeclarations[i].ID >= 0)
						return true;
					continue;
				}
				// Any ID that no longer matches its position, after the return-slot offset, means
				// the argument order at call sites has changed.
				if(this._ParamDeclarations[i].ID != (i - retIndex))
					return true;
			}
			return false;
		}
		#endregion

		#region Create Prototype
		/// <summary>
		/// Метод для добавления параметров метода в прототип. Вставляемые параметры формируются объектами
		/// <see cref="ParamDeclaration"/>
		/// </summary>
		private void AddParametersToPrototype(MethodPrototype prototype){
			// Tracks which original indexes were already emitted, so the second loop only appends
			// those not covered by a declaration, such as trailing optional or params parameters
			// that were never wrapped.
			ArrayList prototypeAddedParams = new ArrayList();
			// The this parameter of an extension method is not wrapped and always stays first, so
			// declaration IDs are shifted by one to index _Params.
			int paramOffset = 0;
			if(_IsExtensionMethod && _Params.Count > 0){
				prototype.Parameters.Add(this._Params[0]);
				prototypeAddedParams.Add(0);
				paramOffset = 1;
			}
			//Сначала добавляются вновь объявленные параметры и перемещенные в список параметров из списка параметров функции
			for(int i=0; i<this._ParamDeclarations.Count; i++){
				ParamDeclaration pd = this._ParamDeclarations[i];
				// A former return value now in the list has no original Param (its ID is -1), so a
				// new one is built from the declaration.
				if(!pd.IsReturn && pd.WasReturnParameter){
					prototype.Parameters.Add(pd.CreateParam());
				}
				int storedID = pd.ID;
				// Negative IDs (the former return value) and out-of-range IDs have no entry in
				// _Params and are not recorded as added.
				if((storedID < 0) || (storedID + paramOffset >= _Params.Count))
					continue;
				storedID += paramOffset;
				prototypeAddedParams.Add(storedID);
				// A real parameter now in the return slot is marked as added but not emitted, so
				// the second loop does not put it back into the list.
				if(!pd.IsReturn)
					prototype.Parameters.Add(this._Params[storedID]);
			}
			//Затем перемещенные параметры
			for(int i=0; i<this._Params.Count; i++){
				if(prototypeAddedParams.Contains(i))
					continue;
				if((i < 0) || (i >= _Params.Count))
					continue;
				prototype.Parameters.Add(this._Params[i]);
			}
		}
		/// <summary>
		/// Метод для создания объекта MethodPrototype таким образом, 
		/// чтобы он имел соответствующие параметры
		/// </summary>
		public MethodPrototype CreateMethodPrototype(MethodPrototype initialPrototype){
			string returnParamType = string.Empty;
			string methodName = this.GetActiveName(false);
			TypeReferenceExpression returnParamTypeReference = null;
			ParamDeclaration retParam = this.ReturnParameter;
			if(retParam != null){
				returnParamType = retParam.ParamType;
				if(retParam.MemberTypeReference != null){
					returnParamTypeReference = retParam.MemberTypeReference;
					// The type reference is passed through ReplaceReferenceType only when a former
					// parameter becomes the return value; the method's own return type is kept as
					// is.
					if(!retParam.WasReturnParameter){
						returnParamTypeReference = SourceModelUtils.ReplaceReferenceType(returnParamTypeReference);
					}
				}
			}
			MethodPrototype methodPrototype = null;
			if(initialPrototype != null){
				// Cloning keeps the other settings of the existing prototype; only the name,
				// return type and parameters are replaced.
				methodPrototype = initialPrototype.Clone() as MethodPrototype;
				methodPrototype.Name = methodName;
				if(returnParamTypeReference != null)
					methodPrototype.MemberTypeReference = returnParamTypeReference;
				else
					methodPrototype.MemberType = returnParamType;
				// The parameters are cleared because AddParametersToPrototype rebuilds the whole
				// list.
				methodPrototype.Parameters.Clear();
			}
			else{
				methodPrototype = new MethodPrototype(returnParamType, methodName);
				if(returnParamTypeReference != null)
					methodPrototype.MemberTypeReference = returnParamTypeReference;
				methodPrototype.AccessSpecifiers = this._AccessSpecifiers;
				methodPrototype.IsConst = _IsConst;
				methodPrototype.IsMemberFunctionConst = _IsMemberFunctionConst;
				methodPrototype.CallingConvention = _CallingConvention;
				methodPrototype.CharsetModifier = _CharsetModifier;
				// A constructor keeps its kind. Otherwise the method is a Function only when a
				// return type reference exists; a return declaration without a reference gives
				// Void.
				if(this._IsConstructor)
					methodPrototype.MethodType = MethodTypeEnum.Constructor;
				else
					if(returnParamTypeReference != null)
					methodPrototype.MethodType = MethodTypeEnum.Function;
				else
					methodPrototype.MethodType = MethodTypeEnum.Void;
			}
			AddParametersToPrototype(methodPrototype);
			return methodPrototype;
		}
		#endregion

		#region Clear Fields
		public void ClearFields(){
			_LinkList = null;
		}
		#endregion

		#region Get Infornation
		public SourceRange GetNameRange(){
			if(_NamePosReference == null)
				return SourceRange.Empty;
			SourcePoint start = _NamePosReference.Range.Start;
			// The end is found from the current name length, since the name can change while the
			// return value is swapped.
			SourcePoint end = start.OffsetPoint(0, this.Name.Length);
			SourceRange nameRange = new SourceRange(start, end);
			return nameRange.RestoreToDocument(_CodeRange.PasteRange.Start);
		}
		/// <summary>
		/// Метод для определения порядка параметров метода с внутренними параметрами и, 
		/// если метод является функцией, с параметром функции. Если метод является функцией,
		/// то возвращается номер параметра функции, если нет - возвращается -2.
		/// </summary>
		/// <param name="paramsOrder">Список номеров внутренних параметров</param>
		/// <param name="returnParamNum">Идентифкационный номер параметра из списка параметров, если
		/// метод является функцией. Если метод не является функцией, метод возвращает -2</param>
		public void GetParamsOrder(out ArrayList paramsOrder, out int returnParamNum){
			paramsOrder = new ArrayList();
			// -2 means there is no return slot at all; -1 is the ID of the method's own original
			// return value, so the two must stay distinct.
			returnParamNum = -2;
			int firstRealParamNumber = 0;
			int paramCnt = this._ParamDeclarations.Count;
			if(this.ReturnParameter != null)
				returnParamNum = this.ReturnParameter.ID;
			switch(_CodeEditor.ActiveLanguage){
				case "Basic":{
					// In Basic the return slot is the last entry, so it is cut off the end of the
					// range instead of skipped at the start.
					if(returnParamNum != -2)
						paramCnt--;
					break;
				}
				case "CSharp":{
					if(returnParamNum != -2)
						firstRealParamNumber++;
					break;
				}
				case "C/C++":{
					if(returnParamNum != -2)
						firstRealParamNumber++;
					break;
				}
				case "JavaScript":{
					if(returnParamNum != -2)
						firstRealParamNumber++;
					break;
				}
			}
			for(int i=firstRealParamNumber; i<paramCnt; i++){
				paramsOrder.Add(this._ParamDeclarations[i].ID);
			}
		}
		/// <summary>
		/// Метод для определения имен параметров и параметра возврата(если метод является функцией)
		/// </summary>
		/// <param name="paramNames">коллекция имен внутренних параметров</param>
		/// <param name="returnParamName">имя параметра возврата. Пустая строка, если метод не является
		/// функцией</param>
		public void GetParameterNames(out StringCollection paramNames, out string returnParamName){
			returnParamName = string.Empty;
			if(this.ReturnParameter != null)
				returnParamName = this.ReturnParameter.Name;
			paramNames = new StringCollection();
			for(int i=0; i<ParamDeclarations.Count; i++){
				paramNames.Add(ParamDeclarations[i].Name);
			}
		}
		public ReturnParamOperation GetReturnParamOperation(){
			if(this.IsEqualToInitialState())
				return ReturnParamOperation.None;
			ArrayList paramsOrder;
			int returnParamNum;
			this.GetParamsOrder(out paramsOrder, out returnParamNum);
			for(int i=0; i<paramsOrder.Count; i++){
				// An ID of -1 inside the inner order means the original return value was moved
				// into the parameter list. If no return slot remains (num -2) this is
				// TakeParameter; otherwise another parameter took its place, giving
				// ChangeParameters.
				if(((int)paramsOrder[i]) == -1){
					// returnParamNum below -1 can only be -2, meaning no return slot now exists.
					if(returnParamNum < -1)
						return ReturnParamOperation.TakeParameter;
					return ReturnParamOperation.ChangeParameters;
				}
			}
			// No former return value among the parameters, but the return slot holds a real
			// parameter ID, so a parameter was lifted out to become the return value.
			if(returnParamNum > -1)
				return ReturnParamOperation.PutParameter;
			return ReturnParamOperation.InnerChanging;
		}
		/// <summary>
		/// Метод для определения возможности сортировки параметра
		/// </summary>
		/// <param name="declaration">Объект параметра, полодение из-за которого определяется</param>
		public SelectorPosition GetParamenterPosition(ParamDeclaration declaration){
			bool allowMoveBackward, allowMoveForward;
			allowMoveBackward = this.GetLeftMoveAbility(declaration);
			allowMoveForward = this.GetRightMoveAbility(declaration);
			// MovableStateNone means movable both ways here; None means not movable at all.
			if(allowMoveBackward && allowMoveForward)
				return SelectorPosition.MovableStateNone;
			if(allowMoveBackward && !allowMoveForward)
				return SelectorPosition.MovableStateLeft;
			if(!allowMoveBackward && allowMoveForward)
				return SelectorPosition.MovableStateRight;
			return SelectorPosition.None;
		}
		public SelectorPosition GetActiveParamenterPosition(){
			if(_ActiveParameter != null)
				return GetParamenterPosition(_ActiveParameter);
			// With no active parameter this reports movable both ways, not None.
			return SelectorPosition.MovableStateNone;
		}
		/// <summary>
		/// Метод для нахождения диапазона параметра в объявлении метода, при условии вычисления их позиций
		/// </summary>
		/// <param name="declaration">Объект параметра, для которого вычисляется после вычисления его позиции</param>
		public SourceRange GetParamenterRange(ParamDeclaration declaration){
			if(declaration == null)
				return SourceRange.Empty;
			return declaration.TextRange.RestoreToDocument(this._CodeRange.PasteRange.Start);
		}
        /// <summary>
        /// Метод для нахождения диапазона активного параметра в объявлении метода, 
        /// при условии вычисления его позиции
        /// </summary>
        public SourceRange GetActiveParamenterRange(){
			return this.GetParamenterRange(this._ActiveParameter);
		}
        /// <summary>
        /// Метод для нахождения диапазона параметра возврата в объявлении метода, 
        /// при условии вычисления его позиции
        /// </summary>
		public SourceRange GetReturnParamenterRange(){
			return this.GetParamenterRange(this.ReturnParameter);
		}
		public string GetInitialReturnParamName(){
			int pos = this._ParamDeclarations.Find(-1);
			if((pos < 0) || (pos > (this._ParamDeclarations.Count - 1)))
				return string.Empty;
			ParamDeclaration declaration = this._ParamDeclarations[pos];
			return declaration.Name;
		}
		public bool GetEmptyReturnTypePresence(){
			if(this.CodeEditor.ActiveLanguage != "Basic")
				return false;
			ParamDeclaration returnParam = this.ReturnParameter;
			if(returnParam == null)
				return false;
			// Basic reports an empty return type when the former return value is back in the
			// return slot but not visible.
			if(returnParam.WasReturnParameter && !returnParam.IsVisible)
				return true;
			return false;
		}
		#endregion

		#region Animation Description
		private ParamDeclaration GetNearDeclaration(MoveDirection direction){
			if(_ActiveParameter == null)
				return null;
			if(direction == MoveDirection.Backward)
				return _ParamDeclarations.GetPrior(_ActiveParameter, false);
			return _ParamDeclarations.GetNext(_ActiveParameter, false);
		}
		private ParamDeclaration GetNearDeclaration(ParamDeclaration declaration, MoveDirection direction){
			if(declaration == null)
				return null;
			if(direction == MoveDirection.Backward)
				return _ParamDeclarations.GetPrior(declaration, false);
			return _ParamDeclarations.GetNext(declaration, false);
		}
		public AnimationDescription GetSourceAnimationDescription(MoveDirection direction){
			ParamDeclaration destinationParam = GetNearDeclaration(direction);
			bool isMoveable = GetMoveAvailability(direction, _ActiveParameter, destinationParam);
			if(!isMoveable)
				return null;
			SourcePoint targetPoint = this.GetSourceRangeTarget(_ActiveParameter.TextRange, destinationParam.TextRange, direction);
			this.CorrectTargetForBorderParams(direction, _ActiveParameter, ref targetPoint);
			SourceRange sourceRange = GetActiveParamenterRange();
			return new AnimationDescription(sourceRange, _ActiveParameter.Text, targetPoint);
		}
		public AnimationDescription GetDestinationAnimationDescription(MoveDirection direction){
			ParamDeclaration destinationParam = GetNearDeclaration(direction);
			if(destinationParam == this._ActiveParameter)
				return null;
			MoveDirection revDirection = (direction == MoveDirection.Forward) ? MoveDirection.Backward : MoveDirection.Forward;
			bool isMoveable = GetMoveAvailability(revDirection, destinationParam, this._ActiveParameter);
			if(!isMoveable || this._ActiveParameter.IsReturn)
				return null;
			SourceRange sourceRange = GetParamenterRange(destinationParam);
			if(sourceRange.IsEmpty || sourceRange.Start == sourceRange.End)
				return null;
			SourcePoint targetPoint = this.GetSourceRangeTarget(destinationParam.TextRange, _ActiveParameter.TextRange, revDirection);
			this.CorrectTargetForBorderParams(revDirection, destinationParam, ref targetPoint);
			return new AnimationDescription(sourceRange, destinationParam.Text, targetPoint);
		}
		public AnimationDescription GetSourceCommaAnimationDescription(MoveDirection direction){
			ParamDeclaration destinationParam = GetNearDeclaration(_ActiveParameter, direction);
			bool commaAnimationIsAvailable = GetCommaAnimationAvailability(direction, _ActiveParameter, destinationParam);
			if(commaAnimationIsAvailable)
				return GetCommaAnimationDescription(_ActiveParameter, direction);
			return null;			
		}
		public AnimationDescription GetDestinationCommaAnimationDescription(MoveDirection direction){
			ParamDeclaration destinationParam = GetNearDeclaration(_ActiveParameter, direction);
			MoveDirection revDirection = direction == MoveDirection.Forward ? MoveDirection.Backward : MoveDirection.Forward;
			bool commaAnimationIsAvailable = GetCommaAnimationAvailability(revDirection, destinationParam, this._ActiveParameter);
			if(commaAnimationIsAvailable)
				return GetCommaAnimationDescription(destinationParam, revDirection);
			return null;
		}
		private int GetDeclarationLastLineLength(ParamDeclaration declaration){
			string declarationText = declaration.Text;
			int result = declarationText.Length;
			int linesCount = SolriNex.StrUtil.CountLines(declarationText);
			if(linesCount > 1)
				result = SolriNex.StrUtil.GetLineLength(declarationText, linesCount - 1);
			return result;
		}
		/// <summary>
		/// Метод для определения возможности анимации запятой для обоих параметров.
		/// </summary>
		/// <param name="direction">Направление перемещения параметра</param>
		/// <param name="sourceParam">Перемещаемый параметр</param>
		/// <param name="targetParam">Параметр на пути перемещения</param>
		private bool GetCommaAnimationAvailability(MoveDirection direction, ParamDeclaration sourceParam, ParamDeclaration targetParam){
			SelectorPosition sourceParamPosition = GetParamenterPosition(sourceParam);
			switch(this._CodeEditor.ActiveLanguage){
				case "Basic":{
					if(sourceParam.IsReturn || sourceParam == targetParam)
						return false;
					if((direction == MoveDirection.Forward) && (targetParam.IsReturn))
						return false;
					int paramPos = this._ParamDeclarations.IndexOf(sourceParam);
					if(paramPos == this._ParamDeclarations.Count - 1)
						return false;
					if((paramPos == this._ParamDeclarations.Count - 2) && (this._ParamDeclarations[this._ParamDeclarations.Count - 1].IsReturn))
						return false;
					break;
				}
				case "CSharp":{
					if(sourceParam.IsReturn || sourceParam == targetParam)
						return false;
					if((direction == MoveDirection.Backward) && (targetParam.IsReturn))
						return false;
					if(sourceParamPosition == SelectorPosition.MovableStateLeft)
						return false;
					break;
				}
				case "C/C++":{
					if(sourceParam.IsReturn || sourceParam == targetParam)
						return false;
					if((direction == MoveDirection.Backward) && (targetParam.IsReturn))
						return false;
					if(sourceParamPosition == SelectorPosition.MovableStateLeft)
						return false;
					break;
				}
				case "JavaScript":{
					if(sourceParam.IsReturn || sourceParam == targetParam)
						return false;
					if((direction == MoveDirection.Backward) && (targetParam.IsReturn))
						return false;
					if(sourceParamPosition == SelectorPosition.MovableStateLeft)
						return false;
					break;
				}
			}
			return true;
		}
		private AnimationDescription GetCommaAnimationDescription(ParamDeclaration declaration, MoveDirection direction){
			ParamDeclaration targetParam = GetNearDeclaration(declaration, direction);
			SourceRange sourceRange = GetParamenterRange(declaration);
			SourceRange targetRange = GetParamenterRange(targetParam);
			int sourceLineLength = GetDeclarationLastLineLength(declaration);
			int sourceLinesOffset = declaration.TextRange.End.Line - declaration.TextRange.Start.Line;
			int targetLineLength = GetDeclarationLastLineLength(targetParam);
			int targetLinesOffset = targetParam.TextRange.End.Line - targetParam.TextRange.Start.Line;
			int paramLinesOffset = targetLinesOffset - sourceLinesOffset;
			// Example: with last-line lengths of 5 for the source and 8 for the target, the comma
			// shifts 3 columns.
			int paramColumnOffset = targetLineLength - sourceLineLength;
			string commaString = ",";
			SourceRange commaRange = SolriNex.StrUtil.RangeOf(_CodeRange.Text, declaration.TextRange.End, commaString);
			if(commaRange == SourceRange.Empty)
				return null;
			commaRange = commaRange.RestoreToDocument(_CodeRange.PasteRange.Start);
			// The comma is animated only when it ends the same line as the parameter, and not when
			// moving back along a single line.
			if(commaRange.Start.Line != sourceRange.End.Line || (direction == MoveDirection.Backward && sourceRange.Start.Line == targetRange.Start.Line))
				return null;
			SourceRange movingRange = commaRange;
			// When moving back across lines, the comma keeps its line and changes only its column.
			if((direction == MoveDirection.Backward) && (targetRange.End.Line != sourceRange.Start.Line))
				paramLinesOffset = 0;
			movingRange = commaRange.OffsetRange(paramLinesOffset, paramColumnOffset);
			return new AnimationDescription(commaRange, commaString, movingRange.Start);
		}
		#endregion

		/// <summary>
		/// Определяет, необходимо ли вносить изменения в текст по окончании работы диалога
		/// </summary>
		/// <returns><see langword="true"/> если нужно менять текст и <see langword="false"/> если нет</returns>
		private bool GetChangeCodeNecessity(){
			// Find(-1) looks up the declaration whose ID is -1, that is, the original return
			// value; the result is a list position, not an ID.
			int retParamID = _ParamDeclarations.Find(-1);
			ParamDeclaration retParam = null;
			if(retParamID > -1)
				retParam = _ParamDeclarations[retParamID];
			// True when the list needs rewriting on close: either the current return slot holds a
			// parameter that had a real index (ID above -1), or the original return declaration
			// (ID -1) now sits in the parameter list.
			return (this.ReturnParameter != null && this.ReturnParameter.ID > -1 || retParam != null && !retParam.IsReturn);
		}
		/// <summary>
		/// This method returns<see langword="true"/> if the current parameter order and return parameter
		/// match the initial ones
		/// </summary>
		private bool IsEqualToInitialState(){
			int retParamID = ParamDeclarations.Find(-1);
			ParamDeclaration formerRetParam = null;
			if(retParamID > -1)
				formerRetParam = ParamDeclarations[retParamID];
			ParamDeclaration nowRetParam = this.ReturnParameter;
			if(formerRetParam != nowRetParam)
				return false;
			// Only the C-like languages keep the return slot at index 0, which shifts every inner
			// parameter by one; Basic keeps it last, so its offset stays 0.
			int retIndex = 0;
			if(nowRetParam != null){
				switch(_CodeEditor.ActiveLanguage){
					case "CSharp":{
						retIndex = 1;
						break;
					}
					case "C/C++":{
						retIndex = 1;
						break;
					}
					case "JavaScript":{
						retIndex = 1;
						break;
					}
				}
			}
			for(int i=0; i<_ParamDeclarations.Count; i++){
				if(_ParamDeclarations[i].WasReturnParameter)
					continue;
				// IDs are the original indexes of the inner parameters, so an unchanged C# list
				// with a return slot reads -1, 0, 1, 2; subtracting retIndex makes position 1
				// compare with ID 0, and so on. The original return declaration is skipped because
				// its ID is -1.
				if(_ParamDeclarations[i].ID != i - retIndex)
					return false;
			}
			return true;
		}
		private bool ParameterWasReturn(ParamDeclaration declaration){
			// Only the original return value has an ID at or below -1.
			return (declaration != null) && (!(declaration.ID > -1));
		}
		private bool ParameterWasReturn(int patamNumber){
			return ((this._ParamDeclarations != null) && (patamNumber < this._ParamDeclarations.Count) && (!(this._ParamDeclarations[patamNumber].ID > -1)));
		}

		#region Adaptive Error Messages
		private bool GetLeftMoveAbility(ParamDeclaration declaration){
			int declPos = this._ParamDeclarations.Find(declaration);
			switch(_CodeEditor.ActiveLanguage){
				case "Basic":{
					//Если перемещаемый параметр первый по счету и он не является функцией
					if((declPos == 0) && (!declaration.IsReturn))
						return false;
					return true;
				}
				case "CSharp":{
					//Если перемещаемый параметр является
					//параметром возвращаемого значения или
					//он первый по счету и программа реагирует на перемещение определенными действиями
					if(declaration.IsReturn || (declPos == 0) && ((this._IsConstructor) || (this._ContainsYields)) ||
					(declPos == 0) && (this.ReturnParameter == null) && (!declaration.CanBeReturnParameter) ||
					(declPos == 1) && (this.ReturnParameter != null) && (!declaration.CanBeReturnParameter))
						return false;
					return true;
				}
				case "C/C++":{
					//Если перемещаемый параметр является
					//параметром возвращаемого значения или
					//он первый по счету и программа реагирует на перемещение определенными действиями
					if(declaration.IsReturn || (declPos == 0) && ((this._IsConstructor) || (this._ContainsYields)) ||
					(declPos == 0) && (this.ReturnParameter == null) && (!declaration.CanBeReturnParameter) ||
					(declPos == 1) && (this.ReturnParameter != null) && (!declaration.CanBeReturnParameter))
						return false;
					return true;
				}
				case "JavaScript":{
					//Если перемещаемый параметр является
					//параметром возвращаемого значения или
					//он первый по счету и программа реагирует на перемещение определенными действиями
					if(declaration.IsReturn || (declPos == 0) && ((this._IsConstructor) || (this._ContainsYields)) ||
					(declPos == 0) && (this.ReturnParameter == null) && (!declaration.CanBeReturnParameter) ||
					(declPos == 1) && (this.ReturnParameter != null) && (!declaration.CanBeReturnParameter))
						return false;
					return true;
				}
			}
			return false;
		}
		private bool GetRightMoveAbility(ParamDeclaration declaration){
			int declPos = this._ParamDeclarations.Find(declaration);
			int paramCnt = this._ParamDeclarations.Count;
			switch(_CodeEditor.ActiveLanguage){
				case "Basic":{
					//Если тербуется перемещение параметра возврата или 
					//параметр последний и имеет объявленный тип
					if(declaration.IsReturn || 
						(declPos == paramCnt - 1) && ((this._IsConstructor) || (this._ContainsYields) || (this._HasTypeCharacter)) ||
						(declPos == paramCnt - 1) && (this.ReturnParameter == null) && (!declaration.CanBeReturnParameter) || 
						(declPos == paramCnt - 2) && (this.ReturnParameter != null) && (!declaration.CanBeReturnParameter))
						return false;
					return true;
				}
				case "CSharp":{
					//Если параметр последний и не является параметром возврата
					if((declPos == paramCnt - 1) && !declaration.IsReturn)
						return false;
					return true;
				}
				case "C/C++":{
					//Если параметр последний и не является параметром возврата
					if((declPos == paramCnt - 1) && !declaration.IsReturn)
						return false;
					return true;
				}
				case "JavaScript":{
					//Если параметр последний и не является параметром возврата
					if((declPos == paramCnt - 1) && !declaration.IsReturn)
						return false;
					return true;
				}
			}
			return false;
		}
		private bool GetMoveAvailability(MoveDirection direction, ParamDeclaration sourceParam, ParamDeclaration targetParam){
			SelectorPosition sourceParamPosition = GetParamenterPosition(sourceParam);
			// A parameter movable only to the right cannot go backward, and one movable only to
			// the left cannot go forward.
			if((sourceParamPosition == SelectorPosition.None) || 
				(direction == MoveDirection.Backward) && (sourceParamPosition == SelectorPosition.MovableStateRight) || 
				(direction == MoveDirection.Forward) && (sourceParamPosition == SelectorPosition.MovableStateLeft))
				return false;
			return true;
		}
		#endregion

		#region Active param transfers
		private SourcePoint GetSourceRangeTarget(SourceRange srcRange, SourceRange destRange, MoveDirection direction){
			SourcePoint targetPoint = SourcePoint.Empty;
			if(direction == MoveDirection.Backward)
				targetPoint = destRange.Start;
			else{
				string destText = _CodeRange.GetText(destRange);
				if(destText == null || destText == String.Empty)
					targetPoint = destRange.Start;
				else{
					int destLineLength = destText.Length;
					int idx = destText.IndexOf("\r\n");
					if(idx > -1)
						destLineLength = idx;
					// A source equal to the destination is the edge case, so the target is the end
					// of the parameter.
					if(srcRange == destRange)
						targetPoint = destRange.End;
					else if(srcRange.Start.Line == destRange.Start.Line)
						targetPoint = new SourcePoint(destRange.Start.Line, srcRange.Start.Offset + destLineLength + (destRange.Start.Offset - srcRange.End.Offset));
					else
						targetPoint = destRange.Start;
				}
			}
			return targetPoint.RestoreToDocument(_CodeRange.PasteRange.Start);
		}
		private void CorrectTargetForVBBorderParams(MoveDirection direction, ParamDeclaration declaration, ref SourcePoint targetPoint){
			ParamDeclaration destParam = GetNearDeclaration(declaration, direction);
			SourcePoint assemble = this._CodeRange.PasteRange.Start;
			if(assemble.IsEmpty)
				return;
			if(direction == MoveDirection.Forward && declaration == destParam){
				// ID -1 is the original return value; moving it past the end puts it after the
				// closing paren.
				if(destParam.ID == -1){
					if(this._ParamCloseReference != null)
						targetPoint = this._ParamCloseReference.Range.End.RestoreToDocument(assemble);
					else
						targetPoint = declaration.TextRange.End.RestoreToDocument(assemble);
				}
				else{
					if(this._ParamCloseReference != null)
						targetPoint = this._ParamCloseReference.Range.End.RestoreToDocument(assemble);
					else
						targetPoint = this._NameRange.End.RestoreToDocument(assemble);
				}
			}
			else if(direction == MoveDirection.Backward && declaration.IsReturn){
				// A return value that is the only entry moves just inside the open paren, or after
				// the name when there are no parens.
				if(this._ParamDeclarations.Count == 1){
					if(this._ParamOpenReference != null)
						targetPoint = this._ParamOpenReference.Range.End;
					else
						targetPoint = this._NameRange.End;
				}
				else{
					if(declaration == this._ActiveParameter)
						targetPoint = this._ParamDeclarations[this._ParamDeclarations.Count - 2].TextRange.End;
					else
						targetPoint = this._ParamDeclarations[this._ParamDeclarations.Count - 2].TextRange.Start;
				}
				targetPoint = targetPoint.RestoreToDocument(assemble);
			}
		}
		private void CorrectTargetForCSharpBorderParams(MoveDirection direction, ParamDeclaration declaration, ref SourcePoint targetPoint){
			ParamDeclaration destParam = GetNearDeclaration(declaration, direction);
			SourcePoint assemble = this._CodeRange.PasteRange.Start;
			if(assemble.IsEmpty)
				return;
			if(direction == MoveDirection.Backward && declaration == destParam){
				// The first C-like parameter moving backward becomes the return type, so it is
				// animated toward the type position.
				targetPoint = this._TypeRange.Start.RestoreToDocument(assemble);
				return;
			}
			if(direction == MoveDirection.Forward && declaration == destParam){
				if(this._ParamOpenReference != null)
					targetPoint = this._ParamOpenReference.Range.End.RestoreToDocument(assemble);
				else
					targetPoint = this._NameRange.End.RestoreToDocument(assemble);
			}
		}
		private void CorrectTargetForBorderParams(MoveDirection direction, ParamDeclaration declaration, ref SourcePoint targetPoint){
			switch(_CodeEditor.ActiveLanguage){
				case "Basic":{
					CorrectTargetForVBBorderParams(direction, declaration, ref targetPoint);
					return;
				}
				case "CSharp":{
					CorrectTargetForCSharpBorderParams(direction, declaration, ref targetPoint);
					return;
				}
				case "C/C++":{
					CorrectTargetForCSharpBorderParams(direction, declaration, ref targetPoint);
					return;
				}
				case "JavaScript":{
					CorrectTargetForCSharpBorderParams(direction, declaration, ref targetPoint);
					return;
				}
			}
		}
		#endregion

		#region Properties
		private bool WasFunction{
			get{
				if(_ParamDeclarations == null)
					return false;
				return (_ParamDeclarations.Find(-1) > -1);
			}
		}
		public CodeRange CodeRange{
			get{return _CodeRange;}
		}
		public CodeEditor CodeEditor{
			get{return _CodeEditor;}
		}
		public string Name{
			get{return GetActiveName(false);}
		}
		/// <summary>
		/// Свойство для получения и установки изначального имени метода
		/// </summary>
		public string SaveName{
			get{return this._SaveName;}
			set{this._SaveName = value;}
		}
		public string SaveType{
			get{return this._SaveType;}
		}
		public bool IsUnsafe{
			get{return this._IsUnsafe;}
		}
		public bool IsExtensionMethod{
			get{return _IsExtensionMethod;}
		}
		public bool IsPartial{
			get{return _IsPartial;}
		}
		/// <summary>
		/// Свойство, возвращающее диапазон ключового слова Function в объявлении метода. Используется
		/// в MethodParamsListPainter
		/// </summary>
		public SourceRange KeyWordRange{
			get{return _MethodKeyWordRange;}
		}
		/// <summary>
		/// Свойство, возвращающее диапазон имени метода в объявлении метода. Используется
		/// в MethodParamsListPainter
		/// </summary>
		public SourceRange NameRange{
			get{return this._NameRange;}
		}
		/// <summary>
		/// Возвращает диапазон типа в объявлении метода. Используется
		/// в MethodParamsListPainter.
		/// </summary>
		public SourceRange TypeRange{
			get{return this._TypeRange;}
		}
		/// <summary>
		/// Возвращает ссылку на диапазон, описывающий положение массива - параметра возврата в объявлении
		/// метода. Используется в MethodParamsListPainter
		/// </summary>
		public TextReference TypeArrayReference{
			get{return this._TypeArrayReference;}
		}
		/// <summary>
		/// Возвращает ссылку на диапазон ключевого слова unsafe. Используется в
		/// MethodParamsListPainter
		/// </summary>
		public TextReference UnsafeKeywordReference{
			get{return this._UnsafeKeywordReference;}
		}
		/// <summary>
		/// Диапазон ключевого слова Const в объявлении метода.
		/// </summary>
		public SourceRange ConstRange{
			get{return _ConstRange;}
		}
		/// <summary>
		/// Диапазон ключевого слова As в объявлении метода.
		/// </summary>
		public SourceRange AsRange{
			get{return  this._AsRange;}
		}
		/// <summary>
		/// Свойство, возвращающее диапазон левой круглой скобки в объявлении метода. Используется
		/// в MethodParamsListPainter
		/// </summary>
		public SourceRange OpenParenRange{
			get{
				if(_ParamOpenReference == null)
					return SourceRange.Empty;
				return _ParamOpenReference.Range;
			}
		}
		/// <summary>
		/// Свойство, возвращающее диапазон правой круглой скобки в объявлении метода. Используется
		/// в MethodParamsListPainter
		/// </summary>
		public SourceRange CloseParenRange{
			get{
				if(_ParamCloseReference == null)
					return SourceRange.Empty;
				return _ParamCloseReference.Range;
			}
		}
		public SourceRange NotUsedParamsRange{
			get{
				if(_NotUsedParamsReference == null)
					return SourceRange.Empty;
				return _NotUsedParamsReference.Range;
			}
		}
		/// <summary>
		/// Свойство, возвращающее диапазон-объект TextReference объекта типа параметра extension-метода
		/// </summary>
		public SourceRange ExtensionParameterRange{
			get{ return _ExtensionParameterRange;}
		}
		/// <summary>
		/// Свойство, возвращающее и устанавливающее флаг, разрешающий или запрещающий изменение имени метода.
		/// </summary>
		public bool ChangeName{
			get{return _ChangeName;}
			set{_ChangeName = value;}
		}
		/// <summary>
		/// Свойтво, возвращающее true, если имя метода является ссылкой. Используется в MethodParamsListPainter
		/// </summary>
		public bool IsLink{
			get{return this._IsLink;}
		}
		/// <summary>
		/// Возвращает ссылку на объект, управляющий всеми ссылками на имя метода.
		/// </summary>
		public ILinkedIdentifierList NameLinkList{
			get{return this._LinkList;}
		}
		/// <summary>
		/// Свойство, возвращающее объект, отвечающий за параметры в объявлении метода.
		/// </summary>
		public ParamCollection ParamDeclarations{
			get{return this._ParamDeclarations;}
		}
		/// <summary>
		/// Свойство, позволяющее получить объект ParamDeclaration параметра функции
		/// </summary>
		public ParamDeclaration ReturnParameter{
			get{
				if(this._ParamDeclarations.Count == 0)
					return null;
				switch(this._CodeEditor.ActiveLanguage){
					case "Basic":
						// In Basic the return declaration is the last entry of the list.
						if(this._ParamDeclarations[this._ParamDeclarations.Count - 1].IsReturn)
							return this._ParamDeclarations[this._ParamDeclarations.Count - 1];
						break;
					case "CSharp":
						if(this._ParamDeclarations[0].IsReturn)
							return this._ParamDeclarations[0];
						break;
					case "C/C++":
						if(this._ParamDeclarations[0].IsReturn)
							return this._ParamDeclarations[0];
						break;
					case "JavaScript":
						if(this._ParamDeclarations[0].IsReturn)
							return this._ParamDeclarations[0];
						break;
				}
				return null;
			}
		}
		/// <summary>
		/// Свойство, возвращающее количество параметров за исключением возвращаемого
		/// </summary>
		public int ParamsCount{
			get{
				// Only index 0 is checked, which is the C-like return slot; a Basic return value
				// in the last slot is still counted.
				if(this._ParamDeclarations[0].IsReturn)
					return this._ParamDeclarations.Count - 1;
				return this._ParamDeclarations.Count;
			}
		}
		public ParamDeclaration ActiveParameter{
			get{return this._ActiveParameter;}
		}
		public SelectorPosition ActiveParameterPosition{
			get{return GetActiveParamenterPosition();}
		}
		/// <summary>
		/// Свойство, возвращающее характеристику метода, объявлениен которог может иметь последний параметр
		/// типа params. Используется в MethodParamsListPainter
		/// </summary>
		public bool HasParamArray{
			get{return this._HasParamArray;}
		}
		/// <summary>
		/// Свойство, возвращающее характеристику метода, объявлениен которог может иметь последний параметр
		/// типа Optional. Используется в MethodParamsListPainter
		/// </summary>
		public bool HasOptionalParam{
			get{return this._HasOptionalParam;}
		}
		public bool HasParenTags{
			get{return this._HasParenTags;}
		}
		public bool ExpansionWasChanged{
			get{return this._ExpansionWasChanged;}
		}
		public bool NeedToChangeCode{
			get{return this._NeedToChangeCode;}
		}
		public bool EqualToInitialState{
			get{return this.IsEqualToInitialState();}
		}
		public bool CaretIsAvailable{
			get{return this._CaretIsAvailable;}
		}
		public bool HasEmptyReturnType{
			get{return this.GetEmptyReturnTypePresence();}
		}
		#endregion
	}
}
