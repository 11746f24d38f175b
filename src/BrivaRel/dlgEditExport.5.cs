/*
 * Completes the background load of a chosen table's columns, which the table combo starts on
 * _bwGetColumns. It fills the mapping grid with one default row per database column, restores the
 * saved conflict-detection column in its combo, then calls RemapGrivView and hides the progress
 * bar. The work runs on the thread that owns the form, so grid and combo updates stay on the UI
 * thread. Dispose frees the designer's components container before the base Form cleanup.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Reflection;
using System.Windows.Forms;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    public partial class dlgEditExport : Form
    {
        private void bwGetColumns_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Removed at once; the table combo's handler adds it again before each new run, so
                // one completion gives one call.
                _bwGetColumns.RunWorkerCompleted -= bwGetColumns_RunWorkerCompleted;
                // Controls may only be touched from the thread that created them. Off that thread
                // the work is posted through BeginInvoke and runs after this method returns,
                // outside the try block below.
                if(this.InvokeRequired)
                {
                    this.BeginInvoke((MethodInvoker)(() =>
                    {
                        // Only a message longer than one character counts as a worker error; then
                        // the grid keeps its old rows and no remapping happens.
                        if (_strErrorMsg.Length > 1)
                        {
                            AddinUtilities.ShowInfoMsg(_strErrorMsg);
                            progressBar.Hide();
                            return;
                        }

                        // Cleared before refilling so a reload for another table does not keep the
                        // previous table's rows.
                        gvMappings.Rows.Clear();

                        // Kept in the field because the lookup dialog later reads each column's
                        // nullability from this list.
                        _lstTableColumns = (List<DatabaseColumnInfo>)e.Result;

                        foreach (DatabaseColumnInfo column in _lstTableColumns)
                        {
                            // Every new row starts unmapped, not a key, not updated for all rows
                            // and with an empty lookup cell.
                            gvMappings.Rows.Add();
                            int iRow = gvMappings.RowCount - 1;
                            DataGridViewRow rowToBeFilled = gvMappings.Rows[iRow];

                            rowToBeFilled.Cells["DatabaseField"].Value = column.DatabaseColumnName;
                            rowToBeFilled.Cells["DBType"].Value = column.ColumnType;
                            rowToBeFilled.Cells["Length"].Value = column.GetColumnLengthAsString();
                            rowToBeFilled.Cells["MappedColumn"].Value = MappingComboBoxTexts.Unmapped;

                            rowToBeFilled.Cells["IsKey"].Value = false;
                            rowToBeFilled.Cells["UpdateForAllRows"].Value = false;
                            rowToBeFilled.Cells["IntegrityCheck"].Value = string.Empty;
                        }

                        if (objModifiedSSExportSetting.ConflictDetectionSpreadsheetColumn != null)
                        {
                            // FindString matches a case-insensitive prefix and gives -1 when no
                            // item starts with the saved name; then the combo keeps its current
                            // text. For example, a saved name "Col" matches an item "Column B".
                            if (comboLastSavedSpreadsheetCol.FindString(objModifiedSSExportSetting.ConflictDetectionSpreadsheetColumn.ColumnName) != -1)
                            {
                                comboLastSavedSpreadsheetCol.Text = objModifiedSSExportSetting.ConflictDetectionSpreadsheetColumn.ColumnName;
                            }
                        }

                        // Called only after every row exists, so it sees the full column list.
                        RemapGrivView();

                        progressBar.Hide();
                    }));
                }
                else
                {
                    // Same steps as the queued lambda, run directly when already on the UI thread.
                    if (_strErrorMsg.Length > 1)
                    {
                        AddinUtilities.ShowInfoMsg(_strErrorMsg);
                        progressBar.Hide();
                        return;
                    }

                    gvMappings.Rows.Clear();

                    _lstTableColumns = (List<DatabaseColumnInfo>)e.Result;

                    foreach (DatabaseColumnInfo column in _lstTableColumns)
                    {
                        gvMappings.Rows.Add();
                        int iRow = gvMappings.RowCount - 1;
                        DataGridViewRow rowToBeFilled = gvMappings.Rows[iRow];

                        rowToBeFilled.Cells["DatabaseField"].Value = column.DatabaseColumnName;
                        rowToBeFilled.Cells["DBType"].Value = column.ColumnType;
                        rowToBeFilled.Cells["Length"].Value = column.GetColumnLengthAsString();
                        rowToBeFilled.Cells["MappedColumn"].Value = MappingComboBoxTexts.Unmapped;

                        rowToBeFilled.Cells["IsKey"].Value = false;
                        rowToBeFilled.Cells["UpdateForAllRows"].Value = false;
                        rowToBeFilled.Cells["IntegrityCheck"].Value = string.Empty;
                    }

                    if (objModifiedSSExportSetting.ConflictDetectionSpreadsheetColumn != null)
                    {
                        if (comboLastSavedSpreadsheetCol.FindString(objModifiedSSExportSetting.ConflictDetectionSpreadsheetColumn.ColumnName) != -1)
                        {
                            comboLastSavedSpreadsheetCol.Text = objModifiedSSExportSetting.ConflictDetectionSpreadsheetColumn.ColumnName;
                        }
                    }

                    RemapGrivView();

                    progressBar.Hide();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                // A TimeoutException gets its own warning; every other exception gets the generic
                // one.
                if (ex is TimeoutException)
                {
                    AddinUtilities.ShowWarningMsg("Function timed out while trying to connect to the DB. Please try again.");
                }
                else
                {
                    AddinUtilities.ShowWarningMsg("Function encountered an error. Please try again.");
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // disposing is false when called from a finalizer, where managed objects such as the
            // components container must not be touched.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
