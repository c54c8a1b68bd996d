/*
 * Groups the plug-in's code issue checks in one StandardPlugIn subclass. It holds one
 * CodeIssueProvider field per issue kind and a handler for each provider's events. Every
 * CheckCodeIssues handler shown builds a new searcher object and passes the event args to that
 * searcher's CheckCodeIssues method, so the searcher does the real work and no searcher instance
 * is kept between checks. A few LanguageSupported handlers limit a provider to certain languages
 * by setting ea.Handled from an exact string comparison on ea.LanguageID. The lifecycle overrides
 * only call the base class.
 */
namespace CR_CodeIssueUI
{
    using System.ComponentModel;
    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.PlugInCore;
    using DevExpress.SolriNex.StructuralParser;
    using DevExpress.SolriNex.VSCore;
    using EnvDTE;

    public partial class CodeIssueProviders : StandardPlugIn
    {
        private IContainer components;
        /// <summary>
        /// Each field below holds one provider, and that provider's handlers in this class carry
        /// the field name plus an event suffix. For example, cipUnusedLocals_CheckCodeIssues serves
        /// cipUnusedLocals, so a check can be traced from its field to its handler and then to the
        /// searcher that handler builds.
        /// </summary>
        private CodeIssueProvider cipUnusedLocals;
        private CodeIssueProvider cipUnusedMethod;
        private CodeIssueProvider cipUndeclaredElement;
        private CodeIssueProvider cipComplexMethod;
        private CodeIssueProvider cipUnImplementedMember;
        private CodeIssueProvider cipRedundantExplicitDelegateCreation;
        private CodeIssueProvider cipRedundantConstructor;
        private CodeIssueProvider cipRedundantDestructor;
        private CodeIssueProvider cipMemberCanBeStatic;
        private CodeIssueProvider cipPropertyCanBeAutoImplemented;
        private CodeIssueProvider cipInitializerCanBeUsed;
        private CodeIssueProvider cipDelegateCanBeReplacedWithLambda;
        private CodeIssueProvider cipTypeCanBeMovedToSeparateFile;
        private CodeIssueProvider cipMemberNamesCannotBeTheSameAsEnclosingType;
        private CodeIssueProvider cipAbstractMemberCannotBeInNonabstractClass;
        private CodeIssueProvider cipRedundantLambdaParameterExplicitTypeSpecification;
        private CodeIssueProvider cipRedundantStringFormatCall;
        private CodeIssueProvider cipRedundantFieldInitialization;
        private CodeIssueProvider cipRedundantBaseConstructorCall;
        private CodeIssueProvider cipForEachActionCanBeCalled;
        private CodeIssueProvider cipRedundantElseStatement;
        private CodeIssueProvider cipNullCoalescingOperationCanBeUsed;
        private CodeIssueProvider cipTernaryExpressionCanBeUsed;
        private CodeIssueProvider cipLocalIsNotDisposed;
        private CodeIssueProvider cipStringCompareCanBeUsed;
        private CodeIssueProvider cipStringFormatCanBeUsed;
        private CodeIssueProvider cipEnvironmentNewLineCanBeUSed;
        private CodeIssueProvider cipRedundantFinallyBlock;
        private CodeIssueProvider cipUnusedTypeParameter;
        private CodeIssueProvider cipSwitchMissesEnumElementCase;
        private CodeIssueProvider cipSwitchMissesDefaultCase;
        private CodeIssueProvider cipConstructorCannotCallItself;
        private CodeIssueProvider cipTypeNameDoesNotCorrespondToFileName;
        private CodeIssueProvider cipRedundantPrivateSetter;
        private CodeIssueProvider cipUnusedSetter;
        private CodeIssueProvider cipRedundantPartialModifier;
        private CodeIssueProvider cipVirtualMemberCannotBePrivate;
        private CodeIssueProvider cipCanInlineTemporaryVariable;
        private CodeIssueProvider cipRedundantBaseQualifier;
        private CodeIssueProvider cipRedundantThisQualifier;
        private CodeIssueProvider cipVirtualMemberCannotBeDeclaredInSealedClass;
        private CodeIssueProvider cipVirtualMemberCannotBeDeclaredInStructures;
        private CodeIssueProvider cipAbstractMemberCannotBePrivate;
        private CodeIssueProvider cipAbstractMemberCannotBeSealed;
        private CodeIssueProvider cipAbstractMemberCannotBeVirtual;
        private CodeIssueProvider cipOverrideMemberCannotBeVirtual;
        private CodeIssueProvider cipOverrideMemberCannotBeNew;
        private CodeIssueProvider cipOverrideMemberCannotChangeAccessRights;
        private CodeIssueProvider cipOverrideMemberCannotInheritSealedMember;
        private CodeIssueProvider cipStaticClassCannotBeAbstract;
        private CodeIssueProvider cipStaticClassCannotBeSealed;
        private CodeIssueProvider cipStaticClassCannotDeclareInstanceMember;
        private CodeIssueProvider cipStaticClassMemberCannotBeProtected;
        private CodeIssueProvider cipSealedMemberInSealedClass;
        private CodeIssueProvider cipMemberCannotBeSealedNonOverride;
        private CodeIssueProvider cipSealedClassCannotBeAbstract;
        private CodeIssueProvider cipStructCannotContainParameterlessConstructor;
        private CodeIssueProvider cipCannotCreateInstanceOfAbstractClass;
        private CodeIssueProvider cipCannotCreateInstanceOfInterface;
        private CodeIssueProvider cipEmptyGeneralCatchStatement;
        private CodeIssueProvider cipTryStatementWithoutCatchOrFinally;
        private CodeIssueProvider cipPartialMethodCannotHaveModifiers;
        private CodeIssueProvider cipPartialMethodHasOnlySinglePart;
        private CodeIssueProvider cipPartialMethodMustBeDeclaratedInPartialType;
        private CodeIssueProvider cipExtensionMethodCannotHaveParameterArray;
        private CodeIssueProvider cipExtensionMethodCannotHavePointerParameter;
        private CodeIssueProvider cipExtensionMethodMustBeDefinedInANonGenericStaticClass;
        private CodeIssueProvider cipExtensionMethodMustBeDefinedInATopLevelStaticClass;
        private CodeIssueProvider cipExtensionMethodThisParameterShouldBeFirst;
        private CodeIssueProvider cipCannotInheritFromSealedType;
        private CodeIssueProvider cipCannotInheritFromSpecialValueTypeClass;
        private CodeIssueProvider cipInterfaceNameExpected;
        private CodeIssueProvider cipOnlyClassTypesCanContainDestructors;
        private CodeIssueProvider cipOperatorMustBeDeclaredStaticAndPublic;
        private CodeIssueProvider cipProtectedMemberDeclaredInSealedClass;
        private CodeIssueProvider cipProtectedMemberDeclaredInStruct;
        private CodeIssueProvider cipThisKeywordIsNotValidInAStaticMember;
        private CodeIssueProvider cipStaticConstructorsCannotHaveAccessModifiers;
        private CodeIssueProvider cipBaseKeywordIsNotValidInAStaticMember;
        private CodeIssueProvider cipAccessorInAnInterfaceCannotHaveModifiers;
        private CodeIssueProvider cipEnumerationCannotDeriveFromThisType;
        private CodeIssueProvider cipEventAccessorsCannotHaveModifiers;
        private CodeIssueProvider cipIndexerMustHaveAtLeastOneParameter;
        private CodeIssueProvider cipEventInInterfaceCannotHaveAddOrRemoveAccessors;
        private CodeIssueProvider cipCannotCreateInstanceOfStaticClass;
        private CodeIssueProvider cipGenericTypeCannotDeriveFromAttribute;
        private CodeIssueProvider cipInterfaceCannotContainConstructors;
        private CodeIssueProvider cipMethodMustHaveAReturnType;
        private CodeIssueProvider cipStaticConstructorsMustBeParameterless;
        private CodeIssueProvider cipPartialMethodCannotHaveOutParameters;
        private CodeIssueProvider cipControlCannotLeaveTheBodyOfAFinallyClause;
        private CodeIssueProvider cipIndexerCannotBeStatic;
        private CodeIssueProvider cipAnonymousMethodCannotHaveParamsParameter;
        private CodeIssueProvider cipLambdaExpressionCannotHaveParamsParameter;
        private CodeIssueProvider cipOperatorCannotHaveParamsParameter;
        private CodeIssueProvider cipParamsParameterMustBeASingleDimensionalArray;
        private CodeIssueProvider cipParamsParameterMustBeTheLastParameterInAFormalParameterList;
        private CodeIssueProvider cipAbstractMemberCannotDeclareABody;
        private CodeIssueProvider cipExternMemberCannotDeclareABody;
        private CodeIssueProvider cipInterfaceMemberCannotHaveADefinition;
        private CodeIssueProvider cipMemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExtern;
        private CodeIssueProvider cipOperatorCannotBeAbstract;
        private CodeIssueProvider cipConstructorMustDeclareABody;
        private CodeIssueProvider cipDestructorMustDeclareABody;
        private CodeIssueProvider cipOperatorMustDeclareABody;
        private CodeIssueProvider cipArrayElementsCannotBeOfStaticType;
        private CodeIssueProvider cipConstantCannotBeMarkedStatic;
        private CodeIssueProvider cipCannotDeclareVariableOfStaticType;
        private CodeIssueProvider cipOverloadedUnaryOperatorTakesOneParameter;
        private CodeIssueProvider cipPropertyCannotHaveVoidType;
        private CodeIssueProvider cipCaseStatementCanBeUsed;
        private CodeIssueProvider cipRedundantEmptyEventHandler;
        private CodeIssueProvider cipCanCombineInitializationAndDeclaration;
        private CodeIssueProvider cipCannotYieldInTheBodyOfACatchClause;
        private CodeIssueProvider cipCannotYieldInTheBodyOfAFinallyClause;
        private CodeIssueProvider cipCannotYieldInTheBodyOfATryBlockWithACatchClause;
        private CodeIssueProvider cipDelegateCannotBeStatic;
        private CodeIssueProvider cipRedundantEmptySwitchStatement;
        private CodeIssueProvider cipRedundantEmptyNamespaceDeclaration;
        private CodeIssueProvider cipCaseStatementHasIncorrectIntegerRangeExpression;
        private CodeIssueProvider cipCanBeInitializedConditionally;
        private CodeIssueProvider cipCannotInheritFromStaticClass;
        private CodeIssueProvider cipRedundantTypeQualifier;
        private CodeIssueProvider cipCanRemoveTypeQualifier;
        private CodeIssueProvider cipNestedCodeCanBeFlattened;

