/*
 * Models a namespace whose children are kept both in one ordered children list and in one typed
 * list per kind: types, nested namespaces and globals. It also defines an XML namespace reference
 * that adds a namespace name to an import. Each add puts the element into its typed list and into
 * the children list with this namespace as parent, and each remove takes it out of both. The lists
 * are created on first add, and the public read-only properties return shared empty collections
 * until then. Only the children list is serialized, and reading sends each element through
 * AddChild so that the typed lists are rebuilt from each element's kind.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	using System.IO;
	using DevExpress.SolriNex.Core;
	using System.ComponentModel;
	using EnvDTE;
	using VSLangProj;

	#region INamespaceElement
	[System.Serializable]
	class LiteNamespaceElement: LitePartialElement, INamespaceElement
	{
		string						_Name;
		/// <summary>
		/// Holds every child in insertion order and drives visiting, enumeration, CodeChildren and
		/// writing. The typed lists hold the same objects grouped by kind.
		/// </summary>
		IElementCollection			_ChildrenList;
		LiteTypeElementCollection	_TypesList;
		LiteNamespaceElementCollection _NamespacesList;
		IElementCollection			_GlobalsList;

		public				LiteNamespaceElement()
		{
		}
		public				LiteNamespaceElement(string name)
		{
			_Name		= name;
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_ChildrenList != null)
				LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
		}

		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_ChildrenList != null)
				foreach (IElement child in _ChildrenList)
					yield return child;
		}
		/// <summary>
		/// The children list is deep-cloned and the typed lists are filled from its copies, so each
		/// child has one copy held in both its typed list and the children list.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null) return;

			base.CloneDataFrom(source, options);

			if (!(source is LiteNamespaceElement)) return;

			LiteNamespaceElement sourceNode = (LiteNamespaceElement)source;

			_Name = sourceNode._Name;

			if(sourceNode._ChildrenList != null)
			{
				// The deep clone keeps the source order, so the copy at each index corresponds to
				// the source child at that index.
				_ChildrenList	= sourceNode._ChildrenList.DeepClone(options);
				SetParent(_ChildrenList);
				for(int i = 0; i < _ChildrenList.Count; i++)
				{
					LiteElement sourceChild = sourceNode._ChildrenList[i] as LiteElement;
					LiteElement copy = _ChildrenList[i] as LiteElement;
					if(copy == null)
						continue;
					// The copy is already in the children list, so only its typed list is added
					// here. A source child found in no typed list stays only in the children list.
					if(LiteElementHelper.Contains(sourceNode._TypesList, sourceChild))
						LiteElementHelper.AddElement(this, TypesList, copy);
					else if(LiteElementHelper.Contains(sourceNode._NamespacesList, sourceChild))
						LiteElementHelper.AddElement(this, NamespacesList, copy as LiteNamespaceElement);
					else if(LiteElementHelper.Contains(sourceNode._GlobalsList, sourceChild))
						LiteElementHelper.AddElement(this, GlobalsList, copy);
				}
			}
			
		}
		/// <summary>
		/// The children list is updated first, without returning, and then only the first typed
		/// list that holds the old element is updated. When the typed-list Replace runs, the old
		/// element's parent has already been cleared by the first Replace, and SetParent is then
		/// called with that typed list.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if(LiteElementHelper.Contains(_ChildrenList, oldElement))
				LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
			if(LiteElementHelper.Contains(_TypesList, oldElement))
			{
				LiteElementHelper.Replace(_TypesList, oldElement, newElement);
				SetParent(_TypesList);
				return;
			}
			if(LiteElementHelper.Contains(_NamespacesList, oldElement))
			{
				LiteElementHelper.Replace(_NamespacesList, oldElement, newElement);
				SetParent(_NamespacesList);
				return;
			}
			if(LiteElementHelper.Contains(_GlobalsList, oldElement))
			{
				LiteElementHelper.Replace(_GlobalsList, oldElement, newElement);
				SetParent(_GlobalsList);
				return;
			}
		}
		#region Children
		private IElementCollection ChildrenList
		{
			get
			{
				if(_ChildrenList == null)
					_ChildrenList = new IElementCollection();
				return _ChildrenList;
			}
		}
		#endregion
		#region Types
		private LiteTypeElementCollection TypesList
		{
			get
			{
				if(_TypesList == null)
					_TypesList = new LiteTypeElementCollection();
				return _TypesList;
			}
		}
		/// <summary>
		/// A type that is not a LiteElement is ignored without any error.
		/// </summary>
		public void AddType(ITypeElement type)
		{
			if(type == null)
				return;
			LiteElement lite = type as LiteElement;
			if(lite != null)
			{
				LiteElementHelper.AddElement(this, TypesList, lite);
				LiteElementHelper.AddElement(this, ChildrenList, lite);
			}
		}
		/// <summary>
		/// Removing an element that is not in the lists, or passing null, does nothing.
		/// </summary>
		public void RemoveType(ITypeElement type)
		{
			LiteElement lite = type as LiteElement;
			if(lite != null)
			{
				LiteElementHelper.RemoveElement(_TypesList, lite);
				LiteElementHelper.RemoveElement(_ChildrenList, lite);
			}
		}
		#endregion
		#region Namespaces
		private LiteNamespaceElementCollection NamespacesList
		{
			get
			{
				if(_NamespacesList == null)
					_NamespacesList = new LiteNamespaceElementCollection();
				return _NamespacesList;
			}
		}
		public void AddNamespace(LiteNamespaceElement aNamespace)
		{
			if(aNamespace == null)
				return;
			LiteElementHelper.AddElement(this, NamespacesList, aNamespace);
			LiteElementHelper.AddElement(this, ChildrenList, aNamespace);
		}
		public void RemoveNamespace(LiteNamespaceElement aNamespace)
		{
			LiteElementHelper.RemoveElement(_NamespacesList, aNamespace);
			LiteElementHelper.RemoveElement(_ChildrenList, aNamespace);
		}
		#endregion

		#region Globals
		private IElementCollection GlobalsList
		{
			get
			{
				if(_GlobalsList == null)
					_GlobalsList = new IElementCollection();
				return _GlobalsList;
			}
		}
		public void AddGlobal(LiteElement global)
		{
			if(global == null)
				return;
			LiteElementHelper.AddElement(this, GlobalsList, global);
			LiteElementHelper.AddElement(this, ChildrenList, global);
		}
		public void RemoveGlobal(LiteElement global)
		{
			LiteElementHelper.RemoveElement(_GlobalsList, global);
			LiteElementHelper.RemoveElement(_ChildrenList, global);
		}
		#endregion

		/// <summary>
		/// The namespace check comes first. An element that is none of these kinds is not added
		/// anywhere.
		/// </summary>
		public override void AddChild(LiteElement element)
		{
			if (element is LiteNamespaceElement)
				AddNamespace(element as LiteNamespaceElement);
			else if(element is ITypeElement)
				AddType(element as ITypeElement);
			else if((element is IMemberElement) || (element is INamespaceReference))
				AddGlobal(element);
		}

		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteNamespaceElement retValue = new LiteNamespaceElement();
			retValue.CloneDataFrom(this, options);
			return retValue;
		}
		/// <summary>
		/// Each element is read and passed to AddChild, so an element of a kind AddChild does not
		/// recognise is consumed from the stream but dropped.
		/// </summary>
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);		// Read data from parent
			int count = reader.ReadInt32();
			if(count != 0)
			{
				reader.ReadByte(); // Gets rid of the extraneous zero used during serialization
			}
			for(int i=0; i < count; i++)
			{
				LiteElement element = LiteElement.Read(reader);
				AddChild(element);
			}
		}
		/// <summary>
		/// Typed-list membership is not stored; ReadData recovers it from each element's kind.
		/// </summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);		// Write data from parent
			Write(writer, _ChildrenList);
		}

		public override IElementCollection CodeChildren
		{
			get
			{
				if(_ChildrenList == null)
					return EmptyLiteElements.EmptyIElementCollection;
				return _ChildrenList;
			}
		}

		public override string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Namespace; } }
		public override int ImageIndex { get { return (int)elementImages.namespaceimage; } }
		public INamespaceElementCollection Namespaces
		{
			get
			{
				if (_NamespacesList == null)
					return EmptyLiteElements.EmptyINamespaceElementCollection;
				return _NamespacesList;
			}
		}
		public ITypeElementCollection Types
		{
			get
			{
				if (_TypesList == null)
					return EmptyLiteElements.EmptyITypeElementCollection;
				return _TypesList;
			}
		}
		/// <summary>
		/// Yields nothing if no namespace has been added, and unlike Namespaces it gives no access
		/// to the list itself.
		/// </summary>
		public IEnumerable<IElement> AllNamespaces
		{
			get
			{
				if(_NamespacesList != null)
					foreach(IElement element in _NamespacesList)
						yield return element;
			}
		}
		public IEnumerable<IElement> AllTypes
		{
			get
			{
				if(_TypesList != null)
					foreach(IElement element in _TypesList)
						yield return element;
			}
		}

		public IElementCollection Globals
		{
			get
			{
				if(_GlobalsList == null)
					return EmptyLiteElements.EmptyIElementCollection;
				return _GlobalsList;
			}
		}
	}
	#endregion
	#region INamespaceReference
	/// <summary>
	/// The constructor passes the prefix as the base name, so Name returns the prefix and
	/// NamespaceName holds the namespace.
	/// </summary>
	[System.Serializable]
	class LiteXmlNamespaceReference: LiteNamespaceReference, IXmlNamespaceReference
	{
		string				_NamespaceName = string.Empty;

		/// <summary>
		/// Parameterless and protected because Clone creates an empty instance and then copies data
		/// into it.
		/// </summary>
		protected			LiteXmlNamespaceReference()
		{
		}
		public LiteXmlNamespaceReference(string prefixName, string namespaceName, LiteExpression expression)
					: base(prefixName, expression)
		{   
			_NamespaceName = namespaceName;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteXmlNamespaceReference retValue = new LiteXmlNamespaceReference();
			retValue.CloneDataFrom(this, options);
			return retValue;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if(source == null)
				return;

			base.CloneDataFrom(source, options);

			if(!(source is LiteXmlNamespaceReference))
				return;
			LiteXmlNamespaceReference sourceRef = (LiteXmlNamespaceReference)source;

			_NamespaceName	= sourceRef._NamespaceName;
		}
		/// <summary>
		/// The namespace name follows the base data as a length-prefixed string. BinaryWriter
		/// throws on a null string, which the NamespaceName setter allows.
		/// </summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			writer.Write(_NamespaceName);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			_NamespaceName = reader.ReadString();
		}
		public string NamespaceName
		{
			get { return _NamespaceName; }
			set { _NamespaceName = value; }
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.XmlNamespaceReference; } }
	}

	#endregion
}
