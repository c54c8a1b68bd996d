/*
 * Base for parsed elements that can carry generic type parameters. It owns one collection, created
 * empty along with the object, and exposes it two ways: as the concrete collection for adding
 * entries and through the generic-element interface for readers.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using System;

	[Serializable]
	internal class CommonElementWithTypeParameters : CommonVisibilityElement, IGenericElement, IElement
	{
		private CommonTypeParameterCollection _TypeParameters = new CommonTypeParameterCollection();
		
		public CommonElementWithTypeParameters(string name, LanguageElementType elementType) : base(name, elementType) {
		}

		public CommonTypeParameterCollection TypeParameters
		{
			get { return _TypeParameters; }
		}

		ITypeParameterCollection IGenericElement.TypeParameters
		{
			get { return _TypeParameters; }
		}

		/// <summary>
		/// Template and activation are fixed, so generic status depends only on the parameter
		/// count.
		/// </summary>
		IGenericElement IGenericElement.GenericTemplate
		{
			get { return null; }
		}

		bool IGenericElement.IsActivatedGeneric
		{
			get { return false; }
		}

		/// <summary>
		/// Reported true when TypeParameters holds entries.
		/// </summary>
		bool IGenericElement.IsGeneric
		{
			get { return _TypeParameters.Count > 0; }
		}


	}
}
