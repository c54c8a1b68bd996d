/*
 * Plain data record of a topic's display name, file and owning product; the two-argument
 * constructor leaves Product null, which IsPathTopic treats as having no product.
 */
namespace BriteLio
{
	public class UserGuideEntry
	{
		private string _Name;
		private string _File;
		private string _Product;
		
		public UserGuideEntry(string name, string file, string product)
		{
			_Name = name;
			_File = file;
			_Product = product;
		}

		public UserGuideEntry(string name, string file)
		{
			_Name = name;
			_File = file;
			_Product = null;
		}

		public string File
		{
			get {return _File;}
			set {_File = value;}
		}

		public string Name
		{
			get {return _Name;}
			set {_Name = value;}
		}

		public string Product
		{
			get {return _Product;}
			set {_Product = value;}
		}
	}
}
