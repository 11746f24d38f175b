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
            ValidationRegex = "";
            ValidationError = "";
            SchemaName = "";
            TableName = "";
        }

        /// <summary>
        /// From a row of INFORMATION_SCHEMA.COLUMNS: the type name (e.g. "nvarchar") is read
        /// case-insensitively; a type with no member of that name stays Undefined.
        /// </summary>
        public DatabaseColumnInfo(string strColumnName, bool bIsNullable, string strDataType, string strDefaultValue, string strValidationRegex, string strValidationError, int iLength, int iPrecision, int iScale) : this()
        {
            DatabaseColumnName = strColumnName;
            IsNullable = bIsNullable;
            DatabaseColumnTypes objColumnType;
            ColumnType = Enum.TryParse(strDataType, true, out objColumnType) ? objColumnType : DatabaseColumnTypes.Undefined;
            DefaultValue = strDefaultValue ?? "";
            HasDefaultValue = DefaultValue.Length > 0;
            ValidationRegex = strValidationRegex ?? "";
            ValidationError = strValidationError ?? "";
            Length = iLength;
            Precision = iPrecision;
            Scale = iScale;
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

        public string ValidationRegex { get; set; }

        public string ValidationError { get; set; }

        /// <summary>
        /// The schema and table the column belongs to, where the reader sets them ("" otherwise).
        /// </summary>
        public string SchemaName { get; set; }

        public string TableName { get; set; }

        /// <summary>
        /// The line a failure message gives an error number in.
        /// </summary>
        public static string GetErrorMessage(int iErrorNumber)
        {
            return "Error number: " + iErrorNumber.ToString();
        }
    }
}
