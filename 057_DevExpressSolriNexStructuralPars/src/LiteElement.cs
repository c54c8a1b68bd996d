/*
 * Serializable base for lightweight code-model elements that stores only a parent link and derives
 * tree queries from it. It walks up through Parent to find the enclosing type, member, namespace,
 * project or assembly. It walks down through a visitor or GetAllChildren to reach children and
 * siblings. Subclasses supply children, locations, element type and cloning, and the base turns
 * names, files and ranges into qualified names and per-file queries. Write emits a type byte, then
 * the name, then WriteData, and Read rebuilds the instance by that byte and replays ReadData, so
 * each subclass must read its fields in exactly the order it writes them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	abstract class LiteElement : IElement, ICloneable, IElementModifier {
		/// <summary>
		/// Only SetParent assigns this, and nothing in this class copies it during cloning or
		/// reading.
		/// </summary>
		private IElement _Parent;
		#region Abstract Members

		protected abstract void Accept(IElementVisitor visitor);
		protected abstract IEnumerable<IElement> GetAllChildren();
		public abstract void ReplaceChild(LiteElement oldElement, LiteElement newElement);
		public abstract void AddLocation(SourceFile file, TextRange range, TextRange nameRange);
		public abstract void RemoveLocation(SourceFile file);
		public abstract void RemoveLocationAt(int index);

		public abstract ISourceFile FirstFile { get; }
		public abstract TextRange FirstRange { get; }
		public abstract TextRange FirstNameRange { get; }
		public abstract LanguageElementType ElementType { get; }
		public abstract int ImageIndex { get; }

		#endregion
		public LiteElement() { }

		#region Implementation of ICloneable
		object ICloneable.Clone() {
			return this.Clone();
		}
		#endregion

		#region Implementation of IElement
		IElement IElement.Clone() {
			return Clone();
		}
		IElement IElement.Clone(ElementCloneOptions options) {
			return Clone(options);
		}
		void IElement.Accept(IElementVisitor visitor) {
			this.Accept(visitor);
		}
		IElement IElement.GetDeclaration() {
			return LiteModelUtils.GetDeclaration(this);
		}
		IElement IElement.GetDeclaration(bool restore) {
			return LiteModelUtils.GetDeclaration(this, restore);
		}
		/// <summary>
		/// Elements with an IAssemblyModel ancestor are built by ElementConverter, and all others
		/// go through LanguageElementRestorer.
		/// </summary>
		LanguageElement IElement.ToLanguageElement() {
			if(InReferencedAssembly)
				return ElementConverter.Build(this);
			return LanguageElementRestorer.ConvertToLanguageElement(this);
		}
		IElementCollection IElement.FindAllReferences() {
			return LiteModelUtils.FindAllReferences(this);
		}
		IElementCollection IElement.FindAllReferences(IElement scope) {
			return LiteModelUtils.FindAllReferences(scope, this);
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Walks the parent's AllChildren and remembers the last child seen; when this element
		/// comes up, that remembered child is the answer, or null if this element is first. The
		/// method also returns null when there is no parent or no child sequence, or when this
		/// element is not among the children. Matching is by reference.
		/// </summary>
		private IElement GetPreviousSibling() {
			IElement parent = this.Parent;
			if (parent == null) return null;

			IEnumerable<IElement> children = parent.AllChildren;
			if (children == null) return null;

			IElement previousSibling = null;
			foreach (IElement child in children) {
				if (child == this)
					return previousSibling;
				previousSibling = child;
			}
			return null;
		}
		/// <summary>
		/// Uses the same walk shifted by one step: once the remembered child is this element, the
		/// current child is returned. If this element is last, the loop ends and the method returns
		/// null.
		/// </summary>
		private IElement GetNextSibling() {
			IElement parent = this.Parent;
			if (parent == null)
				return null;

			IEnumerable<IElement> children = parent.AllChildren;
			if (children == null) return null;

			IElement previousSibling = null;
			foreach (IElement child in children) {
				if (previousSibling == this)
					return child;
				previousSibling = child;
			}
			return null;
		}
		#endregion

		#region Cloning-Support Methods
		/// <summary>
		/// The base only checks for null and copies nothing. Overrides call it first, then copy
		/// their own fields when the source has their type.
		/// </summary>
		protected virtual void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
		}
		#endregion

		#region Naming Support
		protected virtual string GetSignaturePart() {
			return LiteModelUtils.GetSignaturePart(this);
		}
		#endregion

		#region Parent/Child Helpers
		/// <summary>
		/// Makes this element the parent of each LiteElement in the list. Items of other types are
		/// skipped, and a null list is ignored.
		/// </summary>
		protected void SetParent(NodeList list) {
			if (list == null)
				return;
			for (int i = 0; i < list.Count; i++) {
				LiteElement node = list[i] as LiteElement;
				if (node != null)
					node.SetParent(this);
			}
		}
		/// <summary>
		/// Unlike NextSibling and PreviousSibling, this uses the visitor-built Children and
		/// IndexOf, so step can be any offset. For example, with 5 children and this element at
		/// index 3, step -1 gives index 2, while step 2 gives index 5, which is out of range, so
		/// the result is null.
		/// </summary>
		protected IElement GetSibling(int step) {
			IElement parent = this.Parent;
			if (parent == null)
				return null;
			IElementCollection children = parent.Children;
			if (children == null)
				return null;
			int index = children.IndexOf(this);
			if (index < 0)
				return null;
			int siblingIndex = index + step;
			if (siblingIndex < 0 || siblingIndex >= children.Count)
				return null;
			return children[siblingIndex];
		}
		#endregion

		#region Public Methods - Tree Modification
		/// <summary>
		/// The base ignores the element; only overrides store children.
		/// </summary>
		public virtual void AddChild(LiteElement element) {
			if (element == null) return;
		}
		public void SetParent(IElement parent) {
			_Parent = parent;
		}
		#endregion

		#region Public Methods - Searching
		/// <summary>
		/// The search starts at the parent, so this element itself never matches. It returns the
		/// nearest ancestor whose ElementType equals type or any entry of types, and null once the
		/// root is passed.
		/// </summary>
		public IElement GetParent(LanguageElementType type, params LanguageElementType[] types) {
			for (IElement parent = this.Parent; parent != null; parent = parent.Parent) {
				if (parent.ElementType == type)
					return parent;
				for (int i = 0, max = types.Length; i < max; i++)
					if (parent.ElementType == types[i])
						return parent;
			}
			return null;
		}
		/// <summary>
		/// The search is depth-first and pre-order: a child's own name is tested before its
		/// subtree, and the whole subtree is searched before the next child. Children is rebuilt by
		/// a visitor on every access, including each loop test here.
		/// </summary>
		public IElement FindChildByName(string name) {
			for (int i = 0; i < Children.Count; i++) {
				IElement element = Children[i];
				if (element.Name == name)
					return element;
				IElement found = element.FindChildByName(name);
				if (found != null)
					return found;
			}
			return null;
		}
		/// <summary>
		/// Ancestry is strict, so an element is never parented by itself.
		/// </summary>
		public bool IsParentedBy(IElement element) {
			for (IElement parent = this.Parent; parent != null; parent = parent.Parent)
				if (parent == element)
					return true;
			return false;
		}
		#endregion

		#region Public Methods - Properties
		/// <summary>
		/// Returns the nearest ancestor implementing IAssemblyModel, or null; InReferencedAssembly
		/// and ToLanguageElement depend on this.
		/// </summary>
		public IAssemblyModel GetAssemblyModel() {
			IElement element = this.Parent;
			while (element != null && !(element is IAssemblyModel))
				element = element.Parent;
			return element as IAssemblyModel;
		}
		#endregion

		#region Public Methods (Clone/Restore)
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void SetFakeFlag(bool isFakeNode) {
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual LiteElement Clone() {
			return Clone(ElementCloneOptions.Default);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual LiteElement Clone(ElementCloneOptions options) {
			return null;
		}
		#endregion

		#region Write(s)
		/// <summary>
		/// The collection layout is an Int32 count, then, only when the count is non-zero, a
		/// collection-type byte followed by each element through Write. ReadElements reads the same
		/// layout, so a null list and an empty list both write only the 0.
		/// </summary>
		internal static void Write(BinaryWriter writer, ISerializableCollection list) {
			if (list == null || list.Count == 0) {
				writer.Write(0);
				return;
			}
			int count = list.Count;
			writer.Write(count);
			writer.Write((byte)list.CollectionType);

			foreach (object item in list) {
				LiteElement element = item as LiteElement;
				element.Write(writer);
			}
		}
		protected virtual void WriteElementType(LiteElement element, BinaryWriter writer) {
			// The type byte comes from LiteElementRegistry, and Read maps it back through the same
			// registry; byte 0 stands for a null element.
			writer.Write((byte)LiteElementRegistry.GetElementType(element));
		}
		protected void WriteElementName(LiteElement element, BinaryWriter writer) {
			writer.Write(element.Name);
		}
		/// <summary>
		/// Writes four Int32 values in the order start line, start offset, end line, end offset,
		/// matching ReadRange.
		/// </summary>
		protected void WriteRange(BinaryWriter writer, TextRange range) {
			writer.Write(range.Start.Line);
			writer.Write(range.Start.Offset);
			writer.Write(range.End.Line);
			writer.Write(range.End.Offset);
		}
		protected void WriteRanges(BinaryWriter writer, TextRangeCollection ranges) {
			int count = ranges != null ? ranges.Count : 0;
			writer.Write(count);
			for (int i = 0; i < count; i++)
				WriteRange(writer, (TextRange)ranges[i]);
		}
		protected void WriteFile(BinaryWriter writer, ISourceFile file) {
			LiteDataWriter stream = writer as LiteDataWriter;
			if (stream == null)
				return;
			stream.WriteFile(file);
		}
		/// <summary>
		/// Files can only be written through a LiteDataWriter. With a plain BinaryWriter the count
		/// is forced to 0, so the stream still reads back correctly with no file entries.
		/// </summary>
		protected void WriteFiles(BinaryWriter writer, LiteSourceFileCollection files) {
			int count = files != null ? files.Count : 0;
			LiteDataWriter stream = writer as LiteDataWriter;
			if (stream == null)
				count = 0;
			writer.Write(count);
			for (int i = 0; i < count; i++)
				WriteFile(writer, files[i] as ISourceFile);
		}
		public virtual void WriteData(BinaryWriter writer) {
		}
		/// <summary>
		/// The record layout is the type byte, the name string, then subclass data, which is the
		/// order Read consumes.
		/// </summary>
		public virtual void Write(BinaryWriter writer) {
			WriteElementType(this, writer);
			WriteElementName(this, writer);
			WriteData(writer);
		}
		/// <summary>
		/// A null element is written as a single zero byte, which Read turns back into null.
		/// </summary>
		public static void Write(BinaryWriter writer, LiteElement element) {
			if (element == null) {
				writer.Write((byte)0);
				return;
			}
			element.Write(writer);
		}
		#endregion

		#region Read(s)
		static LiteElement CreateInstance(LiteElementType elementType) {
			return LiteElementRegistry.CreateInstance(elementType);
		}
		static LiteElementType ReadElementType(BinaryReader reader) {
			return (LiteElementType)reader.ReadByte();
		}
		protected static string ReadElementName(BinaryReader reader) {
			return reader.ReadString();
		}
		/// <summary>
		/// A count of 0 returns at once and leaves the caller's collection as it was passed, which
		/// may be null. Otherwise a new collection of the stored type replaces it, and each element
		/// read is added under the given parent through LiteElementHelper.
		/// </summary>
		internal static void ReadElements<T>(ref T collection, LiteElement parent, BinaryReader reader) where T : class, ISerializableCollection {
			int count = reader.ReadInt32();
			if (count == 0)
				return;
			CollectionType type = (CollectionType)reader.ReadByte();
			collection = LiteCollectionRegistry.CreateInstance(type) as T;

			for (int i = 0; i < count; i++) {
				LiteElement element = LiteElement.Read(reader);
				LiteElementHelper.AddElement(parent, collection, element);
			}
		}
		/// <summary>
		/// Works like the static overload, but this element is the parent of every element read.
		/// </summary>
		protected virtual void ReadElements<T>(ref T collection, BinaryReader reader) where T : class, ISerializableCollection {
			int count = reader.ReadInt32();
			if (count == 0)
				return;
			CollectionType type = (CollectionType)reader.ReadByte();
			collection = LiteCollectionRegistry.CreateInstance(type) as T;

			for (int i = 0; i < count; i++) {
				LiteElement element = LiteElement.Read(reader);
				LiteElementHelper.AddElement(this, collection, element);
			}
		}
		/// <summary>
		/// Mirrors WriteFile: only a LiteDataReader can read a file, and a plain reader yields
		/// null.
		/// </summary>
		protected ISourceFile ReadFile(BinaryReader reader) {
			LiteDataReader stream = reader as LiteDataReader;
			if (stream == null)
				return null;
			return stream.ReadFile();
		}
		/// <summary>
		/// Reads the count, then that many files, and drops null files, so the result can hold
		/// fewer files than the count.
		/// </summary>
		protected LiteSourceFileCollection ReadFiles(BinaryReader reader) {
			LiteSourceFileCollection collection = new LiteSourceFileCollection();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++) {
				ISourceFile file = ReadFile(reader);
				if (file != null)
					collection.Add(file);
			}
			return collection;
		}
		protected TextRange ReadRange(BinaryReader reader) {
			int startLine = reader.ReadInt32();
			int startOffset = reader.ReadInt32();
			int endLine = reader.ReadInt32();
			int endOffset = reader.ReadInt32();
			if (startLine == 0 && startOffset == 0 && endLine == 0 && endOffset == 0)
				return TextRange.Empty;
			return new TextRange(startLine, startOffset, endLine, endOffset);
		}
		protected TextRangeCollection ReadRanges(BinaryReader reader) {
			TextRangeCollection ranges = new TextRangeCollection();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++) {
				TextRange range = ReadRange(reader);
				ranges.Add(range);
			}
			return ranges;
		}
		public virtual void ReadData(BinaryReader reader) {
		}
		/// <summary>
		/// Type byte 0 means a null element was written. Any other byte is turned into an instance
		/// through the registry before the name and the subclass data are read.
		/// </summary>
		public static LiteElement Read(BinaryReader reader) {
			LiteElementType elementType = ReadElementType(reader);
			if ((byte)elementType == 0)
				return null;
			LiteElement element = CreateInstance(elementType);
			element.Name = ReadElementName(reader);
			element.ReadData(reader);
			return element;
		}
		#endregion

		/// <summary>
		/// The base getter always returns the empty string and the setter discards its value, so
		/// the name set in Read survives only in subclasses that override this property.
		/// </summary>
		public virtual string Name {
			get { return String.Empty; }
			set { }
		}

		public IElement Parent { 
			get { return _Parent; } 
		}

		/// <summary>
		/// Returns the nearest ancestor of any listed type kind, cast to ITypeElement; the cast
		/// gives null if that ancestor does not implement the interface.
		/// </summary>
		public ITypeElement ParentType {
			get { return GetParent(LanguageElementType.Class,
					LanguageElementType.ManagedClass,
					LanguageElementType.ValueClass,
					LanguageElementType.InterfaceClass,
					LanguageElementType.Struct,
					LanguageElementType.ManagedStruct,
					LanguageElementType.ValueStruct,
					LanguageElementType.Interface,
					LanguageElementType.Delegate,
					LanguageElementType.Module,
					LanguageElementType.Enum,
					LanguageElementType.Union) as ITypeElement; }
		}
		public IEventElement ParentEvent {
			get { return GetParent(LanguageElementType.Event) as IEventElement; }
		}
		public IMemberElement ParentMember {
			get { return GetParent(LanguageElementType.Method, 
					LanguageElementType.Property, 
					LanguageElementType.Event) as IMemberElement; }
		}
		public IMethodElement ParentMethod {
			get { return GetParent(LanguageElementType.Method) as IMethodElement; }
		}
		public IPropertyElement ParentProperty {
			get { return GetParent(LanguageElementType.Property) as IPropertyElement; }
		}
		public INamespaceElement ParentNamespace {
			get { return GetParent(LanguageElementType.Namespace) as INamespaceElement; }
		}
		/// <summary>
		/// Unlike the other Parent properties, this returns the element itself when it is a method
		/// or an accessor.
		/// </summary>
		public IElement ParentMethodOrAccessor {
			get {
				if (ElementType == LanguageElementType.Method || ElementType == LanguageElementType.PropertyAccessorGet ||
					ElementType == LanguageElementType.PropertyAccessorSet || ElementType == LanguageElementType.EventAdd ||
					ElementType == LanguageElementType.EventRemove || ElementType == LanguageElementType.EventRaise)
					return this;
				return GetParent(LanguageElementType.Method, LanguageElementType.PropertyAccessorGet, LanguageElementType.PropertyAccessorSet,
					LanguageElementType.EventAdd, LanguageElementType.EventRemove, LanguageElementType.EventRaise);
			}
		}
		/// <summary>
		/// A method ancestor is preferred over a property ancestor, and a property over an event;
		/// in each case the nearest ancestor of that kind is used.
		/// </summary>
		public IElement ParentMethodOrPropertyOrEvent {
			get {
				IElement element = ParentMethod;
				if (element != null)
					return element;
				element = ParentProperty;
				if (element != null)
					return element;
				return ParentEvent;
			}
		}
		/// <summary>
		/// Prefers a project ancestor, and otherwise asks the nearest source-file ancestor for its
		/// project.
		/// </summary>
		public IProjectElement Project {
			get {
				IProjectElement project = GetParent(LanguageElementType.ProjectElement) as IProjectElement;
				if (project != null)
					return project;
				ISourceFile file = GetParent(LanguageElementType.SourceFile) as ISourceFile;
				if (file != null)
					return file.Project;
				return null;
			}
		}
		public ISolutionElement Solution {
			get {
				IProjectElement project = Project;
				if (project == null) return null;
				return project.Solution;
			}
		}
		public IAssemblyModel AssemblyModel {
			get { return GetAssemblyModel(); }
		}
		/// <summary>
		/// Builds a fresh collection on every access by visiting this element with an
		/// ElementCollectorVisitor.
		/// </summary>
		public IElementCollection Children {
			get {
				ElementCollectorVisitor visitor = new ElementCollectorVisitor();
				this.Accept(visitor);
				return visitor.Collection;
			}
		}
		public IEnumerable<IElement> AllChildren {
			get { return this.GetAllChildren(); }
		}
		public virtual IElementCollection CodeChildren {
			get { return EmptyLiteElements.EmptyIElementCollection; }
		}
		public virtual ISourceFileCollection Files {
			get { return null; }
		}
		public virtual ITextRangeCollection Ranges {
			get { return null; }
		}
		public virtual ITextRangeCollection NameRanges {
			get { return null; }
		}
		/// <summary>
		/// The names of the files the element stands in, each once, in the order of Files.
		/// </summary>
		public List<string> GetFiles() {
			// Null entries are skipped, and a null Files collection gives an empty list. Repeated
			// files are detected by name with List.Contains.
			List<string> result = new List<string>();
			ISourceFileCollection files = Files;
			if (files == null)
				return result;
			for (int i = 0; i < files.Count; i++) {
				ISourceFile file = files[i];
				if (file != null && !result.Contains(file.Name))
					result.Add(file.Name);
			}
			return result;
		}
		/// <summary>
		/// The ranges the element covers in the named file (Files and Ranges are parallel).
		/// </summary>
		public ITextRangeCollection GetRangesInFile(string fileName) {
			TextRangeCollection result = new TextRangeCollection();
			ISourceFileCollection files = Files;
			ITextRangeCollection ranges = Ranges;
			if (files == null || ranges == null)
				return result;
			// The loop stops at the shorter of the two collections. For example, Files [a.cs,
			// b.cs, a.cs] and Ranges [r0, r1, r2] with fileName a.cs give [r0, r2]. The name
			// comparison is ordinal and case-sensitive.
			for (int i = 0; i < files.Count && i < ranges.Count; i++) {
				ISourceFile file = files[i];
				if (file != null && file.Name == fileName)
					result.Add(ranges[i]);
			}
			return result;
		}
		/// <summary>
		/// Joins the parent's full name and this element's signature part with a dot; for example,
		/// parent N.C and part M give N.C.M. Projects and source files contribute no prefix, so an
		/// element directly under one gets only its own part. An unnamed expression gets the parent
		/// name, " - " and its ToString text instead.
		/// </summary>
		public string FullName {
			get {
				string name = GetSignaturePart();
				if (Parent == null)
					return name;
				string parentName = null;
				if (Parent != null && !(Parent is IProjectElement) && !(Parent is ISourceFile))
					parentName = Parent.FullName;
				if (parentName == null || parentName.Length == 0)
					return name;
				if (this is IExpression && string.IsNullOrEmpty(name))
					return parentName + " - " + ToString();
				return parentName + "." + name;
			}
		}
		public string RootNamespaceFullName {
			get {
				string name = FullName;
				IProjectElement project = Project;
				if (project == null)
					return name;
				// With root namespace R and full name N.C the result is R.N.C, and an empty full
				// name becomes just R.
				if (project.HasRootNamespace) {
					if (name == null || name.Length == 0)
						name = project.RootNamespace;
					else
						name = String.Format("{0}.{1}", project.RootNamespace, name);
				}
				return name;
			}
		}
		public virtual IElement NextSibling {
			get { return GetNextSibling(); }
		}
		public virtual IElement PreviousSibling {
			get { return GetPreviousSibling(); }
		}
		/// <summary>
		/// This is true for any element that has an IAssemblyModel ancestor.
		/// </summary>
		public bool InReferencedAssembly {
			get { return this.AssemblyModel != null; }
		}
		public bool IsMember {
			get { return this is IMemberElement && !(this is ITypeElement); }
		}
		public bool IsNestedType {
			get { return this is ITypeElement && ParentType != null; }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool IsFakeNode {
			get { return false; }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool IsTypeDeclaration {
			get { return false; }
		}
			#region IElementModifier Members
		/// <summary>
		/// Arguments that are not LiteElement instances reach ReplaceChild as null.
		/// </summary>
		void IElementModifier.ReplaceChild(IElement oldNode, IElement newNode) {
			LiteElement oldLiteNode = oldNode as LiteElement;
			LiteElement newLiteNode = newNode as LiteElement;
			this.ReplaceChild(oldLiteNode, newLiteNode);
		}

		void IElementModifier.SetFakeNode(bool isFakeNode) {
			SetFakeFlag(isFakeNode);
		}

		#endregion
	}
}
