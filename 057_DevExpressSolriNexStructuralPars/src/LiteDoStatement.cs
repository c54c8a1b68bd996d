/*
 * Models three loop statements as nodes of a lightweight syntax tree: a do loop, a while loop, and
 * a for loop that derives from an abstract conditional-statement base whose overrides only forward
 * to its own base. Each node keeps its parts in private fields and exposes them through read-only
 * or interface-typed properties. A node makes itself the parent of each part assigned through a
 * Set method, and it calls SetParent on collections that are copied in by cloning. Visiting, child
 * enumeration, cloning, child replacement and binary serialization all walk the same fields, so a
 * new field must be added to each of these paths. ReadData must also consume values in exactly the
 * order WriteData emits them. Collections are created lazily when items are added, while the
 * public getters return shared empty collections instead of allocating one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser
{
    /// <summary>
    /// Do loop node with a condition and a body list; the condition is stored as a LiteExpression
    /// so it can be parented and cloned, while the Condition property exposes it only as
    /// IExpression.
    /// </summary>
    [Serializable]
    class LiteDoStatement : LiteStatement, IDoStatement
    {
        /// <summary>
        /// Loop test; stays null until it is assigned through the constructor, SetCondition,
        /// ReplaceChild, cloning or ReadData.
        /// </summary>
        LiteExpression _Condition;
        /// <summary>
        /// Body statements; stays null until AddChild, cloning or ReadData fills it, which lets
        /// Accept, GetAllChildren and CodeChildren skip it without allocating.
        /// </summary>
        IElementCollection _ChildrenList;
        /// <summary>
        /// Used by Clone, which fills the empty instance through CloneDataFrom afterwards.
        /// </summary>
        public LiteDoStatement()
        {
        }
        /// <summary>
        /// Routes through SetCondition so the expression gets this statement as its parent.
        /// </summary>
        public LiteDoStatement(LiteExpression condition)
        {
            SetCondition(condition);
        }
        /// <summary>
        /// Visits the body before the condition, the order in which a do loop writes them; the
        /// while loop reverses this. Parts that are null are skipped.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
            if (_ChildrenList != null)
                LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
            if (_Condition != null)
                visitor.Visit(_Condition);
        }
        /// <summary>
        /// Yields children lazily in the same order Accept visits them, body members first and then
        /// the condition; a node with neither part yields nothing.
        /// </summary>
        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_ChildrenList != null)
            {
                foreach (IElement member in _ChildrenList)
                    yield return member;
            }
            if (_Condition != null)
                yield return _Condition;
        }
        /// <summary>
        /// Base data is copied for any non-null source, but the loop parts are copied only when the
        /// source is a LiteDoStatement; for other types the method returns after the base copy. A
        /// null condition or body in the source leaves this node's field as it was rather than
        /// clearing it.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteDoStatement))
                return;
            LiteDoStatement sourceElement = (LiteDoStatement)source;
            // The clone is cast with as, so a clone that is not a LiteExpression leaves the
            // condition null.
            if (sourceElement._Condition != null)
                SetCondition(sourceElement._Condition.Clone(options) as LiteExpression);
            if (sourceElement._ChildrenList != null)
            {
                // The deep-cloned list is handed to SetParent so the copy's body belongs to this
                // node, just as SetCondition parents a single expression.
                _ChildrenList = sourceElement._ChildrenList.DeepClone(options);
                SetParent(_ChildrenList);
            }
        }

        /// <summary>
        /// Null is ignored; otherwise the element goes into the body through ChildrenList, which
        /// creates the list on first use. The condition is never added here, only set through
        /// SetCondition.
        /// </summary>
        public override void AddChild(LiteElement element)
        {
            if (element == null)
                return;
            LiteElementHelper.AddElement(this, ChildrenList, element);
        }
        /// <summary>
        /// The condition is matched by reference first, then the body is searched; if oldElement is
        /// in neither, nothing changes. A replacement for the condition that is not a
        /// LiteExpression becomes null through the as cast.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (_Condition == oldElement)
                SetCondition(newElement as LiteExpression);
            else if (LiteElementHelper.Contains(_ChildrenList, oldElement))
                LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
        }
        /// <summary>
        /// Passing null clears the condition; the previous expression is simply dropped without any
        /// change to its parent.
        /// </summary>
        public void SetCondition(LiteExpression expression)
        {
            _Condition = expression;
            if (_Condition != null)
                _Condition.SetParent(this);
        }
        /// <summary>
        /// Builds an empty node and lets CloneDataFrom copy every part, so all per-field copy rules
        /// live in one place.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteDoStatement elementClone = new LiteDoStatement();
            elementClone.CloneDataFrom(this, options);
            return elementClone;
        }
        /// <summary>
        /// Private accessor used when adding: it creates the body list on first access, unlike
        /// CodeChildren, which never allocates.
        /// </summary>
        IElementCollection ChildrenList
        {
            get
            {
                if (_ChildrenList == null)
                    _ChildrenList = new IElementCollection();
                return _ChildrenList;
            }
        }
        /// <summary>
        /// Reads in the order WriteData writes: base data, then the condition, then the body;
        /// changing one order without the other misreads the stream. The condition goes through
        /// SetCondition to be parented, and the body is read straight into the field by reference.
        /// </summary>
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            SetCondition((LiteExpression)Read(reader));
            ReadElements(ref _ChildrenList, reader);
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            Write(writer, _Condition);
            Write(writer, _ChildrenList);
        }
        /// <summary>
        /// Returns a shared empty collection when there is no body, so callers need no null check
        /// and reading never creates a list.
        /// </summary>
        public override IElementCollection CodeChildren
        {
            get
            {
                if (_ChildrenList == null)
                    return EmptyLiteElements.EmptyIElementCollection;
                return _ChildrenList;
            }
        }
        /// <summary>
        /// Read-only here; the condition changes only through SetCondition or ReplaceChild.
        /// </summary>
        public IExpression Condition
        {
            get { return _Condition; }
        }
        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.Do; }
        }
        public override int ImageIndex
        {
            get { return 13; }
        }
    }

    /// <summary>
    /// While loop node with the same fields and plumbing as the do loop; it differs in visiting and
    /// enumerating the condition before the body, and in its element type and image index.
    /// </summary>
    [Serializable]
    class LiteWhileStatement : LiteStatement, IWhileStatement
    {
        LiteExpression _Condition;
        IElementCollection _ChildrenList;
        public LiteWhileStatement()
        {
        }
        public LiteWhileStatement(LiteExpression condition)
        {
            SetCondition(condition);
        }
        /// <summary>
        /// Condition first, then body, the order in which a while loop writes them.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
            if (_Condition != null)
                visitor.Visit(_Condition);
            if (_ChildrenList != null)
                LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
        }
        /// <summary>
        /// Same order as Accept: the condition, then each body member.
        /// </summary>
        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_Condition != null)
                yield return _Condition;
            if (_ChildrenList != null)
            {
                foreach (IElement member in _ChildrenList)
                    yield return member;
            }
        }
        /// <summary>
        /// Same copy rules as the do loop: base data always, loop parts only from a
        /// LiteWhileStatement, and null source parts leave this node's fields untouched.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteWhileStatement))
                return;
            LiteWhileStatement sourceElement = (LiteWhileStatement)source;
            if (sourceElement._Condition != null)
                SetCondition(sourceElement._Condition.Clone(options) as LiteExpression);
            if (sourceElement._ChildrenList != null)
            {
                _ChildrenList = sourceElement._ChildrenList.DeepClone(options);
                SetParent(_ChildrenList);
            }
        }

        public override void AddChild(LiteElement element)
        {
            if (element == null)
                return;
            LiteElementHelper.AddElement(this, ChildrenList, element);
        }
        /// <summary>
        /// First match wins: the condition by reference, then the body; an unknown oldElement is
        /// ignored.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (_Condition == oldElement)
                SetCondition(newElement as LiteExpression);
            else if (LiteElementHelper.Contains(_ChildrenList, oldElement))
                LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
        }
        public void SetCondition(LiteExpression expression)
        {
            _Condition = expression;
            if (_Condition != null)
                _Condition.SetParent(this);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteWhileStatement elementClone = new LiteWhileStatement();
            elementClone.CloneDataFrom(this, options);
            return elementClone;
        }
        /// <summary>
        /// Order must match WriteData: base data, condition, body.
        /// </summary>
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            SetCondition((LiteExpression)Read(reader));
            ReadElements(ref _ChildrenList, reader);
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            Write(writer, _Condition);
            Write(writer, _ChildrenList);
        }
        IElementCollection ChildrenList
        {
            get
            {
                if (_ChildrenList == null)
                    _ChildrenList = new IElementCollection();
                return _ChildrenList;
            }
        }
        /// <summary>
        /// Hands out a shared empty collection instead of null when the body was never created.
        /// </summary>
        public override IElementCollection CodeChildren
        {
            get
            {
                if (_ChildrenList == null)
                    return EmptyLiteElements.EmptyIElementCollection;
                return _ChildrenList;
            }
        }
        public IExpression Condition
        {
            get { return _Condition; }
        }
        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.While; }
        }
        public override int ImageIndex
        {
            get { return 55; }
        }
    }

    /// <summary>
    /// Abstract base for conditional statements; its serialization overrides only forward to the
    /// base class, so it adds nothing to the stream.
    /// </summary>
    [Serializable]
    abstract class LiteConditionalStatement : LiteStatement, IConditionalStatement
    {
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
        }
        /// <summary>
        /// Protected, so only derived statements such as the for loop can be constructed.
        /// </summary>
        protected LiteConditionalStatement()
        {
        }
    }

    /// <summary>
    /// For loop node holding initializers, a condition and incrementors, plus to, step and next
    /// expressions and a body. Single parts have Set methods that parent them; lists have Add, Set
    /// and Remove methods that work through lazily created private lists.
    /// </summary>
    [Serializable]
    class LiteForStatement : LiteConditionalStatement, IForStatement
    {
        LiteExpression _Condition;
        /// <summary>
        /// Initializers are a general element collection, while incrementors and next expressions
        /// use LiteExpressionCollection, which is why their clones and property setters need an as
        /// cast.
        /// </summary>
        IElementCollection _Initializers;
        LiteExpressionCollection _Incrementors;
        LiteExpression _ToExpression;
        LiteExpression _StepExpression;
        LiteExpressionCollection _NextExpressions;
        IElementCollection _ChildrenList;
        public LiteForStatement()
        {
        }
        /// <summary>
        /// Each Set call clears and then refills its list, so null arguments still leave allocated
        /// lists; new LiteForStatement(null, null, null) ends with empty, non-null initializer and
        /// incrementor lists and no condition.
        /// </summary>
        public LiteForStatement(IElementCollection initializers, LiteExpression condition, LiteExpressionCollection incrementors)
        {
            SetInitializers(initializers);
            SetCondition(condition);
            SetIncrementors(incrementors);
        }
        /// <summary>
        /// Visits condition, initializers, incrementors, to, step, next expressions and then the
        /// body, skipping any part that is null.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
            if (_Condition != null)
                visitor.Visit(_Condition);
            if (_Initializers != null)
                LiteModelUtils.VisitNodeList(_Initializers, visitor);
            if (_Incrementors != null)
                LiteModelUtils.VisitNodeList(_Incrementors, visitor);
            if (_ToExpression != null)
                visitor.Visit(_ToExpression);
            if (_StepExpression != null)
                visitor.Visit(_StepExpression);
            if (_NextExpressions != null)
                LiteModelUtils.VisitNodeList(_NextExpressions, visitor);
            if (_ChildrenList != null)
                LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
        }
        /// <summary>
        /// Yields the same sequence that Accept visits, so the two must be changed together.
        /// </summary>
        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_Condition != null)
                yield return _Condition;
            if (_Initializers != null)
            {
                foreach (IElement member in _Initializers)
                    yield return member;
            }
            if (_Incrementors != null)
            {
                foreach (IElement member in _Incrementors)
                    yield return member;
            }
            if (_ToExpression != null)
                yield return _ToExpression;
            if (_StepExpression != null)
                yield return _StepExpression;
            if (_NextExpressions != null)
            {
                foreach (IElement member in _NextExpressions)
                    yield return member;
            }
            if (_ChildrenList != null)
            {
                foreach (IElement member in _ChildrenList)
                    yield return member;
            }
        }
        /// <summary>
        /// Each part is copied only when the source has it. The cloned incrementor and
        /// next-expression lists are cast back with as, so a DeepClone result of another type would
        /// leave that field null.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteForStatement))
                return;
            LiteForStatement sourceElement = (LiteForStatement)source;
            if (sourceElement._Condition != null)
                SetCondition(sourceElement._Condition.Clone(options) as LiteExpression);
            if (sourceElement._Initializers != null)
            {
                _Initializers = sourceElement._Initializers.DeepClone(options);
                SetParent(_Initializers);
            }
            if (sourceElement._Incrementors != null)
            {
                _Incrementors = sourceElement._Incrementors.DeepClone(options) as LiteExpressionCollection;
                SetParent(_Incrementors);
            }
            if (sourceElement._ToExpression != null)
                SetToExpression(sourceElement._ToExpression.Clone(options) as LiteExpression);
            if (sourceElement._StepExpression != null)
                SetStepExpression(sourceElement._StepExpression.Clone(options) as LiteExpression);
            if (sourceElement._NextExpressions != null)
            {
                _NextExpressions = sourceElement._NextExpressions.DeepClone(options) as LiteExpressionCollection;
                SetParent(_NextExpressions);
            }
            if (sourceElement._ChildrenList != null)
            {
                _ChildrenList = sourceElement._ChildrenList.DeepClone(options);
                SetParent(_ChildrenList);
            }
        }

        public override void AddChild(LiteElement element)
        {
            if (element == null)
                return;
            LiteElementHelper.AddElement(this, ChildrenList, element);
        }
        /// <summary>
        /// Checks the parts in a fixed order and replaces only the first match: condition,
        /// initializers, incrementors, to, step, body, then next expressions. Single parts are
        /// compared by reference and take the new element through an as cast, while list parts go
        /// through LiteElementHelper. An element found in none of them is ignored.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (_Condition == oldElement)
                SetCondition(newElement as LiteExpression);
            else if (LiteElementHelper.Contains(_Initializers, oldElement))
                LiteElementHelper.Replace(_Initializers, oldElement, newElement);
            else if (LiteElementHelper.Contains(_Incrementors, oldElement))
                LiteElementHelper.Replace(_Incrementors, oldElement, newElement);
            else if (_ToExpression == oldElement)
                SetToExpression(newElement as LiteExpression);
            else if (_StepExpression == oldElement)
                SetStepExpression(newElement as LiteExpression);
            else if (LiteElementHelper.Contains(_ChildrenList, oldElement))
                LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
            else if (LiteElementHelper.Contains(_NextExpressions, oldElement))
                LiteElementHelper.Replace(_NextExpressions, oldElement, newElement);
        }
        public void SetCondition(LiteExpression condition)
        {
            _Condition = condition;
            if (_Condition != null)
                _Condition.SetParent(this);
        }
        public void SetToExpression(LiteExpression to)
        {
            _ToExpression = to;
            if (_ToExpression != null)
                _ToExpression.SetParent(this);
        }
        public void SetStepExpression(LiteExpression step)
        {
            _StepExpression = step;
            if (_StepExpression != null)
                _StepExpression.SetParent(this);
        }
        /// <summary>
        /// A null initializer is skipped; a non-null one forces the initializer list to exist.
        /// </summary>
        public void AddInitializer(LiteElement initializer)
        {
            if (initializer == null)
                return;
            LiteElementHelper.AddElement(this, InitializersList, initializer);
        }
        public void AddInitializers(IElementCollection initializers)
        {
            if (initializers == null)
                return;
            LiteElementHelper.AddElements(this, InitializersList, initializers);
        }
        /// <summary>
        /// Clears before adding, so the list ends up holding only the given items; with null it is
        /// left empty but allocated.
        /// </summary>
        public void SetInitializers(IElementCollection initializers)
        {
            InitializersList.Clear();
            AddInitializers(initializers);
        }
        /// <summary>
        /// Passes the field, which may be null, rather than the lazy accessor, so removing never
        /// creates the list.
        /// </summary>
        public void RemoveInitializer(LiteElement initializer)
        {
            LiteElementHelper.RemoveElement(_Initializers, initializer);
        }

        public void AddIncrementor(LiteExpression incrementor)
        {
            if (incrementor == null)
                return;
            LiteElementHelper.AddElement(this, IncrementorsList, incrementor);
        }
        public void AddIncrementors(LiteExpressionCollection incrementors)
        {
            if (incrementors == null)
                return;
            LiteElementHelper.AddElements(this, IncrementorsList, incrementors);
        }
        /// <summary>
        /// Same clear-then-add pattern as SetInitializers, applied to the incrementors.
        /// </summary>
        public void SetIncrementors(LiteExpressionCollection incrementors)
        {
            IncrementorsList.Clear();
            AddIncrementors(incrementors);
        }
        public void RemoveIncrementor(LiteExpression incrementor)
        {
            LiteElementHelper.RemoveElement(_Incrementors, incrementor);
        }

        /// <summary>
        /// A null expression is skipped; otherwise the next-expression list is created on demand.
        /// </summary>
        public void AddNextExpression(LiteExpression next)
        {
            if (next == null)
                return;
            LiteElementHelper.AddElement(this, NextExpressionsList, next);
        }
        public void AddNextExpressions(LiteExpressionCollection expressions)
        {
            if (expressions == null)
                return;
            LiteElementHelper.AddElements(this, NextExpressionsList, expressions);
        }
        /// <summary>
        /// Clears before adding, so passing null leaves an empty next-expression list.
        /// </summary>
        public void SetNextExpressions(LiteExpressionCollection expressions)
        {
            NextExpressionsList.Clear();
            AddNextExpressions(expressions);
        }
        public void RemoveNextExpression(LiteExpression expression)
        {
            LiteElementHelper.RemoveElement(_NextExpressions, expression);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteForStatement elementClone = new LiteForStatement();
            elementClone.CloneDataFrom(this, options);
            return elementClone;
        }
        /// <summary>
        /// Reads base data, then the condition, initializers, incrementors, to, step, next
        /// expressions and body, the exact order WriteData emits. Single expressions go through
        /// their Set methods to be parented, while lists are read into their fields by reference.
        /// </summary>
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            SetCondition((LiteExpression)Read(reader));
            ReadElements(ref _Initializers, reader);
            ReadElements(ref _Incrementors, reader);
            SetToExpression((LiteExpression)Read(reader));
            SetStepExpression((LiteExpression)Read(reader));
            ReadElements(ref _NextExpressions, reader);
            ReadElements(ref _ChildrenList, reader);
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            Write(writer, _Condition);
            Write(writer, _Initializers);
            Write(writer, _Incrementors);
            Write(writer, _ToExpression);
            Write(writer, _StepExpression);
            Write(writer, _NextExpressions);
            Write(writer, _ChildrenList);
        }
        /// <summary>
        /// Private lazy accessors used by the Add and Set methods; the public properties below
        /// never allocate.
        /// </summary>
        IElementCollection InitializersList
        {
            get
            {
                if (_Initializers == null)
                    _Initializers = new IElementCollection();
                return _Initializers;
            }
        }
        LiteExpressionCollection IncrementorsList
        {
            get
            {
                if (_Incrementors == null)
                    _Incrementors = new LiteExpressionCollection();
                return _Incrementors;
            }
        }
        LiteExpressionCollection NextExpressionsList
        {
            get
            {
                if (_NextExpressions == null)
                    _NextExpressions = new LiteExpressionCollection();
                return _NextExpressions;
            }
        }
        IElementCollection ChildrenList
        {
            get
            {
                if (_ChildrenList == null)
                    _ChildrenList = new IElementCollection();
                return _ChildrenList;
            }
        }
        /// <summary>
        /// Setters take interface types but route through SetCondition with an as cast, so a value
        /// that is not a LiteExpression clears the condition.
        /// </summary>
        public IExpression Condition
        {
            get { return _Condition; }
            set { SetCondition(value as LiteExpression); }
        }
        public IElementCollection Initializers
        {
            get
            {
                if (_Initializers == null)
                    return EmptyLiteElements.EmptyIElementCollection;
                return _Initializers;
            }
            set { SetInitializers(value); }
        }
        /// <summary>
        /// The setter casts to LiteExpressionCollection; a collection of any other type becomes
        /// null, and SetIncrementors then leaves the list empty.
        /// </summary>
        public IExpressionCollection Incrementors
        {
            get
            {
                if (_Incrementors == null)
                    return EmptyLiteElements.EmptyIExpressionCollection;
                return _Incrementors;
            }      
            set { SetIncrementors(value as LiteExpressionCollection); }
        }
        public IExpression ToExpression
        {
            get { return _ToExpression; }
            set { SetToExpression(value as LiteExpression); }
        }
        public IExpression StepExpression
        {
            get { return _StepExpression; }
            set { SetStepExpression(value as LiteExpression); }
        }
        public IExpressionCollection NextExpressions
        {
            get
            {
                if (_NextExpressions == null)
                    return EmptyLiteElements.EmptyIExpressionCollection;
                return _NextExpressions;
            }
            set { SetNextExpressions(value as LiteExpressionCollection); }
        }
        /// <summary>
        /// Exposes only the body; the condition, initializers and other loop parts are reached
        /// through their own properties or GetAllChildren.
        /// </summary>
        public override IElementCollection CodeChildren
        {
            get 
            {
                if (_ChildrenList == null)
                    return EmptyLiteElements.EmptyIElementCollection;
                return _ChildrenList;
            }
        }
        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.For; }
        }
        public override int ImageIndex
        {
            get { return 24; }
        }
    }
}
