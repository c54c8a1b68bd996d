using System;

namespace DevExpress.SolriNex.StructuralParser
{
	public interface IXmlAttributeDeclaration : IBaseXmlNode
	{
	}

	/// <summary>
	/// What an element declaration of a DTD allows as the element's content.
	/// </summary>
	public interface IXmlBaseContentSpec
	{
	}

	/// <summary>
	/// A part of a content model: an element name, or a choice or sequence of particles.
	/// </summary>
	public interface IXmlContentParticle
	{
	}

	/// <summary>
	/// One attribute that an attribute-list declaration of a DTD declares.
	/// </summary>
	[Serializable]
	public class XmlAttributeDeclaration : BaseXmlNode, IXmlAttributeDeclaration
	{
		public override BaseElement Clone(ElementCloneOptions options)
		{
			XmlAttributeDeclaration result = new XmlAttributeDeclaration();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override XmlNodeType XmlNodeType
		{
			get { return XmlNodeType.AttributeDecl; }
		}
	}

	/// <summary>
	/// The external identifier of an entity or notation: where its text is found.
	/// </summary>
	[Serializable]
	public abstract class NewExternalIDLink : BaseXmlNode
	{
	}

	/// <summary>
	/// An external identifier given by a public identifier ("PUBLIC ...").
	/// </summary>
	[Serializable]
	public class NewExternalIDPublicLink : NewExternalIDLink
	{
		public override BaseElement Clone(ElementCloneOptions options)
		{
			NewExternalIDPublicLink result = new NewExternalIDPublicLink();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override XmlNodeType XmlNodeType
		{
			get { return XmlNodeType.ExternalPublicID; }
		}
	}

	/// <summary>
	/// An external identifier given by a system identifier ("SYSTEM ...").
	/// </summary>
	[Serializable]
	public class NewExternalIDSystemLink : NewExternalIDLink
	{
		public override BaseElement Clone(ElementCloneOptions options)
		{
			NewExternalIDSystemLink result = new NewExternalIDSystemLink();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override XmlNodeType XmlNodeType
		{
			get { return XmlNodeType.ExternalSystemID; }
		}
	}
}
