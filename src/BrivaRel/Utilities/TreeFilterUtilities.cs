/*
 * Carries a tree filter rename through a document's persisted settings, so saved SQL and filter
 * references use the filter's new name. RenameTreeFilter walks the import settings, the export
 * column mappings, the designer filter values, the designer column SQL, the column lookup SQL, the
 * post-save SQL and the last selected filter values, changing each object in place. Each
 * SQL-bearing text gets the same three passes in order: the old code parameter, then the old text
 * parameter, then every match of the old group-parameter pattern, rebuilt by the new filter.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Excel = Microsoft.Office.Interop.Excel;
using System.Text.RegularExpressions;
using BrivaRel.GarvaNor;

namespace BrivaRel.Utilities
{
    /// <summary>
    /// Holds no state; RenameTreeFilter is static.
    /// </summary>
    internal class TreeFilterUtilities
    {
        public TreeFilterUtilities()
        {
        }

        /// <summary>
        /// OldFilter is only read for its names and pattern, while NewFilter also builds the
        /// replacement group-parameter names from the captured groups.
        /// </summary>
        public static void RenameTreeFilter(SSFilter OldFilter, SSFilter NewFilter, SSPersistedDocSettings objDocSettings)
        {
            // These strings are computed once and reused for every text below. string.Replace is
            // ordinal and case-sensitive, so a parameter written in a different case in a saved
            // query is left unchanged.
            var OldFilterCodeParameter = OldFilter.GetFilterCodeParameterName();
            var OldFilterTextParameter = OldFilter.GetFilterTextParameterName();
            // The pattern's first two capture groups feed GetFilterGroupParametersName. If the
            // pattern defines fewer groups, Groups[2].Value is an empty string.
            var OldFilterGroupParametersPattern = OldFilter.GetFilterGroupParametersPattern();
            var NewFilterCodeParameter = NewFilter.GetFilterCodeParameterName();
            var NewFilterTextParameter = NewFilter.GetFilterTextParameterName();

            //Import Settings
            foreach (SSImportSetting Item in objDocSettings.lstSSImportSettings)
            {
                // The plain code and text replacements run first, so the pattern scan below sees
                // text that already has the new names for those two parameters.
                Item.SQLQueryText = Item.SQLQueryText.Replace(OldFilterCodeParameter, NewFilterCodeParameter);
                Item.SQLQueryText = Item.SQLQueryText.Replace(OldFilterTextParameter, NewFilterTextParameter);
                //Replace Other Filter Patterns
                foreach (Match Match in Regex.Matches(Item.SQLQueryText, OldFilterGroupParametersPattern))
                {
                    // The MatchCollection belongs to the string as it was when Matches ran, so
                    // reassigning SQLQueryText inside the loop does not disturb the iteration.
                    // Replace swaps every copy of a match at once, so a repeated match later finds
                    // nothing left to change.
                    Item.SQLQueryText = Item.SQLQueryText.Replace(Match.Value
                        , NewFilter.GetFilterGroupParametersName(Match.Groups[1].Value, Match.Groups[2].Value));
                }
            }

            //Table Export Columns
            foreach (SSExportSetting ExportSetting in objDocSettings.lstSSExportSettings)
            {
                foreach (GarvaNor.SSColumnMapping Item in ExportSetting.lstColumnMapping)
                {
                    // Insert-filter-value mappings refer to the filter by name only. The
                    // comparison is exact and case-sensitive.
                    if (Item.MappingType == MappingTypes.InsertFilterValue &&
                        Item.FilterName == OldFilter.FilterName)
                    {
                        Item.FilterName = NewFilter.FilterName;
                    }

                    // This is a separate check rather than an else branch, but one MappingType can
                    // meet only one of the two conditions.
                    if (Item.MappingType == MappingTypes.MapToSQLQuery)
                    {
                        Item.MappedToSQLQuery = Item.MappedToSQLQuery.Replace(OldFilterCodeParameter, NewFilterCodeParameter);
                        Item.MappedToSQLQuery = Item.MappedToSQLQuery.Replace(OldFilterTextParameter, NewFilterTextParameter);
                        //Replace Other Filter Patterns
                        foreach (Match Match in Regex.Matches(Item.MappedToSQLQuery, OldFilterGroupParametersPattern))
                        {
                            Item.MappedToSQLQuery = Item.MappedToSQLQuery.Replace(Match.Value
                                , NewFilter.GetFilterGroupParametersName(Match.Groups[1].Value, Match.Groups[2].Value));
                        }
                    }
                }
            }

            //Table Designer Settings
            foreach (SSDesignerSetting DesignerSetting in objDocSettings.lstSSDesignerSettings)
            {
                //Filter Settings
                foreach (SSDesignerFilter Item in DesignerSetting.lstFilterSettings)
                {
                    // Value1 and Value2 each get the full three-pass treatment, each with its own
                    // pattern scan over its own updated text.
                    Item.Value1 = Item.Value1.Replace(OldFilterCodeParameter, NewFilterCodeParameter);
                    Item.Value1 = Item.Value1.Replace(OldFilterTextParameter, NewFilterTextParameter);
                    //Replace Other Filter Patterns
                    foreach (Match Match in Regex.Matches(Item.Value1, OldFilterGroupParametersPattern))
                    {
                        Item.Value1 = Item.Value1.Replace(Match.Value
                            , NewFilter.GetFilterGroupParametersName(Match.Groups[1].Value, Match.Groups[2].Value));
                    }

                    Item.Value2 = Item.Value2.Replace(OldFilterCodeParameter, NewFilterCodeParameter);
                    Item.Value2 = Item.Value2.Replace(OldFilterTextParameter, NewFilterTextParameter);
                    //Replace Other Filter Patterns
                    foreach (Match Match in Regex.Matches(Item.Value2, OldFilterGroupParametersPattern))
                    {
                        Item.Value2 = Item.Value2.Replace(Match.Value
                            , NewFilter.GetFilterGroupParametersName(Match.Groups[1].Value, Match.Groups[2].Value));
                    }
                }

                //Column Settings
                foreach (SSDesignerColumn Item in DesignerSetting.lstColumnSettings)
                {
                    // Empty SQL is skipped; the replacements would leave it unchanged anyway.
                    if (Item.MappedToSQLQuery.Length > 0)
                    {
                        Item.MappedToSQLQuery = Item.MappedToSQLQuery.Replace(OldFilterCodeParameter, NewFilterCodeParameter);
                        Item.MappedToSQLQuery = Item.MappedToSQLQuery.Replace(OldFilterTextParameter, NewFilterTextParameter);
                        //Replace Other Filter Patterns
                        foreach (Match Match in Regex.Matches(Item.MappedToSQLQuery, OldFilterGroupParametersPattern))
                        {
                            Item.MappedToSQLQuery = Item.MappedToSQLQuery.Replace(Match.Value
                                , NewFilter.GetFilterGroupParametersName(Match.Groups[1].Value, Match.Groups[2].Value));
                        }
                    }
                }

                //Column Lookups
                foreach (GarvaNor.SSDesignerColumnLookup Item in DesignerSetting.lstColumnLookups)
                {
                    // Lookup filter SQL gets the same three passes as the column SQL above.
                    if (Item.FilterSQL.Length > 0)
                    {
                        Item.FilterSQL = Item.FilterSQL.Replace(OldFilterCodeParameter, NewFilterCodeParameter);
                        Item.FilterSQL = Item.FilterSQL.Replace(OldFilterTextParameter, NewFilterTextParameter);
                        //Replace Other Filter Patterns
                        foreach (Match Match in Regex.Matches(Item.FilterSQL, OldFilterGroupParametersPattern))
                        {
                            Item.FilterSQL = Item.FilterSQL.Replace(Match.Value
                                , NewFilter.GetFilterGroupParametersName(Match.Groups[1].Value, Match.Groups[2].Value));
                        }
                    }
                }
            }

            //PostSave SQL Query
            objDocSettings.PostSaveSQLSetting.SQLQueryText = objDocSettings.PostSaveSQLSetting.SQLQueryText.Replace(OldFilterCodeParameter, NewFilterCodeParameter);
            // The post-save query is a single setting rather than a list, so it is rewritten
            // directly.
            objDocSettings.PostSaveSQLSetting.SQLQueryText = objDocSettings.PostSaveSQLSetting.SQLQueryText.Replace(OldFilterTextParameter, NewFilterTextParameter);
            //Replace Other Filter Patterns
            foreach (Match Match in Regex.Matches(objDocSettings.PostSaveSQLSetting.SQLQueryText, OldFilterGroupParametersPattern))
            {
                objDocSettings.PostSaveSQLSetting.SQLQueryText = objDocSettings.PostSaveSQLSetting.SQLQueryText.Replace(Match.Value
                    , NewFilter.GetFilterGroupParametersName(Match.Groups[1].Value, Match.Groups[2].Value));
            }

            //Last Selected Filter
            foreach (SSFilterSelectedValue Item in objDocSettings.lstLastSelectedFilterValues)
            {
                // Remembered selections are moved to the new name so they still match the renamed
                // filter.
                if (Item.FilterName == OldFilter.FilterName)
                {
                    Item.FilterName = NewFilter.FilterName;
                }
            }
        }
    }
}
