/*
 * Base for all suppression menu entries; adds an Issue property that notifies subclasses through
 * OnIssueChange.
 */
namespace CR_CodeIssueUI
{
    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.StructuralParser;

    public abstract class SuppressionItem : SmartTagItem
    {
        public SuppressionItem()
            : base()
        {
        }

        private CodeIssue _Issue;

        protected virtual void OnIssueChange(CodeIssue issue)
        { }

        public CodeIssue Issue
        {
            get
            {
                return _Issue;
            }
            set
            {
                // Assigning the same issue again is ignored, so OnIssueChange runs only on a real
                // change.
                if (_Issue == value)
                    return;
                _Issue = value;
                OnIssueChange(value);
            }
        }
    }
}
