/*
 * Collects two separate lists of unsigned values, one filled through AddEventsOrProperties and one
 * through AddSemantics.
 */
using System.Collections.Generic;


namespace DevExpress.ZenmeRix.AssemblyParser {
	internal class MethodSemanticsContainer {
		List<uint> _EventsOrProperties = new List<uint>();
		List<uint> _Semantics = new List<uint>();

		internal void AddEventsOrProperties(uint eventOrProperty) {
			_EventsOrProperties.Add(eventOrProperty);
		}

		internal void AddSemantics(uint association) {
			_Semantics.Add(association);
		}

		/// <summary>
		/// Hands out the live lists rather than copies, so any change the caller makes shows up in
		/// this container.
		/// </summary>
		internal void GetMethodSemanticsValues(out List<uint> semanticsFlag, out List<uint> eventsOrProperties) {
			semanticsFlag = _Semantics;
			eventsOrProperties = _EventsOrProperties;
		}
	}
}
