/*
 * Declares a node-range check delegate and the three parsing modes.
 */
using System.Collections;

namespace SolnoLia {
	internal delegate bool NodesCheck(IList nodes, int startIndex, int endIndex);

	public enum ParsingMode { Incremental, Full, None };
}
