using System;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using BrivaRel.GarvaNor;
using Excel = Microsoft.Office.Interop.Excel;

namespace BrivaRel
{
    public static class ExcelWorksheetUtilities
    {
        #region Column names

        /// <summary>
        /// Returns the Excel column name for a column number: 1 gives "A", 27 gives "AA".
        /// </summary>
        public static string GetExcelColumnNameFromNumber(int iColumnNumber)
        {
            StringBuilder sbColumnName = new StringBuilder();
            while (iColumnNumber > 0)
            {
                int iModulo = (iColumnNumber - 1) % 26;
                sbColumnName.Insert(0, (char)('A' + iModulo));
                iColumnNumber = (iColumnNumber - iModulo) / 26;
            }
            return sbColumnName.ToString();
        }

        /// <summary>
        /// Returns the column number of a cell address or column name: "C5", "$C$5" and "C" give 3.
        /// </summary>
        public static int GetExcelColumnNumberFromName(string strCellAddress)
        {
            int iColumnNumber = 0;
            foreach (char chCharacter in strCellAddress.ToUpper())
            {
                // The column letters end where the row number starts.
                if (Char.IsDigit(chCharacter))
                    break;
                if (chCharacter >= 'A' && chCharacter <= 'Z')
                    iColumnNumber = iColumnNumber * 26 + (chCharacter - 'A' + 1);
            }
            return iColumnNumber;
        }

        #endregion

        #region Protection

        /// <summary>
        /// Protects the worksheet with the document's protection password, so the user can't edit the
        /// locked cells. The add-in's own code may still write to the sheet.
        /// </summary>
        public static void ProtectWorksheet(this Excel.Worksheet objWorksheet, string strPassword)
        {
            objWorksheet.Protect(strPassword, Contents: true, UserInterfaceOnly: true,
                AllowFormattingColumns: true, AllowFormattingRows: true, AllowFiltering: true);
        }

        /// <summary>
        /// Removes the worksheet's protection with the document's protection password.
        /// </summary>
        public static void UnProtectWorksheet(this Excel.Worksheet objWorksheet, string strPassword)
        {
            objWorksheet.Unprotect(strPassword);
        }

        /// <summary>
        /// Protects the worksheet as ProtectWorksheet does; a failure is logged instead of thrown.
        /// </summary>
        public static void ProtectWorksheetWrapper(Excel.Worksheet objWorksheet, string strPassword)
        {
            try
            {
                ProtectWorksheet(objWorksheet, strPassword);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Empties Excel's undo list for the worksheet's changes. Excel clears it whenever code changes the
        /// sheet; switching the protection off and on again (or on and off) is such a change and leaves
        /// the sheet as it was.
        /// </summary>
        public static void ClearUndo(Excel.Worksheet objWorksheet, SSPersistedDocSettings objDocSettings)
        {
            try
            {
                if (objWorksheet.ProtectContents)
                {
                    UnProtectWorksheet(objWorksheet, objDocSettings.ProtectionPassword);
                    ProtectWorksheet(objWorksheet, objDocSettings.ProtectionPassword);
                }
                else
                {
                    ProtectWorksheet(objWorksheet, objDocSettings.ProtectionPassword);
                    UnProtectWorksheet(objWorksheet, objDocSettings.ProtectionPassword);
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        #endregion

        #region Ranges and sheets

        /// <summary>
        /// Moves an address by x columns and y rows and returns the moved address in the relative
        /// form the settings keep ("A3" moved by 4, 0 gives "E3"; "A3:E3" moved by 0, 1 gives "A4:E4").
        /// </summary>
        public static string MoveRangeAddress(this Excel.Worksheet objWorksheet, string strAddress, int x, int y)
        {
            return objWorksheet.Range[strAddress].get_Offset(y, x).get_Address(false, false);
        }

        /// <summary>
        /// True if the range covers entire rows or entire columns.
        /// </summary>
        public static bool IsFullRowOrFullColumnSelected(Excel.Range objRange)
        {
            string strAddress = objRange.get_Address();
            return strAddress == objRange.EntireRow.get_Address() || strAddress == objRange.EntireColumn.get_Address();
        }

        /// <summary>
        /// Checks whether a worksheet with the given name exists in the active workbook (sheet names
        /// are compared ignoring case, as Excel does).
        /// </summary>
        public static bool DoesWorksheetExists(string strWorksheetName)
        {
            foreach (Excel.Worksheet objWorksheet in Globals.SSAddIn.Application.ActiveWorkbook.Worksheets)
            {
                if (String.Equals(objWorksheet.Name, strWorksheetName, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the managed (static) sheet name the document keeps for the worksheet, or "" if it has none.
        /// </summary>
        public static string GetNameForSheet(Excel.Worksheet objWorksheet)
        {
            try
            {
                SSWorkbook objSSWorkbook = SSWorkbookUtilities.GetActiveSSWorkbook((Excel.Workbook)objWorksheet.Parent);
                return objSSWorkbook.objPersistedDocSettings.lstSSManagedSheetNames.GetStaticSheetName(objWorksheet);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                return "";
            }
        }

        /// <summary>
        /// True if no cell of the worksheet holds a value.
        /// </summary>
        public static bool IsWorksheetEmpty(Excel.Worksheet objWorksheet)
        {
            Excel.Range objUsedRange = objWorksheet.UsedRange;
            if (objUsedRange.Count == 1)
                return objUsedRange.Value2 == null;

            foreach (object objValue in (object[,])objUsedRange.Value2)
            {
                if (objValue != null)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Deletes the shapes on the worksheet with the given name (exact, case-sensitive match).
        /// </summary>
        public static void DeleteShape(this Excel.Worksheet objWorksheet, string strShapeNameToDelete)
        {
            // Backwards, so deleting a shape doesn't shift the ones still to be checked.
            for (int shapesIndex = objWorksheet.Shapes.Count; shapesIndex >= 1; shapesIndex--)
            {
                if (objWorksheet.Shapes.Item(shapesIndex).Name == strShapeNameToDelete)
                {
                    objWorksheet.Shapes.Item(shapesIndex).Delete();
                }
            }
        }

        /// <summary>
        /// Ends the editing of a cell, if the user is editing one, by pressing Enter: Excel is not ready
        /// for the add-in's changes while a cell is being edited.
        /// </summary>
        public static void EndEditMode()
        {
            try
            {
                if (!Globals.SSAddIn.Application.Ready)
                {
                    SendKeys.SendWait("{ENTER}");
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        #endregion
    }
}
