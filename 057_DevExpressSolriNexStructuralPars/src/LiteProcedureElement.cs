/*
 * Three method kinds built on LiteMethodElement share its data, visiting and serialization. A
 * procedure adds nothing beyond its own clone type. A procedure prototype reports itself as a
 * method prototype. A type initializer reports itself as both a type initializer and a
 * constructor.
 */
using System;
using System.IO;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	internal class LiteProcedureElement : LiteMethodElement {
	  public LiteProcedureElement() {
	  }
	  public LiteProcedureElement(string name)
		: base(name) {
	  }
	  /// <summary>
	  /// Each Clone creates its own concrete type before CloneDataFrom, so a clone keeps the
	  /// source's subclass and its overridden properties.
	  /// </summary>
	  [EditorBrowsable(EditorBrowsableState.Never)]
	  public override LiteElement Clone(ElementCloneOptions options) {
		LiteProcedureElement element = new LiteProcedureElement();
		element.CloneDataFrom(this, options);
		return element;
	  }
	  public override void ReadData(BinaryReader reader) {
		base.ReadData(reader);
	  }
	  public override void WriteData(BinaryWriter writer) {
		base.WriteData(writer);
	  }
	}
	/// <summary>
	/// Inherits all procedure data unchanged; only the element kind differs.
	/// </summary>
	[Serializable]
	internal class LiteProcedurePrototype : LiteProcedureElement, IMethodPrototypeElement {
	  public LiteProcedurePrototype() {
	  }
	  public LiteProcedurePrototype(string name)
		: base(name) {
	  }
	  [EditorBrowsable(EditorBrowsableState.Never)]
	  public override LiteElement Clone(ElementCloneOptions options) {
		LiteProcedurePrototype element = new LiteProcedurePrototype();
		element.CloneDataFrom(this, options);
		return element;
	  }
	  public override void ReadData(BinaryReader reader) {
		base.ReadData(reader);
	  }
	  public override void WriteData(BinaryWriter writer) {
		base.WriteData(writer);
	  }
	  /// <summary>
	  /// Overrides the kind inherited from the method base so prototypes can be told apart from
	  /// procedures with a body.
	  /// </summary>
	  public override LanguageElementType ElementType { get { return LanguageElementType.MethodPrototype; } }
	}
	[Serializable]
	internal class LiteTypeInitializerElement : LiteMethodElement, IMethodElement {
	  public LiteTypeInitializerElement() {
	  }
	  public LiteTypeInitializerElement(string name) : base(name) {
	  }
	  [EditorBrowsable(EditorBrowsableState.Never)]
	  public override LiteElement Clone(ElementCloneOptions options) {
		LiteTypeInitializerElement element = new LiteTypeInitializerElement();
		element.CloneDataFrom(this, options);
		return element;
	  }
	  public override void ReadData(BinaryReader reader) {
		base.ReadData(reader);
	  }
	  public override void WriteData(BinaryWriter writer) {
		base.WriteData(writer);
	  }
	  public override bool IsTypeInitializer { get { return true; } }
	  /// <summary>
	  /// Both flags are true, so code that checks IsConstructor also treats a type initializer as a
	  /// constructor.
	  /// </summary>
	  public override bool IsConstructor { get { return true; } }
	}
}
