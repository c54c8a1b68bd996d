/*
 * Plans and performs the addition of a name="value" attribute to a parsed HTML element, and offers
 * static lookups of attributes by name and value. HtmlAttributeInsertion does all of its work in
 * the constructor: it finds the named attribute through AttributeHelper, decides whether insertion
 * is possible, and only then works out the text, the point and the resulting range. Insert writes
 * the text into the element's TextDocument, while GetFileChange describes the same edit as a
 * zero-length replacement in the file. The AttributeHelper methods return null or false for a null
 * element or an empty name, and compare values without regard to case.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.Refactor.Core.ASP.ASPHelpers
{
	/// <summary>
	/// All computed fields are set once, by FillFields in the constructor, so edits made to the
	/// document afterwards are not reflected in InsertionPoint or InsertionText.
	/// </summary>
	public class HtmlAttributeInsertion
	{
		#region Private Fields

		private string _Value;
		private string _Name;
		private HtmlElement _Parent;
		/// <summary>
		/// The attribute already on the element with the requested name, or null; when it is
		/// present, both the text and the point switch to the value-only form.
		/// </summary>
		private HtmlAttribute _PresentedAttribute;
		private bool _CanInsert;
		private string _InsertionText;
		/// <summary>
		/// Stays SourcePoint.Empty when insertion is refused; Insert treats an empty point as
		/// nothing to do.
		/// </summary>
		private SourcePoint _InsertionPoint;
		/// <summary>
		/// GetFileChange only tests this range for emptiness; the change itself is built from the
		/// point alone.
		/// </summary>
		private SourceRange _InsertionRange;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor. Initialize parent element, attribute name and attribute value.
		/// </summary>
		/// <param name="parent">Element, which could present the new attribute.</param>
		/// <param name="name">Attribute name.</param>
		/// <param name="value">Attribute value.</param>
		public HtmlAttributeInsertion(HtmlElement parent, string name, string value)
		{
			this._Name = name;
			this._Value = value;
			this._Parent = parent;
			this._CanInsert = false;
			this._InsertionPoint = SourcePoint.Empty;
			this._InsertionRange = SourceRange.Empty;
			this._InsertionText = string.Empty;

			// Must run after the defaults above are set, because FillFields leaves those defaults
			// in place when insertion is refused.
			FillFields();
		}


		#endregion

		#region Private Methods

		/// <summary>
		/// Fill fields.
		/// </summary>
		private void FillFields()
		{
			_PresentedAttribute = AttributeHelper.GetAttributeWithSpecificName(this._Parent, this._Name);
			FillInsertionAvailability();

			// Text must be filled before the range, since FillInsertionRange measures
			// _InsertionText from _InsertionPoint.
			if (_CanInsert)
			{
				FillInsertionText();
				FillInsertionPoint();
				FillInsertionRange();
			}
		}

		/// <summary>
		/// Fill insertion availability field.
		/// </summary>
		private void FillInsertionAvailability()
		{
			if (_PresentedAttribute == null)
			{
				_CanInsert = true;
				return;
			}

			// An attribute that is present with a non-empty value blocks insertion, so an existing
			// value is never overwritten.
			if (string.IsNullOrEmpty(_PresentedAttribute.Value)) // Attribute was presented but without a value.
			{
				_CanInsert = true;
				return;
			}

			_CanInsert = false;
		}

		/// <summary>
		/// Fill insertion text field.
		/// </summary>
		private void FillInsertionText()
		{
			if (_PresentedAttribute != null)
			{
				// Value-only form: the name and the quotes are already in the source, so only the
				// value goes between them.
				_InsertionText = this._Value;
				return;
			}

			// Example: name runat and value server give ' runat="server"', with a leading space
			// that separates it from the element name or the previous attribute.
			_InsertionText = string.Format("{0}{1}=\"{2}\"", " ", _Name, _Value);
		}

		/// <summary>
		/// Fill insertion position.
		/// </summary>
		private void FillInsertionPoint()
		{
			if (_PresentedAttribute != null)
			{
				// Start of the existing empty value range, which is where the bare value belongs.
				_InsertionPoint = _PresentedAttribute.ValueRange.Start;
				return;
			}

			HtmlAttributeCollection attribs = this._Parent.Attributes;
			if (attribs != null && attribs.Count > 0)
			{
				// A new attribute goes after the end of the last attribute; when there are none,
				// it goes after the element name, e.g. right after div in <div>.
				_InsertionPoint = attribs[attribs.Count - 1].Range.End;
				return;
			}

			_InsertionPoint = _Parent.NameRange.End;
		}

		/// <summary>
		/// Fill insertion range, which should be produced after insertion.
		/// </summary>
		private void FillInsertionRange()
		{
			if ((_InsertionPoint.IsEmpty) || (string.IsNullOrEmpty(_InsertionText)))
				return;

			// The end stays on the same line at offset plus text length: a point at 3:10 with a
			// 15-character text gives 3:10 to 3:25.
			_InsertionRange = new SourceRange(_InsertionPoint, new SourcePoint(_InsertionPoint.Line, _InsertionPoint.Offset + _InsertionText.Length));
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Inserts the attribute description.
		/// </summary>
		/// <returns>SourceRange - produced by inserted of the attribute description.</returns>
		public SourceRange Insert()
		{
			// Only a TextDocument is edited here; any other kind of document yields
			// SourceRange.Empty.
			DevExpress.SolriNex.Core.TextDocument txtDoc = _Parent.Document as DevExpress.SolriNex.Core.TextDocument;

			if (txtDoc == null)
				return SourceRange.Empty;

			if (this._InsertionPoint.IsEmpty)
				return SourceRange.Empty;

			if (String.IsNullOrEmpty(_InsertionText))
				return SourceRange.Empty;

			return txtDoc.InsertText(this._InsertionPoint, this._InsertionText);
		}

		/// <summary>
		/// Get FileChange for inserting this attribute description.
		/// </summary>
		public DevExpress.SolriNex.Core.Replacement.FileChange GetFileChange()
		{
			if (this._Parent.FileNode == null)
				return null;

			if (this._InsertionRange.IsEmpty)
				return null;

			// A zero-length range at the insertion point makes this a pure insertion that replaces
			// no existing text.
			return new DevExpress.SolriNex.Core.Replacement.FileChange(this._Parent.FileNode.Name, new SourceRange(this._InsertionPoint, this._InsertionPoint), this._InsertionText);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Defines is insertion available.
		/// </summary>
		public bool CanInsert
		{
			get { return _CanInsert; }
		}

		/// <summary>
		/// Suggeted string for insertion.
		/// </summary>
		public string InsertionText
		{
			get
			{
				return _InsertionText;
			}
		}

		/// <summary>
		/// SourceRange for inserted text field.
		/// </summary>
		public SourceRange InsertionRange
		{
			get
			{
				return _InsertionRange;
			}
		}

		/// <summary>
		/// Inserting position.
		/// </summary>
		public SourcePoint InsertionPoint
		{
			get
			{
				return _InsertionPoint;
			}
		}

		#endregion
	}

	public class AttributeHelper
	{
		#region Public Methods

		public static HtmlAttribute GetAttributeWithSpecificName(HtmlElement element, string attributeName)
		{
			if (element == null)
				return null;

			if (String.IsNullOrEmpty(attributeName))
				return null;

			// No case handling happens here; how names match depends entirely on the
			// HtmlAttributeCollection indexer.
			HtmlAttribute target = element.Attributes[attributeName];

			return target;
		}

		public static HtmlAttribute GetAttributeWithSpecificNameAndValue(HtmlElement element, string attributeName, string attributeValue)
		{
			if (element == null)
				return null;

			if (String.IsNullOrEmpty(attributeName))
				return null;

			if (String.IsNullOrEmpty(attributeValue))
				return null;

			HtmlAttribute candidate = GetAttributeWithSpecificName(element, attributeName);

			if (candidate == null)
				return null;

			// The value comparison ignores case, so Server matches server.
			if (String.Compare(candidate.Value, attributeValue, true) == 0)
				return candidate;

			return null;
		}

		public static HtmlAttribute GetAttributeWithSpecificValue(HtmlElement element, string attributeValue)
		{
			if (element == null)
				return null;

			if (String.IsNullOrEmpty(attributeValue))
				return null;

			// Returns the first attribute in collection order whose value matches without regard
			// to case, whatever that attribute's name is.
			foreach (HtmlAttribute attrib in element.Attributes)
			{
				if (String.Compare(attributeValue, attrib.Value, true) == 0)
					return attrib;
			}

			return null;
		}

		public static bool CompareAttributes(HtmlAttribute attr1, HtmlAttribute attr2)
		{
			if ((attr1 == null) || (attr2 == null))
				return false;

			// Both the name and the value must match without regard to case; a null argument gives
			// false rather than an exception.
			return (String.Compare(attr1.Name, attr2.Name, true) == 0) && (String.Compare(attr1.Value, attr2.Value, true) == 0);
		}

		public static bool HtmlElementHasAttribute(HtmlElement element, string name)
		{
			if (element == null)
				return false;

			if (String.IsNullOrEmpty(name))
				return false;

			HtmlAttribute attrib = AttributeHelper.GetAttributeWithSpecificName(element, name);

			return attrib != null;
		}

		public static bool HtmlElementHasAttribute(HtmlElement element, string name, string value)
		{
			if (element == null)
				return false;

			if (String.IsNullOrEmpty(name))
				return false;

			// A null or empty value makes GetAttributeWithSpecificNameAndValue return null, so
			// this overload then returns false even when the named attribute exists.
			HtmlAttribute attrib = AttributeHelper.GetAttributeWithSpecificNameAndValue(element, name, value);

			return attrib != null;
		}
		#endregion
	}
}
