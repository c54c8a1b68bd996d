/*
 * Holds a reference element together with the declaration it resolved to. Both are set once in the
 * constructor and can only be read after that.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public class ResolvedReference {
        #region Fields
        private IElement _Reference;
        private IElement _Declaration;
        #endregion

        /// <summary>
        /// Neither argument is checked, so either one may be null.
        /// </summary>
        public ResolvedReference(IElement reference, IElement declaration) {
            _Reference = reference;
            _Declaration = declaration;
        }
        #region Properties
        public IElement Reference {
            get {
                return _Reference;
            }
        }
        public IElement Declaration {
            get {
                return _Declaration;
            }
        }
        #endregion
    }
}
