/*
 * Builds SQL ORDER BY text from designer sort settings, removes a designer setting and everything
 * tied to it from the active workbook, and sets Excel number formats for a table column based on
 * its database column type. GenerateORDERBYFromSorting only builds a string from its arguments.
 * DeleteDesignerSetting changes the active workbook's persisted settings and then rebuilds both
 * change-tracking lists from them, so the removals must happen before the rebuild.
 * SetupColumnNumberFormatting writes to the data body of one column of the table that contains the
 * given cell.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace BrivaRel
{
    public partial class Designer
    {
        /// <summary>
        /// Returns an empty string when there are no sort settings. Otherwise it returns " ORDER BY
        /// " and a newline, followed by the terms separated by commas. For example, column A AtoZ
        /// without a lookup, then column B descending with a lookup, gives "[T].[A] ASC , " plus a
        /// newline, then " &lt;lookup SQL&gt; DESC ".
        /// </summary>
        public static string GenerateORDERBYFromSorting(List<GarvaNor.SSDesignerSort> lstSortSettings, List<GarvaNor.SSDesignerColumnLookup> lstDatabaseLookups, string strTableName)
        {
            string strORDERBYClause = "";

            if (lstSortSettings.Count > 0)
            {
                // Terms follow SortColumnsOrdering, not the order of the incoming list.
                List<GarvaNor.SSDesignerSort> lstOrderedSortSettings = lstSortSettings.OrderBy(x => x.SortColumnsOrdering).ToList();
                foreach (GarvaNor.SSDesignerSort objSort in lstOrderedSortSettings)
                {
                    // Find returns the first lookup whose DatabaseColumnName matches, or null. A
                    // matched column is sorted by its lookup text SQL instead of by the raw table
                    // column.
                    GarvaNor.SSDesignerColumnLookup lookup = lstDatabaseLookups.Find(x => x.DatabaseColumnName == objSort.SortColumn);

                    if (lookup == null)
                    {
                        // Any SortOrder string other than AtoZ's produces DESC.
                        strORDERBYClause = strORDERBYClause +
                            "[" + strTableName + "].[" +
                            objSort.SortColumn + "]" +
                            (objSort.SortOrder == GarvaNor.SSSortOrder.AtoZ.ToString() ? " ASC " : " DESC ");
                    }
                    else
                    {
                        strORDERBYClause = strORDERBYClause + " " +
                            lookup.GetLookupTextSQL() +
                            (objSort.SortOrder == GarvaNor.SSSortOrder.AtoZ.ToString() ? " ASC " : " DESC ");
                    }

                    // The comma and newline separator goes between terms only, never after the
                    // last one.
                    if (lstOrderedSortSettings.IndexOf(objSort) < lstOrderedSortSettings.Count - 1)
                    {
                        strORDERBYClause = strORDERBYClause + ", " + Environment.NewLine;
                    }
                }


                // The ORDER BY keyword is added only when at least one term was built.
                strORDERBYClause = @" ORDER BY " + Environment.NewLine + strORDERBYClause + Environment.NewLine;
            }

            return strORDERBYClause;
        }

        public static void DeleteDesignerSetting(Guid SSDesignerSettingID)
        {
            SSWorkbook objSSWB = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);

            // Import and export settings created by this designer setting are removed along with
            // the designer setting itself.
            int removeIndex = objSSWB.objPersistedDocSettings.lstSSImportSettings.RemoveAll(x => x.CreatedBySSDesignerSettingID == SSDesignerSettingID);

            objSSWB.objPersistedDocSettings.lstSSExportSettings.RemoveAll(x => x.CreatedBySSDesignerSettingID == SSDesignerSettingID);

            int removedDesignerIndex = objSSWB.objPersistedDocSettings.lstSSDesignerSettings.RemoveAll(x => x.SSDesignerSettingID == SSDesignerSettingID);

            // The workbook shape named with this setting's GUID string is deleted too.
            ExcelWorkbookUtilities.DeleteShape(objSSWB.objWB, SSDesignerSettingID.ToString());

            // Both tracking lists are cleared and refilled from the reduced persisted settings, so
            // they no longer include entries from the removed settings.
            objSSWB.lstExportChangeTracking.Clear();

            objSSWB.lstExportChangeTracking.AddRange(DBSyncChangeTrackingUtility.GetExportChanges(objSSWB.objWB, objSSWB.objPersistedDocSettings));

            objSSWB.lstImportChangeTracking.Clear();

            objSSWB.lstImportChangeTracking.AddRange(DBSyncChangeTrackingUtility.GetImportChanges(objSSWB.objWB, objSSWB.objPersistedDocSettings));
        }

        public static void SetupColumnNumberFormatting(GarvaNor.SSDesignerColumn objDesignerColumnSetting, Excel.Range objLeftUpperCell, int excelTableColumnIndex)
        {
            // Date-time types use the current culture's short date pattern plus its long time
            // pattern, with .NET's "tt" replaced by Excel's "AM/PM" token. For example, "M/d/yyyy"
            // and "h:mm:ss tt" become "M/d/yyyy h:mm:ss AM/PM".
            if (objDesignerColumnSetting.DatabaseColumnInfo.ColumnType == GarvaNor.DatabaseColumnTypes.Datetimeoffset ||
                objDesignerColumnSetting.DatabaseColumnInfo.ColumnType == GarvaNor.DatabaseColumnTypes.Datetime ||
                objDesignerColumnSetting.DatabaseColumnInfo.ColumnType == GarvaNor.DatabaseColumnTypes.Time ||
                objDesignerColumnSetting.DatabaseColumnInfo.ColumnType == GarvaNor.DatabaseColumnTypes.Datetime2)
            {
                objLeftUpperCell.ListObject.ListColumns[excelTableColumnIndex].DataBodyRange.NumberFormat =
                        System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " +
                        System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern.Replace("tt", "AM/PM");
            }
            else if (objDesignerColumnSetting.DatabaseColumnInfo.ColumnType == GarvaNor.DatabaseColumnTypes.Date)
            {
                // Date columns get only the short date pattern, so no time part is shown.
                objLeftUpperCell.ListObject.ListColumns[excelTableColumnIndex].DataBodyRange.NumberFormat =
                        System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            }
            else if (objDesignerColumnSetting.DatabaseColumnInfo.ColumnType == GarvaNor.DatabaseColumnTypes.Smalldatetime)
            {
                // Smalldatetime also gets only the short date pattern, unlike the other date-time
                // types above.
                objLeftUpperCell.ListObject.ListColumns[excelTableColumnIndex].DataBodyRange.NumberFormat =
                        System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            }
            else if (objDesignerColumnSetting.DatabaseColumnInfo.ColumnType == GarvaNor.DatabaseColumnTypes.Varbinary ||
                     objDesignerColumnSetting.DatabaseColumnInfo.ColumnType == GarvaNor.DatabaseColumnTypes.Nvarchar ||
                     objDesignerColumnSetting.DatabaseColumnInfo.ColumnType == GarvaNor.DatabaseColumnTypes.Ntext ||
                     objDesignerColumnSetting.DatabaseColumnInfo.ColumnType == GarvaNor.DatabaseColumnTypes.Nchar ||
                     objDesignerColumnSetting.DatabaseColumnInfo.ColumnType == GarvaNor.DatabaseColumnTypes.Varchar ||
                     objDesignerColumnSetting.DatabaseColumnInfo.ColumnType == GarvaNor.DatabaseColumnTypes.Char ||
                     objDesignerColumnSetting.DatabaseColumnInfo.ColumnType == GarvaNor.DatabaseColumnTypes.Text)
            {
                // "@" is Excel's text format, so cell contents stay text instead of being
                // converted to numbers or dates. The Varbinary type is included here as well.
                objLeftUpperCell.ListObject.ListColumns[excelTableColumnIndex].DataBodyRange.NumberFormat = "@";
            }
            else if (objDesignerColumnSetting.DatabaseColumnInfo.ColumnType == GarvaNor.DatabaseColumnTypes.Uniqueidentifier)
            {
                // Uniqueidentifier values are also formatted as text.
                objLeftUpperCell.ListObject.ListColumns[excelTableColumnIndex].DataBodyRange.NumberFormat = "@";
            }
            else
            {
                // All other column types get an empty format string instead of a type-specific
                // one.
                objLeftUpperCell.ListObject.ListColumns[excelTableColumnIndex].DataBodyRange.NumberFormat = "";
            }
        }
    }
}
