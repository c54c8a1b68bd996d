/*
 * Base for expression elements that adds an IsStatement flag and type tests. The flag is copied on
 * clone and written after the base location data, and ReadData reads it back in the same position.
 * The type tests resolve the expression to a type element and ask that type whether it matches a
 * full type name.
 */
using System;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	abstract class LiteExpression : LiteSolidElement, IExpression {
		private bool _IsStatement;

		public LiteExpression() { }

		#region Cloning-Support Methods
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteExpression))
				return;
			LiteExpression le = (LiteExpression)source;
			this._IsStatement = le._IsStatement;
		}
		#endregion

		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			writer.Write(_IsStatement);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			_IsStatement = reader.ReadBoolean();
		}

		#region Resolution
		public abstract IElement Resolve(ISourceTreeResolver resolver);
		/// <summary>
		/// Each call creates a new SourceTreeResolver and routes through the resolver overload.
		/// </summary>
		public virtual bool Is(string fullTypeName) {
			SourceTreeResolver resolver = new SourceTreeResolver();
			return ((IExpression)this).Is(resolver, fullTypeName);
		}
		public virtual bool Is(ITypeElement type) {
			if(type == null) return false;
			return Is(type.FullName);
		}
		public virtual bool Is(Type type) {
			if(type == null) return false;
			return Is(type.FullName);
		}
		/// <summary>
		/// Returns false when there is no resolver or when the expression does not resolve to a
		/// type element.
		/// </summary>
		public virtual bool Is(ISourceTreeResolver resolver, string fullTypeName) {
			if (resolver == null)
				return false;
			ITypeElement type = resolver.ResolveExpression(this) as ITypeElement;
			if (type == null)
				return false;
			return type.Is(resolver, fullTypeName);
		}
		#endregion

		#region Properties
		public bool IsStatement {
			get { return _IsStatement; }
			set { _IsStatement = value; }
		}
		#endregion
	}
}
