/*
 * Supports the designer by turning saved sort settings into a SQL ORDER BY clause, deleting a
 * designer setting along with what it created in the active workbook, and formatting Excel table
 * columns by their database column type. The ORDER BY builder is pure string work over the
 * settings and lookups it is given. Deletion works on the active workbook's persisted settings and
 * then rebuilds that workbook's change-tracking lists from what remains. Formatting writes
 * straight to the list column's data body range through Excel interop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Tools.Excel;
using BrivaRel.GarvaNor;
using BrivaRel.SSImportExport;
using Microsoft.Office.Interop.Excel;
using Excel = Microsoft.Office.Interop.Excel;
using BrivaRel.GarvaNor.Data;
using Microsoft.Office.Interop.Excel;
using BrivaRel.GarvaNor.Extensions;
using System.Data;
using BrivaRel.Data;
using DataGridViewAutoFilter;
using System.Windows.Forms;
using Microsoft.Office.Tools.Excel;
using BrivaRel.GarvaNor.Data;
using Microsoft.Office.Interop.Excel;
using BrivaRel.GarvaNor.Extensions;
namespace BrivaRel
{
    public partial class Designer
    {
        
       
        public static string GenerateORDERBYFromSorting(List<SSDesignerSort> lstSortSettings, List<SSDesignerColumnLookup> lstDatabaseLookups, string strTableName)
        {
            // Stays empty when there are no sort settings, so callers can append the result
            // unconditionally.
            string strOrderBy = "";
            if (lstSortSettings.Count > 0)
            {
                int intSortIndex = 0;
                foreach (SSDesignerSort objSort in lstSortSettings.OrderBy(x => x.SortColumnsOrdering))
                {
                    // A sort column that matches a lookup's database column is sorted by the
                    // lookup's SQL text instead of the raw table column.
                    SSDesignerColumnLookup objLookup = lstDatabaseLookups.Find(x => x.DatabaseColumnName == objSort.SortColumn);
                    if (objLookup == null)
                    {
                        // Closing brackets are doubled so the name stays inside one bracketed
                        // identifier, and a null column yields "[]". Any SortOrder other than the
                        // Asc name sorts descending.
                        strOrderBy = strOrderBy + "\t" + strTableName + ".[" + (objSort.SortColumn ?? "").Replace("]", "]]") + "]" + (objSort.SortOrder == SSSortOrder.Asc.ToString() ? " ASC" : " DESC");
                    }
                    else
                    {
                        strOrderBy = strOrderBy + "\t" + objLookup.GetLookupTextSQL() + (objSort.SortOrder == SSSortOrder.Asc.ToString() ? " ASC" : " DESC");
                    }
                    // The count follows the sorted order, so this decides where separators go
                    // by each entry's position in the ORDER BY clause.
                    if (++intSortIndex < lstSortSettings.Count)
                    {
                        strOrderBy = strOrderBy + ", " + Environment.NewLine;
                    }
                }
                // Two sorts, A ascending then B descending on table T, give "ORDER BY", then
                // "\tT.[A] ASC, ", then "\tT.[B] DESC", each on its own line, with a trailing
                // newline.
                strOrderBy = "ORDER BY" + Environment.NewLine + strOrderBy + Environment.NewLine;
            }
            return strOrderBy;
        }
        
        public static void DeleteDesignerSetting( Guid SSDesignerSettingID)
        {
            // Every change below applies to the workbook that is active in Excel when this is
            // called.
            var activeSSWorkbook = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);
            // Import and export settings generated by this designer setting are removed first, so
            // none of them is left pointing at a deleted designer.
            activeSSWorkbook.objPersistedDocSettings.lstSSImportSettings.RemoveAll(x => x.CreatedBySSDesignerSettingID == SSDesignerSettingID);
            activeSSWorkbook.objPersistedDocSettings.lstSSExportSettings.RemoveAll(x => x.CreatedBySSDesignerSettingID == SSDesignerSettingID);
            var delsettingsresult = activeSSWorkbook.objPersistedDocSettings.lstSSDesignerSettings.RemoveAll(x => x.SSDesignerSettingID == SSDesignerSettingID);
            // The workbook shape named after the setting's ID is deleted too.
            ExcelWorkbookUtilities.DeleteShape(activeSSWorkbook.objWB, SSDesignerSettingID.ToString());
            activeSSWorkbook.lstExportChangeTracking.Clear();
            // Change tracking is rebuilt only after all removals, so it is computed from the
            // remaining settings rather than the deleted ones.
            activeSSWorkbook.lstExportChangeTracking.AddRange(DBSyncChangeTrackingUtility.GetExportChanges(activeSSWorkbook.objWB, activeSSWorkbook.objPersistedDocSettings));
            activeSSWorkbook.lstImportChangeTracking.Clear();
            activeSSWorkbook.lstImportChangeTracking.AddRange(DBSyncChangeTrackingUtility.GetImportChanges(activeSSWorkbook.objWB, activeSSWorkbook.objPersistedDocSettings));
        }

        public static void SetupColumnNumberFormatting(SSDesignerColumn objDesignerColumnSetting, Range objLeftUpperCell, int excelTableColumnIndex)
        {
            if (objDesignerColumnSetting.DatabaseColumnInfo.ColumnType == SSDatabaseColumnType.DateTime ||
                objDesignerColumnSetting.DatabaseColumnInfo.ColumnType == SSDatabaseColumnType.NavigationProperty_DateTime ||
                objDesignerColumnSetting.DatabaseColumnInfo.ColumnType == SSDatabaseColumnType.NavigationProperty_SmallDateTime ||
                    objDesignerColumnSetting.DatabaseColumnInfo.ColumnType == SSDatabaseColumnType.SmallDateTime)
            {
                // Uses the current culture with seconds dropped, so a long time pattern of
                // "h:mm:ss tt" becomes "h:mm tt" after the short date.
                objLeftUpperCell.ListObject.ListColumns[excelTableColumnIndex].DataBodyRange.NumberFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern.Replace(":ss", "");
            }
            else if (objDesignerColumnSetting.DatabaseColumnInfo.ColumnType == SSDatabaseColumnType.Time)
            {
                // Time columns get the same seconds-free long time pattern, with no date part.
                objLeftUpperCell.ListObject.ListColumns[excelTableColumnIndex].DataBodyRange.NumberFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern.Replace(":ss", "");
            } else if (objDesignerColumnSetting.DatabaseColumnInfo.ColumnType == SSDatabaseColumnType.Date)
            {
                objLeftUpperCell.ListObject.ListColumns[excelTableColumnIndex].DataBodyRange.NumberFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            }
            else if (objDesignerColumnSetting.DatabaseColumnInfo.ColumnType == SSDatabaseColumnType.Float ||
                      objDesignerColumnSetting.DatabaseColumnInfo.ColumnType == SSDatabaseColumnType.Money ||
                      objDesignerColumnSetting.DatabaseColumnInfo.ColumnType == SSDatabaseColumnType.SmallMoney ||
                      objDesignerColumnSetting.DatabaseColumnInfo.ColumnType == SSDatabaseColumnType.NavigationProperty_Money ||
                      objDesignerColumnSetting.DatabaseColumnInfo.ColumnType == SSDatabaseColumnType.NavigationProperty_Decimal ||
                       objDesignerColumnSetting.DatabaseColumnInfo.ColumnType == SSDatabaseColumnType.NavigationProperty_Float ||
                       objDesignerColumnSetting.DatabaseColumnInfo.ColumnType == SSDatabaseColumnType.Decimal)
            {
                // Money, float and decimal types, including their navigation-property forms, get
                // thousands grouping and two decimals.
                objLeftUpperCell.ListObject.ListColumns[excelTableColumnIndex].DataBodyRange.NumberFormat = "#,###,##0.00";
            }
            else if (objDesignerColumnSetting.DatabaseColumnInfo.ColumnType == SSDatabaseColumnType.Percentage)
            {
                // Percentage columns receive the same grouped two-decimal format as the numeric
                // types.
                objLeftUpperCell.ListObject.ListColumns[excelTableColumnIndex].DataBodyRange.NumberFormat = "#,###,##0.00";
            }
            else
            {
                // Any other column type gets Excel's text format "@", so its cell values are shown
                // as typed.
                objLeftUpperCell.ListObject.ListColumns[excelTableColumnIndex].DataBodyRange.NumberFormat = "@";
            }
        }
    }
}
