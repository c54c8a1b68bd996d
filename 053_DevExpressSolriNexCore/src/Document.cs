/*
 * Wraps an EnvDTE document together with its entry in the Visual Studio running document table,
 * resolving the document's language plus the cookie and doc data that identify it there.
 * NewDocument picks a TextDocument for text documents that are not WPF-generated files, and a
 * plain Document otherwise. Most members forward to the DTE document through DocumentObject.
 * Project name, project file name and the active-window check go back to the running document
 * table or window frames, using the stored cookie. The language extension and storage are created
 * lazily, and Dispose drops the storage and the DTE references.
 */
using System;
using System.ComponentModel;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;
using EnvDTE;
using DevExpress.SolriNex.Diagnostics.Documents;
using Microsoft.VisualStudio.Shell.Interop;
using DevExpress.ZenmeRix.Interop;
using System.Runtime.InteropServices;
using DevExpress.ZenmeRix.Win32;

namespace DevExpress.SolriNex.Core
{
    public class Document : DisposableObject
    {
        ProjectElement fProjectElement;
        EnvDTE.Document fDocumentObject;
        int fDocCookie;
        Object fDocData;
        DocumentStorage fStorage;
        string fLanguage;
        LanguageExtensionBase fLanguageExtension;

        /// <summary>
        /// Throws ArgumentNullException for a null document. Any non-S_OK HRESULT from the running
        /// document table lookup is raised as an exception, so a constructed Document always holds
        /// a cookie.
        /// </summary>
        internal Document(EnvDTE.Document doc)
        {
            if (doc == null)
                throw new ArgumentNullException("doc");;

            fDocumentObject = doc;
            // Files with the .xafml extension, matched case-insensitively, get the language "XAF".
            // All others are mapped from the DTE language and the full path.
            if (IsXafmlLanguage(doc))
                fLanguage = "XAF";
            else
                fLanguage = SolriNex.Language.MapDocumentLanguage(doc.Language, doc.FullName);

            IVsHierarchy hierarchy;
            uint item;
            IntPtr docData;
            uint cookie;
            // RDT_NoLock looks the document up by full path without taking a read or edit lock on
            // it.
            int hr = VisualStudioServices.VsRunningDocumentTable.FindAndLockDocument(
                (uint)_VSRDTFLAGS.RDT_NoLock,
                doc.FullName,
                out hierarchy,
                out item,
                out docData,
                out cookie);

            if (hr != HResult.S_OK)
                Marshal.ThrowExceptionForHR(hr);

            // The returned doc data pointer is turned into a managed object and its reference is
            // released. The cookie becomes the key for ActiveWindow and DocumentInfo queries.
            fDocData = MarshalEx.GetObjectForIUnknownAndRelease(docData);
            fDocCookie = (int)cookie;
        }

        internal static Document NewDocument(EnvDTE.Document doc)
        {
            // A document that exposes a "TextDocument" model but whose name ends in .g.i.cs,
            // .g.i.vb or .i.cache still gets the plain wrapper.
            if (doc.Object("TextDocument") != null && !IsWPFGenerated(doc))
                return new TextDocument(doc);
            return new Document(doc);
        }

        static bool IsWPFGenerated(EnvDTE.Document doc)
        {
			// The suffix checks use EndsWith with its default comparison, so they are
			// case-sensitive. A null document or null name yields false.
			return
				doc != null
				&& doc.FullName != null
				&&
				(
					doc.FullName.EndsWith(".g.i.cs")
					|| doc.FullName.EndsWith(".g.i.vb")
					|| doc.FullName.EndsWith(".i.cache")
				);
        }
        /// <summary>
        /// Walks every project in the solution and that project's top-level items, returning the
        /// SolriNex project whose item matches; nested items are not searched. Any exception is
        /// logged and yields null.
        /// </summary>
        private Project GetProjectFromDTE(ProjectItem projectItem)
        {
            try
            {
                // We can't use the HierarchyGallery because IVsSolutionEvents::OnAfterOpenProject
                // event occurs before this promise is kept.
                DTE applicationObject = projectItem.DTE;
                Solution solution = applicationObject.Solution;
                foreach (EnvDTE.Project project in solution.Projects)
                {
                    foreach (ProjectItem item in project.ProjectItems)
                    {
                        if (item == projectItem)
                            return SolriNex.Project.GetProject(project);
                    }
                }
            }
            catch (Exception exception)
            {
                Log.SendException(exception);
            }
            return null;
        }
        private DocumentInfo GetDocumentInfo()
        {
            // Each call queries the running document table again, so results reflect the current
            // entry for the cookie.
            return new DocumentInfo(fDocCookie);
        }
        private bool IsXafmlLanguage(EnvDTE.Document doc)
        {
            return doc != null && doc.FullName != null && String.Compare(System.IO.Path.GetExtension(doc.FullName), ".xafml", true) == 0;
        }

