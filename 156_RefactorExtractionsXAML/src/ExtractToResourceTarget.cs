/*
 * Holds state for extracting an attribute into a XAML resource: key, attribute, collected ranges,
 * and a lazily resolved attribute type.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_ExtractionsXAML {
    class ExtractToResourceTarget {
        public ExtractToResourceTarget() {
            // DoubleRanges has no setter, so this collection is never null; callers add ranges to
            // it.
            _DoubleRanges = new SourceRangeCollection();
        }
        string _Key;
        HtmlAttribute _Attribute;
        SourceRangeCollection _DoubleRanges;
        ITypeElement _AttributeResolvedType;
        public string Key {
            get { return _Key; }
            set { _Key = value; }
        }
        public string LinkedKey {
            get { return DevExpress.ZenmeRix.Constants.TextCommands.MultiLink(Key); }
        }
        public string StaticLinkedKey {
            // Wraps LinkedKey in a StaticResource markup extension.
            get { return "{StaticResource " + LinkedKey + "}"; }
        }
        public HtmlAttribute Attribute {
            get { return _Attribute; }
            set { _Attribute = value; }
        }
        public SourceRangeCollection DoubleRanges {
            get { return _DoubleRanges; }
        }
        public bool IsReplaceAllAvailable {
            // True once any range has been added.
            get { return DoubleRanges.Count > 0; }
        }
        public ITypeElement AttributeResolvedType {
            get {
                // Resolved on first read and cached; a null result is not cached, so later reads
                // retry.
                if(_AttributeResolvedType == null)
                    _AttributeResolvedType = XamlHelper.GetTypeForAttribute(_Attribute);
                return _AttributeResolvedType;
            }
        }
    }
}
