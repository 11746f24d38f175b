/*
 * Describes how one sheet range is written back to one database table: the target database, schema
 * and table, and the insert, delete and update-all options. It also holds conflict detection,
 * pivoting, the column mappings and integrity checks, and the changed rows along with the keys
 * they had before the change. An export counts as made by a designer when
 * CreatedBySSDesignerSettingID is not Guid.Empty. The three helper methods answer yes/no questions
 * from these fields.
 */
using System;
using System.Collections.Generic;

namespace BrivaRel.GarvaNor
{
    [Serializable]
    public class SSExportSetting
    {
        /// <summary>
        /// Each new export gets its own Guid, no designer link, headers in the first row, every
        /// write option off and all lists empty; ConflictDetectionSpreadsheetColumn alone starts
        /// null.
        /// </summary>
        public SSExportSetting()
        {
            SSExportSettingID = Guid.NewGuid();
            Name = "";
            CreatedBySSDesignerSettingID = Guid.Empty;
            ManagedSheetName = "";
            SpecificSheetName = "";
            RefersToFullRange = "";
            MappedToDatabase = "";
            MappedToSchema = "";
            MappedToTable = "";
            IdentityColumn = "";
            HeadersInFirstRow = true;
            ExportAllRows = false;
            UpdateAllColumns = false;
            AllowRowInsert = false;
            AllowRowDelete = false;
            IsConflictDetectionEnabled = false;
            ConflictDetectionSpreadsheetColumn = null;
            PivotKeyColumn = "";
            PivotValueColumn = "";
            lstColumnMapping = new List<SSColumnMapping>();
            lstSpreadsheetColumns = new List<SSColumnInfo>();
            lstIntegrityCheck = new List<SSForeignKey>();
            lstPivotedColumns = new List<SSPivotedColumnInfo>();
            lstChangedRows = new List<DCR>();
            lstPrimaryKeysBeforeChange = new List<PrimaryKey>();
            iNumberOfDeletedRows = 0;
            iNumberOfRowsInTable = 0;
            ExportHasUnsavedDBChanges = false;
        }

        public Guid SSExportSettingID { get; set; }

        public string Name { get; set; }

        public Guid CreatedBySSDesignerSettingID { get; set; }

        public string ManagedSheetName { get; set; }

        public string SpecificSheetName { get; set; }

        public string RefersToFullRange { get; set; }

        public string MappedToDatabase { get; set; }

        public string MappedToSchema { get; set; }

        public string MappedToTable { get; set; }

        public string IdentityColumn { get; set; }

        public bool HeadersInFirstRow { get; set; }

        public bool ExportAllRows { get; set; }

        public bool UpdateAllColumns { get; set; }

        public bool AllowRowInsert { get; set; }

        public bool AllowRowDelete { get; set; }

        public bool IsConflictDetectionEnabled { get; set; }

        public SSColumnInfo ConflictDetectionSpreadsheetColumn { get; set; }

        public string PivotKeyColumn { get; set; }

        public string PivotValueColumn { get; set; }

        public List<SSColumnMapping> lstColumnMapping { get; set; }

        public List<SSColumnInfo> lstSpreadsheetColumns { get; set; }

        public List<SSForeignKey> lstIntegrityCheck { get; set; }

        public List<SSPivotedColumnInfo> lstPivotedColumns { get; set; }

        public List<DCR> lstChangedRows { get; set; }

        public List<PrimaryKey> lstPrimaryKeysBeforeChange { get; set; }

        public int iNumberOfDeletedRows { get; set; }

        public int iNumberOfRowsInTable { get; set; }

        public bool ExportHasUnsavedDBChanges { get; set; }

        public bool HasIdentityColumn()
        {
            // A null IdentityColumn counts as empty, so null and "" both mean no identity column.
            return (IdentityColumn ?? "").Length > 0;
        }

        public bool HasPivotedColumns()
        {
            // True when one or more pivoted columns are listed; a null list throws here.
            return (lstPivotedColumns.Count > 0) ? true : false;
        }

        public bool IsCreatedBySSDesigner()
        {
            // Guid.Empty, the constructor's value, means no designer setting created this export.
            return CreatedBySSDesignerSettingID != Guid.Empty;
        }
    }
}
