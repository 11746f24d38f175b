/*
 * Describes how a column gets its allowed values: from a database table or from a fixed list of
 * key/value pairs. It holds the referenced table and key field, up to three display fields with
 * separators, filter and sort SQL, and flags for nulls and Excel validation lists.
 */
using BrivaRel.GarvaNor.Data;
using System;
using System.Collections.Generic;

namespace BrivaRel.GarvaNor
{
	[Serializable]
	public class SSForeignKey
	{
		public SSForeignKey()
		{
			UniqueID = Guid.NewGuid().ToString();

			LookupType = LookupTypes.Database;
			lstLookupFixedList = new List<KeyValuePair>();

			Database = "";
			Table = "";

			FKTable = new TableInfo();
			TextField1 = "";
			Separator1 = "";
			TextField2 = "";
			Separator2 = "";
			TextField3 = "";

			FKField = "";

			ParentDatabaseColumnName = "";

			FilterSQL = "";
			SortSQL = "";

			AllowNullForNullableColumns = false;

			DisableCreationExcelDataValidationList = false;
		}

		public string UniqueID { get; set; }
		public LookupTypes LookupType { get; set; }
		public List<KeyValuePair> lstLookupFixedList { get; set; }
		public string Database { get; set; }
		// The table the key is on (FKTable is the table it refers to).
		public string Table { get; set; }
		public string ParentDatabaseColumnName { get; set; }
		public TableInfo FKTable { get; set; }
		public string FKField { get; set; }
		public string TextField1 { get; set; }
		public string Separator1 { get; set; }
		public string TextField2 { get; set; }
		public string Separator2 { get; set; }
		public string TextField3 { get; set; }

		public string FilterSQL { get; set; }
		public string SortSQL { get; set; }

		public bool AllowNullForNullableColumns { get; set; }

		public bool DisableCreationExcelDataValidationList { get; set; }

		public string GetLookupImportName()
		{
			// The default UniqueID is a 36-character GUID string with four hyphens. Each hyphen
			// becomes an underscore, giving a 43-character name that starts with Lookup_.
			return "Lookup_" + UniqueID.Replace("-", "_");
		}
	}

}
