 
/*
 * Counts the descendant types of a type declaration, searching the active solution or a given
 * scope, and returns 0 when the type, solution or descendant array is null.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace MivoVo.Metrics
{
	public static class NumberOfChildren {

		public static int GetValue(TypeDeclaration type) {
			if(type == null)
				return 0;
			IElement search = SolriNex.Source.ActiveSolution;
			if(search == null)
				return 0;
			return GetValue(type, search);
		}
		internal static int GetValue(TypeDeclaration type, IElement scope) {
			if(type == null)
				return 0;
			ITypeElement[] descendants = type.GetDescendants(scope);
			if(descendants == null)
				return 0;
			return descendants.Length;
		}
	}
}
