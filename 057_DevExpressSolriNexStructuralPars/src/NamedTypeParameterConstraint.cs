/*
 * Holds a type constraint on a type parameter as a tree node. The type reference is kept in a
 * field and, through the constructor, also added as a detail node. The constraint takes the
 * reference's text as its name and the reference's range as its own. Cloning copies the base data,
 * then fills the field through ElementParts.GetClone.
 */
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser
{
    /// <summary>
    /// A constraint that names a type the type parameter must derive from or implement
    /// ("where T : IComparable&lt;T&gt;"); the type reference is its detail node.
    /// </summary>
    public class NamedTypeParameterConstraint : TypeParameterConstraint, INamedTypeParameterConstraint
    {
        TypeReferenceExpression _TypeReference;

        protected NamedTypeParameterConstraint()
        {
        }

        /// <summary>
        /// A null type reference leaves name, range and detail nodes untouched; only the field is
        /// set, to null.
        /// </summary>
        public NamedTypeParameterConstraint(TypeReferenceExpression typeReference)
        {
            _TypeReference = typeReference;
            if (typeReference == null)
                return;
            _Name = typeReference.ToString();
            SetRange(typeReference.Range);
            AddDetailNode(typeReference);
        }

        protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
        {
            base.CloneDataFrom(source, options);
            NamedTypeParameterConstraint constraint = source as NamedTypeParameterConstraint;
            // The field comes from ElementParts.GetClone, given the source, this copy and the
            // source's reference, rather than from a separate Clone call on the reference.
            if (constraint != null)
                _TypeReference = ElementParts.GetClone(constraint, this, constraint._TypeReference, options) as TypeReferenceExpression;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override BaseElement Clone(ElementCloneOptions options)
        {
            NamedTypeParameterConstraint result = new NamedTypeParameterConstraint();
            result.CloneDataFrom(this, options);
            return result;
        }

        public TypeReferenceExpression TypeReference
        {
            get { return _TypeReference; }
        }

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.NamedTypeParameterConstraint; }
        }

        /// <summary>
        /// The same field as TypeReference, exposed through the interface type.
        /// </summary>
        ITypeReferenceExpression INamedTypeParameterConstraint.TypeReference
        {
            get { return _TypeReference; }
        }
    }
}
