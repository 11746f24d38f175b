/*
 * Holds a key column and its key values for one table, with strings defaulting to empty, and
 * builds a parameter name from key type, table and column.
 */
namespace BrivaRel.Database
{
    public class AffectedRowsKeyValues
    {
        public AffectedRowsKeyValues()
        {
            KeyType = Database.KeyType.Database;
            TableIdentifier = "";
            KeyColumn = "";
            KeyValues = "";
        }

        public KeyType KeyType { get; set; }
        public string TableIdentifier { get; set; }
        public string KeyColumn { get; set; }
        public string KeyValues { get; set; }

        public string GetParameterName()
        {
            // KeyType Database, table "T1" and column "Id" give "Database_T:T1|C:Id"; KeyValues is
            // left out of the name.
            return KeyType.ToString() + "_T:" + TableIdentifier + "|C:" + KeyColumn;
        }
    }
}
