namespace Refactor_BooleanToEnum {
    public enum BooleanToEnumType {
        /// <summary>
        /// Listed first, so None is zero and the default value.
        /// </summary>
        None,
        Parameter,
        ReturnType
    }
}
