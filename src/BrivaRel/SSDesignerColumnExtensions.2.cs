/*
 * Provides extension helpers for designer columns and their lookups: turning a lookup's fixed-list
 * text into key/value pairs, building the alias and the SQL text expression a lookup join uses,
 * and sorting a column's database type into date, time, number or text groups. GetLookupTextSQL
 * calls GetLookupAlias, so the alias in the generated SQL always follows the same naming pattern.
 * The type checks each compare the column's DatabaseColumnInfo.ColumnType against a fixed set of
 * DatabaseColumnTypes values.
 */
using System;
using System.Collections.Generic;
using BrivaRel.GarvaNor.Data;
using System.IO;
using System.Linq;
using System.Text;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    /// <summary>
    /// Lookup helpers that read only the lookup's own settings and return new values without
    /// changing the lookup.
    /// </summary>
    public static class SSDesignerColumnLookupExtensions
    {

        /// <summary>
        /// Reads FixedListText one line at a time and yields one pair per line, in order. A line
        /// such as "NY{|}New York" gives ("NY", "New York"), and a line with no "{|}" such as "Red"
        /// gives ("Red", "Red"). An empty line in the middle of the text gives a pair of two empty
        /// strings.
        /// </summary>
        public static List<KeyValuePair> GetListWithFixedItems(this SSDesignerColumnLookup designerLookup)
        {
            var output = new List<KeyValuePair>();
            using (StringReader reader = new StringReader(designerLookup.FixedListText))
            {
                var line = reader.ReadLine();
                while (line != null)
                {
                    // Only the first two pieces of the split are used, so in "a{|}b{|}c" the
                    // trailing "c" is dropped.
                    KeyValuePair kvPair;
                    if (line.Contains("{|}"))
                    {
                        //Split the lookup and value
                        var splitResults = line.Split(new[] { "{|}" }, StringSplitOptions.None);
                        kvPair = new KeyValuePair(splitResults[0], splitResults[1]);
                    }
                    else
                    {
                        kvPair = new KeyValuePair(line, line);
                    }
                    output.Add(kvPair);

                    // read the next line
                    line = reader.ReadLine();
                }
            }
            return output;
        }

        /// <summary>
        /// Get the alias to use for the lookup
        /// </summary>
        /// <param name="designerLookup"></param>
        /// <returns></returns>
        public static string GetLookupAlias(this SSDesignerColumnLookup designerLookup)
        {
            // For DatabaseColumnName "Region" this yields "Lookup_Region_Calc"; GetLookupTextSQL
            // qualifies every lookup field with this same alias.
            return "Lookup_" + designerLookup.DatabaseColumnName + "_Calc";
        }

        /// <summary>
        /// Builds up the calculated column for the textfield portion of the lookup
        /// </summary>
        /// <param name="designerLookup"></param>
        /// <returns></returns>
        public static string GetLookupTextSQL(this SSDesignerColumnLookup designerLookup)
        {
            // Example with Field1 "Name", Field2 "Code", Separator1 " - " and Field3 empty: the
            // result is "(SELECT Lookup_Region_Calc.[Name] + ' - '+
            // COALESCE(Lookup_Region_Calc.[Code], '')". The returned text stops after the
            // concatenation expression.
            var alias = designerLookup.GetLookupAlias();

            //Return the basic query
            var output = new StringBuilder();
            output.Append(string.Format("(SELECT {0}.[", alias));
            output.Append(designerLookup.LookupTableTextField1);
            output.Append("]");

            // Separator quotes are doubled so that an apostrophe stays inside the SQL string
            // literal, and a null separator becomes the empty literal ''.
            if (designerLookup.LookupTableTextField2.Length != 0)
            {
                output.Append(" + '" + (designerLookup.Separator1 ?? "").Replace("'", "''") + "'");
            }

            // COALESCE turns a NULL in the second or third field into '', which keeps that NULL
            // from making the whole concatenated text NULL. The first field is not wrapped this
            // way.
            if (designerLookup.LookupTableTextField2.Length != 0)
            {
                output.Append("+ COALESCE(" + alias + ".[");
                output.Append(designerLookup.LookupTableTextField2);
                output.Append("], '')");
            }

            // Field3 and its separator depend only on Field3's own length, so they are appended
            // even when Field2 is empty.
            output.Append(designerLookup.LookupTableTextField3.Length == 0 ? "" : " + '" + (designerLookup.Separator2 ?? "").Replace("'", "''") + "'");

            if (designerLookup.LookupTableTextField3.Length != 0)
            {
                output.Append("+ COALESCE(" + alias + ".[");
                output.Append(designerLookup.LookupTableTextField3);
                output.Append("], '')");
            }
            return output.ToString();
        }
    }

    /// <summary>
    /// Type-group checks for a designer column, each based only on DatabaseColumnInfo.ColumnType.
    /// </summary>
    public static class SSDesignerColumnExtensions
    {

        /// <summary>
        /// True for DATE, DATETIME, DATETIME2, SMALLDATETIME and DATETIMEOFFSET. TIME is left out
        /// here and is reported by ColumnIsTime instead.
        /// </summary>
        public static bool ColumnIsDate(this SSDesignerColumn objDesignerColumn)
        {
            if (objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.COLUMN_DATE ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.COLUMN_DATETIME ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.COLUMN_DATETIME2 ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.COLUMN_SMALLDATETIME ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.COLUMN_DATETIMEOFFSET)
            {
                return true;
            }
            else
                return false;
        }

        public static bool ColumnIsTime(this SSDesignerColumn objDesignerColumn)
        {
            if (objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.COLUMN_TIME)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// The number group also includes CUSTOM_TEXT, CUSTOM_CURRENCY and BIT, so a CUSTOM_TEXT
        /// column reports as a number and not as text.
        /// </summary>
        public static bool ColumnIsNumber(this SSDesignerColumn objDesignerColumn)
        {
            if (objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.COLUMN_INT ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.COLUMN_DECIMAL ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.COLUMN_MONEY ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.CUSTOM_TEXT ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.CUSTOM_CURRENCY ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.COLUMN_SMALLINT ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.COLUMN_TINYINT ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.COLUMN_BIGINT ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.COLUMN_FLOAT ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.COLUMN_REAL ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.COLUMN_NUMERIC ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.COLUMN_SMALLMONEY ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.COLUMN_BIT)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Covers the fixed and variable character types and the legacy NTEXT and TEXT types.
        /// </summary>
        public static bool ColumnIsText(this SSDesignerColumn objDesignerColumn)
        {
            if (objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.COLUMN_NCHAR ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.COLUMN_NVARCHAR ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.COLUMN_CHAR ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.COLUMN_VARCHAR ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.COLUMN_NTEXT ||
                objDesignerColumn.DatabaseColumnInfo.ColumnType == DatabaseColumnTypes.COLUMN_TEXT)
            {
                return true;
            }
            else
                return false;
        }
    }

}
