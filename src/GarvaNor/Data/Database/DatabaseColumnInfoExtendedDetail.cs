/*
 * Extends DatabaseColumnInfo with four string properties for a foreign key's name, schema, table
 * and column, plus an index key string.
 */
using BrivaRel.GarvaNor;

namespace GarvaNor.Data.Database
{
    public class DatabaseColumnInfoExtendedDetail:DatabaseColumnInfo
    {
        public DatabaseColumnInfoExtendedDetail()
        {
            // These start as null rather than empty, so readers must check for null before using
            // them.
            ForeignKey = null;
            FKTableSchema = null;
            FKTableName = null;
            FKColumnName =null;
            IndexKey = null;
        }
        public string ForeignKey { get; set; }
        public string FKTableSchema { get; set; }
        public string FKTableName { get; set; }
        public string FKColumnName { get; set; }
        public string IndexKey { get; set; }

    }
}
