/*
 * Binds the host's automation Window through COM with PreserveSig, so a failing call returns a
 * negative HRESULT instead of raising a COMException. Getters fill an out parameter and setters
 * carry a Set prefix; an out value is only meaningful when the returned HRESULT is zero or
 * positive.
 */
using System;
using System.Runtime.InteropServices;

namespace DevExpress.SolriNex.Interop.EnvDTE
{
  /// <summary>
  /// The host's automation Window with each call giving its HRESULT instead of throwing: the
  /// members of global::EnvDTE.Window in their vtable order, up to the ones the core asks
  /// (Object and Document).
  /// </summary>
  [ComImport, Guid("0BEAB46B-4C07-4F94-A8D7-1626020E4E53"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface Window
  {
    /// <summary>
    /// InterfaceIsDual places these slots after IUnknown and IDispatch, and the slots follow
    /// declaration order, so adding, removing or reordering any member here makes every later call
    /// land on a different host method.
    /// </summary>
    [PreserveSig] int Collection([MarshalAs(UnmanagedType.IDispatch)] out object windows);
    [PreserveSig] int Visible(out bool visible);
    [PreserveSig] int SetVisible(bool visible);
    [PreserveSig] int Left(out int left);
    [PreserveSig] int SetLeft(int left);
    [PreserveSig] int Top(out int top);
    [PreserveSig] int SetTop(int top);
    [PreserveSig] int Width(out int width);
    [PreserveSig] int SetWidth(int width);
    [PreserveSig] int Height(out int height);
    [PreserveSig] int SetHeight(int height);
    [PreserveSig] int WindowState(out int state);
    [PreserveSig] int SetWindowState(int state);
    [PreserveSig] int SetFocus();
    [PreserveSig] int Type(out int type);
    [PreserveSig] int SetKind(int kind);
    [PreserveSig] int LinkedWindows([MarshalAs(UnmanagedType.IDispatch)] out object windows);
    [PreserveSig] int LinkedWindowFrame([MarshalAs(UnmanagedType.IDispatch)] out object frame);
    [PreserveSig] int Detach();
    [PreserveSig] int Attach(IntPtr windowHandle);
    [PreserveSig] int HWnd(out IntPtr handle);
    [PreserveSig] int Kind([MarshalAs(UnmanagedType.BStr)] out string kind);
    [PreserveSig] int ObjectKind([MarshalAs(UnmanagedType.BStr)] out string kind);
    /// <summary>
    /// Object and Document come back as IDispatch-marshalled objects; check the HRESULT first, then
    /// cast or query them for the interface needed.
    /// </summary>
    [PreserveSig] int Object([MarshalAs(UnmanagedType.IDispatch)] out object value);
    [PreserveSig] int DocumentData([MarshalAs(UnmanagedType.BStr)] string whichData, [MarshalAs(UnmanagedType.IDispatch)] out object data);
    [PreserveSig] int ProjectItem([MarshalAs(UnmanagedType.IDispatch)] out object item);
    [PreserveSig] int Project([MarshalAs(UnmanagedType.IDispatch)] out object project);
    [PreserveSig] int DTE([MarshalAs(UnmanagedType.IDispatch)] out object dte);
    [PreserveSig] int Document([MarshalAs(UnmanagedType.IDispatch)] out object document);
  }
}
