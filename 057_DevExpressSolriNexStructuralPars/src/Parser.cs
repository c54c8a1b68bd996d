/*
 * Static front end that passes source to one shared ParserBase stored in ActiveParser, which must
 * be assigned before any Parse call or a plain Exception is thrown. Each overload builds a
 * ParserContext from its arguments, such as a source file's region, text-string and directive
 * roots. It then parses while holding a lock on the active parser, so parses through the same
 * parser run one at a time. The overloads with an out flag log any exception and report false
 * instead of throwing.
 */
using System;
using DevExpress.SolriNex.Diagnostics;
using ParserLog=DevExpress.SolriNex.Diagnostics.Parser;

namespace DevExpress.SolriNex.StructuralParser
{
	public class Parser
	{
		static ParserBase _ActiveParser;
		static void ValidateActiveParser()
		{
			if (ActiveParser == null)
				throw new Exception("Parser.Parse: ActiveParser must be created before calling."); 
		}
		public static LanguageElement Parse(ISourceReader sourceReader) {
			ValidateActiveParser();
			LanguageElement result;
			// The ParserContext overload called below takes this lock again, which works because a
			// thread may re-enter a Monitor it already holds.
			lock(_ActiveParser)
			{
				// No document is given here, so the context roots are taken from the active parser
				// itself.
				ParserContext context = new ParserContext();
				context.Context = Parser.ActiveParser.Context;
				context.RegionContext = Parser.ActiveParser.RegionContext;
				context.TextStrings = Parser.ActiveParser.TextStrings;
				context.CompilerDirectiveContext = Parser.ActiveParser.CompilerDirectiveContext;
				result = Parse(context, sourceReader);
			}
			return result;
		}
		public static LanguageElement Parse(VisualStudioDocument parentDoc, ISourceReader sourceReader, IDocument document)
		{
			ValidateActiveParser();
			lock(_ActiveParser)
			{
				// The Visual Studio document is registered with the document's project, when there
				// is one, before parsing.
				ProjectElement projectElement = document.GetProjectElement();
				if (projectElement != null)
					projectElement.AddVisualStudioDocument(parentDoc);
				ParserContext context = new ParserContext();
				context.Context = parentDoc;
				context.Document = document;
				return Parse(context, sourceReader);
			}
		}
		public static LanguageElement Parse(SourceFile parentDoc, ISourceReader sourceReader, IDocument document)
		{
			ValidateActiveParser();
			lock(_ActiveParser)
			{
				ParserContext context = new ParserContext();
				context.Context = parentDoc;
				context.RegionContext = parentDoc.RegionRootNode;
				context.TextStrings = parentDoc.TextStrings;
				context.CompilerDirectiveContext = parentDoc.CompilerDirectiveRootNode;
				context.Document = document;
				return ActiveParser.Parse(context, sourceReader);
			}
		}
		public static LanguageElement Parse(string sourceFileName, ISourceReader sourceReader, ProjectElement projectElement)  
		{
			ValidateActiveParser();
			lock(_ActiveParser)
			{
				// The parser supplies the SourceFile for this name; that file is added to the
				// project and parsed with no document.
				SourceFile sourceFile = ActiveParser.GetSourceFile(sourceFileName);
				projectElement.AddSourceFile(sourceFile);
				return Parse(sourceFile, sourceReader, null);
			}
		}
		/// <summary>
		/// Only a SourceFile context supplies region, text-string and directive roots; any other
		/// context leaves them unset.
		/// </summary>
		public static LanguageElement Parse(LanguageElement context, ISourceReader reader, out bool result)
		{
			LanguageElement liteMetaDataFile = null; 
			try
			{
				ValidateActiveParser();
				lock(_ActiveParser)
				{
					ParserContext pc = new ParserContext();
					pc.Context = context;
					if(context is SourceFile) {
						SourceFile sourceFile = context as SourceFile;
						pc.RegionContext = sourceFile.RegionRootNode;
						pc.TextStrings = sourceFile.TextStrings;
						pc.CompilerDirectiveContext = sourceFile.CompilerDirectiveRootNode;
					}
					liteMetaDataFile = Parser.ActiveParser.Parse(pc, reader); 
				}
				result = true; 
			}
			catch (Exception e)
			{
				ParserLog.Log.SendException(e);
				result = false;
				// The element is assigned only after a successful parse, so on failure this
				// returns null.
				return liteMetaDataFile;
			}
			return liteMetaDataFile;
		}
		public static LanguageElement Parse(ParserContext parserContext, ISourceReader sourceReader)
		{
			ValidateActiveParser();
			LanguageElement liteMetaDataFile;
			lock(_ActiveParser)
			{
				liteMetaDataFile = Parser.ActiveParser.Parse(parserContext, sourceReader); 
			}
			return liteMetaDataFile;
		}
		public static LanguageElement Parse(ParserContext parserContext, ISourceReader sourceReader, out bool result) 
		{
			LanguageElement liteMetaDataFile = null; 
			try
			{
				ValidateActiveParser();
				lock(_ActiveParser)
				{
					liteMetaDataFile = Parser.ActiveParser.Parse(parserContext, sourceReader); 
				}
				result = true; 
			}
			catch (Exception e)
			{
				ParserLog.Log.SendException(e);
				result = false;
			}
			return liteMetaDataFile;
		}
		public static ParserBase ActiveParser
		{
			get {return _ActiveParser; }
			set { _ActiveParser = value; }
		}
	}
}
