using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The root of the element tree: a named node with child and detail nodes that can be cloned.
	/// A subclass that holds data of its own overrides CloneDataFrom (calling the base first) and,
	/// when it has no parameterless constructor, Clone.
	/// </summary>
	[Serializable]
	public abstract class BaseElement : ICloneable
	{
		/// <summary>
		/// A copy of the element as the default options say: the whole subtree.
		/// </summary>
		public BaseElement Clone()
		{
			return Clone(ElementCloneOptions.Default);
		}
		/// <summary>
		/// A new element of the same type, holding the data of this one as options say.
		/// </summary>
		public virtual BaseElement Clone(ElementCloneOptions options)
		{
			BaseElement result = (BaseElement)Activator.CreateInstance(GetType(), true);
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Copies the data of source into this new element.
		/// </summary>
		protected virtual void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
		}
		object ICloneable.Clone()
		{
			return Clone();
		}

		public abstract string Name { get; set; }
		public abstract NodeList Nodes { get; }
		public abstract NodeList DetailNodes { get; }
		public int NodeCount
		{
			get { return Nodes.Count; }
		}
		public int DetailNodeCount
		{
			get { return DetailNodes.Count; }
		}
	}
}
