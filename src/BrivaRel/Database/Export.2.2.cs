using Microsoft.Data.SqlClient;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Reflection;

namespace BrivaRel.Database
{
    public partial class Export
    {
        /// <summary>
        /// Returns copies of inserted rows that received identity values, grouped per range. It
        /// returns an empty list on cancel, on any exception and on a failed post-save query, and
        /// also when nothing needed identity values. An empty result alone therefore does not tell
        /// success from failure; strErrorMessage is set to an empty string only after a commit.
        /// Progress delegates may be null because they are called with ?., but UserHasCanceled is
        /// invoked directly and must be supplied.
        /// </summary>
        public static List<SSExportSetting> ExportDataToDB(List<SSExportSetting> lstExportRangesWithData,
            SSPersistedDocSettings objDocSettings, ref string strErrorMessage, ref DateTime dtLastSaved,
            SSDocUser objDocUser, string strSQLPassword, Delegate SetMaxProgress, Delegate SetCurrentProgress,
            Delegate SetProgressText, Func<bool> UserHasCanceled, List<CellParameter> lstCellParameters)
        {
            // One connection and one transaction carry every range, so a rollback at any point
            // undoes the writes of all ranges, not just the current one. The connection string is
            // built from the document's stored connection settings plus the password passed in.
            SqlConnection objDBConn = new SqlConnection(objDocSettings.DatabaseConnection.GetConnectionString(strSQLPassword));
            SqlTransaction objTransaction = null;
            SqlDataAdapter objDA = null;
            SqlCommand cmdUpdate = null;
            SqlCommand cmdInsert = null;
            SqlCommand cmdUpdatePivot = null;
            SqlCommand cmdDelete = null;
            // These three tables live outside the per-range loop because the catch block inspects
            // whichever one matches failedSaveErrorType for rows with errors. dtDeleteData and
            // dtUpdate are cleared and reshaped for each range, while dtInsertData is replaced
            // with a new table per range.
            DataTable dtUpdate = new DataTable();
            DataTable dtInsertData = new DataTable();
            DataTable dtDeleteData = new DataTable();

            // The failure-context locals below are overwritten just before each step that can
            // throw, and only the catch block reads them to say which column, key, row and value
            // were in play. failedSaveErrorType starts as None, which produces the plain
            // "SSError:" message when the failure happens before any row is built, for example
            // while opening the connection.
            string strFailedColumnName = "";
            string strFailedTypeName = "";
            int iFailedLength = 0;
            string strCurrentKey = "";
            string strPrimaryKeyList = "";
            string strTemporaryRowIndex = "";
            string strFailedValue = "";
            DataSaveErrorType failedSaveErrorType = DataSaveErrorType.None;

            // Reassigned for every range, so after a failure the catch sees the key and filter
            // columns of the range that was being processed.
            List<SSColumnMapping> lstSortedPKColumns = new List<SSColumnMapping>();
            List<SSColumnMapping> lstFilterColumns = new List<SSColumnMapping>();
            // Sum of changed rows over all ranges, passed once to SetMaxProgress as the progress
            // maximum before any range is written.
            int intTotalPercentage = 0;

            List<SSExportSetting> lstOutput = new List<SSExportSetting>();

            // Runs after the adapter updates rows. It passes 1 when the command's UpdatedRowSource
            // is OutputParameters and 0 otherwise. All three adapter commands are set to
            // OutputParameters below, so for them it passes 1. The null-conditional call lets
            // callers omit the progress delegate.
            void rowUpdatedEventHandler(object sender, SqlRowUpdatedEventArgs args)
            {
                SetCurrentProgress?.DynamicInvoke(args.Command.UpdatedRowSource == UpdateRowSource.OutputParameters ? 1 : 0);
            }

            try
            {
                // Each command below is created on this transaction, because SqlClient refuses to
                // run a command on a connection that has a pending local transaction unless the
                // command is enlisted in it.
                objDBConn.Open();
                objTransaction = objDBConn.BeginTransaction();

                // The four commands start with empty text; each range rewrites CommandText and
                // Parameters before use. cmdUpdatePivot is only run for the post-save query. All
                // four share the configured execution timeout.
                cmdUpdate = new SqlCommand("", objDBConn, objTransaction);
                cmdUpdate.CommandTimeout = objDocSettings.DatabaseConnection.iExecutionTimeout;
                cmdInsert = new SqlCommand("", objDBConn, objTransaction);
                cmdInsert.CommandTimeout = objDocSettings.DatabaseConnection.iExecutionTimeout;
                cmdDelete = new SqlCommand("", objDBConn, objTransaction);
                cmdDelete.CommandTimeout = objDocSettings.DatabaseConnection.iExecutionTimeout;
                cmdUpdatePivot = new SqlCommand("", objDBConn, objTransaction);
                cmdUpdatePivot.CommandTimeout = objDocSettings.DatabaseConnection.iExecutionTimeout;

                // One adapter serves deletes, updates and inserts. The command it runs for a
                // DataRow depends on the row's state (Deleted, Modified or Added), which is why
                // the code below sets those states explicitly. UpdateBatchSize sets how many rows
                // go to the server per round trip.
                objDA = new SqlDataAdapter();
                objDA.UpdateBatchSize = Common.SQLBatchSize;
                objDA.RowUpdated += rowUpdatedEventHandler;
                objDA.UpdateCommand = cmdUpdate;
                objDA.InsertCommand = cmdInsert;
                objDA.DeleteCommand = cmdDelete;
                // OutputParameters makes the adapter copy output parameter values back into the
                // DataRow after execution, which is how @NewIdentity reaches dtInsertData. ADO.NET
                // batching also accepts only None or OutputParameters for these commands, so
                // another value would break batched updates.
                objDA.UpdateCommand.UpdatedRowSource = UpdateRowSource.OutputParameters;
                objDA.InsertCommand.UpdatedRowSource = UpdateRowSource.OutputParameters;
                objDA.DeleteCommand.UpdatedRowSource = UpdateRowSource.OutputParameters;

                // Taken once per export and returned through ref, so every UpdatedDate and
                // InsertedDate value written by this call carries the same timestamp.
                dtLastSaved = DateTime.Now;

                foreach (SSExportSetting objExportRange in lstExportRangesWithData)
                    intTotalPercentage += objExportRange.lstChangedRows.Count;

                SetMaxProgress?.DynamicInvoke(intTotalPercentage);

                foreach (SSExportSetting objExportRange in lstExportRangesWithData)
                {
                    // Key columns in sheet order. This order sets the order of the WHERE
                    // conditions, of the key hash rebuilt after identity inserts, and of the PK
                    // list shown in error messages.
                    lstSortedPKColumns = objExportRange.lstColumnMapping.FindAll(x => x.IsKeyColumn).OrderBy(x => x.AbsoluteSheetColumnIndex).ToList();
                    // Key columns whose values come from the user's last selected import filter
                    // rather than from the row's cells.
                    lstFilterColumns = objExportRange.lstColumnMapping.FindAll(x => x.IsKeyColumn && x.MappingType == MappingTypes.FilterColumn);

                    List<DCR> lstUpdatedRows = objExportRange.lstChangedRows.FindAll(x => x.M);
                    List<DCR> lstDeletedRows = objExportRange.lstChangedRows.FindAll(x => x.D);
                    List<DCR> lstInsertedRows = objExportRange.lstChangedRows.FindAll(x => x.I);
                    List<DCR> lstNewPivotedRows = new List<DCR>();

                    // Comma list of spreadsheet key column names, for example "Id,Code". It is
                    // used only in error messages.
                    strPrimaryKeyList = string.Join(",", lstSortedPKColumns.Select(x => x.SpreadsheetColumnName).ToArray());

                    int firstPivotedColumnAbsoluteExcelIndex = 0;
                    int lastPivotedColumnAbsoluteExcelIndex = 0;

                    SSColumnMapping pivotKeyColMap = null;
                    SSColumnMapping pivotValueColMap = null;

                    if (objExportRange.HasPivotedColumns())
                    {
                        // Both mappings are looked up by database column name against the range's
                        // pivot settings. The pivot code below dereferences them without a null
                        // check, so a pivoted range needs both mappings present.
                        pivotValueColMap = objExportRange.lstColumnMapping.Find(x => x.DatabaseColumnName == objExportRange.PivotValueColumn);
                        pivotKeyColMap = objExportRange.lstColumnMapping.Find(x => x.DatabaseColumnName == objExportRange.PivotKeyColumn);

                        // The pivoted sheet columns are contiguous and start at the pivot value
                        // column's sheet index. Example: a value column at index 5 with 4 pivoted
                        // columns gives the range 5 to 8. That range later splits each row's
                        // changed indexes into pivoted and non-pivoted ones.
                        firstPivotedColumnAbsoluteExcelIndex = pivotValueColMap.AbsoluteSheetColumnIndex;
                        lastPivotedColumnAbsoluteExcelIndex = firstPivotedColumnAbsoluteExcelIndex + objExportRange.lstPivotedColumns.Count - 1;

                        // A row returned here moves into the insert list only when the same key
                        // hash is being updated and is not already being deleted or inserted. It
                        // is also kept in lstNewPivotedRows, so the DummyRows update pass skips
                        // the cells this row will insert.
                        foreach (DCR dcrPivotedRow in Metadata.GetNewPivotedValuesToInsert(objExportRange, objDocSettings, strSQLPassword))
                            if (lstUpdatedRows.Find(x => x.K.PrimaryKeyHash == dcrPivotedRow.K.PrimaryKeyHash) != null
                                && lstDeletedRows.Find(x => x.K.PrimaryKeyHash == dcrPivotedRow.K.PrimaryKeyHash) == null
                                && lstInsertedRows.Find(x => x.K.PrimaryKeyHash == dcrPivotedRow.K.PrimaryKeyHash) == null)
                            {
                                lstInsertedRows.Add(dcrPivotedRow);
                                lstNewPivotedRows.Add(dcrPivotedRow);
                            }

                    }

                    /////////// Delete Data
                    if (lstDeletedRows.Count > 0)
                    {
                        // Parameters, rows and columns are all reset because the previous range
                        // may have used a different table and different key columns.
                        cmdDelete.Parameters.Clear();
                        dtDeleteData.Clear();
                        dtDeleteData.Columns.Clear();
                        dtDeleteData.TableName = objExportRange.MappedToTable;

                        string strDeleteQuery = $"DELETE FROM [{objExportRange.MappedToDatabase}].[{objExportRange.MappedToSchema}].[{objExportRange.MappedToTable}]{Environment.NewLine}";
                        strDeleteQuery += " WHERE ";

                        foreach (SSColumnMapping objCMColumn in lstSortedPKColumns)
                        {
                            if (objCMColumn.MappingType == MappingTypes.PhysicalColumn)
                            {
                                // Physical key parameters are named by sheet index; index 3 gives
                                // @ plus Common.OldValuePrefix plus 3. SourceColumn and the
                                // DataTable column both use the database column name, and that
                                // shared name is how the adapter reads each row's value into the
                                // parameter.
                                strDeleteQuery += $"[{objCMColumn.DatabaseColumnName}] = @{Common.OldValuePrefix}{objCMColumn.AbsoluteSheetColumnIndex}";
                                cmdDelete.Parameters.Add(new SqlParameter($"@{Common.OldValuePrefix}{objCMColumn.AbsoluteSheetColumnIndex}",
                                    DBUtilities.GetSqlDbTypeFromString(objCMColumn.ColumnType.ToString()))).SourceColumn = objCMColumn.DatabaseColumnName;
                                dtDeleteData.Columns.Add(objCMColumn.DatabaseColumnName, objCMColumn.GetDotNetType());
                            }
                            else if (objCMColumn.MappingType == MappingTypes.PivotKey)
                            {
                                // A pivot key column gets no condition here. continue also skips
                                // the AND joiner below, so this column adds nothing to the clause.
                                continue;
                            }
                            else if (objCMColumn.MappingType == MappingTypes.FilterColumn)
                            {
                                // Spaces in the filter name become underscores so the name is one
                                // parameter token. Example: filter "Sales Region" gives
                                // @FilterKeySales_Region, compared against the filter column's
                                // database name.
                                string strPKColInsertedFilterValue = $"@FilterKey{objCMColumn.FilterName.Replace(" ", "_")}";
                                strDeleteQuery += $"[{objCMColumn.DatabaseColumnName}] = {strPKColInsertedFilterValue}";
                                cmdDelete.Parameters.Add(new SqlParameter(strPKColInsertedFilterValue, DBUtilities.GetSqlDbTypeFromString(objCMColumn.ColumnType.ToString()))).SourceColumn = objCMColumn.DatabaseColumnName;
                                dtDeleteData.Columns.Add(objCMColumn.DatabaseColumnName, objCMColumn.GetDotNetType());
                            }
                            else if (objCMColumn.MappingType == MappingTypes.CellQuery)
                            {
                                string strCellQueryError = "";
                                // The cell query's SQL text is placed inline as the compared
                                // value. Filter and cell-parameter substitution then runs over the
                                // whole DELETE text built so far, not just this fragment.
                                strDeleteQuery += $"[{objCMColumn.DatabaseColumnName}] = {objCMColumn.MappedToSQLQuery}";
                                strDeleteQuery = DBUtilities.InsertSQLParameterValues(strDeleteQuery, objDocSettings.lstSSImportFilters, objDocSettings.lstLastSelectedFilterValues, AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin, objDocSettings.EnableMultiSelectImportFilter);
                                strDeleteQuery = CellParameter.InsertCellParameterValues(strDeleteQuery, CellParameter.GetCellParametersInQuery(strDeleteQuery, Common.SelectDataSectionSQLQueryName, ref strCellQueryError));
                            }
                            else
                            {
                                // Any other mapping type cannot serve as a key. The outer catch
                                // rewrites strErrorMessage, but this text still reaches the caller
                                // through the exception's Message.
                                strErrorMessage = $"Cannot use {objCMColumn.DatabaseColumnName} as a primary key column.";
                                throw new Exception(strErrorMessage);
                            }

                            // AND goes between conditions and never after the last key. Example:
                            // keys A then B give "[A] = … AND" on one line and "[B] = …" on the
                            // next.
                            if (lstSortedPKColumns.IndexOf(objCMColumn) != lstSortedPKColumns.Count - 1)
                                strDeleteQuery += " AND" + Environment.NewLine;
                        }

                        cmdDelete.CommandText = strDeleteQuery;

                        // Only physical key columns take values from the row's stored key cells.
                        // Filter keys are filled from the filter selection, and cell-query keys
                        // carry no row value because their SQL is inline.
                        List<SSColumnMapping> lstKeyColumns = lstSortedPKColumns.FindAll(x => x.MappingType == MappingTypes.PhysicalColumn).ToList();

                        foreach (DCR dcrDelete in lstDeletedRows)
                        {
                            // Both branches build the same DataRow and differ only in the error
                            // type they record. DeletePivotData is not one of the types the catch
                            // handles by name, so a failed pivoted delete gets the plain
                            // "SSError:" message.
                            if (!objExportRange.HasPivotedColumns())
                            {
                                DataRow dr = dtDeleteData.NewRow();

                                foreach (SSColumnMapping objKeyColumn in lstKeyColumns)
                                {
                                    // Key values come from K.PrimaryKeyValue, found by sheet
                                    // index, rather than from the row's cells C. Each is converted
                                    // to the column's .NET type using the cell's F value.
                                    C modOrigPrimaryKeyValue = dcrDelete.K.PrimaryKeyValue.Find(x => x.I == objKeyColumn.AbsoluteSheetColumnIndex);
                                    dr[objKeyColumn.DatabaseColumnName] = DBUtilities.ConvertExcelValueToDataTableValue(modOrigPrimaryKeyValue.V, modOrigPrimaryKeyValue.F,
                                        objKeyColumn, objDocSettings);
                                }

                                foreach (SSColumnMapping objFilterKeyColumn in lstFilterColumns)
                                {
                                    // Takes the last selected values for this filter column,
                                    // optionally cut down to one comma-separated part. Example:
                                    // "A,B,C" with InsertFilterValue_Part 2 gives "B". With Part 4
                                    // there are only 3 parts, so the whole "A,B,C" is kept. Part 0
                                    // always keeps the whole string.
                                    string strFilterToUse = objDocSettings.lstLastSelectedFilterValues.Find(x => x.ColumnNumber == objFilterKeyColumn.FilterColumnNumber).FilterValues;
                                    if (objFilterKeyColumn.InsertFilterValue_Part > 0)
                                    {
                                        List<string> singleParts = strFilterToUse.Split(',').ToList();
                                        if (singleParts.Count >= objFilterKeyColumn.InsertFilterValue_Part) // so that if the number of filters changes from n to < 3n, it doesn't break
                                            strFilterToUse = singleParts[objFilterKeyColumn.InsertFilterValue_Part - 1];
                                    }

                                    dr[objFilterKeyColumn.DatabaseColumnName] = strFilterToUse;
                                }

                                // Set before the row is added and not changed again before the
                                // adapter call. A failure in the Update below is therefore still
                                // reported as DeleteData, which lets the catch search dtDeleteData
                                // for rows with errors. The key is shown as quoted values, for
                                // example "1","X".
                                failedSaveErrorType = DataSaveErrorType.DeleteData;
                                strCurrentKey = string.Join(",", dcrDelete.K.PrimaryKeyValue.Select(x => $@"""{x.V}""").ToArray());
                                strFailedValue = "";
                                dtDeleteData.Rows.Add(dr);
                            }
                            else
                            {
                                DataRow dr = dtDeleteData.NewRow();

                                foreach (SSColumnMapping objKeyColumn in lstKeyColumns)
                                {
                                    C modOrigPrimaryKeyValue = dcrDelete.K.PrimaryKeyValue.Find(x => x.I == objKeyColumn.AbsoluteSheetColumnIndex);
                                    dr[objKeyColumn.DatabaseColumnName] = DBUtilities.ConvertExcelValueToDataTableValue(modOrigPrimaryKeyValue.V, modOrigPrimaryKeyValue.F,
                                        objKeyColumn, objDocSettings);
                                }

                                foreach (SSColumnMapping objFilterKeyColumn in lstFilterColumns)
                                {
                                    string strFilterToUse = objDocSettings.lstLastSelectedFilterValues.Find(x => x.ColumnNumber == objFilterKeyColumn.FilterColumnNumber).FilterValues;
                                    if (objFilterKeyColumn.InsertFilterValue_Part > 0)
                                    {
                                        List<string> singleParts = strFilterToUse.Split(',').ToList();
                                        if (singleParts.Count >= objFilterKeyColumn.InsertFilterValue_Part) // so that if the number of filters changes from n to < 3n, it doesn't break
                                            strFilterToUse = singleParts[objFilterKeyColumn.InsertFilterValue_Part - 1];
                                    }

                                    dr[objFilterKeyColumn.DatabaseColumnName] = strFilterToUse;
                                }

                                failedSaveErrorType = DataSaveErrorType.DeletePivotData;
                                strCurrentKey = string.Join(",", dcrDelete.K.PrimaryKeyValue.Select(x => $@"""{x.V}""").ToArray());
                                strFailedValue = "";
                                dtDeleteData.Rows.Add(dr);
                            }

                            // Cancellation is checked after each deleted row. It rolls back
                            // everything written so far for all ranges, closes the connection and
                            // returns an empty list, leaving strErrorMessage as it was.
                            if (UserHasCanceled.Invoke())
                            {
                                objTransaction.Rollback();
                                objDBConn.Close();
                                return new List<SSExportSetting>();
                            }
                        }

                        // Rows added with Rows.Add are in the Added state, and calling Delete on
                        // an Added row removes it from the table instead of marking it.
                        // AcceptChanges first makes them Unchanged, so Delete marks each one
                        // Deleted and the adapter sends it to DeleteCommand.
                        dtDeleteData.AcceptChanges();

                        int intCount = dtDeleteData.Rows.Count;
                        for (int i = 0; i < intCount; i++)
                        {
                            dtDeleteData.Rows[i].Delete();
                        }

                        // One Update call sends every deleted row of this range, in batches of
                        // UpdateBatchSize, inside the shared transaction.
                        int intResult = objDA.Update(dtDeleteData);
                    }

                    /////////// Update Data
                    if (lstUpdatedRows.Count > 0)
                    {
                        // SET fragments are kept per mapping type and joined later. The set of
                        // changed physical columns differs from row to row, while the other
                        // fragments stay fixed for the whole range.
                        string strUpdateQuery = "";
                        string strFilterChangedColumns = "";
                        string strCellQueryColumns = "";
                        string strUpdatedByColumn = "";
                        string strUpdatedDateColumn = "";
                        string strLiteralChangedColumns = "";
                        string strWhereClause = "";
                        string updatedByUser = objDocUser.WindowsLogin;
                        SSColumnMapping updatedByColMapping = null;
                        SSColumnMapping updatedDateColMapping = null;
                        // Maps a physical column's sheet index to its "[Col] = @NewValueN"
                        // fragment. It is built once, and each group of rows then picks only the
                        // fragments of its changed columns.
                        Dictionary<int, string> dictPhysicalSetColumns = new Dictionary<int, string>();

                        // Clear removes rows only; the columns are rebuilt whenever a new group of
                        // rows starts.
                        cmdUpdate.Parameters.Clear();
                        dtUpdate.Clear();
                        dtUpdate.TableName = objExportRange.MappedToTable;

                        List<SSColumnMapping> lstNonKeyColumns = objExportRange.lstColumnMapping.FindAll(x => !x.IsKeyColumn);
                        List<SSColumnMapping> lstPhysicalChangedColumns = lstNonKeyColumns.FindAll(x => x.MappingType == MappingTypes.PhysicalColumn);
                        List<int> lstPhysicalAbsColIndx = lstPhysicalChangedColumns.Select(x => x.AbsoluteSheetColumnIndex).ToList();
                        List<SSColumnMapping> lstPhysicalColumns = lstSortedPKColumns.FindAll(x => x.MappingType == MappingTypes.PhysicalColumn);
                        // All filter mappings, key and non-key. They supply DataTable columns for
                        // both the @Filter… SET parameters and the @FilterKey… WHERE parameters,
                        // because both bind by database column name.
                        List<SSColumnMapping> lstFilterChangedColumns = objExportRange.lstColumnMapping.FindAll(x => x.MappingType == MappingTypes.FilterColumn);

                        strUpdateQuery = $"UPDATE [{objExportRange.MappedToDatabase}].[{objExportRange.MappedToSchema}].[{objExportRange.MappedToTable}]" +
                            $"{Environment.NewLine}SET ";

                        foreach (SSColumnMapping objCMColumn in lstNonKeyColumns)
                        {
                            switch (objCMColumn.MappingType)
                            {
                                case MappingTypes.PhysicalColumn:
                                    // Every physical non-key column gets a parameter up front with
                                    // an empty value but no SourceColumn. SourceColumn is assigned
                                    // only while the column is part of the current group's SET
                                    // clause. Parameters whose fragments are not in the text stay
                                    // in the collection without being referenced by the SQL.
                                    string strNewValueParameter = $"@NewValue{objCMColumn.AbsoluteSheetColumnIndex}";
                                    DBUtilities.SetEmptyParameterValue(cmdUpdate.Parameters.Add(new SqlParameter(strNewValueParameter, DBUtilities.GetSqlDbTypeFromString(objCMColumn.ColumnType.ToString()))));
                                    dictPhysicalSetColumns.Add(objCMColumn.AbsoluteSheetColumnIndex, $"[{objCMColumn.DatabaseColumnName}] = {strNewValueParameter}");
                                    break;
                                case MappingTypes.FilterColumn:
                                    // Example: filter "Sales Region" gives "[RegionCol] =
                                    // @FilterSales_Region". Several filter fragments are joined
                                    // with commas.
                                    string strInsertFilterValuePart = $"@Filter{objCMColumn.FilterName.Replace(" ", "_")}";
                                    if (strFilterChangedColumns.Length > 0)
                                        strFilterChangedColumns += ", ";
                                    strFilterChangedColumns += $"[{objCMColumn.DatabaseColumnName}] = {strInsertFilterValuePart}";
                                    cmdUpdate.Parameters.Add(new SqlParameter(strInsertFilterValuePart, DBUtilities.GetSqlDbTypeFromString(objCMColumn.ColumnType.ToString())));
                                    cmdUpdate.Parameters[strInsertFilterValuePart].SourceColumn = objCMColumn.DatabaseColumnName;
                                    break;
                                // The parameter name is fixed. In each row this column receives
                                // the export user's Windows login.
                                case MappingTypes.UpdatedBy:
                                    updatedByColMapping = objCMColumn;
                                    string strUpdatedByParameter = "@UpdatedBy";
                                    strUpdatedByColumn += $"[{objCMColumn.DatabaseColumnName}] = {strUpdatedByParameter}";
                                    cmdUpdate.Parameters.Add(new SqlParameter(strUpdatedByParameter, DBUtilities.GetSqlDbTypeFromString(objCMColumn.ColumnType.ToString())));
                                    cmdUpdate.Parameters[strUpdatedByParameter].SourceColumn = objCMColumn.DatabaseColumnName;
                                    break;
                                // The parameter is named from Common.ModifiedDatePropName. Each
                                // row's value is dtLastSaved, written by AddDateTimeColumn.
                                case MappingTypes.UpdatedDate:
                                    updatedDateColMapping = objCMColumn;
                                    string strUpdatedDateParameter = $"@{Common.ModifiedDatePropName}";
                                    strUpdatedDateColumn += $"[{objCMColumn.DatabaseColumnName}] = {strUpdatedDateParameter}";
                                    cmdUpdate.Parameters.Add(new SqlParameter(strUpdatedDateParameter, DBUtilities.GetSqlDbTypeFromString(objCMColumn.ColumnType.ToString())));
                                    cmdUpdate.Parameters[strUpdatedDateParameter].SourceColumn = objCMColumn.DatabaseColumnName;
                                    break;
                                // Literal mappings are written as NULL in every updated row; they
                                // get no parameter and no DataTable column in the update.
                                case MappingTypes.Literal:
                                    if (strLiteralChangedColumns.Length > 0)
                                        strLiteralChangedColumns += ", ";
                                    strLiteralChangedColumns += $"[{objCMColumn.DatabaseColumnName}] = NULL";
                                    break;
                                // The cell query's SQL is inlined as the new value. Parameter
                                // substitution runs over the whole accumulated strCellQueryColumns
                                // each time another cell-query column is added.
                                case MappingTypes.CellQuery:
                                    string strCellQueryError = "";
                                    if (strCellQueryColumns.Length > 0)
                                        strCellQueryColumns += ", ";
                                    strCellQueryColumns += $"[{objCMColumn.DatabaseColumnName}] = {objCMColumn.MappedToSQLQuery}";
                                    strCellQueryColumns = DBUtilities.InsertSQLParameterValues(strCellQueryColumns, objDocSettings.lstSSImportFilters, objDocSettings.lstLastSelectedFilterValues, AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin, objDocSettings.EnableMultiSelectImportFilter);
                                    strCellQueryColumns = CellParameter.InsertCellParameterValues(strCellQueryColumns, CellParameter.GetCellParametersInQuery(strCellQueryColumns, Common.SelectDataSectionSQLQueryName, ref strCellQueryError));
                                    break;
                                // Other non-key mapping types, such as InsertedBy, InsertedDate,
                                // PivotKey and Empty, contribute nothing to the UPDATE.
                                default:
                                    break;
                            }
                        }

                        // The WHERE clause is the same for every row of the range. It matches the
                        // stored key values through @<OldValuePrefix>N parameters, the filter
                        // selection through @FilterKey… parameters, and cell-query keys through
                        // inline SQL. Pivot key columns are left out; the DummyRows pass adds its
                        // own pivot key condition.
                        strWhereClause += " WHERE ";
                        foreach (SSColumnMapping sortedPKColumn in lstSortedPKColumns)
                        {
                            if (sortedPKColumn.MappingType == MappingTypes.PhysicalColumn)
                            {
                                strWhereClause += $"[{sortedPKColumn.DatabaseColumnName}] = @{Common.OldValuePrefix}{sortedPKColumn.AbsoluteSheetColumnIndex}";
                                cmdUpdate.Parameters.Add(new SqlParameter($"@{Common.OldValuePrefix}{sortedPKColumn.AbsoluteSheetColumnIndex}",
                                    DBUtilities.GetSqlDbTypeFromString(sortedPKColumn.ColumnType.ToString()))).SourceColumn = sortedPKColumn.DatabaseColumnName;
                            }
                            else if (sortedPKColumn.MappingType != MappingTypes.PivotKey)
                            {
                                if (sortedPKColumn.MappingType == MappingTypes.FilterColumn)
                                {
                                    string strFilterKeyParameter = $"@FilterKey{sortedPKColumn.FilterName.Replace(" ", "_")}";
                                    strWhereClause += $"[{sortedPKColumn.DatabaseColumnName}] = {strFilterKeyParameter}";
                                    cmdUpdate.Parameters.Add(new SqlParameter(strFilterKeyParameter, DBUtilities.GetSqlDbTypeFromString(sortedPKColumn.ColumnType.ToString())));
                                    cmdUpdate.Parameters[strFilterKeyParameter].SourceColumn = sortedPKColumn.DatabaseColumnName;
                                }
                                else if (sortedPKColumn.MappingType == MappingTypes.CellQuery)
                                {
                                    string strCellQueryError = "";
                                    strWhereClause += $"[{sortedPKColumn.DatabaseColumnName}] = {sortedPKColumn.MappedToSQLQuery}";
                                    strWhereClause = DBUtilities.InsertSQLParameterValues(strWhereClause, objDocSettings.lstSSImportFilters, objDocSettings.lstLastSelectedFilterValues, AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin, objDocSettings.EnableMultiSelectImportFilter);
                                    strWhereClause = CellParameter.InsertCellParameterValues(strWhereClause, CellParameter.GetCellParametersInQuery(strWhereClause, Common.SelectDataSectionSQLQueryName, ref strCellQueryError));
                                }
                                else
                                {
                                    strErrorMessage = $"Cannot use {sortedPKColumn.DatabaseColumnName} as a primary key column.";
                                    throw new Exception(strErrorMessage);
                                }
                            }

                            // The AND joiner is skipped for pivot key columns and after the last
                            // key in the list.
                            if (sortedPKColumn.MappingType != MappingTypes.PivotKey && lstSortedPKColumns.IndexOf(sortedPKColumn) != lstSortedPKColumns.Count - 1)
                                strWhereClause += " AND" + Environment.NewLine;
                        }

                        // Rows are grouped by their changed-column list UCI, because that list
                        // decides both the SET text and the DataTable shape. Starting a new group
                        // flushes the pending rows first. Example: UCI [3,5], [3,5], [4] gives two
                        // adapter calls, and [3], [4], [3] gives three, because only consecutive
                        // rows are compared.
                        List<int> lstPreviousRowChangedIndexes = new List<int>();
                        List<SSColumnMapping> lstUpdatedColumns = new List<SSColumnMapping>();

                        if (!objExportRange.HasPivotedColumns())
                        {
                            foreach (DCR objDcrCurrentRow in lstUpdatedRows)
                            {
                                string strSetColumns = "";
                                strCurrentKey = string.Join(",", objDcrCurrentRow.K.PrimaryKeyValue.Select(x => $@"""{x.V}""").ToArray());
                                strTemporaryRowIndex = objDcrCurrentRow.K.TemporaryRowIndex.ToString();
                                List<int> lstCurrentRowChangedIndexes = objDcrCurrentRow.UCI;

                                // SequenceEqual is order-sensitive, so [3,5] followed by [5,3]
                                // also starts a new group.
                                if (!lstPreviousRowChangedIndexes.SequenceEqual(lstCurrentRowChangedIndexes))
                                {
                                    // only changed columns will be updated
                                    lstUpdatedColumns = lstPhysicalChangedColumns.FindAll(x => lstCurrentRowChangedIndexes.Contains(x.AbsoluteSheetColumnIndex));

                                    // Assigning column 0 to itself after AcceptChanges moves each
                                    // row from Unchanged to Modified, so the adapter sends it to
                                    // UpdateCommand; left as Added, the rows would go to
                                    // InsertCommand. The flush runs before CommandText is rebuilt,
                                    // so the pending rows still run with their own group's SET
                                    // text.
                                    if (dtUpdate.Rows.Count > 0) // Calling Update
                                    {
                                        dtUpdate.AcceptChanges();
                                        int rowCnt = dtUpdate.Rows.Count;
                                        for (int i = 0; i < rowCnt; i++)
                                        {
                                            dtUpdate.Rows[i][0] = dtUpdate.Rows[i][0];
                                        }
                                        int intResult = objDA.Update(dtUpdate);

                                        dtUpdate.Rows.Clear();
                                        dtUpdate.Columns.Clear();
                                    }

                                    // Clear Old Parameter value set
                                    foreach (int intPreviousIndex in lstPreviousRowChangedIndexes)
                                    {
                                        // Unbinds the previous group's @NewValue parameters so
                                        // they stop pointing at columns the new table shape may
                                        // lack. Only physical indexes are touched, because UCI can
                                        // hold indexes that have no @NewValue parameter, and the
                                        // collection's name indexer throws for an unknown name.
                                        if (lstPhysicalAbsColIndx.Contains(intPreviousIndex))
                                        {
                                            cmdUpdate.Parameters[$"@NewValue{intPreviousIndex}"].SourceColumn = "";
                                        }
                                    }

                                    lstPreviousRowChangedIndexes = lstCurrentRowChangedIndexes;
                                    // Filter key columns are skipped here because every filter
                                    // column is added below from lstFilterChangedColumns. Adding
                                    // the same column name twice would throw
                                    // DuplicateNameException.
                                    foreach (SSColumnMapping objCMColumn in lstSortedPKColumns)
                                    {
                                        if (objCMColumn.MappingType != MappingTypes.FilterColumn)
                                        {
                                            dtUpdate.Columns.Add(objCMColumn.DatabaseColumnName, objCMColumn.GetDotNetType());
                                        }
                                    }

                                    // Example: changed physical columns at sheet indexes 3 and 5
                                    // give "[ColA] = @NewValue3, [ColB] = @NewValue5". Each also
                                    // gets a matching DataTable column and SourceColumn.
                                    foreach (SSColumnMapping objUpdatedColumn in lstUpdatedColumns)
                                    {
                                        strSetColumns += dictPhysicalSetColumns[objUpdatedColumn.AbsoluteSheetColumnIndex];
                                        if (objUpdatedColumn != lstUpdatedColumns.Last()) strSetColumns += ", ";
                                        dtUpdate.Columns.Add(objUpdatedColumn.DatabaseColumnName, objUpdatedColumn.GetDotNetType());
                                        cmdUpdate.Parameters[$"@NewValue{objUpdatedColumn.AbsoluteSheetColumnIndex}"].SourceColumn = objUpdatedColumn.DatabaseColumnName;
                                    }

                                    if (updatedByColMapping != null)
                                        dtUpdate.Columns.Add(updatedByColMapping.DatabaseColumnName, updatedByColMapping.GetDotNetType());
                                    if (updatedDateColMapping != null)
                                        dtUpdate.Columns.Add(updatedDateColMapping.DatabaseColumnName, updatedDateColMapping.GetDotNetType());

                                    foreach (SSColumnMapping objFilterColumn in lstFilterChangedColumns)
                                        dtUpdate.Columns.Add(objFilterColumn.DatabaseColumnName, objFilterColumn.GetDotNetType());

                                    bool hasSetColumns = strSetColumns.Length > 0;
                                    bool hasFilterColumns = strFilterChangedColumns.Length > 0;
                                    bool hasCellQueryColumns = strCellQueryColumns.Length > 0;
                                    bool hasUpdatedByColumn = strUpdatedByColumn.Length > 0;
                                    bool hasUpdatedDateColumn = strUpdatedDateColumn.Length > 0;
                                    bool hasLiteralColumns = strLiteralChangedColumns.Length > 0;

                                    // Fragments are joined in the order set columns, filters, cell
                                    // queries, updated-by, literals, updated-date. A comma is
                                    // placed only when the fragment before it is non-empty and
                                    // some later one is too. Example: only set columns and the
                                    // updated-date column give "SET [A] = @NewValue3, [D] = @…"
                                    // followed by the WHERE clause.
                                    cmdUpdate.CommandText = strUpdateQuery +
                                        strSetColumns +
                                        (hasSetColumns && (hasCellQueryColumns || hasFilterColumns || hasUpdatedByColumn || hasUpdatedDateColumn || hasLiteralColumns) ? ", " : "") +
                                        strFilterChangedColumns +
                                        (hasFilterColumns && (hasCellQueryColumns || hasUpdatedByColumn || hasUpdatedDateColumn || hasLiteralColumns) ? ", " : "") +
                                        strCellQueryColumns +
                                        (hasCellQueryColumns && (hasUpdatedByColumn || hasUpdatedDateColumn || hasLiteralColumns) ? ", " : "") +
                                        strUpdatedByColumn +
                                        (hasUpdatedByColumn && (hasLiteralColumns || hasUpdatedDateColumn) ? ", " : "") +
                                        strLiteralChangedColumns +
                                        (hasLiteralColumns && hasUpdatedDateColumn ? ", " : "") +
                                        strUpdatedDateColumn +
                                        strWhereClause;
                                }

                                // The WHERE parameters take their values from the row's stored
                                // keys K rather than from the current cells.
                                DataRow drUpdate = dtUpdate.NewRow();
                                foreach (SSColumnMapping objPKColumn in lstPhysicalColumns) // row data for wher clause
                                {
                                    C modOrigPrimaryKeyValue = objDcrCurrentRow.K.PrimaryKeyValue.Find(x => x.I == objPKColumn.AbsoluteSheetColumnIndex);
                                    drUpdate[objPKColumn.DatabaseColumnName] = DBUtilities.ConvertExcelValueToDataTableValue(modOrigPrimaryKeyValue.V, modOrigPrimaryKeyValue.F,
                                        objPKColumn, objDocSettings);
                                }

                                // The error type switches to UpdatedData around each conversion
                                // and back to UpdatedRow after it. A conversion failure is then
                                // reported with column, type, length and value, while a later
                                // failure in the adapter is reported with the key only.
                                foreach (SSColumnMapping objUpdatedColumn in lstUpdatedColumns) // row data for updated values
                                {
                                    failedSaveErrorType = DataSaveErrorType.UpdatedData;
                                    strFailedColumnName = objUpdatedColumn.SpreadsheetColumnName;
                                    strFailedTypeName = objUpdatedColumn.ColumnType.ToString();
                                    iFailedLength = objUpdatedColumn.ColumnLength;

                                    C currentValue = objDcrCurrentRow.C.Find(x => x.I == objUpdatedColumn.AbsoluteSheetColumnIndex);
                                    strFailedValue = currentValue.V;
                                    drUpdate[objUpdatedColumn.DatabaseColumnName] = DBUtilities.ConvertExcelValueToDataTableValue(currentValue.V, currentValue.F,
                                        objUpdatedColumn, objDocSettings);
                                    failedSaveErrorType = DataSaveErrorType.UpdatedRow;
                                }

                                // Both audit columns are filled for every row, with the export
                                // user's login and the shared dtLastSaved.
                                if (updatedByColMapping != null)
                                    drUpdate[updatedByColMapping.DatabaseColumnName] = updatedByUser;
                                if (updatedDateColMapping != null)
                                    drUpdate.AddDateTimeColumn(updatedDateColMapping, dtLastSaved);

                                foreach (SSColumnMapping objFilterColumn in lstFilterChangedColumns) //filter columns
                                {
                                    string strFilterToUse = objDocSettings.lstLastSelectedFilterValues.Find(x => x.ColumnNumber == objFilterColumn.FilterColumnNumber).FilterValues;
                                    if (objFilterColumn.InsertFilterValue_Part > 0)
                                    {
                                        List<string> singleParts = strFilterToUse.Split(',').ToList();
                                        if (singleParts.Count >= objFilterColumn.InsertFilterValue_Part)
                                            strFilterToUse = singleParts[objFilterColumn.InsertFilterValue_Part - 1];
                                    }

                                    drUpdate[objFilterColumn.DatabaseColumnName] = strFilterToUse;
                                }

                                dtUpdate.Rows.Add(drUpdate);
                            }

                            // Final flush for the last group; the same AcceptChanges and
                            // self-assignment turn its rows into Modified ones. With no rows, the
                            // loop and the Update call are skipped.
                            dtUpdate.AcceptChanges();
                            int intCount = dtUpdate.Rows.Count;
                            for (int i = 0; i < intCount; i++)
                            {
                                dtUpdate.Rows[i][0] = dtUpdate.Rows[i][0];
                            }

                            if (dtUpdate.Rows.Count > 0)
                            {
                                int intResult = objDA.Update(dtUpdate);
                                dtUpdate.Rows.Clear();
                                dtUpdate.Columns.Clear();
                            }
                        }
                        else // data has pivot
                        {
                            // Same grouping as in the non-pivoted path, but keyed on the changed
                            // indexes outside the pivot range, because pivoted cells are written
                            // by their own pass.
                            List<int> lstPreviousNonPivotedIndexes = new List<int>();

                            // Each value of UpdatePivotRowIterationType is a full pass over the
                            // updated rows. In the DummyRows pass, each changed pivoted cell
                            // becomes an UPDATE of one database row matched by pivot key. In the
                            // UpdateAlreadyChangedPivotRow pass, the changed non-pivoted columns
                            // are updated once per spreadsheet row. Each pass flushes its rows
                            // before the next one starts.
                            foreach (UpdatePivotRowIterationType iterationType in Enum.GetValues(typeof(UpdatePivotRowIterationType)))
                            {
                                // The DummyRows command does not depend on which pivoted cells
                                // changed. It is therefore built once per pass, on the first row
                                // that has any.
                                bool isFirstPivotRow = true;

                                // Every @NewValue binding is cleared at the start of each pass so
                                // that bindings from the other pass do not carry over.
                                foreach (int intPhysicalIndex in lstPhysicalAbsColIndx)
                                    cmdUpdate.Parameters[$"@NewValue{intPhysicalIndex}"].SourceColumn = "";

                                foreach (DCR objDcrCurrentRow in lstUpdatedRows)
                                {
                                    string strSetColumns = "";
                                    List<int> lstCurrentRowChangedIndexes = objDcrCurrentRow.UCI;
                                    // Example: pivot range 5 to 8 and UCI [2,6,7] give non-pivoted
                                    // [2] and pivoted [6,7]; such a row takes part in both passes.
                                    List<int> lstNonPivotedChangedIndexes = lstCurrentRowChangedIndexes.FindAll(x => x < firstPivotedColumnAbsoluteExcelIndex || x > lastPivotedColumnAbsoluteExcelIndex);
                                    List<int> lstPivotedChangedIndexes = lstCurrentRowChangedIndexes.FindAll(x => x >= firstPivotedColumnAbsoluteExcelIndex && x <= lastPivotedColumnAbsoluteExcelIndex);

                                    if (iterationType == UpdatePivotRowIterationType.DummyRows && lstPivotedChangedIndexes.Count == 0)
                                        continue;
                                    if (iterationType == UpdatePivotRowIterationType.UpdateAlreadyChangedPivotRow && lstNonPivotedChangedIndexes.Count == 0)
                                        continue;

                                    strCurrentKey = string.Join(",", objDcrCurrentRow.K.PrimaryKeyValue.Select(x => $@"""{x.V}""").ToArray());
                                    strTemporaryRowIndex = objDcrCurrentRow.K.TemporaryRowIndex.ToString();

                                    if ((iterationType == UpdatePivotRowIterationType.DummyRows && isFirstPivotRow) ||
                                        (iterationType == UpdatePivotRowIterationType.UpdateAlreadyChangedPivotRow && !lstPreviousNonPivotedIndexes.SequenceEqual(lstNonPivotedChangedIndexes)))
                                    {
                                        isFirstPivotRow = false;
                                        string strPivotValueColumn = "";
                                        string strPivotKeyCondition = "";

                                        if (dtUpdate.Rows.Count > 0) // Calling Update
                                        {
                                            dtUpdate.AcceptChanges();
                                            int rowCnt = dtUpdate.Rows.Count;
                                            for (int i = 0; i < rowCnt; i++)
                                            {
                                                dtUpdate.Rows[i][0] = dtUpdate.Rows[i][0];
                                            }
                                            objDA.Update(dtUpdate);
                                            dtUpdate.Rows.Clear();
                                        }
                                        // Columns are cleared even when no rows were pending,
                                        // because the new command may need a different table
                                        // shape.
                                        dtUpdate.Columns.Clear();

                                        // Only physical key columns get table columns here; filter
                                        // keys arrive through lstFilterChangedColumns below.
                                        foreach (SSColumnMapping objPKColumn in lstPhysicalColumns)
                                            dtUpdate.Columns.Add(objPKColumn.DatabaseColumnName, objPKColumn.GetDotNetType());

                                        if (updatedByColMapping != null)
                                            dtUpdate.Columns.Add(updatedByColMapping.DatabaseColumnName, updatedByColMapping.GetDotNetType());
                                        if (updatedDateColMapping != null)
                                            dtUpdate.Columns.Add(updatedDateColMapping.DatabaseColumnName, updatedDateColMapping.GetDotNetType());

                                        foreach (SSColumnMapping objFilterColumn in lstFilterChangedColumns)
                                            dtUpdate.Columns.Add(objFilterColumn.DatabaseColumnName, objFilterColumn.GetDotNetType());

                                        if (iterationType == UpdatePivotRowIterationType.UpdateAlreadyChangedPivotRow)
                                        {
                                            // Removes a placeholder parameter left over from a
                                            // DummyRows pass, because this command's text has no
                                            // pivot key condition. IndexOf returns -1 when the
                                            // parameter is absent.
                                            int intPlaceholderIndex = cmdUpdate.Parameters.IndexOf(Common.PivotedColumnPlaceholder);
                                            if (intPlaceholderIndex >= 0)
                                                cmdUpdate.Parameters.RemoveAt(intPlaceholderIndex);

                                            lstUpdatedColumns = lstPhysicalChangedColumns.FindAll(x => lstNonPivotedChangedIndexes.Contains(x.AbsoluteSheetColumnIndex));
                                            foreach (SSColumnMapping objUpdatedColumn in lstUpdatedColumns)
                                            {
                                                strSetColumns += dictPhysicalSetColumns[objUpdatedColumn.AbsoluteSheetColumnIndex];
                                                if (objUpdatedColumn != lstUpdatedColumns.Last()) strSetColumns += ", ";
                                                dtUpdate.Columns.Add(objUpdatedColumn.DatabaseColumnName, objUpdatedColumn.GetDotNetType());
                                                cmdUpdate.Parameters[$"@NewValue{objUpdatedColumn.AbsoluteSheetColumnIndex}"].SourceColumn = objUpdatedColumn.DatabaseColumnName;
                                            }
                                        }

                                        if (iterationType == UpdatePivotRowIterationType.DummyRows)
                                        {
                                            // The pivot key is matched through the shared
                                            // placeholder parameter, bound to the pivot key
                                            // column. The SET clause takes the pivot value
                                            // column's fragment from dictPhysicalSetColumns, which
                                            // requires the pivot value column to be a non-key
                                            // physical mapping.
                                            cmdUpdate.Parameters.Add(new SqlParameter(Common.PivotedColumnPlaceholder, DBUtilities.GetSqlDbTypeFromString(pivotKeyColMap.ColumnType.ToString())));
                                            cmdUpdate.Parameters[Common.PivotedColumnPlaceholder].SourceColumn = pivotKeyColMap.DatabaseColumnName;
                                            dtUpdate.Columns.Add(pivotKeyColMap.DatabaseColumnName, pivotKeyColMap.GetDotNetType());
                                            // strWhereClause always starts with " WHERE ", so the
                                            // AND is always added. Example: "… WHERE [Id] = @…3
                                            // AND", then a new line with the pivot key condition.
                                            if (strWhereClause.Length > 0)
                                                strPivotKeyCondition += " AND" + Environment.NewLine;
                                            strPivotKeyCondition += $"[{pivotKeyColMap.DatabaseColumnName}] = {Common.PivotedColumnPlaceholder}";

                                            dtUpdate.Columns.Add(pivotValueColMap.DatabaseColumnName, pivotValueColMap.GetDotNetType());
                                            strPivotValueColumn += dictPhysicalSetColumns[pivotValueColMap.AbsoluteSheetColumnIndex];
                                            cmdUpdate.Parameters[$"@NewValue{pivotValueColMap.AbsoluteSheetColumnIndex}"].SourceColumn = pivotValueColMap.DatabaseColumnName;
                                        }

                                        bool hasSetColumns = strSetColumns.Length > 0;
                                        bool hasPivotValueColumn = strPivotValueColumn.Length > 0;
                                        bool hasCellQueryColumns = strCellQueryColumns.Length > 0;
                                        bool hasFilterColumns = strFilterChangedColumns.Length > 0;
                                        bool hasUpdatedByColumn = strUpdatedByColumn.Length > 0;
                                        bool hasUpdatedDateColumn = strUpdatedDateColumn.Length > 0;
                                        bool hasLiteralColumns = strLiteralChangedColumns.Length > 0;

                                        cmdUpdate.CommandText = strUpdateQuery +
                                            strSetColumns +
                                            (hasSetColumns && (hasPivotValueColumn || hasCellQueryColumns || hasFilterColumns || hasUpdatedByColumn || hasUpdatedDateColumn || hasLiteralColumns) ? ", " : "") +
                                            strPivotValueColumn +
                                            (hasPivotValueColumn && (hasCellQueryColumns || hasFilterColumns || hasUpdatedByColumn || hasUpdatedDateColumn || hasLiteralColumns) ? ", " : "") +
                                            strFilterChangedColumns +
                                            (hasFilterColumns && (hasCellQueryColumns || hasUpdatedByColumn || hasUpdatedDateColumn || hasLiteralColumns) ? ", " : "") +
                                            strCellQueryColumns +
                                            (hasCellQueryColumns && (hasUpdatedByColumn || hasUpdatedDateColumn || hasLiteralColumns) ? ", " : "") +
                                            strUpdatedByColumn +
                                            (hasUpdatedByColumn && (hasLiteralColumns || hasUpdatedDateColumn) ? ", " : "") +
                                            strLiteralChangedColumns +
                                            (hasLiteralColumns && hasUpdatedDateColumn ? ", " : "") +
                                            strUpdatedDateColumn +
                                            strWhereClause +
                                            strPivotKeyCondition;
                                    }

                                    // One DataRow per spreadsheet row, holding keys, audit values,
                                    // filter values and the changed non-pivoted values.
                                    if (iterationType == UpdatePivotRowIterationType.UpdateAlreadyChangedPivotRow)
                                    {
                                        DataRow drUpdate = dtUpdate.NewRow();
                                        foreach (SSColumnMapping objPKColumn in lstPhysicalColumns)
                                        {
                                            C modOrigPrimaryKeyValue = objDcrCurrentRow.K.PrimaryKeyValue.Find(x => x.I == objPKColumn.AbsoluteSheetColumnIndex);
                                            drUpdate[objPKColumn.DatabaseColumnName] = DBUtilities.ConvertExcelValueToDataTableValue(modOrigPrimaryKeyValue.V, modOrigPrimaryKeyValue.F,
                                                objPKColumn, objDocSettings);
                                        }

                                        if (updatedByColMapping != null)
                                            drUpdate[updatedByColMapping.DatabaseColumnName] = updatedByUser;
                                        if (updatedDateColMapping != null)
                                            drUpdate.AddDateTimeColumn(updatedDateColMapping, dtLastSaved);

                                        foreach (SSColumnMapping objFilterColumn in lstFilterChangedColumns)
                                        {
                                            string strFilterToUse = objDocSettings.lstLastSelectedFilterValues.Find(x => x.ColumnNumber == objFilterColumn.FilterColumnNumber).FilterValues;
                                            if (objFilterColumn.InsertFilterValue_Part > 0)
                                            {
                                                List<string> singleParts = strFilterToUse.Split(',').ToList();
                                                if (singleParts.Count >= objFilterColumn.InsertFilterValue_Part)
                                                    strFilterToUse = singleParts[objFilterColumn.InsertFilterValue_Part - 1];
                                            }

                                            drUpdate[objFilterColumn.DatabaseColumnName] = strFilterToUse;
                                        }

                                        foreach (SSColumnMapping objUpdatedColumn in lstUpdatedColumns)
                                        {
                                            failedSaveErrorType = DataSaveErrorType.UpdatedData;
                                            strFailedColumnName = objUpdatedColumn.SpreadsheetColumnName;
                                            strFailedTypeName = objUpdatedColumn.ColumnType.ToString();
                                            iFailedLength = objUpdatedColumn.ColumnLength;

                                            C currentValue = objDcrCurrentRow.C.Find(x => x.I == objUpdatedColumn.AbsoluteSheetColumnIndex);
                                            strFailedValue = currentValue.V;
                                            drUpdate[objUpdatedColumn.DatabaseColumnName] = DBUtilities.ConvertExcelValueToDataTableValue(currentValue.V, currentValue.F,
                                                objUpdatedColumn, objDocSettings);
                                            failedSaveErrorType = DataSaveErrorType.UpdatedRow;
                                        }

                                        dtUpdate.Rows.Add(drUpdate);
                                    }

                                    if (iterationType == UpdatePivotRowIterationType.DummyRows)
                                    {
                                        DCR dcrNewPivotedRow = lstNewPivotedRows.Find(x => x.K.PrimaryKeyHash == objDcrCurrentRow.K.PrimaryKeyHash);
                                        foreach (SSPivotedColumnInfo objPivotedColumn in objExportRange.lstPivotedColumns)
                                        {
                                            // ExcelColumnOrder counts from 1 within the pivot
                                            // range. Example: first index 5 and order 3 give sheet
                                            // index 7.
                                            int pivotedColumnAbsoluteIndex = firstPivotedColumnAbsoluteExcelIndex + objPivotedColumn.ExcelColumnOrder - 1;
                                            if (!lstPivotedChangedIndexes.Contains(pivotedColumnAbsoluteIndex))
                                                continue;

                                            // values that are inserted as new pivoted rows are not updated
                                            if (dcrNewPivotedRow != null && dcrNewPivotedRow.C.FindIndex(x => x.I == pivotedColumnAbsoluteIndex) >= 0)
                                                continue;

                                            // Each changed pivoted cell becomes its own DataRow.
                                            // It has the same keys, audit values and filter values
                                            // as the spreadsheet row, plus the pivot key and the
                                            // cell's value.
                                            DataRow drPivotRow = dtUpdate.NewRow();
                                            foreach (SSColumnMapping objPKColumn in lstPhysicalColumns)
                                            {
                                                C modOrigPrimaryKeyValue = objDcrCurrentRow.K.PrimaryKeyValue.Find(x => x.I == objPKColumn.AbsoluteSheetColumnIndex);
                                                drPivotRow[objPKColumn.DatabaseColumnName] = DBUtilities.ConvertExcelValueToDataTableValue(modOrigPrimaryKeyValue.V, modOrigPrimaryKeyValue.F,
                                                    objPKColumn, objDocSettings);
                                            }

                                            if (updatedByColMapping != null)
                                                drPivotRow[updatedByColMapping.DatabaseColumnName] = updatedByUser;
                                            if (updatedDateColMapping != null)
                                                drPivotRow.AddDateTimeColumn(updatedDateColMapping, dtLastSaved);

                                            foreach (SSColumnMapping objFilterColumn in lstFilterChangedColumns)
                                            {
                                                string strFilterToUse = objDocSettings.lstLastSelectedFilterValues.Find(x => x.ColumnNumber == objFilterColumn.FilterColumnNumber).FilterValues;
                                                if (objFilterColumn.InsertFilterValue_Part > 0)
                                                {
                                                    List<string> singleParts = strFilterToUse.Split(',').ToList();
                                                    if (singleParts.Count >= objFilterColumn.InsertFilterValue_Part)
                                                        strFilterToUse = singleParts[objFilterColumn.InsertFilterValue_Part - 1];
                                                }

                                                drPivotRow[objFilterColumn.DatabaseColumnName] = strFilterToUse;
                                            }

                                            // DatabaseKey is converted with an empty F value
                                            // because it comes from the pivot column definition,
                                            // not from a cell.
                                            drPivotRow[pivotKeyColMap.DatabaseColumnName] = DBUtilities.ConvertExcelValueToDataTableValue(objPivotedColumn.DatabaseKey, "",
                                                pivotKeyColMap, objDocSettings);
                                            C currentPivotValue = objDcrCurrentRow.C.Find(x => x.I == pivotedColumnAbsoluteIndex);
                                            drPivotRow[pivotValueColMap.DatabaseColumnName] = DBUtilities.ConvertExcelValueToDataTableValue(currentPivotValue.V, currentPivotValue.F,
                                                pivotValueColMap, objDocSettings);
                                            dtUpdate.Rows.Add(drPivotRow);
                                        }
                                    }

                                    if (iterationType == UpdatePivotRowIterationType.UpdateAlreadyChangedPivotRow)
                                    {
                                        // Tracked only in the non-pivoted pass, since the
                                        // DummyRows command is built once per pass.
                                        lstPreviousNonPivotedIndexes = lstNonPivotedChangedIndexes;
                                    }
                                }

                                // In the pivoted path, cancellation is checked once per pass,
                                // after all rows are built and before they are sent.
                                if (UserHasCanceled.Invoke())
                                {
                                    objTransaction.Rollback();
                                    objDBConn.Close();
                                    return new List<SSExportSetting>();
                                }

                                dtUpdate.AcceptChanges();

                                int intCount = dtUpdate.Rows.Count;

                                for (int i = 0; i < intCount; i++)
                                {
                                    dtUpdate.Rows[i][0] = dtUpdate.Rows[i][0];
                                }

                                if (dtUpdate.Rows.Count > 0)
                                {
                                    int intResult = objDA.Update(dtUpdate);
                                    dtUpdate.Rows.Clear();
                                    dtUpdate.Columns.Clear();
                                }
                            }
                        }
                    }

                    /////////// Insert Data
                    if (lstInsertedRows.Count > 0)
                    {
                        string strIdentityColumnName = "";
                        string updatedByUser = objDocUser.WindowsLogin;

                        // A new table per range rather than a cleared one, so the identity values
                        // read back below belong only to this range's rows. After a failure, the
                        // catch sees the last table created.
                        dtInsertData = new DataTable(objExportRange.MappedToTable);

                        cmdInsert.Parameters.Clear();

                        // With an identity column, @NewIdentity is an output parameter bound to
                        // the identity column, which is the first column of dtInsertData. The
                        // SCOPE_IDENTITY statement appended to the INSERT fills it, and
                        // OutputParameters copies it back into each row.
                        if (objExportRange.HasIdentityColumn())
                        {
                            strIdentityColumnName = objExportRange.IdentityColumn;
                            SSColumnMapping identityColumnMapping = objExportRange.lstColumnMapping.Find(x => x.DatabaseColumnName == strIdentityColumnName);
                            objDA.InsertCommand.UpdatedRowSource = UpdateRowSource.OutputParameters;
                            SqlParameter outputIdParam = cmdInsert.Parameters.Add(new SqlParameter("@NewIdentity", SqlDbType.Variant));
                            outputIdParam.SourceColumn = strIdentityColumnName;
                            outputIdParam.Direction = ParameterDirection.Output;
                            DataColumn outputIdColumn = dtInsertData.Columns.Add(strIdentityColumnName, identityColumnMapping.GetDotNetType());
                        }

                        // The identity column is never written explicitly; the database assigns
                        // it.
                        List<SSColumnMapping> lstVisibleInsertColumns = objExportRange.lstColumnMapping.FindAll(x => x.DatabaseColumnName != objExportRange.IdentityColumn);
                        // Despite its name, this list holds every non-identity mapping except
                        // Empty ones. Its order drives the per-row value filling below.
                        List<SSColumnMapping> literalAndFilterColumns = lstVisibleInsertColumns.FindAll(x => x.MappingType != MappingTypes.Empty);
                        List<SSColumnMapping> lstInsertFilterColumns = objExportRange.lstColumnMapping.FindAll(x => x.MappingType == MappingTypes.FilterColumn);

                        string strInsertColumns = "";
                        string strValues = "";

                        // The last non-identity mapping, after which no comma is written. When
                        // that column is itself skipped, a trailing ", " is left behind and
                        // trimmed after the loop.
                        SSColumnMapping lastColumn = objExportRange.lstColumnMapping.
                            FindAll(x => x.DatabaseColumnName != objExportRange.IdentityColumn).Last();

                        foreach (SSColumnMapping literalAndFilterColumn in lstVisibleInsertColumns)
                        {
                            // Date columns with a default value get no table column, INSERT column
                            // or parameter. SQL Server then applies the column default, as for any
                            // column left out of an INSERT.
                            if (literalAndFilterColumn.HasDefaultValue && literalAndFilterColumn.ColumnType == DatabaseColumnTypes.Date)
                                continue;

                            // Empty and CellQuery mappings get no table column: Empty ones take a
                            // fixed parameter value, and cell queries are inlined.
                            if (literalAndFilterColumn.MappingType != MappingTypes.Empty && literalAndFilterColumn.MappingType != MappingTypes.CellQuery)
                                dtInsertData.Columns.Add(literalAndFilterColumn.DatabaseColumnName, literalAndFilterColumn.GetDotNetType());

                            switch (literalAndFilterColumn.MappingType)
                            {
                                case MappingTypes.PhysicalColumn:
                                    string strInsertColumnParameter = $"@NewValue{literalAndFilterColumn.AbsoluteSheetColumnIndex}";
                                    strInsertColumns += $"[{literalAndFilterColumn.DatabaseColumnName}]";
                                    strValues += strInsertColumnParameter;
                                    cmdInsert.Parameters.Add(new SqlParameter(strInsertColumnParameter,
                                        DBUtilities.GetSqlDbTypeFromString(literalAndFilterColumn.ColumnType.ToString()))).SourceColumn = literalAndFilterColumn.DatabaseColumnName;
                                    break;
                                case MappingTypes.PivotKey:
                                    // Uses the same placeholder parameter name as the pivot
                                    // update; each pivoted DataRow supplies the pivot key value.
                                    string strPivotKeyParameter = Common.PivotedColumnPlaceholder;
                                    strInsertColumns += $"[{literalAndFilterColumn.DatabaseColumnName}]";
                                    strValues += strPivotKeyParameter;
                                    cmdInsert.Parameters.Add(new SqlParameter(strPivotKeyParameter,
                                        DBUtilities.GetSqlDbTypeFromString(literalAndFilterColumn.ColumnType.ToString()))).SourceColumn = literalAndFilterColumn.DatabaseColumnName;
                                    break;
                                case MappingTypes.FilterColumn:
                                    // Named by position among the range's filter mappings, for
                                    // example @Filter0 and @Filter1, unlike the name-based
                                    // @Filter… parameters of the UPDATE.
                                    string strInsertFilterColumn = $"@Filter{lstInsertFilterColumns.IndexOf(literalAndFilterColumn)}";
                                    strInsertColumns += $"[{literalAndFilterColumn.DatabaseColumnName}]";
                                    strValues += strInsertFilterColumn;
                                    cmdInsert.Parameters.Add(new SqlParameter(strInsertFilterColumn, DBUtilities.GetSqlDbTypeFromString(literalAndFilterColumn.ColumnType.ToString())));
                                    cmdInsert.Parameters[strInsertFilterColumn].SourceColumn = literalAndFilterColumn.DatabaseColumnName;
                                    break;
                                case MappingTypes.InsertedDate:
                                    string strInsertDateColumn = $"@{Common.CreatedDatePropName}";
                                    strInsertColumns += $"[{literalAndFilterColumn.DatabaseColumnName}]";
                                    strValues += strInsertDateColumn;
                                    cmdInsert.Parameters.Add(new SqlParameter(strInsertDateColumn, DBUtilities.GetSqlDbTypeFromString(literalAndFilterColumn.ColumnType.ToString()))).SourceColumn = literalAndFilterColumn.DatabaseColumnName;
                                    break;
                                case MappingTypes.InsertedBy:
                                    string strInsertedByUserColumn = $"@InsertedBy";
                                    strInsertColumns += $"[{literalAndFilterColumn.DatabaseColumnName}]";
                                    strValues += strInsertedByUserColumn;
                                    cmdInsert.Parameters.Add(new SqlParameter(strInsertedByUserColumn, DBUtilities.GetSqlDbTypeFromString(literalAndFilterColumn.ColumnType.ToString()))).SourceColumn = literalAndFilterColumn.DatabaseColumnName;
                                    break;
                                case MappingTypes.UpdatedBy:
                                    string strUpdatedByInsColumn = $"@UpdatedBy";
                                    strInsertColumns += $"[{literalAndFilterColumn.DatabaseColumnName}]";
                                    strValues += strUpdatedByInsColumn;
                                    cmdInsert.Parameters.Add(new SqlParameter(strUpdatedByInsColumn, DBUtilities.GetSqlDbTypeFromString(literalAndFilterColumn.ColumnType.ToString()))).SourceColumn = literalAndFilterColumn.DatabaseColumnName;
                                    break;
                                case MappingTypes.UpdatedDate:
                                    string strUpdatedInsDateColumn = $"@{Common.ModifiedDatePropName}";
                                    strInsertColumns += $"[{literalAndFilterColumn.DatabaseColumnName}]";
                                    strValues += strUpdatedInsDateColumn;
                                    cmdInsert.Parameters.Add(new SqlParameter(strUpdatedInsDateColumn, DBUtilities.GetSqlDbTypeFromString(literalAndFilterColumn.ColumnType.ToString()))).SourceColumn = literalAndFilterColumn.DatabaseColumnName;
                                    break;
                                case MappingTypes.Literal:
                                    strInsertColumns += $"[{literalAndFilterColumn.DatabaseColumnName}]";
                                    strValues += "NULL";
                                    break;
                                case MappingTypes.CellQuery:
                                    // Inlined as in the UPDATE; substitution runs over all of
                                    // strValues built so far.
                                    string actualColumnQueryParameter = "";
                                    strInsertColumns += $"[{literalAndFilterColumn.DatabaseColumnName}]";
                                    strValues += literalAndFilterColumn.MappedToSQLQuery;
                                    strValues = DBUtilities.InsertSQLParameterValues(strValues, objDocSettings.lstSSImportFilters, objDocSettings.lstLastSelectedFilterValues, AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin, objDocSettings.EnableMultiSelectImportFilter);
                                    strValues = CellParameter.InsertCellParameterValues(strValues, CellParameter.GetCellParametersInQuery(strValues, Common.SelectDataSectionSQLQueryName, ref actualColumnQueryParameter));
                                    break;
                                case MappingTypes.Empty:
                                    // An Empty mapping is inserted only when it has a user-defined
                                    // default. That value is set on the parameter once, with no
                                    // SourceColumn, so every inserted row gets the same value. The
                                    // parameter is named from the mapping's position in the full
                                    // mapping list.
                                    if (literalAndFilterColumn.UserDefinedDefaultValue.Length > 0)
                                    {
                                        string strLiteralDefaultValue = $"@{Common.LiteralEmptyColumnPrefix}{objExportRange.lstColumnMapping.IndexOf(literalAndFilterColumn)}";
                                        strInsertColumns += $"[{literalAndFilterColumn.DatabaseColumnName}]";
                                        strValues += strLiteralDefaultValue;
                                        cmdInsert.Parameters.Add(new SqlParameter(strLiteralDefaultValue, DBUtilities.GetSqlDbTypeFromString(literalAndFilterColumn.ColumnType.ToString())));
                                        DBUtilities.SetParameterValue(cmdInsert.Parameters[strLiteralDefaultValue], literalAndFilterColumn.UserDefinedDefaultValue, literalAndFilterColumn, objDocSettings);
                                    }
                                    break;
                            }

                            // An Empty mapping without a default adds nothing, so it also skips
                            // the comma.
                            if (literalAndFilterColumn.MappingType == MappingTypes.Empty && literalAndFilterColumn.UserDefinedDefaultValue.Length <= 0)
                                continue;

                            if (literalAndFilterColumn != lastColumn) // the last column has no comma
                            {
                                strInsertColumns += ", ";
                                strValues += ", ";
                            }
                        }

                        // Example: if the last mapping was skipped, "[A], [B], " becomes "[A],
                        // [B]"; the values list is trimmed the same way.
                        if (strInsertColumns.EndsWith(", "))
                            strInsertColumns = strInsertColumns.Substring(0, strInsertColumns.Length - 2);
                        if (strValues.EndsWith(", "))
                            strValues = strValues.Substring(0, strValues.Length - 2);

                        string strInsertQuery = $"INSERT INTO [{objExportRange.MappedToDatabase}].[{objExportRange.MappedToSchema}].[{objExportRange.MappedToTable}]{Environment.NewLine}(" +
                            strInsertColumns + ") VALUES (" + strValues + ")";

                        int iIdentityColIndex = 0;
                        if (objExportRange.HasIdentityColumn())
                        {
                            // SCOPE_IDENTITY returns the identity value last inserted in the same
                            // scope, so each executed INSERT reports its own new key.
                            strInsertQuery += "; SELECT @NewIdentity = SCOPE_IDENTITY()";
                            // The identity column's sheet index marks which stored key cell
                            // receives the new identity value after the insert.
                            iIdentityColIndex = objExportRange.lstColumnMapping.Find(x => x.DatabaseColumnName == objExportRange.IdentityColumn).AbsoluteSheetColumnIndex;
                        }

                        cmdInsert.CommandText = strInsertQuery;

                        foreach (DCR objDcrInsertedRow in lstInsertedRows)
                        {
                            if (!objExportRange.HasPivotedColumns())
                            {
                                strTemporaryRowIndex = objDcrInsertedRow.K.TemporaryRowIndex.ToString();
                                strCurrentKey = string.Join(",", objDcrInsertedRow.K.PrimaryKeyValue.Select(x => $@"""{x.V}""").ToArray());

                                DataRow drInsertData = dtInsertData.NewRow();
                                // Values are filled per mapping type. Literal and CellQuery
                                // mappings leave their table column untouched. Any other unlisted
                                // type, including PivotKey, throws.
                                foreach (SSColumnMapping objColumn in literalAndFilterColumns)
                                {
                                    if (objColumn.HasDefaultValue && objColumn.ColumnType == DatabaseColumnTypes.Date)
                                        continue;

                                    failedSaveErrorType = DataSaveErrorType.InsertedData;
                                    strFailedColumnName = objColumn.SpreadsheetColumnName;
                                    strFailedTypeName = objColumn.ColumnType.ToString();
                                    iFailedLength = objColumn.ColumnLength;

                                    if (objColumn.MappingType == MappingTypes.PhysicalColumn)
                                    {
                                        C insertDataColumnValue = objDcrInsertedRow.C.Find(x => x.I == objColumn.AbsoluteSheetColumnIndex);
                                        strFailedValue = insertDataColumnValue.V;
                                        drInsertData[objColumn.DatabaseColumnName] = DBUtilities.ConvertExcelValueToDataTableValue(strFailedValue, insertDataColumnValue.F,
                                            objColumn, objDocSettings);
                                    }
                                    else if (objColumn.MappingType == MappingTypes.FilterColumn)
                                    {
                                        // strFailedValue doubles as the working variable, so a
                                        // failure reports the filter value that was in use.
                                        strFailedValue = objDocSettings.lstLastSelectedFilterValues.Find(x => x.ColumnNumber == objColumn.FilterColumnNumber).FilterValues;
                                        if (objColumn.InsertFilterValue_Part > 0)
                                        {
                                            List<string> singleParts = strFailedValue.Split(',').ToList();
                                            if (singleParts.Count >= objColumn.InsertFilterValue_Part) // so that if the number of filters changes from n to < 3n, it doesn't break
                                                strFailedValue = singleParts[objColumn.InsertFilterValue_Part - 1];
                                        }

                                        drInsertData[objColumn.DatabaseColumnName] = strFailedValue;
                                    }
                                    else if (objColumn.MappingType == MappingTypes.UpdatedBy)
                                    {
                                        // UpdatedBy and InsertedBy both receive the export user's
                                        // Windows login.
                                        drInsertData[objColumn.DatabaseColumnName] = strFailedValue = updatedByUser;
                                    }
                                    else if (objColumn.MappingType == MappingTypes.UpdatedDate)
                                    {
                                        // AddDateTimeColumn writes dtLastSaved into the row and
                                        // returns a string, which is kept as the value to report
                                        // on failure.
                                        strFailedValue = drInsertData.AddDateTimeColumn(objColumn, dtLastSaved);
                                    }
                                    else if (objColumn.MappingType == MappingTypes.InsertedBy)
                                    {
                                        drInsertData[objColumn.DatabaseColumnName] = strFailedValue = updatedByUser;
                                    }
                                    else if (objColumn.MappingType == MappingTypes.InsertedDate)
                                    {
                                        strFailedValue = drInsertData.AddDateTimeColumn(objColumn, dtLastSaved);
                                    }
                                    else if (objColumn.MappingType != MappingTypes.Literal && objColumn.MappingType != MappingTypes.CellQuery)
                                    {
                                        throw new Exception("Cannot determine the type of column. Database name (if it shows any), not one of fiter, timestamps or cell parameter.");
                                    }

                                    // Set back to InsertedRow after each column and again after
                                    // the loop, so a failure in the adapter Update is reported
                                    // with the key rather than with a column.
                                    failedSaveErrorType = DataSaveErrorType.InsertedRow;
                                }

                                failedSaveErrorType = DataSaveErrorType.InsertedRow;
                                dtInsertData.Rows.Add(drInsertData);
                            }
                            else
                            {
                                // Sheet indexes present in the row's cells. They tell an absent
                                // pivoted cell apart from one that has a value.
                                List<int> lstPresentColumnIndexes = objDcrInsertedRow.C.Select(x => x.I).ToList();

                                // Each pivoted column yields at most one DataRow. Example: pivoted
                                // columns at 5 to 7 with a value only at 6 give one row. Its pivot
                                // key is the DatabaseKey of the column whose ExcelColumnOrder is
                                // 2.
                                foreach (SSPivotedColumnInfo objPivotedColumn in objExportRange.lstPivotedColumns)
                                {
                                    if (objPivotedColumn == null)
                                        continue;

                                    int pivotedColumnExcelAbsoluteIndex = firstPivotedColumnAbsoluteExcelIndex + objPivotedColumn.ExcelColumnOrder - 1;
                                    bool skipRow = false;
                                    DataRow drInsertData = dtInsertData.NewRow();

                                    foreach (SSColumnMapping objColumn in literalAndFilterColumns)
                                    {
                                        if (objColumn.HasDefaultValue && objColumn.ColumnType == DatabaseColumnTypes.Date)
                                            continue;

                                        failedSaveErrorType = DataSaveErrorType.InsertedData;
                                        strFailedColumnName = objColumn.SpreadsheetColumnName;
                                        strFailedTypeName = objColumn.ColumnType.ToString();
                                        iFailedLength = objColumn.ColumnLength;
                                        strCurrentKey = string.Join(",", objDcrInsertedRow.K.PrimaryKeyValue.Select(x => $@"""{x.V}""").ToArray());
                                        strTemporaryRowIndex = objDcrInsertedRow.K.TemporaryRowIndex.ToString();

                                        // The pivot value and pivot key columns are recognised by
                                        // database name before the mapping type is checked.
                                        if (objColumn.DatabaseColumnName == objExportRange.PivotValueColumn)
                                        {
                                            if (lstPresentColumnIndexes.Contains(pivotedColumnExcelAbsoluteIndex))
                                                strFailedValue = objDcrInsertedRow.C.Find(x => x.I == pivotedColumnExcelAbsoluteIndex).V;
                                            else
                                                strFailedValue = "";

                                            // An absent or empty pivoted cell marks the row to be
                                            // skipped. continue moves on to the next mapping, and
                                            // the row is never added.
                                            if (strFailedValue.Length == 0)
                                            {
                                                skipRow = true;
                                                continue;
                                            }

                                            drInsertData[objColumn.DatabaseColumnName] = DBUtilities.ConvertExcelValueToDataTableValue(strFailedValue,
                                                objDcrInsertedRow.C.Find(x => x.I == pivotedColumnExcelAbsoluteIndex).F, objColumn, objDocSettings);
                                        }
                                        else if (objColumn.DatabaseColumnName == objExportRange.PivotKeyColumn)
                                        {
                                            drInsertData[objColumn.DatabaseColumnName] = objPivotedColumn.DatabaseKey;
                                        }
                                        else if (objColumn.MappingType == MappingTypes.FilterColumn)
                                        {
                                            string strFilterToUse = objDocSettings.lstLastSelectedFilterValues.Find(x => x.ColumnNumber == objColumn.FilterColumnNumber).FilterValues;
                                            if (objColumn.InsertFilterValue_Part > 0)
                                            {
                                                List<string> singleParts = strFilterToUse.Split(',').ToList();
                                                if (singleParts.Count >= objColumn.InsertFilterValue_Part) // so that if the number of filters changes from n to < 3n, it doesn't break
                                                    strFilterToUse = singleParts[objColumn.InsertFilterValue_Part - 1];
                                            }

                                            drInsertData[objColumn.DatabaseColumnName] = strFilterToUse;
                                        }
                                        else if (objColumn.MappingType == MappingTypes.UpdatedBy)
                                        {
                                            drInsertData[objColumn.DatabaseColumnName] = updatedByUser;
                                        }
                                        else if (objColumn.MappingType == MappingTypes.UpdatedDate)
                                        {
                                            drInsertData.AddDateTimeColumn(objColumn, dtLastSaved);
                                        }
                                        else if (objColumn.MappingType == MappingTypes.InsertedBy)
                                        {
                                            drInsertData[objColumn.DatabaseColumnName] = updatedByUser;
                                        }
                                        else if (objColumn.MappingType == MappingTypes.InsertedDate)
                                        {
                                            drInsertData.AddDateTimeColumn(objColumn, dtLastSaved);
                                        }
                                        else if (objColumn.MappingType != MappingTypes.CellQuery)
                                        {
                                            if (objColumn.IsKeyColumn)
                                            {
                                                // Key columns take the stored key text as it is,
                                                // without the type conversion used for other cells.
                                                drInsertData[objColumn.DatabaseColumnName] = objDcrInsertedRow.K.PrimaryKeyValue.Find(x => x.I == objColumn.AbsoluteSheetColumnIndex).V;
                                            }
                                            else
                                            {
                                                C insertDataColumnValue = objDcrInsertedRow.C.Find(x => x.I == objColumn.AbsoluteSheetColumnIndex);
                                                drInsertData[objColumn.DatabaseColumnName] = DBUtilities.ConvertExcelValueToDataTableValue(insertDataColumnValue.V, insertDataColumnValue.F,
                                                    objColumn, objDocSettings);
                                            }
                                        }

                                        failedSaveErrorType = DataSaveErrorType.InsertedRow;
                                    }

                                    if (!skipRow)
                                        dtInsertData.Rows.Add(drInsertData);
                                }
                            }

                            // In the insert section, cancellation is checked after each
                            // spreadsheet row.
                            if (UserHasCanceled.Invoke())
                            {
                                objTransaction.Rollback();
                                objDBConn.Close();
                                return new List<SSExportSetting>();
                            }
                        }

                        // The inserted rows were never accepted, so they are still Added and go to
                        // InsertCommand.
                        if (dtInsertData.Rows.Count > 0)
                        {
                            int intResult = objDA.Update(dtInsertData);
                            if (objExportRange.HasIdentityColumn())
                            {
                                // Identity values are paired with spreadsheet rows by position.
                                // This holds only when each inserted row produced exactly one
                                // DataRow. When pivoted rows produce zero or several, the counts
                                // differ, and the exception rolls back the whole export.
                                if (dtInsertData.Rows.Count != lstInsertedRows.Count)
                                    throw new Exception("The row count to insert is different to the selected column count");

                                for (int i = 0; i < lstInsertedRows.Count; i++)
                                {
                                    // Update the DCR in the range - so that the row map is able to point them to the correct rows
                                    DCR dcrInsertedRow = lstInsertedRows[i];
                                    // The new identity replaces the identity column's stored key
                                    // value, which requires the identity column to be among the
                                    // row's key cells.
                                    dcrInsertedRow.K.PrimaryKeyValue.Find(x => x.I == iIdentityColIndex).V = dtInsertData.Rows[i][strIdentityColumnName].ToString();
                                    // The hash is cleared and rebuilt by adding each physical key
                                    // value in sheet order, the same order used for key columns
                                    // elsewhere.
                                    dcrInsertedRow.K.PrimaryKeyHash = "";

                                    foreach (SSColumnMapping insertColMap in lstSortedPKColumns.FindAll(x => x.MappingType == MappingTypes.PhysicalColumn))
                                    {
                                        string strKeyValue = dcrInsertedRow.K.PrimaryKeyValue.Find(x => x.I == insertColMap.AbsoluteSheetColumnIndex).V;
                                        string strUpdatedHash = dcrInsertedRow.K.AddKeyToHash(strKeyValue);
                                    }

                                    // IP marks the row for the returned list; rows are marked only
                                    // in ranges that have an identity column.
                                    dcrInsertedRow.IP = true;

                                    dcrInsertedRow.C.Clear(); // clear the original values, because the values won't be in database in 
                                                              // proper format - decimal places etc.
                                }

                            }
                        }
                    }


                    SSExportSetting objOutputRange = new SSExportSetting();
                    // The output holds DCR-constructor copies of the marked rows, plus the range
                    // ID parsed from its string form. Ranges with no marked rows are left out.
                    objOutputRange.lstChangedRows = lstInsertedRows.FindAll(x => x.IP).ConvertAll(x => new DCR(x));
                    objOutputRange.SSExportSettingID = Guid.Parse(objExportRange.SSExportSettingID.ToString());
                    if (objOutputRange.lstChangedRows.Count > 0)
                        lstOutput.Add(objOutputRange);
                }

                // The post-save query runs only when configured. It runs inside the same
                // transaction, after every range is written and before the commit, so its failure
                // undoes all the writes.
                if (objDocSettings.PostSaveSQLSetting.SQLQueryText.Length > 0)
                {
                    try
                    {
                        // Example: changed ranges on tables T1 and T2 in database D, schema dbo,
                        // give "[D].[dbo].[T1],[D].[dbo].[T2]" and "[T1],[T2]". The placeholders
                        // are replaced by these lists wrapped in double quotes.
                        List<SSExportSetting> exportRangesWithChangedData = lstExportRangesWithData.FindAll(x => x.lstChangedRows.Count > 0);
                        string allMappedSheets = string.Join(",", exportRangesWithChangedData.Select(x => $"[{x.MappedToDatabase}].[{x.MappedToSchema}].[{x.MappedToTable}]").ToList());
                        string allMappedTables = string.Join(",", exportRangesWithChangedData.Select(x => $"[{x.MappedToTable}]").ToList());

                        // Import-filter values and the user's login are substituted first; then
                        // only the cell parameters registered for the post-save query are applied.
                        string originalPostSaveSQLQuery = DBUtilities.InsertSQLParameterValues(objDocSettings.PostSaveSQLSetting.SQLQueryText, objDocSettings.lstSSImportFilters, objDocSettings.lstLastSelectedFilterValues, objDocUser.WindowsLogin, objDocSettings.EnableMultiSelectImportFilter);
                        string replacedPostSaveSQLQuery = CellParameter.InsertCellParameterValues(originalPostSaveSQLQuery, lstCellParameters.FindAll(x => x.strSQLQyeryName == Common.PostSaveSQLQueryName));
                        replacedPostSaveSQLQuery = replacedPostSaveSQLQuery.Replace(Common.ChangedMappedRangesAndSheetsToReplace, $@"""{allMappedSheets}""");
                        replacedPostSaveSQLQuery = replacedPostSaveSQLQuery.Replace(Common.ChangedMappedRangesToReplace, $@"""{allMappedTables}""");

                        // cmdUpdatePivot is reused here because it is already enlisted in the
                        // transaction with the configured timeout.
                        cmdUpdatePivot.CommandText = replacedPostSaveSQLQuery;
                        int intResult = cmdUpdatePivot.ExecuteNonQuery();
                    }
                    catch (SqlException ex)
                    {
                        // Only SqlException is handled here, with its own message built from the
                        // first SQL error. Any other exception from this block reaches the outer
                        // catch.
                        objTransaction.Rollback();
                        objDBConn.Close();
                        LogHandler.LogInfoLevelHigh(ex.StackTrace, MethodBase.GetCurrentMethod().Name);
                        strErrorMessage = "SSCannot save changes due to custom post-save SQL query failed: " + ex.Errors[0].Message;

                        return new List<SSExportSetting>();
                    }
                }

                // strErrorMessage is set to an empty string only on this path.
                objTransaction.Commit();
                objDBConn.Close();
                strErrorMessage = "";
                return lstOutput;
            }
            catch (Exception ex)
            {
                // Rollback sits in a try with Close in finally, so the connection closes even if
                // Rollback throws. In that case the rollback's exception leaves the method and no
                // message is built.
                try
                {
                    if (objTransaction != null)
                        objTransaction.Rollback();
                }
                finally
                {
                    objDBConn.Close();
                }


                // For the column-level error types, the table being processed is searched for rows
                // with errors. The first such row's key columns, as far as that table holds them,
                // replace strCurrentKey. Example: keys Id and Code with an errored row holding 7
                // and X give "7,X".
                if (failedSaveErrorType == DataSaveErrorType.DeleteData || failedSaveErrorType == DataSaveErrorType.InsertedData || failedSaveErrorType == DataSaveErrorType.UpdatedData)
                {
                    List<SSColumnMapping> lstOrderedKeyColumns = lstSortedPKColumns.OrderBy(x => x.AbsoluteSheetColumnIndex).ToList();
                    strPrimaryKeyList = string.Join(",", lstOrderedKeyColumns.Select(x => x.SpreadsheetColumnName).ToArray());

                    DataTable dtTempFull = new DataTable();

                    switch (failedSaveErrorType)
                    {
                        case DataSaveErrorType.DeleteData:
                            dtTempFull = dtDeleteData;
                            break;
                        case DataSaveErrorType.InsertedData:
                            dtTempFull = dtInsertData;
                            break;
                        case DataSaveErrorType.UpdatedData:
                            dtTempFull = dtUpdate;
                            break;
                        default:
                            break;
                    }

                    // GetErrors returns the rows whose HasErrors is true. With none, strCurrentKey
                    // keeps the last key set while the rows were built.
                    if (dtTempFull.GetErrors().Length > 0)
                    {
                        DataRow errorRow = dtTempFull.GetErrors()[0];
                        strCurrentKey = "";
                        List<string> failedRow = new List<string>();

                        foreach (SSColumnMapping col in lstOrderedKeyColumns)
                        {
                            int colIndex = dtTempFull.Columns.IndexOf(col.DatabaseColumnName);
                            if (colIndex >= 0)
                                failedRow.Add(errorRow[colIndex].ToString());
                        }

                        strCurrentKey = string.Join(",", failedRow);
                    }
                }



                // The full exception text, including inner exceptions and stack, is logged before
                // the user-facing message is chosen.
                LogHandler.LogInfoLevelHigh("SSDebug - when data export failed, what was the exact error: " + ex.ToString(), MethodBase.GetCurrentMethod().Name);

                // Column-level types report column, type, length and value. Row-level types report
                // the PK list, the key and the exception message. Any other type, such as None or
                // DeletePivotData, reports only the exception message. Sections are separated by
                // three CR LF pairs.
                switch (failedSaveErrorType)
                {
                    case DataSaveErrorType.UpdatedData:
                        strErrorMessage = "SSError - ColumnName: " + strFailedColumnName + "\r\n\r\n\r\n" +
                            "PK List: " + strPrimaryKeyList + "\r\n\r\n\r\n" +
                            "Key Num: " + strCurrentKey + "\r\n\r\n\r\n" +
                            "TypeName: " + strFailedTypeName + "\r\n\r\n\r\n" +
                            "Length: " + iFailedLength + "\r\n\r\n\r\n";
                        strErrorMessage += "value: \"" + strFailedValue + "\"";
                        break;
                    case DataSaveErrorType.InsertedData:
                        strErrorMessage = "SSError - Row Num: " + strTemporaryRowIndex + "\r\n\r\n\r\n" +
                            "ColumnName: " + strFailedColumnName + "\r\n\r\n\r\n" +
                            "TypeName: " + strFailedTypeName + "\r\n\r\n\r\n" +
                            "Length: " + iFailedLength + "\r\n\r\n\r\n";
                        strErrorMessage += "value: \"" + strFailedValue + "\"";
                        break;
                    case DataSaveErrorType.DeleteData:
                        strErrorMessage = "SSError - PK List: " + strPrimaryKeyList + "\r\n\r\n\r\n" +
                            "Key Num: " + strCurrentKey + "\r\n\r\n\r\n" +
                            "Delete failed: " + ex.Message;
                        break;
                    case DataSaveErrorType.UpdatedRow:
                        strErrorMessage = "SSError - PK List: " + strPrimaryKeyList + "\r\n\r\n\r\n" +
                            "Key Num: " + strCurrentKey + "\r\n\r\n\r\n" +
                            "Update failed: " + ex.Message;
                        break;
                    case DataSaveErrorType.InsertedRow:
                        strErrorMessage = "SSError - PK List: " + strPrimaryKeyList + "\r\n\r\n\r\n" +
                            "Key Num: " + strCurrentKey + "\r\n\r\n\r\n" +
                            "Insert failed: " + ex.Message;
                        break;
                    default:
                        strErrorMessage = "SSError: " + ex.Message;
                        break;
                }

                // Every failure that reaches this catch returns an empty list; strErrorMessage
                // carries the details.
                return new List<SSExportSetting>();
            }
        }
    }
}
