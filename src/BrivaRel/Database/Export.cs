/*
 * Writes the changed sheet rows of several export ranges to SQL Server inside one transaction. For
 * each range it runs deletes, then updates, then inserts through one SqlDataAdapter. The adapter
 * is fed DataTables whose row states are set by hand and whose parameters are bound through
 * SourceColumn. Pivoted ranges turn one sheet row into one database row per pivoted cell. After
 * every range is written, enabled pre-save scripts and the post-save query run in the same
 * transaction, which is then committed. Cancellation and failures roll back and return an empty
 * list, with error details collected in variables that are updated as each row is processed.
 */
#pragma warning disable IDE1006 // Naming Styles

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.SqlClient;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using Excel_ = Microsoft.Office.Interop.Excel;

namespace BrivaRel.Database
{
    public partial class Export
    {
        /// <summary>
        /// Returns only the ranges whose inserted rows have the IP flag set, with copies of those
        /// rows. This lets the caller write generated identity values back to the sheet. On cancel
        /// or error it returns an empty list; strErrorMessage tells the two apart and is empty on
        /// success. dtLastSaved receives the single timestamp written to every created and modified
        /// date column in this call.
        /// </summary>
        public static List<SSExportSetting> ExportDataToDB(List<SSExportSetting> lstExportRangesWithData, SSPersistedDocSettings objDocSettings, ref string strErrorMessage, ref DateTime dtLastSaved, SSDocUser objDocUser, string strSQLPassword, Delegate SetMaxProgress, Delegate SetCurrentProgress, Delegate SetProgressText, Func<bool> UserHasCanceled, List<CellParameter> lstCellParameters)
        {
            // One connection and one transaction carry every statement in this call, so a failure
            // anywhere undoes all ranges.
            SqlConnection cn = new SqlConnection(objDocSettings.DatabaseConnection.GetConnectionString(strSQLPassword));
            SqlTransaction sqlTransaction = null;
            SqlCommand UpdateCommand = null;
            // The update and delete tables are created once and cleared for each range. The insert
            // table is recreated for each range further down.
            DataTable UpdateDataTable = new DataTable();
            SqlCommand InsertCommand = null;
            DataTable InsertDataTable = new DataTable();
            SqlCommand DeleteCommand = null;
            DataTable DeleteDataTable = new DataTable();
            SqlCommand dbCommandDataProcessing = null;

            // These values are overwritten as rows and columns are processed, so that the catch
            // block can say which row and column were being handled when something threw.
            string strColumnNameForErrorMessage = "";
            string ColumnType = "";
            Int32 columnLength = -4;
            string KeyDisplayForErrorMessage = "";
            string KeyColumns = "";
            string y_Id_For_Msg = "";
            string strColumnValueForErrorMessage = "";

            // Records the stage reached so far. The catch block uses it to pick both the table it
            // inspects and the wording of the message.
            DataSaveErrorType iDataSaveLocation = DataSaveErrorType.None;

            List<SSColumnMapping> lstKeyColumns = new List<SSColumnMapping>();

            int iMaxNumberOfRows = 0;

            List<SSExportSetting> lstSaved = new List<SSExportSetting>();

            try
            {
                cn.Open();
                sqlTransaction = cn.BeginTransaction();

                // All commands are bound to the transaction; SqlClient rejects a command without
                // it while a transaction is open on the connection.
                UpdateCommand = new SqlCommand("", cn, sqlTransaction);
                UpdateCommand.CommandTimeout = objDocSettings.DatabaseConnection.iExecutionTimeout;

                InsertCommand = new SqlCommand("", cn, sqlTransaction);
                InsertCommand.CommandTimeout = objDocSettings.DatabaseConnection.iExecutionTimeout;

                DeleteCommand = new SqlCommand("", cn, sqlTransaction);
                DeleteCommand.CommandTimeout = objDocSettings.DatabaseConnection.iExecutionTimeout;

                dbCommandDataProcessing = new SqlCommand("", cn, sqlTransaction);
                dbCommandDataProcessing.CommandTimeout = objDocSettings.DatabaseConnection.iExecutionTimeout;

                // One adapter serves every range. Only its command texts and parameters are
                // swapped between ranges.
                SqlDataAdapter da = new SqlDataAdapter();
                // Statements are sent two rows per round trip.
                da.UpdateBatchSize = 2;
                da.RowUpdated += new SqlRowUpdatedEventHandler((sender, e) => OnRowUpdated(sender, e, SetCurrentProgress));
                da.UpdateCommand = UpdateCommand;
                da.InsertCommand = InsertCommand;
                da.DeleteCommand = DeleteCommand;
                // A batch size other than 1 requires each command's UpdatedRowSource to be None or
                // OutputParameters, otherwise the adapter throws. The insert command is later
                // switched to OutputParameters for identity ranges, which is still allowed.
                da.UpdateCommand.UpdatedRowSource = UpdateRowSource.None;
                da.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
                da.DeleteCommand.UpdatedRowSource = UpdateRowSource.None;

                // Taken once, so every row saved in this call gets the same created and modified
                // time.
                dtLastSaved = DateTime.Now;

                foreach (SSExportSetting objExportRange in lstExportRangesWithData)
                {
                    // The progress maximum counts every changed row in all ranges, including
                    // deletes, updates and inserts.
                    iMaxNumberOfRows += objExportRange.lstChangedRows.Count;
                }

                // Called only when a delegate was supplied, and with a single int.
                if (SetMaxProgress != null)
                    SetMaxProgress.DynamicInvoke(iMaxNumberOfRows);

                foreach (SSExportSetting objExportRange in lstExportRangesWithData)
                {
                    // Key columns are ordered by sheet index. The WHERE clauses and key displays
                    // therefore follow sheet order, and the catch block relies on this list too.
                    lstKeyColumns = objExportRange.lstColumnMapping.FindAll(x => x.IsKeyColumn).OrderBy(x => x.AbsoluteSheetColumnIndex).ToList();

                    List<SSColumnMapping> lstFilterKeyColumns = objExportRange.lstColumnMapping.FindAll(x => x.IsKeyColumn && x.MappingType == MappingTypes.InsertFilterValue);
                    List<DCR> lstModifiedDataRows = objExportRange.lstChangedRows.FindAll(x => x.M == true);
                    List<DCR> lstDeletedRows = objExportRange.lstChangedRows.FindAll(x => x.D == true);
                    List<DCR> lstInsertedRows = objExportRange.lstChangedRows.FindAll(x => x.I == true);
                    List<DCR> lstToUpdateModifiedPivotedValues = new List<DCR>();

                    // A comma-separated list of the key columns' sheet headings, used only in
                    // error messages.
                    KeyColumns = string.Join(",", lstKeyColumns.Select(x => x.SpreadsheetColumnName).ToArray());

                    // These are replaced below when the range has pivoted columns. Otherwise they
                    // keep their initial value and the pivot-only paths never read them.
                    int firstPivotedColumnAbsoluteExcelIndex = 9999;
                    int lastPivotedColumnAbsoluteExcelIndex = 9999;
                    SSColumnMapping PivotValueMapping = null;
                    SSColumnMapping PivotKeyMapping = null;

                    if (objExportRange.HasPivotedColumns())
                    {
                        PivotValueMapping = objExportRange.lstColumnMapping.Find(x => x.DatabaseColumnName == objExportRange.PivotValueColumn);
                        PivotKeyMapping = objExportRange.lstColumnMapping.Find(x => x.DatabaseColumnName == objExportRange.PivotKeyColumn);
                        // Pivoted cells occupy a contiguous block that starts at the value
                        // column's sheet index. For example, start 7 with 4 pivoted columns gives
                        // indexes 7 to 10.
                        firstPivotedColumnAbsoluteExcelIndex = PivotValueMapping.AbsoluteSheetColumnIndex;
                        lastPivotedColumnAbsoluteExcelIndex = firstPivotedColumnAbsoluteExcelIndex + objExportRange.lstPivotedColumns.Count - 1;

                        List<DCR> lstNewPivotedColumns = Metadata.GetNewPivotedValuesToInsert(objExportRange, objDocSettings, strSQLPassword);

                        foreach (DCR PivotedColumnsToBeInserted in lstNewPivotedColumns)
                        {
                            // A newly found pivot value becomes an insert only when its row is
                            // modified, not deleted and not already queued for insert. It is also
                            // remembered so the update pass can skip cells it will insert.
                            if (lstModifiedDataRows.Find(x => x.K.PrimaryKeyHash == PivotedColumnsToBeInserted.K.PrimaryKeyHash) != null)
                            {
                                if (lstDeletedRows.Find(x => x.K.PrimaryKeyHash == PivotedColumnsToBeInserted.K.PrimaryKeyHash) == null)
                                {
                                    if (lstInsertedRows.Find(x => x.K.PrimaryKeyHash == PivotedColumnsToBeInserted.K.PrimaryKeyHash) == null)
                                    {
                                        lstInsertedRows.Add(PivotedColumnsToBeInserted);
                                        lstToUpdateModifiedPivotedValues.Add(PivotedColumnsToBeInserted);
                                    }
                                }
                            }
                        }
                    }

                    //delete rows
                    if (lstDeletedRows.Count > 0)
                    {
                        // Resets the shared delete command and table so nothing from the previous
                        // range remains.
                        DeleteCommand.Parameters.Clear();
                        DeleteDataTable.Clear();
                        DeleteDataTable.Columns.Clear();
                        DeleteDataTable.TableName = objExportRange.MappedToTable;
                        // One DELETE statement is built per range; the adapter runs it once for
                        // each row in DeleteDataTable.
                        string strDeleteCommand = "DELETE FROM [" + objExportRange.MappedToDatabase + "].[" + objExportRange.MappedToSchema + "].[" + objExportRange.MappedToTable + "]" + Environment.NewLine;
                        strDeleteCommand += " WHERE ";

                        foreach (SSColumnMapping objColumn in lstKeyColumns)
                        {
                            if (objColumn.MappingType == MappingTypes.MapToSpreadsheet)
                            {
                                // Parameter names combine a common prefix with the sheet index.
                                // The parameter's SourceColumn then pulls each row's value from
                                // the matching DataTable column.
                                strDeleteCommand += "[" + objColumn.DatabaseColumnName + "] = " + Common.strSQLParameterStart + objColumn.AbsoluteSheetColumnIndex;
                                DeleteCommand.Parameters.Add(new SqlParameter(Common.strSQLParameterStart + objColumn.AbsoluteSheetColumnIndex, DBUtilities.GetSqlDbTypeFromString(objColumn.ColumnType.ToString()))).SourceColumn = objColumn.DatabaseColumnName;

                                DeleteDataTable.Columns.Add(objColumn.DatabaseColumnName, objColumn.GetDotNetType());
                            }
                            else if (objColumn.MappingType == MappingTypes.PivotKeyColumn)
                            {
                                // Pivot key columns are left out of the delete's WHERE clause, so
                                // the statement matches on the other keys only.
                                continue;
                            }
                            else if (objColumn.MappingType == MappingTypes.InsertFilterValue)
                            {
                                // Filter parameters are named from the filter name with '@'
                                // removed, so a configured "@Region" becomes the prefix plus
                                // "Region".
                                string pName = Common.strSQLCommandStart + objColumn.FilterName.Replace("@", "");
                                strDeleteCommand += "[" + objColumn.DatabaseColumnName + "] = " + pName;
                                DeleteCommand.Parameters.Add(new SqlParameter(pName, DBUtilities.GetSqlDbTypeFromString(objColumn.ColumnType.ToString()))).SourceColumn = objColumn.DatabaseColumnName;

                                DeleteDataTable.Columns.Add(objColumn.DatabaseColumnName, objColumn.GetDotNetType());
                            }
                            else if (objColumn.MappingType == MappingTypes.MapToSQLQuery)
                            {
                                string strInQuery = "";
                                // The mapped SQL is inlined, and filter values, the login and cell
                                // parameters are substituted into the whole statement built so
                                // far.
                                strDeleteCommand += " [" + objColumn.DatabaseColumnName + "] = " + objColumn.MappedToSQLQuery;

                                strDeleteCommand = DBUtilities.InsertSQLParameterValues(strDeleteCommand, objDocSettings.lstSSImportFilters, objDocSettings.lstLastSelectedFilterValues, AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin, objDocSettings.EnableMultiSelectImportFilter);

                                strDeleteCommand = CellParameter.InsertCellParameterValues(strDeleteCommand, CellParameter.GetCellParametersInQuery(strDeleteCommand, Common.strSQLCommandStart, ref strInQuery));
                            }
                            else
                            {
                                // Any other key type stops the export and goes to the outer catch,
                                // which rolls back.
                                strErrorMessage = "Unsupported export setting: Column Name: " + objColumn.DatabaseColumnName + ".";
                                throw new Exception(strErrorMessage);
                            }

                            if (lstKeyColumns.IndexOf(objColumn) != (lstKeyColumns.Count - 1))
                                strDeleteCommand += " AND ";
                        }

                        DeleteCommand.CommandText = strDeleteCommand;

                        // Only spreadsheet-mapped keys are copied from the row's key values;
                        // filter keys are filled from the document's filter selection just below.
                        List<SSColumnMapping> lstIncludeInPrimaryKeyColumns = lstKeyColumns.FindAll(x => x.MappingType == MappingTypes.MapToSpreadsheet);

                        foreach (DCR objRowData in lstDeletedRows)
                        {
                            DataRow dr = DeleteDataTable.NewRow();

                            foreach (SSColumnMapping objPKColumn in lstIncludeInPrimaryKeyColumns)
                            {
                                // Each key value is looked up by sheet index in the row's key and
                                // converted to the column's .NET type.
                                C objValue = objRowData.K.PrimaryKeyValue.Find(x => x.I == objPKColumn.AbsoluteSheetColumnIndex);

                                dr[objPKColumn.DatabaseColumnName] = DBUtilities.ConvertExcelValueToDataTableValue(objValue.V, objPKColumn, objDocSettings);
                            }

                            foreach (SSColumnMapping filterKeyColumn in lstFilterKeyColumns)
                            {
                                string filterValue = objDocSettings.lstLastSelectedFilterValues.Find(x => x.FilterName == filterKeyColumn.FilterName).FilterValues;

                                if (filterKeyColumn.InsertFilterValue_Part > 0)
                                {
                                    // Splits the filter value on a fixed separator character and
                                    // takes the 1-based part. With 3 parts and Part 2 the second
                                    // part is used; with Part 4 the whole value is kept.
                                    List<string> filterParts = filterValue.Split(Convert.ToChar(34)).ToList();
                                    if (filterParts.Count >= filterKeyColumn.InsertFilterValue_Part)
                                    {
                                        filterValue = filterParts[filterKeyColumn.InsertFilterValue_Part - 1];
                                    }

                                }

                                dr[filterKeyColumn.DatabaseColumnName] = filterValue;
                            }

                            // Marks the stage before the row is added, so a type or constraint
                            // error while adding points at this row's key.
                            iDataSaveLocation = DataSaveErrorType.RowBeforeSave;
                            KeyDisplayForErrorMessage = string.Join(",", objRowData.K.PrimaryKeyValue.Select(x => (Common.strForExternalKeyFormating + x.V + Common.strForExternalKeyFormating)).ToArray());
                            strColumnValueForErrorMessage = "";
                            DeleteDataTable.Rows.Add(dr);

                            // Checked after each deleted row. A cancel rolls back everything
                            // written so far in this call, including earlier ranges.
                            if (UserHasCanceled())
                            {
                                sqlTransaction.Rollback();
                                cn.Close();
                                return new List<SSExportSetting>();
                            }
                        }

                        // Rows are first accepted as Unchanged, so that Delete() below marks them
                        // Deleted instead of removing added rows outright, which would send no
                        // DELETE at all.
                        DeleteDataTable.AcceptChanges();

                        // The row count is cached because marking rows Deleted does not shrink
                        // Rows.
                        for (int iRowCounter = DeleteDataTable.Rows.Count, iCounter = 0; iCounter < iRowCounter; iCounter++)
                        {
                            DeleteDataTable.Rows[iCounter].Delete();
                        }

                        // The adapter sends the DELETE statement for each row in the Deleted
                        // state, two per batch.
                        da.Update(DeleteDataTable);
                    }

                    //update rows
                    if (lstModifiedDataRows.Count > 0)
                    {
                        // The SET list is assembled from separate fragments so that commas can be
                        // placed correctly whichever fragments turn out to be empty.
                        string strUpdatePart1 = "";
                        string strUpdateFilterValues = "";
                        string strUpdateFormulaValues = "";
                        string strUpdateUserColumn = "";
                        string strUpdateDateColumn = "";
                        string strUpdateDefaultValues = "";
                        string strUpdatePart2 = "";

                        // The login of the document user is written to the ModifiedBy column on
                        // every updated row.
                        string UserWindowsLogin = objDocUser.WindowsLogin;

                        SSColumnMapping objSQLLightUpdatedCol = null;
                        SSColumnMapping objSQLLightModifiedDateCol = null;

                        // Maps a sheet index to its ready-made "[col] = @param" assignment, so
                        // each group of rows picks only its changed columns from this map.
                        Dictionary<Int32, string> dctRangeColumnsAbsoluteExcelIndexAndCurrentValueParameter = new Dictionary<int, string>();

                        UpdateCommand.Parameters.Clear();
                        UpdateDataTable.Clear();
                        UpdateDataTable.TableName = objExportRange.MappedToTable;

                        // Lists every column marked for update. Only the spreadsheet-mapped ones
                        // among them vary from row to row.
                        List<SSColumnMapping> lstUpdateAndIncludeInPrimaryKeyColumns = objExportRange.lstColumnMapping.FindAll(x => x.IncludeInSQLUpdate == true);
                        List<SSColumnMapping> lstRangeColumnsToUpdate = lstUpdateAndIncludeInPrimaryKeyColumns.FindAll(x => x.MappingType == MappingTypes.MapToSpreadsheet);
                        List<Int32> lstRangeColumnsToUpdateRangeColumnAbsoluteExcelIndex = lstRangeColumnsToUpdate.Select(x => x.AbsoluteSheetColumnIndex).ToList();
                        List<SSColumnMapping> lstIncludeInPrimaryKeyColumns = lstKeyColumns.FindAll(x => x.MappingType == MappingTypes.MapToSpreadsheet);
                        List<SSColumnMapping> lstFilterColumns = objExportRange.lstColumnMapping.FindAll(x => x.MappingType == MappingTypes.InsertFilterValue);

                        // The first fragment holds the statement head up to SET; the assignments
                        // are added once each group's changed columns are known.
                        strUpdatePart1 = "UPDATE [" + objExportRange.MappedToDatabase + "].[" + objExportRange.MappedToSchema + "].[" + objExportRange.MappedToTable + "]" + Environment.NewLine + " SET ";

                        foreach (SSColumnMapping objUpdateColumn in lstUpdateAndIncludeInPrimaryKeyColumns)
                        {
                            switch (objUpdateColumn.MappingType)
                            {
                                case MappingTypes.MapToSpreadsheet:
                                    {
                                        // Every updatable spreadsheet column gets a parameter up
                                        // front with an empty value. The parameter is bound to a
                                        // DataTable column only while it appears in the current
                                        // SET list.
                                        string strDestinationColumnCurrentValue = Common.strSQLColCurrentValueParameter + objUpdateColumn.AbsoluteSheetColumnIndex;
                                        DBUtilities.SetEmptyParameterValue(UpdateCommand.Parameters.Add(new SqlParameter(strDestinationColumnCurrentValue, DBUtilities.GetSqlDbTypeFromString(objUpdateColumn.ColumnType.ToString()))));
                                        dctRangeColumnsAbsoluteExcelIndexAndCurrentValueParameter.Add(objUpdateColumn.AbsoluteSheetColumnIndex, "[" + objUpdateColumn.DatabaseColumnName + "] = " + strDestinationColumnCurrentValue);
                                        break;
                                    }
                                case MappingTypes.InsertFilterValue:
                                    {
                                        // Filter values used in SET get a separate "@FilterValue_"
                                        // name, so they do not clash with the same filter used as
                                        // a key in WHERE.
                                        string fName = "@FilterValue_" + objUpdateColumn.FilterName.Replace("@", "");
                                        if (strUpdateFilterValues.Length > 0)
                                        {
                                            strUpdateFilterValues += ", ";
                                        }
                                        strUpdateFilterValues = strUpdateFilterValues + " [" + objUpdateColumn.DatabaseColumnName + "] = " + fName;
                                        UpdateCommand.Parameters.Add(new SqlParameter(fName, DBUtilities.GetSqlDbTypeFromString(objUpdateColumn.ColumnType.ToString())));
                                        UpdateCommand.Parameters[fName].SourceColumn = objUpdateColumn.DatabaseColumnName;
                                        break;
                                    }
                                case MappingTypes.ModifiedBy:
                                    {
                                        // The ModifiedBy and ModifiedDateTime mappings are kept so
                                        // that each rebuilt DataTable gets their columns and each
                                        // row gets their values.
                                        objSQLLightUpdatedCol = objUpdateColumn;
                                        string strUserParameter = "@UserLastUpdated";
                                        strUpdateUserColumn = strUpdateUserColumn + " [" + objUpdateColumn.DatabaseColumnName + "] = " + strUserParameter;
                                        UpdateCommand.Parameters.Add(new SqlParameter(strUserParameter, DBUtilities.GetSqlDbTypeFromString(objUpdateColumn.ColumnType.ToString())));
                                        UpdateCommand.Parameters[strUserParameter].SourceColumn = objUpdateColumn.DatabaseColumnName;
                                        break;
                                    }
                                case MappingTypes.ModifiedDateTime:
                                    {
                                        objSQLLightModifiedDateCol = objUpdateColumn;
                                        string strDateParameter = "@DateLastUpdated";
                                        strUpdateDateColumn = strUpdateDateColumn + " [" + objUpdateColumn.DatabaseColumnName + "] = " + strDateParameter;
                                        UpdateCommand.Parameters.Add(new SqlParameter(strDateParameter, DBUtilities.GetSqlDbTypeFromString(objUpdateColumn.ColumnType.ToString())));
                                        UpdateCommand.Parameters[strDateParameter].SourceColumn = objUpdateColumn.DatabaseColumnName;
                                        break;
                                    }
                                case MappingTypes.InsertSQLUserName:
                                    // The column is set to its server-side default instead of a
                                    // parameter value.
                                    strUpdateDefaultValues = strUpdateDefaultValues + " [" + objUpdateColumn.DatabaseColumnName + "] = DEFAULT";
                                    break;
                                case MappingTypes.MapToSQLQuery:
                                    {
                                        string inClause = "";
                                        if (strUpdateFormulaValues.Length > 0)
                                        {
                                            strUpdateFormulaValues += ", ";
                                        }
                                        // The mapped SQL becomes the right-hand side of the
                                        // assignment, with filter values, the login and cell
                                        // parameters substituted in.
                                        strUpdateFormulaValues = strUpdateFormulaValues + " [" + objUpdateColumn.DatabaseColumnName + "] = " + objUpdateColumn.MappedToSQLQuery;
                                        strUpdateFormulaValues = DBUtilities.InsertSQLParameterValues(strUpdateFormulaValues, objDocSettings.lstSSImportFilters, objDocSettings.lstLastSelectedFilterValues, AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin, objDocSettings.EnableMultiSelectImportFilter);
                                        strUpdateFormulaValues = CellParameter.InsertCellParameterValues(strUpdateFormulaValues, CellParameter.GetCellParametersInQuery(strUpdateFormulaValues, Common.strSQLCommandStart, ref inClause));
                                        break;
                                    }
                            }
                        }

                        // The WHERE fragment is built once per range and reused for every rebuilt
                        // command text.
                        strUpdatePart2 += " WHERE ";

                        foreach (SSColumnMapping objKeyColumn in lstKeyColumns)
                        {
                            if (objKeyColumn.MappingType == MappingTypes.MapToSpreadsheet)
                            {
                                // Spreadsheet keys are bound by SourceColumn to the DataTable
                                // columns of the same names, which each rebuilt table adds.
                                strUpdatePart2 += "[" + objKeyColumn.DatabaseColumnName + "] = " + Common.strSQLParameterStart + objKeyColumn.AbsoluteSheetColumnIndex;
                                UpdateCommand.Parameters.Add(new SqlParameter(Common.strSQLParameterStart + objKeyColumn.AbsoluteSheetColumnIndex, DBUtilities.GetSqlDbTypeFromString(objKeyColumn.ColumnType.ToString()))).SourceColumn = objKeyColumn.DatabaseColumnName;
                            }
                            else if (objKeyColumn.MappingType != MappingTypes.PivotKeyColumn)
                            {
                                if (objKeyColumn.MappingType == MappingTypes.InsertFilterValue)
                                {
                                    string pName = Common.strSQLCommandStart + objKeyColumn.FilterName.Replace("@", "");
                                    strUpdatePart2 += "[" + objKeyColumn.DatabaseColumnName + "] = " + pName;
                                    UpdateCommand.Parameters.Add(new SqlParameter(pName, DBUtilities.GetSqlDbTypeFromString(objKeyColumn.ColumnType.ToString())));
                                    UpdateCommand.Parameters[pName].SourceColumn = objKeyColumn.DatabaseColumnName;
                                }
                                else if (objKeyColumn.MappingType == MappingTypes.MapToSQLQuery)
                                {
                                    string inClause = "";
                                    strUpdatePart2 += " [" + objKeyColumn.DatabaseColumnName + "] = " + objKeyColumn.MappedToSQLQuery;
                                    strUpdatePart2 = DBUtilities.InsertSQLParameterValues(strUpdatePart2, objDocSettings.lstSSImportFilters, objDocSettings.lstLastSelectedFilterValues, AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin, objDocSettings.EnableMultiSelectImportFilter);
                                    strUpdatePart2 = CellParameter.InsertCellParameterValues(strUpdatePart2, CellParameter.GetCellParametersInQuery(strUpdatePart2, Common.strSQLCommandStart, ref inClause));
                                }
                                else
                                {
                                    strErrorMessage = "Unsupported export setting: Column Name: " + objKeyColumn.DatabaseColumnName + ".";
                                    throw new Exception(strErrorMessage);
                                }
                            }

                            // Pivot keys add no condition and no " AND " here. In the pivot pass
                            // they get their own clause later.
                            if (objKeyColumn.MappingType != MappingTypes.PivotKeyColumn)
                            {
                                if (lstKeyColumns.IndexOf(objKeyColumn) != (lstKeyColumns.Count - 1))
                                {
                                    strUpdatePart2 += " AND ";
                                }
                            }
                        }

                        // Holds the changed-column indexes of the previous row. Consecutive rows
                        // with the same list share one command text and one adapter batch.
                        List<Int32> lstPreviousRowChangedIndexes = new List<Int32>();
                        List<SSColumnMapping> lstChangedColumns = new List<SSColumnMapping>();

                        if (objExportRange.HasPivotedColumns() == false)
                        {
                            foreach (DCR objRowData in lstModifiedDataRows)
                            {
                                string strUpdateRangeColumns = "";
                                KeyDisplayForErrorMessage = string.Join(",", objRowData.K.PrimaryKeyValue.Select(x => (Common.strForExternalKeyFormating + x.V + Common.strForExternalKeyFormating)).ToArray());
                                y_Id_For_Msg = objRowData.K.TemporaryRowIndex.ToString();
                                List<Int32> lstCurrentRowChangedIndexes = objRowData.UCI;

                                // SequenceEqual is order-sensitive. For rows whose changed indexes
                                // are [3,5], [3,5], [4], the first two share "SET col3, col5" and
                                // are flushed before the command is rebuilt for [4]; [5,3] would
                                // also count as a change.
                                if (!lstPreviousRowChangedIndexes.SequenceEqual(lstCurrentRowChangedIndexes))
                                {
                                    lstChangedColumns = lstRangeColumnsToUpdate.FindAll(x => lstCurrentRowChangedIndexes.Contains(x.AbsoluteSheetColumnIndex));

                                    if (UpdateDataTable.Rows.Count > 0)
                                    {
                                        // Rows still pending from the previous group are sent with
                                        // the old command text before that text is replaced.
                                        UpdateDataTable.AcceptChanges();
                                        for (int iRowCounter = UpdateDataTable.Rows.Count, iCounter = 0; iCounter < iRowCounter; iCounter++)
                                        {
                                            // Writing a column's own value back turns an Unchanged
                                            // row into a Modified one, so the adapter issues an
                                            // UPDATE for it.
                                            UpdateDataTable.Rows[iCounter][0] = UpdateDataTable.Rows[iCounter][0];
                                        }

                                        da.Update(UpdateDataTable);
                                        // Both rows and columns are dropped because the next group
                                        // needs a different column set.
                                        UpdateDataTable.Rows.Clear();
                                        UpdateDataTable.Columns.Clear();
                                    }

                                    foreach (Int32 iRangeColumnAbsoluteExcelIndex in lstPreviousRowChangedIndexes)
                                    {
                                        if (lstRangeColumnsToUpdateRangeColumnAbsoluteExcelIndex.Contains(iRangeColumnAbsoluteExcelIndex))
                                        {
                                            // Unbinds the parameters of the previous group's
                                            // columns, so only columns in the new SET list read
                                            // values from the table.
                                            UpdateCommand.Parameters[Common.strSQLColCurrentValueParameter + iRangeColumnAbsoluteExcelIndex].SourceColumn = "";
                                        }
                                    }

                                    lstPreviousRowChangedIndexes = lstCurrentRowChangedIndexes;

                                    foreach (SSColumnMapping objColumn in lstKeyColumns)
                                    {
                                        if (objColumn.MappingType != MappingTypes.InsertFilterValue)
                                        {
                                            // Filter key columns are skipped here because the
                                            // filter-column loop below adds every filter column.
                                            // Adding one twice would throw.
                                            UpdateDataTable.Columns.Add(objColumn.DatabaseColumnName, objColumn.GetDotNetType());
                                        }
                                    }

                                    foreach (SSColumnMapping objColumn in lstChangedColumns)
                                    {
                                        // Builds the SET assignments for exactly the columns this
                                        // row changed, separated by commas except after the last.
                                        strUpdateRangeColumns += dctRangeColumnsAbsoluteExcelIndexAndCurrentValueParameter[objColumn.AbsoluteSheetColumnIndex];

                                        if (!object.ReferenceEquals(objColumn, lstChangedColumns.Last()))
                                        {
                                            strUpdateRangeColumns += ", ";
                                        }

                                        UpdateDataTable.Columns.Add(objColumn.DatabaseColumnName, objColumn.GetDotNetType());

                                        string strColumnCurrentValueParamAddress = Common.strSQLColCurrentValueParameter + objColumn.AbsoluteSheetColumnIndex;
                                        // Binds the parameter to the column just added, so the
                                        // adapter reads the row's new value from it.
                                        UpdateCommand.Parameters[strColumnCurrentValueParamAddress].SourceColumn = objColumn.DatabaseColumnName;
                                    }

                                    if (objSQLLightUpdatedCol != null)
                                    {
                                        UpdateDataTable.Columns.Add(objSQLLightUpdatedCol.DatabaseColumnName, objSQLLightUpdatedCol.GetDotNetType());
                                    }

                                    if (objSQLLightModifiedDateCol != null)
                                    {
                                        UpdateDataTable.Columns.Add(objSQLLightModifiedDateCol.DatabaseColumnName, objSQLLightModifiedDateCol.GetDotNetType());
                                    }

                                    foreach (SSColumnMapping objColumn in lstFilterColumns)
                                    {
                                        UpdateDataTable.Columns.Add(objColumn.DatabaseColumnName, objColumn.GetDotNetType());
                                    }

                                    bool blnHasRangeColumns = strUpdateRangeColumns.Length > 0;
                                    bool blnHasFilterValues = strUpdateFilterValues.Length > 0;
                                    bool blnHasFormulaValues = strUpdateFormulaValues.Length > 0;
                                    bool blnHasUserColumn = strUpdateUserColumn.Length > 0;
                                    bool blnHasDateColumn = strUpdateDateColumn.Length > 0;
                                    bool blnHasDefaultValues = strUpdateDefaultValues.Length > 0;

                                    // The optional separators join only the fragments that are
                                    // present. For example, range columns plus the date column
                                    // give "SET [A] = @v3, [B] = @v5,  [Mod] = @DateLastUpdated
                                    // WHERE ...".
                                    UpdateCommand.CommandText = strUpdatePart1
                                        + strUpdateRangeColumns
                                        + (blnHasRangeColumns && (blnHasFormulaValues || blnHasFilterValues || blnHasUserColumn || blnHasDateColumn || blnHasDefaultValues) ? ", " : "")
                                        + strUpdateFilterValues
                                        + (blnHasFilterValues && (blnHasFormulaValues || blnHasUserColumn || blnHasDateColumn || blnHasDefaultValues) ? ", " : "")
                                        + strUpdateFormulaValues
                                        + (blnHasFormulaValues && (blnHasUserColumn || blnHasDateColumn || blnHasDefaultValues) ? ", " : "")
                                        + strUpdateUserColumn
                                        + (blnHasUserColumn && (blnHasDefaultValues || blnHasDateColumn) ? ", " : "")
                                        + strUpdateDefaultValues
                                        + (blnHasDefaultValues && blnHasDateColumn ? ", " : "")
                                        + strUpdateDateColumn
                                        + strUpdatePart2;
                                }

                                // Each modified row becomes one DataRow. Key values come from the
                                // row's key, new values from its cells, and audit and filter
                                // values from this call.
                                DataRow dr = UpdateDataTable.NewRow();

                                foreach (SSColumnMapping objPKColumn in lstIncludeInPrimaryKeyColumns)
                                {
                                    C valuePK = objRowData.K.PrimaryKeyValue.Find(x => x.I == objPKColumn.AbsoluteSheetColumnIndex);
                                    dr[objPKColumn.DatabaseColumnName] = DBUtilities.ConvertExcelValueToDataTableValue(valuePK.V, objPKColumn, objDocSettings);
                                }

                                foreach (SSColumnMapping objUpdatedColumn in lstChangedColumns)
                                {
                                    //required for error feedback
                                    iDataSaveLocation = DataSaveErrorType.RowBeforeSave;
                                    // Column details are stored before the conversion so a failing
                                    // value is reported with its column, type and length.
                                    strColumnNameForErrorMessage = objUpdatedColumn.SpreadsheetColumnName;
                                    ColumnType = objUpdatedColumn.ColumnType.ToString();
                                    columnLength = objUpdatedColumn.ColumnLength;

                                    strColumnValueForErrorMessage = objRowData.C.Find(x => x.I == objUpdatedColumn.AbsoluteSheetColumnIndex).V;

                                    C value = objRowData.C.Find(x => x.I == objUpdatedColumn.AbsoluteSheetColumnIndex);
                                    // Converts the sheet text into the column's .NET type. A
                                    // failure here throws while the stage still shows
                                    // RowBeforeSave.
                                    dr[objUpdatedColumn.DatabaseColumnName] = DBUtilities.ConvertExcelValueToDataTableValue(value.V, objUpdatedColumn, objDocSettings);

                                    //required for error feedback
                                    iDataSaveLocation = DataSaveErrorType.RowSaveError;
                                }

                                if (objSQLLightUpdatedCol != null)
                                {
                                    // Every row is stamped with the same login.
                                    dr[objSQLLightUpdatedCol.DatabaseColumnName] = UserWindowsLogin;
                                }

                                if (objSQLLightModifiedDateCol != null)
                                {
                                    // The shared dtLastSaved is written into the modified-date
                                    // column.
                                    dr.AddDateTimeColumn(objSQLLightModifiedDateCol, dtLastSaved);
                                }

                                foreach (SSColumnMapping filterColumn in lstFilterColumns)
                                {
                                    string filterValue = objDocSettings.lstLastSelectedFilterValues.Find(x => x.FilterName == filterColumn.FilterName).FilterValues;

                                    if (filterColumn.InsertFilterValue_Part > 0)
                                    {
                                        // The same part-selection rule as in the delete path:
                                        // split on the fixed character and use the 1-based part
                                        // when enough parts exist.
                                        List<string> filterParts = filterValue.Split(Convert.ToChar(34)).ToList();

                                        if (filterParts.Count >= filterColumn.InsertFilterValue_Part)
                                        {
                                            filterValue = filterParts[filterColumn.InsertFilterValue_Part - 1];
                                        }
                                    }

                                    dr[filterColumn.DatabaseColumnName] = filterValue;
                                }

                                UpdateDataTable.Rows.Add(dr);
                            }

                            // Flushes the last group. Rows are accepted and then marked Modified
                            // so the adapter sends one UPDATE per row.
                            UpdateDataTable.AcceptChanges();

                            for (int iRowCounter = UpdateDataTable.Rows.Count, iCounter = 0; iCounter < iRowCounter; iCounter++)
                            {
                                UpdateDataTable.Rows[iCounter][0] = UpdateDataTable.Rows[iCounter][0];
                            }

                            // An empty table sends nothing. Rows and columns are cleared so the
                            // next range starts empty.
                            if (UpdateDataTable.Rows.Count > 0)
                            {
                                da.Update(UpdateDataTable);
                                UpdateDataTable.Rows.Clear();
                                UpdateDataTable.Columns.Clear();
                            }
                        }
                        else
                        {
                            List<Int32> lstPreviousNonPivotedIndexes = new List<Int32>();

                            // Pivoted ranges are updated in separate passes, one per enum value.
                            // One pass writes pivoted cells one by one; the other writes the
                            // ordinary changed columns.
                            foreach (UpdatePivotRowIterationType iterationType in Enum.GetValues(typeof(UpdatePivotRowIterationType)))
                            {
                                bool blnFirstRow = true;

                                // Unbinds every current-value parameter at the start of each pass,
                                // so the previous pass's bindings do not carry over.
                                foreach (Int32 iRangeColumnAbsoluteExcelIndex in lstRangeColumnsToUpdateRangeColumnAbsoluteExcelIndex)
                                {
                                    UpdateCommand.Parameters[Common.strSQLColCurrentValueParameter + iRangeColumnAbsoluteExcelIndex].SourceColumn = "";
                                }

                                foreach (DCR objRowData in lstModifiedDataRows)
                                {
                                    string strUpdateRangeColumns = "";
                                    List<Int32> lstCurrentRowChangedIndexes = objRowData.UCI;

                                    // Splits the row's changed indexes into those inside the pivot
                                    // block and those outside it. For example, with block 7–10,
                                    // changes [2,8] give non-pivoted [2] and pivoted [8].
                                    List<Int32> lstNonPivotedIndexes = lstCurrentRowChangedIndexes.FindAll(x => x < firstPivotedColumnAbsoluteExcelIndex || x > lastPivotedColumnAbsoluteExcelIndex);
                                    List<Int32> lstPivotedIndexes = lstCurrentRowChangedIndexes.FindAll(x => x >= firstPivotedColumnAbsoluteExcelIndex && x <= lastPivotedColumnAbsoluteExcelIndex);

                                    // A row takes part in a pass only if it changed something that
                                    // pass handles.
                                    if (iterationType != UpdatePivotRowIterationType.UpdatePivotColumns || lstPivotedIndexes.Count != 0)
                                    {
                                        if (iterationType != UpdatePivotRowIterationType.UpdateNonPivotColumns || lstNonPivotedIndexes.Count != 0)
                                        {
                                            KeyDisplayForErrorMessage = string.Join(",", objRowData.K.PrimaryKeyValue.Select(x => (Common.strForExternalKeyFormating + x.V + Common.strForExternalKeyFormating)).ToArray());
                                            y_Id_For_Msg = objRowData.K.TemporaryRowIndex.ToString();

                                            // The pivot pass builds its command once, on the first
                                            // qualifying row, because its shape is the same for
                                            // every cell. The non-pivot pass rebuilds whenever the
                                            // set of changed non-pivoted columns differs from the
                                            // previous row.
                                            if ((iterationType == UpdatePivotRowIterationType.UpdatePivotColumns && blnFirstRow) || (iterationType == UpdatePivotRowIterationType.UpdateNonPivotColumns && !lstPreviousNonPivotedIndexes.SequenceEqual(lstNonPivotedIndexes)))
                                            {
                                                blnFirstRow = false;
                                                string strUpdatePivotValue = "";
                                                string strUpdatePivotKey = "";

                                                if (UpdateDataTable.Rows.Count > 0)
                                                {
                                                    // Pending rows are flushed with the old text first,
                                                    // using the same accept-then-mark-Modified step as
                                                    // the non-pivot path.
                                                    UpdateDataTable.AcceptChanges();
                                                    for (int iRowCounter = UpdateDataTable.Rows.Count, iCounter = 0; iCounter < iRowCounter; iCounter++)
                                                    {
                                                        UpdateDataTable.Rows[iCounter][0] = UpdateDataTable.Rows[iCounter][0];
                                                    }

                                                    da.Update(UpdateDataTable);
                                                    UpdateDataTable.Rows.Clear();
                                                }

                                                // Columns are cleared even when nothing was pending,
                                                // because the table is rebuilt for the new command
                                                // shape.
                                                UpdateDataTable.Columns.Clear();

                                                foreach (SSColumnMapping objColumn in lstIncludeInPrimaryKeyColumns)
                                                {
                                                    UpdateDataTable.Columns.Add(objColumn.DatabaseColumnName, objColumn.GetDotNetType());
                                                }

                                                if (objSQLLightUpdatedCol != null)
                                                {
                                                    UpdateDataTable.Columns.Add(objSQLLightUpdatedCol.DatabaseColumnName, objSQLLightUpdatedCol.GetDotNetType());
                                                }

                                                if (objSQLLightModifiedDateCol != null)
                                                {
                                                    UpdateDataTable.Columns.Add(objSQLLightModifiedDateCol.DatabaseColumnName, objSQLLightModifiedDateCol.GetDotNetType());
                                                }

                                                foreach (SSColumnMapping objColumn in lstFilterColumns)
                                                {
                                                    UpdateDataTable.Columns.Add(objColumn.DatabaseColumnName, objColumn.GetDotNetType());
                                                }

                                                if (iterationType == UpdatePivotRowIterationType.UpdateNonPivotColumns)
                                                {
                                                    // The pivot key parameter is removed if present, so
                                                    // ordinary column updates match on the row keys
                                                    // alone.
                                                    int iPivotKeyParameterIndex = UpdateCommand.Parameters.IndexOf("@PivotKey");
                                                    if (iPivotKeyParameterIndex >= 0)
                                                    {
                                                        UpdateCommand.Parameters.RemoveAt(iPivotKeyParameterIndex);
                                                    }

                                                    // Only spreadsheet columns marked for update whose
                                                    // index lies outside the pivot block are written in
                                                    // this pass.
                                                    lstChangedColumns = objExportRange.lstColumnMapping.FindAll(x => x.MappingType == MappingTypes.MapToSpreadsheet && x.IncludeInSQLUpdate == true && lstNonPivotedIndexes.Contains(x.AbsoluteSheetColumnIndex));

                                                    foreach (SSColumnMapping objColumn in lstChangedColumns)
                                                    {
                                                        strUpdateRangeColumns += dctRangeColumnsAbsoluteExcelIndexAndCurrentValueParameter[objColumn.AbsoluteSheetColumnIndex];

                                                        if (!object.ReferenceEquals(objColumn, lstChangedColumns.Last()))
                                                        {
                                                            strUpdateRangeColumns += ", ";
                                                        }

                                                        UpdateDataTable.Columns.Add(objColumn.DatabaseColumnName, objColumn.GetDotNetType());

                                                        string strColumnCurrentValueParamAddress = Common.strSQLColCurrentValueParameter + objColumn.AbsoluteSheetColumnIndex;
                                                        UpdateCommand.Parameters[strColumnCurrentValueParamAddress].SourceColumn = objColumn.DatabaseColumnName;
                                                    }
                                                }

                                                if (iterationType == UpdatePivotRowIterationType.UpdatePivotColumns)
                                                {
                                                    // The pivot pass adds a parameter for the pivot key,
                                                    // so each statement targets one pivoted database
                                                    // row.
                                                    UpdateCommand.Parameters.Add(new SqlParameter("@PivotKey", DBUtilities.GetSqlDbTypeFromString(PivotKeyMapping.ColumnType.ToString())));
                                                    UpdateCommand.Parameters["@PivotKey"].SourceColumn = PivotKeyMapping.DatabaseColumnName;
                                                    UpdateDataTable.Columns.Add(PivotKeyMapping.DatabaseColumnName, PivotKeyMapping.GetDotNetType());

                                                    // The WHERE fragment always holds at least " WHERE
                                                    // ", so the pivot key condition is always joined
                                                    // with " AND ".
                                                    if (strUpdatePart2.Length > 0)
                                                    {
                                                        strUpdatePivotKey += " AND ";
                                                    }

                                                    strUpdatePivotKey = strUpdatePivotKey + "[" + PivotKeyMapping.DatabaseColumnName + "] = @PivotKey";

                                                    UpdateDataTable.Columns.Add(PivotValueMapping.DatabaseColumnName, PivotValueMapping.GetDotNetType());
                                                    // The pivot value column's single assignment is
                                                    // reused for every pivoted cell; only the row's data
                                                    // changes.
                                                    strUpdatePivotValue += dctRangeColumnsAbsoluteExcelIndexAndCurrentValueParameter[PivotValueMapping.AbsoluteSheetColumnIndex];
                                                    UpdateCommand.Parameters[Common.strSQLColCurrentValueParameter + PivotValueMapping.AbsoluteSheetColumnIndex].SourceColumn = PivotValueMapping.DatabaseColumnName;
                                                }

                                                bool blnHasRangeColumns = strUpdateRangeColumns.Length > 0;
                                                bool blnHasPivotValue = strUpdatePivotValue.Length > 0;
                                                bool blnHasFormulaValues = strUpdateFormulaValues.Length > 0;
                                                bool blnHasFilterValues = strUpdateFilterValues.Length > 0;
                                                bool blnHasUserColumn = strUpdateUserColumn.Length > 0;
                                                bool blnHasDateColumn = strUpdateDateColumn.Length > 0;
                                                bool blnHasDefaultValues = strUpdateDefaultValues.Length > 0;

                                                // Same comma rules as the non-pivot text, with the
                                                // pivot value fragment inserted after the range
                                                // columns and the pivot key condition appended after
                                                // WHERE.
                                                UpdateCommand.CommandText = strUpdatePart1
                                                    + strUpdateRangeColumns
                                                    + (blnHasRangeColumns && (blnHasPivotValue || blnHasFormulaValues || blnHasFilterValues || blnHasUserColumn || blnHasDateColumn || blnHasDefaultValues) ? ", " : "")
                                                    + strUpdatePivotValue
                                                    + (blnHasPivotValue && (blnHasFormulaValues || blnHasFilterValues || blnHasUserColumn || blnHasDateColumn || blnHasDefaultValues) ? ", " : "")
                                                    + strUpdateFilterValues
                                                    + (blnHasFilterValues && (blnHasFormulaValues || blnHasUserColumn || blnHasDateColumn || blnHasDefaultValues) ? ", " : "")
                                                    + strUpdateFormulaValues
                                                    + (blnHasFormulaValues && (blnHasUserColumn || blnHasDateColumn || blnHasDefaultValues) ? ", " : "")
                                                    + strUpdateUserColumn
                                                    + (blnHasUserColumn && (blnHasDefaultValues || blnHasDateColumn) ? ", " : "")
                                                    + strUpdateDefaultValues
                                                    + (blnHasDefaultValues && blnHasDateColumn ? ", " : "")
                                                    + strUpdateDateColumn
                                                    + strUpdatePart2
                                                    + strUpdatePivotKey;
                                            }

                                            if (iterationType == UpdatePivotRowIterationType.UpdateNonPivotColumns)
                                            {
                                                // In the non-pivot pass each qualifying sheet row
                                                // produces one DataRow, just as in the non-pivot
                                                // path.
                                                DataRow dr = UpdateDataTable.NewRow();

                                                foreach (SSColumnMapping objPKColumn in lstIncludeInPrimaryKeyColumns)
                                                {
                                                    C valuePK = objRowData.K.PrimaryKeyValue.Find(x => x.I == objPKColumn.AbsoluteSheetColumnIndex);
                                                    dr[objPKColumn.DatabaseColumnName] = DBUtilities.ConvertExcelValueToDataTableValue(valuePK.V, objPKColumn, objDocSettings);
                                                }

                                                if (objSQLLightUpdatedCol != null)
                                                {
                                                    dr[objSQLLightUpdatedCol.DatabaseColumnName] = UserWindowsLogin;
                                                }

                                                if (objSQLLightModifiedDateCol != null)
                                                {
                                                    dr.AddDateTimeColumn(objSQLLightModifiedDateCol, dtLastSaved);
                                                }

                                                foreach (SSColumnMapping filterColumn in lstFilterColumns)
                                                {
                                                    string filterValue = objDocSettings.lstLastSelectedFilterValues.Find(x => x.FilterName == filterColumn.FilterName).FilterValues;

                                                    if (filterColumn.InsertFilterValue_Part > 0)
                                                    {
                                                        List<string> filterParts = filterValue.Split(Convert.ToChar(34)).ToList();

                                                        if (filterParts.Count >= filterColumn.InsertFilterValue_Part)
                                                        {
                                                            filterValue = filterParts[filterColumn.InsertFilterValue_Part - 1];
                                                        }
                                                    }

                                                    dr[filterColumn.DatabaseColumnName] = filterValue;
                                                }

                                                foreach (SSColumnMapping objUpdatedColumn in lstChangedColumns)
                                                {
                                                    //required for error feedback
                                                    iDataSaveLocation = DataSaveErrorType.RowBeforeSave;
                                                    strColumnNameForErrorMessage = objUpdatedColumn.SpreadsheetColumnName;
                                                    ColumnType = objUpdatedColumn.ColumnType.ToString();
                                                    columnLength = objUpdatedColumn.ColumnLength;

                                                    strColumnValueForErrorMessage = objRowData.C.Find(x => x.I == objUpdatedColumn.AbsoluteSheetColumnIndex).V;

                                                    C value = objRowData.C.Find(x => x.I == objUpdatedColumn.AbsoluteSheetColumnIndex);
                                                    dr[objUpdatedColumn.DatabaseColumnName] = DBUtilities.ConvertExcelValueToDataTableValue(value.V, objUpdatedColumn, objDocSettings);

                                                    //required for error feedback
                                                    iDataSaveLocation = DataSaveErrorType.RowSaveError;
                                                }

                                                UpdateDataTable.Rows.Add(dr);
                                            }

                                            if (iterationType == UpdatePivotRowIterationType.UpdatePivotColumns)
                                            {
                                                // Cells whose pivot value is being inserted as new
                                                // are skipped here, because the insert step writes
                                                // them.
                                                DCR objNewPivotedRow = lstToUpdateModifiedPivotedValues.Find(x => x.K.PrimaryKeyHash == objRowData.K.PrimaryKeyHash);

                                                foreach (SSPivotedColumnInfo objPivotedColumn in objExportRange.lstPivotedColumns)
                                                {
                                                    // Works out the cell's sheet index from the pivot
                                                    // block start. For example, start 7 and
                                                    // ExcelColumnOrder 3 give index 9.
                                                    int pivotedColumnAbsoluteIndex = firstPivotedColumnAbsoluteExcelIndex + objPivotedColumn.ExcelColumnOrder - 1;

                                                    if (lstPivotedIndexes.Contains(pivotedColumnAbsoluteIndex))
                                                    {
                                                        if (objNewPivotedRow == null || objNewPivotedRow.C.FindIndex(x => x.I == pivotedColumnAbsoluteIndex) < 0)
                                                        {
                                                            // Each changed pivoted cell becomes its own DataRow
                                                            // carrying the row keys, the audit values, the
                                                            // filter values, the pivot key and the cell value.
                                                            DataRow Row_ = UpdateDataTable.NewRow();

                                                            foreach (SSColumnMapping objPKColumn in lstIncludeInPrimaryKeyColumns)
                                                            {
                                                                C valuePK = objRowData.K.PrimaryKeyValue.Find(x => x.I == objPKColumn.AbsoluteSheetColumnIndex);
                                                                Row_[objPKColumn.DatabaseColumnName] = DBUtilities.ConvertExcelValueToDataTableValue(valuePK.V, objPKColumn, objDocSettings);
                                                            }

                                                            if (objSQLLightUpdatedCol != null)
                                                            {
                                                                Row_[objSQLLightUpdatedCol.DatabaseColumnName] = UserWindowsLogin;
                                                            }

                                                            if (objSQLLightModifiedDateCol != null)
                                                            {
                                                                Row_.AddDateTimeColumn(objSQLLightModifiedDateCol, dtLastSaved);
                                                            }

                                                            foreach (SSColumnMapping filterColumn in lstFilterColumns)
                                                            {
                                                                string filterValue = objDocSettings.lstLastSelectedFilterValues.Find(x => x.FilterName == filterColumn.FilterName).FilterValues;

                                                                if (filterColumn.InsertFilterValue_Part > 0)
                                                                {
                                                                    List<string> filterParts = filterValue.Split(Convert.ToChar(34)).ToList();

                                                                    if (filterParts.Count >= filterColumn.InsertFilterValue_Part)
                                                                    {
                                                                        filterValue = filterParts[filterColumn.InsertFilterValue_Part - 1];
                                                                    }
                                                                }

                                                                Row_[filterColumn.DatabaseColumnName] = filterValue;
                                                            }

                                                            // The pivot key comes from the pivoted column's
                                                            // database key, not from a sheet cell.
                                                            Row_[PivotKeyMapping.DatabaseColumnName] = DBUtilities.ConvertExcelValueToDataTableValue(objPivotedColumn.DatabaseKey, PivotKeyMapping, objDocSettings);
                                                            C pivotedValue = objRowData.C.Find(x => x.I == pivotedColumnAbsoluteIndex);
                                                            Row_[PivotValueMapping.DatabaseColumnName] = DBUtilities.ConvertExcelValueToDataTableValue(pivotedValue.V, PivotValueMapping, objDocSettings);

                                                            UpdateDataTable.Rows.Add(Row_);
                                                        }
                                                    }
                                                }
                                            }

                                            if (iterationType == UpdatePivotRowIterationType.UpdateNonPivotColumns)
                                            {
                                                // Remembered so the next row can be compared against
                                                // it for a rebuild.
                                                lstPreviousNonPivotedIndexes = lstNonPivotedIndexes;
                                            }
                                        }
                                    }
                                }

                                // Cancellation is checked once per pass, after rows are collected
                                // and before they are sent.
                                if (UserHasCanceled())
                                {
                                    sqlTransaction.Rollback();
                                    cn.Close();
                                    return new List<SSExportSetting>();
                                }

                                // Sends the rows collected in this pass, marking them Modified
                                // first so they go out as UPDATEs.
                                UpdateDataTable.AcceptChanges();

                                for (int iRowCounter = UpdateDataTable.Rows.Count, iCounter = 0; iCounter < iRowCounter; iCounter++)
                                {
                                    UpdateDataTable.Rows[iCounter][0] = UpdateDataTable.Rows[iCounter][0];
                                }

                                if (UpdateDataTable.Rows.Count > 0)
                                {
                                    da.Update(UpdateDataTable);
                                    UpdateDataTable.Rows.Clear();
                                    UpdateDataTable.Columns.Clear();
                                }
                            }
                        }
                    }

                    //insert rows
                    if (lstInsertedRows.Count > 0)
                    {
                        string strIdentityColumnName = "";
                        string strUserWindowsLogin = objDocUser.WindowsLogin;

                        // A fresh table is created for each range, because identity values are
                        // read back from its rows after the update.
                        InsertDataTable = new DataTable(objExportRange.MappedToTable);
                        InsertCommand.Parameters.Clear();

                        if (objExportRange.HasIdentityColumn())
                        {
                            strIdentityColumnName = objExportRange.IdentityColumn;
                            SSColumnMapping objIdentityColumnMapping = objExportRange.lstColumnMapping.Find(x => x.DatabaseColumnName == strIdentityColumnName);

                            // With OutputParameters, the adapter copies the output parameter into
                            // each row's identity column after that row is inserted.
                            da.InsertCommand.UpdatedRowSource = UpdateRowSource.OutputParameters;
                            SqlParameter pParameter = InsertCommand.Parameters.Add(new SqlParameter(Common.strSQLOutputIndentityParameter, SqlDbType.BigInt));
                            pParameter.SourceColumn = strIdentityColumnName;
                            pParameter.Direction = ParameterDirection.Output;

                            InsertDataTable.Columns.Add(strIdentityColumnName, objIdentityColumnMapping.GetDotNetType());
                        }

                        // The identity column is left out of the insert list, because the server
                        // generates it and the output parameter returns it.
                        List<SSColumnMapping> lstInsertColumns = objExportRange.lstColumnMapping.FindAll(x => x.IncludeInSQLInsert == true && x.DatabaseColumnName != objExportRange.IdentityColumn);

                        // Only mappings whose type sorts after UnusedDBColumn receive values for
                        // each row. Fixed defaults are set once as parameter values.
                        List<SSColumnMapping> lstNonFixedValueColumns = lstInsertColumns.FindAll(x => x.MappingType > MappingTypes.UnusedDBColumn);
                        List<SSColumnMapping> lstFilterColumns = objExportRange.lstColumnMapping.FindAll(x => x.MappingType == MappingTypes.InsertFilterValue);

                        string strInsertPart1 = "";
                        string strInsertPart2 = "";

                        // Taken from the same filter as the insert list and used to leave off the
                        // trailing comma. Last() throws if the range has no insertable column.
                        SSColumnMapping objLastInsertColumn = objExportRange.lstColumnMapping.FindAll(x => x.IncludeInSQLInsert == true && x.DatabaseColumnName != objExportRange.IdentityColumn).Last();

                        foreach (SSColumnMapping objColumn in lstInsertColumns)
                        {
                            // Timestamp columns that have a server default get neither a column
                            // nor a value.
                            if (objColumn.HasDefaultValue && objColumn.ColumnType == DatabaseColumnTypes.Timestamp)
                            {
                                continue;
                            }

                            // SQL-query columns are inlined and unused columns take a fixed
                            // parameter, so neither needs a DataTable column.
                            if (objColumn.MappingType != MappingTypes.UnusedDBColumn && objColumn.MappingType != MappingTypes.MapToSQLQuery)
                            {
                                InsertDataTable.Columns.Add(objColumn.DatabaseColumnName, objColumn.GetDotNetType());
                            }

                            switch (objColumn.MappingType)
                            {
                                case MappingTypes.MapToSpreadsheet:
                                    {
                                        string strParameterName = Common.strSQLColCurrentValueParameter + objColumn.AbsoluteSheetColumnIndex;
                                        strInsertPart1 = strInsertPart1 + "[" + objColumn.DatabaseColumnName + "]";
                                        strInsertPart2 += strParameterName;
                                        InsertCommand.Parameters.Add(new SqlParameter(strParameterName, DBUtilities.GetSqlDbTypeFromString(objColumn.ColumnType.ToString()))).SourceColumn = objColumn.DatabaseColumnName;
                                        break;
                                    }
                                case MappingTypes.PivotKeyColumn:
                                    {
                                        string strParameterName = "@PivotKey";
                                        strInsertPart1 = strInsertPart1 + "[" + objColumn.DatabaseColumnName + "]";
                                        strInsertPart2 += strParameterName;
                                        InsertCommand.Parameters.Add(new SqlParameter(strParameterName, DBUtilities.GetSqlDbTypeFromString(objColumn.ColumnType.ToString()))).SourceColumn = objColumn.DatabaseColumnName;
                                        break;
                                    }
                                case MappingTypes.InsertFilterValue:
                                    {
                                        // Insert filter parameters are numbered by their position
                                        // among the range's filter columns.
                                        string strParameterName = "@FilterValue_" + lstFilterColumns.IndexOf(objColumn);
                                        strInsertPart1 = strInsertPart1 + "[" + objColumn.DatabaseColumnName + "]";
                                        strInsertPart2 += strParameterName;
                                        InsertCommand.Parameters.Add(new SqlParameter(strParameterName, DBUtilities.GetSqlDbTypeFromString(objColumn.ColumnType.ToString())));
                                        InsertCommand.Parameters[strParameterName].SourceColumn = objColumn.DatabaseColumnName;
                                        break;
                                    }
                                case MappingTypes.CreatedDateTime:
                                    {
                                        string strParameterName = "@DateCreated";
                                        strInsertPart1 = strInsertPart1 + "[" + objColumn.DatabaseColumnName + "]";
                                        strInsertPart2 += strParameterName;
                                        InsertCommand.Parameters.Add(new SqlParameter(strParameterName, DBUtilities.GetSqlDbTypeFromString(objColumn.ColumnType.ToString()))).SourceColumn = objColumn.DatabaseColumnName;
                                        break;
                                    }
                                case MappingTypes.CreatedBy:
                                    {
                                        string strParameterName = "@UserCreated";
                                        strInsertPart1 = strInsertPart1 + "[" + objColumn.DatabaseColumnName + "]";
                                        strInsertPart2 += strParameterName;
                                        InsertCommand.Parameters.Add(new SqlParameter(strParameterName, DBUtilities.GetSqlDbTypeFromString(objColumn.ColumnType.ToString()))).SourceColumn = objColumn.DatabaseColumnName;
                                        break;
                                    }
                                case MappingTypes.ModifiedBy:
                                    {
                                        string strParameterName = "@UserLastUpdated";
                                        strInsertPart1 = strInsertPart1 + "[" + objColumn.DatabaseColumnName + "]";
                                        strInsertPart2 += strParameterName;
                                        InsertCommand.Parameters.Add(new SqlParameter(strParameterName, DBUtilities.GetSqlDbTypeFromString(objColumn.ColumnType.ToString()))).SourceColumn = objColumn.DatabaseColumnName;
                                        break;
                                    }
                                case MappingTypes.ModifiedDateTime:
                                    {
                                        string strParameterName = "@DateLastUpdated";
                                        strInsertPart1 = strInsertPart1 + "[" + objColumn.DatabaseColumnName + "]";
                                        strInsertPart2 += strParameterName;
                                        InsertCommand.Parameters.Add(new SqlParameter(strParameterName, DBUtilities.GetSqlDbTypeFromString(objColumn.ColumnType.ToString()))).SourceColumn = objColumn.DatabaseColumnName;
                                        break;
                                    }
                                case MappingTypes.InsertSQLUserName:
                                    strInsertPart1 = strInsertPart1 + "[" + objColumn.DatabaseColumnName + "]";
                                    // The server default supplies this value, so no parameter or
                                    // DataTable column is used.
                                    strInsertPart2 += "DEFAULT";
                                    break;
                                case MappingTypes.MapToSQLQuery:
                                    {
                                        string strInQuery = "";
                                        strInsertPart1 = strInsertPart1 + "[" + objColumn.DatabaseColumnName + "]";
                                        strInsertPart2 += objColumn.MappedToSQLQuery;
                                        // The mapped SQL goes inline in VALUES, with filter
                                        // values, the login and cell parameters substituted in.
                                        strInsertPart2 = DBUtilities.InsertSQLParameterValues(strInsertPart2, objDocSettings.lstSSImportFilters, objDocSettings.lstLastSelectedFilterValues, AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin, objDocSettings.EnableMultiSelectImportFilter);
                                        strInsertPart2 = CellParameter.InsertCellParameterValues(strInsertPart2, CellParameter.GetCellParametersInQuery(strInsertPart2, Common.strSQLCommandStart, ref strInQuery));
                                        break;
                                    }
                                case MappingTypes.UnusedDBColumn:
                                    // An unused column is inserted only when it has a user-defined
                                    // default. The value is set once on its parameter and is the
                                    // same for every row.
                                    if (objColumn.UserDefinedDefaultValue.Length > 0)
                                    {
                                        string strParameterName = "@FixedValue_" + objExportRange.lstColumnMapping.IndexOf(objColumn);
                                        strInsertPart1 = strInsertPart1 + "[" + objColumn.DatabaseColumnName + "]";
                                        strInsertPart2 += strParameterName;
                                        InsertCommand.Parameters.Add(new SqlParameter(strParameterName, DBUtilities.GetSqlDbTypeFromString(objColumn.ColumnType.ToString())));
                                        DBUtilities.SetParameterValue(InsertCommand.Parameters[strParameterName], objColumn.UserDefinedDefaultValue, objColumn, objDocSettings);
                                    }
                                    break;
                            }

                            // A comma follows each written column except the reference-equal last
                            // one. If the last column wrote nothing, a trailing ", " is left and
                            // trimmed below.
                            if (objColumn.MappingType != MappingTypes.UnusedDBColumn || objColumn.UserDefinedDefaultValue.Length > 0)
                            {
                                if (!object.ReferenceEquals(objColumn, objLastInsertColumn))
                                {
                                    if (objColumn.ColumnType != DatabaseColumnTypes.Timestamp || !objColumn.HasDefaultValue)
                                    {
                                        strInsertPart1 += ", ";
                                        strInsertPart2 += ", ";
                                    }
                                }
                            }
                        }

                        // Removes a trailing separator left when the final columns were skipped.
                        // For example, "[A], [B], " becomes "[A], [B]".
                        if (strInsertPart1.EndsWith(", "))
                        {
                            strInsertPart1 = strInsertPart1.Substring(0, strInsertPart1.Length - 2);
                            strInsertPart2 = strInsertPart2.Substring(0, strInsertPart2.Length - 2);
                        }

                        string strInsertQuery = "INSERT INTO [" + objExportRange.MappedToDatabase + "].[" + objExportRange.MappedToSchema + "].[" + objExportRange.MappedToTable + "]" + Environment.NewLine + "(" + strInsertPart1 + ") VALUES (" + strInsertPart2 + ")";

                        int iIdentityColIndex = -4;

                        if (objExportRange.HasIdentityColumn())
                        {
                            // Runs in the same batch so that SCOPE_IDENTITY returns the key of the
                            // row this statement just inserted.
                            strInsertQuery = strInsertQuery + "; SET " + Common.strSQLOutputIndentityParameter + " = SCOPE_IDENTITY();";
                            // Used after the insert to find which key value receives the generated
                            // identity.
                            iIdentityColIndex = objExportRange.lstColumnMapping.Find(x => x.DatabaseColumnName == objExportRange.IdentityColumn).AbsoluteSheetColumnIndex;
                        }

                        InsertCommand.CommandText = strInsertQuery;

                        foreach (DCR objRowData in lstInsertedRows)
                        {
                            if (objExportRange.HasPivotedColumns() == false)
                            {
                                y_Id_For_Msg = objRowData.K.TemporaryRowIndex.ToString();
                                KeyDisplayForErrorMessage = string.Join(",", objRowData.K.PrimaryKeyValue.Select(x => (Common.strForExternalKeyFormating + x.V + Common.strForExternalKeyFormating)).ToArray());
                                DataRow dr = InsertDataTable.NewRow();
                                // Fills one DataRow per sheet row, converting sheet text or
                                // inserting audit, user and filter values according to each
                                // column's mapping.
                                foreach (SSColumnMapping objColumn in lstNonFixedValueColumns)
                                {
                                    if (objColumn.HasDefaultValue && objColumn.ColumnType == DatabaseColumnTypes.Timestamp)
                                    {
                                        continue;
                                    }

                                    iDataSaveLocation = DataSaveErrorType.RowBeforeSave;
                                    strColumnNameForErrorMessage = objColumn.SpreadsheetColumnName;
                                    ColumnType = objColumn.ColumnType.ToString();
                                    columnLength = objColumn.ColumnLength;

                                    if (objColumn.MappingType == MappingTypes.MapToSpreadsheet)
                                    {
                                        strColumnValueForErrorMessage = objRowData.C.Find(x => x.I == objColumn.AbsoluteSheetColumnIndex).V;
                                        dr[objColumn.DatabaseColumnName] = DBUtilities.ConvertExcelValueToDataTableValue(strColumnValueForErrorMessage, objColumn, objDocSettings);
                                    }
                                    else if (objColumn.MappingType == MappingTypes.InsertFilterValue)
                                    {
                                        strColumnValueForErrorMessage = objDocSettings.lstLastSelectedFilterValues.Find(x => x.FilterName == objColumn.FilterName).FilterValues;

                                        if (objColumn.InsertFilterValue_Part > 0)
                                        {
                                            List<string> filterParts = strColumnValueForErrorMessage.Split(Convert.ToChar(34)).ToList();

                                            if (filterParts.Count >= objColumn.InsertFilterValue_Part)
                                            {
                                                strColumnValueForErrorMessage = filterParts[objColumn.InsertFilterValue_Part - 1];
                                            }
                                        }

                                        dr[objColumn.DatabaseColumnName] = strColumnValueForErrorMessage;
                                    }
                                    else if (objColumn.MappingType == MappingTypes.CreatedBy)
                                    {
                                        // The assignment also records the value for the error
                                        // message.
                                        dr[objColumn.DatabaseColumnName] = strColumnValueForErrorMessage = strUserWindowsLogin;
                                    }
                                    else if (objColumn.MappingType == MappingTypes.CreatedDateTime)
                                    {
                                        strColumnValueForErrorMessage = dr.AddDateTimeColumn(objColumn, dtLastSaved);
                                    }
                                    else if (objColumn.MappingType == MappingTypes.ModifiedBy)
                                    {
                                        dr[objColumn.DatabaseColumnName] = strColumnValueForErrorMessage = strUserWindowsLogin;
                                    }
                                    else if (objColumn.MappingType == MappingTypes.ModifiedDateTime)
                                    {
                                        strColumnValueForErrorMessage = dr.AddDateTimeColumn(objColumn, dtLastSaved);
                                    }
                                    else if (objColumn.MappingType != MappingTypes.MapToSQLQuery && objColumn.MappingType != MappingTypes.InsertSQLUserName)
                                    {
                                        // Any other mapping type, for example a pivot key in a
                                        // range without pivots, stops the export and rolls back.
                                        throw new Exception("Invalid mapping type for insert.");
                                    }

                                    iDataSaveLocation = DataSaveErrorType.RowSaveError;
                                }

                                // A failure while adding the row is reported at the RowBeforeSave
                                // stage.
                                iDataSaveLocation = DataSaveErrorType.RowBeforeSave;
                                InsertDataTable.Rows.Add(dr);
                            }
                            else //if pivot
                            {
                                // Collects the sheet indexes present in the row, to check quickly
                                // whether a pivoted cell holds a value.
                                List<Int32> PivotColumnIndexes = objRowData.C.Select(x => x.I).ToList();

                                // In pivoted ranges each sheet row becomes one database row per
                                // pivoted column.
                                foreach (SSPivotedColumnInfo PivotedColumnsToBeInserted in objExportRange.lstPivotedColumns)
                                {
                                    if (PivotedColumnsToBeInserted != null)
                                    {
                                        int pivotedColumnExcelAbsoluteIndex = firstPivotedColumnAbsoluteExcelIndex + PivotedColumnsToBeInserted.ExcelColumnOrder - 1;

                                        Boolean IgnorePivotedValue = false;

                                        DataRow dr = InsertDataTable.NewRow();

                                        foreach (SSColumnMapping objColumn in lstNonFixedValueColumns)
                                        {
                                            if (objColumn.HasDefaultValue && objColumn.ColumnType == DatabaseColumnTypes.Timestamp)
                                            {
                                                continue;
                                            }

                                            iDataSaveLocation = DataSaveErrorType.RowBeforeSave;
                                            strColumnNameForErrorMessage = objColumn.SpreadsheetColumnName;
                                            ColumnType = objColumn.ColumnType.ToString();
                                            columnLength = objColumn.ColumnLength;
                                            KeyDisplayForErrorMessage = string.Join(",", objRowData.K.PrimaryKeyValue.Select(x => (Common.strForExternalKeyFormating + x.V + Common.strForExternalKeyFormating)).ToArray());
                                            y_Id_For_Msg = objRowData.K.TemporaryRowIndex.ToString();

                                            if (objColumn.DatabaseColumnName == objExportRange.PivotValueColumn)
                                            {
                                                if (PivotColumnIndexes.Contains(pivotedColumnExcelAbsoluteIndex))
                                                {
                                                    strColumnValueForErrorMessage = objRowData.C.Find(x => x.I == pivotedColumnExcelAbsoluteIndex).V;
                                                }
                                                else
                                                {
                                                    strColumnValueForErrorMessage = "";
                                                }

                                                // A blank or missing pivoted cell produces no
                                                // database row for that column.
                                                if (strColumnValueForErrorMessage.Length == 0)
                                                {
                                                    IgnorePivotedValue = true;
                                                    continue;
                                                }

                                                dr[objColumn.DatabaseColumnName] = DBUtilities.ConvertExcelValueToDataTableValue(strColumnValueForErrorMessage, objColumn, objDocSettings);
                                            }
                                            else if (objColumn.DatabaseColumnName == objExportRange.PivotKeyColumn)
                                            {
                                                dr[objColumn.DatabaseColumnName] = PivotedColumnsToBeInserted.DatabaseKey;
                                            }
                                            else if (objColumn.MappingType == MappingTypes.InsertFilterValue)
                                            {
                                                string filterValue = objDocSettings.lstLastSelectedFilterValues.Find(x => x.FilterName == objColumn.FilterName).FilterValues;

                                                if (objColumn.InsertFilterValue_Part > 0)
                                                {
                                                    List<string> filterParts = filterValue.Split(Convert.ToChar(34)).ToList();

                                                    if (filterParts.Count >= objColumn.InsertFilterValue_Part)
                                                    {
                                                        filterValue = filterParts[objColumn.InsertFilterValue_Part - 1];
                                                    }
                                                }

                                                dr[objColumn.DatabaseColumnName] = filterValue;
                                            }
                                            else if (objColumn.MappingType == MappingTypes.CreatedBy)
                                            {
                                                dr[objColumn.DatabaseColumnName] = strUserWindowsLogin;
                                            }
                                            else if (objColumn.MappingType == MappingTypes.CreatedDateTime)
                                            {
                                                dr.AddDateTimeColumn(objColumn, dtLastSaved);
                                            }
                                            else if (objColumn.MappingType == MappingTypes.ModifiedBy)
                                            {
                                                dr[objColumn.DatabaseColumnName] = strUserWindowsLogin;
                                            }
                                            else if (objColumn.MappingType == MappingTypes.ModifiedDateTime)
                                            {
                                                dr.AddDateTimeColumn(objColumn, dtLastSaved);
                                            }
                                            else if (objColumn.MappingType != MappingTypes.MapToSQLQuery)
                                            {
                                                if (objColumn.IsKeyColumn)
                                                {
                                                    // Key values are written as the raw sheet text, with
                                                    // no conversion, and rely on the DataTable's own
                                                    // type conversion.
                                                    dr[objColumn.DatabaseColumnName] = objRowData.K.PrimaryKeyValue.Find(x => x.I == objColumn.AbsoluteSheetColumnIndex).V;
                                                }
                                                else
                                                {
                                                    C value = objRowData.C.Find(x => x.I == objColumn.AbsoluteSheetColumnIndex);
                                                    dr[objColumn.DatabaseColumnName] = DBUtilities.ConvertExcelValueToDataTableValue(value.V, objColumn, objDocSettings);
                                                }
                                            }

                                            iDataSaveLocation = DataSaveErrorType.RowSaveError;
                                        }

                                        if (IgnorePivotedValue == false)
                                        {
                                            InsertDataTable.Rows.Add(dr);
                                        }
                                    }
                                }
                            }

                            if (UserHasCanceled())
                            {
                                sqlTransaction.Rollback();
                                cn.Close();
                                return new List<SSExportSetting>();
                            }
                        }

                        if (InsertDataTable.Rows.Count > 0)
                        {
                            // Sends every insert, and for identity ranges fills each DataRow's
                            // identity column from the output parameter.
                            da.Update(InsertDataTable);

                            if (objExportRange.HasIdentityColumn())
                            {
                                // Identity values are matched to sheet rows by position, so the
                                // table must hold exactly one row per inserted sheet row. Pivoted
                                // inserts, which create one row per cell, fail this check.
                                if (InsertDataTable.Rows.Count != lstInsertedRows.Count)
                                {
                                    throw new Exception(Common.strWarningPopulateIdentityColumn);
                                }

                                for (int iCounter = 0; iCounter < lstInsertedRows.Count; iCounter++)
                                {
                                    DCR Row_ = lstInsertedRows[iCounter];

                                    // Writes the generated identity into the row's key, which must
                                    // already contain a value at the identity column's sheet
                                    // index.
                                    Row_.K.PrimaryKeyValue.Find(x => x.I == iIdentityColIndex).V = InsertDataTable.Rows[iCounter][strIdentityColumnName].ToString();
                                    // The hash is cleared and rebuilt from the spreadsheet-mapped
                                    // key values in sheet order, so it reflects the new identity.
                                    Row_.K.PrimaryKeyHash = "";

                                    List<SSColumnMapping> lstPrimaryKeyColumns = lstKeyColumns.FindAll(x => x.MappingType == MappingTypes.MapToSpreadsheet);
                                    foreach (SSColumnMapping objColMap in lstPrimaryKeyColumns)
                                    {
                                        Row_.K.AddKeyToHash(Row_.K.PrimaryKeyValue.Find(x => x.I == objColMap.AbsoluteSheetColumnIndex).V);
                                    }

                                    // Rows are flagged as saved and their cell values dropped,
                                    // which keeps only the key for the caller.
                                    Row_.IP = true;
                                    Row_.C.Clear();
                                }
                            }
                        }
                    }

                    SSExportSetting objSavedRows = new SSExportSetting();
                    // Only rows flagged IP are returned, as copies made with the DCR copy
                    // constructor, and only ranges with at least one such row are listed.
                    objSavedRows.lstChangedRows = lstInsertedRows.FindAll(x => x.IP == true).ConvertAll<DCR>(x => new DCR(x));
                    objSavedRows.SSExportSettingID = Guid.Parse(objExportRange.SSExportSettingID.ToString());
                    if (objSavedRows.lstChangedRows.Count > 0)
                    {
                        lstSaved.Add(objSavedRows);
                    }
                }

                string activeStaticSheetName = objDocSettings.lstSSManagedSheetNames.GetStaticSheetName((Excel_.Worksheet)Globals.SSAddIn.Application.ActiveSheet);

                // Pre-save scripts run after every range has been written and before commit, so
                // they see the uncommitted changes and a failure undoes them.
                if (objDocSettings.DataProcessingScripts.Where(x => x.ScriptType == DataProcessingScriptType.PreSaveScript).Any(x => x.IsEnabled))
                {
                    string strScriptName = "";

                    try
                    {
                        objDocSettings.DataProcessingScripts.Where(x => x.ScriptType == DataProcessingScriptType.PreSaveScript && x.IsEnabled).ToList().ForEach(processingScript =>
                        {
                            // Stores the script name before it runs, so the catch below can name
                            // the failing script.
                            GetScript(processingScript, objDocSettings, ref strScriptName);

                            string scriptContent = processingScript.SQLQueryText;
                            // Line endings are normalised before comments are removed. This lets
                            // the comment pattern stop at each line end instead of swallowing the
                            // rest of the script.
                            scriptContent =
                                Regex.Replace(
                                    DBUtilities.InsertSQLParameterValues(scriptContent, objDocSettings.lstSSImportFilters,
                                        objDocSettings.lstLastSelectedFilterValues,
                                        objDocUser.WindowsLogin, objDocSettings.EnableMultiSelectImportFilter), @"\r\n?|\n", Environment.NewLine);

                            // Removes everything from "--" to the end of the line. This would also
                            // remove a "--" that appears inside a string literal.
                            scriptContent = Regex.Replace(scriptContent, @"\-\-.*", string.Empty);
                            // Collapses all whitespace, including newlines, into single spaces,
                            // turning the script into one line.
                            scriptContent = Regex.Replace(scriptContent, @"\s+", " ");
                            scriptContent = scriptContent.Replace(Environment.NewLine, " ");

                            string strInQuery = "";
                            scriptContent = CellParameter.InsertCellParameterValues(scriptContent, CellParameter.GetCellParametersInQuery(scriptContent, Common.strSQLCommandStart, ref strInQuery));

                            dbCommandDataProcessing.CommandText = Regex.Replace(scriptContent, "[\n\r]", " ");
                            // Each enabled pre-save script runs in turn on the shared command
                            // inside the transaction.
                            dbCommandDataProcessing.ExecuteNonQuery();
                        });
                    }
                    catch (Microsoft.Data.SqlClient.SqlException ex)
                    {
                        // Only SQL errors are handled here. They roll back, record the first SQL
                        // error plus the script name, and return an empty list; other exceptions
                        // reach the outer catch.
                        sqlTransaction.Rollback();
                        cn.Close();
                        LogHandler.LogInfoLevelHigh(ex.StackTrace, System.Reflection.MethodBase.GetCurrentMethod().Name);
                        strErrorMessage = ex.Errors[0].Message + Environment.NewLine + Environment.NewLine + "Error in data processing script '" + strScriptName + "'.";
                        AddinUtilities.HandleError(strErrorMessage, System.Reflection.MethodBase.GetCurrentMethod().Name);
                        return new List<SSExportSetting>();
                    }
                }

                // The post-save query runs only when its text is not empty.
                if (objDocSettings.PostSaveSQLSetting.SQLQueryText.Length > 0)
                {
                    string SetPositions = "";
                    string SetTables = "";

                    try
                    {
                        List<SSExportSetting> lstProcessingRanges = lstExportRangesWithData.FindAll(x => x.lstChangedRows.Count > 0);
                        // Lists the fully qualified tables of ranges that had changes. For
                        // example, two ranges give "[Db].[dbo].[A],[Db].[dbo].[B]", and the
                        // table-only list gives "[A],[B]".
                        SetPositions = string.Join(",", lstProcessingRanges.Select(x => "[" + x.MappedToDatabase + "].[" + x.MappedToSchema + "].[" + x.MappedToTable + "]").ToList());
                        SetTables = string.Join(",", lstProcessingRanges.Select(x => "[" + x.MappedToTable + "]").ToList());

                        string strCommand = DBUtilities.InsertSQLParameterValues(objDocSettings.PostSaveSQLSetting.SQLQueryText, objDocSettings.lstSSImportFilters, objDocSettings.lstLastSelectedFilterValues, objDocUser.WindowsLogin, objDocSettings.EnableMultiSelectImportFilter);
                        // Unlike the other statements, cell parameters come from the passed list,
                        // filtered to those belonging to the post-save query.
                        strCommand = CellParameter.InsertCellParameterValues(strCommand, lstCellParameters.FindAll(x => x.strSQLQyeryName == Common.PostSaveSQLQueryName));

                        // The placeholders are replaced by the table lists wrapped in the
                        // external-key format string.
                        strCommand = strCommand.Replace(Common.strSQLRangePositionAndTableForLoop, Common.strForExternalKeyFormating + SetPositions + Common.strForExternalKeyFormating);
                        strCommand = strCommand.Replace(Common.strSQLRangeTablesAndTableForLoop, Common.strForExternalKeyFormating + SetTables + Common.strForExternalKeyFormating);

                        dbCommandDataProcessing.CommandText = strCommand;
                        dbCommandDataProcessing.ExecuteNonQuery();
                    }
                    catch (Microsoft.Data.SqlClient.SqlException ex)
                    {
                        // Rolls back everything, including the range writes and pre-save scripts,
                        // and reports the first SQL error.
                        sqlTransaction.Rollback();
                        cn.Close();
                        LogHandler.LogInfoLevelHigh(ex.StackTrace, System.Reflection.MethodBase.GetCurrentMethod().Name);
                        strErrorMessage = @"'Error In Server 'Post Save Query' : '" + ex.Errors[0].Message;
                        return new List<SSExportSetting>();
                    }
                }

                // Commit happens only after every range and script has succeeded; nothing is
                // persisted before this point.
                sqlTransaction.Commit();
                cn.Close();

                strErrorMessage = "";
                return lstSaved;
            }
            catch (Exception ex)
            {
                // The connection is closed even if the rollback itself throws.
                try
                {
                    if ((sqlTransaction != null))
                        sqlTransaction.Rollback();
                }
                finally
                {
                    cn.Close();
                }

                // For row-level stages, the key display may be replaced with the values from a
                // DataTable row that carries errors.
                if (iDataSaveLocation == DataSaveErrorType.RowBeforeSave || iDataSaveLocation == DataSaveErrorType.RowSaveError || iDataSaveLocation == DataSaveErrorType.DataTableError)
                {
                    List<SSColumnMapping> lstOrderedColumnMapping = lstKeyColumns.OrderBy(x => x.AbsoluteSheetColumnIndex).ToList();

                    KeyColumns = string.Join(",", lstOrderedColumnMapping.Select(x => x.SpreadsheetColumnName).ToArray());

                    DataTable updateTableToTest = new DataTable();

                    // Chooses the table to inspect from the stage recorded when the exception was
                    // thrown.
                    switch (iDataSaveLocation)
                    {
                        case DataSaveErrorType.RowBeforeSave:
                            updateTableToTest = DeleteDataTable;
                            break;
                        case DataSaveErrorType.RowSaveError:
                            updateTableToTest = InsertDataTable;
                            break;
                        case DataSaveErrorType.DataTableError:
                            updateTableToTest = UpdateDataTable;
                            break;
                    }

                    // If the chosen table has rows with errors, the first such row supplies the
                    // key values in sheet order, with an empty entry for any key the table lacks.
                    if (updateTableToTest.GetErrors().Length != 0)
                    {
                        DataRow dataRowWithError = updateTableToTest.GetErrors()[0];
                        KeyDisplayForErrorMessage = "";
                        List<string> lstKeyColumnDataAndData = new List<string>();
                        foreach (SSColumnMapping objColumnData in lstOrderedColumnMapping)
                        {
                            int iDatabaseKeyAndDataColIndex = updateTableToTest.Columns.IndexOf(objColumnData.DatabaseColumnName);
                            lstKeyColumnDataAndData.Add(iDatabaseKeyAndDataColIndex >= 0 ? dataRowWithError[iDatabaseKeyAndDataColIndex].ToString() : "");
                        }

                        KeyDisplayForErrorMessage = string.Join(",", lstKeyColumnDataAndData);
                    }
                }

                // The full exception is logged; the user only sees the message built below.
                LogHandler.LogInfoLevelHigh("User Error: " + ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                // The message wording follows the recorded stage and includes the column, key,
                // type, length and value captured last.
                switch (iDataSaveLocation)
                {
                    case DataSaveErrorType.RowSaveError:
                        strErrorMessage = "Exception - Occured Before Executing Query. Column Name: '" + strColumnNameForErrorMessage + "' Key Columns: '" + KeyColumns + "' Key Values: '" + KeyDisplayForErrorMessage + "'. Column Type=" + ColumnType + ". Source Column Length=" + columnLength + "." + Environment.NewLine;
                        strErrorMessage = strErrorMessage + Common.strErrorInnerMsgSeperator + strColumnValueForErrorMessage + Common.strForExternalKeyFormating;
                        break;
                    case DataSaveErrorType.RowBeforeSave:
                        strErrorMessage = "Exception Occured Within Query. Spreadsheet Row Id: '" + y_Id_For_Msg + "' Column Name: '" + strColumnNameForErrorMessage + "'. Column Type=" + ColumnType + ". Source Column Length=" + columnLength + "." + Environment.NewLine;
                        strErrorMessage = strErrorMessage + Common.strErrorInnerMsgSeperator + strColumnValueForErrorMessage + Common.strForExternalKeyFormating;
                        break;
                    case DataSaveErrorType.Unknown:
                        strErrorMessage = "Exception Occured. Key Columns: '" + KeyColumns + "' Key Values: '" + KeyDisplayForErrorMessage + "'. Error: " + ex.Message;
                        break;
                    case DataSaveErrorType.PostUpdateError:
                        strErrorMessage = "Exception Occured. Key Columns: '" + KeyColumns + "' Key Values: '" + KeyDisplayForErrorMessage + "'. Error In Server 'Post Save Query' : " + ex.Message;
                        break;
                    case DataSaveErrorType.DataProcessingError:
                        strErrorMessage = "Exception Occured. Key Columns: '" + KeyColumns + "' Key Values: '" + KeyDisplayForErrorMessage + "'. Error In Server 'Data Processing Query' : " + ex.Message;
                        break;
                    default:
                        strErrorMessage = @"Error: " + ex.Message;
                        break;
                }
                // A failure returns an empty list, like a cancel; callers tell them apart by the
                // non-empty strErrorMessage.
                return new List<SSExportSetting>();
            }
        }
    }
}
