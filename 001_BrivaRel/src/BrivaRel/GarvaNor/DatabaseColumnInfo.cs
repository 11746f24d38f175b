using System;

namespace BrivaRel.GarvaNor
{
    [Serializable]
    public class DatabaseColumnInfo
    {
        public DatabaseColumnInfo()
        {
            DatabaseColumnName = "";
            ColumnType = DatabaseColumnTypes.Int;
            Length = 0;
            Precision = 0;
            Scale = 0;
            IsPrimaryKey = false;
            IsIdentity = false;
            IsNullable = true;
            HasDefaultValue = false;
            DefaultValue = "";
        }

        public string DatabaseColumnName { get; set; }

        public DatabaseColumnTypes ColumnType { get; set; }

        /// <summary>
        /// max_length in bytes: nvarchar(50) gives 100, max types give -1.
        /// </summary>
        public int Length { get; set; }

        public int Precision { get; set; }

        public int Scale { get; set; }

        public bool IsPrimaryKey { get; set; }

        public bool IsIdentity { get; set; }

        public bool IsNullable { get; set; }

        public bool HasDefaultValue { get; set; }

        public string DefaultValue { get; set; }
    }
}
