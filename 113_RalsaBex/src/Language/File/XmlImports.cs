/*
 * An Imports element built on the namespace-reference base, holding a name and a source range.
 */
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Language.File {
    public class XmlImports : DevExpress.SolriNex.StructuralParser.NamespaceReference {
        public XmlImports() : base() {
		}

        public XmlImports(string name, SourceRange range) : base() {
            _Name = name;
            SetRange(range);
        }
        public override BaseElement Clone(ElementCloneOptions options) {
            File.XmlImports clone;
            clone = new RalsaBex.Language.File.XmlImports();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        public override string ToString() {
            // A null or empty name prints only "Imports". Otherwise the name follows, as in
            // "Imports System.Xml".
            if (Name == null || Name == string.Empty) {
                return "Imports";
            }
            return "Imports " + Name;
        }
    }
}
