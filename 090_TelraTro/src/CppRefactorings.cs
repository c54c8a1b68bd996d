/*
 * Defines two holder classes with public fields that their constructors set to empty lists and
 * starting values, so callers can add to the lists without first creating them.
 */
using DevExpress.SolriNex.StructuralParser;
using System.Collections;

namespace TelraTro
{
    public class GenericElements
    {
        public ArrayList GenericNodes;
        public string Name;
        public GenericElements()
        {
            GenericNodes = new ArrayList();
            Name = string.Empty;
        }
    }

    public class VariableTypePriority
    {
        public GCReferenceType GcType;
        public int GcRank;
        
        public ArrayList TypeValue;
        public ArrayList TypeArray;

        public VariableTypePriority()
        {
            // A new instance starts at rank 1 with no GC reference type.
            GcRank = 1;
            GcType = GCReferenceType.None;
            TypeValue = new ArrayList();
            TypeArray = new ArrayList();
        }

    }
}
