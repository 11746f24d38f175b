/*
 * Carries a filter rename through one document's saved settings. The old and new filters each give
 * a code parameter name and a text parameter name. In every stored SQL text and filter value, the
 * old names are swapped for the new ones with String.Replace, which is ordinal, case-sensitive and
 * replaces every occurrence. Filter references stored by name are compared exactly and reassigned.
 * All edits are made in place on objDocSettings and are not saved here.
 */
using System.Collections.Generic;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using Microsoft.Office.Tools.Ribbon;
namespace BrivaRel.Utilities
{
    class TreeFilterUtilities
    {
        /// <summary>
        /// Each text field gets two passes: the code parameter name first, then the text parameter
        /// name.
        /// </summary>
        public static void RenameTreeFilter(SSFilter OldFilter, SSFilter NewFilter, SSPersistedDocSettings objDocSettings)
        {
            string OldCodeParName = OldFilter.GetFilterCodeParameterName();
            string OldTextParName = OldFilter.GetFilterTextParameterName();
            string NewCodeParName = NewFilter.GetFilterCodeParameterName();
            string NewTextParName = NewFilter.GetFilterTextParameterName();


            //find and replace all filter parameters in QueryFilters
            foreach (SSImportSetting objImportSetting in objDocSettings.lstSSImportSettings)
            {

                // Import queries are rewritten without any check, so SQLQueryText must be
                // non-null.
                objImportSetting.SQLQueryText = objImportSetting.SQLQueryText.Replace(OldCodeParName, NewCodeParName);
                objImportSetting.SQLQueryText = objImportSetting.SQLQueryText.Replace(OldTextParName, NewTextParName);
            }
        
            //find and replace all filter parameters in Updates
            foreach (SSExportSetting objExportSetting in objDocSettings.lstSSExportSettings)
            {

                foreach (SSColumnMapping objColumnMapping in objExportSetting.lstColumnMapping)
                {
                    // Filter mappings refer to the filter by name and are reassigned only on an
                    // exact match. SQLQuery mappings embed the parameters in text and get the
                    // replacements instead.
                    if (objColumnMapping.MappingType == ColumnMappingType.Filter)
                    {
                        if (objColumnMapping.FilterName == OldFilter.FilterName)
                        {
                            objColumnMapping.FilterName = NewFilter.FilterName;
                        }
                    }

                    if (objColumnMapping.MappingType == ColumnMappingType.SQLQuery)
                    {
                        objColumnMapping.MappedToSQLQuery = objColumnMapping.MappedToSQLQuery.Replace(OldCodeParName, NewCodeParName);
                        objColumnMapping.MappedToSQLQuery = objColumnMapping.MappedToSQLQuery.Replace(OldTextParName, NewTextParName);
                    }
                }

            }

            //find and replace all filter parameters in Column Data Validation
            //find and replace all filter parameters in Column Lookup Queries
            foreach (SSDesignerSetting objDesignerSetting in objDocSettings.lstSSDesignerSettings)
            {
                foreach(SSDesignerFilter objDesignerFilter in objDesignerSetting.lstFilterSettings)
                {
                    // Both filter values are rewritten without an emptiness check, so Value1 and
                    // Value2 must be non-null.
                    objDesignerFilter.Value1 = objDesignerFilter.Value1.Replace(OldCodeParName, NewCodeParName);
                    objDesignerFilter.Value1 = objDesignerFilter.Value1.Replace(OldTextParName, NewTextParName);

                    objDesignerFilter.Value2 = objDesignerFilter.Value2.Replace(OldCodeParName, NewCodeParName);
                    objDesignerFilter.Value2 = objDesignerFilter.Value2.Replace(OldTextParName, NewTextParName);
                }

                foreach(SSDesignerColumn objColumnSetting in objDesignerSetting.lstColumnSettings)
                {                
                    // Empty queries are skipped. The Length check still requires a non-null
                    // string, as does the same check on FilterSQL below.
                    if (objColumnSetting.MappedToSQLQuery.Length > 0)
                    {
                        objColumnSetting.MappedToSQLQuery = objColumnSetting.MappedToSQLQuery.Replace(OldCodeParName, NewCodeParName);
                        objColumnSetting.MappedToSQLQuery = objColumnSetting.MappedToSQLQuery.Replace(OldTextParName, NewTextParName);

                    }
                }

                foreach (SSDesignerColumnLookup objColLookup in objDesignerSetting.lstColumnLookups)
                {
                    if (objColLookup.FilterSQL.Length > 0)
                    {
                        objColLookup.FilterSQL = objColLookup.FilterSQL.Replace(OldCodeParName, NewCodeParName);
                        objColLookup.FilterSQL = objColLookup.FilterSQL.Replace(OldTextParName, NewTextParName);

                    }
                }
            }

            //find and replace all filter parameters in Auto Save Queries
            objDocSettings.PostSaveSQLSetting.SQLQueryText = objDocSettings.PostSaveSQLSetting.SQLQueryText.Replace(OldCodeParName, NewCodeParName);
            objDocSettings.PostSaveSQLSetting.SQLQueryText = objDocSettings.PostSaveSQLSetting.SQLQueryText.Replace(OldTextParName, NewTextParName);

            //lastly rename Filter List in Preferences
            foreach (SSFilterSelectedValue objFilterSeVal in objDocSettings.lstLastSelectedFilterValues)
            {
                // Matched on exact equality, so only the stored name equal to the old filter name is
                // replaced by the whole new name.
                if (objFilterSeVal.FilterName == OldFilter.FilterName)
                    objFilterSeVal.FilterName = NewFilter.FilterName;
            }

        }


    }

}
