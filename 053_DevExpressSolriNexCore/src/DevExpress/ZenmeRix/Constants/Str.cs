/*
 * Holds shared text constants in sealed classes that each have a private constructor, so none of
 * them can be created and every member is read as Str.Name or Str.Group.Name. The top level holds
 * single punctuation and whitespace tokens. The nested groups hold ASP.NET markup words and file
 * extensions, code-issue messages, language names and limits, tag delimiters, attribute and
 * provider names, refactoring titles, text-command names, namespace names and action names. Every
 * member is const, so the compiler copies each value into any assembly that reads it, and a
 * changed value reaches those callers only after they are rebuilt. TextCommands reads the
 * TextCommand group and passes those names to SolriNex.TextCommands.Format.
 */
using System;

namespace DevExpress.ZenmeRix.Constants
{
	/// <summary>
	/// Str is sealed and its constructor is private, so it works only as a container of constants.
	/// Only code inside Str could call that constructor, and none does.
	/// </summary>
	public sealed class Str
	{
        /// <summary>
        /// Two characters, a carriage return followed by a line feed. CarriageReturn and LineFeed
        /// below are its single halves. Code that splits text on the single characters must handle
        /// this pair first, or each line break leaves a stray character behind.
        /// </summary>
        public const string CarriageReturnLineFeed = "\r\n";
        public const string CarriageReturn = "\r";
		public const string LineFeed = "\n";
		public const string Tab = "\t";
		/// <summary>
		/// Exactly one space character. Tab above is the separate tab character, so checks for
		/// whitespace that use only Space will not see tabs.
		/// </summary>
		public const string Space = " ";
		public const string Dot = ".";
		public const string Colon = ":";
		public const string Semicolon = ";";
		/// <summary>
		/// An escaped literal of length one: a single double-quote character.
		/// </summary>
		public const string DoubleQuote = "\"";
		public const string Comma = ",";
		/// <summary>
		/// A verbatim string that holds exactly one backslash. Written as a regular literal, it
		/// would need "\\".
		/// </summary>
		public const string BackSlash = @"\";
		public const string ForwardSlash = "/";
		public const string Asterisk = "*";
		/// <summary>
		/// OpenParen and CloseParen are a matching pair, like BraceBegin and BraceEnd in the CSharp
		/// group.
		/// </summary>
		public const string OpenParen = "(";
		public const string CloseParen = ")";
		public const string EqualsSign = "=";
		/// <summary>
		/// Unlike the punctuation above, this delimiter is the lowercase letter v. Splitting text
		/// on it also splits at every v inside ordinary words.
		/// </summary>
		public const string BitGroupDelimiter = "v";
		/// <summary>
		/// The value keeps its percent signs on both sides, so a search for it must include them.
		/// The plain word NewName alone does not match.
		/// </summary>
		public const string NewName = "%NewName%";

		/// <summary>
		/// Only code inside Str could call this constructor, and none does, so no Str instance ever
		/// exists.
		/// </summary>
		private Str() {}

		#region Sub Types

		/// <summary>
		/// Words used in ASP.NET page markup: directive attributes, server-control attributes and
		/// HTML element names. It also holds the extensions of page, control, skin, style and
		/// code-behind files, and the names of the five validator controls.
		/// </summary>
		public sealed class Asp
		{
			/// <summary>
			/// Sharp is the lone "#", while CS is the full "C#". A search for Sharp therefore also
			/// matches inside the C# language value.
			/// </summary>
			public const string Sharp = "#";
			public const string CS = "C#";
			public const string VB = "VB";
			public const string Language = "Language";
			public const string Inherits = "Inherits";
			public const string CodeBehind = "CodeBehind";
			public const string CodeFile = "CodeFile";
			public const string WebUserControl = "WebUserControl";
			public const string Qualified = "Qualified";
			public const string Universal = "Universal";
			/// <summary>
			/// The member names are capitalized, but Runat, Server and Id hold lowercase values,
			/// the way runat="server" and id are written in markup. The directive attributes above
			/// keep their capitals.
			/// </summary>
			public const string Runat = "runat";
			public const string Server = "server";
			public const string Id = "id";
			/// <summary>
			/// The member named asp holds the lowercase tag prefix, as in &lt;asp:Button&gt;.
			/// </summary>
			public const string asp = "asp";
			public const string Page = "Page";
			public const string Link = "link";
			public const string Style = "style";
			public const string Class = "class";
			public const string CssClass = "CssClass";
			public const string Body = "body";
			public const string Head = "head";
			public const string Html = "html";
			public const string Form = "form";
			public const string Div = "div";
			public const string AutoEventWireUp = "AutoEventWireUp";

