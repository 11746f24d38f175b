/*
 * Holds the state of one spreadsheet import: SSDTImport adds lists of data rows and spreadsheet
 * columns and a database row count to the import settings. C is a small serializable pair of an
 * integer and a string, with a copying constructor.
 */
using System;
using System.Collections.Generic;

namespace BrivaRel.GarvaNor
{
	[Serializable]
	public class SSDTImport : SSImportSetting
	{
		public SSDTImport()
		{
			this.lstSSDataRows = new List<DCR>();
			this.lstSpreadsheetColumns = new List<SSColumnInfo>();

			NumberOfDatabaseRows = 0;
		}

		/// <summary>
		/// Starts with empty row and column lists and a zero row count, then takes each listed
		/// setting from importSetting. The base part comes from its parameterless constructor, not
		/// from importSetting.
		/// </summary>
		public SSDTImport(SSImportSetting importSetting)
		{
			this.lstSSDataRows = new List<DCR>();
			this.lstSpreadsheetColumns = new List<SSColumnInfo>();

			NumberOfDatabaseRows = 0;

			this.ImportName = importSetting.ImportName;
			this.CreatedBySSDesignerSettingID = importSetting.CreatedBySSDesignerSettingID;
			this.InsertIntoCell = importSetting.InsertIntoCell;
			this.ManagedSheetName = importSetting.ManagedSheetName;
			this.IsEnabled = importSetting.IsEnabled;
			this.InsertHeaderRow = importSetting.InsertHeaderRow;
			this.ClearImportRows = importSetting.ClearImportRows;
			this.IsIntegrityCheckImport = importSetting.IsIntegrityCheckImport;
			this.DropDownListContainsNull = importSetting.DropDownListContainsNull;

			this.lstImportSQLParameters = importSetting.lstImportSQLParameters;
			this.SQLQueryText = importSetting.SQLQueryText;
			this.DefaultDatabase = importSetting.DefaultDatabase;
			this.lstFormulaRows = importSetting.lstFormulaRows;

			this.MinimumNumberOfReturnedRows = importSetting.MinimumNumberOfReturnedRows;

			this.AutoSizeExcelTable = importSetting.AutoSizeExcelTable;
		}

		public List<DCR> lstSSDataRows { get; set; }
		public List<SSColumnInfo> lstSpreadsheetColumns { get; set; }
		public int NumberOfDatabaseRows { get; set; }

	}

	[Serializable]
	public class C
	{
		public C() { }

		public C(C copyFromC)
		{
			I = copyFromC.I;
			// String.Copy throws on null, so a null V is carried over as null.
			V = copyFromC.V == null ? null : String.Copy(copyFromC.V);
		}

		public int I { get; set; }
		public string V { get; set; }
	}
}
