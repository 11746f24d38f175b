using System;
using System.Linq;
using System.Collections.Generic;
namespace BrivaRel
{
    public partial class Designer
    {
        public static bool DoesFormulaColumnHasCommonFormula(Array arrayCellFormulas, string SignelCellValue)
        {
            int maxLen = arrayCellFormulas.Length;
            List<string> lsFormulas = new List<string>();
            for (int i = 14; i < maxLen; i += 10)
            {
                string strCell_val;
                if (arrayCellFormulas != null)
                {
                    var v = arrayCellFormulas.GetValue(i + 4, 1);

                    if (v != null)
                        strCell_val = v.ToString();
                    else
                        strCell_val = "";
                }
                else
                    strCell_val = SignelCellValue;
                lsFormulas.Add(strCell_val);
            }
            return lsFormulas.Any(kvp => kvp is null) ? false : true;
        }
    }
}
