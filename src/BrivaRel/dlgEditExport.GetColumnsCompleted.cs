/*
 * Fills the export-mapping grid once a background worker has read a table's database columns, then
 * releases the form's resources on disposal. The completion handler unhooks itself, moves onto the
 * UI thread if needed, and stops with a message when an error text has been recorded. Otherwise
 * each DatabaseColumnInfo becomes one unmapped grid row, the saved conflict-detection column is
 * restored, and RemapGrivView runs last.
 */
using BrivaRel.GarvaNor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Data.SqlClient;
using System.Runtime.CompilerServices;
using DataTable = System.Data.DataTable;

namespace BrivaRel
{
    public partial class dlgEditExport : Form
    {
        private void bwGetColumns_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Unhooking first means this handler fires at most once per subscription. The
                // re-entered call repeats the removal, which does nothing because the handler is
                // already detached.
                _bwGetColumns.RunWorkerCompleted -= bwGetColumns_RunWorkerCompleted;
                // Grid, combo and progress bar must be touched on the UI thread, so a
                // worker-thread call re-posts itself and returns.
                if (this.InvokeRequired)
                {
                    this.BeginInvoke((MethodInvoker)delegate
                    {
                        bwGetColumns_RunWorkerCompleted(sender, e);
                    });
                }
                else
                {
                    // Check for an error message.
                    if (_strErrorMsg.Length > 0)
                    {
                        // A non-empty error text ends the fill here, leaving the grid's old rows
                        // untouched.
                        AddinUtilities.ShowInfoMsg(_strErrorMsg);
                        progressBar.Hide();
                        return;
                    }

                    // Old rows are cleared so a second load cannot append duplicates.
                    gvMappings.Rows.Clear();

                    // Get the columns returned from the background worker.
                    _lstTableColumns = (List<DatabaseColumnInfo>)e.Result;

                    // Populate the grid with the database columns
                    foreach (DatabaseColumnInfo objDatabaseColumnInfo in _lstTableColumns)
                    {
                        // Add a row for this column.
                        int iRowIndex = gvMappings.Rows.Add();
                        int thisRow = gvMappings.RowCount - 1;
                        DataGridViewRow row = gvMappings.Rows[thisRow];

                        row.Cells["DatabaseField"].Value = objDatabaseColumnInfo.DatabaseColumnName;
                        row.Cells["DBType"].Value = objDatabaseColumnInfo.ColumnType;
                        row.Cells["Length"].Value = objDatabaseColumnInfo.GetColumnLengthAsString();
                        // Every row starts as unmapped with both flags false; any existing
                        // mappings are applied afterwards by RemapGrivView.
                        row.Cells["MappedColumn"].Value = Properties.Resources.Unmapped;
                        row.Cells["UpdateForAllRows"].Value = false;
                        row.Cells["IsKey"].Value = false;
                        row.Cells["IntegrityCheck"].Value = "";
                    }

                    if (objModifiedSSExportSetting.ConflictDetectionSpreadsheetColumn != null)
                    {
                        // FindString returns -1 when no combo item starts with the saved name, and
                        // in that case the combo text keeps its current value.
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
                // Any exception is logged with this method's name, then the user sees a
                // timeout-specific or general warning.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);

                if (ex is TimeoutException)
                {
                    AddinUtilities.ShowWarningMsg(Properties.Resources.UpdateExportTimeout);
                }
                else
                {
                    AddinUtilities.ShowWarningMsg(Properties.Resources.UpdateExportOther);
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Managed components are disposed only on an explicit Dispose, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
