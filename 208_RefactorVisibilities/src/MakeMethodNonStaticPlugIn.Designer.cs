namespace Refactor_Visibilities
{
  using System.Collections;
  using System.Collections.Generic;
  using System.ComponentModel;
  using DevExpress.SolriNex.Common;
  using DevExpress.SolriNex.Core;
  using DevExpress.SolriNex.PlugInCore;
  using DevExpress.SolriNex.StructuralParser;
  using DevExpress.ZenmeRix.TextBuffers;
  using DevExpress.Refactor.Core;
  using DevExpress.Refactor.Core.UI;
  using DevExpress.SolriNex.Core.Replacement;
  using DevExpress.Refactor.Diagnostics;

  public partial class MakeMethodNonStaticPlugIn: StandardPlugIn
  {
    private Hashtable _AddedDeclarations;
    private SourceRange _PreviewStrikeStaticRange;
    private bool _HandlingEditorForegroundPaint;
    private string _MovedDeclarationFullName;
    private Dictionary<IElement, NativeCppObjectCreation> _NativeCppOC;
    private IContainer components;
    private RefactoringProvider rpMakeNonStatic;

    public MakeMethodNonStaticPlugIn()
    {
      InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.rpMakeNonStatic = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.rpMakeNonStatic)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // rpMakeNonStatic
      // 
      this.rpMakeNonStatic.ActionHintText = "Make Member Non-static";
      this.rpMakeNonStatic.AutoActivate = true;
      this.rpMakeNonStatic.AutoUndo = false;
      this.rpMakeNonStatic.Description = "";
      this.rpMakeNonStatic.DisplayName = "Make Member Non-static";
      this.rpMakeNonStatic.ProviderName = "Make Member Non-static";
      this.rpMakeNonStatic.Register = true;
      this.rpMakeNonStatic.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpMakeNonStatic_LanguageSupported);
      this.rpMakeNonStatic.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpMakeNonStatic_Apply);
      this.rpMakeNonStatic.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpMakeNonStatic_HidePreview);
      this.rpMakeNonStatic.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpMakeNonStatic_CheckAvailability);
      this.rpMakeNonStatic.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpMakeNonStatic_PreparePreview);
      ((System.ComponentModel.ISupportInitialize)(this.rpMakeNonStatic)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
    }

    #region container
    private class NativeCppObjectCreation
    {
      private IElement    _Method;
      private string      _VariableName;
      private string      _TypeName;

      public NativeCppObjectCreation(IElement method, string typeName)
      {
        _Method         = method;
        _TypeName       = typeName;
        Expression templateExpr = new ObjectCreationExpression(new TypeReferenceExpression(typeName));
        string actual   = NamingHeuristics.FormatVariableName(templateExpr, typeName);
        _VariableName   = NamingHeuristics.MakeUniqueName(_Method as LanguageElement, actual);
      }

      private string GetDeclaration()
      {
        ObjectCreationExpression expr = new ObjectCreationExpression(new TypeReferenceExpression(_TypeName));
        InitializedVariable decl      = new InitializedVariable();
        decl.Name                     = _VariableName;
        TypeReferenceExpression typeRef = new TypeReferenceExpression(_TypeName);
        typeRef.BaseType              = new TypeReferenceExpression(_TypeName);
        typeRef.TypeReferenceType     = TypeReferenceType.Pointer;
        decl.MemberTypeReference      = typeRef;
        decl.Expression               = expr;

        return "\r\n" + SolriNex.StrUtil.RemoveLastLineTerminator(SolriNex.Language.GenerateElement(decl));
      }

      private string GetDeletion()
      {
      Expression expr         = new ElementReferenceExpression(_VariableName);
      DeleteExpression delete = new DeleteExpression(expr);
      delete.AddDetailNode(expr);
      Statement stm           = new Statement(SolriNex.Language.GenerateElement(delete));

      return SolriNex.Language.GenerateElement(stm);
      }

      public void AddDeclarationAndDeletionChanges(FileChangeCollection result)
      {
        if (result == null) return;
        string textDecl         = GetDeclaration();
        string textDelete       = GetDeletion();
        IHasBlock methodWithBlock = _Method as IHasBlock;
        if (methodWithBlock == null) return;
        string path             = _Method.FirstFile.Name;
        result.Add(new FileChange(path, methodWithBlock.BlockStart.End, textDecl)); 
        result.Add(new FileChange(path, methodWithBlock.BlockEnd.Start, textDelete)); 
      }

      #region properties
      public string VariableName {get {return _VariableName;}}
      #endregion
    }
    #endregion
  }
}
