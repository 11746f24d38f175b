using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using BrivaRel;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;



namespace BrivaRel
{
    public partial class dlgColumnsTabDropDownList : System.Windows.Forms.Form
    {
        private void bwGetColumns_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            try
            {
                _bwGetColumns.RunWorkerCompleted -= bwGetColumns_RunWorkerCompleted;

                MethodInvoker populateColumns = delegate
                {
                    if (_strErrorMsg.Length > 0)
                    {
                        AddinUtilities.ShowInfoMsg(_strErrorMsg);
                        progressBar.Hide();
                        return;
                    }
                    else
                    {
                        _lstTableColumns = (List<DatabaseColumnInfo>)e.Result;

                        //Populate key column
                        comboKeyColumn.Enabled = true;

                        List<DatabaseColumnInfo> lstKeyColumnResults = new List<DatabaseColumnInfo>(_lstTableColumns);
                        lstKeyColumnResults.Insert(0, new DatabaseColumnInfo() { IsIdentity = true, DatabaseColumnName = "<Select a primary key column>" });
                        comboKeyColumn.DataSource = lstKeyColumnResults;
                        comboKeyColumn.DisplayMember = "DatabaseColumnName";

                        //Check to see how to select a value. If the existing value is still in the list, show it. If not, check
                        //for foreign keys and show that. If no foreign key exists or if the foreign key is not in the list of 
                        //mapped tabl columns, check for a matching column name. If not found, just skip.
                        if (comboKeyColumn.FindString(_objExistingLookupColumn.LookupTableKeyField) != -1)
                        {
                            comboKeyColumn.Text = _objExistingLookupColumn.LookupTableKeyField;
                        }
                        else
                        {
                            SSForeignKey objFK = _lstForeignKeys.Find(x => x.FKField == _objExistingLookupColumn.DatabaseColumnName);

                            if (objFK != null)
                            {
                                comboKeyColumn.Text = objFK.FKField;
                            }
                            else
                            {
                                DatabaseColumnInfo objKeyCol = _lstTableColumns.Find(x => x.DatabaseColumnName == _MappedToTable + "ID");

                                if (objKeyCol != null)
                                {
                                    comboKeyColumn.Text = objKeyCol.DatabaseColumnName;
                                }

                                DatabaseColumnInfo objKeyColOption2 = _lstTableColumns.Find(x => x.DatabaseColumnName.Length >= 2 && x.DatabaseColumnName.Substring(x.DatabaseColumnName.Length - 2, 2).ToLower() == "id");

                                if (objKeyCol == null && objKeyColOption2 != null)
                                {
                                    comboKeyColumn.Text = objKeyColOption2.DatabaseColumnName;
                                }
                            }
                        }


                        //Populate Text1 column
                        comboText1Column.Enabled = true;

                        List<DatabaseColumnInfo> lstText1ColumnResults = new List<DatabaseColumnInfo>(_lstTableColumns);
                        lstText1ColumnResults.Insert(0, new DatabaseColumnInfo() { IsIdentity = true, DatabaseColumnName = "<Select friendly name column>" });
                        comboText1Column.DataSource = lstText1ColumnResults;
                        comboText1Column.DisplayMember = "DatabaseColumnName";

                        if (comboText1Column.FindString(_objExistingLookupColumn.LookupTableTextField1) != -1)
                        {
                            comboText1Column.Text = _objExistingLookupColumn.LookupTableTextField1;
                        }
                        else
                        {
                            string strTextDBColumnTypes = Convert.ToString(GarvaNor.DatabaseColumnTypes.Varchar) + ","
                                                        + Convert.ToString(GarvaNor.DatabaseColumnTypes.Nvarchar) + ","
                                                        + Convert.ToString(GarvaNor.DatabaseColumnTypes.Char) + ","
                                                        + Convert.ToString(GarvaNor.DatabaseColumnTypes.Nchar) + ","
                                                        + Convert.ToString(GarvaNor.DatabaseColumnTypes.Text) + ",";


                            List<DatabaseColumnInfo> lstTextColumns = _lstTableColumns.FindAll(x => strTextDBColumnTypes.Contains(x.ColumnType + ","));

                            DatabaseColumnInfo objNameColumn = lstTextColumns.Find(x => x.DatabaseColumnName.ToLower().Contains("name"));

                            if (objNameColumn != null)
                            {
                                comboText1Column.Text = objNameColumn.DatabaseColumnName;
                            }
                            else if (lstTextColumns.Count > 0)
                            {
                                comboText1Column.Text = lstTextColumns.First().DatabaseColumnName;
                            }
                        }


                        //Populate Text2 column
                        comboText2Column.Enabled = true;
                        txtSeparator1.Enabled = true;

                        List<DatabaseColumnInfo> lstText2ColumnResults = new List<DatabaseColumnInfo>(_lstTableColumns);
                        lstText2ColumnResults.Insert(0, new DatabaseColumnInfo() { IsIdentity = true, DatabaseColumnName = "<Select another column (optional)>" });
                        comboText2Column.DataSource = lstText2ColumnResults;
                        comboText2Column.DisplayMember = "DatabaseColumnName";

                        if (comboText2Column.FindString(_objExistingLookupColumn.LookupTableTextField2) != -1)
                        {
                            comboText2Column.Text = _objExistingLookupColumn.LookupTableTextField2;
                            txtSeparator1.Text = _objExistingLookupColumn.Separator1;
                        }

                        progressBar.Hide();
                    }
                };

                if (this.InvokeRequired)
                {
                    this.BeginInvoke(populateColumns);
                }
                else
                {
                    populateColumns();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                if (ex is TimeoutException)
                {
                    AddinUtilities.ShowWarningMsg(Properties.Resources.Error_QueryTimeout);
                }
                else
                {
                    AddinUtilities.ShowWarningMsg("An error has occurred. Please see ErrorLog.txt for details.");
                }
            }
        }

