using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A list of elements whose items read as LanguageElement: the base of the element and
	/// expression lists (a for loop's initializers and incrementors).
	/// </summary>
	[Serializable]
	public class LanguageElementList : LanguageElementCollectionBase
	{
		protected override NodeList CreateInstance()
		{
			return new LanguageElementList();
		}

		public new LanguageElement this[int index]
		{
			get { return (LanguageElement)base[index]; }
			set { base[index] = value; }
		}
	}
}
