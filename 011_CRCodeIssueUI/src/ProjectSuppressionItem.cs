/*
 * Defines the "In Project" entry for a suppression smart-tag menu. The constructor fixes its name,
 * caption and hint texts. Both overrides only forward to the base class, so executing the item or
 * assigning an issue does nothing beyond what SuppressionItem and SmartTagItem already do.
 */
namespace CR_CodeIssueUI
{
    using DevExpress.SolriNex.Core;

    public class ProjectSuppressionItem : SuppressionItem
    {
        #region Localizable strings

        private const string StrName = "In Project";
        private const string StrHintCaption = "Suppression";
        private const string StrHintText = "Suppress issue in project.";

        #endregion Localizable strings

        #region Constructors

        public ProjectSuppressionItem()
        {
            this.Name = StrName;

            this.Caption = StrName;
            this.HintCaption = StrHintCaption;
            this.HintText = StrHintText;
        }

        #endregion Constructors

        #region Overrides

        protected override void OnExecute()
        {
            base.OnExecute();
        }

        protected override void OnIssueChange(CodeIssue issue)
        {
            base.OnIssueChange(issue);
        }

        #endregion Overrides
    }
}
