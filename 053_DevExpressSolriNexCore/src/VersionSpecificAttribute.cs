/*
 * Marks a method as usable only within a range of Visual Studio versions. IsValid checks the
 * running version against whichever of AtLeast and AtMost is set. Unknown means no bound on that
 * side, so an attribute with neither bound set is valid on every version.
 */
using System;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.Core 
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public sealed class VersionSpecificAttribute : System.Attribute
    {
        // AtLeast
        private VisualStudioVersion _AtLeast = VisualStudioVersion.Unknown;
        public VisualStudioVersion AtLeast
        {
            set { _AtLeast = value; }
            get { return _AtLeast; }
        }

        // AtMost
        private VisualStudioVersion _AtMost = VisualStudioVersion.Unknown;
        public VisualStudioVersion AtMost
        {
            set { _AtMost = value; }
            get { return _AtMost; }
        }

        // Constructor
        public VersionSpecificAttribute()
        {
        }

        // IsValid
        public bool IsValid()
        {
            // With AtLeast set and AtMost left Unknown, only the lower check runs; when both are
            // set, both must pass for true.
            if (_AtLeast != VisualStudioVersion.Unknown)
                if (!SolriNex.VSSettings.VersionAtLeast(_AtLeast))
                    return false;
            if (_AtMost != VisualStudioVersion.Unknown)
                if (!SolriNex.VSSettings.VersionAtMost(_AtMost))
                    return false;

            return true;
        }
    }
}
