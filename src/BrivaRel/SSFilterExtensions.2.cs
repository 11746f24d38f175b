/*
 * Works out which filters a worksheet depends on by searching that sheet's import and export
 * settings for references to each filter. A filter is referenced through two parameter names,
 * "@<name without spaces>Value" and "@<name without spaces>Text", which GetFilterCodeParameterName
 * and GetFilterTextParameterName build. These names are searched for, ignoring case, in import
 * SQL, in multi-query export mappings and in integrity-check filter SQL. Direct filter mappings on
 * exports are matched by exact FilterName instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    public static class SSFilterExtensions
    {
        /// <summary>
        /// Searches tehe SQL on the Imports and Eports to find out if this filter is used by this worksheet
        /// </summary>
        /// <param name="lstSSFilters"></param>
        /// <param name="documentSettings"></param>
        /// <param name="currentSheetManagedSheetName"></param>
        /// <returns></returns>
        public static List<SSFilter> GetFiltersUsedByWorksheet(this List<SSFilter> lstSSFilters, SSPersistedDocSettings documentSettings, string currentSheetManagedSheetName)
        {
            var output = new List<SSFilter>();

            // With no settings or no sheet name nothing can match, so an empty list is returned.
            if (documentSettings == null)
            {
                return output;
            }
            if (String.IsNullOrEmpty(currentSheetManagedSheetName))
            {
                return output;
            }


            foreach (var currentFilter in lstSSFilters)
            {
                //Is it used by an imopt
                if (documentSettings.lstSSImportSettings.Where(x => x.ManagedSheetName == currentSheetManagedSheetName && (x.SQLQueryText.ToLower().Contains(GetFilterCodeParameterName(currentFilter).ToLower()) || x.SQLQueryText.ToLower().Contains(GetFilterTextParameterName(currentFilter).ToLower()))).Count() > 0)
                {
                    output.Add(currentFilter);
                    continue;
                }

                //Is is used by an export
                if (documentSettings.lstSSExportSettings.Where(x => x.ManagedSheetName == currentSheetManagedSheetName && x.lstColumnMapping.Count(y => y.MappingType == Enums.MappingTypes.Filter && y.FilterName == currentFilter.FilterName) > 0).Count() > 0)
                {
                    output.Add(currentFilter);
                    continue;
                }

                //Is it used by an export inside a case statement
                if (documentSettings.lstSSExportSettings.Any(x => x.ManagedSheetName == currentSheetManagedSheetName && x.lstColumnMapping.Any(y => y.MappingType == Enums.MappingTypes.MultipleSQLQueries && (y.MappedToSQLQuery.ToLower().Contains(GetFilterCodeParameterName(currentFilter).ToLower()) || y.MappedToSQLQuery.ToLower().Contains(GetFilterTextParameterName(currentFilter).ToLower())))))
                {
                    output.Add(currentFilter);
                    continue;
                }

                //Is it used by an export/foreign key
                if (documentSettings.lstSSExportSettings.Where(x => x.ManagedSheetName == currentSheetManagedSheetName && x.lstIntegrityCheck.Count(y => y.FilterSQL.ToLower().Contains(GetFilterCodeParameterName(currentFilter).ToLower()) || y.FilterSQL.ToLower().Contains(GetFilterTextParameterName(currentFilter).ToLower())) > 0).Count() > 0)
                {
                    output.Add(currentFilter);
                    continue;
                }
            }

            return output;
        }

        public static string GetFilterCodeParameterName(this SSFilter objSSFilters)
        {
            return "@" + objSSFilters.FilterName.Replace(" ", "") + "Value";
        }

        public static string GetFilterTextParameterName(this SSFilter objSSFilters)
        {
            return "@" + objSSFilters.FilterName.Replace(" ", "") + "Text";
        }
    }
}