			/// <summary>
			/// Each extension includes its leading dot. That is the same form Path.GetExtension
			/// returns, so the two can be compared directly.
			/// </summary>
			public const string MasterFileExt = ".master";
			public const string AspxFileExt = ".aspx";
			public const string AscxFileExt = ".ascx";
			public const string SkinFileExt = ".skin";
			public const string CssFilExt = ".css";
			public const string CsFileExt = ".cs";
			public const string VbFileExt = ".vb";

			/// <summary>
			/// These values are the type names of the five standard ASP.NET validator controls,
			/// with no namespace and no tag prefix.
			/// </summary>
			public const string CompareValidator = "CompareValidator";
			public const string RangeValidator = "RangeValidator";
			public const string CustomValidator = "CustomValidator";
			public const string RegularExpressionValidator = "RegularExpressionValidator";
			public const string RequiredFieldValidator = "RequiredFieldValidator";

			private Asp() {}
		}
						
		/// <summary>
		/// The message text shown for each code issue, in sentence case. A member name and its
		/// message do not always say the same thing. For example,
		/// EmptyCatchClauseSupressesAnyErrors holds "Catch block is empty", and
		/// SwitchMissesElseClause holds "Default branch is missing". Check the value, not the name,
		/// before reusing a constant for new wording.
		/// </summary>
		public sealed class CodeIssues
		{
			public const string AbstractMemberCannotBeDeclaredInNonabstractClass = "Abstract member cannot be declared in nonabstract class";
			public const string AbstractMemberCannotBePrivate = "Abstract member cannot be private";
			public const string AbstractMemberCannotBeSealed = "Abstract member cannot be marked as sealed";
			public const string AbstractMemberCannotBeVirtual = "Abstract member cannot be marked as virtual";
			public const string AbstractMemberCannotDeclareABody = "Abstract member cannot declare a body";
			public const string AccessorInAnInterfaceCannotHaveModifiers = "Accessor in an interface cannot have modifiers";
			public const string AnonymousMethodCannotHaveParamsParameter = "Anonymous method cannot have 'params' parameter";
			public const string ArrayElementsCannotBeOfStaticType = "Array elements cannot be of static type";	
			/// <summary>
			/// The word base is wrapped in escaped double quotes, so the message itself contains
			/// quote characters.
			/// </summary>
			public const string BaseKeywordIsNotValidInAStaticMember = "Keyword \"base\" is not valid in a static member";
			public const string CanBeInitializedConditionally = "Can initialize conditionally";
			public const string CanCombineInitializationAndDeclaration = "Can combine initialization with declaration";
			public const string CanImplementBaseTypeConstructors = "Can implement base type constructors";
			public const string CanInlineTemporaryVariable = "Can inline temporary variable";
			public const string CanRemoveTypeQualifier = "Can remove type qualifier";
			public const string CannotCreateInstanceOfAbstractClass = "Cannot create an instance of abstract class";
			public const string CannotCreateInstanceOfInterface = "Cannot create an instance of interface";
			public const string CannotCreateInstanceOfStaticClass = "Cannot create an instance of static class";
			public const string CannotDeclareVariableOfStaticType = "Cannot declare variable of static type";
			public const string CannotInheritFromSealedType = "Cannot inherit from sealed type";
			public const string CannotInheritFromSpecialValueTypeClass = "Cannot inherit from special class 'System.ValueType'";
			public const string CannotInheritFromStaticClass = "Cannot inherit from static class";
			public const string CannotUseRefOrOutParameterInsideAnAnonymousMethodBlock = "Cannot use ref or out parameter inside an anonymous method block";
			public const string CannotYieldInTheBodyOfACatchClause = "Cannot yield in the body of a catch clause";
			public const string CannotYieldInTheBodyOfAFinallyClause = "Cannot yield in the body of a finally clause";
			public const string CannotYieldInTheBodyOfATryBlockWithACatchClause = "Cannot yield in the body of a try block with a catch clause";
			public const string CaseStatementCanBeUsed = "Case statement can be used";
			public const string CaseStatementHasIncorrectIntegerRangeExpression = "Case statement has incorrect range of integers expression";
			public const string ComplexMember = "Complex member";
			public const string ConditionalCanBeFlattened = "Conditional can be flattened";
			public const string ConstantCannotBeMarkedStatic = "Constant cannot be marked static";
			public const string ConstructorCannotCallItself = "Constructor cannot call itself";
			public const string ConstructorMustDeclareABody = "Constructor must declare a body";
			public const string ControlCannotLeaveTheBodyOfAFinallyClause = "Control cannot leave the body of a finally clause";
			public const string CircularBaseClassDependancy = "Circular base class dependency";
			public const string DelegateCanBeReplacedWithLambdaExpression = "Delegate can be replaced with lambda expression";
			public const string DelegateCannotBeStatic = "Delegate cannot be marked static";
			public const string DestructorMustDeclareABody = "Destructor must declare a body";
			public const string EmptyCatchClauseSupressesAnyErrors = "Catch block is empty";
			public const string EnvironmentNewLineCanBeUsed = "Environment.NewLine can be used";
			public const string EnumerationCannotDeriveFromThisType = "Enumeration cannot derive from this type";
			public const string EventAccessorsCannotHaveModifiers = "Event accessors cannot have modifiers";
			public const string EventInInterfaceCannotHaveAddOrRemoveAccessors = "Interface events cannot have add or remove accessors";
			public const string ExpressionHasRedundancy = "Expression has redundancy";
			public const string ExpressionIsComplex = "Expression is complex";
			public const string ExtensionMethodCannotHaveParameterArray = "Extension method cannot have a parameter array used with 'this' modifier";
			public const string ExtensionMethodCannotHavePointerParameter = "Extension method cannot have a pointer parameter used with 'this' modifier";
			public const string ExtensionMethodMissesSystemCoreReference = "Cannot define a new extension method because the compiler required type. Add a reference to System.Core assembly";
			public const string ExtensionMethodMustBeDefinedInANonGenericStaticClass = "Extension method must be defined in a non-generic static class";
			public const string ExtensionMethodMustBeDefinedInATopLevelStaticClass = "Extension method must be defined in a top level static class";
			public const string ExtensionMethodThisParameterShouldBeFirst = "Parameter modifier 'this' should be the first parameter of extension method";
			public const string ExternMemberCannotDeclareABody = "Extern member cannot declare a body";
			public const string ForEachActionCanBeCalled = "ForEach Action can be called";
			public const string FieldCanBeMadeReadOnly = "Field can be made read-only";
			public const string GenericTypeCannotDeriveFromAttribute = "Generic class cannot derive from Attribute";
			public const string IndexerCannotBeStatic = "Indexer cannot be static";
			public const string IndexerMustHaveAtLeastOneParameter = "Indexer must have at least one parameter";
			public const string InitializerCanBeUsed = "Initializer can be used";
			public const string InterfaceCannotContainConstructors = "Interface cannot contain constructors";
			public const string InterfaceNameExpected = "Interface expected";
			public const string InterfaceMemberCannotHaveADefinition = "Interface member cannot have a definition";
			public const string LambdaExpressionCannotHaveParamsParameter = "Lambda expression cannot have 'params' parameter";
			public const string LocalIsNotDisposed = "Undisposed local";
			public const string LocalIsntHoldingItsWeight = "Local isn't holding its weight";
			/// <summary>
			/// MemberCanBeShared and MemberCanBeStatic give the same notice in two vocabularies:
			/// Shared is the Visual Basic keyword, and static is the C# one.
			/// </summary>
			public const string MemberCanBeShared = "Member can be shared";
			public const string MemberCanBeStatic = "Member can be static";
			public const string MemberCanBeMoved = "Member can be moved to";
			public const string MemberCanMoveUp = "Member can move up";
			public const string MemberCannotBeSealedBecauseItIsNotAnOverride = "Member cannot be sealed because it is not an override";
			public const string MemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExtern = "Member must declare a body because it is not marked abstract or extern";
			public const string MemberNamesCannotBeTheSameAsEnclosingType = "Member names cannot be the same as their enclosing type";
			public const string MethodMustHaveAReturnType = "Method must have a return type";
			public const string NestedCodeCanBeFlattened = "Nested code can be flattened";
			public const string NullCoalescingOperationCanBeUsed = "Null coalescing operation can be used";
			public const string OnlyClassTypesCanContainDestructors = "Only class types can contain destructors";
			public const string OperatorCannotBeAbstract = "Operator cannot be abstract";
			public const string OperatorCannotHaveParamsParameter = "Operator cannot have 'params' parameter";
			public const string OperatorMustBeDeclaredStaticAndPublic = "Operator must be declared static and public";
			public const string OperatorMustDeclareABody = "Operator must declare a body";
			public const string OverloadedUnaryOperatorTakesOneParameter = "Overloaded unary operator takes one parameter";
			public const string OverrideMemberCannotBeNew = "Override member cannot be marked as new";
			public const string OverrideMemberCannotInheritSealedMember = "Cannot override inherited sealed member";
			public const string OverrideMemberCannotBeVirtual = "Override member cannot be marked as virtual";
			public const string OverrideMemberCannotChangeAccessRights = "Override member cannot change access rights";
			public const string ParamsParameterMustBeASingleDimensionalArray = "The params parameter must be a single dimensional array";
			public const string ParamsParameterMustBeTheLastParameterInAFormalParameterList = "The params parameter must be the last parameter in a formal parameter list";
			public const string PartialMethodCannotHaveModifiers = "Partial method cannot have access modifiers or the virtual, abstract, override, new, sealed, or extern modifiers";
			public const string PartialMethodCannotHaveOutParameters = "Partial method cannot have out parameters";
			public const string PartialMethodHasOnlySinglePart = "Partial method has only single part";
			public const string PartialMethodMustBeDeclaratedInPartialType = "Partial method must be declared within a partial class or partial struct";
			public const string PropertyCanBeAutoImplemented = "Property can be auto-implemented";
			public const string PropertyCannotHaveVoidType = "Property cannot have void type";
			public const string ProtectedMemberCannotBeDeclaredInStruct = "Protected member cannot be declared in struct";
			public const string ProtectedMemberInSealedTypeWillBePrivate = "Protected member in sealed type will be private";
			public const string RedundantAttributeParentheses = "Redundant attribute parentheses";
			public const string RedundantBaseConstructorCall = "Redundant base constructor call";
			public const string RedundantBaseQualifier = "Redundant base qualifier";
			public const string RedundantBooleanComparison = "Redundant boolean comparison";
			public const string RedundantCatchClause = "Redundant catch clause";
			public const string RedundantConstructor = "Redundant constructor";
			public const string RedundantDelegateCreation = "Redundant delegate creation";
			public const string RedundantDestructor = "Redundant destructor";
	        public const string RedundantElseStatement = "Redundant else statement";
	        public const string RedundantEmptyEventHandler = "Empty event handler";
			public const string RedundantEmptyNamespaceDeclaration = "Empty namespace declaration";
			/// <summary>
			/// The member name speaks of an empty switch, but the message text speaks of an empty
			/// case statement.
			/// </summary>
			public const string RedundantEmptySwitchStatement = "Empty case statement";
			public const string RedundantFieldInitialization = "Redundant field initialization";
			public const string RedundantFinallyBlock = "Empty finally block";
			public const string RedundantLambdaParameterExplicitTypeSpecification = "Lambda parameter has redundant type specification";
			public const string RedundantMemberOverride = "Redundant member override";
			public const string RedundantNamespaceReference = "Redundant namespace reference";
			/// <summary>
			/// The member name refers to a redundant modifier, while the message text reads
			/// "Partial class has only a single part".
			/// </summary>
			public const string RedundantPartialModifier = "Partial class has only a single part";
			public const string RedundantPrivateSetter = "Redundant private setter";
			public const string RedundantSealedModifier = "Redundant sealed modifier";
			public const string RedundantSetterAccessor = "Redundant setter accessor";
			public const string RedundantStringFormatCall = "Redundant String.Format call";
			public const string RedundantThisQualifier = "Redundant this qualifier";
			public const string RedundantTypeQualifier = "Redundant type qualifier";
			public const string ResultVariableCanBeRemoved = "Result variable can be removed";
			public const string SealedClassCannotBeAbstract = "Sealed class cannot be abstract";
			public const string StaticClassCannotBeAbstract = "Static class cannot be abstract";
			public const string StaticClassCannotBeSealed = "Static class cannot be sealed";
			public const string StaticClassCannotContainProtectedMember = "Static class cannot contain protected member";
			public const string StaticClassCannotDeclareInstanceMember = "Cannot declare instance member in a static class";
			public const string StaticConstructorsCannotHaveAccessModifiers = "Static constructors cannot have access modifiers";
			public const string StaticConstructorsMustBeParameterLess = "Static constructors must be parameterless";
			public const string StringBuilderCanBeUsed = "StringBuilder can be used";
			public const string StringCanBeMovedToResourceFile = "String can be moved to resource file";
			public const string StringCompareCanBeUsed = "String.Compare can be used";
			public const string StringFormatCanBeUsed = "String.Format can be used";
			public const string StringIsNullOrEmptyCanBeUsed = "String.IsNullOrEmpty can be used";
			public const string StructCannotContainParameterlessConstructor = "Struct cannot contain parameterless constructor";
			public const string SwitchMissesElseClause = "Default branch is missing";
			public const string SwitchMissesEnumElementCase = "Case statements do not explicitly handle all enum values";
			public const string TernaryExpressionCanBeUsed = "Ternary expression can be used";
			/// <summary>
			/// The text names both this and Me, the C# and Visual Basic keywords, so one message
			/// serves either language.
			/// </summary>
			public const string ThisKeywordIsNotValidInAStaticMember = "Keyword this/Me is not valid in a static member";
			public const string TryStatementWithoutCatchOrFinally = "Try statement without catch or finally";
			public const string TypeCanBeMovedToSeparateFile = "Type can be moved to separate file";
			public const string TypeNameDoesNotCorrespondToFileName = "Type name does not correspond to file name";
			public const string UndeclaredElement = "Undeclared element";
			public const string UnimplementedMember = "Member is not implemented";
			public const string UnusedAliasDeclaration = "Unused alias declaration";
			public const string UnusedDeclaration = "Unused declaration";
			public const string UnusedParameter = "Unused parameter";
			public const string UnusedLocal = "Unused variable";
			public const string UnusedPrivateMember = "Unused member";
			public const string UnusedSetter = "Unused setter";
			public const string UnusedTypeParameter = "Unused type parameter";
			public const string VirtualMemberCannotBeDeclaredInSealedClass = "Virtual member cannot be declared in sealed class";
			public const string VirtualMemberCannotBeDeclaredInStructures = "Virtual member cannot be declared in structures";
			public const string VirtualMemberCannotBePrivate = "Virtual member cannot be private";
		
