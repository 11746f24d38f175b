using System;
using System.Collections.Generic;
using System.Linq;

using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using static BrivaRel.GarvaNor.Constants;

namespace BrivaRel
{
	/// <summary>
	/// Builds the SQL parameter names for filters and finds which filters a managed sheet's
	/// settings refer to.
	/// </summary>
	public static class SSFilterExtensions
	{

		/// <summary>
		/// This extension method is used to find all SSFilters
		/// that are 'linked' or used by the provided current
		/// worksheet managed sheet name, to find what sheets
		/// things use the filter and potentially block actions
		/// </summary>
		public static List<SSFilter> GetFiltersUsedByWorksheet(
			this List<SSFilter> lstSSFilters,
			SSPersistedDocSettings documentSettings,
			string currentSheetManagedSheetName)
		{

			// A new list is always returned, never null. lstSSFilters itself must not be null, or
			// the loop throws.
			List<SSFilter> lstTemp = new List<SSFilter>();

			// Without document settings there is nothing to check
			if (documentSettings == null)
			{
				return lstTemp;
			}

			// A null or empty sheet name returns an empty list rather than matching settings with
			// no sheet name.
			if (string.IsNullOrEmpty(currentSheetManagedSheetName))
			{
				return lstTemp;
			}

			// Gotta check all the things
			// 1). Import Settings SQL Query
			// 2). Export Settings Column Mapping (Has Filter)
			// 3). Export Setting Column Mappings (Mapped To uses single filter)
			// 4). Export Setting Foreign Key Checks

			foreach (SSFilter currentFilter in lstSSFilters)
			{
				// 1). Import Settings SQL Query
				if (documentSettings.lstSSImportSettings.Count(
					x => x.ManagedSheetName == currentSheetManagedSheetName
						&& (x.SQLQueryText.ToLower().Contains(SSFilterExtensions.GetFilterCodeParameterName(currentFilter).ToLower())
							|| x.SQLQueryText.ToLower().Contains(SSFilterExtensions.GetFilterTextParameterName(currentFilter).ToLower())
							|| x.SQLQueryText.ToLower().Contains($"@{currentFilter.FilterName.Replace(" ", "_").ToLower()}"))) > 0)
				{
					// SQL text is matched case-insensitively as a substring. The bare "@name"
					// check also covers any "@name_Code", "@name_Text" or "@name_Group..."
					// reference.
					lstTemp.Add(currentFilter);

					// Skipping the remaining checks keeps each filter in the result at most once,
					// in the order of lstSSFilters.
					continue;
				}

				// 2). Export Settings Column Mapping (Has Filter)
				if (documentSettings.lstSSExportSettings.Count(
					x => x.ManagedSheetName == currentSheetManagedSheetName &&
							x.lstColumnMapping.Count(y => y.MappingType == MappingTypes.InsertFilterValue && y.FilterName == currentFilter.FilterName) > 0) > 0)
				{
					// Here FilterName must match exactly, including case and spaces, unlike the
					// SQL text checks.
					lstTemp.Add(currentFilter);

					continue;
				}

				// 3). Export Setting Column Mappings (Mapped To uses single filter)
				if (documentSettings.lstSSExportSettings.Any(
					x => x.ManagedSheetName == currentSheetManagedSheetName &&
							x.lstColumnMapping.Any(y => y.MappingType == MappingTypes.MapToSQLQuery
															&& (y.MappedToSQLQuery.ToLower().Contains(
																	SSFilterExtensions.GetFilterCodeParameterName(currentFilter).ToLower())
																|| y.MappedToSQLQuery.ToLower().Contains(
																	SSFilterExtensions.GetFilterTextParameterName(currentFilter).ToLower())
																|| y.MappedToSQLQuery.ToLower().Contains($"@{currentFilter.FilterName.Replace(" ", "_").ToLower()}"))
					)))
				{
					lstTemp.Add(currentFilter);

					continue;
				}

				// 4). Export Setting Foreign Key Checks

				if (documentSettings.lstSSExportSettings.Count(x =>
					x.ManagedSheetName == currentSheetManagedSheetName &&
							x.lstIntegrityCheck.Count(y => y.FilterSQL.ToLower().Contains(
																	SSFilterExtensions.GetFilterCodeParameterName(currentFilter).ToLower())
															|| y.FilterSQL.ToLower().Contains(
																	SSFilterExtensions.GetFilterTextParameterName(currentFilter).ToLower())
															|| y.FilterSQL.ToLower().Contains($"@{currentFilter.FilterName.Replace(" ", "_").ToLower()}")) > 0) > 0)
				{
					lstTemp.Add(currentFilter);

					continue;
				}
			}

			return lstTemp;
		}

		/// <summary>
		/// This extension method is used to retrieve a filter Code
		/// parameter name to use in SQL type strings
		/// </summary>
		public static string GetFilterCodeParameterName(this SSFilter objSSFilters)
		{
			// Only spaces become underscores, so "Sales Region" gives "@Sales_Region_Code".
			return $"@{objSSFilters.FilterName.Replace(" ", "_")}_Code";
		}

		/// <summary>
		/// This extension method is used to retrieve filter Text
		/// parameter names to use in SQL type strings
		/// </summary>
		public static string GetFilterTextParameterName(this SSFilter objSSFilters)
		{
			return $"@{objSSFilters.FilterName.Replace(" ", "_")}_Text";
		}

		/// <summary>
		/// This extension method is used to retrieve filter group
		/// parameter naming patterns
		/// </summary>
		public static string GetFilterGroupParametersPattern(this SSFilter objSSFilters)
		{
			// This is the shared prefix of every group parameter name, for example
			// "@Sales_Region_Group".
			return $"@{objSSFilters.FilterName.Replace(" ", "_")}_Group";
		}

		/// <summary>
		/// This extension is used to retrieve a filter group
		/// parameter name
		/// </summary>
		public static string GetFilterGroupParametersName(
			this SSFilter objSSFilters,
			string groupNumber,
			string groupValueType)
		{
			// A groupNumber of "2" and a groupValueType of "Text" give
			// "@Sales_Region_Group_2_Text".
			return $"@{objSSFilters.FilterName.Replace(" ", "_")}_Group_{groupNumber}_{groupValueType}";
		}

	}
}
