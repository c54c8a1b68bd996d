/*
 * Keeps an element's attributes in two lazily created lists: attributes attached directly, and
 * attribute sections that in turn hold attributes. Adding either kind points it back at this
 * element as its target. SetAttributes rebuilds both lists from a mixed collection, and cloning
 * copies sections before single attributes. Readers get a merged list that is built fresh on every
 * read of Attributes.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	public abstract partial class CodeElement
	{
		NodeList _Attributes;
		NodeList _AttributeSections;

		/// <summary>
		/// Each source item is cloned with the same options and re-added, so the copies get this
		/// element as their target; a clone that is not a LanguageElement becomes null and is
		/// skipped.
		/// </summary>
		void CloneAttributesFrom(CodeElement element, ElementCloneOptions options)
		{
			if (element._AttributeSections != null)
				foreach (LanguageElement section in element._AttributeSections)
					AddAttributeSection(section.Clone(options) as LanguageElement);
			if (element._Attributes != null)
				foreach (LanguageElement attribute in element._Attributes)
					AddAttribute(attribute.Clone(options) as LanguageElement);
		}

		#region Attributes
		/// <summary>
		/// Creates the list on first use, so elements without attributes hold no list.
		/// </summary>
		static void AddTo(ref NodeList list, LanguageElement element)
		{
			if (list == null)
				list = new NodeList();
			list.Add(element);
		}
		/// <summary>
		/// The attribute sections in front of the element.
		/// </summary>
		public NodeList AttributeSections
		{
			get
			{
				// Reading this property allocates an empty list, while AttributeSectionsCount
				// reports 0 without allocating.
				if (_AttributeSections == null)
					_AttributeSections = new NodeList();
				return _AttributeSections;
			}
		}
		public int AttributeSectionsCount
		{
			get { return _AttributeSections == null ? 0 : _AttributeSections.Count; }
		}
		public void AddAttributeSection(LanguageElement section)
		{
			if (section == null)
				return;
			AddTo(ref _AttributeSections, section);
			SupportElement support = section as SupportElement;
			// Any support element is retargeted unconditionally, whereas AddAttribute keeps an
			// attribute's existing target.
			if (support != null)
				support.SetTarget(this);
		}
		/// <summary>
		/// Sets the element's attributes (the elements of the collection that are attributes or
		/// attribute sections).
		/// </summary>
		public void SetAttributes(ICollection attributes)
		{
			_Attributes = null;
			_AttributeSections = null;
			if (attributes == null)
				return;
			foreach (object item in attributes)
			{
				if (item is AttributeSection)
					AddAttributeSection((AttributeSection)item);
				else
					AddAttribute(item as LanguageElement);
			}
		}
		public void AddAttribute(LanguageElement attribute)
		{
			if (attribute == null)
				return;
			AddTo(ref _Attributes, attribute);
			Attribute element = attribute as Attribute;
			if (element != null && element.TargetNode == null)
				element.SetTarget(this);
		}
		/// <summary>
		/// The attributes of the element: those set on it directly and those of its sections.
		/// </summary>
		public NodeList Attributes
		{
			get
			{
				// Direct attributes come first, then section attributes not already in the list,
				// so a section attribute also added directly appears once; editing the result
				// changes nothing on the element.
				NodeList result = new NodeList();
				if (_Attributes != null)
					result.AddRange(_Attributes);
				if (_AttributeSections != null)
					foreach (object section in _AttributeSections)
					{
						AttributeSection attributeSection = section as AttributeSection;
						if (attributeSection == null)
							continue;
						foreach (object attribute in attributeSection.AttributeCollection)
							if (!result.Contains(attribute))
								result.Add(attribute);
					}
				return result;
			}
		}
		public int AttributeCount
		{
			// Builds the whole merged list just to count it.
			get { return Attributes.Count; }
		}
		/// <summary>
		/// The attributes as the element model's interfaces see them.
		/// </summary>
		public IAttributeElementCollection AttributeElements
		{
			get
			{
				LiteAttributeElementCollection result = new LiteAttributeElementCollection();
				result.AddRange(Attributes);
				return result;
			}
		}
		#endregion


	}
}