			private CodeIssues() {}
		}
						
		/// <summary>
		/// C# keywords and brace tokens as they appear in source. The keywords are lowercase,
		/// because C# keywords are case-sensitive.
		/// </summary>
		public sealed class CSharp
		{
			public const string Void = "void";
			public const string Unsafe = "unsafe";
			public const string BraceBegin = "{";
			public const string BraceEnd = "}";
		
			private CSharp() {}
		}
				
		/// <summary>
		/// Language identifiers, plus true/false text and two name-length limits. The identifiers
		/// do not follow the member names: VisualBasic holds "Basic", CPlusPlus holds "C/C++", and
		/// XML holds "HTML/XML", while XMLOnly holds plain "XML". Equality checks must use the
		/// constant, not a string guessed from the member name.
		/// </summary>
		public sealed class Language
		{
			/// <summary>
			/// These are lowercase, but bool.ToString() returns "True" and "False". Comparing
			/// against that output needs a case-insensitive comparison.
			/// </summary>
			public const string True = "true";
            public const string False = "false";
			
			public const string CSharp     = "CSharp";
			/// <summary>
			/// VisualBasic holds only "Basic", so a search for "Visual" will not find it.
			/// </summary>
			public const string VisualBasic = "Basic";
			public const string CPlusPlus = "C/C++";
			public const string CSS = "CSS";
            public const string HTML = "HTML";
            public const string XML = "HTML/XML";
			public const string XMLOnly = "XML";
			public const string XAML = "XAML";
			public const string JavaScript = "JavaScript";
			/// <summary>
			/// The only int constants in Str, one name-length limit per language. Visual Basic
			/// allows 1023 and C# allows 511, so a 600-character name passes the Visual Basic check
			/// and fails the C# one.
			/// </summary>
			public const int VisualBasicMaxNameLength = 1023;
			public const int CSharpMaxNameLength = 511;

