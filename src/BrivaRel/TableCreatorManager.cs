/*
 * Reads the rows of an Excel table (ListObject) into memory, guesses a SQL Server column type for
 * each column from its cell text and number format, then creates a table and inserts every row
 * through one parameterised INSERT inside a transaction. The calls are meant to run in order:
 * GetHeaderNames and GetTableData fill lstHeaderNames and lstDataRows. GetSQLColumnTypesFromData
 * reads both to build lstTableColumns. CreateTableAndInsertData then uses lstTableColumns,
 * lstDataRows and the connection and name properties. The long-running methods report through the
 * three events, raise OnProcessingFinished on every exit they take, and check UserHasCanceled
 * inside their loops; failures are reported through ErrorMessage rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.Reflection;

using Microsoft.Data.SqlClient;
using Microsoft.Office.Interop.Excel;

using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using BrivaRel.Database;

namespace BrivaRel
{
    /// <summary>
    /// Holds the state shared by the read, type-guessing and insert steps, so a single instance
    /// should be used for the whole sequence of calls.
    /// </summary>
    public class TableCreatorManager
    {
        /// <summary>
        /// SET up the mangaer with the objects it needs
        /// </summary>
        /// <param name="objListObject"></param>
        public TableCreatorManager(ListObject objListObject)
        {
            lstHeaderNames = new List<string>();
            lstDataRows = new List<BrivaRel.GarvaNor.DCR>();
            ErrorMessage = "";
            InsertData = true;
            _objListObject = objListObject;
            // The worksheet row of the first data row is kept so insert errors can name the row as
            // the user sees it in Excel.
            _FirstDataRowExcelRowNumber = _objListObject.DataBodyRange.Row;
        }

        /// <summary>
        /// an object contaitng all details needed to connect to a database
        /// </summary>
        public BrivaRel.GarvaNor.SSDBConnection DatabaseConnection { get; set; }
        /// <summary>
        /// the sql password when it is not saved in the document
        /// </summary>
        public string SQLPasswordNotSavedInDocument { get; set; }

        /// <summary>
        /// the name of the destination database
        /// </summary>
        public string DatabaseName { get; set; }
        /// <summary>
        /// the name of the destination schema
        /// </summary>
        public string SchemaName { get; set; }
        /// <summary>
        /// the name of the destination table
        /// </summary>
        public string TableName { get; set; }
        
        /// <summary>
        /// name of the identity column if supplied by user
        /// </summary>
        public string IdentityColumn { get; set; }

        /// <summary>
        /// proerty that indicates wether the data should be inserted during the main data insert process
        /// </summary>
        public bool InsertData { get; set; }

        /// <summary>
        /// This action sets the maximum of the progress bar
        /// </summary>
        public event System.Action<int> OnSetMaxProgress;
        /// <summary>
        /// This action updates the progressnar withe the current progress
        /// </summary>
        public event System.Action<int> OnUpdateProgress;
        /// <summary>
        /// A simple event that lets the application know it can get on with it's busines
        /// there is no more work being carried out
        /// </summary>
        public event System.Action OnProcessingFinished;

        /// <summary>
        /// this alsways contains the latest list of sql columns identified from the data
        /// </summary>
        public List<BrivaRel.GarvaNor.SSColumnMapping> lstTableColumns { get; set; }
        /// <summary>
        /// a List of header names as gleamned from the excel list object
        /// </summary>
        public List<string> lstHeaderNames { get; set; }
        /// <summary>
        /// A data strucutre to capture all the data in the excel list object, 
        /// cleaned a bit on the way so it works. 
        /// </summary>
        public List<BrivaRel.GarvaNor.DCR> lstDataRows { get; set; }
        /// <summary>
        /// A variable to return any error messages triggered by any calls made from this class
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// public property to let us know if the user has cancelled an operation
        /// The processes should watch this variable and do something sensible 
        /// if it it set to true 
        /// </summary>
        public bool UserHasCanceled { get; set; }

        /// <summary>
        /// The Excel table every read goes through; it is only assigned in the constructor.
        /// </summary>
        ListObject _objListObject { get; set; }
        /// <summary>
        /// A local variable to store the excel row on which the first
        /// data row begins
        /// </summary>
        int _FirstDataRowExcelRowNumber { get; set; }

        /// <summary>
        /// Sets a private variable to true. the long running processes inside this class,
        /// should watch this flag and do somethign sensible 
        /// </summary>
        public void SetUserHasCanceled()
        {
            // The flag is reset to false at the start of GetTableData, GetSQLColumnTypesFromData
            // and CreateTableAndInsertData, so a cancel only affects the run in progress.
            UserHasCanceled = true;
        }

        /// <summary>
        /// this methid extracts teh header names from the list object
        /// </summary>
        /// <returns></returns>
        public List<string> GetHeaderNames()
        {
            // Clearing the message first means a caller reading ErrorMessage afterwards never sees
            // text from an earlier call.
            ErrorMessage = "";
            if (_objListObject == null)
                return new List<string>();
            List<string> lstTheseHeaders = new List<string>();

            Microsoft.Office.Interop.Excel.Range rngTheseHeaderNames = _objListObject.HeaderRowRange;

            Array arHeaderData = null;
            string headdr = null;

            // Value2 on a multi-cell range returns a 1-based two-dimensional array, but on a
            // single cell it returns the bare value, so the two cases are read differently.
            if (rngTheseHeaderNames.Cells.Count > 1)
            {
                arHeaderData = rngTheseHeaderNames.Value2;
            }
            else if (rngTheseHeaderNames.Value2 != null)
            {
                headdr = rngTheseHeaderNames.Value2.ToString();
            }

            // One entry is added per header column, with empty headers becoming "". For a
            // one-column table the loop runs once; if that single header cell is empty, nothing is
            // added and the list stays empty.
            for (int iCol = 1, ic = rngTheseHeaderNames.Columns.Count; iCol <= ic; iCol++)
            {
                string sSqlColumnName = "";
                if (arHeaderData != null)
                {
                    object o = arHeaderData.GetValue(1, iCol);
                    if (o != null)
                        sSqlColumnName = o.ToString();
                    else
                        sSqlColumnName = "";
                    lstTheseHeaders.Add(sSqlColumnName);
                }
                else if (headdr != null)
                {
                    lstTheseHeaders.Add(headdr);
                }
            }

            // The header range is a COM object from Excel, so it is released explicitly once its
            // values have been copied out.
            AddinUtilities.FinalReleaseComObject(rngTheseHeaderNames);

            // GetSQLColumnTypesFromData takes its column count and column names from this list.
            lstHeaderNames = lstTheseHeaders;
            return lstTheseHeaders;
        }

        /// <summary>
        /// this method extracts the data rows from the list object 
        /// and stores them in lstDataRows
        /// </summary>
        public void GetTableData()
        {
            // Holds the last row number sent to OnUpdateProgress, so updates are throttled rather
            // than sent for every row.
            int iLastProgressUpdateRow = 0;
            UserHasCanceled = false;
            // With no table, an empty row list is stored and the finished event is still raised,
            // so a waiting caller is released.
            if (_objListObject == null)
            {
                lstDataRows = new List<BrivaRel.GarvaNor.DCR>();
                OnProcessingFinished();
                return;
            }
            List<BrivaRel.GarvaNor.DCR> lstData = new List<BrivaRel.GarvaNor.DCR>();

            Microsoft.Office.Interop.Excel.Range rngFullDataRowsRange = _objListObject.DataBodyRange;
            int iFirstDataRow = rngFullDataRowsRange.Row;
            int iFirstDataColumn = rngFullDataRowsRange.Column;

            int iDataRowCount = rngFullDataRowsRange.Rows.Count;
            int iDataColumnCount = rngFullDataRowsRange.Columns.Count;
            // Progress for this step is measured in data rows.
            OnSetMaxProgress(iDataRowCount);

            string dval = "";
            Array arData = null;

            // Same array-or-single-value split as in GetHeaderNames; a one-cell body is read once
            // into dval and reused.
            if (rngFullDataRowsRange.Cells.Count > 1)
            {
                arData = rngFullDataRowsRange.Value2;
            }
            else if (rngFullDataRowsRange.Value2 != null)
            {
                dval = rngFullDataRowsRange.Value2.ToString();
            }

            // Rows are read from the array by 1-based index. On cancel the loop stops, and the
            // rows read so far are still stored in lstDataRows.
            for (int iRow = 1, ir = iDataRowCount; iRow <= ir; iRow++)
            {
                if (UserHasCanceled)
                    break;
                BrivaRel.GarvaNor.DCR dr = new BrivaRel.GarvaNor.DCR();
                lstData.Add(dr);
                dr.I = true;
                for (int iCol = 1, icc = iDataColumnCount; iCol <= icc; iCol++)
                {
                    string sSqlColumnName = "";
                    if (arData != null)
                    {
                        object o = arData.GetValue(iRow, iCol);
                        if (o != null)
                            sSqlColumnName = o.ToString();
                        else
                            sSqlColumnName = "";
                    }
                    else
                    {
                        sSqlColumnName = dval;
                    }
                    
                    
                    decimal dumnum;
                    // Numeric text has the culture's decimal separator swapped for ".", so stored
                    // values always use a dot. For example, under a culture that uses a comma, the
                    // value 3.5 arrives as "3,5" and is stored as "3.5".
                    if (decimal.TryParse(sSqlColumnName, out dumnum))
                        sSqlColumnName = sSqlColumnName.Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator, ".");
                    BrivaRel.GarvaNor.C c = new BrivaRel.GarvaNor.C();
                    dr.C.Add(c);
                    // C.I holds the absolute sheet column, not the position in the table. With the
                    // table starting in column 3, iCol 2 gives 4. CreateTableAndInsertData later
                    // finds cells by matching this against AbsoluteSheetColumnIndex.
                    c.I = iFirstDataColumn + iCol - 1;
                    c.V = sSqlColumnName;
                }

                // Updates fire only once more than 10 rows have passed since the last one, that is
                // at rows 11, 22, 33 and so on.
                if (iRow - iLastProgressUpdateRow > 10)
                {
                    OnUpdateProgress(iRow);
                    iLastProgressUpdateRow = iRow;
                }
            }
            // The data range is released as soon as every value has been copied into lstData.
            AddinUtilities.FinalReleaseComObject(rngFullDataRowsRange);
            OnProcessingFinished();
            lstDataRows = lstData;
        }

        /// <summary>
        /// A big old function that works out the column width/precision/type information
        /// for the columns in the table from the raw data stored in the list object. 
        /// </summary>
        public void GetSQLColumnTypesFromData()
        {
            int iLastProgressUpdateRow = 0;
            int iFirstDataColumn = _objListObject.DataBodyRange.Column; 
            UserHasCanceled = false;
            // Without rows or headers there is nothing to infer, so an empty column list is stored
            // and the finished event raised.
            if (_objListObject == null || lstDataRows.Count == 0 || lstHeaderNames.Count == 0)
            {
                lstTableColumns = new List<BrivaRel.GarvaNor.SSColumnMapping>();
                OnProcessingFinished();
                return;
            }
            List<BrivaRel.GarvaNor.SSColumnMapping> lstSQLColumns = new List<BrivaRel.GarvaNor.SSColumnMapping>();
            // The column count comes from the headers, and each row's C list is indexed by that
            // position, so rows must hold at least this many cells in header order.
            int iNumColumns = lstHeaderNames.Count();
            for (int iColumn = 0; iColumn < iNumColumns; iColumn++)
            {
                if (UserHasCanceled)
                    break;
                // Progress here is the percentage of columns already done. For example, column
                // index 1 of 4 gives 25. Math.Round on a decimal rounds halves to even, so 12.5
                // becomes 12.
                decimal dpercent = Math.Round((Decimal.Parse(iColumn.ToString()) / Decimal.Parse(iNumColumns.ToString())) * 100M);
                int iPercent = int.Parse(dpercent.ToString());
                // Only rising percentages are reported, so the 0 for the first column is never
                // sent.
                if (iPercent > iLastProgressUpdateRow)
                {
                    OnUpdateProgress(iPercent);
                    iLastProgressUpdateRow = iPercent;
                }
                BrivaRel.GarvaNor.SSColumnMapping objColumn = new BrivaRel.GarvaNor.SSColumnMapping();
                objColumn.MappingType = BrivaRel.GarvaNor.MappingTypes.MapToSpreadsheet;
                objColumn.DatabaseColumnName = lstHeaderNames[iColumn];
                // This index is the same absolute sheet column that GetTableData stored in C.I,
                // which links each mapping to its cells.
                objColumn.AbsoluteSheetColumnIndex = iFirstDataColumn + iColumn;

                string sColumnNumberFormat = _objListObject.ListColumns[iColumn + 1].DataBodyRange.NumberFormat.ToString().ToLower();

                // When the whole column reports an empty format string, the format of its first
                // data cell is used instead.
                if (sColumnNumberFormat.Length == 0)
                    sColumnNumberFormat = _objListObject.ListColumns[iColumn + 1].DataBodyRange.Rows[1].NumberFormat.ToString().ToLower();

                // Collects the text of this column from every row, in row order.
                List<string> lstCellValuesInThisColumn = (from dcr in lstDataRows
                                                          select dcr.C[iColumn] into y select y.V).ToList();
                // Varchar with length 0 is the fallback; CreateSQLTable turns length 0 into
                // VARCHAR(MAX).
                objColumn.ColumnType = DatabaseColumnTypes.Varchar;
                objColumn.ColumnLength = 0;
                // A date column is recognised only from its number format text; the cell contents
                // are not checked. It is marked nullable if any cell is empty or "NULL".
                if (sColumnNumberFormat.Contains("dd/mm/") || sColumnNumberFormat.Contains("mm-dd-yy")
                    || sColumnNumberFormat.Contains("yyyy-mm-dd"))
                {
                    objColumn.ColumnType = DatabaseColumnTypes.Datetime;
                    foreach (string sCellValue in lstCellValuesInThisColumn)
                    {
                        if (sCellValue.ToUpper() == "NULL" || sCellValue.Length == 0)
                        {
                            objColumn.IsNullable = true;
                            break;
                        }
                    }
                }
                else
                {
                    // Each candidate type starts as possible and is tested in turn: int, then
                    // decimal, then double, then boolean, then guid. A test runs only when every
                    // earlier one has failed.
                    bool bIsIntColumn = true;
                    bool bIsNumberColumn = true;
                    bool bIsMoneyColumn = true;
                    bool bIsBooleanColumn = true;
                    bool bIsGuidColumn = true;
                    bool bHasNulls = false;
                    int iMaxLength = 0;
                    int iMaxScale = 0;
                    foreach (string sRowCellValue in lstCellValuesInThisColumn)
                    {
                        // Empty cells and the text "NULL", in any case, count as nulls and never
                        // rule a type out.
                        if (sRowCellValue.ToUpper() == "NULL" || sRowCellValue.Length == 0)
                        {
                            bHasNulls = true;
                        }
                        else
                        {
                            int iTmp;
                            // The scan stops at the first value that is not an int, so bHasNulls
                            // only reflects the rows seen so far. This is why the later passes
                            // reset it before rescanning.
                            if (!int.TryParse(sRowCellValue, out iTmp))
                            {
                                bIsIntColumn = false;
                                break;
                            }
                        }
                    }

                    if (!bIsIntColumn)
                    {
                        bHasNulls = false;
                        foreach (string sRowCellValue in lstCellValuesInThisColumn)
                        {
                            // The stored "." is turned back into the culture's separator so that
                            // decimal.TryParse reads it under the current culture, reversing what
                            // GetTableData did.
                            string sTmp = sRowCellValue.Replace(@".", System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                            if (sTmp.ToUpper() == "NULL" || sRowCellValue.Length == 0)
                            {
                                bHasNulls = true;
                            }
                            else
                            {
                                decimal dTmp = 0M;
                                if (!decimal.TryParse(sTmp, out dTmp))
                                {
                                    bIsNumberColumn = false;
                                    break;
                                }
                            }
                        }
                    }

                    if (!bIsIntColumn && !bIsNumberColumn)
                    {
                        // This pass is reached only when some value fails decimal parsing.
                        // double.TryParse accepts exponent text such as "1.5E+20", which decimal's
                        // default number style rejects, so such a column is typed as money.
                        bHasNulls = false;
                        foreach (string sRowCellValue in lstCellValuesInThisColumn)
                        {
                            if (sRowCellValue.ToUpper() == "NULL" || sRowCellValue.Length == 0)
                            {
                                bHasNulls = true;
                            }
                            else
                            {
                                string s1 = sRowCellValue.Replace(@".", System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                                double d1 = 0D;
                                if (!double.TryParse(s1, out d1))
                                {
                                    bIsMoneyColumn = false;
                                    break;
                                }
                            }
                        }
                    }

                    if (!bIsIntColumn && !bIsNumberColumn && !bIsMoneyColumn)
                    {
                        // Reached only when some value is not even a double.
                        foreach (string sRowCellValue in lstCellValuesInThisColumn)
                        {
                            if (sRowCellValue.ToUpper() == "NULL" || sRowCellValue.Length == 0)
                            {
                                bHasNulls = true;
                            }
                            else
                            {
                                Boolean boolVal;
                                if (!Boolean.TryParse(sRowCellValue.ToLower()
                                    .Replace("true", "1")
                                    .Replace("false", "0")
                                    .Replace("-1", "1")
                                    .Replace("-0", "0"), out boolVal))
                                {
                                    bIsBooleanColumn = false;
                                    break;
                                }
                            }
                        }
                    }

                    if (!bIsIntColumn && !bIsNumberColumn && !bIsMoneyColumn && !bIsBooleanColumn)
                    {
                        foreach (string sRowCellValue in lstCellValuesInThisColumn)
                        {
                            if (sRowCellValue.ToUpper() == "NULL" || sRowCellValue.Length == 0)
                            {
                                bHasNulls = true;
                            }
                            else
                            {
                                Guid g;
                                // Guid.TryParse accepts the common textual forms of a GUID, with
                                // or without hyphens and braces.
                                if (!Guid.TryParse(sRowCellValue, out g))
                                {
                                    bIsGuidColumn = false;
                                    break;
                                }
                            }
                        }
                    }

                    // The chain picks the first type that held for all non-null cells, so a column
                    // of whole numbers becomes Int even though the later flags are still true.
                    if (bIsIntColumn)
                    {
                        objColumn.ColumnType = DatabaseColumnTypes.Int;
                        objColumn.IsNullable = bHasNulls;
                    }
                    else if (bIsNumberColumn)
                    {

                        objColumn.ColumnType = DatabaseColumnTypes.Numeric;
                        objColumn.IsNullable = bHasNulls;
                        foreach (string sRowCellValue in lstCellValuesInThisColumn)
                        {
                            // The scale is the count of characters after the first ".". For
                            // "12.345", IndexOf gives 2 and the length is 6, so 6-2-1 = 3. A value
                            // starting with "." counts 0 because IndexOf must be above 0.
                            int iTmpRound = sRowCellValue.IndexOf(".") > 0
                                ? sRowCellValue.Length - sRowCellValue.IndexOf(".") -1
                                : 0;
                            iMaxScale = Math.Max(iMaxScale, iTmpRound);
                        }
                        foreach (string sRowCellValue in lstCellValuesInThisColumn)
                        {
                            Boolean hasDecimal = (sRowCellValue.Contains(".")) ? true : false;
                            // iWhole is again the count of characters after the dot, so
                            // iLftOfDecimal counts the characters before it, sign included.
                            // "12.345" gives 6-1-3 = 2 and "-12.3" gives 3. Each value's left part
                            // is added to the column's overall maximum scale.
                            int iWhole = (sRowCellValue.IndexOf(".") > 0)
                                ? sRowCellValue.Length - sRowCellValue.IndexOf(".") -1
                                : 0;
                            int iLftOfDecimal = sRowCellValue.Length - (hasDecimal ? 1 : 0) - iWhole;
                            iMaxLength = Math.Max(iMaxLength,  iMaxScale + iLftOfDecimal);
                        }
                        // Extra room is added: a scale under 5 is raised to 5 and the precision
                        // grows by the same amount, then the precision is lifted to at least 18.
                        // For a max scale of 3 and a max length of 5: right room 2, left room 2,
                        // 5+2 is under 18 so left room becomes 13, giving NUMERIC(18,5). A max
                        // scale of 7 and a max length of 20 stays (20,7).
                        int iLeftPrecRoom = 0;
                        int iRightPreRoom = 0;
                        if (iMaxScale < 5)
                        {
                            iRightPreRoom = 5 - iMaxScale;
                            iLeftPrecRoom = iRightPreRoom;
                        }
                        if (iMaxLength + iLeftPrecRoom < 18)
                        {
                            iLeftPrecRoom = 18 - iMaxLength;
                        }
                        objColumn.ColumnLengthScale = iMaxScale + iRightPreRoom;
                        objColumn.ColumnLength = iMaxLength + iLeftPrecRoom;
                    }
                    else if (bIsMoneyColumn)
                    {
                        objColumn.ColumnType = DatabaseColumnTypes.Money;
                        objColumn.IsNullable = bHasNulls;
                    }
                    else if (bIsBooleanColumn)
                    {
                        objColumn.ColumnType = DatabaseColumnTypes.Bit;
                        objColumn.IsNullable = bHasNulls;
                    }
                    else if (bIsGuidColumn)
                    {
                        objColumn.ColumnType = DatabaseColumnTypes.Uniqueidentifier;
                        objColumn.IsNullable = bHasNulls;
                    }
                    else
                    {
                        // Text columns become VARCHAR(MAX). Here only a literal "NULL" makes the
                        // column nullable; empty cells do not.
                        objColumn.ColumnType = DatabaseColumnTypes.Varchar;
                        objColumn.ColumnLength = 0;
                        foreach (string sRow in lstCellValuesInThisColumn)
                        {
                            if (sRow.ToUpper() == "NULL")
                            {
                                objColumn.IsNullable = true;
                                break;
                            }
                        }
                    }
                }
                lstSQLColumns.Add(objColumn);
            }
            OnProcessingFinished();
            lstTableColumns = lstSQLColumns;
        }

        /// <summary>
        /// This is an important function, it creates the table and then inserts every data row
        /// through a parameterised insert command in a single transaction
        /// </summary>
        public void CreateTableAndInsertData()
        {
            // The command carries the connection and transaction. The CREATE TABLE and every
            // INSERT are issued through it after BeginTransaction, and each failure or cancel path
            // rolls back before closing.
            SSDbCommand objDBCommand = null;

            int iLastProgressUpdateRow = 0;
            UserHasCanceled = false;
            ErrorMessage = "";
            // These locals record the cell being processed, so that the catch block can say which
            // row, column and value failed.
            string sSqlColumnName = "";
            string sType = "";
            int iMaxLength = 0;
            string sRowNumber = "";
            string sRowColumnData = "";
            // Set to ErrorOnParameterSetValue just before each parameter value is assigned and
            // back to Unknown right after, so an exception thrown during the assignment is
            // reported with the cell's details.
            BrivaRel.GarvaNor.DataSaveErrorType iErrorCode = BrivaRel.GarvaNor.DataSaveErrorType.Unknown;

            int iRowCount = 0;
            int iRowsCurrentlyUpdated = 0;
            // One timestamp is captured for the whole run, so every created-time and modified-time
            // column gets the same value on all rows.
            DateTime dtDTNOW = DateTime.Now;

            try
            {
                objDBCommand = new SSDbCommand(DatabaseConnection,SQLPasswordNotSavedInDocument);
                objDBCommand.BeginTransaction();

                string sSQLErrorOnCreation = "";

                sSQLErrorOnCreation = CreateSQLTable(DatabaseName, SchemaName, TableName,
                    objDBCommand, lstTableColumns, IdentityColumn);

                // CreateSQLTable returns "" on success. Every failure text it returns is longer
                // than six characters, so any longer result is treated as an error.
                if (sSQLErrorOnCreation.Length > 6)
                {
                    ErrorMessage = sSQLErrorOnCreation;
                    objDBCommand.RollbackTransaction();
                    objDBCommand.Close();
                    OnProcessingFinished();
                    return;
                }

                
                iRowCount = lstDataRows.Count;
                OnSetMaxProgress(iRowCount);

                List<BrivaRel.GarvaNor.SSColumnMapping> pkCols =
                    lstTableColumns.FindAll(x => x.IsKeyColumn).OrderBy(x => x.AbsoluteSheetColumnIndex).ToList();

                string keyHeaders = String.Join(",",pkCols.Select(x => x.SpreadsheetColumnName).ToArray());

                // With no rows, or InsertData false, only the table is created and the transaction
                // committed.
                if (lstDataRows.Count > 0 && InsertData)
                {
                    // The parameters are built once here; the per-row loop below only changes
                    // their values.
                    objDBCommand.Parameters.Clear();
                    string sColumnList = "";
                    string sParamList = "";
                    
                    // The identity column is left out because the server fills it.
                    List<BrivaRel.GarvaNor.SSColumnMapping> lstDataTypeCols = lstTableColumns.FindAll(x => x.DatabaseColumnName != IdentityColumn);
                    foreach (BrivaRel.GarvaNor.SSColumnMapping objColumn in lstDataTypeCols)
                    {
                        switch (objColumn.MappingType)
                        {
                            case BrivaRel.GarvaNor.MappingTypes.MapToSpreadsheet:
                                {
                                    // Each spreadsheet column's parameter is named after its sheet
                                    // column, so column 4 becomes "@4". The row loop rebuilds the
                                    // same name to find it.
                                    string sParamName = @"@" + objColumn.AbsoluteSheetColumnIndex.ToString();
                                    sColumnList += "[" + EscapeSqlIdentifier(objColumn.DatabaseColumnName) + "]";
                                    sParamList += " " + sParamName;
                                    SqlParameter sqlInputParameter = objDBCommand.Parameters.Add(
                                        new SqlParameter(sParamName, DBUtilities.GetSqlDbTypeFromString(objColumn.ColumnType.ToString())));
                                    break;
                                }
                            // Audit columns get a fixed parameter value set once here, which is
                            // then reused unchanged for every inserted row.
                            case BrivaRel.GarvaNor.MappingTypes.CreatedBy:
                                {
                                    string sCol = "@VTC_ADDED_COL";

                                    sColumnList += "[" + EscapeSqlIdentifier(objColumn.DatabaseColumnName) + "]";
                                    sParamList += " " + sCol;
                                    SqlParameter sqlInputParameter = objDBCommand.Parameters.Add(new SqlParameter(sCol,
                                        DBUtilities.GetSqlDbTypeFromString(objColumn.ColumnType.ToString())));

                                    DBUtilities.SetParameterValue(objDBCommand.Parameters[sCol], 
                                        Environment.UserName, 
                                        objColumn, 
                                        new BrivaRel.GarvaNor.SSPersistedDocSettings(){NullValueIdentifier = "NULL"});

                                    break;
                                }

                            case BrivaRel.GarvaNor.MappingTypes.ModifiedDateTime:
                                {
                                    string sCol = "@VTC_TIMESTAMP";

                                    sColumnList += "[" + EscapeSqlIdentifier(objColumn.DatabaseColumnName) + "]";
                                    sParamList += " " + sCol;
                                    objDBCommand.Parameters.Add(new SqlParameter(sCol,
                                    DBUtilities.GetSqlDbTypeFromString(objColumn.ColumnType.ToString())));
                                    DBUtilities.SetParameterValue(objDBCommand.Parameters[sCol], dtDTNOW.ToString(), objColumn, new BrivaRel.GarvaNor.SSPersistedDocSettings() { NullValueIdentifier = "NULL" });
                                    break;
                                }

                            case BrivaRel.GarvaNor.MappingTypes.ModifiedBy:
                                {
                                    string sCol = "@SSADD_UPD_USER";

                                    sColumnList += "[" + EscapeSqlIdentifier(objColumn.DatabaseColumnName) + "]";
                                    sParamList += " " + sCol;
                                    SqlParameter sqlInputParameter = objDBCommand.Parameters.Add(new SqlParameter(sCol,
                                        DBUtilities.GetSqlDbTypeFromString(objColumn.ColumnType.ToString())));

                                    DBUtilities.SetParameterValue(objDBCommand.Parameters[sCol], 
                                        Environment.UserName, 
                                        objColumn, 
                                        new BrivaRel.GarvaNor.SSPersistedDocSettings(){NullValueIdentifier = "NULL"});

                                    break;
                                }

                            case MappingTypes.CreatedDateTime:
                                {
                                    string sCol = "@VTC_ADDED_TMSTAMP";

                                    sColumnList += "[" + EscapeSqlIdentifier(objColumn.DatabaseColumnName) + "]";
                                    sParamList += " " + sCol;
                                    objDBCommand.Parameters.Add(new SqlParameter(sCol,
                                        DBUtilities.GetSqlDbTypeFromString(objColumn.ColumnType.ToString())));

                                    DBUtilities.SetParameterValue(objDBCommand.Parameters[sCol], 
                                        dtDTNOW.ToString(), 
                                        objColumn, 
                                        new BrivaRel.GarvaNor.SSPersistedDocSettings(){NullValueIdentifier = "NULL"});

                                    break;
                                }

                            // Unused columns add neither a column name nor a parameter.
                            case MappingTypes.UnusedDBColumn:
                                {
                                    break;
                                }
                        }

                        if (objColumn.MappingType != MappingTypes.UnusedDBColumn)
                        {
                            // A separator is appended unless this is the last used, non-identity
                            // column, so neither list ends with a trailing comma.
                            if (objColumn != lstTableColumns.FindAll(x => x.MappingType != MappingTypes.UnusedDBColumn && x.DatabaseColumnName != IdentityColumn).Last())
                            {
                                sColumnList += ", ";
                                sParamList += ", ";
                            }
                        }
                    }
                    // Builds INSERT INTO [db].[schema].[table] (columns) VALUES(parameters), with
                    // every name passed through EscapeSqlIdentifier.
                    String sqlCmd = "INSERT INTO [" + EscapeSqlIdentifier(DatabaseName) + "].[" + EscapeSqlIdentifier(SchemaName) + "].[" +
                        EscapeSqlIdentifier(TableName) + "]" + System.Environment.NewLine + "(" + sColumnList + ")" + System.Environment.NewLine + "VALUES(" + sParamList + ")";
                    objDBCommand.CommandText = sqlCmd;

                    foreach (BrivaRel.GarvaNor.DCR dcrRow in lstDataRows)
                    {
                        // Only spreadsheet-mapped columns change per row; the audit parameters
                        // keep the values set above.
                        List<BrivaRel.GarvaNor.SSColumnMapping> lstCols = lstTableColumns.FindAll(x => x.DatabaseColumnName != IdentityColumn && x.MappingType == MappingTypes.MapToSpreadsheet);
                        foreach (BrivaRel.GarvaNor.SSColumnMapping objColumn in lstCols)
                        {

                            string sParamName = @"@" + objColumn.AbsoluteSheetColumnIndex.ToString();
                            iErrorCode = BrivaRel.GarvaNor.DataSaveErrorType.ErrorOnParameterSetValue;
                            sSqlColumnName = objColumn.DatabaseColumnName;
                            sType = objColumn.ColumnType.ToString();
                            iMaxLength = objColumn.ColumnLength;
                            string keyValue = String.Join(",",
                                dcrRow.K.PrimaryKeyValue.Select(x => "\"" + x.V + "\"").ToArray());
                            // This is the Excel row number used in error text. With the first data
                            // row at 5, the row at list index 2 is reported as "7".
                            sRowNumber = (_FirstDataRowExcelRowNumber + lstDataRows.IndexOf(dcrRow)).ToString();
                            // The cell is matched on its absolute sheet column, set in
                            // GetTableData, rather than by position.
                            sRowColumnData = dcrRow.C.Find(x => x.I == objColumn.AbsoluteSheetColumnIndex).V;
                            // The parameter's value comes from the cell text, converted according
                            // to the column mapping, with "NULL" given as the null marker setting.
                            DBUtilities.SetParameterValue(objDBCommand.Parameters[sParamName], 
                                sRowColumnData, 
                                objColumn,
                                new BrivaRel.GarvaNor.SSPersistedDocSettings() { NullValueIdentifier = "NULL" });
                            iErrorCode = BrivaRel.GarvaNor.DataSaveErrorType.Unknown;
                        }
                        // One INSERT is executed per spreadsheet row.
                        int iCount = objDBCommand.ExecuteNonQuery();

                        iRowsCurrentlyUpdated = iRowsCurrentlyUpdated + 1;
                        // Progress is sent once more than 100 rows have passed since the last
                        // update, that is at rows 101, 202 and so on.
                        if (iRowsCurrentlyUpdated - iLastProgressUpdateRow > 100)
                        {
                            OnUpdateProgress(iRowsCurrentlyUpdated);
                            iLastProgressUpdateRow = iRowsCurrentlyUpdated;
                        }
                        // Cancel is checked after the current row's insert. The work is then
                        // rolled back instead of committed.
                        if (UserHasCanceled)
                        {
                            objDBCommand.RollbackTransaction();
                            objDBCommand.Close();
                            OnProcessingFinished();
                            return;
                        }
                    }
                }


                // The commit happens only after every row has been inserted, so rows become
                // permanent together.
                objDBCommand.CommitTransaction();
                objDBCommand.Close();
                OnProcessingFinished();
            }
            catch (Exception ex)
            {
                // The command is null when its constructor threw, and then there is nothing to
                // roll back.
                if (objDBCommand != null)
                {
                    objDBCommand.RollbackTransaction();
                    objDBCommand.Close();
                }
                BrivaRel.LogHandler.LogInfoLevelHigh("error inserting data :" + ex.ToString(), MethodBase.GetCurrentMethod().Name);

                // The message depends on which step was running when the exception was thrown, as
                // recorded in iErrorCode.
                if (iErrorCode == DataSaveErrorType.ErrorOnParameterSetValue)
                {
                    ErrorMessage = "Error setting value on parameter for data row " + sRowNumber
                        + "ColumnName:" + sSqlColumnName
                        + "Column type:" + sType + "\""
                        + (iMaxLength > 0 ? "Max len:" + iMaxLength.ToString() : "") + ".";
                    ErrorMessage += "Desired data:" + sRowColumnData + "\"";
                }
                else if (iErrorCode == DataSaveErrorType.SQLException)
                {
                    ErrorMessage = "Error executing SQL for row " + sRowNumber + System.Environment.NewLine;
                    ErrorMessage += ex.Message;
                }
                else
                {
                    ErrorMessage = "Unknown exception : " + ex.Message;
                }
                // The finished event is raised on the error path too, so the caller is released
                // either way.
                OnProcessingFinished();
            }
        }


        /// <summary>
        /// Builds and runs a CREATE TABLE statement on the caller's command and transaction. It
        /// returns "" on success or a message on failure. When an identity column name is given, it
        /// is added first as int IDENTITY(1,1) PRIMARY KEY. Each mapped column then becomes a line
        /// such as "[Price] [NUMERIC](18,5) NOT NULL,".
        /// </summary>
        private string CreateSQLTable(string strDatabaseName,
            string strSchemaName,
            string strTableName,
            SSDbCommand objDBCommand,
            List<BrivaRel.GarvaNor.SSColumnMapping> lstSQLColumns,
            string strIdentityColumn)
        {
            string strCreate = "";
            try
            {
                strCreate = "CREATE TABLE [" + EscapeSqlIdentifier(strDatabaseName) + "].[" +
                    EscapeSqlIdentifier(strSchemaName) + "].[" + EscapeSqlIdentifier(strTableName) + "](" +
                    System.Environment.NewLine + (strIdentityColumn.Length > 0
                    ? "[" + EscapeSqlIdentifier(strIdentityColumn) + "] int IDENTITY(1,1) PRIMARY KEY," +
                    System.Environment.NewLine
                    : "");

                foreach (BrivaRel.GarvaNor.SSColumnMapping objColumn in lstSQLColumns)
                {
                    // Numeric columns get "(precision,scale)" and money columns neither. Text and
                    // binary types get their length, or MAX when the length is 0.
                    strCreate = strCreate
                        + "[" + EscapeSqlIdentifier(objColumn.DatabaseColumnName)
                        + "] [" + objColumn.ColumnType.ToString().ToUpper() + "]"
                        + ( 
                            (objColumn.ColumnType == DatabaseColumnTypes.Numeric)
                            ? "(" + objColumn.ColumnLength.ToString() + "," + objColumn.ColumnLengthScale.ToString() + ")" 
                            : ""
                        )
                        + ( objColumn.ColumnType == DatabaseColumnTypes.Varchar
                            || objColumn.ColumnType == DatabaseColumnTypes.Char
                            || objColumn.ColumnType == DatabaseColumnTypes.Varbinary
                            ? "(" + (objColumn.ColumnLength > 0 
                            ? objColumn.ColumnLength.ToString() : "MAX" ) + ")" 
                            : ""
                        )
                        + (objColumn.IsNullable ? " NULL" : " NOT NULL")
                        + (objColumn != lstSQLColumns.Last() ? "," : "")
                        + System.Environment.NewLine;
                }
                // Columns flagged as keys form one composite primary key, named PK_ followed by
                // the table name with "[" removed, so table "Sales" gives "PK_Sales".
                List<string> keys = lstSQLColumns.FindAll(x => x.IsKeyColumn).Select(x => "[" + EscapeSqlIdentifier(x.DatabaseColumnName) + "]").ToList();
                if (keys.Count > 0)
                {
                    string pksField = String.Join(",",keys);
                    strCreate = strCreate + "CONSTRAINT [PK_" + 
                        EscapeSqlIdentifier(strTableName.Replace("[","")) + 
                        "] PRIMARY KEY (" + pksField + ")";
                }
                strCreate = strCreate + ")";
                objDBCommand.CommandText = strCreate;
                int iRowsReturned = objDBCommand.ExecuteNonQuery();
                return "";
            }
            catch (Microsoft.Data.SqlClient.SqlException ex)
            {
                String debug = "";
                // Only the first server error is used. It is logged together with the full
                // statement to help locate the failing line.
                debug = "Table create statement failed near line :" + ex.Errors[0].LineNumber.ToString() + " : " + System.Environment.NewLine;
                debug = debug + ex.Errors[0].Message + System.Environment.NewLine +
                System.Environment.NewLine + strCreate;
                BrivaRel.LogHandler.LogInfoLevelDebug(debug, MethodBase.GetCurrentMethod().Name);
                // The returned text starts with two newlines, so it is always longer than the
                // six-character threshold that CreateTableAndInsertData checks.
                return System.Environment.NewLine + System.Environment.NewLine +
                "The table creation statement created the following errors on the database server:" + System.Environment.NewLine + 
                System.Environment.NewLine + ex.Errors[0].Message;
            }
            catch (Exception ex)
            {
                BrivaRel.LogHandler.LogError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                // Other exceptions are logged in full, while the caller only receives a fixed
                // message.
                return "An unknown error occured while creating the table ";
            }
        }

        /// <summary>
        /// escapes a name so it can be placed between square brackets in a sql statement
        /// </summary>
        private static string EscapeSqlIdentifier(string strName)
        {
            // Doubling each "]" lets the name sit inside [ ] without ending the bracket early, so
            // "a]b" becomes "a]]b". A null name becomes "".
            return (strName ?? "").Replace("]", "]]");
        }
    }
}
