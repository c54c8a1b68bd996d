/*
 * Builds generated source text in a StringBuilder. The first text written on each line gets the
 * options' indent string in front of it, repeated once per indent level. Write tracks whether the
 * next text starts a line, and WriteLine appends the options' line terminator and resets that
 * state. Null options fall back to a default CodeGenOptions.
 */
using System.Text;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The text a code generator writes (CodeGen.Code): each line starts at the current indent
	/// level and ends with the options' line break.
	/// </summary>
	public class CodeWriter
	{
		readonly CodeGenOptions _Options;
		readonly StringBuilder _Text = new StringBuilder();
		int _IndentLevel;
		bool _AtLineStart = true;

		public CodeWriter(CodeGenOptions options)
		{
			_Options = options == null ? new CodeGenOptions() : options;
		}
		public void IncreaseIndent()
		{
			_IndentLevel++;
		}
		public void DecreaseIndent()
		{
			// Clamped at zero, so an extra decrease is ignored instead of making the level
			// negative.
			if (_IndentLevel > 0)
				_IndentLevel--;
		}
		public void Write(string text)
		{
			if (string.IsNullOrEmpty(text))
				return;
			if (_AtLineStart)
			{
				for (int i = 0; i < _IndentLevel; i++)
					_Text.Append(_Options.IndentString);
				_AtLineStart = false;
			}
			_Text.Append(text);
			// Text that ends in a newline character also starts a new line, but lines inside the
			// text get no indent. Empty text returns early, so it never places an indent.
			_AtLineStart = text.EndsWith("\n");
		}
		public void Write(string format, params object[] args)
		{
			Write(string.Format(format, args));
		}
		public void WriteLine()
		{
			_Text.Append(_Options.LineTerminator);
			_AtLineStart = true;
		}
		public void WriteLine(string text)
		{
			Write(text);
			WriteLine();
		}
		public void WriteLine(string format, params object[] args)
		{
			WriteLine(string.Format(format, args));
		}
		public int IndentLevel
		{
			get { return _IndentLevel; }
		}
		public override string ToString()
		{
			return _Text.ToString();
		}
	}
}