			private Language() {}
		}

		/// <summary>
		/// Open and close delimiter pairs. LinkStart and LinkEnd use the « and » guillemets, which
		/// are outside ASCII, so the source file's encoding must keep those characters intact.
		/// </summary>
		public sealed class Tag
		{
            
			public const string LinkStart = "«Link(";
			public const string LinkEnd = ")»";
            /// <summary>
            /// Open and Close differ from OpenSharp and CloseSharp only in one character, ? versus
            /// #. Each closer mirrors its opener.
            /// </summary>
            public const string Open = "<<<?";
            public const string Close = "?>>>";
            public const string OpenSharp = "<<<#";
            public const string CloseSharp = "#>>>";
            /// <summary>
            /// SecondaryOpen ("&lt;&lt;") is also the start of Open and OpenSharp, and
            /// SecondaryClose ("&gt;&gt;") is the end of Close and CloseSharp. A scanner that tests
            /// the two-character forms first will match inside the longer markers.
            /// </summary>
            public const string SecondaryOpen = "<<";
            public const string SecondaryClose = ">>";

			private Tag() {}
		}
		
		/// <summary>
		/// Holds the lowercase C# keyword object, not the framework name System.Object.
		/// </summary>
		public sealed class Type
		{
			public const string Object = "object";
			
