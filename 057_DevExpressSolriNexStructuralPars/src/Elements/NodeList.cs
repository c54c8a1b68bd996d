using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The list that holds the child or detail nodes of an element, and the base of the typed
	/// collections of the code model. Subclasses override CreateInstance so that the copies made
	/// here keep their type.
	/// </summary>
	[Serializable]
	public class NodeList : ArrayList
	{
		static readonly NodeList _Empty = new EmptyNodeList();

		public NodeList()
		{
		}
		public NodeList(ICollection items)
			: base(items)
		{
		}

		/// <summary>
		/// Walks the list by index, so that a node can be replaced in its place while the list is walked (as the
		/// refactorings that rewrite a scope's statements do).
		/// </summary>
		public override IEnumerator GetEnumerator()
		{
			for (int i = 0; i < Count; i++)
				yield return this[i];
		}
		protected virtual NodeList CreateInstance()
		{
			return new NodeList();
		}
		/// <summary>
		/// A list of the same type holding a clone of every element; items that cannot be cloned
		/// are taken over as they are.
		/// </summary>
		public NodeList DeepClone(ElementCloneOptions options)
		{
			NodeList result = CreateInstance();
			for (int i = 0; i < Count; i++)
				result.Add(CloneItem(this[i], options));
			return result;
		}
		public NodeList DeepClone()
		{
			return DeepClone(ElementCloneOptions.Default);
		}
		internal static object CloneItem(object item, ElementCloneOptions options)
		{
			BaseElement element = item as BaseElement;
			if (element != null)
				return element.Clone(options);
			IElement iElement = item as IElement;
			if (iElement != null)
				return iElement.Clone(options);
			ICloneable cloneable = item as ICloneable;
			if (cloneable != null)
				return cloneable.Clone();
			return item;
		}
		public ArrayList ToArrayList()
		{
			return new ArrayList(this);
		}

		/// <summary>
		/// The shared empty list: elements without nodes return it, and it refuses every change.
		/// </summary>
		public static NodeList Empty
		{
			get { return _Empty; }
		}

		[Serializable]
		sealed class EmptyNodeList : NodeList
		{
			const string STR_ReadOnly = "NodeList.Empty can not be modified.";

			protected override NodeList CreateInstance()
			{
				return new NodeList();
			}
			public override int Add(object value)
			{
				throw new NotSupportedException(STR_ReadOnly);
			}
			public override void AddRange(ICollection c)
			{
				throw new NotSupportedException(STR_ReadOnly);
			}
			public override void Insert(int index, object value)
			{
				throw new NotSupportedException(STR_ReadOnly);
			}
			public override void InsertRange(int index, ICollection c)
			{
				throw new NotSupportedException(STR_ReadOnly);
			}
			public override object this[int index]
			{
				get { return base[index]; }
				set { throw new NotSupportedException(STR_ReadOnly); }
			}
		}
	}
}
