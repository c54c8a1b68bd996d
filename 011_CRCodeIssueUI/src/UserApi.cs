/*
 * Declares two contracts: one for objects that read and write themselves through storage nodes,
 * and one for an engine that loads, saves, toggles and queries suppression of code issue providers
 * by scope.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;

using DevExpress.SolriNex.Diagnostics;
using DevExpress.SolriNex.PlugInCore;

using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.VSCore;
using DevExpress.SolriNex.Library;

namespace CR_CodeIssueUI
{
    public interface IStorageNodeData
    {
        void Read(StorageNodeReader reader);
        void Write(StorageNodeWriter writer);
    }

    /// <summary>
    /// Suppressions are loaded and saved per solution. Enable, Suppress and ToggleSuppression each
    /// come with and without a provider argument, and IsSuppressed can be asked by scope location,
    /// element or suppression scope.
    /// </summary>
    public interface IProviderSuppressionEngine
    {
        void LoadSuppressions(SolutionElement solution);
        void SaveSuppressions(SolutionElement solution);
        void Enable(ProviderBase provider, ScopeLocation scope);
        void Suppress(ProviderBase provider, ScopeLocation scope);
        void ToggleSuppression(ProviderBase provider, ScopeLocation scope);
        void Enable(ScopeLocation scope);
        void Suppress(ScopeLocation scope);
        void ToggleSuppression(ScopeLocation scope);
        bool IsSuppressed(ProviderBase provider, ScopeLocation scope);
        bool IsSuppressed(CodeIssueProvider provider, IElement element);
        bool IsSuppressed(CodeIssueProvider provider, ISuppressionScope scope);
        ISuppressionScope GetSuppressionScope(IElement element);
        ProviderSuppression ScopeSuppressions { get; }
        ProviderSuppressionList Suppressions { get; }
    }
}
