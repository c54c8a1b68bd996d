/*
 * Builds a coverage table between candidate terms and the terms of a canonical form, then extracts
 * the candidates that alone cover some canonical term. The constructor fills the table at once, so
 * FindMinimalFormImlicanrs only reads it and can be called repeatedly.
 */
using System;
using System.Collections;

namespace Refactor_Engine
{
  public class ImplicativeMatrix
  {
    private BitGroupCollection _CanonicalForm;
    private BitGroupCollection _Implicanrs;
    /// <summary>
    /// Row i, column j is true when implicant i matches canonical term j; sized implicants by
    /// canonical terms.
    /// </summary>
    private bool[,] _Matrix;
    
    public ImplicativeMatrix(BitGroupCollection implicanrs, BitGroupCollection canonicalForm)
    {
      if (implicanrs == null)
        throw new ArgumentNullException("implicanrs");
      
      if (canonicalForm == null)
        throw new ArgumentNullException("canonicalForm");
      
      _Implicanrs = implicanrs;
      _CanonicalForm = canonicalForm;
      
      FillImplicativeMatrix();
    }
    
    private void FillImplicativeMatrix()
    {
      _Matrix = new bool[_Implicanrs.Count, _CanonicalForm.Count];
      
      for (int rowIndex = 0; rowIndex < _Implicanrs.Count; rowIndex++)
      {
        BitGroup implicanr = _Implicanrs[rowIndex];
        for (int columnIndex = 0; columnIndex < _CanonicalForm.Count; columnIndex++)
        {
          BitGroup monom = _CanonicalForm[columnIndex];
          
          if (implicanr.Matches(monom))
            _Matrix[rowIndex, columnIndex] = true;
        }
      }
    }
    
    /// <summary>
    /// Returns the only row marked in the column, or -1 when none or several are; a column covered
    /// by rows 1 and 3 gives -1.
    /// </summary>
    private int GetRowIndexWithOnlyOneTruthCell(int column)
    {
      int result = -1;
      int count = 0;
      
      for (int index = 0; index < _Implicanrs.Count; index++)
      {
        if (_Matrix[index, column])
        {
          count++;
          result = index;
        }
      }
      if (count != 1)
        return -1;
        
      return result;
    }
    
    private bool IndexInside(ArrayList array, int index)
    {
      for (int i=0; i<array.Count; i++)
      {
        int iValue = (int)array[i];
        
        if (iValue == index)
          return true;
      }
      
      return false;
    }
    
    private void AddToResultIfNeeded(ArrayList result, int index)
    {
      if (result == null || index < 0)
        return;
      
      if (!IndexInside(result, index))
        result.Add(index);  
    }

    /// <summary>
    /// Collects each row that is the sole cover of at least one column, without duplicates, in
    /// column order; an empty input yields null, which the caller turns into an empty collection.
    /// </summary>
    private ArrayList GetMinimalFormImlicanrsIndices()
    {
      ArrayList result = new ArrayList();
      if (_Implicanrs.Count == 0 || _CanonicalForm.Count == 0)
        return null;
      
      for (int columnIndex = 0; columnIndex < _CanonicalForm.Count; columnIndex++)
      {
        int rowIndex = GetRowIndexWithOnlyOneTruthCell(columnIndex);

        AddToResultIfNeeded(result, rowIndex);
      }
      
      return result;
    }
    
    public BitGroupCollection FindMinimalFormImlicanrs()
    {
      BitGroupCollection result = new BitGroupCollection();

      ArrayList list = GetMinimalFormImlicanrsIndices();
      if (list == null)
        return result;
      for (int i=0; i<list.Count; i++)
      {
        int index = (int)list[i];
        result.Add(_Implicanrs[index]);
      }
      
      // Sorting with BitGroupComparer means the output order does not follow column order.
      result.Sort(new BitGroupComparer());
      
      return result;
    }
  }
}
