/*
 * Represents a class constraint on a type parameter, with its name and source range set by the
 * base TypeParameterConstraint.
 */
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser
{
    public class ClassTypeParameterConstraint : TypeParameterConstraint, IClassTypeParameterConstraint
    {
        /// <summary>
        /// Protected so that outside code uses the name-and-range constructor; Clone uses this one
        /// and then copies state with CloneDataFrom.
        /// </summary>
        protected ClassTypeParameterConstraint()
        {
        }

        public ClassTypeParameterConstraint(string name, SourceRange range)
            : base(name, range)
        {
        }

        /// <summary>
        /// Still public and callable, but hidden from editor member lists.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override BaseElement Clone(ElementCloneOptions options)
        {
            ClassTypeParameterConstraint result = new ClassTypeParameterConstraint();
            result.CloneDataFrom(this, options);
            return result;
        }

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.ClassTypeParameterConstraint; }
        }
    }
}
