/*
 * Shows a smart tag in the Visual Studio editor for the code element at the caret or for the
 * selection, using text markers and a smart tag tip window. ShowSmartTag reduces the context to
 * one line and converts it to zero-based buffer coordinates. It gives up if compile-error or
 * factoid markers already cover that span, and otherwise records the stream position and length.
 * It then either creates the tip window at once, or places a factoid marker whose hover callback
 * creates the window later. As IVsSmartTagData it hands out that context and rebuilds its menu
 * from SmartTagProviders on each request; HideSmartTag, OnDismiss and menu clicks release window,
 * marker and menu.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.SolriNex.Diagnostics.General;
using DevExpress.SolriNex.Interop;
using DevExpress.SolriNex.Interop.OLE;
using static DevExpress.SolriNex.Interop.Services;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.OLE.Interop;

using DevExpress.SolriNex.Win32;
using DxHResult = DevExpress.ZenmeRix.Win32.HResult;

using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Win32;
using DevExpress.SolriNex.Menus;


namespace JalmeVo {
	class WhidbeySmartTagManager : SmartTagManagerBase,
		IVsTextMarkerClient,
		IVsTextMarkerClientAdvanced,
		IVsTextMarkerClientEx,
		IVsSmartTagData,
		IOleCommandTarget {

		/// <summary>
		/// Placed by ShowSmartTag when the window is not created at once; while non-null,
		/// ShowSmartTag fails, and only a hover over this marker creates the window.
		/// </summary>
		IVsTextLineMarker _FactoidMarker = null;
		/// <summary>
		/// While set, CreateSmartTagWindow reports success without creating another window.
		/// </summary>
		IVsSmartTagTipWindow _SmartTagWindow = null;
		/// <summary>
		/// View that received the window; CleanUpSmartTagWindow needs it to dismiss the window, so
		/// it must outlive the window.
		/// </summary>
		IVsTextViewEx _TextViewEx = null;
		/// <summary>
		/// Zero-based stream position and length from ShowSmartTag, returned unchanged by
		/// GetContextStream.
		/// </summary>
		int _ContextPosition = 0;
		int _ContextLength = 0;
		/// <summary>
		/// Bar filled in GetContextMenuInfo; emptied before each refill, on dismiss and after a
		/// successful click.
		/// </summary>
		IMenuContainer _Menu = null;
#region [ Private ]

		#region CondenseSpan
		/// <summary>
		/// A single-line span is returned as is. Otherwise the result is the first visible line
		/// that has text other than whitespace, from just after that first character to the line
		/// end. For "  foo" col is 2, so the start offset is 3. Empty comes back when no such line
		/// exists.
		/// </summary>
		SourceRange CondenseSpan(SourceRange span) {
			if(span.Height == 1)
				return span;

			for(int i = span.Start.Line; i <= span.End.Line; i++) {
				if(TextView.Lines.IsVisible(i)) {
					string text = TextView.Lines.GetText(i);
					for(int col = 0; col < text.Length; col++) {
						if(!Char.IsWhiteSpace(text[col]))
							return new SourceRange(i, col + 1, i, TextView.LengthOfLine(i));
					}
				}
			}

			return SourceRange.Empty;
		}
		#endregion

		#region GetContextSpan
		/// <summary>
		/// The range is one line or Empty. Without a selection it comes from the active parsed
		/// element. With a selection it is the last visible selected line.
		/// </summary>
		SourceRange GetContextSpan() {
			SourceRange result = SourceRange.Empty;

			if(!TextView.Selection.Exists) {
				LanguageElement element = SolriNex.Source.Active;
				if(element == null)
					return result;

				// Expressions, argument directions and parameters widen to their parent property;
				// events, statements and primitive expressions widen to their parent event. A
				// missing parent yields Empty.
				switch(element.ElementType) {
					case LanguageElementType.ArgumentDirectionExpression:
					case LanguageElementType.Expression:
					case LanguageElementType.Parameter:
						element = element.GetParentProperty();
						break;

					case LanguageElementType.Event:
					case LanguageElementType.Statement:
					case LanguageElementType.PrimitiveExpression:
						element = element.GetParentEvent();
						break;
				}
				if(element == null)
					return result;

				switch(element.ElementType) {
					case LanguageElementType.Class:
					case LanguageElementType.Delegate:
					case LanguageElementType.Enum:
					case LanguageElementType.EnumElement:
					case LanguageElementType.Interface:
					case LanguageElementType.TypeDeclaration:
					case LanguageElementType.Constructor:
					case LanguageElementType.Struct:
					case LanguageElementType.Method:
					case LanguageElementType.Property:
					case LanguageElementType.Event:
						// Declarations are marked by their name only, not their whole body.
						result = element.NameRange;
						break;


					case LanguageElementType.Variable:
						// ensure that a variable is not part of a multi-declaration expression
						if(element.Range.Height == 1) {
							// get the line text
							string line = TextDocument.GetText(element.Range);
							// get the name of the variable
							string name = element.Name;
							if(!SolriNex.StrUtil.IsNullOrEmpty(name)) {
								// The index is relative to the element's start, so a range at
								// offset 5 whose text is "  count = 0" with name "count" gives
								// columns 7 to 12.
								int index = line.IndexOf(name);
								if(index >= 0) {
									// we need to rebuild the range w/o any opening white space.
									int row = element.Range.Start.Line;
									int column = element.Range.Start.Offset + index;
									result = new SourceRange(row, column, row, column + name.Length);
								}
							}
						}

						// Falls back to the whole range when the variable spans lines or its name
						// is not found.
						if(result.IsEmpty)
							result = element.Range;
						break;

					default :
						result = element.Range;
						break;
				}

				// A multi-line result keeps its first line, from its start offset to line end, and
				// only if that line is visible.
				if(result.Height > 1) {
					int line = result.Start.Line;
					if(TextView.Lines.IsVisible(line))
						result = new SourceRange(line, result.Start.Offset, line, TextView.LengthOfLine(line));
					else
						result = SourceRange.Empty;
				}
			} else {
				result = TextView.Selection.LogicalRange;
				if(result.Height > 1) {
					int start = result.Start.Line;
					// The offset of the view's left display column on the first line is used as
					// the start column for whichever line is chosen.
					int offset = TextDocument.TabColumnToOffset(start, TextView.DisplayLeftColumn);
					int end = result.End.Line;
					// A selection ending exactly at that offset holds no text on its last line, so
					// that line is skipped.
					if(result.End.Offset == offset)
						end--;

					// Searches upward for the last visible line; if none is visible, the
					// multi-line selection range is returned unchanged.
					for(int i = end; i >= start; i--) {
						if(TextView.Lines.IsVisible(i)) {
							result = new SourceRange(i, offset, i, TextView.LengthOfLine(i));
							break;
						}
					}
				}
			}

			return result;

		}
		#endregion

		#region SpanContainsSmartTagMarkers
		/// <summary>
		/// Either a compile error or an existing factoid in the span is enough to make ShowSmartTag
		/// refuse.
		/// </summary>
		bool SpanContainsSmartTagMarkers(IVsTextLines buffer, int startLine, int startOffset, int endLine, int endOffset) {

			if(SpanContainsMarkersOfType(buffer, startLine, startOffset, endLine, endOffset, MARKERTYPE.MARKER_COMPILE_ERROR))
				return true;
			else if(SpanContainsMarkersOfType(buffer, startLine, startOffset, endLine, endOffset, (MARKERTYPE)MARKERTYPE2.MARKER_SMARTTAG_FACTOID))
				return true;

			return false;
		}
		#endregion

		#region SpanContainsMarkersOfType
		bool SpanContainsMarkersOfType(IVsTextLines buffer, int startLine, int startOffset, int endLine, int endOffset, MARKERTYPE markerType) {
			IVsEnumLineMarkers markers = null;
			// Any marker in the span is enough, since only the count being above zero matters. If
			// enumeration fails, it answers "no markers".
			int result = buffer.EnumMarkers(startLine, startOffset, endLine, endOffset, (int)markerType, (uint)ENUMMARKERFLAGS.EM_DEFAULT, out markers);
			if(HRESULT.Failed(result)) {
				Log.SendError("Could not enumerate line markers.");
				return false;
			}

			int count = 0;
			result = markers.GetCount(out count);
			if(result != HRESULT.S_OK) {
				Log.SendError("Could not get count of line markers.");
				return false;
			}

			if(count > 0)
				return true;
			return false;
		}
		#endregion

		#region CleanUpFactoidMarker
		/// <summary>
		/// The client is detached and the marker invalidated before the field is cleared, which
		/// lets ShowSmartTag place a new marker.
		/// </summary>
		void CleanUpFactoidMarker() {
			if(_FactoidMarker == null)
				return;

			_FactoidMarker.UnadviseClient();
			_FactoidMarker.Invalidate();
			_FactoidMarker = null;
		}
		#endregion

		#region CleanUpSmartTagWindow
		/// <summary>
		/// When no view is recorded the window field is left as it is.
		/// </summary>
		void CleanUpSmartTagWindow() {
			if(_SmartTagWindow == null)
				return;

			if(_TextViewEx == null)
				return;

			_TextViewEx.UpdateSmartTagWindow(_SmartTagWindow, (uint) _UPDATESMARTTAGWINDOW.UMSTW_CREATIONMODE_DISMISS);
			_SmartTagWindow = null;
		}
		#endregion

		#region GetActiveView
		/// <summary>
		/// A failed HRESULT is turned into null so callers only test for null.
		/// </summary>
		IVsTextView GetActiveView() {
			IVsTextView view = null;
			if(DxHResult.Failed(Services.VsTextManager.GetActiveView(1, null, out view)))
				view = null;
			return view;
		}
		#endregion

		#region GetBufferFromView
		IVsTextLines GetBufferFromView(IVsTextView view) {
			IVsTextLines result = null;
			if(DxHResult.Failed(view.GetBuffer(out result)))
				result = null;
			return result;
		}
		#endregion

		#region CreateFactoidMarker
		/// <summary>
		/// The marker is created with this object as its client, so hovering over it reaches
		/// OnHoverOverMarker. Null means no buffer or a failed HRESULT, both logged.
		/// </summary>
		IVsTextLineMarker CreateFactoidMarker(IVsTextLines buffer, int startLine, int startOffset, int endLine, int endOffset) {
			if(buffer == null) {
				Log.SendErrorWithStackTrace("WhidbeySmartTagManager.CreateFactoidMarker(): 'buffer' parameter is null.");
				return null;
			}
			IVsTextLineMarker[] markers = new IVsTextLineMarker[1];
			int hresult = buffer.CreateLineMarker((int)MARKERTYPE2.MARKER_SMARTTAG_FACTOID, startLine, startOffset, endLine, endOffset, (IVsTextMarkerClient) this, markers);
			IVsTextLineMarker result = markers[0];
			if(DxHResult.Failed(hresult)) {
				Log.SendErrorWithStackTrace("WhidbeySmartTagManager.CreateFactoidMarker(): Bad HRESULT (0x{0:x8}) returned from IVsTextLine.CreateLineMarker.", hresult);
				return null;
			}
			return result;
		}
		#endregion

		#region CreateSmartTagWindow
		/// <summary>
		/// The factoid marker is removed first because the window now stands in for it.
		/// </summary>
		SmartTagActionResult CreateSmartTagWindow(IVsTextView view, bool showUI) {

			if(_SmartTagWindow != null)
				return SmartTagActionResult.Success;

			CleanUpFactoidMarker();
			Guid clsid = new Guid("{5A46C6DE-1FE4-43b8-8E1E-598AE65F184A}");
			Guid riid = new Guid("{E2DECE2A-3A77-4fd3-A4B2-FA5EC4EA41D9}");
			IntPtr comptr = IntPtr.Zero;
			int hresult = Services.LocalRegistry.CreateInstance(clsid, null, ref riid, (uint)CLSCTX.CLSCTX_INPROC_SERVER, out comptr);
			if(DxHResult.Failed(hresult)) {
				Log.SendError("Could not create IVsSmartTagTipWindow instance.");
				return SmartTagActionResult.Failure;
			}

			// The wrapper keeps its own reference, so the raw pointer from CreateInstance is
			// released right away.
			_SmartTagWindow = (IVsSmartTagTipWindow) Marshal.GetObjectForIUnknown(comptr);
			Marshal.Release(comptr);
			hresult = _SmartTagWindow.SetSmartTagData(this);
			if(DxHResult.Failed(hresult)) {
				Log.SendError("Could not set IVsSmartTagData for IVsSmartTagTipWindow instance.");
				return SmartTagActionResult.Failure;
			}

			// showUI selects the most-recent creation mode, otherwise the default mode.
			hresult = ((IVsTextViewEx) view).UpdateSmartTagWindow(_SmartTagWindow, (uint) (showUI ? _UPDATESMARTTAGWINDOW.UMSTW_CREATIONMODE_MOSTRECENT : _UPDATESMARTTAGWINDOW.UMSTW_CREATIONMODE_DEFAULT));
			if(DxHResult.Failed(hresult)) {
				Log.SendError("Could not assign IVsSmartTagTipWindow instance to IVsTextView.");
				return SmartTagActionResult.Failure;
			}
			return SmartTagActionResult.Success;
		}
		#endregion

		/// <summary>
		/// Window and marker go before the item runs, and the finally block hides even when the
		/// lookup fails or Execute throws. An unknown path returns before the menu cleanup, leaving
		/// _Menu for the next GetContextMenuInfo or OnDismiss.
		/// </summary>
		void ehButton_Click(object sender, MenuButtonClickEventArgs e) {
			CleanUpSmartTagWindow();
			CleanUpFactoidMarker();
			try {
				OnAccepted();
				string descr = e.Button.DescriptionText;
				ISmartTagItem menuItem = SolriNex.SmartTags.GetSmartTagItem(descr);
				if (menuItem == null) {
					Log.SendWarning("Could not find smart tag menu item with the given path:, '{0}'", descr);
					return;
				}
				SmartTagUtils.Execute(menuItem);
			} catch (Exception ex) {
				Log.SendException(ex);
			} finally {
				this.Hide();
			}
			SmartTagUtils.CleanUpMenuItems(_Menu);
			_Menu = null;
		}

#endregion
#region [ Protected ]

		/// <summary>
		/// The view reference is dropped only after the window is dismissed, since dismissal goes
		/// through it.
		/// </summary>
		protected override SmartTagActionResult HideSmartTag() {
			CleanUpSmartTagWindow();
			CleanUpFactoidMarker();
			_TextViewEx = null;
			return SmartTagActionResult.Success;
		}

		protected override SmartTagActionResult ShowSmartTag() {

			// A pending factoid marker means a tag is already waiting, so no second one is shown.
			if(_FactoidMarker != null)
				return SmartTagActionResult.Failure;

			CleanUpSmartTagWindow();

			// get the smart tag context span
			SourceRange span = GetContextSpan();
			if(span == SourceRange.Empty)
				return SmartTagActionResult.Failure;

			// get the IVsTextView for the CR context window
			IVsTextView view = GetActiveView();
			if(view == null) {
				Log.SendError("Could not get the active IVsTextView");
				return SmartTagActionResult.Failure;
			}

			// get the IVsTextViewEx for the CR context window
			_TextViewEx = view as IVsTextViewEx;
			if(_TextViewEx == null) {
				Log.SendError("Active IVsTextView does not implement IVsTextViewEx");
				return SmartTagActionResult.Failure;
			}

			// get the underlying IVsTextLines for the CR context window
			IVsTextLines buffer = GetBufferFromView(view);
			if(buffer == null) {
				Log.SendError("Could not get underlying line buffer from actve IVsTextView.");
				return SmartTagActionResult.Failure;
			}

			int startLine = span.Start.Line - 1;
			int startOffset = span.Start.Offset - 1;
			int endLine = span.End.Line - 1;
			int endOffset = span.End.Offset - 1;

			if(SpanContainsSmartTagMarkers(buffer, startLine, startOffset, endLine, endOffset))
				return SmartTagActionResult.Failure;


			// GetStreamCoordinates returns the length and sets the position through out; both are
			// then lowered by one.
			_ContextLength = TextDocument.GetStreamCoordinates(span, out _ContextPosition);
			_ContextPosition--;
			_ContextLength--;

			// When the user is already at the span, through a selection or the mouse inside it,
			// the window appears immediately and no marker is placed.
			bool displayedFromSelection = TextView.Selection.Exists || span.Contains(TextView.GetSourcePointUnderMouse());
			if(displayedFromSelection)
				return CreateSmartTagWindow(view, showUI: false);

			_FactoidMarker = CreateFactoidMarker(buffer, startLine, startOffset, endLine, endOffset);
			// Clearing the view keeps later cleanup from dismissing through a view that never got
			// a window.
			if(_FactoidMarker == null) {
				_TextViewEx = null;
				return SmartTagActionResult.Failure;
			}

			return SmartTagActionResult.Success;
		}

#endregion
#region [ IVsTextMarkerClient ]

		int IVsTextMarkerClient.GetMarkerCommandInfo(IVsTextMarker pMarker, int iItem, string[] pbstrText, uint[] pcmdf) {
			return HRESULT.E_NOTIMPL;
		}

		void IVsTextMarkerClient.MarkerInvalidated() {
		}

		void IVsTextMarkerClient.OnAfterSpanReload() {
		}

		void IVsTextMarkerClient.OnBufferSave(string pszFileName) {
		}

		void IVsTextMarkerClient.OnBeforeBufferClose() {
		}

		int IVsTextMarkerClient.ExecMarkerCommand(IVsTextMarker pMarker, int iItem) {
			return HRESULT.E_NOTIMPL;
		}

		int IVsTextMarkerClient.OnAfterMarkerChange(IVsTextMarker pMarker) {
			return HRESULT.S_OK;
		}

		int IVsTextMarkerClient.GetTipText(IVsTextMarker pMarker, string[] pbstrText) {
			return HRESULT.S_OK;
		}

#endregion
#region [ IVsTextMarkerClientAdvanced ]
		int IVsTextMarkerClientAdvanced.OnMarkerTextChanged(IVsTextMarker pMarker) {
			return HRESULT.S_OK;
		}

#endregion
#region [ IVsTextMarkerClientEx ]
		int IVsTextMarkerClientEx.MarkerInvalidated(IVsTextLines pBuffer, IVsTextMarker pMarker) {
			return HRESULT.S_OK;
		}

		/// <summary>
		/// Only hovers over this object's own factoid marker create the window; a nonzero fShowUI
		/// selects the most-recent creation mode.
		/// </summary>
		int IVsTextMarkerClientEx.OnHoverOverMarker(IVsTextView pView, IVsTextMarker pMarker, int fShowUI) {
			if(pView == null)
				return HRESULT.E_UNEXPECTED;

			if(pMarker != _FactoidMarker)
				return HRESULT.E_UNEXPECTED;

			if(CreateSmartTagWindow(pView, fShowUI != 0) == SmartTagActionResult.Failure)
				return HRESULT.E_FAIL;
			return HRESULT.S_OK;
		}

#endregion
#region [ IVsSmartTagData ]

		int IVsSmartTagData.GetContextStream(out int piPos, out int piLength) {
			piPos = _ContextPosition;
			piLength = _ContextLength;
			return HRESULT.S_OK;
		}

		/// <summary>
		/// The shell is given this object as command target. Each call empties the previous bar and
		/// rebuilds it from SmartTagProviders with ehButton_Click as the click handler.
		/// </summary>
		int IVsSmartTagData.GetContextMenuInfo(out Guid guidID, out int nMenuID, out IOleCommandTarget pCmdTarget) {
			guidID = new Guid(SmartTagConstants.guidZenmeRixPkg);
			nMenuID = SmartTagConstants.IDM_ST_ZENMERIX;
			pCmdTarget = this;
			if (_Menu != null) {
				SmartTagUtils.CleanUpMenuItems(_Menu);
				_Menu = null;
			}
			_Menu = SolriNex.Menus.Bars[SmartTagConstants.SmartTagMenuName];
			SmartTagUtils.AddMenuItems(_Menu, SmartTagProviders, false, new MenuButtonClickEventHandler(ehButton_Click));
			return HRESULT.S_OK;
		}

		int IVsSmartTagData.GetImageIndex(out int piIndex) {
			piIndex = 2;
			return HRESULT.S_OK;
		}

		int IVsSmartTagData.GetTimerInterval(out int piTime) {
			piTime = 0;
			return HRESULT.E_NOTIMPL;
		}

		/// <summary>
		/// The window is forgotten, not dismissed again through the view, then Hide runs the base
		/// hide logic.
		/// </summary>
		int IVsSmartTagData.OnDismiss() {
			if (_Menu != null) {
				SmartTagUtils.CleanUpMenuItems(_Menu);
				_Menu = null;
			}
			_SmartTagWindow = null;
			this.Hide();
			return HRESULT.S_OK;
		}

		int IVsSmartTagData.IsLeftJustified(out int pfIsLeftJustified) {
			pfIsLeftJustified = 1;
			return HRESULT.S_OK;
		}

		int IVsSmartTagData.OnInvocation() {
			return HRESULT.S_OK;
		}

		int IVsSmartTagData.GetTipText(out string pbstrTipText) {
			pbstrTipText = null;
			return HRESULT.E_NOTIMPL;
		}

		int IVsSmartTagData.UpdateView() {
			return HRESULT.S_OK;
		}

#endregion
#region [ IOLECommandTarget ]

		/// <summary>
		/// Execute returning false is reported to the shell as a cancelled command.
		/// </summary>
		int ExecuteVSRefactoring(VSRefactoring refactoring) {
			if (refactoring.Execute())
				return HRESULT.S_OK;
			else
				return HRESULT.OLECMDERR_E_CANCELED;
		}

		/// <summary>
		/// Only two command groups are handled: two ids in the rename group, and ids 1550 to 1556
		/// in the refactoring group, each mapped to one refactoring class. Anything else returns
		/// E_NOTIMPL.
		/// </summary>
		int IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut) {

			if (VsRenameCommand.RenameGuid == pguidCmdGroup) {
				if (nCmdID == 1550 ||
					nCmdID == 452) {
					if (VsRenameCommand.Execute())
						return HRESULT.S_OK;
					else
						return HRESULT.OLECMDERR_E_CANCELED;
				}
			}
			if (VSRefactoring.CommandGUID == pguidCmdGroup) {
				switch (nCmdID) {
					case 1550: return ExecuteVSRefactoring(new VSRefactorRename());
					case 1551: return ExecuteVSRefactoring(new VSRefactorExtractMethod());
					case 1552: return ExecuteVSRefactoring(new VSRefactorEncapsulateField());
					case 1553: return ExecuteVSRefactoring(new VSRefactorExtractInterface());
					case 1554: return ExecuteVSRefactoring(new VSRefactorPromoteLocalVariable());
					case 1555: return ExecuteVSRefactoring(new VSRefactorRemoveParameters());
					case 1556: return ExecuteVSRefactoring(new VSRefactorReorderParameters());
				}
			}
			return HRESULT.E_NOTIMPL;
		}

		/// <summary>
		/// Returns E_NOTIMPL for every command, so no status is reported.
		/// </summary>
		int IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText) {
			return HRESULT.E_NOTIMPL;
		}

#endregion
	}

#region [ TagConstants ]
	/// <summary>
	/// Holds the package guid, menu id and bar names used when building the smart tag menu; the
	/// private constructor stops instances.
	/// </summary>
	public sealed class SmartTagConstants {
		const string PKG_Refactor = "02BD4ECB-C032-4ced-B3C1-51AD29309225";
		const int IDM_ST_REFACTOR = 257;

		// The following constants are not defined in the Whidbey SDK
		public const string guidZenmeRixPkg = "BD359A86-BF88-4c4e-A7D2-6CDDA36C3B79";
		/// <summary>
		/// Paired with guidZenmeRixPkg as the menu identity returned from GetContextMenuInfo.
		/// </summary>
		public const int IDM_ST_ZENMERIX = 288;

		/// <summary>
		/// Name of the menu bar that GetContextMenuInfo fills with provider items.
		/// </summary>
		public const string SmartTagMenuName = "ZenmeRixSmartTag";
		public const string ContextMenuName = "ZenmeRixContextMenu";
		public const string ContextMenuCaption = "ZenmeRix";

		private SmartTagConstants() {
			//
			// This is a constants class and should never be instantiated
			//
		}
	} 
#endregion
}
