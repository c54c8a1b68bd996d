using System.Drawing;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A hint shown with a list of linked identifiers (ILinkedIdentifierList.Hint); a derived hint
	/// gives the colours the links are drawn in, this one keeps the colours it is given.
	/// </summary>
	public class LidHint
	{
		public virtual Color GetBorderColor(Color borderColor)
		{
			return borderColor;
		}
		public virtual Color GetFillColor(Color fillColor)
		{
			return fillColor;
		}
	}
}
