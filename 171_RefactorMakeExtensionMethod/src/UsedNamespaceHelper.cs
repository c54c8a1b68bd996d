using System;
using System.Collections;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_MakeExtensionMethod {
    public partial class UsedNamespaceHelper {
        /// <summary>
        /// Keeps for the file the namespaces it imports (its usings or imports, at any depth) and the
        /// point behind the last of them, where a new one goes; the file's start when it has none.
        /// </summary>
        void FillNamespaces(SourceFile file) {
            ArrayList namespaces = new ArrayList();
            SourcePoint last = new SourcePoint(1, 1);
            foreach(NamespaceReference reference in SolriNex.Refactoring.FindAllNamespaceReferences(file, true)) {
                if(!namespaces.Contains(reference.Name))
                    namespaces.Add(reference.Name);
                if(reference.Range.End > last)
                    last = reference.Range.End;
            }
            _UsedNamespaces[file] = namespaces;
            _LastPositons[file] = last;
        }
    }
}