			private Type() {}
		}
		
		/// <summary>
		/// Attribute names without the Attribute suffix, as they are written inside square
		/// brackets. EditorBrowsableStateNever is the qualified enum member as source text, the
		/// same form these files use in their own EditorBrowsable attributes.
		/// </summary>
		public sealed class Attribute
		{
			public const string Obsolete = "Obsolete";
			public const string EditorBrowsable = "EditorBrowsable";
			public const string EditorBrowsableStateNever = "EditorBrowsableState.Never";
			
			private Attribute() {}
		}
		
		/// <summary>
		/// Plain identifiers with no spaces, unlike the spaced titles in Refactorings and Action.
		/// </summary>
		public sealed class Provider
		{
			public const string PropertyNameFromLocal = "PropertyNameFromLocal";
			public const string PropertyNameFromField = "PropertyNameFromField";
			public const string PropertyNameFromParam = "PropertyNameFromParam";
			public const string FormatLocalName = "FormatLocalName";
			
			private Provider() {}
		}
		
		/// <summary>
		/// Display titles in title case with spaces. Several match CodeIssues messages by wording,
		/// for example UseStringFormat and StringFormatCanBeUsed. Nothing in this class links them;
		/// the match exists only in the text.
		/// </summary>
		public sealed class Refactorings
		{
			public const string ConditionalToCase = "Conditional to Case";
			public const string ConvertToAutoImplementedProperty = "Convert to Auto-implemented Property";
			public const string ConvertToInitializer = "Convert to Initializer";
			public const string CompressToLambdaExpression = "Compress to Lambda Expression";
			public const string CompressToNullCoalescingOperation = "Compress to Null Coalescing Operation";
			public const string CompressToTernaryExpression = "Compress to Ternary Expression";
			public const string InitializeConditionally = "Initialize Conditionally";
			public const string IntroduceForEachAction = "Introduce ForEach Action";
			public const string MakeMemberStatic = "Make Member Static";
			public const string MoveInitializationToDeclaration = "Move Initialization to Declaration";
			public const string MoveTypeToFile = "Move Type to File";
			public const string RemoveEventHandler = "Remove Event Handler";
			public const string RemoveRedundantAssignment = "Remove Redundant Assignment";
			public const string RemoveRedundantBaseQualifier = "Remove Redundant Base Qualifier";
			public const string RemoveRedundantCall = "Remove Redundant Call";
			public const string RemoveRedundantConstructor = "Remove Redundant Constructor";
			public const string RemoveRedundantDelegateCreation = "Remove Redundant Delegate Creation";
			public const string RemoveRedundantDestructor = "Remove Redundant Destructor";
			public const string RemoveRedundantStringFormat = "Remove Redundant String.Format";
			public const string RemoveRedundantThisQualifier = "Remove Redundant This Qualifier";
			public const string RemoveRedundantTypeSpecification = "Remove Redundant Type Specification";
			public const string RemovePrivateSetter = "Remove Private Setter";
			public const string RemoveSetter = "Remove Setter";
			public const string RenameTypeToMatchFile = "Rename Type to Match File";
			public const string ReplaceNestedConditional = "Replace Nested Conditional";
			public const string UseEnvironmentNewLine = "Use Environment.NewLine";
			public const string UseStringCompare = "Use String.Compare";
			public const string UseStringFormat = "Use String.Format";
			public const string UseStringIsNullOrEmpty = "Use String.IsNullOrEmpty";
	
