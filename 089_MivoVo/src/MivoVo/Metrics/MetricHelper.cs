using System;
using System.Collections;

using DevExpress.SolriNex.StructuralParser;

namespace MivoVo.Metrics {
	/// <summary>
	/// What the metrics share: a type's members picked by their kind.
	/// </summary>
	public static class MetricHelper {
		/// <summary>
		/// The elements whose kind (LanguageElementType) is one of elementsTypes, in their order.
		/// </summary>
		public static ArrayList GetElementsListByElementsTypes(IEnumerable elements, IList elementsTypes) {
			ArrayList result = new ArrayList();
			if(elements == null || elementsTypes == null)
				return result;
			foreach(object item in elements) {
				IElement element = item as IElement;
				if(element != null && elementsTypes.Contains(element.ElementType))
					result.Add(element);
			}
			return result;
		}
	}
}
