namespace DevExpress.SolriNex.StructuralParser
{
	public abstract partial class CodeElement
	{
		protected bool _IsBreakable;

		/// <summary>
		/// True for a block that a VB Exit statement can leave (Select, Try, a property accessor).
		/// </summary>
		public bool IsBreakable
		{
			get { return _IsBreakable; }
		}
	}
}