        /// <summary>
        /// Empty in this class and called only as a hook.
        /// </summary>
        internal virtual void Activated()
        {
            // Can be overridden by derived classes.
        }

        internal int DocCookie
        {
            get { return fDocCookie; }
        }
        internal Object DocData
        {
            get { return fDocData; }

        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public EnvDTE.Document DocumentObject
        {
            // A null reference means the document was disposed. The exception thrown here is
            // caught at once, logged and turned into a null result, so members that forward to
            // DocumentObject receive null after Dispose.
            get
            {
                try
                {
                    if (fDocumentObject == null)
                        throw new ObjectDisposedException("DocumentObject");

                    return fDocumentObject;
                }
                catch (Exception e)
                {
                    Log.SendException("Can't get DocumentObject", e);
                    return null;
                }
            }
        } // property DocumentObject
        /// <summary>
        /// Releases the storage only if it was ever created, then drops the DTE document and the
        /// doc data; the cookie is kept.
        /// </summary>
        protected override void Dispose(bool aDisposing)
        {
            if (fStorage != null)
            {
                fStorage.Dispose();
                fStorage = null;
            }
            fDocumentObject = null;
            fDocData = null;
        }

        public override string ToString()
        {
            // Returns null once the document is disposed or its DTE object is gone, because
            // FullName does.
            return FullName;
        }
        public void Activate()
        {
            DocumentObject.Activate();
        }
        public bool BelongsToValidProject()
        {
            try
            {
                // A document counts as belonging to a valid project only when its containing
                // project has a non-empty file name. Any exception while walking the DTE objects
                // returns false.
                if (fDocumentObject != null && fDocumentObject.ProjectItem != null && fDocumentObject.ProjectItem.ContainingProject != null)
                {
                    EnvDTE.Project project = fDocumentObject.ProjectItem.ContainingProject;
                    return project.FileName != null && project.FileName != string.Empty;
                }
                return false;
            }
            catch
            {
            }
            return false;
        }
        public void Close()
        {
            // Asks the user about unsaved changes before closing.
            DocumentObject.Close(vsSaveChanges.vsSaveChangesPrompt);
        }
        public void Close(vsSaveChanges save)
        {
            DocumentObject.Close(save);
        }
        public EnvDTE.Window NewWindow()
        {
            return DocumentObject.NewWindow();
        }
        public object Object()
        {
            return DocumentObject.Object("");
        }
        public object Object(string modelKind)
        {
            return DocumentObject.Object(modelKind);
        }
        public bool Redo()
        {
            return DocumentObject.Redo();
        }
        public vsSaveStatus Save()
        {
            return DocumentObject.Save("");
        }
        public vsSaveStatus Save(string fileName)
        {
            return DocumentObject.Save(fileName);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void SetProjectElement(ProjectElement project)
        {
            fProjectElement = project;
        }
        public bool Undo()
        {
            return DocumentObject.Undo();
        }
        public EnvDTE.Window ActiveWindow
        {
            // Returns a window only when the active document frame belongs to this document,
            // judged by comparing the frame's document cookie with this one. No active frame, or a
            // failed property read, gives null.
            get
            {
                IVsWindowFrame frame = SolriNex.Windows.ActiveDocumentFrame;
                if (frame == null)
                    return null;

                object cookie;
                int hr = frame.GetProperty((int)__VSFPROPID.VSFPROPID_DocCookie, out cookie);
                if (!HResult.Succeeded(hr))
                    return null;

                int docCookie = (int)cookie;
                if (docCookie == fDocCookie)
                    return SolriNex.Windows.GetWindowFromWindowFrame(frame);

                return null;
            }
        }
        public string FullName
        {
            get
            {
                // Checked before the DTE call, so a disposed or disposing wrapper returns null
                // instead of reaching the DTE object.
                if (DocumentObject == null || IsDisposed || IsDisposing)
                    return null;
                return DocumentObject.FullName;
            }
        }
        public string Kind
        {
            get { return DocumentObject.Kind; }
        }
        public int IndentSize
        {
            get { return DocumentObject.IndentSize; }
        }
        public string Language
        {
            get
            {
                return fLanguage;
            }
            set
            {
                // Clearing the cached extension makes the next LanguageExtension read resolve it
                // for the new language.
                fLanguage = value;
                fLanguageExtension = null;
            }
        }
		
		public LanguageExtensionBase LanguageExtension
		{
			get
			{
				// Resolved on first use and cached until Language is set again.
				if(fLanguageExtension == null)
					fLanguageExtension = SolriNex.Language.GetLanguageExtension(Language);
				return fLanguageExtension;
			}
		}
        public string Name
        {
            get { return DocumentObject.Name; }
        }
        public string Path
        {
            get { return DocumentObject.Path; }
        }
        public Project Project
        {
            get
            {
                ProjectItem projectItem = ProjectItem;
                // Null when the document is disposed or the DTE project item cannot be read.
                if (projectItem == null)
                    return null;

                try
                {
                    // If resolving the containing project throws, the slower solution-wide search
                    // in GetProjectFromDTE is used instead.
                    return SolriNex.Project.GetProject(projectItem.ContainingProject);
                }
                catch
                {
                    // We can't use the hierarchy gallery because (for whatever reason)
                    // this event happens BEFORE the project is loaded.
                    return GetProjectFromDTE(projectItem);
                }
            }
        }
        public ProjectElement ProjectElement
        {
            get { return fProjectElement; }
        }
        public ProjectItem ProjectItem
        {
            get
            {
                if (fDocumentObject == null)
                    return null;

                try
                {
                    // Reading ProjectItem from DTE can throw; any exception yields null.
                    return fDocumentObject.ProjectItem;
                }
                catch
                {
                    return null;
                }
            }
        }
        public string ProjectFileName
        {
            get
            {
                // Each read queries the running document table. A missing hierarchy, a hierarchy
                // that is not a project, or a failed HRESULT gives an empty string rather than
                // null.
                DocumentInfo documentInfo = GetDocumentInfo();
                if (documentInfo.Hierarchy == null)
                    return string.Empty;

                IVsProject project = documentInfo.Hierarchy as IVsProject;
                if (project == null)
                    return string.Empty;
                string projectFileName;
                // The project's file name is the moniker of its root item.
                int hr = project.GetMkDocument(unchecked((uint)_VSITEMID.VSITEMID_ROOT), out projectFileName);
                if (HResult.Failed(hr))
                    return string.Empty;

                return projectFileName;
            }
        }
        public string ProjectName
        {
            get
            {
                DocumentInfo documentInfo = GetDocumentInfo();
                if (documentInfo.Hierarchy == null)
                    return string.Empty;

                object property;
                // The project name is the VSHPROPID_Name property of the hierarchy's root item. A
                // failed call or a null value gives an empty string.
                int hr = documentInfo.Hierarchy.GetProperty(unchecked((uint)_VSITEMID.VSITEMID_ROOT), (int)__VSHPROPID.VSHPROPID_Name, out property);
                if (HResult.Failed(hr))
                    return string.Empty;

                if (property == null)
                    return string.Empty;

                return (string)property;
            }
        }
        public bool ReadOnly
        {
            get { return DocumentObject.ReadOnly; }
            set { DocumentObject.ReadOnly = value; }
        }
        public string RegionStartKeyword
        {
            // Both region keywords come from the lazily resolved language extension for the
            // current Language.
            get { return LanguageExtension.RegionKeywords.Start; }
        }
        public string RegionEndKeyword
        {
            get { return LanguageExtension.RegionKeywords.End; }
        }
        public bool Saved
        {
            get { return DocumentObject.Saved; }
            set { DocumentObject.Saved = value; }
        }
        public object Selection
        {
            get { return DocumentObject.Selection; }
        }
        public DocumentStorage Storage
        {
            get
            {
                // Created on first access and disposed together with the document.
                if (fStorage == null)
                    fStorage = new DocumentStorage();
                return fStorage;
            }
        }
        public virtual int TabSize
        {
            get { return DocumentObject.TabSize; }
        }
        public string Type
        {
            get { return DocumentObject.Type; }
        }
        public EnvDTE.Windows Windows
        {
            get { return DocumentObject.Windows; }
        }
        public static Document Active
        {
            // Static shortcut to the active document tracked by SolriNex.Documents.
            get { return SolriNex.Documents.Active; }
        }

        /// <summary>
        /// Snapshot of the running document table entry for one cookie, taken when the struct is
        /// constructed.
        /// </summary>
        private struct DocumentInfo
        {
            public readonly _VSRDTFLAGS Flags;
            public readonly int ReadLocks;
            public readonly int EditLocks;
            public readonly string MkDocument;
            public readonly IVsHierarchy Hierarchy;
            public readonly int ItemID;
            public readonly object DocData;

            public DocumentInfo(int docCookie)
            {
                uint flags;
                uint readLocks;
                uint editLocks;
                uint itemId;
                IntPtr docData;
                // The unsigned outputs are cast to int, and the doc data pointer is wrapped and
                // released in the same way as in the constructor.
                VisualStudioServices.VsRunningDocumentTable.GetDocumentInfo((uint)docCookie,
                    out flags, out readLocks, out editLocks, out MkDocument, out Hierarchy, out itemId, out docData);
                Flags = (_VSRDTFLAGS)flags;
                ReadLocks = (int)readLocks;
                EditLocks = (int)editLocks;
                ItemID = (int)itemId;
                DocData = MarshalEx.GetObjectForIUnknownAndRelease(docData);
            }

        }
    }
}
