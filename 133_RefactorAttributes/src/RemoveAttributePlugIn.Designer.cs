using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Attributes {
  partial class RemoveAttributePlugIn {
    private System.ComponentModel.IContainer components = null;
    private CodeProvider rpRemoveAttribute;

    // The range the preview strikes through, and whether the editor's paint event is handled for it.
    SourceRange _PreviewRange = SourceRange.Empty;
    bool _HandlingEditorForegroundPaint;

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null))
        components.Dispose();
      base.Dispose(disposing);
    }
  }
}
