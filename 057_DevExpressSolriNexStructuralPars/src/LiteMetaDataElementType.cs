/*
 * A smaller byte-backed list of element kinds, 0 to 34 with no gap, each value written out so
 * reordering lines keeps every number.
 */
#region Usings


#endregion

#region #NameSpace
namespace DevExpress.SolriNex.StructuralParser
{
#region #LiteMetaDataElementType
    public enum LiteMetaDataElementType : byte
    {
        None = 0,
        NamespaceElement = 1,
        /// <summary>
        /// ClassElement is 2 here but 113 in LiteElementType; a cast from one enum to the other
        /// keeps the number, not the name.
        /// </summary>
        ClassElement = 2,
        TypeParameterElement = 3,
        /// <summary>
        /// TypeElement, MethodElement and ConstElement have no member of the same name in
        /// LiteElementType.
        /// </summary>
        TypeElement = 4,
        ModuleElement = 5,
        StructElement = 6,
        InterfaceElement = 7,
        AttributeElement = 8,
        ProcedureElement = 9,
        ProcedurePrototype = 10,
        DelegateElement = 11,
        PropertyElement = 12,
        EnumerationElement = 13,
        ConstructorElement = 14,
        ConstructorPrototype = 15,
        DestructorElement = 16,
        DestructorPrototype = 17,
        FinalizerElement = 18,
        FinalizerPrototype = 19,
        EnumElement = 20,
        EventElement = 21,
        FieldElement = 22,
        FunctionElement = 23,
        FunctionPrototype = 24,
        IndexerPropertyElement = 25,
        MethodElement = 26,
        ParameterElement = 27,
        OptionalParameterElement = 28,
        /// <summary>
        /// Type reference kinds take 29 to 33, after the member kinds; ConstElement at 34 follows
        /// them.
        /// </summary>
        ArrayTypeReferenceExpression = 29,
        QualifiedGenericTypeReferenceExpression = 30,
        QualifiedTypeReferenceExpression = 31,
        SimpleGenericTypeReferenceExpression = 32,
        SimpleTypeReferenceExpression = 33,
        ConstElement = 34
    }
#endregion
}
#endregion
