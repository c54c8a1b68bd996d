using System;
using DevExpress.ZenmeRix.Win32;
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Represents a collapsible region which can be displayed in the code editor's left margin.
	/// </summary>
	public class CollapsibleRegion : ICollapsibleRegion
	{
		/// <summary>
		/// Wraps one editor hidden region. A null region is rejected here, so the wrapper always
		/// starts with a live handle.
		/// </summary>
		internal CollapsibleRegion(IVsHiddenRegion region)
		{
			if (region == null)
				throw new ArgumentNullException("region");
			_VsHiddenRegion = region; 
		}

		internal IVsTextLines BaseBuffer
		{
			get
			{
				IVsTextLines vsBuffer;
				// A failed HRESULT yields null instead of an exception, so TextDocument can get a
				// null buffer.
				int hr = VsHiddenRegion.GetBaseBuffer(out vsBuffer);
                if (HResult.Failed(hr))
                    return null;
                return vsBuffer;
			}
		}
		IVsHiddenRegion _VsHiddenRegion;
		internal IVsHiddenRegion VsHiddenRegion
		{
			get
			{
				// A null handle is treated as a disposed wrapper, so every member that goes
				// through this property throws ObjectDisposedException instead of a null
				// reference.
				if (_VsHiddenRegion == null)
					throw new ObjectDisposedException("VsHiddenRegion");
				return _VsHiddenRegion; 
			}
		}
		private HIDDEN_REGION_STATE GetState()
		{
			uint state;
			int hr = VsHiddenRegion.GetState(out state);
			if(HResult.Failed(hr))
				System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(hr);
			// The raw uint is cast straight to the enum; no check is made that the value is a
			// defined member.
			return (HIDDEN_REGION_STATE)state; 
		}
		
		/// <summary>
		/// Collapses the region. If <paramref name="undoable"/> is true, the command can be undone.
		/// </summary>
		public void Collapse(bool undoable)
		{
			if (Collapsed) return;
			// In this wrapper hrsDefault means collapsed. The second argument passes 0 when
			// undoable and 1 when not, which is the reverse of the bool.
			VsHiddenRegion.SetState((uint)HIDDEN_REGION_STATE.hrsDefault, undoable ? 0U : 1U);
		}
		
		/// <summary>
		/// Collapses the region. The command can be undone.
		/// </summary>
		public void Collapse()
		{
			Collapse(true);
		}
		
		/// <summary>
		/// Expands the region. If <paramref name="undoable"/> is true, the command can be undone.
		/// </summary>
		public void Expand(bool undoable)
		{
			// Returning early when already expanded means the call records nothing, so no undo
			// step is added.
			if (Expanded) return;
			VsHiddenRegion.SetState((uint)HIDDEN_REGION_STATE.hrsExpanded, undoable ? 0U : 1U);
		} 

		/// <summary>
		/// Expands the region. The command can be undone.
		/// </summary>
		public void Expand()
		{
			Expand(true);
		}

		/// <summary>
		/// Gets or sets whether the region is collapsed.
		/// </summary>
		public bool Collapsed
		{
			get { return GetState() == HIDDEN_REGION_STATE.hrsDefault; }
			set 
			{
				if (value)
				{
					// Collapse() is always undoable, so setting this property cannot make a
					// non-undoable change.
					if (GetState() != HIDDEN_REGION_STATE.hrsDefault)
						Collapse();
				}
				else
				{
					if (GetState() != HIDDEN_REGION_STATE.hrsExpanded)
						Expand();
				}
			}
		}
		
		/// <summary>
		/// Gets or sets whether the region is expanded.
		/// </summary>
		public bool Expanded
		{
			get { return GetState() == HIDDEN_REGION_STATE.hrsExpanded; }
			set
			{
				if (value)
				{
					if (GetState() != HIDDEN_REGION_STATE.hrsExpanded)
						Expand();
				}
				else
				{
					if (GetState() != HIDDEN_REGION_STATE.hrsDefault)
						Collapse();
				}
			}
		}
		
		/// <summary>
		/// Gets whether the region is valid.
		/// </summary>
		public bool IsValid
		{
			// IsValid returns an HRESULT, and only S_OK (0) counts as valid; S_FALSE (1) counts as
			// invalid.
			get { return VsHiddenRegion.IsValid() == 0; }
		}

		/// <summary>
		/// Gets the source range containing this region.
		/// </summary>
		public SourceRange Range
		{
			get
			{
				TextSpan[] spans = new TextSpan[1];
				// GetSpan runs again on failure just to get the HRESULT to throw.
				if (HResult.Failed(VsHiddenRegion.GetSpan(spans)))
					System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(VsHiddenRegion.GetSpan(spans));
				// The editor's span is zero-based and SourceRange is one-based, so every value
				// gets 1 added. For example, editor line 0, column 4 becomes 1,5.
				return new SourceRange(spans[0].iStartLine + 1, spans[0].iStartIndex + 1, spans[0].iEndLine + 1, spans[0].iEndIndex + 1);
			}
		}

		/// <summary>
		/// Gets or sets the text of this region's banner.
		/// </summary>
		public string Text
		{
			get
			{
				string result;
                if (HResult.Failed(VsHiddenRegion.GetBanner(out result)))
                    return null;
				return result;
            }
			set
			{
				VsHiddenRegion.SetBanner(value);
			}
		}

		/// <summary>
		/// Gets the TextDocument that contains this region.
		/// </summary>
		public TextDocument TextDocument
		{
			get 
			{
				return SolriNex.Documents.FindTextDocument(BaseBuffer); 
			}
		}
	}
}
