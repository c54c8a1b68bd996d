/*
 * Declares a code metric computed as an int per LanguageElement, with a validity check, warning
 * threshold, comparer, and settable calculation option and goal.
 */
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	public interface ICodeMetricProvider
	{
		string Description{get;}
		string DisplayName{get;}
		CalculateOption CalculateOption{get;set;}
		MetricGoal MetricGoal{get;set;}
		IComparer Comparer{get;}
		int WarningValue{get;}
		string Name{get;}
		int GetValue(LanguageElement element);
		bool IsValidMetric(LanguageElement element);
	}
}
