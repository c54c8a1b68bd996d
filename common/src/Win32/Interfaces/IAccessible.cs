/*
 * Lets managed code call a native object's Active Accessibility COM interface directly. COM binds
 * these calls by vtable slot, so the methods must keep this order and these signatures; their
 * names play no part in the binding. With PreserveSig each call returns its HRESULT instead of
 * throwing. A caller must test that result before using the out values: a negative one is a
 * failure, and S_FALSE is a success that gives nothing.
 */
using System.Runtime.InteropServices;

namespace DevExpress.SolriNex.Win32.Interfaces
{
  /// <summary>
  /// The Active Accessibility interface of a host's menu or menu item, in its vtable order, each
  /// call giving its HRESULT.
  /// </summary>
  [ComImport, Guid("618736E0-3C3D-11CF-810C-00AA00389B71"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAccessible
  {
    [PreserveSig] int get_accParent([MarshalAs(UnmanagedType.IDispatch)] out object parent);
    [PreserveSig] int get_accChildCount(out int count);
    [PreserveSig] int get_accChild(object child, [MarshalAs(UnmanagedType.IDispatch)] out object dispatch);
    /// <summary>
    /// The child argument is a VARIANT: CHILDID_SELF (0) means the object itself, and a positive
    /// number picks a simple child by its one-based index.
    /// </summary>
    [PreserveSig] int accName(object child, [MarshalAs(UnmanagedType.BStr)] out string name);
    [PreserveSig] int get_accValue(object child, [MarshalAs(UnmanagedType.BStr)] out string value);
    [PreserveSig] int accDescription(object child, [MarshalAs(UnmanagedType.BStr)] out string description);
    [PreserveSig] int get_accRole(object child, out object role);
    [PreserveSig] int get_accState(object child, out object state);
    [PreserveSig] int get_accHelp(object child, [MarshalAs(UnmanagedType.BStr)] out string help);
    [PreserveSig] int get_accHelpTopic([MarshalAs(UnmanagedType.BStr)] out string helpFile, object child, out int topic);
    [PreserveSig] int get_accKeyboardShortcut(object child, [MarshalAs(UnmanagedType.BStr)] out string shortcut);
    [PreserveSig] int get_accFocus(out object child);
    [PreserveSig] int get_accSelection(out object children);
    [PreserveSig] int get_accDefaultAction(object child, [MarshalAs(UnmanagedType.BStr)] out string action);
    [PreserveSig] int accSelect(int flags, object child);
    /// <summary>
    /// Gives the location in screen coordinates, as a width and height rather than as right and
    /// bottom edges.
    /// </summary>
    [PreserveSig] int accLocation(out int left, out int top, out int width, out int height, object child);
    [PreserveSig] int accNavigate(int direction, object start, out object endUpAt);
    [PreserveSig] int accHitTest(int left, int top, out object child);
    [PreserveSig] int accDoDefaultAction(object child);
    [PreserveSig] int put_accName(object child, [MarshalAs(UnmanagedType.BStr)] string name);
    [PreserveSig] int put_accValue(object child, [MarshalAs(UnmanagedType.BStr)] string value);
  }
}
