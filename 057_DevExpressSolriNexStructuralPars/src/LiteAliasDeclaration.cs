/*
 * Holds an alias declaration as a name paired with an expression and exposes no child elements to
 * traversal or replacement. Cloning copies both values onto a fresh instance, and WriteData and
 * ReadData store them after the base element's data in a fixed order that each must match.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	using System;
	using System.IO;
	using System.Xml.Serialization;
	using System.Security.Permissions;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
													
	[Serializable()]
	internal class LiteAliasDeclaration : LiteSolidElement, IAliasDeclaration
	{
		private string _AliasName;
		private IExpression _Expression;

		/// <summary>
		/// Used by Clone, which fills in the name and expression afterwards through CloneDataFrom.
		/// </summary>
		protected LiteAliasDeclaration()
			: this(string.Empty, null) {
		}

		public LiteAliasDeclaration(string name, LiteExpression expression) {

			_AliasName = name;
			_Expression = expression;
		
		}
		#region Overriden Methods

		protected override void Accept(IElementVisitor visitor) {

		}

		protected override IEnumerable<IElement> GetAllChildren() {

			yield break;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {

		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {

			if (source == null) {
				return;
			}
			if (Object.ReferenceEquals(source, null)) {
				return;
			}
			base.CloneDataFrom(source, options);
			
			if (!(source is LiteAliasDeclaration)) {
				return;
			}

			LiteAliasDeclaration literef = (LiteAliasDeclaration)source;

			_AliasName = literef._AliasName;
			// The expression reference is shared with the source rather than cloned, so both
			// copies point to the same expression object.
			_Expression = literef._Expression;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {

			LiteAliasDeclaration cloneElement = new LiteAliasDeclaration();
			cloneElement.CloneDataFrom(this, options);
			return cloneElement;
		}

		public override void WriteData(BinaryWriter writer) {
			
			base.WriteData(writer);
		
			// BinaryWriter.Write(string) throws on null, so the alias name must be non-null by the
			// time it is written.
			writer.Write(_AliasName);
			// Because of the cast, an expression that is not a LiteExpression is passed to Write
			// as null.
			Write(writer, _Expression as LiteExpression);
		
		}
		public override void ReadData(BinaryReader reader) {
			
			base.ReadData(reader);
			
			// Reads in the same order WriteData writes: base data, then the name string, then the
			// expression.
			_AliasName = reader.ReadString();
			_Expression = Read(reader) as LiteExpression;
		
		}
		#endregion

		#region Properties
		public override LanguageElementType ElementType {
			get {
				return LanguageElementType.NamespaceReference;			
			}
		}

		public override int ImageIndex {
			get {
				return 6;
			}
		}
		
		public string AliasName {
			get {
				return _AliasName;			
			}
		}

		public override string Name {
			get {
				return _AliasName;
			}
		}

		public IExpression Expression {
			get {
				return _Expression;			
			}		
		}
		#endregion
	}
}
