/*
 * Reports whether every collected cell formula equals the first, reading rows of a two-dimensional
 * array or, without one, a single value.
 */
namespace BrivaRel {
    public partial class Designer {
        public static bool DoesFormulaColumnHasCommonFormula(System.Array arrayCellFormulas, string SignelCellValue) {
            // With no array, a bound of 3 runs the loop once on SignelCellValue, so the result is
            // true.
            int UserRange = arrayCellFormulas != null ? arrayCellFormulas.Length : 3;
            System.Collections.Generic.List < string > formulas = new System.Collections.Generic.List < string > ();
            for (int i = 2; i < UserRange; i += 1) { string formula = ""; if (arrayCellFormulas != null) { object value = arrayCellFormulas.GetValue(i + 1, 1); if (value != null) { formula = value.ToString(); } else { formula = ""; } } else { formula = SignelCellValue; } formulas.Add(formula); }
            // Any never evaluates formulas[0] on an empty list, so Length two or less yields true.
            if (!System.Linq.Enumerable.Any < string > (formulas, x => x != formulas[0])) { return true; } else { return false; }
        }
    }
}
