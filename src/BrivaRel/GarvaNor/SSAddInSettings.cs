/*
 * Serializable data holders for the add-in's session settings, filter definitions and selections,
 * column descriptions, and SQL import and post-save settings. Each class has only auto-properties
 * and a parameterless constructor. That constructor gives every property a starting value: an
 * empty string, false, zero, a GUID, a fresh list or a set enum value. So a new instance has no
 * null strings or collections. SSFilter alone adds a copy constructor. The classes link only
 * through the types they hold, such as SSFilterRows holding SSFilterRow items and the two SQL
 * setting classes holding SSImportParameter lists.
 */
using System;
using System.Collections.Generic;

namespace BrivaRel.GarvaNor
{
    [Serializable]
    public class SSAddInSettings
    {
        /// <summary>
        /// Creates a fresh SSDocUser so objCurrentUser is not null on a new instance. The mode
        /// starts at Production and the trial flag off until a caller changes them.
        /// </summary>
        public SSAddInSettings()
        {
            objCurrentUser = new BrivaRel.SSDocUser();
            objApplicationMode = SSApplicationMode.Production;
            IsTrialLicense = false;
        }

        public BrivaRel.SSDocUser objCurrentUser { get; set; }

        public SSApplicationMode objApplicationMode { get; set; }

        public bool IsTrialLicense { get; set; }
    }

    [Serializable]
    public class SSFilterSelectedValue
    {
        public SSFilterSelectedValue()
        {
            FilterName = "";
            FilterValues = "";
            FilterTexts = "";
            // Only the outer list exists after construction. Each inner SSFilterRowGroup list must
            // be created and added by the caller before groups can go into it.
            FilterRowGroups = new List<List<SSFilterRowGroup>>();
        }

        public string FilterName { get; set; }

        public string FilterValues { get; set; }

        public string FilterTexts { get; set; }

        public List<List<SSFilterRowGroup>> FilterRowGroups { get; set; }
    }

    [Serializable]
    public class SSFilterRow
    {
        public SSFilterRow()
        {
            Text = "";
            Value = "";
            // Groups starts as an empty list rather than null, so a row with no groups can be
            // enumerated without a null check.
            Groups = new List<SSFilterRowGroup>();
        }

        public string Text { get; set; }

        public string Value { get; set; }

        public List<SSFilterRowGroup> Groups { get; set; }
    }

    [Serializable]
    public class SSDataRow
    {
        public SSDataRow()
        {
            // Starts as an empty list of C items, ready for adding without a null check.
            lstColumns = new List<C>();
        }

        public List<C> lstColumns { get; set; }
    }

    [Serializable]
    public class SSFilterRows
    {
        public SSFilterRows()
        {
            FilterName = "";
            FilterRows = new List<SSFilterRow>();
        }

        public string FilterName { get; set; }

        public List<SSFilterRow> FilterRows { get; set; }
    }

    [Serializable]
    public class SSFilter
    {
        public SSFilter()
        {
            // Each filter built with this constructor gets a new GUID string, so such filters get
            // different UniqueID values. Only the copy constructor reproduces an existing one.
            UniqueID = Guid.NewGuid().ToString();
            FilterName = "";
            SQLQuery = "";
            DefaultDatabase = "";
            IsExpanded = false;
            ExpandNodeTreesWithSelections = false;
            FilterOrder = 0;
            SelectFirstItemAsDefaultSelection = false;
        }

        /// <summary>
        /// Copies every property from objCopyFrom, including UniqueID, so the copy and its source
        /// carry the same identifier. With a null source it builds the same defaults as the
        /// parameterless constructor, including a new GUID.
        /// </summary>
        public SSFilter(SSFilter objCopyFrom)
        {
            if(objCopyFrom != null)
            {
                // A property added to SSFilter must also be added here and in the null branch
                // below, or copies will leave it at its type default.
                UniqueID = objCopyFrom.UniqueID;
                FilterName = objCopyFrom.FilterName;
                SQLQuery = objCopyFrom.SQLQuery;
                DefaultDatabase = objCopyFrom.DefaultDatabase;
                IsExpanded = objCopyFrom.IsExpanded;
                ExpandNodeTreesWithSelections = objCopyFrom.ExpandNodeTreesWithSelections;
                FilterOrder = objCopyFrom.FilterOrder;
                SelectFirstItemAsDefaultSelection = objCopyFrom.SelectFirstItemAsDefaultSelection;
            }
            else
            {
                UniqueID = Guid.NewGuid().ToString();
                FilterName = "";
                SQLQuery = "";
                DefaultDatabase = "";
                IsExpanded = false;
                ExpandNodeTreesWithSelections = false;
                FilterOrder = 0;
                SelectFirstItemAsDefaultSelection = false;
            }
        }

