/*
 * Carries the outcome of one type inference. InferenceResult is a flag for success, and Types is a
 * Hashtable whose values are the inferred type references. GetTypeReferences turns those values
 * into a collection, ignoring the keys.
 */
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
    public class TypeInferenceResult {
        #region Fields
        private bool _InferenceResult = false;
        private Hashtable _Types = null;
        #endregion

        #region Constructors
        public TypeInferenceResult() {
            _Types = new Hashtable();
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Copies the values in Hashtable enumeration order, which is not defined, and skips values
        /// that are not type references. It returns null only if Types was set to null.
        /// </summary>
        public ITypeReferenceExpressionCollection GetTypeReferences() {
            if (_Types == null) {
                return null;
            }

            ITypeReferenceExpressionCollectionImpl result = new ITypeReferenceExpressionCollectionImpl();
            foreach (DictionaryEntry entry in _Types) {
                ITypeReferenceExpression typeRef = entry.Value as ITypeReferenceExpression;
                if (typeRef != null) {
                    result.Add(typeRef);
                }
            }

            return result;
        }
        #endregion
        #region InferenceResult
        public bool InferenceResult {
            get {
                return _InferenceResult;
            }
            set {
                _InferenceResult = value;
            }
        }
        #endregion
        #region Types
        /// <summary>
        /// The setter accepts null or a table shared with the caller, and later reads see whatever
        /// that table holds.
        /// </summary>
        public Hashtable Types {
            get {
                return _Types;
            }
            set {
                _Types = value;
            }
        }
        #endregion
    }
}
