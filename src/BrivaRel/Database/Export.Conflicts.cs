/*
 * Runs optimistic conflict detection before an export. For each export setting that has conflict
 * detection enabled and modified rows, it builds one parameterised SELECT that matches the
 * setting's key columns. It runs that query once per changed sheet row and compares the database's
 * modified timestamp with the timestamp stored in the sheet row. Any row whose database timestamp
 * is later is recorded twice: a copy built from the database values goes into one dictionary, and
 * the sheet row goes into the other, both keyed by the setting's ID. One shared command serves
 * every setting and is closed in the finally block.
 */
using Microsoft.Data.SqlClient;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace BrivaRel.Database
{
    public partial class Export
    {

        /// <summary>
        /// Returns true when at least one conflict was found for any setting. Both dictionaries
        /// receive one entry per setting, which may be an empty list, so callers can index them by
        /// every setting ID. On a SQL error or any other exception it returns false and sets
        /// strErrorMessage instead. The two column-name lists are not touched here. SetProgressText
        /// is invoked dynamically with one string argument.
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
            // Created once and reused for every setting, so its parameter list must be cleared
            // before each setting builds its own query.
            SSDbCommand objDbCommand = null;
            bool blnConflictDetected = false;

            try
            {
                objDbCommand = new SSDbCommand(objDBConnection, strSQLPassword);
                // Every setting passes through here, whether or not it is checked, so each one
                // ends up with its own pair of dictionary entries.
                foreach (SSExportSetting objExportSetting in lstExportSettings)
                {
                    SqlDataReader objDBReader = null;

                    List<DCR> lstConflictingDBRows = new List<DCR>();
                    List<DCR> lstConflictingSpreadsheetRows = new List<DCR>();

                    //We need to check all changed data rows for every export setting.
                    List<DCR> lstChangedSpreadsheetRows = objExportSetting.lstChangedRows.FindAll(x => x.M);
                    //We also need to make sure that the column mappings return in their proper column order.
                    //This is important when we are generating the query's so that we send over the correct data.
                    List<SSColumnMapping> lstExportSettingMappings = objExportSetting.lstColumnMapping.FindAll(x => x.IsKeyColumn == true).OrderBy(x => x.AbsoluteSheetColumnIndex).ToList();

                    // The query is built and run only when detection is on and at least one row
                    // carries the M flag. Other settings skip straight to adding their empty
                    // lists.
                    if (objExportSetting.IsConflictDetectionEnabled && lstChangedSpreadsheetRows.Count > 0)
                    {
                        
                        LogHandler.LogInfoLevelDebug(string.Format("Conflict detection is enabled. Analyzing export setting {0}.", objExportSetting.Name), MethodBase.GetCurrentMethod().Name);
                        // DynamicInvoke binds at run time, so the delegate must accept exactly one
                        // string argument or this call throws.
                        SetProgressText.DynamicInvoke("Conflict detection. This may take a while...");

                        //Get settings that we need from our export settings
                        SSColumnMapping objLastSavedColumnMapping = objExportSetting.lstColumnMapping.Find(x => (int)x.MappingType == (int)MappingTypes.ModifiedDateTime);
                        // The ModifiedBy mapping is optional and is null-checked later. The
                        // ModifiedDateTime mapping found just above is read without a check, so
                        // enabled detection needs one.
                        SSColumnMapping objLastSavedByColumnMapping = objExportSetting.lstColumnMapping.Find(x => (int)x.MappingType == (int)MappingTypes.ModifiedBy);

                        // Clears the parameters left over from the previous setting, because names
                        // such as @param3 would otherwise collide.
                        objDbCommand.Parameters.Clear();
                        //Build our sql query.
                        //We want to build a query for every changed row. Since all key columns can be used in queries, we need to mimic the logic here.
                        string strQuery = "SELECT * FROM [" + EscapeIdentifier(objExportSetting.MappedToDatabase) + "].[" + EscapeIdentifier(objExportSetting.MappedToSchema) + "].[" + EscapeIdentifier(objExportSetting.MappedToTable) + "]" + Environment.NewLine;

                        // The WHERE clause joins one equality per key column, in sheet-column
                        // order. For example, keys at sheet indexes 2 and 5 give "[Id] = @param2
                        // AND [Region] = @param5".
                        strQuery += "WHERE ";
                        foreach (SSColumnMapping objKeyColumn in lstExportSettingMappings)
                        {
                            // Each key kind supplies its value differently: spreadsheet keys
                            // change per row, filter keys are fixed for the whole run, and
                            // SQL-query keys are written inline into the text.
                            switch (objKeyColumn.MappingType)
                            {
                                case MappingTypes.MapToSpreadsheet:
                                    // The parameter is named after the absolute sheet column
                                    // index. That lets the row loop find it again and refill only
                                    // its value.
                                    strQuery += "[" + EscapeIdentifier(objKeyColumn.DatabaseColumnName) + "] = @param" + objKeyColumn.AbsoluteSheetColumnIndex.ToString();
                                    objDbCommand.Parameters.Add(new SqlParameter("@param" + objKeyColumn.AbsoluteSheetColumnIndex,
                                        DBUtilities.GetSqlDbTypeFromString(objKeyColumn.ColumnType.ToString())));
                                    break;
                                case MappingTypes.InsertFilterValue:
                                    // Spaces in the filter name become underscores so the result
                                    // forms a single parameter token.
                                    string strParameterName = "@SSFilter_" + objKeyColumn.FilterName.Replace(" ", "_");
                                    // Takes the filter value last chosen in the document. The code
                                    // assumes a matching filter entry exists.
                                    string strParameterValue = objDocSettings.lstLastSelectedFilterValues.Find(objFilterValue => objFilterValue.FilterName == objKeyColumn.FilterName).FilterValues;
                                    //If we have multiple parts, we need to handle where their value comes from and create consistent names
                                    if (objKeyColumn.InsertFilterValue_Part > 0)
                                    {
                                        //Select the part that should be used by the column
                                        List<string> lstParts = strParameterValue.Split((char)164).ToList();
                                        // A part number larger than the number of parts leaves the
                                        // whole unsplit value in place. For example, a value with
                                        // two parts and Part 3 keeps the full string.
                                        if (lstParts.Count >= objKeyColumn.InsertFilterValue_Part)
                                        {
                                            strParameterValue = lstParts[objKeyColumn.InsertFilterValue_Part - 1];
                                        }

                                        // Appending the part number keeps the names distinct when
                                        // two columns use different parts of one filter, such as
                                        // @SSFilter_Region1 and @SSFilter_Region2.
                                        strParameterName += objKeyColumn.InsertFilterValue_Part;
                                    }
                                    
                                    strQuery += "[" + EscapeIdentifier(objKeyColumn.DatabaseColumnName) + "] = " + strParameterName;
                                    objDbCommand.Parameters.Add(new SqlParameter(strParameterName,
                                        DBUtilities.GetSqlDbTypeFromString(objKeyColumn.ColumnType.ToString())));
                                    // The filter value is set once here, because it is the same
                                    // for every changed row.
                                    DBUtilities.SetParameterValue(objDbCommand.Parameters[strParameterName],
                                        strParameterValue,
                                        objKeyColumn,
                                        objDocSettings);
                                    break;
                                case MappingTypes.MapToSQLQuery:
                                    string strParameterString = "";
                                    // The mapped SQL text is inlined as a subquery. Filter values,
                                    // the current login and cell parameters are then substituted
                                    // into the whole query built so far.
                                    strQuery += "[" + EscapeIdentifier(objKeyColumn.DatabaseColumnName) + "] = (" + objKeyColumn.MappedToSQLQuery + ")";
                                    strQuery = DBUtilities.InsertSQLParameterValues(strQuery,
                                        objDocSettings.lstSSImportFilters,
                                        objDocSettings.lstLastSelectedFilterValues,
                                        AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin,
                                        objDocSettings.EnableMultiSelectImportFilter);
                                    strQuery = CellParameter.InsertCellParameterValues(strQuery, CellParameter.GetCellParametersInQuery(strQuery, "?", ref strParameterString));
                                    break;
                                default:
                                    // Any other key mapping type stops the whole check. The
                                    // general catch below then replaces this message with its own
                                    // generic one.
                                    strErrorMessage = "Mapped column " + objKeyColumn.DatabaseColumnName + " is not of type column, worksheet parameter or sql query. Please re-configure this core before proceeding.";
                                    throw new Exception(strErrorMessage);
                            }
                            // IndexOf compares by reference, so only the last key column in the
                            // list gets no trailing " AND ".
                            if (lstExportSettingMappings.IndexOf(objKeyColumn) != lstExportSettingMappings.Count - 1)
                            {
                                strQuery += " AND ";
                            }
                        }

                        //Process the changed rows in sections.
                        var maxRowsPerSection = 2000;
                        var totalRows = lstChangedSpreadsheetRows.Count;
                        // Splits the changed rows into blocks of 2000. For example, 4500 rows give
                        // 3 sections covering 0–1999, 2000–3999 and 4000–4499. Each row still gets
                        // its own query.
                        var totalSections = (int) Math.Ceiling((double) totalRows / (double) maxRowsPerSection);
                        for (var currentSection = 0; currentSection < totalSections; currentSection++)
                        {
                            var startIndex = maxRowsPerSection * currentSection;

                            // The last section stops at the final row instead of at a full block
                            // boundary.
                            var stopIndex = currentSection == totalSections - 1
                                ? totalRows - 1
                                : maxRowsPerSection * (currentSection + 1) - 1;
                            
                            for (int i = startIndex; i <= stopIndex; i++)
                            {
                                // Only spreadsheet-mapped keys take their value from the row;
                                // filter and SQL-query keys keep what was set above. The value is
                                // looked up in the row's key by sheet index.
                                foreach (SSColumnMapping objExcelKeyColumn in lstExportSettingMappings.FindAll(x => x.MappingType == MappingTypes.MapToSpreadsheet)) // can only do primary key columns for this mapping type
                                {
                                    DBUtilities.SetParameterValue(objDbCommand.Parameters["@param" + objExcelKeyColumn.AbsoluteSheetColumnIndex],
                                        lstChangedSpreadsheetRows[i].K.PrimaryKeyValue.Find(x => x.I == objExcelKeyColumn.AbsoluteSheetColumnIndex).V,
                                        objExcelKeyColumn,
                                        objDocSettings);
                                }

                                // The text is the same for every row; only the parameter values
                                // differ between executions.
                                objDbCommand.CommandText = strQuery;
                                objDBReader = objDbCommand.ExecuteReader();
                                try
                                {
                                // More than one database row can match the key, and each match is
                                // checked on its own.
                                while (objDBReader.Read())
                                {
                                    DateTime ConflictDetectionDBTimestamp;
                                    // Database rows with a NULL modified timestamp are never
                                    // reported as conflicts.
                                    if (!objDBReader.IsDBNull(objDBReader.GetOrdinal(objLastSavedColumnMapping.DatabaseColumnName)))
                                    {
                                        // A datetimeoffset value is converted to local time so
                                        // that it compares with the local times stored in the
                                        // sheet.
                                        if (objLastSavedColumnMapping.ColumnType == DatabaseColumnTypes.Datetimeoffset)
                                        {
                                            ConflictDetectionDBTimestamp =
                                                objDBReader.GetDateTimeOffset(objDBReader.GetOrdinal(objLastSavedColumnMapping.DatabaseColumnName))
                                                    .LocalDateTime;
                                        }
                                        else
                                        {
                                            ConflictDetectionDBTimestamp =
                                                objDBReader.GetDateTime(objDBReader.GetOrdinal(objLastSavedColumnMapping.DatabaseColumnName));
                                        }

                                        // Rebuilds a key from the database values, in the same
                                        // format the sheet uses, so its hash can be matched
                                        // against the changed rows.
                                        PrimaryKey objPrimaryKey = new PrimaryKey();

                                        foreach (SSColumnMapping objKeyColumn in lstExportSettingMappings.FindAll(x => (int)x.MappingType == (int)MappingTypes.MapToSpreadsheet))
                                        {
                                            string strValue = "";
                                            if (objKeyColumn.ColumnIsDate())
                                            {
                                                // Date keys are turned into an OLE Automation serial
                                                // number with '.' as the decimal separator, matching
                                                // how the sheet stores dates, so the hashes agree.
                                                strValue = objDBReader.GetDateTime(objDBReader.GetOrdinal(objKeyColumn.DatabaseColumnName)).ToOADate().ToString()
                                                    .Replace(',', '.');
                                            }
                                            else
                                            {
                                                strValue = objDBReader[objKeyColumn.DatabaseColumnName].ToString();
                                            }

                                            objPrimaryKey.PrimaryKeyValue.Add(new C
                                            {
                                                I = objKeyColumn.AbsoluteSheetColumnIndex,
                                                V = strValue
                                            });

                                            // Each value is added to the key's hash in
                                            // sheet-column order, the same order used to build the
                                            // sheet rows' hashes.
                                            string strHash = objPrimaryKey.AddKeyToHash(strValue);
                                        }

                                        // The sheet's last-saved value is read from the cells of
                                        // the row whose key was just queried.
                                        string strDocLastSavedTimestampValue = lstChangedSpreadsheetRows.GetRange(startIndex, stopIndex - startIndex + 1).Find(x => x == lstChangedSpreadsheetRows[i]).C.Find(x => x.I == objLastSavedColumnMapping.AbsoluteSheetColumnIndex).V;
                                        DateTime dtDocLastSavedTimestampValue;
                                        double dblDocLastSavedTimestampValue;
                                        // The value is first read as a number using en-US rules,
                                        // so "45000.5" parses the same way on any machine.
                                        if (double.TryParse(strDocLastSavedTimestampValue, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.GetCultureInfo("en-us"), out dblDocLastSavedTimestampValue))
                                        {
                                            // Serial values below 60 are shifted up by one day
                                            // before conversion. For example, 45 becomes 46.
                                            if (dblDocLastSavedTimestampValue < 60)
                                            {
                                                dblDocLastSavedTimestampValue = dblDocLastSavedTimestampValue + 1;
                                            }

                                            dtDocLastSavedTimestampValue = DateTime.FromOADate(dblDocLastSavedTimestampValue);
                                        }
                                        else if (!DateTime.TryParse(strDocLastSavedTimestampValue, out dtDocLastSavedTimestampValue))
                                        {
                                            string strPrimaryKey = "";

                                            foreach (SSColumnMapping objKeyColumn in lstExportSettingMappings)
                                            {
                                                strPrimaryKey += "[" + objKeyColumn.DatabaseColumnName + "] = " + objDBReader[objKeyColumn.DatabaseColumnName] + " ";

                                                if (lstExportSettingMappings.IndexOf(objKeyColumn) != lstExportSettingMappings.Count - 1)
                                                {
                                                    strPrimaryKey += ", ";
                                                }
                                            }

                                            // This exception reaches the general catch, which logs
                                            // it and returns false with the generic message.
                                            throw new Exception("Error: The last saved timestamp in column " + objLastSavedColumnMapping.SpreadsheetColumnName + " could not be read for the row with key " + strPrimaryKey + ". Update query will be ignored. Export Setting which caused this error: " + objExportSetting.Name + ".");
                                        }

                                        // Only a database timestamp strictly later than the
                                        // sheet's counts as a conflict. For example, 10:00:00.500
                                        // against 10:00:00.000 gives +500 ms, which is a conflict;
                                        // equal times are not.
                                        if ((ConflictDetectionDBTimestamp - dtDocLastSavedTimestampValue).TotalMilliseconds > 0)
                                        {
                                            //Retrieve the row, now that we know there's been a conflict and it's important
                                            DCR dbRow = lstChangedSpreadsheetRows.GetRange(startIndex, stopIndex - startIndex + 1).Find(x => x.K.PrimaryKeyHash == objPrimaryKey.PrimaryKeyHash);
                                            
                                            //Create a new row
                                            DCR dcRow = new DCR();

                                            // Copies the database values of every
                                            // spreadsheet-mapped column, not just the keys, so the
                                            // caller can show the server's version of the row.
                                            foreach (SSColumnMapping objKeyColumn in objExportSetting.lstColumnMapping.FindAll(x => (int)x.MappingType == (int)MappingTypes.MapToSpreadsheet))
                                            {
                                                //For each of the mapped columns, add them to our DCR's row object
                                                dcRow.C.Add(new C
                                                                {
                                                                    V = objDBReader[objKeyColumn.DatabaseColumnName].ToString(),
                                                                    I = objKeyColumn.AbsoluteSheetColumnIndex
                                                                });
                                            }

                                            //Update the last saved time with the result from our query
                                            dcRow.C.Add(new C
                                            {
                                                V = objDBReader[objLastSavedColumnMapping.DatabaseColumnName].ToString(),
                                                I = objLastSavedColumnMapping.AbsoluteSheetColumnIndex
                                            });
                                            
                                            // The modified-by value is included only when such a
                                            // mapping exists.
                                            if (objLastSavedByColumnMapping != null)
                                            {
                                                dcRow.C.Add(new C
                                                {
                                                    V = objDBReader[objLastSavedByColumnMapping.DatabaseColumnName].ToString(),
                                                    I = objLastSavedByColumnMapping.AbsoluteSheetColumnIndex
                                                });
                                            }

                                            // Gives the database copy the rebuilt key, so its hash
                                            // matches the sheet row it was compared with.
                                            dcRow.K = objPrimaryKey;

                                            //And add the rows to their respective containers
                                            lstConflictingDBRows.Add(dcRow);
                                            lstConflictingSpreadsheetRows.Add(dbRow);
                                            // The flag stays true for the rest of the call once
                                            // any setting has a conflict.
                                            blnConflictDetected = true;
                                        }
                                    }
                                }
                                }
                                finally
                                {
                                // The reader must be closed before the next ExecuteReader on the
                                // same command, which is why this runs once per row in finally.
                                if (objDBReader != null)
                                {
                                    objDBReader.Close();
                                }
                                }
                            }
                        }

                        LogHandler.LogInfoLevelDebug(string.Format("Conflict detection complete on {0}", objExportSetting.Name), MethodBase.GetCurrentMethod().Name);

                    }
                    // Dictionary.Add throws on a duplicate setting ID or a key already in the
                    // passed dictionaries. That exception is caught below and turned into a false
                    // result.
                    dicConflictingDBRows.Add(objExportSetting.SSExportSettingID, lstConflictingDBRows);
                    dicConflictingSpreadsheetRows.Add(objExportSetting.SSExportSettingID, lstConflictingSpreadsheetRows);
                } //End for each loop for saving all Export Settings, whether changed or not

                return blnConflictDetected;
            }
            catch (SqlException objDBException)
            {
                // Only the first SQL error's message is reported; the query text itself is not
                // included.
                strErrorMessage = "Conflict detection failed with SQL Error:" + Environment.NewLine
                    + Environment.NewLine
                    + "Query triggering error: " + Environment.NewLine
                    + objDBException.Errors[0].Message;
                return false;
            }
            catch (Exception objException)
            {
                LogHandler.LogError(objException.ToString(), MethodBase.GetCurrentMethod().Name);
                // Logs the full exception for diagnosis and gives the caller a generic message.
                strErrorMessage = "Conflict detection failed. Please contact support@spreadsheet-vendor.example.";
                return false;
            }
            finally
            {
                if (objDbCommand != null)
                {
                    // Runs on success and on both failure paths, so the shared command is closed
                    // once per call.
                    objDbCommand.Close();
                }
            }

        }

        /// <summary>
        /// Doubles every ']' so a name cannot end the bracketed identifier early; null becomes an
        /// empty name. For example, "a]b" becomes "a]]b", which is written as [a]]b].
        /// </summary>
        private static string EscapeIdentifier(string strIdentifier)
        {
            return (strIdentifier ?? "").Replace("]", "]]");
        }
    }
}
