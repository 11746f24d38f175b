/*
 * Links worksheets to workbook-level defined names that each refer to every cell of one sheet,
 * with SSManagedSheetNames holding the names in use. GetWorksheetName resolves a name to its
 * sheet, GetManagedWorksheetName goes from a sheet back to its name, and AddManagedWorksheetName
 * does the same lookup but creates and records a new name when none matches.
 * GetDeletedWorksheetsManagedNames reports list entries that no longer resolve, which
 * DeleteWorksheet can then drop from the list.
 */
using System;
using System.Collections.Generic;
using Excel = Microsoft.Office.Interop.Excel;
using System.Reflection;

namespace BrivaRel
{
    public static class SSManagedSheetNamesExtensions
    {
        /// <summary>
        /// Returns the sheet name a defined name points to, or "" when IsNameAndReferenceValid
        /// rejects it; any error is passed to HandleError and then rethrown as a plain Exception
        /// carrying only the prefixed message.
        /// </summary>
        public static string GetWorksheetName(SSManagedSheetNames lstManagedSheetNames,
                                              Excel.Workbook objWB,
                                              string strManagedSheetName)
        {
            try
            {
                string strWSName;
                strWSName = "";

                if (ExcelWorkbookUtilities.IsNameAndReferenceValid(objWB, strManagedSheetName) == true)
                {
                    strWSName = objWB.Names.Item(strManagedSheetName).RefersToRange.Worksheet.Name;
                }

                return strWSName;
            }
            catch (Exception objException)
            {
                AddinUtilities.HandleError(objException.ToString(),
                                           System.Reflection.MethodBase.GetCurrentMethod().Name);

                throw new Exception("Get Worksheet Name: " + objException.Message);
            }
        }

        /// <summary>
        /// Linear search in list order, resolving each name through the workbook; the first name
        /// whose sheet matches wins, and "" means the sheet is not managed.
        /// </summary>
        public static string GetManagedWorksheetName(this SSManagedSheetNames lstManagedSheetNames,
                                                     Excel.Worksheet objExcelWS)
        {
            string strTag;

            strTag = "";

            foreach (string strManagedSheetName in lstManagedSheetNames)
            {
                if (ExcelWorkbookUtilities.IsNameAndReferenceValid((Excel.Workbook)objExcelWS.Parent, strManagedSheetName) == true)
                {
                    if (((Excel.Workbook)objExcelWS.Parent).Names.Item(strManagedSheetName).RefersToRange.Worksheet.Name == objExcelWS.Name)
                    {
                        strTag = strManagedSheetName;
                        break;
                    }
                }
            }

            return strTag;
        }

        /// <summary>
        /// Same search as GetManagedWorksheetName, so a sheet that already has a name keeps it and
        /// calling this twice yields one name.
        /// </summary>
        public static string AddManagedWorksheetName(this SSManagedSheetNames lstManagedSheetNames,
                                                     Excel.Worksheet objExcelWS)
        {
            string strNewName, strRange;
            bool bNotFound = true;
            string strTag;

            strTag = "";

            foreach (string strManagedSheetName in lstManagedSheetNames)
            {
                if (ExcelWorkbookUtilities.IsNameAndReferenceValid((Excel.Workbook)objExcelWS.Parent, strManagedSheetName) == true)
                {
                    if (((Excel.Workbook)objExcelWS.Parent).Names.Item(strManagedSheetName).RefersToRange.Worksheet.Name == objExcelWS.Name)
                    {
                        bNotFound = false;
                        strTag = strManagedSheetName;
                        break;
                    }
                }
            }

            if (bNotFound)
            {
                // The fixed prefix makes the name start with a letter even though a GUID may start
                // with a digit; removing hyphens leaves 32 hex characters.
                strNewName = "sqlspds_" + System.Guid.NewGuid().ToString().Replace("-", "");
                // The reference is the R1C1 address of all cells, prefixed by the quoted sheet
                // name with apostrophes doubled, so a sheet called Bob's becomes 'Bob''s'!; the
                // third argument of Names.Add makes the name visible.
                strRange = objExcelWS.Cells.get_Address(System.Reflection.Missing.Value, System.Reflection.Missing.Value,
                                                        Excel.XlReferenceStyle.xlR1C1,
                                                        System.Reflection.Missing.Value, System.Reflection.Missing.Value);

                ((Excel.Workbook)objExcelWS.Parent).Names.Add(strNewName, "='" + objExcelWS.Name.Replace("'", "''") + "'!" + strRange, true,
                                                        System.Reflection.Missing.Value, System.Reflection.Missing.Value,
                                                        System.Reflection.Missing.Value, System.Reflection.Missing.Value,
                                                        System.Reflection.Missing.Value, System.Reflection.Missing.Value,
                                                        System.Reflection.Missing.Value, System.Reflection.Missing.Value);

                // Recording the new name lets later lookups on this list find the sheet.
                lstManagedSheetNames.Add(strNewName);
                strTag = strNewName;
            }

            return strTag;
        }

        /// <summary>
        /// Only the list entry is removed; the defined name stays in the workbook, and an absent
        /// entry leaves the list unchanged.
        /// </summary>
        public static void DeleteWorksheet(this SSManagedSheetNames lstManagedSheetNames,
                                           string strManagedSheetName)
        {
            bool bRemoved;

            bRemoved = lstManagedSheetNames.Remove(strManagedSheetName);
        }

        /// <summary>
        /// Collects names into a separate list instead of removing them here, because removing from
        /// lstManagedSheetNames while enumerating it would throw; callers can pass each result to
        /// DeleteWorksheet.
        /// </summary>
        public static List<string> GetDeletedWorksheetsManagedNames(this SSManagedSheetNames lstManagedSheetNames,
                                                                    Excel.Workbook objWB)
        {
            List<string> lstDeletedNames;

            lstDeletedNames = new List<string>();

            foreach (string strManagedSheetName in lstManagedSheetNames)
            {
                if (ExcelWorkbookUtilities.IsNameAndReferenceValid(objWB, strManagedSheetName) != true)
                {
                    lstDeletedNames.Add(strManagedSheetName);
                }
            }

            return lstDeletedNames;
        }
    }
}
