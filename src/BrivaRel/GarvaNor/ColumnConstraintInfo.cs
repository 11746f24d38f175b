using System.Windows.Forms;

namespace BrivaRel.GarvaNor
{
    public class ColumnConstraintInfo
    {
        public ColumnConstraintInfo()
        {
            DatabaseColumnName = "";
            IsUnique = false; // Default value
            HasCheck = false; // Default value
            IsForeignKey = false; // Default value
        }

        // Property to get or set the DatabaseColumnName
        public string DatabaseColumnName { get; set; }

        // Property to get or set whether the column is part of a unique constraint
        public bool IsUnique { get; set; }

        // Property to get or set whether the column has a check constraint
        public bool HasCheck { get; set; }

        // Property to get or set whether the column has a foreign key constraint
        public bool IsForeignKey { get; set; }
    }

    public class ColumnTemporalInfo
    {
        public ColumnTemporalInfo()
        {
            DatabaseColumnName = "";
            StartColumnId = 0; // Default value
            EndColumnId = 0; // Default value
        }

        // Property to get or set the DatabaseColumnName
        public string DatabaseColumnName { get; set; }

        // Property to get or set the StartColumnId
        public int StartColumnId { get; set; }

        // Property to get or set the EndColumnId
        public int EndColumnId { get; set; }
    }
}
