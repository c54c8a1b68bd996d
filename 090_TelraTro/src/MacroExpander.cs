/*
 * Expands a macro as it reads at a given point in a C++ file and returns the expansion as one
 * line. GetCompileUnit runs the preprocessor over the file up to that point, so only directives
 * seen before it apply. When the manager maps the file to another file, that file is preprocessed
 * instead, with the original set as the stop file. The macro text is then scanned and expanded
 * with that unit, and the tokens are joined with one space wherever their ranges do not touch.
 */
namespace TelraTro {
using System;
using System.Text;
using DevExpress.SolriNex.StructuralParser;

public class MacroExpander {

    /// <summary>
    /// Token type numbers as the scanner reports them; types in the range from the first to the
    /// last directive value, inclusive, are handled as directives.
    /// </summary>
    const int EofTokenType = 0;
    const int WhiteSpaceTokenType = 1;
    const int FirstDirectiveTokenType = 149;
    const int LastDirectiveTokenType = 162;

    static CppScanner.Scanner GetScannerForString(string code) {
        if (code == null || code.Length == 0)
            return null;
        ISourceReader reader = new SourceStringReader(code, 1, 1);
        return new CppScanner.Scanner(reader);
    }
    static NewPreprocessor.NewCppPreprocessor GetPreprocessor(CppCompileUnit.CompileUnit unit) {
        if (unit == null)
            return null;
        NewPreprocessor.NewCppPreprocessor processor = new NewPreprocessor.NewCppPreprocessor(unit);
        processor.IsPlugInMode = true;
        return processor;
    }
    /// <summary>
    /// Null when the macro is empty or no unit exists. The first scanned token and the scanner go
    /// in together so that the expansion can read further tokens.
    /// </summary>
    static System.Collections.Queue GetMacroTokens(string macro, CppCompileUnit.CompileUnit unit) {
        if (macro == null || macro.Length == 0)
            return null;
        CppScanner.Scanner scanner = GetScannerForString(macro);
        NewPreprocessor.NewCppPreprocessor processor = GetPreprocessor(unit);
        if (scanner == null || processor == null)
            return null;
        return processor.ExpandMacroWithSaveRanges(true, scanner.Scan(), scanner);
    }
    /// <summary>
    /// Null when expansion failed, empty when it produced no tokens, and otherwise the joined text,
    /// trimmed.
    /// </summary>
    public static string GetMacroText(ISourceReader reader, SourcePoint begPoint, string macro, SourceFile file, string path) {
        file = file.Clone() as SourceFile;
        CppCompileUnit.CompileUnit unit = GetCompileUnit(reader, begPoint, file, path);
        System.Collections.Queue tokens = GetMacroTokens(macro, unit);
        if (tokens == null)
            return null;
        if (tokens.Count == 0)
            return string.Empty;
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        int count = tokens.Count;
        if (count <= 0)
            return string.Empty;
        Token prevToken = tokens.Dequeue() as Token;
        sb.Append(prevToken.Value);
        // The first token is taken before the loop, so the loop starts at 1 and compares each
        // token with the previous one.
        for (int i = 1; i < count; i++) {
            Token token = tokens.Dequeue() as Token;
            if (HasWsBetweenTokens(prevToken, token)) {
                sb.Append(" ");
            }
            prevToken = token;
            string value = prevToken.Value;
            sb.Append(value);
        }
        return sb.ToString().Trim();
    }
    /// <summary>
    /// Compares the end offset of the first token with the start offset of the second. In "a + b",
    /// 'a' ends at 1 and '+' starts at 2, so a space is added; in "a+b" both are 1, so none is. A
    /// whitespace token never adds a space.
    /// </summary>
    private static bool HasWsBetweenTokens(Token fToken, Token sToken) {
        if (fToken == null || sToken == null)
            return false;
        SourceRange fRange = fToken.Range;
        SourceRange sRange = sToken.Range;
        if (fToken.Type == WhiteSpaceTokenType || sToken.Type == WhiteSpaceTokenType)
            return false;
        int fPt = fRange.End.Offset;
        int sPt = sRange.Start.Offset;
        if (fPt != sPt)
            return true;
        return false;
    }
    /// <summary>
    /// When the manager maps the path to another file, that file is read (from its unsaved buffer
    /// if one exists), and the original path becomes IncludeFilePath and the preprocessor's stop
    /// file. A unit already stored under the path is used through PartialClone; otherwise a new
    /// unit is created.
    /// </summary>
    private static CppCompileUnit.CompileUnit GetCompileUnit(ISourceReader reader, SourcePoint point, SourceFile file, string path) {
        if (reader == null || file == null)
            return null;
        CppProjectElement project = file.Project as CppProjectElement;
        if (project == null)
            return null;
        CppCompileUnit.CompileUnitManager manager = project.CompileUnitManager;
        CppCompileUnit.CompileUnit unit = null;
        string filePath = file.FilePath;
        string cppFile = GetCppFile(manager, filePath);
        string includeFile = null;
        if (cppFile != null && cppFile != string.Empty) {
            includeFile = filePath;
            filePath = cppFile;
            reader = CppFileHelper.GetSourceReader(filePath);
        }
        if (filePath != null && manager.Units.ContainsKey(filePath)) {
            unit = manager.Units[filePath] as CppCompileUnit.CompileUnit;
            unit = unit.PartialClone();
            unit.IncludeFilePath = includeFile;
        }
        else {
            unit = new CppCompileUnit.CompileUnit(manager, filePath);
            unit.IncludeFilePath = includeFile;
        }
        CppScanner.Scanner scanner = new CppScanner.Scanner(reader);
        if (manager == null || unit == null || scanner == null)
            return null;
        NewPreprocessor.NewCppPreprocessor preprocessor = GetPreprocessor(unit);
        preprocessor._StopIncludeFile = includeFile;
        preprocessor.CppSourceFile = file;
        Token token = null;
        // Whitespace is skipped and directives are handed to PreProcess, whose returned token is
        // the one tested against point. A null token aborts with null.
        do {
            token = scanner.Scan();
            if (token == null)
                return null;
            if (token.Type == EofTokenType)
                break;
            if (token.Type == WhiteSpaceTokenType)
                continue;
            if (IsPreprocessorDirective(token))
                token = preprocessor.PreProcess(scanner, token);
        } while (!IsEndOfPreprocess(token, point));
        return preprocessor.FileCompileUnit;
    }
    static bool IsEndOfPreprocess(Token token, SourcePoint endPoint) {
        if (token.Type == EofTokenType)
            return true;
        if (token.Range.Top >= endPoint)
            return true;
        return false;
    }
    /// <summary>
    /// Null or empty means no mapped file, and the path itself is preprocessed.
    /// </summary>
    private static string GetCppFile(CppCompileUnit.CompileUnitManager manager, string includePath) {
        if (includePath == null || includePath == string.Empty || manager == null)
            return null;
        return CppProjectElement.GetFirstCppPath(manager, includePath);
    }
    private static bool IsPreprocessorDirective(Token t) {
        return t.Type >= FirstDirectiveTokenType && t.Type <= LastDirectiveTokenType;

    }
}
}
