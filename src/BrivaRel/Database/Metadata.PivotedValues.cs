/*
 * Works out which pivoted cells still need rows inserted into the mapped table. It builds one
 * parameterised SELECT over the key columns, with each key column's mapping type deciding how its
 * parameter is filled. The query then runs once per row and pivoted column, with the row's key
 * values and that column's database key bound. Cells whose key combination returns no row are
 * gathered, with the row's other writable values, into new DCR entries. The command and its
 * parameters are shared by every query, so parameters are created once and only their values
 * change per run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using System.Data;
using Microsoft.Data.SqlClient;

namespace BrivaRel.Database
{
    public partial class Metadata
    {
        #region Public
        /// <summary>
        /// Apply the inserting of Pivot-Columns.
        /// Returns a list with an DCR info and the column info to insert.
        /// The values of the pivoted relevant cells are getting concated to an DCR info (id + value).
        /// </summary>
        /// <param name="objExportRange">The exporting range info.</param>
        /// <param name="objDocSettings">The document settings.</param>
        /// <param name="strSQLPassword">The SQL password.</param>
        /// <returns>The rows with the pivoted values to insert</returns>
        public static List<DCR> GetNewPivotedValuesToInsert(SSExportSetting objExportRange, SSPersistedDocSettings objDocSettings, string strSQLPassword)
        {
            try
            {
                SSDbCommand objSSDbCommand = new SSDbCommand(objDocSettings.DatabaseConnection, strSQLPassword);

                List<DCR> lstDCR = new List<DCR>();
                // Key columns are sorted by sheet position so the WHERE conditions come out in a
                // stable order. The "and" joining logic below also relies on their index in this
                // list.
                List<SSColumnMapping> keyColumns = (objExportRange.lstColumnMapping.FindAll(x => x.IsKeyColumn)).OrderBy(x => x.AbsoluteSheetColumnIndex).ToList();
                // Only the changed rows whose M is set are processed.
                List<DCR> pivotColumns = objExportRange.lstChangedRows.FindAll(x => x.M);
                // The one key column whose value comes from the pivoted column's database key
                // rather than from the sheet; it feeds @InsertColumnStatic.
                SSColumnMapping keyValueColumn = keyColumns.Find(x => x.MappingType == MappingTypes.PivotKeyColumn);

                SSColumnMapping pivotValueColumn = objExportRange.lstColumnMapping.Find(x => x.DatabaseColumnName == objExportRange.PivotValueColumn);

                /// This is a hard dependency!
                int firstPivotedColumnAbsoluteSheetIndex = pivotValueColumn.AbsoluteSheetColumnIndex;
                // The pivoted columns are taken to sit next to each other from the pivot value
                // column onward; e.g. start index 5 with three pivoted columns covers sheet
                // columns 5 to 7.
                int lastPivotedColumnAbsoluteSheetIndex = firstPivotedColumnAbsoluteSheetIndex + objExportRange.lstPivotedColumns.Count - 1;

                // The table name is written unbracketed from the mapping; only values go through
                // parameters.
                string strQuery = @"SELECT " + string.Join(", ", keyColumns.Select(x => x.DatabaseColumnName).ToList()) + " FROM " + objExportRange.MappedToDatabase + "." + objExportRange.MappedToSchema + "." + objExportRange.MappedToTable + "" +
                    System.Environment.NewLine;
                strQuery += @"WHERE ";

                foreach (SSColumnMapping objKeyColumn in keyColumns)
                {
                    switch (objKeyColumn.MappingType)
                    {
                        case MappingTypes.MapToSpreadsheet:
                            {
                                // The parameter name carries the sheet column index, e.g.
                                // @InsertColumn3, so each row can later find and fill its own key
                                // value.
                                strQuery += objKeyColumn.DatabaseColumnName + @" = @InsertColumn" + objKeyColumn.AbsoluteSheetColumnIndex.ToString();
                                objSSDbCommand.Parameters.Add(new SqlParameter("@InsertColumn" + objKeyColumn.AbsoluteSheetColumnIndex.ToString(), DBUtilities.GetSqlDbTypeFromString(objKeyColumn.ColumnType.ToString())));
                                break;
                            }
                        case MappingTypes.PivotKeyColumn:
                            {
                                // Only one such parameter exists; its value is reset for each
                                // pivoted column before the query runs.
                                strQuery += objKeyColumn.DatabaseColumnName + @" = @InsertColumnStatic";
                                objSSDbCommand.Parameters.Add(new SqlParameter("@InsertColumnStatic", DBUtilities.GetSqlDbTypeFromString(objKeyColumn.ColumnType.ToString())));
                                break;
                            }
                        case MappingTypes.InsertFilterValue:
                            {
                                // Spaces are removed to form a valid parameter name; e.g. filter
                                // "Region Code" gives @InsertFilterRegionCode.
                                string strParameterName = "@InsertFilter" + objKeyColumn.FilterName.Replace(" ", "");
                                string strFilterValue = objDocSettings.lstLastSelectedFilterValues.Find(x => x.FilterName == objKeyColumn.FilterName).FilterValues;

                                // A positive part number picks one piece (counting from 1) of the
                                // filter value split on Constants.Separator_Char. If there are
                                // fewer pieces, the whole value is kept, though the name still
                                // gets the suffix, e.g. @InsertFilterRegionCode2.
                                if (objKeyColumn.InsertFilterValue_Part > 0)
                                {
                                    List<string> lstSplittedFilters = strFilterValue.Split(Constants.Separator_Char).ToList();

                                    if (lstSplittedFilters.Count >= objKeyColumn.InsertFilterValue_Part)
                                    {
                                        strFilterValue = lstSplittedFilters[objKeyColumn.InsertFilterValue_Part - 1];
                                    }
                                    strParameterName += objKeyColumn.InsertFilterValue_Part.ToString();
                                }

                                strQuery += objKeyColumn.DatabaseColumnName + @" = " + strParameterName;
                                SqlParameter parFilter = objSSDbCommand.Parameters.Add(new SqlParameter(strParameterName,
                                    DBUtilities.GetSqlDbTypeFromString(objKeyColumn.ColumnType.ToString())));

                                // Filter values do not change between rows, so this parameter is
                                // filled once here rather than in the row loop.
                                DBUtilities.SetParameterValue(objSSDbCommand.Parameters[strParameterName], strFilterValue, objKeyColumn, objDocSettings);
                                break;
                            }
                        case MappingTypes.MapToSQLQuery:
                            {
                                string strInsertQueryParameterInformation = "";
                                // The column must equal the result of the mapped query.
                                // Substitution then runs over the whole query built so far, so
                                // filter and cell placeholders in the mapped SQL are resolved into
                                // text before any row is processed.
                                strQuery += @" (SELECT " + objKeyColumn.DatabaseColumnName + " FROM (" + objKeyColumn.MappedToSQLQuery + ") AS QueryResult) = " + objKeyColumn.DatabaseColumnName;
                                strQuery = DBUtilities.InsertSQLParameterValues(strQuery,
                                    objDocSettings.lstSSImportFilters, objDocSettings.lstLastSelectedFilterValues, AddinUtilities.GetAddInSettings().objCurrentUser.WindowsLogin, objDocSettings.EnableMultiSelectImportFilter);
                                strQuery = CellParameter.InsertCellParameterValues(strQuery, CellParameter.GetCellParametersInQuery(strQuery, " WHERE (SELECT ", ref strInsertQueryParameterInformation));
                                break;
                            }
                        default:
                            {
                                // An unknown mapping type stops the whole run; the outer catch
                                // logs it and rethrows.
                                throw new Exception("Unknown Mapping Type for '" + objKeyColumn.DatabaseColumnName + "'");
                            }
                    }

                    // " and " goes between conditions but not after the last key column.
                    if (keyColumns.IndexOf(objKeyColumn) != keyColumns.Count - 1)
                    {
                        strQuery += @" and ";
                    }
                }
                // Pages of 500 only split the index range; every row is still handled one at a
                // time in order. E.g. 1201 rows give 3 pages: 0–499, 500–999 and 1000–1200. No
                // rows gives zero pages and an empty result.
                int batchSize = 500;
                int totalCount = pivotColumns.Count;
                int numPages = (int)Math.Ceiling((double)totalCount / batchSize);
                for (int i = 0; i < numPages; i++)
                {
                    int startIndex = batchSize * i;
                    int endIndex = (i == numPages - 1) ? totalCount - 1 : batchSize * (i + 1) - 1;
                    for (int j = startIndex; j <= endIndex; j++)
                    {
                        List<int> iChangeColumnIndexes = new List<int>();
                        // The writable, non-key columns other than the pivot value column are the
                        // extra values carried into each new row. The list is rebuilt for every
                        // row even though it does not depend on the row.
                        List<SSColumnMapping> lst = objExportRange.lstColumnMapping.FindAll(x => !x.IsReadOnly && !x.IsKeyColumn && x.DatabaseColumnName != objExportRange.PivotValueColumn);
                        if (lst != null)
                        {
                            iChangeColumnIndexes = lst.Select(x => x.AbsoluteSheetColumnIndex).ToList();
                        }
                        foreach (SSColumnMapping objPKColumn in keyColumns.FindAll(x => x.MappingType == MappingTypes.MapToSpreadsheet))
                        {
                            DBUtilities.SetParameterValue(objSSDbCommand.Parameters["@InsertColumn" + objPKColumn.AbsoluteSheetColumnIndex.ToString()], pivotColumns[j].K.PrimaryKeyValue.Find(x => x.I == objPKColumn.AbsoluteSheetColumnIndex).V, objPKColumn, objDocSettings);
                        }
                        DCR dcrRow = new DCR();
                        List<int> iPivotIndexes = pivotColumns[j].C.Select(x => x.I).ToList();
                        for (int pivotColumnAbsIndex = firstPivotedColumnAbsoluteSheetIndex; pivotColumnAbsIndex <= lastPivotedColumnAbsoluteSheetIndex; pivotColumnAbsIndex++)
                        {
                            // A pivoted column is tested when the row has a cell at that index, or
                            // for every pivoted column when a user default value exists, so
                            // defaults can fill cells the row didn't touch.
                            if ((pivotValueColumn.UserDefinedDefaultValue.Length > 0 || iPivotIndexes.Contains(pivotColumnAbsIndex)))
                            {
                                // ExcelColumnOrder counts from 1 across the pivoted block; e.g.
                                // index 6 with block start 5 looks for order 2.
                                SSPivotedColumnInfo objPivotedColumnInfo = objExportRange.lstPivotedColumns.Find(x => x.ExcelColumnOrder == pivotColumnAbsIndex - firstPivotedColumnAbsoluteSheetIndex + 1);
                                if (objPivotedColumnInfo != null)
                                {
                                    DBUtilities.SetParameterValue(objSSDbCommand.Parameters["@InsertColumnStatic"], objPivotedColumnInfo.DatabaseKey, keyValueColumn, objDocSettings);
                                    objSSDbCommand.CommandText = strQuery;
                                    using (IDataReader dataReader = objSSDbCommand.ExecuteReader())
                                    {
                                        // No matching record means this key combination is not yet
                                        // in the table, so the cell becomes an insert. When a
                                        // record exists, nothing is added for this column.
                                        if (!dataReader.Read())
                                        {
                                            string strValueInsert = "";
                                            // The row's own cell value wins; the default is used
                                            // only when the row has no cell at this index.
                                            if (pivotColumns[j].C.Exists(x => x.I == pivotColumnAbsIndex))
                                            {
                                                strValueInsert = pivotColumns[j].C.Find(x => x.I == pivotColumnAbsIndex).V;
                                            }
                                            else
                                            {
                                                /// Its the default user value
                                                strValueInsert = pivotValueColumn.UserDefinedDefaultValue;
                                            }

                                            GarvaNor.C objPivotValueColumn = new GarvaNor.C { I = pivotColumnAbsIndex, V = strValueInsert };
                                            dcrRow.C.Add(objPivotValueColumn);

                                            foreach (int iColumnIndex in iChangeColumnIndexes)
                                            {
                                                GarvaNor.C objChangeColumn = pivotColumns[j].C.Find(x => x.I == iColumnIndex);
                                                // A change column is added once per new row, even
                                                // when several pivoted columns of the same row
                                                // produce inserts.
                                                if (objChangeColumn != null && !dcrRow.C.Exists(x => x.I == iColumnIndex))
                                                {
                                                    dcrRow.C.Add(objChangeColumn);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (dcrRow.C.Count > 0)
                        {
                            dcrRow.I = false;
                            dcrRow.K = pivotColumns[j].K;
                            lstDCR.Add(dcrRow);
                        }
                    }
                }
                return lstDCR;
            }
            catch (Exception Ex)
            {
                LogHandler.LogError(Ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                throw;
            }
        }
        #endregion

        #region Private
        

        private class SelectQueryTable
        {
            public string Alias
            {
                get;
                set;
            }

            public string TableName
            {
                get;
                set;
            }

            public string SchemaName
            {
                get;
                set;
            }
        }        
        #endregion
    }
}
