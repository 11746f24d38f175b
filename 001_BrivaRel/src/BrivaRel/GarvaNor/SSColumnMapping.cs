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
    }
}
