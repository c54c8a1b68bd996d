using System;
using System.Collections;

using DevExpress.SolriNex.StructuralParser;

namespace MivoVo.Metrics {
	public abstract partial class LackCohesionOfMethods {
		static readonly IList _MethodElementsTypes = Array.AsReadOnly(new LanguageElementType[] {
			LanguageElementType.Method, LanguageElementType.Property });
		static readonly IList _CommonElementsTypes = Array.AsReadOnly(new LanguageElementType[] {
			LanguageElementType.Variable, LanguageElementType.InitializedVariable });

		/// <summary>
		/// The kinds of member whose cohesion is measured: methods and properties.
		/// </summary>
		public static IList MethodElementsTypes {
			get { return _MethodElementsTypes; }
		}
		/// <summary>
		/// The kinds of member the methods share: the fields.
		/// </summary>
		public static IList CommonElementsTypes {
			get { return _CommonElementsTypes; }
		}
	}
}
