using DevExpress.Refactor.Core;
using DevExpress.SolriNex.Core;

namespace Refactor_CreateMethodStub
{
	/// <summary>
	/// The create method stub settings that the options page shows and the plug-in reads: where
	/// the stub goes, and whether smart paste offers stubs. Code_Declare reads the same keys.
	/// </summary>
	public class DeclareMethodStubOptions
	{
		const string STR_Section = "General";
		const string STR_MethodPosition = "MethodPosition";
		const string STR_EnableSmartPaste = "EnableSmartPaste";

		MemberPosition _MethodPosition = MemberPosition.UsePicker;
		bool _EnableSmartPaste = true;

		public static DeclareMethodStubOptions LoadFrom(DecoupledStorage storage)
		{
			DeclareMethodStubOptions result = Default;
			if (storage == null)
				return result;
			result.MethodPosition = storage.ReadEnum<MemberPosition>(STR_Section, STR_MethodPosition, result.MethodPosition);
			result.EnableSmartPaste = storage.ReadBoolean(STR_Section, STR_EnableSmartPaste, result.EnableSmartPaste);
			return result;
		}

		public void Save(DecoupledStorage storage)
		{
			if (storage == null)
				return;
			storage.WriteEnum(STR_Section, STR_MethodPosition, MethodPosition);
			storage.WriteBoolean(STR_Section, STR_EnableSmartPaste, EnableSmartPaste);
		}

		public static DeclareMethodStubOptions Default
		{
			get { return new DeclareMethodStubOptions(); }
		}

		public MemberPosition MethodPosition
		{
			get { return _MethodPosition; }
			set { _MethodPosition = value; }
		}
		public bool EnableSmartPaste
		{
			get { return _EnableSmartPaste; }
			set { _EnableSmartPaste = value; }
		}
	}
}
