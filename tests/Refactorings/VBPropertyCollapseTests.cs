/*
 * Runs the HideAllProperties action on a VB class with a field and a property that only returns
 * and sets it. The test then reads the hidden regions back through the editor's hidden text
 * manager and checks that exactly one was made, with its span and state.
 */
using DevExpress.ZenmeRix.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.Refactorings
{
	public class VBPropertyCollapseTests
	{
		// Hide All Properties folds a field and the property after it that only returns and sets it into one
		// collapsed region, from the field to the property's end.
		[Fact]
		public void AFieldAndItsSimplePropertyFoldIntoOneCollapsedRegion()
		{
			HostSession.Run("Person.vb", "Public Class Person\r\n    Private _name As String\r\n    Public Property Name() As String\r\n        Get\r\n            Return _name\r\n        End Get\r\n        Set(ByVal value As String)\r\n            _name = value\r\n        End Set\r\n    End Property\r\nEnd Class\r\n", HideAll);
		}
		static void HideAll()
		{
			DevExpress.SolriNex.Core.SolriNex.Actions.Get("HideAllProperties").DoExecute();
			IVsHiddenTextSession session;
			// A return value of 0 means the manager found a hidden text session for the buffer.
			Assert.Equal(0, VisualStudioServices.VsHiddenTextManager.GetHiddenTextSession(HostSession.Document.Buffer, out session));
			IVsEnumHiddenRegions regions;
			session.EnumHiddenRegions((uint)FIND_HIDDEN_REGION_FLAGS.FHR_ALL_REGIONS, System.IntPtr.Zero, null, out regions);
			// There is room for two regions, so a second region would show in count, and the test
			// expects 1.
			IVsHiddenRegion[] found = new IVsHiddenRegion[2];
			uint count, state;
			regions.Next(2, found, out count);
			Assert.Equal(1u, count);
			TextSpan[] span = new TextSpan[1];
			found[0].GetSpan(span);
			Assert.Equal(new[] { 1, 4, 9, 16 }, new[] { span[0].iStartLine, span[0].iStartIndex, span[0].iEndLine, span[0].iEndIndex });
			found[0].GetState(out state);
			// hrsDefault carries no expanded flag, so the region is collapsed.
			Assert.Equal((uint)HIDDEN_REGION_STATE.hrsDefault, state);
		}
	}
}
