using System.Windows.Forms;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.UserControls
{
  /// <summary>
  /// A drop-down list of the member scopes, each shown by its name in the language set
  /// (Utils.GetMemberScopeDisplayName); Scope is the one picked.
  /// </summary>
  public class ScopeComboBox : ComboBox
  {
    static readonly MemberScope[] _Scopes = new MemberScope[] { MemberScope.Default, MemberScope.Private, MemberScope.Family,
      MemberScope.Assembly, MemberScope.FamilyOrAssembly, MemberScope.Public, MemberScope.MatchParentScope };
    string _Language = string.Empty;

    public ScopeComboBox()
    {
      DropDownStyle = ComboBoxStyle.DropDownList;
      FillItems();
    }

    void FillItems()
    {
      MemberScope scope = Scope;
      Items.Clear();
      foreach (MemberScope item in _Scopes)
        Items.Add(Utils.GetMemberScopeDisplayName(item, _Language));
      Scope = scope;
    }

    public MemberScope Scope
    {
      get { return SelectedIndex < 0 ? MemberScope.Default : _Scopes[SelectedIndex]; }
      set { SelectedIndex = System.Array.IndexOf(_Scopes, value); }
    }

    public string Language
    {
      get { return _Language; }
      set
      {
        _Language = value;
        FillItems();
      }
    }
  }
}
