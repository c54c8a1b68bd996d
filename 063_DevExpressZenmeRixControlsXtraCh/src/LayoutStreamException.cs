/*
 * Exception for layout stream errors; its internal constructors mean only this assembly can create
 * it, though any caller can catch it.
 */
namespace DevExpress.ZenmeRix.Controls.XtraCharts {
    using System;

    public class LayoutStreamException : Exception {
        internal LayoutStreamException() {
        }
        internal LayoutStreamException(string message) : base(message) {
        }
        internal LayoutStreamException(string message, Exception innerException) : base(message, innerException) {
        }
    }
}
