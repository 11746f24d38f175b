/*
 * Finishes the drop-down list column dialog's background database work and a few UI events. One
 * background worker loads a table's columns, and its completion handler fills the key, first-text
 * and second-text combo boxes. Each box gets a saved lookup setting when there is one, or else a
 * guessed column. Another worker's DoWork fetches the distinct values of the mapped column and its
 * completion handler writes them into the fixed-list text box. The two handlers of each worker
 * pass errors through the shared `_strErrorMsg` field, and every handler detaches itself on first
 * run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Linq;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.ExtensionMethods;
using BrivaRel.GarvaNor.Security;
using BrivaRel.GarvaNor.Data;
using BrivaRel.Database;

namespace BrivaRel
{
    public partial class dlgColumnsTabDropDownList : Form
    {
        #region Background Worker Events
        private void bwGetColumns_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            try
            {
                // The handler detaches itself so that restarting the same worker does not run it
                // twice; when it re-enters through BeginInvoke below, removing the already-removed
                // handler again does nothing.
                _bwGetColumns.RunWorkerCompleted -= new System.ComponentModel.RunWorkerCompletedEventHandler(bwGetColumns_RunWorkerCompleted);

                // Marshals onto the form's UI thread before any control is touched, then leaves
                // this call; the queued call does the real work.
                if (InvokeRequired)
                {
                    BeginInvoke(new MethodInvoker(delegate
                    {
                        bwGetColumns_RunWorkerCompleted(sender, e);
                    }));

                    return;
                }

                // The error text is set by the DoWork side rather than carried in `e.Error`, so a
                // non-empty message stops here with the bar hidden and the combos left as they
                // are.
                if (_strErrorMsg.Length > 0)
                {
                    AddinUtilities.ShowInfoMsg(_strErrorMsg);
                    progressBar.Hide();
                    return;
                }

                _lstTableColumns = (List<DatabaseColumnInfo>)e.Result;

                comboKeyColumn.Enabled = true;

                // Construct a New Lt that includes Empty As First Item
                List<DatabaseColumnInfo> lstTableColumnsForComboBox = new List<DatabaseColumnInfo>(_lstTableColumns);
                // The blank entry at index 0 lets the user choose no column; `IsIdentity` is false
                // so it is never taken for a key.
                lstTableColumnsForComboBox.Insert(0, new DatabaseColumnInfo() { IsIdentity = false, DatabaseColumnName = "" });

                comboKeyColumn.DataSource = lstTableColumnsForComboBox;
                comboKeyColumn.DisplayMember = "DatabaseColumnName";

                // FindString is a prefix search, and a result of exactly 0 (the blank first entry)
                // is treated as no saved choice, which sends the box to the guessing branch below.
                if (comboKeyColumn.FindString(_objExistingLookupColumn.LookupTableKeyField) != 0)
                {
                    comboKeyColumn.Text = _objExistingLookupColumn.LookupTableKeyField;
                }
                else
                {
                    // A foreign key whose primary-key field matches this sheet column, compared
                    // case-insensitively, supplies the key column before any name-based guess.
                    SSForeignKey objFK = _lstForeignKeys.Find(x => x.PKField.ToLower() == _DatabaseColumnName.ToLower());

                    if (objFK != null)
                    {
                        comboKeyColumn.Text = objFK.FKField;
                    }
                    else
                    {
                        //Searches for a column name in the web database that is equal (case insensitive) to the local sheet column name
                        DatabaseColumnInfo objLocalFieldMatchWebField = _lstTableColumns.Find(x => x.DatabaseColumnName.ToLower() == _DatabaseColumnName.ToLower());

                        if (objLocalFieldMatchWebField != null)
                        {
                            comboKeyColumn.Text = objLocalFieldMatchWebField.DatabaseColumnName;
                        }

                        // Only when the name match found nothing, the first column ending in "id"
                        // is taken (e.g. "CustomerID" ends in "ID", which lowercases to "id"). The
                        // length check keeps Substring from throwing on names shorter than two
                        // characters.
                        DatabaseColumnInfo objEndsColumnNameID = _lstTableColumns.Find(x => x.DatabaseColumnName.Length >= 2 && x.DatabaseColumnName.Substring(x.DatabaseColumnName.Length - 2, 2).ToLower() == "id");

                        if (objLocalFieldMatchWebField == null && objEndsColumnNameID != null)
                        {
                            comboKeyColumn.Text = objEndsColumnNameID.DatabaseColumnName;
                        }
                    }
                }

                comboText1Column.Enabled = true;

                // Construct a New Lt that includes Empty As First Item
                List<DatabaseColumnInfo> lstTableColumnsForComboBox2 = new List<DatabaseColumnInfo>(_lstTableColumns);
                lstTableColumnsForComboBox2.Insert(0, new DatabaseColumnInfo() { IsIdentity = false, DatabaseColumnName = "" });

                comboText1Column.DataSource = lstTableColumnsForComboBox2;
                comboText1Column.DisplayMember = "DatabaseColumnName";

                // Same test as for the key box: any result other than 0 restores the saved first
                // text field.
                if (comboText1Column.FindString(_objExistingLookupColumn.LookupTableTextField1) != 0)
                {
                    comboText1Column.Text = _objExistingLookupColumn.LookupTableTextField1;
                }
                else
                {
                    // The text types are joined into one string and each column is kept when its
                    // type name appears in it, for example a SQLNVarChar column passes and an
                    // integer type does not.
                    string strTextDBColumnTypes = DatabaseColumnTypes.SQLVarChar.ToString() + "; " + DatabaseColumnTypes.SQLNVarChar.ToString() + "; " +
                        DatabaseColumnTypes.SQLChar.ToString() + "; " + DatabaseColumnTypes.SQLNChar.ToString();

                    List<DatabaseColumnInfo> lstTextDBColumns = _lstTableColumns.FindAll(x => strTextDBColumnTypes.Contains(x.DatabaseColumnType.ToString()));

                    // A text column whose lowercased name contains "name" is preferred, so
                    // "CustomerName" wins over "Address"; otherwise the first text column is used,
                    // and with none the box keeps its default.
                    DatabaseColumnInfo objNameTextColumn = lstTextDBColumns.Find(x => x.DatabaseColumnName.ToLower().Contains("name"));

                    if (objNameTextColumn != null)
                    {
                        comboText1Column.Text = objNameTextColumn.DatabaseColumnName;
                    }
                    else if (lstTextDBColumns.Count > 0)
                    {
                        comboText1Column.Text = lstTextDBColumns.First().DatabaseColumnName;
                    }
                }

                //Second Text field
                comboText2Column.Enabled = true;
                // The separator is enabled together with the second text box because it is only
                // used between the two text fields.
                txtSeparator1.Enabled = true;

                // Construct a New Lt that includes Empty As First Item
                List<DatabaseColumnInfo> lstTableColumnsForComboBox3 = new List<DatabaseColumnInfo>(_lstTableColumns);
                lstTableColumnsForComboBox3.Insert(0, new DatabaseColumnInfo() { IsIdentity = false, DatabaseColumnName = ("") });

                comboText2Column.DataSource = lstTableColumnsForComboBox3;
                comboText2Column.DisplayMember = "DatabaseColumnName";

                // Unlike the other two boxes, the second text field gets no guess; the saved field
                // and its separator are restored only by the FindString test.
                if (comboText2Column.FindString(_objExistingLookupColumn.LookupTableTextField2) != 0)
                {
                    comboText2Column.Text = _objExistingLookupColumn.LookupTableTextField2;
                    txtSeparator1.Text = _objExistingLookupColumn.Separator1;
                }

                progressBar.Hide();
            }
            catch (Exception ex)
            {
                // Errors are logged and then shown as a warning, and a timeout gets its own
                // message; the progress bar is not hidden on this path.
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                if (ex is System.TimeoutException)
                {
                    AddinUtilities.ShowWarningMsg(ErrorMessages.DatabaseConnectionTimeoutError);
                }
                else
                {
                    AddinUtilities.ShowWarningMsg(ErrorMessages.DatabaseMetadataNeededError);
                }
            }
        }

        private void bwGetUniqueColumnValues_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                // Runs on the worker thread, so it must not touch controls; it only fills
                // `e.Result` and `_strErrorMsg` for the completion handler.
                _bwGetUniqueColumnValues.DoWork -= new System.ComponentModel.DoWorkEventHandler(bwGetUniqueColumnValues_DoWork);

                string strErrorMsg = "";
                // An empty filter argument is passed, and the called method reports problems
                // through `strErrorMsg` instead of throwing.
                e.Result = Metadata.GetDistinctValuesInColumn(_MappedToDatabase, _MappedToSchema, _MappedToTable, _DatabaseColumnName, "", ref strErrorMsg, _databaseConnection, _SQLPasswordNotSavedInDocument);
                // Copying the local into the field after the call means a message is left behind
                // only by this call.
                _strErrorMsg = strErrorMsg;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                // Exceptions are turned into a message in `_strErrorMsg` so that the completion
                // handler reports them the same way as reported errors.
                if (ex is System.TimeoutException)
                {
                    _strErrorMsg = ErrorMessages.DatabaseConnectionTimeoutError;
                }
                else
                {
                    _strErrorMsg = ErrorMessages.DatabaseMetadataNeededError;
                }
            }
        }

        private void bwGetUniqueColumnValues_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Detaches itself for the same reason as the column handler, so a restarted worker
                // reports once.
                _bwGetUniqueColumnValues.RunWorkerCompleted -= new System.ComponentModel.RunWorkerCompletedEventHandler(bwGetUniqueColumnValues_RunWorkerCompleted);

                if (InvokeRequired)
                {
                    this.BeginInvoke(new MethodInvoker(delegate
                    {
                        bwGetUniqueColumnValues_RunWorkerCompleted(sender, e);
                    }));

                    return;
                }

                if (_strErrorMsg.Length > 0)
                {
                    AddinUtilities.ShowInfoMsg(_strErrorMsg);
                    progressBar.Hide();
                    return;
                }

                List<string> lstStringValues = (List<string>)e.Result;

                string strValue = "";
                // Each distinct value becomes one line written twice with "; " between, so "Red"
                // and "Blue" give "Red; Red" and "Blue; Blue" on separate lines; an empty result
                // gives an empty box.
                foreach (string val in lstStringValues)
                {
                    strValue = strValue + val + "; " + val + Environment.NewLine;
                }

                // Resets the text colour and sets the active flag before assigning Text, so that
                // any Text-changed logic that reads the flag sees the box as holding real content.
                txtItemsList.ForeColor = SystemColors.ControlText;
                _isFixedListTextBoxActive = true;
                txtItemsList.Text = strValue;

                progressBar.Hide();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                if (ex is System.TimeoutException)
                {
                    AddinUtilities.ShowWarningMsg(ErrorMessages.DatabaseConnectionTimeoutError);
                }
                else
                {
                    AddinUtilities.ShowWarningMsg(ErrorMessages.DatabaseMetadataNeededError);
                }
            }
        }
        #endregion

        #region Pictures Clicks
        private void picProFeatureDatabaseDrivenDDL_Click(object sender, EventArgs e)
        {
            try
            {
                // The link is opened only when the current licence plan supports database-driven
                // drop-down lists; otherwise the unsupported-feature dialog is shown.
                if (!(Globals.SSAddIn.CurrentLicensePlan.IsFeatureSupportedByCurrentPlan(FeatureNames.DDLUsingDatabaseTable)))
                {
                    LicenseUtilities.ShowUnsupportedFeatureDialog(FeatureNames.DDLUsingDatabaseTable);
                    return;
                }

                // The features page is opened in the default browser with the add-in version in
                // the query string.
                System.Diagnostics.Process.Start("https://www.addin.example/features/?version=" + AddinUtilities.GetSSAddInVersion());
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                // A failure to start the browser is logged and reported without closing the
                // dialog.
                AddinUtilities.ShowWarningMsg("The link to www.addin.example could not be opened.");
                return;
            }
        }


        #endregion

        #region disposing events
        /// <summary>
        /// Disposes the designer's component container only on an explicit dispose, not from a
        /// finalizer, then lets the Form base release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

    }
}
