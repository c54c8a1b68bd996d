/*
 * Orders language elements for sorting: kinds with a higher weight come first (types, variables,
 * methods, properties, events, then everything else), abstract elements precede non-abstract ones
 * of the same weight, and ties fall back to name order.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_MoveMembers {
	public class LanguageElementTypeComparer : IComparer {
		#region IComparer Members
		public int Compare(object x, object y) {
			LanguageElement xElement = x as LanguageElement;
			LanguageElement yElement = y as LanguageElement;
			// If either argument is not a LanguageElement, the two compare as equal.
			if ((xElement == null) || (yElement == null))
				return 0;
			int xWeight = GetElementWeight(xElement);
			int yWeight = GetElementWeight(yElement);
			if (xWeight == yWeight) {
				bool xIsAbstract = IsAbstract(xElement);
				bool yIsAbstract = IsAbstract(yElement);
				if (xIsAbstract == yIsAbstract)
					return String.Compare(xElement.Name, yElement.Name);
				else
					if (xIsAbstract)
						return -1;
					else
						return 1;
			}
			else {
				// Higher weight sorts earlier: a TypeDeclaration (5) against a Method (3) returns
				// -1.
				if (xWeight > yWeight)
					return -1;
				else
					return 1;
			}
		}
		#endregion

		bool IsAbstract(LanguageElement xElement) {
			AccessSpecifiedElement access = xElement as AccessSpecifiedElement;
			return (access != null && access.IsAbstract);
		}

		int	GetElementWeight(LanguageElement xElement) {
			if (xElement is TypeDeclaration)
				return 5;

			if (xElement is BaseVariable)
				return 4;
		
			if (xElement is Method)
				return 3;

			if (xElement is Property)
				return 2;

			if (xElement is Event)
				return 1;

			return 0;
		}
	
	}
}
