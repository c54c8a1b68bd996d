using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.UserControls;

namespace DorbeVia {
  public partial class OptCodeBehindStyleScopes {
    /// <summary>
    /// The page in its plainest form: a combo box of scopes for each kind of member, under a
    /// line that says what the scopes are for.
    /// </summary>
    private void InitializeComponent() {
      this.lblRefactorResult = new Label();
      this.lblFields = new Label();
      this.lblConstants = new Label();
      this.lblMethods = new Label();
      this.lblProperties = new Label();
      this.lblEvents = new Label();
      this.lblTypes = new Label();
      this.lblNestedTypes = new Label();
      this.cmbFieldScopes = new ScopeComboBox();
      this.cmbConstantScopes = new ScopeComboBox();
      this.cmbMethodScopes = new ScopeComboBox();
      this.cmbPropertyScopes = new ScopeComboBox();
      this.cmbEventScopes = new ScopeComboBox();
      this.cmbTypeScopes = new ScopeComboBox();
      this.cmbNestedTypeScopes = new ScopeComboBox();
      this.SuspendLayout();
      this.lblRefactorResult.AutoSize = true;
      this.lblRefactorResult.Location = new Point(8, 8);
      this.lblRefactorResult.Text = "Scope of the members that templates and refactorings declare:";
      this.Controls.Add(this.lblRefactorResult);
      AddRow(this.lblFields, "Fields:", this.cmbFieldScopes, 0);
      AddRow(this.lblConstants, "Constants:", this.cmbConstantScopes, 1);
      AddRow(this.lblMethods, "Methods:", this.cmbMethodScopes, 2);
      AddRow(this.lblProperties, "Properties:", this.cmbPropertyScopes, 3);
      AddRow(this.lblEvents, "Events:", this.cmbEventScopes, 4);
      AddRow(this.lblTypes, "Types:", this.cmbTypeScopes, 5);
      AddRow(this.lblNestedTypes, "Nested types:", this.cmbNestedTypeScopes, 6);
      this.Name = "OptCodeBehindStyleScopes";
      this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptCodeBehindStyleScopes_RestoreDefaults);
      this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptCodeBehindStyleScopes_PreparePage);
      this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptCodeBehindStyleScopes_CommitChanges);
      this.LanguageChange += new DevExpress.SolriNex.Core.OptionsPage.LanguageChangeEventHandler(this.OptCodeBehindStyleScopes_LanguageChange);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private void AddRow(Label label, string text, ScopeComboBox combo, int row) {
      int top = 36 + row * 28;
      label.AutoSize = true;
      label.Location = new Point(16, top + 3);
      label.Text = text;
      combo.Location = new Point(120, top);
      combo.Size = new Size(180, 21);
      combo.TabIndex = row;
      this.Controls.Add(label);
      this.Controls.Add(combo);
    }
  }
}
