/*
 * Builds the top-level menu entry for one code issue, labelled from the issue's provider rather
 * than from fixed text.
 */
namespace CR_CodeIssueUI
{
    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.StructuralParser;

    public class IssueSuppressionItem : SuppressionItem
    {
        public IssueSuppressionItem()
        { }

        #region Constants

        private const string StrSuppression = "Suppression";

        #endregion Constants

        /// <summary>
        /// Runs when Issue gets a new value. With a null Provider, a fresh item's labels stay at
        /// the base defaults.
        /// </summary>
        protected override void OnIssueChange(CodeIssue issue)
        {
            CodeIssueProvider provider = issue.Provider;
            if (provider == null)
                return;
            this.Name = provider.ProviderName;

            this.Caption = provider.DisplayName;
            this.HintCaption = StrSuppression;
            this.HintText = provider.Description;
        }
    }
}
