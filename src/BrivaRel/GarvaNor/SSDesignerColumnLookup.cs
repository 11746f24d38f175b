/*
 * Describes the drop-down lookup for one designer column. LookupType, Database by default, selects
 * the source. The target database and table, a key field, three text fields with two separators,
 * FixedListText and the FilterSQL and SortSQL texts hold the details. Two flags cover nulls for
 * nullable columns and the Excel data validation list.
 */
using BrivaRel.GarvaNor.Data;
using System;

namespace BrivaRel.GarvaNor
{
    [Serializable]
    public class SSDesignerColumnLookup
    {
        /// <summary>
        /// A new lookup is a Database lookup with every string "", a fresh empty TableInfo and both
        /// flags false.
        /// </summary>
        public SSDesignerColumnLookup()
        {
            DatabaseColumnName = "";
            LookupType = LookupTypes.Database;
            LookupInDatabase = "";
            LookupTable = new TableInfo();
            LookupTableKeyField = "";
            LookupTableTextField1 = "";
            Separator1 = "";
            LookupTableTextField2 = "";
            Separator2 = "";
            LookupTableTextField3 = "";
            FixedListText = "";
            FilterSQL = "";
            SortSQL = "";
            AllowNullForNullableColumns = false;
            DisableCreationExcelDataValidationList = false;
        }

        /// <summary>
        /// Strings and flags are copied, but LookupTable is the same TableInfo object, so editing
        /// the copy's table also edits the source's.
        /// </summary>
        public SSDesignerColumnLookup(SSDesignerColumnLookup objToCopyFrom)
        {
            DatabaseColumnName = objToCopyFrom.DatabaseColumnName;
            LookupType = objToCopyFrom.LookupType;
            LookupInDatabase = objToCopyFrom.LookupInDatabase;
            LookupTable = objToCopyFrom.LookupTable;
            LookupTableKeyField = objToCopyFrom.LookupTableKeyField;
            LookupTableTextField1 = objToCopyFrom.LookupTableTextField1;
            Separator1 = objToCopyFrom.Separator1;
            LookupTableTextField2 = objToCopyFrom.LookupTableTextField2;
            Separator2 = objToCopyFrom.Separator2;
            LookupTableTextField3 = objToCopyFrom.LookupTableTextField3;
            FixedListText = objToCopyFrom.FixedListText;
            FilterSQL = objToCopyFrom.FilterSQL;
            SortSQL = objToCopyFrom.SortSQL;
            AllowNullForNullableColumns = objToCopyFrom.AllowNullForNullableColumns;
            DisableCreationExcelDataValidationList = objToCopyFrom.DisableCreationExcelDataValidationList;
        }

        public string DatabaseColumnName { get; set; }

        public LookupTypes LookupType { get; set; }

        public string LookupInDatabase { get; set; }

        public TableInfo LookupTable { get; set; }

        public string LookupTableKeyField { get; set; }

        public string LookupTableTextField1 { get; set; }

        public string Separator1 { get; set; }

        public string LookupTableTextField2 { get; set; }

        public string Separator2 { get; set; }

        public string LookupTableTextField3 { get; set; }

        public string FixedListText { get; set; }

        public string FilterSQL { get; set; }

        public string SortSQL { get; set; }

        public bool AllowNullForNullableColumns { get; set; }

        public bool DisableCreationExcelDataValidationList { get; set; }
    }
}
