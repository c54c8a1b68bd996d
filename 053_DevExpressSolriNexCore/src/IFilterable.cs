using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// An <see cref="IFilterable"/> interface is used to implement <see cref="Type.Filter"></see> objects.
	/// </summary>
	public interface IFilterable
	{
		/// <summary>
		/// The DisplayText property is used for a parent filter provider to generate 
		/// favorite strings.
		/// </summary>
		string DisplayText{get;}
		/// <summary>
		/// The FilterText string is the string that is to be filtered.
		/// </summary>
		string FilterText{get;}
	}
}
