using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrivaRel.Database;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    public partial class ConfigurationPanel : UserControl
    {
        #region Tab pages

        /// <summary>
        /// Indexes of the designer panel's tab pages, in the order InitializeComponent adds them
        /// </summary>
        private static class TAB_INDEX
        {
            public const int CONNECTION = 0;
            public const int CONFIGURATION = 1;
            public const int SCHEMA = 2;
            public const int QUERY = 3;
            public const int RESULT = 4;
            public const int PREFERENCES = 5;
        }

        /// <summary>
        /// Enabled state (0 = disabled) of each tab page while the designer is disabled, and the *_ALWAYS state when it is enabled again
        /// </summary>
        private enum DESIGNER
        {
            CONNECTION = 0,
            CONFIGURATION = 0,
            SCHEMA = 0,
            QUERY = 0,
            RESULT = 0,
            PREFERENCES = 0,
            DESIGNER = 0,
            CONNECTION_ALWAYS = 1,
            CONFIGURATION_ALWAYS = 1,
            SCHEMA_ALWAYS = 1,
            QUERY_ALWAYS = 1,
            RESULT_ALWAYS = 1,
            PREFERENCES_ALWAYS = 1,
            DESIGNER_ALWAYS = 1
        }

        #endregion

        #region Changes in the database

        /// <summary>
        /// Brings the designer setting's columns in line with the columns the table now has in the database:
        /// columns dropped from the table are removed, new columns are added at the end. The Excel table
        /// changes are written to objExcelTableChanges; for a view, lstViewColumns gets the view's columns
        /// with their base tables. Returns true when the designer setting changed.
        /// </summary>
        private bool UpdateDesignerSettingWithCangesInDB(SSDesignerSetting objDesignerSetting, ref List<UpdatebleViewColumn> lstViewColumns, ref SSExcelTableChanges objExcelTableChanges)
        {
            try
            {
                string strErrorMessage = "";
                List<DatabaseColumnInfo> lstDatabaseColumns = Metadata.GetTableColumns(objDesignerSetting.MappedToDatabase, objDesignerSetting.MappedToSchema, objDesignerSetting.MappedToTable,
                    ref strErrorMessage, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);
                if (strErrorMessage.Length > 0)
                {
                    AddinUtilities.ShowWarningMsg(strErrorMessage);
                    return false;
                }

                bool bChanged = false;

                // Columns no longer in the table; their Excel table index is taken before they are removed
                List<SSDesignerColumn> lstDroppedColumns = objDesignerSetting.lstColumnSettings.FindAll(x => lstDatabaseColumns.Find(y => y.DatabaseColumnName == x.DatabaseColumnInfo.DatabaseColumnName) == null);
                foreach (SSDesignerColumn objColumn in lstDroppedColumns.FindAll(x => x.ShowColumn))
                {
                    objExcelTableChanges.DeletedColumnsIndexes.Add(objDesignerSetting.GetExcelTableIndexForColumn(objColumn));
                }
                foreach (SSDesignerColumn objColumn in lstDroppedColumns)
                {
                    objDesignerSetting.lstColumnSettings.Remove(objColumn);
                    bChanged = true;
                }
                objDesignerSetting.ReorderColumnOrder();

                // Columns new in the table
                foreach (DatabaseColumnInfo objDatabaseColumn in lstDatabaseColumns)
                {
                    if (objDesignerSetting.lstColumnSettings.Find(x => x.DatabaseColumnInfo.DatabaseColumnName == objDatabaseColumn.DatabaseColumnName) != null)
                    {
                        continue;
                    }
                    SSDesignerColumn objNewColumn = new SSDesignerColumn()
                    {
                        DatabaseColumnInfo = objDatabaseColumn,
                        CustomColumnName = objDatabaseColumn.DatabaseColumnName,
                        ColumnOrder = objDesignerSetting.lstColumnSettings.Count + 1,
                        ShowColumn = true,
                        IsReadOnly = false,
                        IsKeyColumn = objDatabaseColumn.IsPrimaryKey
                    };
                    objDesignerSetting.lstColumnSettings.Add(objNewColumn);
                    objExcelTableChanges.AddedColumnsIndexes.Add(objDesignerSetting.GetExcelTableIndexForColumn(objNewColumn));
                    bChanged = true;
                }

                if (bChanged)
                {
                    objExcelTableChanges.ColumnChange = SSExcelTableChanges.ColumnChangeType.ColumnsAddedAndRemoved;
                }

                // Updatable views: the view's columns with the base tables they come from
                if (objDesignerSetting.TableType == TableType.View)
                {
                    TableInfo objBaseTable = new TableInfo();
                    string strViewDefinition = Metadata.GetViewDefinition(objDesignerSetting.MappedToDatabase, objDesignerSetting.MappedToSchema, objDesignerSetting.MappedToTable,
                        ref strErrorMessage, _objDocSettings.DatabaseConnection, _SQLPasswordNotStoredInDoc);
                    if (strViewDefinition.Length > 0)
                    {
                        lstViewColumns = Metadata.GetTablesColumnsFromViewDefinition(strViewDefinition, ref objBaseTable);
                    }
                }

                return bChanged;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.ErrorGeneral);
                return false;
            }
        }

        #endregion
    }
}
