/*
 * Runs the SQL queries behind a workbook's imports and filter lists and turns their results into
 * string rows for the spreadsheet layer. GetImportData chooses which import settings to run and
 * fills in filter, user and cell-parameter values. It then reads each query inside a transaction
 * and pads short results up to a minimum row count. GetFilterValues runs every filter query, in
 * FilterOrder, over one shared command and copies known column names onto filter rows. Both
 * methods pass a SqlException to TryHandleSqlLoginErrors, which may prompt for new credentials and
 * store them on the active workbook. When it returns true, the caller reads the password and
 * connection back from that workbook and retries.
 */
using Microsoft.Data.SqlClient;
using BrivaRel.GarvaNor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace BrivaRel.Database
{
    /// <summary>
    /// Has only static members, so nothing carries over between calls. Credentials changed during a
    /// call are kept on the active workbook, not in this class.
    /// </summary>
    public class Import
    {
        /// <summary>
        /// Returns one SSDTImport for each selected import whose SQL text is not empty after
        /// substitution. A null refreshOnlyThisFilter means no import is skipped for filter
        /// reasons. On a SQL failure that is not retried, the whole call returns an empty list with
        /// strErrorMessage set, and imports already read are dropped.
        /// </summary>
        public static List<SSDTImport> GetImportData(SSPersistedDocSettings objDocSettings, ref string strErrorMessage, SSDocumentMode objDocMode, SSDBConnection objDBConnection, string strSQLPassword, List<CellParameter> lstCellParameters, bool bSaveAndRefreshDataForAllSheets, string strCurrentSheetManagedName, string refreshOnlyThisFilter)
        {
            // Declared outside the try so that the outer catch can roll back and close a command
            // that a non-SQL exception left open.
            SSDbCommand objSSCommand = null;

            try
            {
                LogHandler.LogInfoLevelDebug("Start Import.GetImportData", "");
                List<SSDTImport> lstDTImport = new List<SSDTImport>();

                List<SSImportSetting> lstImportSettings = new List<SSImportSetting>();

                // In the all-sheets path every import setting runs. Otherwise the list is built
                // from the current sheet's designer import, its integrity-check imports, and the
                // imports not created by a designer.
                if (bSaveAndRefreshDataForAllSheets)
                {
                    // Save + Save and Refresh of all Worksheets
                    lstImportSettings = objDocSettings.lstSSImportSettings;
                }
                else
                {
                    // Find returns only the first designer-created import whose ManagedSheetName
                    // matches, so only one designer import per sheet is run here.
                    SSImportSetting objCurrentSheetDesignerSelectedTableImport = objDocSettings.lstSSImportSettings.Find(x => (x.CreatedBySSDesignerSettingID != Guid.Empty && x.ManagedSheetName == strCurrentSheetManagedName));

                    // Save and Refresh this Worksheet ( Refresh Multiple )
                    if (objCurrentSheetDesignerSelectedTableImport != null)
                    {
                        lstImportSettings.Add(objCurrentSheetDesignerSelectedTableImport);

                        // Integrity-check imports that share the designer setting ID are appended
                        // after the designer import, so they run after it in the same call.
                        List<SSImportSetting> lstIntegrityCheckImport = objDocSettings.lstSSImportSettings.FindAll(x => (x.CreatedBySSDesignerSettingID == objCurrentSheetDesignerSelectedTableImport.CreatedBySSDesignerSettingID && x.IsIntegrityCheckImport == true));
                        lstImportSettings.AddRange(lstIntegrityCheckImport);
                    }

                    // Save and Refresh this Worksheet ( Refresh all defined in Import Settings )
                    List<SSImportSetting> lstImportsDefinedInBrivaRelImportsSettings = objDocSettings.lstSSImportSettings.FindAll(x => (x.CreatedBySSDesignerSettingID == Guid.Empty));

                    // Imports with an empty designer ID are added whatever their ManagedSheetName
                    // is.
                    lstImportSettings.AddRange(lstImportsDefinedInBrivaRelImportsSettings);
                }

                // Computed once for the current sheet and used only by the refreshOnlyThisFilter
                // check inside the loop.
                List<SSFilter> lstFiltersUsedByThisWorksheet = objDocSettings.lstSSImportFilters.GetFiltersUsedByWorksheet(objDocSettings, strCurrentSheetManagedName);

                foreach (SSImportSetting objIS in lstImportSettings)
                {
                    int iExcelInsertStartColumn = ExcelWorksheetUtilities.GetExcelColumnNumberFromName(objIS.InsertIntoCell);

                    LogHandler.LogInfoLevelDebug("Importing. ImportName: " + objIS.ImportName, "");

                    if (refreshOnlyThisFilter != null)
                    {
                        if (!lstFiltersUsedByThisWorksheet.Any(x => x.FilterName == refreshOnlyThisFilter))
                        {
                            LogHandler.LogInfoLevelDebug("Importing, but skipping as this Import " + objIS.ImportName + " is not using Filter " + refreshOnlyThisFilter, "");
                            continue;
                        }
                    }

                    // Filter values, the current user's Windows login and the multi-select flag
                    // are put into the query text. If the result is empty, the import is skipped
                    // and adds no entry to the returned list.
                    string strSQLText = DBUtilities.InsertSQLParameterValues(objIS.SQLQueryText, objDocSettings.lstSSImportFilters, objDocSettings.lstLastSelectedFilterValues,
                        AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin, objDocSettings.EnableMultiSelectImportFilter);

                    if (strSQLText.Length > 0)
                    {
                        // Only cell parameters whose strSQLQyeryName equals this import's name are
                        // substituted.
                        strSQLText = CellParameter.InsertCellParameterValues(strSQLText, lstCellParameters.FindAll(x => x.strSQLQyeryName == objIS.ImportName));

                        SSDesignerSetting objDesignedSettings = objDocSettings.lstSSDesignerSettings.Find(x => x.SSDesignerSettingID == objIS.CreatedBySSDesignerSettingID);

                        if (objDocMode == SSDocumentMode.Designer && objDesignedSettings != null)
                        {
                            if (objDesignedSettings.PreviewLimit > 0)
                            {
                                // In designer mode, the preview limit is inserted after each
                                // case-sensitive occurrence of "SELECT TOP". Query text without
                                // that exact phrase runs without a preview limit.
                                strSQLText = strSQLText.Replace("SELECT TOP", "SELECT TOP " + objDesignedSettings.PreviewLimit.ToString());
                            }
                        }

                        // Declared outside the retry loop so that the rows and columns from the
                        // successful attempt reach the SSDTImport built after the loop.
                        List<DCR> lstLoadedData = new List<DCR>();

                        List<SSColumnInfo> lstImportColumnInfo = new List<SSColumnInfo>();

                        int iNumberOfAddedNullRows = 0; // We want to add empty rows, if Database Query don't return any Records or number of Rows are less than collum defined in Minimum number of return rows

                        // A continue from the login handling leaves bRetry true and runs the same
                        // SQL again. Every other exit either clears bRetry or returns.
                        bool bRetry = true;

                        while (bRetry)
                        {
                            try
                            {
                                LogHandler.LogInfoLevelDebug("Reading Data From Database", "");
                                // A new command on each attempt lets a retry use the connection
                                // and password that were just read back from the workbook.
                                objSSCommand = new SSDbCommand(objDBConnection, strSQLPassword);

                                // The read runs inside a transaction. It is committed after all
                                // rows are read and rolled back in the SqlException catch.
                                objSSCommand.BeginTransaction();

                                objSSCommand.CommandText = strSQLText;

                                using (SqlDataReader objSQLDataReader = objSSCommand.ExecuteReader())
                                {
                                    // Each column's spreadsheet index is the start column plus its
                                    // ordinal. For example, with a start column of 4 the third
                                    // result column (i = 2) gets index 6. Enum.Parse matches the
                                    // SQL type name case-insensitively; a type name not in
                                    // DatabaseColumnTypes throws ArgumentException, which reaches
                                    // the outer catch rather than the SqlException catch.
                                    for (int i = 0; i < objSQLDataReader.FieldCount; i += 1)
                                    {
                                        lstImportColumnInfo.Add(new SSColumnInfo() { ColumnIndex = iExcelInsertStartColumn + i, ColumnName = objSQLDataReader.GetName(i), ColumnType = (DatabaseColumnTypes)Enum.Parse(typeof(DatabaseColumnTypes), objSQLDataReader.GetDataTypeName(i), true) });
                                    }

                                    // For an integrity-check import whose drop-down allows null, a
                                    // leading row is added with NullValueIdentifier in both cells.
                                    // It counts in lstLoadedData.Count, so it affects the padding
                                    // below and is included in NumberOfDatabaseRows.
                                    if (objIS.IsIntegrityCheckImport)
                                    {
                                        if (objIS.DropDownListContainsNull)
                                        {
                                            List<C> lstRowValues = new List<C>();
                                            lstRowValues.Add(new C() { I = 0, V = objDocSettings.NullValueIdentifier });
                                            lstRowValues.Add(new C() { I = 1, V = objDocSettings.NullValueIdentifier }); // Hide column

                                            lstLoadedData.Add(new DCR() { C = lstRowValues });
                                        }
                                    }

                                    LogHandler.LogInfoLevelDebug("Loop reading Records", "");

                                    // Every value becomes text, stored as a C with I = 0, so the
                                    // row's position in the list gives the column order.
                                    while (objSQLDataReader.Read())
                                    {
                                        List<C> lstRowValues = new List<C>();

                                        for (int i = 0; i < objSQLDataReader.FieldCount; i += 1)
                                        {
                                            string strDataValue = "";

                                            // Database nulls become the document's
                                            // NullValueIdentifier, not an empty string, so they
                                            // can be told apart from the empty padding cells.
                                            if (objSQLDataReader.IsDBNull(i))
                                            {
                                                strDataValue = objDocSettings.NullValueIdentifier;
                                            }
                                            else
                                            {
                                                // The type is parsed again for each non-null cell,
                                                // from the same type name used for the column info.
                                                DatabaseColumnTypes objColumnType = (DatabaseColumnTypes)Enum.Parse(typeof(DatabaseColumnTypes), objSQLDataReader.GetDataTypeName(i), true);

                                                switch (objColumnType)
                                                {
                                                    case DatabaseColumnTypes.bit:
                                                    case DatabaseColumnTypes.smallint:
                                                    case DatabaseColumnTypes.tinyint:
                                                    case DatabaseColumnTypes.@decimal:
                                                    case DatabaseColumnTypes.numeric:
                                                    case DatabaseColumnTypes.money:
                                                        {
                                                            // The value is formatted with the current culture,
                                                            // and that culture's decimal separator is then
                                                            // replaced with ".". For example, 1.5 formatted as
                                                            // "1,5" under a comma culture becomes "1.5". Types
                                                            // not listed here fall to the default branch.
                                                            strDataValue = objSQLDataReader[i].ToString().Replace(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator, ".");

                                                            break;
                                                        }
                                                    case DatabaseColumnTypes.date:
                                                    case DatabaseColumnTypes.datetime:
                                                    case DatabaseColumnTypes.datetime2:
                                                    case DatabaseColumnTypes.smalldatetime:
                                                        {

                                                            // Date values are stored as DateTime tick counts
                                                            // written as text. If the value formats to an empty
                                                            // string, the cell stays "".
                                                            if (objSQLDataReader[i].ToString().Length > 0)
                                                            {
                                                                strDataValue = objSQLDataReader.GetDateTime(i).Ticks.ToString();
                                                            }
                                                            break;
                                                        }
                                                    case DatabaseColumnTypes.datetimeoffset:
                                                        {

                                                            if (objSQLDataReader[i].ToString().Length > 0)
                                                            {
                                                                // The offset is converted to this machine's local
                                                                // time before the ticks are taken, so the stored
                                                                // number carries no offset.
                                                                strDataValue = objSQLDataReader.GetDateTimeOffset(i).LocalDateTime.Ticks.ToString();
                                                            }
                                                            break;
                                                        }
                                                    default:
                                                        {
                                                            // All other types, including strings and integers,
                                                            // use their plain ToString.
                                                            strDataValue = objSQLDataReader[i].ToString();
                                                            break;
                                                        }
                                                }
                                            }

                                            lstRowValues.Add(new C() { I = 0, V = strDataValue });
                                        }

                                        lstLoadedData.Add(new DCR() { C = lstRowValues });
                                    }


                                    LogHandler.LogInfoLevelDebug("Loop reading Records Finished", "");

                                    // Pads short results with empty rows. For example, with a
                                    // minimum of 10 and 3 rows read, 7 empty rows are added. All
                                    // padding rows share the same lstRowValuesEmpty list instance,
                                    // with one "" for each column.
                                    if (objIS.MinimumNumberOfReturnedRows > 0)
                                    {
                                        List<C> lstRowValuesEmpty = new List<C>();

                                        for (int i = 0; i < objSQLDataReader.FieldCount; i += 1)
                                        {
                                            lstRowValuesEmpty.Add(new C() { I = 0, V = "" });
                                        }

                                        // Math.Max keeps the count at zero when more rows came
                                        // back than the minimum, so no padding is added and
                                        // nothing is subtracted later.
                                        iNumberOfAddedNullRows = Math.Max(0, objIS.MinimumNumberOfReturnedRows - lstLoadedData.Count);

                                        for (int i = 0; i < iNumberOfAddedNullRows; i += 1)
                                        {
                                            lstLoadedData.Add(new DCR() { C = lstRowValuesEmpty });
                                        }
                                    }
                                }

                                LogHandler.LogInfoLevelDebug("Exiting Loop reading Database", "");

                                // Commits before closing. The reference is then cleared so that
                                // the outer catch cannot roll back a command that is already
                                // closed.
                                objSSCommand.CommitTransaction();
                                objSSCommand.Close();
                                objSSCommand = null;

                                bRetry = false;
                            }
                            catch (SqlException sqlex)
                            {
                                // Rolls back only when a command exists. The reference is cleared
                                // so the outer catch does not close it a second time.
                                if (objSSCommand != null)
                                {
                                    objSSCommand.RollbackTransaction();
                                    objSSCommand.Close();
                                    objSSCommand = null;
                                }

                                // Logs only the first error in the collection, with its line
                                // number and message.
                                LogHandler.LogInfoLevelHigh("An error occurred. " + Environment.NewLine + sqlex.Errors[0].LineNumber.ToString() + " " + Environment.NewLine + sqlex.Errors[0].Message + " " + Environment.NewLine, MethodBase.GetCurrentMethod().Name);

                                // Hide Internal SQL Query for end-users, as can be seen in the UI
                                if (AddinUtilities.GetAddInSettings().objApplicationMode == SSApplicationMode.BrivaRel && objDocMode == SSDocumentMode.Designer)
                                {
                                    // In this branch TryHandleSqlLoginErrors is not called, so no
                                    // credential prompt or retry happens. The error goes back to
                                    // the caller at once.
                                    strErrorMessage = "A database error occurred while retrieving data for Spread: " + objIS.ImportName + "."
                                        + Environment.NewLine + Environment.NewLine + "Output Message:" + Environment.NewLine + sqlex.Errors[0].LineNumber.ToString() + " " + Environment.NewLine + sqlex.Errors[0].Message
                                        + Environment.NewLine + Environment.NewLine + "Internal SQL Query:" + Environment.NewLine + strSQLText;
                                }
                                else
                                {
                                    strErrorMessage = "A database error occurred."
                                        + Environment.NewLine + Environment.NewLine + "Spread: " + objIS.ImportName + "."
                                        + Environment.NewLine + Environment.NewLine + "Output Message:" + Environment.NewLine + sqlex.Errors[0].Message; // Avoid Line Number for end-users as the error can be more confusion, than help

                                    // Only outside BrivaRel designer mode can a login or database
                                    // error lead to a credential prompt. On true, the password and
                                    // connection are read back from the active workbook and the
                                    // same query runs again.
                                    if (TryHandleSqlLoginErrors(ref strErrorMessage, sqlex, objDBConnection, objDocMode, objDocSettings, strSQLPassword))
                                    {
                                        SSWorkbook objSSWorkbook = SSWorkbookUtilities.GetActiveSSWorkbookBySSDocGuid(objDocSettings.SSDoc_GUID);

                                        strSQLPassword = objSSWorkbook.SQLPasswordNotSavedInDocument;
                                        objDBConnection = objSSWorkbook.objPersistedDocSettings.DatabaseConnection;
                                        strErrorMessage = "";

                                        // Retry now with new password

                                        continue;
                                    }
                                }

                                // Any SQL failure that is not retried ends the whole call,
                                // including imports not yet run.
                                return new List<SSDTImport>();
                            }
                        }


                        SSDTImport objDTImport = new SSDTImport(objIS);
                        objDTImport.lstSSDataRows = lstLoadedData;
                        objDTImport.lstSpreadsheetColumns = lstImportColumnInfo;
                        // Counts the rows without padding. For example, 3 rows read with a minimum
                        // of 10 gives Count 10, 7 added rows, and 3 here. An integrity import's
                        // leading null row is included in this count.
                        objDTImport.NumberOfDatabaseRows = lstLoadedData.Count - iNumberOfAddedNullRows;
                        lstDTImport.Add(objDTImport);
                    }
                }

                return (lstDTImport);
            }
            catch (Exception ex)
            {
                // Reached by non-SQL exceptions, such as an unknown type name in Enum.Parse. The
                // caller gets a generic message and an empty list.
                if (objSSCommand != null)
                {
                    objSSCommand.RollbackTransaction();
                    objSSCommand.Close();
                    objSSCommand = null;
                }

                LogHandler.LogError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                strErrorMessage = "We are sorry, but an error occurred. We have logged the error, but we did not know about the cause of error.";
                return new List<SSDTImport>();
            }
        }

        /// <summary>
        /// Returns one SSFilterRows per filter, in FilterOrder, read over one command without a
        /// transaction. Only SqlException is caught. Other exceptions, such as a Boolean.Parse
        /// failure, go to the caller.
        /// </summary>
        public static List<SSFilterRows> GetFilterValues(List<SSFilter> lstImportFilter, List<SSFilterSelectedValue> lstSelectedTreeFilterValues, List<CellParameter> lstCellParameters, ref bool HasMultiLevelFilters, ref string strErrorMessage, SSDocUser objUser, SSDBConnection objDBConnection, string strSQLPassword, SSDocumentMode objDocMode, SSPersistedDocSettings objDocSettings)
        {
            SSDbCommand objSSCommand = null;

            bool bRetry = true;

            while (bRetry)
            {
                try
                {
                    // Reset at the start of each attempt, so a retry does not keep a value set
                    // during a failed attempt.
                    HasMultiLevelFilters = false;

                    List<SSFilterRows> lstSSFilterRows = new List<SSFilterRows>();

                    // One command serves all filters in turn. A retry creates a new one that uses
                    // the refreshed credentials.
                    objSSCommand = new SSDbCommand(objDBConnection, strSQLPassword);

                    foreach (SSFilter objImportFilter in lstImportFilter.OrderBy(x => x.FilterOrder))
                    {
                        bool FilterEnabledAndFirstValueIsNot__BRIVAREL_DISABLED__ = false;

                        string strSQLFilter = objImportFilter.SQLQuery;
                        // The Windows login placeholder becomes a quoted SQL literal with single
                        // quotes doubled, so ab'c becomes 'ab''c'. A null login becomes ''.
                        strSQLFilter = strSQLFilter.Replace(DBUtilities.strCurrentWindowsLoginUserCommand, '\'' + (objUser.WindowsLogin ?? "").Replace("'", "''") + '\'');

                        // Only cell parameters whose strSQLQyeryName equals this filter's name are
                        // substituted.
                        strSQLFilter = CellParameter.InsertCellParameterValues(strSQLFilter, lstCellParameters.FindAll(x => x.strSQLQyeryName == objImportFilter.FilterName));

                        SSFilterRows objSSFilterRows = new SSFilterRows();
                        objSSFilterRows.FilterName = objImportFilter.FilterName;

                        objSSCommand.CommandText = strSQLFilter;

                        using (IDataReader objIDataRead = objSSCommand.ExecuteReader())
                        {
                            while (objIDataRead.Read())
                            {
                                SSFilterRow objSSFilterRow = new SSFilterRow();

                                // Column names are read from the schema on every row and matched
                                // case-insensitively below.
                                List<string> lstColumnNames = objIDataRead.GetSchemaTable().Rows.Cast<System.Data.DataRow>().Select(row => row["ColumnName"] as string).ToList();

                                // The flag becomes true after the first row, so this check runs at
                                // most once per filter, and not at all for a filter with no rows.
                                // Once HasMultiLevelFilters is true, it stays true for the rest of
                                // the attempt.
                                if (!FilterEnabledAndFirstValueIsNot__BRIVAREL_DISABLED__)
                                {
                                    FilterEnabledAndFirstValueIsNot__BRIVAREL_DISABLED__ = true;

                                    if (lstColumnNames.FindAll(x => (x.Length >= 16) && string.Equals(x.Substring(0, 16), "BRIVAREL_GROUP", StringComparison.OrdinalIgnoreCase)).Count > 0)
                                    {
                                        HasMultiLevelFilters = true;
                                    }
                                }

                                // Text and Value are copied only when the query returns those
                                // columns. Otherwise the new row keeps its default values.
                                if (lstColumnNames.Contains("Text", StringComparer.OrdinalIgnoreCase))
                                {
                                    objSSFilterRow.Text = objIDataRead["Text"].ToString();
                                }
                                if (lstColumnNames.Contains("Value", StringComparer.OrdinalIgnoreCase))
                                {
                                    objSSFilterRow.Value = objIDataRead["Value"].ToString();
                                }

                                // Up to five group levels are read, each with an optional expanded
                                // flag.
                                if (lstColumnNames.Contains("BRIVAREL_GROUP1", StringComparer.OrdinalIgnoreCase))
                                {
                                    objSSFilterRow.Gr1 = objIDataRead["BRIVAREL_GROUP1"].ToString();
                                }
                                if (lstColumnNames.Contains("BRIVAREL_GROUP1_EXPANDED", StringComparer.OrdinalIgnoreCase))
                                {
                                    // Boolean.Parse accepts only "True" or "False", in any case,
                                    // and a bit column formats as one of these. Other text, or a
                                    // null that formats as "", throws FormatException, which this
                                    // method does not catch.
                                    objSSFilterRow.Gr1Expanded = Boolean.Parse(objIDataRead["BRIVAREL_GROUP1_EXPANDED"].ToString());
                                }

                                if (lstColumnNames.Contains("BRIVAREL_GROUP2", StringComparer.OrdinalIgnoreCase))
                                {
                                    objSSFilterRow.Gr2 = objIDataRead["BRIVAREL_GROUP2"].ToString();
                                }
                                if (lstColumnNames.Contains("BRIVAREL_GROUP2_EXPANDED", StringComparer.OrdinalIgnoreCase))
                                {
                                    objSSFilterRow.Gr2Expanded = Boolean.Parse(objIDataRead["BRIVAREL_GROUP2_EXPANDED"].ToString());
                                }

                                if (lstColumnNames.Contains("BRIVAREL_GROUP3", StringComparer.OrdinalIgnoreCase))
                                {
                                    objSSFilterRow.Gr3 = objIDataRead["BRIVAREL_GROUP3"].ToString();
                                }
                                if (lstColumnNames.Contains("BRIVAREL_GROUP3_EXPANDED", StringComparer.OrdinalIgnoreCase))
                                {
                                    objSSFilterRow.Gr3Expanded = Boolean.Parse(objIDataRead["BRIVAREL_GROUP3_EXPANDED"].ToString());
                                }

                                if (lstColumnNames.Contains("BRIVAREL_GROUP4", StringComparer.OrdinalIgnoreCase))
                                {
                                    objSSFilterRow.Gr4 = objIDataRead["BRIVAREL_GROUP4"].ToString();
                                }
                                if (lstColumnNames.Contains("BRIVAREL_GROUP4_EXPANDED", StringComparer.OrdinalIgnoreCase))
                                {
                                    objSSFilterRow.Gr4Expanded = Boolean.Parse(objIDataRead["BRIVAREL_GROUP4_EXPANDED"].ToString());
                                }

                                if (lstColumnNames.Contains("BRIVAREL_GROUP5", StringComparer.OrdinalIgnoreCase))
                                {
                                    objSSFilterRow.Gr5 = objIDataRead["BRIVAREL_GROUP5"].ToString();
                                }
                                if (lstColumnNames.Contains("BRIVAREL_GROUP5_EXPANDED", StringComparer.OrdinalIgnoreCase))
                                {
                                    objSSFilterRow.Gr5Expanded = Boolean.Parse(objIDataRead["BRIVAREL_GROUP5_EXPANDED"].ToString());
                                }

                                // Rows are kept in reader order, so the order of the query's
                                // results is the order shown.
                                objSSFilterRows.FilterRows.Add(objSSFilterRow);
                            }
                        }

                        lstSSFilterRows.Add(objSSFilterRows);
                    }

                    // The command is closed only on the success path. Each reader is already
                    // disposed by its using block.
                    objSSCommand.Close();

                    bRetry = false;

                    return (lstSSFilterRows);
                }
                catch (SqlException sqlex)
                {
                    // Only a close is needed here, because this method starts no transaction.
                    if (objSSCommand != null)
                    {
                        objSSCommand.Close();
                        objSSCommand = null;
                    }

                    LogHandler.LogInfoLevelHigh(sqlex.StackTrace, MethodBase.GetCurrentMethod().Name);
                    // The message holds only the first error's text, with no line number or SQL
                    // text.
                    strErrorMessage = "An error occurred. " + Environment.NewLine + Environment.NewLine + "Output Message:" + Environment.NewLine + sqlex.Errors[0].Message;

                    // On a confirmed credential change, the loop runs again from the first filter
                    // with a new command, and all rows from the failed attempt are thrown away.
                    if (TryHandleSqlLoginErrors(ref strErrorMessage, sqlex, objDBConnection, objDocMode, objDocSettings, strSQLPassword))
                    {
                        SSWorkbook objSSWorkbook = SSWorkbookUtilities.GetActiveSSWorkbookBySSDocGuid(objDocSettings.SSDoc_GUID);

                        strSQLPassword = objSSWorkbook.SQLPasswordNotSavedInDocument;
                        objDBConnection = objSSWorkbook.objPersistedDocSettings.DatabaseConnection;
                        strErrorMessage = "";

                        continue;
                    }
                    return new List<SSFilterRows>();
                }
            }

            return new List<SSFilterRows>();
        }

        /// <summary>
        /// Returns true only when the user confirmed new credentials in the connection dialog.
        /// Every other path returns false and may replace strErrorMessage with a message meant for
        /// the user.
        /// </summary>
        static bool TryHandleSqlLoginErrors(ref string strErrorMessage, SqlException sqlex, SSDBConnection objDBConnection, SSDocumentMode objDocMode, SSPersistedDocSettings objDocSettings, string strSQLPassword)
        {
            if (sqlex.Number == -2)
            {
                // For number -2, only the first error's message is kept, without the caller's
                // prefix.
                strErrorMessage = sqlex.Errors[0].Message;
            }
            else if (sqlex.Number == DBVariables.InvalidDatabaseError || sqlex.Number == DBVariables.InvalidLoginError)
            {
                // Looks up the last-used server entry by the document connection's server and user
                // name, not by the objDBConnection argument.
                SSUsedServers objUsedServer = Globals.SSAddIn.objPersistedApplicationSettings.LastUsedSQLServerInstances.Find(x => (x.SQLServerName == objDocSettings.DatabaseConnection.SQLServerName && x.SQLUserName == objDocSettings.DatabaseConnection.SQLUserName));

                // Already Once Entered Credentials, but still receive Login Error
                if (objDBConnection.AuthenticationType == SSAuthenticationType.SQLServer && objUsedServer != null)
                {
                    // Password is NOT Saved
                    if (!objDocSettings.DatabaseConnection.SQLSavePassword)
                    {
                        NativeWindow objNativeWindow = ExcelWorkbookUtilities.GetExcelWindow();
                        // The dialog opens with the failing connection and password already filled
                        // in.
                        dlgDatabaseConnection objSQLConnection = new dlgDatabaseConnection(objDBConnection, strSQLPassword, AddinUtilities.GetAddInSettings().objApplicationMode, objDocMode);
                        objSQLConnection.ShowDialog(objNativeWindow);
                        objNativeWindow.ReleaseHandle();
                        if (objSQLConnection.DialogResult == DialogResult.OK)
                        {
                            // The new password and connection are written to the active workbook.
                            // Callers read them back from it before retrying.
                            SSWorkbook objSSWorkbook = SSWorkbookUtilities.GetActiveSSWorkbookBySSDocGuid(objDocSettings.SSDoc_GUID);

                            if (objSSWorkbook != null)
                            {
                                objSSWorkbook.SQLPasswordNotSavedInDocument = objSQLConnection.strSQLPasswordNotSavedInDocument;
                                objSSWorkbook.objPersistedDocSettings.DatabaseConnection = objSQLConnection.objUpdatedDBConnection;
                            }

                            // Retry now with new password

                            return true;
                        }

                        // Customer did not want the choice of changing password, nor to change credentials - so data can't be Imported, and import is stopped, because of wrong password
                        return false;
                    }
                }

                // Give good error hint
                if (AddinUtilities.GetAddInSettings().objApplicationMode == SSApplicationMode.QlmFree)
                {
                    // Application cannot read from User Store - Go to Login Configuration Window
                    if (objDBConnection.AuthenticationType == SSAuthenticationType.SQLServer && objUsedServer != null)
                    {
                        // For QlmFree mode, this explains a missing stored password when the
                        // document saves the password but the machine entry does not.
                        if (!objUsedServer.SavePasswordOnMachine)
                        {
                            if (objDocSettings.DatabaseConnection.SQLSavePassword)
                            {
                                strErrorMessage = "You have chosen to save login and password in BrivaRel QLM User Store. However the password can not be found."
                                + Environment.NewLine + Environment.NewLine + "Go to the Provider Login Configuration Window, by right-clicking any cell, then choose Provider Login Configuration and hit Save Login Information.";
                                // Returns false so the caller shows this message and does not
                                // retry.
                                return false;
                            }
                        }
                    }
                }

                // Can not be more generic then this "A login failed" - then these information in Error Message causes confusion (Source Error Label)
                strErrorMessage = "User login not found - please update connection.";
            }

            // For error numbers other than -2 and the two login numbers, strErrorMessage is left
            // as the caller wrote it.
            return false;
        }
    }
}