        public string UniqueID { get; set; }

        public string FilterName { get; set; }

        public string SQLQuery { get; set; }

        public string DefaultDatabase { get; set; }

        public bool IsExpanded { get; set; }

        public bool ExpandNodeTreesWithSelections { get; set; }

        public int FilterOrder { get; set; }

        public bool SelectFirstItemAsDefaultSelection { get; set; }
    }

    [Serializable]
    public class SSColumnInfo
    {
        public SSColumnInfo()
        {
            ColumnIndex = 0;
            ColumnName = "";
            // ColumnType is nullable, yet a new instance holds DatabaseColumnTypes.Undefined
            // rather than null. Readers can therefore meet both values: null if a caller assigns
            // it, Undefined otherwise.
            ColumnType = DatabaseColumnTypes.Undefined;
            IsIgnoreColumn = false;
        }

        public int ColumnIndex { get; set; }

        public string ColumnName { get; set; }

        public DatabaseColumnTypes? ColumnType { get; set; }

        /// <summary>
        /// An import column whose sheet cells the import leaves as they are.
        /// </summary>
        public bool IsIgnoreColumn { get; set; }
    }

    [Serializable]
    public class SSPostSaveSQLSetting
    {
        public SSPostSaveSQLSetting()
        {
            IsEnabled = false;
            // Starts with no parameters, so an enabled post-save query with no placeholders still
            // has a list to enumerate.
            lstPostSaveSQLParameters = new List<SSImportParameter>();
            SQLQueryText = "";
        }

        public bool IsEnabled { get; set; }

        public List<SSImportParameter> lstPostSaveSQLParameters { get; set; }

        public string SQLQueryText { get; set; }
    }

    [Serializable]
    public class SSImportParameter
    {
        public SSImportParameter()
        {
            ParameterName = "";
            ParameterType = ParameterType.Text;
        }

        public string ParameterName { get; set; }

        public ParameterType ParameterType { get; set; }
    }

    [Serializable]
    public class SSImportSetting
    {
        public SSImportSetting()
        {
            ImportName = "";
            // Starts as Guid.Empty until a caller assigns the ID of an existing SSDesignerSetting.
            CreatedBySSDesignerSettingID = Guid.Empty;
            InsertIntoCell = "";
            ManagedSheetName = "";
            IsEnabled = false;
            InsertHeaderRow = false;
            ClearImportRows = false;
            IsIntegrityCheckImport = false;
            DropDownListContainsNull = false;
            lstImportSQLParameters = new List<SSImportParameter>();
            SQLQueryText = "";
            DefaultDatabase = "";
            // lstFormulaRows starts empty and MinimumNumberOfReturnedRows at 0. Both are set only
            // by callers, as this class holds no logic that fills or checks them.
            lstFormulaRows = new List<int>();
            MinimumNumberOfReturnedRows = 0;
            AutoSizeExcelTable = false;
        }
        
        public string ImportName { get; set; }

        public Guid CreatedBySSDesignerSettingID { get; set; }

        public string InsertIntoCell { get; set; }

        public string ManagedSheetName { get; set; }

        public bool IsEnabled { get; set; }

        public bool InsertHeaderRow { get; set; }

        public bool ClearImportRows { get; set; }

        public bool IsIntegrityCheckImport { get; set; }

        public bool DropDownListContainsNull { get; set; }

        public List<SSImportParameter> lstImportSQLParameters { get; set; }

        public string SQLQueryText { get; set; }

        public string DefaultDatabase { get; set; }
        
        public List<int> lstFormulaRows { get; set; }

        public int MinimumNumberOfReturnedRows { get; set; }

        public bool AutoSizeExcelTable { get; set; }
    }
}