			private Refactorings() {}
		}
		
		/// <summary>
		/// Names of text commands passed to SolriNex.TextCommands.Format; TextCommands wraps them
		/// into full command text.
		/// </summary>
		public sealed class TextCommand
		{
			/// <summary>
			/// Every value here equals its member name. The TextCommands members always pass the
			/// constant rather than a literal, so a changed value reaches every command text they
			/// build once callers are rebuilt.
			/// </summary>
			public const string Marker = "Marker";
			public const string HardMarker = "HardMarker";
			public const string EndFormat = "EndFormat";
			public const string BeginFormat = "BeginFormat";
			public const string StoreInsertionPoint = "StoreInsertionPoint";
			public const string GotoInsertionPoint = "GotoInsertionPoint";
			public const string GotoCutPoint = "GotoCutPoint";
			public const string BlockAnchor = "BlockAnchor";
			public const string Field = "Field";
			public const string FieldStart = "FieldStart";
			public const string FieldEnd = "FieldEnd";
			public const string Target = "Target";
			public const string FinalTarget = "FinalTarget";
			public const string FinalTargetStart = "FinalTargetStart";
			public const string FinalTargetEnd = "FinalTargetEnd";
			public const string ClearFields = "ClearFields";
			/// <summary>
			/// Cursor keeps its own value, "Cursor", which differs from Caret. TextCommands.Cursor,
			/// however, returns the Caret command, so it never emits this value.
			/// </summary>
			[System.Obsolete("Use Str.Caret instead.")][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			public const string Cursor = "Cursor";
			public const string Caret = "Caret";
			public const string Link = "Link";
            public const string MultiLink = "MultiLink";
            public const string TextLink = "TextLink";
			public const string TypeLink = "TypeLink";
			
			private TextCommand() {}
		}
		
