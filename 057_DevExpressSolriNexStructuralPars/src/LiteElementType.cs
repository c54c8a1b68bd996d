/*
 * Numbers every kind of element with one byte, grouped by blank lines: namespace kinds,
 * expressions, statements, type declarations, template and type parameters, several short mixed
 * groups, then members. Every value is written out, so moving a line keeps each member's number,
 * and the values run from 0 to 190 with no gap and no repeat. Several names also appear in
 * LiteMetaDataElementType under other numbers, so casting one enum to the other keeps the number,
 * not the name.
 */
#region #LiteElementType
namespace DevExpress.SolriNex.StructuralParser
{
    /// <summary>
    /// Byte-backed, so there is room for at most 256 values. Values 0 to 190 are taken, leaving 65
    /// before the type would have to widen.
    /// </summary>
    public enum LiteElementType : byte
    {
        /// <summary>
        /// Zero is what an unassigned field of this enum holds, so an element whose kind was never
        /// set reads as None.
        /// </summary>
        None = 0,

        /// <summary>
        /// Namespace-level kinds take 1 to 3; expressions follow from 4.
        /// </summary>
        NamespaceElement = 1,
        NamespaceReference = 2,
        AliasReference = 3,

        /// <summary>
        /// Expression kinds take 4 to 69, but more names ending in Expression sit at 138, 139 and
        /// 140 to 158, so a test against 4 to 69 alone misses them.
        /// </summary>
        AddressOfExpression = 4,
        AggregateMethodCallExpression = 5,
        AggregateElementReferenceExpression = 6,
        AnonymousMethodExpression = 7,
        ArgumentDirectionExpression = 8,
        ArrayCreateExpression = 9,
        ArrayInitializerExpression = 10,
        ArrayTypeReferenceExpression = 11,
        AssignmentExpression = 12,
        AttributeVariableInitializer = 13,
        BaseReferenceExpression = 14,
        BinaryOperatorExpression = 15,
        CastTargetExpression = 16,
        CheckedExpression = 17,
        ComplexExpression = 18,
        ConditionalExpression = 19,
        ConditionalTypeCast = 20,
        CppQualifiedElementReferenceExpression = 21,
        CTypeExpression = 22,
        DefaultValueExpression = 23,
        DeleteExpression = 24,
        DirectCastExpression = 25,
        ElementReferenceExpression = 26,
        FalsePrimitiveExpression = 27,
        FunctionPointerTypeReference = 28,
        GlobalQualifiedAliasExpression = 29,
        GetXmlNamespaceOperator = 30,
        IfOperatorExpression = 31,
        IndexerExpression = 32,
        IsExpression = 33,
        IsNotExpression = 34,
        LogicalInversionExpression = 35,
        LogicalOperationExpression = 36,
        MemberAccessExpression = 37,
        MethodCallExpression = 38,
        MethodReferenceExpression = 39,
        NullCoalescingExpression = 40,
        NullPrimitiveExpression = 41,
        ObjectCreationExpression = 42,
        ParenthesizedExpression = 43,
        PointerElementReference = 44,
        PointerTypeReferenceExpression = 45,
        PrimitiveExpression = 46,
        QualifiedAliasExpression = 47,
        QualifiedElementReferenceExpression = 48,
        QualifiedGenericTypeReferenceExpression = 49,
        QualifiedNestedReference = 50,
        QualifiedTypeReferenceExpression = 51,
        ReDimExpression = 52,
        RelationalOperationExpression = 53,
        ShortInitializeExpression = 54,
        SimpleGenericTypeReferenceExpression = 55,
        SimpleTypeReferenceExpression = 56,
        SizeOfExpression = 57,
        ThisReferenceExpression = 58,
        TruePrimitiveExpression = 59,
        TypeCastExpression = 60,
        TypeCheckExpression = 61,
        TypedElementReferenceExpression = 62,
        TypeOfExpression = 63,
        TypeOfIsExpression = 64,
        TypeReferenceExpressionWrapper = 65,
        UnaryDecrementExpression = 66,
        UnaryIncrementExpression = 67,
        UnaryOperatorExpression = 68,
        UncheckedExpression = 69,

        /// <summary>
        /// Statement kinds take 70 to 107, with UncheckedStatement at 137 and
        /// ImplicitVariableStatement at 160 outside the run. A line inserted here and given a
        /// number already in use becomes an alias of that member, which the compiler accepts
        /// without warning.
        /// </summary>
        AbortStatement = 70,
        AddHandlerStatement = 71,
        AssignmentStatement = 72,
        BreakStatement = 73,
        CaseClausesList = 74,
        CaseClauseStatement = 75,
        CaseStatement = 76,
        CatchStatement = 77,
        ConstDeclarationStatement = 78,
        ContinueStatement = 79,
        DoStatement = 80,
        ElseIfStatement = 81,
        ElseStatement = 82,
        EmptyReturnStatement = 83,
        FinallyStatement = 84,
        FixedStatement = 85,
        ForEachStatement = 86,
        ForStatement = 87,
        IfStatement = 88,
        InitializedVariableStatement = 89,
        InitializedVolatileStatement = 90,
        LockStatement = 91,
        MethodCallStatement = 92,
        OptionStatement = 93,
        RemoveHandlerStatement = 94,
        ReturnStatement = 95,
        FakeStatement = 96,
        SwitchStatement = 97,
        ThrowStatement = 98,
        TryStatement = 99,
        UsingDeclarationStatement = 100,
        UsingStatement = 101,
        VariableDeclarationStatement = 102,
        VolatileStatement = 103,
        WhileStatement = 104,
        WithStatement = 105,
        YieldBreakStatement = 106,
        YieldReturnStatement = 107,

