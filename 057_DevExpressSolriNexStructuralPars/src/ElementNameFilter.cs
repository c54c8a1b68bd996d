/*
 * Accepts elements whose name matches a fixed name. The comparison is delegated to
 * LiteModelUtils.NamesMatch, which is given the name, a case-sensitivity flag and a flag for using
 * type arguments. The constructors chain to the three-argument form, and any flag that is left out
 * defaults to true. The settings are fixed at construction and only exposed through read-only
 * properties.
 */
namespace DevExpress.SolriNex.StructuralParser
{
    public class ElementNameFilter : ElementFilterBase
    {
        private string _Name;
        private bool _IsCaseSensitive;
        private bool _UseTypeArguments;

        /// <summary>
        /// Same as passing true for both isCaseSensitive and useTypeArguments.
        /// </summary>
        public ElementNameFilter(string name)
            : this(name, true, true)
        {
        }

        /// <summary>
        /// Leaves useTypeArguments at true.
        /// </summary>
        public ElementNameFilter(string name, bool isCaseSensitive)
            : this(name, isCaseSensitive, true)
        {
        }

        public ElementNameFilter(string name, bool isCaseSensitive, bool useTypeArguments)
        {
            _Name = name;
            _IsCaseSensitive = isCaseSensitive;
            _UseTypeArguments = useTypeArguments;
        }

        public override bool Apply(IElement element)
        {
            if (element == null)
                return false;

            // Reads the settings through the public properties. A null name is passed on to
            // NamesMatch unchanged.
            return LiteModelUtils.NamesMatch(element, Name, IsCaseSensitive, UseTypeArguments);
        }

        #region Name
        public string Name
        {
            get { return _Name; }
        }
        #endregion
        #region IsCaseSensitive
        public bool IsCaseSensitive
        {
            get { return _IsCaseSensitive; }
        }
        #endregion

        #region UseTypeArguments
        public bool UseTypeArguments
        {
            get { return _UseTypeArguments; }
        }
        #endregion
    }
}
