/*
 * Opens an ASPX page with a single TextBox, places the caret on its tag, and runs the Add
 * Validator provider with its plug-in through CodeProviderJobs.With. The test picks
 * RequiredFieldValidator from the submenu and compares the whole buffer.
 */
using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class AddValidatorPlugInTests
	{
		// Add Validator, on an input control, writes the validator picked after the control, validating it.
		[Fact]
		public void TheValidatorPickedValidatesTheControl()
		{
			HostSession.Run("Validator.aspx", "<html>\n<body>\n<form id=\"form1\" runat=\"server\">\n<asp:TextBox ID=\"TextBox1\" runat=\"server\" />\n</form>\n</body>\n</html>\n", AddValidator);
		}
		static void AddValidator()
		{
			CodeProviderJobs.With(() =>
			{
				HostSession.CaretAt("asp:TextBox", 2);
				ContentProvider provider = Nex.CodeMod.Get("Add Validator");
				// The provider has to be available at this caret before it is used.
				Assert.Contains(provider, Nex.CodeMod.AvailableProviders);
				((ISmartTagItem)provider.GetSubMenuItem("RequiredFieldValidator")).Execute();
				// The validator is written right after the TextBox's "/>" on the same line, with
				// id RequiredFieldValidator1, ControlToValidate set to TextBox1 and the type's
				// name as the ErrorMessage.
				Assert.Equal("<html>\n<body>\n<form id=\"form1\" runat=\"server\">\n<asp:TextBox ID=\"TextBox1\" runat=\"server\" /><asp:RequiredFieldValidator id=\"RequiredFieldValidator1\" ControlToValidate=\"TextBox1\" ErrorMessage=\"RequiredFieldValidator\" runat=\"server\" />\n</form>\n</body>\n</html>\n", HostSession.Document.Buffer.Text);
			}, new global::Refactor_AddValidator.Refactor_AddValidator());
		}
	}
}
