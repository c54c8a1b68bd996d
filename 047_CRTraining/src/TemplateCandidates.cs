/*
 * Holds one type-template candidate and orders candidates by their simple type name.
 */
using DevExpress.SolriNex.Core;

namespace CR_Training
{
	public class TemplateCandidate
	{
		private string _Mnemonic;
		private string _SimpleTypeName;
		private string _FullTypeName;
		private bool _IsGeneric;
		public TemplateCandidate(string mnemonic, string fullTypeName, bool isGeneric)
		{
			_Mnemonic = mnemonic;
			// The simple name is derived once here from the full type name and is not recomputed
			// later.
			_SimpleTypeName = SolriNex.Language.GetSimpleTypeName(fullTypeName);
			_FullTypeName = fullTypeName;
			_IsGeneric = isGeneric;
		}
		public bool IsGeneric
		{
			get { return _IsGeneric; }
		}
		public string FullTypeName
		{
			get { return _FullTypeName; }
		}
		public string Mnemonic
		{
			get { return _Mnemonic; }
		}
		public string SimpleTypeName
		{
			get { return _SimpleTypeName; }
		}
	}

	public class TemplateCandidateSorter : System.Collections.IComparer
	{
		#region IComparer Members

		/// <summary>
		/// Casts both arguments, so any other object type throws. string.Compare is
		/// culture-sensitive, and ArrayList.Sort does not keep the relative order of equal names.
		/// </summary>
		public int Compare(object first, object second)
		{
			return string.Compare(((TemplateCandidate)first).SimpleTypeName, ((TemplateCandidate)second).SimpleTypeName);
		}

		#endregion
	}
}
