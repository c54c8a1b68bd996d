/*
 * Records which action and shortcut a conflict hint was built for, so that a later request for the
 * same pair can be recognised as already shown.
 */
using System;

using DevExpress.SolriNex.Core;

namespace ObmeLin {
  class ConflictShortcutRequest {
    public ConflictShortcutRequest(ShortcutBase shortcut, string actionName) {
      _Shortcut   = shortcut;
      _ActionName = actionName;
    }

    /// <summary>
    /// Two requests are equal when their action names match by ordinal string comparison and their
    /// shortcuts are both null or equal by ShortcutBase.Equals; any non-request object is unequal.
    /// </summary>
    public override bool Equals(object obj) {
      ConflictShortcutRequest otherRequest = obj as ConflictShortcutRequest;
      if(otherRequest == null)
        return false;
      if(ActionName != otherRequest.ActionName)
        return false;
      if(Shortcut == null)
        return otherRequest.Shortcut == null;
      return Shortcut.Equals(otherRequest.Shortcut);
    }

    public ShortcutBase Shortcut {
      get { return _Shortcut; }
      set { _Shortcut = value; }
    }

    public string ActionName {
      get { return _ActionName; }
      set { _ActionName = value; }
    }

    private ShortcutBase _Shortcut;
    private string _ActionName;
  }
}
