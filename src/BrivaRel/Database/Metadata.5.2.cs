/*
 * Finds which pivoted cells of the flagged changed rows have no matching row yet in the mapped
 * table, and returns them as new rows to insert. It builds one parameterized SELECT from the key
 * columns and keeps a single SSDbCommand whose parameters persist across the loops. Filter and
 * query-based conditions are set once while the WHERE clause is built. Key-field parameters are
 * reset for each row, and the pivot key parameter is reset for each pivoted column before the
 * query runs. A pivot position becomes a new cell only when the query returns no row, and every
 * failure is logged and rethrown.
 */
using Microsoft.Data.Schema.ScriptDom;
using Microsoft.Data.Schema.ScriptDom.Sql;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BrivaRel.Database
{
    public partial class Metadata
    {
        private class SelectQueryTable
        {
            public string Alias { get; set; }

            public string TableName { get; set; }

            public string SchemaName { get; set; }
        }

        /// <summary>
        /// Returns one DCR per source row that produced at least one missing pivot value. Each DCR
        /// holds the value cells plus any SheetColumnName cells taken from the same source row.
        /// </summary>
        public static List<DCR> GetNewPivotedValuesToInsert(SSExportSetting objExportRange,
            SSPersistedDocSettings objDocSettings,
            string strSQLPassword)
        {
            try
            {
                List<DCR> lstRowsToInsert = new List<DCR>();

                SSDbCommand objCommand = new SSDbCommand(objDocSettings.DatabaseConnection, strSQLPassword);

                // Sorting by sheet index makes the WHERE conditions appear in sheet column order.
                List<SSColumnMapping> lstKeyColumns = objExportRange.lstColumnMapping.FindAll(x => x.IsKeyColumn)
                                                        .OrderBy(x => x.AbsoluteSheetColumnIndex).ToList();


                // Only changed rows whose M flag is set are processed.
                List<DCR> lstRows = objExportRange.lstChangedRows.FindAll(x => x.M);
                // The Row_ColoumnTitle key column fills @BrivaRel_PivotKey, and its mapping is
                // passed when that parameter's value is set for each pivoted column.
                SSColumnMapping objValueToPivotColumn = lstKeyColumns.Find(x => x.MappingType == MappingTypes.Row_ColoumnTitle);

                // The mapping whose database column equals PivotValueColumn marks the first
                // pivoted sheet column. If none matches, Find returns null, the next line throws,
                // and the outer catch logs and rethrows.
                SSColumnMapping firstColumn =
                  objExportRange.lstColumnMapping.Find(x => x.DatabaseColumnName == objExportRange.PivotValueColumn);

                int firstPivotedColumnAbsoluteSheetIndex = firstColumn.AbsoluteSheetColumnIndex;
                // The range is inclusive: a first index of 5 with 3 pivoted columns gives a last
                // column of 7, so columns 5, 6 and 7 are visited.
                int lastSheetColumn = firstPivotedColumnAbsoluteSheetIndex + objExportRange.lstPivotedColumns.Count - 1;

                string strSelectQuery =
                    $"SELECT [{string.Join("], [", lstKeyColumns.Select(x => x.DatabaseColumnName).ToList())}] " +
                    $"FROM [{objExportRange.MappedToDatabase}].[{objExportRange.MappedToSchema}]." +
                    $"[{objExportRange.MappedToTable}]{Environment.NewLine}";

                // No trailing space is added here because every condition below starts with its
                // own leading space.
                strSelectQuery += "WHERE";

                // Each key column adds one equality condition, and the conditions are joined with
                // AND below.
                foreach (SSColumnMapping objKeyColumn in lstKeyColumns)
                {
                    switch (objKeyColumn.MappingType)
                    {
                        case MappingTypes.KeyField:

                            // Key parameters are named by sheet index, such as @BrivaRel_Key_3,
                            // and get their values per row further down.
                            strSelectQuery += $" [{objKeyColumn.DatabaseColumnName}" +
                                $"] = @BrivaRel_Key_{objKeyColumn.AbsoluteSheetColumnIndex}";

                            objCommand.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter(
                                $"@BrivaRel_Key_{objKeyColumn.AbsoluteSheetColumnIndex}",
                                DBUtilities.GetSqlDbTypeFromString(objKeyColumn.ColumnType.ToString())));

                            break;

                        // One parameter serves every pivoted column; its value is replaced before
                        // each execution.
                        case MappingTypes.Row_ColoumnTitle:

                            strSelectQuery += $" [{objKeyColumn.DatabaseColumnName}] = @BrivaRel_PivotKey";

                            objCommand.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter(
                             "@BrivaRel_PivotKey",
                             DBUtilities.GetSqlDbTypeFromString(objKeyColumn.ColumnType.ToString())));

                            break;

                        case MappingTypes.Filter:

                            // Spaces are removed from the filter name to form the parameter name.
                            // The value is set right away because it stays the same for every row.
                            // If no last selected value has this filter name, Find returns null
                            // and reading FilterValues throws.
                            string strParamName = $"@BrivaRel_Filter_{objKeyColumn.FilterName.Replace(" ", "")}";
                            string strFilterValue = objDocSettings.lstLastSelectedFilterValues
                                                        .Find(x => x.FilterName == objKeyColumn.FilterName).FilterValues;

                            // InsertFilterValue_Part is one-based. With "A,B,C" and part 2 the
                            // value becomes "B" and the name gets a 2 suffix. With fewer parts
                            // than requested, the whole string is kept, but the suffix is still
                            // added.
                            if (objKeyColumn.InsertFilterValue_Part > 0)
                            {
                                List<string> lstValues = strFilterValue.Split(',').ToList();
                                if (lstValues.Count >= objKeyColumn.InsertFilterValue_Part)
                                {
                                    strFilterValue = lstValues[objKeyColumn.InsertFilterValue_Part - 1];
                                }

                                strParamName += objKeyColumn.InsertFilterValue_Part;
                            }

                            strSelectQuery += $" [{objKeyColumn.DatabaseColumnName}] = {strParamName}";
                            objCommand.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter(
                               strParamName, DBUtilities.GetSqlDbTypeFromString(objKeyColumn.ColumnType.ToString())));

                            DBUtilities.SetParameterValue(objCommand.Parameters[strParamName], strFilterValue,
                                 objKeyColumn, objDocSettings);
                            break;

                        case MappingTypes.SqlQuery:

                            string strTestSelectQuery = "";

                            // The mapped SQL text becomes the right-hand side of the condition
                            // instead of a parameter.
                            strSelectQuery += $" [{objKeyColumn.DatabaseColumnName}] = {objKeyColumn.MappedToSQLQuery}";

                            // Substitution runs over the whole query built so far, so conditions
                            // added earlier are passed through it again.
                            strSelectQuery = DBUtilities.InsertSQLParameterValues(strSelectQuery,
                                objDocSettings.lstSSImportFilters, objDocSettings.lstLastSelectedFilterValues,
                                AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin,
                                objDocSettings.EnableMultiSelectImportFilter);

                            strSelectQuery = CellParameter.InsertCellParameterValues(strSelectQuery,
                                CellParameter.GetCellParametersInQuery(strSelectQuery, 
                                        Configuration.CellParameterPrefix, ref strTestSelectQuery));

                            break;

                        default:
                            throw new Exception($"Unknown mapping type of key column {objKeyColumn.DatabaseColumnName}.");
                    }

                    // AND is added after every condition except the last, so the clause never ends
                    // with a dangling AND.
                    if (lstKeyColumns.IndexOf(objKeyColumn) != (lstKeyColumns.Count - 1))
                    {
                        strSelectQuery += $"{Environment.NewLine}AND";
                    }
                }

                int batchSize = 1000;
                var count = lstRows.Count;
                // Rows are walked in slices of 1000, and each row still runs its own queries. For
                // 2500 rows this gives 3 slices starting at 0, 1000 and 2000, the last holding
                // 500. With no rows the loop does not run.
                var noOfBatch = (int)Math.Ceiling((double)count / batchSize);

                for (int j = (0); j < noOfBatch; j++)
                {
                    var startAt = batchSize * (j);
                    // For any slice but the last, this works out to batchSize; the last slice
                    // takes the remainder.
                    var noOfItems = (j == noOfBatch - 1) ? count - (batchSize * (j)) : (batchSize * (j + 1)) - (batchSize * (j));

                    for (int i = startAt; i <= (startAt + noOfItems - 1); i++)
                    {
                        List<int> lstIndices = new List<int>();
                        // The sheet indices of SheetColumnName mappings are copied into each new
                        // row next to the value cell.
                        List<SSColumnMapping> columnMappings = objExportRange.lstColumnMapping.FindAll
                        (item => item.MappingType == MappingTypes.SheetColumnName);
                        if (columnMappings != null)
                        {
                            lstIndices = columnMappings
                                .Select(x => x.AbsoluteSheetColumnIndex).ToList();
                        }

                        // The key parameters take this row's PrimaryKeyValue entries, matched by
                        // sheet index. A missing entry makes Find return null and the call throws.
                        foreach (SSColumnMapping objPKColumn in lstKeyColumns.FindAll(x => x.MappingType == MappingTypes.KeyField))
                        {
                            DBUtilities.SetParameterValue(objCommand.Parameters[
                                $"@BrivaRel_Key_{objPKColumn.AbsoluteSheetColumnIndex}"],
                                lstRows[i].K.PrimaryKeyValue.Find(
                                        c => c.I == objPKColumn.AbsoluteSheetColumnIndex).V, objPKColumn, objDocSettings);
                        }

                        DCR objNewRow = new DCR();
                        // These are the sheet indices the source row has cells for; the check
                        // below uses them.
                        List<int> lstRowColumns = lstRows[i].C.Select(x => x.I).ToList();

                        for (int pivotColumnAbsIndex = firstPivotedColumnAbsoluteSheetIndex;
                                    pivotColumnAbsIndex <= lastSheetColumn;
                                    pivotColumnAbsIndex += 1)
                        {
                            // only insert if we have value/userdefined value else default (eg autoidentity) or nulls (pivotcolumns not in result set) 
                            if (firstColumn.UserDefinedDefaultValue.Length > 0 || lstRowColumns.Contains(pivotColumnAbsIndex))
                            {
                                // ExcelColumnOrder counts from 1 at the first pivoted column: with
                                // a first index of 5, index 7 maps to order 3.
                                SSPivotedColumnInfo objPivotedInfo = objExportRange.lstPivotedColumns.Find(
                                         // absolute value(minus the prev cols) that can be mapped to pivotedcolumninfo
                                         // abs value only starts counting from the pivoted column as 1
                                         x =>
                                         x.ExcelColumnOrder == pivotColumnAbsIndex - firstPivotedColumnAbsoluteSheetIndex + 1
                                 );

                                // Pivot positions with no pivoted column info are skipped without
                                // running a query.
                                if (objPivotedInfo != null)
                                {
                                    DBUtilities.SetParameterValue(objCommand.Parameters["@BrivaRel_PivotKey"],
                                         objPivotedInfo.DatabaseKey, objValueToPivotColumn, objDocSettings);

                                    objCommand.CommandText = strSelectQuery;

                                    using (var reader = objCommand.ExecuteReader())
                                    {
                                        // No returned row means this key and pivot key pair is
                                        // missing from the table, so the value becomes an insert.
                                        // An existing row adds nothing for this position.
                                        if (!reader.Read())
                                        {

                                            string strValueToInsert = "";

                                            // The outer check guarantees that when the row has no
                                            // cell here, the user-defined default is non-empty, so
                                            // the default is used.
                                            if (lstRows[i].C.Exists(c => c.I == pivotColumnAbsIndex))
                                            {
                                                strValueToInsert =
                                                    lstRows[i].C.Find(c => c.I == pivotColumnAbsIndex).V;
                                            }
                                            else
                                            {
                                                strValueToInsert = firstColumn.UserDefinedDefaultValue;
                                            }

                                            C objValueColumn = new C
                                            {
                                                I = pivotColumnAbsIndex,
                                                V = strValueToInsert
                                            };

                                            objNewRow.C.Add(objValueColumn);


                                            // insert also select values for columns besides the 
                                            // value column (if selected in the source e.g. to create a new account), 
                                            foreach (int iColumnIndex in lstIndices)
                                            {
                                                // Each sheet column cell is copied only once per new
                                                // row, even though this loop runs again for every
                                                // missing pivot position.
                                                C objSheetColumn = lstRows[i].C.Find(c => c.I == iColumnIndex);
                                                if (objSheetColumn != null && !objNewRow.C.Exists(c => c.I == iColumnIndex))
                                                {
                                                    objNewRow.C.Add(objSheetColumn);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Rows where every pivot position already existed, or was skipped, produce
                        // no output.
                        if (objNewRow.C.Count > 0)
                        {
                            objNewRow.I = false;
                            // The new row carries the source row's key data so it can be matched
                            // back to the same sheet row.
                            objNewRow.K = lstRows[i].K;

                            lstRowsToInsert.Add(objNewRow);
                        }
                    }
                }

                return lstRowsToInsert;
            }
            catch (Exception ex)
            {
                LogHandler.LogError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                // The exception is rethrown after logging, so callers still see the original
                // failure.
                throw;
            }
        }
    }
}
