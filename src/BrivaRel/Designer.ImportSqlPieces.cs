namespace BrivaRel
{
    public partial class Designer
    {
        #region Import SQL pieces

        // The pieces GenerateImportAndExportFromDesignSetting joins into the import's SELECT.
        // Without pivoting:
        //   SELECT
        //   	[Table].[Column]	AS [Custom name],
        //   	[Table].[FormulaColumn]	AS [81],
        //   	Convert(NVARCHAR(1000),[LookupColumn].TextField)	AS [Custom name]
        //   FROM
        //   	[db].[schema].[Table] AS [Table]
        //   LEFT OUTER JOIN
        //   	(SELECT * FROM [db].[schema].[LookupTable] WHERE <filter>) AS [LookupColumn] ON [Table].[LookupColumn] = [LookupColumn].[KeyField]
        //    WHERE <filters> ORDER BY <sorting>
        // With pivoting, the table pivoted in a common table expression [bi], then grouped on the key columns:
        //   WITH [bi] AS (
        //   	SELECT * FROM [db].[schema].[Table]
        //   	PIVOT (
        //   MAX([ValueColumn]) FOR [KeyColumn] IN (	[Key1],	[Key2])) AS [p]
        //   )
        //   SELECT
        //   	bi.[KeyColumn],
        //   	MAX(bi.[Column])	AS [Column],
        //   	MAX([Key1])	AS [Key1],	MAX([Key2])	AS [Key2]
        //   FROM [bi]
        //   LEFT OUTER JOIN ... ON bi.[LookupColumn] = [LookupColumn].[KeyField]
        //    WHERE <filters> GROUP BY
        //   	bi.[KeyColumn]
        //    ORDER BY <sorting>

        private const string strImportTab = "\t[";
        private const string strImportTabCol = "\tAS [";
        private const string strImportTabC = "\tAS [";
        private const string strImport_lookup = "\t";
        private const string strQueryFromTableJoinClause = "FROM";
        private const string strImport_tableAlias = "] AS [";
        private const string strImport_where = "[";

        private const string strImportLeftJoin = "LEFT OUTER JOIN";
        private const string strImportJoinTable = "\t(SELECT * FROM [";
        private const string strImportJoinFilter = " WHERE ";
        private const string strImportJoinAlias = ") AS ";
        private const string strImportJoinOn = " ON [";
        private const string strImportJoinEquals = "] = ";
        private const string strImport_tableAliasKeyField = ".[";
        private const string strImportJoinEnd = "]";

        // MAX keeps a value the table holds for numbers and texts alike (SUM would add up rows
        // that the PIVOT keeps apart).
        private const string strImportNumberAggregate = "MAX";
        private const string strImportTextAggregate = "MAX";
        private const string strImportPivotValueOpen = "([";
        private const string strImportAggregateOpen = "(bi.[";
        private const string strImportTabAs = "])\tAS [";
        private const string strImportTab2 = "\tbi.[";
        private const string strImport_bi_tableAlias = "]";
        private const string strImportPivotJoinTableEnd = "]";
        private const string strImportPivotJoinFilter = " WHERE ";
        private const string strImportPivotJoinOn = " ON bi.[";

        private const string strImportSQL_s = "WITH [bi] AS (";
        private const string strImportSQL_bi_s = "\tSELECT * FROM [";
        private const string strImportPivotClause = "\tPIVOT (";
        private const string strImportPivotFor = "]) FOR [";
        private const string strImportPivotIn = "] IN (";
        private const string strImportPivotEnd = ")) AS [p]";
        private const string strImportPivotSelect = ")";
        private const string strImportPivotColumnSeparator = ",";
        private const string strImportPivotFrom = "FROM [bi]";
        private const string strImportGroupBy = " GROUP BY";

        #endregion

        // Written into the cell right of the new table's header, so nothing left there from an
        // earlier, wider table joins the new table.
        private const string strExcelTableEndMarker = "";

        // Between "db.schema.table" and the server name in the title above the table.
        private const string strServerSeparator = " on ";
    }
}
