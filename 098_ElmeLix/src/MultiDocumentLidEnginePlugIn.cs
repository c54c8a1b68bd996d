using System;
using System.Collections;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;

namespace ElmeLix
{
	/// <summary>
	/// The engine of the links that span several documents: it makes their containers, gathers
	/// those made between OpenMultiLidContainerGroup and its Close into one group (one container a
	/// linked text), and hands each container the documents, buffers and commits it follows.
	/// </summary>
	public class MultiDocumentLidEnginePlugIn : StandardPlugIn, IMultiDocumentLinkedIdentifierEngine
	{
		static MultiDocumentLidEnginePlugIn _Instance;
		ArrayList _Containers = new ArrayList();
		MultiLidContainerGroup _Group;
		Hashtable _GroupContainersByText;
		TextCommand txtCmdMultiLink;

		/// <summary>
		/// As every plug-in's designer setup does, ends its setup, which initializes the plug-in.
		/// </summary>
		public MultiDocumentLidEnginePlugIn()
		{
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			txtCmdMultiLink = new TextCommand();
			txtCmdMultiLink.CommandName = "MultiLink";
			txtCmdMultiLink.Description = "Links the identifier with the others of the same text that the refactoring links, in this file and in others.";
			txtCmdMultiLink.Execute += new ExecuteEventHandler(txtCmdMultiLink_Execute);
			((System.ComponentModel.ISupportInitialize)(txtCmdMultiLink)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		/// <summary>
		/// «MultiLink(Identifier)» writes the identifier and links it as AddMultiLink does.
		/// </summary>
		void txtCmdMultiLink_Execute(ExecuteTextCommandEventArgs ea)
		{
			if (ea.Parameters.Length == 0 || SolriNex.StrUtil.IsNullOrEmpty(ea.Parameters[0]))
				return;
			string identifier = ea.Parameters[0];
			SourcePoint start = ea.InsertionPoint.ToSourcePoint();
			ea.InsertionPoint.Insert(identifier);
			AddMultiLink(ea.TextDocument, new SourceRange(start, ea.InsertionPoint.ToSourcePoint()), identifier);
		}

		public static MultiDocumentLidEnginePlugIn Instance
		{
			get { return _Instance; }
		}

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
			_Instance = this;
			SolriNex.Interfaces.RegisterMultiDocumentLinkedIdentifierEngine(this);
			EventNexus.DocumentActivated += new DocumentEventHandler(ehDocumentActivated);
			EventNexus.DocumentClosing += new DocumentEventHandler(ehDocumentClosing);
			EventNexus.TextBufferChanged += new TextBufferChangedEventHandler(ehTextBufferChanged);
			EventNexus.TextBufferRemoved += new TextBufferRemovedEventHandler(ehTextBufferRemoved);
			EventNexus.LinkedIdentifierCommitted += new LinkedIdentifierCommittedEventHandler(ehLinkedIdentifierCommitted);
		}

		public override void FinalizePlugIn()
		{
			EventNexus.DocumentActivated -= new DocumentEventHandler(ehDocumentActivated);
			EventNexus.DocumentClosing -= new DocumentEventHandler(ehDocumentClosing);
			EventNexus.TextBufferChanged -= new TextBufferChangedEventHandler(ehTextBufferChanged);
			EventNexus.TextBufferRemoved -= new TextBufferRemovedEventHandler(ehTextBufferRemoved);
			EventNexus.LinkedIdentifierCommitted -= new LinkedIdentifierCommittedEventHandler(ehLinkedIdentifierCommitted);
			SolriNex.Interfaces.UnregisterMultiDocumentLinkedIdentifierEngine();
			foreach (MultiDocumentLidContainer container in Containers)
				container.Clear();
			_Containers.Clear();
			if (_Instance == this)
				_Instance = null;
			base.FinalizePlugIn();
		}

		MultiDocumentLidContainer[] Containers
		{
			get { return (MultiDocumentLidContainer[])_Containers.ToArray(typeof(MultiDocumentLidContainer)); }
		}

		static TextDocument GetTextDocument(DocumentEventArgs ea)
		{
			if (ea == null || ea.Document == null)
				return null;
			return SolriNex.Documents.Get(ea.Document.FullName) as TextDocument;
		}

		void ehDocumentActivated(DocumentEventArgs ea)
		{
			TextDocument document = GetTextDocument(ea);
			if (document == null)
				return;
			foreach (MultiDocumentLidContainer container in Containers)
				container.ActivateDocument(document);
		}

		void ehDocumentClosing(DocumentEventArgs ea)
		{
			TextDocument document = GetTextDocument(ea);
			if (document == null)
				return;
			foreach (MultiDocumentLidContainer container in Containers)
				container.CloseDocument(document);
		}

		void ehTextBufferChanged(TextBufferChangedEventArgs ea)
		{
			foreach (MultiDocumentLidContainer container in Containers)
				container.ChangeTextBuffer(ea);
		}

		void ehTextBufferRemoved(TextBufferRemovedEventArgs ea)
		{
			foreach (MultiDocumentLidContainer container in Containers)
				container.RemoveTextBuffer(ea);
		}

		/// <summary>
		/// The text committed in a link goes to the links of its container in the other files.
		/// </summary>
		void ehLinkedIdentifierCommitted(LinkedIdentifierCommittedEventArgs ea)
		{
			foreach (MultiDocumentLidContainer container in Containers)
				container.Commit(ea.LinkedIdentifier, ea.OldText, ea.NewText);
		}

		public IMultiDocumentLinkedIdentifierContainter NewContainer()
		{
			MultiDocumentLidContainer container = new MultiDocumentLidContainer(this, Guid.NewGuid().ToString());
			_Containers.Add(container);
			if (_Group != null)
				_Group.Add(container);
			return container;
		}

		internal void RemoveContainer(MultiDocumentLidContainer container)
		{
			_Containers.Remove(container);
		}

		public IMultiLidContainerGroup OpenMultiLidContainerGroup()
		{
			if (_Group == null)
			{
				_Group = new MultiLidContainerGroup(this);
				_GroupContainersByText = new Hashtable();
			}
			return _Group;
		}

		/// <summary>
		/// The group's containers take the links of the active document now that they are all in.
		/// </summary>
		public void CloseMultiLidContainerGroup()
		{
			if (_Group == null)
				return;
			IMultiDocumentLinkedIdentifierContainter[] containers = _Group.Containers;
			_Group = null;
			_GroupContainersByText = null;
			foreach (MultiDocumentLidContainer container in containers)
				container.ActivateDocument(SolriNex.Documents.ActiveTextDocument);
		}

		/// <summary>
		/// Links the range with the ranges of the same text added in the open group; without a
		/// group the range starts a container of its own.
		/// </summary>
		public void AddMultiLink(ITextBuffer buffer, SourceRange range, string text)
		{
			if (buffer == null || SolriNex.Source.ActiveSolution == null)
				return;
			SourceFile file = SolriNex.Source.ActiveSolution.FindSourceFile(buffer.FullName);
			if (file == null)
				return;
			MultiDocumentLidContainer container = null;
			if (_GroupContainersByText != null && text != null)
				container = _GroupContainersByText[text] as MultiDocumentLidContainer;
			if (container == null)
			{
				container = (MultiDocumentLidContainer)NewContainer();
				if (_GroupContainersByText != null && text != null)
					_GroupContainersByText[text] = container;
			}
			container.Add(new FileSourceRange(file, range));
			if (_Group == null)
				container.ActivateDocument(SolriNex.Documents.ActiveTextDocument);
		}

		/// <summary>
		/// True when a container holds the link and has inserted its affix in every file.
		/// </summary>
		internal bool InsertAffix(LinkedIdentifier link)
		{
			foreach (MultiDocumentLidContainer container in Containers)
				if (container.InsertAffix(link))
					return true;
			return false;
		}
	}
}
