/*
 * Renders a filter criteria tree as readable text, replacing property references with the matching
 * pivot field's bracketed name and value operands with that field's display text. The static
 * ToString entry returns an empty string for null; otherwise it calls Process on a shared
 * instance, which clears the current field, stores the pivot data and starts the base traversal.
 * While a binary, between or in operator is visited, its left or tested property fixes the current
 * field, so the value operands inside it are formatted through that field. The previous field is
 * restored afterwards, which keeps nested operators from affecting one another.
 */
namespace DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo {
    using DevExpress.ZenmeRix.Controls.XtraPivotGrid;
using DevExpress.ZenmeRix.Controls.XtraPivotGrid.Data;
using DevExpress.ZenmeRix.Controls.Data.Filtering;
using DevExpress.ZenmeRix.Controls.Data.Filtering.Helpers;
using DevExpress.ZenmeRix.Controls.XtraEditors.Filtering.LocalaizableCriteriaToStringProcessor;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

    internal class PivotCriteriaProcessor : LocalaizableCriteriaToStringProcessorCore {
        static PivotCriteriaProcessor instance = null;
        public readonly Localizer Localizer;
        protected static PivotCriteriaProcessor Instance {
            get {
                // The cached processor is rebuilt whenever the active localizer differs from the
                // one captured at construction, so operator names follow the current localization.
                if(instance == null || instance.Localizer != Localizer.Active) {
                    instance = new PivotCriteriaProcessor();
                }
                return instance;
            }
        }
        PivotGridField field;
        DevExpress.ZenmeRix.Controls.XtraPivotGrid.Data.PivotGridData data;
        protected PivotGridField Field {
            get {
                return field;
            }
            set {
                field = value;
            }
        }
        protected DevExpress.ZenmeRix.Controls.XtraPivotGrid.Data.PivotGridData Data {
            get {
                return data;
            }
            set {
                data = value;
            }
        }
        public PivotCriteriaProcessor()
            : base( new LocalaizableCriteriaToStringProcessorLocalizerWrapper( Localizer.Active ) ) {
            // The localizer is read back from the wrapper passed to the base, so the comparison in
            // Instance checks the same object that supplies operator names.
            this.Localizer = ( ( LocalaizableCriteriaToStringProcessorLocalizerWrapper )this.OpNamesSource ).Localizer;
        }
        public override object Visit( BinaryOperator operand ) {
            // For example, in [Price] > 5 the field resolved from Price is current while 5 is
            // visited, and once the operator is done the enclosing field comes back.
            PivotGridField oldField = Field;
            Field = GetField( operand.LeftOperand as OperandProperty );
            object res = base.Visit( operand );
            Field = oldField;
            return res;
        }
        public override object Visit( BetweenOperator operand ) {
            PivotGridField oldField = Field;
            Field = GetField( operand.TestExpression as OperandProperty );
            object res = base.Visit( operand );
            Field = oldField;
            return res;
        }
        public override object Visit( InOperator operand ) {
            PivotGridField oldField = Field;
            Field = GetField( operand.LeftOperand as OperandProperty );
            object res = base.Visit( operand );
            Field = oldField;
            return res;
        }
        public override object Visit( OperandValue operand ) {
            if(Field != null) {
                string txt = Field.GetDisplayText( operand.Value );
                // Under the Numeric group interval the display text is additionally wrapped in
                // double quotes.
                if(Field.GroupInterval == DevExpress.ZenmeRix.Controls.XtraPivotGrid.PivotGroupInterval.Numeric) txt = "\"" + txt + "\"";
                return new CriteriaToStringVisitResult( txt );
            }
            return base.Visit( operand );
        }
        public override object Visit( OperandProperty operand ) {
            // A property that names no known field falls through to the base rendering unchanged.
            PivotGridFieldBase field = GetField( operand );
            if(field != null) {
                return new CriteriaToStringVisitResult( "[" + field.ToString() + "]" );
            }
            return base.Visit( operand );
        }
        protected CriteriaToStringVisitResult Process( CriteriaOperator operand, DevExpress.ZenmeRix.Controls.XtraPivotGrid.Data.PivotGridData data ) {
            // Clears any field context left over from an earlier call before the new traversal
            // starts; Data must be set here because GetField reads it.
            this.field = null;
            this.data = data;
            return base.Process( operand );
        }
        protected PivotGridField GetField( OperandProperty fieldProperty ) {
            if(object.ReferenceEquals( fieldProperty, null )) return null;
            // Looks up by field name first, then falls back to matching the field name or unbound
            // field name; a null operand or no match yields null.
            PivotGridFieldBase field = Data.Fields.GetFieldByName( fieldProperty.PropertyName );
            if(field == null) field = Data.GetFieldByFieldNameOrUnboundFieldName( fieldProperty.PropertyName );
            return (PivotGridField)field;
        }
        public static string ToString( CriteriaOperator operand, DevExpress.ZenmeRix.Controls.XtraPivotGrid.Data.PivotGridData data ) {
            if( object.ReferenceEquals( operand, null ) )
                return string.Empty;
            return Instance.Process( operand, data ).Result;
        }
    }
}
