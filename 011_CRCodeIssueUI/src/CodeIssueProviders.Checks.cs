/*
 * Connects each code-issue check to its own analysis object. Every *_CheckCodeIssues handler
 * builds a new searcher and passes it the CheckCodeIssuesEventArgs it received, so that argument
 * is the only input the searcher gets from the plug-in. The class holds no fields in this part and
 * no handler reads anything another one set, so the handlers can run in any order and any number
 * of times. Four *_LanguageSupported handlers answer a separate question: they set Handled from an
 * exact comparison of the event's LanguageID with "Basic". Two handlers share one searcher class
 * and differ only in the boolean given to its constructor.
 */
namespace CR_CodeIssueUI {
	using DevExpress.SolriNex.Core;
	using DevExpress.SolriNex.PlugInCore;

	public partial class CodeIssueProviders : StandardPlugIn {

		#region cipStaticClassMemberCannotBeProtected
		/// <summary>
		/// The sender argument is never read, so only ea reaches the searcher. The handler returns
		/// nothing itself, and any outcome of the check has to come back through the searcher's use
		/// of ea.
		/// </summary>
		private void cipStaticClassMemberCannotBeProtected_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			// The searcher is created inside the handler, so it lives only for this one call.
			// Nothing from an earlier run or an earlier document can carry over into this one.
			StaticClassMemberCannotBeProtectedSearcher analyser = new StaticClassMemberCannotBeProtectedSearcher();
			// The plug-in keeps no reference to the searcher, so it becomes unreachable as soon as
			// CheckCodeIssues returns. A later call on the same check starts again from a fresh
			// instance.
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipSealedMemberInSealedClass
		private void cipSealedMemberInSealedClass_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			SealedMemberInSealedClassSearcher analyser = new SealedMemberInSealedClassSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipMemberCannotBeSealedNonOverride
		private void cipMemberCannotBeSealedNonOverride_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			MemberCannotBeSealedNonOverrideSearcher analyser = new MemberCannotBeSealedNonOverrideSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipSealedClassCannotBeAbstract
		private void cipSealedClassCannotBeAbstract_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			SealedClassCannotBeAbstractSearcher analyser = new SealedClassCannotBeAbstractSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipStructCannotContainParameterlessConstructor
		private void cipStructCannotContainParameterlessConstructor_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			// StructCannotContainParameterlessConstructor is created and called the same way as
			// the *Searcher classes. This handler needs only that class's parameterless
			// constructor and a CheckCodeIssues method that accepts the event arguments.
			StructCannotContainParameterlessConstructor analyser = new StructCannotContainParameterlessConstructor();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipCannotCreateInstanceOfAbstractClass
		private void cipCannotCreateInstanceOfAbstractClass_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			CannotCreateInstanceOfAbstractClassSearcher analyser = new CannotCreateInstanceOfAbstractClassSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipCannotCreateInstanceOfInterface
		private void cipCannotCreateInstanceOfInterface_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			CannotCreateInstanceOfInterfaceSearcher analyser = new CannotCreateInstanceOfInterfaceSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipEmptyGeneralCatchStatement
		private void cipEmptyGeneralCatchStatement_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			EmptyGeneralCatchStatementSearcher analyser = new EmptyGeneralCatchStatementSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipTryStatementWithoutCatchOrFinally
		private void cipTryStatementWithoutCatchOrFinally_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			TryStatementWithoutCatchOrFinallySearcher analyser = new TryStatementWithoutCatchOrFinallySearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion

		#region cipPartialMethodCannotHaveModifiers
		/// <summary>
		/// cipPartialMethodCannotHaveModifiers_LanguageSupported, near the end of the class, shares
		/// this prefix. It answers Handled = true for every LanguageID except exactly "Basic".
		/// </summary>
		private void cipPartialMethodCannotHaveModifiers_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			PartialMethodCannotHaveModifiersSearcher analyser = new PartialMethodCannotHaveModifiersSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipPartialMethodHasOnlySinglePart
		/// <summary>
		/// Among the partial-method handlers, this one and
		/// cipPartialMethodCannotHaveOutParameters_CheckCodeIssues have no LanguageSupported
		/// handler with a matching prefix in this class. The modifiers check and the partial-type
		/// check do have one.
		/// </summary>
		private void cipPartialMethodHasOnlySinglePart_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			PartialMethodHasOnlySinglePartSearcher analyser = new PartialMethodHasOnlySinglePartSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion

		#region cipPartialMethodMustBeDeclaratedInPartialType
		/// <summary>
		/// Its prefix is shared by cipPartialMethodMustBeDeclaratedInPartialType_LanguageSupported
		/// at the bottom of the class. That handler gives true for any LanguageID other than
		/// exactly "Basic". The spelling "Declarated" appears the same way in both names.
		/// </summary>
		private void cipPartialMethodMustBeDeclaratedInPartialType_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			PartialMethodMustBeDeclaratedInPartialTypeSearcher analyser = new PartialMethodMustBeDeclaratedInPartialTypeSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipExtensionMethodCannotHaveParameterArray
		private void cipExtensionMethodCannotHaveParameterArray_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			ExtensionMethodCannotHaveParameterArraySearcher analyser = new ExtensionMethodCannotHaveParameterArraySearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipExtensionMethodCannotHavePointerParameter
		private void cipExtensionMethodCannotHavePointerParameter_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			ExtensionMethodCannotHavePointerParameterSearcher analyser = new ExtensionMethodCannotHavePointerParameterSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipExtensionMethodMustBeDefinedInANonGenericStaticClass
		private void cipExtensionMethodMustBeDefinedInANonGenericStaticClass_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			ExtensionMethodMustBeDefinedInANonGenericStaticClassSearcher analyser = new ExtensionMethodMustBeDefinedInANonGenericStaticClassSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipExtensionMethodMustBeDefinedInATopLevelStaticClass
		private void cipExtensionMethodMustBeDefinedInATopLevelStaticClass_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			ExtensionMethodMustBeDefinedInATopLevelStaticClassSearcher analyser = new ExtensionMethodMustBeDefinedInATopLevelStaticClassSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipExtensionMethodThisParameterShouldBeFirst
		private void cipExtensionMethodThisParameterShouldBeFirst_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			ExtensionMethodThisParameterShouldBeFirstSearcher analyser = new ExtensionMethodThisParameterShouldBeFirstSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipCannotInheritFromSealedType
		private void cipCannotInheritFromSealedType_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			CannotInheritFromSealedTypeSearcher analyser = new CannotInheritFromSealedTypeSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipCannotInheritFromSpecialValueTypeClass
		private void cipCannotInheritFromSpecialValueTypeClass_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			CannotInheritFromSpecialValueTypeClassSearcher analyser = new CannotInheritFromSpecialValueTypeClassSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipInterfaceNameExpected
		private void cipInterfaceNameExpected_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			InterfaceNameExpectedSearcher analyser = new InterfaceNameExpectedSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipOnlyClassTypesCanContainDestructors
		private void cipOnlyClassTypesCanContainDestructors_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			OnlyClassTypesCanContainDestructorsSearcher analyser = new OnlyClassTypesCanContainDestructorsSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipOperatorMustBeDeclaredStaticAndPublic
		private void cipOperatorMustBeDeclaredStaticAndPublic_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			OperatorMustBeDeclaredStaticAndPublicSearcher analyser = new OperatorMustBeDeclaredStaticAndPublicSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipProtectedMemberDeclaredInSealedClass
		private void cipProtectedMemberDeclaredInSealedClass_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			ProtectedMemberDeclaredInSealedClassSearcher analyser = new ProtectedMemberDeclaredInSealedClassSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipProtectedMemberDeclaredInStruct
		private void cipProtectedMemberDeclaredInStruct_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			ProtectedMemberDeclaredInStructSearcher analyser = new ProtectedMemberDeclaredInStructSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipThisKeywordIsNotValidInAStaticMember
		private void cipThisKeywordIsNotValidInAStaticMember_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			ThisKeywordIsNotValidInAStaticMemberSearcher analyser = new ThisKeywordIsNotValidInAStaticMemberSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipEnumerationCannotDeriveFromThisType
		private void cipEnumerationCannotDeriveFromThisType_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			EnumerationCannotDeriveFromThisTypeSearcher analyser = new EnumerationCannotDeriveFromThisTypeSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipStaticConstructorsCannotHaveAccessModifiers
		private void cipStaticConstructorsCannotHaveAccessModifiers_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			StaticConstructorsCannotHaveAccessModifiersSearcher analyser = new StaticConstructorsCannotHaveAccessModifiersSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipAccessorInAnInterfaceCannotHaveModifiers
		private void cipAccessorInAnInterfaceCannotHaveModifiers_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			AccessorInAnInterfaceCannotHaveModifiersSearcher analyser = new AccessorInAnInterfaceCannotHaveModifiersSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipBaseKeywordIsNotValidInAStaticMember
		private void cipBaseKeywordIsNotValidInAStaticMember_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			BaseKeywordIsNotValidInAStaticMemberSearcher analyser = new BaseKeywordIsNotValidInAStaticMemberSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipEventInInterfaceCannotHaveAddOrRemoveAccessors
		private void cipEventInInterfaceCannotHaveAddOrRemoveAccessors_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			EventInInterfaceCannotHaveAddOrRemoveAccessorsSearcher analyser = new EventInInterfaceCannotHaveAddOrRemoveAccessorsSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipEventAccessorsCannotHaveModifiers
		private void cipEventAccessorsCannotHaveModifiers_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			EventAccessorsCannotHaveModifiersSearcher analyser = new EventAccessorsCannotHaveModifiersSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipCannotCreateInstanceOfStaticClass
		private void cipCannotCreateInstanceOfStaticClass_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			CannotCreateInstanceOfStaticClassSearcher analyser = new CannotCreateInstanceOfStaticClassSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipGenericTypeCannotDeriveFromAttribute
		private void cipGenericTypeCannotDeriveFromAttribute_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			GenericTypeCannotDeriveFromAttributeSearcher analyser = new GenericTypeCannotDeriveFromAttributeSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipInterfaceCannotContainConstructors
		private void cipInterfaceCannotContainConstructors_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			InterfaceCannotContainConstructorsSearcher analyser = new InterfaceCannotContainConstructorsSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipMethodMustHaveAReturnType
		private void cipMethodMustHaveAReturnType_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			MethodMustHaveAReturnTypeSearcher analyser = new MethodMustHaveAReturnTypeSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipStaticConstructorsMustBeParameterless
		private void cipStaticConstructorsMustBeParameterless_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			StaticConstructorsMustBeParameterlessSearcher analyser = new StaticConstructorsMustBeParameterlessSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipPartialMethodCannotHaveOutParameters
		/// <summary>
		/// Unlike the modifiers and partial-type checks, no language handler in this class carries
		/// this prefix.
		/// </summary>
		private void cipPartialMethodCannotHaveOutParameters_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			PartialMethodCannotHaveOutParametersSearcher analyser = new PartialMethodCannotHaveOutParametersSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipControlCannotLeaveTheBodyOfAFinallyClause
		private void cipControlCannotLeaveTheBodyOfAFinallyClause_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			ControlCannotLeaveTheBodyOfAFinallyClauseSearcher analyser = new ControlCannotLeaveTheBodyOfAFinallyClauseSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipIndexerCannotBeStatic
		/// <summary>
		/// cipIndexerCannotBeStatic_LanguageSupported shares this prefix but sits outside this
		/// region, after the integer-range region. It answers true for every language except
		/// exactly "Basic".
		/// </summary>
		private void cipIndexerCannotBeStatic_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			IndexerCannotBeStaticSearcher analyser = new IndexerCannotBeStaticSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipIndexerMustHaveAtLeastOneParameter
		/// <summary>
		/// No LanguageSupported handler with this prefix appears in this class. Only the
		/// static-indexer check among the indexer handlers has one.
		/// </summary>
		private void cipIndexerMustHaveAtLeastOneParameter_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			IndexerMustHaveAtLeastOneParameterSearcher analyser = new IndexerMustHaveAtLeastOneParameterSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipAnonymousMethodCannotHaveParamsParameter
		private void cipAnonymousMethodCannotHaveParamsParameter_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			AnonymousMethodCannotHaveParamsParameterSearcher analyser = new AnonymousMethodCannotHaveParamsParameterSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipLambdaExpressionCannotHaveParamsParameter
		private void cipLambdaExpressionCannotHaveParamsParameter_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			LambdaExpressionCannotHaveParamsParameterSearcher analyser = new LambdaExpressionCannotHaveParamsParameterSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipOperatorCannotHaveParamsParameter
		private void cipOperatorCannotHaveParamsParameter_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			OperatorCannotHaveParamsParameterSearcher analyser = new OperatorCannotHaveParamsParameterSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipParamsParameterMustBeASingleDimensionalArray
		private void cipParamsParameterMustBeASingleDimensionalArray_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			ParamsParameterMustBeASingleDimensionalArraySearcher analyser = new ParamsParameterMustBeASingleDimensionalArraySearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipParamsParameterMustBeTheLastParameterInAFormalParameterList
		private void cipParamsParameterMustBeTheLastParameterInAFormalParameterList_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			ParamsParameterMustBeTheLastParameterInAFormalParameterListSearcher analyser = new ParamsParameterMustBeTheLastParameterInAFormalParameterListSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipAbstractMemberCannotDeclareABody
		private void cipAbstractMemberCannotDeclareABody_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			AbstractMemberCannotDeclareABodySearcher analyser = new AbstractMemberCannotDeclareABodySearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipExternMemberCannotDeclareABody
		private void cipExternMemberCannotDeclareABody_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			ExternMemberCannotDeclareABodySearcher analyser = new ExternMemberCannotDeclareABodySearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipInterfaceMemberCannotHaveADefinition
		private void cipInterfaceMemberCannotHaveADefinition_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			InterfaceMemberCannotHaveADefinitionSearcher analyser = new InterfaceMemberCannotHaveADefinitionSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipMemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExtern
		private void cipMemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExtern_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			MemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExternSearcher analyser = new MemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExternSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipOperatorCannotBeAbstract
		private void cipOperatorCannotBeAbstract_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			OperatorCannotBeAbstractSearcher analyser = new OperatorCannotBeAbstractSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipConstructorMustDeclareABody
		private void cipConstructorMustDeclareABody_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			ConstructorMustDeclareABodySearcher analyser = new ConstructorMustDeclareABodySearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipDestructorMustDeclareABody
		private void cipDestructorMustDeclareABody_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			DestructorMustDeclareABodySearcher analyser = new DestructorMustDeclareABodySearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipOperatorMustDeclareABody
		private void cipOperatorMustDeclareABody_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			OperatorMustDeclareABodySearcher analyser = new OperatorMustDeclareABodySearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipArrayElementsCannotBeOfStaticType
		private void cipArrayElementsCannotBeOfStaticType_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			ArrayElementsCannotBeOfStaticTypeSearcher analyser = new ArrayElementsCannotBeOfStaticTypeSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipConstantCannotBeMarkedStatic
		private void cipConstantCannotBeMarkedStatic_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			ConstantCannotBeMarkedStaticSearcher analyser = new ConstantCannotBeMarkedStaticSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipCannotDeclareVariableOfStaticType
		private void cipCannotDeclareVariableOfStaticType_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			CannotDeclareVariableOfStaticTypeSearcher analyser = new CannotDeclareVariableOfStaticTypeSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipOverloadedUnaryOperatorTakesOneParameter
		private void cipOverloadedUnaryOperatorTakesOneParameter_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			OverloadedUnaryOperatorTakesOneParameterSearcher analyser = new OverloadedUnaryOperatorTakesOneParameterSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipPropertyCannotHaveVoidType
		private void cipPropertyCannotHaveVoidType_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			PropertyCannotHaveVoidTypeSearcher analyser = new PropertyCannotHaveVoidTypeSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipCaseStatementCanBeUsed
		private void cipCaseStatementCanBeUsed_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			CaseStatementCanBeUsedSearcher analyser = new CaseStatementCanBeUsedSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion

		#region cipRedundantEmptyEventHandler
		private void cipRedundantEmptyEventHandler_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			RedundantEmptyEventHandlerSearcher analyser = new RedundantEmptyEventHandlerSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipCanCombineInitializationAndDeclaration
		private void cipCanCombineInitializationAndDeclaration_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			CanCombineInitializationAndDeclarationSearcher analyser = new CanCombineInitializationAndDeclarationSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipCannotYieldInTheBodyOfACatchClause
		private void cipCannotYieldInTheBodyOfACatchClause_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			CannotYieldInTheBodyOfACatchClauseSearcher analyser = new CannotYieldInTheBodyOfACatchClauseSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipCannotYieldInTheBodyOfAFinallyClause
		private void cipCannotYieldInTheBodyOfAFinallyClause_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			CannotYieldInTheBodyOfAFinallyClauseSearcher analyser = new CannotYieldInTheBodyOfAFinallyClauseSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipCannotYieldInTheBodyOfATryBlockWithACatchClause
		private void cipCannotYieldInTheBodyOfATryBlockWithACatchClause_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			CannotYieldInTheBodyOfATryBlockWithACatchClauseSearcher analyser = new CannotYieldInTheBodyOfATryBlockWithACatchClauseSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipDelegateCannotBeStatic
		private void cipDelegateCannotBeStatic_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			DelegateCannotBeStaticSearcher analyser = new DelegateCannotBeStaticSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipRedundantEmptySwitchStatement
		private void cipRedundantEmptySwitchStatement_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			RedundantEmptySwitchStatementSearcher analyser = new RedundantEmptySwitchStatementSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipRedundantEmptyNamespaceDeclaration
		private void cipRedundantEmptyNamespaceDeclaration_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			RedundantEmptyNamespaceDeclarationSearcher analyser = new RedundantEmptyNamespaceDeclarationSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipCaseStatementHasIncorrectIntegerRangeExpression
		/// <summary>
		/// This region also holds
		/// cipCaseStatementHasIncorrectIntegerRangeExpression_LanguageSupported. Of the four
		/// language handlers here, it is the only one that answers true for "Basic" alone.
		/// </summary>
		private void cipCaseStatementHasIncorrectIntegerRangeExpression_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			CaseStatementHasIncorrectIntegerRangeExpressionSearcher analyser = new CaseStatementHasIncorrectIntegerRangeExpressionSearcher();
			analyser.CheckCodeIssues(ea);
		}
		/// <summary>
		/// C# string equality is exact and case-sensitive, so Handled becomes true only for
		/// "Basic". Values such as "CSharp", "basic" or null all give false. The assignment is
		/// unconditional, so any value Handled held before is overwritten. Unlike the
		/// CheckCodeIssues handlers, this one takes no sender parameter.
		/// </summary>
		private void cipCaseStatementHasIncorrectIntegerRangeExpression_LanguageSupported(LanguageSupportedEventArgs ea) {
			ea.Handled = ea.LanguageID == "Basic";
		}
		#endregion
		/// <summary>
		/// This is the opposite test to the one above: every LanguageID that is not exactly "Basic"
		/// gives true, including a null or unrecognised ID. For example, "CSharp" yields true and
		/// "Basic" yields false. The method sits outside any region, although its prefix matches
		/// cipIndexerCannotBeStatic_CheckCodeIssues.
		/// </summary>
		private void cipIndexerCannotBeStatic_LanguageSupported(LanguageSupportedEventArgs ea) {
			ea.Handled = ea.LanguageID != "Basic";
		}
		#region cipCanBeInitializedConditionally
		/// <summary>
		/// Like most checks in this class, this one has no LanguageSupported handler with a
		/// matching prefix.
		/// </summary>
		private void cipCanBeInitializedConditionally_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			CanBeInitializedConditionallySearcher analyser = new CanBeInitializedConditionallySearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipCannotInheritFromStaticClass
		private void cipCannotInheritFromStaticClass_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			CannotInheritFromStaticClassSearcher analyser = new CannotInheritFromStaticClassSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipRedundantTypeQualifier
		private void cipRedundantTypeQualifier_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			// The literal true here, against false in cipCanRemoveTypeQualifier_CheckCodeIssues,
			// is the only difference between the two handlers. Both otherwise build and call the
			// same RedundantTypeQualifierSearcher, so swapping the two literals would swap what
			// the two checks run.
			RedundantTypeQualifierSearcher analyser = new RedundantTypeQualifierSearcher(true);
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipCanRemoveTypeQualifier
		private void cipCanRemoveTypeQualifier_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			// A separate instance is built here as well. The two type-qualifier checks therefore
			// never share a searcher object, even though they share its class.
			RedundantTypeQualifierSearcher analyser = new RedundantTypeQualifierSearcher(false);
			analyser.CheckCodeIssues(ea);
		}
		#endregion
		#region cipNestedCodeCanBeFlattened
		private void cipNestedCodeCanBeFlattened_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			NestedCodeCanBeFlattenedSearcher analyser = new NestedCodeCanBeFlattenedSearcher();
			analyser.CheckCodeIssues(ea);
		}
		#endregion

		/// <summary>
		/// This repeats the test used for the static-indexer check: true for any LanguageID except
		/// exactly "Basic". The method is placed outside the cipPartialMethodCannotHaveModifiers
		/// region that holds the handler it shares a prefix with.
		/// </summary>
		private void cipPartialMethodCannotHaveModifiers_LanguageSupported(LanguageSupportedEventArgs ea) {
			ea.Handled = ea.LanguageID != "Basic";
		}
		/// <summary>
		/// The body is identical to the handler above. Each check carries its own copy, so changing
		/// the language rule for one leaves the other unchanged. Null or unrecognised IDs give true
		/// here as well.
		/// </summary>
		private void cipPartialMethodMustBeDeclaratedInPartialType_LanguageSupported(LanguageSupportedEventArgs ea) {
			ea.Handled = ea.LanguageID != "Basic";
		}
	}
}
