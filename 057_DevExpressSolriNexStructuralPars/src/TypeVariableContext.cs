/*
 * Tracks one type variable during inference: its name, its fixing state, the bounds gathered so
 * far, the element it was fixed to, and an expression flag. Callers update State and FixedElement
 * themselves and add bounds through the collection Bounds returns.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public class TypeVariableContext {
        #region Fields
        private string _Name;
        private TypeVariableState _State = TypeVariableState.UnFixed;
        private IElementCollection _Bounds;
        private IElement _FixedElement = null;
        private bool _IsExpression = false;
        #endregion

        /// <summary>
        /// Uses only the parameter's name, and the parameter itself is not checked for null.
        /// </summary>
        public TypeVariableContext(ITypeParameter typeParameter)
            : this(typeParameter.Name) {
        }
        /// <summary>
        /// A new variable starts UnFixed, with an empty bounds collection and no fixed element.
        /// </summary>
        public TypeVariableContext(string name) {
            _Name = name;
            _State = TypeVariableState.UnFixed;
            _Bounds = new IElementCollection();
        }

        #region Properties

        public string Name {
            get {
                return _Name;
            }
            set {
                _Name = value;
            }
        }
        public TypeVariableState State {
            get {
                return _State;
            }
            set {
                _State = value;
            }
        }
        /// <summary>
        /// There is no setter; bounds are added or removed through this collection, which keeps the
        /// same instance for the object's lifetime.
        /// </summary>
        public IElementCollection Bounds {
            get {
                return _Bounds;
            }
        }
        public IElement FixedElement {
            get {
                return _FixedElement;
            }
            set {
                _FixedElement = value;
            }
        }
        public bool IsExpression {
            get {
                return _IsExpression;
            }
            set {
                _IsExpression = value;
            }
        }
        /// <summary>
        /// True once at least one bound has been added.
        /// </summary>
        public bool HasNonEmptyBounds {
            get {
                return Bounds != null && Bounds.Count > 0;
            }
        }
        #endregion
    }
}
