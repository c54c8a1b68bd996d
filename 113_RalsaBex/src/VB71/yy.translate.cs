/*
 * Passes one character to the shared parser's CharUtils.Translate and returns its result
 * unchanged.
 */
namespace RalsaBex.VB71 {
        internal class yy_translate {
                public static char translate(char c) {
                        return DevExpress.SolriNex.StructuralParser.CharUtils.Translate(c);
                }
        }
}
