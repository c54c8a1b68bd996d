/*
 * Lightweight syntax-tree nodes for query clauses: join, join-into, let and order-by. Each node
 * keeps its children in collections that stay null until an add, clone or read fills them. The
 * public getters substitute an empty collection, so callers never see null. Cloning, visiting,
 * child enumeration, replacement and binary serialization all work over the same fields, and
 * ReadData consumes fields in the order WriteData writes them. Copied or added children are
 * reparented to the owning node, and the join-into node runs the join logic first and then handles
 * its into list.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
  /// <summary>
  /// Join clause node holding an optional in-expression plus separate lists of join expressions and
  /// equals expressions.
  /// </summary>
  [Serializable]
  class LiteJoinExpression : LiteQueryExpressionBase, IJoinExpression
  {
    /// <summary>
    /// Assigned through SetInExpression so the child's parent link is set with it.
    /// </summary>
    private LiteInExpression _InExpression;
    /// <summary>
    /// Null until the first add, clone or read; JoinExpressions returns a shared empty collection
    /// in that state.
    /// </summary>
    private LiteExpressionCollection _JoinExpressions;
    private LiteExpressionCollection _EqualsExpressions;

    /// <summary>
    /// Copies the base data first; a source that is not a join node contributes only that base
    /// data. Each child is deep-cloned and reparented, so the copy and the source share no child
    /// nodes.
    /// </summary>
    protected override void CloneDataFrom(LiteElement source,ElementCloneOptions options)
    {
      if (source == null)
        return;

      base.CloneDataFrom(source,options);
      if (!(source is LiteJoinExpression))
        return;

      LiteJoinExpression joinExpression = (LiteJoinExpression) source;
      if (joinExpression._InExpression != null)
        SetInExpression(joinExpression._InExpression.Clone(options) as LiteInExpression);

      if (joinExpression._EqualsExpressions != null)
      {
        // DeepClone produces an independent list; SetParent then links the new list to this node
        // instead of the source.
        _EqualsExpressions = joinExpression._EqualsExpressions.DeepClone(options) as LiteExpressionCollection;
        SetParent(_EqualsExpressions);
      }

      if (joinExpression._JoinExpressions != null)
      {
        _JoinExpressions = joinExpression._JoinExpressions.DeepClone(options) as LiteExpressionCollection;
        SetParent(_JoinExpressions);
      }
    }
    /// <summary>
    /// Visits the in-expression, then the equals list, then the join list, the same order
    /// GetAllChildren yields them.
    /// </summary>
    protected override void Accept(IElementVisitor visitor) 
    {
      if (_InExpression != null)
        visitor.Visit(_InExpression);

      if (_EqualsExpressions != null)
        LiteModelUtils.VisitNodeList(_EqualsExpressions, visitor);

      if (_JoinExpressions != null)
        LiteModelUtils.VisitNodeList(_JoinExpressions, visitor);
    }
    /// <summary>
    /// An iterator, so nothing is read until the caller enumerates; the fields are checked at that
    /// time, not at call time.
    /// </summary>
    protected override IEnumerable<IElement> GetAllChildren()
    {
      if (_InExpression != null)
        yield return _InExpression;

      if (_EqualsExpressions != null)
        foreach (IElement element in _EqualsExpressions)
          yield return element;

      if (_JoinExpressions != null)
        foreach (IElement element in _JoinExpressions)
          yield return element;
    }

    /// <summary>
    /// Passing null clears the in-expression and skips the parent link.
    /// </summary>
    public void SetInExpression(LiteInExpression expression)
    {
      _InExpression = expression;
      if (_InExpression == null)
        return;

      _InExpression.SetParent(this);
    }

    /// <summary>
    /// Null is ignored; JoinExpressionsList creates the collection on the first add.
    /// </summary>
    public void AddJoinExpression(LiteExpression expression)
    {
      if (expression == null)
        return;

      JoinExpressionsList.Add(expression);
      expression.SetParent(this);
    }
    public void AddEqualsExpression(LiteExpression expression)
    {
      if (expression == null)
        return;

      EqualsExpressionsList.Add(expression);
      expression.SetParent(this);
    }
    /// <summary>
    /// Builds an empty node and fills it through CloneDataFrom; each subclass overrides this so the
    /// copy has its own runtime type.
    /// </summary>
    public override LiteElement Clone(ElementCloneOptions options)
    {
      LiteJoinExpression result = new LiteJoinExpression();
      result.CloneDataFrom(this, options);
      return result;
    }
    /// <summary>
    /// Always returns null; this node resolves to nothing.
    /// </summary>
    public override IElement Resolve(ISourceTreeResolver resolver)
    {
      return null;
    }
    /// <summary>
    /// The first match wins, checked as in-expression, then equals list, then join list; an element
    /// found nowhere leaves the node unchanged. Replacing the in-expression with something that is
    /// not a LiteInExpression turns the as-cast into null and clears it.
    /// </summary>
    public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
    {
      if (_InExpression == oldElement)
      {
        SetInExpression(newElement as LiteInExpression);
        return;
      }

      if (LiteElementHelper.Contains(_EqualsExpressions, oldElement))
      {
        LiteElementHelper.Replace(_EqualsExpressions, oldElement, newElement);
        return;
      }

      if (LiteElementHelper.Contains(_JoinExpressions, oldElement))
      {
        LiteElementHelper.Replace(_JoinExpressions, oldElement, newElement);
        return;
      }
    }
    /// <summary>
    /// Reads the in-expression, then the join list, then the equals list, which is the order
    /// WriteData writes them; changing one order without the other would put each list into the
    /// wrong field. The cast throws if the stored element is another type.
    /// </summary>
    public override void ReadData(System.IO.BinaryReader reader)
    {
      base.ReadData(reader);
      SetInExpression((LiteInExpression) LiteElement.Read(reader));
      ReadElements(ref _JoinExpressions, reader);
      ReadElements(ref _EqualsExpressions, reader);
    }
    public override void WriteData(System.IO.BinaryWriter writer)
    {
      base.WriteData(writer);
      LiteElement.Write(writer, _InExpression);
      LiteElement.Write(writer, _JoinExpressions);
      LiteElement.Write(writer, _EqualsExpressions);
    }

    /// <summary>
    /// Lazy accessor for the add methods; it creates and keeps the collection on demand.
    /// </summary>
    private LiteExpressionCollection EqualsExpressionsList 
    {
      get
      {
        if (_EqualsExpressions == null)
          _EqualsExpressions = new LiteExpressionCollection();

        return _EqualsExpressions;
      }
    }
    private LiteExpressionCollection JoinExpressionsList
    {
      get
      {
        if (_JoinExpressions == null)
          _JoinExpressions = new LiteExpressionCollection();

        return _JoinExpressions;
      }
    }
    
    public IInExpression InExpression
    {
      get
      {
        return _InExpression;
      }
    }
    /// <summary>
    /// Returns the shared empty collection instead of creating one, so reading an empty node
    /// allocates nothing.
    /// </summary>
    public IExpressionCollection EqualsExpressions
    {
      get
      {
        if (_EqualsExpressions == null)
          return EmptyLiteElements.EmptyIExpressionCollection;

        return _EqualsExpressions;
      }
    }
    public IExpressionCollection JoinExpressions
    {
      get
      {
        if (_JoinExpressions == null)
          return EmptyLiteElements.EmptyIExpressionCollection;

        return _JoinExpressions;
      }
    }
    public override LanguageElementType ElementType
    {
      get
      {
        return LanguageElementType.JoinExpression;
      }
    }
    /// <summary>
    /// All four nodes here return the same image index.
    /// </summary>
    public override int ImageIndex
    {
      get
      {
        return 18;
      }
    }
  }

	/// <summary>
	/// Join node with an extra list of into elements; each operation runs the join version first
	/// and then handles that list.
	/// </summary>
	[Serializable]
	class LiteJoinIntoExpression: LiteJoinExpression, IJoinIntoExpression
	{
    private LiteElementCollection _IntoElements;

    public LiteJoinIntoExpression()
      : base()
		{
		}
    protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
    {
      if (source == null)
        return;

      base.CloneDataFrom(source, options);
      if (!(source is LiteJoinExpression))
        return;

      LiteJoinIntoExpression joinExpression = (LiteJoinIntoExpression) source;
      if (joinExpression._IntoElements != null)
      {
        // CloneLiteElementCollection takes no clone options, unlike the DeepClone calls used for
        // the join lists.
        _IntoElements = LiteModelUtils.CloneLiteElementCollection(joinExpression._IntoElements);
        SetParent(_IntoElements);
      }
    }
    protected override void Accept(IElementVisitor visitor)
    {
      base.Accept(visitor);
      if (_IntoElements != null)
        LiteModelUtils.VisitNodeList(_IntoElements, visitor);
    }
    /// <summary>
    /// Wraps the base call so the iterator below can enumerate base children from inside its own
    /// body.
    /// </summary>
    private IEnumerable<IElement> GetBaseAllChildren()
    {
      return base.GetAllChildren();
    }

    /// <summary>
    /// Yields the base children (in-expression, equals, join) first and the into elements last.
    /// </summary>
    protected override IEnumerable<IElement> GetAllChildren()
    {
      foreach(IElement element in GetBaseAllChildren())
        yield return element;

      if (_IntoElements != null)
        foreach (IElement element in _IntoElements)
          yield return element;
    }
    public void AddIntoElement(LiteElement element)
    {
      if (element == null)
        return;

      IntoElementsList.Add(element);
      element.SetParent(this);
    }
    public override LiteElement Clone(ElementCloneOptions options)
    {
      LiteJoinIntoExpression result = new LiteJoinIntoExpression();
      result.CloneDataFrom(this, options);
      return result;
    }
    public override IElement Resolve(ISourceTreeResolver resolver)
    {
      return null;
    }
    /// <summary>
    /// The into list is searched first; anything not found there goes to the join version of
    /// ReplaceChild.
    /// </summary>
    public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
    {
      if (LiteElementHelper.Contains(_IntoElements, oldElement))
      {
        LiteElementHelper.Replace(_IntoElements, oldElement, newElement);
        return;
      }
      else
        base.ReplaceChild(oldElement, newElement);
    }
    /// <summary>
    /// The into list is read after every base field, which matches WriteData writing it last.
    /// </summary>
    public override void ReadData(System.IO.BinaryReader reader)
    {
      base.ReadData(reader);
      ReadElements(ref _IntoElements, reader);
    }
    public override void WriteData(System.IO.BinaryWriter writer)
    {
      base.WriteData(writer);
      LiteElement.Write(writer, _IntoElements);
    }
    private LiteElementCollection IntoElementsList
    {
      get
      {
        if (_IntoElements == null)
          _IntoElements = new LiteElementCollection();

        return _IntoElements;
      }
    }
    public override LanguageElementType ElementType
    {
      get
      {
        return LanguageElementType.JoinIntoExpression;
      }
    }
    public IElementCollection IntoElements
    {
      get
      {
        if (_IntoElements == null)
          return EmptyLiteElements.EmptyIElementCollection;

        return _IntoElements;
      }
    }
    public override int ImageIndex
    {
      get
      {
        return 18;
      }
    }
	}

  /// <summary>
  /// Let clause node holding a single list of declarations.
  /// </summary>
  [Serializable]
  class LiteLetExpression : LiteQueryExpressionBase, ILetExpression
  {
    private LiteElementCollection _Declarations;
    public LiteLetExpression()
    : base()
    {
    }
    protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
    {
      if (source == null)
        return;

      base.CloneDataFrom(source, options);
      if (!(source is LiteLetExpression))
        return;

      LiteLetExpression letExpression = (LiteLetExpression) source;
      // DeclarationList creates the source's collection when it has none, so this branch runs even
      // for a source without declarations, and the copy gets its own collection.
      if (letExpression.DeclarationList != null)
      {
        _Declarations = LiteModelUtils.CloneLiteElementCollection(letExpression.DeclarationList);
        if (_Declarations != null)
          SetParent(_Declarations);
      }
    }
    protected override void Accept(IElementVisitor visitor)
    {
      if (_Declarations != null)
        LiteModelUtils.VisitNodeList(_Declarations, visitor);
    }
    protected override IEnumerable<IElement> GetAllChildren()
    {
      if (_Declarations != null)
        foreach (IElement element in _Declarations)
          yield return element;
    }
    /// <summary>
    /// Null is ignored; the element is added through LiteElementHelper.AddElement with this node
    /// passed along, and then its parent is set.
    /// </summary>
    public void AddDeclaration(LiteElement element)
    {
      if (element == null)
        return;

      LiteElementHelper.AddElement(this, DeclarationList, element);
      element.SetParent(this);
    }
    public override LiteElement Clone(ElementCloneOptions options)
    {
      LiteLetExpression result = new LiteLetExpression();
      result.CloneDataFrom(this, options);
      return result;
    }
    public override IElement Resolve(ISourceTreeResolver resolver)
    {
      return null;
    }
    public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
    {
      if (LiteElementHelper.Contains(_Declarations, oldElement))
      {
        LiteElementHelper.Replace(_Declarations, oldElement, newElement);
        return;
      }
    }
    public override void ReadData(System.IO.BinaryReader reader)
    {
      base.ReadData(reader);
      ReadElements(ref _Declarations, reader);      
    }
    public override void WriteData(System.IO.BinaryWriter writer)
    {
      base.WriteData(writer);
      LiteElement.Write(writer, _Declarations);      
    }
    private LiteElementCollection DeclarationList
    {
      get
      {
        if (_Declarations == null)
          _Declarations = new LiteElementCollection();

        return _Declarations;
      }
    }
    /// <summary>
    /// With no declarations stored, each call returns a new empty collection that the node does not
    /// keep, so items added to it do not reach this node.
    /// </summary>
    public IElementCollection Declarations
    {
      get
      {
        if (_Declarations == null)
          return new LiteElementCollection();

        return _Declarations;
      }
    }
    public override LanguageElementType ElementType
    {
      get
      {
        return LanguageElementType.LetExpression;
      }
    }
    public override int ImageIndex
    {
      get
      {
        return 18;
      }
    }
  }
  /// <summary>
  /// Order-by clause node holding the list of ordering expressions.
  /// </summary>
  [Serializable]
  class LiteOrderByExpression : LiteQueryExpressionBase, IOrderByExpression
  {
    private LiteExpressionCollection _OrderingList;
    public LiteOrderByExpression()
      : base()
    {
    }
    protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
    {
      if (source == null)
        return;

      base.CloneDataFrom(source, options);
      if (!(source is LiteOrderByExpression))
        return;

      LiteOrderByExpression orderByExpression = (LiteOrderByExpression) source;
      if (orderByExpression._OrderingList != null)
      {
        // Deep clone plus SetParent, so the copied orderings belong to the new node only.
        _OrderingList = orderByExpression._OrderingList.DeepClone(options) as LiteExpressionCollection;
        SetParent(_OrderingList);
      }
    }
    protected override void Accept(IElementVisitor visitor)
    {
      if (_OrderingList != null)
        LiteModelUtils.VisitNodeList(_OrderingList, visitor);
    }
    protected override IEnumerable<IElement> GetAllChildren()
    {
      if (_OrderingList != null)
        foreach (IElement element in _OrderingList)
          yield return element;
    }
    public override LiteElement Clone(ElementCloneOptions options)
    {
      LiteOrderByExpression result = new LiteOrderByExpression();
      result.CloneDataFrom(this, options);
      return result;
    }
    public override IElement Resolve(ISourceTreeResolver resolver)
    {
      return null;
    }
    public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
    {
      // Only the ordering list is searched; an element not in it is left alone.
      if (LiteElementHelper.Contains(_OrderingList, oldElement))
      {
        LiteElementHelper.Replace(_OrderingList, oldElement, newElement);
        return;
      }
    }
    /// <summary>
    /// Null is ignored. There is no separate SetParent call here; the element goes to
    /// LiteElementHelper.AddElement together with this node.
    /// </summary>
    public void AddOrdering(LiteExpression ordering)
    {
      if (ordering == null)
        return;

      LiteElementHelper.AddElement(this, OrderingList, ordering);      
      return;
    }
    /// <summary>
    /// Reads the ordering list after the base data, the same order WriteData uses.
    /// </summary>
    public override void ReadData(System.IO.BinaryReader reader)
    {
      base.ReadData(reader);
      ReadElements(ref _OrderingList, reader);
    }
    public override void WriteData(System.IO.BinaryWriter writer)
    {
      base.WriteData(writer);
      LiteElement.Write(writer, _OrderingList);      
    }
    private LiteExpressionCollection OrderingList
    {
      get
      {
        if (_OrderingList == null)
          _OrderingList = new LiteExpressionCollection();

        return _OrderingList;
      }
    }
    /// <summary>
    /// Returns the shared empty collection until an ordering is added, cloned or read.
    /// </summary>
    public IExpressionCollection Orderings
    {
      get
      {
        if (_OrderingList == null)
          return EmptyLiteElements.EmptyIExpressionCollection;

        return _OrderingList;
      }
    }
    public override LanguageElementType ElementType
    {
      get
      {
        return LanguageElementType.OrderByExpression;
      }
    }
    public override int ImageIndex
    {
      get
      {
        return 18;
      }
    }
  }
}
