using System;

namespace BrivaRel.GarvaNor
{
    [Serializable]
    public class SSColumnMapping
    {
        public SSColumnMapping()
        {
            // strings
            DatabaseColumnName = "";
            SpreadsheetColumnName = "";
            FilterName = "";
            ColumnType = null; // Nullable Enum
           // ints
            ColumnLength = 0;
            InsertFilterValue_Part =0;
            AbsoluteSheetColumnIndex = 0;
            // boolean
            IsKeyColumn = false;
            IsNullable = false;
            MappingType = 0;
            IsReadOnly = false;
            UpdateForAllRows = false;
            ColumnLengthScale = 0;
            MappedToSQLQuery = "";
            HasDefaultValue = false;
            UserDefinedDefaultValue = "";
            IsFormulaColumn = false;
            IsVisible = true;
        }

        public string DatabaseColumnName { get; set; }
        public DatabaseColumnTypes? ColumnType { get; set; } // Nullable
        
        public int ColumnLength { get; set; }
        public bool IsKeyColumn { get; set; }
        public bool IsNullable { get; set; }

        public MappingTypes MappingType { get; set; } // mapping type
        public int InsertFilterValue_Part { get; set; }

        public string SpreadsheetColumnName { get; set; }
        public bool IsReadOnly { get; set; }
        public int AbsoluteSheetColumnIndex { get; set; }


        public string FilterName { get; set; }
        public bool UpdateForAllRows { get; set; }

        public int ColumnLengthScale { get; set; }
        public string MappedToSQLQuery { get; set; }
        public bool HasDefaultValue { get; set; }
        public string UserDefinedDefaultValue { get; set; }
        public bool IsFormulaColumn { get; set; }
        public bool IsVisible { get; set; }

        /// <summary>
        /// Every column the UPDATE sets or matches on: the created-by/-date columns keep their
        /// first values, the pivot key is matched apart and unused columns are not touched.
        /// </summary>
        public bool IncludeInSQLUpdate
        {
            get
            {
                return MappingType != MappingTypes.UnusedDBColumn && MappingType != MappingTypes.CreatedBy
                    && MappingType != MappingTypes.CreatedDateTime && MappingType != MappingTypes.PivotKeyColumn;
            }
        }

        /// <summary>
        /// Every mapped column, and an unused column only when it has a fixed value to insert.
        /// </summary>
        public bool IncludeInSQLInsert
        {
            get { return MappingType != MappingTypes.UnusedDBColumn || (UserDefinedDefaultValue ?? "").Length > 0; }
        }
    }
}
