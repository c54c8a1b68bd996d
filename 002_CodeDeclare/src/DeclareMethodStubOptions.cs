using DevExpress.SolriNex.Core;

namespace Code_Declare
{
	/// <summary>
	/// Where the declare method plug-in puts new methods, read from the create method stub page's
	/// storage (Refactor_CreateMethodStub's options page writes it under the same keys).
	/// </summary>
	public class DeclareMethodStubOptions
	{
		const string STR_Section = "General";
		const string STR_MethodPosition = "MethodPosition";

		MemberPosition _MethodPosition = MemberPosition.UsePicker;

		public static DeclareMethodStubOptions LoadFrom(DecoupledStorage storage)
		{
			DeclareMethodStubOptions result = new DeclareMethodStubOptions();
			if (storage != null)
				result._MethodPosition = storage.ReadEnum<MemberPosition>(STR_Section, STR_MethodPosition, result._MethodPosition);
			return result;
		}

		public MemberPosition MethodPosition
		{
			get { return _MethodPosition; }
		}
	}
}
