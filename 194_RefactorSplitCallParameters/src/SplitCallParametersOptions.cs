using DevExpress.SolriNex.Core;

namespace Refactor_SplitCallParameters
{
	/// <summary>
	/// The split parameters settings that the options page shows and the plug-in reads: how the
	/// split parameters line up, how many a call needs before it can be split, and whether the
	/// first one moves to a line of its own. The defaults are the page's designer values.
	/// </summary>
	public class SplitCallParametersOptions
	{
		const string STR_Section = "General";
		const string STR_ParameterAlignment = "ParameterAlignment";
		const string STR_ParamsCount = "ParamsCount";
		const string STR_IndentFirst = "IndentFirst";

		ParameterAlignment _ParameterAlignment = ParameterAlignment.WithMethod;
		int _ParamsCount = 2;
		bool _IndentFirst;

		public static SplitCallParametersOptions LoadFrom(DecoupledStorage storage)
		{
			SplitCallParametersOptions result = Default;
			if (storage == null)
				return result;
			result.ParameterAlignment = storage.ReadEnum<ParameterAlignment>(STR_Section, STR_ParameterAlignment, result.ParameterAlignment);
			result.ParamsCount = storage.ReadInt32(STR_Section, STR_ParamsCount, result.ParamsCount);
			result.IndentFirst = storage.ReadBoolean(STR_Section, STR_IndentFirst, result.IndentFirst);
			return result;
		}

		public void Save(DecoupledStorage storage)
		{
			if (storage == null)
				return;
			storage.WriteEnum(STR_Section, STR_ParameterAlignment, ParameterAlignment);
			storage.WriteInt32(STR_Section, STR_ParamsCount, ParamsCount);
			storage.WriteBoolean(STR_Section, STR_IndentFirst, IndentFirst);
		}

		public static SplitCallParametersOptions Default
		{
			get { return new SplitCallParametersOptions(); }
		}

		public ParameterAlignment ParameterAlignment
		{
			get { return _ParameterAlignment; }
			set { _ParameterAlignment = value; }
		}
		public int ParamsCount
		{
			get { return _ParamsCount; }
			set { _ParamsCount = value; }
		}
		public bool IndentFirst
		{
			get { return _IndentFirst; }
			set { _IndentFirst = value; }
		}
	}
}