        /// <summary>
        /// Defers entirely to the base startup; the override adds no provider setup of its own.
        /// </summary>
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        /// <summary>
        /// Defers entirely to the base shutdown; no searcher needs releasing here, since every
        /// handler lets go of its searcher before returning.
        /// </summary>
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        /// <summary>
        /// Handles the undeclared-element provider's check request by building a new
        /// UndeclaredElementIssueSearcher and giving it ea, the only input it receives; sender is
        /// ignored. A new searcher is made per call, so nothing from an earlier check carries over
        /// through this handler.
        /// </summary>
        private void cipUndeclaredElement_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            new UndeclaredElementIssueSearcher().CheckCodeIssues(ea);
        }

        /// <summary>
        /// Serves the complex-method provider with ComplexMemberIssueSearcher. The two names differ
        /// (method against member), so this pairing has to be looked up here rather than guessed
        /// from a name.
        /// </summary>
        private void cipComplexMethod_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            new ComplexMemberIssueSearcher().CheckCodeIssues(ea);
        }

        /// <summary>
        /// No try or catch surrounds the call, so any exception thrown by UnusedLocalIssueSearcher
        /// passes straight back to whatever raised the event.
        /// </summary>
        private void cipUnusedLocals_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            new UnusedLocalIssueSearcher().CheckCodeIssues(ea);
        }

        /// <summary>
        /// Serves the unused-method provider with UnusedPrivateMethodIssueSearcher. Any narrowing
        /// to private methods lives inside that searcher, because this handler only forwards ea.
        /// </summary>
        private void cipUnusedMethod_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            new UnusedPrivateMethodIssueSearcher().CheckCodeIssues(ea);
        }

        /// <summary>
        /// From here on, the handlers hold the searcher in a local named issueSearcher before
        /// calling it. This is the same delegation as the one-expression form above, and the
        /// reference is dropped when the method returns.
        /// </summary>
        private void cipUnImplementedMember_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            UnImplementedMemberSearcher issueSearcher = new UnImplementedMemberSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Limits this provider to C#: Handled is true only when LanguageID equals "CSharp"
        /// exactly. String == in C# is ordinal and case-sensitive, so "CSharp" gives true while
        /// "csharp" or "Basic" give false. Because Handled is assigned on every call, it is also
        /// set false for other languages rather than keeping an earlier value.
        /// </summary>
        private void cipRedundantExplicitDelegateCreation_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = ea.LanguageID == "CSharp";
        }

        /// <summary>
        /// Shares its provider prefix with the C#-only LanguageSupported handler just above. The
        /// check itself follows the usual pattern of building a new searcher and passing it ea.
        /// </summary>
        private void cipRedundantExplicitDelegateCreation_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
			RedundantExplicitDelegateCreationSearcher issueSearcher = new RedundantExplicitDelegateCreationSearcher();
			issueSearcher.CheckCodeIssues(ea);        	
        }

        /// <summary>
        /// Builds a RedundantConstructorSearcher per request and forwards ea; the tabs and trailing
        /// whitespace on these lines are layout only.
        /// </summary>
        private void cipRedundantConstructor_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
			RedundantConstructorSearcher issueSearcher = new RedundantConstructorSearcher();
			issueSearcher.CheckCodeIssues(ea);        	
        }

        /// <summary>
        /// Destructor counterpart of the constructor handler above, with the same single-call
        /// pattern and no language filtering of its own.
        /// </summary>
        private void cipRedundantDestructor_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            RedundantDestructorSearcher issueSearcher = new RedundantDestructorSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// The decision about whether a member can be static is made inside
        /// MemberCanBeStaticSearcher. This handler passes ea along unchanged and returns void, so
        /// results can only travel through ea or the searcher itself.
        /// </summary>
        private void cipMemberCanBeStatic_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            MemberCanBeStaticSearcher issueSearcher = new MemberCanBeStaticSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Forwards the auto-implemented-property check to its searcher. Because each call gets its
        /// own instance, two overlapping requests would not share one searcher.
        /// </summary>
        private void cipPropertyCanBeAutoImplemented_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            PropertyCanBeAutoImplementedSearcher issueSearcher = new PropertyCanBeAutoImplementedSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// InitializerCanBeUsedSearcher gets the event args exactly as raised; the handler neither
        /// reads nor changes them first.
        /// </summary>
        private void cipInitializerCanBeUsed_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            InitializerCanBeUsedSearcher issueSearcher = new InitializerCanBeUsedSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Delegate-to-lambda check. The searcher is built with no constructor arguments, so its
        /// only view of the code under check comes through ea.
        /// </summary>
        private void cipDelegateCanBeReplacedWithLambda_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            DelegateCanBeReplacedWithLambdaSearcher issueSearcher = new DelegateCanBeReplacedWithLambdaSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// TypeCanBeMovedToSeparateFileSearcher is built and used once per request; the handler
        /// keeps no reference to it afterwards.
        /// </summary>
        private void cipTypeCanBeMovedToSeparateFile_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            TypeCanBeMovedToSeparateFileSearcher issueSearcher = new TypeCanBeMovedToSeparateFileSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Check half of the member-name pair; the LanguageSupported handler just below decides
        /// which languages it applies to.
        /// </summary>
        private void cipMemberNamesCannotBeTheSameAsEnclosingType_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            MemberNamesCannotBeTheSameAsEnclosingTypeSearcher issueSearcher = new MemberNamesCannotBeTheSameAsEnclosingTypeSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Inverse of the C#-only test: every language ID except "Basic" is accepted. For example,
        /// "CSharp" gives true and "Basic" gives false. A differently cased ID such as "basic" also
        /// gives true, because != is an exact ordinal match.
        /// </summary>
        private void cipMemberNamesCannotBeTheSameAsEnclosingType_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = ea.LanguageID != "Basic";
        }

        /// <summary>
        /// Check half of the abstract-member pair; its language filter is the next handler.
        /// </summary>
        private void cipAbstractMemberCannotBeInNonabstractClass_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            AbstractMemberCannotBeInNonabstractClassSearcher issueSearcher = new AbstractMemberCannotBeInNonabstractClassSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Accepts every language except the one whose ID is exactly "C/C++". The slash and plus
        /// signs are part of the compared string, so only that exact ID is excluded.
        /// </summary>
        private void cipAbstractMemberCannotBeInNonabstractClass_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = ea.LanguageID != "C/C++";
        }

        /// <summary>
        /// Forwards to the searcher for explicit lambda parameter types. As in every handler shown,
        /// sender is unused, so the provider that raised the event is never examined.
        /// </summary>
        private void cipRedundantLambdaParameterExplicitTypeSpecification_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            RedundantLambdaParameterExplicitTypeSpecificationSearcher issueSearcher = new RedundantLambdaParameterExplicitTypeSpecificationSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Builds a RedundantStringFormatCallSearcher for each request; exceptions from it are not
        /// caught here.
        /// </summary>
        private void cipRedundantStringFormatCall_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            RedundantStringFormatCallSearcher issueSearcher = new RedundantStringFormatCallSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Delegates the whole redundant-field-initialization check. The handler does not inspect
        /// ea before the call, so every request reaches the searcher whatever it holds.
        /// </summary>
        private void cipRedundantFieldInitialization_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            RedundantFieldInitializationSearcher issueSearcher = new RedundantFieldInitializationSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Same per-call delegation, here for redundant base constructor calls.
        /// </summary>
        private void cipRedundantBaseConstructorCall_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            RedundantBaseConstructorCallSearcher issueSearcher = new RedundantBaseConstructorCallSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// ForEachActionCanBeCalledSearcher gets ea directly; no result value comes back to this
        /// handler, which returns void.
        /// </summary>
        private void cipForEachActionCanBeCalled_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            ForEachActionCanBeCalledSearcher issueSearcher = new ForEachActionCanBeCalledSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Redundant-else check, handled by a new RedundantElseStatementSearcher on each call.
        /// </summary>
        private void cipRedundantElseStatement_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            RedundantElseStatementSearcher issueSearcher = new RedundantElseStatementSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// This finally-block handler sits here although its field appears later in the field list.
        /// Handler order and field order are independent of each other.
        /// </summary>
        private void cipRedundantFinallyBlock_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            RedundantFinallyBlockSearcher issueSearcher = new RedundantFinallyBlockSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Null-coalescing suggestion check. The searcher instance is local to this call, so it is
        /// never shared with the ternary handler below.
        /// </summary>
        private void cipNullCoalescingOperationCanBeUsed_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            NullCoalescingOperationCanBeUsedSearcher issueSearcher = new NullCoalescingOperationCanBeUsedSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Ternary-expression check, delegated under the same one-instance-per-call rule.
        /// </summary>
        private void cipTernaryExpressionCanBeUsed_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            TernaryExpressionCanBeUsedSearcher issueSearcher = new TernaryExpressionCanBeUsedSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Builds a LocalIsNotDisposedSearcher and hands it ea. The handler adds no using or try
        /// block, so the outcome of the call is whatever the searcher does.
        /// </summary>
        private void cipLocalIsNotDisposed_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            LocalIsNotDisposedSearcher issueSearcher = new LocalIsNotDisposedSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// String.Compare suggestion check, forwarded as is.
        /// </summary>
        private void cipStringCompareCanBeUsed_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            StringCompareCanBeUsedSearcher issueSearcher = new StringCompareCanBeUsedSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// String.Format suggestion check; the narrower indentation on these lines has no effect on
        /// behavior.
        /// </summary>
        private void cipStringFormatCanBeUsed_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
           StringFormatCanBeUsedSearcher issueSearcher = new StringFormatCanBeUsedSearcher();
           issueSearcher.CheckCodeIssues(ea); 
        }

        /// <summary>
        /// The handler name repeats the field's spelling USed with a capital S, while the searcher
        /// class is spelled EnvironmentNewLineCanBeUsedSearcher. A text search for one spelling
        /// will miss the other.
        /// </summary>
        private void cipEnvironmentNewLineCanBeUSed_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            EnvironmentNewLineCanBeUsedSearcher issueSearcher = new EnvironmentNewLineCanBeUsedSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Unused type parameter check, delegated per call.
        /// </summary>
        private void cipUnusedTypeParameter_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            UnusedTypeParameterSearcher issueSearcher = new UnusedTypeParameterSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Enum-case coverage check for switch statements; its sibling for the default case
        /// follows.
        /// </summary>
        private void cipSwitchMissesEnumElementCase_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            SwitchMissesEnumElementCaseSearcher issueSearcher = new SwitchMissesEnumElementCaseSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Pairs the default-case provider with SwitchMissesElseClauseSearcher. The names differ
        /// (default case against else clause), so searching by the provider name will not find this
        /// searcher.
        /// </summary>
        private void cipSwitchMissesDefaultCase_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            SwitchMissesElseClauseSearcher issueSearcher = new SwitchMissesElseClauseSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Constructor self-call check; its LanguageSupported filter is the next handler.
        /// </summary>
        private void cipConstructorCannotCallItself_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            ConstructorCannotCallItselfSearcher issueSearcher = new ConstructorCannotCallItselfSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Same rule as the member-name filter: the check is excluded only for the exact ID "Basic"
        /// and accepted for any other ID, including unknown ones.
        /// </summary>
        private void cipConstructorCannotCallItself_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = ea.LanguageID != "Basic";
        }

        /// <summary>
        /// File-name check. Only ea is passed, so the searcher works from what the event args carry
        /// plus anything it obtains itself.
        /// </summary>
        private void cipTypeNameDoesNotCorrespondToFileName_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            TypeNameDoesNotCorrespondToFileNameSearcher issueSearcher = new TypeNameDoesNotCorrespondToFileNameSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Redundant private setter check, forwarded unchanged.
        /// </summary>
        private void cipRedundantPrivateSetter_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            RedundantPrivateSetterSearcher issueSearcher = new RedundantPrivateSetterSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Unused setter check. It uses a searcher separate from the private-setter one above, and
        /// each is created new on every call.
        /// </summary>
        private void cipUnusedSetter_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            UnusedSetterSearcher issueSearcher = new UnusedSetterSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Redundant partial modifier check, delegated per call.
        /// </summary>
        private void cipRedundantPartialModifier_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            RedundantPartialModifierSearcher issueSearcher = new RedundantPartialModifierSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Builds a RedundantAttributeParenthesesSearcher for the event args and follows the same
        /// provider-plus-event naming as the other handlers.
        /// </summary>
        private void cipRedundantAttributeParentheses_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            RedundantAttributeParenthesesSearcher issueSearcher = new RedundantAttributeParenthesesSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Temporary-variable inlining check; the tab indentation on these lines is layout only.
        /// </summary>
        private void cipCanInlineTemporaryVariable_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
        	CanInlineTemporaryVariableSearcher issueSearcher = new CanInlineTemporaryVariableSearcher();
        	issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Base-qualifier check. It sits next to the this-qualifier handler below, but each handler
        /// builds its own searcher.
        /// </summary>
        private void cipRedundantBaseQualifier_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            RedundantBaseQualifierSearcher issueSearcher = new RedundantBaseQualifierSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// This-qualifier check, with one new searcher per request.
        /// </summary>
        private void cipRedundantThisQualifier_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            RedundantThisQualifierSearcher issueSearcher = new RedundantThisQualifierSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Starts the modifier-rule handlers. Each one maps a provider to a searcher whose name
        /// mirrors the field, with small differences noted where they occur.
        /// </summary>
        private void cipVirtualMemberCannotBePrivate_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            VirtualMemberCannotBePrivateSearcher issueSearcher = new VirtualMemberCannotBePrivateSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// The field says DeclaredInSealedClass while the searcher says InSealedClass; this handler
        /// is the only link between the two names.
        /// </summary>
        private void cipVirtualMemberCannotBeDeclaredInSealedClass_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            VirtualMemberCannotBeInSealedClassSearcher issueSearcher = new VirtualMemberCannotBeInSealedClassSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// The field says DeclaredInStructures while the searcher says InStructs; this handler
        /// links them in the same way as the one above.
        /// </summary>
        private void cipVirtualMemberCannotBeDeclaredInStructures_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            VirtualMemberCannotBeInStructsSearcher issueSearcher = new VirtualMemberCannotBeInStructsSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Abstract-private check, delegated with no filter.
        /// </summary>
        private void cipAbstractMemberCannotBePrivate_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            AbstractMemberCannotBePrivateSearcher issueSearcher = new AbstractMemberCannotBePrivateSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Abstract-sealed check, delegated with no filter.
        /// </summary>
        private void cipAbstractMemberCannotBeSealed_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            AbstractMemberCannotBeSealedSearcher issueSearcher = new AbstractMemberCannotBeSealedSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Abstract-virtual check, forwarded unchanged.
        /// </summary>
        private void cipAbstractMemberCannotBeVirtual_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            AbstractMemberCannotBeVirtualSearcher issueSearcher = new AbstractMemberCannotBeVirtualSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Override-virtual check, forwarded unchanged.
        /// </summary>
        private void cipOverrideMemberCannotBeVirtual_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            OverrideMemberCannotBeVirtualSearcher issueSearcher = new OverrideMemberCannotBeVirtualSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Override-new check; each override rule has its own provider field and its own searcher
        /// type.
        /// </summary>
        private void cipOverrideMemberCannotBeNew_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            OverrideMemberCannotBeNewSearcher issueSearcher = new OverrideMemberCannotBeNewSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// This sealed-member override handler comes before the access-rights one, the reverse of
        /// their field order; nothing depends on that order.
        /// </summary>
        private void cipOverrideMemberCannotInheritSealedMember_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            OverrideMemberCannotInheritSealedMemberSearcher issueSearcher = new OverrideMemberCannotInheritSealedMemberSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Access-rights override check, forwarded unchanged.
        /// </summary>
        private void cipOverrideMemberCannotChangeAccessRights_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            OverrideMemberCannotChangeAccessRightsSearcher issueSearcher = new OverrideMemberCannotChangeAccessRightsSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Static-abstract class check. The static-class handlers close the class, each with the
        /// same new-searcher-per-call pattern.
        /// </summary>
        private void cipStaticClassCannotBeAbstract_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            StaticClassCannotBeAbstractSearcher issueSearcher = new StaticClassCannotBeAbstractSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Static-sealed check, forwarded unchanged.
        /// </summary>
        private void cipStaticClassCannotBeSealed_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            StaticClassCannotBeSealedSearcher issueSearcher = new StaticClassCannotBeSealedSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Instance-member-in-static-class check. Like every handler here it returns void, so only
        /// ea and the searcher can carry its findings.
        /// </summary>
        private void cipStaticClassCannotDeclareInstanceMember_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            StaticClassCannotDeclareInstanceMemberSearcher issueSearcher = new StaticClassCannotDeclareInstanceMemberSearcher();
            issueSearcher.CheckCodeIssues(ea);
        }
    }
}
