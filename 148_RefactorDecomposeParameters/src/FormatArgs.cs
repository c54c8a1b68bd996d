/*
 * Read-only holder for an indentation string given at construction.
 */
namespace Refactor_DecomposeParameters
{
    public class FormatArgs
    {
        string _Indent;
        public FormatArgs(string indent)
        {
            _Indent = indent;
        }

        public string Indent
        {
            get { return _Indent; }
        }
    }
}
