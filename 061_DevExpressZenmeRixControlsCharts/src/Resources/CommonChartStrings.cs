/*
 * Identifies the shared chart messages that an IChartStringResourceProvider turns into text;
 * LastCommonChartStringId repeats the final member's value to mark the end of the range.
 */
using DevExpress.ZenmeRix.Controls.Charts.Native;

namespace DevExpress.ZenmeRix.Controls.Charts.Resources {
	public enum CommonChartStringId {
		DefaultMinValue,
		DefaultMaxValue,
		MsgIncorrectPropertyValue,
		MsgMinMaxDifferentTypes,
		MsgIncorrectAxisRange,
		MsgIncorrectAxisRangeMinValue,
		MsgIncorrectAxisRangeMaxValue,
		MsgIncorrectAxisRangeMinValueInternal,
		MsgIncorrectAxisRangeMaxValueInternal,
		LastCommonChartStringId = MsgIncorrectAxisRangeMaxValueInternal
	}
	public interface IChartStringResourceProvider {
		string GetString(CommonChartStringId id); 
	}
}
