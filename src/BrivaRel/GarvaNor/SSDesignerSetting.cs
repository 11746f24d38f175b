/*
 * Serializable description of one designer sheet mapping. It holds the target database object, an
 * upper-left cell, column, lookup, filter, sort and pivot settings, audit column names and
 * row-edit permissions. The public constructor calls InitiateClass, which gives every property a
 * starting value. So a new instance has no null strings or lists and has a fresh
 * SSDesignerSettingID. The class holds no other logic.
 */
using BrivaRel.GarvaNor.Data;
using System;
using System.Collections.Generic;

namespace BrivaRel.GarvaNor
{
    [Serializable]
    public class SSDesignerSetting
    {
        #region Public Properties

        public Guid SSDesignerSettingID { get; set; }

        public string ManagedSheetName { get; set; }

        public string UpperLeftCell { get; set; }

        public string MappedToDatabase { get; set; }

        public string MappedToSchema { get; set; }

        public string MappedToTable { get; set; }

        public TableType TableType { get; set; }

        public TableInfo ViewsUpdatableBaseTable { get; set; }

        public string IdentityColumn { get; set; }

        public List<SSDesignerColumn> lstColumnSettings { get; set; }

        public List<SSDesignerColumnLookup> lstColumnLookups {get;set;}

        public List<SSDesignerFilter> lstFilterSettings { get; set; }

        public string FilterOperator { get; set; }

        public List<SSDesignerSort> lstSortSettings { get; set; }

        public bool AllowRowInsert { get; set; }

        public bool AllowRowDelete { get; set; }

        public bool OnlyAllowInserts { get; set; }

        public string CreatedDateColumnName { get; set; }

        public string CreatedByColumnName { get; set; }

        public string ModifiedDateColumnName { get; set; }

        public string ModifiedByColumnName { get; set; }

        public bool IsConflictDetectionEnabled { get; set; }

        public int PreviewLimit { get; set; }

        public bool UpdatedByUser { get; set; }

        public bool AutoSizeExcelColumns { get; set; }

        public bool AutoSizeExcelTable { get; set; }

        public bool WrapTextInCells { get; set; }

        public List<SSPivotedColumnInfo> lstPivotedColumns { get; set; }

        public string PivotKeyColumn { get; set; }

        public string PivotValueColumn { get; set; }

        public bool PivotAllowNonUniqueKeys { get; set; }

        public string DynamicReadOnlyColumnsNamedRange { get; set; }

        #endregion

        #region Constructor

        public SSDesignerSetting()
        {
            // All defaults live in InitiateClass, so this constructor and any later caller of it
            // start from the same state.
            InitiateClass();
        }

        /// <summary>
        /// A new property should get its starting value here so that new instances keep having no
        /// null members.
        /// </summary>
        void InitiateClass()
        {
            // Each construction draws a new GUID, so separately built settings get different IDs.
            // An ID taken from elsewhere must be assigned after construction.
            SSDesignerSettingID = Guid.NewGuid();
            ManagedSheetName = "";
            // The upper-left cell defaults to A1 rather than an empty string, and FilterOperator
            // below defaults to the text And. Both are plain strings that this class does not
            // check.
            UpperLeftCell = "A1";
            MappedToDatabase = "";
            MappedToSchema = "";
            MappedToTable = "";
            TableType = TableType.Table;
            // ViewsUpdatableBaseTable gets a new TableInfo even though TableType starts as Table,
            // so it is non-null whatever the type.
            ViewsUpdatableBaseTable = new TableInfo();
            IdentityColumn = "";
            lstColumnSettings = new List<SSDesignerColumn>();
            lstColumnLookups = new List<SSDesignerColumnLookup>();
            lstFilterSettings = new List<SSDesignerFilter>();
            FilterOperator = "And";
            lstSortSettings = new List<SSDesignerSort>();
            AllowRowInsert = false;
            AllowRowDelete = false;
            OnlyAllowInserts = false;
            CreatedDateColumnName = "";
            CreatedByColumnName = "";
            ModifiedDateColumnName = "";
            ModifiedByColumnName = "";
            IsConflictDetectionEnabled = false;
            PreviewLimit = 0;
            UpdatedByUser = false;
            AutoSizeExcelColumns = false;
            AutoSizeExcelTable = false;
            WrapTextInCells = false;
            lstPivotedColumns = new List<SSPivotedColumnInfo>();
            PivotKeyColumn = "";
            PivotValueColumn = "";
            PivotAllowNonUniqueKeys = false;
            DynamicReadOnlyColumnsNamedRange = "";
        }
        #endregion
    }
}
