/*
 * Decides whether a formula column carries a single formula. It reads column 1 of a
 * two-dimensional array from index 3 up to the array's Length and returns true when at most one
 * distinct text appears.
 */
using System;
using System.Linq;
using System.Collections.Generic;
namespace BrivaRel
{
    public partial class Designer
    {
        public static bool DoesFormulaColumnHasCommonFormula(Array arrayCellFormulas, string SignelCellValue)
        {
            // With no array, maxLen is 3, so the loop runs once with SignelCellValue and the
            // result is true. An array of fewer than three elements leaves the list empty, which
            // also gives true.
            int maxLen = arrayCellFormulas != null ? arrayCellFormulas.Length : 3;
            List<string> lsFormulas = new List<string>();
            for (int i = 2; i < maxLen; i++)
            {
                string strCell_val;
                if (arrayCellFormulas != null)
                {
                    // A null cell counts as empty text, so a blank cell differs from any formula.
                    var v = arrayCellFormulas.GetValue(i + 1, 1);

                    if (v != null)
                        strCell_val = v.ToString();
                    else
                        strCell_val = "";
                }
                else
                    strCell_val = SignelCellValue;
                lsFormulas.Add(strCell_val);
            }
            return lsFormulas.Distinct().Count() > 1 ? false : true;
        }
    }
}
