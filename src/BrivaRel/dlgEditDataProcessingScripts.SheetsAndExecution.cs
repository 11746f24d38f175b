/*
 * Fills the sheet checklist for the selected script, builds the snapshot of scripts that a Cancel
 * close restores, and runs a SQL query on a BackgroundWorker. The worker's DoWork handler picks
 * the query, from the selected script or from the query box when there are no scripts, fills in
 * cell and parameter values, and executes it. Its completion handler shows the result text. Both
 * handlers remove themselves from the worker when they run, so a caller must subscribe them again
 * before each run. Errors are logged and shown as a warning instead of being thrown.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using BrivaRel.Database;
using BrivaRel.GarvaNor;

namespace BrivaRel {
    public partial class dlgEditDataProcessingScripts : Form {
        private void SetCheckedNecessarySheets() {
            try {
                // Single throws when nothing is selected or the name matches zero or several
                // scripts. The catch then leaves the checklist as it was, because the Clear below
                // has not run yet.
                SSDataProcessingScript currentDataProcessingScript = DataProcessingScripts.Single(s => s.Name == lstScripts.SelectedItem.ToString());
                chkLstSheets.Items.Clear();

                _objPersistedDocSettings.lstSSManagedSheetNames.GetVisibleStaticSheetNames(_SSWorkbook.objWB).ForEach(n => chkLstSheets.Items.Add(n));
                // ToList copies the items before the list is cleared. OrderBy is deferred and
                // enumerates that copy when the loop runs, so the sort survives the Clear. Items
                // are compared with the default comparer, which for strings is culture-aware.
                IOrderedEnumerable<object> checkedListItems = chkLstSheets.Items.OfType<object>().ToList().OrderBy(x => x);

                chkLstSheets.Items.Clear();
                foreach (object item in checkedListItems) {
                    chkLstSheets.Items.Add(item);
                }

                // A stored sheet name that is no longer in the list gives index -1 and is skipped,
                // so it stays in the script but shows no tick.
                currentDataProcessingScript.lstSheetsToExecute.ForEach(x => {
                    int index = chkLstSheets.Items.IndexOf(x);
                    if (index >= 0) {
                        chkLstSheets.SetItemChecked(index, true);
                    }
                });
            } catch (Exception ex) {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error occurred while executing the request.");
            }
        }

        private string AddSuffix(string sheetNameDisplayedInCheckedListBox, CheckState checkState) {
            try {
                // Only the Unchecked state adds a suffix. Example: unchecked "Sales" gives "Sales
                // (Doc)", and unchecked "Sales (Doc)" gives "Sales (Doc) (Prof)". A checked or
                // indeterminate item returns its name unchanged.
                int firstDisappearanceOfDocPattern = sheetNameDisplayedInCheckedListBox.LastIndexOf(" (Doc)");
                int firstDisappearanceOfProfPattern = sheetNameDisplayedInCheckedListBox.LastIndexOf(" (Prof)");

                if (firstDisappearanceOfDocPattern == -1) {
                    switch (checkState) {
                        case CheckState.Unchecked:
                            return sheetNameDisplayedInCheckedListBox + " (Doc)";
                    }
                }

                if (firstDisappearanceOfProfPattern == -1 && checkState == CheckState.Unchecked) {
                    return sheetNameDisplayedInCheckedListBox + " (Prof)";
                }
                return sheetNameDisplayedInCheckedListBox;

            } catch (Exception ex) {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error occurred while executing the request.");
                // Callers get null instead of a name when an error occurs.
                return null;
            }
        }

        private void CloneOriginalObjectsToNewObjects() {
            try {
                // Appends to _initialDataProcessingScripts without clearing it, so calling this
                // twice would put every script in the snapshot twice. The snapshot is what
                // FormClosing restores on Cancel.
                foreach (SSDataProcessingScript dataProcessingScript in DataProcessingScripts) {
                    SSDataProcessingScript newDataProcessingScript = new SSDataProcessingScript() {
                        ConfirmationText = dataProcessingScript.ConfirmationText,
                        ExecuteForAllSheets = dataProcessingScript.ExecuteForAllSheets,
                        IsEnabled = dataProcessingScript.IsEnabled,
                        Name = dataProcessingScript.Name,
                        SQLQueryText = dataProcessingScript.SQLQueryText,
                        ScriptType = dataProcessingScript.ScriptType,
                        LastUsedScript = dataProcessingScript.LastUsedScript
                    };

                    // The sheet lists are copied item by item into the new object's own lists, so
                    // later edits to the live lists do not reach the snapshot.
                    dataProcessingScript.lstSheetsToExecute.ForEach(s => newDataProcessingScript.lstSheetsToExecute.Add(s));
                    dataProcessingScript.prevLstSheetsToExecute.ToList().ForEach(s => newDataProcessingScript.prevLstSheetsToExecute.Add(s));
                    newDataProcessingScript.RefreshDataWhenUserExecutedScript = dataProcessingScript.RefreshDataWhenUserExecutedScript;

                    _initialDataProcessingScripts.Add(newDataProcessingScript);
                }
            } catch (Exception ex) {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error occurred while executing the request.");
            }
        }

        private void bwExecuteSQL_DoWork(object sender, DoWorkEventArgs e) {
            try {
                ((BackgroundWorker)sender).DoWork -= new DoWorkEventHandler(bwExecuteSQL_DoWork);
                string sqlQuery = "", sqlExecutionResult = "";

                if (DataProcessingScripts.Count > 0) {
                    // The listbox must be read on the UI thread, so the whole method runs again
                    // there through Invoke, which waits for it. The nested call sets e.Result on
                    // the same event args, so returning here keeps its result.
                    if (lstScripts.InvokeRequired) {
                        object invokeResult = lstScripts.Invoke((Action)(delegate {
                            bwExecuteSQL_DoWork(sender, e);
                        }));

                        return;
                    } else {
                        // lstScripts.Text is the selected name. No selection or a duplicate name
                        // makes Single throw, which leaves e.Result null.
                        sqlQuery = DataProcessingScripts.Single(s => s.Name == lstScripts.Text).SQLQueryText;
                    }
                } else {
                    sqlQuery = txtSQLQuery.Text;
                }

                string strCellParametersQueryName = "";
                var lstCellParameters = CellParameter.GetCellParametersInQuery(sqlQuery, Common.PostSaveSQLQueryName, ref strCellParametersQueryName);

                sqlQuery = CellParameter.InsertCellParameterValues(sqlQuery, lstCellParameters.FindAll(x => x.strSQLQyeryName == Common.PostSaveSQLQueryName));

                // A non-empty name from the cell-parameter lookup stops execution and becomes the
                // result, which the completion handler then shows as text.
                if (strCellParametersQueryName.Length > 0) {
                    e.Result = strCellParametersQueryName;
                    return;
                }

                sqlQuery = DBUtilities.AddParameterValuesToSQLQuery(sqlQuery, _lstParameterValues);

                // On failure the error text from the call is kept as the result behind a heading,
                // so the user sees it in the results box rather than in a warning.
                if (!ExecuteSQL.ExecuteSQLNonQuery(sqlQuery, ref sqlExecutionResult, _objPersistedDocSettings.DatabaseConnection, _SQLPasswordNotSavedInDocument)) {
                    sqlExecutionResult = "An error occurred in SQL Spreads: " + Environment.NewLine + Environment.NewLine + sqlExecutionResult;
                }

                e.Result = sqlExecutionResult;
            } catch (Exception ex) {
                // After an exception e.Result stays null, so the completion handler only hides the
                // progress bar.
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);

                if (ex is TimeoutException) {
                    AddinUtilities.ShowWarningMsg("The request timed out.  Please contact an administrator to ask that they increase the command timeout on the database connection.");
                } else {
                    AddinUtilities.ShowWarningMsg("An error occurred while executing the request.");
                }
            }
        }

        private void bwExecuteSQL_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            try {
                BackgroundWorker bw = (BackgroundWorker)sender;
                bw.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(bwExecuteSQL_RunWorkerCompleted);

                // BeginInvoke does not wait. The handler runs again on the UI thread, where
                // removing it a second time has no effect.
                if (this.InvokeRequired) {
                    IAsyncResult invokeResult = this.BeginInvoke((MethodInvoker)delegate {
                        bwExecuteSQL_RunWorkerCompleted(sender, e);
                    });
                } else {
                    // A null result or a pending cancellation leaves the results box unchanged.
                    if (e.Result == null) {
                        progressBar.Hide();
                        return;
                    }

                    if (bw.CancellationPending) {
                        progressBar.Hide();
                        return;
                    }

                    txtSQLResults.Text = e.Result.ToString();
                    progressBar.Hide();
                }
            } catch (Exception ex) {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error occurred while executing the request.");
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only when disposing is true, that is, through Dispose and not
            // from a finalizer.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
