/*
 * Inserts the generated out-parameter initialization text at the caret of the active document as a
 * single file change. The refactoring is offered wherever the availability helper reports out
 * parameters. GetChanges rebuilds the text on each call, so the result reflects the member current
 * at that moment.
 */
namespace Refactor_CreateMethodContract {
  using DevExpress.SolriNex.Core;
  using DevExpress.SolriNex.Core.Replacement;
  using DevExpress.SolriNex.StructuralParser;
  using DevExpress.Refactor.Core;
  using DevExpress.Refactor.Core.UI;

  class OutParametersCheckRefactoring : MethodContractRefactoring {
    string _OutInitializationExpansion;
    bool NeedPasteExpansions() {
      return (false == SolriNex.StrUtil.IsNullOrEmpty(_OutInitializationExpansion));
    }
    void InitializeExpansions() {
      _OutInitializationExpansion = GetOutInitializationExpansion();
    }
    protected override FileChangeCollection GetChanges(out string namespaceReference) {
      namespaceReference = null;
      InitializeExpansions();
      // A null or empty expansion returns null rather than an empty change collection, so nothing
      // is applied.
      if(false == NeedPasteExpansions()) {
        return null;
      }
      SourcePoint sPos = _ActiveView.Caret.SourcePoint;
      string fileName = _ActiveDocument.FullName;
      FileChangeCollection fileChanges = new FileChangeCollection();
      // The range starts and ends at the caret, so the text is inserted without replacing
      // anything.
      FileChange exChange = new FileChange(fileName, new SourceRange(sPos, sPos), _OutInitializationExpansion);
      fileChanges.Add(exChange);
      return fileChanges;
    }

    protected override bool IsAvailable(RefactoringContext context) {
      return AvailabilityHelper.IsAvailableForOutParameters(context);
    }

    public override string Name {
      get { return AddContractOutParameters.Name; }
    }
    public override string Caption {
      get { return AddContractOutParameters.Name; }
    }
    public override string Description {
      get { return AddContractOutParameters.Description; }
    }
  }
}
