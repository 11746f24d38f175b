using System;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    class ExcelWorkbookUtilities
    {
        /// <summary>
        /// This KeyValuePair is used when the Excel is running in Read Only Mode so we cannot calculate a MD5 Hash.
        /// </summary>
        public static KeyValuePair<String, String> HashNotAvailable = new KeyValuePair<String, String>("0271560d", "N/A");
        
        /// <summary>
        /// Checks whether a workbook with given name exists in Excel application
        /// </summary>
        public static bool DoesWorkbookExistsInExcel(String strWorkbookName)
        {
            List<String> lstWorkbookName = new List<String>();

            for (int index = 1; index <= Globals.SSAddIn.Application.Workbooks.Count; index++)
            {
                lstWorkbookName.Add(Globals.SSAddIn.Application.Workbooks[index].Name);
            }
            // The workbook name must match exactly, including case.
            if (lstWorkbookName.Exists(x => x == strWorkbookName))
                return true;
            else
                return false;
        }

        /// <summary>
        /// This function returns the list of visible sheet in the active workbook of Excel Application
        /// </summary>
        public static List<String> GetVisibleSheetsInActiveWorkbook()
        {
            List<String> lstSheetName = new List<String>();
            for (int index = 1; index <= Globals.SSAddIn.Application.ActiveWorkbook.Sheets.Count; index++)
            {
                // Both hidden and very hidden sheets are left out, and so are chart sheets.
                Microsoft.Office.Interop.Excel.Worksheet objSheet =
                        Globals.SSAddIn.Application.ActiveWorkbook.Sheets[index] as Microsoft.Office.Interop.Excel.Worksheet;
                if (objSheet != null && objSheet.Visible == Microsoft.Office.Interop.Excel.XlSheetVisibility.xlSheetVisible)
                {
                    lstSheetName.Add(objSheet.Name);
                }
            }
            return lstSheetName;
        }

        /// <summary>
        /// This function returns the list all sheet in the active workbook of Excel Application
        /// </summary>
        public static List<String> GetAllSheetsInActiveWorkbook()
        {
            List<String> lstSheetName = new List<String>();
            for (int index = 1; index <= Globals.SSAddIn.Application.ActiveWorkbook.Sheets.Count; index++)
            {
                // Only the add-in's own hidden sheet is left out; other hidden sheets are still
                // listed. Chart sheets are not worksheets and are left out too.
                Microsoft.Office.Interop.Excel.Worksheet objSheet =
                        Globals.SSAddIn.Application.ActiveWorkbook.Sheets[index] as Microsoft.Office.Interop.Excel.Worksheet;
                if (objSheet != null && objSheet.Name != Common.SSHiddenWorksheetName)
                {
                    lstSheetName.Add(objSheet.Name);
                }
            }
            return lstSheetName;
        }

        /// <summary>
        /// This function checks if User has selected a new named Range in the Workbook provided
        /// </summary>
        public static bool IsNameValid(Microsoft.Office.Interop.Excel.Workbook workBook, String namedRangeName)
        {
            if (!IsNameAndReferenceValid(workBook, namedRangeName))
                return false;
            else
                return true;
        }

        /// <summary>
        /// This function checks if User has selected a valid named Range and the cells are non empty in the Workbook
        /// provided
        /// </summary>
        public static bool IsNameAndReferenceValid(Microsoft.Office.Interop.Excel.Workbook workBook, String cellReference)
        {
            Object MControl = workBook.Application.Evaluate(cellReference);
            if (MControl.ToString().Equals(Common.INPUT_RANGE_NA) || MControl.ToString().Equals(Common.NAMED_RANGE_NAME_ERROR))                
                return false;
            else
                return true;
        }

        /// <summary>
        /// This fucntion gets the window handle of Excel Application
        /// </summary>
        public static NativeWindow GetExcelWindow()
        {
            NativeWindow nWindow = new NativeWindow();
            // The wrapper stays attached to Excel's main window until ReleaseHandle is called on
            // it.
            nWindow.AssignHandle((IntPtr)Globals.SSAddIn.Application.Hwnd);
            return nWindow;
        }

        /// <summary>
        /// Function to delete shapes from workbook
        /// </summary>
        /// <param name="workbook"></param>
        public static void DeleteShape(Microsoft.Office.Interop.Excel.Workbook workbook, String shapeNameToDelete)
        {
            for (int worksheetIndex = 1; worksheetIndex <= workbook.Worksheets.Count; worksheetIndex++)
            {
                for (int shapesIndex = 1; shapesIndex <= workbook.Worksheets[worksheetIndex].Shapes.Count; shapesIndex++)
                {
                    String nameOfAShape = workbook.Worksheets[worksheetIndex].Shapes.Item(shapesIndex).Name;
                    // The comparison is exact and case-sensitive, and it checks every worksheet,
                    // not just the active one.
                    if (shapeNameToDelete == nameOfAShape)
                    {
                        workbook.Worksheets[worksheetIndex].Shapes.Item(shapesIndex).Delete();
                        shapesIndex--;
                    }
                } 
            } 
        }
        
        public static string GenerateUniquieWorksheetName(string DatabaseTableName)
        {
            int worksheetCount = Globals.SSAddIn.Application.ActiveWorkbook.Worksheets.Count;
            List<string> worksheetNamesInWorkbook = new List<string>();
            string strNewName = DatabaseTableName;
            // Schema brackets and dots are removed, so "[dbo].[Order_Lines]" becomes
            // "dboOrderLines". The "BRIVAREL" removal matches that exact case only.
            strNewName = strNewName.Replace(".", "").Replace("[", "").Replace("]", "").Replace("_", "").Replace("BRIVAREL", "").Replace("(", "").Replace(")", "");
            List<string> keywordsList = new List<string> {
                "Primary", "TRUE", "FALSE"
            };
            // Only an exact-case match gets the "1" suffix, so "Primary" becomes "Primary1" but
            // "primary" is left unchanged.
            if (keywordsList.Contains(strNewName))
            {
                strNewName = strNewName + "1";
            }
            // 31 characters is Excel's limit for a sheet name.
            strNewName = strNewName.Substring(0, (strNewName.Length > 31) ? 31 : strNewName.Length);
            for (int worksheetIndex = 1; worksheetIndex <= worksheetCount; worksheetIndex++
                    )
            {
                worksheetNamesInWorkbook.Add((string)Globals.SSAddIn.Application.ActiveWorkbook.Worksheets[worksheetIndex].Name);
            }
            int index = 1;
            string filteredStrNewName = strNewName;
            int len = strNewName.Length;
            // Excel treats sheet names as case-insensitive, so a name that differs from an
            // existing sheet only by case still counts as taken. Each pass appends the next
            // number: if "Orders" and "Orders1" exist, the result is "Orders2".
            while (worksheetNamesInWorkbook.Find(x => x.ToLower() == strNewName.ToLower()) != null)
            {
                // The base is shortened so the base plus its numeric suffix stays within 31
                // characters. For a 31-character base, suffix 1 keeps the first 30 characters plus
                // "1".
                if (strNewName.Length + index.ToString().Length > 31)
                {
                    len = strNewName.Length - index.ToString().Length;
                }
                strNewName = filteredStrNewName.Substring(0, len) + index.ToString();
                index = index + 1;

            }
            return strNewName;
        }

        /// <summary>
        /// Checks if the active workbook has been saved on Sharepoint or not.
        /// The path of the active workbook must not be empty and should contain Sharepoint url.
        /// </summary>
        /// <returns></returns>
        public static bool IsSavedOnSharepoint(Microsoft.Office.Interop.Excel.Workbook workbook)
        {
            // An unsaved workbook has an empty path and returns false. Only https paths on
            // sharepoint.com hosts count.
            if (workbook.Path.StartsWith("https:"))
            {
                if (workbook.Path.Contains("sharepoint.com"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// This function returns true or false depending on whether the given workbook is a version of the existing workbook or not.
        /// </summary>
        /// <param name="workbook"></param>
        /// <param name="existingWorbook"></param>
        /// <returns></returns>
        public static bool IsVersionOfWorkbook(Microsoft.Office.Interop.Excel.Workbook workbook, Microsoft.Office.Interop.Excel.Workbook existingWorbook)
        {
            // All three tests are case-sensitive. The name must extend the existing full name,
            // contain " copy" and contain ".xlsm".
            if (workbook.FullName.StartsWith(existingWorbook.FullName))
            {
                if (workbook.FullName.Contains(" copy"))
                {
                    if (workbook.FullName.Contains(".xlsm"))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public static string GetRangeAsString(Microsoft.Office.Interop.Excel.Range range)
        {
            // Addresses are absolute and external, so they include the workbook and sheet. The
            // same cells on different sheets are therefore not equal.
            return range.get_AddressLocal(1, 1, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, 1, Type.Missing);
        }

        public static bool IsEqualRange(Microsoft.Office.Interop.Excel.Range range1, Microsoft.Office.Interop.Excel.Range range2)
        {
            if (GetRangeAsString(range1) == GetRangeAsString(range2))
                return true;

            return false;
        }

        public static String GetRelativeCellAddress(Microsoft.Office.Interop.Excel.Workbook workBook, String strNamedRangeName)
        {
            try
            {
                // If the name evaluates to a value rather than a range, this is null. The next
                // dereference then throws, which the catch below handles.
                Microsoft.Office.Interop.Excel.Range namedRange = workBook.Application.Evaluate(strNamedRangeName) as Microsoft.Office.Interop.Excel.Range;

                Microsoft.Office.Interop.Excel.Worksheet accessWorkSheet = Globals.SSAddIn.Application.ActiveSheet as Microsoft.Office.Interop.Excel.Worksheet;
                // Only the top-left cell's row and column are kept, and they are read on the
                // active sheet. The result is a single cell with no sheet name: "Sheet2!$B$4:$D$9"
                // yields "$B$4".
                Microsoft.Office.Interop.Excel.Range firstCell = accessWorkSheet.Cells[namedRange.Row, namedRange.Column] as Microsoft.Office.Interop.Excel.Range;
                string relativeAddress = firstCell.get_AddressLocal(Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing);

                // If the cell reference(A3) contains $ in either the column or row portion, the method keeps the $ in the same location in the returned reference.
                // Cell reference would be A3:E3 for strNamedRangeName = Sheet1!$A$3:$E$3, and would be A3:E3 for strNamedRangeName = Sheet1!A3:$E$3, 
                // and would be A3:E3 for strNamedRangeName = $Sheet1!A3:E3 
                // need to convert the address to use absolute row, absolute column (eg: A3 to $A$3).
                string convertedAddress = workBook.Application.ConvertFormula(relativeAddress, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1,
                    Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, 1, Type.Missing);

                // These releases run only on success; the exception path skips them.
                AddinUtilities.FinalReleaseComObject(namedRange);
                AddinUtilities.FinalReleaseComObject(accessWorkSheet);
                AddinUtilities.FinalReleaseComObject(firstCell);

                return convertedAddress;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodInfo.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg(Common.UNABLE_TO_DETERMINE_DATA_LOCATION);
                // An empty string tells callers the location could not be found. The warning has
                // already been shown.
                return "";
            }
        }
    }
}
