/*
 * A menu item that records which member a click should move and where it should go. The
 * destination is either an existing region, captioned as the prefix plus the region's name, or a
 * region to be created, captioned "New: name". Click handlers read these values back through the
 * read-only properties.
 */
using System;
using System.Windows.Forms;

using DevExpress.SolriNex.StructuralParser;

namespace CR_MemberMover
{
    public class MemberMenuItem : MenuItem
    {
        const string STR_NewTitle = "New: {0}";
        
        LanguageElement _Member;
        RegionDirective _TargetRegion;
        string _NewRegionName;

        /// <summary>
        /// targetRegion must be non-null because its Name is read to build the caption;
        /// NewRegionName stays null for these items.
        /// </summary>
        public MemberMenuItem(LanguageElement member, string prefix, RegionDirective targetRegion)
            : base(prefix+targetRegion.Name)
        {
            _Member = member;
            _TargetRegion = targetRegion;
        }
        /// <summary>
        /// TargetRegion is null here, which is what separates new-region items from existing-region
        /// items.
        /// </summary>
        public MemberMenuItem(LanguageElement member, string newRegionName)
            : base(String.Format(STR_NewTitle, newRegionName))
        {
            _Member = member;
            _NewRegionName = newRegionName;
            _TargetRegion = null;
        }
        public LanguageElement Member
        {
            get
            {
                return _Member;
            }
        }
        public string NewRegionName
        {
            get
            {
                return _NewRegionName;
            }
        }
        public RegionDirective TargetRegion
        {
            get
            {
                return _TargetRegion;
            }
        }
    }
}
