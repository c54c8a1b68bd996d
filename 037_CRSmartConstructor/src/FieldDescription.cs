/*
 * Describes one field so it can be shown and chosen. The constructor copies the name and type from
 * a Member and marks the field as used by default. DisplayText joins the type and the name.
 */
namespace CR_SmartConstructor
{
    using DevExpress.SolriNex.StructuralParser;

    public class FieldDescription
    {
        private string _FieldName = null;
        private string _FieldType = null;
        private bool _UseField = true;

        public FieldDescription(Member field)
        {
            _FieldName = field.Name;
            _FieldType = field.MemberType;
            _UseField = true;
        }

        public string FieldName { get { return _FieldName; } }
        public string FieldType { get { return _FieldType; } }
        public bool UseField
        {
            get { return _UseField; }
            set
            {
                if (_UseField == value)
                    return;
                _UseField = value;
            }
        }
        /// <summary>
        /// A field named count of type int gives "int count".
        /// </summary>
        public string DisplayText { get { return FieldType + " " + FieldName; } }
    }
}
