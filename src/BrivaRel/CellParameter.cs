/*
 * Finds markers written as CellParameter:[Sheet].[Cell] in SQL text, reads each referenced cell
 * from the add-in's open Excel worksheets, and substitutes the values back into the query.
 * GetCellParametersInQuery must run first: it builds the list of markers and their cell values,
 * which InsertCellParameterValues then uses to rewrite the query text. Any failure while reading
 * markers yields an empty list plus a message in ErrorMsg, so callers should check ErrorMsg rather
 * than list emptiness alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;

namespace BrivaRel
{
    /// <summary>
    /// One marker found in a query, with the text of the cell it points to.
    /// </summary>
    public class CellParameter
    {
        public CellParameter()
        {

        }

        public string strSQLQyeryName { get; set; }
        /// <summary>
        /// Holds the full marker text, such as CellParameter:[Data].[B2], which is the exact string
        /// later replaced in the query.
        /// </summary>
        public string strParameterName { get; set; }
        public string strParameterValue { get; set; }

        public static List<CellParameter> GetCellParametersInQuery(string SQLQuery, string SQLQueryName, ref string ErrorMsg)
        {
            List<CellParameter> lstCellParameters = new List<CellParameter>();

            int startOfParameter = 1;

            while (startOfParameter > 0)
            {
                // Math.Min keeps the start index within the string, because IndexOf throws when
                // the start index is past the end.
                startOfParameter = SQLQuery.IndexOf("CellParameter:[", Math.Min(startOfParameter, SQLQuery.Length));

                if (startOfParameter > 0)
                {
                    string current = "";
                    string xlsWorksheetCreated = "";

                    try
                    {
                        CellParameter objCellParameter = new CellParameter();
                        // For CellParameter:[Data].[B2], the sheet name is the text between the
                        // opening bracket and "].[" (Data), and the cell name runs up to the next
                        // "]" (B2).
                        int startOfSheetName = startOfParameter + "CellParameter:[".Length;
                        int endOfSheetName = SQLQuery.IndexOf("].[", startOfSheetName);
                        int startOfCellName = endOfSheetName + "].[".Length;
                        int endOfCellName = SQLQuery.IndexOf("]", startOfCellName);

                        if (endOfCellName == -1)
                        {
                            endOfCellName = SQLQuery.Length;
                        }

                        string strSheetName = SQLQuery.Substring(startOfSheetName, endOfSheetName - startOfSheetName);
                        string strCellName = SQLQuery.Substring(startOfCellName, endOfCellName - startOfCellName);

                        current = SQLQuery.Substring(startOfParameter, endOfCellName + 1 - startOfParameter);

                        objCellParameter.strSQLQyeryName = SQLQueryName;
                        objCellParameter.strParameterName = current;

                        // Repeated markers are skipped because InsertCellParameterValues replaces
                        // every occurrence of the marker text at once.
                        if (lstCellParameters.Count(x => x.strSQLQyeryName == objCellParameter.strSQLQyeryName && x.strParameterName == objCellParameter.strParameterName) == 0)
                        {
                            if (ExcelWorksheetUtilities.DoesWorksheetExists(strSheetName))
                            {
                                Excel.Worksheet xlsWrksht = Globals.SSAddIn.Application.Worksheets[strSheetName];
                                // Value2 returns the raw cell value, so dates arrive as serial
                                // numbers rather than formatted text.
                                dynamic cellValue = xlsWrksht.Range[strCellName].Value2;

                                if (cellValue == null)
                                {
                                    objCellParameter.strParameterValue = "";
                                }
                                else
                                {
                                    objCellParameter.strParameterValue = Convert.ToString(cellValue);
                                }
                            }
                            else
                            {
                                xlsWorksheetCreated = strSheetName;
                                // Setting xlsWorksheetCreated before throwing makes the catch
                                // block report a missing worksheet instead of a missing cell.
                                throw new Exception();

                            }

                            lstCellParameters.Add(objCellParameter);
                        }


                        // Moves the search past this marker so the next IndexOf finds the
                        // following one, also when the marker was a duplicate.
                        startOfParameter = startOfParameter + current.Length;
                    }
                    catch (Exception ex)
                    {
                        string strError = ex.ToString();

                        if (xlsWorksheetCreated.Length > 0)
                        {
                            ErrorMsg = "Query contains a CellParameter which points to a Worksheet [" + xlsWorksheetCreated + "] in a Workbook which cannot be found (" + current + "). Please ensure that the Workbook and Worksheet exist.";
                        }
                        else
                        {
                            ErrorMsg = "Query contains a CellParameter pointing to a cell which cannot be found. Please ensure the cell exists: " + current;
                            AddinUtilities.HandleError(strError, System.Reflection.MethodBase.GetCurrentMethod().Name);
                        }

                        // Any failure discards the parameters already collected.
                        return new List<CellParameter>();
                    }


                }
            }


            return lstCellParameters;

        }

        public static string InsertCellParameterValues(string SQLQuery, List<CellParameter> lstCellParameters)
        {
            foreach (var item in lstCellParameters)
            {
                // Each single quote in the value becomes four and the value is wrapped in two
                // single quotes on each side, so O'Neil becomes ''O''''Neil''.
                SQLQuery = SQLQuery.Replace(item.strParameterName, "''" + item.strParameterValue.Replace("'", "''''") + "''");
            }

            return SQLQuery;
        }


    }
}
