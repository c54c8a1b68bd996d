/*
 * Abstract base for type-parameter constraints that stores a name and treats the element's whole
 * range as its name range.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
    public abstract class TypeParameterConstraint : LanguageElement, ITypeParameterConstraint
    {
        protected TypeParameterConstraint()
        {
        }

        public TypeParameterConstraint(string name, SourceRange range)
        {
            _Name = name;
            SetRange(range);
        }
        /// <summary>
        /// Name range and element range are one span: reading returns Range, and setting it moves
        /// the whole element.
        /// </summary>
        public override SourceRange NameRange
        {
            get { return Range; }
            set { SetRange(value); }
        }
    }
}
