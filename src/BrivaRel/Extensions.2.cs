/*
 * Extension methods over import and persisted document settings: one derives a name from an
 * import's name, others read and clear the ExportHasUnsavedDBChanges flags held on the export
 * settings, and the last builds a T-SQL script that creates each mapped table and its lookup
 * tables. The flag methods split exports by CreatedBySSDesignerSettingID: exports with a non-empty
 * ID are matched to a sheet, while those with Guid.Empty are handled as one separate group. The
 * script builder shares one list of emitted table names across all designer settings, so a lookup
 * table is written at most once per script.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BrivaRel
{
    public static class SSImportSettingsExtensions
    {
        /// <summary>
        /// Only the space character is replaced, so "Sales Import 2" becomes "Sales_Import_2",
        /// while tabs and other whitespace stay as they are.
        /// </summary>
        public static string GetDatabaseImportNameRangeName(this BrivaRel.GarvaNor.SSImportSetting importSetting)
        {
            return importSetting.ImportName.Replace(" ", "_");
        }
    }

    public static partial class SSPersistedDocSettingsExtensions
    {
        /// <summary>
        /// Checks if SpreadDesigner have unsaved changes
        /// </summary>
        public static bool HasAnyExportUnsavedDBChanges(this BrivaRel.GarvaNor.SSPersistedDocSettings objDocSettings)
        {
            // True as soon as any export carries the flag, whatever its sheet or creator ID.
            return objDocSettings.lstSSExportSettings.Exists(x=>x.ExportHasUnsavedDBChanges);
        }

        /// <summary>
        /// Works in two passes: it first collects the sheets that have at least one import filter,
        /// then looks for a flagged export created by a designer setting on one of those sheets.
        /// Exports with an empty creator ID are never counted here.
        /// </summary>
        public static bool HasFilteredSheetsExportUnsavedDBChanges(this BrivaRel.GarvaNor.SSPersistedDocSettings objDocSettings)
        {
            // The same sheet name may be added more than once if several designer settings manage
            // it. That does not change the Contains check below.
            List<string> filteredSheets = new List<string>();

            foreach (var designerSetting in objDocSettings.lstSSDesignerSettings)
            {
                List<GarvaNor.SSFilter> filtersSet = objDocSettings.lstSSImportFilters.GetFiltersUsedByWorksheet(objDocSettings, designerSetting.ManagedSheetName);
                if (filtersSet.Count > 0)
                {
                    filteredSheets.Add(designerSetting.ManagedSheetName);
                }
            }

            return objDocSettings.lstSSExportSettings.Exists(x =>
            {
                if (x.CreatedBySSDesignerSettingID != Guid.Empty)
                {
                    // Sheet names are compared with the default string equality, which is ordinal
                    // and case-sensitive.
                    if (filteredSheets.Contains(x.ManagedSheetName))
                    {
                        return x.ExportHasUnsavedDBChanges;
                    }
                }
                return false;

            });
        }

        /// <summary>
        /// Check if Sheet have unsaved DB Changes
        /// </summary>

        public static bool HasSheetUnsavedDBChanges(this BrivaRel.GarvaNor.SSPersistedDocSettings objDocSettings, string strManagedWorksheetName)
        {
            // The result is the OR of two checks. The first matches designer-created exports on
            // this sheet. The second ignores the sheet, so any flagged export with an empty
            // creator ID makes the method return true for every sheet name passed in.
            bool blHasUnsavedDBChanges = false;
            if (objDocSettings.lstSSExportSettings.Exists(x =>
            {
                if (x.CreatedBySSDesignerSettingID != Guid.Empty)
                {
                    if (x.ManagedSheetName == strManagedWorksheetName)
                    {
                        return x.ExportHasUnsavedDBChanges;
                    }
                }
                return false;
            }))
            {
                blHasUnsavedDBChanges = true;
            }
            if (objDocSettings.lstSSExportSettings.Exists(x => {
                if (x.CreatedBySSDesignerSettingID == Guid.Empty)
                {
                    return x.ExportHasUnsavedDBChanges;
                }
                return false;

            }))
            {
                blHasUnsavedDBChanges = true;
            }

            return blHasUnsavedDBChanges;
        }
   
        public static void ResetHasUnsavedDBChanges(this BrivaRel.GarvaNor.SSPersistedDocSettings objDocSettings, Guid guidDesignerSettingID)
        {

            // Guid.Empty clears the whole group of exports that no designer setting created, which
            // mirrors the second check in HasSheetUnsavedDBChanges.
            if (guidDesignerSettingID == Guid.Empty)
            {
                var lstRes = objDocSettings.lstSSExportSettings.FindAll(x => x.CreatedBySSDesignerSettingID == Guid.Empty);
                foreach (var item in lstRes)
                {
                    item.ExportHasUnsavedDBChanges = false;
                }
            }
            else
            {
                // Only the first export with this ID is cleared. When nothing matches, nothing
                // changes.
                var objRes = objDocSettings.lstSSExportSettings.Find(x => x.CreatedBySSDesignerSettingID == guidDesignerSettingID);
                if (objRes != null)
                    objRes.ExportHasUnsavedDBChanges = false;
            }


        }

        /// <summary>
        /// Generate Create Script for document mapping tables
        /// </summary>
        public static string GenerateCreateScriptForTables(this BrivaRel.GarvaNor.SSPersistedDocSettings objDocSettings)
        {
            var sw = new StringWriter();
            // Holds "schema.table" for each mapped table and each lookup table already written, so
            // that lookups do not recreate them. Mapped tables are added without being checked
            // against this list.
            List<string> lstCreatedTablesSchemaAndName = new List<string>();

            foreach (var setting in objDocSettings.lstSSDesignerSettings)
            {

                lstCreatedTablesSchemaAndName.Add(setting.MappedToSchema + "." + setting.MappedToTable);

                // Each CREATE is preceded by its own USE and a "go" batch separator, so tables
                // from different databases can appear in one script.
                sw.WriteLine("Use " + setting.MappedToDatabase  + "");
                sw.WriteLine("go");
                // For temporal tables the CREATE uses the mapped table name; the ALTER below
                // passes the History_ prefixed name as HISTORY_TABLE.
                sw.WriteLine("CREATE TABLE "
                    + setting.MappedToSchema
                    + "."
                    + setting.MappedToTable
                    + "(");
                foreach (var columnSetting in setting.lstColumnSettings)
                {

                    string strLength = "";

                    // Builds the size suffix for the column type. Decimal or Numeric with
                    // precision 18 and scale 2 gives "(18,2)". For the character types a Length of
                    // -1 gives "(max)", and Nchar and Nvarchar halve the stored length, so
                    // Nvarchar with Length 100 gives "(50)". Float and Datetime2 use Scale, so
                    // Datetime2 with scale 7 gives "(7)". Every other type gets no suffix.
                    switch (columnSetting.DatabaseColumnInfo.ColumnType)
                    {
                        case GarvaNor.DatabaseColumnTypes.Decimal:
                        case GarvaNor.DatabaseColumnTypes.Numeric:
                            strLength = "(" +
                                columnSetting.DatabaseColumnInfo.Precision.ToString()
                                + "," + columnSetting.DatabaseColumnInfo.Scale.ToString() + ")";
                            break;
                        case GarvaNor.DatabaseColumnTypes.Char:
                        case GarvaNor.DatabaseColumnTypes.Varchar:
                        case GarvaNor.DatabaseColumnTypes.Nchar:
                        case GarvaNor.DatabaseColumnTypes.Nvarchar:
                            if (columnSetting.DatabaseColumnInfo.Length == -1)
                            {
                                strLength = "(max)";
                                break;
                            }
                            int length = columnSetting.DatabaseColumnInfo.Length;

                            if (columnSetting.DatabaseColumnInfo.ColumnType == GarvaNor.DatabaseColumnTypes.Nchar || columnSetting.DatabaseColumnInfo.ColumnType == GarvaNor.DatabaseColumnTypes.Nvarchar)
                            {
                                length = length / 2;
                            }

                            strLength = "(" + length.ToString() + ")";
                            break;

                        case GarvaNor.DatabaseColumnTypes.Float:
                        case GarvaNor.DatabaseColumnTypes.Datetime2:
                            strLength = "(" + columnSetting.DatabaseColumnInfo.Scale.ToString() + ")";
                            break;
                        default:
                            break;
                    }



                    // Identity columns are emitted with seed 1 and increment 1.
                    string strDef = columnSetting.DatabaseColumnInfo.IsIdentity ? " IDENTITY(1,1)" : "";
                    string strNullable = columnSetting.DatabaseColumnInfo.IsNullable ? " NULL " : " NOT NULL ";
                    // The comma is left off only for the column that is the last element of the
                    // list. A table with no column settings produces "CREATE TABLE s.t(" followed
                    // directly by ")".
                    string strSemicolon = columnSetting != setting.lstColumnSettings.Last() ? "," : "";
                    // The SQL type name is the enum member's ToString text. A nullable Nvarchar
                    // column of Length 100 named Name becomes "[Name] Nvarchar(50) NULL ,", where
                    // the comma is present when the column is not last.
                    string strCreateColumns = ("[" + columnSetting.DatabaseColumnInfo.DatabaseColumnName + "] " + columnSetting.DatabaseColumnInfo.ColumnType.ToString() + strLength + strDef + strNullable + strSemicolon);
                    sw.WriteLine("\t" + strCreateColumns);
                }
                sw.WriteLine(")");
                sw.WriteLine("go");
                // For temporal tables a second batch turns on system versioning, naming
                // [schema].[History_table] as the history table.
                if (setting.TableType == BrivaRel.GarvaNor.TableType.IsTemporalTable)
                {
                    sw.WriteLine("ALTER TABLE " + setting.MappedToSchema + "." + setting.MappedToTable + " SET");
                    sw.WriteLine("( SYSTEM_VERSIONING = ON ( HISTORY_TABLE = [" + setting.MappedToSchema + "].[History_" + setting.MappedToTable + "]))");
                    sw.WriteLine("go");
                }

                // Lookup tables are written right after the table whose columns use them. A lookup
                // is skipped when its type is NotSet or when its table has already been emitted in
                // this script.
                foreach (var lookup in setting.lstColumnLookups)
                {

                    if (lstCreatedTablesSchemaAndName.Contains(lookup.LookupTable.SchemaAndName))
                        continue;

                    if (lookup.LookupType == BrivaRel.GarvaNor.Data.LookupTypes.NotSet)
                        continue;


                    // Tracks the column names written for this lookup table only, so a text field
                    // that repeats the key field or an earlier text field is not declared twice.
                    List<string> lstCreatedFields = new List<string>();

                    sw.WriteLine("Use " + lookup.LookupInDatabase + "");
                    sw.WriteLine("go");
                    sw.WriteLine("CREATE TABLE "
                        + lookup.LookupTable.Schema
                        + "."
                        + lookup.LookupTable.Name
                        + "(");
                    // Every lookup column is VARCHAR(200) and nullable, with a case- and
                    // accent-insensitive collation.
                    sw.WriteLine("[" + lookup.LookupTableKeyField + "] VARCHAR(200) COLLATE Latin1_General_CI_AI NULL");

                    lstCreatedFields.Add(lookup.LookupTableKeyField);

                    // An empty field name means the field is unused and is skipped. The names must
                    // not be null, because Length is read directly.
                    if (lookup.LookupTableTextField1.Length>0)
                    {
                        if (!lstCreatedFields.Contains(lookup.LookupTableTextField1))
                        {
                            sw.WriteLine(", [" + lookup.LookupTableTextField1 + "] VARCHAR(200) COLLATE Latin1_General_CI_AI NULL");
                            lstCreatedFields.Add(lookup.LookupTableTextField1);
                        }
                    }

                    if (lookup.LookupTableTextField2.Length > 0)
                    {
                        if (!lstCreatedFields.Contains(lookup.LookupTableTextField2))
                        {
                            sw.WriteLine(", [" + lookup.LookupTableTextField2 + "] VARCHAR(200) COLLATE Latin1_General_CI_AI NULL");
                            lstCreatedFields.Add(lookup.LookupTableTextField2);
                        }
                    }
                    if (lookup.LookupTableTextField3.Length > 0)
                    {
                        if (!lstCreatedFields.Contains(lookup.LookupTableTextField3))
                        {
                            sw.WriteLine(", [" + lookup.LookupTableTextField3 + "] VARCHAR(200) COLLATE Latin1_General_CI_AI NULL");
                            lstCreatedFields.Add(lookup.LookupTableTextField3);
                        }
                    }
                    // The table is recorded only after all its columns are written, so a later
                    // lookup on the same table is skipped.
                    lstCreatedTablesSchemaAndName.Add(lookup.LookupTable.SchemaAndName); 

                    sw.WriteLine(")");
                    sw.WriteLine("go");


                }
            }

            // With no designer settings the script is empty.
            return sw.ToString();
        }


    }
}
