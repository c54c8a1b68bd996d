/*
 * C# class element whose base-list reading sends the first listed name to the ancestor and the
 * others to the implements list.
 */
using DevExpress.SolriNex.StructuralParser;
using System.Collections.Specialized;

namespace RallaTo.CSharp
{
	public class Class : DevExpress.SolriNex.StructuralParser.Class
	{		
		public Class() : base()
		{
			
		}

		protected override void ReadImplements(ParseData data)
		{
			// default base/interface implements selection - CSharp type-specific
			_Implements = new StringCollection();
			// For "class A : B, I1, I2" with an empty ancestor name, B becomes the ancestor and
			// I1, I2 go to the list. If an ancestor is already set, every name goes to the list.
			StringCollection implementsList = data.Parser.ElementParser.ReadImplements(data, this);
			foreach (string implement in implementsList)
			{
				if (this._AncestorName == "")
					this._AncestorName = implement;
				else
					this._Implements.Add(implement);
			}
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			Class result = new Class();
			result.CloneDataFrom(this, options);
			return result;
		}

	}
}
