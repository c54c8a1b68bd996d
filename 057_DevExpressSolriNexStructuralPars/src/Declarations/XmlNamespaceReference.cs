using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// VB's import of an XML namespace (Imports &lt;xmlns:prefix="namespace"&gt;): the prefix is its
	/// name.
	/// </summary>
	[Serializable]
	public class XmlNamespaceReference : NamespaceReference
	{
		string _NamespaceName;

		public XmlNamespaceReference()
		{
		}
		public XmlNamespaceReference(string prefix, string namespaceName)
			: base(prefix)
		{
			_NamespaceName = namespaceName;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			XmlNamespaceReference reference = source as XmlNamespaceReference;
			if (reference != null)
				_NamespaceName = reference._NamespaceName;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			XmlNamespaceReference result = new XmlNamespaceReference();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.XmlNamespaceReference; }
		}
		/// <summary>
		/// The namespace the prefix stands for.
		/// </summary>
		public string NamespaceName
		{
			get { return _NamespaceName; }
			set { _NamespaceName = value; }
		}
	}
}
