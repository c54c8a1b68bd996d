/*
 * Represents a type reference identified by a name string, with no child elements. ReplaceChild
 * and AddTypeArgument do nothing, and WriteData and ReadData add nothing to the base data. Clone
 * creates an empty instance and copies the name through CloneDataFrom. Resolve hands the node to
 * the resolver, or returns null when the resolver is null.
 */
using System;
using System.IO;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteSimpleTypeReferenceExpression : LiteTypeReferenceExpression {
		string _Name;

		public LiteSimpleTypeReferenceExpression() {
		}

		public LiteSimpleTypeReferenceExpression(string name) {
			_Name = name;
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteSimpleTypeReferenceExpression))
				return;
			LiteSimpleTypeReferenceExpression original = (LiteSimpleTypeReferenceExpression)source;
			_Name = original._Name;
		}
		
		/// <summary>
		/// Derived nodes with children fall back to this call when no child of theirs matched, so
		/// it leaves the tree unchanged.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
		}
		
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteSimpleTypeReferenceExpression clone = new LiteSimpleTypeReferenceExpression();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		
		
		public override void AddTypeArgument(ITypeReferenceExpression argument) {
		}

		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}

		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}

		/// <summary>
		/// The name can be changed after construction and is the only state this class adds.
		/// </summary>
		public override string Name {
			get { return _Name; }
			set { _Name = value; }
		}
	}
}
