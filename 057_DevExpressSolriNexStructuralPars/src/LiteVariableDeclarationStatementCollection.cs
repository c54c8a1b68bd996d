/*
 * Keeps variable declaration statements in a NodeList and serves them through the
 * variable-declaration collection interface, tagged with its own CollectionType. Index access
 * casts the stored element and gives null for any other type. Find returns the first element, in
 * list order, whose Name equals the given string, or null when none matches.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteVariableDeclarationStatementCollection : NodeList, IVariableDeclarationStatementCollection, ISerializableCollection
	{
		protected override NodeList CreateInstance()
		{
			return new LiteVariableDeclarationStatementCollection();
		}
		public CollectionType CollectionType
		{
			get { return CollectionType.VariableDeclarationStatementCollection; }
		}
		int IVariableDeclarationStatementCollection.IndexOf(IVariableDeclarationStatement t)
		{
			return this.IndexOf(t);
		}
		IVariableDeclarationStatement IVariableDeclarationStatementCollection.Find(string name)
		{
			int count = Count;
			for (int i = 0; i < count; i++)
			{
				IVariableDeclarationStatement m = this[i] as IVariableDeclarationStatement;
				if (m != null && m.Name == name)
					return m;
			}
			return null;
		}
		IVariableDeclarationStatement IVariableDeclarationStatementCollection.this[int index]
		{
			get { return this[index] as IVariableDeclarationStatement; }
		}
	}
}