        /// <summary>
        /// Type declaration kinds take 108 to 127.
        /// </summary>
        AnonymousTypeElement = 108,
        ArrayNameModifier = 109,
        ArrayTypeElement = 110,
        AttributeElement = 111,
        AttributeSectionElement = 112,
        ClassElement = 113,
        ExternDeclaration = 114,
        DelegateElement = 115,
        ElaboratedTypeElement = 116,
        EnumerationElement = 117,
        InterfaceClassElement = 118,
        InterfaceElement = 119,
        InterfaceStructElement = 120,
        ModuleElement = 121,
        RefClassElement = 122,
        RefStructElement = 123,
        StructElement = 124,
        UnionElement = 125,
        ValueClassElement = 126,
        ValueStructElement = 127,

        /// <summary>
        /// Template parameter kinds take 128 to 130; the type parameter and constraint kinds follow
        /// at 131 to 136.
        /// </summary>
        ClassTemplateParameterElement = 128,
        NamedTemplateParameterElement = 129,
        NestedTemplateParameterElement = 130,

        ActivatedTypeParameterElement = 131,
        ClassTypeParameterConstraintElement = 132,
        NamedTypeParameterConstraintElement = 133,
        NewTypeParameterConstraintElement = 134,
        StructTypeParameterConstraintElement = 135,
        TypeParameterElement = 136,

        /// <summary>
        /// From here the groups are short and mixed: here a statement, a type reference and an
        /// expression.
        /// </summary>
        UncheckedStatement = 137,
        AnonymousTypeReferenceExpression = 138,
        EqualsExpression = 139,

        LambdaExpression = 140,
        MemberInitializerExpression = 141,
        ObjectInitializerExpression = 142,

        /// <summary>
        /// 143 to 145: XML expression kinds.
        /// </summary>
        XmlAttributeReferenceExpression = 143,
        XmlElementReferenceExpression = 144,
        XmlExpression = 145,

        /// <summary>
        /// Query kinds take 146 to 158. InExpression and LetExpression share names with
        /// InExpressionType's two members but not their numbers, 0 and 1.
        /// </summary>
        AggregateExpression = 146,
        FromExpression = 147,
        GroupByExpression = 148,
        InExpression = 149,
        IntoExpression = 150,
        JoinExpression = 151,
        JoinIntoExpression = 152,
        LetExpression = 153,
        OrderByExpression = 154,
        OrderingExpression = 155,
        QueryExpression = 156,
        SelectExpression = 157,
        WhereExpression = 158,

        /// <summary>
        /// 159 to 162: a mixed group of parameter, statement and identifier kinds.
        /// </summary>
        ExtensionMethodParam = 159,
        ImplicitVariableStatement = 160,
        LambdaImplicitlyTypedParam = 161,
        QueryIdent = 162,

        // *** MEMBER ELEMENTS ***
        BitFieldConst = 163,
        BitFieldVariable = 164,
        BitFieldVolatile = 165,
        ConstFieldElement = 166,
        /// <summary>
        /// ConstructorPrototype, DestructorPrototype and the finalizer pair sit at 185 to 188, away
        /// from ConstructorElement and DestructorElement, so element and prototype kinds do not
        /// form one range; FunctionPrototype and ProcedurePrototype, by contrast, each directly
        /// follow their element.
        /// </summary>
        ConstructorElement = 167,
        ConstructorInitializerElement = 168,
        DestructorElement = 169,
        EnumElement = 170,
        EventElement = 171,
        FieldElement = 172,
        AspxFieldElement = 173,
        FunctionElement = 174,
        FunctionPrototype = 175,
        IndexerPropertyElement = 176,
        InitializedFieldElement = 177,
        MethodGroupElement = 178,
        ParameterElement = 179,
        OptionalParameterElement = 180,
        ProcedureElement = 181,
        ProcedurePrototype = 182,
        PropertyElement = 183,
        TypeInitializerElement = 184,
        ConstructorPrototype = 185,
        FinalizerElement = 186,
        FinalizerPrototype = 187,
        DestructorPrototype = 188,
        /// <summary>
        /// ExternAlias, at 189, sits far from the namespace and alias kinds at 1 to 3.
        /// </summary>
        ExternAlias = 189,
        /// <summary>
        /// The last value; the next new kind would take 191.
        /// </summary>
        XmlNamespaceReference = 190
    }
}
#endregion
