/*
 * Adds arrays of source points and expansion strings to the base expansion arguments. Location and
 * Expansion return the first entry, or SourcePoint.Empty and an empty string when the array is
 * empty; the arrays themselves are stored and returned as given.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
    public abstract class TextExpansionEventArgs : BaseTextExpansionEventArgs
    {
        private SourcePoint[] _Locations;
        private string[] _Expansions;

        public TextExpansionEventArgs(SourcePoint[] locations, string[] expansions, TextExpansionHelper helper)
        {
            this.SetValues(locations, expansions, helper);
        }

        /// <summary>
        /// The base constructor has already run the ClearValues override; this call repeats it,
        /// leaving empty arrays and a null helper.
        /// </summary>
        public TextExpansionEventArgs()
        {
            this.ClearValues();
        }

        /// <summary>
        /// Empty arrays rather than null keep Location and Expansion returning their empty defaults
        /// after a reset instead of failing.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override void ClearValues()
        {
            _Locations = new SourcePoint[] { };
            _Expansions = new string[] { };
            base.ClearValues();
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public virtual void SetValues(SourcePoint[] locations, string[] expansions, TextExpansionHelper helper)
        {
            _Locations = locations;
            _Expansions = expansions;
            this.SetValues(helper);
        }

        public SourcePoint Location
        {
            get
            {
                if (_Locations.Length == 0)
                    return SourcePoint.Empty;
                else
                    return _Locations[0];
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Obsolete("Use Expansion")]
        public string Text
        {
            get { return Expansion; }
        }

        public string Expansion
        {
            get
            {
                if (_Expansions.Length == 0)
                    return string.Empty;
                else
                    return _Expansions[0];
            }
        }

        public SourcePoint[] Locations { get { return _Locations; } }

        public string[] Expansions { get { return _Expansions; } }
    }
}
