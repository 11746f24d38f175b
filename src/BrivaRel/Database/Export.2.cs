/*
 * Checks, before an export, whether database rows changed since the spreadsheet last read them.
 * For each export setting with conflict detection on, it builds one parameterised SELECT keyed on
 * that setting's key columns. It runs the query once per flagged spreadsheet row and compares the
 * database last-saved time with the one held in the spreadsheet. Rows whose database time is later
 * are collected in two parallel lists (database version and spreadsheet version), stored per
 * setting ID in the caller's dictionaries. One SSDbCommand is reused for every query, so each
 * reader must be closed before the next query runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using Microsoft.Data.SqlClient;

namespace BrivaRel.Database
{
    public partial class Export
    {
        /// <summary>
        /// Returns true when any conflict is found, and also on any error, with strErrorMessage set
        /// in the error case, so a caller must check the message to tell a failure from a conflict.
        /// Both dictionaries get one entry per export setting, and settings with detection off get
        /// empty lists.
        /// </summary>
        public static bool IsConflictsDetected(List<SSExportSetting> lstExportSettings,
            ref Dictionary<Guid, List<DCR>> dicConflictingDBRows,
            ref Dictionary<Guid, List<DCR>> dicConflictingSpreadsheetRows,
            ref List<string> lstDBColumnNames, 
            ref List<string> lstSpreadsheetColumnNames, 
            ref string strErrorMessage, 
            Delegate SetProgressText,
            SSDocUser objDocUser,
            SSDBConnection objDBConnection,
            string strSQLPassword,
            SSPersistedDocSettings objDocSettings)
        {
            // Declared outside the try so the finally block can close it if an exception
            // interrupts the loop.
            SSDbCommand objCommand = null;
            // Set to true once any setting yields a conflict and never reset, so one conflict in
            // any setting makes the whole call report true.
            bool blnReturn = false;

            try
            {
                // One command serves all settings; its parameters and text are rebuilt per setting
                // and per row.
                objCommand = new SSDbCommand(objDBConnection, strSQLPassword);
                foreach (SSExportSetting objExportSetting in lstExportSettings)
                {
                    SqlDataReader objDataReader = null;
                    List<DCR> objTempConflictingDBRows = new List<DCR>();
                    List<DCR> objTempConflictingSpreedsheetRows = new List<DCR>();
                    // Only rows whose M flag is true are compared; if none are flagged, no query
                    // is built for this setting.
                    List<DCR> lstRowsToBeChecked = objExportSetting.lstChangedRows.FindAll(x => x.M == true);
                    // Ordering by sheet column index fixes the order of the WHERE conditions and
                    // of the key values rebuilt from each database row.
                    List<SSColumnMapping> lstExcelKeyColumnOrdered = objExportSetting.lstColumnMapping.FindAll(x => x.IsKeyColumn == true).OrderBy(x => x.AbsoluteSheetColumnIndex).ToList();
                    if (objExportSetting.IsConflictDetectionEnabled == true)
                    {
                        if (lstRowsToBeChecked.Count > 0)
                        {
                            LogHandler.LogInfoLevelDebug("Conflict Detection Enabled - Validating objExportSetting : " + objExportSetting.Name, MethodBase.GetCurrentMethod().Name);
                            // The delegate is called with a single string argument, so it must
                            // accept exactly one string.
                            SetProgressText.DynamicInvoke("Performing Export Conflict Detection");

                            SSColumnMapping objLastSavedColumnMapping = objExportSetting.lstColumnMapping.Find(x => x.MappingType == SSColumnMapping.EnumColumnMappingType.LastSavedColumn);
                            SSColumnMapping objRowAddedColumnMapping = objExportSetting.lstColumnMapping.Find(x => x.MappingType == SSColumnMapping.EnumColumnMappingType.RowAddedColumn);
                            // Parameter names repeat across settings (they come from column
                            // indexes and filter names), so leftovers from the previous setting
                            // are removed first.
                            objCommand.Parameters.Clear();
                            string strSQLStatement = "SELECT *";

                            strSQLStatement += Environment.NewLine;

                            // Builds a three-part name, database.schema.table, with each part
                            // bracket-quoted by QuoteSqlIdentifier.
                            strSQLStatement += $"FROM {QuoteSqlIdentifier(objExportSetting.MappedToDatabase) + "." + QuoteSqlIdentifier(objExportSetting.MappedToSchema) + "." + QuoteSqlIdentifier(objExportSetting.MappedToTable)}{Environment.NewLine}";
                            strSQLStatement += $" WHERE ";
                            foreach (SSColumnMapping objKeyColumn in lstExcelKeyColumnOrdered)
                            {
                                if (objKeyColumn.MappingType == SSColumnMapping.EnumColumnMappingType.SpreadsheetColumn)
                                {
                                    // Spreadsheet key columns get a parameter named after their
                                    // sheet column index, e.g. index 3 gives
                                    // @BrivaRelFilterValue3; the value is filled in later, once
                                    // per row.
                                    strSQLStatement += $"{QuoteSqlIdentifier(objKeyColumn.DatabaseColumnName)} = @BrivaRelFilterValue{objKeyColumn.AbsoluteSheetColumnIndex.ToString()}";
                                    SqlParameter objParam = objCommand.Parameters.Add(new SqlParameter("@" + "BrivaRelFilterValue" + objKeyColumn.AbsoluteSheetColumnIndex.ToString(), DBUtilities.GetSqlDbTypeFromString(objKeyColumn.ColumnType.ToString())));
                                }
                                else if (objKeyColumn.MappingType == SSColumnMapping.EnumColumnMappingType.FilterColumn)
                                {
                                    // Spaces in the filter name become underscores, e.g. "Region
                                    // Code" gives @BrivaRelFilterValueRegion_Code.
                                    string strParameterName = "@BrivaRelFilterValue" + objKeyColumn.FilterName.Replace(" ", "_"); ;
                                    // Expects a saved selection matching the column's filter name,
                                    // schema and table; filter values stay the same for every row
                                    // of this setting.
                                    string strParameterValue = objDocSettings.lstLastSelectedFilterValues.Find(delegate (SSFilterSelectedValue selectedItem) { return (selectedItem.FilterName == objKeyColumn.FilterName && selectedItem.FilterAssignedToSchema == objKeyColumn.FilterAssignedToSchema && selectedItem.FilterAssignedToTable == objKeyColumn.FilterAssignedToTable); }).FilterValues;

                                    if (objKeyColumn.InsertFilterValue_Part > 0)
                                    {
                                        // Multi-part filter values are pipe separated; e.g.
                                        // "EU|DE" with part 2 uses "DE". If there are fewer parts
                                        // than asked for, the whole string is kept.
                                        List<string> lstParameterValue = strParameterValue.Split('|').ToList();
                                        if (lstParameterValue.Count >= objKeyColumn.InsertFilterValue_Part)
                                        {
                                            strParameterValue = lstParameterValue[objKeyColumn.InsertFilterValue_Part - 1];
                                        }
                                        // The part number is appended so two key columns using
                                        // different parts of one filter get distinct names, e.g.
                                        // ...Region_Code2.
                                        strParameterName += objKeyColumn.InsertFilterValue_Part.ToString();
                                    }
                                    strSQLStatement += $"{QuoteSqlIdentifier(objKeyColumn.DatabaseColumnName)} = {strParameterName}";
                                    SqlParameter objParam = objCommand.Parameters.Add(new SqlParameter(strParameterName, DBUtilities.GetSqlDbTypeFromString(objKeyColumn.ColumnType.ToString())));
                                    DBUtilities.SetParameterValue(objCommand.Parameters[strParameterName], strParameterValue, objKeyColumn, objDocSettings);
                                }
                                else if (objKeyColumn.MappingType == SSColumnMapping.EnumColumnMappingType.Parameter)
                                {
                                    string strParameterPrefix = "";
                                    // For parameter mappings the mapped SQL text is inserted
                                    // as-is, then filter values and cell parameter values are
                                    // substituted into the whole statement built so far.
                                    strSQLStatement += $"{QuoteSqlIdentifier(objKeyColumn.DatabaseColumnName)} = {objKeyColumn.MappedToSQLQuery}";
                                    strSQLStatement = DBUtilities.InsertSQLParameterValues(strSQLStatement, objDocSettings.lstSSImportFilters, objDocSettings.lstLastSelectedFilterValues,
                                        AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin, objDocSettings.EnableMultiSelectImportFilter);

                                    strSQLStatement = CellParameter.InsertCellParameterValues(strSQLStatement, CellParameter.GetCellParametersInQuery(strSQLStatement, "@BrivaRelCellParameter", ref strParameterPrefix));
                                }
                                else
                                {
                                    // Any other mapping type stops the check; the general catch
                                    // below replaces this message with its own.
                                    strErrorMessage = "This is not a programmed key column type. The column type is " + objKeyColumn.DatabaseColumnName + ". Please contact the admin to fix this problem.";
                                    throw new Exception(strErrorMessage);
                                }
                                // Adds AND between conditions but not after the last key column.
                                if (lstExcelKeyColumnOrdered.IndexOf(objKeyColumn) != lstExcelKeyColumnOrdered.Count - 1)
                                    strSQLStatement += " AND ";
                            }

                            // Rows are handled in chunks of 200, which limits the search for the
                            // matching spreadsheet row to the current chunk; each row still runs
                            // its own query.
                            int lstRowsToBeCheckedChunkSize = 200;

                            // E.g. 450 rows give Ceiling(2.25) = 3 chunks.
                            int lstRowsToBeCheckedOuterLoopCount = (int)Math.Ceiling((double)lstRowsToBeChecked.Count / (double)lstRowsToBeCheckedChunkSize);
                            for (int i = 0; i < lstRowsToBeCheckedOuterLoopCount; i++)
                            {
                                int outerLoopStartingRecord = (lstRowsToBeCheckedChunkSize * i);
                                // The last chunk ends at the final row, so 450 rows give ranges
                                // 0-199, 200-399 and 400-449.
                                int outerLoopEndingRecord = (i == lstRowsToBeCheckedOuterLoopCount - 1) ? lstRowsToBeChecked.Count - 1 : lstRowsToBeCheckedChunkSize * (i + 1) - 1;
                                for (int j = outerLoopStartingRecord; j <= outerLoopEndingRecord; j++)
                                {


                                    foreach (SSColumnMapping objExcelKeyColumn in lstExcelKeyColumnOrdered.FindAll(x => x.MappingType == SSColumnMapping.EnumColumnMappingType.SpreadsheetColumn))
                                    {

                                        DBUtilities.SetParameterValue(objCommand.Parameters["@BrivaRelFilterValue" + objExcelKeyColumn.AbsoluteSheetColumnIndex.ToString()], lstRowsToBeChecked[j].K.PrimaryKeyValue.Find(x => x.I == objExcelKeyColumn.AbsoluteSheetColumnIndex).V, objExcelKeyColumn, objDocSettings);
                                    }
                                    objCommand.CommandText = strSQLStatement;

                                    // The previous reader was closed in the finally below; the
                                    // command cannot open a new one while an old one is still
                                    // open.
                                    objDataReader = objCommand.ExecuteReader();
                                    try
                                    {
                                    while (objDataReader.Read())
                                    {
                                        DateTime objDTLastUpdated;
                                        // Database rows with a null last-saved value are skipped
                                        // and never count as conflicts.
                                        if (objDataReader.IsDBNull(objDataReader.GetOrdinal(objLastSavedColumnMapping.DatabaseColumnName)) == false)
                                        {
                                            // Time-zone-aware columns are read as DateTimeOffset
                                            // and converted to local time before comparison.
                                            if (objLastSavedColumnMapping.ColumnType == SSColumnMapping.EnumColumnType.Timestamp_with_time_zone)
                                                objDTLastUpdated = objDataReader.GetDateTimeOffset(objDataReader.GetOrdinal(objLastSavedColumnMapping.DatabaseColumnName)).LocalDateTime;
                                            else
                                                objDTLastUpdated = objDataReader.GetDateTime(objDataReader.GetOrdinal(objLastSavedColumnMapping.DatabaseColumnName));

                                            // Rebuilds the row key from database values so the
                                            // matching spreadsheet row can be found.
                                            PrimaryKey tempPK = new PrimaryKey();
                                            foreach (SSColumnMapping objExcelColumn in lstExcelKeyColumnOrdered.FindAll(x => x.MappingType == SSColumnMapping.EnumColumnMappingType.SpreadsheetColumn))
                                            {

                                                string strKey = "";
                                                // Date keys are turned into OLE Automation serials
                                                // with a dot decimal separator so they match keys
                                                // taken from the spreadsheet, e.g. 45000.5 rather
                                                // than 45000,5.
                                                if (objExcelColumn.ColumnIsDate())
                                                    strKey = objDataReader.GetDateTime(objDataReader.GetOrdinal(objExcelColumn.DatabaseColumnName)).ToOADate().ToString().Replace(",", ".");
                                                else
                                                    strKey = objDataReader[objExcelColumn.DatabaseColumnName].ToString();

                                                tempPK.PrimaryKeyValue.Add(new C() { I = objExcelColumn.AbsoluteSheetColumnIndex, V = strKey });

                                                string hashKey = tempPK.AddKeyToHash(strKey);
                                            }
                                            // Looks up the spreadsheet row with this key within
                                            // the current chunk and reads its last-saved cell by
                                            // sheet column index.
                                            string strLastUpdatedValue = lstRowsToBeChecked.GetRange(outerLoopStartingRecord, outerLoopEndingRecord - outerLoopStartingRecord + 1).Find(X => X.K == tempPK).C.Find(x => x.I == objLastSavedColumnMapping.AbsoluteSheetColumnIndex).V;
                                            DateTime objDTLastUpdatedFromSpreadsheet;
                                            double dblOADateFromSpreadsheet;
                                            // The spreadsheet value is first read as a serial
                                            // number with en-US formatting; if that fails it is
                                            // parsed as date text in the current culture.
                                            if (Double.TryParse(strLastUpdatedValue, NumberStyles.Float, CultureInfo.GetCultureInfo("en-US"), out dblOADateFromSpreadsheet))
                                            {
                                                // Serials below 60 are moved forward one day before
                                                // conversion, e.g. 59.5 is converted as 60.5.
                                                if (dblOADateFromSpreadsheet < (double)60)
                                                {
                                                    dblOADateFromSpreadsheet = dblOADateFromSpreadsheet + (double)1;
                                                }
                                                objDTLastUpdatedFromSpreadsheet = DateTime.FromOADate(dblOADateFromSpreadsheet);
                                            }
                                            else if (!DateTime.TryParse(strLastUpdatedValue, out objDTLastUpdatedFromSpreadsheet))
                                            {
                                                // Builds a "column=value & column=value" description
                                                // of the row's key for the error text.
                                                string strPK = "";
                                                foreach (SSColumnMapping objKeyColumn in lstExcelKeyColumnOrdered)
                                                {
                                                    strPK += $"{objKeyColumn.DatabaseColumnName}={objDataReader[objKeyColumn.DatabaseColumnName].ToString()}";
                                                    if (lstExcelKeyColumnOrdered.IndexOf(objKeyColumn) != lstExcelKeyColumnOrdered.Count - 1)
                                                        strPK += " & ";
                                                }
                                                // Caught by the general catch below, which logs it
                                                // and returns a generic message instead of this
                                                // text.
                                                throw new Exception($"Column in Spreadsheet: [{objLastSavedColumnMapping.SpreadsheetColumnName}]; Row with {strPK}; is not a known date format. Export from BrivaRel was not Successful for objExportSetting : {objExportSetting.Name}.");
                                            }

                                            // Positive when the database copy was saved after the
                                            // spreadsheet's copy.
                                            TimeSpan objTimeSpan = objDTLastUpdated - objDTLastUpdatedFromSpreadsheet;
                                            // Only a database time more than 5 ms later counts as
                                            // a conflict; a spreadsheet time that is equal or
                                            // later does not.
                                            if (objTimeSpan.TotalMilliseconds > 5)
                                            {
                                                DCR objSpreadsheetDCR;
                                                objSpreadsheetDCR = objSpreadsheetDCR = lstRowsToBeChecked.GetRange(outerLoopStartingRecord, outerLoopEndingRecord - outerLoopStartingRecord + 1).Find(X => X.K == tempPK);

                                                // Builds the database side of the conflict with the
                                                // same sheet column indexes as the spreadsheet row,
                                                // so both can be shown side by side.
                                                DCR objDBDCR = new DCR();
                                                foreach (SSColumnMapping objColumnMapping in objExportSetting.lstColumnMapping.FindAll(x => x.MappingType == SSColumnMapping.EnumColumnMappingType.SpreadsheetColumn))
                                                {
                                                    objDBDCR.C.Add(new C() { V = objDataReader[objColumnMapping.DatabaseColumnName].ToString(), I = objColumnMapping.AbsoluteSheetColumnIndex });
                                                }
                                                // The last-saved value is added separately because
                                                // it is not a SpreadsheetColumn mapping; the
                                                // row-added column is added only when mapped.
                                                objDBDCR.C.Add(new C() { V = objDataReader[objLastSavedColumnMapping.DatabaseColumnName].ToString(), I = objLastSavedColumnMapping.AbsoluteSheetColumnIndex });
                                                if (objRowAddedColumnMapping != null)
                                                    objDBDCR.C.Add(new C() { V = objDataReader[objRowAddedColumnMapping.DatabaseColumnName].ToString(), I = objRowAddedColumnMapping.AbsoluteSheetColumnIndex });

                                                objDBDCR.K = tempPK;
                                                objTempConflictingDBRows.Add(objDBDCR);
                                                // Both lists are appended together, so entry n of
                                                // each describes the same row.
                                                objTempConflictingSpreedsheetRows.Add(objSpreadsheetDCR);

                                                blnReturn = true;
                                            }

                                        }
                                    }
                                    }
                                    finally
                                    {
                                        if (objDataReader != null && objDataReader.IsClosed == false)
                                            objDataReader.Close();
                                    }
                                }
                            }
                            LogHandler.LogInfoLevelDebug("Conflict Detection Complete - objExportSetting : " + objExportSetting.Name, MethodBase.GetCurrentMethod().Name);

                        }
                    }
                    // Dictionary.Add throws on a setting ID already present, which ends in the
                    // general catch; entries added for earlier settings remain in the caller's
                    // dictionaries.
                    dicConflictingDBRows.Add(objExportSetting.SSExportSettingID, objTempConflictingDBRows);
                    dicConflictingSpreadsheetRows.Add(objExportSetting.SSExportSettingID, objTempConflictingSpreedsheetRows);
                }
                objCommand.Close();
                objCommand = null;
                // Reports whether any setting produced a conflict.
                if (blnReturn == true)
                    return true;
                return false;
            }
            catch (SqlException ex)
            {
                // Only the first SQL error message is reported.
                strErrorMessage = "An error occured while trying to export the data. This could be due to an SQL error. Please contact your instructor/admin. Error message: " + Environment.NewLine + Environment.NewLine + "SQL Error Message: " + Environment.NewLine + ex.Errors[0].Message;
                return true;
            }
            catch (Exception ex)
            {
                LogHandler.LogError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                strErrorMessage = "An error occured while trying to perform conflict check during export operation. Please contact your instructor/admin.";
                return true;
            }
            finally
            {
                // Closes the command when an exception skipped the close in the try block.
                if (objCommand != null)
                    objCommand.Close();
            }
        }

        /// <summary>
        /// Brackets a SQL identifier and doubles any closing bracket, e.g. "dbo" becomes [dbo] and
        /// "a]b" becomes [a]]b]; null or empty names are returned unchanged.
        /// </summary>
        private static string QuoteSqlIdentifier(string strName)
        {
            if (string.IsNullOrEmpty(strName))
                return strName;
            return "[" + strName.Replace("]", "]]") + "]";
        }
    }
}
