/*
 * Stores a source range with an integer token type, where the value -1 marks the block as unknown.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser {
	public class TokenBlock {
		int _Type;
		SourceRange _Range;

		public TokenBlock(SourceRange range, int type) {
			_Range = range;
			_Type = type;
		}

		public SourceRange Range {
			get {
				return _Range;
			}
		}

		public int Type {
			get {
				return _Type;
			}
		}

		public bool IsUnknown {
			get {
				return _Type == -1;
			}
		}
	}
}
