/*
 * Represents an extern alias as a leaf element that holds only a name. It has no children to
 * visit, enumerate or replace. Cloning creates a new instance and copies the base data and the
 * name into it.
 */
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteExternAlias : LiteSolidElement, IExternAlias {
		private string _Name;

		public LiteExternAlias() { }

		public LiteExternAlias(string name) {
			_Name = name;
		}

		#region Overrides
		protected override void Accept(IElementVisitor visitor) { }
		protected override System.Collections.Generic.IEnumerable<IElement> GetAllChildren() { yield break; }
		/// <summary>
		/// The name is copied only when the source is also a LiteExternAlias; otherwise just the
		/// base data is taken.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null) return;
			base.CloneDataFrom(source, options);
			LiteExternAlias expression = source as LiteExternAlias;
			if(expression == null) return;
			_Name = expression._Name;
		}

		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) { }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteExternAlias result = new LiteExternAlias();
			result.CloneDataFrom(this, options);
			return result;
		}
		#endregion

		#region Properties
		public override string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ExternAlias; } }
		public override int ImageIndex  { get { return 53; } }
		#endregion
	}
}
