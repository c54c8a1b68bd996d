namespace CR_CodeIssueUI
{
	partial class CodeIssueProviders
	{
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CR_CodeIssueUI.CodeIssueProviders));
            this.cipUnusedLocals = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
            this.cipUnusedMethod = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipUndeclaredElement = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipComplexMethod = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipUnImplementedMember = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipRedundantExplicitDelegateCreation = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipRedundantConstructor = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipRedundantDestructor = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipMemberCanBeStatic = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipPropertyCanBeAutoImplemented = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipInitializerCanBeUsed = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipDelegateCanBeReplacedWithLambda = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipTypeCanBeMovedToSeparateFile = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipMemberNamesCannotBeTheSameAsEnclosingType = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipAbstractMemberCannotBeInNonabstractClass = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipRedundantLambdaParameterExplicitTypeSpecification = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipRedundantStringFormatCall = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipRedundantFieldInitialization = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipRedundantBaseConstructorCall = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipForEachActionCanBeCalled = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipRedundantElseStatement = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipNullCoalescingOperationCanBeUsed = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipTernaryExpressionCanBeUsed = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipLocalIsNotDisposed = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipStringCompareCanBeUsed = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipStringFormatCanBeUsed = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipEnvironmentNewLineCanBeUSed = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipRedundantFinallyBlock = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipUnusedTypeParameter = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipSwitchMissesEnumElementCase = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipSwitchMissesDefaultCase = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipConstructorCannotCallItself = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipTypeNameDoesNotCorrespondToFileName = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipRedundantPrivateSetter = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipUnusedSetter = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipRedundantPartialModifier = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipVirtualMemberCannotBePrivate = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipCanInlineTemporaryVariable = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipRedundantBaseQualifier = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipRedundantThisQualifier = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipVirtualMemberCannotBeDeclaredInSealedClass = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipVirtualMemberCannotBeDeclaredInStructures = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipAbstractMemberCannotBePrivate = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipAbstractMemberCannotBeSealed = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipAbstractMemberCannotBeVirtual = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipOverrideMemberCannotBeVirtual = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipOverrideMemberCannotBeNew = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipOverrideMemberCannotChangeAccessRights = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipOverrideMemberCannotInheritSealedMember = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipStaticClassCannotBeAbstract = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipStaticClassCannotBeSealed = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipStaticClassCannotDeclareInstanceMember = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipStaticClassMemberCannotBeProtected = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipSealedMemberInSealedClass = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipMemberCannotBeSealedNonOverride = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipSealedClassCannotBeAbstract = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipStructCannotContainParameterlessConstructor = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipCannotCreateInstanceOfAbstractClass = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipCannotCreateInstanceOfInterface = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipEmptyGeneralCatchStatement = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipTryStatementWithoutCatchOrFinally = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipPartialMethodCannotHaveModifiers = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipPartialMethodHasOnlySinglePart = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipPartialMethodMustBeDeclaratedInPartialType = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipExtensionMethodCannotHaveParameterArray = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipExtensionMethodCannotHavePointerParameter = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipExtensionMethodMustBeDefinedInANonGenericStaticClass = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipExtensionMethodMustBeDefinedInATopLevelStaticClass = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipExtensionMethodThisParameterShouldBeFirst = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipCannotInheritFromSealedType = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipCannotInheritFromSpecialValueTypeClass = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipInterfaceNameExpected = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipOnlyClassTypesCanContainDestructors = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipOperatorMustBeDeclaredStaticAndPublic = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipProtectedMemberDeclaredInSealedClass = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipProtectedMemberDeclaredInStruct = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipThisKeywordIsNotValidInAStaticMember = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipStaticConstructorsCannotHaveAccessModifiers = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipBaseKeywordIsNotValidInAStaticMember = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipAccessorInAnInterfaceCannotHaveModifiers = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipEnumerationCannotDeriveFromThisType = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipEventAccessorsCannotHaveModifiers = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipIndexerMustHaveAtLeastOneParameter = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipEventInInterfaceCannotHaveAddOrRemoveAccessors = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipCannotCreateInstanceOfStaticClass = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipGenericTypeCannotDeriveFromAttribute = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipInterfaceCannotContainConstructors = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipMethodMustHaveAReturnType = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipStaticConstructorsMustBeParameterless = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipPartialMethodCannotHaveOutParameters = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipControlCannotLeaveTheBodyOfAFinallyClause = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipIndexerCannotBeStatic = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipAnonymousMethodCannotHaveParamsParameter = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipLambdaExpressionCannotHaveParamsParameter = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipOperatorCannotHaveParamsParameter = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipParamsParameterMustBeASingleDimensionalArray = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipParamsParameterMustBeTheLastParameterInAFormalParameterList = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipAbstractMemberCannotDeclareABody = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipExternMemberCannotDeclareABody = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipInterfaceMemberCannotHaveADefinition = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipMemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExtern = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipOperatorCannotBeAbstract = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipConstructorMustDeclareABody = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipDestructorMustDeclareABody = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipOperatorMustDeclareABody = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipArrayElementsCannotBeOfStaticType = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipConstantCannotBeMarkedStatic = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipCannotDeclareVariableOfStaticType = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipOverloadedUnaryOperatorTakesOneParameter = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipPropertyCannotHaveVoidType = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipCaseStatementCanBeUsed = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipRedundantEmptyEventHandler = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipCanCombineInitializationAndDeclaration = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipCannotYieldInTheBodyOfACatchClause = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipCannotYieldInTheBodyOfAFinallyClause = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipCannotYieldInTheBodyOfATryBlockWithACatchClause = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipDelegateCannotBeStatic = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipRedundantEmptySwitchStatement = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipRedundantEmptyNamespaceDeclaration = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipCaseStatementHasIncorrectIntegerRangeExpression = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipCanBeInitializedConditionally = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipCannotInheritFromStaticClass = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipRedundantTypeQualifier = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipCanRemoveTypeQualifier = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			this.cipNestedCodeCanBeFlattened = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.cipUnusedLocals)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipUnusedMethod)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipUndeclaredElement)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipComplexMethod)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipUnImplementedMember)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantExplicitDelegateCreation)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantConstructor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantDestructor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipMemberCanBeStatic)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipPropertyCanBeAutoImplemented)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipInitializerCanBeUsed)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipDelegateCanBeReplacedWithLambda)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipTypeCanBeMovedToSeparateFile)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipMemberNamesCannotBeTheSameAsEnclosingType)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipAbstractMemberCannotBeInNonabstractClass)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantLambdaParameterExplicitTypeSpecification)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantStringFormatCall)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantFieldInitialization)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantBaseConstructorCall)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipForEachActionCanBeCalled)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantElseStatement)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipNullCoalescingOperationCanBeUsed)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipTernaryExpressionCanBeUsed)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipLocalIsNotDisposed)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipStringCompareCanBeUsed)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipStringFormatCanBeUsed)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipEnvironmentNewLineCanBeUSed)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantFinallyBlock)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipUnusedTypeParameter)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipSwitchMissesEnumElementCase)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipSwitchMissesDefaultCase)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipConstructorCannotCallItself)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipTypeNameDoesNotCorrespondToFileName)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantPrivateSetter)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipUnusedSetter)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantPartialModifier)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipVirtualMemberCannotBePrivate)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCanInlineTemporaryVariable)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantBaseQualifier)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantThisQualifier)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipVirtualMemberCannotBeDeclaredInSealedClass)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipVirtualMemberCannotBeDeclaredInStructures)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipAbstractMemberCannotBePrivate)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipAbstractMemberCannotBeSealed)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipAbstractMemberCannotBeVirtual)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipOverrideMemberCannotBeVirtual)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipOverrideMemberCannotBeNew)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipOverrideMemberCannotChangeAccessRights)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipOverrideMemberCannotInheritSealedMember)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipStaticClassCannotBeAbstract)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipStaticClassCannotBeSealed)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipStaticClassCannotDeclareInstanceMember)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipStaticClassMemberCannotBeProtected)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipSealedMemberInSealedClass)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipMemberCannotBeSealedNonOverride)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipSealedClassCannotBeAbstract)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipStructCannotContainParameterlessConstructor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCannotCreateInstanceOfAbstractClass)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCannotCreateInstanceOfInterface)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipEmptyGeneralCatchStatement)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipTryStatementWithoutCatchOrFinally)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipPartialMethodCannotHaveModifiers)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipPartialMethodHasOnlySinglePart)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipPartialMethodMustBeDeclaratedInPartialType)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipExtensionMethodCannotHaveParameterArray)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipExtensionMethodCannotHavePointerParameter)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipExtensionMethodMustBeDefinedInANonGenericStaticClass)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipExtensionMethodMustBeDefinedInATopLevelStaticClass)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipExtensionMethodThisParameterShouldBeFirst)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCannotInheritFromSealedType)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCannotInheritFromSpecialValueTypeClass)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipInterfaceNameExpected)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipOnlyClassTypesCanContainDestructors)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipOperatorMustBeDeclaredStaticAndPublic)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipProtectedMemberDeclaredInSealedClass)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipProtectedMemberDeclaredInStruct)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipThisKeywordIsNotValidInAStaticMember)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipStaticConstructorsCannotHaveAccessModifiers)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipBaseKeywordIsNotValidInAStaticMember)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipAccessorInAnInterfaceCannotHaveModifiers)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipEnumerationCannotDeriveFromThisType)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipEventAccessorsCannotHaveModifiers)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipIndexerMustHaveAtLeastOneParameter)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipEventInInterfaceCannotHaveAddOrRemoveAccessors)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCannotCreateInstanceOfStaticClass)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipGenericTypeCannotDeriveFromAttribute)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipInterfaceCannotContainConstructors)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipMethodMustHaveAReturnType)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipStaticConstructorsMustBeParameterless)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipPartialMethodCannotHaveOutParameters)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipControlCannotLeaveTheBodyOfAFinallyClause)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipIndexerCannotBeStatic)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipAnonymousMethodCannotHaveParamsParameter)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipLambdaExpressionCannotHaveParamsParameter)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipOperatorCannotHaveParamsParameter)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipParamsParameterMustBeASingleDimensionalArray)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipParamsParameterMustBeTheLastParameterInAFormalParameterList)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipAbstractMemberCannotDeclareABody)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipExternMemberCannotDeclareABody)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipInterfaceMemberCannotHaveADefinition)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipMemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExtern)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipOperatorCannotBeAbstract)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipConstructorMustDeclareABody)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipDestructorMustDeclareABody)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipOperatorMustDeclareABody)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipArrayElementsCannotBeOfStaticType)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipConstantCannotBeMarkedStatic)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCannotDeclareVariableOfStaticType)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipOverloadedUnaryOperatorTakesOneParameter)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipPropertyCannotHaveVoidType)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCaseStatementCanBeUsed)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantEmptyEventHandler)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCanCombineInitializationAndDeclaration)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCannotYieldInTheBodyOfACatchClause)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCannotYieldInTheBodyOfAFinallyClause)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCannotYieldInTheBodyOfATryBlockWithACatchClause)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipDelegateCannotBeStatic)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantEmptySwitchStatement)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantEmptyNamespaceDeclaration)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCaseStatementHasIncorrectIntegerRangeExpression)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCanBeInitializedConditionally)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCannotInheritFromStaticClass)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantTypeQualifier)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCanRemoveTypeQualifier)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cipNestedCodeCanBeFlattened)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// cipUnusedLocals
			// 
			this.cipUnusedLocals.Description = "The variable has no references and can be removed, which may improve readability." +
    "";
			this.cipUnusedLocals.ProviderName = "UnusedLocal";
			this.cipUnusedLocals.Register = true;
			this.cipUnusedLocals.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipUnusedLocals_CheckCodeIssues);
			// 
			// cipUnusedMethod
			// 
			this.cipUnusedMethod.Description = "The member has no references and can be removed, which may improve readability.";
			this.cipUnusedMethod.ProviderName = "UnusedMethod";
			this.cipUnusedMethod.Register = true;
			this.cipUnusedMethod.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipUnusedMethod_CheckCodeIssues);
			// 
			// cipUndeclaredElement
			// 
			this.cipUndeclaredElement.Description = @"This element is undeclared.";
			this.cipUndeclaredElement.ProviderName = "UndeclaredElement";
			this.cipUndeclaredElement.Register = true;
			this.cipUndeclaredElement.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipUndeclaredElement_CheckCodeIssues);
			// 
			// cipComplexMethod
			// 
			this.cipComplexMethod.Description = "This member is complex and may be more useful and easier to read if broken down " +
    "into smaller methods.";
			this.cipComplexMethod.ProviderName = "ComplexMethod";
			this.cipComplexMethod.Register = true;
			this.cipComplexMethod.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipComplexMethod_CheckCodeIssues);
			// 
			// cipUnImplementedMember
			// 
			this.cipUnImplementedMember.Description = "The member is not implemented and may be a sign of incomplete code.";
			this.cipUnImplementedMember.ProviderName = "UnImplementedMember";
			this.cipUnImplementedMember.Register = true;
			this.cipUnImplementedMember.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipUnImplementedMember_CheckCodeIssues);
			// 
			// cipRedundantExplicitDelegateCreation
			// 
			this.cipRedundantExplicitDelegateCreation.Description = "The explicit delegate creation is redundant and can be removed, which may improve" +
    " readability.";
			this.cipRedundantExplicitDelegateCreation.ProviderName = "RedundantExplicitDelegateCreation";
			this.cipRedundantExplicitDelegateCreation.Register = true;
			this.cipRedundantExplicitDelegateCreation.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.cipRedundantExplicitDelegateCreation_LanguageSupported);
			this.cipRedundantExplicitDelegateCreation.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipRedundantExplicitDelegateCreation_CheckCodeIssues);
			// 
			// cipRedundantConstructor
			// 
			this.cipRedundantConstructor.Description = "The redundant constructor can be removed, which may improve readability.";
			this.cipRedundantConstructor.ProviderName = "RedundantConstructor";
			this.cipRedundantConstructor.Register = true;
			this.cipRedundantConstructor.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipRedundantConstructor_CheckCodeIssues);
			// 
			// cipRedundantDestructor
			// 
			this.cipRedundantDestructor.Description = "The redundant destructor can be removed, which may improve readability.";
			this.cipRedundantDestructor.ProviderName = "RedundantDestructor";
			this.cipRedundantDestructor.Register = true;
			this.cipRedundantDestructor.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipRedundantDestructor_CheckCodeIssues);
			// 
			// cipMemberCanBeStatic
			// 
			this.cipMemberCanBeStatic.Description = "The instance member can be made static, which increases the scope at which it may" +
    " be called.";
			this.cipMemberCanBeStatic.ProviderName = "MemberCanBeStatic";
			this.cipMemberCanBeStatic.Register = true;
			this.cipMemberCanBeStatic.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipMemberCanBeStatic_CheckCodeIssues);
			// 
			// cipPropertyCanBeAutoImplemented
			// 
			this.cipPropertyCanBeAutoImplemented.Description = "The simple property can be more simply declared as auto-implemented, removing the" +
    " backing store, which may improve readability.";
			this.cipPropertyCanBeAutoImplemented.ProviderName = "PropertyCanBeAutoImplemented";
			this.cipPropertyCanBeAutoImplemented.Register = true;
			this.cipPropertyCanBeAutoImplemented.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipPropertyCanBeAutoImplemented_CheckCodeIssues);
			// 
			// cipInitializerCanBeUsed
			// 
			this.cipInitializerCanBeUsed.Description = "The instantiation and subsequent property assignments can be converted into an in" +
    "itializer expression, which is more compact and may improve readability.";
			this.cipInitializerCanBeUsed.ProviderName = "InitializerCanBeUsed";
			this.cipInitializerCanBeUsed.Register = true;
			this.cipInitializerCanBeUsed.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipInitializerCanBeUsed_CheckCodeIssues);
			// 
			// cipDelegateCanBeReplacedWithLambda
			// 
			this.cipDelegateCanBeReplacedWithLambda.Description = "The anonymous method expression can replaced with a lambda expression, which may " +
    "improve readability.";
			this.cipDelegateCanBeReplacedWithLambda.ProviderName = "DelegateCanBeReplacedWithLambda";
			this.cipDelegateCanBeReplacedWithLambda.Register = true;
			this.cipDelegateCanBeReplacedWithLambda.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipDelegateCanBeReplacedWithLambda_CheckCodeIssues);
			// 
			// cipTypeCanBeMovedToSeparateFile
			// 
			this.cipTypeCanBeMovedToSeparateFile.Description = "The type can be moved to a separate file, reducing the number of types in this fi" +
    "le. This may improve readability and make it easier to find and work with types" +
    " as application complexity increases.";
			this.cipTypeCanBeMovedToSeparateFile.ProviderName = "TypeCanBeMovedToSeparateFile";
			this.cipTypeCanBeMovedToSeparateFile.Register = true;
			this.cipTypeCanBeMovedToSeparateFile.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipTypeCanBeMovedToSeparateFile_CheckCodeIssues);
			// 
			// cipMemberNamesCannotBeTheSameAsEnclosingType
			// 
			this.cipMemberNamesCannotBeTheSameAsEnclosingType.Description = "Members names must not match the name of their enclosing type.";
			this.cipMemberNamesCannotBeTheSameAsEnclosingType.ProviderName = "MemberNamesCannotBeTheSameAsEnclosingType";
			this.cipMemberNamesCannotBeTheSameAsEnclosingType.Register = true;
			this.cipMemberNamesCannotBeTheSameAsEnclosingType.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.cipMemberNamesCannotBeTheSameAsEnclosingType_LanguageSupported);
			this.cipMemberNamesCannotBeTheSameAsEnclosingType.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipMemberNamesCannotBeTheSameAsEnclosingType_CheckCodeIssues);
			// 
			// cipAbstractMemberCannotBeInNonabstractClass
			// 
			this.cipAbstractMemberCannotBeInNonabstractClass.Description = "The class that holds this abstract member must be marked as abstract.";
			this.cipAbstractMemberCannotBeInNonabstractClass.ProviderName = "AbstractMembersCannotBeInNonabstractClass";
			this.cipAbstractMemberCannotBeInNonabstractClass.Register = true;
			this.cipAbstractMemberCannotBeInNonabstractClass.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.cipAbstractMemberCannotBeInNonabstractClass_LanguageSupported);
			this.cipAbstractMemberCannotBeInNonabstractClass.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipAbstractMemberCannotBeInNonabstractClass_CheckCodeIssues);
			// 
			// cipRedundantLambdaParameterExplicitTypeSpecification
			// 
			this.cipRedundantLambdaParameterExplicitTypeSpecification.Description = "The type specifier to the lambda expression parameter is redundant and can be re" +
    "moved, which may improve readability.";
			this.cipRedundantLambdaParameterExplicitTypeSpecification.ProviderName = "RedundantLambdaParameterExplicitTypeSpecification";
			this.cipRedundantLambdaParameterExplicitTypeSpecification.Register = true;
			this.cipRedundantLambdaParameterExplicitTypeSpecification.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipRedundantLambdaParameterExplicitTypeSpecification_CheckCodeIssues);
			// 
			// cipRedundantStringFormatCall
			// 
			this.cipRedundantStringFormatCall.Description = "The redundant String.Format call (having only one argument) can be removed, whic" +
    "h may improve readability.";
			this.cipRedundantStringFormatCall.ProviderName = "RedundantStringFormatCall";
			this.cipRedundantStringFormatCall.Register = true;
			this.cipRedundantStringFormatCall.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipRedundantStringFormatCall_CheckCodeIssues);
			// 
			// cipRedundantFieldInitialization
			// 
			this.cipRedundantFieldInitialization.Description = "The fields initialization is redundant and can be removed.";
			this.cipRedundantFieldInitialization.ProviderName = "RedundantFieldInitialization";
			this.cipRedundantFieldInitialization.Register = true;
			this.cipRedundantFieldInitialization.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipRedundantFieldInitialization_CheckCodeIssues);
			// 
			// cipRedundantBaseConstructorCall
			// 
			this.cipRedundantBaseConstructorCall.Description = "The call to the base constructor can be removed, which may improve readability.";
			this.cipRedundantBaseConstructorCall.ProviderName = "RedundantBaseConstructorCall";
			this.cipRedundantBaseConstructorCall.Register = true;
			this.cipRedundantBaseConstructorCall.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipRedundantBaseConstructorCall_CheckCodeIssues);
			// 
			// cipForEachActionCanBeCalled
			// 
			this.cipForEachActionCanBeCalled.Description = "The code block of the List iteration can be converted to an anonymous method which" +
    " can be passed as the Action delegate to the List<T>.ForEach method, which may " +
    "improve readability.";
			this.cipForEachActionCanBeCalled.ProviderName = "ForEachActionCanBeCalled";
			this.cipForEachActionCanBeCalled.Register = true;
			this.cipForEachActionCanBeCalled.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipForEachActionCanBeCalled_CheckCodeIssues);
			// 
			// cipRedundantElseStatement
			// 
			this.cipRedundantElseStatement.Description = "The else statement is redundant and can be removed.";
			this.cipRedundantElseStatement.ProviderName = "RedundantElseStatement";
			this.cipRedundantElseStatement.Register = true;
			this.cipRedundantElseStatement.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipRedundantElseStatement_CheckCodeIssues);
			// 
			// cipNullCoalescingOperationCanBeUsed
			// 
			this.cipNullCoalescingOperationCanBeUsed.Description = "The ternary expression can be expressed as a null coalescing operation, which may" +
    " improve readability.";
			this.cipNullCoalescingOperationCanBeUsed.ProviderName = "Null coalescing operation can be used";
			this.cipNullCoalescingOperationCanBeUsed.Register = true;
			this.cipNullCoalescingOperationCanBeUsed.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipNullCoalescingOperationCanBeUsed_CheckCodeIssues);
			// 
			// cipTernaryExpressionCanBeUsed
			// 
			this.cipTernaryExpressionCanBeUsed.Description = "The conditional statement can be converted to a ternary expression, which tends t" +
    "o be more compact and may improve readability.";
			this.cipTernaryExpressionCanBeUsed.ProviderName = "Ternary expression can be used";
			this.cipTernaryExpressionCanBeUsed.Register = true;
			this.cipTernaryExpressionCanBeUsed.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipTernaryExpressionCanBeUsed_CheckCodeIssues);
			// 
			// cipLocalIsNotDisposed
			// 
			this.cipLocalIsNotDisposed.Description = "The local variable implements the IDisposable interface and it is not disposed in" +
    "side this method. This may be a sign of incomplete code.";
			this.cipLocalIsNotDisposed.ProviderName = "Local is not disposed";
			this.cipLocalIsNotDisposed.Register = true;
			this.cipLocalIsNotDisposed.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipLocalIsNotDisposed_CheckCodeIssues);
			// 
			// cipStringCompareCanBeUsed
			// 
			this.cipStringCompareCanBeUsed.Description = "The string comparison can be replaced with String.Compare call, which may improve" +
    " readability and offer additional options for comparison.";
			this.cipStringCompareCanBeUsed.ProviderName = "String.Compare can be used";
			this.cipStringCompareCanBeUsed.Register = true;
			this.cipStringCompareCanBeUsed.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipStringCompareCanBeUsed_CheckCodeIssues);
			// 
			// cipStringFormatCanBeUsed
			// 
			this.cipStringFormatCanBeUsed.Description = "The string composition can be converted into a single String.Format call, which c" +
    "an improve readability and prepare code for localization.";
			this.cipStringFormatCanBeUsed.ProviderName = "String.Format can be used";
			this.cipStringFormatCanBeUsed.Register = true;
			this.cipStringFormatCanBeUsed.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipStringFormatCanBeUsed_CheckCodeIssues);
			// 
			// cipEnvironmentNewLineCanBeUSed
			// 
			this.cipEnvironmentNewLineCanBeUSed.Description = "The carriage return line feed string can be converted to a call to Environment.Ne" +
    "wLine, which may improve readability and portability.";
			this.cipEnvironmentNewLineCanBeUSed.ProviderName = "Environment.NewLine can be used";
			this.cipEnvironmentNewLineCanBeUSed.Register = true;
			this.cipEnvironmentNewLineCanBeUSed.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipEnvironmentNewLineCanBeUSed_CheckCodeIssues);
			// 
			// cipRedundantFinallyBlock
			// 
			this.cipRedundantFinallyBlock.Description = "The finally block is empty and can be removed.";
			this.cipRedundantFinallyBlock.ProviderName = "RedundantFinallyBlock";
			this.cipRedundantFinallyBlock.Register = true;
			this.cipRedundantFinallyBlock.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipRedundantFinallyBlock_CheckCodeIssues);
			// 
			// cipUnusedTypeParameter
			// 
			this.cipUnusedTypeParameter.Description = "The type parameter to this generic class or method is not referenced within its s" +
    "cope and can be removed, which may improve readability.";
			this.cipUnusedTypeParameter.ProviderName = "UnusedTypeParameter";
			this.cipUnusedTypeParameter.Register = true;
			this.cipUnusedTypeParameter.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipUnusedTypeParameter_CheckCodeIssues);
			// 
			// cipSwitchMissesEnumElementCase
			// 
			this.cipSwitchMissesEnumElementCase.Description = "The switch or select statement handles only a subset of the possible enum values " +
    "it\'s checking for. This may be a sign of incomplete code.";
			this.cipSwitchMissesEnumElementCase.ProviderName = "SwitchMissesEnumElementCase";
			this.cipSwitchMissesEnumElementCase.Register = true;
			this.cipSwitchMissesEnumElementCase.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipSwitchMissesEnumElementCase_CheckCodeIssues);
			// 
			// cipSwitchMissesDefaultCase
			// 
			this.cipSwitchMissesDefaultCase.Description = "The switch or select statement is missing a default branch and may be unintention" +
    "al.";
			this.cipSwitchMissesDefaultCase.ProviderName = "SwitchMissesDefaultCase";
			this.cipSwitchMissesDefaultCase.Register = true;
			this.cipSwitchMissesDefaultCase.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipSwitchMissesDefaultCase_CheckCodeIssues);
			// 
			// cipConstructorCannotCallItself
			// 
			this.cipConstructorCannotCallItself.Description = "Constructors may not include an initializer that calls itself.";
			this.cipConstructorCannotCallItself.ProviderName = "Constructor can not call itself";
			this.cipConstructorCannotCallItself.Register = true;
			this.cipConstructorCannotCallItself.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.cipConstructorCannotCallItself_LanguageSupported);
			this.cipConstructorCannotCallItself.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipConstructorCannotCallItself_CheckCodeIssues);
			// 
			// cipTypeNameDoesNotCorrespondToFileName
			// 
			this.cipTypeNameDoesNotCorrespondToFileName.Description = resources.GetString("cipTypeNameDoesNotCorrespondToFileName.Description");
			this.cipTypeNameDoesNotCorrespondToFileName.ProviderName = "TypeNameDoesNotCorrespondToFileName";
			this.cipTypeNameDoesNotCorrespondToFileName.Register = true;
			this.cipTypeNameDoesNotCorrespondToFileName.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipTypeNameDoesNotCorrespondToFileName_CheckCodeIssues);
			// 
			// cipRedundantPrivateSetter
			// 
			this.cipRedundantPrivateSetter.Description = "The private setter simply assigns a value to the field and can be removed withou" +
    "t side-effects, which may improve readability.";
			this.cipRedundantPrivateSetter.ProviderName = "RedundantPrivateSetter";
			this.cipRedundantPrivateSetter.Register = true;
			this.cipRedundantPrivateSetter.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipRedundantPrivateSetter_CheckCodeIssues);
			// 
			// cipUnusedSetter
			// 
			this.cipUnusedSetter.Description = "The property setter has no references and can be removed, which may improve read" +
    "ability.";
			this.cipUnusedSetter.ProviderName = "UnusedSetter";
			this.cipUnusedSetter.Register = true;
			this.cipUnusedSetter.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipUnusedSetter_CheckCodeIssues);
			// 
			// cipRedundantPartialModifier
			// 
			this.cipRedundantPartialModifier.Description = "The partial class has only one declaration part, and does not need to be declared" +
    " as partial.";
			this.cipRedundantPartialModifier.ProviderName = "RedundantPartialModifier";
			this.cipRedundantPartialModifier.Register = true;
			this.cipRedundantPartialModifier.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipRedundantPartialModifier_CheckCodeIssues);
			// 
			// cipVirtualMemberCannotBePrivate
			// 
			this.cipVirtualMemberCannotBePrivate.Description = "Virtual members must have a visibility greater than private.";
			this.cipVirtualMemberCannotBePrivate.ProviderName = "VirtualMembersCannotBePrivate";
			this.cipVirtualMemberCannotBePrivate.Register = true;
			this.cipVirtualMemberCannotBePrivate.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipVirtualMemberCannotBePrivate_CheckCodeIssues);
			// 
			// cipCanInlineTemporaryVariable
			// 
			this.cipCanInlineTemporaryVariable.Description = "The expression assigned to the temporary variable that is used only once can be " +
    "inlined, which may improve readability.";
			this.cipCanInlineTemporaryVariable.ProviderName = "CanInlineTemporaryVariable";
			this.cipCanInlineTemporaryVariable.Register = true;
			this.cipCanInlineTemporaryVariable.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipCanInlineTemporaryVariable_CheckCodeIssues);
			// 
			// cipRedundantBaseQualifier
			// 
			this.cipRedundantBaseQualifier.Description = "The \"base\" qualifier is redundant and can be removed, which may improve readabil" +
    "ity.";
			this.cipRedundantBaseQualifier.ProviderName = "RedundantBaseQualifier";
			this.cipRedundantBaseQualifier.Register = true;
			this.cipRedundantBaseQualifier.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipRedundantBaseQualifier_CheckCodeIssues);
			// 
			// cipRedundantThisQualifier
			// 
			this.cipRedundantThisQualifier.Description = "The \"this\" or \"Me\" qualifier is redundant and can be removed, which may improv" +
    "e readability.";
			this.cipRedundantThisQualifier.ProviderName = "RedundantThisQualifier";
			this.cipRedundantThisQualifier.Register = true;
			this.cipRedundantThisQualifier.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipRedundantThisQualifier_CheckCodeIssues);
			// 
			// cipVirtualMemberCannotBeDeclaredInSealedClass
			// 
			this.cipVirtualMemberCannotBeDeclaredInSealedClass.Description = "The class is sealed and cannot contain virtual members.";
			this.cipVirtualMemberCannotBeDeclaredInSealedClass.ProviderName = "VirtualMembersCannotBeDeclaredInSealedClass";
			this.cipVirtualMemberCannotBeDeclaredInSealedClass.Register = true;
			this.cipVirtualMemberCannotBeDeclaredInSealedClass.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipVirtualMemberCannotBeDeclaredInSealedClass_CheckCodeIssues);
			// 
			// cipVirtualMemberCannotBeDeclaredInStructures
			// 
			this.cipVirtualMemberCannotBeDeclaredInStructures.Description = "Virtual members are only allowed in types that can be descended from.";
			this.cipVirtualMemberCannotBeDeclaredInStructures.ProviderName = "VirtualMembersCannotBeDeclaredInStructures";
			this.cipVirtualMemberCannotBeDeclaredInStructures.Register = true;
			this.cipVirtualMemberCannotBeDeclaredInStructures.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipVirtualMemberCannotBeDeclaredInStructures_CheckCodeIssues);
			// 
			// cipAbstractMemberCannotBePrivate
			// 
			this.cipAbstractMemberCannotBePrivate.Description = "The abstract member is private. The visibiltiy must be greater than private.";
			this.cipAbstractMemberCannotBePrivate.ProviderName = "AbstractMembersCannotBePrivate";
			this.cipAbstractMemberCannotBePrivate.Register = true;
			this.cipAbstractMemberCannotBePrivate.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipAbstractMemberCannotBePrivate_CheckCodeIssues);
			// 
			// cipAbstractMemberCannotBeSealed
			// 
			this.cipAbstractMemberCannotBeSealed.Description = "The abstract member is sealed (this is not allowed).";
			this.cipAbstractMemberCannotBeSealed.ProviderName = "AbstractMembersCannotBeSealed";
			this.cipAbstractMemberCannotBeSealed.Register = true;
			this.cipAbstractMemberCannotBeSealed.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipAbstractMemberCannotBeSealed_CheckCodeIssues);
			// 
			// cipAbstractMemberCannotBeVirtual
			// 
			this.cipAbstractMemberCannotBeVirtual.Description = "The abstract member is virtual (this is not allowed).";
			this.cipAbstractMemberCannotBeVirtual.ProviderName = "AbstractMembersCannotBeVirtual";
			this.cipAbstractMemberCannotBeVirtual.Register = true;
			this.cipAbstractMemberCannotBeVirtual.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipAbstractMemberCannotBeVirtual_CheckCodeIssues);
			// 
			// cipOverrideMemberCannotBeVirtual
			// 
			this.cipOverrideMemberCannotBeVirtual.Description = "Overridden members cannot also be marked as virtual.";
			this.cipOverrideMemberCannotBeVirtual.ProviderName = "OverrideMembersCannotBeVirtual";
			this.cipOverrideMemberCannotBeVirtual.Register = true;
			this.cipOverrideMemberCannotBeVirtual.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipOverrideMemberCannotBeVirtual_CheckCodeIssues);
			// 
			// cipOverrideMemberCannotBeNew
			// 
			this.cipOverrideMemberCannotBeNew.Description = "Overridden members cannot also be marked as new.";
			this.cipOverrideMemberCannotBeNew.ProviderName = "OverrideMembersCannotBeNew";
			this.cipOverrideMemberCannotBeNew.Register = true;
			this.cipOverrideMemberCannotBeNew.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipOverrideMemberCannotBeNew_CheckCodeIssues);
			// 
			// cipOverrideMemberCannotChangeAccessRights
			// 
			this.cipOverrideMemberCannotChangeAccessRights.Description = "The visibility of overridden members must match inherited visibility.";
			this.cipOverrideMemberCannotChangeAccessRights.ProviderName = "OverrideMembersCannotChangeAccessRights";
			this.cipOverrideMemberCannotChangeAccessRights.Register = true;
			this.cipOverrideMemberCannotChangeAccessRights.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipOverrideMemberCannotChangeAccessRights_CheckCodeIssues);
			// 
			// cipOverrideMemberCannotInheritSealedMember
			// 
			this.cipOverrideMemberCannotInheritSealedMember.Description = "The sealed member cannot be overriden.";
			this.cipOverrideMemberCannotInheritSealedMember.ProviderName = "OverrideMembersCannotInheritSealedMember";
			this.cipOverrideMemberCannotInheritSealedMember.Register = true;
			this.cipOverrideMemberCannotInheritSealedMember.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipOverrideMemberCannotInheritSealedMember_CheckCodeIssues);
			// 
			// cipStaticClassCannotBeAbstract
			// 
			this.cipStaticClassCannotBeAbstract.Description = "This class is static and cannot also be abstract.";
			this.cipStaticClassCannotBeAbstract.ProviderName = "StaticClassCannotBeAbstract";
			this.cipStaticClassCannotBeAbstract.Register = true;
			this.cipStaticClassCannotBeAbstract.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipStaticClassCannotBeAbstract_CheckCodeIssues);
			// 
			// cipStaticClassCannotBeSealed
			// 
			this.cipStaticClassCannotBeSealed.Description = "This class is static and cannot also be sealed.";
			this.cipStaticClassCannotBeSealed.ProviderName = "StaticClassCannotBeSealed";
			this.cipStaticClassCannotBeSealed.Register = true;
			this.cipStaticClassCannotBeSealed.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipStaticClassCannotBeSealed_CheckCodeIssues);
			// 
			// cipStaticClassCannotDeclareInstanceMember
			// 
			this.cipStaticClassCannotDeclareInstanceMember.Description = "An instance member exists inside this static class.";
			this.cipStaticClassCannotDeclareInstanceMember.ProviderName = "StaticClassCannotDeclareInstanceMember";
			this.cipStaticClassCannotDeclareInstanceMember.Register = true;
			this.cipStaticClassCannotDeclareInstanceMember.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipStaticClassCannotDeclareInstanceMember_CheckCodeIssues);
			// 
			// cipStaticClassMemberCannotBeProtected
			// 
			this.cipStaticClassMemberCannotBeProtected.Description = "This class is static and cannot also contain protected or protected internal memb" +
    "ers.";
			this.cipStaticClassMemberCannotBeProtected.ProviderName = "StaticClassMemberCannotBeProtected";
			this.cipStaticClassMemberCannotBeProtected.Register = true;
			this.cipStaticClassMemberCannotBeProtected.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipStaticClassMemberCannotBeProtected_CheckCodeIssues);
			// 
			// cipSealedMemberInSealedClass
			// 
			this.cipSealedMemberInSealedClass.Description = "The member resides inside a sealed class, and the redundant sealed modifier can b" +
    "e removed, which may improve readability.";
			this.cipSealedMemberInSealedClass.ProviderName = "SealedMemberInSealedClass";
			this.cipSealedMemberInSealedClass.Register = true;
			this.cipSealedMemberInSealedClass.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipSealedMemberInSealedClass_CheckCodeIssues);
			// 
			// cipMemberCannotBeSealedNonOverride
			// 
			this.cipMemberCannotBeSealedNonOverride.Description = "The \"sealed\" keyword is only permitted on overridden members.";
			this.cipMemberCannotBeSealedNonOverride.ProviderName = "MemberCannotBeSealedNonOverride";
			this.cipMemberCannotBeSealedNonOverride.Register = true;
			this.cipMemberCannotBeSealedNonOverride.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipMemberCannotBeSealedNonOverride_CheckCodeIssues);
			// 
			// cipSealedClassCannotBeAbstract
			// 
			this.cipSealedClassCannotBeAbstract.Description = "This class is sealed and cannot also be abstract.";
			this.cipSealedClassCannotBeAbstract.ProviderName = "SealedClassCannotBeAbstract";
			this.cipSealedClassCannotBeAbstract.Register = true;
			this.cipSealedClassCannotBeAbstract.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipSealedClassCannotBeAbstract_CheckCodeIssues);
			// 
			// cipStructCannotContainParameterlessConstructor
			// 
			this.cipStructCannotContainParameterlessConstructor.Description = "Constructors inside structs must have at least one parameter.";
			this.cipStructCannotContainParameterlessConstructor.ProviderName = "StructCannotContainParameterlessConstructor";
			this.cipStructCannotContainParameterlessConstructor.Register = true;
			this.cipStructCannotContainParameterlessConstructor.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipStructCannotContainParameterlessConstructor_CheckCodeIssues);
			// 
			// cipCannotCreateInstanceOfAbstractClass
			// 
			this.cipCannotCreateInstanceOfAbstractClass.Description = "Attempting to construct an instance of an abstract class.";
			this.cipCannotCreateInstanceOfAbstractClass.ProviderName = "CannotCreateInstanceOfAbstractClass";
			this.cipCannotCreateInstanceOfAbstractClass.Register = true;
			this.cipCannotCreateInstanceOfAbstractClass.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipCannotCreateInstanceOfAbstractClass_CheckCodeIssues);
			// 
			// cipCannotCreateInstanceOfInterface
			// 
			this.cipCannotCreateInstanceOfInterface.Description = "Interfaces cannot be instantiated.";
			this.cipCannotCreateInstanceOfInterface.ProviderName = "CannotCreateInstanceOfInterface";
			this.cipCannotCreateInstanceOfInterface.Register = true;
			this.cipCannotCreateInstanceOfInterface.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipCannotCreateInstanceOfInterface_CheckCodeIssues);
			// 
			// cipEmptyGeneralCatchStatement
			// 
			this.cipEmptyGeneralCatchStatement.Description = "The catch block is empty and will supress all errors. This may be a sign of incom" +
    "plete code.";
			this.cipEmptyGeneralCatchStatement.ProviderName = "EmptyGeneralCatchStatement";
			this.cipEmptyGeneralCatchStatement.Register = true;
			this.cipEmptyGeneralCatchStatement.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipEmptyGeneralCatchStatement_CheckCodeIssues);
			// 
			// cipTryStatementWithoutCatchOrFinally
			// 
			this.cipTryStatementWithoutCatchOrFinally.Description = "This try block is missing a corresponding catch or finally block.";
			this.cipTryStatementWithoutCatchOrFinally.ProviderName = "TryStatementWithoutCatchOrFinally";
			this.cipTryStatementWithoutCatchOrFinally.Register = true;
			this.cipTryStatementWithoutCatchOrFinally.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipTryStatementWithoutCatchOrFinally_CheckCodeIssues);
			// 
			// cipPartialMethodCannotHaveModifiers
			// 
			this.cipPartialMethodCannotHaveModifiers.Description = "This partial method has an invalid modifier (e.g., virtual, abstract, override, n" +
    "ew, sealed, extern, or an access modifier).";
			this.cipPartialMethodCannotHaveModifiers.ProviderName = "PartialMethodCannotHaveModifiers";
			this.cipPartialMethodCannotHaveModifiers.Register = true;
			this.cipPartialMethodCannotHaveModifiers.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.cipPartialMethodCannotHaveModifiers_LanguageSupported);
			this.cipPartialMethodCannotHaveModifiers.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipPartialMethodCannotHaveModifiers_CheckCodeIssues);
			// 
			// cipPartialMethodHasOnlySinglePart
			// 
			this.cipPartialMethodHasOnlySinglePart.Description = "The partial method has only a single declaration, and does not need to be declare" +
    "d as partial.";
			this.cipPartialMethodHasOnlySinglePart.ProviderName = "PartialMethodHasOnlySinglePart";
			this.cipPartialMethodHasOnlySinglePart.Register = true;
			this.cipPartialMethodHasOnlySinglePart.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipPartialMethodHasOnlySinglePart_CheckCodeIssues);
			// 
			// cipPartialMethodMustBeDeclaratedInPartialType
			// 
			this.cipPartialMethodMustBeDeclaratedInPartialType.Description = "Partial methods can only reside inside a partial class or a partial structure.";
			this.cipPartialMethodMustBeDeclaratedInPartialType.ProviderName = "PartialMethodMustBeDeclaratedInPartialType";
			this.cipPartialMethodMustBeDeclaratedInPartialType.Register = true;
			this.cipPartialMethodMustBeDeclaratedInPartialType.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.cipPartialMethodMustBeDeclaratedInPartialType_LanguageSupported);
			this.cipPartialMethodMustBeDeclaratedInPartialType.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipPartialMethodMustBeDeclaratedInPartialType_CheckCodeIssues);
			// 
			// cipExtensionMethodCannotHaveParameterArray
			// 
			this.cipExtensionMethodCannotHaveParameterArray.Description = "The first parameter to an extension method cannot be a parameter array.";
			this.cipExtensionMethodCannotHaveParameterArray.ProviderName = "ExtensionMethodCannotHaveParameterArray";
			this.cipExtensionMethodCannotHaveParameterArray.Register = true;
			this.cipExtensionMethodCannotHaveParameterArray.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipExtensionMethodCannotHaveParameterArray_CheckCodeIssues);
			// 
			// cipExtensionMethodCannotHavePointerParameter
			// 
			this.cipExtensionMethodCannotHavePointerParameter.Description = "The first parameter to an extension method must not be of pointer type.";
			this.cipExtensionMethodCannotHavePointerParameter.ProviderName = "ExtensionMethodCannotHavePointerParameter";
			this.cipExtensionMethodCannotHavePointerParameter.Register = true;
			this.cipExtensionMethodCannotHavePointerParameter.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipExtensionMethodCannotHavePointerParameter_CheckCodeIssues);
			// 
			// cipExtensionMethodMustBeDefinedInANonGenericStaticClass
			// 
			this.cipExtensionMethodMustBeDefinedInANonGenericStaticClass.Description = "The class holding extension methods must be static and must not be generic.";
			this.cipExtensionMethodMustBeDefinedInANonGenericStaticClass.ProviderName = "ExtensionMethodMustBeDefinedInANonGenericStaticClass";
			this.cipExtensionMethodMustBeDefinedInANonGenericStaticClass.Register = true;
			this.cipExtensionMethodMustBeDefinedInANonGenericStaticClass.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipExtensionMethodMustBeDefinedInANonGenericStaticClass_CheckCodeIssues);
			// 
			// cipExtensionMethodMustBeDefinedInATopLevelStaticClass
			// 
			this.cipExtensionMethodMustBeDefinedInATopLevelStaticClass.Description = "The class holding extension methods must be top level, and may not be nested.";
			this.cipExtensionMethodMustBeDefinedInATopLevelStaticClass.ProviderName = "ExtensionMethodMustBeDefinedInATopLevelStaticClass";
			this.cipExtensionMethodMustBeDefinedInATopLevelStaticClass.Register = true;
			this.cipExtensionMethodMustBeDefinedInATopLevelStaticClass.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipExtensionMethodMustBeDefinedInATopLevelStaticClass_CheckCodeIssues);
			// 
			// cipExtensionMethodThisParameterShouldBeFirst
			// 
			this.cipExtensionMethodThisParameterShouldBeFirst.Description = "An extension method\'s first parameter must include the \"this\" modifier.";
			this.cipExtensionMethodThisParameterShouldBeFirst.ProviderName = "ExtensionMethodThisParameterShouldBeFirst";
			this.cipExtensionMethodThisParameterShouldBeFirst.Register = true;
			this.cipExtensionMethodThisParameterShouldBeFirst.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipExtensionMethodThisParameterShouldBeFirst_CheckCodeIssues);
			// 
			// cipCannotInheritFromSealedType
			// 
			this.cipCannotInheritFromSealedType.Description = "The class inherits from a sealed type.";
			this.cipCannotInheritFromSealedType.ProviderName = "CannotInheritFromSealedType";
			this.cipCannotInheritFromSealedType.Register = true;
			this.cipCannotInheritFromSealedType.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipCannotInheritFromSealedType_CheckCodeIssues);
			// 
			// cipCannotInheritFromSpecialValueTypeClass
			// 
			this.cipCannotInheritFromSpecialValueTypeClass.Description = "Inheriting from a value type is not permitted.";
			this.cipCannotInheritFromSpecialValueTypeClass.ProviderName = "CannotInheritFromSpecialValueTypeClass";
			this.cipCannotInheritFromSpecialValueTypeClass.Register = true;
			this.cipCannotInheritFromSpecialValueTypeClass.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipCannotInheritFromSpecialValueTypeClass_CheckCodeIssues);
			// 
			// cipInterfaceNameExpected
			// 
			this.cipInterfaceNameExpected.Description = "Interfaces may only descend from interfaces.";
			this.cipInterfaceNameExpected.ProviderName = "InterfaceNameExpected";
			this.cipInterfaceNameExpected.Register = true;
			this.cipInterfaceNameExpected.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipInterfaceNameExpected_CheckCodeIssues);
			// 
			// cipOnlyClassTypesCanContainDestructors
			// 
			this.cipOnlyClassTypesCanContainDestructors.Description = "Destructors are only permitted inside class types.";
			this.cipOnlyClassTypesCanContainDestructors.ProviderName = "OnlyClassTypesCanContainDestructors";
			this.cipOnlyClassTypesCanContainDestructors.Register = true;
			this.cipOnlyClassTypesCanContainDestructors.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipOnlyClassTypesCanContainDestructors_CheckCodeIssues);
			// 
			// cipOperatorMustBeDeclaredStaticAndPublic
			// 
			this.cipOperatorMustBeDeclaredStaticAndPublic.Description = "Operators must be static and have a public visibility.";
			this.cipOperatorMustBeDeclaredStaticAndPublic.ProviderName = "OperatorMustBeDeclaredStaticAndPublic";
			this.cipOperatorMustBeDeclaredStaticAndPublic.Register = true;
			this.cipOperatorMustBeDeclaredStaticAndPublic.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipOperatorMustBeDeclaredStaticAndPublic_CheckCodeIssues);
			// 
			// cipProtectedMemberDeclaredInSealedClass
			// 
			this.cipProtectedMemberDeclaredInSealedClass.Description = "Members in sealed types cannot have a protected visibility.";
			this.cipProtectedMemberDeclaredInSealedClass.ProviderName = "ProtectedMemberDeclaredInSealedClass";
			this.cipProtectedMemberDeclaredInSealedClass.Register = true;
			this.cipProtectedMemberDeclaredInSealedClass.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipProtectedMemberDeclaredInSealedClass_CheckCodeIssues);
			// 
			// cipProtectedMemberDeclaredInStruct
			// 
			this.cipProtectedMemberDeclaredInStruct.Description = "Protected members are not allowed inside structs.";
			this.cipProtectedMemberDeclaredInStruct.ProviderName = "ProtectedMemberDeclaredInStruct";
			this.cipProtectedMemberDeclaredInStruct.Register = true;
			this.cipProtectedMemberDeclaredInStruct.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipProtectedMemberDeclaredInStruct_CheckCodeIssues);
			// 
			// cipThisKeywordIsNotValidInAStaticMember
			// 
			this.cipThisKeywordIsNotValidInAStaticMember.Description = "Self-referencing from static members is not possible.";
			this.cipThisKeywordIsNotValidInAStaticMember.ProviderName = "ThisKeywordIsNotValidInAStaticMember";
			this.cipThisKeywordIsNotValidInAStaticMember.Register = true;
			this.cipThisKeywordIsNotValidInAStaticMember.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipThisKeywordIsNotValidInAStaticMember_CheckCodeIssues);
			// 
			// cipStaticConstructorsCannotHaveAccessModifiers
			// 
			this.cipStaticConstructorsCannotHaveAccessModifiers.Description = "Access modifiers are not allowed on static constructors.";
			this.cipStaticConstructorsCannotHaveAccessModifiers.ProviderName = "StaticConstructorsCannotHaveAccessModifiers";
			this.cipStaticConstructorsCannotHaveAccessModifiers.Register = true;
			this.cipStaticConstructorsCannotHaveAccessModifiers.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipStaticConstructorsCannotHaveAccessModifiers_CheckCodeIssues);
			// 
			// cipBaseKeywordIsNotValidInAStaticMember
			// 
			this.cipBaseKeywordIsNotValidInAStaticMember.Description = "Static members may not reference base members.";
			this.cipBaseKeywordIsNotValidInAStaticMember.ProviderName = "BaseKeywordIsNotValidInAStaticMember";
			this.cipBaseKeywordIsNotValidInAStaticMember.Register = true;
			this.cipBaseKeywordIsNotValidInAStaticMember.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipBaseKeywordIsNotValidInAStaticMember_CheckCodeIssues);
			// 
			// cipAccessorInAnInterfaceCannotHaveModifiers
			// 
			this.cipAccessorInAnInterfaceCannotHaveModifiers.Description = "Accessors of an interface's properties may not have access modifiers.";
			this.cipAccessorInAnInterfaceCannotHaveModifiers.ProviderName = "AccessorInAnInterfaceCannotHaveModifiers";
			this.cipAccessorInAnInterfaceCannotHaveModifiers.Register = true;
			this.cipAccessorInAnInterfaceCannotHaveModifiers.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipAccessorInAnInterfaceCannotHaveModifiers_CheckCodeIssues);
			// 
			// cipEnumerationCannotDeriveFromThisType
			// 
			this.cipEnumerationCannotDeriveFromThisType.Description = "An enumeration's underlying type must be byte, sbyte, short, ushort, int, uint, long or ulong.";
			this.cipEnumerationCannotDeriveFromThisType.ProviderName = "EnumerationCannotDeriveFromThisType";
			this.cipEnumerationCannotDeriveFromThisType.Register = true;
			this.cipEnumerationCannotDeriveFromThisType.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipEnumerationCannotDeriveFromThisType_CheckCodeIssues);
			// 
			// cipEventAccessorsCannotHaveModifiers
			// 
			this.cipEventAccessorsCannotHaveModifiers.Description = "The add and remove accessors of an event may not have access modifiers.";
			this.cipEventAccessorsCannotHaveModifiers.ProviderName = "EventAccessorsCannotHaveModifiers";
			this.cipEventAccessorsCannotHaveModifiers.Register = true;
			this.cipEventAccessorsCannotHaveModifiers.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipEventAccessorsCannotHaveModifiers_CheckCodeIssues);
			// 
			// cipIndexerMustHaveAtLeastOneParameter
			// 
			this.cipIndexerMustHaveAtLeastOneParameter.Description = "An indexer must declare at least one parameter.";
			this.cipIndexerMustHaveAtLeastOneParameter.ProviderName = "IndexerMustHaveAtLeastOneParameter";
			this.cipIndexerMustHaveAtLeastOneParameter.Register = true;
			this.cipIndexerMustHaveAtLeastOneParameter.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipIndexerMustHaveAtLeastOneParameter_CheckCodeIssues);
			// 
			// cipEventInInterfaceCannotHaveAddOrRemoveAccessors
			// 
			this.cipEventInInterfaceCannotHaveAddOrRemoveAccessors.Description = "Interface events must be declared without add or remove accessors.";
			this.cipEventInInterfaceCannotHaveAddOrRemoveAccessors.ProviderName = "EventInInterfaceCannotHaveAddOrRemoveAccessors";
			this.cipEventInInterfaceCannotHaveAddOrRemoveAccessors.Register = true;
			this.cipEventInInterfaceCannotHaveAddOrRemoveAccessors.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipEventInInterfaceCannotHaveAddOrRemoveAccessors_CheckCodeIssues);
			// 
			// cipCannotCreateInstanceOfStaticClass
			// 
			this.cipCannotCreateInstanceOfStaticClass.Description = "Attempting to construct an instance of a static class.";
			this.cipCannotCreateInstanceOfStaticClass.ProviderName = "CannotCreateInstanceOfStaticClass";
			this.cipCannotCreateInstanceOfStaticClass.Register = true;
			this.cipCannotCreateInstanceOfStaticClass.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipCannotCreateInstanceOfStaticClass_CheckCodeIssues);
			// 
			// cipGenericTypeCannotDeriveFromAttribute
			// 
			this.cipGenericTypeCannotDeriveFromAttribute.Description = "The generic class may not derive from an attribute class.";
			this.cipGenericTypeCannotDeriveFromAttribute.ProviderName = "GenericTypeCannotDeriveFromAttribute";
			this.cipGenericTypeCannotDeriveFromAttribute.Register = true;
			this.cipGenericTypeCannotDeriveFromAttribute.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipGenericTypeCannotDeriveFromAttribute_CheckCodeIssues);
			// 
			// cipInterfaceCannotContainConstructors
			// 
			this.cipInterfaceCannotContainConstructors.Description = "Constructors are not permitted inside interfaces.";
			this.cipInterfaceCannotContainConstructors.ProviderName = "InterfaceCannotContainConstructors";
			this.cipInterfaceCannotContainConstructors.Register = true;
			this.cipInterfaceCannotContainConstructors.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipInterfaceCannotContainConstructors_CheckCodeIssues);
			// 
			// cipMethodMustHaveAReturnType
			// 
			this.cipMethodMustHaveAReturnType.Description = "Functions must have a return type.";
			this.cipMethodMustHaveAReturnType.ProviderName = "MethodMustHaveAReturnType";
			this.cipMethodMustHaveAReturnType.Register = true;
			this.cipMethodMustHaveAReturnType.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipMethodMustHaveAReturnType_CheckCodeIssues);
			// 
			// cipStaticConstructorsMustBeParameterless
			// 
			this.cipStaticConstructorsMustBeParameterless.Description = "Parameters are not allowed on static constructors.";
			this.cipStaticConstructorsMustBeParameterless.ProviderName = "StaticConstructorsMustBeParameterless";
			this.cipStaticConstructorsMustBeParameterless.Register = true;
			this.cipStaticConstructorsMustBeParameterless.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipStaticConstructorsMustBeParameterless_CheckCodeIssues);
			// 
			// cipPartialMethodCannotHaveOutParameters
			// 
			this.cipPartialMethodCannotHaveOutParameters.Description = "Out parameters are not allowed inside partial methods.";
			this.cipPartialMethodCannotHaveOutParameters.ProviderName = "PartialMethodCannotHaveOutParameters";
			this.cipPartialMethodCannotHaveOutParameters.Register = true;
			this.cipPartialMethodCannotHaveOutParameters.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipPartialMethodCannotHaveOutParameters_CheckCodeIssues);
			// 
			// cipControlCannotLeaveTheBodyOfAFinallyClause
			// 
			this.cipControlCannotLeaveTheBodyOfAFinallyClause.Description = "Flow redirection (e.g., through \"return\" or \"goto\" statements) are not permitte" +
    "d inside finally blocks.";
			this.cipControlCannotLeaveTheBodyOfAFinallyClause.ProviderName = "ControlCannotLeaveTheBodyOfAFinallyClause";
			this.cipControlCannotLeaveTheBodyOfAFinallyClause.Register = true;
			this.cipControlCannotLeaveTheBodyOfAFinallyClause.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipControlCannotLeaveTheBodyOfAFinallyClause_CheckCodeIssues);
			// 
			// cipIndexerCannotBeStatic
			// 
			this.cipIndexerCannotBeStatic.Description = "Indexer properties must not be static.";
			this.cipIndexerCannotBeStatic.ProviderName = "IndexerCannotBeStatic";
			this.cipIndexerCannotBeStatic.Register = true;
			this.cipIndexerCannotBeStatic.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.cipIndexerCannotBeStatic_LanguageSupported);
			this.cipIndexerCannotBeStatic.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipIndexerCannotBeStatic_CheckCodeIssues);
			// 
			// cipAnonymousMethodCannotHaveParamsParameter
			// 
			this.cipAnonymousMethodCannotHaveParamsParameter.Description = "The anonymous method contains a \'params\' parameter.";
			this.cipAnonymousMethodCannotHaveParamsParameter.ProviderName = "AnonymousMethodCannotHaveParamsParameter";
			this.cipAnonymousMethodCannotHaveParamsParameter.Register = true;
			this.cipAnonymousMethodCannotHaveParamsParameter.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipAnonymousMethodCannotHaveParamsParameter_CheckCodeIssues);
			// 
			// cipLambdaExpressionCannotHaveParamsParameter
			// 
			this.cipLambdaExpressionCannotHaveParamsParameter.Description = "Lambda expressions must have an unchanging number of parameters.";
			this.cipLambdaExpressionCannotHaveParamsParameter.ProviderName = "LambdaExpressionCannotHaveParamsParameter";
			this.cipLambdaExpressionCannotHaveParamsParameter.Register = true;
			this.cipLambdaExpressionCannotHaveParamsParameter.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipLambdaExpressionCannotHaveParamsParameter_CheckCodeIssues);
			// 
			// cipOperatorCannotHaveParamsParameter
			// 
			this.cipOperatorCannotHaveParamsParameter.Description = "Operators must have an unchanging number of parameters.";
			this.cipOperatorCannotHaveParamsParameter.ProviderName = "OperatorCannotHaveParamsParameter";
			this.cipOperatorCannotHaveParamsParameter.Register = true;
			this.cipOperatorCannotHaveParamsParameter.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipOperatorCannotHaveParamsParameter_CheckCodeIssues);
			// 
			// cipParamsParameterMustBeASingleDimensionalArray
			// 
			this.cipParamsParameterMustBeASingleDimensionalArray.Description = "The params parameter is invalid.";
			this.cipParamsParameterMustBeASingleDimensionalArray.ProviderName = "ParamsParameterMustBeASingleDimensionalArray";
			this.cipParamsParameterMustBeASingleDimensionalArray.Register = true;
			this.cipParamsParameterMustBeASingleDimensionalArray.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipParamsParameterMustBeASingleDimensionalArray_CheckCodeIssues);
			// 
			// cipParamsParameterMustBeTheLastParameterInAFormalParameterList
			// 
			this.cipParamsParameterMustBeTheLastParameterInAFormalParameterList.Description = "The params parameter must be the last parameter declared.";
			this.cipParamsParameterMustBeTheLastParameterInAFormalParameterList.ProviderName = "ParamsParameterMustBeTheLastParameterInAFormalParameterList";
			this.cipParamsParameterMustBeTheLastParameterInAFormalParameterList.Register = true;
			this.cipParamsParameterMustBeTheLastParameterInAFormalParameterList.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipParamsParameterMustBeTheLastParameterInAFormalParameterList_CheckCodeIssues);
			// 
			// cipAbstractMemberCannotDeclareABody
			// 
			this.cipAbstractMemberCannotDeclareABody.Description = "The abstract member declares a member body.";
			this.cipAbstractMemberCannotDeclareABody.ProviderName = "AbstractMemberCannotDeclareABody";
			this.cipAbstractMemberCannotDeclareABody.Register = true;
			this.cipAbstractMemberCannotDeclareABody.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipAbstractMemberCannotDeclareABody_CheckCodeIssues);
			// 
			// cipExternMemberCannotDeclareABody
			// 
			this.cipExternMemberCannotDeclareABody.Description = "Extern members must be declared without a member body.";
			this.cipExternMemberCannotDeclareABody.ProviderName = "ExternMemberCannotDeclareABody";
			this.cipExternMemberCannotDeclareABody.Register = true;
			this.cipExternMemberCannotDeclareABody.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipExternMemberCannotDeclareABody_CheckCodeIssues);
			// 
			// cipInterfaceMemberCannotHaveADefinition
			// 
			this.cipInterfaceMemberCannotHaveADefinition.Description = "Interface members may not declare a body.";
			this.cipInterfaceMemberCannotHaveADefinition.ProviderName = "InterfaceMemberCannotHaveADefinition";
			this.cipInterfaceMemberCannotHaveADefinition.Register = true;
			this.cipInterfaceMemberCannotHaveADefinition.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipInterfaceMemberCannotHaveADefinition_CheckCodeIssues);
			// 
			// cipMemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExtern
			// 
			this.cipMemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExtern.Description = "Members which are not abstract and not externally implemented must declare a mem" +
    "ber body.";
			this.cipMemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExtern.ProviderName = "MemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExtern";
			this.cipMemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExtern.Register = true;
			this.cipMemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExtern.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipMemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExtern_CheckCodeIssues);
			// 
			// cipOperatorCannotBeAbstract
			// 
			this.cipOperatorCannotBeAbstract.Description = "Operators must be implemented.";
			this.cipOperatorCannotBeAbstract.ProviderName = "OperatorCannotBeAbstract";
			this.cipOperatorCannotBeAbstract.Register = true;
			this.cipOperatorCannotBeAbstract.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipOperatorCannotBeAbstract_CheckCodeIssues);
			// 
			// cipConstructorMustDeclareABody
			// 
			this.cipConstructorMustDeclareABody.Description = "Constructors must declare a constructor body.";
			this.cipConstructorMustDeclareABody.ProviderName = "ConstructorMustDeclareABody";
			this.cipConstructorMustDeclareABody.Register = true;
			this.cipConstructorMustDeclareABody.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipConstructorMustDeclareABody_CheckCodeIssues);
			// 
			// cipDestructorMustDeclareABody
			// 
			this.cipDestructorMustDeclareABody.Description = "Destructors must declare a destructor body.";
			this.cipDestructorMustDeclareABody.ProviderName = "DestructorMustDeclareABody";
			this.cipDestructorMustDeclareABody.Register = true;
			this.cipDestructorMustDeclareABody.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipDestructorMustDeclareABody_CheckCodeIssues);
			// 
			// cipOperatorMustDeclareABody
			// 
			this.cipOperatorMustDeclareABody.Description = "Operators not marked with the extern modifier must declare a member body.";
			this.cipOperatorMustDeclareABody.ProviderName = "OperatorMustDeclareABody";
			this.cipOperatorMustDeclareABody.Register = true;
			this.cipOperatorMustDeclareABody.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipOperatorMustDeclareABody_CheckCodeIssues);
			// 
			// cipArrayElementsCannotBeOfStaticType
			// 
			this.cipArrayElementsCannotBeOfStaticType.Description = "Elements of an array may not be of a static type.";
			this.cipArrayElementsCannotBeOfStaticType.ProviderName = "ArrayElementsCannotBeOfStaticType";
			this.cipArrayElementsCannotBeOfStaticType.Register = true;
			this.cipArrayElementsCannotBeOfStaticType.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipArrayElementsCannotBeOfStaticType_CheckCodeIssues);
			// 
			// cipConstantCannotBeMarkedStatic
			// 
			this.cipConstantCannotBeMarkedStatic.Description = "Constant may not be marked as static.";
			this.cipConstantCannotBeMarkedStatic.ProviderName = "ConstantCannotBeMarkedStatic";
			this.cipConstantCannotBeMarkedStatic.Register = true;
			this.cipConstantCannotBeMarkedStatic.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipConstantCannotBeMarkedStatic_CheckCodeIssues);
			// 
			// cipCannotDeclareVariableOfStaticType
			// 
			this.cipCannotDeclareVariableOfStaticType.Description = "The variable is of a static type.";
			this.cipCannotDeclareVariableOfStaticType.ProviderName = "CannotDeclareVariableOfStaticType";
			this.cipCannotDeclareVariableOfStaticType.Register = true;
			this.cipCannotDeclareVariableOfStaticType.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipCannotDeclareVariableOfStaticType_CheckCodeIssues);
			// 
			// cipOverloadedUnaryOperatorTakesOneParameter
			// 
			this.cipOverloadedUnaryOperatorTakesOneParameter.Description = "Implicit and explicit unary operators must accept a single parameter.";
			this.cipOverloadedUnaryOperatorTakesOneParameter.ProviderName = "OverloadedUnaryOperatorTakesOneParameter";
			this.cipOverloadedUnaryOperatorTakesOneParameter.Register = true;
			this.cipOverloadedUnaryOperatorTakesOneParameter.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipOverloadedUnaryOperatorTakesOneParameter_CheckCodeIssues);
			// 
			// cipPropertyCannotHaveVoidType
			// 
			this.cipPropertyCannotHaveVoidType.Description = "Properties must return a type that is not void.";
			this.cipPropertyCannotHaveVoidType.ProviderName = "PropertyCannotHaveVoidType";
			this.cipPropertyCannotHaveVoidType.Register = true;
			this.cipPropertyCannotHaveVoidType.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipPropertyCannotHaveVoidType_CheckCodeIssues);
			// 
			// cipCaseStatementCanBeUsed
			// 
			this.cipCaseStatementCanBeUsed.Description = "Checks if possible to convert a nested if-else conditionals into a switch (C#) or" +
    " Select (VB) statement.";
			this.cipCaseStatementCanBeUsed.ProviderName = "Case statement can be used";
			this.cipCaseStatementCanBeUsed.Register = false;
			this.cipCaseStatementCanBeUsed.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipCaseStatementCanBeUsed_CheckCodeIssues);
			// 
			// cipRedundantEmptyEventHandler
			// 
			this.cipRedundantEmptyEventHandler.Description = "The event handler is empty and can be removed, which may improve readability and " +
    "may improve performance by a small (probably unperceivable) amount.";
			this.cipRedundantEmptyEventHandler.ProviderName = "RedundantEmptyEventHandler";
			this.cipRedundantEmptyEventHandler.Register = true;
			this.cipRedundantEmptyEventHandler.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipRedundantEmptyEventHandler_CheckCodeIssues);
			// 
			// cipCanCombineInitializationAndDeclaration
			// 
			this.cipCanCombineInitializationAndDeclaration.Description = "The expression assigned to the temporary variable that is used only once can be " +
    "inlined, which may improve readability.";
			this.cipCanCombineInitializationAndDeclaration.ProviderName = "CanCombineInitializationAndDeclaration";
			this.cipCanCombineInitializationAndDeclaration.Register = true;
			this.cipCanCombineInitializationAndDeclaration.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipCanCombineInitializationAndDeclaration_CheckCodeIssues);
			// 
			// cipCannotYieldInTheBodyOfACatchClause
			// 
			this.cipCannotYieldInTheBodyOfACatchClause.Description = "Yield statements are not permitted inside a catch clause body.";
			this.cipCannotYieldInTheBodyOfACatchClause.ProviderName = "CannotYieldInTheBodyOfACatchClause";
			this.cipCannotYieldInTheBodyOfACatchClause.Register = true;
			this.cipCannotYieldInTheBodyOfACatchClause.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipCannotYieldInTheBodyOfACatchClause_CheckCodeIssues);
			// 
			// cipCannotYieldInTheBodyOfAFinallyClause
			// 
			this.cipCannotYieldInTheBodyOfAFinallyClause.Description = "Yield statements are not permitted inside a finally clause body.";
			this.cipCannotYieldInTheBodyOfAFinallyClause.ProviderName = "CannotYieldInTheBodyOfAFinallyClause";
			this.cipCannotYieldInTheBodyOfAFinallyClause.Register = true;
			this.cipCannotYieldInTheBodyOfAFinallyClause.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipCannotYieldInTheBodyOfAFinallyClause_CheckCodeIssues);
			// 
			// cipCannotYieldInTheBodyOfATryBlockWithACatchClause
			// 
			this.cipCannotYieldInTheBodyOfATryBlockWithACatchClause.Description = "Yield statements are not permitted inside a try block with a catch clause.";
			this.cipCannotYieldInTheBodyOfATryBlockWithACatchClause.ProviderName = "CannotYieldInTheBodyOfATryBlockWithACatchClause";
			this.cipCannotYieldInTheBodyOfATryBlockWithACatchClause.Register = true;
			this.cipCannotYieldInTheBodyOfATryBlockWithACatchClause.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipCannotYieldInTheBodyOfATryBlockWithACatchClause_CheckCodeIssues);
			// 
			// cipDelegateCannotBeStatic
			// 
			this.cipDelegateCannotBeStatic.Description = "Delegates may not be marked as static.";
			this.cipDelegateCannotBeStatic.ProviderName = "DelegateCannotBeStatic";
			this.cipDelegateCannotBeStatic.Register = true;
			this.cipDelegateCannotBeStatic.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipDelegateCannotBeStatic_CheckCodeIssues);
			// 
			// cipRedundantEmptySwitchStatement
			// 
			this.cipRedundantEmptySwitchStatement.Description = "The case statement is empty and can be removed.";
			this.cipRedundantEmptySwitchStatement.ProviderName = "RedundantEmptySwitchStatement";
			this.cipRedundantEmptySwitchStatement.Register = true;
			this.cipRedundantEmptySwitchStatement.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipRedundantEmptySwitchStatement_CheckCodeIssues);
			// 
			// cipRedundantEmptyNamespaceDeclaration
			// 
			this.cipRedundantEmptyNamespaceDeclaration.Description = "The namespace is empty and can be removed.";
			this.cipRedundantEmptyNamespaceDeclaration.ProviderName = "RedundantEmptyNamespaceDeclaration";
			this.cipRedundantEmptyNamespaceDeclaration.Register = true;
			this.cipRedundantEmptyNamespaceDeclaration.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipRedundantEmptyNamespaceDeclaration_CheckCodeIssues);
			// 
			// cipCaseStatementHasIncorrectIntegerRangeExpression
			// 
			this.cipCaseStatementHasIncorrectIntegerRangeExpression.Description = "This case statement\'s range expression may be invalid (e.g., \"Case 10-20\" rather " +
    "than \"Case 10 to 20\").";
			this.cipCaseStatementHasIncorrectIntegerRangeExpression.ProviderName = "CaseStatementHasIncorrectIntegerRangeExpression";
			this.cipCaseStatementHasIncorrectIntegerRangeExpression.Register = true;
			this.cipCaseStatementHasIncorrectIntegerRangeExpression.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.cipCaseStatementHasIncorrectIntegerRangeExpression_LanguageSupported);
			this.cipCaseStatementHasIncorrectIntegerRangeExpression.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipCaseStatementHasIncorrectIntegerRangeExpression_CheckCodeIssues);
			// 
			// cipCanBeInitializedConditionally
			// 
			this.cipCanBeInitializedConditionally.Description = "The initialization can be moved to an else block of the following conditional sta" +
    "tement, and may result in more efficient code.";
			this.cipCanBeInitializedConditionally.ProviderName = "CanBeInitializedConditionally";
			this.cipCanBeInitializedConditionally.Register = true;
			this.cipCanBeInitializedConditionally.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipCanBeInitializedConditionally_CheckCodeIssues);
			// 
			// cipCannotInheritFromStaticClass
			// 
			this.cipCannotInheritFromStaticClass.Description = "Inheriting from a static class is not permitted.";
			this.cipCannotInheritFromStaticClass.ProviderName = "CannotInheritFromStaticClass";
			this.cipCannotInheritFromStaticClass.Register = true;
			this.cipCannotInheritFromStaticClass.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipCannotInheritFromStaticClass_CheckCodeIssues);
			// 
			// cipRedundantTypeQualifier
			// 
			this.cipRedundantTypeQualifier.Description = "The type qualifier is redundant and can be removed, which may improve readability." +
    "";
			this.cipRedundantTypeQualifier.ProviderName = "RedundantTypeQualifier";
			this.cipRedundantTypeQualifier.Register = true;
			this.cipRedundantTypeQualifier.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipRedundantTypeQualifier_CheckCodeIssues);
			// 
			// cipCanRemoveTypeQualifier
			// 
			this.cipCanRemoveTypeQualifier.Description = "The type qualifier is redundant and can be removed, which may improve readability." +
    "";
			this.cipCanRemoveTypeQualifier.ProviderName = "CanRemoveTypeQualifier";
			this.cipCanRemoveTypeQualifier.Register = true;
			this.cipCanRemoveTypeQualifier.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipCanRemoveTypeQualifier_CheckCodeIssues);
			// 
			// cipNestedCodeCanBeFlattened
			// 
			this.cipNestedCodeCanBeFlattened.Description = "The conditional expression can be converted into a guard clause, allowing the nest" +
    "ed code to be unindented, which may improve readability.";
			this.cipNestedCodeCanBeFlattened.ProviderName = "NestedCodeCanBeFlattened";
			this.cipNestedCodeCanBeFlattened.Register = true;
			this.cipNestedCodeCanBeFlattened.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipNestedCodeCanBeFlattened_CheckCodeIssues);
			((System.ComponentModel.ISupportInitialize)(this.cipUnusedLocals)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipUnusedMethod)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipUndeclaredElement)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipComplexMethod)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipUnImplementedMember)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantExplicitDelegateCreation)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantConstructor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantDestructor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipMemberCanBeStatic)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipPropertyCanBeAutoImplemented)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipInitializerCanBeUsed)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipDelegateCanBeReplacedWithLambda)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipTypeCanBeMovedToSeparateFile)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipMemberNamesCannotBeTheSameAsEnclosingType)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipAbstractMemberCannotBeInNonabstractClass)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantLambdaParameterExplicitTypeSpecification)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantStringFormatCall)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantFieldInitialization)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantBaseConstructorCall)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipForEachActionCanBeCalled)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantElseStatement)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipNullCoalescingOperationCanBeUsed)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipTernaryExpressionCanBeUsed)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipLocalIsNotDisposed)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipStringCompareCanBeUsed)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipStringFormatCanBeUsed)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipEnvironmentNewLineCanBeUSed)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantFinallyBlock)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipUnusedTypeParameter)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipSwitchMissesEnumElementCase)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipSwitchMissesDefaultCase)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipConstructorCannotCallItself)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipTypeNameDoesNotCorrespondToFileName)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantPrivateSetter)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipUnusedSetter)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantPartialModifier)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipVirtualMemberCannotBePrivate)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCanInlineTemporaryVariable)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantBaseQualifier)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantThisQualifier)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipVirtualMemberCannotBeDeclaredInSealedClass)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipVirtualMemberCannotBeDeclaredInStructures)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipAbstractMemberCannotBePrivate)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipAbstractMemberCannotBeSealed)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipAbstractMemberCannotBeVirtual)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipOverrideMemberCannotBeVirtual)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipOverrideMemberCannotBeNew)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipOverrideMemberCannotChangeAccessRights)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipOverrideMemberCannotInheritSealedMember)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipStaticClassCannotBeAbstract)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipStaticClassCannotBeSealed)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipStaticClassCannotDeclareInstanceMember)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipStaticClassMemberCannotBeProtected)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipSealedMemberInSealedClass)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipMemberCannotBeSealedNonOverride)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipSealedClassCannotBeAbstract)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipStructCannotContainParameterlessConstructor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCannotCreateInstanceOfAbstractClass)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCannotCreateInstanceOfInterface)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipEmptyGeneralCatchStatement)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipTryStatementWithoutCatchOrFinally)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipPartialMethodCannotHaveModifiers)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipPartialMethodHasOnlySinglePart)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipPartialMethodMustBeDeclaratedInPartialType)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipExtensionMethodCannotHaveParameterArray)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipExtensionMethodCannotHavePointerParameter)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipExtensionMethodMustBeDefinedInANonGenericStaticClass)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipExtensionMethodMustBeDefinedInATopLevelStaticClass)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipExtensionMethodThisParameterShouldBeFirst)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCannotInheritFromSealedType)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCannotInheritFromSpecialValueTypeClass)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipInterfaceNameExpected)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipOnlyClassTypesCanContainDestructors)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipOperatorMustBeDeclaredStaticAndPublic)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipProtectedMemberDeclaredInSealedClass)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipProtectedMemberDeclaredInStruct)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipThisKeywordIsNotValidInAStaticMember)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipStaticConstructorsCannotHaveAccessModifiers)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipBaseKeywordIsNotValidInAStaticMember)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipAccessorInAnInterfaceCannotHaveModifiers)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipEnumerationCannotDeriveFromThisType)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipEventAccessorsCannotHaveModifiers)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipIndexerMustHaveAtLeastOneParameter)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipEventInInterfaceCannotHaveAddOrRemoveAccessors)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCannotCreateInstanceOfStaticClass)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipGenericTypeCannotDeriveFromAttribute)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipInterfaceCannotContainConstructors)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipMethodMustHaveAReturnType)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipStaticConstructorsMustBeParameterless)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipPartialMethodCannotHaveOutParameters)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipControlCannotLeaveTheBodyOfAFinallyClause)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipIndexerCannotBeStatic)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipAnonymousMethodCannotHaveParamsParameter)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipLambdaExpressionCannotHaveParamsParameter)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipOperatorCannotHaveParamsParameter)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipParamsParameterMustBeASingleDimensionalArray)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipParamsParameterMustBeTheLastParameterInAFormalParameterList)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipAbstractMemberCannotDeclareABody)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipExternMemberCannotDeclareABody)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipInterfaceMemberCannotHaveADefinition)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipMemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExtern)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipOperatorCannotBeAbstract)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipConstructorMustDeclareABody)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipDestructorMustDeclareABody)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipOperatorMustDeclareABody)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipArrayElementsCannotBeOfStaticType)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipConstantCannotBeMarkedStatic)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCannotDeclareVariableOfStaticType)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipOverloadedUnaryOperatorTakesOneParameter)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipPropertyCannotHaveVoidType)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCaseStatementCanBeUsed)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantEmptyEventHandler)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCanCombineInitializationAndDeclaration)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCannotYieldInTheBodyOfACatchClause)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCannotYieldInTheBodyOfAFinallyClause)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCannotYieldInTheBodyOfATryBlockWithACatchClause)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipDelegateCannotBeStatic)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantEmptySwitchStatement)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantEmptyNamespaceDeclaration)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCaseStatementHasIncorrectIntegerRangeExpression)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCanBeInitializedConditionally)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCannotInheritFromStaticClass)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipRedundantTypeQualifier)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipCanRemoveTypeQualifier)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cipNestedCodeCanBeFlattened)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
	}
}
