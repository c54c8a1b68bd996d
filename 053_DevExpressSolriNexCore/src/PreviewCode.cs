/*
 * Holds code text and an IsHighlighted flag. The constructors default the text to an empty string
 * and the flag to false, and each one routes through SetValues.
 */
namespace DevExpress.SolriNex.Core
{
    public class PreviewCode
    {
        private const string STR_DefaultText = "";
        private const bool BOOL_IsHighlighted = false;
        private string _Text;
        private bool _IsHighlighted;
        public PreviewCode()
        {
            SetValues(STR_DefaultText, BOOL_IsHighlighted);
        }

        public PreviewCode(string text)
        {
            SetValues(text, BOOL_IsHighlighted);
        }

        public PreviewCode(string text, bool isHighlighted)
        {
            SetValues(text, isHighlighted);
        }

        private void SetValues(string text, bool isHighlighted)
        {
            _Text = text; _IsHighlighted = isHighlighted;
        }

        public string Text
        {
            get { return _Text; }
            // The setters store any value without checking it, including null.
            set { _Text = value; }
        }
        public bool IsHighlighted
        {
            get { return _IsHighlighted; }
            set { _IsHighlighted = value; }
        }
    }
}
