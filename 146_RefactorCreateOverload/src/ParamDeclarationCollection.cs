/*
 * Keeps a typed list of ParamDeclaration on top of CollectionBase, found either by reference
 * identity or by Name. Lookups return -1 when nothing matches. GetNext and GetPrior step from a
 * given item and, at the ends, either stay put or wrap around. The Inner variants repeat those
 * steps to skip out and ref parameters.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Refactor_CreateOverload
{
    public class ParamDeclarationCollection : CollectionBase
    {
        public ParamDeclarationCollection()
        {
        }

        public int Add(ParamDeclaration declaration)
        {
            return List.Add(declaration);
        }

        /// <summary>
        /// Compares references with ==, not Equals; a declaration not held here gives -1.
        /// </summary>
        public int IndexOf(ParamDeclaration declaration)
        {
            for (int index = 0; index < List.Count; index++)
                if (this[index] == declaration)
                    return index;
            return -1;
        }

        /// <summary>
        /// Returns the first item whose Name matches, using case-sensitive string equality.
        /// </summary>
        public int IndexOf(string aParamName)
        {
            return Find(aParamName);
        }

        public void Insert(int index, ParamDeclaration declaration)
        {
            List.Insert(index, declaration);
        }

        public void Remove(ParamDeclaration declaration)
        {
            List.Remove(declaration);
        }

        /// <summary>
        /// Same identity search as IndexOf, but a null argument returns -1 at once.
        /// </summary>
        public int Find(ParamDeclaration declaration)
        {
            if (declaration != null)
                for (int index = 0; index < Count; index++)
                    if (this[index] == declaration)
                        return index;
            return -1;
        }

        public int Find(string aParamName)
        {
            for (int index = 0; index < Count; index++)
                if (this[index].Name == aParamName)
                    return index;
            return -1;
        }

        public bool Contains(string aParamName)
        {
            return (Find(aParamName) > -1);
        }

        public bool Contains(ParamDeclaration declaration)
        {
            return (Find(declaration) > -1);
        }

        /// <summary>
        /// An item not found has index -1, so the result is the first item. Past the end it stays
        /// on the last item without cycling, or returns to index 0 with cycling; for example with
        /// Count 3 from index 2. An empty collection throws from the indexer.
        /// </summary>
        public ParamDeclaration GetNext(ParamDeclaration declaration, bool useCycle)
        {
            int indx = this.IndexOf(declaration);
            indx++;
                     if (indx > Count - 1)
                         if (useCycle == false)
                             indx = Count - 1;
                         else if (useCycle == true)
                             indx = 0;
             
            return this[indx];
        }

        /// <summary>
        /// An item not found gives index -2, which falls into the below-zero branch. At the start
        /// it stays on index 0 without cycling, or moves to Count - 1 with cycling.
        /// </summary>
        public ParamDeclaration GetPrior(ParamDeclaration declaration, bool useCycle)
        {
            int indx = this.IndexOf(declaration);
            indx--;
            if (indx < 0)
                if (useCycle == false)
                    indx = 0;
                else if (useCycle == true)
                    indx = Count - 1;

            return this[indx];
        }

        /// <summary>
        /// Steps forward until a parameter that is neither out nor ref. For example, in [a, out b,
        /// c] from a it skips b and returns c. Without cycling, reaching an out or ref last item
        /// returns the starting declaration. With cycling, the loop stops on returning to the start
        /// and returns it.
        /// </summary>
        public ParamDeclaration GetNextInnerParam(ParamDeclaration declaration, bool useCycle)
        {
            ParamDeclaration next = declaration;

            do {
                next = GetNext(next, useCycle);

                if (next.Direction != DevExpress.SolriNex.StructuralParser.ArgumentDirection.Out &&
                    next.Direction != DevExpress.SolriNex.StructuralParser.ArgumentDirection.Ref)
                    break;

                if (!useCycle && (this.IndexOf(next) == this.Count - 1))
                {
                    if (next.Direction == DevExpress.SolriNex.StructuralParser.ArgumentDirection.Out ||
                        next.Direction == DevExpress.SolriNex.StructuralParser.ArgumentDirection.Ref)
                    {
                        next = declaration;
                        break;
                    }
                }
            } while (next != declaration);

            return next;
        }

        /// <summary>
        /// Mirrors GetNextInnerParam backwards; without cycling, an out or ref first item returns
        /// the starting declaration.
        /// </summary>
        public ParamDeclaration GetPriorInnerParam(ParamDeclaration declaration, bool useCycle)
        {
            ParamDeclaration prior = declaration;

            do {
                prior = GetPrior(prior, useCycle);

                if (prior.Direction != DevExpress.SolriNex.StructuralParser.ArgumentDirection.Out &&
                    prior.Direction != DevExpress.SolriNex.StructuralParser.ArgumentDirection.Ref)
                    break;

                if (!useCycle && (this.IndexOf(prior) == 0))
                {
                    if (prior.Direction == DevExpress.SolriNex.StructuralParser.ArgumentDirection.Out ||
                        prior.Direction == DevExpress.SolriNex.StructuralParser.ArgumentDirection.Ref)
                    {
                        prior = declaration;
                        break;
                    }
                }
            } while (prior != declaration);

            return prior;
        }

        /// <summary>
        /// Items are cast on read, so a non-ParamDeclaration stored in List would throw here.
        /// </summary>
        public ParamDeclaration this[int index]
        {
            get { return (ParamDeclaration)List[index]; }
            set { List[index] = value; }
        }
    }
}
