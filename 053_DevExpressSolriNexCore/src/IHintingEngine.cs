/*
 * Exposes the hint settings through a single read-only property.
 */
namespace DevExpress.SolriNex.Core
{
	public interface IHintingEngine
	{
		HintSettings Settings { get; }
	}
}