		/// <summary>
		/// Names for using or Imports directives. SystemWebUIPage and SystemWebUIUserControl hold
		/// full type names, since System.Web.UI.Page and System.Web.UI.UserControl are classes, not
		/// namespaces.
		/// </summary>
		public sealed class Using
		
		{
			/// <summary>
			/// The values run from the root System namespace to deeper ones. Each holds the full
			/// dotted path, never a partial segment.
			/// </summary>
			public const string System = "System";
			public const string SystemCollections = "System.Collections";
			public const string SystemComponentModel = "System.ComponentModel";
			public const string SystemConfiguration = "System.Configuration";
			public const string SystemData = "System.Data";
			public const string SystemDrawing = "System.Drawing";
			public const string SystemWeb = "System.Web";
			public const string SystemWebSecurity = "System.Web.Security";
			public const string SystemWebSessionState = "System.Web.SessionState";
			public const string SystemWebUI = "System.Web.UI";
			public const string SystemWebUIHtmlControls = "System.Web.UI.HtmlControls";
			public const string SystemWebUIPage = "System.Web.UI.Page";
			public const string SystemWebUIWebControls = "System.Web.UI.WebControls";
			public const string SystemWebUIUserControl = "System.Web.UI.UserControl";
			public const string SystemWebUIWebControlsWebParts = "System.Web.UI.WebControls.WebParts";
			
