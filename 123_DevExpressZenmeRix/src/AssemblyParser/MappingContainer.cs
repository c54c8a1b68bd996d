/*
 * Holds a start and end pair of unsigned values as public fields.
 */
using System;

namespace DevExpress.ZenmeRix.AssemblyParser {
	internal class MappingContainer {
		public UInt32 Start;
		public UInt32 End;
		public MappingContainer(UInt32 start, UInt32 end) {
			Start = start;
			End = end;
		}
	}
}
