/*
 * Keeps an ordered, typed list of ParamDeclaration objects on top of CollectionBase. An entry can
 * be looked up by reference, by Name or by ID. GetNext and GetPrior step to a neighbouring entry
 * and can wrap around the ends. DefineMaxId returns the largest ID, and GetInnerParamsCount counts
 * the entries that are not marked IsReturn. Lookups return -1 when nothing matches, and the
 * indexer returns null for a negative index.
 */
using System.Collections;
using System.CodeDom.Compiler;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_ReorderParams
{
    public class ParamCollection : CollectionBase
    {
        public ParamCollection()
        {
        }

        public int Add(ParamDeclaration declaration)
        {
            return this.List.Add(declaration);
        }

        public int IndexOf(ParamDeclaration declaration)
        {
            for (int i=0; i < this.List.Count; i++)
            {
                // Casting both sides to object forces a reference comparison, even if
                // ParamDeclaration overloads ==.
                if ((object)this[i] == (object)declaration)
                {
                    return i;
                }
            }
            return -1;
        }

        public int IndexOf(string aParamName)
        {
            return Find(aParamName);
        }

        public void Insert(int index, ParamDeclaration declaration)
        {
            this.List.Insert(index, declaration);
        }

        public void Remove(ParamDeclaration declaration)
        {
            this.List.Remove(declaration);
        }

        /// <summary>
        /// Gives the same result as IndexOf(ParamDeclaration), but returns -1 at once for null.
        /// </summary>
        public int Find(ParamDeclaration declaration)
        {
            if (declaration != null) 
            {
                for (int i=0; i < Count; i++)
                {
                    if ((object)this[i] == (object)declaration) 
                    {
                        return i;
                    }
                }
            }
            return -1;
        }
        
        /// <summary>
        /// Returns the first matching index, so a later entry with the same Name is never found.
        /// </summary>
        public int Find(string aParamName)
        {
            for (int i=0; i < Count; i++)
            {
                if (this[i].Name == aParamName)
                {
                    return i;
                }
            }
            return -1;
        }
        
        public int Find(int id)
        {
            for (int i=0; i < Count; i++)
            {
                if (this[i].ID == id)
                {
                    return i;
                }
            }
            return -1;
        }
        
        public bool Contains(string aParamName)
        {
            return (this.Find(aParamName) > -1);
        }
        
        public bool Contains(ParamDeclaration declaration)
        {
            return (this.Find(declaration) > -1);
        }

        /// <summary>
        /// Example with Count 3: the entry at index 2 gives i = 3, which wraps to 0 with useCycle
        /// or stays at 2 without it. An entry not in the list gives IndexOf -1 and i = 0, so the
        /// first entry is returned. With an empty list, useCycle reads index 0 from List, while no
        /// cycle gives i = -1 and returns null.
        /// </summary>
        public ParamDeclaration GetNext(ParamDeclaration declaration, bool useCycle)
        {
            int i = IndexOf(declaration);
            i++;
            if (i > this.Count - 1) 
            {
                if (useCycle)
                { 
                    i = 0;
                } 
                else 
                {
                    i = this.Count - 1;
                }
            }
            return this[i];
        }
        
        /// <summary>
        /// Example: the entry at index 0 gives i = -1, which becomes Count-1 with useCycle or 0
        /// without it. An entry not in the list gives i = -2, which is handled the same way. With
        /// an empty list, useCycle gives i = -1 and returns null, while no cycle reads index 0 from
        /// List.
        /// </summary>
        public ParamDeclaration GetPrior(ParamDeclaration declaration, bool useCycle)
        {
            int i = IndexOf(declaration);
            i--;
            if (i < 0) 
            {
                if (useCycle)
                { 
                    i = this.Count - 1;
                } 
                else 
                {
                    i = 0;
                }
            }
            return this[i];
        }

        public int DefineMaxId()
        {
            // The seed -2 is returned for an empty list, and also when every ID is below -2.
            int tmpMaxId = -2;
            for (int i=0; i < Count; i++)
            {
                if (this[i].ID > tmpMaxId)
                {
                    tmpMaxId = this[i].ID;
                }
            }
            return tmpMaxId;
        }

        public int GetInnerParamsCount()
        {
            int aCount = 0;
            for (int i=0; i < Count; i++)
            { 
                if (!this[i].IsReturn)
                { 
                    aCount++;
                }
            }
            return aCount;
        }

        /// <summary>
        /// A negative index returns null instead of throwing. An index at or past Count is passed
        /// straight to List. The setter does no such check.
        /// </summary>
        public ParamDeclaration this[int index] 
        {
            get 
            {
                if (index >= 0)
                {
                    return (ParamDeclaration) this.List[index];
                }
                else
                {
                    return null;
                }
            }
            set 
            {
                this.List[index] = value;
            }
        }
    }
}
