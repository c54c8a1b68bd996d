/*
 * Groups several member elements under one node that reports itself as a method. The member list
 * is created lazily, so an empty group costs no collection until something is added. Visiting,
 * child enumeration, deep cloning and binary serialization each handle the base data first and
 * then the list. Readers get a shared empty collection while nothing has been added.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	internal class LiteMethodGroupElement : LiteMemberElement, IMethodGroupElement {
	  /// <summary>
	  /// Stays null until a member is added, a set happens or data is read; code that reads it
	  /// directly must allow for null.
	  /// </summary>
	  private LiteMemberElementCollection _ElementsList;
	  public LiteMethodGroupElement() {
	  }
	  protected override void Accept(IElementVisitor visitor) {
		base.Accept(visitor);
		if(_ElementsList != null)
		  LiteModelUtils.VisitNodeList(_ElementsList, visitor);
	  }
    /// <summary>
    /// Wraps the base enumeration in a separate method so the iterator below reaches it through an
    /// ordinary call rather than a base access inside its body.
    /// </summary>
    private IEnumerable<IElement> GetBaseAllChildren() {
      return base.GetAllChildren();
    }

	  protected override IEnumerable<IElement> GetAllChildren() {
      foreach(IElement element in GetBaseAllChildren())
        yield return element;

		if(_ElementsList != null) {
		  foreach(IElement element in _ElementsList)
			yield return element;
		}
	  }
	  protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
		if(source == null)
		  return;
		base.CloneDataFrom(source, options);
		if(!(source is LiteMethodGroupElement))
		  return;
		LiteMethodGroupElement _source = (LiteMethodGroupElement)source;
		// When the source has no list, this instance's existing list is left as it was rather than
		// cleared.
		if(_source._ElementsList != null)
		  _ElementsList = _source._ElementsList.DeepClone(options) as LiteMemberElementCollection;
	  }
	  public void AddElement(IMemberElement element) {
		if(element == null)
		  return;
		ElementsList.Add(element);
	  }
	  public void AddElements(LiteMemberElementCollection elements) {
		if(elements == null)
		  return;
		foreach(IMemberElement element in elements)
		  AddElement(element);
	  }
	  /// <summary>
	  /// Non-member elements in the collection are skipped silently, so a mixed collection adds
	  /// only its IMemberElement entries.
	  /// </summary>
	  public void AddElements(IElementCollection elements) {
		if(elements == null)
		  return;
		foreach(IElement element in elements) {
		  IMemberElement memberElement = element as IMemberElement;
		  if(memberElement != null)
			AddElement(memberElement);
		}
	  }
	  /// <summary>
	  /// Clears first, so passing null empties the group.
	  /// </summary>
	  public void SetElements(LiteMemberElementCollection elements) {
		ElementsList.Clear();
		AddElements(elements);
	  }
	  public void RemoveElement(IMemberElement element) {
		if(_ElementsList == null)
		  return;
		_ElementsList.Remove(element);
	  }
	  public override void ReadData(BinaryReader reader) {
		base.ReadData(reader);
		ReadElements<LiteMemberElementCollection>(ref _ElementsList, reader);
	  }
	  public override void WriteData(BinaryWriter writer) {
		base.WriteData(writer);
		Write(writer, _ElementsList);
	  }
	  /// <summary>
	  /// Lazily creates the list on first write access; read paths use _ElementsList or Elements to
	  /// avoid allocating.
	  /// </summary>
	  private LiteMemberElementCollection ElementsList {
		get {
		  if(_ElementsList == null)
			_ElementsList = new LiteMemberElementCollection();
		  return _ElementsList;
		}
	  }
	  public override LanguageElementType ElementType {
		get { return LanguageElementType.Method; }
	  }
	  public override int ImageIndex { get { return 30; } }
	  public IMemberElementCollection Elements {
		get { return _ElementsList == null ? EmptyLiteElements.EmptyIMemberElementCollection : _ElementsList; }
		// A collection that is not a LiteMemberElementCollection becomes null through the cast, so
		// SetElements leaves the group empty.
		set { SetElements(value as LiteMemberElementCollection); }
	  }
	}
}
