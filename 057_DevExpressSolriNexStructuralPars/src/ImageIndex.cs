namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The indexes of the code structure images (the source model's images) under the names of the
	/// elements that show them, as each element's GetImageIndex gives them.
	/// </summary>
	public static class ImageIndex
	{
		public const int Class = 5;
		public const int Delegate = 11;
		public const int EnumElement = 15;
		public const int Enumeration = 16;
		public const int Event = 17;
		public const int Field = 19;
		public const int Interface = 27;
		public const int Method = 30;
		public const int Namespace = 32;
		public const int Property = 34;
		public const int Struct = 49;
		public const int Const = 62;
		public const int Param = 66;
	}
}
