/*
 * Represents one scope-level sub-entry of an issue's suppression menu, holding a ScopeLocation and
 * the inherited Issue. Executing it toggles suppression of the issue's provider at that location
 * through the plug-in's shared engine. Assigning Issue relabels the entry with the name of the
 * location's last node.
 */
namespace CR_CodeIssueUI
{
    using DevExpress.SolriNex.Core;
    using System;

    public class ScopeSuppressionItem : SuppressionItem
    {
        #region Localizable strings

        private const string StrName = "In File";
        private const string StrHintCaption = "Suppression";
        private const string StrHintText = "Suppress issue in file.";

        private const string StrSuppress = "Suppress";
        private const string StrEnable = "Enable";

        private const string StrSpace = " ";

        #endregion

        /// <summary>
        /// Must be assigned before Issue, because the caption is computed only in OnIssueChange.
        /// </summary>
        private ScopeLocation _ScopeLocation;

        public ScopeSuppressionItem()
        {
            this.Name = StrName;

            this.Caption = StrName;
            this.HintCaption = StrHintCaption;
            this.HintText = StrHintText;
        }

        /// <summary>
        /// Does nothing when the scope, the issue or the provider is missing; otherwise the engine
        /// flips the provider's state for exactly this scope.
        /// </summary>
        private void ToggleSuppression(ScopeLocation scope)
        {
            if (scope == null)
                return;
            CodeIssue issue = this.Issue;
            if (issue == null)
                return;
            ProviderBase provider = issue.Provider;
            if (provider == null)
                return;
            IProviderSuppressionEngine engine = IssueSuppressionPlugIn.Suppression;
            engine.ToggleSuppression(provider, scope);
        }

        /// <summary>
        /// Uses the same guards as ToggleSuppression and treats any missing piece as not
        /// suppressed.
        /// </summary>
        private bool IsSuppressed(ScopeLocation scope)
        {
            if (scope == null)
                return false;
            CodeIssue issue = this.Issue;
            if (issue == null)
                return false;
            ProviderBase provider = issue.Provider;
            if (provider == null)
                return false;
            IProviderSuppressionEngine engine = IssueSuppressionPlugIn.Suppression;
            return engine.IsSuppressed(provider, scope);
        }

        /// <summary>
        /// Returns the last node's name, or an empty string when the location or its last node is
        /// null. For example, a location ending in a node named Foo gets the caption Foo.
        /// </summary>
        private String GetItemCaption(ScopeLocation location)
        {
            if (location == null)
                return string.Empty;
            string lastPart = "";
            ScopeNode lastNode = location.LastNode;
            if (lastNode != null)
            {
                lastPart = lastNode.Name;
                lastNode.GetScopeTypeName();
            }
            return lastPart;
        }

        protected override void OnExecute()
        {
            base.OnExecute();

            ScopeLocation scope = this.ScopeLocation;
            ToggleSuppression(scope);
        }

        protected override void OnIssueChange(CodeIssue issue)
        {
            base.OnIssueChange(issue);

            ScopeLocation location = this.ScopeLocation;
            this.Caption = GetItemCaption(location);
        }

        /// <summary>
        /// Lets callers trigger the toggle outside the menu through the same OnExecute path.
        /// </summary>
        public void Apply()
        {
            OnExecute();
        }

        public ScopeLocation ScopeLocation
        {
            get
            {
                return _ScopeLocation;
            }
            set
            {
                _ScopeLocation = value;
            }
        }
    }
}
