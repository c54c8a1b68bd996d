/*
 * Defines lightweight code-model nodes for namespace imports and aliases, plus a static helper
 * that keeps each element's parent link in step with the list that holds it. A namespace reference
 * has two child slots: a name expression and a target expression. Both setters make the reference
 * the child's parent, and visiting, child enumeration, cloning, binary writing and reading, and
 * child replacement all go through those two slots, name first. The alias subclass differs only in
 * IsAlias and in the type that Clone creates. The helper adds, removes and replaces list entries
 * while setting or clearing their parent, and reads or changes single bits in byte and ushort
 * flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace DevExpress.SolriNex.StructuralParser
{
	using System.IO;
	using DevExpress.SolriNex.Core;
	using System.ComponentModel;
	using EnvDTE;
	using VSLangProj;

	#region INamespaceReference
	[System.Serializable]
	class LiteNamespaceReference: LiteSolidElement, INamespaceReference
	{
		/// <summary>
		/// Used only when no name expression is set, because the Name getter returns the
		/// expression's name first.
		/// </summary>
		string				_Name;
		LiteElementReferenceExpression	_NameExpression;
		LiteExpression				_Expression;

		public LiteNamespaceReference()
		{
		}
		/// <summary>
		/// Stores the name as plain text with no name expression, so Name returns this string.
		/// </summary>
		public LiteNamespaceReference(string name, LiteExpression expression)
		{
			_Name		= name;
			SetExpression	(expression);
		}
		public LiteNamespaceReference(LiteElementReferenceExpression nameExpression, LiteExpression expression)
		{
			SetNameExpression(nameExpression);
			SetExpression(expression);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if(_NameExpression != null)
				visitor.Visit(_NameExpression);
			if(_Expression != null)
				visitor.Visit(_Expression);
		}

		protected override IEnumerable<IElement> GetAllChildren()
		{
			if(_NameExpression != null)
				yield return _NameExpression;
			if(_Expression != null)
				yield return _Expression;
		}
		/// <summary>
		/// Passing null empties the slot but leaves the old element's parent link as it was.
		/// </summary>
		protected void SetNameExpression(LiteElementReferenceExpression expression)
		{
			_NameExpression = expression;
			if(_NameExpression != null)
				_NameExpression.SetParent(this);
		}
		protected void SetExpression(LiteExpression expression)
		{
			_Expression	= expression;
			if(_Expression != null)
				_Expression.SetParent(this);
		}
		/// <summary>
		/// A source of another type contributes only its base data. Child expressions are cloned
		/// with the same options and cast back, so a clone of an unexpected type leaves its slot
		/// null.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if(source == null)
				return;

			base.CloneDataFrom(source, options);

			if(!(source is LiteNamespaceReference))
				return;
			LiteNamespaceReference sourceRef = (LiteNamespaceReference)source;

			_Name	= sourceRef._Name;

			if(sourceRef._NameExpression != null)
				SetNameExpression(sourceRef._NameExpression.Clone(options) as LiteElementReferenceExpression);
			if(sourceRef._Expression != null)
				SetExpression(sourceRef._Expression.Clone(options) as LiteExpression);
		}
		/// <summary>
		/// The name expression is written before the target expression, and ReadData must read them
		/// back in that same order.
		/// </summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			
			Write(writer, _NameExpression);
			Write(writer, _Expression);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetNameExpression	((LiteElementReferenceExpression)Read(reader));
			SetExpression		((LiteExpression)Read(reader));
		}
		/// <summary>
		/// The slots are compared by reference, and the object casts rule out any overloaded
		/// equality. A replacement of the wrong type becomes null through the as cast, and an
		/// oldElement found in neither slot is ignored.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if((object)_NameExpression == (object)oldElement)
			{
				SetNameExpression(newElement as LiteElementReferenceExpression);
				return;
			}
			if((object)_Expression == (object)oldElement)
			{
				SetExpression(newElement as LiteExpression);
				return;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteNamespaceReference retValue = new LiteNamespaceReference();
			retValue.CloneDataFrom(this, options);
			return retValue;
		}
		public virtual bool IsAlias { get { return false; } }
		public virtual IExpression NameExpression { get { return _NameExpression; } }
		public virtual IExpression Expression { get { return _Expression; } }
		public override string Name
		{
			get
			{
				if(_NameExpression != null)
					return _NameExpression.Name;
				return _Name;
			}
			set { _Name = value; }
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.NamespaceReference; } }
		public override int ImageIndex { get { return (int)elementImages.referenceimage; } }
	}
	/// <summary>
	/// WriteData and ReadData only delegate, so an alias uses exactly the same binary layout as a
	/// plain namespace reference.
	/// </summary>
	[System.Serializable]
	class LiteAliasReference: LiteNamespaceReference
	{
		public			LiteAliasReference()
		{
		}
		public LiteAliasReference(LiteElementReferenceExpression nameExpression, LiteExpression expression)
					: base(nameExpression, expression)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteAliasReference retValue = new LiteAliasReference();
			retValue.CloneDataFrom(this, options);
			return retValue;
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
		}
		public override bool IsAlias { get { return true; } }
	}
	#endregion

	[Serializable]
	internal sealed class LiteElementHelper
	{
		private LiteElementHelper()
		{
		}
		/// <summary>
		/// Does nothing if any argument is null, and does not check for duplicates, so adding the
		/// same element twice lists it twice.
		/// </summary>
		public static void AddElement(LiteElement parent, IList list, LiteElement element)
		{
			if(parent == null || list == null || element == null)
				return;
			element.SetParent(parent);
			list.Add(element);
		}
		public static void AddElements(LiteElement parent, IList list, LiteElementCollection elements)
		{
			if(parent == null || list == null || elements == null)
				return;
			int count = elements.Count;
			for(int i = 0; i < count; i++)
				AddElement(parent, list, elements[i]);
		}

		public static void AddElements(LiteElement parent, IList list, NodeList elements)
		{
			if(parent == null || list == null || elements == null)
				return;
			int count = elements.Count;
			for(int i = 0; i < count; i++)
			{
				AddElement(parent, list, elements[i] as LiteElement);
			}
		}
		/// <summary>
		/// The parent is cleared only when the element was actually found and removed.
		/// </summary>
		public static void RemoveElement(LiteElementCollection list, LiteElement element)
		{
			if(list == null || element == null)
				return;
			int index = list.IndexOf(element);
			if(index < 0)
				return;
			list.RemoveAt(index);
			element.SetParent(null);
		}
		public static void RemoveElement(NodeList list, LiteElement element)
		{
			if(list == null || element == null)
				return;
			int index = list.IndexOf(element);
			if(index < 0)
				return;
			list.RemoveAt(index);
			element.SetParent(null);
		}
		public static bool Contains(LiteElementCollection list, LiteElement element)
		{
			if(list == null || element == null)
				return false;
			return list.IndexOf(element) >= 0;
		}
		public static bool Contains(NodeList list, LiteElement element)
		{
			if(list == null || element == null)
				return false;
			return list.IndexOf(element) >= 0;
		}
		/// <summary>
		/// The new element goes in at the old one's index and takes the old one's parent before
		/// that parent is cleared, so the order of these steps matters. A null newElement simply
		/// removes the old entry.
		/// </summary>
		public static void Replace(LiteElementCollection list, LiteElement oldElement, LiteElement newElement)
		{
			if(list == null || oldElement == null)
				return;
			int index = list.IndexOf(oldElement);
			if(index < 0)
				return;
			list.RemoveAt(index);	// Delete the reference to the old element.
			if (newElement != null)
			{
				list.Insert(index, newElement);  // Replace with the new element.
				newElement.SetParent(oldElement.Parent);
			}
			oldElement.SetParent(null);
		}
		public static void Replace(NodeList list, LiteElement oldElement, LiteElement newElement)
		{
			if(list == null || oldElement == null)
				return;
			int index = list.IndexOf(oldElement);
			if(index < 0)
				return;
			list.RemoveAt(index);	// Delete the reference to the old element.
			if (newElement != null)
			{
				list.Insert(index, newElement);  // Replace with the new element.
				newElement.SetParent(oldElement.Parent);
			}
			oldElement.SetParent(null);
		}
		/// <summary>
		/// For example, flag 5 (binary 101) and bit 2 give 5 &amp; 4 = 4, which is greater than 0,
		/// so the result is true. Bit 1 gives 0, so the result is false.
		/// </summary>
		public static bool BitIsSet(ushort flag, byte bit)
		{
			return (flag & (1 << bit)) > 0;
		}
		/// <summary>
		/// For example, flag 5 with bit 0 and value false gives 5 &amp; ~1 = 4. With bit 1 and
		/// value true it gives 5 | 2 = 7.
		/// </summary>
		public static void ChangeBit(ref ushort flag, byte bit, bool value)
		{
			if(value)
				flag = (ushort)(flag | (1 << bit));
			else
				flag = (ushort)(flag & ~(1 << bit));
		}

		public static bool BitIsSet(byte flag, byte bit)
		{
			return (flag & (1 << bit)) > 0;
		}
		public static void ChangeBit(ref byte flag, byte bit, bool value)
		{
			if(value)
				flag = (byte)(flag | (1 << bit));
			else
				flag = (byte)(flag & ~(1 << bit));
		}
	}
}
