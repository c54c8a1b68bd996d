/*
 * Defines two alias-qualifier reference nodes built on LiteElementReferenceExpression, which
 * receives the name and the modified flag. The global variant passes an empty name and overrides
 * IsGlobal to return true. Each class overrides Clone so that a copy keeps its concrete type.
 */
using System;
using System.IO;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteQualifiedAliasExpression : LiteElementReferenceExpression, IQualifiedAliasExpression, IElementReferenceExpression, IReferenceExpression, IExpression, IElement, IGenericExpression, IWithSource {
		public LiteQualifiedAliasExpression() {
		}
		/// <summary>
		/// Passing only a name means the expression is not marked as modified.
		/// </summary>
		public LiteQualifiedAliasExpression(string name) : this(name, false) {
		}
		public LiteQualifiedAliasExpression(string name, bool isModified) : base (name, isModified) {
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteQualifiedAliasExpression result = new LiteQualifiedAliasExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.QualifiedAliasExpression; } }
		/// <summary>
		/// Virtual so the global subclass can report true; a plain alias always reports false.
		/// </summary>
		public virtual bool IsGlobal { get { return false; } }
	}
	[Serializable]
	class LiteGlobalQualifiedAliasExpression: LiteQualifiedAliasExpression {
		public LiteGlobalQualifiedAliasExpression(): this(false) {}
		public LiteGlobalQualifiedAliasExpression(bool isModified): base (string.Empty, isModified){}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			// Without this override the inherited Clone would build a plain
			// LiteQualifiedAliasExpression, and the copy's IsGlobal would be false.
			LiteGlobalQualifiedAliasExpression result = new LiteGlobalQualifiedAliasExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		public override bool IsGlobal { get { return true; } }
	}
}
