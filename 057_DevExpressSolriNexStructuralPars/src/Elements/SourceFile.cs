using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The file node: the root of the tree parsed from one source file. Its Name is the full path
	/// of the file; its parent is the project it belongs to.
	/// </summary>
	[Serializable]
	public partial class SourceFile : VisualStudioDocument, ISourceFile, IRegions, DevExpress.SolriNex.Core.Dev.IDemandObjectProxy, ITextStrings
	{
		[NonSerialized]
		IDocument _Document;
		bool _IsOpened;
		bool _NeedReload;
		long _FileSize;
		DateTime _LastWriteTime;
		string _AspPageBaseType = String.Empty;
		string _CodeBehindFileName = String.Empty;
		NameValueCollection _AliasList = new NameValueCollection();
		Hashtable _AliasHash = new Hashtable();
		SortedList _AssemblyList = new SortedList();
		SortedList _UsingList = new SortedList();
		SortedList _IncludeDirectiveList = new SortedList();
		StringCollection _IncludedScriptFiles = new StringCollection();
		List<string> _MacrosCalls = new List<string>();
		MacroInfoCollection _MacroRanges = new MacroInfoCollection();
		TextStringCollection _TextStrings = new TextStringCollection();
		RegionDirective _RegionRootNode;
		CompilerDirective _CompilerDirectiveRootNode;
		SourceFileBuildAction _LoadBuildAction;
		DotNetLanguageType _AspPageLanguage;
		OptionStrict _OptionStrict;
		[NonSerialized]
		bool _IsThreadHandling;

		public SourceFile()
			: this(String.Empty)
		{
		}
		public SourceFile(string fileName)
			: base(fileName)
		{
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			SourceFile file = source as SourceFile;
			if (file == null)
				return;
			_Document = file._Document;
			_IsOpened = file._IsOpened;
			_FileSize = file._FileSize;
			_LastWriteTime = file._LastWriteTime;
			_AspPageBaseType = file._AspPageBaseType;
			_CodeBehindFileName = file._CodeBehindFileName;
			_AliasList = new NameValueCollection(file._AliasList);
			_AliasHash = (Hashtable)file._AliasHash.Clone();
			_AssemblyList = (SortedList)file._AssemblyList.Clone();
			_UsingList = (SortedList)file._UsingList.Clone();
			_IncludeDirectiveList = (SortedList)file._IncludeDirectiveList.Clone();
			_IncludedScriptFiles = new StringCollection();
			foreach (string script in file._IncludedScriptFiles)
				_IncludedScriptFiles.Add(script);
			_MacrosCalls = new List<string>(file._MacrosCalls);
			_LoadBuildAction = file._LoadBuildAction;
			_AspPageLanguage = file._AspPageLanguage;
			_OptionStrict = file._OptionStrict;
			if (file._RegionRootNode != null)
			{
				_RegionRootNode = (RegionDirective)file._RegionRootNode.Clone(options);
				_RegionRootNode.SetParent(this);
			}
			if (file._CompilerDirectiveRootNode != null)
			{
				_CompilerDirectiveRootNode = (CompilerDirective)file._CompilerDirectiveRootNode.Clone(options);
				_CompilerDirectiveRootNode.SetParent(this);
			}
		}

		#region Regions
		/// <summary>
		/// The root of the file's region tree: the regions of the file are its nodes.
		/// </summary>
		public RegionDirective RegionRootNode
		{
			get
			{
				if (_RegionRootNode == null)
				{
					_RegionRootNode = new RegionDirective();
					_RegionRootNode.SetParent(this);
				}
				return _RegionRootNode;
			}
		}
		/// <summary>
		/// The regions of the file, at any depth, in order.
		/// </summary>
		public RegionDirectiveCollection Regions
		{
			get { return RegionRootNode.GetSubRegions(); }
		}
		#endregion

		#region Compiler directives
		/// <summary>
		/// The root of the file's compiler directive tree: the parser adds the directives below it.
		/// </summary>
		public CompilerDirective CompilerDirectiveRootNode
		{
			get
			{
				if (_CompilerDirectiveRootNode == null)
				{
					_CompilerDirectiveRootNode = new CompilerDirective();
					_CompilerDirectiveRootNode.SetParent(this);
				}
				return _CompilerDirectiveRootNode;
			}
		}
		/// <summary>
		/// The compiler directives of the file, at any depth, in order.
		/// </summary>
		public CompilerDirectiveCollection CompilerDirectives
		{
			get
			{
				CompilerDirectiveCollection result = new CompilerDirectiveCollection();
				foreach (CompilerDirective directive in new ElementEnumerable(CompilerDirectiveRootNode, typeof(CompilerDirective), true))
					result.Add(directive);
				return result;
			}
		}
		#endregion

		#region Declarations
		/// <summary>
		/// The namespaces declared in the file, nested ones included.
		/// </summary>
		public IEnumerable AllNamespaces
		{
			get { return new ElementEnumerable(this, typeof(Namespace), true); }
		}
		/// <summary>
		/// The types declared in the file, nested ones included.
		/// </summary>
		public IEnumerable AllTypes
		{
			get { return new ElementEnumerable(this, typeof(TypeDeclaration), true); }
		}
		#endregion

		#region Document and state
		public void SetDocument(IDocument document)
		{
			_Document = document;
		}
		/// <summary>
		/// The document the file is open in, or null.
		/// </summary>
		public override IDocument Document
		{
			get { return _Document; }
		}
		/// <summary>
		/// Renames the file: name and path change together.
		/// </summary>
		public void SetName(string fileName)
		{
			SetFilePath(fileName);
			_Name = FilePath;
		}
		public void Open()
		{
			_IsOpened = true;
		}
		public void Close()
		{
			_IsOpened = false;
			_Document = null;
		}
		public bool IsOpened
		{
			get { return _IsOpened; }
		}
		/// <summary>
		/// Marks the file as changed outside its parsed tree, so that it is read again.
		/// </summary>
		public virtual void Invalidate()
		{
			_NeedReload = true;
		}
		public bool NeedReload
		{
			get { return _NeedReload; }
			set { _NeedReload = value; }
		}
		/// <summary>
		/// True while a search thread works on the file, which then parses it on that thread.
		/// </summary>
		public bool IsThreadHandling
		{
			get { return _IsThreadHandling; }
			set { _IsThreadHandling = value; }
		}
		/// <summary>
		/// The build action the project gives the file.
		/// </summary>
		public SourceFileBuildAction LoadBuildAction
		{
			get { return _LoadBuildAction; }
			set { _LoadBuildAction = value; }
		}
		/// <summary>
		/// The build action the project gives the file now (the one it had at load when the
		/// project no longer holds it).
		/// </summary>
		public SourceFileBuildAction BuildAction
		{
			get { return ParserServices.SourceModelService == null ? _LoadBuildAction : ParserServices.SourceModelService.GetBuildAction(this); }
		}
		public bool HasCompileBuildAction
		{
			get { return BuildAction == SourceFileBuildAction.Compile; }
		}
		/// <summary>
		/// Takes the file-level declarations of the freshly parsed file, and hands it the build
		/// action that the project gave this one.
		/// </summary>
		public void Synchronize(SourceFile file)
		{
			if (file == null || file == this)
				return;
			_AliasList = file._AliasList;
			_AliasHash = file._AliasHash;
			_AssemblyList = file._AssemblyList;
			_UsingList = file._UsingList;
			_IncludeDirectiveList = file._IncludeDirectiveList;
			_IncludedScriptFiles = file._IncludedScriptFiles;
			_MacrosCalls = file._MacrosCalls;
			_TextStrings = file._TextStrings;
			_AspPageBaseType = file._AspPageBaseType;
			_CodeBehindFileName = file._CodeBehindFileName;
			_AspPageLanguage = file._AspPageLanguage;
			_OptionStrict = file._OptionStrict;
			file._LoadBuildAction = _LoadBuildAction;
		}
		public long FileSize
		{
			get { return _FileSize; }
			set { _FileSize = value; }
		}
		public DateTime LastWriteTime
		{
			get { return _LastWriteTime; }
			set { _LastWriteTime = value; }
		}
		/// <summary>
		/// The number of lines the parsed tree covers.
		/// </summary>
		public int LinesCount
		{
			get
			{
				int lines = Range.End.Line;
				for (int i = 0; i < NodeCount; i++)
				{
					LanguageElement node = Nodes[i] as LanguageElement;
					if (node != null && node.Range.End.Line > lines)
						lines = node.Range.End.Line;
				}
				return lines;
			}
		}
		#endregion

		#region Kind of file
		/// <summary>
		/// The visibility a member declared without one gets in this file's language.
		/// </summary>
		public virtual MemberVisibility GetDefaultVisibility()
		{
			return MemberVisibility.Private;
		}
		string Extension
		{
			get { return Path.GetExtension(Name).ToLowerInvariant(); }
		}
		public bool IsAspFile
		{
			get
			{
				switch (Extension)
				{
					case ".aspx":
					case ".ascx":
					case ".asmx":
					case ".ashx":
					case ".asax":
					case ".master":
						return true;
				}
				return false;
			}
		}
		public bool IsHeaderFile
		{
			get
			{
				string extension = Extension;
				return extension == ".h" || extension == ".hpp" || extension == ".hxx" || extension == ".hh" || extension == ".inl";
			}
		}
		/// <summary>
		/// True for files a tool writes, such as designer and generated code files.
		/// </summary>
		public bool IsGenerated
		{
			get
			{
				string name = Path.GetFileNameWithoutExtension(Name).ToLowerInvariant();
				return name.EndsWith(".designer") || name.EndsWith(".g") || name.EndsWith(".g.i") || name.EndsWith(".generated");
			}
		}
		#endregion

		#region File-level declarations
		public NameValueCollection AliasList
		{
			get { return _AliasList; }
		}
		public Hashtable AliasHash
		{
			get { return _AliasHash; }
		}
		/// <summary>
		/// The expression that a file-level alias stands for, or null when the file declares no such alias.
		/// </summary>
		public Expression GetAlias(string aliasName)
		{
			if (aliasName == null)
				return null;
			return _AliasHash[aliasName] as Expression;
		}
		public SortedList AssemblyList
		{
			get { return _AssemblyList; }
			set { _AssemblyList = value; }
		}
		public SortedList UsingList
		{
			get { return _UsingList; }
			set { _UsingList = value; }
		}
		public SortedList IncludeDirectiveList
		{
			get { return _IncludeDirectiveList; }
		}
		public StringCollection IncludedScriptFiles
		{
			get { return _IncludedScriptFiles; }
		}
		public List<string> MacrosCalls
		{
			get { return _MacrosCalls; }
			set { _MacrosCalls = value; }
		}
		public void RemoveMacrosCalls()
		{
			_MacrosCalls.Clear();
		}
		/// <summary>
		/// The macros used in the file, by the range of the name at each use.
		/// </summary>
		public MacroInfoCollection MacroRanges
		{
			get { return _MacroRanges; }
		}
		/// <summary>
		/// The string literals of the file, as the parser read them.
		/// </summary>
		public TextStringCollection TextStrings
		{
			get { return _TextStrings; }
			set { _TextStrings = value; }
		}
		public string AspPageBaseType
		{
			get { return _AspPageBaseType; }
			set { _AspPageBaseType = value; }
		}
		/// <summary>
		/// The language an ASP.NET page's code is written in.
		/// </summary>
		public DotNetLanguageType AspPageLanguage
		{
			get { return _AspPageLanguage; }
			set { _AspPageLanguage = value; }
		}
		/// <summary>
		/// The Option Strict setting that the file states.
		/// </summary>
		public OptionStrict OptionStrict
		{
			get { return _OptionStrict; }
			set { _OptionStrict = value; }
		}
		/// <summary>
		/// The Option Infer setting of the file: what an Option Infer statement in it states, else
		/// its project's.
		/// </summary>
		public OptionInfer OptionInfer
		{
			get
			{
				foreach (object node in Nodes)
				{
					OptionStatement option = node as OptionStatement;
					if (option != null && option.Type == OptionType.Infer)
						return option.State == OptionState.Off ? OptionInfer.Off : OptionInfer.On;
				}
				ProjectElement project = Project;
				return project == null ? OptionInfer.On : project.OptionInfer;
			}
		}
		public string CodeBehindFileName
		{
			get { return _CodeBehindFileName; }
			set { _CodeBehindFileName = value; }
		}
		#endregion

		// The members that reach the file's project (internal virtual void LoadCache, the proxy,
		// symbol invalidation) stand in SourceFile.Project.cs.
		public override int GetImageIndex()
		{
			return 76;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.SourceFile; }
		}
	}
}
