/*
 * Wraps a ScopeLocation as an ISuppressionScope, built only through Create, which returns null
 * instead of an instance when no location is found. Parent scopes are built from the location's
 * own parents on first request and cached, and the scope string comes straight from the location.
 */
using DevExpress.SolriNex.StructuralParser;
using System.Collections;
using System.Collections.Generic;

namespace CR_CodeIssueUI
{
    public class SuppressionScope : DevExpress.SolriNex.Core.ISuppressionScope
    {
        private ScopeLocation _ScopeLocation;
        private List<DevExpress.SolriNex.Core.ISuppressionScope> _ParentScopes;

        private SuppressionScope(ScopeLocation location)
        {
            _ScopeLocation = location;
        }

        /// <summary>
        /// Wraps each parent location in a new scope; a null parent sequence yields an empty list
        /// rather than null.
        /// </summary>
        private List<DevExpress.SolriNex.Core.ISuppressionScope> CreateParentScopes()
        {
            List<DevExpress.SolriNex.Core.ISuppressionScope> result = new List<DevExpress.SolriNex.Core.ISuppressionScope>();
            IEnumerable<ScopeLocation> sourceResult = _ScopeLocation.GetParentScopes();
            if (sourceResult == null)
            {
                return result;
            }
            foreach (ScopeLocation item in sourceResult)
            {
                SuppressionScope scope = SuppressionScope.Create(item);
                if (scope != null)
                {
                    result.Add(scope);
                }
            }
            return result;
        }

        #region ISuppressionScope Members

        /// <summary>
        /// Builds the parent list on the first call only; later calls return the same cached list.
        /// </summary>
        public IEnumerable<DevExpress.SolriNex.Core.ISuppressionScope> GetParentScopes()
        {
            if (_ScopeLocation == null)
            {
                return null;
            }
            if (_ParentScopes == null)
            {
                _ParentScopes = CreateParentScopes();
            }
            return _ParentScopes;
        }

        public string GetScopeString()
        {
            if (_ScopeLocation == null)
            {
                return null;
            }
            return _ScopeLocation.GetLocationString();
        }

        #endregion

        /// <summary>
        /// Returns null when no location is found for the element.
        /// </summary>
        public static SuppressionScope Create(IElement element)
        {
            ScopeLocation location = ScopeLocation.GetElementLocation(element);
            return Create(location);
        }

        /// <summary>
        /// The private constructor is reached only from here, so every instance holds a non-null
        /// location.
        /// </summary>
        public static SuppressionScope Create(ScopeLocation location)
        {
            if (location == null)
            {
                return null;
            }
            return new SuppressionScope(location);
        }

        public ScopeLocation ScopeLocation
        {
            get
            {
                return _ScopeLocation;
            }
        }
    }
}