			private Using() {}
		}

		/// <summary>
		/// Action names written with spaces. The Refactor entries cover moving the target in four
		/// directions, moving focus forward and back, accept, cancel and check. The Text Replacer
		/// entries cover showing next and previous, accepting one or all, and cancel, stop, suspend
		/// and resume.
		/// </summary>
		public sealed class Action
		{
			public const string RefactorTargetMoveLeft = "Refactor Target Move Left";
			public const string RefactorTargetMoveRight = "Refactor Target Move Right";
			public const string RefactorTargetMoveUp = "Refactor Target Move Up";
			public const string RefactorTargetMoveDown = "Refactor Target Move Down";
			public const string RefactorFocusNext = "Refactor Focus Next";
			public const string RefactorFocusPrevious = "Refactor Focus Previous";
			public const string RefactorAccept = "Refactor Accept";
			public const string RefactorCancel = "Refactor Cancel";
			public const string RefactorTargetCheck = "Refactor Target Check";
			public const string TextReplacerShowNext = "Text Replacer Show Next";
			public const string TextReplacerShowPrevious = "Text Replacer Show Previous";
			public const string TextReplacerAccept = "Text Replacer Accept";
			public const string TextReplacerAcceptAll = "Text Replacer Accept All";
			public const string TextReplacerCancel = "Text Replacer Cancel";
			public const string TextReplacerStop = "Text Replacer Stop";
			public const string TextReplacerSuspend = "Text Replacer Suspend";
			public const string TextReplacerResume = "Text Replacer Resume";

			private Action() {}
		}

        #endregion Sub Types
	}
}