        private void bwGetUniqueColumnValues_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                _bwGetUniqueColumnValues.DoWork -= bwGetUniqueColumnValues_DoWork;

                string strErrorMsg = "";

                e.Result = Database.Metadata.GetDistinctValuesInColumn(_MappedToDatabase, _MappedToSchema, _MappedToTable, _DatabaseColumnName, "", ref strErrorMsg, _databaseConnection, _SQLPasswordNotSavedInDocument);

                _strErrorMsg = strErrorMsg;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                if (ex is TimeoutException)
                {
                    AddinUtilities.ShowWarningMsg(Properties.Resources.Error_QueryTimeout);
                }
                else
                {
                    AddinUtilities.ShowWarningMsg("An error has occurred. Please see ErrorLog.txt for details.");
                }
            }
        }

        private void bwGetUniqueColumnValues_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            try
            {
                _bwGetUniqueColumnValues.RunWorkerCompleted -= bwGetUniqueColumnValues_RunWorkerCompleted;

                MethodInvoker populateItemsList = delegate
                {
                    if (_strErrorMsg.Length > 0)
                    {
                        AddinUtilities.ShowInfoMsg(_strErrorMsg);
                        progressBar.Hide();
                        return;
                    }
                    else
                    {
                        if (e.Result == null)
                        {
                            progressBar.Hide();
                            return;
                        }

                        List<string> lstUniqueValues = (List<string>)e.Result;

                        string strTextValues = "";

                        foreach (string strVal in lstUniqueValues)
                        {
                            strTextValues = strTextValues + strVal + "=" + strVal + Environment.NewLine;
                        }

                        txtItemsList.ForeColor = SystemColors.ControlText;
                        _isFixedListTextBoxActive = true;
                        txtItemsList.Text = strTextValues;
                        progressBar.Hide();
                    }
                };

                if (this.InvokeRequired)
                {
                    this.BeginInvoke(populateItemsList);
                }
                else
                {
                    populateItemsList();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                if (ex is TimeoutException)
                {
                    AddinUtilities.ShowWarningMsg(Properties.Resources.Error_QueryTimeout);
                }
                else
                {
                    AddinUtilities.ShowWarningMsg("An error has occurred. Please see ErrorLog.txt for details.");
                }
            }
        }

        private void picProFeatureDatabaseDrivenDDL_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Globals.SSAddIn.CurrentLicensePlan.IsFeatureSupportedByCurrentPlan(GarvaNor.FeatureNames.DynamicList_DatabaseDriven))
                {
                    LicenseUtilities.ShowUnsupportedFeatureDialog(GarvaNor.FeatureNames.DynamicList_DatabaseDriven);
                    return;
                }
                else
                {
                    System.Diagnostics.Process.Start(GarvaNor.Constants.BRIVAREL_HELP_FILE_DROPDOWN_BASED_ON_DB_LOOKUP + AddinUtilities.GetSSAddInVersion());
                }
            }

            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.Error_OpenProLocalTables);
            }
        }

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
