/*
 * Accepts an element only when it is a member whose visibility equals one of the given
 * visibilities; anything else, including null, is rejected.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser {
    public class MemberVisibilityFilter : ElementFilterBase {
        private IEnumerable<MemberVisibility> _Visibilities;
        public MemberVisibilityFilter(MemberVisibility visibility) : this(new MemberVisibility[]{visibility}){ }
        public MemberVisibilityFilter(IEnumerable<MemberVisibility> visibilities) {
            if (visibilities == null)
                throw new ArgumentNullException("visibilities");
            // The sequence is kept as given and enumerated again on every check; an empty sequence
            // makes the filter reject every element.
            _Visibilities = visibilities;
        }

        private bool VisibilityMatches(IElement element) {
            // Elements that are not IMemberElement never match, whatever their kind.
            IMemberElement member = element as IMemberElement;
            if (member == null)
                return false;
            foreach(MemberVisibility visiblity in _Visibilities){
                if(member.Visibility == visiblity)
                    return true;
            }
            return false;
        }
        public override bool Apply(IElement element) {
            if (element == null)
                return false;
            // Both tests must pass: MemberFilter.IsMember first, then the scan over the allowed
            // visibilities.
            return MemberFilter.IsMember(element) && VisibilityMatches(element);
        }
    }
}
