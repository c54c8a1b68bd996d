/*
 * Configures the CodeIssueProviders plug-in. The constructor first runs InitializeComponent and
 * then gives each code issue provider field a fixed ProviderName text. Dispose releases the
 * components container before handing off to the StandardPlugIn base. Order matters in the
 * constructor: every assignment reads a provider field, so those objects must exist once
 * InitializeComponent returns. Each provider's name is a hand-written literal, and the constructor
 * changes no other provider property.
 */
namespace CR_CodeIssueUI
{
	using System;
	using DevExpress.SolriNex.Core;
	using DevExpress.SolriNex.PlugInCore;

	public partial class CodeIssueProviders : StandardPlugIn
	{
		/// <summary>
		/// Builds the plug-in in two phases: component setup, then naming. Each name is set here as
		/// a literal rather than derived from the field name, so renaming a field does not change
		/// the name it carries, and changing the text needs no change to the field.
		/// </summary>
		public CodeIssueProviders()
		{
			// This call must stay first. Every later line dereferences a provider field, and a
			// field that is still null at that point would throw a NullReferenceException from the
			// constructor, so the plug-in would fail to construct.
			InitializeComponent();
			// Each of the following lines touches exactly one field and sets only its
			// ProviderName. Their order has no effect on the result, because no assignment reads a
			// value set by another one.
			cipAbstractMemberCannotBeInNonabstractClass.ProviderName = "Abstract member cannot be declared in nonabstract class";
			cipAbstractMemberCannotBePrivate.ProviderName = "Abstract member cannot be private";
			cipAbstractMemberCannotBeSealed.ProviderName = "Abstract member cannot be marked as sealed";
			cipAbstractMemberCannotBeVirtual.ProviderName = "Abstract member cannot be marked as virtual";
			cipAbstractMemberCannotDeclareABody.ProviderName = "Abstract member cannot declare a body";
			cipAccessorInAnInterfaceCannotHaveModifiers.ProviderName = "Accessor in an interface cannot have modifiers";
			cipEnumerationCannotDeriveFromThisType.ProviderName = "Enumeration cannot derive from this type";
			cipEventAccessorsCannotHaveModifiers.ProviderName = "Event accessors cannot have modifiers";
			cipIndexerMustHaveAtLeastOneParameter.ProviderName = "Indexer must have at least one parameter";
			cipAnonymousMethodCannotHaveParamsParameter.ProviderName = "Anonymous method cannot have 'params' parameter";
			cipArrayElementsCannotBeOfStaticType.ProviderName = "Array elements cannot be of static type";
			// The escaped quotes put literal double quotes into the stored name. The resulting
			// text is Keyword "base" is not valid in a static member, with base shown in quotes.
			cipBaseKeywordIsNotValidInAStaticMember.ProviderName = "Keyword \"base\" is not valid in a static member";
			// The name text need not repeat the field's wording. Here
			// cipCanBeInitializedConditionally gets "Can initialize conditionally", so searching
			// by field name will not find the text.
			cipCanBeInitializedConditionally.ProviderName = "Can initialize conditionally";
			cipCanCombineInitializationAndDeclaration.ProviderName = "Can combine initialization with declaration";
			cipCanInlineTemporaryVariable.ProviderName = "Can inline temporary variable";
			cipCaseStatementCanBeUsed.ProviderName = "Case statement can be used";
			cipCaseStatementHasIncorrectIntegerRangeExpression.ProviderName = "Case statement has incorrect range of integers expression";
			cipCannotCreateInstanceOfAbstractClass.ProviderName = "Cannot create an instance of abstract class";
			cipCannotCreateInstanceOfInterface.ProviderName = "Cannot create an instance of interface";
			cipCannotCreateInstanceOfStaticClass.ProviderName = "Cannot create an instance of static class";
			cipCannotDeclareVariableOfStaticType.ProviderName = "Cannot declare variable of static type";
			cipCannotInheritFromSealedType.ProviderName = "Cannot inherit from sealed type";
			cipCannotInheritFromSpecialValueTypeClass.ProviderName = "Cannot inherit from special class 'System.ValueType'";
			cipCannotInheritFromStaticClass.ProviderName = "Cannot inherit from static class";
			cipCannotYieldInTheBodyOfACatchClause.ProviderName = "Cannot yield in the body of a catch clause";
			cipCannotYieldInTheBodyOfAFinallyClause.ProviderName = "Cannot yield in the body of a finally clause";
			cipCannotYieldInTheBodyOfATryBlockWithACatchClause.ProviderName = "Cannot yield in the body of a try block with a catch clause";
			cipCanRemoveTypeQualifier.ProviderName = "Can remove type qualifier";
			// Field and text diverge again. cipComplexMethod is named "Complex member", so it
			// covers members in general and not only methods, as far as its name goes.
			cipComplexMethod.ProviderName = "Complex member";
			cipConstantCannotBeMarkedStatic.ProviderName = "Constant cannot be marked static";
			cipConstructorCannotCallItself.ProviderName = "Constructor cannot call itself";
			cipConstructorMustDeclareABody.ProviderName = "Constructor must declare a body";
			cipControlCannotLeaveTheBodyOfAFinallyClause.ProviderName = "Control cannot leave the body of a finally clause";
			cipDelegateCanBeReplacedWithLambda.ProviderName = "Delegate can be replaced with lambda expression";
			cipDelegateCannotBeStatic.ProviderName = "Delegate cannot be marked static";
			cipDestructorMustDeclareABody.ProviderName = "Destructor must declare a body";
			// cipEmptyGeneralCatchStatement is named simply "Catch block is empty". The word
			// general from the field name does not appear in the text.
			cipEmptyGeneralCatchStatement.ProviderName = "Catch block is empty";
			cipEnvironmentNewLineCanBeUSed.ProviderName = "Environment.NewLine can be used";
			cipEventInInterfaceCannotHaveAddOrRemoveAccessors.ProviderName = "Interface events cannot have add or remove accessors";
			cipExtensionMethodCannotHaveParameterArray.ProviderName = "Extension method cannot have a parameter array used with 'this' modifier";
			cipExtensionMethodCannotHavePointerParameter.ProviderName = "Extension method cannot have a pointer parameter used with 'this' modifier";
			cipExtensionMethodMustBeDefinedInANonGenericStaticClass.ProviderName = "Extension method must be defined in a non-generic static class";
			cipExtensionMethodMustBeDefinedInATopLevelStaticClass.ProviderName = "Extension method must be defined in a top level static class";
			cipExtensionMethodThisParameterShouldBeFirst.ProviderName = "Parameter modifier 'this' should be the first parameter of extension method";
			cipExternMemberCannotDeclareABody.ProviderName = "Extern member cannot declare a body";
			cipForEachActionCanBeCalled.ProviderName = "ForEach Action can be called";
			cipGenericTypeCannotDeriveFromAttribute.ProviderName = "Generic class cannot derive from Attribute";
			cipIndexerCannotBeStatic.ProviderName = "Indexer cannot be static";
			cipInitializerCanBeUsed.ProviderName = "Initializer can be used";
			cipInterfaceCannotContainConstructors.ProviderName = "Interface cannot contain constructors";
			cipInterfaceMemberCannotHaveADefinition.ProviderName = "Interface member cannot have a definition";
			cipInterfaceNameExpected.ProviderName = "Interface expected";
			cipLambdaExpressionCannotHaveParamsParameter.ProviderName = "Lambda expression cannot have 'params' parameter";
			// cipLocalIsNotDisposed is given the shorter noun phrase "Undisposed local" rather
			// than a full sentence, like several other names in this list.
			cipLocalIsNotDisposed.ProviderName = "Undisposed local";
			cipMemberCannotBeSealedNonOverride.ProviderName = "Member cannot be sealed because it is not an override";
			cipMemberCanBeStatic.ProviderName = "Member can be static";
			cipMemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExtern.ProviderName = "Member must declare a body because it is not marked abstract or extern";
			cipMemberNamesCannotBeTheSameAsEnclosingType.ProviderName = "Member names cannot be the same as their enclosing type";
			cipMethodMustHaveAReturnType.ProviderName = "Method must have a return type";
			cipNestedCodeCanBeFlattened.ProviderName = "Nested code can be flattened";
			cipNullCoalescingOperationCanBeUsed.ProviderName = "Null coalescing operation can be used";
			cipOnlyClassTypesCanContainDestructors.ProviderName = "Only class types can contain destructors";
			cipOperatorCannotBeAbstract.ProviderName = "Operator cannot be abstract";
			cipOperatorCannotHaveParamsParameter.ProviderName = "Operator cannot have 'params' parameter";
			cipOperatorMustBeDeclaredStaticAndPublic.ProviderName = "Operator must be declared static and public";
			cipOverloadedUnaryOperatorTakesOneParameter.ProviderName = "Overloaded unary operator takes one parameter";
			cipOperatorMustDeclareABody.ProviderName = "Operator must declare a body";
			cipOverrideMemberCannotBeNew.ProviderName = "Override member cannot be marked as new";
			cipOverrideMemberCannotBeVirtual.ProviderName = "Override member cannot be marked as virtual";
			cipOverrideMemberCannotChangeAccessRights.ProviderName = "Override member cannot change access rights";
			cipOverrideMemberCannotInheritSealedMember.ProviderName = "Cannot override inherited sealed member";
			cipParamsParameterMustBeASingleDimensionalArray.ProviderName = "The params parameter must be a single dimensional array";
			cipParamsParameterMustBeTheLastParameterInAFormalParameterList.ProviderName = "The params parameter must be the last parameter in a formal parameter list";
			// This is the longest name in the list, and it spells out every modifier in one
			// string. Any code that shows ProviderName in limited space receives this full text
			// unchanged.
			cipPartialMethodCannotHaveModifiers.ProviderName = "Partial method cannot have access modifiers or the virtual, abstract, override, new, sealed, or extern modifiers";
			cipPartialMethodCannotHaveOutParameters.ProviderName = "Partial method cannot have out parameters";
			cipPartialMethodHasOnlySinglePart.ProviderName = "Partial method has only single part";
			cipPartialMethodMustBeDeclaratedInPartialType.ProviderName = "Partial method must be declared within a partial class or partial struct";
			cipPropertyCanBeAutoImplemented.ProviderName = "Property can be auto-implemented";
			cipPropertyCannotHaveVoidType.ProviderName = "Property cannot have void type";
			// The text states an outcome, "will be private", rather than a rule that is broken. It
			// differs in tone from the neighbouring struct rule, which says the member cannot be
			// declared.
			cipProtectedMemberDeclaredInSealedClass.ProviderName = "Protected member in sealed type will be private";
			cipProtectedMemberDeclaredInStruct.ProviderName = "Protected member cannot be declared in struct";
			cipRedundantBaseConstructorCall.ProviderName = "Redundant base constructor call";
			cipRedundantBaseQualifier.ProviderName = "Redundant base qualifier";
			cipRedundantConstructor.ProviderName = "Redundant constructor";
			cipRedundantDestructor.ProviderName = "Redundant destructor";
			cipRedundantElseStatement.ProviderName = "Redundant else statement";
			// Redundant-prefixed fields do not always keep the word. cipRedundantEmptyEventHandler
			// becomes "Empty event handler", and several lines below follow the same pattern.
			cipRedundantEmptyEventHandler.ProviderName = "Empty event handler";
			cipRedundantEmptyNamespaceDeclaration.ProviderName = "Empty namespace declaration";
			// The field says switch statement but the text says "Empty case statement". Keep this
			// mismatch in mind when matching names back to fields.
			cipRedundantEmptySwitchStatement.ProviderName = "Empty case statement";
			cipRedundantExplicitDelegateCreation.ProviderName = "Redundant delegate creation";
			cipRedundantFieldInitialization.ProviderName = "Redundant field initialization";
			cipRedundantFinallyBlock.ProviderName = "Empty finally block";
			cipRedundantLambdaParameterExplicitTypeSpecification.ProviderName = "Lambda parameter has redundant type specification";
			cipRedundantPartialModifier.ProviderName = "Partial class has only a single part";
			cipRedundantPrivateSetter.ProviderName = "Redundant private setter";
			cipRedundantStringFormatCall.ProviderName = "Redundant String.Format call";
			cipRedundantThisQualifier.ProviderName = "Redundant this qualifier";
			cipRedundantTypeQualifier.ProviderName = "Redundant type qualifier";
			cipSealedMemberInSealedClass.ProviderName = "Redundant sealed modifier";
			cipSealedClassCannotBeAbstract.ProviderName = "Sealed class cannot be abstract";
			cipStaticClassCannotBeAbstract.ProviderName = "Static class cannot be abstract";
			cipStaticClassCannotBeSealed.ProviderName = "Static class cannot be sealed";
			cipStaticClassCannotDeclareInstanceMember.ProviderName = "Cannot declare instance member in a static class";
			cipStaticClassMemberCannotBeProtected.ProviderName = "Static class cannot contain protected member";
			cipStaticConstructorsCannotHaveAccessModifiers.ProviderName = "Static constructors cannot have access modifiers";
			cipStaticConstructorsMustBeParameterless.ProviderName = "Static constructors must be parameterless";
			cipStringCompareCanBeUsed.ProviderName = "String.Compare can be used";
			cipStringFormatCanBeUsed.ProviderName = "String.Format can be used";
			cipStructCannotContainParameterlessConstructor.ProviderName = "Struct cannot contain parameterless constructor";
			cipSwitchMissesDefaultCase.ProviderName = "Default branch is missing";
			cipSwitchMissesEnumElementCase.ProviderName = "Case statements do not explicitly handle all enum values";
			cipTernaryExpressionCanBeUsed.ProviderName = "Ternary expression can be used";
			// The text names both keywords, this and Me, in a single provider name, while
			// cipBaseKeywordIsNotValidInAStaticMember above names only base.
			cipThisKeywordIsNotValidInAStaticMember.ProviderName = "Keyword this/Me is not valid in a static member";
			cipTryStatementWithoutCatchOrFinally.ProviderName = "Try statement without catch or finally";
			cipTypeCanBeMovedToSeparateFile.ProviderName = "Type can be moved to separate file";
			cipTypeNameDoesNotCorrespondToFileName.ProviderName = "Type name does not correspond to file name";
			cipUnusedTypeParameter.ProviderName = "Unused type parameter";
			cipUndeclaredElement.ProviderName = "Undeclared element";
			cipUnImplementedMember.ProviderName = "Member is not implemented";
			// cipUnusedLocals is named "Unused declaration", and cipUnusedMethod on the next line
			// is named "Unused member". In both cases the text is broader than the field name.
			cipUnusedLocals.ProviderName = "Unused declaration";
			cipUnusedMethod.ProviderName = "Unused member";
			cipUnusedSetter.ProviderName = "Unused setter";
			cipVirtualMemberCannotBeDeclaredInSealedClass.ProviderName = "Virtual member cannot be declared in sealed class";
			cipVirtualMemberCannotBeDeclaredInStructures.ProviderName = "Virtual member cannot be declared in structures";
			cipVirtualMemberCannotBePrivate.ProviderName = "Virtual member cannot be private";
		}
		
		/// <summary>
		/// Releases the plug-in's resources using the disposing-flag pattern. When disposing is
		/// true, the call comes from an explicit dispose and managed objects may be touched. When
		/// it is false, only the base implementation runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Both conditions are needed. disposing guards against touching managed objects during
			// finalization, and the null check avoids a NullReferenceException when components was
			// never assigned.
			if (disposing && (components != null))
			{
				// Disposing the container also disposes the components registered in it, which
				// releases them as one group.
				components.Dispose();
			}
			// This call runs whether or not the block above executed, so the StandardPlugIn base
			// can release its own state for both values of disposing.
			base.Dispose(disposing);
		}
	}
}
