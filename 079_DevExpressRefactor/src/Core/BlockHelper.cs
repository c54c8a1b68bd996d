using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
namespace DevExpress.Refactor.Core {
    /// <summary>
    /// Static helpers for finding the source range of a statement's block; the private constructor
    /// keeps the class from being instantiated.
    /// </summary>
    internal sealed class BlockHelper {
        private BlockHelper() {
        }
        private static SourceRange GetCodeRange(ParentingStatement target) {
            if(target == null)
                return SourceRange.Empty;
            // A braced block already has its own range, so directives and regions are the only
            // things left to add to it. Visual Basic's delimiters are the statement's own head and
            // End lines (If ... Then, Else, End If): its code is the range of its statements.
            if(target.HasDelimitedBlock && target.BlockType != DelimiterBlockType.StartWithEnd)
                return target.BlockRange;
            LanguageElement firstCodeElement = GetFirstCodeNode(target);
            LanguageElement lastCodeElement = GetLastCodeNode(target);
            // A statement with no code child, such as an empty body, yields an empty range rather
            // than a partial one.
            if(firstCodeElement == null || lastCodeElement == null)
                return SourceRange.Empty;
            return new SourceRange(firstCodeElement.Range.Start, lastCodeElement.Range.End);
        }
        /// <summary>
        /// Widens the range so that every directive or region node touched by the statement's range
        /// lies fully inside it. Example: code spanning lines 5-9 with a region from 4 to 10
        /// becomes 4-10.
        /// </summary>
        private static SourceRange IncludeInstructionsRange(PreprocessorDirective rootNode, SourceRange targetRange, SourceRange range) {
            if(rootNode == null)
                return range;
            // The statement's own range is used for the lookup, not the widened range, so widening
            // by one tree does not pull in more nodes from it.
            LanguageElement[] nodeList = SourceModelUtils.GetNodesAffectedByRange(rootNode, targetRange);
            if(nodeList == null)
                return range;
            SourcePoint startPoint = range.Start;
            SourcePoint endPoint = range.End;
            int count = nodeList.Length;
            for(int i = 0; i < count; i++) {
                LanguageElement node = nodeList[i];
                SourceRange nodeRange = node.Range;
                if(nodeRange.Start < startPoint)
                    startPoint = nodeRange.Start;
                if(nodeRange.End > endPoint)
                    endPoint = nodeRange.End;
            }
            return new SourceRange(startPoint, endPoint);
        }
        private static SourceRange IncludeInstructionsRange(ParentingStatement target, SourceRange range) {
            // The target range is read once before widening, so the region lookup on line 48 uses
            // the statement's range and not the range widened by directives.
            SourceRange actualTargetRange = target.Range;
            SourceFile sourceFile = target.FileNode;
            if(sourceFile == null)
                return range;
            // Directives are applied before regions, and each pass only grows the range.
            range = IncludeInstructionsRange(sourceFile.CompilerDirectiveRootNode, actualTargetRange, range);
            range = IncludeInstructionsRange(sourceFile.RegionRootNode, actualTargetRange, range);
            return range;
        }
		/// <summary>
		/// Retrieves the first code element of the specified node.
		/// </summary>
		/// <param name="target">
		/// The node.
		/// </param>
		/// <returns>
		/// Returns the first code element of the specified node.
		/// </returns>
		public static LanguageElement GetFirstCodeNode(LanguageElement target) {
			if(target == null)
				return null;
			NodeList nodes = target.Nodes;
			int count = nodes.Count;
			for(int i = 0; i < count; i++) {
				LanguageElement node = nodes[i] as LanguageElement;
				if(node is CodeElement)
					return node;
			}
			return null;
		}
		/// <summary>
		/// Retrieves the last code element of the specified node.
		/// </summary>
		/// <param name="target">
		/// The node.
		/// </param>
		/// <returns>
		/// Returns the last code element of the specified node.
		/// </returns>
		public static LanguageElement GetLastCodeNode(LanguageElement target) {
			if(target == null)
				return null;
			NodeList nodes = target.Nodes;
			int count = nodes.Count;
			for(int i = count - 1; i >= 0; i--) {
				LanguageElement node = nodes[i] as LanguageElement;
				if(node is CodeElement)
					return node;
			}
			return null;
		}
		/// <summary>
		/// Retrieves the code block with the brackets that belongs to the specified node.
		/// </summary>
		/// <param name="target">
		/// The parenting statement.
		/// </param>
		/// <returns>
		/// Returns the range of the code block of the specified element.
		/// </returns>
		public static SourceRange GetCodeBlockRange(ParentingStatement target) {
			SourceRange codeRange = GetCodeRange(target);
			return IncludeInstructionsRange(target, codeRange);
		}
    }
}
