/*
 * Describes one attribute by its value and formats it as name="value", with each subclass fixing
 * the name to class, CssClass or id. ValueRange locates the value inside that formatted string: it
 * starts after the name, the equals sign and the opening quote, so for class="btn" it runs from
 * offset 7 to 10.
 */
using System;
using DevExpress.Refactor.Core.ASP;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.Refactor.Core.ASP {
    public abstract class AttributeDefinition {
        private String _Value;
        public AttributeDefinition(String value) {
            _Value = value;
        }

        public String Value {
            get { return _Value; }
            set { _Value = value; }
        }
        public String AttributeString {
            get { return String.Format("{0}=\"{1}\"", TagName, Value); }
        }
        public SourceRange ValueRange {
            get { return new SourceRange(new SourcePoint(0, (TagName.Length + 2)), new SourcePoint(0, (TagName.Length + 2 + Value.Length))); }
        }
        /// <summary>
        /// Each subclass returns a fixed name; AttributeString and ValueRange both depend on it.
        /// </summary>
        protected abstract String TagName {
            get;
        }
    }
    public class AttributeClassDefinition : AttributeDefinition {
        public AttributeClassDefinition(String value)
            : base(value) { }
        protected override String TagName {
            get { return "class"; }
        }
    }
    public class AttributeCssClassDefinition : AttributeDefinition {
        public AttributeCssClassDefinition(String value)
            : base(value) { }
        protected override String TagName {
            get { return "CssClass"; }
        }
    }
    public class AttributeIDDefinition : AttributeDefinition {
        public AttributeIDDefinition(String Value) :
            base(Value) { }
        protected override String TagName {
            get { return "id"; }
        }
    }
}
