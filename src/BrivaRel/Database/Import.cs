/*
 * Loads spreadsheet data from SQL Server for the import settings of a document, along with the
 * option rows for its filters, and runs pre-loading data processing scripts. GetImportData turns
 * each import query's result into rows of column-indexed string cells. GetFilterValues runs the
 * filter queries and turns each result row into a filter row with a text, a value and numbered
 * groups through GetFilterRowFromData. ExecutePreLoadingScripts runs all enabled pre-pull scripts
 * in one transaction. All three pass SQL login failures to TryHandleSqlLoginErrors, which may
 * prompt for new credentials and store them on the active workbook. The two loading methods then
 * retry with those credentials.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrivaRel.GarvaNor;

namespace BrivaRel.Database
{
    /// <summary>
    /// Stateless holder of static import routines; every piece of state they use comes from
    /// parameters or from the active workbook, looked up by document GUID.
    /// </summary>
    public class Import
    {
        /// <summary>
        /// Returns one SSDTImport per import setting whose SQL text is not empty, in the order of
        /// the settings list. On any error that is not retried, it returns an empty list and sets
        /// strErrorMessage, dropping results already read for earlier settings. When
        /// bSaveAndRefreshDataForAllSheets is false, only the designer import of the current sheet,
        /// its integrity-check imports and imports with no designer ID are run. strSQLPassword and
        /// objDBConnection are reassigned locally after a successful credential prompt.
        /// </summary>
        public static List<SSDTImport> GetImportData(SSPersistedDocSettings objDocSettings, ref string strErrorMessage, SSDocumentMode objDocMode, SSDBConnection objDBConnection, string strSQLPassword,
                   List<CellParameter> lstCellParameters, bool bSaveAndRefreshDataForAllSheets, string strCurrentSheetManagedName, string refreshOnlyThisFilter)
        {
            // Declared outside the try so that both catch blocks can roll back and close a command
            // left open by a failure.
            SSDbCommand objSQLDBCmd = null;
            try
            {
                LogHandler.LogInfoLevelDebug("", "");

                List<SSDTImport> lstDTImport = new List<SSDTImport>();
                List<SSImportSetting> lstImportSettings = new List<SSImportSetting>();
                if (bSaveAndRefreshDataForAllSheets)
                {
                    // All sheets: every import setting of the document is run, with no filtering
                    // by sheet.
                    lstImportSettings = objDocSettings.lstSSImportSettings;
                }
                else
                {
                    // Find returns only the first designer-created setting bound to the current
                    // sheet, so one designer table import per sheet is run.
                    SSImportSetting objCurrentSheetDesignerSelectedTableImport = objDocSettings.lstSSImportSettings.Find(x => x.CreatedBySSDesignerSettingID != Guid.Empty && x.ManagedSheetName == strCurrentSheetManagedName);

                    if (objCurrentSheetDesignerSelectedTableImport != null)
                    {
                        lstImportSettings.Add(objCurrentSheetDesignerSelectedTableImport);
                        // Integrity-check imports are tied to the designer import through the same
                        // designer setting ID, so they are refreshed together with it.
                        List<SSImportSetting> lstIntegrityImports = objDocSettings.lstSSImportSettings.FindAll(x => x.CreatedBySSDesignerSettingID == objCurrentSheetDesignerSelectedTableImport.CreatedBySSDesignerSettingID && x.IsIntegrityCheckImport == true);
                        lstImportSettings.AddRange(lstIntegrityImports);
                    }

                    // Settings with an empty designer ID are added whatever sheet is current, so
                    // they run on every single-sheet refresh.
                    List<SSImportSetting> lstSpecificSettingImports = objDocSettings.lstSSImportSettings.FindAll(x => x.CreatedBySSDesignerSettingID == Guid.Empty);
                    lstImportSettings.AddRange(lstSpecificSettingImports);
                }

                // Computed once before the loop, because the filter list depends only on the
                // sheet, not on the import setting.
                var filtersUsedByWorksheet = objDocSettings.lstSSImportFilters.GetFiltersUsedByWorksheet(objDocSettings, strCurrentSheetManagedName);

                foreach (SSImportSetting objIS in lstImportSettings)
                {
                    // Field i of the result set is written to column iColumnNo + i. For example,
                    // with iColumnNo 3, the third field (i = 2) lands in column 5.
                    int iColumnNo = ExcelWorksheetUtilities.GetExcelColumnNumberFromName(objIS.InsertIntoCell);

                    LogHandler.LogInfoLevelDebug("Refreshing data for import setting: " + objIS.ImportName, "");

                    // The check below does not look at the current import setting. If the filter
                    // is not used on the worksheet, every setting is skipped and an empty list is
                    // returned; otherwise none is skipped.
                    if (refreshOnlyThisFilter != null)
                    {
                        if (!filtersUsedByWorksheet.Any(x => x.FilterName == refreshOnlyThisFilter))
                        {
                            LogHandler.LogInfoLevelDebug($"Skipping filter linked to the import {objIS.ImportName} since the filter {refreshOnlyThisFilter} is not used on this worksheet.", "");
                            continue;
                        }
                    }

                    // run the external data script
                    string strSQLText = DBUtilities.InsertSQLParameterValues(objIS.SQLQueryText, objDocSettings.lstSSImportFilters, objDocSettings.lstLastSelectedFilterValues, AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin, objDocSettings.EnableMultiSelectImportFilter);

                    // An empty query produces no SSDTImport at all, so the result can hold fewer
                    // entries than the settings list.
                    if (strSQLText.Length > 0)
                    {
                        // replace the cell parameters
                        strSQLText = CellParameter.InsertCellParameterValues(strSQLText, lstCellParameters.FindAll(x => x.strSQLQyeryName == objIS.ImportName));

                        // max display rows
                        SSDesignerSetting objDesignerSetting = objDocSettings.lstSSDesignerSettings.Find(x => x.SSDesignerSettingID == objIS.CreatedBySSDesignerSettingID);
                        // Preview limits apply only in design mode and only to imports created by
                        // a designer setting.
                        if (objDocMode == SSDocumentMode.DesignMode && objDesignerSetting != null)
                        {
                            if (objDesignerSetting.PreviewLimit > 0)
                            {
                                // Only the literal text "TOP(999) ", trailing space included, is
                                // rewritten. With PreviewLimit 50 it becomes "TOP(50) ". A query
                                // written any other way keeps its row count.
                                strSQLText = strSQLText.Replace("TOP(999) ", $"TOP({objDesignerSetting.PreviewLimit.ToString()}) ");
                            }
                        }

                        // Set to false after a successful read or after a non-recoverable SQL
                        // error. It stays true only when a login prompt succeeded, which reruns
                        // the same SQL text with the new credentials.
                        bool shouldTryRerun = true;
                        List<DCR> lstDataRows = new List<DCR>();
                        List<SSColumnInfo> lstSpreadsheetColumns = new List<SSColumnInfo>();
                        // Kept outside the retry loop because the local function deductEmptyRows
                        // reads it after the loop to work out the real database row count.
                        int iNumberOfEmptyRowToAdd = 0;

                        while (shouldTryRerun)
                        {
                            try // SQL Import
                            {
                                LogHandler.LogInfoLevelDebug("Initialising ...", "");
                                // A new command and transaction are made on each attempt, because
                                // the previous command is closed and nulled in the SQL catch block
                                // before a retry.
                                objSQLDBCmd = new SSDbCommand(objDBConnection, strSQLPassword);
                                objSQLDBCmd.BeginTransaction();
                                objSQLDBCmd.CommandText = strSQLText;

                                using (SqlDataReader dataReader = objSQLDBCmd.ExecuteReader())
                                {
                                    for (int i = 0; i < dataReader.FieldCount; i++)
                                    {
                                        // The SQL type name is parsed case-insensitively into
                                        // DatabaseColumnTypes, so "decimal" maps to Decimal. A
                                        // type name the enum lacks throws ArgumentException, which
                                        // only the outer catch handles, giving the generic error
                                        // message.
                                        lstSpreadsheetColumns.Add(new SSColumnInfo() { ColumnIndex = iColumnNo + i, ColumnName = dataReader.GetName(i), ColumnType = (DatabaseColumnTypes)Enum.Parse(typeof(DatabaseColumnTypes), dataReader.GetDataTypeName(i), true) });
                                    }

                                    // When the drop-down allows null, integrity-check imports get
                                    // an extra first row. It holds the document's null identifier
                                    // in the first two columns, ahead of all database rows.
                                    if (objIS.IsIntegrityCheckImport)
                                    {
                                        //build doc's null value identifier
                                        if (objIS.DropDownListContainsNull)
                                        {
                                            List<C> cells = new List<C>();
                                            cells.Add(new C() { I = iColumnNo, V = objDocSettings.NullValueIdentifier });
                                            cells.Add(new C() { I = iColumnNo + 1, V = objDocSettings.NullValueIdentifier });
                                            // This row is counted in lstDataRows, so it takes part
                                            // in the minimum-row padding and in
                                            // NumberOfDatabaseRows below.
                                            lstDataRows.Add(new DCR() { C = cells });
                                        }
                                    }

                                    LogHandler.LogInfoLevelDebug("Reading data ...", "");

                                    while (dataReader.Read())
                                    {
                                        List<C> cells = new List<C>();
                                        for (int i = 0; i < dataReader.FieldCount; i++)
                                        {
                                            string strValue = "";

                                            // SQL NULL becomes the document's null identifier in
                                            // every column type, so null values can be told apart
                                            // from empty strings.
                                            if (dataReader.IsDBNull(i))
                                            {
                                                strValue = objDocSettings.NullValueIdentifier;
                                            }
                                            else
                                            {
                                                // The type is parsed again per cell and row, with
                                                // the same rule as the column header loop above.
                                                DatabaseColumnTypes eDbType = (DatabaseColumnTypes)Enum.Parse(typeof(DatabaseColumnTypes), dataReader.GetDataTypeName(i), true);

                                                switch (eDbType)
                                                {
                                                    case DatabaseColumnTypes.Money:
                                                    case DatabaseColumnTypes.Smallmoney:
                                                    case DatabaseColumnTypes.Decimal:
                                                    case DatabaseColumnTypes.Numeric:
                                                    case DatabaseColumnTypes.Float:
                                                    case DatabaseColumnTypes.Real:
                                                        {
                                                            // The value is formatted with the current culture
                                                            // and then given "." as its decimal separator. For
                                                            // example, 12.5 read under a comma culture prints
                                                            // "12,5" and is stored as "12.5".
                                                            strValue = dataReader[i].ToString().Replace(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator, ".");
                                                        }
                                                        break;
                                                    case DatabaseColumnTypes.Datetime:
                                                    case DatabaseColumnTypes.Datetime2:
                                                    case DatabaseColumnTypes.Timestamp:
                                                    case DatabaseColumnTypes.Smalldatetime:
                                                    case DatabaseColumnTypes.Date:
                                                        {
                                                            // Date types are stored as the DateTime tick count
                                                            // in text, for example midnight of 1 January 0001
                                                            // gives "0". The empty-text check leaves strValue as
                                                            // "" if the value prints as nothing.
                                                            if (dataReader[i].ToString().Length > 0)
                                                            {
                                                                strValue = dataReader.GetDateTime(i).Ticks.ToString();
                                                            }
                                                        }
                                                        break;
                                                    case DatabaseColumnTypes.Datetimeoffset:
                                                        {
                                                            if (dataReader[i].ToString().Length > 0)
                                                            {
                                                                // The offset is first converted to the machine's
                                                                // local time, so the stored ticks depend on the time
                                                                // zone of the machine running the add-in.
                                                                strValue = dataReader.GetDateTimeOffset(i).LocalDateTime.Ticks.ToString();
                                                            }
                                                        }
                                                        break;

                                                    default:
                                                        {
                                                            // All other types, such as strings, integers and
                                                            // bit, use their default ToString text.
                                                            strValue = dataReader[i].ToString();
                                                        }
                                                        break;
                                                }
                                            }

                                            // Each cell carries its absolute spreadsheet column,
                                            // not the field index.
                                            cells.Add(new C() { I = iColumnNo + i, V = strValue });
                                        }
                                        lstDataRows.Add(new DCR() { C = cells });
                                    }

                                    LogHandler.LogInfoLevelDebug("Data read ...", "");

                                    // Pads the result with empty rows up to
                                    // MinimumNumberOfReturnedRows. For example, a minimum of 10
                                    // with 3 rows read adds 7 empty rows. If 12 rows are read,
                                    // Math.Max keeps the padding at 0.
                                    if (objIS.MinimumNumberOfReturnedRows > 0)
                                    {
                                        // A single cell list is built and handed to every padding
                                        // row, so all padding rows share the same list instance.
                                        List<C> cells = new List<C>();
                                        for (int i = 0; i < dataReader.FieldCount; i++)
                                        {
                                            cells.Add(new C() { I = iColumnNo + i, V = "" });
                                        }
                                        iNumberOfEmptyRowToAdd = Math.Max(0, objIS.MinimumNumberOfReturnedRows - lstDataRows.Count);
                                        for (int i = 0; i < iNumberOfEmptyRowToAdd; i++)
                                        {
                                            lstDataRows.Add(new DCR() { C = cells });
                                        }
                                    }
                                }

                                LogHandler.LogInfoLevelDebug("Transaction ended ...", "");
                                // The read runs inside a transaction that is committed only after
                                // every row has been read and padded.
                                objSQLDBCmd.CommitTransaction();
                                objSQLDBCmd.Close();
                                objSQLDBCmd = null;

                                // Ends the retry loop, so results are assembled below.
                                shouldTryRerun = false;
                            }
                            catch (SqlException exSQL)
                            {
                                // The command can be null here only if the SqlException came from
                                // the SSDbCommand constructor.
                                if (objSQLDBCmd != null)
                                {
                                    objSQLDBCmd.RollbackTransaction();
                                    objSQLDBCmd.Close();
                                    objSQLDBCmd = null;
                                }
                                // Only Errors[0] is logged and shown. Further errors in the same
                                // exception are not reported.
                                LogHandler.LogInfoLevelHigh("Transaction rolled back: " + Environment.NewLine + "Line: " + exSQL.Errors[0].LineNumber.ToString() + Environment.NewLine + "Error: " + exSQL.Errors[0].Message + Environment.NewLine, MethodBase.GetCurrentMethod().Name);

                                // The designer working in design mode gets the query name, the
                                // line number and the full SQL text. Other users get a shorter
                                // message and a chance to fix their login.
                                if (AddinUtilities.GetAddInSettings().objApplicationMode == SSApplicationMode.Designer && objDocMode == SSDocumentMode.DesignMode)
                                {
                                    strErrorMessage = "There was a problem with one of the queries." + Environment.NewLine + "Check the query '" + objIS.ImportName + "' around line " + exSQL.Errors[0].LineNumber + Environment.NewLine + Environment.NewLine + "BrivaRel reported the following error: " + Environment.NewLine + "Line: " + exSQL.Errors[0].LineNumber.ToString() + Environment.NewLine + "Error: " + exSQL.Errors[0].Message + Environment.NewLine + Environment.NewLine + "SQL script: " + Environment.NewLine + strSQLText;
                                }
                                else
                                {
                                    strErrorMessage = "There was a problem with the SQL query." + Environment.NewLine + Environment.NewLine + "Check the import '" + objIS.ImportName + "'." + Environment.NewLine + Environment.NewLine + "BrivaRel reported the following error: " + Environment.NewLine + exSQL.Errors[0].Message;

                                    // Returns true only when the user confirmed a new login in the
                                    // connection dialog. The credentials are then read back from
                                    // the active workbook, because TryHandleSqlLoginErrors stores
                                    // them there rather than in this method's locals.
                                    if (TryHandleSqlLoginErrors(ref strErrorMessage, exSQL, objDBConnection, objDocMode, objDocSettings, strSQLPassword))
                                    {
                                        SSWorkbook activeSSWorkbookBySSDoc = SSWorkbookUtilities.GetActiveSSWorkbookBySSDocGuid(objDocSettings.SSDoc_GUID);
                                        strSQLPassword = activeSSWorkbookBySSDoc.SQLPasswordNotSavedInDocument;
                                        objDBConnection = activeSSWorkbookBySSDoc.objPersistedDocSettings.DatabaseConnection;
                                        strErrorMessage = "";

                                        // Restarts the while loop with the same SQL text but a new
                                        // command built from the refreshed connection and
                                        // password.
                                        continue;
                                    }
                                    else
                                    {
                                        shouldTryRerun = false;
                                    }
                                }

                                // Reached for every SQL error that is not retried, including all
                                // errors in design mode, so one failing import empties the whole
                                // result.
                                return new List<SSDTImport>();
                            }
                        }
                        // end of sql import

                        SSDTImport objDTImport = new SSDTImport(objIS);
                        // The row and column lists are handed over as they are, not copied.
                        objDTImport.lstSSDataRows = lstDataRows;
                        objDTImport.lstSpreadsheetColumns = lstSpreadsheetColumns;
                        // Subtracts only the padding rows. For example, 3 data rows plus 7 padding
                        // rows give 3, while the null-identifier row of an integrity import stays
                        // in the count.
                        objDTImport.NumberOfDatabaseRows = deductEmptyRows(lstDataRows.Count);

                        // A local function that captures iNumberOfEmptyRowToAdd as set in the
                        // final successful read.
                        int deductEmptyRows(int a)
                        {
                            return a - iNumberOfEmptyRowToAdd;
                        }

                        lstDTImport.Add(objDTImport);
                    }
                }

                return lstDTImport;
            }
            catch (Exception ex)
            {
                // Covers non-SQL failures such as an unknown column type or a failing date read.
                // Any open transaction is rolled back first.
                if (objSQLDBCmd != null)
                {
                    objSQLDBCmd.RollbackTransaction();
                    objSQLDBCmd.Close();
                    objSQLDBCmd = null;
                }
                LogHandler.LogError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                strErrorMessage = "There was a problem returning the data.";
                return new List<SSDTImport>();
            }
        }

        /// <summary>
        /// Runs each filter's SQL query in ascending FilterOrder over one command with no
        /// transaction and returns one SSFilterRows per filter. It also resets HasMultiLevelFilters
        /// and fills the two dictionaries per filter name, overwriting existing entries. On a
        /// SqlException it may retry after a login prompt; otherwise it returns an empty list with
        /// strErrorMessage set. Exceptions of other types are not caught here and reach the caller.
        /// </summary>
        public static List<SSFilterRows> GetFilterValues(List<SSFilter> lstImportFilter, List<SSFilterSelectedValue> lstSelectedTreeFilterValues, List<CellParameter> lstCellParameters, ref bool HasMultiLevelFilters, ref Dictionary<string, bool> _HasImprovedFilterGroups, ref Dictionary<string, HashSet<string>> _TreeFilterGroupParameters, ref string strErrorMessage, SSDocUser objUser, SSDBConnection objDBConnection, string strSQLPassword, SSDocumentMode objDocMode, SSPersistedDocSettings objDocSettings)
        {
            SSDbCommand objSQLDBCmd = null;
            // Each pass of the loop is one full attempt over all filters. Only a successful
            // credential prompt leads to another pass.
            while (true)
            {
                try
                {
                    // Reset at the start of every attempt, so a retry does not keep the flag from
                    // a failed pass.
                    HasMultiLevelFilters = false;

                    List<SSFilterRows> lstFilterRows = new List<SSFilterRows>();

                    objSQLDBCmd = new SSDbCommand(objDBConnection, strSQLPassword);
                    foreach (SSFilter objImportFilter in lstImportFilter.OrderBy(x => x.FilterOrder))
                    {
                        bool bIsValueCulumnFound = false;

                        string strSQLText = objImportFilter.SQLQuery;

                        // replace the username parameter
                        strSQLText = strSQLText.Replace("<!DNAME!>", "'" + (objUser.WindowsLogin ?? "").Replace("'", "''") + "'");

                        // replace the cell parameters
                        strSQLText = CellParameter.InsertCellParameterValues(strSQLText, lstCellParameters.FindAll(x => x.strSQLQyeryName == objImportFilter.FilterName));

                        // run the external data script
                        SSFilterRows objFilterRows = new SSFilterRows();
                        objFilterRows.FilterName = objImportFilter.FilterName;

                        objSQLDBCmd.CommandText = strSQLText;
                        using (IDataReader objSQLReader = objSQLDBCmd.ExecuteReader())
                        {
                            while (objSQLReader.Read())
                            {
                                // The column name list is rebuilt from the schema table for every
                                // row read.
                                List<string> lstColumnNames = objSQLReader.GetSchemaTable().Rows.Cast<DataRow>().Select(row => row["ColumnName"] as string).ToList();

                                // Group columns are checked only on the first row of each filter.
                                // A filter that returns no rows never sets HasMultiLevelFilters.
                                if (!bIsValueCulumnFound)
                                {
                                    bIsValueCulumnFound = true;

                                    // A column whose first two characters match the group prefix,
                                    // ignoring case, marks the filter as multi-level.
                                    if (lstColumnNames.FindAll(x => x.Length >= 2 && String.Equals(x.Substring(0, 2), PreFixes.GroupColumnName, StringComparison.OrdinalIgnoreCase)).Count > 0)
                                    {
                                        HasMultiLevelFilters = true;
                                    }
                                }

                                SSFilterRow objFilterRow = GetFilterRowFromData(lstColumnNames, objSQLReader);

                                objFilterRows.FilterRows.Add(objFilterRow);
                            }
                        }

                        // A filter counts as having improved groups when any of its rows has a
                        // group numbered above 0 or a group with a value.
                        if (objFilterRows.FilterRows.Any(x => x.Groups.Any(y => y.GroupNumber > 0)) || objFilterRows.FilterRows.Any(x => x.Groups.Any(y => !string.IsNullOrEmpty(y.GroupValue))))
                        {
                            _HasImprovedFilterGroups[objFilterRows.FilterName] = true;
                        }
                        else
                        {
                            _HasImprovedFilterGroups[objFilterRows.FilterName] = false;
                        }

                        // The set is rebuilt for each filter. For every group number it holds a
                        // ":=" key, plus a "=" key when the group has a value. For a filter named
                        // Region with group 2, this gives "<Region<2>:=" and, with a value,
                        // "<Region<2>=". Any "<" in the filter name becomes "[".
                        _TreeFilterGroupParameters[objFilterRows.FilterName] = new HashSet<string>();

                        foreach (var filterRow in objFilterRows.FilterRows)
                        {
                            foreach (var filterRowGroup in filterRow.Groups)
                            {
                                // HashSet.Add ignores duplicates, so each group number appears
                                // once per filter however many rows use it.
                                var didIReallyAdd = _TreeFilterGroupParameters[objFilterRows.FilterName].Add("<" + objImportFilter.FilterName.Replace("<", "[") + "<" + filterRowGroup.GroupNumber + ">:=");

                                if (!string.IsNullOrEmpty(filterRowGroup.GroupValue))
                                {
                                    var didIReallyAddParameter = _TreeFilterGroupParameters[objFilterRows.FilterName].Add("<" + objImportFilter.FilterName.Replace("<", "[") + "<" + filterRowGroup.GroupNumber + ">=");
                                }
                            }
                        }
                        lstFilterRows.Add(objFilterRows);
                    }

                    // Closing happens only after all filters have run, since every filter reuses
                    // this command.
                    objSQLDBCmd.Close();

                    return lstFilterRows;
                }
                catch (SqlException exSQL)
                {
                    // Only the command is closed here; no transaction was opened in this method,
                    // so there is nothing to roll back.
                    if (objSQLDBCmd != null)
                    {
                        objSQLDBCmd.Close();
                        objSQLDBCmd = null;
                    }
                    LogHandler.LogInfoLevelHigh(exSQL.StackTrace, MethodBase.GetCurrentMethod().Name);
                    strErrorMessage = "There was a problem with the SQL query." + Environment.NewLine + Environment.NewLine + "BrivaRel reported the following error: " + Environment.NewLine + exSQL.Errors[0].Message;

                    // A confirmed credential prompt refreshes the password and connection from the
                    // active workbook and reruns every filter from the start.
                    if (TryHandleSqlLoginErrors(ref strErrorMessage, exSQL, objDBConnection, objDocMode, objDocSettings, strSQLPassword))
                    {
                        SSWorkbook activeSSWorkbookBySSDoc = SSWorkbookUtilities.GetActiveSSWorkbookBySSDocGuid(objDocSettings.SSDoc_GUID);
                        strSQLPassword = activeSSWorkbookBySSDoc.SQLPasswordNotSavedInDocument;
                        objDBConnection = activeSSWorkbookBySSDoc.objPersistedDocSettings.DatabaseConnection;
                        strErrorMessage = "";

                        continue;
                    }

                    // Leaves the loop so the method returns an empty list, with strErrorMessage
                    // holding the message about the SQL query or the login.
                    break;
                }
            }

            return new List<SSFilterRows>();
        }

        /// <summary>
        /// Runs the enabled PreDataPull scripts of the listed sheets in one shared transaction and
        /// returns an error message, which is empty on success. When sheetsToExecute is null, the
        /// visible static managed sheets of the active workbook are used. The first failing script
        /// rolls back the whole transaction and stops all later scripts.
        /// </summary>
        public static string ExecutePreLoadingScripts(SSPersistedDocSettings objDocSettings, SSDocumentMode objDocMode, SSDBConnection objDBConnection, string strSQLPassword, List<string> sheetsToExecute = null)
        {
            var strErrorMessage = "";
            SSDbCommand objSQLDBBCmd = null;
            // Set when a script fails, so the commit after the loop is skipped for a transaction
            // already rolled back.
            var isTransactionRolledBack = false;

            try
            {
                // The active workbook supplies the script list and the default sheet list. The
                // document settings parameter supplies the filter values used in the SQL text.
                SSWorkbook objSSWorkbook = SSWorkbookUtilities.GetActiveSSWorkbookBySSDocGuid(objDocSettings.SSDoc_GUID);

                objSQLDBBCmd = new SSDbCommand(objDBConnection, strSQLPassword);
                objSQLDBBCmd.BeginTransaction();

                // Null means every visible static managed sheet; an explicit list, even an empty
                // one, is used as given.
                sheetsToExecute = sheetsToExecute ?? objSSWorkbook.objPersistedDocSettings.lstSSManagedSheetNames.GetVisibleStaticSheetNames(objSSWorkbook.objWB);

                // Set after the first failure so that the remaining sheets do nothing. The return
                // at the end of the catch only leaves the delegate for the current sheet.
                var hasToEnd = false;
                sheetsToExecute.ForEach(delegate (string sheet)
                {
                    if (!hasToEnd) 
                    {
                        // Scripts are picked per sheet, so a script listed for two sheets runs
                        // once for each of them within the same transaction.
                        foreach (SSDataProcessingScript dps in objSSWorkbook.objPersistedDocSettings.DataProcessingScripts.Where(dps => dps.IsEnabled && dps.ScriptType == DataProcessingScriptType.PreDataPull && dps.lstSheetsToExecute.Contains(sheet)).ToList())
                        {
                            string customName = dps.Name;
                            try
                            {
                                // run the external data script
                                string strErrorText = "";
                                // Cell parameters are collected under the query name
                                // Common.PostSaveSQLQueryName and filtered by that same name on
                                // the following lines.
                                List<CellParameter> lstSQLCellParametersFoundInQuery = CellParameter.GetCellParametersInQuery(dps.SQLQueryText, Common.PostSaveSQLQueryName, ref strErrorText);

                                string strSQLText = DBUtilities.InsertSQLParameterValues(dps.SQLQueryText, objDocSettings.lstSSImportFilters, objDocSettings.lstLastSelectedFilterValues, AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin, objDocSettings.EnableMultiSelectImportFilter);
                                strSQLText = CellParameter.InsertCellParameterValues(strSQLText, lstSQLCellParametersFoundInQuery.FindAll(x => x.strSQLQyeryName == Common.PostSaveSQLQueryName));

                                objSQLDBBCmd.CommandText = strSQLText;
                                // Executes on the shared command inside the transaction; the
                                // number of affected rows is only logged.
                                int i = objSQLDBBCmd.ExecuteNonQuery();
                                LogHandler.LogInfo($"PreLoad dataprocessing script {dps.Name} succesfully completed and a total of {i} rows were affected", "");
                            }
                            catch (SqlException sqlex)
                            {
                                // Rolls back every script already run in this call, not only the
                                // failing one.
                                objSQLDBBCmd.RollbackTransaction();
                                isTransactionRolledBack = true;
                                LogHandler.LogInfoLevelHigh("Transaction rolled back: " + Environment.NewLine + "Line: " + sqlex.Errors[0].LineNumber.ToString() + Environment.NewLine + "Error: " + sqlex.Errors[0].Message + Environment.NewLine, MethodBase.GetCurrentMethod().Name);
                                // As in GetImportData, the designer working in design mode gets
                                // the line number and the script text; other users get a short
                                // message and a login check.
                                if (AddinUtilities.GetAddInSettings().objApplicationMode == SSApplicationMode.Designer && objDocMode == SSDocumentMode.DesignMode)
                                {
                                    strErrorMessage = "There was a problem with one of the pre-loading queries." + Environment.NewLine + "Check the query '" + customName + "' around line " + sqlex.Errors[0].LineNumber +
                                        Environment.NewLine + Environment.NewLine + "BrivaRel reported the following error: " + Environment.NewLine + "Line: " + sqlex.Errors[0].LineNumber.ToString() + Environment.NewLine + "Error: " + sqlex.Errors[0].Message +
                                        Environment.NewLine + Environment.NewLine + "SQL script: " + Environment.NewLine + dps.SQLQueryText;

                                }
                                else
                                {
                                    strErrorMessage = "There was a problem with one of the pre-loading queries." + Environment.NewLine +
                                                      Environment.NewLine + "Check the script '" + customName + "'." +
                                                      Environment.NewLine + Environment.NewLine + "BrivaRel reported the following error: " + Environment.NewLine + "Error: " + sqlex.Errors[0].Message;

                                    LogHandler.LogInfoLevelHigh(sqlex.StackTrace, MethodBase.GetCurrentMethod().Name);

                                    // When the user confirms new credentials,
                                    // TryHandleSqlLoginErrors has already stored them on the
                                    // workbook, and they are copied into the locals here. The
                                    // failed script is not run again in this call.
                                    if (Import.TryHandleSqlLoginErrors(ref strErrorMessage, sqlex, objDBConnection, objDocMode, objDocSettings, strSQLPassword))
                                    {
                                        strSQLPassword = objSSWorkbook.SQLPasswordNotSavedInDocument;
                                        objDBConnection = objSSWorkbook.objPersistedDocSettings.DatabaseConnection;
                                    }
                                }
                                // Reports the error through the add-in's error handler in addition
                                // to the message that is returned.
                                AddinUtilities.HandleError("Error when running the pre-loading script '" + customName + "'." + Environment.NewLine + " " + sqlex.Message, MethodBase.GetCurrentMethod().Name);
                                hasToEnd = true;
                                return;
                            }
                        }
                    }
                    return;
                });

                // Committed only when no script failed. Close runs in both cases.
                if (!isTransactionRolledBack) {objSQLDBBCmd.CommitTransaction();}
                objSQLDBBCmd.Close();

                return strErrorMessage;
            }
            catch (SqlException sqlex)
            {
                // Catches SQL errors raised outside the per-script catch, such as when opening the
                // command or beginning or committing the transaction. No rollback is attempted in
                // this block.
                AddinUtilities.HandleError($"SQlException Error when trying to load pre-saving data from the database, the transaction was rolled back:" +
                    $"{Environment.NewLine } {sqlex.Message}", MethodBase.GetCurrentMethod().Name);

                strErrorMessage = "There was a problem with the SQL query." + Environment.NewLine +
                                  Environment.NewLine + "SQlException Error when trying to load pre-saving data from the database, the transaction was rolled back:" + Environment.NewLine +
                                  Environment.NewLine + "BrivaRel reported the following error: " + Environment.NewLine + sqlex.Errors[0].Message;

                return strErrorMessage;
            }
            catch (Exception ex)
            {
                // For any other exception, the message is generic and the transaction is rolled
                // back if the command was created.
                strErrorMessage = "Unexpected error when trying to load pre-loading data from the database.";

                if (objSQLDBBCmd != null)
                {
                    objSQLDBBCmd.RollbackTransaction();
                    objSQLDBBCmd.Close();
                }
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                return strErrorMessage;
            }
        }

        /// <summary>
        /// Returns true only when an invalid login or expired user error is raised for an SQL
        /// Server login whose password is not saved in the document, and the user confirms the
        /// connection dialog. In that case the new password and connection are written to the
        /// active workbook. Every other path returns false and may overwrite strErrorMessage. Error
        /// numbers other than these three leave the message untouched.
        /// </summary>
        private static bool TryHandleSqlLoginErrors(ref string strErrorMessage, SqlException sqlex, SSDBConnection objDBConnection, SSDocumentMode objDocMode, SSPersistedDocSettings objDocSettings, string strSQLPassword)
        {
            if (sqlex.Number == DBVariables.InvalidDatabaseError)
            {
                // For an invalid database, the caller's message is replaced by the server's own
                // error text.
                strErrorMessage = sqlex.Errors[0].Message;
            }
            else if (sqlex.Number == DBVariables.InvalidLoginError || sqlex.Number == DBVariables.SqlUserHasExpiredError)
            {
                // Looks for a remembered server entry that matches both the server name and the
                // SQL user of the document's connection; when none matches, the dialog is never
                // shown.
                SSUsedServers objUsedServer = Globals.SSAddIn.objPersistedApplicationSettings.LastUsedSQLServerInstances.Find(x => x.SQLServerName == objDocSettings.DatabaseConnection.SQLServerName && x.SQLUserName == objDocSettings.DatabaseConnection.SQLUserName);

                // The dialog is offered only for SQL Server authentication. Other authentication
                // types fall through to the message below.
                if (objDBConnection.AuthenticationType == SSDBConnection.AuthenticationTypes.SQLServer && objUsedServer != null)
                {
                    if (!objDocSettings.DatabaseConnection.SQLSavePassword)
                    {
                        NativeWindow objExcelWindow = ExcelWorkbookUtilities.GetExcelWindow();
                        dlgDatabaseConnection objDatabaseConnection = new dlgDatabaseConnection(objDBConnection, strSQLPassword, AddinUtilities.GetAddInSettings().objApplicationMode, objDocMode, false, false);
                        DialogResult diagresult = objDatabaseConnection.ShowDialog(objExcelWindow);
                        // Releases the native handle taken for the Excel window once the modal
                        // dialog has closed.
                        objExcelWindow.ReleaseHandle();
                        if (objDatabaseConnection.DialogResult == DialogResult.OK)
                        {
                            SSWorkbook objSSWorkbook = SSWorkbookUtilities.GetActiveSSWorkbookBySSDocGuid(objDocSettings.SSDoc_GUID);
                            // If the workbook is not found, true is still returned, and callers
                            // then read credentials from that workbook themselves.
                            if (objSSWorkbook != null)
                            {
                                objSSWorkbook.SQLPasswordNotSavedInDocument = objDatabaseConnection.strSQLPasswordNotSavedInDocument;
                                objSSWorkbook.objPersistedDocSettings.DatabaseConnection = objDatabaseConnection.objUpdatedDBConnection;
                            }

                            return true;
                        }

                        // A cancelled dialog returns false without changing the caller's message,
                        // which was built before this call.
                        return false;
                    }
                }

                if (AddinUtilities.GetAddInSettings().objApplicationMode == SSApplicationMode.Designer && objDBConnection.AuthenticationType == SSDBConnection.AuthenticationTypes.SQLServer && objUsedServer != null)
                {
                    // In the designer, a document that saves its password, used on a machine that
                    // does not remember the password, gets a message pointing to the Database
                    // Connection dialog.
                    if (!objUsedServer.SavePasswordOnMachine)
                    {
                        if (objDocSettings.DatabaseConnection.SQLSavePassword)
                        {
                            strErrorMessage = "To refresh data from the source, you need to re-enter your login name and password for database connection: '" + objDocSettings.DatabaseConnection.SQLServerName + ".'" + Environment.NewLine + Environment.NewLine + "Go to 'Fill Cells > Database Connection' to enter your login details.";
                            return false;
                        }
                    }
                }
                // Any other invalid-login case ends with a message asking to re-enter the login,
                // and the method returns false.
                strErrorMessage = "To refresh data from the source, you need to re-enter your login name and password for database connection: '" + objDocSettings.DatabaseConnection.SQLServerName + ".'" + Environment.NewLine + Environment.NewLine + "This is a one time action that will not be required again in the future.";
            }

            return false;
        }

        /// <summary>
        /// Builds one filter row from the current reader row. It fills Text and Value from the
        /// columns of those names and one group per number for columns that start with the group
        /// prefix. Groups without text are then dropped, along with groups cut off by a gap in the
        /// numbering. The reader must be on a valid row.
        /// </summary>
        private static SSFilterRow GetFilterRowFromData(List<string> lstColumnNames, IDataReader objSQLReader)
        {
            SSFilterRow objFilterRow = new SSFilterRow();

            // Looked up case-insensitively in the schema names, and read through the reader's name
            // indexer.
            if (lstColumnNames.Contains(PreFixes.TextColumnName, StringComparer.OrdinalIgnoreCase))
            {
                objFilterRow.Text = objSQLReader[PreFixes.TextColumnName].ToString();
            }

            if (lstColumnNames.Contains(PreFixes.ValueColumnName, StringComparer.OrdinalIgnoreCase))
            {
                objFilterRow.Value = objSQLReader[PreFixes.ValueColumnName].ToString();
            }

            foreach (string strcolumnName in lstColumnNames)
            {
                int currentGroupNumber = 0;

                // The prefix is compared case-insensitively. The suffix checks and exact name
                // comparisons further down are case-sensitive.
                if (strcolumnName.Length >= 2 && String.Equals(strcolumnName.Substring(0, 2), PreFixes.GroupColumnName, StringComparison.OrdinalIgnoreCase))
                {
                    // Default for a column that is exactly the two-character prefix: the loop
                    // below does not run, so it becomes group 1.
                    currentGroupNumber = 1;

                    bool isGroupExpanded = false;
                    bool isGroupValue = false;

                    // Moves i to the last digit after the prefix, then parses the digits and
                    // checks the suffix. For prefix + "12Value", i stops at 3, "12" is parsed and
                    // the five-character suffix "Value" marks a group value. The character right
                    // after the prefix must be a digit, because otherwise int.Parse fails on that
                    // character.
                    for (int i = 2; i < strcolumnName.Length; i++)
                    {
                        if (strcolumnName.Length != i + 1 && char.IsDigit(strcolumnName[i + 1]))
                        {
                            continue;
                        }

                        // The substring runs from index 2 to i, which covers every digit after the
                        // prefix.
                        currentGroupNumber = int.Parse(strcolumnName.Substring(2, i + 1 - 2)); //get group digits

                        // Each suffix check first compares lengths, so the Substring call only
                        // runs when the rest of the name has exactly the expected length.
                        if (strcolumnName.Length == i + 1 + 10)
                        {
                            if (string.Equals(strcolumnName.Substring(i + 1, strcolumnName.Length - (i + 1)), "IsExpanded", StringComparison.Ordinal))
                            {
                                isGroupExpanded = true;
                                break;
                            }
                        }

                        if (strcolumnName.Length == i + 1 + 6)
                        {
                            if (string.Equals(strcolumnName.Substring(i + 1, strcolumnName.Length - (i + 1)), "Expand", StringComparison.Ordinal))
                            {
                                isGroupExpanded = true;
                                break;
                            }
                        }

                        if (strcolumnName.Length == i + 1 + 5)
                        {
                            if (string.Equals(strcolumnName.Substring(i + 1, strcolumnName.Length - (i + 1)), "Value", StringComparison.Ordinal))
                            {
                                isGroupValue = true;
                                break;
                            }
                        }

                        // Same outcome as the "Value" check but with the configured value column
                        // name. The loop ends at the break below whether it matches or not.
                        if (strcolumnName.Length == i + 1 + PreFixes.ValueColumnName.Length)
                        {
                            if (string.Equals(strcolumnName.Substring(i + 1, strcolumnName.Length - (i + 1)), PreFixes.ValueColumnName, StringComparison.Ordinal))
                            {
                                isGroupValue = true;
                            }
                        }

                        break;
                    }

                    // Zero is only possible from an explicit 0 after the prefix, and such columns
                    // are ignored.
                    if (currentGroupNumber != 0)
                    {
                        // Several columns can share a group number, such as its text, value and
                        // expanded flag, so the group is created once and then reused.
                        var group = objFilterRow.Groups.FirstOrDefault(x => x.GroupNumber == currentGroupNumber);

                        if (group == null)
                        {
                            group = new SSFilterRowGroup();

                            group.GroupNumber = currentGroupNumber;

                            objFilterRow.Groups.Add(group);
                        }

                        if (!isGroupExpanded && !isGroupValue)
                        {
                            // Text is set only for exact, case-sensitive names: prefix+N,
                            // prefix+N+expanded identifier or prefix+N+text column name. With
                            // leading zeros, as in prefix+"01", the name does not match, so no
                            // text is set.
                            if (strcolumnName == (PreFixes.GroupColumnName + currentGroupNumber.ToString()) || (strcolumnName == (PreFixes.GroupColumnName + currentGroupNumber.ToString() + PreFixes.ExpandedFixedValueIndentifier)) || (strcolumnName == (PreFixes.GroupColumnName + currentGroupNumber.ToString() + PreFixes.TextColumnName)))
                            {
                                group.GroupText = objSQLReader[strcolumnName].ToString();
                                continue;
                            }
                        }

                        if (isGroupExpanded)
                        {
                            // bool.Parse accepts only "True" or "False", ignoring case and
                            // surrounding spaces. A bit column prints as one of these, while other
                            // values throw.
                            group.GroupExpanded = bool.Parse(objSQLReader[strcolumnName].ToString());
                        }
                        else if (isGroupValue)
                        {
                            group.GroupValue = objSQLReader[strcolumnName].ToString();
                        }
                    }
                }
            }

            //iterate groups
            {
                // Groups without text are removed here, even when they have a value or an expanded
                // flag. The removal runs over a copy so that the collection can change during the
                // loop.
                foreach (var group in objFilterRow.Groups.ToList())
                {
                    if (string.IsNullOrEmpty(group.GroupText))
                    {
                        objFilterRow.Groups.Remove(group);
                    }
                }

                // Groups are walked by ascending number over a snapshot. When number N-1 is
                // missing, every group below N is removed. For example, with groups 1, 2 and 4,
                // none of them the all-records group, group 4 finds 3 missing and removes 1 and 2,
                // so only 4 remains.
                foreach (var group in objFilterRow.Groups.OrderBy(x => x.GroupNumber).ToList())
                {
                    if (group.GroupNumber != SpecialFilterDifinitions.FilterAllRecords.FilterGroup)
                    {
                        if (!objFilterRow.Groups.Any(x => x.GroupNumber == group.GroupNumber - 1))
                        {
                            objFilterRow.Groups.RemoveAll(x => x.GroupNumber < group.GroupNumber);
                        }
                    }
                }
            }

            // The caller adds this row to its filter's rows and reads the groups to fill the group
            // parameter keys.
            return objFilterRow;
        }
    }
}
