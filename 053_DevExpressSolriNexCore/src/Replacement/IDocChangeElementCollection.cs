using System;
using System.Collections;

namespace DevExpress.SolriNex.Core.Replacement
{
	/// <summary>
	/// The change elements that a change representor shows and applies one by one.
	/// </summary>
	public class IDocChangeElementCollection : CollectionBase
	{
		public int Add(IDocChangeElement element)
		{
			return List.Add(element);
		}

		public IDocChangeElement this[int index]
		{
			get { return (IDocChangeElement)List[index]; }
		}
	}
}
