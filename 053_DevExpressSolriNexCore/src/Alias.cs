namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A named regular expression that other expressions of a language refer to by its name, with
	/// a description and the sample texts (Extras) it is tested against.
	/// </summary>
	public class Alias
	{
		private string _Name = string.Empty;
		private string _Value = string.Empty;
		private string _Description = string.Empty;
		private string[] _Extras;

		public Alias Clone()
		{
			Alias clone = (Alias)MemberwiseClone();
			if (_Extras != null)
				clone._Extras = (string[])_Extras.Clone();
			return clone;
		}

		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		public string Value
		{
			get { return _Value; }
			set { _Value = value; }
		}
		public string Description
		{
			get { return _Description; }
			set { _Description = value; }
		}
		public string[] Extras
		{
			get { return _Extras; }
			set { _Extras = value; }
		}
	}
}
